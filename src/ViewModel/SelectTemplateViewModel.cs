using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DorraRo.Helpers;
using DorraRo.Models;
using DorraRo.Operations.Implementation;
using DorraRo.ViewModel.Controls;
using DorraRo.WelnelorCore.Web.Implementations.WelnelorAPI;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DorraRo.ViewModel
{
    /// <summary>
    /// The template page of the bulk email wizard, and the sender chosen on the first page. It
    /// receives the chosen recipients from SelectLeadsPageViewModel and hands the personalised
    /// emails on to BulkEmailReviewSubmitViewModel.
    /// </summary>
    public class SelectTemplateViewModel : BindableBase
    {
        private readonly EventAggregator eventAggregator;
        private List<Template> templates = new List<Template>();
        private Account senderEmail;

        public List<Template> Templates { get => templates; set => SetProperty(ref templates, value); }

        /// <summary>
        /// The user's Outlook signatures, one for each .htm file of the signatures folder.
        /// </summary>
        public List<Signature> Signatures { get; }

        /// <summary>
        /// The Outlook accounts offered as the sender. A display name with "@" is the address.
        /// </summary>
        public List<Account> Accounts { get; }

        public Account SenderEmail { get => senderEmail; set => SetProperty(ref senderEmail, value); }

        public TrackAttachmentsVM TrackAttachmentsViewModel { get; }

        public List<EmailModel> ChosenEmails { get; private set; } = new List<EmailModel>();

        public SelectTemplateViewModel(EventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            TrackAttachmentsViewModel = new TrackAttachmentsVM();
            eventAggregator.Subscribe<List<EmailModel>>(ChooseEmails);

            Signatures = Directory.Exists(WelnelorUtils.SignaturesFolder)
                ? Directory.GetFiles(WelnelorUtils.SignaturesFolder, "*.htm")
                    .Select(x => new Signature { Name = Path.GetFileNameWithoutExtension(x), FullName = x, Body = File.ReadAllText(x, Encoding.Default) })
                    .ToList()
                : new List<Signature>();

            Accounts = new List<Account>();
            foreach (Outlook.Account account in WelnelorConfig.OutlookApps.Session.Accounts)
            {
                if (account.DisplayName != null && account.DisplayName.Contains("@"))
                    Accounts.Add(new Account { Name = account.DisplayName, Email = account.DisplayName });
            }
            // A single account is chosen at once, as the other bulk email forms do.
            if (Accounts.Count == 1)
                SenderEmail = Accounts[0];
        }

        public async Task FillTemplate()
        {
            var result = await IWelnelorAPIFactory.GetAPI().GetWelnelorTemplate();
            if (result.IsSuccess)
                Templates = (await result.Result()).ToList();
        }

        /// <summary>
        /// Hands the personalised emails to the review page. Each gets the company of the chosen
        /// recipient with its address, which the preview used; the sender and the attached files
        /// go to BulkEmailOperations.
        /// </summary>
        public void SendList(List<EmailItemModel> emails)
        {
            emails.ForEach(x => x.Info.CompanyName = ChosenEmails.FirstOrDefault(c => c.Email == x.Info.Email)?.CompanyName);
            BulkEmailOperations.SenderEmail = SenderEmail?.Email;
            BulkEmailOperations.AttachmentsNames = TrackAttachmentsViewModel.AttachmentsNames;
            eventAggregator.Publish(emails);
        }

        private void ChooseEmails(List<EmailModel> emails)
        {
            ChosenEmails = emails;
        }
    }
}
