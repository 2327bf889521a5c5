using Newtonsoft.Json;

namespace Braretia.Driver.Nest.RequestBody
{
    /// <summary>
    /// Request body to send to the API actions to execute.
    /// </summary>
    public class Request
    {
        /// <summary>
        /// Sent as the JSON "command" field; the wire name must stay exactly as the API spells it.
        /// </summary>
        [JsonProperty("command")]
        public string Command { get; set; }

        /// <summary>
        /// Serialized as whatever object is assigned, such as SetFanTimerParam.
        /// </summary>
        [JsonProperty("params")]
        public object Params { get; set; }
    }

    /// <summary>
    /// Param to execute the command action to set the fan timer.
    /// </summary>
    public class SetFanTimerParam
    {
        [JsonProperty("timerMode")]
        public string TimerMode { get; set; }

        [JsonProperty("duration")]
        public string Duration { get; set; }
    }
}
