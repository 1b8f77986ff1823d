/*
 * Drives the template step of the bulk email wizard. Choosing a template puts its subject and body
 * into a browser editor that is switched to design mode, and downloads the template's attachments
 * into the attachments control. The choice is kept in the static
 * BulkEmailOperations.SelectedTemplate, which the attachment loop and Next_Click both read.
 * Next_Click reads the edited body back and puts it inside the template's original HTML skeleton.
 * It copies the page options into static settings, then builds one preview body per recipient on a
 * background task. Finally it passes that list to the view model and navigates to the review page.
 */
namespace DorraRo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using HtmlAgilityPack;
    using Helpers;
    using Models;
    using MSHTML;
    using Newtonsoft.Json;
    using Operations.Implementation;
    using View;
    using ViewModel;

    /// <summary>
    /// Interaction logic for BulkEmailSelectTemplates.xaml
    /// </summary>
    public partial class BulkEmailSelectTemplates : Page
    {
        #region constructors
        public BulkEmailSelectTemplates()
        {
            this.InitializeComponent();
        }

        #endregion

        #region private methods

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = MainViewModel.GetInstance().SelectTemplateViewModel;
            // The selection handler is hooked up only after the data context is set, because the
            // handler reads the bound combobox items.
            this.comboboxTemplates.SelectionChanged += this.ComboboxTemplates_SelectionChanged;
            this.templateEditor.LoadCompleted += this.TemplateEditor_LoadCompleted;
        }

        private void ComboboxTemplates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The subject fields are shown on every selection change, including one that
                // clears the selection.
                this.tempSubject.Visibility = Visibility.Visible;
                this.textBoxTempSubject.Visibility = Visibility.Visible;

                // The selection is null when it is cleared, and then the editor and attachments
                // are left as they were.
                BulkEmailOperations.SelectedTemplate = this.comboboxTemplates.SelectedItem as Template;

                if (BulkEmailOperations.SelectedTemplate != null)
                {
                    this.textBoxTempSubject.Text = BulkEmailOperations.SelectedTemplate.Subject;

                    // The body passes through ChangeEncoding first. When the document finishes
                    // loading, TemplateEditor_LoadCompleted turns on design mode.
                    this.templateEditor.NavigateToString(ChangeEncoding(BulkEmailOperations.SelectedTemplate.Body));

                    // Hack for Outlook 2013, which does not load the template in WebBrowser from the first click 
                    var thread = new System.Threading.Thread(delegate ()
                    {
                        System.Windows.Forms.SendKeys.SendWait("{Tab}");
                        System.Windows.Forms.SendKeys.SendWait("{Enter}");
                    });

                    // The keystrokes are sent from a separate thread so the UI thread is not
                    // blocked. They go to whichever window is active at that moment.
                    thread.SetApartmentState(System.Threading.ApartmentState.MTA);
                    thread.Start();

                    // The call is not awaited, so the handler returns at the first delay. The
                    // download loop then carries on in later UI-thread continuations, outside this
                    // try block.
                    this.AddAttachments();
                    e.Handled = true;
                }
            }
            catch (Exception exc)
            {
                // The error is logged here rather than thrown out of the event handler.
                WelnelorUtils.LogWriter(
                    "An error occurred during selection changed",
                    MessageSource.BulkEmail,
                    exc,
                    true);
            }
        }

        /// <summary>
        /// The template's body has loaded into the editor: design mode makes it editable, and
        /// Next_Click reads the edited innerHTML back from this document.
        /// </summary>
        private void TemplateEditor_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            ((IHTMLDocument2)this.templateEditor.Document).designMode = "On";
        }

        /// <summary>
        /// Old attachments are cleared first, so switching templates does not add to the previous
        /// list. Files are downloaded one at a time, and each one is polled once a second until it
        /// has ended; one that failed is left out, and a newer template choice stops the loop.
        /// </summary>
        private async void AddAttachments()
        {
            this.TrackAttachmentsControl.RemoveAllAttachments();
            this.TrackAttachmentsControl.UpdateControl();

            // Without attachments the editor shows at once, also while an earlier template's files
            // were still loading.
            if (BulkEmailOperations.SelectedTemplate == null || BulkEmailOperations.SelectedTemplate.Attachments == null)
            {
                this.templateEditor.Visibility = Visibility.Visible;
                this.taskLoader.Visibility = Visibility.Hidden;
                return;
            }

            this.templateEditor.Visibility = Visibility.Hidden;
            this.taskLoader.Visibility = Visibility.Visible;
            // The choice is captured, so each pass through the loop can tell whether a newer
            // selection has replaced it.
            var template = BulkEmailOperations.SelectedTemplate;
            foreach (var attachment in template.Attachments)
            {
                var download = AddinModule.CurrentInstance.FileDownloadAsync(attachment);
                // Polling goes on until the task has ended in any state: success, fault or
                // cancellation.
                while (!download.IsCompleted)
                {
                    await Task.Delay(1000);
                }

                // A newer template's own call has cleared the list and shows its files.
                if (template != BulkEmailOperations.SelectedTemplate)
                    return;
                // Only a finished download is attached. A faulted or cancelled one is dropped
                // without a message.
                if (download.Status == TaskStatus.RanToCompletion)
                    this.TrackAttachmentsControl.AttachFile(download.Result);
                // The control is refreshed after each file, so the list grows while later files
                // are still loading.
                this.TrackAttachmentsControl.UpdateControl();
            }

            // The editor comes back once every download of the template has ended.
            this.templateEditor.Visibility = Visibility.Visible;
            this.taskLoader.Visibility = Visibility.Hidden;
        }

        private string ChangeEncoding(string input)
        {
            try
            {
                // Convert from UTF-16 to UTF-8.
                byte[] utf8 = Encoding.Convert(Encoding.Unicode, Encoding.UTF8, Encoding.Unicode.GetBytes(input));
                return Encoding.UTF8.GetString(utf8);
            }
            catch (Exception e)
            {
                WelnelorUtils.LogWriter(
                    "Can't change encoding",
                    MessageSource.LogToSalesforce,
                    e,
                    true);
                // On any failure the body is used exactly as given.
                return input;
            }
        }

        /// <summary>
        /// Change the content attribute of the signature meta headers
        /// because it can cause display problems.
        /// HtmlAgilityPack does not provide the capability to change html encoding.
        /// </summary>
        /// <param name="signatureHtml">The original signature signatureHtml</param>
        /// <returns>Changed signatureHtml</returns>
        private string ChangeSignatureMetaContent(string signatureHtml)
        {
            try
            {
                // A null or empty signature is returned as it is.
                if (!string.IsNullOrEmpty(signatureHtml))
                {
                    var doc = new HtmlDocument();
                    doc.LoadHtml(signatureHtml);
                    // The XPath query finds meta elements at any depth.
                    HtmlNodeCollection htmlNodes = doc.DocumentNode.SelectNodes("//meta");
                    foreach (HtmlNode descendant in htmlNodes)
                    {
                        string contentAttribute = descendant.GetAttributeValue("content", "");
                        if (!string.IsNullOrEmpty(contentAttribute))
                        {
                            // Only the first meta element with a non-empty content value is used.
                            // String.Replace then swaps every occurrence of that value anywhere in
                            // the signature text, not just inside the attribute. For example, a
                            // value of "text/html; charset=windows-1252" becomes "text/html;
                            // charset=utf-8".
                            signatureHtml = signatureHtml.Replace(contentAttribute, "text/html; charset=utf-8");
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WelnelorUtils.LogWriter(
                    "Can't change META.CONTENT of signature",
                    MessageSource.LogToSalesforce,
                    e,
                    true);
            }

            // On an exception the text returned is the signature as it stood when the exception
            // happened.
            return signatureHtml;
        }

        /// <summary>
        /// Puts the editor's body markup back inside the original document, keeping its html and
        /// head parts. For example, an original
        /// "&lt;html&gt;&lt;head&gt;…&lt;/head&gt;&lt;body&gt;A&lt;/body&gt;&lt;/html&gt;" with
        /// edited "B" comes back with "B" as its body. If the original has no body element or
        /// parsing fails, the edited markup alone is returned.
        /// </summary>
        public string RestoreHtmlStructure(string originalHtml, string modifiedHtml)
        {
            // Load the original HTML into an HtmlAgilityPack HtmlDocument
            try
            {
                var doc = new HtmlDocument();
                doc.LoadHtml(originalHtml);

                // Replace the content of the <body> tag with the modified text
                HtmlNode bodyNode = doc.DocumentNode.SelectSingleNode("//body");
                if (bodyNode != null)
                {
                    bodyNode.InnerHtml = modifiedHtml;

                    // Serialize the modified HtmlDocument back into a string
                    return doc.DocumentNode.OuterHtml;
                }
            }
            catch (Exception e)
            {
                WelnelorUtils.LogWriter(
                    "Can't restore html",
                    MessageSource.BulkEmail,
                    e,
                    true);
            }

            return modifiedHtml;
        }

        private void Refresh()
        {
            // A new page instance runs Loaded again. The static template and signature selections
            // are not reset by this.
            this.NavigationService.Navigate(new BulkEmailSelectTemplates());
        }

        #endregion

        #region events

        private async void Next_Click(object sender, RoutedEventArgs e)
        {
            var selectTemplateVM = this.DataContext as SelectTemplateViewModel;
            // With the address option on, the sender profile fields must be filled. Otherwise the
            // user sees a message and the address window, and has to click Next again.
            if (selectTemplateVM.TrackAttachmentsViewModel.AddAddress)
            {       
                if (!WelnelorConfig.EmailProfileModel.CheckFieldsIsNotEmpty())
                {
                    MessageBox.Show("Please, fill in the fields ");
                    var addAddressForm=new View.AddressWindow();
                    addAddressForm.ShowDialog();
                    return;
                }
            }

            // The loader is shown and the page disabled before any check, so the no-template
            // branch must undo both.
            this.taskLoader.Visibility = Visibility.Visible;
            this.IsEnabled = false;

            if (this.comboboxTemplates.SelectedIndex == -1)
            { 
                this.taskLoader.Visibility = Visibility.Hidden;
                this.IsEnabled = true;
                this.comboboxTemplates.Focus();
                System.Windows.Forms.MessageBox.Show(
                    "Please choose a Template",
                    "Welnelor",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Asterisk);
                return;
            }

            // The body comes from the editor's live document, so it includes the user's edits but
            // only the inner body markup.
            var template = new Template()
            {
                Body = (this.templateEditor.Document as IHTMLDocument2).body.innerHTML,
                Subject = this.textBoxTempSubject.Text,
            };

            // restore html tags structure 'html,head,body,...'
            BulkEmailOperations.SelectedTemplate.Body =
                this.RestoreHtmlStructure((this.comboboxTemplates.SelectedItem as Template).Body, template.Body);

            // The preview builder below reads these static flags, so they must be set before the
            // task starts.
            BulkEmailInfo.EnableTrack = selectTemplateVM.TrackAttachmentsViewModel.TrackEmail;
            BulkEmailInfo.EnableAddress = selectTemplateVM.TrackAttachmentsViewModel.AddAddress;
            BulkEmailInfo.EnableUnsubscribe = selectTemplateVM.TrackAttachmentsViewModel.AddUnsubscribe;
            CreateLeadConfig.CreateLead = selectTemplateVM.TrackAttachmentsViewModel.CreateLead;
            CreateLeadConfig.NumberOfOpens = selectTemplateVM.TrackAttachmentsViewModel.NumberOfOpens;
            BulkEmailInfo.SelectedTemplate = template;
            var namesAndEmailsForRequest = new StringBuilder();
            selectTemplateVM.ChosenEmails.ToList().ForEach(x =>
            {
                namesAndEmailsForRequest.Append(x.Name + "<" + x.Email + ">");
            });

            // The request and the body building run on a thread-pool task so the window stays
            // responsive. Any exception is logged and gives an empty list.
            var requestAndOrganizeEmails = Task.Factory.StartNew(() =>
            {
                try
                {
                    var emailDetailList = WelnelorRequest.GetEmailDetailList(
                        namesAndEmailsForRequest.ToString().Trim(),
                        string.Empty);

                    string senderEmail = string.Empty;
                    // With no sender chosen, the header line reads "From:  <br/>".
                    if (selectTemplateVM.SenderEmail != null)
                        senderEmail = selectTemplateVM.SenderEmail.Email;
                    var result = new List<EmailItemModel>();
                    var selectLeadsPageVM = MainViewModel.GetInstance().SelectLeadsPageViewModel;
                    foreach (EmailDetailInfo emailDetail in emailDetailList)
                    {
                        // Detail entries without an address produce no preview.
                        if (string.IsNullOrEmpty(emailDetail.Email))
                        {
                            continue;
                        }

                        // The company comes from an exact, case-sensitive address match on the
                        // leads page. It is empty when nothing matches or either list is null.
                        string company =
                            selectLeadsPageVM?.Emails
                                ?.FirstOrDefault(x => x.Email == emailDetail.Email)?.CompanyName ?? "";

                        var emailBody = new StringBuilder();
                        // Each preview starts with From, To and Subject header lines in HTML, and
                        // placeholders in the subject are filled with the recipient's name and
                        // company.
                        emailBody.Append(string.Format("From: {0} <br/>", senderEmail));
                        emailBody.AppendLine();
                        emailBody.Append(string.Format("To: {0} <br/>", emailDetail.Email));
                        emailBody.AppendLine();
                        emailBody.AppendFormat(
                            "Subject: {0} <br/>",
                            WelnelorUtils.ReplacePlaceHolder(template.Subject, emailDetail.Name, false, company, string.Empty, string.Empty));
                        emailBody.AppendLine();
                        emailBody.AppendLine("Body: <br/>");

                        // check placeholder for unsubscribe or address 
                        int addressIndex = template.Body.IndexOf("{{address}}");
                        int unsubscribeIndex = template.Body.IndexOf("{{unsubscribe link}}");
                        int unsubscribeLinkIndex = template.Body.IndexOf("{{unsubscribelink}}");

                        // The four branches differ only in what they pass for the unsubscribe link
                        // and the address. An empty string goes in for each option that is turned
                        // off.
                        if (BulkEmailInfo.EnableAddress && BulkEmailInfo.EnableUnsubscribe)
                            emailBody.AppendFormat(
                                "{0}",
                                WelnelorUtils.ReplacePlaceHolder(
                                    template.Body,
                                    emailDetail.Name,
                                    false,
                                    company, 
                                    string.Format(Constant.UNSUBSCRIBE_LINK_PATTERN, emailDetail.UnsubscribeLink, WelnelorConfig.EmailProfileModel.UnsubscribeText),
                                    WelnelorConfig.EmailProfileModel.ToString()));
                        else if (!BulkEmailInfo.EnableAddress && BulkEmailInfo.EnableUnsubscribe)
                            emailBody.AppendFormat(
                                "{0}",
                                WelnelorUtils.ReplacePlaceHolder(
                                    template.Body,
                                    emailDetail.Name,
                                    false,
                                    company, 
                                    string.Format(Constant.UNSUBSCRIBE_LINK_PATTERN, emailDetail.UnsubscribeLink, WelnelorConfig.EmailProfileModel.UnsubscribeText),
                                    string.Empty));
                        else if (BulkEmailInfo.EnableAddress && !BulkEmailInfo.EnableUnsubscribe)
                            emailBody.AppendFormat(
                                "{0}",
                                WelnelorUtils.ReplacePlaceHolder(
                                    template.Body,
                                    emailDetail.Name,
                                    false,
                                    company,
                                    string.Empty,
                                    WelnelorConfig.EmailProfileModel.ToString()));
                        else
                            emailBody.AppendFormat(
                                "{0}",
                                WelnelorUtils.ReplacePlaceHolder(
                                    template.Body,
                                    emailDetail.Name,
                                    false,
                                    company, 
                                    string.Empty,
                                    string.Empty));
                        string changedSignature = string.Empty;
                        // The signature comes from the static value set by
                        // Signature_SelectionChanged. Its meta content is rewritten first, then
                        // its image paths are processed.
                        if (BulkEmailInfo.EmailSingature != null)
                        {
                            changedSignature = this.ChangeSignatureMetaContent(BulkEmailInfo.EmailSingature.Body);
                            changedSignature = WelnelorUtils.ReplaceImagePath(changedSignature);
                        }

                        if (!string.IsNullOrEmpty(changedSignature))
                        {
                            emailBody.Append(changedSignature);
                        }

                        // The address is appended after the signature only when the template body
                        // had no address placeholder.
                        if (BulkEmailInfo.EnableAddress) 
                            if (addressIndex == -1)
                                emailBody.Append($"<br \\>{WelnelorConfig.EmailProfileModel.ToString()}");
                        // The link is appended only when neither spelling of the unsubscribe
                        // placeholder was in the template.
                        if (BulkEmailInfo.EnableUnsubscribe)
                            if (unsubscribeIndex == -1 && unsubscribeLinkIndex == -1)
                                emailBody.Append($"<br \\>{string.Format(Constant.UNSUBSCRIBE_LINK_PATTERN, emailDetail.UnsubscribeLink, WelnelorConfig.EmailProfileModel.UnsubscribeText)}");

                        // The attachment list uses a singular or plural heading. With files
                        // "a.pdf" and "b.doc" it reads "Attachments : " followed by "a.pdf" and
                        // "b.doc" on separate lines. TrimEnd removes the final newline.
                        var attachments = selectTemplateVM.TrackAttachmentsViewModel.AttachmentsNames;
                        if (attachments != null && attachments.Count > 0)
                        {
                            emailBody.AppendLine("<br/>");
                            if (attachments.Count == 1)
                            {
                                emailBody.AppendLine("Attachment : ");
                            }
                            else
                            {
                                emailBody.AppendLine("Attachments : ");
                            }

                            var attachmentNames = selectTemplateVM.TrackAttachmentsViewModel.AttachmentsNames;
                            if (attachmentNames != null && attachmentNames.Count > 0)
                            {
                                string names = string.Empty;
                                attachmentNames.ForEach(x =>
                                {
                                    names += x.Name + Environment.NewLine;
                                });
                                names = names.TrimEnd();
                                emailBody.AppendLine(names);
                            }
                        }

                        // Each item pairs the finished preview body with the recipient's details,
                        // including the unsubscribed flag and link.
                        result.Add(new EmailItemModel()
                        {
                            Body = emailBody.ToString(),
                            Info = new EmailModel()
                            {
                                Email = emailDetail.Email,
                                Name = emailDetail.Name,
                                IsUnsubscribed = emailDetail.IsUnsubscribed,
                                UnsubscribeLink = emailDetail.UnsubscribeLink,
                            },
                        });
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    WelnelorUtils.LogWriter(
                        "An error occurred during proccessing emails",
                        MessageSource.BulkEmail,
                        ex,
                        true);
                    return new List<EmailItemModel>();
                }
            });

            // The await resumes on the UI thread, so the controls can be updated afterwards. The
            // review page built next reads the list that was just handed to the view model.
            selectTemplateVM.SendList(await requestAndOrganizeEmails);
            this.taskLoader.Visibility = Visibility.Hidden;
            this.IsEnabled = true;
            this.NavigationService.Navigate(new BulkEmailReviewSubmit());
        }

        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new SelectLeadsPage());
        }

        private void Signature_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection adds no item, so the previously chosen signature stays in
            // use.
            if (e.AddedItems.Count > 0 && e.AddedItems[0] != null)
            {
                BulkEmailInfo.EmailSingature = (Signature)e.AddedItems[0];
            }
        }
        #endregion
    }
}
