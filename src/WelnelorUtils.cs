using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using DorraRo.Logging;

namespace DorraRo
{
    /// <summary>
    /// Where a log line comes from.
    /// </summary>
    public enum MessageSource
    {
        BulkEmail,
        Contact,
        Detail,
        Initialization,
        ItemProcess,
        Lead,
        LogToSalesforce,
        Login,
        Template,
        Tracking,
        Unsubscribe
    }

    public enum MessageType
    {
        Information,
        Error
    }

    public static class WelnelorUtils
    {
        /// <summary>
        /// The user's Outlook signatures: one .htm file each, with its images in a "_files" folder
        /// beside it.
        /// </summary>
        public static string SignaturesFolder { get; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "Signatures");

        public static void LogWriter(string message, MessageSource source, MessageType type, string details = null)
        {
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} [{type}] [{source}] {message}";
            if (!string.IsNullOrEmpty(details))
                line += " - " + details;
            try
            {
                LogFile.Append(line);
            }
            catch (Exception)
            {
                // A log that cannot be written must not stop the add-in.
            }
        }

        /// <summary>
        /// Logs an error with the exception's type and message; withStackTrace adds its stack
        /// trace.
        /// </summary>
        public static void LogWriter(string message, MessageSource source, Exception exception, bool withStackTrace = false)
        {
            string details = $"{exception?.GetType().Name}: {exception?.Message}";
            if (withStackTrace && exception != null)
                details += Environment.NewLine + exception.StackTrace;
            LogWriter(message, source, MessageType.Error, details);
        }

        /// <summary>
        /// Releases an Outlook COM object; anything that is not a COM object is left alone.
        /// </summary>
        public static void Release(object comObject)
        {
            if (comObject != null && Marshal.IsComObject(comObject))
                Marshal.ReleaseComObject(comObject);
        }

        /// <summary>
        /// The service's dates are milliseconds since 1970-01-01 UTC; the result is local time.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(long unixTimeStamp)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(unixTimeStamp).ToLocalTime();
        }

        /// <summary>
        /// Fills the placeholders of a template text: {{name}}, {{company}}, {{address}} and
        /// {{unsubscribe link}} (or {{unsubscribelink}}). Unknown placeholders stay as they are;
        /// unless caseSensitive, {{Name}} counts as {{name}}.
        /// </summary>
        public static string ReplacePlaceHolder(string text, string name, bool caseSensitive = false, string company = "", string unsubscribeLink = "", string address = "")
        {
            if (string.IsNullOrEmpty(text))
                return text;

            var values = new Dictionary<string, string>(caseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase)
            {
                { "name", name },
                { "company", company },
                { "address", address },
                { "unsubscribe link", unsubscribeLink },
                { "unsubscribelink", unsubscribeLink }
            };
            return Regex.Replace(text, @"\{\{([^{}]+)\}\}", m => values.TryGetValue(m.Groups[1].Value.Trim(), out var value) ? value ?? string.Empty : m.Value);
        }

        /// <summary>
        /// Points the relative image paths of a signature (e.g. "Sig_files/image001.png") at the
        /// signatures folder, so the images show wherever the HTML is used.
        /// </summary>
        public static string ReplaceImagePath(string html)
        {
            if (string.IsNullOrEmpty(html))
                return html;

            return Regex.Replace(html, "src=\"(?![a-z][a-z0-9+.-]*:)([^\"]+)\"",
                m => "src=\"" + new Uri(Path.Combine(SignaturesFolder, Uri.UnescapeDataString(m.Groups[1].Value))).AbsoluteUri + "\"",
                RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Adds or changes a key of the application's appSettings and saves the config file.
        /// </summary>
        public static void AddUpdateAppSettings(string key, string value)
        {
            var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var settings = configFile.AppSettings.Settings;
            if (settings[key] == null)
                settings.Add(key, value);
            else
                settings[key].Value = value;
            configFile.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection(configFile.AppSettings.SectionInformation.Name);
        }

        public static string GetVersion()
        {
            return WelnelorConfig.AssemblyVersion;
        }
    }
}
