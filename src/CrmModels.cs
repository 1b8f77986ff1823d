using System.Collections.Generic;

namespace DorraRo
{
    /// <summary>
    /// A contact as the lists and searches return it. Unlike LeadRequest, its id is a string.
    /// </summary>
    public class ContactRequest
    {
        public string id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string company { get; set; }
        public List<Link> links { get; set; }
    }

    public class NewAccountObject
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
    }

    /// <summary>
    /// A CRM task; the ids link it to at most one lead or contact and one account or opportunity.
    /// </summary>
    public class NewTaskObject
    {
        public string Subject { get; set; }
        public string Description { get; set; }
        public string ActivityDate { get; set; }
        public string LeadId { get; set; }
        public string ContactId { get; set; }
        public string AccountId { get; set; }
        public string OpportunityId { get; set; }
    }

    public class NewEventObject
    {
        public string Subject { get; set; }
    }

    public class NewLeadObject
    {
        public string name { get; set; }
        public string email { get; set; }
        public string company { get; set; }
    }

    public class NewContactObject
    {
        public string name { get; set; }
        public string email { get; set; }
        public string company { get; set; }
    }

    /// <summary>
    /// How many tracked mails went to an address, and how many of them were opened.
    /// </summary>
    public class TrackingStat
    {
        public int tracked { get; set; }
        public int opened { get; set; }
    }

    public class LatLong
    {
    }

    public class PersonLinks
    {
    }

    public class AccountModel
    {
    }

    public class CompanyModel
    {
    }

    public class Contact
    {
    }

    public class PersonInfo
    {
    }

    public class NextMeeting
    {
    }

    public class LastMeeting
    {
    }
}
