/*
 * Holds the user profile returned as JSON, including a message, status, id, name, username and
 * token.
 */
using Newtonsoft.Json;

namespace DorraRo
{
    public class UserProfile
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// Typed as object, so settings of any JSON shape are kept without a fixed model.
        /// </summary>
        [JsonProperty("uaSettingsModel")]
        public object UaSettingsModel { get; set; }
    }
}
