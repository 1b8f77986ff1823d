namespace DorraRo
{
    using Enums;
    using System;
    using System.Windows;

    /// <summary>
    /// Picks one account, lead, contact or opportunity from the same paged lists AccountSearch
    /// shows: ten records a page, searched by the typed text. Once ShowDialog returns true,
    /// accountId, selectAcount and additionalInfoField hold the record's id, its name and the line
    /// FormLogToSalesForce shows under the name.
    /// </summary>
    public partial class FormAccountSearch : Window
    {
        public string accountId = string.Empty;
        public string selectAcount = string.Empty;
        public string additionalInfoField = string.Empty;
        private readonly AccountItemTypes itemType;
        /// <summary>
        /// {0} the user id, {1} the page size, {2} the zero-based page index and {3} the search
        /// suffix "&amp;q=..." or nothing.
        /// </summary>
        private readonly string queryString;
        private int itemPerPage = 10;
        /// <summary>
        /// One-based; the service's page index is one less.
        /// </summary>
        private int currentPage = 1;
        private int totalPage;
        /// <summary>
        /// Kept for every page until the next search.
        /// </summary>
        private string searchQuery = string.Empty;

        public FormAccountSearch(AccountItemTypes itemType)
        {
            InitializeComponent();
            this.itemType = itemType;
            Title = "Search " + itemType;
            if (itemType == AccountItemTypes.Account)
                queryString = WelnelorConfig.ServiceUrl + "/users/{0}/accounts?size={1}&page={2}{3}&request_id=outlook_plugin";
            else if (itemType == AccountItemTypes.Lead)
                queryString = WelnelorConfig.ServiceUrl + "/users/{0}/leads?size={1}&page={2}{3}&request_id=outlook_plugin";
            else if (itemType == AccountItemTypes.Contact)
                queryString = WelnelorConfig.ServiceUrl + "/users/{0}/contacts?size={1}&page={2}{3}&request_id=outlook_plugin&crmOnly=true";
            else
                queryString = WelnelorConfig.ServiceUrl + "/users/{0}/opportunities?size={1}&page={2}{3}&request_id=outlook_plugin";
            ListBoxRecords.DisplayMemberPath = itemType == AccountItemTypes.Account ? "Name" : "name";
            LoadPage();
        }

        private void LoadPage()
        {
            int itemCount;
            string url = string.Format(queryString, WelnelorConfig.Userid, itemPerPage, currentPage - 1, searchQuery);
            if (itemType == AccountItemTypes.Account)
                ListBoxRecords.ItemsSource = WelnelorRequest.GetObjectList<NewAccountObject>(url, out totalPage, out itemCount);
            else if (itemType == AccountItemTypes.Lead)
                ListBoxRecords.ItemsSource = WelnelorRequest.GetObjectList<LeadRequest>(url, out totalPage, out itemCount);
            else if (itemType == AccountItemTypes.Contact)
                ListBoxRecords.ItemsSource = WelnelorRequest.GetObjectList<ContactRequest>(url, out totalPage, out itemCount);
            else
                ListBoxRecords.ItemsSource = WelnelorRequest.GetObjectList<OpportunityRequest>(url, out totalPage, out itemCount);
            ButtonBack.IsEnabled = currentPage > 1;
            ButtonNext.IsEnabled = currentPage < totalPage;
            TextBlockPage.Text = string.Format("Page {0} of {1}", Math.Min(currentPage, totalPage), totalPage);
        }

        private void ButtonSearch_Click(object sender, RoutedEventArgs e)
        {
            string text = TextBoxSearch.Text.Trim();
            searchQuery = string.IsNullOrEmpty(text) ? string.Empty : "&q=" + Uri.EscapeDataString(text);
            currentPage = 1;
            LoadPage();
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            currentPage--;
            LoadPage();
        }

        private void ButtonNext_Click(object sender, RoutedEventArgs e)
        {
            currentPage++;
            LoadPage();
        }

        /// <summary>
        /// The line under the name is the one FormLogToSalesForce fills when it finds the record
        /// itself: the company of a lead or contact, the address of an account or opportunity.
        /// </summary>
        private void ButtonSelect_Click(object sender, RoutedEventArgs e)
        {
            switch (ListBoxRecords.SelectedItem)
            {
                case NewAccountObject account:
                    (accountId, selectAcount, additionalInfoField) = (account.Id, account.Name, account.Address);
                    break;
                case LeadRequest lead:
                    (accountId, selectAcount, additionalInfoField) = (lead.id.ToString(), lead.name, lead.company);
                    break;
                case ContactRequest contact:
                    (accountId, selectAcount, additionalInfoField) = (contact.id, contact.name, contact.company);
                    break;
                case OpportunityRequest opportunity:
                    (accountId, selectAcount, additionalInfoField) = (opportunity.id.ToString(), opportunity.name, opportunity.physicalAddress);
                    break;
                default:
                    return;
            }
            DialogResult = true;
        }
    }
}
