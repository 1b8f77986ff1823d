using System.Collections.Generic;
using DorraRo.Models;

namespace DorraRo
{
    /// <summary>
    /// What a bulk email UI hands to the bulk send.
    /// </summary>
    public static class BulkEmailInfo
    {
        public static string SenderEmail { get; set; }
        public static Template SelectedTemplate { get; set; }
        public static List<BulkEmailCollection> BulkEmailColl { get; set; }
        /// <summary>
        /// Paths of the files to attach, joined by commas.
        /// </summary>
        public static string AttachmentFile { get; set; }
        public static bool EnableTrack { get; set; }
        public static bool EnableAddress { get; set; }
        public static bool EnableUnsubscribe { get; set; }
        public static Signature EmailSingature { get; set; }
    }

    public class BulkEmailCollection
    {
        public string Email { get; set; }
        public string Name { get; set; }
    }
}
