/*
 * Builds the email tracking settings panel: five On/Off pairs whose starting state comes from
 * saved values. Tracking, panel display and notifications are read from a registry key into the
 * shared add-in instance. The unsubscribe-link and address pairs come from the email profile
 * model. Each click handler only sets the two IsChecked values of its own pair, keeping the pair
 * exclusive.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace DorraRo.Controls
{
    /// <summary>
    /// Interaction logic for EmailTrackingSettings.xaml
    /// </summary>
    public partial class EmailTrackingSettings : UserControl
    {
        /// <summary>
        /// Loads saved settings from HKCU\Welnelor into AddinModule.CurrentInstance, then checks
        /// exactly one button of each On/Off pair to match.
        /// </summary>
        public EmailTrackingSettings()
        {
            InitializeComponent();
            
                // The key is opened asking for read-write access to the subtree. When the key is
                // absent, the else branch turns all three settings on.
                RegistryKey key = Registry.CurrentUser.OpenSubKey("Welnelor", RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl);
                if (key != null)
                {
                    var isTrackingEmail = key.GetValue("IsTrackingEmail");
                    // A missing value leaves the add-in field as it was rather than resetting it.
                    // Convert.ToBoolean turns a stored integer into true when it is non-zero, and
                    // parses a stored string, which must read True or False.
                    if (isTrackingEmail != null)
                        AddinModule.CurrentInstance.isEmailTrack = Convert.ToBoolean(isTrackingEmail);

                    var isShowPanel = key.GetValue("IsShowPanel");
                    if(isShowPanel != null)
                        AddinModule.CurrentInstance.isShowPanel = Convert.ToBoolean(isShowPanel);

                var IsEnableNotifications = key.GetValue("IsEnableNotifications");
                if (IsEnableNotifications != null)
                    AddinModule.CurrentInstance.IsEnableNotifications = Convert.ToBoolean(IsEnableNotifications);

                key.Close();
                }
                else
                {
                    // These are the defaults when no settings key exists: tracking, the panel and
                    // notifications all start enabled.
                    AddinModule.CurrentInstance.isEmailTrack = true;
                    AddinModule.CurrentInstance.isShowPanel = true;
                AddinModule.CurrentInstance.IsEnableNotifications = true;
                }

            On.IsChecked = AddinModule.CurrentInstance.isEmailTrack;
            Off.IsChecked = !On.IsChecked;

            show.IsChecked = AddinModule.CurrentInstance.isShowPanel;
            hide.IsChecked = !show.IsChecked;

            // With no profile model loaded, both profile options start on the Off side.
            UnsubscribeOn.IsChecked = WelnelorConfig.EmailProfileModel != null && WelnelorConfig.EmailProfileModel.AddUnsubscribeLink;
            UnsubscribeOff.IsChecked = !UnsubscribeOn.IsChecked;

            AddressOn.IsChecked = WelnelorConfig.EmailProfileModel != null && WelnelorConfig.EmailProfileModel.AddAddress;
            AddressOff.IsChecked = !AddressOn.IsChecked;

            NotificationsOn.IsChecked = AddinModule.CurrentInstance.IsEnableNotifications;
            NotificationsOff.IsChecked = !NotificationsOn.IsChecked;
        }
        /// <summary>
        /// Like the other pairs, the clicked side ends checked and the other one unchecked.
        /// </summary>
        private void On_Click(object sender, RoutedEventArgs e)
        {
            On.IsChecked = true;
            Off.IsChecked = !On.IsChecked;
        }

        private void Off_Click(object sender, RoutedEventArgs e)
        {
            // Assigning true rather than flipping the current state keeps the clicked side checked
            // even when it was already checked.
            Off.IsChecked = true;
            On.IsChecked = !Off.IsChecked;
        }
        
        private void hide_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            hide.IsChecked = true;
            show.IsChecked = false;
        }

        private void show_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            show.IsChecked = true;
            hide.IsChecked = false;
        }
        private void Unsubscribe_On_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UnsubscribeOn.IsChecked = true;
            UnsubscribeOff.IsChecked = false;
        }

        private void Unsubscribe_Off_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UnsubscribeOn.IsChecked = false;
            UnsubscribeOff.IsChecked = true;
        }
        private void Adress_On_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            AddressOn.IsChecked = true;
            AddressOff.IsChecked = false;
        }

        private void Adress_Off_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            AddressOn.IsChecked = false;
            AddressOff.IsChecked = true;
        }
        private void NotificationsOn_OnClick(object sender, RoutedEventArgs e)
        {
            NotificationsOn.IsChecked = true;
            NotificationsOff.IsChecked = false;
        }

        private void NotificationsOff_OnClick(object sender, RoutedEventArgs e)
        {
            NotificationsOn.IsChecked = false;
            NotificationsOff.IsChecked = true;
        }
    }
}
