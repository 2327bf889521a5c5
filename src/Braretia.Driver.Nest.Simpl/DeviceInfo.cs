/*
 * Holds a device id and name, read from and written to the JSON keys "id" and "name" by
 * Newtonsoft.Json.
 */
namespace Braretia.Driver.Nest.Simpl
{
    using Newtonsoft.Json;

    public class DeviceInfo
    {
        private string id;

        private string name;

        [JsonProperty("id")]
        public string Id
        {
            get => id;
            set => id = value;
        }

        [JsonProperty("name")]
        public string Name
        {
            get => name;
            set => name = value;
        }
    }
}
