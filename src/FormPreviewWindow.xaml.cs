/*
 * A WPF window that renders an HTML string in its browser control and hands link clicks to the
 * system instead of navigating inside the preview.
 */
namespace DorraRo
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;

    /// <summary>
    /// Interaction logic for FormPreviewWindow.xaml
    /// </summary>
    public partial class FormPreviewWindow : Window
    {
        private readonly string _message;

        public FormPreviewWindow(string message)
        {
            this._message = message;
            this.InitializeComponent();
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void webBrowserShowPrview_Loaded(object sender, RoutedEventArgs e)
        {
            // The message saved by the constructor is rendered only once the browser control has
            // loaded.
            this.webBrowserShowPrview.NavigateToString(this._message);
        }

        MSHTML.IHTMLDocument2 Document
        {
            // Null when the browser's document is not an MSHTML IHTMLDocument2.
            get { return this.webBrowserShowPrview.Document as MSHTML.IHTMLDocument2; }
        }

        private void webBrowserShowPrview_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Navigations without a URI are left alone. Every navigation with a URI is cancelled;
            // http, https and mailto links are passed to Process.Start, and other schemes are
            // dropped.
            if (e.Uri != null)
            {
                // Cancel the event navigatation.
                e.Cancel = true;

                // Use the default Web browser to navigate; only web and mail links are handed on.
                if (e.Uri.Scheme == System.Uri.UriSchemeHttp || e.Uri.Scheme == System.Uri.UriSchemeHttps || e.Uri.Scheme == System.Uri.UriSchemeMailto)
                    System.Diagnostics.Process.Start(e.Uri.ToString());
            }
        }
    }
}
