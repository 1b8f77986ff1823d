using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using AddinExpress.MSO;
using DorraRo.Forms;
using DorraRo.Helpers;
using DorraRo.Operations.Implementation;
using DorraRo.Properties;
using DorraRo.Utils;
using DorraRo.WelnelorCore.Web.Implementations.WelnelorAPI;
using Microsoft.Win32;
using Newtonsoft.Json;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DorraRo
{
    /// <summary>
    /// The add-in's start, loaded into Outlook by Add-in Express: its settings, its ribbon, the open
    /// tracking of outgoing mail and the bulk send. WPF types stay out of its fields, so that it
    /// loads wherever WPF cannot.
    /// </summary>
    public partial class AddinModule : ADXAddinModule
    {
        /// <summary>
        /// The internet header X-Test, which carries a tracked mail's tracking code.
        /// </summary>
        private const string TrackingCodeHeader = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Test";
        private const string AttachmentKeyProperty = "http://schemas.microsoft.com/mapi/proptag/0x3719001E";
        private const string AttachmentNameProperty = "http://schemas.microsoft.com/mapi/proptag/0x3720001E";

        public bool isEmailTrack = true;
        public bool isShowPanel = true;
        public bool IsEnableNotifications = true;
        public bool isCheckUpdate = true;
        public bool isBulkSending;
        public bool needToLogInSalesforce;
        public ProxyInfo Proxy = new ProxyInfo();

        /// <summary>
        /// A NotificationsHelper, created on first use: its notification window is WPF.
        /// </summary>
        private object notification;
        private UnsubscribeListUpdater unsubscribeListUpdater;
        private CheckVersionHelper checkVersionHelper;
        private string trackingBaseUrl;
        /// <summary>
        /// Sent Items' items, kept so that their ItemAdd event goes on firing.
        /// </summary>
        private Outlook.Items sentItemsItems;
        /// <summary>
        /// Set while this thread sends a mail the add-in built itself, which it tracks or not on
        /// its own terms.
        /// </summary>
        [ThreadStatic]
        private static bool isSendingOwnMail;

        public AddinModule()
        {
            InitializeComponent();
            AddinStartupComplete += AddinModule_AddinStartupComplete;
        }

        public static new AddinModule CurrentInstance
        {
            get { return ADXAddinModule.CurrentInstance as AddinModule; }
        }

        public Outlook.Application OutlookApp
        {
            get { return HostApplication as Outlook.Application; }
        }

        public string SentFolderName { get; private set; }

        public NotificationsHelper Notification
        {
            get { return (NotificationsHelper)(notification ?? (notification = new NotificationsHelper())); }
        }

        /// <summary>
        /// Restores the saved settings and sign-in, sets the ribbon, registers the pane, starts the
        /// timers and starts watching outgoing mail.
        /// </summary>
        private void AddinModule_AddinStartupComplete(object sender, EventArgs e)
        {
            try
            {
                WelnelorConfig.OutlookApps = OutlookApp;
                var sentItems = OutlookApp.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail);
                SentFolderName = sentItems.Name;
                sentItemsItems = sentItems.Items;
                sentItemsItems.ItemAdd += SentItems_ItemAdd;
                OutlookApp.ItemSend += OutlookApp_ItemSend;

                ReadSettings();
                ApplyProxy();

                bool isSignedIn = Auth.IsUserAuthenticated();
                string status = string.Empty;
                bool isAccountBlocked = isSignedIn && !WelnelorRequest.GetAccountStatus(out status) && !string.IsNullOrEmpty(status);
                if (isAccountBlocked)
                {
                    WelnelorUtils.LogWriter(status, MessageSource.Initialization, MessageType.Error);
                    System.Windows.Forms.MessageBox.Show(status, "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                HandleMenuRibbon(isSignedIn, isAccountBlocked);
                ChangeTrackEmailImage();

                adxOlFormsManager.Initialize(this);
                if (isShowPanel)
                    ShowPanel();
                else
                    HidePanel();

                unsubscribeListUpdater = new UnsubscribeListUpdater();
                if (isCheckUpdate)
                {
                    checkVersionHelper = new CheckVersionHelper();
                    checkVersionHelper.Timer.Start();
                }
                if (IsEnableNotifications)
                    StartNotifications();
            }
            catch (Exception ex)
            {
                WelnelorUtils.LogWriter("An error occurred during the add-in's start", MessageSource.Initialization, ex, true);
            }
        }

        private void StartNotifications()
        {
            Notification.Timer.Start();
        }

        /// <summary>
        /// Reads the flags saved under HKCU\Welnelor, creating the key on the first start (the
        /// update check needs it). A missing value keeps its flag as it is.
        /// </summary>
        private void ReadSettings()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Welnelor"))
            {
                isEmailTrack = Convert.ToBoolean(key.GetValue("IsTrackingEmail", isEmailTrack));
                isShowPanel = Convert.ToBoolean(key.GetValue("IsShowPanel", isShowPanel));
                IsEnableNotifications = Convert.ToBoolean(key.GetValue("IsEnableNotifications", IsEnableNotifications));
                isCheckUpdate = Convert.ToBoolean(key.GetValue("isCheckUpdate", isCheckUpdate));
            }
        }

        /// <summary>
        /// Routes the add-in's requests through the proxy ProxySettingsWindow saved (appSettings
        /// "ProxySetting"); with none saved they go the system's way.
        /// </summary>
        public void ApplyProxy()
        {
            ConfigurationManager.RefreshSection("appSettings");
            string json = ConfigurationManager.AppSettings["ProxySetting"];
            Proxy = string.IsNullOrEmpty(json) ? new ProxyInfo() : JsonConvert.DeserializeObject<ProxyInfo>(json);
            if (string.IsNullOrEmpty(Proxy.ProxyServer))
            {
                WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
                return;
            }
            var proxy = new WebProxy(Proxy.ProxyServer + ":" + Proxy.PrortNumber);
            if (!string.IsNullOrEmpty(Proxy.UserName))
                proxy.Credentials = new NetworkCredential(Proxy.UserName, Proxy.Password);
            WebRequest.DefaultWebProxy = proxy;
        }

        /// <summary>
        /// Sets the ribbon for the sign-in state. Only a signed-in account that is not blocked
        /// (password expired or locked) gets the service's buttons, and its templates and email
        /// profile are loaded.
        /// </summary>
        public void HandleMenuRibbon(bool isSignedIn, bool isAccountBlocked)
        {
            bool isActive = isSignedIn && !isAccountBlocked;
            btnSignIn.Visible = !isActive;
            btnSignOut.Visible = isSignedIn;
            foreach (var button in new[] { btnEmailTemplates, btnBulkEmail, btnEmailAnalytics, btnTrackEmails, btnSettings,
                btnLogToSalesforce, btnScheduleSend, btnCheckUnsubscribed, btnSpamCompliance, btnWelnelorAttachment })
                button.Enabled = isActive;
            if (isActive)
            {
                WelnelorConfig.TemplateList = WelnelorRequest.GetTemplates();
                GetEmailProfileInfo();
            }
        }

        public void ChangeTrackEmailImage()
        {
            btnTrackEmails.Pressed = isEmailTrack;
        }

        public void ShowPanel()
        {
            adxOlFormsBulkProgress.Visible = true;
        }

        public void HidePanel()
        {
            adxOlFormsBulkProgress.Visible = false;
        }

        /// <summary>
        /// Opens the template editor on a new template, or on the given one to edit it; once it is
        /// saved, the template list is loaded again and true is given.
        /// </summary>
        public bool RedirectToAddTempalte(Template template = null)
        {
            if (new FormAddTemplate(template ?? new Template(), template != null).ShowDialog() != true)
                return false;
            WelnelorConfig.TemplateList = WelnelorRequest.GetTemplates();
            return true;
        }

        public async Task GetEmailProfileInfo()
        {
            var result = await IWelnelorAPIFactory.GetAPI().GetEmailProfileInfo();
            if (result.IsSuccess)
                WelnelorConfig.EmailProfileModel = await result.Result();
            else
                WelnelorUtils.LogWriter("Failed to get the email profile", MessageSource.Detail, MessageType.Error, result.Errors.FirstOrDefault());
        }

        /// <summary>
        /// Downloads a template's attachment from the service into a temporary folder and gives
        /// the file's path.
        /// </summary>
        public async Task<string> FileDownloadAsync(Models.Attachment attachment)
        {
            var file = await WelnelorRequest.FileDownload($"{WelnelorConfig.ServiceUrl}/users/{WelnelorConfig.Userid}/attachments/{attachment.key}?request_id=outlook_plugin", attachment.name);
            string folder = Path.Combine(Path.GetTempPath(), "Welnelor", attachment.key);
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, file.FileName);
            File.WriteAllBytes(path, Convert.FromBase64String(file.Base64Content));
            return path;
        }

        #region Outgoing mail

        private void OutlookApp_ItemSend(object item, ref bool cancel)
        {
            var mail = item as Outlook.MailItem;
            if (mail != null && isEmailTrack && !isSendingOwnMail && Auth.IsUserAuthenticated())
                TrackMail(mail);
        }

        /// <summary>
        /// Puts the open-tracking image with a new tracking code into the mail and marks the mail
        /// with the code. Without a code the mail goes out untracked.
        /// </summary>
        private void TrackMail(Outlook.MailItem mail)
        {
            string code = WelnelorRequest.GetTrackingToken();
            if (string.IsNullOrEmpty(trackingBaseUrl))
                trackingBaseUrl = WelnelorRequest.GetTrackingBaseUrl();
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(trackingBaseUrl))
                return;
            string image = string.Format(Resources.ImageURL, new TrackingLinkBuilder().AddToken(code).Build(trackingBaseUrl));
            mail.HTMLBody = AppendToBody(mail.HTMLBody, image);
            mail.PropertyAccessor.SetProperty(TrackingCodeHeader, code);
        }

        /// <summary>
        /// A tracked mail that lands in Sent Items has its info stored with its tracking code.
        /// </summary>
        private void SentItems_ItemAdd(object item)
        {
            var mail = item as Outlook.MailItem;
            if (mail == null)
                return;
            string code;
            try
            {
                code = mail.PropertyAccessor.GetProperty(TrackingCodeHeader) as string;
            }
            catch (COMException)
            {
                return;
            }
            WelnelorRequest.UpdateEmailInfo(new EmailInfo
            {
                Subject = mail.Subject,
                Recipients = mail.To,
                ClientExtId = mail.EntryID,
                Sender = mail.SenderEmailAddress,
                SentDate = new DateTimeOffset(mail.SentOn).ToUnixTimeMilliseconds().ToString()
            }, code);
        }

        /// <summary>
        /// Inserts HTML at the end of a mail's body, or appends it when there is no body element.
        /// </summary>
        private static string AppendToBody(string html, string addition)
        {
            html = html ?? string.Empty;
            int end = html.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
            return end < 0 ? html + addition : html.Insert(end, addition);
        }

        #endregion

        #region Bulk send

        /// <summary>
        /// Sends the bulk email on a background worker: one mail to each recipient of the review
        /// list that is checked and has not unsubscribed. The pane shows the progress meanwhile.
        /// Outlook takes its calls only on its UI thread, so each mail is built and sent there,
        /// through the synchronization context of the thread that starts the send. The signature
        /// is the one chosen at the start: the wizard clears it when it closes.
        /// </summary>
        public void ConfigureBackgroundWorkerAndRun()
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            var uiContext = SynchronizationContext.Current;
            var signature = BulkEmailInfo.EmailSingature;
            worker.DoWork += (sender, e) => BulkWorker_DoWork(worker, uiContext, signature);
            worker.ProgressChanged += BulkWorker_ProgressChanged;
            isBulkSending = true;
            worker.RunWorkerAsync();
        }

        private void BulkWorker_DoWork(BackgroundWorker worker, SynchronizationContext uiContext, Models.Signature signature)
        {
            try
            {
                var recipients = BulkEmailOperations.ChosenEmails.Where(x => x.IsChecked && !x.IsUnsubscribed).ToList();
                var attachments = (BulkEmailInfo.AttachmentFile ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < recipients.Count; i++)
                {
                    var recipient = recipients[i];
                    string unsubscribeLink = BulkEmailOperations.PersonalizedEmails?
                        .FirstOrDefault(x => string.Equals(x.Info.Email, recipient.Email, StringComparison.OrdinalIgnoreCase))?.Info.UnsubscribeLink;
                    SendOrPostCallback send = _ => SendPersonalMail(recipient.Email, recipient.Name, recipient.CompanyName, unsubscribeLink,
                        BulkEmailInfo.SelectedTemplate.Subject, BulkEmailOperations.SelectedTemplate.Body, attachments, signature);
                    if (uiContext == null)
                        send(null);
                    else
                        uiContext.Send(send, null);
                    worker.ReportProgress((i + 1) * 100 / recipients.Count, $"Sent {i + 1} of {recipients.Count} emails");
                }
            }
            catch (Exception ex)
            {
                WelnelorUtils.LogWriter("An error occurred during the bulk send", MessageSource.BulkEmail, ex, true);
            }
            finally
            {
                isBulkSending = false;
            }
        }

        private void BulkWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var pane = adxOlFormsBulkProgress.Form as ADXOlFormBuilkProgress;
            if (pane == null)
                return;
            pane.progressBar1.Value = e.ProgressPercentage;
            pane.label1.Text = e.UserState as string;
        }

        /// <summary>
        /// Sends one test email of a template, personalised and attached as a bulk email would be.
        /// </summary>
        public async Task PrepareTestEmail(string email, string name, string company, Template template)
        {
            var attachments = new List<string>();
            foreach (var attachment in template.Attachments ?? new List<Models.Attachment>())
                attachments.Add(await FileDownloadAsync(attachment));
            string unsubscribeLink = BulkEmailInfo.EnableUnsubscribe ? UnsubscribeHelper.GetUnsubscribeLinkByAddress(email) : string.Empty;
            SendPersonalMail(email, name, company, unsubscribeLink, template.Subject, template.Body, attachments, BulkEmailInfo.EmailSingature);
        }

        /// <summary>
        /// One mail from the bulk sender's account, built as the bulk wizard previews it: the
        /// placeholders filled, the signature, then the address and unsubscribe link where the
        /// template has no placeholder for them; tracked when the bulk email is.
        /// </summary>
        private void SendPersonalMail(string address, string name, string company, string unsubscribeLink, string subject, string body, IEnumerable<string> attachments, Models.Signature signature)
        {
            body = body ?? string.Empty;
            var profile = WelnelorConfig.EmailProfileModel;
            string unsubscribe = BulkEmailInfo.EnableUnsubscribe ? string.Format(Constant.UNSUBSCRIBE_LINK_PATTERN, unsubscribeLink, profile.UnsubscribeText) : string.Empty;
            string postalAddress = BulkEmailInfo.EnableAddress ? profile.ToString() : string.Empty;

            string footer = string.Empty;
            if (signature != null)
                footer += WelnelorUtils.ReplaceImagePath(signature.Body);
            if (BulkEmailInfo.EnableAddress && body.IndexOf("{{address}}") == -1)
                footer += $"<br \\>{postalAddress}";
            if (BulkEmailInfo.EnableUnsubscribe && body.IndexOf("{{unsubscribe link}}") == -1 && body.IndexOf("{{unsubscribelink}}") == -1)
                footer += $"<br \\>{unsubscribe}";

            var mail = (Outlook.MailItem)OutlookApp.CreateItem(Outlook.OlItemType.olMailItem);
            mail.To = address;
            mail.Subject = WelnelorUtils.ReplacePlaceHolder(subject, name, false, company, string.Empty, string.Empty);
            mail.HTMLBody = AppendToBody(WelnelorUtils.ReplacePlaceHolder(body, name, false, company, unsubscribe, postalAddress), footer);
            mail.SendUsingAccount = OutlookApp.Session.Accounts.Cast<Outlook.Account>().FirstOrDefault(x => x.DisplayName == BulkEmailInfo.SenderEmail);
            foreach (var path in attachments)
                mail.Attachments.Add(path);
            if (BulkEmailInfo.EnableTrack)
                TrackMail(mail);
            isSendingOwnMail = true;
            try
            {
                mail.Send();
            }
            finally
            {
                isSendingOwnMail = false;
            }
        }

        #endregion

        #region Ribbon

        private void btnSignIn_Click(object sender, bool pressed)
        {
            using (var form = new LoginSetting())
                form.ShowDialog();
        }

        private void btnSignOut_Click(object sender, bool pressed)
        {
            Auth.Logout();
            HandleMenuRibbon(false, false);
        }

        private void btnBulkEmail_Click(object sender, bool pressed)
        {
            BulkEmailHelper.MainWindow = new Parsers.BulkEmailMainWindow();
            BulkEmailHelper.MainWindow.ShowDialog();
        }

        private void btnEmailTemplates_Click(object sender, bool pressed)
        {
            new EmailTemplatesWindow().Show();
        }

        private void btnEmailAnalytics_Click(object sender, bool pressed)
        {
            new EmailTrackingDetail(string.Empty).Show();
        }

        private void btnTrackEmails_Click(object sender, bool pressed)
        {
            isEmailTrack = pressed;
            ChangeTrackEmailImage();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Welnelor"))
                key.SetValue("IsTrackingEmail", isEmailTrack);
        }

        private void btnSettings_Click(object sender, bool pressed)
        {
            new View.SettingsWindow().ShowDialog();
        }

        private void btnProxy_Click(object sender, bool pressed)
        {
            if (new ProxySettingsWindow().ShowDialog() == true)
                ApplyProxy();
        }

        private void btnAbout_Click(object sender, bool pressed)
        {
            new View.AboutWindow().ShowDialog();
        }

        /// <summary>
        /// Logs the mail selected in the explorer, or else the open mail.
        /// </summary>
        private void btnLogToSalesforce_Click(object sender, bool pressed)
        {
            var selection = OutlookApp.ActiveExplorer().Selection;
            var mail = (selection.Count > 0 ? selection[1] : OutlookApp.ActiveInspector()?.CurrentItem) as Outlook.MailItem;
            if (mail != null)
                new FormLogToSalesForce(mail).ShowDialog();
        }

        private void btnScheduleSend_Click(object sender, bool pressed)
        {
            var mail = OutlookApp.ActiveInspector()?.CurrentItem as Outlook.MailItem;
            if (mail == null)
                return;
            using (var form = new ScheduleEmail())
            {
                form.UseMailItem(mail);
                form.IsTrackingEnabled = isEmailTrack;
                form.ShowDialog();
                if (form.emailScheduled)
                    mail.Close(Outlook.OlInspectorClose.olDiscard);
            }
        }

        private void btnCheckUnsubscribed_Click(object sender, bool pressed)
        {
            CheckMailBeingWritten(View.EmailCheckingMsgType.Unsubscribe);
        }

        private void btnSpamCompliance_Click(object sender, bool pressed)
        {
            CheckMailBeingWritten(View.EmailCheckingMsgType.SpamCompliant);
        }

        /// <summary>
        /// Runs a compose check of MessageForm on the open mail's recipients' addresses; the
        /// spam-compliance check puts the body it gives back into the mail.
        /// </summary>
        private void CheckMailBeingWritten(View.EmailCheckingMsgType msgType)
        {
            var mail = OutlookApp.ActiveInspector()?.CurrentItem as Outlook.MailItem;
            if (mail == null)
                return;
            var recipients = mail.Recipients.Cast<Outlook.Recipient>()
                .Select((x, i) => new Models.RecipientModel { Email = x.Address, Index = i }).ToList();
            var form = new View.MessageForm(msgType, recipients, mail.HTMLBody);
            form.ShowDialog();
            if (msgType == View.EmailCheckingMsgType.SpamCompliant)
                mail.HTMLBody = form.HtmlBody;
        }

        private async void btnWelnelorAttachment_Click(object sender, bool pressed)
        {
            var mail = OutlookApp.ActiveInspector()?.CurrentItem as Outlook.MailItem;
            if (mail == null)
                return;
            using (var dialog = new System.Windows.Forms.OpenFileDialog())
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    await AttachWelnelorFile(mail, dialog.FileName);
            }
        }

        /// <summary>
        /// Uploads a file to the service and attaches it to the mail with the service's key and
        /// name, which a scheduled send needs.
        /// </summary>
        public async Task AttachWelnelorFile(Outlook.MailItem mail, string path)
        {
            var uploaded = await WelnelorRequest.UploadFiles(Path.GetFileName(path), $"{WelnelorConfig.ServiceUrl}/users/{WelnelorConfig.Userid}/attachments?request_id=outlook_plugin", path);
            var attachment = mail.Attachments.Add(path);
            attachment.PropertyAccessor.SetProperty(AttachmentKeyProperty, uploaded.key);
            attachment.PropertyAccessor.SetProperty(AttachmentNameProperty, uploaded.name);
        }

        #endregion
    }
}
