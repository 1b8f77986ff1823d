/*
 * Exercises both REST clients against the CrmServer that the fixture starts and seeds: the static
 * WelnelorRequest methods and the async API from IWelnelorAPIFactory.GetAPI(). Records persist on
 * that server for the whole run, so each test uses its own addresses, subjects or tracking tokens
 * to find only its own data. The async API returns a response whose IsSuccess and Errors give the
 * outcome and whose Result() is awaited again for the data, so most calls take two awaits. URLs
 * are built from ServiceUrl and the signed-in user id, which the constructor resets to the default
 * user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DorraRo.Helpers;
using DorraRo.WelnelorCore.Web.Implementations.WelnelorAPI;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DorraRo.Tests
{
    /// <summary>
    /// Every call of the two REST clients against the service stand-in, as the add-in makes it.
    /// </summary>
    [Collection("service")]
    public class ServiceTests
    {
        /// <summary>
        /// Used to read the reset codes the server issues.
        /// </summary>
        private readonly ServiceFixture service;
        /// <summary>
        /// Read at construction; the fixture has set ServiceUrl before any test class is built.
        /// </summary>
        private readonly string url = WelnelorConfig.ServiceUrl;

        public ServiceTests(ServiceFixture service)
        {
            this.service = service;
            ServiceFixture.SignIn(ServiceFixture.Email, ServiceFixture.Password);
        }

        [Fact]
        public async Task SignUpThenSignInWithTheRightPasswordOnly()
        {
            // The address is new to this test because users registered on the server stay for the
            // whole run.
            Assert.True(WelnelorRequest.RegisterNewUser("Kim Day", "kim@day.example", "pw1", out var created));
            Assert.Equal("kim@day.example", created.Username);

            Assert.True(WelnelorRequest.IsLoginSucess("kim@day.example", "pw1", out var profile));
            Assert.Equal(created.Id, profile.Id);
            Assert.False(string.IsNullOrEmpty(profile.Token));
            Assert.False(WelnelorRequest.IsLoginSucess("kim@day.example", "wrong", out _));
            // Registering an address that already exists is refused.
            Assert.False(WelnelorRequest.RegisterNewUser("Kim Again", "kim@day.example", "pw2", out _));

            // The same sign-in through the async client must yield the same user id.
            var api = await IWelnelorAPIFactory.GetAPI().Login("kim@day.example", "pw1");
            Assert.Equal(created.Id, (await api.Result()).Id);
            // A wrong password comes back as IsSuccess false, not as an exception.
            Assert.False((await IWelnelorAPIFactory.GetAPI().Login("kim@day.example", "wrong")).IsSuccess);
        }

        [Fact]
        public async Task ResetCodeChangesThePasswordAndAWrongCodeIsRefused()
        {
            Assert.True(WelnelorRequest.RegisterNewUser("Lou Reset", "lou@reset.example", "old", out _));
            // An unknown address gets no reset code.
            Assert.False(WelnelorRequest.GenerateNewCode("nobody@reset.example"));

            Assert.True(WelnelorRequest.GenerateNewCode("lou@reset.example"));
            // The test reads the issued code straight from the server; appending a digit below
            // gives a code that cannot match.
            string code = service.Server.ResetCodeFor("lou@reset.example");
            Assert.False(WelnelorRequest.VerifyUserCode("lou@reset.example", code + "9", "new", out _));
            Assert.True(WelnelorRequest.VerifyUserCode("lou@reset.example", code, "new", out var profile));
            Assert.Equal("success", profile.Status);
            // Only after the right code does the new password sign in.
            Assert.True(WelnelorRequest.IsLoginSucess("lou@reset.example", "new", out _));

            var api = IWelnelorAPIFactory.GetAPI();
            // A second code is generated and read again, because the first has been used.
            Assert.True((await api.TryToGenerateCodeForResettingPass("lou@reset.example")).IsSuccess);
            code = service.Server.ResetCodeFor("lou@reset.example");
            Assert.False((await api.VerifyUserCode("lou@reset.example", "newer", code + "9")).IsSuccess);
            Assert.True((await api.VerifyUserCode("lou@reset.example", "newer", code)).IsSuccess);
        }

        [Fact]
        public async Task AccountStatusTellsAnExpiredFromALockedPassword()
        {
            // The default user has no subStatus, so the status is fine and the message is empty.
            Assert.True(WelnelorRequest.GetAccountStatus(out var message));
            Assert.Equal(string.Empty, message);
            Assert.True((await IWelnelorAPIFactory.GetAPI().GetAccountStatus()).IsSuccess);

            // The seeded users with subStatus EXPIRED and LOCKED. The two clients word the message
            // differently: the static one adds ",reset your password" and keeps LOCKED in
            // capitals.
            ServiceFixture.SignIn("old@acme.example", "x");
            Assert.False(WelnelorRequest.GetAccountStatus(out message));
            Assert.Equal("Your password has expired,reset your password", message);
            Assert.Equal("Your password has expired", (await IWelnelorAPIFactory.GetAPI().GetAccountStatus()).Errors.Single());

            ServiceFixture.SignIn("locked@acme.example", "x");
            Assert.False(WelnelorRequest.GetAccountStatus(out message));
            Assert.Equal("Your password has LOCKED,reset your password", message);
            Assert.Equal("Your password has locked", (await IWelnelorAPIFactory.GetAPI().GetAccountStatus()).Errors.Single());
        }

        [Fact]
        public async Task TemplatesAreListedCreatedUpdatedAndDeleted()
        {
            var api = IWelnelorAPIFactory.GetAPI();
            // The seeded template is picked out by its subject.
            Assert.Equal("Welcome", WelnelorRequest.GetTemplates().Single(t => t.Subject == "Hello {{name}}").Name);

            var created = await (await api.CreateTemplate(new Template { Name = "Offer", Subject = "Our offer", Body = "<p>Offer</p>" })).Result();
            // The server assigns the id; it is reused for update and delete.
            Assert.True(created.Id > 0);
            var updated = await (await api.UpdateTemplate(new Template { Id = created.Id, Name = "Offer 2", Subject = "Our offer", Body = "<p>Offer 2</p>" })).Result();
            Assert.Equal("Offer 2", updated.Name);
            Assert.Contains((await (await api.GetWelnelorTemplate()).Result()), t => t.Id == created.Id && t.Body == "<p>Offer 2</p>");

            Assert.True((await api.DeleteTemplate(new Template { Id = created.Id })).IsSuccess);
            Assert.DoesNotContain(WelnelorRequest.GetTemplates(), t => t.Id == created.Id);
            // Deleting the same id a second time fails because it is gone.
            Assert.False((await api.DeleteTemplate(new Template { Id = created.Id })).IsSuccess);
        }

        [Fact]
        public async Task TrackedMailIsCountedWhenItsImageIsFetched()
        {
            // The token also goes into the subject, so a search with q set to it finds only this
            // mail. The fixed sent date is checked again after the open.
            string code = WelnelorRequest.GetTrackingToken();
            string subject = "Tracked " + code;
            WelnelorRequest.UpdateEmailInfo(new EmailInfo { Subject = subject, Recipients = "zed@zed.example", ClientExtId = "EID-" + code, Sender = ServiceFixture.Email, SentDate = "1700000000000" }, code);
            // A mail sent later and opened earlier
            string newer = WelnelorRequest.GetTrackingToken();
            // This mail is sent later but opened before the first one, so the first mail must
            // still lead the notification list once it is opened.
            WelnelorRequest.UpdateEmailInfo(new EmailInfo { Subject = "Newer " + newer, Recipients = "zed@zed.example", SentDate = DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString() }, newer);
            using (var client = new WebClient())
                client.DownloadData(new TrackingLinkBuilder().AddToken(newer).Build(WelnelorRequest.GetTrackingBaseUrl()));

            // Before any open: one match, one page of size 6, counter 0, and the countergt=0
            // filter returns nothing.
            var tracked = WelnelorRequest.GetItemPerPage($"{url}/users/{WelnelorConfig.Userid}/emailtracking?size=6&page=0&request_id=outlook_plugin&q=" + code, out var pages, out var count);
            Assert.Equal(1, count);
            Assert.Equal(1, pages);
            Assert.Equal(0, tracked.Single().Counter);
            Assert.Empty(WelnelorRequest.GetItemPerPage($"{url}/users/{WelnelorConfig.Userid}/emailtracking?countergt=0&size=6&page=0&request_id=outlook_plugin&q=" + code, out _, out _));

            // The tracking image URL for the token, built from the service's tracking base URL.
            string image = new TrackingLinkBuilder().AddToken(code).Build(WelnelorRequest.GetTrackingBaseUrl());
            // Downloading the image is what records the open; only the first byte of the body is
            // asserted.
            using (var client = new WebClient())
                Assert.Equal(0x89, client.DownloadData(image)[0]);

            // After one fetch the counter is 1 with one log entry, so countergt=1 finds nothing,
            // and the sent date comes back as the number it was stored as.
            var opened = WelnelorRequest.GetItemPerPage($"{url}/users/{WelnelorConfig.Userid}/emailtracking?countergt=0&size=6&page=0&request_id=outlook_plugin&q=" + code, out _, out _).Single();
            Assert.Equal(1, opened.Counter);
            Assert.Single(opened.Log);
            Assert.Equal(1700000000000, opened.SentDate);
            Assert.Empty(WelnelorRequest.GetItemPerPage($"{url}/users/{WelnelorConfig.Userid}/emailtracking?countergt=1&size=6&page=0&request_id=outlook_plugin&q=" + code, out _, out _));
            Assert.Contains(WelnelorRequest.GetAllEmailTrackingStatusbyAccount(), t => t.ClientExtId == "EID-" + code);
            // Statistics are by recipient; at least 1 because the second mail here went to the
            // same recipient.
            var stat = WelnelorRequest.GetTrackingStatistics($"{url}/users/{WelnelorConfig.Userid}/emailTrackingStats?email=zed@zed.example&request_id=outlook_plugin");
            Assert.True(stat.tracked >= 1 && stat.opened >= 1);
            var notifications = await (await IWelnelorAPIFactory.GetAPI().GetTrackingItems(6, 0)).Result();
            Assert.Equal(code, notifications.TrackingDetails.First().Code);

            // Deleting by token removes the mail, so the search afterwards is empty.
            WelnelorRequest.DeleteItem($"{url}/users/{WelnelorConfig.Userid}/emailtracking/{code}?request_id=outlook_plugin");
            Assert.Empty(WelnelorRequest.GetItemPerPage($"{url}/users/{WelnelorConfig.Userid}/emailtracking?size=6&page=0&request_id=outlook_plugin&q=" + code, out _, out _));
        }

        [Fact]
        public void TrackingListIsPagedWithItsTotals()
        {
            // Three mails share a subject and recipient, each with its own token.
            for (int i = 0; i < 3; i++)
                WelnelorRequest.UpdateEmailInfo(new EmailInfo { Subject = "Paged mail", Recipients = "p@paged.example", SentDate = "1700000000000" }, WelnelorRequest.GetTrackingToken());

            // Pages are counted from 0: with 3 matches and size 2 there are 2 pages, and page 1
            // holds the single remaining mail.
            var last = WelnelorRequest.GetItemPerPage($"{url}/users/{WelnelorConfig.Userid}/emailtracking?size=2&page=1&request_id=outlook_plugin&q=paged", out var pages, out var count);

            Assert.Equal(3, count);
            Assert.Equal(2, pages);
            Assert.Single(last);
        }

        [Fact]
        public async Task RecipientComesBackUnsubscribedOnceItsLinkIsOpened()
        {
            // Recipients are given as name followed by address in angle brackets, run together;
            // each yields its name and address, in order.
            var details = WelnelorRequest.GetEmailDetailList("Fay One<fay@one.example>Gus Two<gus@two.example>", string.Empty);
            Assert.Equal(new[] { "fay@one.example", "gus@two.example" }, details.Select(d => d.Email));
            Assert.Equal("Fay One", details[0].Name);
            Assert.All(details, d => Assert.False(d.IsUnsubscribed));
            // The link from the helper must be the same one the detail list carries.
            string link = UnsubscribeHelper.GetUnsubscribeLinkByAddress("gus@two.example");
            Assert.Equal(details[1].UnsubscribeLink, link);

            // Fetching the link unsubscribes that recipient.
            using (var client = new WebClient())
                client.DownloadString(link);

            // The async client takes a different form: each recipient in angle brackets, with name
            // and address separated by a space.
            var api = await (await IWelnelorAPIFactory.GetAPI().GetEmailDetailInfo("<Fay One fay@one.example><Gus Two gus@two.example>")).Result();
            Assert.False(api.Single(d => d.Email == "fay@one.example").IsUnsubscribed);
            Assert.True(api.Single(d => d.Email == "gus@two.example").IsUnsubscribed);
            // Single holds only while no other test in the run unsubscribes an address.
            var unsubscribed = await (await IWelnelorAPIFactory.GetAPI().GetUnsubscribeList()).Result();
            Assert.Equal("gus@two.example", unsubscribed.Single().Email);
        }

        [Fact]
        public void RecordListsArePagedSearchedAndFiltered()
        {
            string users = $"{url}/users/{WelnelorConfig.Userid}";
            // Page size 2 returns 2 items, and pages is the ceiling of count / 2, written (count +
            // 1) / 2. With count 4 (three seeded leads plus one created elsewhere) it gives 2.
            var leads = WelnelorRequest.GetObjectList<LeadRequest>($"{users}/leads?size=2&page=0&request_id=outlook_plugin", out var pages, out var count);
            Assert.Equal(2, leads.Count);
            Assert.True(count >= 3);
            Assert.Equal((count + 1) / 2, pages);
            // emailOnly=true drops the seeded lead that has no address.
            Assert.DoesNotContain(WelnelorRequest.GetObjectList<LeadRequest>($"{users}/leads?size=99&page=0&request_id=outlook_plugin&emailOnly=true", out _, out _), l => l.name == "No Mail");
            Assert.Equal("Cid Moss", WelnelorRequest.GetObjectList<LeadRequest>($"{users}/leads?size=10&page=0&q=moss&request_id=outlook_plugin", out _, out _).Single().name);

            // crmOnly=true leaves out the seeded contact whose source is outlook.
            var contacts = WelnelorRequest.GetObjectList<ContactRequest>($"{users}/contacts?size=10&page=0&request_id=outlook_plugin&crmOnly=true");
            Assert.Contains(contacts, c => c.name == "Dee Park");
            Assert.DoesNotContain(contacts, c => c.name == "Eve Synced");
            Assert.Equal("1 Quarry Rd", WelnelorRequest.GetObjectList<NewAccountObject>($"{users}/accounts?size=10&page=0&q=stone&request_id=outlook_plugin", out _, out _).Single().Address);
            // Opportunities are matched by their userEmail and read as LeadRequest.
            Assert.Equal("Stone deal", WelnelorRequest.GetObjectList<LeadRequest>($"{users}/opportunities?size=10&page=0&q=bob@stone.example&request_id=outlook_plugin", out _, out _).Single().name);

            // A view is found by type, then its records are fetched by its extId; its query
            // matches a single seeded lead.
            var view = WelnelorRequest.GetContactOrLeadView($"{users}/views/lead?emailOnly=true&request_id=outlook_plugin").Single();
            Assert.Equal("Moss leads", view.name);
            Assert.Equal("cid@moss.example", WelnelorRequest.GetObjectList<LeadRequest>($"{users}/views/lead/{view.extId}?emailOnly=true&request_id=outlook_plugin").Single().email);
        }

        [Fact]
        public async Task LeadAndContactAreFoundByAddressThroughTheirLinks()
        {
            Assert.Equal("Dee Park", WelnelorRequest.GetContacts("dee@park.example").name);
            var lead = WelnelorRequest.GetLeads("bob@stone.example");
            Assert.Equal("Stone Ltd", lead.company);
            // A lookup with no match returns null rather than throwing.
            Assert.Null(WelnelorRequest.GetLeads("nobody@none.example"));
            // The href of the lead's first link is the URL the detail call takes.
            var leadLink = WelnelorRequest.GetObjectList<LeadRequest>($"{url}/users/{WelnelorConfig.Userid}/leads?q=bob@stone.example&size=1&request_id=outlook_plugin").Single().links[0].href;
            Assert.Equal(lead.id, WelnelorRequest.GetLeadDetailInfo(leadLink).id);

            var api = IWelnelorAPIFactory.GetAPI();
            Assert.Equal("Dee Park", (await (await api.GetWelnelorContact("dee@park.example")).Result()).name);
            Assert.Equal("Bob Stone", (await (await api.GetWelnelorLead("bob@stone.example")).Result()).name);
            // A miss through the async client is IsSuccess false.
            Assert.False((await api.GetWelnelorLead("nobody@none.example")).IsSuccess);

            // Names resolve for both a lead and a contact address, and an unknown address gives an
            // empty string.
            Assert.Equal("Bob Stone", WelnelorRequest.ResolvedName("bob@stone.example"));
            Assert.Equal("Dee Park", await WelnelorRequest.ResolvName("dee@park.example"));
            Assert.Equal("Dee Park", await (await api.ResolveNameByEmail("dee@park.example")).Result());
            Assert.Equal(string.Empty, WelnelorRequest.ResolvedName("nobody@none.example"));
        }

        [Fact]
        public async Task TaskIsLoggedToItsRecordAndARefusalKeepsItsReason()
        {
            var lead = WelnelorRequest.GetObjectList<LeadRequest>($"{url}/users/{WelnelorConfig.Userid}/leads?q=cid@moss.example&size=1&request_id=outlook_plugin").Single();
            // The task is tied to the lead through LeadId; on success the message is empty.
            var task = WelnelorRequest.CreateTask(new NewTaskObject { Subject = "Email: Hi", Description = "Body", ActivityDate = "2026-12-14T10:00:00+00:00", LeadId = lead.id.ToString() }, out var message);
            Assert.Equal("Email: Hi", task.Subject);
            Assert.Equal(string.Empty, message);
            // With no record id the task is refused and null is returned.
            Assert.Null(WelnelorRequest.CreateTask(new NewTaskObject { Subject = "Nobody's" }, out _));

            var api = IWelnelorAPIFactory.GetAPI();
            Assert.Equal("Call", (await (await api.CreateTask(new NewTaskObject { Subject = "Call", LeadId = lead.id.ToString() })).Result()).Subject);
            // An unknown lead id is refused with a non-empty error.
            var refused = await api.CreateTask(new NewTaskObject { Subject = "Call", LeadId = "999" });
            Assert.False(refused.IsSuccess);
            Assert.False(string.IsNullOrEmpty(refused.Errors.Single()));

            // The lead's tasks come back as raw JSON in the order they were created;
            // GetWelnelorTaskStatus returns the same text.
            string tasks = WelnelorRequest.PerformGetOperation($"{url}/users/{WelnelorConfig.Userid}/leads/{lead.id}/tasks?request_id=outlook_plugin");
            Assert.Equal(new[] { "Email: Hi", "Call" }, JArray.Parse(tasks).Select(t => (string)t["subject"]));
            Assert.Equal(tasks, WelnelorRequest.GetWelnelorTaskStatus($"{url}/users/{WelnelorConfig.Userid}/leads/{lead.id}/tasks?request_id=outlook_plugin"));

            Assert.Equal("Meeting", WelnelorRequest.CreateEventItem(new NewEventObject { Subject = "Meeting" }, out message).Subject);
            // An event without a subject is refused, with null and a non-empty message.
            Assert.Null(WelnelorRequest.CreateEventItem(new NewEventObject(), out message));
            Assert.False(string.IsNullOrEmpty(message));
        }

        [Fact]
        public async Task LeadAndContactAreCreatedOnceAndARefusalKeepsItsReason()
        {
            var api = IWelnelorAPIFactory.GetAPI();
            Assert.True((await api.CreateLead(new NewLeadObject { name = "Hal New", email = "hal@new.example", company = "New Co" })).IsSuccess);
            Assert.Equal("Hal New", WelnelorRequest.GetLeads("hal@new.example").name);
            // A second lead with the same address is refused.
            var twice = await api.CreateLead(new NewLeadObject { name = "Hal New", email = "hal@new.example" });
            Assert.False(twice.IsSuccess);
            Assert.False(string.IsNullOrEmpty(twice.Errors.Single()));

            Assert.True((await api.CreateContact(new NewContactObject { name = "Ida New", email = "ida@new.example" })).IsSuccess);
            Assert.Equal("Ida New", WelnelorRequest.GetContacts("ida@new.example").name);
            // A contact without an address is refused with this exact error text.
            Assert.Equal("Email is required", (await api.CreateContact(new NewContactObject { name = "No Address" })).Errors.Single());
        }

        [Fact]
        public async Task EmailProfileIsSavedAndReadBack()
        {
            var api = IWelnelorAPIFactory.GetAPI();
            // Read, change two fields and save, then read again to see that they round-trip.
            var profile = await (await api.GetEmailProfileInfo()).Result();

            profile.Street = "1 Main St";
            profile.UnsubscribeText = "Stop these mails";
            await api.SaveEmailProfileInfo(profile);

            var saved = await (await api.GetEmailProfileInfo()).Result();
            Assert.Equal("1 Main St", saved.Street);
            Assert.Equal("Stop these mails", saved.UnsubscribeText);
            Assert.True((await (await api.GetCapabilities()).Result()).accounts.outlook);
            Assert.True((await api.StartSync()).IsSuccess);
        }

        [Fact]
        public async Task UploadedFileIsScheduledWithAMailAndDownloadedAgain()
        {
            string path = Path.Combine(Path.GetTempPath(), "offer.txt");
            File.WriteAllText(path, "the offer");
            // The upload returns an attachment whose key addresses the file in the download URL.
            var uploaded = await WelnelorRequest.UploadFiles("offer.txt", $"{url}/users/{WelnelorConfig.Userid}/attachments?request_id=outlook_plugin", path);
            Assert.Equal("offer.txt", uploaded.name);

            var file = await WelnelorRequest.FileDownload($"{url}/users/{WelnelorConfig.Userid}/attachments/{uploaded.key}?request_id=outlook_plugin", uploaded.name);
            // The download carries the content as base64, decoded here as UTF-8.
            Assert.Equal("the offer", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(file.Base64Content)));

            string send = $"{url}/users/{WelnelorConfig.Userid}/singleemail/send?request_id=outlook_plugin";
            // sendAfter is in epoch milliseconds; the uploaded attachment goes with the mail.
            var mail = new Models.ScheduleEmailModel { tos = new List<string> { "jo@later.example" }, subject = "Later", content = "<p>Later</p>", sendAfter = 1900000000000, attachments = new List<Models.Attachment> { uploaded } };
            // A non-empty return means the mail was scheduled, and it then shows in the
            // single-mail list.
            Assert.False(string.IsNullOrEmpty(WelnelorRequest.ScheduleEmail(send, mail, out var message)));
            Assert.Contains("jo@later.example", WelnelorRequest.PerformGetOperation($"{url}/users/{WelnelorConfig.Userid}/singleemail?request_id=outlook_plugin"));

            // An attachment key the server does not know makes scheduling fail with null and a
            // message.
            mail.attachments = new List<Models.Attachment> { new Models.Attachment { key = "unknown", name = "x.txt" } };
            Assert.Null(WelnelorRequest.ScheduleEmail(send, mail, out message));
            Assert.False(string.IsNullOrEmpty(message));
        }

        [Fact]
        public async Task UpdateCheckAsksTheServiceForTheCurrentVersion()
        {
            // The fixture started the server with this version string.
            Assert.Equal("2.5.0.0", await WelnelorRequest.GetActualPlaginVersionAsync());
        }
    }
}
