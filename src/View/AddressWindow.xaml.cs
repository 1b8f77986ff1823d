/*
 * Lets the user edit the postal address in the shared email profile,
 * WelnelorConfig.EmailProfileModel. On load, the text boxes are filled from that model. On save, a
 * new EmailProfile is built from the boxes, carrying over the model's link flags and unsubscribe
 * text, and sent through the API. A successful save replaces the shared model with the server's
 * result. A failed one logs the first error, shows an error box and leaves the model as it was.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using DorraRo.WelnelorCore.Web.Implementations.WelnelorAPI;

namespace DorraRo.View
{
    /// <summary>
    /// Логика взаимодействия для AddressWindow.xaml
    /// </summary>
    public partial class AddressWindow : Window
    {
        public AddressWindow()
        {
            InitializeComponent();
        }

        private async void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Builds a fresh profile instead of editing the shared one, so the shared model is
            // untouched if the save fails. With no model loaded, the two flags fall back to false
            // and the text to "".
            EmailProfile ep = new EmailProfile
            {
                Country = CountryText.Text,
                State = StateText.Text,
                City = CityText.Text,
                Street = StreetText.Text,
                PostalCode = ZipCodeText.Text,
                AddAddress = WelnelorConfig.EmailProfileModel?.AddAddress ?? false,
                AddUnsubscribeLink = WelnelorConfig.EmailProfileModel?.AddUnsubscribeLink ?? false,
                UnsubscribeText = WelnelorConfig.EmailProfileModel?.UnsubscribeText ?? ""
            };
            var requestResult = await IWelnelorAPIFactory.GetAPI().SaveEmailProfileInfo(ep);
            if (requestResult.IsSuccess)
            {
                WelnelorConfig.EmailProfileModel = await requestResult.Result();
            }
            else
            {
                WelnelorUtils.LogWriter("Failed to save address", MessageSource.Detail, MessageType.Error, requestResult.Errors.FirstOrDefault());
                System.Windows.Forms.MessageBox.Show("Can't save address", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            // Closes after success and after failure alike, so a failed save can only be retried
            // by reopening the window.
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (WelnelorConfig.EmailProfileModel != null)
            {
                CountryText.Text = WelnelorConfig.EmailProfileModel.Country;
                StateText.Text = WelnelorConfig.EmailProfileModel.State;
                CityText.Text = WelnelorConfig.EmailProfileModel.City;
                StreetText.Text = WelnelorConfig.EmailProfileModel.Street;
                ZipCodeText.Text = WelnelorConfig.EmailProfileModel.PostalCode;
            }
            else
            {
                // With no model, the boxes stay blank. A later save still sends a profile with the
                // default flags and empty unsubscribe text.
                WelnelorUtils.LogWriter("Profile model is null", MessageSource.Detail, MessageType.Error, String.Empty);
            }
        }
    }
}
