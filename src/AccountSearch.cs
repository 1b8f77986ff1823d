/*
 * Shows a dialog that lists accounts, leads, contacts or opportunities from the service one page
 * at a time. The list is drawn as HTML in a hosted browser, and script in that page calls back
 * into the form's public methods. The constructor picks a URL template for the record kind, and
 * Load starts the first listing. GetAllAccounts and FilterViewRender reload the shell page and
 * fill the row, pager and message fields. The DocumentCompleted handler then pushes those fields
 * into the page, so they must be filled before it runs. A chosen record is stored in public
 * fields; the email modes collect "name<email>" entries in leadFullInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Text;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using DorraRo.Properties;
using Microsoft.Win32;

namespace DorraRo
{
    /// <summary>
    /// ComVisible is needed because the form is set as the browser's ObjectForScripting. Through
    /// it, page script can call every public method of this class.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public class AccountSearch : Form
    {
        #region Public Variables
        /// <summary>
        /// Set through the out parameter of each paged request, and set to 1 for view results. It
        /// drives the pager: Next is disabled when currentPage equals it or when it is 0.
        /// </summary>
        public int totalPage;
        public int itemCount;
        /// <summary>
        /// Raw text from the search box. It is put back into the box after each reload and shown as
        /// the placeholder by SetPlaceHolder.
        /// </summary>
        private string searchText;
        /// <summary>
        /// The constructor argument before "Accounts" is remapped to "Lead". GetAllAccounts checks
        /// for "Accounts" to add the switch markup and update the title.
        /// </summary>
        private string option;
        /// <summary>
        /// Page size, sent as {1} in every paged URL template.
        /// </summary>
        private int itemPerpage = 10;
        /// <summary>
        /// Account/Object Query
        /// </summary>
        private string ObjectqueryString { get; set; }
        /// <summary>
        /// Global Object item
        /// </summary>
        public string GlobalObjectItem { get; set; }
        /// <summary>
        /// Current page number
        /// </summary>
        public int currentPage = 1;
        /// <summary>
        /// Check Document is loaded
        /// </summary>
        private bool ispageLoaded = false;
        /// <summary>
        /// Lead full email Collection
        /// </summary>
        public List<string> leadFullInfo = new List<string>();
        /// <summary>
        /// Pagination markup
        /// </summary>
        private StringBuilder paging = new StringBuilder();
        /// <summary>
        /// Global account table value
        /// </summary>
        private StringBuilder sb = new StringBuilder();
        /// <summary>
        /// Contat List
        /// </summary>
        private List<ContactRequest> contactList = new List<ContactRequest>();
        /// <summary>
        /// Lead Collection
        /// </summary>
        private List<LeadRequest> leadList = new List<LeadRequest>();
        /// <summary>
        /// Pagination Number
        /// </summary>
        private string message = string.Empty;
        /// <summary>
        /// SearchQuery
        /// </summary>
        private string searchQuery = string.Empty;
        /// <summary>
        /// Account Search
        /// </summary>
        public string accountId = string.Empty;
        /// <summary>
        /// Selected Account
        /// </summary>
        public string selectAcount = string.Empty;
        /// <summary>
        /// Selected email Address
        /// </summary>
        public string emailAddress;
        /// <summary>
        /// View request collection
        /// </summary>
        private List<ViewRequest> viewCollection = new List<ViewRequest>();
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="AccountSearch" /> class.
        /// </summary>
        /// <param name="objectitem">The objectitem.</param>
        public AccountSearch(string objectitem)
        {
            // Must run first: CenterPictureBox below and every later method use the controls it
            // creates.
            InitializeComponent();
            option = objectitem;

            // "Accounts" opens the lead list. ChangeAccount then switches between Lead and
            // Contact, and option stays "Accounts" so the switch markup keeps appearing.
            if (objectitem == "Accounts")
            {
                objectitem = "Lead";
            }
            // In each template, {0} is the user id, {1} the page size, {2} the zero-based page and
            // {3} the search suffix, such as "&q=Ann". Any other object kind leaves
            // ObjectqueryString null.
            if (objectitem == "Account")
                ObjectqueryString = WelnelorConfig.ServiceUrl + "/users/{0}/accounts?size={1}&page={2}{3}&request_id=outlook_plugin";
            else if (objectitem == "Lead")
                ObjectqueryString = WelnelorConfig.ServiceUrl + "/users/{0}/leads?size={1}&page={2}{3}&request_id=outlook_plugin";
            else if (objectitem == "Contact")
                ObjectqueryString = WelnelorConfig.ServiceUrl + "/users/{0}/contacts?size={1}&page={2}{3}&request_id=outlook_plugin&crmOnly=true";
            else if (objectitem == "Opportunity")
                ObjectqueryString = WelnelorConfig.ServiceUrl + "/users/{0}/opportunities?size={1}&page={2}{3}&request_id=outlook_plugin";
            else if (objectitem == "Contact-email")
            {
                // With an empty {1}, the views URL returns the list of views for the dropdown.
                // FilterByView puts "/" + extId there to fetch the records of one view. Load
                // fetches this list again for Contact-email.
                viewCollection = WelnelorRequest.GetContactOrLeadView(string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/views/contact{1}?emailOnly=true&request_id=outlook_plugin", WelnelorConfig.Userid, string.Empty));
                ObjectqueryString = WelnelorConfig.ServiceUrl + "/users/{0}/contacts?size={1}&page={2}{3}&request_id=outlook_plugin&emailOnly=true";
            }
            else if (objectitem == "Lead-email")
            {
                // The lead views are fetched in Load rather than here.
                ObjectqueryString = WelnelorConfig.ServiceUrl + "/users/{0}/leads?size={1}&page={2}{3}&request_id=outlook_plugin&emailOnly=true";
            }

            // The title drops the "-email" suffix, so "Lead-email" becomes "Search Lead". The
            // title is read later to pick the table header, the Select All list and the
            // placeholder.
            this.Text = "Search " + objectitem.Replace("-email", string.Empty);
            // Holds the remapped kind; every rendering branch and ChangeAccount test this value
            // rather than option.
            GlobalObjectItem = objectitem;

            // Set Initial picturebox position
            CenterPictureBox();
        }
        #endregion

        #region Implementation

        /// <summary>
        /// Sets the {3} suffix for the next paged request. The text goes into the URL as given;
        /// SearchAccount builds its suffix with escaping instead.
        /// </summary>
        public void SetSearchQuery(string text)
        {
            searchQuery = "&q=" + text;
        }

        /// <summary>
        /// Escapes a value for use inside a script string within page markup.
        /// </summary>
        private static string ScriptArgument(string value)
        {
            // Null or empty input comes back unchanged, and a null then formats as empty text in
            // string.Format.
            if (string.IsNullOrEmpty(value))
                return value;

            StringBuilder builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (char.IsLetterOrDigit(c) || c == ' ' || c == '@' || c == '.' || c == '-' || c == '_')
                    builder.Append(c);
                else
                    builder.AppendFormat("\\u{0:x4}", (int)c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Centers the picture box.
        /// </summary>
        private void CenterPictureBox()
        {
            // Puts the image's top-left corner, not its centre, at the middle of the client area.
            // A 589x515 client gives (294, 257).
            pictureBox1.Location = new System.Drawing.Point(ClientSize.Width / 2, ClientSize.Height / 2);
            pictureBox1.Refresh();
        }

        /// <summary>
        /// Handles the Load event of the AccountSearch control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        public void AccountSearch_Load(object sender, EventArgs e)
        {
            // Only drag-and-drop is turned off; the context menu and browser shortcuts stay on.
            webBrowser1.AllowWebBrowserDrop = false;
            webBrowser1.IsWebBrowserContextMenuEnabled = true;
            webBrowser1.WebBrowserShortcutsEnabled = true;
            // Exposes this form to page script as window.external. That is how row links, pager
            // links and buttons reach the public methods below.
            webBrowser1.ObjectForScripting = this;

            // Views are loaded before the first listing so the completion handler can fill the
            // view dropdown. Other kinds keep the empty collection.
            if (GlobalObjectItem == "Lead-email")
            {
                viewCollection = WelnelorRequest.GetContactOrLeadView(string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/views/lead{1}?emailOnly=true&request_id=outlook_plugin", WelnelorConfig.Userid, string.Empty));
            }
            else if (GlobalObjectItem == "Contact-email")
            {
                viewCollection = WelnelorRequest.GetContactOrLeadView(string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/views/contact{1}?emailOnly=true&request_id=outlook_plugin", WelnelorConfig.Userid, string.Empty));
            }
            // The first listing uses currentPage 1 and an empty search suffix.
            GetAllAccounts();
        }

        /// <summary>
        /// Returns the field itself. It is the list from the most recent lead fetch and is replaced
        /// by the next one.
        /// </summary>
        public List<LeadRequest> GetLeedList()
        {
            return leadList;
        }

        /// <summary>
        /// Returns the field itself, filled by the most recent contact fetch, paged or from a view.
        /// </summary>
        public List<ContactRequest> GetContactList()
        {
            return contactList;
        }

        /// <summary>
        /// Returns the view list loaded for the dropdown. It is empty for kinds that have no views.
        /// </summary>
        public List<ViewRequest> GetViews()
        {
            return viewCollection;
        }
        
        /// <summary>
        /// Gets all accounts.
        /// </summary>
        private void GetAllAccounts()
        {
            // Handles pending window messages so the loading image can show before the blocking
            // requests that follow.
            Application.DoEvents();
            CenterPictureBox();
            pictureBox1.Visible = true;

            // Blanks the browser before the shell markup is loaded.
            webBrowser1.Navigate("about:blank");
            HtmlDocument doc = webBrowser1.Document;
            doc.Write(string.Empty);

            #region Web Browser Menu
            // Setting DocumentText loads the shell page. Its completion handler reads sb, paging
            // and message, so the code below fills them with this page's data.
            webBrowser1.DocumentText = Resources.AccountList;

            /// Update default table value
            sb = null;
            // A new builder for each load keeps rows from the previous page out of this one.
            sb = new StringBuilder();

            // Only for the "Accounts" entry point: the title follows the current Lead/Contact
            // kind, and the switch markup goes in ahead of the rows.
            if (option == "Accounts")
            {
                Text = "Search " + GlobalObjectItem;
                sb.Append(Resources.ChangeAccount);
            }

            // Without a token or user id nothing is fetched. The table then shows no records, and
            // paging and message keep their previous values.
            if (string.IsNullOrEmpty(WelnelorConfig.Token) || string.IsNullOrEmpty(WelnelorConfig.Userid))
            {
            }
            else
            {

                // Repairs 0, which comes from an empty result or from Back on page 1. For example,
                // Back from page 1 gives 0, and the list reloads as page 1.
                if (currentPage == 0)
                    currentPage = 1;

                if (GlobalObjectItem == "Account")
                {
                    // For page 3 at 10 items per page, this sends size=10&page=2 plus any search
                    // suffix. totalPage and itemCount are set from the response.
                    List<NewAccountObject> list = WelnelorRequest.GetObjectList<NewAccountObject>(string.Format(ObjectqueryString, WelnelorConfig.Userid, itemPerpage, currentPage - 1, searchQuery), out totalPage, out this.itemCount);
                    // The search suffix stays until the next search, so paging after a search
                    // pages through its results.
                    foreach (NewAccountObject obj in list)
                    {
                        // Names and addresses are HTML-encoded for the cells. The values passed to
                        // the select template are script-escaped, and accounts pass an empty
                        // email.
                        string address = string.Empty;
                        if (!string.IsNullOrEmpty(obj.Address))
                            address = "(" + obj.Address + ")";

                        sb.Append(string.Format(
                             @"<tr><td> {0} <br/> {1}</td><td>{2}</td></tr>",
                             WebUtility.HtmlEncode(obj.Name),
                             WebUtility.HtmlEncode(address),
                             string.Format(Resources.SelectAccount, ScriptArgument(obj.Id), ScriptArgument(obj.Name), "")));
                    }
                }
                else if (GlobalObjectItem.Contains("Contact"))
                {
                    // The fetched contacts are kept in contactList so CheckAllData can select them
                    // all.
                    contactList = WelnelorRequest.GetObjectList<ContactRequest>(string.Format(ObjectqueryString, WelnelorConfig.Userid,
                    itemPerpage, currentPage - 1, searchQuery), out totalPage, out this.itemCount);
                    foreach (ContactRequest obj in contactList)
                    {
                        string address = string.Empty;
                        if (!string.IsNullOrEmpty(obj.email))
                            address = "(" + obj.email + ")";

                        // Plain Contact rows use the single-select template with id, name and
                        // email. Contact-email rows use the checkbox template, which carries only
                        // name and email.
                        if (GlobalObjectItem == "Contact")
                        {
                            sb.Append(string.Format(
                              @"<tr><td> {0} {1}</td><td>{2}</td></tr>",
                              WebUtility.HtmlEncode(obj.name),
                              WebUtility.HtmlEncode(address),
                              string.Format(Resources.SelectAccount, ScriptArgument(obj.id), ScriptArgument(obj.name), ScriptArgument(obj.email))));
                        }
                        else
                        {
                            sb.Append(string.Format(
                             @"<tr><td> {0} {1}</td><td>{2}</td></tr>",
                             WebUtility.HtmlEncode(obj.name),
                             WebUtility.HtmlEncode(address),
                             string.Format(Resources.CheckBoxTest, ScriptArgument(obj.name), ScriptArgument(obj.email))));
                        }
                    }
                }
                else if (GlobalObjectItem.Contains("Lead"))
                {
                    // The fetched leads are kept in leadList for CheckAllData. Lead ids are
                    // converted with ToString before escaping.
                    leadList = WelnelorRequest.GetObjectList<LeadRequest>(string.Format(ObjectqueryString, WelnelorConfig.Userid,
                    itemPerpage, currentPage - 1, searchQuery), out totalPage, out this.itemCount);

                    foreach (LeadRequest obj in leadList)
                    {
                        string address = string.Empty;
                        if (!string.IsNullOrEmpty(obj.email))
                            address = "(" + obj.email + ")";

                        // As with contacts: Lead rows select one record, and Lead-email rows get a
                        // checkbox for the multi-select list.
                        if (GlobalObjectItem == "Lead")
                        {
                            sb.Append(string.Format(
                              @"<tr><td> {0} {1}</td><td>{2}</td></tr>",
                              WebUtility.HtmlEncode(obj.name),
                              WebUtility.HtmlEncode(address),
                              string.Format(Resources.SelectAccount, ScriptArgument(obj.id.ToString()), ScriptArgument(obj.name), ScriptArgument(obj.email))));
                        }
                        else
                        {
                            sb.Append(string.Format(
                             @"<tr><td> {0} {1}</td><td>{2}</td></tr>",
                             WebUtility.HtmlEncode(obj.name),
                             WebUtility.HtmlEncode(address),
                             string.Format(Resources.CheckBoxTest, ScriptArgument(obj.name), ScriptArgument(obj.email))));
                        }
                    }
                }
                else if (GlobalObjectItem == "Opportunity")
                {
                    // For opportunities, the stage name is shown in parentheses and userEmail is
                    // the third select argument.
                    List<OpportunityRequest> list = WelnelorRequest.GetObjectList<OpportunityRequest>(string.Format(ObjectqueryString, WelnelorConfig.Userid,
                    itemPerpage, currentPage - 1, searchQuery), out totalPage, out this.itemCount);

                    foreach (OpportunityRequest obj in list)
                    {
                        string address = string.Empty;
                        if (!string.IsNullOrEmpty(obj.stageName))
                            address = "(" + obj.stageName + ")";

                        sb.Append(string.Format(
                             @"<tr><td> {0} {1}</td><td>{2}</td></tr>",
                             WebUtility.HtmlEncode(obj.name),
                             WebUtility.HtmlEncode(address),
                             string.Format(Resources.SelectAccount, ScriptArgument(obj.id.ToString()), ScriptArgument(obj.name), ScriptArgument(obj.userEmail))));
                    }
                }

                /// Update pagination value
                paging = null;
                // The pager is rebuilt from scratch on each load. It starts with the PagingMain
                // markup and is closed by the "</ul>" appended below.
                paging = new StringBuilder();

                paging.Append(Resources.PagingMain);

                // Back is disabled on page 1, and also on 0 as the page is never left at 0 here.
                if (currentPage == 1 || currentPage == 0)
                    paging.Append(string.Format(Resources.PreviousDisable, "Back"));
                else
                    paging.Append(string.Format(Resources.PreviousEnable, "Back"));

                // countTo is the smaller of currentPage + 10 and totalPage. With page 5 of 40 it
                // is 15; with page 5 of 8 it is 8.
                int countTo = 0;
                if (currentPage + 10 > totalPage)
                    countTo = totalPage;
                else
                    countTo = currentPage + 10;


                int countFrom = 0;
                // countFrom is currentPage - 3, but never below 1. Page 5 starts the links at 2,
                // and page 2 starts them at 1.
                int fromValue = currentPage - 3;
                if (fromValue < 1)
                {
                    countFrom = 1;
                }
                else
                {
                    countFrom = fromValue;
                }


                // No more than 10 links are written. For page 5 of 40, the range 2..15 is cut to
                // 2..11, and page 5 gets the active style.
                int linkCount = 0;
                for (int i = countFrom; i <= countTo; i++)
                {
                    if (linkCount == 10)
                    {
                        break;
                    }

                    if (i == currentPage)
                        paging.AppendFormat(Resources.ActivePage, i, i);
                    else
                        paging.AppendFormat(Resources.Paging, i, i);

                    linkCount++;
                }

                // Next is disabled on the last page, and also when the service reports no pages.
                if (currentPage == totalPage || totalPage == 0)
                    paging.Append(string.Format(Resources.NextDisable, "Next"));
                else
                    paging.Append(string.Format(Resources.NextEnable, "Next"));

                paging.Append(@"</ul>");

                // With no results the message reads "Page 0 of 0", and the next load turns 0 back
                // into 1.
                if (totalPage == 0)
                    currentPage = 0;

                message = string.Format("Page {0} of {1}", currentPage, totalPage);
            #endregion
            }

        }

        /// <summary>
        /// Takes the view id from the dropdown and adds it as a path segment, as in
        /// ".../views/contact/&lt;extId&gt;?emailOnly=true...". For any other kind the URL stays
        /// empty.
        /// </summary>
        public void FilterByView(string extId)
        {

            string url = string.Empty;
            if (GlobalObjectItem == "Contact-email")
            {
                url = string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/views/contact{1}?emailOnly=true&request_id=outlook_plugin", WelnelorConfig.Userid, "/" + extId);
            }
            else if (GlobalObjectItem == "Lead-email")
            {
                url = string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/views/lead{1}?emailOnly=true&request_id=outlook_plugin", WelnelorConfig.Userid, "/" + extId);
            }
            FilterViewRender(url);
        }


        /// <summary>
        /// Renders the filter view.
        /// </summary>
        /// <param name="url">The URL.</param>
        private void FilterViewRender(string url)
        {
            // Resets the browser and row builder the same way as GetAllAccounts. The completion
            // handler fills the page from sb, paging and message in both cases.
            Application.DoEvents();
            CenterPictureBox();
            pictureBox1.Visible = true;

            webBrowser1.Navigate("about:blank");
            HtmlDocument doc = webBrowser1.Document;
            doc.Write(string.Empty);

            webBrowser1.DocumentText = Resources.AccountList;

            /// Update default table value
            sb = null;
            sb = new StringBuilder();

            if (string.IsNullOrEmpty(WelnelorConfig.Token) || string.IsNullOrEmpty(WelnelorConfig.Userid))
            {
            }
            else
            {


                if (currentPage == 0)
                    currentPage = 1;

                if (GlobalObjectItem.Contains("Contact"))
                {
                    // Fetches the whole view in one call with no page arguments. Clearing
                    // searchQuery means the next paged listing is unfiltered. A null result shows
                    // no rows.
                    contactList = WelnelorRequest.GetObjectList<ContactRequest>(url);
                    searchQuery = string.Empty;
                    if (contactList != null)
                    {
                        foreach (ContactRequest obj in contactList)
                        {
                            string address = string.Empty;
                            if (!string.IsNullOrEmpty(obj.email))
                                address = "(" + obj.email + ")";

                            sb.Append(string.Format(
                             @"<tr><td> {0} {1}</td><td>{2}</td></tr>",
                             WebUtility.HtmlEncode(obj.name),
                             WebUtility.HtmlEncode(address),
                             string.Format(Resources.CheckBoxTest, ScriptArgument(obj.name), ScriptArgument(obj.email))));
                        }
                    }
                }
                else if (GlobalObjectItem.Contains("Lead"))
                {
                    // Replaces leadList with the view's records, so Select All now picks from
                    // these results.
                    leadList = WelnelorRequest.GetObjectList<LeadRequest>(url);
                    searchQuery = string.Empty;

                    if (leadList != null)
                    {
                        foreach (LeadRequest obj in leadList)
                        {
                            string address = string.Empty;
                            if (!string.IsNullOrEmpty(obj.email))
                                address = "(" + obj.email + ")";

                            sb.Append(string.Format(
                             @"<tr><td> {0} {1}</td><td>{2}</td></tr>",
                             WebUtility.HtmlEncode(obj.name),
                             WebUtility.HtmlEncode(address),
                             string.Format(Resources.CheckBoxTest, ScriptArgument(obj.name), ScriptArgument(obj.email))));
                        }
                    }
                }

                /// Update pagination value
                paging = null;

                // View results are shown as one page. Here countFrom and countTo are both 1, so
                // there is a single active link, Back and Next are disabled, and the message reads
                // "Page 1 of 1".
                currentPage = 1;
                totalPage = 1;

                paging = new StringBuilder();

                paging.Append(Resources.PagingMain);

                if (currentPage == 1 || currentPage == 0)
                    paging.Append(string.Format(Resources.PreviousDisable, "Back"));
                else
                    paging.Append(string.Format(Resources.PreviousEnable, "Back"));

                int countTo = 0;
                if (currentPage + 10 > totalPage)
                    countTo = totalPage;
                else
                    countTo = currentPage + 10;


                int countFrom = 0;
                int fromValue = currentPage - 3;
                if (fromValue < 1)
                {
                    countFrom = 1;
                }
                else
                {
                    countFrom = fromValue;
                }


                int linkCount = 0;
                for (int i = countFrom; i <= countTo; i++)
                {
                    if (linkCount == 10)
                    {
                        break;
                    }

                    if (i == currentPage)
                        paging.AppendFormat(Resources.ActivePage, i, i);
                    else
                        paging.AppendFormat(Resources.Paging, i, i);

                    linkCount++;
                }

                if (currentPage == totalPage || totalPage == 0)
                    paging.Append(string.Format(Resources.NextDisable, "Next"));
                else
                    paging.Append(string.Format(Resources.NextEnable, "Next"));

                paging.Append(@"</ul>");

                if (totalPage == 0)
                    currentPage = 0;

                message = string.Format("Page {0} of {1}", currentPage, totalPage);
            }
        }

        /// <summary>
        /// Gos to specific page
        /// </summary>
        /// <param name="pageNumber">The page number.</param>
        public void PageLocation(string pageNumber)
        {
            // int.Parse throws on text that is not a whole number. Any other value is used as
            // given; GetAllAccounts only changes 0 to 1.
            currentPage = int.Parse(pageNumber);

            /// Get all account
            GetAllAccounts();
        }

        /// <summary>
        /// Gos to  Next/Back
        /// </summary>
        /// <param name="actionType">Type of the action.</param>
        public void PageNextBack(string actionType)
        {
            // Any other text leaves the page unchanged, and the same page is reloaded.
            if (actionType == "Next")
                currentPage++;
            else if (actionType == "Back")
                currentPage--;

            /// Get all account
            GetAllAccounts();
        }


        /// <summary>
        /// Handles the DocumentCompleted event of the webBrowser1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="WebBrowserDocumentCompletedEventArgs"/> instance containing the event data.</param>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Runs only once the browser reports the document fully loaded, then copies the
            // prepared markup into the page.
            if (webBrowser1.ReadyState == WebBrowserReadyState.Complete)
            {

                string headertext = string.Empty;
                // The header comes from the window title and is checked in this order. Any title
                // without Account, Lead or Contact gets "Opportunity List".
                if (Text.Contains("Account"))
                    headertext = "Account List";
                else if (Text.Contains("Lead"))
                    headertext = "Lead/Prospect List";
                else if (Text.Contains("Contact"))
                    headertext = "Contact List";
                else
                    headertext = "Opportunity List";

                // The table resource uses "###" for the header and "***" for the check-all slot.
                // The result is then used as a format string, with the rows as {0}.
                string tableValue = Resources.AccountTable.Replace("###",
                    headertext);

                if (GlobalObjectItem == "Contact-email" || GlobalObjectItem == "Lead-email")
                {

                    // The email modes get the check-all box, the elements "demo" and "Views" are
                    // shown, and one dropdown entry is built per view. Each entry gets an escaped
                    // extId and an encoded name.
                    tableValue = tableValue.Replace("***", Resources.CheckBoxCheckAll);

                    webBrowser1.Document.GetElementById("demo").Style = "display:block";
                    webBrowser1.Document.GetElementById("Views").Style = "display:block";

                    StringBuilder builder = new StringBuilder();

                    foreach (ViewRequest view in viewCollection)
                    {
                        builder.AppendFormat(Resources.dropdownButton, ScriptArgument(view.extId), WebUtility.HtmlEncode(view.name));
                    }

                    // The dropdown contents are only replaced when there is at least one view.
                    if (viewCollection != null && viewCollection.Count > 0)
                    {
                        webBrowser1.Document.GetElementById("childItem").InnerHtml = builder.ToString();
                    }

                }
                else
                {
                   
                    // Other modes remove the check-all slot. Rows, pager and message are then
                    // written into the "data", "paging" and "message" elements.
                    tableValue = tableValue.Replace("***", string.Empty);
                }


                /// Add value to main document
                webBrowser1.Document.GetElementById("data").InnerHtml = string.Format(tableValue, sb.ToString());

                /// Add pagination to main document
                webBrowser1.Document.GetElementById("paging").InnerHtml = paging.ToString();

                /// Set pagination text
                webBrowser1.Document.GetElementById("message").InnerHtml = message;

                /// SetText Previous Search
                if (!string.IsNullOrEmpty(searchText))
                    webBrowser1.Document.GetElementById("accountName").SetAttribute("value", searchText);

                // The box gets focus only when there was no earlier search; otherwise the previous
                // search text has just been put back into it.
                if (string.IsNullOrEmpty(searchText))
                    webBrowser1.Document.GetElementById("accountName").Focus();

                // The loading image is hidden only after all content has been placed.
                pictureBox1.Visible = false;
            }
        }

        /// <summary>
        /// Adds the contact or lead.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="email">The email.</param>
        public void AddContactOrLead(string name, string email)
        {
            string data = name + "<" + email + ">";

            // Works as a toggle: the entry is added if absent and removed if present, so clicking
            // the same checkbox twice leaves it out. An empty list always adds.
            if (leadFullInfo.Count > 0)
            {
                string existing = leadFullInfo.Where(x => x == data).FirstOrDefault();
                if (string.IsNullOrEmpty(existing))
                {
                    /// Lead not found , Add to collection
                    leadFullInfo.Add(data);
                }
                else
                {
                    /// Lead found , remove to collection
                    leadFullInfo.Remove(data);
                }
            }
            else
            {
                leadFullInfo.Add(data);
            }
        }

        /// <summary>
        /// Hit from Javascript to check all data
        /// </summary>
        public void CheckAllData()
        {
            // bool.Parse accepts only "true" or "false", in any letter case, and throws on any
            // other attribute text.
            string chkValue = webBrowser1.Document.GetElementById("selectAll").GetAttribute("checked");
            if (bool.Parse(chkValue))
            {
                // The window title decides between leads and contacts. Only the rows of the
                // current page that are not yet selected are added.
                if (Text.Contains("Lead"))
                {
                    // Only rows from the last fetch are added, whether paged or from a view.
                    // Entries already present are skipped, so no duplicates build up.
                    if (leadList != null)
                    {
                        foreach (LeadRequest lead in leadList)
                        {
                            string entry = lead.name + "<" + lead.email + ">";
                            if (!leadFullInfo.Contains(entry))
                                leadFullInfo.Add(entry);
                        }
                    }
                }
                else
                {
                    if (contactList != null)
                    {
                        foreach (ContactRequest contact in contactList)
                        {
                            string entry = contact.name + "<" + contact.email + ">";
                            if (!leadFullInfo.Contains(entry))
                                leadFullInfo.Add(entry);
                        }
                    }
                }

            }
            else
            {
                // Unchecking clears the whole selection, including entries picked on other pages
                // or from other views.
                leadFullInfo.Clear();
            }


        }


        /// <summary>
        /// Removes the text value.
        /// </summary>
        public void RemoveTextValue()
        {
            // Only the box is cleared. searchText and searchQuery keep their values until the next
            // SearchAccount.
            webBrowser1.Document.GetElementById("accountName").SetAttribute("value", string.Empty);
        }

        /// <summary>
        /// Searches the account.
        /// </summary>
        public void SearchAccount()
        {
            // searchText is kept so the box is refilled after the page reloads. An empty box
            // leaves searchQuery empty, which lists everything. A search starts at page 1.
            searchText = webBrowser1.Document.GetElementById("accountName").GetAttribute("value");
            // For example, "  Ann Lee " gives "&q=Ann%20Lee". Only the query is trimmed, so
            // searchText keeps the spaces. Input of only spaces gives "&q=" with nothing after it.
            searchQuery = string.Empty;
            if (!string.IsNullOrEmpty(searchText))
                searchQuery = "&q=" + Uri.EscapeDataString(searchText.Trim());
            // A new search always starts at page 1, whatever page was shown before.
            currentPage = 1;

            GetAllAccounts();
        }

        /// <summary>
        /// Sets the place holder.
        /// </summary>
        public void SetPlaceHolder()
        {
            // The placeholder shows the previous search text, or the window title such as "Search
            // Contact" when there is none. The page's own SetPlaceHolder script function displays
            // it.
            string txtvalue = string.Empty;
            if (string.IsNullOrEmpty(searchText))
            {
                txtvalue = Text;
            }
            else
            {
                txtvalue = searchText;
            }
            webBrowser1.Document.InvokeScript("SetPlaceHolder", new object[] { txtvalue });
        }

        /// <summary>
        /// Stores the selected account and closes the dialog.
        /// </summary>
        public void SetAccountID(string Id, string accountName, string email)
        {
            // The id, name and email stay in public fields after the form closes. DialogResult OK
            // marks that a selection was made.
            accountId = Id;
            selectAcount = accountName;
            emailAddress = email;
            DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Changes the account.
        /// </summary>
        public void ChangeAccount()
        {
            // Switches between contacts and leads and swaps the URL template to match. currentPage
            // and searchQuery are not reset, so the other kind loads with the same page number and
            // search.
            if (GlobalObjectItem == "Lead")
            {
                GlobalObjectItem = "Contact";
                ObjectqueryString = WelnelorConfig.ServiceUrl + "/users/{0}/contacts?size={1}&page={2}{3}&request_id=outlook_plugin&crmOnly=true";
            }
            else
            {
                GlobalObjectItem = "Lead";
                ObjectqueryString = WelnelorConfig.ServiceUrl + "/users/{0}/leads?size={1}&page={2}{3}&request_id=outlook_plugin";
            }
            GetAllAccounts();
        }

        /// <summary>
        /// Called when [cancel request].
        /// </summary>
        public void CancelRequest()
        {
            // Closes without storing a selection, and the public selection fields keep whatever
            // they already held.
            this.Close();
        }
        #endregion

        /// <summary>
        /// Container for designer components. Dispose releases it when it is set.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only when called with disposing true, then lets the
            // base form release the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountSearch));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScriptErrorsSuppressed = true;
            this.webBrowser1.Size = new System.Drawing.Size(589, 515);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            |System.Windows.Forms.AnchorStyles.Left) 
            |System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.pictureBox1.Image = global::DorraRo.Properties.Resources.Loading;
            this.pictureBox1.Location = new System.Drawing.Point(257, 186);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // AccountSearch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(589, 515);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.webBrowser1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AccountSearch";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AccountSearch";
            this.Load += new System.EventHandler(this.AccountSearch_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        /// <summary>
        /// Hosts the list page and is given this form as its script object in Load.
        /// </summary>
        private WebBrowser webBrowser1;
        /// <summary>
        /// Loading image. It is shown at the start of each reload and hidden once the page is
        /// filled.
        /// </summary>
        private PictureBox pictureBox1;
    }
}
