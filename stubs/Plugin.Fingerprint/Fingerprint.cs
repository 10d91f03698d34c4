// Stand-in for Plugin.Fingerprint: a fingerprint sensor driven by the host or a test.
//
// Hooks: CrossFingerprint.Enrolled (false by default) is what IsAvailableAsync answers. While
// AuthenticateAsync waits, CrossFingerprint.Pending is its configuration (else null);
// CrossFingerprint.Answer(recognised) completes it with Succeeded or Failed.
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public enum FingerprintAuthenticationResultStatus
    {
        Succeeded,
        FallbackRequested,
        Failed,
        Canceled,
        TooManyAttempts,
        NotAvailable,
        Denied
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }
        public string Reason { get; }
        public bool AllowAlternativeAuthentication { get; set; }
    }

    public class FingerprintAuthenticationResult
    {
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string ErrorMessage { get; set; }
    }

    public interface IFingerprint
    {
        /// <summary>
        /// Takes no argument, unlike the plugin's IsAvailableAsync, which accepts an optional
        /// allowAlternativeAuthentication flag.
        /// </summary>
        Task<bool> IsAvailableAsync();
        /// <summary>
        /// Has no CancellationToken parameter, unlike the plugin's AuthenticateAsync, so a caller
        /// cannot cancel a wait; only Answer or a newer request ends it.
        /// </summary>
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig);
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new Sensor();

        public static bool Enrolled { get; set; }

        public static AuthenticationRequestConfiguration Pending => pending?.Configuration;

        private static PendingRequest pending;

        private record PendingRequest(AuthenticationRequestConfiguration Configuration, TaskCompletionSource<FingerprintAuthenticationResult> Result);

        public static void Answer(bool recognised)
        {
            var request = Interlocked.Exchange(ref pending, null);
            request?.Result.TrySetResult(recognised
                ? new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Succeeded }
                : new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Failed, ErrorMessage = "Fingerprint not recognised" });
        }

        private class Sensor : IFingerprint
        {
            public Task<bool> IsAvailableAsync() => Task.FromResult(Enrolled);

            public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig)
            {
                if (!Enrolled)
                    return Task.FromResult(new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.NotAvailable, ErrorMessage = "No fingerprint enrolled" });

                var request = new PendingRequest(authRequestConfig, new TaskCompletionSource<FingerprintAuthenticationResult>(TaskCreationOptions.RunContinuationsAsynchronously));
                // A new request replaces one still waiting, which ends as cancelled.
                Interlocked.Exchange(ref pending, request)?.Result.TrySetResult(new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.Canceled });
                return request.Result.Task;
            }
        }
    }
}
