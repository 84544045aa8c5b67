/*
 * Runs XBRL return generation end to end over HTTP as a signed-in user, plus one instance-log
 * insert made directly on the model. The HTTP tests save the general-info form for HO001 at a
 * fixed reporting date and insert a party transaction straight into the database. They then post
 * the generation request and read the log row from the reply to check its status and document
 * paths. Each instance uses a party name with a random suffix, and Dispose deletes the general
 * info for that date and that party's transactions after every test.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WelmeTro.Models;
using Xunit;
using static LODR.Tests.DatabaseTests;
using static LODR.Tests.MasterTests;
using static LODR.Tests.SignInTests;

namespace LODR.Tests
{
    /// <summary>
    /// The XBRL generation jobs through the web app, as the administrator, whose entity is the head
    /// office (seeded in the subsidiary master), for a reporting date no other test uses. Generation
    /// takes the approved transactions of the half year ending on that date.
    /// </summary>
    public class XbrlTests : IClassFixture<WebApplicationFactory<Program>>, IDisposable
    {
        private const string Reported = "2031-03-31";
        private readonly WebApplicationFactory<Program> _factory;
        /// <summary>
        /// Eight hex characters of a new GUID keep each test's party name distinct, so its rows can
        /// be matched and deleted.
        /// </summary>
        private readonly string party = "Party " + Guid.NewGuid().ToString("N")[..8];

        public XbrlTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
            TestRepository.Reset();
        }

        public void Dispose()
        {
            // xUnit disposes each per-test instance, so this delete runs after every test,
            // including those that saved no general info.
            Execute("DELETE FROM TBL_RELATED_GEN_INFO WHERE SUBSIDARY_ID = 'HO001' AND RDATE = :d", ("d", DateTime.Parse(Reported)));
            Execute("DELETE FROM TBL_RELATED_PARTY_DETAILS WHERE NAME_OF_PARTY = :p", ("p", party));
        }

        [Fact]
        public async Task GenerationPageOffersTheActiveReturns()
        {
            string page = await (await SignedIn(_factory)).GetStringAsync("/XBRL/Generation");

            Assert.Contains("<option value=\"1\">Related Party Transactions</option>", page);
        }

        [Fact]
        public async Task GeneralInfoIsSavedAndShownAgain()
        {
            HttpClient client = await SignedIn(_factory);
            Assert.Contains("value=\"Head Office\"", await GeneralInfo(client));

            string[] values = GeneralValues;
            // The first save inserts and the second, at the same date with the third value
            // changed, updates; the two messages tell the cases apart.
            JObject added = await Post(client, "/XBRL/AddUpdateGeneralInfo", ("GeneralDetailsObject", JsonConvert.SerializeObject(values)), ("ReportingDate", Reported));
            values[2] = "500326";
            JObject updated = await Post(client, "/XBRL/AddUpdateGeneralInfo", ("GeneralDetailsObject", JsonConvert.SerializeObject(values)), ("ReportingDate", Reported));

            Assert.Equal(("General Info added sucessfully", "General Info updated sucessfully"), ((string)added["Message"], (string)updated["Message"]));
            string form = await GeneralInfo(client);
            Assert.Contains("value=\"500326\"", form);
            Assert.Contains("value=\"2031-04-15\"", form);
            // Two saves still leave 20 rows for the entity and date, so an update replaces the
            // rows instead of adding more.
            Assert.Equal(20L, Convert.ToInt64(Scalar("SELECT count(*) FROM TBL_RELATED_GEN_INFO WHERE SUBSIDARY_ID = 'HO001' AND RDATE = :d", ("d", DateTime.Parse(Reported)))));
        }

        [Fact]
        public async Task GeneratedReturnIsRenderedAndListed()
        {
            HttpClient client = await SignedIn(_factory);
            await Post(client, "/XBRL/AddUpdateGeneralInfo", ("GeneralDetailsObject", JsonConvert.SerializeObject(GeneralValues)), ("ReportingDate", Reported));
            Transaction(25000000, "8.5");

            JObject log = await Generate(client);

            Assert.Equal(11, (int)log["Status"]);
            // Document paths from the log are escaped because they are placed in query strings.
            string rendered = await client.GetStringAsync($"/XBRL/GetRenderingOutput?Id=1&ExcelName={Uri.EscapeDataString((string)log["RenderedExcelDocPath"])}");
            Assert.Contains(party, rendered);
            Assert.Contains("<td>2.5</td>", rendered);
            string instance = await client.GetStringAsync($"/XBRL/Get?InstanceName=X1&id={Uri.EscapeDataString((string)log["InstanceDocPath"])}");
            Assert.Contains($">{party}</in-capmkt:NameOfListedEntityOrSubsidiaryEnteringIntoTheTransaction>", instance);
            // The range runs from today to tomorrow so that it covers a log created during this
            // test.
            JObject list = await Post(client, "/XBRLStatus/LoadXBRLStatusList", ("UserId", "admin"), ("FromDate", DateTime.Today.ToString("yyyy-MM-dd")), ("ToDate", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd")));
            Assert.Contains(list["list"], row => (string)row["InstanceDocPath"] == (string)log["InstanceDocPath"]);
            string download = await client.GetStringAsync($"/XBRLStatus/DownloadStatusRenderDocument?formId=1&filename={Uri.EscapeDataString((string)log["RenderedExcelDocPath"])}");
            // The download must return exactly the page the rendering view showed.
            Assert.Equal(rendered, download);
        }

        [Fact]
        public async Task InvalidFactIsReportedInTheErrorDocument()
        {
            HttpClient client = await SignedIn(_factory);
            await Post(client, "/XBRL/AddUpdateGeneralInfo", ("GeneralDetailsObject", JsonConvert.SerializeObject(GeneralValues)), ("ReportingDate", Reported));
            // The rate "8.5%" is stored as text and fails as a number in the generated instance.
            Transaction(25000000, "8.5%");

            JObject log = await Generate(client);

            Assert.Equal((7, ""), ((int)log["Status"], (string)log["InstanceDocPath"]));
            string errors = await client.GetStringAsync($"/XBRL/Get?InstanceName=X1&id={Uri.EscapeDataString((string)log["ErrorDocPath"])}");
            // The error document HTML-encodes the quotes around the value, hence &#39;.
            Assert.Contains("&#39;8.5%&#39; is not a number", errors);
        }

        [Fact]
        public async Task RenderingWithoutThePeriodEndIsRecordedAsFailed()
        {
            HttpClient client = await SignedIn(_factory);
            string[] values = GeneralValues;
            // Index 9 holds the reporting date, which is the end of the half year, so blanking it
            // removes the period end.
            values[9] = "";
            await Post(client, "/XBRL/AddUpdateGeneralInfo", ("GeneralDetailsObject", JsonConvert.SerializeObject(values)), ("ReportingDate", Reported));
            Transaction(25000000, "8.5");

            JObject log = await Generate(client);

            Assert.Equal((10, ""), ((int)log["Status"], (string)log["RenderedExcelDocPath"]));
        }

        /// <summary>
        /// A new array is built on every access, so a test can change elements without affecting
        /// other tests; index 8 and index 9 bound the half year from 2030-10-01 to 2031-03-31.
        /// </summary>
        private static string[] GeneralValues => new[] { "HO001", "Head Office", "500325", "HEAD", "", "2030-04-01", "2031-03-31", "2", "2030-10-01", Reported, "2",
                "True", "True", "1", "3", "False", "True", "", "True", "2031-04-15", "https://example.test" };

        /// <summary>An approved transaction of the test's party, reported in the half year, with this value and interest rate.</summary>
        private void Transaction(double value, string interestRate) =>
            Execute("INSERT INTO TBL_RELATED_PARTY_DETAILS (PARTY_ENTITY_CODE, NAME_OF_PARTY, NAME_OF_COUNTERPARTY, RELATION_OF_COUNTERPARTY, " +
                    "TYPE_OF_RELATED_PARTY_TRANSACTION, VALUE_OF_RELATED_PARTY_TRANSACTION, VALUE_OF_TRANSACTION, CLOSING_BAL, INTREST_RATE, " +
                    "REPORTING_DATE, USER_ID, RECORD_STATUS) VALUES ('HO001', :p, 'Counterparty', 'Subsidiary', 'Loan', :v, :v, 0, :i, :r, 'admin', 3)",
                ("p", party), ("v", value), ("i", interestRate), ("r", new DateTime(2031, 1, 1)));

        private static async Task<JObject> Generate(HttpClient client)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["DDLFormId"] = "1", ["ParamDTRptDate"] = "31-Mar-2031" });
            // The reply is a JSON array whose element at index 1 is the log row, from which Status
            // and the document paths are read.
            return (JObject)JArray.Parse(await (await client.PostAsync("/XBRL/FunPubInsertInstanceLog", form)).Content.ReadAsStringAsync())[1];
        }

        [Fact]
        public async Task GenerationWithoutGeneralInfoIsRefused()
        {
            string reply = await (await (await SignedIn(_factory)).PostAsync("/XBRL/FunPubInsertInstanceLog",
                new FormUrlEncodedContent(new Dictionary<string, string> { ["DDLFormId"] = "1", ["ParamDTRptDate"] = "31-Mar-2031" }))).Content.ReadAsStringAsync();

            // Without saved general info the reply is the array [false,2] and no log row is
            // returned.
            Assert.Equal("[false,2]", reply);
        }

        [Fact]
        public void GenerationLoggedInTheSameSecondAsAnotherTakesTheNextSecond()
        {
            // Both logs share the same DTC of 10:00:00, so the second insert finds a clash and
            // moves its own DTC on to 10:00:01.
            ClsInstanceLog Run() => new ClsInstanceLog { FormId = 1, ReportingDate = DateTime.Parse(Reported), DTC = new DateTime(2031, 4, 1, 10, 0, 0), UserId = "admin", InsCompare = string.Empty };
            ClsInstanceLog first = Run(), second = Run();

            // The && runs the second insert only if the first returns true, and the ten-second
            // Wait makes a hanging insert fail the test instead of blocking it.
            Assert.True(Task.Run(() => first.Insert() && second.Insert()).Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(first.DTC.AddSeconds(1), second.DTC);
            // The count of 2 requires that no other log for this reporting date be present when
            // the test runs.
            Assert.Equal(2, new ClsInstanceLog().Select().Count(r => r.ReportingDate == DateTime.Parse(Reported)));
        }

        /// <summary>
        /// Posts the entity and reporting date and returns the general-info form HTML, whose input
        /// values the tests search.
        /// </summary>
        private async Task<string> GeneralInfo(HttpClient client) =>
            await (await client.PostAsync("/XBRL/GeneralInfoDetails", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["EntityCode"] = "HO001", ["ReportingDate"] = Reported
            }))).Content.ReadAsStringAsync();
    }
}
