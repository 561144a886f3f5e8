using System.Net;
using Xunit;

namespace Enterprise.Tests
{
    [Collection("site")]
    public class LoginTests
    {
        readonly Site site;

        public LoginTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void LoginPageShowsTheForm()
        {
            using (var browser = site.NewBrowser())
            {
                Reply page = browser.Get("/Login.aspx");
                Assert.Equal(HttpStatusCode.OK, page.Status);
                Assert.Matches(@"<input\b[^>]*\b(name|id)\s*=\s*""(?i:UserID)""", page.Body);
            }
        }

        [Fact]
        public void AdministratorLogsInAndSeesTheWorkbench()
        {
            using (var browser = site.NewBrowser())
            {
                string answer = browser.Login("100001", "123456");
                Assert.StartsWith("1$", answer);

                Reply workbench = browser.Get("/Default.aspx");
                Assert.Equal(HttpStatusCode.OK, workbench.Status);
                Assert.Contains("系统管理", workbench.Body);
            }
        }
    }
}
