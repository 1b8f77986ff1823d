/*
 * Tests that load AddinModule into an in-memory Outlook Application through ConnectToHost, drive
 * it as a user or the host would, and check both the resulting Outlook items and what the CRM
 * service from ServiceFixture stored. The constructor signs in before every test, and StartOutlook
 * gives each test a fresh Application and module. Results are read back through WelnelorRequest
 * from the signed-in user's endpoints, using a subject made unique with a GUID so that each query
 * finds only this test's record. The add-in keeps static state (WelnelorConfig, BulkEmailInfo,
 * BulkEmailOperations, the saved tracking switch), so a test either sets every field it relies on
 * or restores what it changed. The "service" collection keeps these tests from running in parallel
 * with the other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using DorraRo.Forms;
using DorraRo.Operations.Implementation;
using DorraRo.Utils;
using DorraRo.ViewModel;
using DorraRo.WelnelorCore.Web.Implementations.WelnelorAPI;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DorraRo.Tests
{
    /// <summary>
    /// The add-in loaded into the Outlook stand-in the way the host loads it, against the service
    /// stand-in.
    /// </summary>
    [Collection("service")]
    public class AddinModuleTests
    {
        /// <summary>
        /// Schema name under which the add-in is expected to put a sent mail's tracking code;
        /// reading it through PropertyAccessor throws COMException when the add-in never set it,
        /// which the untracked test relies on.
        /// </summary>
        private const string TrackingCodeHeader = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Test";
        /// <summary>
        /// Base URL of the signed-in user's resources; built once per test, after sign-in, from the
        /// current Userid.
        /// </summary>
        private readonly string users;

        public AddinModuleTests(ServiceFixture service)
        {
            // xUnit builds a new instance for every test, so every test starts signed in to the
            // fixture's account, even after a test that logged out.
            ServiceFixture.SignIn(ServiceFixture.Email, ServiceFixture.Password);
            users = $"{WelnelorConfig.ServiceUrl}/users/{WelnelorConfig.Userid}";
        }

        /// <summary>Outlook with one account and the add-in started in it.</summary>
        public static Outlook.Application StartOutlook(out AddinModule module)
        {
            // The account address is the fixture's email, so a delivered mail carries it as
            // SenderEmailAddress, which the bulk send test checks.
            var app = new Outlook.Application(ServiceFixture.Email);
            module = new AddinModule();
            module.ConnectToHost(app);
            return app;
        }

        /// <summary>
        /// Starts the bulk send as the wizard's UI thread would, runs what is given once it has
        /// started, and waits for its end. What the worker sends or posts to that thread, its
        /// progress too, runs at once on the worker, so no form is touched after the send.
        /// </summary>
        public static void RunBulkSend(AddinModule module, Action started = null)
        {
            // The BackgroundWorker takes the SynchronizationContext that is current when it
            // starts, so InlineContext is installed only around the start and the previous context
            // is put back in finally, even if starting throws.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            try
            {
                module.ConfigureBackgroundWorkerAndRun();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
            // Runs after the worker has started but possibly before it ends, so a test can act
            // while the send is still going on.
            started?.Invoke();
            // Polls at most 100 times at 50 ms, about 5 seconds; after that it returns even if
            // isBulkSending is still true, so later assertions may see a send that has not
            // finished.
            for (int i = 0; i < 100 && module.isBulkSending; i++)
                Thread.Sleep(50);
        }

        private class InlineContext : SynchronizationContext
        {
            /// <summary>
            /// Runs the callback at once on the calling thread, the worker; Send is not overridden,
            /// and the base SynchronizationContext.Send also runs the callback directly.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => d(state);
        }

        public static Outlook.MailItem Send(Outlook.Application app, string to, string subject)
        {
            // CreateItem always gives a MailItem here, so the cast cannot fail.
            var mail = (Outlook.MailItem)app.CreateItem(Outlook.OlItemType.olMailItem);
            mail.To = to;
            mail.Subject = subject;
            mail.HTMLBody = "<html><body><p>Hello</p></body></html>";
            // Send raises ItemSend before delivery, so whatever the add-in does in its handler,
            // such as changing HTMLBody or setting the tracking header, is already on the returned
            // item, which is the same object placed in Sent Items.
            mail.Send();
            return mail;
        }

        private static IEnumerable<Outlook.MailItem> SentItems(Outlook.Application app)
        {
            // Items holds plain objects; every item placed in Sent Items comes from MailItem.Send,
            // so the cast holds.
            return app.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail).Items.Cast<Outlook.MailItem>();
        }

        private List<TrackingDetail> Tracked(string query, bool opened = false)
        {
            // Fetches the first page of at most 6 entries whose text matches query; with opened
            // true, countergt=0 is added so only entries with a counter above zero come back. The
            // query is a subject with a hex GUID, so it needs no URL escaping.
            return WelnelorRequest.GetItemPerPage($"{users}/emailtracking?{(opened ? "countergt=0&" : "")}size=6&page=0&request_id=outlook_plugin&q={query}", out _, out _);
        }

        [Fact]
        public void SentMailIsTrackedAndCountedWhenOpened()
        {
            var app = StartOutlook(out _);
            string subject = "Tracked " + Guid.NewGuid().ToString("N");

            var sent = Send(app, "bob@stone.example", subject);

            // The tracking code must appear both in the header and as the token in the image URL,
            // and the body must still end with the closing tags, so the image has been placed
            // inside the body.
            string code = (string)sent.PropertyAccessor.GetProperty(TrackingCodeHeader);
            string image = Regex.Match(sent.HTMLBody, "<img src=\"([^\"]+)\"").Groups[1].Value;
            Assert.Contains("token=" + code, image);
            Assert.EndsWith("</body></html>", sent.HTMLBody);
            // Single fails if the service stored no entry or more than one for the unique subject;
            // the entry must link the code to the mail's EntryID and recipient.
            var stored = Tracked(subject).Single();
            Assert.Equal(code, stored.Code);
            Assert.Equal(sent.EntryID, stored.ClientExtId);
            Assert.Equal("bob@stone.example", stored.Recipients);

            // Fetching the image URL is what counts as an open: the counter goes from 0 to 1 and
            // the entry then passes the countergt=0 filter.
            using (var client = new WebClient())
                client.DownloadData(image);
            Assert.Equal(1, Tracked(subject, opened: true).Single().Counter);
        }

        private static void ClickTrackEmails(AddinModule module)
        {
            // Searches every group of every ribbon tab; Single throws if no button, or more than
            // one, has that caption.
            module.RibbonTabs.SelectMany(t => t.Controls).SelectMany(g => g.Controls).Single(b => b.Caption == "Track emails").PerformClick();
        }

        [Fact]
        public void MailGoesOutUntouchedWithTrackingOffAndTheSwitchIsKept()
        {
            // The first module turns tracking off; the module of the second Outlook, started after
            // that, must read the switch as off, which shows that the switch outlives the module.
            StartOutlook(out var module);
            ClickTrackEmails(module);
            var app = StartOutlook(out module);
            try
            {
                Assert.False(module.isEmailTrack);
                string subject = "Untracked " + Guid.NewGuid().ToString("N");

                var sent = Send(app, "bob@stone.example", subject);

                // With tracking off the body must be exactly what was written, no tracking header
                // must exist and the service must hold no entry.
                Assert.Equal("<html><body><p>Hello</p></body></html>", sent.HTMLBody);
                Assert.Throws<COMException>(() => sent.PropertyAccessor.GetProperty(TrackingCodeHeader));
                Assert.Empty(Tracked(subject));
            }
            finally
            {
                // Clicks on the second module to turn tracking back on, so the tests that expect
                // tracked mail are not affected, even when an assertion above fails.
                ClickTrackEmails(module);
            }
        }

        [Fact]
        public void StartupRestoresTheSavedSignInAndSetsTheRibbon()
        {
            // The sign-in is saved and the in-memory user id, token and templates are cleared, so
            // only startup can bring them back.
            var profile = ServiceFixture.SignIn(ServiceFixture.Email, ServiceFixture.Password);
            AuthConfiguration.Save(AuthConfiguration.userInfo(profile));
            WelnelorConfig.Userid = WelnelorConfig.Token = null;
            WelnelorConfig.TemplateList = null;

            StartOutlook(out var module);

            Assert.Equal(profile.Id, WelnelorConfig.Userid);
            // The templates are expected to be loaded at startup; "Welcome" must exist for the
            // fixture's account.
            Assert.Contains(WelnelorConfig.TemplateList, t => t.Name == "Welcome");
            var buttons = module.RibbonTabs.SelectMany(t => t.Controls).SelectMany(g => g.Controls).ToDictionary(b => b.Caption);
            Assert.False(buttons["Sign in"].Visible);
            Assert.True(buttons["Email Templates"].Enabled);

            // After logout a new start must show the signed-out ribbon: Sign in visible, Sign out
            // hidden, templates disabled, while Proxy stays usable.
            Auth.Logout();
            StartOutlook(out module);
            buttons = module.RibbonTabs.SelectMany(t => t.Controls).SelectMany(g => g.Controls).ToDictionary(b => b.Caption);
            Assert.True(buttons["Sign in"].Visible);
            Assert.False(buttons["Sign out"].Visible);
            Assert.False(buttons["Email Templates"].Enabled);
            Assert.True(buttons["Proxy"].Enabled);
        }

        [Fact]
        public async Task BulkSendGoesOnlyToCheckedSubscribedRecipients()
        {
            // Saves the address and unsubscribe text to the user's profile so that
            // GetEmailProfileInfo loads them for the footer of each bulk mail.
            await IWelnelorAPIFactory.GetAPI().SaveEmailProfileInfo(new EmailProfile { Street = "1 Main St", City = "Springfield", State = "IL", PostalCode = "62701", UnsubscribeText = "Unsubscribe" });
            var app = StartOutlook(out var module);
            await module.GetEmailProfileInfo();
            BulkEmailInfo.SenderEmail = ServiceFixture.Email;
            // Tracking off keeps the pixel out of the body, so the body can be compared exactly
            // below.
            BulkEmailInfo.EnableTrack = false;
            BulkEmailInfo.EnableAddress = true;
            BulkEmailInfo.EnableUnsubscribe = true;
            BulkEmailInfo.AttachmentFile = string.Empty;
            // The subject comes from BulkEmailInfo.SelectedTemplate and the body from
            // BulkEmailOperations.SelectedTemplate, so both are set.
            BulkEmailInfo.SelectedTemplate = new Template { Subject = "Offer for {{name}}" };
            BulkEmailOperations.SelectedTemplate = new Template { Body = "<html><body><p>Hi {{name}} of {{company}}</p></body></html>" };
            // Three recipients: checked and subscribed, checked but unsubscribed, and unchecked;
            // only the first is expected to get a mail.
            BulkEmailOperations.ChosenEmails = new List<EmailViewModel>
            {
                new EmailViewModel { Name = "Bulk One", Email = "one@bulk.example", CompanyName = "One Co", IsChecked = true },
                new EmailViewModel { Name = "Bulk Two", Email = "two@bulk.example", CompanyName = "Two Co", IsChecked = true, IsUnsubscribed = true },
                new EmailViewModel { Name = "Bulk Three", Email = "three@bulk.example", CompanyName = "Three Co" }
            };
            // Gives the first recipient's unsubscribe link, which ends up in its footer.
            BulkEmailOperations.PersonalizedEmails = new List<Models.EmailItemModel>
            {
                new Models.EmailItemModel { Info = new Models.EmailModel { Email = "one@bulk.example", UnsubscribeLink = "http://u/one" } }
            };

            RunBulkSend(module);

            var mail = SentItems(app).Single();
            Assert.Equal("one@bulk.example", mail.To);
            Assert.Equal("Offer for Bulk One", mail.Subject);
            Assert.Equal("<html><body><p>Hi Bulk One of One Co</p><br \\>1 Main St, Springfield, IL, 62701<br \\><a href='http://u/one'>Unsubscribe</a></body></html>", mail.HTMLBody);
            Assert.Equal(ServiceFixture.Email, mail.SenderEmailAddress);
        }

        [Fact]
        public async Task TestEmailIsPersonalisedAndCarriesTheTemplateAttachments()
        {
            var app = StartOutlook(out var module);
            // Tracking, address, unsubscribe link and signature are all off, so the sent HTMLBody
            // is only the personalised template.
            BulkEmailInfo.EnableTrack = BulkEmailInfo.EnableAddress = BulkEmailInfo.EnableUnsubscribe = false;
            BulkEmailInfo.EmailSingature = null;
            string path = Path.Combine(Path.GetTempPath(), "price list.txt");
            File.WriteAllText(path, "prices");
            // The file is uploaded to the service first; the returned attachment is what the
            // template refers to.
            var uploaded = await WelnelorRequest.UploadFiles("price list.txt", $"{users}/attachments?request_id=outlook_plugin", path);

            // The test mail is expected in Sent Items once this completes, with name and company
            // filled into subject and body.
            await module.PrepareTestEmail("tom@test.example", "Tom", "Test Co", new Template
            {
                Subject = "Hello {{name}}",
                Body = "<p>{{name}} at {{company}}</p>",
                Attachments = new List<Models.Attachment> { uploaded }
            });

            var mail = SentItems(app).Single();
            Assert.Equal("tom@test.example", mail.To);
            Assert.Equal("Hello Tom", mail.Subject);
            Assert.Equal("<p>Tom at Test Co</p>", mail.HTMLBody);
            var attachment = mail.Attachments.Cast<Outlook.Attachment>().Single();
            Assert.Equal("price list.txt", attachment.FileName);
            // The attached file must be a readable local file holding the uploaded content, under
            // its original name.
            Assert.Equal("prices", File.ReadAllText(attachment.PathName));
        }

        [Fact]
        public void AnalyticsOpensTheSentMailByItsEntryId()
        {
            var app = StartOutlook(out _);
            var sent = Send(app, "bob@stone.example", "Viewed " + Guid.NewGuid().ToString("N"));
            string code = (string)sent.PropertyAccessor.GetProperty(TrackingCodeHeader);

            // ViewEmail gets the EntryID and tracking code of the sent mail; GetItemFromID finds
            // that same object in Sent Items, so the active inspector must hold it.
            using (var analytics = new EmailTrackingDetail(string.Empty))
                analytics.ViewEmail(sent.EntryID, code, 0);

            Assert.Same(sent, app.ActiveInspector().CurrentItem);
            Assert.True(WelnelorConfig.IsEmailView);
        }

        [Fact]
        public async Task ScheduledMailIsStoredWithItsWelnelorAttachment()
        {
            var app = StartOutlook(out var module);
            var mail = (Outlook.MailItem)app.CreateItem(Outlook.OlItemType.olMailItem);
            mail.To = "later@sched.example";
            mail.Subject = "Scheduled " + Guid.NewGuid().ToString("N");
            mail.HTMLBody = "<p>Later</p>";
            string path = Path.Combine(Path.GetTempPath(), "agenda.txt");
            File.WriteAllText(path, "agenda");
            // Attached through the add-in rather than mail.Attachments.Add; the scheduled record
            // must then list it, unlike the plain attachment of the next test.
            await module.AttachWelnelorFile(mail, path);

            using (var form = new ScheduleEmail())
            {
                form.UseMailItem(mail);
                // The form is shown so its controls exist and can be found and clicked.
                form.Show();
                ((System.Windows.Forms.Button)form.Controls.Find("button_monday_morning", true).Single()).PerformClick();
                var monday = DateTime.Parse(form.Controls.Find("label_sending_time", true).Single().Text);
                // The Monday button must give a Monday at 8 o'clock that is later than now and at
                // most seven days ahead.
                Assert.True(monday > DateTime.Now && monday <= DateTime.Now.AddDays(7) && monday.DayOfWeek == DayOfWeek.Monday && monday.Hour == 8, monday.ToString());
                ((System.Windows.Forms.Button)form.Controls.Find("button_tomorrow_morning", true).Single()).PerformClick();
                try
                {
                    ((System.Windows.Forms.Button)form.Controls.Find("send_email", true).Single()).PerformClick();
                }
                catch (Win32Exception)
                {
                    // The campaigns page would open in the browser; there is none here.
                }
                // The mail counts as scheduled even though opening the page afterwards failed.
                Assert.True(form.emailScheduled);
            }

            // Reads all scheduled mails of the user and picks this test's one by its unique
            // subject.
            var scheduled = Newtonsoft.Json.Linq.JArray.Parse(WelnelorRequest.PerformGetOperation($"{users}/singleemail?request_id=outlook_plugin"))
                .Single(s => (string)s["subject"] == mail.Subject);
            Assert.Equal("later@sched.example", (string)scheduled["tos"][0]);
            Assert.Equal("agenda.txt", (string)scheduled["attachments"][0]["name"]);
            // sendAfter is in Unix milliseconds; converted to local time it must be tomorrow at
            // 8:00, for example 2 days after midnight of today minus one, at 08:00.
            Assert.Equal(DateTime.Today.AddDays(1).AddHours(8), DateTimeOffset.FromUnixTimeMilliseconds((long)scheduled["sendAfter"]).LocalDateTime);
        }

        [Fact]
        public void MailWithAPlainAttachmentIsNotScheduled()
        {
            var app = StartOutlook(out _);
            var mail = (Outlook.MailItem)app.CreateItem(Outlook.OlItemType.olMailItem);
            mail.To = "later@sched.example";
            mail.Subject = "Not scheduled " + Guid.NewGuid().ToString("N");
            string path = Path.Combine(Path.GetTempPath(), "plain.txt");
            File.WriteAllText(path, "plain");
            // Added straight to the mail, not uploaded, so scheduling must refuse it.
            mail.Attachments.Add(path);

            using (var form = new ScheduleEmail())
            {
                form.UseMailItem(mail);
                form.Show();
                // The click runs while message boxes are closed as they appear; their texts come
                // back, and exactly one is expected.
                var messages = MessageBoxes.CloseWhileRunning(() =>
                    ((System.Windows.Forms.Button)form.Controls.Find("send_email", true).Single()).PerformClick());
                Assert.StartsWith("Attachment plain.txt cannot be scheduled", messages.Single());
                Assert.False(form.emailScheduled);
            }
            // The subject must not appear anywhere in the user's scheduled list, so nothing was
            // stored.
            Assert.DoesNotContain(mail.Subject, WelnelorRequest.PerformGetOperation($"{users}/singleemail?request_id=outlook_plugin"));
        }
    }
}
