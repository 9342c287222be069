namespace Callisto.Api.Data.Request
{
    /// <summary>
    /// OAuth grant types used by the token request (sent in lower case).
    /// </summary>
    public enum ApiLoginGrantTypes
    {
        Password
    }
}
