/*
 * JSON shape of a token as returned by the auth server and as stored in the token file;
 * ExpiredDate is computed locally from expires_in.
 */
using System;
using Newtonsoft.Json;

namespace Braretia.Driver.Cloud
{
    public class Token
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
        [JsonProperty("expired_time")]
        public DateTime ExpiredDate { get; set; }
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
    }
}
