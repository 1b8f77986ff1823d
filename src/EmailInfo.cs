/*
 * Holds a sent email's summary as bound from JSON, with a counter, subject, sender and recipients;
 * SentDate is a string here, whereas TrackingDetail stores the same key as a long.
 */
using Newtonsoft.Json;

namespace DorraRo
{
    public class EmailInfo
    {
        [JsonProperty("counter")]
        public int Counter { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }

        [JsonProperty("clientExtId")]
        public string ClientExtId { get; set; }

        [JsonProperty("sender")]
        public string Sender { get; set; }

        [JsonProperty("recipients")]
        public string Recipients { get; set; }

        [JsonProperty("sentDate")]
        public string SentDate { get; set; }
    }
}
