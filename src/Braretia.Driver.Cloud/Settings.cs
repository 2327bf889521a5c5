/*
 * Immutable holder for the driver's configuration: polling intervals, trial length, file paths,
 * keys and the refresh expiry value, all set once through a constructor.
 */
using System;
using System.Collections.Generic;

namespace Braretia.Driver.Cloud
{
    public class Settings
    {
        public int TokenPollingTime { get; private set; }
        public int InfoPollingTime { get; private set; }
        public int FreeTrialTime { get; private set; }
        public string PathToTokenFile { get; private set; }
        public string PathToLicenseFile { get; private set; }
        /// <summary>
        /// The dictionary passed in is stored by reference, so later changes by the caller show
        /// here.
        /// </summary>
        public Dictionary<int, string> Keys { get; private set; }
        public int ExpireRefreshTime { get; private set; }

        public string PathToCache
        {
            get;
            private set;
        }

        /// <summary>
        /// Leaves PathToCache null, so anything that needs a cache path must use the other
        /// constructor.
        /// </summary>
        [Obsolete]
	    public Settings(int tokenPollingTime, int infoPollingTime, int freeTrialTime, string pathToTokenFile, string pathToLicenseFile, Dictionary<int, string> keys, int expireRefreshTime)
	    {
	        TokenPollingTime = tokenPollingTime;
	        InfoPollingTime = infoPollingTime;
	        FreeTrialTime = freeTrialTime;
	        PathToLicenseFile = pathToLicenseFile;
	        PathToTokenFile = pathToTokenFile;
	        Keys = keys;
	        ExpireRefreshTime = expireRefreshTime;
        }

        /// <summary>
        /// Same argument order as the obsolete form, with pathToCache inserted after the license
        /// path.
        /// </summary>
        public Settings(int tokenPollingTime, int infoPollingTime, int freeTrialTime, string pathToTokenFile, string pathToLicenseFile, string pathToCache, Dictionary<int, string> keys, int expireRefreshTime)
        {
            TokenPollingTime = tokenPollingTime;
            InfoPollingTime = infoPollingTime;
            FreeTrialTime = freeTrialTime;
            PathToLicenseFile = pathToLicenseFile;
            PathToTokenFile = pathToTokenFile;
            PathToCache = pathToCache;
            Keys = keys;
            ExpireRefreshTime = expireRefreshTime;
        }
    }
}
