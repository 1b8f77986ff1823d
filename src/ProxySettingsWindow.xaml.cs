/*
 * WPF dialog for editing the proxy settings held on the shared AddinModule.CurrentInstance.Proxy
 * object. The constructor copies the current values into the text boxes. OK writes them back,
 * serializes the whole object to JSON and stores it under the "ProxySetting" app setting. Clear
 * blanks every field and stores an empty string under that key. OK and Clear both set DialogResult
 * to true, while Cancel closes without changing anything.
 */
namespace DorraRo
{
    using System.Windows;
    using Newtonsoft.Json;
    using System.Windows.Controls;

    public partial class ProxySettingsWindow : Window
    {
        public ProxySettingsWindow()
        {
            // InitializeComponent must run first so the named text boxes exist before they are
            // filled.
            this.InitializeComponent();
            this.textBoxPassword.Password = AddinModule.CurrentInstance.Proxy.Password;
            this.textBoxProxyPort.Text = AddinModule.CurrentInstance.Proxy.PrortNumber;
            this.textBoxProxyServer.Text = AddinModule.CurrentInstance.Proxy.ProxyServer;
            this.textBoxProxyUser.Text = AddinModule.CurrentInstance.Proxy.UserName;
        }

        private void Button_OkClick(object sender, RoutedEventArgs e)
        {
            // Saving needs both server and port to be non-empty; otherwise the click does nothing
            // and the dialog stays open with no message, while user and password may be left
            // blank.
            if(!string.IsNullOrEmpty(this.textBoxProxyServer.Text) && !string.IsNullOrEmpty(this.textBoxProxyPort.Text))
            {
                AddinModule.CurrentInstance.Proxy.Password = this.textBoxPassword.Password;
                AddinModule.CurrentInstance.Proxy.PrortNumber = this.textBoxProxyPort.Text; 
                AddinModule.CurrentInstance.Proxy.ProxyServer = this.textBoxProxyServer.Text;
                AddinModule.CurrentInstance.Proxy.UserName = this.textBoxProxyUser.Text;
                var json = JsonConvert.SerializeObject(AddinModule.CurrentInstance.Proxy);
                WelnelorUtils.AddUpdateAppSettings("ProxySetting", json);
                System.Windows.Forms.MessageBox.Show("Proxy settings saved", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                this.DialogResult = true;
                this.Close();
            }
            
        }

        private void Button_ClearClick(object sender, RoutedEventArgs e)
        {
            AddinModule.CurrentInstance.Proxy.Password = "";
            AddinModule.CurrentInstance.Proxy.PrortNumber = "";
            AddinModule.CurrentInstance.Proxy.ProxyServer = "";
            AddinModule.CurrentInstance.Proxy.UserName = "";
            // The setting ends up holding an empty string, not serialized JSON with empty fields.
            WelnelorUtils.AddUpdateAppSettings("ProxySetting", string.Empty);
            System.Windows.Forms.MessageBox.Show("Proxy settings Clear", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            this.DialogResult = true;
            this.Close();
        }

        private void Button_CancelClick(object sender, RoutedEventArgs e)
        {
            // DialogResult is left unset here, so a ShowDialog caller gets false.
            this.Close();
        }
    }
}
