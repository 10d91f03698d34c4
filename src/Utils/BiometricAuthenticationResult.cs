/*
 * Carries the outcome of a fingerprint check: its status and error text.
 */
using Plugin.Fingerprint.Abstractions;

namespace DralaNor.Utils;
public class BiometricAuthenticationResult
{
    public BiometricAuthenticationStatus Status { get; set; }
    public string ErrorMessage { get; set; }
}
