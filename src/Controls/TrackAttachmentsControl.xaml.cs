/*
 * Drives a panel of on/off options for an outgoing email (tracking, adding the sender address,
 * adding an unsubscribe link, creating a lead after a number of opens), plus file attachments and
 * a test send. Each option is shown by a pair of images; the visible "on" image is the state the
 * click handlers read and flip, and the view model mirrors it. GetViewModel takes the model from a
 * SelectTemplateViewModel host or from the control's own DataContext. Loaded prepares that model
 * and calls HandleButtons to bring images and model into step.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorraRo.View;
using DorraRo.ViewModel;
using DorraRo.Helpers;
using DorraRo.Models;
using DorraRo.Operations.Implementation;
using DorraRo.ViewModel.Controls;
using Button = System.Windows.Controls.Button;
using Label = System.Windows.Controls.Label;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using PopUp = System.Windows.Controls.Primitives.Popup;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace DorraRo.Controls
{
    /// <summary>
    /// Кнопки tracking + attach файлов
    /// </summary>
    public partial class TrackAttachmentsControl : UserControl
    {
        /// <summary>
        /// Brings the check images and the view model in line with the saved profile. Address and
        /// unsubscribe come from WelnelorConfig.EmailProfileModel and override what Loaded copied
        /// from the images; tracking keeps whatever its image shows.
        /// </summary>
        private void HandleButtons()
        {
            // The none image is set opposite to whatever the tracking image currently shows, so
            // the pair reads as a single state.
            cbTrackEmailNone.Visibility = cbTrackEmail.Visibility == Visibility.Visible
                                                 ? Visibility.Hidden
                                                 : Visibility.Visible;
            // Address and unsubscribe follow the profile each time this runs, so a click made
            // earlier is undone when Loaded runs again.
            if (WelnelorConfig.EmailProfileModel.AddAddress)
            {
                cbAddAddressNone.Visibility = Visibility.Hidden;
                cbAddAddress.Visibility = Visibility.Visible;
                GetViewModel().AddAddress = true;
            }
            else
            {
                cbAddAddressNone.Visibility = Visibility.Visible;
                cbAddAddress.Visibility = Visibility.Hidden;
                GetViewModel().AddAddress = false;
            }
            if (WelnelorConfig.EmailProfileModel.AddUnsubscribeLink)
            {
                cbAddUnsubscribeNone.Visibility = Visibility.Hidden;
                cbAddUnsubscribe.Visibility = Visibility.Visible;
                GetViewModel().AddUnsubscribe = true;
            }
            else
            {
                GetViewModel().AddUnsubscribe = false;
                cbAddUnsubscribeNone.Visibility = Visibility.Visible;
                cbAddUnsubscribe.Visibility = Visibility.Hidden;
            }
            // The opens box is editable only while lead creation is on.
            numberOfOpensBox.IsEnabled = GetViewModel().CreateLead;
            // Zero is treated as unset and replaced by a default of 2; writing the text also fires
            // numberOfOpensBox_TextChanged, which parses the 2 back into the same value.
            if (GetViewModel().NumberOfOpens == 0)
            {
                GetViewModel().NumberOfOpens = 2;
                numberOfOpensBox.Text = "2";
            }
            else
            {
                numberOfOpensBox.Text = GetViewModel().NumberOfOpens.ToString();
            }
            // Unlike the address and unsubscribe pairs, the lead images follow the view model
            // rather than the profile.
            if (GetViewModel().CreateLead)
            {
                cbCreateLeadOpened.Visibility = Visibility.Visible;
                cbCreateLeadOpenedNone.Visibility = Visibility.Hidden;
            }
            else
            {
                cbCreateLeadOpenedNone.Visibility = Visibility.Visible;
                cbCreateLeadOpened.Visibility = Visibility.Hidden;
            }
        }
        public TrackAttachmentsControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Tracking state is kept in two places, the add-in instance flag and the view model, and
        /// both are flipped together.
        /// </summary>
        private void btnTrackEmail_Click(object sender, RoutedEventArgs e)
        {
            if (cbTrackEmail.Visibility == Visibility.Visible)
            {
                AddinModule.CurrentInstance.isEmailTrack = false;
                GetViewModel().TrackEmail = false;
                cbTrackEmail.Visibility = Visibility.Hidden;
                cbTrackEmailNone.Visibility = Visibility.Visible;
            }
            else
            {
                AddinModule.CurrentInstance.isEmailTrack = true;
                GetViewModel().TrackEmail = true;
                cbTrackEmail.Visibility = Visibility.Visible;
                cbTrackEmailNone.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// The list is refreshed even when the dialog is cancelled or the limit is hit; it then
        /// just redisplays what was already attached.
        /// </summary>
        private void btnAttachFile_Click(object sender, RoutedEventArgs e)
        {
            AttachFiles();
            UpdateControl();
        }
        private void AttachFiles()
        {
            var openFileDlg = new OpenFileDialog();
            openFileDlg.Multiselect = true;
            var result = openFileDlg.ShowDialog();
            if (result == true)
            {
                // The limit counts files already attached plus the new selection, and a batch is
                // all or nothing: with 3 attached, choosing 3 more gives 6, shows the message and
                // adds none of them.
                if (GetViewModel().AttachmentsNames.Count + openFileDlg.FileNames.Length > 5)
                {
                    System.Windows.MessageBox.Show("Only 5 and less than 5 files are allow", "Attachment");
                }
                else
                {
                    foreach (var item in openFileDlg.FileNames)
                    {
                        AttachFile(item);
                    }
                }
            }
        }
        public void UpdateControl()
        {
            // A new list is built on each call so ItemsSource receives a different object;
            // reassigning the same List, which raises no change events, would leave the display
            // stale.
            var attachFilesList = new List<AttachFile>();
            GetViewModel().AttachmentsNames.ForEach(x => attachFilesList.Add(x));
            AttachedFilesNames.ItemsSource = attachFilesList;
        }
        public void RemoveAllAttachments()
        {
            // Only the view model list is replaced; the displayed list keeps the old files until
            // UpdateControl is called.
            GetViewModel().AttachmentsNames = new List<AttachFile>();
        }
        public void AttachFile(string item)
        {
            FileInfo file = new FileInfo(item);
            // Size is in whole megabytes, rounded down by integer division: a 1,572,864-byte file
            // gives 1536 and then 1, and any file under 1 MB gives 0.
            int fileSize = (int)(file.Length / 1024 / 1024);
            GetViewModel().AttachmentsNames.Add(new AttachFile { Name = file.Name, Size = fileSize, Path = file.FullName });
        }

        /// <summary>
        /// When hosted in a SelectTemplateViewModel the options live in its nested view model;
        /// otherwise the DataContext itself is expected to be the view model, and the result is
        /// null if it is neither.
        /// </summary>
        private TrackAttachmentsVM GetViewModel()
        {
            if (this.DataContext is SelectTemplateViewModel)
            {
                return (this.DataContext as SelectTemplateViewModel).TrackAttachmentsViewModel;
            }
            return this.DataContext as TrackAttachmentsVM;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Any DataContext that is not a SelectTemplateViewModel is replaced by a fresh view
            // model, so an inherited context of another type is discarded here.
            if (!(this.DataContext is SelectTemplateViewModel))
            {
                this.DataContext = new TrackAttachmentsVM();
                (this.DataContext as TrackAttachmentsVM).TrackEmail = cbTrackEmail.Visibility == Visibility.Visible;
                (this.DataContext as TrackAttachmentsVM).AddUnsubscribe = cbAddUnsubscribe.Visibility == Visibility.Visible;
                (this.DataContext as TrackAttachmentsVM).AddAddress = cbAddAddress.Visibility == Visibility.Visible;
            }
            else
            {
                (this.DataContext as SelectTemplateViewModel).TrackAttachmentsViewModel.TrackEmail = cbTrackEmail.Visibility == Visibility.Visible;
                (this.DataContext as SelectTemplateViewModel).TrackAttachmentsViewModel.AddUnsubscribe = cbAddUnsubscribe.Visibility == Visibility.Visible;
                (this.DataContext as SelectTemplateViewModel).TrackAttachmentsViewModel.AddAddress = cbAddAddress.Visibility == Visibility.Visible;
            }
            // HandleButtons reads and writes through GetViewModel, so it has to come after the
            // DataContext is settled above.
            HandleButtons();
        }

        private void BtnAddUnsubscribe_OnClick(object sender, RoutedEventArgs e)
        {
            // The hover popup is closed first so it does not stay open over the control after the
            // click.
            UnsubPopUp.IsOpen = false;
            // The visible on image is the stored state; the click inverts it in the view model and
            // swaps the two images.
            if (cbAddUnsubscribe.Visibility == Visibility.Visible)
            {
                GetViewModel().AddUnsubscribe = false;
                cbAddUnsubscribe.Visibility = Visibility.Hidden;
                cbAddUnsubscribeNone.Visibility = Visibility.Visible;
            }
            else
            {
                GetViewModel().AddUnsubscribe = true;
                cbAddUnsubscribe.Visibility = Visibility.Visible;
                cbAddUnsubscribeNone.Visibility = Visibility.Hidden;
            }
        }

        private void BtnAddAddress_OnClick(object sender, RoutedEventArgs e)
        {
            AddressPopUp.IsOpen = false;
            // Same toggle pattern as unsubscribe, driven by the address image pair.
            if (cbAddAddress.Visibility == Visibility.Visible)
            {
                GetViewModel().AddAddress = false;
                cbAddAddress.Visibility = Visibility.Hidden;
                cbAddAddressNone.Visibility = Visibility.Visible;
            }
            else
            {
                GetViewModel().AddAddress = true;
                cbAddAddress.Visibility = Visibility.Visible;
                cbAddAddressNone.Visibility = Visibility.Hidden;
            }
        }

        private void BtnAddUnsubscribe_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The text is reread from the profile on each hover, so edits made in the unsubscribe
            // window appear on the next hover.
            LabelUnsubContent.Content = WelnelorConfig.EmailProfileModel.UnsubscribeText;
            UnsubPopUp.IsOpen = true;
        }

        private void ButtonEditUnsubscribe_OnClick(object sender, RoutedEventArgs e)
        {
            // The window is modal and its dialog result is not read here.
            UnsubscribeWindow unsubscribeWindow = new UnsubscribeWindow();
            unsubscribeWindow.ShowDialog();
        }

        private void BtnAddAddress_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The profile's ToString output is what is displayed as the address preview.
            LabelAddressContent.Content = WelnelorConfig.EmailProfileModel.ToString();
            AddressPopUp.IsOpen = true;
        }

        private void ButtonEditAddress_OnClick(object sender, RoutedEventArgs e)
        {
            AddressWindow addressWindow = new AddressWindow();
            addressWindow.ShowDialog();
        }

        /// <summary>
        /// The current options are copied into BulkEmailInfo and CreateLeadConfig before the
        /// dialog opens.
        /// </summary>
        private void SendTestEmailButton_OnClick(object sender, RoutedEventArgs e)
        {
            // These settings are written before the dialog opens and are not reset if it is
            // cancelled.
            var viewModel = GetViewModel();
            BulkEmailInfo.EnableTrack = viewModel.TrackEmail;
            BulkEmailInfo.EnableAddress = viewModel.AddAddress;
            BulkEmailInfo.EnableUnsubscribe = viewModel.AddUnsubscribe;
            CreateLeadConfig.CreateLead = viewModel.CreateLead;
            CreateLeadConfig.NumberOfOpens = viewModel.NumberOfOpens;
            var testEmailWindow = new SendTestEmailWindow();
            // Only a dialog closed with a true result sends; the address, name and company fields
            // and the selected template are passed to PrepareTestEmail.
            if (testEmailWindow.ShowDialog() == true)
            {
                AddinModule.CurrentInstance.PrepareTestEmail(testEmailWindow.EmailAddressText.Text,
                    testEmailWindow.NameText.Text, testEmailWindow.CompanyNameText.Text, BulkEmailOperations.SelectedTemplate);
            }
        }

        private void BtnCreateLeadOpened_OnClick(object sender, RoutedEventArgs e)
        {
            // Each image is inverted on its own, which stays consistent only because HandleButtons
            // starts the pair in opposite states.
            cbCreateLeadOpenedNone.Visibility = cbCreateLeadOpenedNone.Visibility == Visibility.Visible
                                                 ? Visibility.Hidden
                                                 : Visibility.Visible;
            cbCreateLeadOpened.Visibility = cbCreateLeadOpened.Visibility == Visibility.Visible
                                                 ? Visibility.Hidden
                                                 : Visibility.Visible;
            // The view model flag is flipped from its own value, not read from the images.
            GetViewModel().CreateLead = !GetViewModel().CreateLead;
            numberOfOpensBox.IsEnabled = GetViewModel().CreateLead;
        }

        private void numberOfOpensBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // An empty box sets the view model to the default 2 but leaves the box itself empty.
            if (string.IsNullOrEmpty(numberOfOpensBox.Text))
            {
                GetViewModel().NumberOfOpens = 2;
            }
            else
            {
                int result;
                // On text that does not parse, such as "3a", a message is shown and the view model
                // keeps its last valid value.
                if (int.TryParse(numberOfOpensBox.Text, out result))
                    GetViewModel().NumberOfOpens = result;
                else
                    MessageBox.Show("Please, enter number", "Welnelor", MessageBoxButtons.OK, MessageBoxIcon.Error);
               
            }
        }
    }
}
