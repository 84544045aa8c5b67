using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace LODR.Tests
{
    public class SignInPageTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly WebApplicationFactory<Program> _factory;

        public SignInPageTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
            TestRepository.Reset();
        }

        [Fact]
        public async Task SignInPageOpensWithACaptcha()
        {
            HttpResponseMessage response = await _factory.CreateClient().GetAsync("/");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            string page = await response.Content.ReadAsStringAsync();
            Assert.Contains("name=\"LoginId\"", page);
            Assert.Matches(@"\d \+ \d = <input type=""text"" name=""DNTCaptchaInputText""", page);
        }

        [Fact]
        public async Task WrongCaptchaSumIsRefused()
        {
            HttpClient client = _factory.CreateClient();
            Match sum = Regex.Match(await client.GetStringAsync("/"), @"(\d) \+ (\d) =");
            int wrong = int.Parse(sum.Groups[1].Value) + int.Parse(sum.Groups[2].Value) + 1;

            HttpResponseMessage response = await client.PostAsync("/Login/Index", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["LoginId"] = "admin", ["Password"] = "secret", ["ELoginId"] = "admin", ["EPassword"] = "secret",
                ["DNTCaptchaInputText"] = wrong.ToString()
            }));

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Contains("Please enter the security code as sum of numbers", await response.Content.ReadAsStringAsync());
        }
    }
}
