/*
 * Tracks login state through static WelnelorConfig values and persists them to a small XML file,
 * with an .ini extension, in a subfolder of the roaming application data folder.
 * IsUserAuthenticated checks memory first and reloads from the file only when the token or user id
 * is empty. Save rebuilds the file from an empty template and fills the elements named by its
 * dictionary keys, which userInfo builds from a UserProfile. Logout clears memory and deletes the
 * file.
 */
using System.IO;
using System.Xml;
using DorraRo.Models;

namespace DorraRo.Utils
{
    public static class Auth
    {
        /// <summary>
        /// Returns true straight from memory when both values are set. Otherwise it reloads the
        /// file, whose read errors are logged and ignored, and checks again, so a missing file
        /// yields false.
        /// </summary>
        public static bool IsUserAuthenticated()
        {
            if (CheckTokenAndUSerId())
                return true;
            else
            {
                DorraRo.Utils.AuthConfiguration.ReadSettingsFromAuthInfoFile();
                return CheckTokenAndUSerId();
            }
        }
        private static bool CheckTokenAndUSerId() 
        {
            return !string.IsNullOrEmpty(WelnelorConfig.Token) &&
              !string.IsNullOrEmpty(WelnelorConfig.Userid);
        }
        /// <summary>
        /// Clears memory before removing the file, so a later IsUserAuthenticated finds credentials
        /// in neither place.
        /// </summary>
        public static void Logout()
        {
            WelnelorConfig.Userid = string.Empty;
            WelnelorConfig.UserName = string.Empty;
            WelnelorConfig.Password = string.Empty;
            WelnelorConfig.Token = string.Empty;
            WelnelorConfig.TemplateList = null;
            DorraRo.Utils.AuthConfiguration.RemoveUserInfoFile();
        }
    }
    public class AuthConfiguration
    {
        /// <summary>
        /// These paths are computed once at type initialization. ApplicationData is the current
        /// user's roaming profile folder.
        /// </summary>
        private static string locationAppData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        private static string finalPath = Path.Combine(locationAppData, "Welnelor");
        private static string pathToWelnelorIniFile = Path.Combine(finalPath, "Welnelor.ini");

        private static void CreateSettingsXmlFile()
        {
            try
            {
                // XmlWriter.Create does not create missing folders, so the folder must exist
                // first.
                if (!Directory.Exists(finalPath))
                    Directory.CreateDirectory(finalPath);
                // Deleting the old file means every Save starts from the empty template, so any
                // element whose key is absent from the dictionary ends up blank instead of keeping
                // an earlier value.
                RemoveUserInfoFile();
                WelnelorUtils.LogWriter("Creating Welnelor settings ini-file", MessageSource.Login, MessageType.Information, string.Empty);
                WelnelorUtils.LogWriter("Welnelor settings XML-file path : " + pathToWelnelorIniFile, MessageSource.Login, MessageType.Information, string.Empty);
                using (XmlWriter writer = XmlWriter.Create(pathToWelnelorIniFile))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("UserProfile");
                    // Save can fill only the elements created here, because it finds nodes by
                    // these exact names.
                    writer.WriteElementString("username", string.Empty);
                    writer.WriteElementString("userId", string.Empty);
                    writer.WriteElementString("token", string.Empty);
                    writer.WriteElementString("name", string.Empty);
                    writer.WriteElementString("profileName", string.Empty);
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    WelnelorUtils.LogWriter("Welnelor settings XML-file successfully created", MessageSource.Login, MessageType.Information, string.Empty);
                }
            } catch (System.Exception ex)
            {
                WelnelorUtils.LogWriter("Failed to create Welnelor settings XML-file", MessageSource.Login, ex, true);
                // The rethrow reaches Save's catch, which logs again and rethrows to Save's
                // caller.
                throw ex;
            }
        }

        public static void Save(System.Collections.Generic.Dictionary<string, string> authInfo)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With a null resolver, Load does not fetch external DTDs or entities that the file
            // refers to.
            xmlDoc.XmlResolver = null;

            try
            {
                CreateSettingsXmlFile();
                WelnelorUtils.LogWriter("Loading auth info file", MessageSource.Login, MessageType.Information, string.Empty);
                xmlDoc.Load(pathToWelnelorIniFile);
                WelnelorUtils.LogWriter("Welnelor auth info file path : " + pathToWelnelorIniFile, MessageSource.Login, MessageType.Information, string.Empty);
                WelnelorUtils.LogWriter("Saving auth info into file", MessageSource.Login, MessageType.Information, string.Empty);
                foreach (System.Collections.Generic.KeyValuePair<string, string> pair in authInfo)
                {
                    // Each key becomes a child name under UserProfile, and keys with no matching
                    // element are skipped. Example: the pair token/abc sets the token element's
                    // text to abc.
                    var userInfoNode = xmlDoc.SelectSingleNode("/UserProfile/" + pair.Key);
                    if (userInfoNode != null)
                        userInfoNode.InnerText = pair.Value;
                    // The file is written after every pair, so a failure partway leaves the
                    // earlier values already on disk.
                    xmlDoc.Save(pathToWelnelorIniFile);
                }
                WelnelorUtils.LogWriter("Saved auth info. File Path: " + pathToWelnelorIniFile, MessageSource.Login, MessageType.Information, string.Empty);
            }
            catch (System.Exception ex)
            {
                WelnelorUtils.LogWriter("Failed to Save auth info", MessageSource.Login, ex, true);
                throw ex;
            }
        }

        public static void ReadSettingsFromAuthInfoFile()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            try
            {
                WelnelorUtils.LogWriter("Loading auth info file", MessageSource.Login, MessageType.Information, string.Empty);
                xmlDoc.Load(pathToWelnelorIniFile);
                WelnelorUtils.LogWriter("Welnelor auth info file path : " + pathToWelnelorIniFile, MessageSource.Login, MessageType.Information, string.Empty);
                WelnelorUtils.LogWriter("Reading auth info from the file", MessageSource.Login, MessageType.Information, string.Empty);
                // SelectSingleNode returns null for a missing element, so InnerText then throws.
                // The catch logs it and keeps whatever values were assigned before the failure.
                // Only profileName is treated as optional.
                WelnelorConfig.Userid = xmlDoc.SelectSingleNode("/UserProfile/userId").InnerText;
                WelnelorConfig.UserName = xmlDoc.SelectSingleNode("/UserProfile/username").InnerText;
                WelnelorConfig.Token = xmlDoc.SelectSingleNode("/UserProfile/token").InnerText;
                if(xmlDoc.SelectSingleNode("/UserProfile/profileName") != null)
                    WelnelorConfig.ProfileName = xmlDoc.SelectSingleNode("/UserProfile/profileName").InnerText;
            }
            catch (System.Exception ex)
            {
                WelnelorUtils.LogWriter("Failed to read user info from the file", MessageSource.Initialization, ex, true);
            }
        }

        /// <summary>
        /// Builds the four keys Save expects. Dictionary.Add throws on a duplicate key, but these
        /// four keys are distinct.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> userInfo(UserProfile userProfile)
        {
            System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
            dictionary.Add("token", userProfile.Token);
            dictionary.Add("userId", userProfile.Id);
            dictionary.Add("username", userProfile.Username);
            dictionary.Add("profileName", userProfile.Name);
            return dictionary;
        }

        public static void RemoveUserInfoFile()
        {
            FileInfo welnelorInfoFileinfo = new FileInfo(pathToWelnelorIniFile);
            if (welnelorInfoFileinfo.Exists)
                welnelorInfoFileinfo.Delete();
        }
    }
}
