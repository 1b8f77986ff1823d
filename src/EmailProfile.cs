/*
 * Keeps a user's email settings and postal address, bound from JSON, and offers a completeness
 * check and a formatter for the address fields.
 */
using Newtonsoft.Json;

namespace DorraRo
{
    public class EmailProfile
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("street")]
        public string Street { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }


        [JsonProperty("emailSignature")]
        public string EmailSignature { get; set; }

        [JsonProperty("addUnsubscribeLink")]
        public bool AddUnsubscribeLink { get; set; }

        [JsonProperty("addAddress")]
        public bool AddAddress { get; set; }

        [JsonProperty("unsubscribeText")]
        public string UnsubscribeText { get; set; }

        [JsonProperty("isEmailConnected")]
        public bool IsEmailConnected { get; set; }

        [JsonProperty("isBulkEmailEnabled")]
        public bool IsBulkEmailEnabled { get; set; }

        /// <summary>
        /// Returns true only when Street, State, City and PostalCode are all non-null and
        /// non-empty; Country is not checked, so it may be blank.
        /// </summary>
        public bool CheckFieldsIsNotEmpty()
        {
            if (string.IsNullOrEmpty(Street) || string.IsNullOrEmpty(State) ||
                string.IsNullOrEmpty(City) || string.IsNullOrEmpty(PostalCode))
                return false;

            return true;
        }

        /// <summary>
        /// Joins the address with comma separators and adds Country and its separator only when
        /// Country is non-empty: Street A, City B, State C, PostalCode E gives "A, B, C, E", and
        /// with Country D it gives "A, B, C, D, E"; a null part concatenates as an empty segment.
        /// </summary>
        public override string ToString()
        {
            return Street + ", " + City + ", " + State + ", " + (string.IsNullOrEmpty(Country) ? "" : Country + ", ") + PostalCode;
        }
    }
}
