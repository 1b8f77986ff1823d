/*
 * Static, process-wide state for bulk email: sender, templates, the chosen template, the tracking
 * flag, recipient lists and attachments. The static constructor runs once, on first use of the
 * class, and copies WelnelorConfig.TemplateList into Templates at that moment. If the config list
 * is still null, it logs the problem and Templates stays null.
 */
using System.Collections.Generic;
using System.Linq;
using DorraRo.Models;
using DorraRo.ViewModel;

namespace DorraRo.Operations.Implementation
{
    public static class BulkEmailOperations
    {

        #region For Setting
        private static string objectItem = "";
        public static string SenderEmail { get; set; }
        public static List<Template> Templates { get; set; }
        public static Template SelectedTemplate { get; set; }
        public static bool TrackEmail { get; set; }
        #endregion

        #region For List
        public static List<EmailItemModel> PersonalizedEmails { get; set; }
        public static List<EmailViewModel> ChosenEmails { get; set; }
        public static Dictionary<string, string> Attachments { get; set; } = new Dictionary<string, string>();
        public static List<AttachFile> AttachmentsNames { get; set; } = new List<AttachFile>();
        #endregion

        static BulkEmailOperations()
        {
            if(WelnelorConfig.TemplateList == null)
            {
                WelnelorUtils.LogWriter("Unable to load Template due to internet limited connection", MessageSource.BulkEmail, MessageType.Information, "");
            }
            else
            {
                // Builds a new list, so adding or removing items in Templates does not change the
                // config list.
                Templates = new List<Template>();
                foreach (var item in WelnelorConfig.TemplateList)
                {
                    Templates.Add(item);
                }
            }

            // If the list is null or empty, FirstOrDefault gives null and an empty Template is
            // used, so SelectedTemplate starts out non-null.
            SelectedTemplate = Templates?.FirstOrDefault() ?? new Template();
        }

        public static string GetObjectItem()
        {
            return BulkEmailOperations.objectItem;
        }

    }
}
