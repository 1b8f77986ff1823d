/*
 * Holds one lead status, filled when WelnelorRequestHandle.GetStatusList deserializes JSON.
 */
namespace DorraRo
{
    public class StatusLead
    {
        public string extOrganizationNo { get; set; }
        public string statusName { get; set; }
        public int sortOrder { get; set; }
        public bool converted { get; set; }
        public bool deflt { get; set; }
    }
}
