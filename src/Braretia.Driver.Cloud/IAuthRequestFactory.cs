/*
 * Builds HTTPS requests that exchange a code or a refresh token for a token, using connection
 * info.
 */
using Crestron.SimplSharp.Net.Https;

namespace Braretia.Driver.Cloud
{
    public interface IAuthRequestFactory
    {
        HttpsClientRequest NewTokenRequest(string code, ConnectionInfo connectionInfo);

        HttpsClientRequest NewTokenRefreshRequest(string refreshToken, ConnectionInfo connectionInfo);
    }
}
