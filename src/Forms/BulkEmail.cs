/*
 * Runs a bulk-email dialog whose whole interface is an embedded HTML page hosted in a WebBrowser,
 * with page script calling back into the form's public methods. Load writes the page, and
 * DocumentCompleted fills the template and Outlook account lists and injects the rich-text editor.
 * The user then picks a template, a sender and recipients. Next checks those choices, renders one
 * preview per recipient into EmailItemToBody and the page table, and ShowPreview opens one of
 * them. Send copies recipients, attachment names and sender into BulkEmailInfo and closes with
 * DialogResult.OK, so the fields temp, senderAddress and EmailItemToBody carry state between these
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DorraRo.Properties;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Newtonsoft.Json;
using Microsoft.Office.Interop.Outlook;

namespace DorraRo.Forms
{ 
    /// <summary>
    /// One recipient row, numbered from 1 in the order Next builds it, and used both as a table row
    /// and as the key to that row's preview text.
    /// </summary>
    public class TableEmailItem
    {
        public int IndexNumber { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// ComVisible lets the WebBrowser expose this form to page script through ObjectForScripting,
    /// so the public methods below can be called from the HTML page.
    /// </summary>
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name="FullTrust")]
    public class BulkEmail : Form
    {
		private WebBrowser webBrowser;
        /// <summary>
        /// Sender account read in Next and handed on in Send; it stays null until Next gets past
        /// its checks.
        /// </summary>
        string senderAddress = null;
        /// <summary>
        /// Maps each table row to its rendered preview; cleared and refilled on every Next and read
        /// by ShowPreview.
        /// </summary>
        Dictionary<TableEmailItem, string> EmailItemToBody = new Dictionary<TableEmailItem, string>();
        /// <summary>
        /// Attachment names keyed by name; Send joins its keys, and Next only counts them to decide
        /// whether to add the attachment section.
        /// </summary>
        Dictionary<string, string> attachments = new Dictionary<string, string>();
        /// <summary>
        /// Template chosen in the template select; Next refuses to continue while it is null.
        /// </summary>
        Template temp = null;
        private System.ComponentModel.IContainer components = null;

        #region Constructor
        public BulkEmail()
        {
            InitializeComponent();
        }
        #endregion

        #region Form-Events
        /// <summary>
        /// Sets up the browser, makes this form the scripting object and loads the embedded
        /// BulkEmail page; the list filling waits for DocumentCompleted.
        /// </summary>
        private void BulkEmail_Load(object sender, EventArgs e)
        {
            webBrowser.AllowWebBrowserDrop = false;
            webBrowser.IsWebBrowserContextMenuEnabled = true;
            webBrowser.WebBrowserShortcutsEnabled = true;
            webBrowser.ObjectForScripting = this;
            string html = Resources.BulkEmail;
            // Navigating to about:blank and writing an empty string gives the control a Document
            // to work with before DocumentText swaps in the real page.
            webBrowser.Navigate("about:blank");
            HtmlDocument doc = webBrowser.Document;
            doc.Write(string.Empty);
            webBrowser.DocumentText = html;
        }
        #endregion

        #region Buttons-Click-Events
        /// <summary>
        /// Opens the account search dialog and, on OK, adds each returned entry as a new option in
        /// the sender select, after any options already there.
        /// </summary>
        public void SelectAccount_Click()
        {
            using (AccountSearch account = new AccountSearch("Account"))
            {
                DialogResult result = account.ShowDialog();
                if (result == DialogResult.OK)
                {
                    HtmlElement selectAccount = webBrowser.Document.GetElementById("selectAccount");
                    foreach (string item in account.leadFullInfo)
                    {
                        HtmlElement optionElement = webBrowser.Document.CreateElement("option");
                        optionElement.InnerText = item;
                        selectAccount.AppendChild(optionElement);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the lead search and appends the returned entries to the recipients text, one per
        /// line.
        /// </summary>
        public void SelectLead_Click()
        {
            using (AccountSearch account = new AccountSearch("Lead-email"))
            {
                DialogResult result = account.ShowDialog();
                if (result == DialogResult.OK)
                {
                    HtmlElement txtEmails = webBrowser.Document.GetElementById("emails");
                    string s = string.Empty;
                    foreach (string item in account.leadFullInfo)
                    {
                        if (s.Length == 0) s += item;
                        else s = s + Environment.NewLine + item;
                    }
                    // Appending keeps what was typed before: existing "x" plus picked ["a","b"]
                    // gives "x", "a", "b" on three lines.
                    if (string.IsNullOrEmpty(txtEmails.InnerText))
                    {
                        txtEmails.InnerText = s;
                    }
                    else
                    {
                        txtEmails.InnerText = txtEmails.InnerText + Environment.NewLine + s;
                    }
                }
            }
        }

        /// <summary>
        /// Same as SelectLead_Click but searches contacts; both append to the same recipients text.
        /// </summary>
        public void SelectContact_Click()
        {
            using (AccountSearch account = new AccountSearch("Contact-email"))
            {
                DialogResult result = account.ShowDialog();
                if (result == DialogResult.OK)
                {
                    HtmlElement txtEmails = webBrowser.Document.GetElementById("emails");
                    string s = string.Empty;
                    foreach (string item in account.leadFullInfo)
                    {
                        if (s.Length == 0) s += item;
                        else s = s + Environment.NewLine + item;
                    }
                    if (string.IsNullOrEmpty(txtEmails.InnerText))
                    {
                        txtEmails.InnerText = s;
                    }
                    else
                    {
                        txtEmails.InnerText = txtEmails.InnerText + Environment.NewLine + s;
                    }
                }
            }
        }

        /// <summary>
        /// Checks sender, template and recipients in that order and stops at the first missing one
        /// with a message; otherwise it renders a preview for each recipient and moves the page to
        /// its last tab.
        /// </summary>
        public void ButtonNext_Click()
        {
            if (webBrowser.Document.GetElementById("tableEmailsBody").InnerHtml != null)
            {
                // The table body and the previews are rebuilt on every Next.
                webBrowser.Document.GetElementById("tableEmailsBody").InnerHtml = string.Empty;
            }
            EmailItemToBody.Clear();
            // Only used for the empty check here; the value stored in senderAddress is read again
            // once all checks pass.
            string selectedAccount = webBrowser.Document.InvokeScript("getSelectedAccount") as string;
            if (string.IsNullOrEmpty(selectedAccount))
            {
                MessageBox.Show("Please choose an Email Account", "Welnelor", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            else if (temp == null)
            {
                MessageBox.Show("Please choose a Template", "Welnelor", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            else if (string.IsNullOrEmpty(webBrowser.Document.GetElementById("emails").InnerText))
            {
                MessageBox.Show("Please enter emails", "Welnelor", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            else
            {
                // Takes the edited subject and body from the page; the ?? keeps the template's own
                // text only when the element returns null.
                temp.Body = webBrowser.Document.GetElementById("textBody").InnerHtml ?? temp.Body;
                temp.Subject = webBrowser.Document.GetElementById("textSubject").InnerText ?? temp.Subject;
                senderAddress = webBrowser.Document.InvokeScript("getSelectedAccount") as string;
                // Page script returns the tracking checkbox state, converted here to a bool.
                BulkEmailInfo.EnableTrack = Convert.ToBoolean(webBrowser.Document.InvokeScript("getCheckTrackEmail"));
                BulkEmailInfo.SelectedTemplate = temp;

                // The recipients text is trimmed and turned into name and email pairs; a null
                // result is treated as an empty list below.
                List<EmailDetailInfo> emailsInfoList = WelnelorRequest.GetEmailDetailList((webBrowser.Document.InvokeScript("getTxtEmails") as string).Trim(),string.Empty);
                // More than 1000 recipients only shows the message: the table stays empty and the
                // Send button is not touched.
                if (emailsInfoList != null && emailsInfoList.Count > 1000)
                {
                    MessageBox.Show("You can send maximum of 1000 emails at one time","Maximum Limit",MessageBoxButtons.OK,MessageBoxIcon.Information);
                }
                else
                {
                    webBrowser.Document.InvokeScript("lastTab");                   
                    int index = 1;
                    // index counts only kept recipients, so for ["a", "", "b"] the rows get
                    // numbers 1 and 2.
                    foreach (var emailInfoItem in emailsInfoList ?? new List<EmailDetailInfo>())
                    {
                        // Entries without an email get no row and no preview.
                        if(string.IsNullOrEmpty(emailInfoItem.Email))
                        {
                            continue;
                        }
                        StringBuilder emailBuilder = new StringBuilder();
                        emailBuilder.Append(string.Format("From: {0}", senderAddress));
                        emailBuilder.AppendLine();
                        emailBuilder.Append(string.Format("To: {0}", emailInfoItem.Email));
                        emailBuilder.AppendLine();
                        emailBuilder.AppendFormat("Subject: {0}", WelnelorUtils.ReplacePlaceHolder(temp.Subject, emailInfoItem.Name));
                        emailBuilder.AppendLine();
                        emailBuilder.AppendLine("Body: ");
                        emailBuilder.AppendFormat("{0}", WelnelorUtils.ReplacePlaceHolder(temp.Body, emailInfoItem.Name));
                        // Line breaks become <br/> for the HTML preview; the attachment lines
                        // added after this keep plain line breaks.
                        emailBuilder = emailBuilder.Replace(Environment.NewLine, "<br/>");
                        // The attachment heading is singular for exactly one entry in the
                        // attachments dictionary, plural otherwise, and the names themselves come
                        // from the page.
                        if (attachments.Count > 0)
                        {
                            emailBuilder.AppendLine("<br/>");
                            emailBuilder.AppendLine("<br/>");
                            if (attachments.Count == 1)
                            {
                                emailBuilder.AppendLine("Attachment : ");
                            }
                            else
                            {
                                emailBuilder.AppendLine("Attachments : ");
                            }
                            if (!string.IsNullOrEmpty(webBrowser.Document.InvokeScript("getTxtAttachments") as string))
                            {
                                emailBuilder.AppendLine(webBrowser.Document.InvokeScript("getTxtAttachments") as string);
                            }
                        }
                        // A new object is made per recipient, so the dictionary below, which
                        // compares keys by reference, holds one entry per row.
                        TableEmailItem tableEmailItem = new TableEmailItem()
                        {
                            Email = emailInfoItem.Email,
                            Name = emailInfoItem.Name,
                            IndexNumber = index
                        };
                        // Page script receives the item object and adds a table row for it.
                        webBrowser.Document.InvokeScript("addItemToTable", new object[] { tableEmailItem });
                        if (!EmailItemToBody.ContainsKey(tableEmailItem))
                            EmailItemToBody.Add(tableEmailItem, emailBuilder.ToString());
                        index++;
                    }
                    // Called once after all rows are added, with false.
                    webBrowser.Document.InvokeScript("checkBtnSend", new object[] { false });
                }
            }
        }

        /// <summary>
        /// Shows or hides the template area, then finds the template whose subject equals the
        /// selected text and copies its subject and body into the editor fields.
        /// </summary>
        public void comboboxTemplates_SelectionChanged()
        {
            webBrowser.Document.InvokeScript("switchTemplateVisibility");
            string selectedTemplate = webBrowser.Document.InvokeScript("getSelectedTemplate") as string;
            if (!string.IsNullOrEmpty(selectedTemplate))
            {
                // There is no break, so with duplicate subjects the last match wins; with no match
                // temp keeps its earlier value.
                foreach (var item in WelnelorConfig.TemplateList)
                {
                    if (selectedTemplate == item.Subject)
                    {
                        temp = item;
                    }
                }
                webBrowser.Document.GetElementById("textSubject").InnerText = temp.Subject;
                webBrowser.Document.GetElementById("textBody").InnerText = temp.Body;
            }
        }
        /// <summary>
        /// Reads the final recipient list back from the page as JSON, stores it with the joined
        /// attachment names and the sender in BulkEmailInfo, then closes with OK.
        /// </summary>
        public void ButtonSend_Click()
        {
            List<BulkEmailCollection> emailsColl = new List<BulkEmailCollection>();
            // getEmails must return JSON with an obj array of items having Email and Name, read
            // here through dynamic binding.
            dynamic obj = JsonConvert.DeserializeObject(webBrowser.Document.InvokeScript("getEmails").ToString());
            foreach (var item in obj.obj)
            {
                emailsColl.Add(new BulkEmailCollection { Email = item.Email,Name=item.Name});
            }
            BulkEmailInfo.BulkEmailColl = emailsColl;
            int index = 1;
            StringBuilder attachmentListBuilder = new StringBuilder();
            // Joins the keys with commas and no trailing comma: keys a.pdf and b.txt give
            // "a.pdf,b.txt"; no keys give an empty string.
            foreach (var item in attachments.Keys)
            {
                if (index == attachments.Count)
                {
                    attachmentListBuilder.Append(item);
                }
                else
                {
                    attachmentListBuilder.Append(item).Append(",");
                }
                index++;
            }
            BulkEmailInfo.AttachmentFile = attachmentListBuilder.ToString();
            BulkEmailInfo.SenderEmail = senderAddress;
            // Setting DialogResult before Close tells the caller of ShowDialog that the send was
            // confirmed.
            DialogResult = DialogResult.OK;
            this.Close();
        }

        public void ButtonCancel_Click()
        {
            this.Close();
        }

        public void RemoveContent(object obj)
        {
        }

        /// <summary>
        /// Lets the user pick several files and adds their file names, without paths, to the page's
        /// attachment list, separated by semicolons, allowing up to 5 in total.
        /// </summary>
        public void ButtonAttachment_Click()
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Multiselect = true;
            DialogResult openFileResult = openFile.ShowDialog();
            // This local attachments is the page element and hides the dictionary field of the
            // same name inside this method.
            HtmlElement attachments = webBrowser.Document.GetElementById("attachments");
            string attachmentsText = attachments.InnerText;
            // A null list gives 0 existing entries; any text, even a single name, is split on ';',
            // so "a;b" counts as 2.
            List<string> ExistingFiles = attachmentsText == null ? new List<string>() : attachmentsText.Split(';').ToList();
            if (openFileResult == DialogResult.OK)
            {
                // Rejects the pick when the names already listed and the ones chosen come to more
                // than 5; an empty element still splits into one entry.
                if (ExistingFiles.Count + openFile.FileNames.Length > 5)
                {
                    MessageBox.Show("Only 5 and less than 5 files are allow", "Attachment", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    foreach (var openFileName in openFile.SafeFileNames)
                    {
                        // Stops adding once the list passes 5.
                        if (ExistingFiles.Count() > 5)
                        {
                            break;
                        }
                            ExistingFiles.Add(openFileName);
                            // The whole list is rewritten after each added name, and the remove
                            // button is enabled by stripping "disabled" from its markup.
                            attachments.InnerHtml = string.Join(";", ExistingFiles.ToArray());
                            string btn = webBrowser.Document.GetElementById("btnRemove").OuterHtml;
                            webBrowser.Document.GetElementById("btnRemove").OuterHtml = btn.Replace("disabled", string.Empty);
                    }
                }
            }
            openFile.Dispose();
    }

    /// <summary>
    /// Clears the attachment list on the page and disables the remove button again by adding the
    /// disabled attribute to its markup.
    /// </summary>
    public void ButtonRemove_Click()
    {
        HtmlElement attachments = webBrowser.Document.GetElementById("attachments");
        attachments.InnerHtml = string.Empty;
        string btn = webBrowser.Document.GetElementById("btnRemove").OuterHtml;
        webBrowser.Document.GetElementById("btnRemove").OuterHtml=btn.Replace("<button","<button disabled");
    }

    public void ShowPreview()
    {
        // getHid must return the clicked row's IndexNumber as a numeric string; int.Parse throws
        // otherwise.
        int indexPreview = int.Parse(webBrowser.Document.InvokeScript("getHid") as string);
        string listScroll = webBrowser.Document.GetElementById("tableEmails").InnerText;
        // Next stores one entry per IndexNumber, and that entry is the one shown.
        var item = EmailItemToBody.FirstOrDefault(x => x.Key.IndexNumber == indexPreview);
        // FirstOrDefault returns a default pair with a null key when no row matches, so this test
        // skips the preview in that case.
        if (!item.Equals(default(KeyValuePair<TableEmailItem, string>)))
        {
            var value = item.Value;
            if (!string.IsNullOrEmpty(value))
            {
                FormPreviewWindow preview = new FormPreviewWindow(value);
                preview.ShowDialog();
            }
        }
    }

    #endregion
    #region WebBrower-Events

    /// <summary>
    /// Runs once the page has loaded: fills the template and account selects, then adds the TinyMCE
    /// editor to the body field.
    /// </summary>
    private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
        if (WelnelorConfig.TemplateList != null)
        {
            HtmlElement selectTemplate = webBrowser.Document.GetElementById("selectTemplate");
            foreach (var item in WelnelorConfig.TemplateList)
            {
                HtmlElement optionTemplate = webBrowser.Document.CreateElement("option");
                optionTemplate.InnerText = item.Subject;
                selectTemplate.AppendChild(optionTemplate);
            }
            // selectedIndex -1 leaves no template chosen, so comboboxTemplates_SelectionChanged
            // sets temp only after a real choice.
            webBrowser.Document.GetElementById("selectTemplate").SetAttribute("selectedIndex", "-1");
        }
        else
        {
            System.Windows.MessageBox.Show("Unable to load Templates", "Welnelor", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            WelnelorUtils.LogWriter("Unable to load Template due to internet limited connection", MessageSource.BulkEmail, MessageType.Information);
        }

        // Accounts come from the Outlook session held in WelnelorConfig.OutlookApps.
        NameSpace nameSpace = WelnelorConfig.OutlookApps.GetNamespace("MAPI");
        Accounts accounts = WelnelorConfig.OutlookApps.Session.Accounts;

        if (accounts != null)
        {
            HtmlElement selectAccount = webBrowser.Document.GetElementById("selectAccount");
            foreach (Account account in accounts)
            {
                // Only display names containing "@" become sender options.
                if (account.DisplayName != null && account.DisplayName.Contains("@"))
                {
                    HtmlElement optionTemplate = webBrowser.Document.CreateElement("option");
                    optionTemplate.InnerText = account.DisplayName;
                    selectAccount.AppendChild(optionTemplate);
                }
                // Each Outlook account COM object is released after use, whether or not it was
                // added.
                WelnelorUtils.Release(account);
            }
            webBrowser.Document.GetElementById("selectAccount").SetAttribute("selectedIndex", "-1");
            // When the select ends up with exactly one child it is chosen up front; otherwise
            // nothing is selected.
            if (selectAccount.Children.Count == 1)
            {
                webBrowser.Document.GetElementById("selectAccount").SetAttribute("selectedIndex", "0");
            }
            else
            {
                webBrowser.Document.GetElementById("selectAccount").SetAttribute("selectedIndex", "-1");
            }
        }

        // The editor library is loaded by a script tag added to head, followed by a second script
        // that calls tinymce.init on the #textBody element.
        HtmlElement head = webBrowser.Document.GetElementsByTagName("head")[0];
        HtmlElement editorScript = webBrowser.Document.CreateElement("script");
        MSHTML.IHTMLScriptElement editorScriptElement = (MSHTML.IHTMLScriptElement)editorScript.DomElement;
        editorScriptElement.src = "https://cloud.tinymce.com/stable/tinymce.min.js";
        head.AppendChild(editorScript);

        HtmlElement editorInit = webBrowser.Document.CreateElement("script");
        MSHTML.IHTMLScriptElement editorInitElement = (MSHTML.IHTMLScriptElement)editorInit.DomElement;
        editorInitElement.text = "tinymce.init({\r\n            selector: '#textBody'\r\n            });";
        head.AppendChild(editorInit);

        webBrowser.Document.InvokeScript("tinymce.init");
    }
    #endregion

    #region Designer
    /// <summary>
    /// Disposes the designer's component container along with the form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the single WebBrowser filling the form and wires the Load and DocumentCompleted
    /// handlers that drive the page setup.
    /// </summary>
    private void InitializeComponent()
    {
        this.webBrowser = new System.Windows.Forms.WebBrowser();
        this.SuspendLayout();
        // 
        // webBrowser
        // 
        this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
        this.webBrowser.Location = new System.Drawing.Point(0, 0);
        this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
        this.webBrowser.Name = "webBrowser";
        this.webBrowser.Size = new System.Drawing.Size(863, 473);
        this.webBrowser.TabIndex = 0;
        this.webBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser_DocumentCompleted);
        // 
        // BulkEmail
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(863, 473);
        this.Controls.Add(this.webBrowser);
        this.Name = "BulkEmail";
        this.Text = "BulkEmails";
        this.Load += new System.EventHandler(this.BulkEmail_Load);
        this.ResumeLayout(false);
    }
    #endregion
}
}
