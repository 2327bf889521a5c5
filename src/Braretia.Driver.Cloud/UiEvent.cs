namespace Braretia.Driver.Cloud
{
    /// <summary>
    /// A device's state as the UI shows it.
    /// </summary>
    public class UiEvent
    {
        public string Name { get; set; }
        public bool IsOnline { get; set; }
        /// <summary>
        /// Temperature and both hold temperatures are in the scale that IsCelsius names, and
        /// Humidity is a percentage.
        /// </summary>
        public double Temperature { get; set; }
        public double Humidity { get; set; }
        public double HeatHoldTemp { get; set; }
        public double CoolHoldTemp { get; set; }
        public string HvacMode { get; set; }
        public bool IsCelsius { get; set; }
    }
}
