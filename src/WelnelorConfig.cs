using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DorraRo.Models;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DorraRo
{
    /// <summary>
    /// Session and cache values shared by the whole add-in: the signed-in user, the host's Outlook
    /// application, and the lists loaded from the service.
    /// </summary>
    public static class WelnelorConfig
    {
        /// <summary>
        /// The CRM service's address (setting ServiceUrl), without a trailing slash; every service
        /// URL starts with it.
        /// </summary>
        public static string ServiceUrl => Properties.Settings.Default.ServiceUrl.TrimEnd('/');

        public static string Userid { get; set; }
        public static string Token { get; set; }
        public static string UserName { get; set; }
        public static string Password { get; set; }
        public static string ProfileName { get; set; }

        /// <summary>
        /// The uid of tracking links: the lowercase hex MD5 of the user id.
        /// </summary>
        public static string UserHashMD5Value
        {
            get
            {
                using (var md5 = MD5.Create())
                    return md5.ComputeHash(Encoding.UTF8.GetBytes(Userid ?? string.Empty)).Aggregate(new StringBuilder(), (s, b) => s.Append(b.ToString("x2"))).ToString();
            }
        }

        public static string AssemblyVersion { get; } = typeof(WelnelorConfig).Assembly.GetName().Version.ToString();

        public static Outlook.Application OutlookApps { get; set; }

        public static List<Template> TemplateList { get; set; }
        public static EmailProfile EmailProfileModel { get; set; }
        public static List<UnsubscribeUser> UnsubscribeList { get; set; }

        public static List<LeadRequest> LeadEmails { get; set; }
        public static List<LeadRequest> SearchedLeadEmails { get; set; }
        public static int LeadEmailsPagesCount { get; set; }
        public static List<ContactRequest> ContactEmails { get; set; }
        public static List<ContactRequest> SearchedContactEmails { get; set; }
        public static int ContactEmailsPagesCount { get; set; }
        public static List<ViewRequest> LeadViews { get; set; }
        public static List<ViewRequest> ContactViews { get; set; }

        /// <summary>
        /// The tracking row of the mail opened from the analytics window.
        /// </summary>
        public static TrackingDetail trackingDetail { get; set; }
        public static bool IsEmailView { get; set; }
        /// <summary>
        /// Set when a tracking record changed, so the tracking list is reloaded.
        /// </summary>
        public static bool allowUpdateTracker { get; set; }
    }
}
