/*
 * Holds tracking results for one sent email: its code, client id, subject, recipients, counter and
 * send time, plus a list of Log entries, each with a state, device, type, city, ISP and long date.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DorraRo
{
    public class TrackingDetail
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("clientExtId")]
        public string ClientExtId { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }

        [JsonProperty("recipients")]
        public string Recipients { get; set; }

        [JsonProperty("log")]
        public List<Log> Log { get; set; }

        [JsonProperty("counter")]
        public int Counter { get; set; }

        /// <summary>
        /// Stored as a long, unlike EmailInfo.SentDate, which is a string under the same JSON key.
        /// </summary>
        [JsonProperty("sentDate")]
        public long SentDate { get; set; }
    }

    public class Log
    {
        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("device")]
        public string Device { get; set; }

        [JsonProperty("date")]
        public long Date { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("isp")]
        public string ISP { get; set; }
    }
}
