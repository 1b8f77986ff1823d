using System;
using System.Configuration;
using CrmService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorraRo.Tests
{
    /// <summary>
    /// The service stand-in, started in-process at the address the test config gives ServiceUrl,
    /// with one signed-in user and the CRM records the tests read. Every test class belongs to
    /// its collection, so it is set up before any test runs.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public const string Email = "ann@acme.example";
        public const string Password = "secret";

        public ServiceFixture()
        {
            // Mono's settings provider reads the config of the entry program, here the test host;
            // this takes ServiceUrl from the tests' own config.
            var settings = (ClientSettingsSection)ConfigurationManager.GetSection("applicationSettings/DorraRo.Properties.Settings");
            Properties.Settings.Default["ServiceUrl"] = settings.Settings.Get("ServiceUrl").Value.ValueXml.InnerText;
            Server = new CrmServer(WelnelorConfig.ServiceUrl + "/", "2.5.0.0");
            Server.Start();
            Server.Load(@"{ 'users': [
                { 'name': 'Ann Lee', 'email': 'ann@acme.example', 'password': 'secret',
                  'leads': [ { 'name': 'Bob Stone', 'email': 'bob@stone.example', 'company': 'Stone Ltd' },
                             { 'name': 'Cid Moss', 'email': 'cid@moss.example', 'company': 'Moss Inc' },
                             { 'name': 'No Mail', 'company': 'Quiet Co' } ],
                  'contacts': [ { 'name': 'Dee Park', 'email': 'dee@park.example', 'company': 'Park AG' },
                                { 'name': 'Eve Synced', 'email': 'eve@sync.example', 'company': 'Sync', 'source': 'outlook' } ],
                  'accounts': [ { 'name': 'Stone Ltd', 'address': '1 Quarry Rd' } ],
                  'opportunities': [ { 'name': 'Stone deal', 'stageName': 'Proposal', 'userEmail': 'bob@stone.example', 'userName': 'Bob Stone' } ],
                  'views': [ { 'extId': 'v1', 'name': 'Moss leads', 'type': 'lead', 'q': 'moss' } ],
                  'templates': [ { 'name': 'Welcome', 'subject': 'Hello {{name}}', 'body': '<html><body><p>Hi {{name}} of {{company}}</p></body></html>' } ] },
                { 'name': 'Old Pass', 'email': 'old@acme.example', 'password': 'x', 'subStatus': 'EXPIRED' },
                { 'name': 'Locked Out', 'email': 'locked@acme.example', 'password': 'x', 'subStatus': 'LOCKED' } ] }".Replace('\'', '"'));
            SignIn(Email, Password);
            // The tests run no WinForms message loop, so the forms they create must not make
            // their thread's awaits wait for one.
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        public CrmServer Server { get; }

        /// <summary>Signs in as the sign-in form does.</summary>
        public static UserProfile SignIn(string email, string password)
        {
            Assert.True(WelnelorRequest.IsLoginSucess(email, password, out var profile));
            WelnelorConfig.Userid = profile.Id;
            WelnelorConfig.Token = profile.Token;
            WelnelorConfig.UserName = profile.Username;
            return profile;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
