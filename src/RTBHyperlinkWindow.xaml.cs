/*
 * Dialog that collects a hyperlink's URL and display text and writes them into the HyperlinkModel
 * passed in; the caller reads the model after DialogResult is true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DorraRo.Models;
namespace DorraRo
{
    /// <summary>
    /// Interaction logic for RTBHyperlinkWindow.xaml
    /// </summary>
    public partial class RTBHyperlinkWindow : Window
    {
        private HyperlinkModel _hlinkModel { get; set; }

        public RTBHyperlinkWindow(HyperlinkModel linkModel)
        {
            _hlinkModel = linkModel;
            InitializeComponent();
            // Prefills the display text from the model; the constructor does not prefill the URL.
            if (!String.IsNullOrEmpty(_hlinkModel.Text))
            {
                tbTextToDisplay.Text = _hlinkModel.Text;
            }
            
        }

        private void ButtonAddHyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (IsValidURI(tbUrl.Text))
            {
                _hlinkModel.UrI = new Uri(tbUrl.Text);
                _hlinkModel.Text = tbTextToDisplay.Text;
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                // An invalid URL keeps the dialog open and returns focus to the URL box.
                tbUrl.Focus();
            }
        }
        /// <summary>
        /// Accepts only well-formed absolute URIs with the http or https scheme; a mailto or ftp
        /// URI, or a relative path, fails.
        /// </summary>
        private static bool IsValidURI(string uri)
        {
            if (!Uri.IsWellFormedUriString(uri, UriKind.Absolute))
                return false;
            Uri tmp;
            if (!Uri.TryCreate(uri, UriKind.Absolute, out tmp))
                return false;
            return tmp.Scheme == Uri.UriSchemeHttp || tmp.Scheme == Uri.UriSchemeHttps;
        }
    }
}
