/*
 * Translates between the SDM thermostat JSON and the UI's values. ConvertGetState reads the mode,
 * setpoints, scale, connectivity, temperature and humidity into a UiEvent, and keeps the mode, the
 * Celsius setpoints and the scale in fields. ConvertUpdateState uses those fields to build one
 * command: a mode change, a range in HEATCOOL mode, or a single setpoint in HEAT or COOL mode. A
 * state read must come before setpoint commands, since without a known mode only mode commands are
 * built.
 */
using System;
using System.Collections.Generic;
using Braretia.Driver.Cloud;
using Braretia.Driver.Helper.Logger;
using Braretia.Driver.Nest.RequestBody;
using Braretia.Driver.Nest.Response;
using Newtonsoft.Json.Linq;

namespace Braretia.Driver.Nest
{
    /// <summary>
    /// A Nest thermostat: its traits become the UI state, and the UI's commands become SDM commands.
    /// The API speaks Celsius; the UI gets and sends temperatures in the thermostat's own scale.
    /// </summary>
    public class Thermostat : Device
    {
        private const string Traits = "sdm.devices.traits.";
        private const string SetpointCommand = "sdm.devices.commands.ThermostatTemperatureSetpoint.";

        private string _mode;
        private double _heatCelsius;
        private double _coolCelsius;
        /// <summary>
        /// Stays true until a state read finds FAHRENHEIT, so setpoints sent before any read are
        /// taken as Celsius.
        /// </summary>
        private bool _isCelsius = true;

        public Thermostat(string id, string name, ICacheService cacheService, ILogger logger)
            : base(id, name, cacheService, logger)
        {
        }

        public override string GetDescription()
        {
            return "Google Nest Thermostat";
        }

        public override string GetManufacturer()
        {
            return "Google";
        }

        public override string GetModel()
        {
            return "Nest Thermostat";
        }

        public override string GetDeviceType()
        {
            return "sdm.devices.types.THERMOSTAT";
        }

        public override string GetDeviceSubtype()
        {
            return "THERMOSTAT";
        }

        protected override object InitValue()
        {
            return null;
        }

        protected override object ConvertGetState(string type, object value)
        {
            var traits = ((JToken)value)["traits"];
            var setpoint = traits[Traits + "ThermostatTemperatureSetpoint"];
            _mode = Trait<HvacMode>(traits, "ThermostatMode").Mode;
            // A missing setpoint value keeps the last known one, which a later HEATCOOL range
            // needs for its other bound.
            _heatCelsius = (double?)setpoint?["heatCelsius"] ?? _heatCelsius;
            _coolCelsius = (double?)setpoint?["coolCelsius"] ?? _coolCelsius;
            // Anything but FAHRENHEIT, a missing Settings trait included, counts as Celsius.
            _isCelsius = (string)traits.SelectToken("['sdm.devices.traits.Settings'].temperatureScale") != "FAHRENHEIT";

            // Only a status of exactly ONLINE counts as online, and missing humidity reads as 0.
            return new UiEvent
            {
                Name = GetName(),
                IsOnline = (string)traits.SelectToken("['sdm.devices.traits.Connectivity'].status") == "ONLINE",
                Temperature = ToScale(Trait<Temperature>(traits, "Temperature").Value),
                Humidity = (double?)traits.SelectToken("['sdm.devices.traits.Humidity'].ambientHumidityPercent") ?? 0,
                HeatHoldTemp = ToScale(_heatCelsius),
                CoolHoldTemp = ToScale(_coolCelsius),
                HvacMode = _mode,
                IsCelsius = _isCelsius,
            };
        }

        protected override object ConvertUpdateState(string type, object value)
        {
            if (type == "hvacMode")
            {
                return new Request { Command = "sdm.devices.commands.ThermostatMode.SetMode", Params = new HvacMode { Mode = (string)value } };
            }
            if (type != "heatHoldTemp" && type != "coolHoldTemp")
            {
                return null;
            }

            bool isHeat = type == "heatHoldTemp";
            // Fahrenheit input is turned back into Celsius: 68 gives (68 - 32) * 5 / 9 = 20.
            double celsius = _isCelsius ? Convert.ToDouble(value) : (Convert.ToDouble(value) - 32) * 5 / 9;
            if (_mode == "HEATCOOL")
            {
                // The other bound comes from the last state read: with heat 20 and cool 24, a new
                // cool of 25 sends the range 20 to 25.
                var range = new ThermostatSetpoint { HeatCelsius = isHeat ? celsius : _heatCelsius, CoolCelsius = isHeat ? _coolCelsius : celsius };
                return new Request { Command = SetpointCommand + "SetRange", Params = range };
            }
            // In any other case, such as OFF mode or a heat setpoint while in COOL, no command is
            // built.
            if (_mode != (isHeat ? "HEAT" : "COOL"))
            {
                return null;
            }
            return new Request
            {
                Command = SetpointCommand + (isHeat ? "SetHeat" : "SetCool"),
                Params = new Dictionary<string, double> { { isHeat ? "heatCelsius" : "coolCelsius", celsius } },
            };
        }

        protected override IEnumerable<object> ConvertUpdateStateBuffer()
        {
            return new object[0];
        }

        /// <summary>
        /// A missing trait gives a default-constructed T instead of null, so callers can read its
        /// members directly.
        /// </summary>
        private static T Trait<T>(JToken traits, string name) where T : new()
        {
            var trait = traits[Traits + name];
            return trait == null ? new T() : trait.ToObject<T>();
        }

        private double ToScale(double celsius)
        {
            // 20 °C shows as 20 * 9 / 5 + 32 = 68 on a Fahrenheit thermostat.
            return _isCelsius ? celsius : celsius * 9 / 5 + 32;
        }
    }
}
