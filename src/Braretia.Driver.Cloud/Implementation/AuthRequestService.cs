/*
 * Obtains tokens from the authorization server: GetToken exchanges an authorization code and
 * RefreshToken exchanges a refresh token, both built by the request factory from the stored
 * connection details. Both share one callback, which drops transport errors and non-200 replies
 * and otherwise parses the JSON body into a Token and raises UpdateToken.
 */
using System;
using Crestron.SimplSharp;
using Crestron.SimplSharp.Net.Https;
using Braretia.Driver.Helper.Https;
using Braretia.Driver.Helper.Logger;
using Newtonsoft.Json;

namespace Braretia.Driver.Cloud.Implementation
{
    internal class AuthRequestService : IAuthRequestService
    {
        private IHttpsClientAsync _client;
        private ILogger _logger;
        private IAuthRequestFactory _requestFactory;
        private ConnectionInfo _connectionInfo;

        /// <summary>
        /// Raised from the HTTPS callback for each successful token reply; every subscriber
        /// receives the same Token instance.
        /// </summary>
        public event Action<Token> UpdateToken;

        public AuthRequestService(IHttpsClientAsync client, ILogger logger, IAuthRequestFactory requestFactory, ConnectionInfo connectionInfo)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }
            _client = client;
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            _logger = logger;
            if (requestFactory == null)
            {
                throw new ArgumentNullException("requestFactory");
            }
            _requestFactory = requestFactory;
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo");
            }
            _connectionInfo = connectionInfo;
        }

        public void GetToken(string code)
        {
            var request = _requestFactory.NewTokenRequest(code, _connectionInfo);
            _logger.Debug("Send New Token Request. URL: {0}, TYPE: {1}", request.Url.ToString(),
                request.RequestType);
            _client.SendRequestAsync(request, HttpCallback);
        }

        public void RefreshToken(string refreshToken)
        {
            var request = _requestFactory.NewTokenRefreshRequest(refreshToken, _connectionInfo);
            _logger.Debug("Send Refresh Request. URL: {0}, TYPE: {1}", request.Url.ToString(),
                request.RequestType);
            _client.SendRequestAsync(request, HttpCallback);
        }

        /// <summary>
        /// Failures are logged at Information level and no event is raised, so subscribers keep
        /// whatever token they already had.
        /// </summary>
        private void HttpCallback(HttpsClientResponse response, HTTPS_CALLBACK_ERROR error)
        {
            if (error != HTTPS_CALLBACK_ERROR.COMPLETED)
            {
                _logger.Information("Error with getting Token: {0}", error);
                return;
            }

            if (response.Code != (int) HttpsStatusCode.Ok)
            {
                _logger.Information("Error code: {0}", response.Code);
                return;
            }
            UpdateTokenFromResponse(response);
        }

        private void UpdateTokenFromResponse(HttpsClientResponse response)
        {
            var responseString = response.ContentString;
            var token = DeserializeToken(responseString);
            UpdateToken(token);
        }

        /// <summary>
        /// ExpiredDate is computed from local time at receipt: expires_in 3600 gives now plus one
        /// hour.
        /// </summary>
        private Token DeserializeToken(string tokenString)
        {
            Token token = JsonConvert.DeserializeObject<Token>(tokenString);
            token.ExpiredDate = DateTime.Now.AddSeconds(token.ExpiresIn);
            return token;
        }
    }

}
