/*
 * Holds two process-wide static settings: a lead-creation flag and a count of opens.
 */
namespace DorraRo.Helpers
{
    public static class CreateLeadConfig
    {
        public static bool CreateLead { get; set; }
        public static int NumberOfOpens { get; set; }
    }
}
