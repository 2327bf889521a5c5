/*
 * Abstract base class that builds a cloud driver's services from settings, an HTTP client and
 * request factories, all supplied by a subclass. It then exposes calls to start and stop, manage
 * the license and token, and send commands. Init must run before any other call, because it
 * creates every service these methods use. Init builds them in a fixed order: timer, license
 * service, device service, API service, then token service. Once started, each timer alarm calls
 * the API service's GetDevicesStates.
 */
using System;
using System.Collections.Generic;
using Braretia.Driver.Cloud.Implementation;
using Braretia.Driver.Helper.Https;
using Braretia.Driver.Helper.Logger;
using Braretia.Driver.Helper.Timer;
using Braretia.Driver.License;

namespace Braretia.Driver.Cloud
{
    public abstract class DriverService
    {
        #region Private Fields

        /// <summary>
        /// Passed to the auth request service when the token service is built.
        /// </summary>
        private readonly ConnectionInfo _connectionInfo;

        private TokenService _tokenService;

        private IAuthRequestService _authService;

        private IApiRequestService _apiRequestService;

        private LicenseService _licenseService;

        /// <summary>
        /// Polling timer; while started, its alarm calls GetDevicesStates, and its interval comes
        /// from Settings.InfoPollingTime.
        /// </summary>
        private RefreshTimer _timer;

        private DeviceService _deviceService;
        #endregion

        #region Protected Properties

        protected ILogger Logger { get; private set; }

        #endregion

        #region Public Properties

        public ICacheService CacheService { get; private set; }

        /// <summary>
        /// When true, license status updates set the device service's level to 1000 instead of the
        /// reported level.
        /// </summary>
        public bool IsFreeLicense { get; set; }

        #endregion
        #region Constructors

        /// <summary>
        /// The logger is checked before connectionInfo, so if both are null the exception names
        /// logger. No services exist yet, so Init must be called before any other method.
        /// </summary>
        public DriverService(ConnectionInfo connectionInfo, ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            Logger = logger;

            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo");
            }
            _connectionInfo = connectionInfo;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Both services are created in Init, so this call needs Init to have run first.
        /// </summary>
        public void StartToken()
        {
            _tokenService.Start();
            _licenseService.StartTrial();
        }
        public void Start()
        {
            try
            {
                // Any exception thrown while wiring or starting the timer is logged and not
                // rethrown to the caller.
                _timer.TimerAlarm += _apiRequestService.GetDevicesStates;
                _timer.Start();
                Logger.Information("Thermostat services are started");
            }
            catch (Exception ex)
            {
                Logger.Error("Error with start polling: {0}", ex.Message);
            }
        }

        public void Stop()
        {
            // Removes the handler that Start added, then stops the timer; the license service
            // keeps running and is disposed only in Dispose.
            _timer.TimerAlarm -= _apiRequestService.GetDevicesStates;
            _timer.Stop();

            _tokenService.Stop();
            Logger.Information("Thermostat services are stopped");
        }
        /// <summary>
        /// Unlike Stop, this disposes the token and license services instead of only stopping the
        /// token service.
        /// </summary>
        public void Dispose()
        {
            _timer.TimerAlarm -= _apiRequestService.GetDevicesStates;
            _timer.Stop();

            _tokenService.Dispose();
            _licenseService.Dispose();

            Logger.Information("Thermostat services are disposed");
        }

        public void CreateLicense(string license)
        {
            _licenseService.CreateLicense(license);
        }
        public void GetToken(string code)
        {
            _tokenService.GetToken(code);
        }

        /// <summary>
        /// The callback is stored on the device service before GetDevicesStates runs, so it is
        /// already set when that first request is made.
        /// </summary>
        public void AutoInit(Action<IEnumerable<Device>> GetAvaliableThermostat)
        {
            _deviceService.GetAvaliableThermostat = GetAvaliableThermostat;
            _apiRequestService.GetDevicesStates();
        }

        public void AddDevice(Device device)
        {
            _deviceService.AddDevice(device);
        }

        /// <summary>
        /// Order matters: the API service is built with the device service, and the token service
        /// is handed the API service's UpdateToken, so each must exist before the next step.
        /// </summary>
        public void Init()
        {
            InitTimer();
            InitLicenseService();
            InitDeviceService();
            InitApiService();
            InitTokenService(_apiRequestService.UpdateToken);

            // With no cache path configured, no CacheService is created here.
            if (string.IsNullOrEmpty(GetSettings().PathToCache)) return;

            CacheService = new CacheService(GetSettings().PathToCache, Logger);
        }

        public void SendCommand(string id, string type, object value)
        {

            Logger.Debug("Command. Id: {0}, type: {1}, value: {2}", id, type, value);

            _deviceService.SendCommand(id, type, value);
        }

        public void SendCommandByName(string name, string type, object value)
        {

            Logger.Debug("Command. Name: {0}, type: {1}, value: {2}", name, type, value);

            _deviceService.SendCommandByName(name, type, value);
        }

        private void InitTimer()
        {
            var time = GetSettings().InfoPollingTime;
            _timer = new RefreshTimer(time);
        }
        #endregion

        #region Inits Services

        private void InitDeviceService()
        {
            _deviceService = GetDeviceService();
        }

        private void InitApiService()
        {
            try
            {
                var httpClient = GetHttpClient();
                var apiFactory = GetApiRequestFactory();

                // Construction errors are logged and swallowed, which leaves _apiRequestService
                // unassigned.
                _apiRequestService = new ApiRequestService(httpClient, _deviceService, apiFactory, Logger);
                Logger.Debug("Api service is init");
            }
            catch (Exception ex)
            {
                Logger.Error("Error with init api service: {0}", ex.Message);
            }
        }

        /// <summary>
        /// updateToken is the API service's UpdateToken, so tokens from the token service reach the
        /// API requests. The polling time, the token cache file and the refresh time all come from
        /// settings.
        /// </summary>
        private void InitTokenService(Action<Token> updateToken)
        {
            try
            {
                var httpClient = GetHttpClient();
                var authApiFactory = GetAuthRequestFactory();
                int tokenTime = GetSettings().TokenPollingTime;
                string tokenCachePath = GetSettings().PathToTokenFile;
                int tokenRefreshTime = GetSettings().ExpireRefreshTime;

                _authService = new AuthRequestService(httpClient, Logger, authApiFactory, _connectionInfo);
                _tokenService = new TokenService(tokenTime, tokenCachePath, _authService, updateToken, tokenRefreshTime, Logger);
                Logger.Debug("Auth service is init");
            }
            catch (Exception ex)
            {

                Logger.Error("Error with init auth service: {0}", ex.Message);
            }
        }

        private void InitLicenseService()
        {
            try
            {
                Dictionary<int, string> keysDictionary = GetSettings().Keys;
                int freeTrialTime = GetSettings().FreeTrialTime;
                string licesnseFile = GetSettings().PathToLicenseFile;

                // License keys, trial length and license file path come from settings, and status
                // changes are routed to LicenseStatusUpdate.
                _licenseService = new LicenseService(keysDictionary, freeTrialTime, licesnseFile, Logger);

                _licenseService.LicenseStatusUpdate += LicenseStatusUpdate;
                Logger.Debug("License service is init");
            }
            catch (Exception ex)
            {
                Logger.Error("Error with init license service. {0}", ex.Message);
            }
        }

        /// <summary>
        /// For example, a reported level of 2 becomes 1000 when IsFreeLicense is true and stays 2
        /// otherwise.
        /// </summary>
        private void LicenseStatusUpdate(int licenseLevel)
        {
            _deviceService.LicenseLevel = IsFreeLicense ? 1000 : licenseLevel;
        }
        #endregion

        #region Abstract Methods

        /// <summary>
        /// Called again for each value read during Init and InitTimer rather than cached.
        /// </summary>
        protected abstract Settings GetSettings();

        protected abstract IApiRequestFactory GetApiRequestFactory();

        protected abstract IAuthRequestFactory GetAuthRequestFactory();

        protected abstract DeviceService GetDeviceService();

        protected abstract IHttpsClientAsync GetHttpClient();
        #endregion
    }
}
