/*
 * Writes per-user registry values under the MIME database entry for application/json: a CLSID
 * string and a four-byte binary Encoding value.
 */
using System;
using Microsoft.Win32;
using System.Security.AccessControl;

namespace DorraRo.Helpers
{
    public class SalesforceLoginHelper
    {
        public static void ModifyRegistry()
        {
            byte[] enableEdit = { 08, 00, 00, 00 };
            try
            {
                // Opens the key with full rights first and creates it only when it does not exist
                // yet.
                RegistryKey oRegKey = Registry.CurrentUser.OpenSubKey("Software\\Classes\\MIME\\Database\\Content Type\\application/json\\", RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
                if (oRegKey == null)
                {
                    oRegKey = Registry.CurrentUser.CreateSubKey("Software\\Classes\\MIME\\Database\\Content Type\\application/json\\", RegistryKeyPermissionCheck.ReadWriteSubTree);
                }
                // Both values overwrite whatever is already stored under those names.
                oRegKey.SetValue("CLSID", "{25336920-03F9-11cf-8FD0-00AA00686F13}", RegistryValueKind.String);
                oRegKey.SetValue("Encoding", enableEdit, RegistryValueKind.Binary);
                oRegKey.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
