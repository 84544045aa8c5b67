/*
 * Exercises the Home controller's dashboard, chart, status, conversion and export actions through
 * the web app, signed in as the administrator or as the user "head". The constructor seeds three
 * entities under HO001 with random letter codes, a rate for A's currency, and A's two transactions
 * with B. Dispose deletes exactly those rows. Most actions take the JSON filter built by Filter
 * and are posted through Text, and chart results are read as category and value pairs.
 */
using System.Net;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;
using static LODR.Tests.DatabaseTests;
using static LODR.Tests.MasterTests;
using static LODR.Tests.SignInTests;

namespace LODR.Tests
{
    /// <summary>
    /// The home dashboard through the web app. The test's group under the head office: A (reporting
    /// in a currency of the test, at 80 to the rupee in January 2026) with its subsidiary C, and B.
    /// A's transactions with B: a sale of 600 (1000 approved, approved by the head office) on
    /// 10 January 2026 and a bonus of 150 (100 approved, a draft) on 20 January 2026. The user
    /// "head" of A has the HO role, as A has a subsidiary.
    /// </summary>
    public class HomeTests : IClassFixture<WebApplicationFactory<Program>>, IDisposable
    {
        private readonly WebApplicationFactory<Program> _factory;
        /// <summary>
        /// Eight letters from a GUID, each hex character mapped to 'A' plus its char code mod 26,
        /// so '0' gives 'W'.
        /// </summary>
        private readonly string prefix = new string(Guid.NewGuid().ToString("N")[..8].Select(c => (char)('A' + c % 26)).ToArray());
        private string A => prefix + "A";
        private string B => prefix + "B";
        private string C => prefix + "C";

        public HomeTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
            TestRepository.Reset();
            // The user "head" belongs to A, so the status tests see A and its child C as that
            // user's group.
            AddUser("head", A, questionId: "1");
            // C's parent is A, which gives A a subsidiary. B and C report in INR, A in the test's
            // own currency, and the turnovers are 1000, 5000 and 0.
            Execute("INSERT INTO TBL_SUBSIDARY_MASTER (ENTITY_CODE, NAME_OF_THE_ENTITY, PARENT_RELATION, TURNOVR, REPORTING_CURRENCY) " +
                    "VALUES (:a, 'Company A', 'HO001', 1000, :cur), (:b, 'Company B', 'HO001', 5000, 'INR'), (:c, 'Company C', :a2, 0, 'INR')",
                ("a", A), ("cur", prefix + "CUR"), ("b", B), ("c", C), ("a2", A));
            // The rate of 80 covers the one month in which both transactions fall.
            Execute("INSERT INTO TBL_CURRENCY_RATE_MASTER (CURRENCY_CODE, CLOSING_RATE, FROMDATE, TODATE) VALUES (:c, 80, :f, :t)",
                ("c", prefix + "CUR"), ("f", new DateTime(2026, 1, 1)), ("t", new DateTime(2026, 1, 31)));
            // Records with status 3 and 0 show up in the charts as Approved and Draft. The sale of
            // 600 stays within its 1000, and the bonus of 150 exceeds its 100.
            Transaction("Sale of goods", 1000, 600, 3, new DateTime(2026, 1, 10));
            Transaction("Bonus", 100, 150, 0, new DateTime(2026, 1, 20));
        }

        public void Dispose()
        {
            // A's transactions go first, then the master rows and the rate.
            Execute("DELETE FROM TBL_RELATED_PARTY_DETAILS WHERE PARTY_ENTITY_CODE = :a", ("a", A));
            Execute("DELETE FROM TBL_SUBSIDARY_MASTER WHERE ENTITY_CODE IN (:a, :b, :c)", ("a", A), ("b", B), ("c", C));
            Execute("DELETE FROM TBL_CURRENCY_RATE_MASTER WHERE CURRENCY_CODE = :c", ("c", prefix + "CUR"));
        }

        [Fact]
        public async Task HomePagesShowTheDashboardAndTheUsersEntities()
        {
            HttpClient admin = await SignedIn(_factory, "admin");
            string dashboard = await admin.GetStringAsync("/Home/Index");
            // The administrator's dashboard lists A by code and name and carries the chart canvas.
            Assert.Contains($"<option value=\"{A}\">Company A</option>", dashboard);
            Assert.Contains("<canvas id=\"chart\"", dashboard);
            Assert.Contains("<h1>Privacy</h1>", await admin.GetStringAsync("/Home/Privacy"));

            // A user of B alone gets the subsidiary home page, which names B.
            AddUser("clerk", B, questionId: "1");
            Assert.Contains($"for {B}.", await (await SignedIn(_factory, "clerk")).GetStringAsync("/Home/IndexSub"));
        }

        [Fact]
        public async Task ChartsGroupTheChosenTransactions()
        {
            // Each chart splits the 750 total (600 plus 150): by nature, by status and by value
            // against approval. Materiality and financial year each form a single bucket.
            JObject charts = JObject.Parse(await Text(await SignedIn(_factory, "admin"), "/Home/LoadFilterData", Filter(A)));

            Assert.Equal(new[] { ("Sale of goods", 600m), ("Bonus", 150m) }, Categories(charts["TransactionAnalysis"]));
            Assert.Equal(new[] { ("Approved", 600m), ("Draft", 150m) }, Categories(charts["PaiChartDetails"]));
            Assert.Equal(new[] { ("Within approval", 600m), ("Exceeds approval", 150m) }, Categories(charts["ComplienceApprovalDetails"]));
            Assert.Equal(new[] { ("Material", 750m) }, Categories(charts["MaterilaityDetails"]));
            Assert.Equal(new[] { ("FY 2025", 750m) }, Categories(charts["FinancialTrendDetails"]));
        }

        [Fact]
        public async Task DrillDownListsAChartsTransactionsAndTheStatusReport()
        {
            HttpClient client = await SignedIn(_factory, "admin");

            // Report 4 is the approval split, report 5 the analysis by nature, and report 11 the
            // status report, where A is still in process.
            JArray byId = JArray.Parse(await Text(client, "/Home/LoadByRportId?reportId=4", Filter(A)));
            JObject analysis = JObject.Parse(await Text(client, "/Home/ReportData?reportid=5", Filter(A)));
            JObject status = JObject.Parse(await Text(client, "/Home/ReportData?reportid=11", Filter(A)));

            Assert.Equal(new[] { "Within approval", "Exceeds approval" }, byId.Select(r => (string)r["CATEGORY"]));
            Assert.Equal(new[] { "Sale of goods", "Bonus" }, analysis["data"].Select(r => (string)r["CATEGORY"]));
            Assert.Contains(status["data"], r => (string)r["NAME_OF_PARTY"] == "Company A" && (string)r["STATUS"] == "In process");
        }

        [Fact]
        public async Task StatusChartCountsTheEntitiesOfTheUsersGroup()
        {
            HttpClient head = await SignedIn(_factory, "head");

            // The three counts come back as strings. LoadSubsidiaryStatus then lists A as in
            // process and C as not submitted, and leaves out B, which is outside the group.
            Assert.Equal(new[] { "1", "0", "1" }, JArray.Parse(await Text(head, "/Home/GetStatusChartData", Filter())).Select(v => (string)v));
            JArray rows = (JArray)JObject.Parse(await head.GetStringAsync("/Home/LoadSubsidiaryStatus"))["data"];
            Assert.Equal(new[] { ("Company A", "In process"), ("Company C", "Not submitted") }, rows.Select(r => ((string)r["NAME_OF_PARTY"], (string)r["STATUS"])));
        }

        [Fact]
        public async Task StatusOfChosenSubsidiariesListsEachOfThem()
        {
            HttpClient client = await SignedIn(_factory, "admin");

            // entityCode is posted three times to form a list. The code ending in X matches no
            // entity and yields no row, and an empty reportingDate is accepted.
            JObject reply = await Post(client, "/Home/LoadSubsidiaryStatusBySubsidiary", ("entityCode", prefix + "X"), ("entityCode", A), ("entityCode", B), ("reportingDate", ""));

            Assert.Equal(new[] { ("Company A", "In process"), ("Company B", "Not submitted") }, reply["data"].Select(r => ((string)r["NAME_OF_PARTY"], (string)r["STATUS"])));
        }

        [Fact]
        public async Task StatusDownloadNamesEachEntitysResponsibleUsers()
        {
            using var package = new ExcelPackage(new MemoryStream(await (await SignedIn(_factory, "head")).GetByteArrayAsync("/Home/DownloadAllSubStatus")));

            ExcelWorksheet sheet = package.Workbook.Worksheets[0];
            // A's row is searched for by its code in column 1, among rows 2 to the last.
            int row = Enumerable.Range(2, sheet.Dimension.End.Row - 1).Single(r => sheet.Cells[r, 1].Text == A);
            // Column 3 reads 2 and column 5 gives the status, while column 6 names the
            // Administrator as responsible.
            Assert.Equal(("2", "In process", "Administrator"), (sheet.Cells[row, 3].Text, sheet.Cells[row, 5].Text, sheet.Cells[row, 6].Text));
        }

        [Fact]
        public async Task CurrencyConversionGivesTheRupeeValues()
        {
            JObject reply = JObject.Parse(await (await SignedIn(_factory, "admin")).GetStringAsync($"/Home/CurrencyConversion?StartDate=2026-01-01&EndDate=2026-01-31&Currency={prefix}CUR"));

            // Each value is multiplied by the rate of 80: 600 gives 48000 and 150 gives 12000.
            Assert.Equal(new[] { 48000m, 12000m }, reply["data"].Select(r => (decimal)r["VALUE_IN_INR"]));
        }

        [Fact]
        public async Task ReportExportHoldsTheReportsRowsOrSaysThereAreNone()
        {
            HttpClient client = await SignedIn(_factory, "admin");

            HttpResponseMessage export = await client.PostAsync("/Home/ExportToExcelReports?reportid=5", Json(Filter(A)));
            // B has no transactions as a party, so the same report for B has no rows and is
            // refused with 400 and a plain message.
            HttpResponseMessage none = await client.PostAsync("/Home/ExportToExcelReports?reportid=5", Json(Filter(B)));

            using var package = new ExcelPackage(new MemoryStream(await export.Content.ReadAsByteArrayAsync()));
            ExcelWorksheet sheet = package.Workbook.Worksheets[0];
            // The sheet is named after the report, and CATEGORY heads column 6 above the first
            // category.
            Assert.Equal(("Transaction Analysis Report", "CATEGORY", "Sale of goods"), (sheet.Name, sheet.Cells[1, 6].Text, sheet.Cells[2, 6].Text));
            Assert.Equal((HttpStatusCode.BadRequest, "Report returned no rows."), (none.StatusCode, await none.Content.ReadAsStringAsync()));
        }

        [Fact]
        public async Task ChartImageBecomesAPdf()
        {
            HttpClient client = await SignedIn(_factory, "admin");
            // A blank 60 by 30 PNG is enough as a chart image. It is sent as a data URL inside a
            // JSON string.
            using var image = new Image<Rgba32>(60, 30);
            using var png = new MemoryStream();
            image.SaveAsPng(png);

            HttpResponseMessage pdf = await client.PostAsync("/Home/ExportChartPdf", Json("data:image/png;base64," + Convert.ToBase64String(png.ToArray())));
            // Text that is no data URL makes the action fail with 500.
            HttpResponseMessage bad = await client.PostAsync("/Home/ExportChartPdf", Json("not an image"));

            Assert.Equal("application/pdf", pdf.Content.Headers.ContentType.MediaType);
            // A PDF file begins with the %PDF marker.
            Assert.StartsWith("%PDF", await pdf.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.InternalServerError, bad.StatusCode);
        }

        /// <summary>
        /// Inserts a transaction of A with B as counterparty, entered by the administrator.
        /// Approved goes to VALUE_OF_RELATED_PARTY_TRANSACTION and value to VALUE_OF_TRANSACTION.
        /// </summary>
        private void Transaction(string nature, double approved, double value, int status, DateTime transactionDate) =>
            Execute("INSERT INTO TBL_RELATED_PARTY_DETAILS (PARTY_ENTITY_CODE, NAME_OF_PARTY, COUNTERPARTY_ENTITY_CODE, NAME_OF_COUNTERPARTY, " +
                    "RELATION_OF_COUNTERPARTY, NATURE_OF_TRANSACTION, APPROVAL_TYPE, VALUE_OF_RELATED_PARTY_TRANSACTION, VALUE_OF_TRANSACTION, " +
                    "RECORD_STATUS, TRANSACTION_DATE, REPORTING_DATE, USER_ID) VALUES (:a, 'Company A', :b, 'Company B', 'Associate', :n, 'Omnibus', " +
                    ":ap, :v, :s, :t, :r, 'admin')",
                ("a", A), ("b", B), ("n", nature), ("ap", approved), ("v", value), ("s", status), ("t", transactionDate), ("r", new DateTime(2026, 1, 1)));

        /// <summary>
        /// FetchAll is true and no counterparties are given. The period spans three months, wider
        /// than the rate's single month.
        /// </summary>
        private static object Filter(params string[] entities) =>
            new { EntityCode = entities, CounterPartyCode = Array.Empty<string>(), StartDate = "2026-01-01", EndDate = "2026-03-31", FetchAll = true };

        /// <summary>
        /// Newtonsoft writes the anonymous type's property names as declared.
        /// </summary>
        private static StringContent Json(object body) =>
            new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json");

        private static async Task<string> Text(HttpClient client, string url, object body) =>
            await (await client.PostAsync(url, Json(body))).Content.ReadAsStringAsync();

        /// <summary>
        /// Keeps the server's order of categories, since the assertions compare whole arrays in
        /// order.
        /// </summary>
        private static (string, decimal)[] Categories(JToken chart) =>
            chart.Select(r => ((string)r["CATEGORY"], (decimal)r["VALUE_OF_TRANSACTION"])).ToArray();
    }
}
