/*
 * Shows the add-in's settings and writes them to three places: the add-in instance, the
 * HKCU\Welnelor registry key and the server-side email profile. The constructor wires the
 * EmailTaking control's three buttons to handlers in this window. Two of those buttons open the
 * address and unsubscribe-text dialogs modally, and each dialog saves the profile on its own.
 * Apply copies every checkbox into AddinModule.CurrentInstance and the shared profile model,
 * stores four flags, shows or hides the panel and starts or stops the notification timer. It then
 * saves the profile or, when none is loaded, asks the add-in to fetch one.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using DorraRo.WelnelorCore.Web.Implementations.WelnelorAPI;
using DorraRo.Helpers;

namespace DorraRo.View
{
    /// <summary>
    /// Логика взаимодействия для SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Loads the stored update-check flag before the checkbox is set. If the "Welnelor" key is
        /// missing, the flag becomes true. If the key exists without the value, the flag keeps
        /// whatever the add-in already holds.
        /// </summary>
        public SettingsWindow()
        {
            InitializeComponent();
            RegistryKey key = Registry.CurrentUser.OpenSubKey("Welnelor", RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl);
            if (key != null)
            {
                Object storedValue = key.GetValue("isCheckUpdate");
                if (storedValue != null)
                    AddinModule.CurrentInstance.isCheckUpdate = Convert.ToBoolean(storedValue);
                key.Close();
            }
            else
                AddinModule.CurrentInstance.isCheckUpdate = true;
            checkBox.IsChecked = AddinModule.CurrentInstance.isCheckUpdate;
            // Subscribes this window's handlers to the buttons inside the EmailTaking control, so
            // the control's Apply, text and address buttons act through this window.
            EmailTaking.ApplyButton.Click += ApplyButton_Click;
            EmailTaking.SetTextButton.Click += SetTextButton_Click;
            EmailTaking.SetAddressButton.Click += SetAddressButton_Click;
            // Appends the version to the label's existing content instead of replacing it.
            BuidVesion.Content += WelnelorConfig.AssemblyVersion;
        }

        private void SetAddressButton_Click(object sender, RoutedEventArgs e)
        {
            AddressWindow wnd = new AddressWindow();
            // ShowDialog blocks until the address window closes. That window saves the address
            // itself, independently of Apply.
            wnd.ShowDialog();
        }

        private void SetTextButton_Click(object sender, RoutedEventArgs e)
        {
            UnsubscribeWindow wnd = new UnsubscribeWindow();
            wnd.ShowDialog();
        }

        /// <summary>
        /// Copies the checkbox states into the add-in, persists them under HKCU\Welnelor and
        /// applies the panel and notification changes at once. Only after that does it await the
        /// profile save, so local settings stay in effect even if the save fails.
        /// </summary>
        private async void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            EmailTaking.ApplyButton.Content = "Applying...";
            // Comparing with true turns a null IsChecked, the indeterminate state of a three-state
            // checkbox, into false.
            AddinModule.CurrentInstance.isEmailTrack = EmailTaking.On.IsChecked == true;
            AddinModule.CurrentInstance.isCheckUpdate = checkBox.IsChecked == true;
            AddinModule.CurrentInstance.isShowPanel = EmailTaking.show.IsChecked == true;
            AddinModule.CurrentInstance.IsEnableNotifications = EmailTaking.NotificationsOn.IsChecked == true;
            if (WelnelorConfig.EmailProfileModel != null)
            {
                WelnelorConfig.EmailProfileModel.AddUnsubscribeLink = EmailTaking.UnsubscribeOn.IsChecked == true;
                WelnelorConfig.EmailProfileModel.AddAddress = EmailTaking.AddressOn.IsChecked == true;
            }
            AddinModule.CurrentInstance.ChangeTrackEmailImage();
            // Opens the key with full rights, or creates it on first use, so the SetValue calls
            // below always have a writable key.
            RegistryKey key = Registry.CurrentUser.OpenSubKey("Welnelor", RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl);
            if (key == null)
                key = Registry.CurrentUser.CreateSubKey("Welnelor", RegistryKeyPermissionCheck.ReadWriteSubTree);
            // Only isCheckUpdate, under that exact name, is read back by this window's
            // constructor, through Convert.ToBoolean.
            key.SetValue("IsTrackingEmail", AddinModule.CurrentInstance.isEmailTrack);
            key.SetValue("isCheckUpdate", AddinModule.CurrentInstance.isCheckUpdate);
            key.SetValue("IsShowPanel", AddinModule.CurrentInstance.isShowPanel);
            key.SetValue("IsEnableNotifications", AddinModule.CurrentInstance.IsEnableNotifications);
            key.Close();
            if (AddinModule.CurrentInstance.isShowPanel)
                AddinModule.CurrentInstance.ShowPanel();
            else
                AddinModule.CurrentInstance.HidePanel();

            if (AddinModule.CurrentInstance.IsEnableNotifications)
                AddinModule.CurrentInstance.Notification.Timer.Start();
            else
                AddinModule.CurrentInstance.Notification.Timer.Stop();

            // The profile model already holds the unsubscribe-link and address flags set above, so
            // this request sends them.
            if (WelnelorConfig.EmailProfileModel != null)
            {
                var requestResult = await IWelnelorAPIFactory.GetAPI().SaveEmailProfileInfo(WelnelorConfig.EmailProfileModel);
                if (requestResult.IsSuccess)
                {
                    WelnelorConfig.EmailProfileModel = await requestResult.Result();
                }
                else
                {
                    WelnelorUtils.LogWriter("Failed to save settings", MessageSource.Detail, MessageType.Error, requestResult.Errors.FirstOrDefault());
                    System.Windows.Forms.MessageBox.Show("Can't save settings", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            else
            {
                // With no profile to save, the two profile checkbox values are not kept anywhere;
                // this only asks the add-in to load a profile.
                AddinModule.CurrentInstance.GetEmailProfileInfo();
            }
            // Closes whether the save succeeded or failed.
            this.Close();
        }
    }
}
