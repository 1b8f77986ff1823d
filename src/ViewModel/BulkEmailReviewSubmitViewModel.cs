using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DorraRo.Helpers;
using DorraRo.Models;
using DorraRo.Operations.Implementation;

namespace DorraRo.ViewModel
{
    /// <summary>
    /// The review page of the bulk email wizard: one row for each personalised email that
    /// SelectTemplateViewModel hands on.
    /// </summary>
    public class BulkEmailReviewSubmitViewModel : BindableBase
    {
        private int totalUnsubscribedEmailsCount;
        private int validToSendEmailsCount;

        public ObservableCollection<EmailViewModel> NamesAndEmails { get; } = new ObservableCollection<EmailViewModel>();

        public List<EmailItemModel> PersonalizeEmails { get; private set; } = new List<EmailItemModel>();

        public int TotalUnsubscribedEmailsCount { get => totalUnsubscribedEmailsCount; set => SetProperty(ref totalUnsubscribedEmailsCount, value); }
        public int ValidToSendEmailsCount { get => validToSendEmailsCount; set => SetProperty(ref validToSendEmailsCount, value); }

        public BulkEmailReviewSubmitViewModel(EventAggregator eventAggregator)
        {
            eventAggregator.Subscribe<List<EmailItemModel>>(ReviewEmails);
        }

        /// <summary>
        /// Hands the rows, the personalised emails, the sender and the attached files to the bulk
        /// send (AddinModule.ConfigureBackgroundWorkerAndRun).
        /// </summary>
        public void SendEmails()
        {
            BulkEmailOperations.ChosenEmails = NamesAndEmails.ToList();
            BulkEmailOperations.PersonalizedEmails = PersonalizeEmails;
            BulkEmailInfo.SenderEmail = BulkEmailOperations.SenderEmail;
            BulkEmailInfo.AttachmentFile = string.Join(",", BulkEmailOperations.AttachmentsNames.Select(x => x.Path));
        }

        /// <summary>
        /// Lists the emails anew. A subscribed recipient starts checked, an unsubscribed one
        /// unchecked, and each kind is counted.
        /// </summary>
        private void ReviewEmails(List<EmailItemModel> emails)
        {
            PersonalizeEmails = emails;
            NamesAndEmails.Clear();
            emails.ForEach(x => NamesAndEmails.Add(new EmailViewModel
            {
                Name = x.Info.Name,
                Email = x.Info.Email,
                CompanyName = x.Info.CompanyName,
                IsUnsubscribed = x.Info.IsUnsubscribed,
                IsChecked = !x.Info.IsUnsubscribed
            }));
            TotalUnsubscribedEmailsCount = emails.Count(x => x.Info.IsUnsubscribed);
            ValidToSendEmailsCount = emails.Count(x => !x.Info.IsUnsubscribed);
        }
    }
}
