using System;
using System.Net;
using System.Threading.Tasks;
using DorraRo.ViewModel.EmailTemplates;
using Newtonsoft.Json;
using Xunit;

namespace DorraRo.Tests
{
    /// <summary>
    /// What the WPF windows rest on, below the windows themselves (WPF does not run under Mono):
    /// the templates window's list and the proxy the proxy window saves.
    /// </summary>
    [Collection("service")]
    public class WindowsTests
    {
        public WindowsTests(ServiceFixture service)
        {
            ServiceFixture.SignIn(ServiceFixture.Email, ServiceFixture.Password);
        }

        [Fact]
        public async Task TemplatesWindowListsTheUsersTemplates()
        {
            var model = new EmailTemplatesWindowViewModel();

            await model.FillTemplates();

            Assert.Contains(model.Templates, t => t.Name == "Welcome" && t.Subject == "Hello {{name}}");
        }

        [Fact]
        public async Task FailedTemplateRequestThrowsAndKeepsTheList()
        {
            var model = new EmailTemplatesWindowViewModel();
            await model.FillTemplates();
            var templates = model.Templates;

            WelnelorConfig.Userid = "999999";
            await Assert.ThrowsAsync<InvalidOperationException>(model.FillTemplates);

            Assert.Same(templates, model.Templates);
        }

        /// <summary>
        /// Mono reads a config file once per application domain, so the start after the save runs
        /// in a new one, as the next start of Outlook would.
        /// </summary>
        [Fact]
        public void SavedProxyIsAppliedAtTheNextStart()
        {
            WelnelorUtils.AddUpdateAppSettings("ProxySetting", JsonConvert.SerializeObject(
                new ProxyInfo { ProxyServer = "proxy.example", PrortNumber = "8080", UserName = "pat", Password = "pw" }));
            var domain = AppDomain.CreateDomain("next start", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var start = (NextStart)domain.CreateInstanceAndUnwrap(typeof(NextStart).Assembly.FullName, typeof(NextStart).FullName);

                Assert.Equal("proxy.example 8080 | http://proxy.example:8080/ pat pw", start.Proxy());
            }
            finally
            {
                AppDomain.Unload(domain);
                WelnelorUtils.AddUpdateAppSettings("ProxySetting", string.Empty);
            }
        }

        /// <summary>
        /// Starts the add-in in its own application domain and tells the proxy it took: the saved
        /// one, then the one its requests go through.
        /// </summary>
        public class NextStart : MarshalByRefObject
        {
            public string Proxy()
            {
                AddinModuleTests.StartOutlook(out var module);
                var proxy = WebRequest.DefaultWebProxy as WebProxy;
                var credentials = proxy?.Credentials as NetworkCredential;
                return $"{module.Proxy.ProxyServer} {module.Proxy.PrortNumber} | {proxy?.Address} {credentials?.UserName} {credentials?.Password}";
            }
        }
    }
}
