/*
 * Carries one thermostat state update in a SIMPL-friendly form: flags are 0 or 1 ushorts, and
 * temperatures and humidity are ushort hundredths. Gateway fills and serializes it, and
 * SimplThermostat deserializes it by the camelCase keys below and raises it as event data. The
 * ushort range limits scaled values to 655.35.
 */
namespace Braretia.Driver.Nest.Simpl
{
    using System;
    using Newtonsoft.Json;

    public class UpdateUiEventArgs: EventArgs
    {
        private string name;

        /// <summary>
        /// 1 when the device reports online, otherwise 0.
        /// </summary>
        private ushort isOnline;

        /// <summary>
        /// Hundredths of the reported humidity, e.g. 4530 for 45.3.
        /// </summary>
        private ushort humidity;

        /// <summary>
        /// Hundredths of a degree, e.g. 2150 for 21.5, in the unit given by isCelsius.
        /// </summary>
        private ushort temperature;

        private ushort coolHoldTemp;

        private ushort heatHoldTemp;

        /// <summary>
        /// Mode string passed through unchanged from the device event.
        /// </summary>
        private string hvacMode;

        /// <summary>
        /// 1 when the readings are in Celsius, otherwise 0.
        /// </summary>
        private ushort isCelsius;

        [JsonProperty("name")]
        public string Name
        {
            get => this.name;
            set => this.name = value;
        }

        [JsonProperty("isOnline")]
        public ushort IsOnline
        {
            get => this.isOnline;
            set => this.isOnline = value;
        }

        [JsonProperty("humidity")]
        public ushort Humidity
        {
            get => this.humidity;
            set => this.humidity = value;
        }

        [JsonProperty("temperature")]
        public ushort Temperature
        {
            get => this.temperature;
            set => this.temperature = value;
        }

        [JsonProperty("coolHoldTemp")]
        public ushort CoolHoldTemp
        {
            get => this.coolHoldTemp;
            set => this.coolHoldTemp = value;
        }

        [JsonProperty("heatHoldTemp")]
        public ushort HeatHoldTemp
        {
            get => this.heatHoldTemp;
            set => this.heatHoldTemp = value;
        }

        [JsonProperty("hvacMode")]
        public string HvacMode
        {
            get => this.hvacMode;
            set => this.hvacMode = value;
        }

        [JsonProperty("isCelsius")]
        public ushort IsCelsius
        {
            get => this.isCelsius;
            set => this.isCelsius = value;
        }
    }
}
