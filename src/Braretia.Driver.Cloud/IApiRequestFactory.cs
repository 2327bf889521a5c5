/*
 * Builds HTTPS requests that carry an access token: device info with or without an id, or an
 * action body sent to one device.
 */
using Crestron.SimplSharp.Net.Https;

namespace Braretia.Driver.Cloud
{
    public interface IApiRequestFactory
    {
        HttpsClientRequest NewDeviceInfoRequest(string accessToken, string id);

        HttpsClientRequest NewDeviceInfoRequest(string accessToken);

        HttpsClientRequest NewActionRequest(string accessToken, string id, string body);
    }
}
