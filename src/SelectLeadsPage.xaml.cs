/*
 * WPF page where the user builds a bulk-email recipient list as text lines in an AvalonEdit
 * editor, typed in or added from a leads or contacts picker. Its DataContext is the shared
 * SelectLeadsPageViewModel from the MainViewModel singleton; the accounts combo box binds to the
 * shared SelectTemplateViewModel. On Next, the editor text is parsed line by line on a worker
 * thread and invalid lines are reported by number. The valid entries go to
 * UnsubscribeHelper.GetEmailInfo. Its results replace the view model's Emails, then SendEmails
 * runs and the page navigates to BulkEmailSelectTemplates.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DorraRo.ViewModel;
using DorraRo.Enums;
using DorraRo.Models;
using DorraRo.Controls.Loader;
using System.Collections.Generic;
using ICSharpCode.AvalonEdit;
using DorraRo.Helpers;
using System.Windows.Media;
using System.Threading.Tasks;

namespace DorraRo
{
    /// <summary>
    /// Interaction logic for SelectLeadsPage.xaml
    /// </summary>
    public partial class SelectLeadsPage : Page
    {
        public SelectLeadsPage()
        {
            InitializeComponent();
            this.DataContext = MainViewModel.GetInstance().SelectLeadsPageViewModel;
            comboboxAccounts.DataContext = MainViewModel.GetInstance().SelectTemplateViewModel;
            // With highlighting off and the link brush black, email addresses that AvalonEdit
            // shows as links look like plain text.
            EmailList.SyntaxHighlighting = null;
            EmailList.TextArea.TextView.LinkTextForegroundBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("Black"));
        }

        private void Button_ClickSelectLeeds(object sender, RoutedEventArgs e)
        {
            ShowContactsListWindow(EmailListEnum.Leads);
        }

        private void Button_ClickSelectContacts(object sender, RoutedEventArgs e)
        {
            ShowContactsListWindow(EmailListEnum.Contacts);
        }

        public void ShowContactsListWindow(EmailListEnum type)
        {
            ContactsList window = new ContactsList(type);
            var model = window.DataContext as ContactsListViewModel;
            // The picker starts at page 1 with the requested list type before it is shown.
            model.CurrentPage = 1;
            model.EmailType = type;
            var res = window.ShowDialog();
            // Only checked entries from an accepted dialog are appended; existing lines and Emails
            // entries are kept, so picking the same contact twice adds it twice.
            if (res == true)
                foreach (var email in model.EmailList)
                {
                    if (email.IsChecked)
                    {
                        (this.DataContext as SelectLeadsPageViewModel).Emails.Add(new EmailModel() { Name = email.Name, Email = email.Email, CompanyName = email.CompanyName });
                        // Name, email and company are left-aligned and padded to at least 30, 50
                        // and 30 characters, separated by tabs; FillChoseEmails later parses these
                        // lines back.
                        EmailList.Text += string.Format("{0,-30}\t {1,-50}\t {2,-30}\t \n", email.Name, email.Email, email.CompanyName);
                    }
                }
        }

        // send confugured Bulk emails
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            taskLoader.Visibility = Visibility.Visible;
            NextBtn.IsEnabled = false;
            // The text is copied on the UI thread because FillChoseEmails runs on a worker thread
            // through Task.Run.
            var tmpEmailText = EmailList.Text;
            await MainViewModel.GetInstance().SelectTemplateViewModel.FillTemplate();
            var tmpEmails = await Task.Run(() => FillChoseEmails(tmpEmailText));
            taskLoader.Visibility = Visibility.Hidden;
            NextBtn.IsEnabled = true;
            // Null means a line error or a logged exception; the page stays, so the user can
            // correct the text.
            if (tmpEmails != null)
            {
                (this.DataContext as SelectLeadsPageViewModel).Emails.Clear();
                // Emails is replaced, not merged, with the returned entries, which also carry
                // unsubscribe status and link.
                tmpEmails.ForEach(x => (this.DataContext as SelectLeadsPageViewModel).Emails.Add(new EmailModel()
                {
                    Email = x.Email,
                    Name = x.Name,
                    CompanyName = x.CompanyName,
                    IsUnsubscribed = x.IsUnsubscribed,
                    UnsubscribeLink = x.UnsubscribeLink
                }));
            }
            else return;

            (this.DataContext as SelectLeadsPageViewModel).SendEmails();

            NavigationService.Navigate(new BulkEmailSelectTemplates());
        }

        /// <summary>
        /// Lines that are empty, or just "\r" left by CRLF text, are skipped. The line number
        /// passed is the 1-based index among all lines, so reported numbers match the editor: text
        /// "a\n\nb" gives 1 and 3.
        /// </summary>
        private async Task<List<EmailDetailInfo>> FillChoseEmails(object obj)
        {
            try
            {

                var emailList = obj as string;
                var lines = emailList.Split('\n').ToList();
                var companyNamesList = new List<CompanyNameAndEmailModel>();
                var requestData = new List<string>();
                for (var i = 0; i < lines.Count; i++)
                {
                    if (lines[i] != string.Empty && lines[i] != "\r")
                    {
                        var tmpLine = lines[i].Trim();
                        companyNamesList.Add(UnsubscribeHelper.GetCompanyNameAndEmail(tmpLine, i + 1));
                        // Each request item is wrapped in angle brackets, and all are joined with
                        // no separator, e.g. "<r1><r2>".
                        requestData.Add("<" + UnsubscribeHelper.GetRequestData(tmpLine) + ">");
                    }
                }

                var errorMsg = "Please check and correct the following lines: ";
                var isError = false;

                foreach (var companyName in companyNamesList)
                {
                    if (companyName.IsError)
                    {
                        errorMsg += companyName.LineNumber + ",";
                        isError = true;
                    }
                }

                if (isError)
                {
                    MessageBox.Show(errorMsg.Trim(','));
                    return null;
                }

                // With no usable lines, Aggregate throws on the empty list; the catch logs it and
                // returns null.
                var requestString = requestData.Aggregate((a, b) => a + b);

                return await UnsubscribeHelper.GetEmailInfo(requestString, companyNamesList);
            }
            catch (Exception ex)
            {
                WelnelorUtils.LogWriter("Failed to FillChoseEmails", MessageSource.BulkEmail, MessageType.Error, ex.Message);
                return null;
            }
        }

        private void EmailList_Loaded(object sender, RoutedEventArgs e)
        {
            // Rebuilds the editor text from Emails each time the control loads, using the same
            // column layout as ShowContactsListWindow.
            EmailList.Text = string.Empty;
            if ((this.DataContext as SelectLeadsPageViewModel).Emails != null)
            {
                (this.DataContext as SelectLeadsPageViewModel).Emails.ToList().ForEach(x =>
                {
                    EmailList.Text += string.Format("{0,-30}\t {1,-50}\t {2,-30}\t\n", x.Name, x.Email, x.CompanyName);
                });
            }
        }
    }
}
