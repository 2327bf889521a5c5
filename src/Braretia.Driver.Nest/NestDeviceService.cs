/*
 * Parses the API's JSON answers. InitDevices makes a Thermostat for each listed device of the
 * thermostat type. The state methods match each device in a list, or a single device, to its
 * object by the last segment of its resource name, and let that object read its own JSON. Command
 * answers are only logged.
 */
using System.Collections.Generic;
using System.Linq;
using Braretia.Driver.Cloud;
using Braretia.Driver.Helper.Logger;
using Newtonsoft.Json.Linq;

namespace Braretia.Driver.Nest
{
    /// <summary>
    /// Reads the Smart Device Management API's device answers.
    /// </summary>
    public class NestDeviceService : DeviceService
    {
        private const string ThermostatType = "sdm.devices.types.THERMOSTAT";

        public NestDeviceService(ILogger logger) : base(logger)
        {
        }

        public override IEnumerable<Device> InitDevices(string response)
        {
            var thermostats = new List<Device>();
            foreach (var device in JObject.Parse(response)["devices"])
            {
                if ((string)device["type"] != ThermostatType)
                {
                    continue;
                }
                // A non-empty custom name is used; otherwise the displayName of the first parent
                // relation names the thermostat.
                var name = (string)device.SelectToken("traits['sdm.devices.traits.Info'].customName");
                if (string.IsNullOrEmpty(name))
                {
                    name = (string)device["parentRelations"][0]["displayName"];
                }
                thermostats.Add(new Thermostat(GetId(device), name, null, Logger));
            }
            return thermostats;
        }

        public override void GetDevicesState(string response)
        {
            foreach (var device in JObject.Parse(response)["devices"])
            {
                UpdateState(device);
            }
        }

        public override void GetDeviceState(string response)
        {
            UpdateState(JObject.Parse(response));
        }

        public override void UpdateDeviceState(string response)
        {
            Logger.Debug("Command is executed: {0}", response);
        }

        private void UpdateState(JToken device)
        {
            var thermostat = GetDevice(GetId(device));
            // A device with no object for its id is skipped.
            if (thermostat != null)
            {
                thermostat.GetDeviceState((string)device["type"], device);
            }
        }

        private static string GetId(JToken device)
        {
            // A resource name of enterprises/p/devices/abc gives the id abc.
            return ((string)device["name"]).Split('/').Last();
        }
    }
}
