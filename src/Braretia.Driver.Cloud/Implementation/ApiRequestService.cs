/*
 * Sends device requests to the cloud API over an asynchronous HTTPS client, using the latest
 * access token given to UpdateToken. It subscribes to the device service's SendUpdateState in its
 * constructor, so every serialized device update becomes an action request here. Each response
 * must be a completed transfer with HTTP 200 before its body is handed back: action replies go to
 * UpdateDevice and then trigger a full state read, multi-device reads go to GetMultiDevices and
 * single reads to GetSingleDevice.
 */
using System;
using Crestron.SimplSharp.Net.Https;
using Braretia.Driver.Helper.Https;
using Braretia.Driver.Helper.Logger;

namespace Braretia.Driver.Cloud.Implementation
{
    public class ApiRequestService : IApiRequestService
    {
        private IHttpsClientAsync _client;
        private IApiRequestFactory _requestFactory;
        private ILogger _logger;
        /// <summary>
        /// Null until UpdateToken is first called; replaced whole on each refresh.
        /// </summary>
        private Token _token;
        private DeviceService _service;

        /// <summary>
        /// All four arguments are required; the subscription at the end keeps this object reachable
        /// from the service for as long as the handler stays attached.
        /// </summary>
        public ApiRequestService(IHttpsClientAsync client, DeviceService service, IApiRequestFactory requestFactory, ILogger logger)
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
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            _service = service;

            _service.SendUpdateState += UpdateDeviceState;

        }

        public void UpdateToken(Token token)
        {
            _token = token;
            _logger.Debug("Get new Access Token for request service");
        }

        /// <summary>
        /// Body is the JSON text produced by the device service; failures while building or sending
        /// are logged at Information level and not retried.
        /// </summary>
        public void UpdateDeviceState(string id, string body)
        {
            try
            {
                var request = _requestFactory.NewActionRequest(_token.AccessToken, id, body);
                _logger.Debug("Send New Update Request. URL: {0}, TYPE: {1}, BODY: {2}", request.Url.ToString(), request.RequestType, request.ContentString);
                _client.SendRequestAsync(request, UpdateHandler);
            }
            catch (Exception e)
            {
                _logger.Information("Error with sending New Info Request: {0} - {1}", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Returns without sending anything when no token has arrived yet.
        /// </summary>
        public void GetDeviceState(string id)
        {
            try
            {
                if (!CheckToken())
                {
                    return;
                }
                var request = _requestFactory.NewDeviceInfoRequest(_token.AccessToken, id);
                _logger.Debug("Send New Info Request. URL: {0}, TYPE: {1}", request.Url.ToString(), request.RequestType);
                _client.SendRequestAsync(request, GetHandler);
            }
            catch (Exception e)
            {
                _logger.Information("Error with sending New Info Request: {0}", e.Message);
            }
        }

        /// <summary>
        /// Asks for every device at once; the reply goes through GetAllHandler, which may also
        /// serve device initialization.
        /// </summary>
        public void GetDevicesStates()
        {
            try
            {
                var request = _requestFactory.NewDeviceInfoRequest(_token.AccessToken);
                _logger.Debug("Send New Info Request. URL: {0}, TYPE: {1}", request.Url.ToString(), request.RequestType);
                _client.SendRequestAsync(request, GetAllHandler);
            }
            catch (Exception e)
            {
                _logger.Information("Error with sending New Info Request: {0}", e.Message);
            }
        }

        /// <summary>
        /// After the action reply is applied, the full state is read again so every device reflects
        /// the cloud's current values.
        /// </summary>
        private void UpdateHandler(HttpsClientResponse response, HTTPS_CALLBACK_ERROR error)
        {
            if (!CheckResponse(response, error)) return;
            _logger.Debug("Get new response with body: {0}", response.ContentString);
            _service.UpdateDevice(response.ContentString);
            GetDevicesStates();
        }

        private void GetAllHandler(HttpsClientResponse response, HTTPS_CALLBACK_ERROR error)
        {
            if (!CheckResponse(response, error)) return;
            _service.GetMultiDevices(response.ContentString);
        }

        private void GetHandler(HttpsClientResponse response, HTTPS_CALLBACK_ERROR error)
        {
            if (!CheckResponse(response, error)) return;
            _service.GetSingleDevice(response.ContentString);
        }

        /// <summary>
        /// Transport errors are checked before the status code is read; only status 200 passes, so
        /// for example a 204 reply counts as an error.
        /// </summary>
        private bool CheckResponse(HttpsClientResponse response, HTTPS_CALLBACK_ERROR error)
        {
            if (error != HTTPS_CALLBACK_ERROR.COMPLETED)
            {
                _logger.Information("Error with getting response: {0}", error);
                return false;
            }

            if (response.Code != (int)HttpsStatusCode.Ok)
            {
                _logger.Information("Error code: {0}", response.Code);
                return false;
            }
            return true;
        }

        private bool CheckToken()
        {
            return _token != null;
        }
    }
}
