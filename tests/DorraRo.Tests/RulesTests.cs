/*
 * Checks helpers that need no HTTP call: splitting a bulk recipient line, filling URL patterns
 * from a DataContext and the signed-in user id, replacing template placeholders, and saving and
 * restoring sign-in data. Several tests set WelnelorConfig's static fields directly. The class
 * therefore sits in the service collection, whose tests the assembly attribute runs one at a time.
 */
using System.Collections.Generic;
using System.IO;
using DorraRo.Helpers;
using DorraRo.Utils;
using DorraRo.WelnelorCore;
using DorraRo.WelnelorCore.Web;
using DorraRo.WelnelorCore.Web.Constants;
using System.Text.RegularExpressions;
using Xunit;

namespace DorraRo.Tests
{
    [Collection("service")]
    public class RulesTests
    {
        [Fact]
        public void BulkRecipientLineGivesAddressAndCompany()
        {
            // Fields are tab-separated: name, address, company; the double space in the company
            // comes back as a single space.
            var line = "John Doe\tjohn@acme.example\tAcme  Corp";

            // The second argument is the line number, which the result echoes back.
            var parsed = UnsubscribeHelper.GetCompanyNameAndEmail(line, 3);

            Assert.False(parsed.IsError);
            Assert.Equal("john@acme.example", parsed.Email);
            Assert.Equal("Acme Corp", parsed.CompanyName);
            Assert.Equal(3, parsed.LineNumber);
            // GetRequestData joins the name and address fields with one space and leaves out the
            // company.
            Assert.Equal("John Doe john@acme.example", UnsubscribeHelper.GetRequestData(line));
        }

        [Fact]
        public void LineWithoutAddressIsAnErrorLine()
        {
            // With no field holding an address the line is an error, and GetRequestData gives an
            // empty string for it.
            var parsed = UnsubscribeHelper.GetCompanyNameAndEmail("John Doe\tAcme", 1);

            Assert.True(parsed.IsError);
            Assert.Equal(string.Empty, UnsubscribeHelper.GetRequestData("John Doe\tAcme"));
        }

        [Fact]
        public void UrlPatternIsFilledFromTheContextAndTheSignedInUser()
        {
            // The patterns take the user id from WelnelorConfig.Userid, so it is set before
            // Replace.
            WelnelorConfig.Userid = "42";

            var update = UrlPatterns.UPDATE_OR_DELETE_TEMPLATE_URL_PATTERN.Replace(new DataContext { TemlateId = "7" }, RegexOptions.IgnoreCase);
            // DataContext.Empty fills a pattern that needs no template id.
            var list = UrlPatterns.TEMPLATE_URL_PATTERN.Replace(DataContext.Empty, RegexOptions.IgnoreCase);

            Assert.EndsWith("/users/42/emailtemplates/7?request_id=outlook_plugin", update);
            Assert.EndsWith("/users/42/emailtemplates?request_id=outlook_plugin", list);
        }

        [Fact]
        public void TemplateIsPersonalisedForOneRecipient()
        {
            var body = "Hi {{Name}} of {{company}},<p>{{unsubscribe link}}</p>{{address}} {{signature}}";

            // Placeholders match regardless of case ({{Name}} and {{name}} are both filled), and
            // {{signature}} is left as it stands.
            var personal = WelnelorUtils.ReplacePlaceHolder(body, "Ann", false, "Acme", "<a href='u'>Stop</a>", "1 Main St");

            Assert.Equal("Hi Ann of Acme,<p><a href='u'>Stop</a></p>1 Main St {{signature}}", personal);
            Assert.Equal("Dear Ann", WelnelorUtils.ReplacePlaceHolder("Dear {{name}}", "Ann"));
        }

        [Fact]
        public void SavedSignInIsRestored()
        {
            AuthConfiguration.Save(AuthConfiguration.userInfo(new UserProfile { Id = "u1", Token = "t1", Username = "ann@acme.example", Name = "Ann" }));
            // Clearing the in-memory fields makes IsUserAuthenticated read the user back from what
            // Save stored.
            WelnelorConfig.Token = WelnelorConfig.Userid = WelnelorConfig.ProfileName = null;

            Assert.True(Auth.IsUserAuthenticated());
            Assert.Equal("u1", WelnelorConfig.Userid);
            Assert.Equal("ann@acme.example", WelnelorConfig.UserName);
            Assert.Equal("Ann", WelnelorConfig.ProfileName);

            // After Logout the saved sign-in no longer counts; the next test class signs in again
            // in its constructor.
            Auth.Logout();
            Assert.False(Auth.IsUserAuthenticated());
        }
    }
}
