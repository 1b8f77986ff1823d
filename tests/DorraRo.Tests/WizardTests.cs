using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DorraRo.Enums;
using DorraRo.Helpers;
using DorraRo.Models;
using DorraRo.Operations.Implementation;
using DorraRo.ViewModel;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace DorraRo.Tests
{
    /// <summary>
    /// The bulk email wizard below its WPF pages: the recipient picker's view model against the
    /// service stand-in, and the three pages' view models handing the recipients on to the bulk
    /// send in the Outlook stand-in.
    /// </summary>
    [Collection("service")]
    public class WizardTests
    {
        /// <summary>
        /// Fixture of the "service" collection; its Server is loaded with each new user's records.
        /// </summary>
        private readonly ServiceFixture service;

        public WizardTests(ServiceFixture service)
        {
            this.service = service;
        }

        /// <summary>
        /// Loads a new user with the given records (JSON members, quoted with ') and signs in as
        /// that user, whose lists and unsubscribes no other test sees.
        /// </summary>
        private void SignInAsNewUser(string records)
        {
            // A Guid in "N" form is 32 hex digits with no hyphens, so each call gives an address
            // that no earlier load used.
            string email = Guid.NewGuid().ToString("N") + "@wizard.example";
            // Records are written with ' for readability, and Replace turns every ' into " to make
            // valid JSON, so no value in the records can hold an apostrophe.
            service.Server.Load(("{ 'users': [ { 'name': 'Pia Wizard', 'email': '" + email + "', 'password': 'pw', " + records + " } ] }").Replace('\'', '"'));
            // The password must match the 'pw' given in the JSON above.
            ServiceFixture.SignIn(email, "pw");
        }

        /// <summary>
        /// 45 leads lead01..lead45@pick.example (a page holds 20), a lead without an address, a
        /// view of the leads matching "lead1" and two contacts.
        /// </summary>
        private void SignInAsNewPicker()
        {
            var leads = Enumerable.Range(1, 45).Select(i => $"{{ 'name': 'Lead {i:00}', 'email': 'lead{i:00}@pick.example', 'company': 'Co {i:00}' }}");
            // The view's query 'lead1' matches only lead10 to lead19, because lead01 contains
            // "lead0". The 'No Mail' lead has no address.
            SignInAsNewUser("'leads': [ " + string.Join(", ", leads) + ", { 'name': 'No Mail', 'company': 'Quiet Co' } ], "
                + "'contacts': [ { 'name': 'Dee Park', 'email': 'dee@park.example', 'company': 'Park AG' }, { 'name': 'Eve Synced', 'email': 'eve@sync.example', 'company': 'Sync', 'source': 'outlook' } ], "
                + "'views': [ { 'extId': 'teens', 'name': 'Lead 1x', 'type': 'lead', 'q': 'lead1' } ]");
        }

        [Fact]
        public void PickerListsSearchesAndFiltersByView()
        {
            SignInAsNewPicker();
            // EmailType chooses which list the fill calls fetch, and CurrentPage is set before the
            // first fill.
            var model = new ContactsListViewModel(new EventAggregator()) { CurrentPage = 1, EmailType = EmailListEnum.Leads };

            model.FillViews();
            model.FillEmails();

            Assert.Equal("Lead 1x", model.Views.Single().Name);
            // The list holds 45 entries, not 46, because the lead without an address is left out.
            Assert.Equal(45, model.EmailList.Count);
            Assert.DoesNotContain(model.EmailList, x => x.Name == "No Mail");
            // 45 entries at 20 per page, rounded up, gives 3 pages.
            Assert.Equal(3, model.TotalPages);
            Assert.Equal(Enumerable.Range(1, 20).Select(i => $"lead{i:00}@pick.example"), model.EmailListToDisplay.Select(x => x.Email));
            Assert.Equal("Co 01", model.EmailListToDisplay[0].CompanyName);

            // The search narrows the list to one lead, so the count drops to a single page.
            model.SearchQuery = "lead07";
            model.FillEmails();
            Assert.Equal("Lead 07", model.EmailListToDisplay.Single().Name);
            Assert.Equal(1, model.TotalPages);

            model.FillEmailsByextID(model.Views.Single().ExtID);
            // Range(10, 10) yields 10 to 19, the leads whose address contains "lead1".
            Assert.Equal(Enumerable.Range(10, 10).Select(i => $"lead{i}@pick.example"), model.EmailList.Select(x => x.Email));

            // After switching to contacts, the views are reloaded and none exist. Both contacts
            // are listed, including the one with source 'outlook'.
            model.EmailType = EmailListEnum.Contacts;
            model.SearchQuery = string.Empty;
            model.FillViews();
            model.FillEmails();
            Assert.Empty(model.Views);
            Assert.Equal(new[] { "Dee Park", "Eve Synced" }, model.EmailListToDisplay.Select(x => x.Name));
        }

        [Fact]
        public void PickerPagesLocallyAndShowsTheChecksOfTheWholeList()
        {
            SignInAsNewPicker();
            var model = new ContactsListViewModel(new EventAggregator()) { CurrentPage = 1, EmailType = EmailListEnum.Leads };
            model.FillEmails();
            // The index is 0-based, so entry 41 is lead42.
            model.EmailList[41].IsChecked = true;

            // Page 3 covers indexes 40 to 44, which are lead41 to lead45, five entries.
            model.CurrentPage = 3;
            model.FillEmailsByPage();

            Assert.Equal(Enumerable.Range(41, 5).Select(i => $"lead{i}@pick.example"), model.EmailListToDisplay.Select(x => x.Email));
            Assert.Equal(new[] { "lead42@pick.example" }, model.EmailListToDisplay.Where(x => x.IsChecked).Select(x => x.Email));

            // A fetch while on a later page still starts from the service's first batch
            model.SearchQuery = "lead07";
            // The fill runs while page 3 is still set, yet it still finds lead07, which lies in
            // the first batch.
            model.FillEmails();
            Assert.Equal("Lead 07", model.EmailList.Single().Name);
            model.EmailType = EmailListEnum.Contacts;
            model.SearchQuery = "dee";
            model.FillEmails();
            Assert.Equal("Dee Park", model.EmailList.Single().Name);
        }

        [Fact]
        public async Task ChosenRecipientsReachTheReviewAndOnlyCheckedSubscribedOnesAreSent()
        {
            // The returned app is used at the end to read the Sent folder.
            var app = AddinModuleTests.StartOutlook(out var module);
            SignInAsNewUser("'templates': [ { 'name': 'Welcome', 'subject': 'Hello {{name}}', 'body': '<html><body><p>Hi {{name}} of {{company}}</p></body></html>' } ]");
            // A non-empty UnsubscribeText is set so that mails with EnableUnsubscribe carry the
            // unsubscribe link.
            WelnelorConfig.EmailProfileModel = new EmailProfile { UnsubscribeText = "Unsubscribe" };
            string gone = Guid.NewGuid().ToString("N") + "@gone.example";
            // Requesting the address's own unsubscribe link makes the service mark it as
            // unsubscribed before the wizard runs.
            using (var client = new WebClient())
                client.DownloadString(WelnelorRequest.GetEmailDetailList(gone, "Gus Gone").Single().UnsubscribeLink);
            // The template page lists the .htm file as the only signature; the .txt file next to
            // it is not listed.
            Directory.CreateDirectory(WelnelorUtils.SignaturesFolder);
            string signature = Path.Combine(WelnelorUtils.SignaturesFolder, "Ann Lee.htm");
            File.WriteAllText(signature, "<p>Ann Lee, Acme</p>");
            File.WriteAllText(Path.Combine(WelnelorUtils.SignaturesFolder, "Ann Lee.txt"), "Ann Lee, Acme");
            string attachment = Path.Combine(Path.GetTempPath(), "terms.txt");
            File.WriteAllText(attachment, "terms");
            // Disposing first makes GetInstance build a new MainViewModel for this signed-in user,
            // not one from an earlier test.
            MainViewModel.GetInstance().Dispose();
            var main = MainViewModel.GetInstance();

            // The first page, once its lines are resolved
            main.SelectLeadsPageViewModel.Emails.Add(new EmailModel { Name = "Bob Stone", Email = "bob@stone.example", CompanyName = "Stone Ltd" });
            main.SelectLeadsPageViewModel.Emails.Add(new EmailModel { Name = "Cid Moss", Email = "cid@moss.example", CompanyName = "Moss Inc" });
            main.SelectLeadsPageViewModel.Emails.Add(new EmailModel { Name = "Gus Gone", Email = gone, CompanyName = "Gone Co", IsUnsubscribed = true });
            main.SelectLeadsPageViewModel.Emails.Add(new EmailModel { Name = "Dee Park", Email = "dee@park.example", CompanyName = "Park AG" });
            // Hands all four lines, in order and including the unsubscribed one, to the template
            // page.
            main.SelectLeadsPageViewModel.SendEmails();

            // The template page, as its Next does
            var template = main.SelectTemplateViewModel;
            Assert.Equal(new[] { "bob@stone.example", "cid@moss.example", gone, "dee@park.example" }, template.ChosenEmails.Select(x => x.Email));
            Assert.Equal(ServiceFixture.Email, template.SenderEmail.Email);
            Assert.Equal(signature, template.Signatures.Single().FullName);
            // The lines that follow do what the template page's Next does: they choose the
            // template, signature, flags and attachment and then build the previews.
            await template.FillTemplate();
            var welcome = template.Templates.Single();
            BulkEmailOperations.SelectedTemplate = welcome;
            BulkEmailInfo.SelectedTemplate = new Template { Subject = welcome.Subject, Body = welcome.Body };
            BulkEmailInfo.EmailSingature = template.Signatures.Single();
            BulkEmailInfo.EnableTrack = BulkEmailInfo.EnableAddress = false;
            BulkEmailInfo.EnableUnsubscribe = true;
            template.TrackAttachmentsViewModel.AttachmentsNames.Add(new AttachFile { Name = "terms.txt", Path = attachment });
            // Recipients are joined as "Name<email>" with no separator, and the service answers
            // with each one's unsubscribe state and link.
            var details = WelnelorRequest.GetEmailDetailList(string.Concat(template.ChosenEmails.Select(x => x.Name + "<" + x.Email + ">")), string.Empty);
            template.SendList(details.Select(x => new EmailItemModel
            {
                Body = "Preview for " + x.Name,
                Info = new EmailModel { Email = x.Email, Name = x.Name, IsUnsubscribed = x.IsUnsubscribed, UnsubscribeLink = x.UnsubscribeLink }
            }).ToList());

            // The review page: the unsubscribed recipient is counted apart and left unchecked
            var review = main.BulkEmailReviewSubmitViewModel;
            // Of the four recipients, one is unsubscribed and three are valid to send.
            Assert.Equal(1, review.TotalUnsubscribedEmailsCount);
            Assert.Equal(3, review.ValidToSendEmailsCount);
            Assert.Equal(new[] { gone }, review.NamesAndEmails.Where(x => !x.IsChecked).Select(x => x.Email));
            Assert.Equal("Moss Inc", review.NamesAndEmails.Single(x => x.Name == "Cid Moss").CompanyName);
            // Unchecking Dee leaves only Bob and Cid checked and subscribed.
            review.NamesAndEmails.Single(x => x.Email == "dee@park.example").IsChecked = false;
            try
            {
                review.SendEmails();
                // The callback clears the signature the way the closing wizard does.
                AddinModuleTests.RunBulkSend(module, () => BulkEmailInfo.EmailSingature = null);
            }
            finally
            {
                // The wizard closes as the send starts and clears the signature; the other bulk
                // sends of the tests choose none.
                BulkEmailInfo.EmailSingature = null;
            }

            var sent = app.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail).Items.Cast<Outlook.MailItem>().ToList();
            // Only the checked, subscribed recipients were sent, in the order they were chosen.
            Assert.Equal(new[] { "bob@stone.example", "cid@moss.example" }, sent.Select(x => x.To));
            var mail = sent[1];
            // {{name}} in the subject is filled with the recipient's name.
            Assert.Equal("Hello Cid Moss", mail.Subject);
            // The signature's HTML follows the filled template body.
            Assert.Contains("<p>Hi Cid Moss of Moss Inc</p><p>Ann Lee, Acme</p>", mail.HTMLBody);
            Assert.Contains("<a href='" + details.Single(x => x.Email == "cid@moss.example").UnsubscribeLink + "'>", mail.HTMLBody);
            // The sender is the signed-in user, whose address the template page showed.
            Assert.Equal(ServiceFixture.Email, BulkEmailInfo.SenderEmail);
            Assert.Equal("terms.txt", mail.Attachments.Cast<Outlook.Attachment>().Single().FileName);
        }
    }
}
