/*
 * Tests the cache and license services, each against a temp file of its own. The cache test saves
 * values and reads them back by device and name. The license tests write a trial date into the
 * file, or leave none, and record every level raised through LicenseStatusUpdate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Braretia.Driver.Cloud.Implementation;
using Braretia.Driver.Helper.Logger;
using Braretia.Driver.License;
using Newtonsoft.Json;
using Xunit;

namespace Braretia.Driver.Tests
{
    public class CloudTests
    {
        [Fact]
        public void CacheReadsTheLatestValueOfThatDeviceAndName()
        {
            var cache = new CacheService(Path.GetTempFileName(), new Logger());
            cache.Save("device1", "heat", 20);
            // This second save under the same device and name replaces 20, so the read below
            // expects 21.
            cache.Save("device1", "heat", 21);
            cache.Save("device1", "mode", "HEAT");

            Assert.Equal(21, cache.Read<int>("device1", "heat"));
            Assert.Equal("HEAT", cache.Read<string>("device1", "mode"));
            // A name never saved for the device reads as null.
            Assert.Null(cache.Read<string>("device1", "cool"));
        }

        [Fact]
        public void AnEndedTrialRaisesLevelZeroAndAnUnknownLicenseUnlocksNothing()
        {
            var file = Path.GetTempFileName();
            // The trial date is 31 days back, one day more than the 30 given to the constructor
            // below.
            File.WriteAllText(file, JsonConvert.SerializeObject(DateTime.Now.AddDays(-31)));
            var levels = new List<int>();
            var service = new LicenseService(new Dictionary<int, string>(), 30, file, new Logger());
            service.LicenseStatusUpdate += levels.Add;

            // The dictionary of licenses is empty, so "unknown" matches none of them.
            service.CreateLicense("unknown");
            service.StartTrial();
            service.Dispose();

            // A single level 0 is expected, and no level is raised for the unknown license.
            Assert.Equal(new[] { 0 }, levels);
        }

        [Fact]
        public void ARunningTrialKeepsTheLevel()
        {
            // Unlike GetTempFileName, this path names a file that does not exist yet, so no trial
            // date is stored before StartTrial.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            var levels = new List<int>();
            var service = new LicenseService(new Dictionary<int, string>(), 30, file, new Logger());
            service.LicenseStatusUpdate += levels.Add;

            service.StartTrial();
            service.Dispose();

            Assert.Empty(levels);
        }
    }
}
