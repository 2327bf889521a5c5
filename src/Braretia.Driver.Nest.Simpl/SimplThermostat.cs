/*
 * Represents one thermostat on the SIMPL side, identified by the name given to Init. The setters
 * turn SIMPL values into SimplCommand JSON strings and return them for the caller to pass on to
 * Gateway.SendCommand. OnSendUpdate takes Gateway's update JSON and raises OnUpdateUi only when
 * the update's name matches this thermostat.
 */
namespace Braretia.Driver.Nest.Simpl
{
    using System;
    using Braretia.Driver.Helper.Logger;
    using Newtonsoft.Json;

    public class SimplThermostat
    {
        private string _name;

        private ILogger _logger;

        public event UpdateUiEventHadler OnUpdateUi;

        public void Init(string name)
        {
            this._name = name;
            this._logger = new Logger().SetLogLevel(LogLevel.Debug).SetOutput(LogOut.Console);
        }

        public string SetHvacMode(ushort mode)
        {
            string newMode = string.Empty;

            // Codes 1 to 4 map to the mode strings; any other code leaves the mode empty, and the
            // command is still built.
            if (mode == 1)
            {
                newMode = "HEATCOOL";
            }

            if (mode == 2)
            {
                newMode = "HEAT";
            }

            if (mode == 3)
            {
                newMode = "COOL";
            }

            if (mode == 4)
            {
                newMode = "OFF";
            }

            return this.SendCommand("hvacMode", newMode);
        }

        public string SetCoolSetpoint(ushort value)
        {
            // The input is in hundredths, reversing Gateway's scaling: 2150 becomes 21.5.
            double convertedValue = value / 100.0;
            return this.SendCommand("coolHoldTemp", convertedValue);
        }

        public string SetHeatSetpoint(ushort value)
        {
            double convertedValue = value / 100.0;
            return this.SendCommand("heatHoldTemp", convertedValue);
        }

        public void OnSendUpdate(string msg)
        {
            this._logger.Debug("Thermostat with id: {0} gor msg: {1}", this._name, msg);
            UpdateUiEventArgs eventArgs = JsonConvert.DeserializeObject<UpdateUiEventArgs>(msg);
            // Every thermostat receives every update string, so each one keeps only those carrying
            // its own name.
            if (eventArgs.Name != this._name)
            {
                return;
            }

            // With no handler attached, this invocation throws.
            this.OnUpdateUi.Invoke(this, eventArgs);
        }

        private string SendCommand(string type, object value)
        {
            SimplCommand command = new SimplCommand() { Name = this._name, Type = type, Value = value };
            return JsonConvert.SerializeObject(command);
        }
    }
}
