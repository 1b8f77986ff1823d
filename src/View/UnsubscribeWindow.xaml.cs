/*
 * Edits the unsubscribe text in the shared profile, WelnelorConfig.EmailProfileModel: the text is
 * loaded into linkText on open and sent through the API on save. Both handlers dereference the
 * model directly, so a profile must be loaded before this window opens.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Windows;
using DorraRo.WelnelorCore.Web.Implementations.WelnelorAPI;

namespace DorraRo.View
{
    /// <summary>
    /// Логика взаимодействия для UnsubscribeWindow.xaml
    /// </summary>
    public partial class UnsubscribeWindow : Window
    {
        public UnsubscribeWindow()
        {
            InitializeComponent();
        }

        private async void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Keeps the old text so that a failed save can restore it. The new text is written
            // into the shared model first because the whole model is what gets sent.
            string tempUnsubText = WelnelorConfig.EmailProfileModel.UnsubscribeText;
            WelnelorConfig.EmailProfileModel.UnsubscribeText = linkText.Text;
            var requestResult = await IWelnelorAPIFactory.GetAPI().SaveEmailProfileInfo(WelnelorConfig.EmailProfileModel);
            if (requestResult.IsSuccess)
            {
                // On success, the server's copy replaces the shared model.
                WelnelorConfig.EmailProfileModel = await requestResult.Result();
            }
            else
            {
                WelnelorConfig.EmailProfileModel.UnsubscribeText = tempUnsubText;
                WelnelorUtils.LogWriter("Failed to save unsubscribe text", MessageSource.Detail, MessageType.Error, requestResult.Errors.FirstOrDefault());
                System.Windows.Forms.MessageBox.Show("Can't save text", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            linkText.Text = WelnelorConfig.EmailProfileModel.UnsubscribeText;
        }
    }
}
