/*
 * Describes one email recipient for JSON binding: each property is mapped to a camelCase key,
 * while CompanyName has no attribute, so Newtonsoft.Json uses its property name as the key.
 */
using Newtonsoft.Json;

namespace DorraRo
{
    public class EmailDetailInfo
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("firstname")]
        public string FirstName { get; set; }

        [JsonProperty("lastname")]
        public string LastName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("unsubscribeLink")]
        public string UnsubscribeLink { get; set; }

        [JsonProperty("isUnsubscribed")]
        public bool IsUnsubscribed { get; set; }

        public string CompanyName { get; set; }
    }
}
