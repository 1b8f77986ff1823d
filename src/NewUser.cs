/*
 * Carries a new account's email, name and password, serialized under lowercase JSON keys.
 */
using Newtonsoft.Json;

namespace DorraRo
{
    public class NewUser
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
