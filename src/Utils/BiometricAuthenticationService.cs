using System;
using System.Threading.Tasks;

using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

namespace DralaNor.Utils
{
    //Servei que gestiona les peticions d'autenticació bimètrica
    public class BiometricAuthenticationService : IBiometricAuthenticationService
    {
        //Consulta si el dispositiu disposa d'autenticació biomètrica
        public Task<bool> CheckIfBiometricsAreAvailableAsync()
        {
            return CrossFingerprint.Current.IsAvailableAsync();
        }

        /// <summary>
        /// Inicia la petició d'autenticació de l'usuari
        /// </summary>
        /// <param name="title">Títol del requeriment d'autenticació</param>
        /// <param name="message">Missatge del requeriment d'autenticació</param>
        /// <returns></returns>
        public async Task<BiometricAuthenticationResult> AuthenticateAsync(string title, string message)
        {
            AuthenticationRequestConfiguration config = new AuthenticationRequestConfiguration(title, message);
            // Lets the user confirm with the device PIN, pattern or password instead of
            // biometrics.
            config.AllowAlternativeAuthentication = true;

            FingerprintAuthenticationResult result = await CrossFingerprint.Current.AuthenticateAsync(config);

            // The plugin's error message is passed on unchanged alongside the mapped status.
            return new BiometricAuthenticationResult() { Status = ToBiometricAuthenticationStatus(result.Status), ErrorMessage = result.ErrorMessage };
        }

        /// <summary>
        /// Transforma l'estat de l'autenticació de l'usuari que retorna el plugin de fingerprint 
        /// amb l'estat d'autenticació que el sistema proporciona
        /// </summary>
        /// <param name="fingerprintStatus"></param>
        /// <returns>La transformació de FingerprintAuthenticationResultStatus a BiometricAuthenticationStatus</returns>
        private static BiometricAuthenticationStatus ToBiometricAuthenticationStatus(FingerprintAuthenticationResultStatus fingerprintStatus)
        {
            BiometricAuthenticationStatus result;

            switch (fingerprintStatus)
            {
                case FingerprintAuthenticationResultStatus.Succeeded:
                    result = BiometricAuthenticationStatus.Success;
                    break;
                case FingerprintAuthenticationResultStatus.FallbackRequested:
                    result = BiometricAuthenticationStatus.FallbackRequest;
                    break;
                case FingerprintAuthenticationResultStatus.Failed:
                    result = BiometricAuthenticationStatus.Failed;
                    break;
                case FingerprintAuthenticationResultStatus.Canceled:
                    result = BiometricAuthenticationStatus.Canceled;
                    break;
                case FingerprintAuthenticationResultStatus.TooManyAttempts:
                    result = BiometricAuthenticationStatus.TooManyAttempts;
                    break;
                case FingerprintAuthenticationResultStatus.NotAvailable:
                    result = BiometricAuthenticationStatus.NotAvailable;
                    break;
                case FingerprintAuthenticationResultStatus.Denied:
                    result = BiometricAuthenticationStatus.Denied;
                    break;
                default:
                    result = BiometricAuthenticationStatus.Unknown;
                    break;
            }

            return result;
        }
    }
}
