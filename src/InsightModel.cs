/*
 * Groups insight data attached to a lead or contact: contact dates as strings, related companies
 * and contacts, meeting and latest-email objects, an email count and links; the Link class
 * declared here is the one LeadRequest and OpportunityRequest use.
 */
using System.Collections.Generic;

namespace DorraRo
{
    public class InsightModel
    {
        public string lastContacted { get; set; }
        public string lastMet { get; set; }
        public List<CompanyModel> companyModels { get; set; }
        public List<Contact> contacts { get; set; }
        public PersonInfo personInfo { get; set; }
        public string profileData { get; set; }
        public NextMeeting nextMeeting { get; set; }
        public LastMeeting lastMeeting { get; set; }
        public int numberEmails { get; set; }
        public LatestEmail latestEmail { get; set; }
        public bool editDisabled { get; set; }
        /// <summary>
        /// Links use Link7, while Link below is the link of lead and contact records.
        /// </summary>
        public List<Link7> links { get; set; }
    }

    public class Link
    {
        public string rel { get; set; }
        public string href { get; set; }
    }
}
