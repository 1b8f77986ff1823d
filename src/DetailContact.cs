/*
 * Carries one contact's details as plain settable properties: text fields for identity, contact
 * and address data, a long modification value, an int id, and nested AccountModel, PersonLinks and
 * InsightModel objects that group further data.
 */
namespace DorraRo
{
    public class DetailContact
    {
        public string name { get; set; }
        public string realName { get; set; }
        public string email { get; set; }
        public string source { get; set; }
        public string title { get; set; }
        public string cell { get; set; }
        public string phone { get; set; }
        public string photoUrl { get; set; }
        public string companyLogoUrl { get; set; }
        public string company { get; set; }
        public string url { get; set; }
        public string physicalAddress { get; set; }
        /// <summary>
        /// Held as a long, not a string like the other descriptive fields.
        /// </summary>
        public long extModifiedDate { get; set; }
        public AccountModel accountModel { get; set; }
        public PersonLinks personLinks { get; set; }
        public InsightModel insightModel { get; set; }
        public int id { get; set; }
        public string sfdcUrl { get; set; }
    }
}
