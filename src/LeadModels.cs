/*
 * Defines the request payloads for a lead and an opportunity, both carrying an id, an editDisabled
 * flag and a list of Link objects from InsightModel.cs.
 */
using System.Collections.Generic;

namespace DorraRo
{
    #region Request
    public class LeadRequest
    {
        public string name { get; set; }
        public string photoUrl { get; set; }
        public string companyLogoUrl { get; set; }
        public string company { get; set; }
        /// <summary>
        /// modifiedDate and addedDate are typed as object here, while LeadDetail holds the same
        /// names as long values.
        /// </summary>
        public object modifiedDate { get; set; }
        public object addedDate { get; set; }
        public string status { get; set; }
        public string physicalAddress { get; set; }
        public LatLong latLong { get; set; }
        public string email { get; set; }
        public bool editDisabled { get; set; }
        public List<Link> links { get; set; }
        public int id { get; set; }
    }

    /// <summary>
    /// Declared internal, so only code in the same assembly can create this request; currencyCode
    /// is left untyped as object.
    /// </summary>
    internal class OpportunityRequest
    {
        public string physicalAddress { get; set; }
        public string userName { get; set; }
        public string userEmail { get; set; }
        public int userId { get; set; }
        public string stageName { get; set; }
        public bool isClosed { get; set; }
        public object currencyCode { get; set; }
        public string name { get; set; }
        public bool editDisabled { get; set; }
        public List<Link> links { get; set; }
        public int id { get; set; }
    }
    #endregion
}
