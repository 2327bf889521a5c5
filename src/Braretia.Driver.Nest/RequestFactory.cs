using Crestron.SimplSharp.Net.Https;
using Braretia.Driver.Cloud;
using Braretia.Driver.Helper.Https;

namespace Braretia.Driver.Nest
{
    /// <summary>
    /// Token request builder.
    /// </summary>
    public class RequestFactory : IApiRequestFactory, IAuthRequestFactory
    {
        /// <summary>
        /// The ProjectId of the Nest project.
        /// </summary>
        private readonly string _projectId;

        /// <summary>
        /// The project id is stored as given and becomes a path segment in every API URL.
        /// </summary>
        public RequestFactory(string projectId)
        {
            _projectId = projectId;
        }

        /// <summary>
        /// Creates new action request.
        /// </summary>
        /// <param name="accessToken"></param>
        /// <param name="id">Path id.</param>
        /// <param name="body"></param>
        /// <returns></returns>
        public HttpsClientRequest NewActionRequest(string accessToken, string id, string body)
        {
            // The suffix is joined to the id with no separator, giving
            // .../devices/{id}:executeCommand. The body is sent as given, so it must already be
            // serialized JSON.
            var url = BuildApiUrl()
                .AddPath(id + ":executeCommand")
                .Build();

            var req = new RequestBuilder();

            return req.AddUrl(url)
               .AddRequestType(RequestType.Post)
               .AddHeader("Content-Type", "application/json")
               .AddHeader("Authorization", "Bearer " + accessToken)
               .AddBody(body)
               .Build();
        }

        /// <summary>
        /// Creates new device information request.
        /// </summary>
        /// <param name="accessToken">Authorized token.</param>
        /// <returns></returns>
        public HttpsClientRequest NewDeviceInfoRequest(string accessToken)
        {
            // With no id segment, the request targets the whole devices collection of the project.
            var url = BuildApiUrl()
                .Build();

            var req = new RequestBuilder();

            return req.AddUrl(url)
               .AddRequestType(RequestType.Get)
               .AddHeader("Content-Type", "application/json")
               .AddHeader("Authorization", "Bearer " + accessToken)
               .Build();
        }

        /// <summary>
        /// Creates new device information request with id filter.
        /// </summary>
        /// <param name="id">Id filter</param>
        /// <returns></returns>
        public HttpsClientRequest NewDeviceInfoRequest(string accessToken, string id)
        {
            // The id becomes one more path segment after "devices", selecting a single device.
            var url = BuildApiUrl()
                .AddPath(id)
                .Build();

            var req = new RequestBuilder();

            return req.AddUrl(url)
               .AddRequestType(RequestType.Get)
               .AddHeader("Content-Type", "application/json")
               .AddHeader("Authorization", "Bearer " + accessToken)
               .Build();
        }

        /// <summary>
        /// Creates new token refresh request.
        /// </summary>
        /// <param name="refreshToken">Refresh token</param>
        /// <param name="connectionInfo"></param>
        /// <returns></returns>
        public HttpsClientRequest NewTokenRefreshRequest(string refreshToken, ConnectionInfo connectionInfo)
        {
            // The client credentials and the refresh token all travel as query parameters. This
            // POST carries no body and no headers.
            var url = BuildAuthUrl(connectionInfo.ClientId, connectionInfo.ClientSecret)
               .AddQueryParams("grant_type", "refresh_token")
               .AddQueryParams("refresh_token", refreshToken)
               .Build();

            var req = new RequestBuilder();

            return req.AddUrl(url)
               .AddRequestType(RequestType.Post)
               .Build();
        }

        /// <summary>
        /// Creates new token request
        /// </summary>
        /// <param name="code">API Code</param>
        /// <param name="connectionInfo"></param> 
        /// <remarks>This Request uses the V4 version</remarks>
        /// <returns></returns>
        public HttpsClientRequest NewTokenRequest(string code, ConnectionInfo connectionInfo)
        {
            // Under OAuth 2.0, redirect_uri must match the one used when the code was issued, or
            // the exchange is rejected.
            var url = BuildAuthUrl(connectionInfo.ClientId, connectionInfo.ClientSecret)
               .AddQueryParams("code", code)
               .AddQueryParams("grant_type", "authorization_code")
               .AddQueryParams("redirect_uri", connectionInfo.RedirectUrl)
               .Build();

            var req = new RequestBuilder();

            return req.AddUrl(url)
               .AddRequestType(RequestType.Post)
               .Build();
        }

        /// <summary>
        /// Builds URL from the Authorization URL
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="clientSecret"></param>
        /// <returns>Url</returns>
        private UrlBuilder BuildAuthUrl(string clientId, string clientSecret)
        {
            // The builder is returned unbuilt so callers can append the grant-specific parameters
            // before Build.
            UrlBuilder uriBuilder = new UrlBuilder();
            return uriBuilder
                .AddHost("www.googleapis.com")
                .AddPath("oauth2")
                .AddPath("v4")
                .AddPath("token")
                .AddQueryParams("client_id", clientId)
                .AddQueryParams("client_secret", clientSecret);
        }

        /// <summary>
        /// This stops at "devices" so callers can either build it as-is for the list or append a
        /// device id.
        /// </summary>
        private UrlBuilder BuildApiUrl()
        {
            UrlBuilder uriBuilder = new UrlBuilder();
            return uriBuilder
                .AddHost("smartdevicemanagement.googleapis.com")
                .AddPath("v1")
                .AddPath("enterprises")
                .AddPath(_projectId)
                .AddPath("devices");
        }
    }
}
