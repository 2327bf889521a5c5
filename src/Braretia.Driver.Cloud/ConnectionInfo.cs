/*
 * Carries a client id, client secret and redirect URL, set once in the constructor and read-only
 * from outside.
 */
namespace Braretia.Driver.Cloud
{
    public class ConnectionInfo
    {
        public string ClientId { get; private set; }
        public string ClientSecret { get; private set; }
        public string RedirectUrl { get; private set; }

        public ConnectionInfo(string clientId, string clientSecret, string redirectUrl)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            RedirectUrl = redirectUrl;
        }
    }
}
