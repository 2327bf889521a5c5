using System.Collections.Generic;
using Braretia.Driver.Cloud;
using Braretia.Driver.Helper.Https;
using Braretia.Driver.Helper.Logger;

namespace Braretia.Driver.Nest
{
    /// <summary>
    /// The driver service for the thermostats of one Nest project.
    /// </summary>
    public class NestDriverService : DriverService
    {
        private readonly RequestFactory _requestFactory;

        public NestDriverService(ConnectionInfo connectionInfo, string projectId, ILogger logger)
            : base(connectionInfo, logger)
        {
            // This one factory serves both API and auth requests.
            _requestFactory = new RequestFactory(projectId);
        }

        /// <summary>
        /// Token refresh every 50 minutes (Google's access token lasts an hour), polling every 10 seconds,
        /// a 30 days free trial, and no licence key.
        /// </summary>
        protected override Settings GetSettings()
        {
            return new Settings(50, 10, 30, "nest_token.json", "nest_license.json", "nest_cache.json", new Dictionary<int, string>(), 10);
        }

        protected override IApiRequestFactory GetApiRequestFactory()
        {
            return _requestFactory;
        }

        protected override IAuthRequestFactory GetAuthRequestFactory()
        {
            return _requestFactory;
        }

        protected override DeviceService GetDeviceService()
        {
            // Each call builds a new device service that shares this driver's logger.
            return new NestDeviceService(Logger);
        }

        protected override IHttpsClientAsync GetHttpClient()
        {
            // Each call returns a new client.
            return new HttpsClientAsync();
        }
    }
}
