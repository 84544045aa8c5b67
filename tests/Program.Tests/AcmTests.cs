/*
 * Each test signs in to the web app, calls its ACM pages, and checks the JSON or Excel that comes
 * back against rows the constructor seeds. xUnit builds a new instance of this class for each
 * test, so the constructor and Dispose run around every test. Only the WebApplicationFactory is
 * shared across tests, through the class fixture. Seeded codes carry a random per-instance prefix.
 * Mine and Exceptions keep only company A's rows, so other rows in the same database do not
 * disturb the assertions. Dispose deletes the seeded rows by those codes.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using Xunit;
using static LODR.Tests.DatabaseTests;
using static LODR.Tests.MasterTests;
using static LODR.Tests.SignInTests;

namespace LODR.Tests
{
    /// <summary>
    /// The audit committee (ACM) reports, data, approval and exception jobs through the web app, as
    /// the administrator, over transactions between two companies of the test: A (turnover 1000,
    /// reporting in a currency of the test at 80 to the rupee) and B (turnover 5000). Reported on
    /// 1 January 2026: a sale (approved 1000, done 600, on 10 February 2026) and a bonus, which the
    /// other-transaction master lists as not to be considered (approved 100, done 150, on 5 November
    /// 2025); reported a year before, 50 on 20 May 2025.
    /// </summary>
    public class AcmTests : IClassFixture<WebApplicationFactory<Program>>, IDisposable
    {
        private const string Reported = "2026-01-01";
        private readonly WebApplicationFactory<Program> _factory;
        /// <summary>
        /// Maps the first eight hex characters of a GUID to capital letters by 'A' + c % 26, for
        /// example '0' (48) gives 'W' and 'a' (97) gives 'T'. Every company, currency and nature
        /// code the test writes is then distinct for this instance.
        /// </summary>
        private readonly string prefix = new string(Guid.NewGuid().ToString("N")[..8].Select(c => (char)('A' + c % 26)).ToArray());
        private string A => prefix + "A";
        private string B => prefix + "B";
        private string Bonus => prefix + "Bonus";

        public AcmTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
            TestRepository.Reset();
            // A reports in the prefixed test currency and B in INR; the turnovers 1000 and 5000
            // are what the data test expects as TURNOVER_COMPANY1/2 and the lower turnover.
            Execute("INSERT INTO TBL_SUBSIDARY_MASTER (ENTITY_CODE, RP_TYPE, TURNOVR, REPORTING_CURRENCY) VALUES (:a, 'Subsidiary', 1000, :c), (:b, 'Associate', 5000, 'INR')",
                ("a", A), ("c", prefix + "C"), ("b", B));
            // The rate of 80 runs from 1 December 2025 to 31 January 2026, so it covers the
            // reporting date of 1 January 2026; the approval test's rupee amounts are this rate
            // times the seeded values.
            Execute("INSERT INTO TBL_CURRENCY_RATE_MASTER (CURRENCY_CODE, CLOSING_RATE, FROMDATE, TODATE) VALUES (:c, 80, :f, :t)",
                ("c", prefix + "C"), ("f", new DateTime(2025, 12, 1)), ("t", new DateTime(2026, 1, 31)));
            // Puts the prefixed Bonus on the not-considered side of the reporting list, which is
            // what sends it to the not-considered approval report.
            Execute("INSERT INTO TBL_REPORTING_LIST (CONSIDER, NOT_CONSIDER) VALUES (:c, :n)", ("c", prefix + "Dividend"), ("n", Bonus));
            // The sale is reported on 1 January 2026 but dated 10 February 2026, in the
            // January–March quarter of the April–March financial year.
            Transaction("Sale of goods", 1000, 600, new DateTime(2026, 2, 10), new DateTime(2026, 1, 1));
            Transaction(Bonus, 100, 150, new DateTime(2025, 11, 5), new DateTime(2026, 1, 1));
            // Reported on 1 April 2025, so the data, approval and exception lists for 1 January
            // 2026 expect only the first two rows, while the year-to-date total expects this 50 as
            // well.
            Transaction("Sale of goods", 50, 50, new DateTime(2025, 5, 20), new DateTime(2025, 4, 1));
        }

        public void Dispose()
        {
            // All three transactions have A as the party, so this one delete clears them, along
            // with any rows a test rejected but did not delete.
            Execute("DELETE FROM TBL_RELATED_PARTY_DETAILS WHERE PARTY_ENTITY_CODE = :a", ("a", A));
            Execute("DELETE FROM TBL_SUBSIDARY_MASTER WHERE ENTITY_CODE IN (:a, :b)", ("a", A), ("b", B));
            Execute("DELETE FROM TBL_CURRENCY_RATE_MASTER WHERE CURRENCY_CODE = :c", ("c", prefix + "C"));
            Execute("DELETE FROM TBL_REPORTING_LIST WHERE NOT_CONSIDER = :n", ("n", Bonus));
            // Only the approval and exception tests insert these group-approval rows, but the
            // delete runs after every test.
            Execute("DELETE FROM TBL_SOLLERA_APPRO_SUB_MASTER WHERE PARTY_ENTITY_CODE = :a", ("a", A));
        }

        [Fact]
        public async Task AcmPagesOfferTheirReports()
        {
            HttpClient client = await SignedIn(_factory);

            // Each page is checked only for one option of its report or filter list.
            Assert.Contains("<option value=\"3\">Not considered</option>", await client.GetStringAsync("/ACM/Reports"));
            Assert.Contains("<option value=\"1\">Collated</option>", await client.GetStringAsync("/ACMData/ACMApproval"));
            Assert.Contains("<option value=\"1\">ACM exceptions</option>", await client.GetStringAsync("/ACMException/ACMException"));
            Assert.Contains("<option value=\"All\">All</option>", await client.GetStringAsync("/ACMData/AcmData"));
        }

        [Fact]
        public async Task FrequencyOptionsGiveEachPeriodsDates()
        {
            HttpClient client = await SignedIn(_factory);

            // periodId 2 with year 2026 is expected to give calendar quarters, the fourth running
            // 1 October to 31 December 2026.
            JArray quarters = JArray.Parse(await Text(client, "/ACM/GetFrequencyOptions", ("periodId", "2"), ("year", "2026")));
            JArray halves = JArray.Parse(await Text(client, "/ACMException/GetFrequencyOptions", ("periodId", "3")));

            Assert.Equal(("Q4", "2026-10-01", "2026-12-31"), ((string)quarters[3]["Value"], (string)quarters[3]["StartDate"], (string)quarters[3]["EndDate"]));
            // No year is posted here, so the expected end date follows the clock: the fourth entry
            // must end on 31 March of next year.
            Assert.Equal($"{DateTime.Now.Year + 1}-03-31", (string)halves[3]["EndDate"]);
        }

        [Fact]
        public async Task TransactionReportCarriesTheYearAndHalfYearToDate()
        {
            JToken[] rows = Mine(await Post(await SignedIn(_factory), "/ACM/LoadACMReportsList", ("RptType", "1"), ("StartDate", Reported), ("EndDate", "2026-03-31")), "data", "PARTY_ENTITY_CODE");

            // Both rows carry the same totals: YTD 800 = 600 + 150 + 50 over all three
            // transactions, and H1 750 = 600 + 150, the two reported on 1 January 2026.
            Assert.Equal(new[] { (600.0, 800.0, 750.0), (150, 800, 750) }, rows.Select(r => ((double)r["VALUE_OF_TRANSACTION"], (double)r["YTD"], (double)r["H1"])));
        }

        [Fact]
        public async Task FinalReportSumsTheActualsByQuarterOfTheFinancialYear()
        {
            JToken[] rows = Mine(await Post(await SignedIn(_factory), "/ACM/LoadACMReportsList", ("RptType", "2"), ("StartDate", Reported), ("EndDate", "2026-03-31")), "data", "FIRST_PARTY_CODE");

            JToken sale = rows.Single(r => (string)r["NATURE_OF_TRANS"] == "Sale of goods");
            JToken bonus = rows.Single(r => (string)r["NATURE_OF_TRANS"] == Bonus);
            // The sale's 600 (10 February 2026) is expected in January–March and in the full
            // April–March year, but not in April–December, so it reads 0 there.
            Assert.Equal((1000.0, 600m, 600m, 0m), ((double)sale["TOTAL_APPR_AMT"], (decimal)sale["ACTULS_JAN_MAR_Q4"], (decimal)sale["ACTULS_IN_APR_MAR_FY"], (decimal)sale["ACTULS_APR_DEC_YTD_Q3"]));
            // The bonus's 150 (5 November 2025) is expected in October–December, October–March and
            // April–December alike, even though the master marks it as not to be considered.
            Assert.Equal((150m, 150m, 150m), ((decimal)bonus["ACTULS_IN_OCT_DEC_Q3"], (decimal)bonus["ACTULS_OCT_MAR_H2"], (decimal)bonus["ACTULS_APR_DEC_YTD_Q3"]));
        }

        [Fact]
        public async Task AcmReportExportsFillTheirTemplatesFromRowEight()
        {
            HttpClient client = await SignedIn(_factory);

            ExcelWorksheet transactions = await Sheet(client, $"/ACM/ExportToExcelACMReports?StartDate={Reported}&EndDate=2026-03-31&RptType=1");
            ExcelWorksheet final = await Sheet(client, $"/ACM/ExportToExcelACMReports?StartDate={Reported}&EndDate=2026-03-31&RptType=2");

            // Data rows start at row 8, so Range(8, End.Row - 7) scans rows 8 through the last
            // used row; column 15 must show the 800 year-to-date total.
            Assert.Contains(Enumerable.Range(8, transactions.Dimension.End.Row - 7), r => transactions.Cells[r, 2].Text == A && transactions.Cells[r, 15].Text == "800");
            Assert.Contains(Enumerable.Range(8, final.Dimension.End.Row - 7), r => final.Cells[r, 3].Text == A && final.Cells[r, 7].Text == Bonus);
        }

        [Fact]
        public async Task AcmDataListsTheTransactionsWithTheCompaniesAndExportsThem()
        {
            HttpClient client = await SignedIn(_factory);

            // userid "All" asks for every user's rows; Mine keeps A's two transactions reported on
            // the date, in SR_NO order.
            JToken[] rows = Mine(await Post(client, "/ACMData/LoadACMDataDetailsList", ("entityCode", A), ("excelUpload", "false"), ("reportingDate", Reported), ("userid", "All")), "dataresult", "ENTITY_CODE_1");

            Assert.Equal(new[] { "Sale of goods", Bonus }, rows.Select(r => (string)r["NATURE_OF_TRANSACTION"]));
            // LOWER_TURNOVER_COMP_1 is expected to be the smaller turnover, 1000 of 1000 and 5000,
            // and CURRENCY to be A's reporting currency.
            Assert.Equal((B, "Associate", 1000m, 5000m, 1000m, prefix + "C"), ((string)rows[0]["ENTITY_CODE_2"], (string)rows[0]["RELATIONSHIP_COMPANY2_SOLLERA"],
                (decimal)rows[0]["TURNOVER_COMPANY1"], (decimal)rows[0]["TURNOVER_COMPANY2"], (decimal)rows[0]["LOWER_TURNOVER_COMP_1"], (string)rows[0]["CURRENCY"]));
            Assert.True((bool)(await Post(client, "/ACMData/CheckACLMDetailsListByDate", ("reportingDate", Reported)))["success"]);
            ExcelWorksheet export = await Sheet(client, $"/ACMData/ExportToExcelRelatedParty?reportingDate={Reported}&UserId=All");
            Assert.Contains(Enumerable.Range(8, export.Dimension.End.Row - 7), r => export.Cells[r, 3].Text == A && export.Cells[r, 11].Text == Bonus);
            // The sample input template is expected to hold its first column header in row 7,
            // column 2.
            Assert.Equal("COMPANY_1_NAME", (await Sheet(client, "/ACMData/DownloadSampleInputFie")).Cells[7, 2].Text);
        }

        [Fact]
        public async Task AcmDataOfAllUsersGivesASubsidiaryUserOnlyTheirOwnRows()
        {
            // The clerk is tied to company A, but every seeded transaction was entered under
            // USER_ID 'admin'.
            AddUser("clerk", A, questionId: "1");
            HttpClient clerk = await SignedIn(_factory, "clerk");

            // Even with "All" and A's own entity code, the clerk must get none of the admin's
            // rows.
            Assert.Empty(Mine(await Post(clerk, "/ACMData/LoadACMDataDetailsList", ("entityCode", A), ("excelUpload", "false"), ("reportingDate", Reported), ("userid", "All")), "dataresult", "ENTITY_CODE_1"));
            // The export for the clerk is expected to be an empty body, not a workbook with no
            // data rows.
            Assert.Empty(await clerk.GetByteArrayAsync($"/ACMData/ExportToExcelRelatedParty?reportingDate={Reported}&UserId=All"));
        }

        [Fact]
        public async Task AcmDataRowsAreRejectedWithAReasonAndDeletedByTheirSerialNumber()
        {
            HttpClient client = await SignedIn(_factory);
            JToken[] rows = Mine(await Post(client, "/ACMData/LoadACMDataDetailsList", ("entityCode", A), ("excelUpload", "false"), ("reportingDate", Reported), ("userid", "All")), "dataresult", "ENTITY_CODE_1");
            // The sale was inserted first, and the order 460 asserts puts it first in SR_NO order.
            string sale = (string)rows[0]["SR_NO"], bonus = (string)rows[1]["SR_NO"];

            // keyVal is a bracketed list of serial numbers; recordStatus 2 rejects the row and
            // stores the reason notes with it.
            Assert.Equal("Data Rejected", (string)(await Post(client, "/ACMData/SubmitDataFile", ("keyVal", $"[{bonus}]"), ("recordStatus", "2"), ("reasonNotes", "Exceeds approval")))["responseText"]);
            Assert.Equal("Exceeds approval", (string)JObject.Parse(await client.GetStringAsync("/ACMData/ShowRejectionReason?srNo=" + bonus))["reason"]);
            Assert.Equal("Records are deleted!", (string)(await Post(client, "/ACMData/DeleteRelatedPartyContent", ("keyVal", $"[{sale}]")))["responseText"]);

            rows = Mine(await Post(client, "/ACMData/LoadACMDataDetailsList", ("entityCode", A), ("excelUpload", "false"), ("reportingDate", Reported), ("userid", "All")), "dataresult", "ENTITY_CODE_1");
            // The rejected bonus is still listed, while the deleted sale is gone.
            Assert.Equal(bonus, (string)Assert.Single(rows)["SR_NO"]);
            // The rejection is expected to leave RECORD_STATUS 2 on the row itself.
            Assert.Equal(2, Convert.ToInt32(Scalar("SELECT RECORD_STATUS FROM TBL_RELATED_PARTY_DETAILS WHERE SR_NO = :s", ("s", int.Parse(bonus)))));
        }

        [Fact]
        public async Task ApprovalReportsSplitConsideredTransactionsInRupeesAndTellWhetherTheGroupMustApprove()
        {
            HttpClient client = await SignedIn(_factory);

            JToken[] collated = await Approval(client, 1);
            JToken considered = Assert.Single(await Approval(client, 2));
            JToken notConsidered = Assert.Single(await Approval(client, 3));

            Assert.Equal(2, collated.Length);
            // With the rate of 80: projected 1000 × 80 = 80000, estimated 600 × 80 = 48000, and
            // the collated aggregate 88000 = 80000 + 100 × 80, which includes the bonus. The sale
            // is "Yes" while no group-approval row exists for A and B.
            Assert.Equal(("Sale of goods", 80000m, 48000m, 88000m, 100m, "Yes"), ((string)considered["NATURE_OF_TRANSACTION"], (decimal)considered["PROJECTED_ACT_AMT_INR"],
                (decimal)considered["ESTIMATED_ACT_AMT_INR"], (decimal)collated[0]["AGGREGATED_PROJECTED_AMOUNT"], (decimal)considered["THRESHOLD_SOLLERA_APPROVAL"],
                (string)considered["WHETH_SOLLERA_APROV_APPLICABLE"]));
            Assert.Equal(Bonus, (string)notConsidered["NATURE_OF_TRANSACTION"]);
            // A group-approval row for the pair with RIL_APPROVAL 0 is expected to turn the answer
            // to "No".
            Execute("INSERT INTO TBL_SOLLERA_APPRO_SUB_MASTER (PARTY_ENTITY_CODE, COUNTERPARTY_ENTITY_CODE, RIL_APPROVAL) VALUES (:a, :b, 0)", ("a", A), ("b", B));
            Assert.Equal("No", (string)Assert.Single(await Approval(client, 2))["WHETH_SOLLERA_APROV_APPLICABLE"]);
            // RptType 3 is the not-considered report, so the export must show the bonus in column
            // 11.
            ExcelWorksheet export = await Sheet(client, $"/ACMData/ExportToExcelReports?RptType=3&RptDate={Reported}");
            Assert.Contains(Enumerable.Range(8, export.Dimension.End.Row - 7), r => export.Cells[r, 3].Text == A && export.Cells[r, 11].Text == Bonus);
        }

        [Fact]
        public async Task ExceptionsAreTransactionsAboveTheirApprovalOrAboveTheThresholdWithoutTheGroupsApproval()
        {
            HttpClient client = await SignedIn(_factory);

            JToken[] rows = await Exceptions(client);
            // The sale is expected to be flagged because its aggregate passes the threshold
            // without group approval. The bonus is flagged because its 150 done exceeds the 100
            // approved.
            Assert.Equal(new[] { ("Sale of goods", "Aggregate exceeds the threshold for the group's approval"), (Bonus, "Value exceeds the value approved by the audit committee") },
                rows.Select(r => ((string)r["NATURE_TRANSACTION"], (string)r["ALERT_COLUMN"])));
            // With RIL_APPROVAL 1 for A and B, only the sale's threshold exception should clear;
            // the bonus's excess over its approval remains.
            Execute("INSERT INTO TBL_SOLLERA_APPRO_SUB_MASTER (PARTY_ENTITY_CODE, COUNTERPARTY_ENTITY_CODE, RIL_APPROVAL) VALUES (:a, :b, 1)", ("a", A), ("b", B));
            Assert.Equal(Bonus, (string)Assert.Single(await Exceptions(client))["NATURE_TRANSACTION"]);

            ExcelWorksheet export = await Sheet(client, $"/ACMException/ExportToExcelACMExReports?RptType=1&RptDate={Reported}");
            // This export's data starts at row 4, not 8, and column 28 holds the alert text.
            Assert.Contains(Enumerable.Range(4, export.Dimension.End.Row - 3), r => export.Cells[r, 2].Text == A && export.Cells[r, 28].Text.StartsWith("Value exceeds"));
        }

        /// <summary>
        /// Every row is from A to B and entered by 'admin'. approved fills
        /// VALUE_OF_RELATED_PARTY_TRANSACTION and value fills VALUE_OF_TRANSACTION.
        /// </summary>
        private void Transaction(string nature, double approved, double value, DateTime transactionDate, DateTime reportingDate) =>
            Execute("INSERT INTO TBL_RELATED_PARTY_DETAILS (PARTY_ENTITY_CODE, NAME_OF_PARTY, COUNTERPARTY_ENTITY_CODE, NAME_OF_COUNTERPARTY, " +
                    "RELATION_OF_COUNTERPARTY, NATURE_OF_TRANSACTION, VALUE_OF_RELATED_PARTY_TRANSACTION, VALUE_OF_TRANSACTION, TRANSACTION_DATE, " +
                    "REPORTING_DATE, USER_ID) VALUES (:a, 'Company A', :b, 'Company B', 'Associate', :n, :ap, :v, :t, :r, 'admin')",
                ("a", A), ("b", B), ("n", nature), ("ap", approved), ("v", value), ("t", transactionDate), ("r", reportingDate));

        /// <summary>The rows of the reply's list whose codeProperty is company A, in SR_NO order.</summary>
        private JToken[] Mine(JObject reply, string list, string codeProperty) =>
            reply[list]?.Where(r => (string)r[codeProperty] == A).OrderBy(r => (long?)r["SR_NO"] ?? 0).ToArray() ?? Array.Empty<JToken>();

        /// <summary>
        /// A GET with the report type in the query; the rows arrive under "result" and are narrowed
        /// to company A in SR_NO order.
        /// </summary>
        private async Task<JToken[]> Approval(HttpClient client, int rptType) =>
            Mine(JObject.Parse(await client.GetStringAsync($"/ACMData/LoadACMDataReportsList?RptDate={Reported}&RptType={rptType}")), "result", "ENTITY_CODE_1");

        /// <summary>
        /// Unlike Mine, this does not sort, so the order the exception test asserts is the order of
        /// the reply.
        /// </summary>
        private async Task<JToken[]> Exceptions(HttpClient client) =>
            (await Post(client, "/ACMException/LoadACMExReportsList", ("RptType", "1"), ("StartDate", Reported), ("EndDate", "2026-03-31")))["ACMReportListData"]
                ?.Where(r => (string)r["ENTITY_CODE_1"] == A).ToArray() ?? Array.Empty<JToken>();

        /// <summary>
        /// Returns the raw body, since the frequency endpoints answer with a JSON array, which the
        /// tests parse themselves.
        /// </summary>
        private static async Task<string> Text(HttpClient client, string url, params (string Name, string Value)[] fields) =>
            await (await client.PostAsync(url, new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value))))).Content.ReadAsStringAsync();

        /// <summary>The first sheet of the workbook the page downloads.</summary>
        internal static async Task<ExcelWorksheet> Sheet(HttpClient client, string url) =>
            new ExcelPackage(new MemoryStream(await client.GetByteArrayAsync(url))).Workbook.Worksheets[0];
    }
}
