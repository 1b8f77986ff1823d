/*
 * Shows the About dialog. On load it appends the app version to the label. A clicked hyperlink
 * opens its URI through Process.Start.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace DorraRo.View
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            this.InitializeComponent();
        }


        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The += appends the version to the label's existing content instead of replacing it.
            VersionLabel.Content += WelnelorUtils.GetVersion();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.ToString());
        }
    }
}
