/*
 * Dialog that logs an Outlook mail item to the CRM as a task. The constructor captures the
 * subject, description and sender, then prefills one of two selection slots by searching for the
 * sender. One slot holds a lead or contact, the other an account or opportunity. The buttons open
 * FormAccountSearch, and a confirmed pick replaces whatever that slot held. The log button copies
 * the ids from both slots into a NewTaskObject and sends it with WelnelorRequest.CreateTask; on
 * success it closes with DialogResult true.
 */
namespace DorraRo
{
    using Enums;
    using Forms;
    using Microsoft.Office.Interop.Outlook;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;

    /// <summary>
    /// Interaction logic for FormLogToSalesForce.xaml
    /// </summary>
    public partial class FormLogToSalesForce : Window
    {
        /// <summary>
        /// Task subject built by SetRequestData: the mail subject prefixed with "Email: ".
        /// </summary>
        private string _subject = string.Empty;
        /// <summary>
        /// Task description built by SetRequestData: header lines followed by the mail body.
        /// </summary>
        private string _description = string.Empty;
        /// <summary>
        /// Resolved sender SMTP address, used as the search text for the prefill queries.
        /// </summary>
        private string _senderAddress = string.Empty;
        /// <summary>
        /// Lead-or-contact slot; null until the prefill or a Lead/Contact pick fills it.
        /// </summary>
        private SelectedSfObject selectedLeadContact;
        /// <summary>
        /// Account-or-opportunity slot; null until the prefill or an Account/Opportunity pick fills
        /// it.
        /// </summary>
        private SelectedSfObject selectedAccountOpportunity;
        /// <summary>
        /// Prefills from the sender's SMTP address, querying leads, contacts, accounts, then
        /// opportunities, and stopping at the first non-empty result. Once a lead or contact
        /// matches, accounts and opportunities are never queried, so the right column stays empty
        /// until the user picks one.
        /// </summary>
        public FormLogToSalesForce(MailItem mi)
        {
            InitializeComponent();
            // Must run before the searches, because they query with _senderAddress, which is empty
            // until this call sets it.
            SetRequestData(mi);

            int totalPages, itemCount;
            List<LeadRequest> leadRequest = WelnelorRequest.GetObjectList<LeadRequest>(string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/leads?size={1}&page={2}{3}&request_id=outlook_plugin", WelnelorConfig.Userid, 10, 0, "&q=" + Uri.EscapeDataString(_senderAddress)), out totalPages, out itemCount);
            if (leadRequest != null && leadRequest.Any())
            {
                // The null-conditional guards a null first element, leaving the fields empty
                // instead of throwing.
                LeadContactName.Text = leadRequest[0]?.name ?? string.Empty;
                LeadContactCompany.Text = leadRequest[0]?.company ?? string.Empty;
                selectedLeadContact = new SelectedSfObject { Id = leadRequest[0]?.id.ToString() ?? string.Empty, Name = leadRequest[0]?.name ?? string.Empty, ObjectType = SelectedSfObjectType.Lead };
            }
            else
            {
                // Unlike the other three searches, the contact search adds crmOnly=true.
                List<ContactRequest> contactRequest = WelnelorRequest.GetObjectList<ContactRequest>(string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/contacts?size={1}&page={2}{3}&request_id=outlook_plugin&crmOnly=true", WelnelorConfig.Userid, 10, 0, "&q=" + Uri.EscapeDataString(_senderAddress)), out totalPages, out itemCount);
                if (contactRequest != null && contactRequest.Any())
                {
                    LeadContactName.Text = contactRequest[0]?.name ?? string.Empty;
                    LeadContactCompany.Text = contactRequest[0]?.company ?? string.Empty;
                    selectedLeadContact = new SelectedSfObject { Id = contactRequest[0]?.id.ToString() ?? string.Empty, Name = contactRequest[0]?.name ?? string.Empty, ObjectType = SelectedSfObjectType.Contact };
                }
                else
                {
                    List<NewAccountObject> accountRequest = WelnelorRequest.GetObjectList<NewAccountObject>(string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/accounts?size={1}&page={2}{3}&request_id=outlook_plugin", WelnelorConfig.Userid, 10, 0, "&q=" + Uri.EscapeDataString(_senderAddress)), out totalPages, out itemCount);
                    if (accountRequest != null && accountRequest.Any())
                    {
                        AccOppName.Text = accountRequest[0]?.Name ?? string.Empty;
                        // For accounts the second field shows the address, not a company.
                        AccOppCompany.Text = accountRequest[0]?.Address ?? string.Empty;
                        selectedAccountOpportunity = new SelectedSfObject { Id = accountRequest[0]?.Id.ToString() ?? string.Empty, Name = accountRequest[0]?.Name ?? string.Empty, ObjectType = SelectedSfObjectType.Account };
                    }
                    else
                    {
                        List<OpportunityRequest> opportunityRequest = WelnelorRequest.GetObjectList<OpportunityRequest>(string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/opportunities?size={1}&page={2}{3}&request_id=outlook_plugin", WelnelorConfig.Userid, 10, 0, "&q=" + Uri.EscapeDataString(_senderAddress)), out totalPages, out itemCount);
                        if (opportunityRequest != null && opportunityRequest.Any())
                        {
                            AccOppName.Text = opportunityRequest[0]?.name ?? string.Empty;
                            // For opportunities the second field shows physicalAddress.
                            AccOppCompany.Text = opportunityRequest[0]?.physicalAddress ?? string.Empty;
                            selectedAccountOpportunity = new SelectedSfObject { Id = opportunityRequest[0]?.id.ToString() ?? string.Empty, Name = opportunityRequest[0]?.name ?? string.Empty, ObjectType = SelectedSfObjectType.Opportunity };
                        }
                    }
                }
            }
        }

        private void SetRequestData(MailItem mailItem)
        {
            // A null Subject yields just "Email: ".
            _subject = "Email: " + mailItem.Subject;
            StringBuilder sb = new StringBuilder();
            // Description layout is a received-date line, then From, To and Subject lines, then
            // the raw body. The date uses the current culture's default format.
            sb.AppendFormat("Date Recieved: {0}" + Environment.NewLine, mailItem.ReceivedTime.ToString());
            // An Exchange sender (type "EX" in any case) has no SMTP address in
            // SenderEmailAddress, so the primary SMTP address is resolved through the Exchange
            // user; a distribution list or public folder has none and keeps SenderEmailAddress.
            _senderAddress = mailItem.SenderEmailType.ToLower() == "ex" ? mailItem.Sender.GetExchangeUser()?.PrimarySmtpAddress ?? mailItem.SenderEmailAddress : mailItem.SenderEmailAddress;
            // The From line uses the resolved SMTP address, not the sender's display name.
            sb.AppendFormat("From: {0}" + Environment.NewLine, _senderAddress);
            sb.AppendFormat("To: {0}" + Environment.NewLine, mailItem.To);
            sb.AppendFormat("Subject: {0}" + Environment.NewLine, mailItem.Subject);
            sb.Append(mailItem.Body);
            _description = sb.ToString();
            // Records that the dialog was opened, with no extra detail.
            WelnelorUtils.LogWriter("Open window Log to Salesforce: ", MessageSource.LogToSalesforce, MessageType.Information, string.Empty);
        }

        private void ButtonOpportunity_Click(object sender, RoutedEventArgs e)
        {
            // An exception from the search dialog is logged, and the current selection stays
            // unchanged.
            try
            {
                FormAccountSearch accountOppForm = new FormAccountSearch(AccountItemTypes.Opportunity);
                var result = accountOppForm.ShowDialog();
                // ShowDialog returns bool?, so only an explicit true (a confirmed pick) changes
                // the slot; false or null leaves it as it was.
                if (result == true)
                {
                    AccOppName.Text = accountOppForm.selectAcount;
                    AccOppCompany.Text = accountOppForm.additionalInfoField;
                    // Replaces any account in the same slot, so a task carries at most one of an
                    // account or an opportunity id.
                    selectedAccountOpportunity = new SelectedSfObject { Id = accountOppForm.accountId, Name = accountOppForm.selectAcount, ObjectType = SelectedSfObjectType.Opportunity };
                }
            }
            catch (System.Exception ex)
            {
                WelnelorUtils.LogWriter("Erro while selecting opportunity", MessageSource.LogToSalesforce, ex, true);
            }
        }

        private void ButtonAccount_Click(object sender, RoutedEventArgs e)
        {
            FormAccountSearch accountForm = new FormAccountSearch(AccountItemTypes.Account);
            var result = accountForm.ShowDialog();
            if (result == true)
            {
                AccOppName.Text = accountForm.selectAcount;
                AccOppCompany.Text = accountForm.additionalInfoField;
                // Replaces any opportunity in the same slot.
                selectedAccountOpportunity = new SelectedSfObject { Id = accountForm.accountId, Name = accountForm.selectAcount, ObjectType = SelectedSfObjectType.Account };
            }
        }

        private void ButtonContact_Click(object sender, RoutedEventArgs e)
        {
            FormAccountSearch contactForm = new FormAccountSearch(AccountItemTypes.Contact);
            var result = contactForm.ShowDialog();
            if (result == true)
            {
                LeadContactName.Text = contactForm.selectAcount;
                LeadContactCompany.Text = contactForm.additionalInfoField;
                // Replaces any lead in the same slot, so a task carries at most one of a contact
                // or a lead id.
                selectedLeadContact = new SelectedSfObject() { Id = contactForm.accountId, Name = contactForm.selectAcount, ObjectType = SelectedSfObjectType.Contact };
            }
        }

        private void ButtonLead_Click(object sender, RoutedEventArgs e)
        {
            FormAccountSearch leadForm = new FormAccountSearch(AccountItemTypes.Lead);
            var result = leadForm.ShowDialog();
            if (result == true)
            {
                LeadContactName.Text = leadForm.selectAcount;
                LeadContactCompany.Text = leadForm.additionalInfoField;
                // Replaces any contact in the same slot.
                selectedLeadContact = new SelectedSfObject() { Id = leadForm.accountId, Name = leadForm.selectAcount, ObjectType = SelectedSfObjectType.Lead };
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Tells the caller of ShowDialog that nothing was logged.
            this.DialogResult = false;
            this.Close();
        }

        private void ButtonLogToSalesforce_Click(object sender, RoutedEventArgs e)
        {
            // Logging needs at least one slot filled; with both empty, only a prompt is shown.
            if (selectedLeadContact == null && selectedAccountOpportunity == null)
            {
                System.Windows.Forms.MessageBox.Show("Please select either Account,Opportunity or Contact, Lead.", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
            else
            {
                // Records whether any id was copied onto the task by the checks below.
                bool isSelect = false;
                NewTaskObject newTaskObject = new NewTaskObject();
                newTaskObject.Subject = _subject;
                newTaskObject.Description = _description;
                // Local time with its UTC offset in ISO 8601 form, such as "…T14:05:09+02:00".
                newTaskObject.ActivityDate = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:sszzz");

                // The four checks are independent, so both slots can contribute. For example, a
                // contact plus an account sets both ContactId and AccountId on one task.
                if (selectedAccountOpportunity != null && selectedAccountOpportunity.ObjectType == SelectedSfObjectType.Opportunity)
                {
                    newTaskObject.OpportunityId = selectedAccountOpportunity.Id;
                    isSelect = true;
                }
                if (selectedAccountOpportunity != null && selectedAccountOpportunity.ObjectType == SelectedSfObjectType.Account)
                {
                    newTaskObject.AccountId = selectedAccountOpportunity.Id;
                    isSelect = true;
                }
                if (selectedLeadContact != null && selectedLeadContact.ObjectType == SelectedSfObjectType.Contact)
                {
                    newTaskObject.ContactId = selectedLeadContact.Id;
                    isSelect = true;
                }
                if (selectedLeadContact != null && selectedLeadContact.ObjectType == SelectedSfObjectType.Lead)
                {
                    newTaskObject.LeadId = selectedLeadContact.Id;
                    isSelect = true;
                }
                if (isSelect)
                {
                    string message;
                    // Success requires both a returned task and an empty message. A null result or
                    // any message counts as a failure, and the dialog stays open so the user can
                    // retry.
                    newTaskObject = WelnelorRequest.CreateTask(newTaskObject, out message);
                    if (newTaskObject != null && string.IsNullOrEmpty(message))
                    {
                        // Set before the message box, so the caller sees true once the window
                        // closes.
                        this.DialogResult = true;
                        System.Windows.Forms.MessageBox.Show("Email is Saved to Salesforce", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                        this.Close();
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Unable to Log in Salesforce", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Please select Contact,Lead, Account and Opportunity", "Welnelor", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Undoes maximizing by returning the window to Normal, so it never stays maximized.
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        private void clos_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }

    /// <summary>
    /// One selection slot's value: the record id kept as a string, its display name, and which of
    /// the four record types it is. The log button uses ObjectType to choose which task id field
    /// receives Id.
    /// </summary>
    public class SelectedSfObject
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public SelectedSfObjectType ObjectType { get; set; }
    }
}
