using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static LODR.Tests.DatabaseTests;
using static LODR.Tests.MasterTests;
using static LODR.Tests.SignInTests;

namespace LODR.Tests
{
    /// <summary>
    /// The XBRL generation jobs through the web app, as the administrator, whose entity is the head
    /// office (put in the subsidiary master for the test when absent), for a reporting date no other
    /// test uses.
    /// </summary>
    public class XbrlTests : IClassFixture<WebApplicationFactory<Program>>, IDisposable
    {
        private const string Reported = "2031-03-31";
        private readonly WebApplicationFactory<Program> _factory;
        private readonly bool addedHeadOffice;

        public XbrlTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
            TestRepository.Reset();
            addedHeadOffice = Convert.ToInt64(Scalar("SELECT count(*) FROM TBL_SUBSIDARY_MASTER WHERE ENTITY_CODE = 'HO001'")) == 0;
            if (addedHeadOffice)
            {
                Execute("INSERT INTO TBL_SUBSIDARY_MASTER (ENTITY_CODE, NAME_OF_THE_ENTITY, REPORTING_DATE) VALUES ('HO001', 'Head Office', :d)", ("d", new DateTime(2026, 3, 31)));
            }
        }

        public void Dispose()
        {
            Execute("DELETE FROM TBL_RELATED_GEN_INFO WHERE SUBSIDARY_ID = 'HO001' AND RDATE = :d", ("d", DateTime.Parse(Reported)));
            if (addedHeadOffice)
            {
                Execute("DELETE FROM TBL_SUBSIDARY_MASTER WHERE ENTITY_CODE = 'HO001'");
            }
        }

        [Fact]
        public async Task GenerationPageOffersTheActiveReturns()
        {
            string page = await (await SignedIn()).GetStringAsync("/XBRL/Generation");

            Assert.Contains("<option value=\"1\">Related Party Transactions</option>", page);
        }

        [Fact]
        public async Task GeneralInfoIsSavedAndShownAgain()
        {
            HttpClient client = await SignedIn();
            Assert.Contains("value=\"Head Office\"", await GeneralInfo(client));

            string[] values = { "HO001", "Head Office", "500325", "HEAD", "", "2030-04-01", "2031-03-31", "2", "2030-10-01", Reported, "2",
                "True", "True", "1", "3", "False", "True", "", "True", "2031-04-15", "https://example.test" };
            JObject added = await Post(client, "/XBRL/AddUpdateGeneralInfo", ("GeneralDetailsObject", JsonConvert.SerializeObject(values)), ("ReportingDate", Reported));
            values[2] = "500326";
            JObject updated = await Post(client, "/XBRL/AddUpdateGeneralInfo", ("GeneralDetailsObject", JsonConvert.SerializeObject(values)), ("ReportingDate", Reported));

            Assert.Equal(("General Info added sucessfully", "General Info updated sucessfully"), ((string)added["Message"], (string)updated["Message"]));
            string form = await GeneralInfo(client);
            Assert.Contains("value=\"500326\"", form);
            Assert.Contains("value=\"2031-04-15\"", form);
            Assert.Equal(20L, Convert.ToInt64(Scalar("SELECT count(*) FROM TBL_RELATED_GEN_INFO WHERE SUBSIDARY_ID = 'HO001' AND RDATE = :d", ("d", DateTime.Parse(Reported)))));
        }

        [Fact]
        public async Task GenerationWithoutGeneralInfoIsRefused()
        {
            string reply = await (await (await SignedIn()).PostAsync("/XBRL/FunPubInsertInstanceLog",
                new FormUrlEncodedContent(new Dictionary<string, string> { ["DDLFormId"] = "1", ["ParamDTRptDate"] = "31-Mar-2031" }))).Content.ReadAsStringAsync();

            Assert.Equal("[false,2]", reply);
        }

        private async Task<string> GeneralInfo(HttpClient client) =>
            await (await client.PostAsync("/XBRL/GeneralInfoDetails", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["EntityCode"] = "HO001", ["ReportingDate"] = Reported
            }))).Content.ReadAsStringAsync();

        private async Task<HttpClient> SignedIn()
        {
            HttpClient client = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            await SignIn(client, "admin", "Admin@123");
            return client;
        }
    }
}
