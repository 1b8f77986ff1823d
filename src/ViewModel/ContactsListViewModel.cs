/*
 * Supplies the lead or contact email lists, their paging and the saved views; EmailType picks
 * which kind every method works on. FillEmails loads a whole list, from cache or from the service,
 * into EmailList, shows its first page in EmailListToDisplay and sets TotalPages. FillEmailsByPage
 * then slices EmailList for CurrentPage. FillViews lists the saved views, and FillEmailsByextID
 * replaces both lists with the entries of one view. The collections are cleared and refilled in
 * place, never replaced, by the fill methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using DorraRo.Helpers;
using DorraRo.Models;
using DorraRo.Enums;
using Newtonsoft.Json.Linq;
using System.Net.Http;

namespace DorraRo.ViewModel
{
    public class ContactsListViewModel : BindableBase
    {
        /// <summary>
        /// Stored as given by the owner; nothing in this class publishes to or subscribes on it.
        /// </summary>
        public EventAggregator EventAggregator;
        /// <summary>
        /// EmailList holds every loaded entry. EmailListToDisplay holds the entries currently
        /// shown, as separate EmailViewModel objects.
        /// </summary>
        public ObservableCollection<EmailViewModel> EmailList { get; set; }
        public ObservableCollection<EmailViewModel> EmailListToDisplay { get; set; }
        public ObservableCollection<DorraRo.Models.View> Views { get; set; }

        /// <summary>
        /// Number of pages of Constant.LEADS_CONTACTS_PER_PAGE entries. Only FillEmails sets it.
        /// </summary>
        private int totalPages = 0;
        public int TotalPages { get { return totalPages; } set { totalPages = value; RaisePropertyChanged("TotalPages"); } }
        
        private string searchQuery = "";
        /// <summary>
        /// The setter stores the value escaped, with the "&amp;q=" prefix, so it can be appended
        /// straight to a request URL. Once set, even to "", SearchQuery is never empty, and
        /// FillEmails then always refetches.
        /// </summary>
        public string SearchQuery { get { return searchQuery; } set { searchQuery = "&q=" + Uri.EscapeDataString(value); RaisePropertyChanged("SearchQuery"); } }

        /// <summary>
        /// One-based. Setting it does not reload anything; FillEmailsByPage must be called
        /// afterwards and reads this field.
        /// </summary>
        private int currentPage = 1;
        public int CurrentPage { get { return currentPage; } set { currentPage = value; RaisePropertyChanged("CurrentPage"); } }

        /// <summary>
        /// Gives "Lead-email", "Contact-email" or "" for any other type. FilterByView and
        /// FillEmailsByextID branch on this value, so "" makes them produce nothing.
        /// </summary>
        public string ObjectItem
        {
            get
            {
                if (EmailType == Enums.EmailListEnum.Leads)
                    return "Lead-email";
                else if (EmailType == Enums.EmailListEnum.Contacts)
                    return "Contact-email";
                else
                    return "";
            }
        }

        /// <summary>
        /// Must be set before any Fill method. An unmatched value leaves the lists empty.
        /// </summary>
        public Enums.EmailListEnum EmailType { set; get; }

        public ContactsListViewModel(EventAggregator ev)
        {
            EventAggregator = ev;
            EmailList = new ObservableCollection<EmailViewModel>();
            EmailListToDisplay = new ObservableCollection<EmailViewModel>();
            Views = new ObservableCollection<DorraRo.Models.View>();
        }

        /// <summary>
        /// GET
        /// </summary>
        /// <param name="extID"></param>
        public void FillEmailsByextID(string extID = "")
        {
            // Both lists are cleared first, so an empty or null extID leaves them empty.
            this.EmailList.Clear();
            this.EmailListToDisplay.Clear();
            if (!String.IsNullOrEmpty(extID))
            {
                var getString = FilterByView(extID);
                // Matches the ObjectItem values "Contact-email" and "Lead-email".
                if(ObjectItem.Contains("Contact"))
                {
                    List<ContactRequest> contacts = WelnelorRequest.GetObjectList<ContactRequest>(getString);
                    if (contacts != null)
                    {
                        // Unlike FillEmails, this puts every entry into the display list rather
                        // than one page, and it leaves TotalPages as it was. Each entry gets two
                        // separate EmailViewModel objects.
                        contacts.ForEach(x => this.EmailListToDisplay.Add(new EmailViewModel { Email = x.email, Name = x.name, CompanyName = x.company}));
                        contacts.ForEach(x => this.EmailList.Add(new EmailViewModel { Email = x.email, Name = x.name, CompanyName = x.company }));
                    }
                }
                else if(ObjectItem.Contains("Lead"))
                {
                    // A null result leaves both lists empty.
                    List<LeadRequest> leads = WelnelorRequest.GetObjectList<LeadRequest>(getString);
                    if (leads != null)
                    {
                        leads.ForEach(x => this.EmailListToDisplay.Add(new EmailViewModel { Email = x.email, Name = x.name, CompanyName = x.company }));
                        leads.ForEach(x => this.EmailList.Add(new EmailViewModel { Email = x.email, Name = x.name, CompanyName = x.company }));
                    }
                }
            }
        }

        public void FillEmailsByPage()
        {
            // Rebuilds the display from EmailList. For example, with CurrentPage 3 and a page size
            // of 20, it skips 40 entries and takes up to 20.
            this.EmailListToDisplay.Clear();

            switch (EmailType)
            {
                case EmailListEnum.Leads:
                    {
                        var leadRows = EmailList.Skip((currentPage - 1) * Constant.LEADS_CONTACTS_PER_PAGE).Take(Constant.LEADS_CONTACTS_PER_PAGE).ToList();
                        // The copies carry IsChecked over from EmailList, but they are new
                        // objects, so ticks made on them are not written back into EmailList here.
                        leadRows.ForEach(x => this.EmailListToDisplay.Add(new EmailViewModel { Email = x.Email, Name = x.Name, CompanyName = x.CompanyName, IsChecked = x.IsChecked }));
                    }
                    break;
                case EmailListEnum.Contacts:
                    var contactRows = EmailList.Skip((currentPage - 1) * Constant.LEADS_CONTACTS_PER_PAGE).Take(Constant.LEADS_CONTACTS_PER_PAGE).ToList();
                    contactRows.ForEach(x => this.EmailListToDisplay.Add(new EmailViewModel { Email = x.Email, Name = x.Name, CompanyName = x.CompanyName, IsChecked = x.IsChecked }));
                    break;
                // Any other type leaves the display list empty.
                default:
                    break;
            }
        }

        /// <summary>
        /// Uses the cached lead or contact lists unless there is no cache, a search is active or
        /// the cached page count is 0. Otherwise it fetches every server batch with a page size of
        /// 99999, from the first, and joins them.
        /// </summary>
        public void FillEmails()
        {
            EmailList.Clear();
            this.EmailListToDisplay.Clear();

            // Both values are filled through the out parameters of each request.
            int totalElements = 0;
            int batchCount = 0;
            int pages = 0;

            switch (EmailType)
            {
                case EmailListEnum.Leads:
                    List<LeadRequest> leads;
                    if ((WelnelorConfig.LeadEmails == null) || !String.IsNullOrEmpty(SearchQuery) || WelnelorConfig.LeadEmailsPagesCount == 0)
                    {
                        // The first request asks for batch 0. It also returns the batch count and
                        // the total element count used below.
                        var leadsconf = WelnelorRequest.GetObjectList<LeadRequest>(
                                string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/leads?size={1}&page={2}{3}&request_id=outlook_plugin&emailOnly=true", WelnelorConfig.Userid, 99999, 0, SearchQuery), out batchCount, out totalElements);
                        leads = leadsconf;
                        // Each later request overwrites batchCount and totalElements with the
                        // values from its own response, and the loop condition re-reads batchCount
                        // on every pass.
                        if (batchCount > 1)
                        {
                            for (int i = 1; i < batchCount; i++)
                            {
                                leadsconf = WelnelorRequest.GetObjectList<LeadRequest>(
                                    string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/leads?size={1}&page={2}{3}&request_id=outlook_plugin&emailOnly=true", WelnelorConfig.Userid, 99999, i, SearchQuery), out batchCount, out totalElements);
                                // Appends to the list returned by the first request, since leads
                                // refers to it.
                                leads.AddRange(leadsconf);
                            }
                        }
                        // Rounds up to whole pages. With a page size of 20, 41 entries give 41/20
                        // + 1 = 3 pages, and 40 entries give 2.
                        if (totalElements % Constant.LEADS_CONTACTS_PER_PAGE == 0)
                        {
                            pages = totalElements / Constant.LEADS_CONTACTS_PER_PAGE;

                        }
                        else
                        {
                            pages = totalElements / Constant.LEADS_CONTACTS_PER_PAGE + 1;
                        }
                        // Fetched results go into SearchedLeadEmails. LeadEmails and
                        // LeadEmailsPagesCount stay as they were, so the cache condition above
                        // stays unchanged.
                        WelnelorConfig.SearchedLeadEmails = leads;
                    }
                    else
                    {
                        // ToList copies the cached list, so the loop below does not touch the
                        // cache.
                        leads = WelnelorConfig.LeadEmails.ToList();
                        pages = WelnelorConfig.LeadEmailsPagesCount;
                    }
                    // Only the first page is displayed, while EmailList receives every entry for
                    // later paging.
                    leads.Take(Constant.LEADS_CONTACTS_PER_PAGE).ToList().ForEach(x => this.EmailListToDisplay.Add(new EmailViewModel { Email = x.email, Name = x.name, CompanyName = x.company }));
                    leads.ForEach(x => this.EmailList.Add(new EmailViewModel { Email = x.email, Name = x.name, CompanyName = x.company }));
                    break;
                case EmailListEnum.Contacts:
                    List<ContactRequest> contacts;
                    if ((WelnelorConfig.ContactEmails == null) || !String.IsNullOrEmpty(SearchQuery) || WelnelorConfig.ContactEmailsPagesCount == 0)
                    {
                        var contactsconf = WelnelorRequest.GetObjectList<ContactRequest>(
                                string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/contacts?size={1}&page={2}{3}&request_id=outlook_plugin&emailOnly=true", WelnelorConfig.Userid, 99999, 0, SearchQuery), out batchCount, out totalElements);
                        contacts = contactsconf;
                        if (batchCount > 1)
                        {
                            for (int i = 1; i < batchCount; i++)
                            {
                                contactsconf = WelnelorRequest.GetObjectList<ContactRequest>(
                                   string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/contacts?size={1}&page={2}{3}&request_id=outlook_plugin&emailOnly=true", WelnelorConfig.Userid, 99999, i, SearchQuery), out batchCount, out totalElements);
                                contacts.AddRange(contactsconf);
                            }
                        }
                        if (totalElements % Constant.LEADS_CONTACTS_PER_PAGE == 0)
                        {
                            pages = totalElements / Constant.LEADS_CONTACTS_PER_PAGE;

                        }
                        else
                        {
                            pages = totalElements / Constant.LEADS_CONTACTS_PER_PAGE + 1;
                        }
                        WelnelorConfig.SearchedContactEmails = contacts;
                    }
                    else
                    {
                        // Here the cached list itself is used, not a copy; the code below only
                        // reads it.
                        contacts = WelnelorConfig.ContactEmails;
                        pages = WelnelorConfig.ContactEmailsPagesCount;
                    }
                    contacts.Take(Constant.LEADS_CONTACTS_PER_PAGE).ToList().ForEach(x => this.EmailListToDisplay.Add(new EmailViewModel { Email = x.email, Name = x.name, CompanyName = x.company }));
                    contacts.ForEach(x => this.EmailList.Add(new EmailViewModel { Email = x.email, Name = x.name, CompanyName = x.company }));
                    break;
            }
            // When EmailType matches neither case, pages stays 0.
            this.TotalPages = pages;
        }

        /// <summary>
        /// With ObjectItem "" the result is "". For contacts and extId "abc", it gives ServiceUrl +
        /// "/users/{Userid}/views/contact/abc?emailOnly=true&amp;request_id=outlook_plugin".
        /// </summary>
        public string FilterByView(string extId)
        {
            string filter = string.Empty;

            if (this.ObjectItem == "Contact-email")
            {
                filter = string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/views/contact{1}?emailOnly=true&request_id=outlook_plugin", WelnelorConfig.Userid, "/" + extId);
            }
            else if (this.ObjectItem == "Lead-email")
            {
                filter = string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/views/lead{1}?emailOnly=true&request_id=outlook_plugin", WelnelorConfig.Userid, "/" + extId);
            }

            return filter;
        }

        public void FillViews()
        {
            // Starts with an empty list, so an unmatched EmailType adds no views.
            List<ViewRequest> views = new List<ViewRequest>();
            Views.Clear();

            if (this.EmailType == EmailListEnum.Leads)
            {
                if (WelnelorConfig.LeadViews == null)
                {
                    // Formatting with string.Empty produces the "/views/lead?" list URL, not one
                    // view's URL. Fetched views are not stored in LeadViews here, so each call
                    // without a cache fetches again.
                    views = WelnelorRequest.GetContactOrLeadView(
                        string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/views/lead{1}?emailOnly=true&request_id=outlook_plugin", WelnelorConfig.Userid, string.Empty));
                }
                else
                {
                    views = WelnelorConfig.LeadViews;
                }
            }
            else if (this.EmailType == EmailListEnum.Contacts)
            {
                if (WelnelorConfig.ContactViews == null)
                {
                    views = WelnelorRequest.GetContactOrLeadView(
                        string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/views/contact{1}?emailOnly=true&request_id=outlook_plugin", WelnelorConfig.Userid, string.Empty));
                }
                else
                {
                    views = WelnelorConfig.ContactViews;
                }
            }

            // Each request object is turned into a View that keeps only its name and extId.
            views.ForEach(x => Views.Add(new DorraRo.Models.View(){ Name = x.name, ExtID = x.extId }));
        }
    }
}
