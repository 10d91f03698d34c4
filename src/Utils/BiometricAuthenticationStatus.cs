namespace DralaNor.Utils
{
    /// <summary>
    /// Represents the biometric authentication status.
    /// </summary>
    public enum BiometricAuthenticationStatus
    {
        /// <summary>
        /// Unknown is the default value, so an unset result reads as Unknown.
        /// </summary>
        Unknown,            // Unknown state
        Success,            // Authentication success
        FallbackRequest,    // Fallback request (i.e. user preferes to type the password instead of tye the fingerprint)
        Failed,             // Authenticatioin failed (fingerprint does not match)
        Canceled,           // Canceled by user
        /// <summary>
        /// Only Success means sign-in passed; every other value is a kind of refusal.
        /// </summary>
        TooManyAttempts,    // There were too many wrong attempts for multiple times and the current OS has locked the fingerprint authentication for a period of time
        NotAvailable,       // No fingerprint is enrolled or not system supported
        Denied              // Access permissions denied or disabled
    }
}
