/*
 * Carries one thermostat command as JSON: the target under "id", the setting under "type" and its
 * value. SimplThermostat builds and serializes it, and Gateway deserializes it and forwards the
 * three fields.
 */
namespace Braretia.Driver.Nest.Simpl
{
    using Newtonsoft.Json;

    public class SimplCommand
    {
        private string name;

        private string type;

        /// <summary>
        /// Typed as object so it can hold a mode string or a numeric setpoint.
        /// </summary>
        private object value;

        /// <summary>
        /// Name is stored under the JSON key "id", not "name".
        /// </summary>
        [JsonProperty("id")]
        public string Name
        {
            get => name;
            set => name = value;
        }

        [JsonProperty("type")]
        public string Type
        {
            get => type;
            set => type = value;
        }

        [JsonProperty("value")]
        public object Value
        {
            get => value;
            set => this.value = value;
        }
    }
}
