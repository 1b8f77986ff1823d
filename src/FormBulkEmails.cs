/*
 * Collects a bulk email job across two tabs of one window. The first tab takes a sender account, a
 * template whose subject and body can be edited, up to five attachments and a recipient list; the
 * second lists each recipient with a built preview. EmailItem and the grid rows are kept in step,
 * matched by name and email, and the attachments dictionary maps each full path to its file name.
 * ButtonNext_Click must run before ButtonSend_Click, since it sets senderAddress, the tracking
 * flag and the selected template on BulkEmailInfo. Send then copies the grid rows and attachment
 * paths to BulkEmailInfo and closes with DialogResult true.
 */
using AddinExpress.MSO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using DorraRo.Controls;
using DorraRo.Controls.AvalonEditControls;

namespace DorraRo
{
    /// <summary>
    /// Interaction logic for FormBulkEmails.xaml
    /// </summary>
    public partial class FormBulkEmails : Window
    {
        /// <summary>
        /// Set from the account box when Next succeeds; Send passes it on as the sender.
        /// </summary>
        private string senderAddress = null;
        /// <summary>
        /// One entry per grid row, holding the row and its preview text; lookups match on name and
        /// email.
        /// </summary>
        List<FullEmail> EmailItem = new List<FullEmail>();
        /// <summary>
        /// The key is the full file path and the value is the bare file name; the names are shown
        /// to the user and the paths are sent.
        /// </summary>
        Dictionary<string, string> attachments = new Dictionary<string, string>();
        List<string> emails = new List<string>();
        /// <summary>
        /// The template chosen in the box; Next may overwrite its Body and Subject with the edited
        /// text.
        /// </summary>
        Template temp = null;
        public FormBulkEmails()
        {
            InitializeComponent();
            First.Header = string.Empty;

            if (WelnelorConfig.TemplateList != null)
            {
                // Each Template object is added as is, so later edits to the selected item change
                // the same instance held in WelnelorConfig.TemplateList.
                foreach (Template temp in WelnelorConfig.TemplateList)
                {
                    comboboxTemplates.Items.Add(temp);
                }
                // Items are Template objects, so DisplayMemberPath makes the box show each Name.
                // SelectedIndex -1 leaves nothing chosen, so Next will ask for a template.
                comboboxTemplates.DisplayMemberPath = "Name";
                comboboxTemplates.SelectedIndex = -1;
            }
            else
            {
                System.Windows.MessageBox.Show("Unable to load Templates", "Welnelor", MessageBoxButton.OK, MessageBoxImage.Information);
                WelnelorUtils.LogWriter("Unable to load Template due to internet limited connection", MessageSource.BulkEmail, MessageType.Information);
            }

            // Reads the Outlook accounts through the MAPI namespace of the shared application
            // object.
            var olNs = WelnelorConfig.OutlookApps.GetNamespace("MAPI");
            var olAct = olNs.Accounts;

            if (olAct != null)
            {
                foreach (Microsoft.Office.Interop.Outlook.Account act in olAct)
                {
                    // Only display names containing @ are listed, so accounts named otherwise
                    // cannot be chosen as sender.
                    if (act.DisplayName != null && act.DisplayName.Contains("@"))
                    {
                        comboboxAccounts.Items.Add(act.DisplayName);
                    }
                    // Each account object is handed to WelnelorUtils.Release as soon as its name
                    // has been read.
                    WelnelorUtils.Release(act);
                }
                // With exactly one usable account it is preselected; with more or none the user
                // must pick.
                if (comboboxAccounts.Items.Count == 1)
                {
                    comboboxAccounts.SelectedIndex = 0;
                }
            }

            this.Title = "Bulk Email List";
            // The preview tab stays hidden until Next has built the list.
            second.Visibility = Visibility.Collapsed;
        }

        private void RemoveContent(object sender, RoutedEventArgs e)
        {
            if (dataGridEmail.SelectedIndex != -1)
            {
                // The selected row is read before removal, since removing it changes the
                // selection.
                int index = dataGridEmail.SelectedIndex;
                dataGridItem item = dataGridEmail.SelectedItem as dataGridItem;
                dataGridEmail.Items.RemoveAt(index);
                // Every preview entry with the same name and email is dropped, then the grid is
                // rebuilt from EmailItem and numbered from 1; removing row 2 of rows 1 to 3 leaves
                // rows numbered 1 and 2.
                EmailItem.RemoveAll(x => x.Info.Name == item.Name && x.Info.Email == item.Email);
                dataGridEmail.Items.Clear();
                int i = 0;
                foreach (var em in EmailItem)
                {
                    ++i;
                    em.Info.IndexNumber = i;
                    dataGridEmail.Items.Add(
                        new dataGridItem
                        {
                            Name = em.Info.Name,
                            Email = em.Info.Email,
                            IndexNumber = em.Info.IndexNumber
                        }
                    );
                }
                dataGridEmail.UpdateLayout();
            }
        }

        private void ShowPreview(object sender, RoutedEventArgs e)
        {
            if (dataGridEmail.SelectedItem != null)
            {
                var data = dataGridEmail.SelectedItem as dataGridItem;
                // The preview is found by name and email; nothing opens if no entry matches or its
                // text is empty.
                if (EmailItem.Exists(x => x.Info.Name == data.Name && x.Info.Email == data.Email))
                {
                    string body = EmailItem.Where(x => x.Info.Name == data.Name && x.Info.Email == data.Email).Select(x => x.Message).FirstOrDefault();
                    if (!string.IsNullOrEmpty(body))
                    {
                        // Opened modally, so the list cannot be changed while a preview is shown.
                        var formTemplate = new FormPreviewWindow(body);
                        formTemplate.ShowDialog();
                    }
                }
            }
        }

        private void ButtonAttachment_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Multiselect = true;
            DialogResult result = ofd.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                ButtonRemove.IsEnabled = true;

                // The whole selection is refused if the total would pass five. With 3 files
                // attached, choosing 3 more gives 6 and adds none, while choosing 2 adds both.
                if (attachments.Count + ofd.FileNames.Length > 5)
                {
                    System.Windows.Forms.MessageBox.Show("Only 5 and less than 5 files are allow", "Attachment", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                else
                {
                    int c = 0;

                    // SafeFileNames and FileNames run in the same order, so c pairs each bare name
                    // with its full path.
                    foreach (var filename in ofd.SafeFileNames)
                    {
                        if (attachments.Count > 5) break;

                        // A file whose bare name is already attached is skipped even if it comes
                        // from another folder, because the check compares values, not paths.
                        var existingkey = attachments.Where(x => x.Value == filename).FirstOrDefault().Key;
                        if (existingkey == null)
                        {
                            attachments.Add(ofd.FileNames[c], filename);
                        }
                        c += 1;
                    }

                    StringBuilder attachmentbuilder = new StringBuilder();

                    // Names are joined with line breaks and no trailing one, because the last name
                    // is appended without AppendLine.
                    int cc = 1;
                    foreach (var name in attachments.Values)
                    {
                        if (cc == attachments.Count)
                            attachmentbuilder.Append(name);
                        else
                            attachmentbuilder.AppendLine(name);
                        cc++;
                    }

                    AttachmentsName.Visibility = Visibility.Visible;
                    AttachmentsName.Text = attachmentbuilder.ToString();
                }
            }
        }

        private void ButtonRemove_Click(object sender, RoutedEventArgs e)
        {
            AttachmentsName.Text = String.Empty;
            // All attachments are dropped at once; there is no way to remove a single file.
            attachments.Clear();
            ButtonRemove.IsEnabled = false;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            // The list and previews are cleared first, so pressing Next again after Back rebuilds
            // them instead of adding to them.
            dataGridEmail.Items.Clear();
            EmailItem.Clear();

            // Checks run in this order and stop at the first missing input: account, then
            // template, then recipients. The last one only moves focus and shows no message.
            if (comboboxAccounts.SelectedIndex == -1)
            {
                comboboxAccounts.Focus();
                System.Windows.Forms.MessageBox.Show("Please choose an Email Account", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
            else if (comboboxTemplates.SelectedIndex == -1)
            {
                comboboxTemplates.Focus();
                System.Windows.Forms.MessageBox.Show("Please choose a Template", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
            else if (string.IsNullOrEmpty(textboxEmails.Text))
            {
                textboxEmails.Focus();
            }
            else
            {
                temp = comboboxTemplates.SelectedItem as Template;

                // Text edited in the visible editor and subject box is written into the selected
                // template before previews are built, so both the previews and BulkEmailInfo use
                // it.
                if (myControl.Visibility == Visibility.Visible)
                {
                    temp.Body = myControl.Text;
                }

                if (textBoxTempSubject.Visibility == Visibility.Visible)
                {
                    temp.Subject = textBoxTempSubject.Text;
                }

                this.UpdateLayout();
                // The sender is the display name chosen in the account box, which the constructor
                // limited to names containing @.
                senderAddress = comboboxAccounts.Text;

                BulkEmailInfo.EnableTrack = bool.Parse(CheckBoxTrackEmail.IsChecked.ToString());
                BulkEmailInfo.SelectedTemplate = temp;

                // Recipients are parsed from the text box. A list of exactly 1000 passes, while
                // 1001 shows the limit message and the window stays on the first tab.
                List<EmailDetailInfo> emailinfos = WelnelorRequest.GetEmailDetailList(textboxEmails.Text.Trim(), string.Empty);
                if (emailinfos != null && emailinfos.Count > 1000)
                {
                    System.Windows.Forms.MessageBox.Show("You can send maximum of 1000 emails at one time", "Maximum Limit", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                else
                {
                    First.Visibility = Visibility.Collapsed;
                    TabControlitem.SelectedIndex = 1;
                    second.Visibility = Visibility.Visible;
                    int k = 1;
                    // Recipients without an email address are skipped and use no index number. A
                    // list that did not come back lists nobody.
                    foreach (EmailDetailInfo details in emailinfos ?? new List<EmailDetailInfo>())
                    {
                        if (string.IsNullOrEmpty(details.Email))
                        {
                            continue;
                        }
                        StringBuilder messageBody = new StringBuilder();
                        messageBody.Append(string.Format("From: {0}", comboboxAccounts.Text));
                        messageBody.AppendLine();
                        messageBody.Append(string.Format("To: {0}", details.Email));
                        messageBody.AppendLine();
                        // Placeholders in the subject and body are filled with the recipient's
                        // name.
                        messageBody.AppendFormat("Subject: {0}", WelnelorUtils.ReplacePlaceHolder(temp.Subject, details.Name, false, "", "", ""));
                        messageBody.AppendLine();
                        messageBody.AppendLine("Body: ");
                        messageBody.AppendFormat("{0}", WelnelorUtils.ReplacePlaceHolder(temp.Body, details.Name, false, "", "", ""));
                        // All newlines in the header and body become <br/> here. The attachment
                        // lines below are added afterwards, so their line breaks stay as newlines.
                        messageBody = messageBody.Replace(Environment.NewLine, "<br/>");
                        string cc = string.Empty;
                        if (!string.IsNullOrEmpty(cc))
                        {
                            messageBody.AppendLine("<br/>");
                            messageBody.Append(cc);
                        }

                        if (attachments.Count > 0)
                        {
                            // The heading says Attachment for one file and Attachments for more,
                            // and is followed by the names shown under the attachment button.
                            if (attachments.Count == 1)
                            {
                                messageBody.AppendLine("<br/>");
                                messageBody.AppendLine("<br/>");
                                messageBody.AppendLine("Attachment : ");
                            }
                            else
                            {
                                messageBody.AppendLine("<br/>");
                                messageBody.AppendLine("<br/>");
                                messageBody.AppendLine("Attachments : ");
                            }

                            if (!string.IsNullOrEmpty(AttachmentsName.Text))
                            {
                                messageBody.AppendLine(AttachmentsName.Text);
                            }
                        }

                        // k rises for every recipient with an email, including duplicates that are
                        // then skipped, so a list a, a, b numbers its rows 1 and 3.
                        var item = new dataGridItem { Email = details.Email, Name = details.Name, IndexNumber = k };

                        // A recipient with the same email and name as an earlier one is added only
                        // once.
                        if (!EmailItem.Exists(x => x.Info.Email == item.Email && x.Info.Name == item.Name))
                        {
                            EmailItem.Add(new FullEmail
                            {
                                Info = item,
                                Message = messageBody.ToString()
                            });
                            dataGridEmail.Items.Add(item);
                        }
                        k++;
                    }
                    // Send is enabled only when at least one row was built.
                    if (dataGridEmail.Items.Count > 0)
                        ButtonSend.IsEnabled = true;
                }
            }
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            TabControlitem.SelectedIndex = 0;
            second.Visibility = Visibility.Collapsed;
            First.Visibility = Visibility.Visible;
            // Lets the window size itself back to fit the first tab.
            this.SizeToContent = SizeToContent.WidthAndHeight;
        }

        private void ButtondCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void ButtonSend_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder tos = new StringBuilder();
            List<BulkEmailCollection> bulkEmailInfo = new List<BulkEmailCollection>();

            // The grid rows, not EmailItem, are what is sent; the built previews are not passed
            // on.
            foreach (dataGridItem item in this.dataGridEmail.Items)
            {
                string name = item.Name;
                string email = item.Email;
                bulkEmailInfo.Add(new BulkEmailCollection() { Email = email, Name = name });
            }

            BulkEmailInfo.BulkEmailColl = bulkEmailInfo;
            int counter = 1;
            StringBuilder attachmentFiles = new StringBuilder();
            // Full paths are joined with commas and no trailing comma: paths a and b give "a,b",
            // and no attachments give an empty string.
            foreach (var f in attachments.Keys)
            {
                if (counter == attachments.Count)
                {
                    attachmentFiles.Append(f);
                }
                else
                {
                    attachmentFiles.Append(f).Append(",");
                }
                counter++;
            }

            BulkEmailInfo.AttachmentFile = attachmentFiles.ToString();
            BulkEmailInfo.SenderEmail = senderAddress;

            DialogResult = true;
            Close();
        }

        private void SelectLead_Click(object sender, RoutedEventArgs e)
        {
            using (AccountSearch search = new AccountSearch("Lead-email"))
            {
                var result = search.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    foreach (var entry in search.leadFullInfo)
                    {
                        // Each chosen entry is added on its own line unless the text already
                        // contains it. The check is a substring match, so an entry already
                        // appearing inside a longer line is not added.
                        if (!this.textboxEmails.Text.Contains(entry))
                        {
                            if (string.IsNullOrEmpty(textboxEmails.Text))
                                this.textboxEmails.Text = entry;
                            else
                                this.textboxEmails.Text = this.textboxEmails.Text + Environment.NewLine + entry;
                        }
                    }
                }
            }
        }

        private void SelectContact_Click(object sender, RoutedEventArgs e)
        {
            using (AccountSearch search = new AccountSearch("Contact-email"))
            {
                var result = search.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // Same merge as for leads, using the contact search.
                    foreach (var entry in search.leadFullInfo)
                    {
                        if (!this.textboxEmails.Text.Contains(entry))
                        {
                            if (string.IsNullOrEmpty(textboxEmails.Text))
                                this.textboxEmails.Text = entry;
                            else
                                this.textboxEmails.Text = this.textboxEmails.Text + Environment.NewLine + entry;
                        }
                    }
                }
            }
        }

        private void comboboxTemplates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The subject and body sections become visible on any selection change, even when no
            // template is left selected.
            tempBody.Visibility = Visibility.Visible;
            tempSubject.Visibility = textBoxTempSubject.Visibility = Visibility.Visible;

            temp = comboboxTemplates.SelectedItem as Template;
            if (temp != null)
            {
                this.textBoxTempSubject.Text = temp.Subject;
                myControl.Visibility = Visibility.Visible;
                // The body is shown with newlines as <br/>, matching what the editor holds when
                // Next copies it back into the template.
                this.myControl.Text = temp.Body.Replace(Environment.NewLine, "<br/>");
            }
        }
    }

    /// <summary>
    /// Pairs a grid row with the preview text built for it.
    /// </summary>
    class FullEmail
    {
        public dataGridItem Info { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// One recipient row in the grid; IndexNumber is the 1-based position shown.
    /// </summary>
    class dataGridItem
    {
        public int IndexNumber { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
