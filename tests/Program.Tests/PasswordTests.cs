/*
 * Drives the forgot-password, change-password, login-availability, administrator-issued password
 * and single sign-on recovery flows through an in-memory host of the web app. Redirects are off so
 * each test can check the Location header. Fields the pages would encrypt go through Mixed or
 * RsaEncrypt, and encrypted replies are opened with ClsSSLEncDec using the login id as the pass.
 * Sign-in, token scraping and extra users come from SignInTests. The constructor resets the
 * repository, so a password changed in one test does not reach the next.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json.Linq;
using WelmeTro.Models;
using Xunit;
using static LODR.Tests.SignInTests;

namespace LODR.Tests
{
    /// <summary>
    /// The password jobs through the web app. Values go in as the pages' script sends them: the
    /// value AES-encrypted in the OpenSSL format with a pass, "::", then the pass RSA-encrypted with
    /// the public key of Repository's iDealConfig.xml.
    /// </summary>
    public class PasswordTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly WebApplicationFactory<Program> _factory;

        public PasswordTests(WebApplicationFactory<Program> factory)
        {
            // The factory is shared by the class, but the repository files are reset for every
            // test instance.
            _factory = factory;
            TestRepository.Reset();
        }

        [Fact]
        public async Task ForgotPasswordSetsANewPasswordAndRefusesTheLastFive()
        {
            HttpClient client = Client();

            // The answer "Red" to question 1 is refused. "Blue" is accepted next, so that is the
            // seeded administrator's answer.
            string page = await (await ForgotPassword(client, "admin", 1, "Red")).Content.ReadAsStringAsync();
            Assert.Contains("Invalid Requested Details.", page);

            HttpResponseMessage response = await ForgotPassword(client, "admin", 1, "Blue");
            // The redirect carries the login id, the question and the answer in plain text in the
            // query string.
            Assert.Equal("/Login/UpdatePassword?LoginId=admin&QuetionId=1&Ans=Blue", response.Headers.Location.OriginalString);
            string updatePage = await client.GetStringAsync(response.Headers.Location.OriginalString);

            // Setting Next@789 sends the user back to the sign-in page. A fresh client then signs
            // in with it, showing the new password was stored.
            Assert.Equal("/", (await UpdatePassword(client, updatePage, "Next@789")).Headers.Location.OriginalString);
            Assert.Equal("/Home", (await SignIn(Client(), "admin", "Next@789")).Headers.Location.OriginalString);

            // Admin@123, the seeded password, is now one of the last five, so it is refused. The
            // page HTML-encodes the apostrophe.
            page = await (await UpdatePassword(client, updatePage, "Admin@123")).Content.ReadAsStringAsync();
            Assert.Contains("New Password can&#x27;t match with last 5 passwords!", page);
        }

        [Fact]
        public async Task ChangePasswordPageChangesThePasswordWhenTheOldOneIsRight()
        {
            HttpClient client = Client();
            await SignIn(client, "admin", "Admin@123");
            string page = await client.GetStringAsync("/Login/ChangePassword");
            // The change-password page posts to the same action that new users are sent to.
            Assert.Contains("action=\"/User/ChangePasswordNewUser\"", page);

            // This form takes plain fields with the page's anti-forgery token; a wrong old
            // password re-renders the page with a message.
            string refused = await (await ChangePassword(client, page, "Wrong@000", "Other@321")).Content.ReadAsStringAsync();
            Assert.Contains("Old Password is not correct.", refused);

            Assert.Equal("/", (await ChangePassword(client, page, "Admin@123", "Other@321")).Headers.Location.OriginalString);
            Assert.Equal("/Home", (await SignIn(Client(), "admin", "Other@321")).Headers.Location.OriginalString);
        }

        [Fact]
        public async Task LoginIdAvailabilityIsAnsweredEncryptedWithTheLoginId()
        {
            HttpClient client = Client();

            // The reply decrypts to the text "true" or "false", depending on whether the login id
            // exists.
            Assert.Equal("true", await Availability(client, "admin"));
            Assert.Equal("false", await Availability(client, "nobody"));
        }

        [Fact]
        public async Task AdministratorIssuesAPasswordTheUserAskedFor()
        {
            AddUser("clerk", "HO001", questionId: "1");
            HttpClient client = Client();

            // Both halves use "clerk" as the pass, so the encrypted reply can be opened with the
            // same value.
            string reply = await client.GetStringAsync("/Login/SetRequestToAdmin?loginId=" + Uri.EscapeDataString(Mixed("clerk", "clerk")));
            Assert.Equal("true", new ClsSSLEncDec().OpenSSLDecrypt(JToken.Parse(reply).ToString(), "clerk"));

            await SignIn(client, "admin", "Admin@123");
            Assert.Contains("<td>clerk</td>", await client.GetStringAsync("/Login/ReqForPassword"));
            // This endpoint takes only the RSA-encrypted login id. It returns a two-item array: a
            // success flag and the new password encrypted with the login id as the pass.
            JArray issued = JArray.Parse(await client.GetStringAsync("/Login/password?LoginId=" + Uri.EscapeDataString(RsaEncrypt("clerk"))));
            Assert.True((bool)issued[0]);
            string password = new ClsSSLEncDec().OpenSSLDecrypt((string)issued[1], "clerk");

            // Once the password is issued, the request leaves the list, and the first sign-in with
            // it lands on the change-password page.
            Assert.DoesNotContain("<td>clerk</td>", await client.GetStringAsync("/Login/ReqForPassword"));
            Assert.Equal("/User/ChangePasswordNewUser", (await SignIn(Client(), "clerk", password)).Headers.Location.OriginalString);
        }

        [Fact]
        public async Task SingleSignOnRecoveryIsSentToTheSignInServiceWhichNeedsUserNameAndEmail()
        {
            // The port comes from the configured recovery URL, so the service listens where the
            // app will post.
            int port = new Uri(CommonClass.Config.Get("SSOPasswordRecoveryURL")).Port;
            // The first SsoPasswordRecovery.dll found under bin is used, whatever build
            // configuration produced it.
            string dll = Directory.GetFiles(Path.Combine(TestRepository.SolutionFolder(), "stubs", "SsoPasswordRecovery", "bin"),
                "SsoPasswordRecovery.dll", SearchOption.AllDirectories).First();
            using Process service = LocalServer.Start("dotnet", $"\"{dll}\" --urls http://127.0.0.1:{port}", port);
            try
            {
                HttpClient client = Client();

                HttpResponseMessage response = await ResetPassword(client, "admin", "admin@example.test");
                Assert.Equal("/", response.Headers.Location.OriginalString);

                // With an empty e-mail the service answers 400, and the app shows its server error
                // page instead of redirecting.
                response = await ResetPassword(client, "admin", "");
                Assert.Contains("Server Error. Please contact administrator.", await response.Content.ReadAsStringAsync());
            }
            finally
            {
                // Killing the service in finally keeps a failed assert from leaving a process
                // bound to the port.
                service.Kill();
            }
        }

        /// <summary>
        /// Redirects are off so each response's Location header can be checked.
        /// </summary>
        private HttpClient Client() =>
            _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        /// <summary>
        /// The login id and answer go in encrypted, each with a random pass. The question id and
        /// answer also go in plain.
        /// </summary>
        private static Task<HttpResponseMessage> ForgotPassword(HttpClient client, string loginId, int questionId, string answer) =>
            client.PostAsync("/Login/ForgotPassword", Form(("ELoginId", Mixed(loginId)), ("EAnswer", Mixed(answer)),
                ("PropPubIntQuestionId", questionId.ToString()), ("PropPubStrAnswer", answer)));

        /// <summary>
        /// Always for admin with question 1 and answer "Blue". It needs the anti-forgery token from
        /// the page that was loaded.
        /// </summary>
        private static Task<HttpResponseMessage> UpdatePassword(HttpClient client, string page, string newPassword) =>
            client.PostAsync("/Login/UpdatePassword", Form(("loginId", Mixed("admin")), ("ENewPassword", Mixed(newPassword)),
                ("EConfirmPassword", Mixed(newPassword)), ("PropPubIntQuestionId", "1"), ("PropPubStrAnswer", "Blue"),
                ("__RequestVerificationToken", Token(page))));

        /// <summary>
        /// Uses plain fields plus the token of the loaded page; question 1 and "Blue" are sent as
        /// the security details.
        /// </summary>
        private static Task<HttpResponseMessage> ChangePassword(HttpClient client, string page, string password, string newPassword) =>
            client.PostAsync("/User/ChangePasswordNewUser", Form(("Password", password), ("NewPassword", newPassword),
                ("ConfirmPassword", newPassword), ("PropPubIntQuestionId", "1"), ("PropPubStrAnswer", "Blue"),
                ("__RequestVerificationToken", Token(page))));

        private static async Task<string> Availability(HttpClient client, string loginId)
        {
            string reply = await client.GetStringAsync("/Login/CheckLoginAvailabilityE?ELoginId=" + Uri.EscapeDataString(Mixed(loginId, loginId)));
            return new ClsSSLEncDec().OpenSSLDecrypt(JToken.Parse(reply).ToString(), loginId);
        }

        /// <summary>
        /// Posts user name, e-mail and a redirect URL in plain form fields to the app, which passes
        /// them on to the recovery service.
        /// </summary>
        private static Task<HttpResponseMessage> ResetPassword(HttpClient client, string userName, string emailId) =>
            client.PostAsync("/Login/ResetPassword", Form(("UserName", userName), ("EmailID", emailId), ("RedirectURL", "http://127.0.0.1/")));

        private static FormUrlEncodedContent Form(params (string Key, string Value)[] fields) =>
            new FormUrlEncodedContent(fields.ToDictionary(f => f.Key, f => f.Value));

        /// <summary>
        /// Builds "AES(value, pass)::RSA(pass)". Without a pass, a random 32-hex-character GUID is
        /// used. Passing one lets the test decrypt a reply made with that pass.
        /// </summary>
        private static string Mixed(string value, string pass = null)
        {
            pass ??= Guid.NewGuid().ToString("N");
            return new ClsSSLEncDec().OpenSSLEncrypt(value, pass) + "::" + RsaEncrypt(pass);
        }

        /// <summary>
        /// Loads the public key XML from ClsRSAOperations, encrypts the UTF-8 bytes with PKCS#1
        /// v1.5 padding and returns Base64, which the app decrypts with its private key.
        /// </summary>
        private static string RsaEncrypt(string value)
        {
            using RSA rsa = RSA.Create();
            rsa.FromXmlString(ClsRSAOperations.GetPublicKey());
            return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(value), RSAEncryptionPadding.Pkcs1));
        }
    }
}
