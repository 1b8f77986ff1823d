/*
 * Describes the most recent email shown in an insight, plus two link classes with identical rel
 * and href string fields; Link6 is used by LatestEmail.links and Link7 by InsightModel.links.
 */
using System.Collections.Generic;
using System.Linq;

namespace DorraRo
{
    public class LatestEmail
    {
        public int userId { get; set; }
        /// <summary>
        /// Received date kept as a long number rather than a formatted string.
        /// </summary>
        public long dateReceived { get; set; }
        public int oppId { get; set; }
        public string from { get; set; }
        public string subject { get; set; }
        public bool savedToCrm { get; set; }
        public string content { get; set; }
        public bool editDisabled { get; set; }
        /// <summary>
        /// Links are typed as Link6, not Link7; both are declared below.
        /// </summary>
        public List<Link6> links { get; set; }
        public int id { get; set; }
    }

    public class Link6
    {
        public string rel { get; set; }
        public string href { get; set; }
    }

    public class Link7
    {
        public string rel { get; set; }
        public string href { get; set; }
    }
}
