/*
 * Prefills the company and name fields with sample values. Send sets DialogResult to true and
 * closes the window, so ShowDialog returns true; closing any other way returns false.
 */
using System.Windows;

namespace DorraRo.View
{
    /// <summary>
    /// Interaction logic for SendTestEmailWindow.xaml
    /// </summary>
    public partial class SendTestEmailWindow : Window
    {
        public SendTestEmailWindow()
        {
            InitializeComponent();
            CompanyNameText.Text = "Company";
            NameText.Text = "TimDummy";
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
