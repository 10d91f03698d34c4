/*
 * Outcome of an access-token request: success, bad credentials or any other error.
 */
namespace DralaNor.Models
{
    public enum AccessTokenResponseType
    {
        SUCCESS,
        BAD_CREDENTIALS,
        UNKNOWN_ERROR
    }
}
