using System.Collections.ObjectModel;
using System.Linq;
using DorraRo.Helpers;
using DorraRo.Models;

namespace DorraRo.ViewModel
{
    /// <summary>
    /// The recipients chosen on the first page of the bulk email wizard.
    /// </summary>
    public class SelectLeadsPageViewModel : BindableBase
    {
        private readonly EventAggregator eventAggregator;

        public ObservableCollection<EmailModel> Emails { get; set; }

        public SelectLeadsPageViewModel(EventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            Emails = new ObservableCollection<EmailModel>();
        }

        /// <summary>
        /// Publishes a copy of the recipients as a List&lt;EmailModel&gt;, which
        /// SelectTemplateViewModel takes as its ChosenEmails.
        /// </summary>
        public void SendEmails()
        {
            eventAggregator.Publish(Emails.ToList());
        }
    }
}
