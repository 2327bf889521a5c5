using Newtonsoft.Json;

namespace Braretia.Driver.Nest.Response
{
    /// <summary>
    /// Heating/cooling mode reported by the device.
    /// </summary>
    public class HvacMode
    {
        [JsonProperty("mode")]
        public string Mode { get; set; }
    }

    /// <summary>
    /// Ambient temperature reported by the device.
    /// </summary>
    public class Temperature
    {
        /// <summary>
        /// Json.NET leaves a missing field at 0, so an absent reading looks like 0 °C.
        /// </summary>
        [JsonProperty("ambientTemperatureCelsius")]
        public double Value { get; set; }
    }

    /// <summary>
    /// Fan timer state reported by the device.
    /// </summary>
    public class Fan
    {
        [JsonProperty("timerMode")]
        public string TimerMode { get; set; }
    }

    /// <summary>
    /// Heat and cool setpoints reported by the device.
    /// </summary>
    public class ThermostatSetpoint
    {
        /// <summary>
        /// A missing setpoint also stays 0. Only the field matching the active mode may be present.
        /// </summary>
        [JsonProperty("heatCelsius")]
        public double HeatCelsius { get; set; }

        [JsonProperty("coolCelsius")]
        public double CoolCelsius { get; set; }
    }
}
