/*
 * Checks the HTML pages kept in Properties.Resources against the WinForms forms that load them, by
 * reading the page text instead of rendering it. The theory takes one row of Pages at a time. It
 * asserts that the page holds every listed element id and script function, and that every
 * window.external call in it names a public instance method of each listed form that accepts that
 * many arguments. When a format count is given, it also asserts that string.Format accepts the
 * page. The facts check marker strings in page fragments and run two forms against the in-process
 * service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using DorraRo.Forms;
using DorraRo.Properties;
using Xunit;

namespace DorraRo.Tests
{
    /// <summary>
    /// The WinForms forms that show a page of Properties.Resources in a WebBrowser. Mono's WebBrowser
    /// renders nothing, so the pages are read: each holds what its form reads and calls, and its
    /// script calls only the form's public methods.
    /// </summary>
    [Collection("service")]
    public class PageFormsTests
    {
        /// <summary>
        /// Gives the tests access to the fixture's server, so they can load more records into it.
        /// </summary>
        private readonly ServiceFixture service;

        public PageFormsTests(ServiceFixture service)
        {
            this.service = service;
            // WelnelorConfig holds the signed-in user in static fields, and other tests in the
            // collection overwrite them (the account status test signs in as other users), so each
            // test first signs in again as the default user.
            ServiceFixture.SignIn(ServiceFixture.Email, ServiceFixture.Password);
        }

        /// <summary>
        /// Resource, the forms that show it, the element ids they read, the script functions they
        /// invoke, and for a format string the number of arguments the code formats it with.
        /// </summary>
        public static IEnumerable<object[]> Pages()
        {
            // Each row holds the resource name, the forms, space-separated ids, space-separated
            // function names and a format argument count. An empty string means there is nothing
            // of that kind to check, and -1 means the page is never passed to string.Format.
            Type login = typeof(LoginSetting), search = typeof(AccountSearch), tracking = typeof(EmailTrackingDetail);
            yield return new object[] { "Login", new[] { login }, "username password messages", "errorReport", -1 };
            yield return new object[] { "Register", new[] { login }, "fullname email password Confirmpassword messages", "errorReport", -1 };
            yield return new object[] { "Forgotpassword", new[] { login }, "username messages", "", -1 };
            yield return new object[] { "VerifyCode", new[] { login }, "username code password Confirmpassword messages", "", -1 };
            yield return new object[] { "AccountList", new[] { search }, "demo Views childItem data paging message accountName", "SetPlaceHolder", -1 };
            yield return new object[] { "Template", new[] { tracking }, "accountName tracked opened reopened", "addSecondValue addClassMethod", -1 };
            yield return new object[] { "ExportTracking", new[] { tracking }, "download report pageStatus", "addClassToCicle", -1 };
            yield return new object[] { "BulkEmail", new[] { typeof(BulkEmail) }, "selectAccount emails tableEmailsBody textBody textSubject attachments btnRemove tableEmails selectTemplate",
                "getSelectedAccount getCheckTrackEmail getTxtEmails lastTab getTxtAttachments addItemToTable checkBtnSend switchTemplateVisibility getSelectedTemplate getEmails getHid", -1 };
            yield return new object[] { "CheckBoxCheckAll", new[] { search }, "selectAll", "", -1 };
            yield return new object[] { "ChangeAccount", new[] { search }, "", "", -1 };
            yield return new object[] { "SelectAccount", new[] { search }, "", "", 3 };
            yield return new object[] { "CheckBoxTest", new[] { search }, "", "", 2 };
            yield return new object[] { "dropdownButton", new[] { search }, "", "", 2 };
            // Paging and ActivePage rows list both list forms, so each window.external call in
            // them must resolve on both types.
            foreach (var paging in new[] { "Paging", "ActivePage" })
                yield return new object[] { paging, new[] { search, tracking }, "", "", 2 };
            foreach (var button in new[] { "PreviousEnable", "PreviousDisable", "NextEnable", "NextDisable" })
                yield return new object[] { button, new[] { search, tracking }, "", "", 1 };
            yield return new object[] { "TotalViews", new[] { tracking }, "", "", 1 };
            yield return new object[] { "ViewEmail", new[] { tracking }, "", "", 3 };
            yield return new object[] { "ViewEmailSpinner", new[] { tracking }, "", "", 1 };
            yield return new object[] { "DeleteWithIcon", new[] { tracking }, "", "", 1 };
            // A count of 0 still formats the page, so any {n} placeholder or single brace in it
            // throws; only doubled braces or none pass.
            yield return new object[] { "SubTable", new[] { tracking }, "demo", "", 0 };
        }

        [Theory]
        [MemberData(nameof(Pages))]
        public void PageHoldsWhatItsFormReadsAndCallsOnlyItsPublicMethods(string resource, Type[] forms, string ids, string functions, int formatArguments)
        {
            string page = Resources.ResourceManager.GetString(resource);

            foreach (var id in ids.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                Assert.Matches($"id=\"{id}\"", page);
            foreach (var function in functions.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                Assert.Matches($@"function {function}\(", page);
            // The pattern captures the method name and the text up to the first closing
            // parenthesis; for window.external.Go(a, b) it gives Go and "a, b".
            foreach (Match call in Regex.Matches(page, @"window\.external\.(\w+)\(([^)]*)\)"))
            {
                // Blank argument text counts as 0; otherwise the comma-separated pieces are
                // counted, so "a, b" gives 2.
                int arguments = call.Groups[2].Value.Trim() == "" ? 0 : call.Groups[2].Value.Split(',').Length;
                // A method matches when the call passes no more arguments than it has parameters
                // and no fewer than its non-optional ones; a method (string a, int b = 0) accepts
                // calls with 1 or 2 arguments.
                foreach (var form in forms)
                    Assert.Contains(form.GetMethods(BindingFlags.Public | BindingFlags.Instance), m => m.Name == call.Groups[1].Value
                        && arguments <= m.GetParameters().Length && arguments >= m.GetParameters().Count(p => !p.IsOptional));
            }
            // The formatted string is discarded; the check is only that string.Format does not
            // throw a FormatException for an index at or above formatArguments or for a stray
            // brace.
            if (formatArguments >= 0)
                string.Format(page, Enumerable.Range(0, formatArguments).Select(i => (object)("arg" + i)).ToArray());
        }

        [Fact]
        public void TrackingTablesAndPagingArePlacedWhereTheFormsPutThem()
        {
            // Only the presence of each marker, selector and title in the fragments is asserted,
            // not where it sits.
            Assert.Contains("<tbody>", Resources.tempData);
            Assert.Contains("#Page", Resources.tempData);
            Assert.Contains("#message", Resources.tempData);
            Assert.Contains("demo", Resources.TotalViews);
            Assert.Contains("<title>TrackingDetail</title>", Resources.Template);
            Assert.Contains("<title>Export</title>", Resources.ExportTracking);
            Assert.Contains("###", Resources.AccountTable);
            Assert.Contains("***", Resources.AccountTable);
            // These two resources are only checked to exist.
            Assert.NotNull(Resources.Loading);
            Assert.NotNull(Resources.attach);
        }

        [Fact]
        public void NotificationCheckFindsTheOpenedMails()
        {
            // A fresh token gives a tracked mail of its own, with its sent date set to now;
            // fetching its tracking link once records one open.
            string code = WelnelorRequest.GetTrackingToken();
            WelnelorRequest.UpdateEmailInfo(new EmailInfo { Subject = "Opened " + code, Recipients = "bob@stone.example", ClientExtId = "EID-" + code, SentDate = DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString() }, code);
            using (var client = new WebClient())
                client.DownloadData(new Helpers.TrackingLinkBuilder().AddToken(code).Build(WelnelorRequest.GetTrackingBaseUrl()));

            // CheckNotifications may count opens left by other tests, hence at least 1. Taking
            // First assumes the collection puts this mail, the latest one sent, at the top.
            using (var analytics = new EmailTrackingDetail(string.Empty))
            {
                Assert.True(analytics.CheckNotifications() >= 1);
                var newest = analytics.GetTrackingCollection().First();
                Assert.Equal(code, newest.Code);
                Assert.Equal(1, newest.Counter);
            }
        }

        [Fact]
        public void ContactPickerLoadsTheContactViews()
        {
            // Single quotes are swapped for double quotes so the record can be written inline as
            // JSON; it adds a contact view for the default user.
            service.Server.Load(@"{ 'users': [ { 'email': 'ann@acme.example', 'views': [ { 'extId': 'c1', 'name': 'Park contacts', 'type': 'contact', 'q': 'park' } ] } ] }".Replace('\'', '"'));

            // The picker is expected to list exactly one view, the contact view just loaded, and
            // not the seeded lead view.
            using (var picker = new AccountSearch("Contact-email"))
                Assert.Equal("Park contacts", picker.GetViews().Single().name);
        }
    }
}
