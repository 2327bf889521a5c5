/*
 * Bridges a SIMPL program to the Nest cloud driver service. Init builds the logger and
 * NestDriverService, applies the license, then starts a timed sequence: the token starts after 10
 * s, and 5 s later the service starts and device discovery begins. Each discovered device is cast
 * to Thermostat and registered with the service, and its UpdateUi events are turned into JSON
 * strings raised through OnUpdateUi. Commands arrive as JSON strings, are decoded into
 * SimplCommand and are forwarded by name, and SetCode hands an authorization code to the service.
 */
namespace Braretia.Driver.Nest.Simpl
{
    using System;
    using System.Collections.Generic;
    using Crestron.SimplSharp;
    using Braretia.Driver.Cloud;
    using Braretia.Driver.Helper.Logger;
    using Newtonsoft.Json;

    public class Gateway
    {
        private ILogger _logger;
        /// <summary>
        /// Created in Init, so Init must run before SetCode or SendCommand.
        /// </summary>
        private DriverService _service;

        /// <summary>
        /// Raised with the JSON of an UpdateUiEventArgs for every device update;
        /// SimplThermostat.OnSendUpdate decodes that string.
        /// </summary>
        public event StringEventHadler OnUpdateUi;

        public void Init(string clientId, string clientSecret, string license, string redirectUrl, string projectId)
        {
            this._logger = new Logger().SetLogLevel(LogLevel.Debug).SetOutput(LogOut.Console);

            ConnectionInfo info = new ConnectionInfo(clientId, clientSecret, redirectUrl);
            this._service = new NestDriverService(info, projectId, this._logger);
            this._service.Init();

            this._service.CreateLicense(license);
            // One-shot timer: DelayTokenStart runs 10 s after Init, and it schedules the next step
            // in turn.
            new CTimer(this.DelayTokenStart, 10000);
        }

        public void SetCode(string code)
        {
            this._service.GetToken(code);
        }

        public void SendCommand(string command)
        {
            try
            {
                // The JSON keys are "id", "type" and "value", with "id" landing in Name; bad JSON
                // or a service error is logged at Debug and not passed back to the caller.
                SimplCommand simpl = JsonConvert.DeserializeObject<SimplCommand>(command);
                this._service.SendCommandByName(simpl.Name, simpl.Type, simpl.Value);
            }
            catch (Exception e)
            {
                this._logger.Debug("Error with send command: {0} - {1}", e.Message, e.StackTrace);
            }
        }

        private void DelayTokenStart(object obj)
        {
            this._service.StartToken();
            // Discovery waits a further 5 s after the token has been started.
            new CTimer(this.DelayStart, 5000);
        }

        private void DelayStart(object obj)
        {
            this._logger.Debug("Looking for devices...");
            this._service.Start();

            this.FindDevices();
        }

        private void FindDevices()
        {
            // GetAvailableDevice is passed as the callback that receives the discovered devices.
            this._service.AutoInit(this.GetAvailableDevice);
        }

        private void GetAvailableDevice(IEnumerable<Device> devices)
        {
            foreach (Device device in devices)
            {
                // The cast takes every reported device to be a Thermostat.
                Thermostat thermostat = (Thermostat)device;
                this.AddDevice(thermostat);
            }
        }

        private void AddDevice(Thermostat device)
        {
            try
            {
                this._logger.Debug("Start creating thermostat extenstion. ID: {0}, Name: {1}, Desc: {2}, Manf: {3}, Model: {4}, Type: {5}, Subtype: {6}", device.GetId(), device.GetName(), device.GetDescription(), device.GetManufacturer(), device.GetModel(), device.GetDeviceType(), device.GetDeviceSubtype());
                this._service.AddDevice(device);
                // The subscription is made only after the service accepts the device, so a device
                // that fails registration sends no updates.
                device.UpdateUi += this.SendUpdateUi;
            }
            catch (Exception e)
            {
                // The placeholders are numbered out of order: {1} takes the device id and {0}
                // takes the error message.
                this._logger.Error("Error with creating new instance of thermostat ID : {1}. Error: {0}", e.Message, device.GetId());
            }
        }

        private void SendUpdateUi(object e)
        {
            try
            {
                // A payload that is not a UiEvent gives null here, and the property reads below
                // then throw into the catch.
                UiEvent eventObj = e as UiEvent;

                // Readings are scaled to hundredths to fit SIMPL's ushort, e.g. 21.47 becomes 2147
                // and 45.3 becomes 4530; booleans become 1 or 0.
                UpdateUiEventArgs eventArgs = new UpdateUiEventArgs()
                {
                    Name = eventObj.Name,
                    IsOnline = (ushort)(eventObj.IsOnline ? 1 : 0),
                    CoolHoldTemp = (ushort)Math.Round(eventObj.CoolHoldTemp * 100),
                    HeatHoldTemp = (ushort)Math.Round(eventObj.HeatHoldTemp * 100),
                    Humidity = (ushort)Math.Round(eventObj.Humidity * 100),
                    HvacMode = eventObj.HvacMode,
                    IsCelsius = (ushort)(eventObj.IsCelsius ? 1 : 0),
                    Temperature = (ushort)Math.Round(eventObj.Temperature * 100),
                };

                string json = JsonConvert.SerializeObject(eventArgs);

                this._logger.Debug("Update message: {0}", json);
                // With no handler attached, the invocation throws and the catch below logs it.
                this.OnUpdateUi.Invoke(this, new SimplStringEventArgs { Value = json });
            }
            catch (Exception ex)
            {
                this._logger.Debug("Error with send Update: {0} - {1}", ex.Message, ex.StackTrace);
            }
        }
    }
}
