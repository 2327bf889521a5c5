/*
 * Keeps the list of devices and routes traffic between them and the cloud. Commands looked up by
 * id or name go to a device's SendUpdateState; the device's SendUpdate event comes back here, is
 * serialized to JSON and raised as SendUpdateState for the request layer. Raw response strings are
 * handed to the subclass parsers, and the first multi-device response after GetAvaliableThermostat
 * is assigned is used to build devices instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braretia.Driver.Helper.Logger;
using Newtonsoft.Json;

namespace Braretia.Driver.Cloud
{
    public abstract class DeviceService
    {
        protected ILogger Logger;

        private List<Device> _devices;

        /// <summary>
        /// Set by assigning GetAvaliableThermostat and cleared only after InitDevices succeeds.
        /// </summary>
        private bool isInitilizationMode;

        public event Action<string, string> SendUpdateState;
        /// <summary>
        /// Starts at 1000; only the exact value 0 blocks outgoing updates.
        /// </summary>
        public int LicenseLevel { get; set; }

        public Action<IEnumerable<Device>> GetAvaliableThermostat 
        {
            get
            {
                return _getAvaliableThermostat;
            }
            // Assigning a callback, even the same one again, re-arms initialization so the next
            // multi-device response is used to build devices.
            set 
            { 
                isInitilizationMode = true; 
                _getAvaliableThermostat = value; 
            }
        }
        private Action<IEnumerable<Device>> _getAvaliableThermostat;

        public abstract void GetDeviceState(string response);
        public abstract void GetDevicesState(string response);
        public abstract IEnumerable<Device> InitDevices(string response);
        public abstract void UpdateDeviceState(string response);

        public DeviceService(ILogger logger)
        {
            _devices = new List<Device>();
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            Logger = logger;
            LicenseLevel = 1000;
            Logger.Debug("Thermostat service is init");
        }

        public void GetSingleDevice(string response)
        {
            GetDeviceState(response);
        }

        public void UpdateDevice(string response)
        {
            UpdateDeviceState(response);
        }

        /// <summary>
        /// On a parse failure during initialization the mode stays on, the error is logged, and the
        /// same response is also passed to GetDevicesState; the next response then tries
        /// initialization again.
        /// </summary>
        public void GetMultiDevices(string response)
        {
            if (isInitilizationMode)
            {
                try
                {
                    IEnumerable<Device> devices = InitDevices(response);
                    isInitilizationMode = false;
                    // Devices returned here are not added to the list automatically; the callback
                    // must call AddDevice for each one that should receive commands.
                    _getAvaliableThermostat(devices);
                    return;
                }
                catch (Exception e)
                {
                    Logger.Information("Error with init. {0}", e.Message);
                }
            }
            GetDevicesState(response);
        }

        /// <summary>
        /// Subscribing here is what connects a device's outgoing updates to SendUpdateState; adding
        /// the same device twice subscribes it twice.
        /// </summary>
        public void AddDevice(Device device)
        {
            _devices.Add(device);
            device.SendUpdate += UpdateRequest;
            Logger.Debug("Add new device with ID: {0}", device.GetId());
        }

        /// <summary>
        /// Example: id "a1" and a state object become SendUpdateState("a1", the object's JSON
        /// text).
        /// </summary>
        private void UpdateRequest(string id, object request)
        {
            if (LicenseLevel == 0)
            {
                Logger.Information("Free trial period is ended");
                return;
            }
            var body = JsonConvert.SerializeObject(request);
            SendUpdateState(id, body);
        }

        /// <summary>
        /// Returns null when no device has the id; with duplicates the first added wins.
        /// </summary>
        protected Device GetDevice(string id)
        {
            return _devices.Where(d => d.GetId() == id).FirstOrDefault();
        }

        /// <summary>
        /// Matches on name, taking the first device added with that name; exceptions are logged at
        /// Debug level only.
        /// </summary>
        public void SendCommandByName(string name, string type, object value)
        {
            try
            {
                Device device = _devices.FirstOrDefault(d => d.GetName() == name);

                Send(device, type, value);
            }
            catch (Exception ex)
            {
                Logger.Debug("Error with send command: {0} - {1}", ex.Message, ex.StackTrace);
            }
        }

        public void SendCommand(string id, string type, object value)
        {
            try
            {
                Device device = GetDevice(id);

                Send(device, type, value);
            }
            catch (Exception ex)
            {
                Logger.Debug("Error with send command: {0} - {1}",ex.Message, ex.StackTrace);
            }
        }

        private void Send(Device device, string type, object value)
        {
            // Unknown ids and names end here without any log entry.
            if (device == null) return;
            Logger.Debug("Command for device id: {0}", device.GetId());
            device.SendUpdateState(type, value);
        }
    }
}
