/*
 * Drives sign-in, sign-out and the page filter over HTTP through an in-memory host of the web app,
 * checking both the replies and the user rows written to the XML user file. Most tests use a
 * client that does not follow redirects, so the Location header of each step can be asserted.
 * SignIn reads the arithmetic security code from the sign-in page and posts on that same client.
 * AddUser writes straight into the user file, and the constructor resets the test repository
 * before each test. The static helpers are also imported by other test classes.
 */
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace LODR.Tests
{
    /// <summary>
    /// The sign-in page, sign-in and sign-out, and the access filter, through the web app as it
    /// starts. The seeded administrator is "admin" / "Admin@123" of the head office.
    /// </summary>
    public class SignInTests : IClassFixture<WebApplicationFactory<Program>>
    {
        /// <summary>
        /// xUnit shares this factory across every test of the class, so in-memory application
        /// state, such as the configuration changed in the SAML test, carries from one test to the
        /// next.
        /// </summary>
        private readonly WebApplicationFactory<Program> _factory;

        public SignInTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
            // xUnit builds a new instance for each test, so this reset runs per test; without it
            // users added by AddUser or the failed-login count of the lock test would leak into
            // other tests.
            TestRepository.Reset();
        }

        [Fact]
        public async Task SignInPageOpensWithACaptcha()
        {
            // This client follows redirects, so a sign-in page served directly at the root shows
            // up as a plain 200.
            HttpResponseMessage response = await _factory.CreateClient().GetAsync("/");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            string page = await response.Content.ReadAsStringAsync();
            Assert.Contains("name=\"LoginId\"", page);
            // The pattern allows only single-digit operands, which is the form SignIn depends on
            // when it parses the sum.
            Assert.Matches(@"\d \+ \d = <input type=""text"" name=""DNTCaptchaInputText""", page);
        }

        [Fact]
        public async Task WrongCaptchaSumIsRefused()
        {
            HttpClient client = Client();

            // An offset of 1 posts one more than the right sum, so a page showing 3 + 4 gets 8.
            HttpResponseMessage response = await SignIn(client, "admin", "Admin@123", captchaOffset: 1);

            // A refused code re-renders the sign-in page with 200 rather than redirecting.
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("Please enter the security code as sum of numbers", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task AdministratorSignsInToTheHomePageAndSignsOut()
        {
            HttpClient client = Client();

            HttpResponseMessage response = await SignIn(client, "admin", "Admin@123");
            Assert.Equal("/Home", response.Headers.Location.OriginalString);
            Assert.Contains("Signed in as Administrator", await client.GetStringAsync("/Home/Index"));
            // Sign-in stamps LastLoginDT into the user file; only non-empty is checked because the
            // exact time is not known.
            Assert.NotEqual("", User("admin").Attribute("LastLoginDT").Value);

            response = await client.GetAsync("/Login/Logout");
            Assert.Equal("/", response.Headers.Location.OriginalString);
            Assert.NotEqual("", User("admin").Attribute("LastLogOutDT").Value);
            // After sign-out the filter no longer lets the client through, so the home page
            // redirects to the root.
            Assert.Equal("/", (await client.GetAsync("/Home/Index")).Headers.Location.OriginalString);
        }

        [Fact]
        public async Task FiveWrongPasswordsShowTheLockMessage()
        {
            HttpClient client = Client();
            string page = "";
            for (int i = 1; i <= 5; i++)
            {
                page = await (await SignIn(client, "admin", "wrong")).Content.ReadAsStringAsync();
                // For attempts 1 to 4 the invalid-login text must appear, and on attempt 5 it must
                // be absent because the lock message replaces it.
                Assert.Equal(i < 5, page.Contains("Invalid loginId"));
            }

            Assert.Contains("User is Locked due to 5 unsuccessful attempts", page);
            Assert.Equal("5", User("admin").Attribute("FailedLoginCount").Value);
        }

        [Fact]
        public async Task SamlSignsInOnlyWhenItIsOn()
        {
            HttpClient client = Client();
            // The antiforgery token is scraped from a page fetched by the same client, because
            // ASP.NET Core pairs the form token with that client's cookie.
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["LoginId"] = "admin", ["__RequestVerificationToken"] = Token(await client.GetStringAsync("/")) });

            Assert.Equal("/", (await client.PostAsync("/SAML/SAML", form)).Headers.Location.OriginalString);
            Assert.Equal("/", (await client.GetAsync("/Home")).Headers.Location.OriginalString);

            // The private static configuration field of CommonClass.Config is read by reflection
            // and its flag is changed in memory; the finally block puts it back to false, because
            // the shared factory would otherwise keep SAML on for later tests in this class.
            var settings = (IConfiguration)typeof(CommonClass.Config).GetField("configuration", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            settings["IsSAMLAuthentication"] = "true";
            try
            {
                // This time the token comes from the SAML page itself.
                form = new FormUrlEncodedContent(new Dictionary<string, string> { ["LoginId"] = "admin", ["__RequestVerificationToken"] = Token(await client.GetStringAsync("/SAML/SAML")) });
                Assert.Equal("/Home", (await client.PostAsync("/SAML/SAML", form)).Headers.Location.OriginalString);
            }
            finally
            {
                settings["IsSAMLAuthentication"] = "false";
            }
            // The session made by the SAML sign-in stays valid after the flag is switched back
            // off.
            Assert.Contains("Signed in as Administrator", await client.GetStringAsync("/Home/Index"));
        }

        [Fact]
        public async Task WithoutASessionTheFilterSendsToTheSignInPage()
        {
            foreach (string page in new[] { "/Home/Index", "/Notification/Index", "/NotificationLog/Index" })
            {
                // A fresh client per page carries no session cookie.
                HttpResponseMessage response = await Client().GetAsync(page);

                Assert.Equal("/", response.Headers.Location.OriginalString);
            }
        }

        [Fact]
        public async Task UserRoleGoesToItsHomePageAndIsDeniedOtherPages()
        {
            AddUser("clerk", "SUB1", questionId: "1");
            HttpClient client = Client();

            HttpResponseMessage response = await SignIn(client, "clerk", "Admin@123");
            // With entity SUB1 in place of HO001, sign-in lands on IndexSub instead of /Home.
            Assert.Equal("/Home/IndexSub", response.Headers.Location.OriginalString);

            response = await client.GetAsync("/Home/Index");
            // With a session in place, the filter sends a page outside this user's access to
            // /NoAccess rather than to the sign-in page.
            Assert.Equal("/NoAccess", response.Headers.Location.OriginalString);
            Assert.Contains("Access denied", await client.GetStringAsync("/NoAccess"));
        }

        [Fact]
        public async Task UserWithoutSecurityQuestionSetsANewPasswordAndSignsInWithIt()
        {
            // Question id 0 is the case of a user with no security question set.
            AddUser("newuser", "HO001", questionId: "0");
            HttpClient client = Client();

            HttpResponseMessage response = await SignIn(client, "newuser", "Admin@123");
            Assert.Equal("/User/ChangePasswordNewUser", response.Headers.Location.OriginalString);
            string page = await client.GetStringAsync("/User/ChangePasswordNewUser");
            response = await client.PostAsync("/User/ChangePasswordNewUser", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["Password"] = "Admin@123", ["NewPassword"] = "Fresh@456", ["ConfirmPassword"] = "Fresh@456",
                ["PropPubIntQuestionId"] = "2", ["PropPubStrAnswer"] = "Hill School", ["__RequestVerificationToken"] = Token(page)
            }));

            // After the change the user goes back to the root and has to sign in again.
            Assert.Equal("/", response.Headers.Location.OriginalString);
            Assert.Equal("2", User("newuser").Attribute("QuestionId").Value);
            // A fresh client with the new password reaches /Home, which shows the new password was
            // stored.
            Assert.Equal("/Home", (await SignIn(Client(), "newuser", "Fresh@456")).Headers.Location.OriginalString);
        }

        /// <summary>
        /// Redirects are not followed, so tests can assert the Location header of a 302 instead of
        /// the page it points to.
        /// </summary>
        private HttpClient Client() =>
            _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        /// <summary>Opens the sign-in page, reads its sum and posts the credentials with the sum plus captchaOffset.</summary>
        internal static async Task<HttpResponseMessage> SignIn(HttpClient client, string loginId, string password, int captchaOffset = 0)
        {
            // For a page showing 3 + 4 the groups are 3 and 4, which gives an answer of 7 plus
            // captchaOffset; a page without the pattern yields empty groups, and int.Parse then
            // throws.
            Match sum = Regex.Match(await client.GetStringAsync("/"), @"(\d) \+ (\d) =");
            int answer = int.Parse(sum.Groups[1].Value) + int.Parse(sum.Groups[2].Value) + captchaOffset;
            // The same values are sent under both the plain and the E-prefixed field names.
            return await client.PostAsync("/Login/Index", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["LoginId"] = loginId, ["Password"] = password, ["ELoginId"] = loginId, ["EPassword"] = password,
                ["DNTCaptchaInputText"] = answer.ToString()
            }));
        }

        /// <summary>A client of the web app, not following redirects, signed in as this user (password Admin@123).</summary>
        internal static async Task<HttpClient> SignedIn(WebApplicationFactory<Program> factory, string loginId = "admin")
        {
            HttpClient client = factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            // The sign-in reply is discarded, so a failed sign-in surfaces only in the caller's
            // later requests.
            await SignIn(client, loginId, "Admin@123");
            return client;
        }

        internal static string Token(string page) =>
            Regex.Match(page, @"name=""__RequestVerificationToken"" type=""hidden"" value=""([^""]+)""").Groups[1].Value;

        internal static XElement User(string loginId) =>
            XDocument.Load(UserFile).Root.Elements("Row").Single(r => r.Attribute("LoginId").Value == loginId);

        /// <summary>A copy of the administrator under another login id, entity and security question.</summary>
        internal static void AddUser(string loginId, string subsidiaryId, string questionId)
        {
            XDocument users = XDocument.Load(UserFile);
            // The XElement copy constructor deep-copies the first row, so every attribute not
            // overwritten below, such as the password, comes from that row.
            XElement user = new XElement(users.Root.Elements("Row").First());
            // UserId is the row count plus one: with two rows the new user gets 3, which is unique
            // only while existing ids run from 1 to the count.
            user.SetAttributeValue("UserId", users.Root.Elements("Row").Count() + 1);
            user.SetAttributeValue("LoginId", loginId);
            user.SetAttributeValue("SubsidiaryID", subsidiaryId);
            user.SetAttributeValue("QuestionId", questionId);
            user.SetAttributeValue("Answer", "");
            users.Root.Add(user);
            users.Save(UserFile);
        }

        internal static string UserFile => Path.Combine(TestRepository.XmlDataBase, "XML_User.xml");
    }
}
