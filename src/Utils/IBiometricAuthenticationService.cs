using System.Threading.Tasks;

#pragma warning disable CS1591,S1591
namespace DralaNor.Utils
{
    /// <summary>
    /// Encapsulates simplified interface for using the fingerprint authentication dialog
    /// </summary>
    public interface IBiometricAuthenticationService
    {
        /// <summary>
        /// Checks if the fingerprint hardware is available on the current device ready and has at least one fingerprint enrolled
        /// </summary>
        /// <returns>true if it is available and ready for authentication.</returns>
        Task<bool> CheckIfBiometricsAreAvailableAsync();
        /// <summary>
        /// Invokes the fingerprint authentication and returns the result asynchronously
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        Task<BiometricAuthenticationResult> AuthenticateAsync(string title, string message);
    }
}
#pragma warning restore CS1591,S1591
