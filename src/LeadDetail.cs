/*
 * Carries the full record of one lead: identity and company data, dates as long values, status and
 * conversion fields, contact numbers, and an InsightModel with related data.
 */
namespace DorraRo
{
    public class LeadDetail
    {
        public string name { get; set; }
        public string realName { get; set; }
        public string photoUrl { get; set; }
        public string companyLogoUrl { get; set; }
        public string company { get; set; }
        public long modifiedDate { get; set; }
        public long addedDate { get; set; }
        public string status { get; set; }
        /// <summary>
        /// The address is held twice, as this single physicalAddress string and as the separate
        /// street, city, state, country and zipcode fields below; this class does not link the two.
        /// </summary>
        public string physicalAddress { get; set; }
        public LatLong latLong { get; set; }
        public string email { get; set; }
        public string url { get; set; }
        public long extModifiedDate { get; set; }
        public string additionalNotes { get; set; }
        public string notes { get; set; }
        /// <summary>
        /// Typed as object, so calendarModels and tasks accept any JSON shape without a fixed
        /// model.
        /// </summary>
        public object calendarModels { get; set; }
        public object tasks { get; set; }
        public PersonLinks personLinks { get; set; }
        public bool isConverted { get; set; }
        public string source { get; set; }
        public string title { get; set; }
        public string cell { get; set; }
        public string phone { get; set; }
        public string website { get; set; }
        public string street { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public string zipcode { get; set; }
        public InsightModel insightModel { get; set; }
        public int id { get; set; }
        public string sfdcUrl { get; set; }
        public string convertUrl { get; set; }
    }
}
