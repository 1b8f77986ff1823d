/*
 * Keeps one shared set of page view models, all built with the same EventAggregator. GetInstance
 * returns the eagerly created instance. Dispose drops it, and the next GetInstance builds a new
 * instance with a new aggregator and fresh view models.
 */
using DorraRo.Helpers;
namespace DorraRo.ViewModel
{
    public class MainViewModel
    {
        private static MainViewModel instanse = new MainViewModel();

        private EventAggregator eventAggregator;

        public SelectLeadsPageViewModel SelectLeadsPageViewModel;
        public ContactsListViewModel ContactListViewModel;
        public BulkEmailReviewSubmitViewModel BulkEmailReviewSubmitViewModel;
        public SelectTemplateViewModel SelectTemplateViewModel;

        public static MainViewModel GetInstance()
        {
            // Only reached after Dispose. Callers that still hold the old instance keep using its
            // view models.
            if (instanse == null)
                instanse = new MainViewModel();
            return instanse;
        }

        public void Dispose()
        {
            instanse = null;
        }

        /// <summary>
        /// Private, so instances are only created through the static field and GetInstance.
        /// </summary>
        private MainViewModel()
        {
            eventAggregator = new EventAggregator();
            ContactListViewModel = new ContactsListViewModel(eventAggregator);
            this.BulkEmailReviewSubmitViewModel = new BulkEmailReviewSubmitViewModel(eventAggregator);
            this.SelectTemplateViewModel = new SelectTemplateViewModel(eventAggregator);
            this.SelectLeadsPageViewModel = new SelectLeadsPageViewModel(eventAggregator);
        }
    }
}
