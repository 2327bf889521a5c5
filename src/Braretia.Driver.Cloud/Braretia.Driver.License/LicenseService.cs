/*
 * Sets the driver's licence level. CreateLicense looks the given string up among the key values
 * and, on a match, marks the service licensed and raises LicenseStatusUpdate with that key's
 * level. StartTrial, unless the service is already licensed, records the first start time in the
 * licence file and checks the trial at once and then hourly, raising level 0 once it has run out.
 * CreateLicense must therefore come before StartTrial, and LicenseStatusUpdate is invoked without
 * a null check, so it needs a subscriber first.
 */
using System;
using System.Collections.Generic;
using Braretia.Driver.Helper.FileWrapper;
using Braretia.Driver.Helper.Logger;
using Crestron.SimplSharp;
using Newtonsoft.Json;

namespace Braretia.Driver.License
{
    /// <summary>
    /// Checks the licence against the keys; without a valid one, runs the free trial from the first start
    /// (kept in the licence file) and raises level 0 once it is over.
    /// </summary>
    public class LicenseService
    {
        #region Private Fields

        private const long CheckPeriodInMs = 60 * 60 * 1000;

        private readonly Dictionary<int, string> _keys;

        private readonly int _freeTrialTime;

        private readonly string _licenseFile;

        private readonly ILogger _logger;

        private readonly FileService _fileService;

        private bool _isLicensed;

        private CTimer _timer;

        #endregion

        public event Action<int> LicenseStatusUpdate;

        #region Constructors

        public LicenseService(Dictionary<int, string> keys, int freeTrialTime, string licenseFile, ILogger logger)
        {
            if (keys == null)
            {
                throw new ArgumentNullException("keys");
            }
            _keys = keys;
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            _logger = logger;
            _freeTrialTime = freeTrialTime;
            _licenseFile = licenseFile;
            _fileService = new FileService(logger);
        }

        #endregion

        #region Methods

        public void CreateLicense(string license)
        {
            // The first matching entry in enumeration order wins; an empty key table, as the Nest
            // settings pass, never matches, which leaves only the trial.
            foreach (var key in _keys)
            {
                if (key.Value == license)
                {
                    _isLicensed = true;
                    _logger.Information("License is valid. Level: {0}", key.Key);
                    LicenseStatusUpdate(key.Key);
                    return;
                }
            }
            _logger.Information("License is not valid");
        }

        public void StartTrial()
        {
            if (_isLicensed)
            {
                return;
            }
            // The start time is written only when the file is missing or empty, so the trial keeps
            // counting across restarts.
            if (!_fileService.IsFileExist(_licenseFile) || _fileService.IsFileEmpty(_licenseFile))
            {
                _fileService.WriteFile(_licenseFile, JsonConvert.SerializeObject(DateTime.Now));
            }
            CheckTrial(null);
            _timer = new CTimer(CheckTrial, null, CheckPeriodInMs, CheckPeriodInMs);
        }

        public void Dispose()
        {
            if (_timer != null)
            {
                _timer.Dispose();
            }
        }

        private void CheckTrial(object userSpecific)
        {
            var start = JsonConvert.DeserializeObject<DateTime>(_fileService.ReadFile(_licenseFile));
            // A 30-day trial begun 29.5 days ago leaves 0.5, logged as "0.5 days left"; at 30 days
            // or more nothing is left, and level 0 is raised again on every hourly check.
            var daysLeft = (start.AddDays(_freeTrialTime) - DateTime.Now).TotalDays;
            if (daysLeft > 0)
            {
                _logger.Information("Free trial: {0:0.#} days left", daysLeft);
                return;
            }
            _logger.Information("Free trial period is ended");
            LicenseStatusUpdate(0);
        }

        #endregion
    }
}
