/*
 * Shows a paged table of email-tracking records, fetched from the Welnelor service, inside a
 * WebBrowser whose page script calls back into this form's public methods. Each view change
 * (search, page link, tab, delete, refresh) goes through PerformOperation. PerformOperation
 * reloads the Template resource and calls ProcessTrackingDetail, which builds the table HTML into
 * finalString; webBrowser1_DocumentCompleted then writes finalString into the element whose id is
 * clickID. The shared fields currentPage, clickID, searchString and SearchUrl decide the request
 * URL that GetFormattedURL builds. Export loads a second page whose completion starts a background
 * thread that writes every result to Tracking.csv in the temp folder, and DownloadFile copies that
 * file out.
 */
namespace DorraRo
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Microsoft.Office.Interop.Outlook;
    using DorraRo.Properties;
    using DorraRo.WelnelorCore.Web.Constants;
    using Exception = System.Exception;

    /// <summary>
    /// COM visibility is needed because the form is the browser's ObjectForScripting, so script in
    /// the loaded HTML calls public methods such as PageLocation, DeleteEmail and ViewEmail through
    /// window.external.
    /// </summary>
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class EmailTrackingDetail : Form
    {
        private readonly BackgroundWorker bgw = new BackgroundWorker();
        /// <summary>
        /// Holds only the page fetched last; each fetch replaces it, including the export thread's,
        /// and ViewEmail looks records up in it.
        /// </summary>
        private System.Collections.Generic.List<TrackingDetail> trackingCollection = new List<TrackingDetail>();
        /// <summary>
        /// One-based in the UI but sent zero-based by GetFormattedURL (page 1 becomes page=0); set
        /// to 0 when the service reports no pages, and GetFormattedURL turns 0 back into 1.
        /// </summary>
        private int currentPage = 1;
        private int totalPage;
        private string searchString = string.Empty;
        /// <summary>
        /// When non-empty this takes priority over searchString in GetFormattedURL, with every "=0"
        /// in it rewritten to the zero-based page index.
        /// </summary>
        private string SearchUrl = string.Empty;
        /// <summary>
        /// Both the tab selector and the id of the element that receives the table HTML; "opened"
        /// and "reopened" add a counter filter, and any other value, such as the default "tracked",
        /// adds none.
        /// </summary>
        private string clickID = "tracked";
        /// <summary>
        /// Filled by ProcessTrackingDetail or ProcessWB, and written into the page by
        /// webBrowser1_DocumentCompleted.
        /// </summary>
        private string finalString = string.Empty;
        private int itemCount;
        /// <summary>
        /// Cleared by PerformOperation before the template reloads and set when a document
        /// completes, so ProcessWB writes into the page only after it has finished loading.
        /// </summary>
        private bool alreadyLoad;
        /// <summary>
        /// Set when the form closes; the folder search and the export thread check it so they stop
        /// touching the closed window.
        /// </summary>
        private bool isCanceled;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.ComponentModel.IContainer components = null;

        public EmailTrackingDetail(string searchUrl)
        {
            this.InitializeComponent();
            this.Text = "Email Analytics";
            this.Height = 925;
            this.Width = 1023;
            this.SearchUrl = searchUrl;
        }

        public delegate void LoadTracking(string text);

        /// <summary>
        /// Fetches the first page (page=0, six items, countergt=0) without touching currentPage,
        /// keeps it for GetTrackingCollection, and returns the total item count the service
        /// reported through the out parameter.
        /// </summary>
        public int CheckNotifications()
        {
            string url = string.Format(
                        WelnelorConfig.ServiceUrl + "/users/{0}/emailtracking?countergt=0&size={1}&page={2}&request_id=outlook_plugin",
                        WelnelorConfig.Userid,
                        6,
                        0);

            this.trackingCollection = WelnelorRequest.GetItemPerPage(url, out this.totalPage, out this.itemCount);
            return this.itemCount;
        }

        public System.Collections.Generic.List<TrackingDetail> GetTrackingCollection()
        {
            return this.trackingCollection;
        }

        /// <summary>
        /// The template is set directly here, but PerformOperation reloads it anyway. A
        /// COMException while preparing the browser is only logged, so the table is still built.
        /// </summary>
        private void EmailTrackingDetail_Load(object sender, EventArgs e)
        {
            try
            {
                this.webBrowser1.AllowWebBrowserDrop = false;
                this.webBrowser1.IsWebBrowserContextMenuEnabled = true;
                this.webBrowser1.WebBrowserShortcutsEnabled = true;
                this.webBrowser1.ObjectForScripting = this;
                this.webBrowser1.Navigate("about:blank");
                this.webBrowser1.Document.Write(string.Empty);

                this.webBrowser1.DocumentText = Resources.Template;
            }
            catch (COMException comex)
            {
                WelnelorUtils.LogWriter(comex.GetType().ToString(), MessageSource.Detail, comex);
            }

            this.PerformOperation();
        }

        /// <summary>
        /// Called from page script. It reads the accountName input and returns to page 1, because a
        /// new query changes how many pages exist. A non-empty SearchUrl still wins over this text
        /// in GetFormattedURL.
        /// </summary>
        public void SearChQueryProcessing()
        {
            this.searchString = this.webBrowser1.Document.GetElementById("accountName").GetAttribute("value");
            this.currentPage = 1;
            this.PerformOperation();
        }

        /// <summary>
        /// Every UI action funnels through here. alreadyLoad is cleared before the reload so
        /// ProcessWB cannot write into the outgoing document. finalString is emptied and rebuilt,
        /// and webBrowser1_DocumentCompleted inserts whatever it holds once the template finishes
        /// loading.
        /// </summary>
        public void PerformOperation()
        {
            this.alreadyLoad = false;
            this.webBrowser1.Navigate("about:blank");
            this.webBrowser1.Document.Write(string.Empty);
            this.webBrowser1.DocumentText = Resources.Template;
            this.finalString = string.Empty;
            this.ProcessTrackingDetail();
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            this.ProcessTrackingDetail();
        }

        /// <summary>
        /// Without a token or user id it returns at once, leaving finalString empty so the page
        /// shows no rows.
        /// </summary>
        private void ProcessTrackingDetail()
        {
            if (string.IsNullOrEmpty(WelnelorConfig.Token) || string.IsNullOrEmpty(WelnelorConfig.Userid))
            {
                return;
            }

            // Six records per page are requested; totalPage and itemCount come back through the
            // out parameters.
            string url = this.GetFormattedURL(6);
            this.trackingCollection = WelnelorRequest.GetItemPerPage(url, out this.totalPage, out this.itemCount);

            string html = Resources.tempData;
            // Rows are spliced in right after the first "<tbody>" of the tempData template, with
            // the rest of the template following.
            int pos = html.IndexOf("<tbody>");
            StringBuilder sb = new StringBuilder();

            // count is the zero-based row number that turns the "demo" placeholder into ids
            // moreData0, moreData1 and so on, pairing each row's views toggle with its sub-table.
            // counter starts at 999 and is incremented first, so the first row gets 1000. That
            // value becomes the spinner element id and ViewEmail's counter argument, and being
            // non-zero it lets ViewEmail offer the wider folder search.
            int count = 0;
            int counter = 999;
            foreach (TrackingDetail item in this.trackingCollection)
            {
                counter++;

                StringBuilder rowSb = new StringBuilder();
                StringBuilder subjectAndRecipientsSb = new StringBuilder();
                // Subject and recipients are HTML-encoded because they are inserted as markup.
                subjectAndRecipientsSb.Append(System.Net.WebUtility.HtmlEncode(item.Subject));
                subjectAndRecipientsSb.Append("<br/>");
                if (!string.IsNullOrEmpty(item.Recipients))
                {
                    subjectAndRecipientsSb.Append(System.Net.WebUtility.HtmlEncode(item.Recipients));
                }

                rowSb.AppendFormat(
                    "<tr><td>{0}</td><td>{1} <br/> <br/>",
                    WelnelorUtils.UnixTimeStampToDateTime(item.SentDate),
                    subjectAndRecipientsSb.ToString());

                // The same moreData id is swapped in here and in SubTable below, so the views
                // toggle opens this row's log table.
                rowSb.Append(string.Format(Resources.TotalViews, item.Counter).Replace("demo", string.Format("moreData{0}", count)));

                // Only records with a ClientExtId can be opened in Outlook; the others get the
                // disabled view button.
                if (!string.IsNullOrEmpty(item.ClientExtId))
                {
                    rowSb.Append(string.Format(Resources.ViewEmail, item.ClientExtId, item.Code, counter));
                    rowSb.Append(string.Format(Resources.ViewEmailSpinner, counter));
                }
                else
                {
                    rowSb.Append(Resources.DisableEmail);
                }

                rowSb.Append(string.Format(Resources.DeleteWithIcon, item.Code));

                // Builds one sub-table row per open event. Location is State followed by " ," and
                // then City, so State "A" and City "B" give "A ,B", and State alone gives "A ,".
                if (item.Log != null)
                {
                    StringBuilder sbInner = new StringBuilder();
                    sbInner.AppendFormat(Resources.SubTable.Replace("demo", string.Format("moreData{0}", count)));
                    foreach (Log log in item.Log)
                    {
                        StringBuilder location = new StringBuilder();
                        if (!string.IsNullOrEmpty(log.State))
                            location.Append(log.State).Append(" ,");
                        if (!string.IsNullOrEmpty(log.City))
                            location.Append(log.City);

                        string inner = string.Format(
                            "<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td></tr>",
                            WelnelorUtils.UnixTimeStampToDateTime(log.Date),
                            System.Net.WebUtility.HtmlEncode(log.Type + "(" + log.Device + ")"),
                            System.Net.WebUtility.HtmlEncode(location.ToString()),
                            System.Net.WebUtility.HtmlEncode(log.ISP));
                        sbInner.Append(inner);
                    }

                    sbInner.Append("</tdbody></table></div></div></div>");
                    rowSb.Append(sbInner);
                }

                rowSb.Append("</td></tr>");
                sb.Append(rowSb);
                count++;
            }

            System.Text.StringBuilder paging = new System.Text.StringBuilder();
            paging.Append(Resources.PagingMain);
            // Back is disabled on page 1 and also on 0, the value used when there are no results.
            if (this.currentPage == 1 || this.currentPage == 0)
                paging.Append(string.Format(Resources.PreviousDisable, "Back"));
            else
                paging.Append(string.Format(Resources.PreviousEnable, "Back"));

            // Page links run from three before the current page up to ten after it, capped at
            // totalPage and at ten links. Example: current 5 of 20 gives an end of 15 and a start
            // of 2, and the counter stops after links 2 to 11. Current 2 of 4 gives links 1 to 4.
            int totalPaging = 0;
            if (this.currentPage + 10 > this.totalPage)
                totalPaging = this.totalPage;
            else
                totalPaging = this.currentPage + 10;

            int startIndex = 0;
            int tempstart = this.currentPage - 3;
            if (tempstart < 1)
            {
                startIndex = 1;
            }
            else
            {
                startIndex = tempstart;
            }

            int itemCounter = 0;
            for (int i = startIndex; i <= totalPaging; i++)
            {
                if (itemCounter == 10)
                {
                    break;
                }

                if (i == this.currentPage)
                    paging.AppendFormat(Resources.ActivePage, i, i);
                else
                    paging.AppendFormat(Resources.Paging, i, i);
                itemCounter++;
            }

            // Next is disabled on the last page or when the service reports zero pages.
            if (this.currentPage == this.totalPage || this.totalPage == 0)
                paging.Append(string.Format(Resources.NextDisable, "Next"));
            else
                paging.Append(string.Format(Resources.NextEnable, "Next"));
            paging.Append("</ul>");

            // With no pages the label reads "Page 0 of 0"; GetFormattedURL restores page 1 before
            // the next request.
            if (this.totalPage == 0)
                this.currentPage = 0;

            string pageInfo = string.Format("Page {0} of {1}", this.currentPage, this.totalPage);

            // Template head, then rows, then the remainder, with the #Page and #message
            // placeholders replaced by the pager and the page label.
            this.finalString = html.Substring(0, pos) + sb.ToString() + html.Substring(pos + "<tbody>".Length).Replace("#Page", paging.ToString()).Replace("#message", pageInfo);
        }

        /// <summary>
        /// Replaces finalString and writes it into the clickID element only if the document has
        /// finished loading; errors while writing are swallowed.
        /// </summary>
        private void ProcessWB(string data)
        {
            this.finalString = data;
            if (this.alreadyLoad)
            {
                try
                {
                    this.webBrowser1.Document.GetElementById(clickID).InnerHtml = this.finalString;
                    // DoEvents lets the browser process the new markup before control returns.
                    System.Windows.Forms.Application.DoEvents();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Called from the delete icon with the record code. After the Yes answer and a successful
        /// delete, it reloads the same page and sets WelnelorConfig.allowUpdateTracker. If the
        /// delete or the reload throws, the exception is swallowed and nothing further happens.
        /// </summary>
        public void DeleteEmail(string code)
        {
            if (DialogResult.Yes == MessageBox.Show("Are you sure to delete this Tracking Info ?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                try
                {
                    WelnelorRequest.DeleteItem(
                        string.Format(
                           WelnelorConfig.ServiceUrl + "/users/{0}/emailtracking/{1}?request_id=outlook_plugin",
                            WelnelorConfig.Userid,
                            code));

                    this.PerformOperation();
                    WelnelorConfig.allowUpdateTracker = true;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The page link passes its number as text; int.Parse throws on non-numeric input, and that
        /// exception goes back to the caller.
        /// </summary>
        public void PageLocation(string pageNumber)
        {
            this.currentPage = int.Parse(pageNumber);
            this.PerformOperation();
        }

        /// <summary>
        /// Only "Next" and "Back" move the page, by one; any other value just reloads the current
        /// page.
        /// </summary>
        public void PageNextBack(string actionType)
        {
            if (actionType == "Next")
                this.currentPage++;
            else if (actionType == "Back")
                this.currentPage--;

            this.PerformOperation();
        }

        public void RefreshPage()
        {
            this.PerformOperation();
        }

        /// <summary>
        /// Looks the Outlook item up by its entry id through the MAPI namespace. If it is a
        /// MailItem, it stores the matching record from the current page and sets IsEmailView
        /// before displaying it. If the lookup throws, the catch reports it. A counter of 0, the
        /// default, means there is no row spinner, so no wider search is offered.
        /// </summary>
        public void ViewEmail(string clientId, string code, int? counter = 0)
        {
            try
            {
                NameSpace ns = WelnelorConfig.OutlookApps.GetNamespace("MAPI");
                MailItem item = ns.GetItemFromID(clientId, Type.Missing) as MailItem;
                if (item != null)
                {
                    WelnelorConfig.trackingDetail = this.trackingCollection.FirstOrDefault(detail => detail.ClientExtId == clientId);
                    WelnelorConfig.IsEmailView = true;
                    item.Display(Type.Missing);


                    WelnelorUtils.Release(item);
                    WelnelorUtils.Release(ns);
                }
            }
            catch (Exception ex)
            {
                WelnelorUtils.LogWriter("Email not found in sent folder", MessageSource.Tracking, ex);
                MessageBox.Show("Email not found in sent folder.", "Welnelor", MessageBoxButtons.OK, MessageBoxIcon.Information);

                if (counter.HasValue && counter.Value != 0)
                {
                    if (MessageBox.Show("Do you want check in other folders?", "Welnelor", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        this.SearchEmailInOtherFolders(code, counter);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the row spinner, whose element id is the counter (for example 1000), then scans
        /// the default store on a worker task. Exceptions thrown inside the task do not reach this
        /// method's catch, which only covers the spinner setup and starting the task.
        /// </summary>
        private void SearchEmailInOtherFolders(string code, int? counter)
        {
            try
            {
                HtmlElement spinner = null;
                if (counter.HasValue && counter.Value != 0)
                {
                    spinner = this.webBrowser1.Document.GetElementById(counter.Value.ToString());
                    spinner.Style = "display:inline-block;margin-left:5px;font-size:17px;";
                }

                bool isFound = false;
                Task.Factory.StartNew(() =>
                {
                    // All folders are walked up front, so every MailItem is collected before any
                    // is compared.
                    MailItem[] arr = this.EnumerateFoldersInDefaultStore().ToArray();

                    Parallel.ForEach(arr, (item, loopstate) =>
                    {
                        // Stop prevents new iterations but lets running ones finish, so the cancel
                        // flag is checked again before Display.
                        if (this.isCanceled)
                            loopstate.Stop();

                        try
                        {
                            // Reads a named string property from each item and compares it with
                            // the record code. Items without the property throw, and the exception
                            // is swallowed, so that item is skipped.
                            var trackingCode = item.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Test");
                            if ((string)trackingCode == code)
                            {
                                isFound = true;
                                loopstate.Stop();
                                if (!this.isCanceled)
                                    item.Display(Type.Missing);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    });

                    // Each gathered item goes to Release once the scan ends, whether or not a
                    // match was found.
                    foreach (MailItem item in arr)
                    {
                        WelnelorUtils.Release(item);
                    }

                    // The spinner belongs to the UI thread, so hiding it is marshalled with
                    // Invoke.
                    if (counter.HasValue && counter.Value != 0)
                        this.webBrowser1.Invoke(new MethodInvoker(() => spinner.Style = "display:none;"));

                    if (!isFound && !this.isCanceled)
                        MessageBox.Show("Email not found.", "Welnelor", MessageBoxButtons.OK, MessageBoxIcon.Information);
                });
            }
            catch (Exception ex)
            {
                WelnelorUtils.LogWriter("Error while searching in other filders", MessageSource.Tracking, ex);
                MessageBox.Show("Email not found.", "Welnelor", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private IEnumerable<MailItem> EnumerateFoldersInDefaultStore()
        {
            // The search starts at the root folder of the session's default store.
            Folder rootFolder = AddinModule.CurrentInstance.OutlookApp.Session.DefaultStore.GetRootFolder() as Folder;
            return this.GetAllFolderItems(rootFolder);
        }

        /// <summary>
        /// Recursively gathers only MailItem objects; other item types are ignored. Child folders
        /// named like the add-in's sent folder are skipped at every level, but the root itself is
        /// not checked. An exception partway through is logged and ends that folder's walk, and the
        /// items gathered so far are returned.
        /// </summary>
        private IEnumerable<MailItem> GetAllFolderItems(Folder folder)
        {
            List<MailItem> itemsCollection = new List<MailItem>();
            try
            {
                foreach (object itemArr in folder.Items)
                {
                    if (itemArr is MailItem mail)
                        itemsCollection.Add(mail);
                }

                // Recursion, process subfolders
                Folders childFolders = folder.Folders;
                if (childFolders.Count > 0)
                {
                    foreach (Folder childFolder in childFolders)
                    {
                        if (childFolder.Name != AddinModule.CurrentInstance.SentFolderName)
                            itemsCollection.AddRange(this.GetAllFolderItems(childFolder));
                    }
                }
            }
            catch (System.Exception ex)
            {
                WelnelorUtils.LogWriter("Can't enumerate folders", MessageSource.Tracking, ex);
            }

            return itemsCollection;
        }

        /// <summary>
        /// Tab switch from page script; the new filter starts again at page 1.
        /// </summary>
        public void AssignedID(string id)
        {
            this.clickID = id;
            this.currentPage = 1;
            this.PerformOperation();
        }

        /// <summary>
        /// Chooses the base in priority order: SearchUrl, then searchString, then the plain list.
        /// clickID adds countergt=0 for "opened", countergt=1 for "reopened", or no filter
        /// otherwise, and the page is sent zero-based. Example: the plain list, "opened", page 3
        /// and size 6 give
        /// ".../users/{id}/emailtracking?countergt=0&amp;size=6&amp;page=2&amp;request_id=outlook_plugin".
        /// </summary>
        private string GetFormattedURL(int itemPerpage)
        {
            string urlParam = string.Empty;
            if (this.currentPage == 0)
                this.currentPage = 1;
            if (!string.IsNullOrEmpty(this.SearchUrl))
            {
                if (this.clickID == "opened")
                    urlParam = this.SearchUrl.Replace("=0", string.Format("={0}", this.currentPage - 1)) + string.Format("&countergt=0&size={0}&request_id=outlook_plugin", itemPerpage);
                else if (clickID == "reopened")
                    urlParam = this.SearchUrl.Replace("=0", string.Format("={0}", this.currentPage - 1)) + string.Format("&countergt=1&size={0}&request_id=outlook_plugin", itemPerpage);
                else
                    urlParam = this.SearchUrl.Replace("=0", string.Format("={0}", this.currentPage - 1)) + string.Format("&size={0}&request_id=outlook_plugin", itemPerpage);
            }
            else if (!string.IsNullOrEmpty(this.searchString))
            {
                // The search text is URI-escaped and appended after the trailing "q=".
                string query = Uri.EscapeDataString(this.searchString);
                if (clickID == "opened")
                    urlParam = string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/emailtracking?countergt=0&size={1}&page={2}&request_id=outlook_plugin&q=", WelnelorConfig.Userid, itemPerpage, this.currentPage - 1) + query;
                else if (clickID == "reopened")
                    urlParam = string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/emailtracking?countergt=1&size={1}&page={2}&request_id=outlook_plugin&q=", WelnelorConfig.Userid, itemPerpage, this.currentPage - 1) + query;
                else
                    urlParam = string.Format(WelnelorConfig.ServiceUrl + "/users/{0}/emailtracking?size={1}&page={2}&request_id=outlook_plugin&q=", WelnelorConfig.Userid, itemPerpage, this.currentPage - 1) + query;
            }
            else
            {
                if (clickID == "opened")
                    urlParam = string.Format(
                        WelnelorConfig.ServiceUrl + "/users/{0}/emailtracking?countergt=0&size={1}&page={2}&request_id=outlook_plugin",
                        WelnelorConfig.Userid,
                        itemPerpage,
                        this.currentPage - 1);
                else if (this.clickID == "reopened")
                    urlParam = string.Format(
                        WelnelorConfig.ServiceUrl + "/users/{0}/emailtracking?countergt=1&size={1}&page={2}&request_id=outlook_plugin",
                        WelnelorConfig.Userid,
                        itemPerpage,
                        this.currentPage - 1);
                else
                {
                    urlParam = string.Format(
                        WelnelorConfig.ServiceUrl + "/users/{0}/emailtracking?size={1}&page={2}&request_id=outlook_plugin",
                        WelnelorConfig.Userid,
                        itemPerpage,
                        this.currentPage - 1);
                }
            }

            return urlParam;
        }

        /// <summary>
        /// Loads the export page; its DocumentCompleted, matched on the title "Export", starts the
        /// export thread.
        /// </summary>
        public void ExportPage()
        {
            this.webBrowser1.Navigate("about:blank");
            this.webBrowser1.Document.Write(string.Empty);
            this.webBrowser1.DocumentText = Resources.ExportTracking;
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Acts only once the document reports Complete; the page's title then selects the
            // tracking view or the export view.
            if (this.webBrowser1.ReadyState == WebBrowserReadyState.Complete)
            {
                this.alreadyLoad = true;

                if (this.webBrowser1.Document.Title == "TrackingDetail")
                {
                    this.WindowState = FormWindowState.Maximized;
                    // The template reloads with an empty input, so the last search text is put
                    // back.
                    if (!string.IsNullOrEmpty(this.searchString))
                    {
                        this.webBrowser1.Document.GetElementById("accountName").SetAttribute("value", this.searchString);
                    }

                    this.webBrowser1.Document.InvokeScript("addSecondValue");

                    // Highlights the tab for the current filter: "reo" for reopened, "ops" for
                    // opened, "tra" otherwise.
                    if (clickID == "reopened")
                    {
                        this.webBrowser1.Document.InvokeScript("addClassMethod", new object[] { string.Format("#{0}", "reo") });
                    }
                    else if (clickID == "opened")
                    {
                        this.webBrowser1.Document.InvokeScript("addClassMethod", new object[] { string.Format("#{0}", "ops") });
                    }
                    else
                    {
                        this.webBrowser1.Document.InvokeScript("addClassMethod", new object[] { string.Format("#{0}", "tra") });
                    }

                    // This is where the rows built by ProcessTrackingDetail appear on screen.
                    this.webBrowser1.Document.GetElementById(clickID).InnerHtml = this.finalString;
                }
                else if (this.webBrowser1.Document.Title == "Export")
                {
                    // Hides the download link until the export reaches 100 percent.
                    this.webBrowser1.Document.GetElementById("download").Style = "display:none;";

                    this.WindowState = FormWindowState.Normal;
                    string filenPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Tracking.csv");
                    if (System.IO.File.Exists(filenPath))
                    {
                        // The old CSV is deleted so CSVGenerator writes a fresh header before the
                        // first row.
                        System.IO.File.Delete(filenPath);
                    }

                    Thread th = new Thread(new ThreadStart(this.ProcessExport));
                    th.IsBackground = true;
                    th.Start();
                }
            }
        }

        /// <summary>
        /// Runs on a background thread and shares currentPage and trackingCollection with the UI.
        /// The first request only learns the page count at 20 per page. The loop then fetches pages
        /// 1 to N, updating the bound from each reply. Each record becomes "subject,recipients,
        /// viewCount", where viewCount is the number of log entries.
        /// </summary>
        private void ProcessExport()
        {
            int totlPageExp = 0, itemCount;
            int percentage = 0;
            string url = this.GetFormattedURL(20);
            this.trackingCollection = WelnelorRequest.GetItemPerPage(url, out totlPageExp, out itemCount);

            for (int curPage = 1; curPage <= totlPageExp; curPage++)
            {
                this.currentPage = curPage;
                url = this.GetFormattedURL(20);
                this.trackingCollection = WelnelorRequest.GetItemPerPage(url, out totlPageExp, out itemCount);
                foreach (var item in this.trackingCollection)
                {
                    int viewCount = 0;
                    if (item.Log != null && item.Log.Count > 0)
                        viewCount = item.Log.Count;

                    this.CSVGenerator(string.Format("{0},{1}, {2}", this.RemoveHTMLAndComma(item.Subject), this.RemoveHTMLAndComma(item.Recipients), viewCount));
                }

                // Integer percentage: page 2 of 3 gives 66 and page 3 of 3 gives 100, the only
                // value that reveals the download link.
                percentage = (curPage * 100) / totlPageExp;
                // The form may have been closed while the page was fetched.
                if (this.isCanceled)
                    return;
                // Invoke is synchronous, so the lambda reads curPage and percentage before the
                // loop advances.
                this.webBrowser1.Invoke(
                    new MethodInvoker(
                        () =>
                            {
                                HtmlElement report = this.webBrowser1.Document.GetElementById("report");
                                report.InnerHtml = percentage.ToString() + "%";

                                this.webBrowser1.Document.InvokeScript("addClassToCicle", new object[] { string.Format("p{0}", percentage) });


                                HtmlElement pageStatus = this.webBrowser1.Document.GetElementById("pageStatus");
                                pageStatus.InnerHtml = string.Format("Exported {0} pages of {1}", curPage, totlPageExp);
                                if (percentage == 100)
                                    this.webBrowser1.Document.GetElementById("download").Style = "display: inline-block;";
                            }));
            }

            // currentPage returns to 1 after a finished export; an early return on cancel leaves
            // it at the last exported page.
            this.currentPage = 1;
        }

        public void DownloadFile()
        {
            // Copies the temp CSV to the chosen path, overwriting any file already there.
            DialogResult dr = this.saveFileDialog1.ShowDialog();
            if (dr == DialogResult.OK)
            {
                string filenPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Tracking.csv");
                System.IO.File.Copy(filenPath, this.saveFileDialog1.FileName, true);
            }
        }

        /// <summary>
        /// Opens and closes the file for every line; the header is written only when the file does
        /// not yet exist, in the same column order as the rows.
        /// </summary>
        private void CSVGenerator(string message)
        {
            string filePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Tracking.csv");
            if (!System.IO.File.Exists(filePath))
            {
                string header = "Subject ,Email Address, View Count";
                using (System.IO.StreamWriter writer = System.IO.File.CreateText(filePath))
                {
                    writer.WriteLine(string.Format("{0}", header));
                }
            }

            using (System.IO.StreamWriter writer = System.IO.File.AppendText(filePath))
            {
                writer.WriteLine(string.Format("{0}", message));
            }
        }

        /// <summary>
        /// Null or empty input comes back unchanged. Otherwise commas become spaces so a field
        /// cannot add a CSV column, and Environment.NewLine sequences are removed; no markup is
        /// stripped.
        /// </summary>
        public string RemoveHTMLAndComma(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            text = text.Replace(",", " ");
            text = text.Replace(Environment.NewLine, string.Empty);
            return text;
        }

        private void EmailTrackingDetail_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.isCanceled = true;
        }

        private void webBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
        }

        /// <summary>
        /// Opens welnelor site in new window.
        /// </summary>
        public void OpenWelnelorWeb()
        {
            // Opens the site with the parameters from GetEmaillAppUrlParams. If building them
            // throws, it opens the bare site URL and logs the user id.
            WelnelorUtils.LogWriter("Redirecting to site", MessageSource.Tracking, MessageType.Information);
            try
            {
                Process.Start(UrlPatterns.SITE_URL + "?" + WelnelorRequest.GetEmaillAppUrlParams());
            }
            catch (Exception ex)
            {
                Process.Start(UrlPatterns.SITE_URL);
                WelnelorUtils.LogWriter(
                    "Can't encrypt userId - " + WelnelorConfig.Userid, MessageSource.Tracking, ex);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; the constructor later overrides the title and size, and
        /// DocumentCompleted switches between maximized and normal by page.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmailTrackingDetail));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();

            // webBrowser1
            this.webBrowser1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(23, 23);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(1007, 574);
            this.webBrowser1.TabIndex = 1;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            this.webBrowser1.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser1_Navigating);

            // saveFileDialog1
            this.saveFileDialog1.FileName = "Tracking.csv";
            this.saveFileDialog1.Filter = "CSV file|*.csv";

            // EmailTrackingDetail
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ClientSize = new System.Drawing.Size(1007, 574);
            this.Controls.Add(this.webBrowser1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "EmailTrackingDetail";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "EmailTrackingDetail";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EmailTrackingDetail_FormClosed);
            this.Load += new System.EventHandler(this.EmailTrackingDetail_Load);
            this.ResumeLayout(false);
        }
    }
}
