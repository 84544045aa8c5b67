/*
 * Checks the report list, export, move, send and update endpoints. It uses rows the constructor
 * writes straight into the database for two companies named from a random letter prefix. Each
 * report is read through LoadReportsList or an export and filtered to this prefix, so rows from
 * other tests in the same period do not change the results. The three seeded transactions and the
 * not-to-be-considered nature drive most expectations. Dispose deletes the companies, their
 * transactions and the master rows the tests added.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using Xunit;
using static LODR.Tests.AcmTests;
using static LODR.Tests.DatabaseTests;
using static LODR.Tests.MasterTests;
using static LODR.Tests.SignInTests;

namespace LODR.Tests
{
    /// <summary>
    /// The report pages through the web app, as the head-office administrator (the whole group),
    /// for the first quarter of 2041, which no other test reports. Companies A and B of the test,
    /// reported on 1 January 2041 and sent to the head office: A's sale to B (600, approved on
    /// 15 January after the transaction on 10 January, valid to 31 March, at cost plus), B's sale to
    /// A (550, no approval, valid to 31 January, on 1 February, justified as at market) and A's bonus
    /// to B (100), whose nature the other-transaction master lists as not to be considered.
    /// </summary>
    public class ReportTests : IClassFixture<WebApplicationFactory<Program>>, IDisposable
    {
        /// <summary>
        /// The first quarter of 2041 as query text, appended to every report and export URL.
        /// </summary>
        private const string Period = "StartDate=2041-01-01&EndDate=2041-03-31";
        private readonly WebApplicationFactory<Program> _factory;
        private readonly string prefix = new string(Guid.NewGuid().ToString("N")[..8].Select(c => (char)('A' + c % 26)).ToArray());
        /// <summary>
        /// SR_NOs of the three seeded transactions, each read back right after its insert.
        /// </summary>
        private readonly int sale, reverse, bonus;
        private string A => prefix + "A";
        private string B => prefix + "B";

        public ReportTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
            TestRepository.Reset();
            // Both companies sit under HO001, so the head-office administrator sees them.
            Execute("INSERT INTO TBL_SUBSIDARY_MASTER (ENTITY_CODE, PARENT_RELATION) VALUES (:a, 'HO001'), (:b, 'HO001')", ("a", A), ("b", B));
            // The test's bonus nature is listed under NOT_CONSIDER; this is what moves the bonus
            // from report 3 to report 4.
            Execute("INSERT INTO TBL_REPORTING_LIST (CONSIDER, NOT_CONSIDER) VALUES ('Dividend', :n)", ("n", prefix + "Bonus"));
            // After the date come the approval id, approval date, valid-till date, basis of ALP
            // and justification; the final 1 is the record status.
            sale = Transaction(A, B, "Sale", 600, new DateTime(2041, 1, 10), "AP1", new DateTime(2041, 1, 15), new DateTime(2041, 3, 31), "Cost plus", null, 1);
            // This sale has no approval and is dated 1 February, after its valid-till of 31
            // January; the MIS reports pick it out.
            reverse = Transaction(B, A, "Sale", 550, new DateTime(2041, 2, 1), null, null, new DateTime(2041, 1, 31), null, "Market", 1);
            bonus = Transaction(A, B, prefix + "Bonus", 100, new DateTime(2041, 1, 20), "AP2", null, null, "Cost plus", null, 1);
        }

        public void Dispose()
        {
            Execute("DELETE FROM TBL_RELATED_PARTY_DETAILS WHERE PARTY_ENTITY_CODE IN (:a, :b)", ("a", A), ("b", B));
            Execute("DELETE FROM TBL_SUBSIDARY_MASTER WHERE ENTITY_CODE IN (:a, :b)", ("a", A), ("b", B));
            Execute("DELETE FROM TBL_REPORTING_LIST WHERE NOT_CONSIDER = :n", ("n", prefix + "Bonus"));
            // Only one test adds this relationship, so in the other tests this delete matches
            // nothing.
            Execute("DELETE FROM TBL_RELATIONSHIP_DROPDOWN WHERE RELATIONSHIP = :r", ("r", prefix + "Rel"));
        }

        [Fact]
        public async Task ReportPagesOfferTheirReportsAndPeriods()
        {
            HttpClient client = await SignedIn(_factory);

            Assert.Contains("<option value=\"2\">Merged</option>", await client.GetStringAsync("/Report/Report"));
            Assert.Contains("<option value=\"7\">Related party disclosure as per IND AS 24</option>", await client.GetStringAsync("/Report/CompanyDisclosureReport"));
            Assert.Contains("<option value=\"5\">Mismatch</option>", await client.GetStringAsync("/Report/MismatchReport"));
            Assert.Contains("<option value=\"10\">Transactions not approved</option>", await client.GetStringAsync("/Report/MIS"));
            // periodId 2 splits the year into quarters, and the second entry runs from April to
            // June.
            JArray quarters = JArray.Parse(await (await client.PostAsync("/Report/GetFrequencyOptions", Form(("periodId", "2"), ("year", "2041")))).Content.ReadAsStringAsync());
            Assert.Equal(("Q2", "2041-04-01", "2041-06-30"), ((string)quarters[1]["Value"], (string)quarters[1]["StartDate"], (string)quarters[1]["EndDate"]));
        }

        [Fact]
        public async Task ReportsWaitForDraftsThenCollateMergeAndSplitTheConsidered()
        {
            HttpClient client = await SignedIn(_factory);
            // A status 0 draft in the period makes report 1 return only drafts, as a workbook.
            // Once the update sets it to 1, the collated list holds all four rows.
            int draft = Transaction(A, B, "Rent", 10, new DateTime(2041, 1, 5), null, null, null, null, null, 0);

            ExcelWorksheet drafts = await Sheet(client, $"/Report/LoadReportsList?{Period}&RptType=1");
            Assert.Equal(("SR_NO", draft.ToString()), (drafts.Cells[1, 1].Text, drafts.Cells[2, 1].Text));
            Execute("UPDATE TBL_RELATED_PARTY_DETAILS SET RECORD_STATUS = 1 WHERE SR_NO = :s", ("s", draft));

            // Expected rows per type: 1 holds all four, 2 drops the reverse sale, 3 drops the
            // bonus and 4 holds only the bonus.
            Assert.Equal(new[] { sale, reverse, bonus, draft }, await Mine(client, 1));
            Assert.Equal(new[] { sale, bonus, draft }, await Mine(client, 2));
            Assert.Equal(new[] { sale, reverse, draft }, await Mine(client, 3));
            Assert.Equal(new[] { bonus }, await Mine(client, 4));
        }

        [Fact]
        public async Task MovedTransactionChangesConsideredReport()
        {
            HttpClient client = await SignedIn(_factory);

            // Moving the sale with RptType 4 puts it into the not-considered report and takes it
            // out of the considered one.
            JObject reply = await Post(client, "/Report/MoveRecordData", ("RptDate", "2041-01-01"), ("RptType", "4"), ("Srno", sale.ToString()));

            Assert.Equal(sale, (int)reply["Srno"]);
            Assert.Equal(new[] { sale, bonus }, await Mine(client, 4));
            Assert.Equal(new[] { reverse }, await Mine(client, 3));
        }

        [Fact]
        public async Task MismatchListsBothSidesAndTheDifferenceAndExportsThem()
        {
            HttpClient client = await SignedIn(_factory);

            JToken[] rows = (await Report(client, 5))["reports"].ToArray();
            // The sale, then the reverse sale, then a DIFFERENCE row of 600 - 550 = 50 appear in
            // consecutive rows.
            int first = Array.FindIndex(rows, r => (int)r["SR_NO"] == sale);
            Assert.Equal((reverse, "DIFFERENCE", 50.0), ((int)rows[first + 1]["SR_NO"], (string)rows[first + 2]["DETAIL_OF_RELATED_PARTY_TRANSACTION"], (double)rows[first + 2]["VALUE_OF_TRANSACTION"]));

            ExcelWorksheet sheet = await Sheet(client, $"/Report/ExportToExcelMisMatchReports?{Period}&RptType=5&RptDate=2041-01-01");
            // Export data starts at sheet row 8. The sale's row is found by company A and nature
            // Sale, and the DIFFERENCE row lies two rows below it.
            int row = Enumerable.Range(8, sheet.Dimension.End.Row - 7).Single(r => sheet.Cells[r, 2].Text == A && sheet.Cells[r, 6].Text == "Sale");
            Assert.Equal(("DIFFERENCE", "50"), (sheet.Cells[row + 2, 7].Text, sheet.Cells[row + 2, 8].Text));
        }

        [Fact]
        public async Task DisclosureReportsSumTheRelationshipsAndTypes()
        {
            HttpClient client = await SignedIn(_factory);

            // Rows are matched on the transaction type every seeded transaction shares.
            JToken summary = (await Report(client, 6))["reports"].Single(r => (string)r["REPORTING_HEAD"] == prefix + "Type");
            JToken balances = (await Report(client, 7))["reports"].Single(r => (string)r["REPORTING_HEAD"] == prefix + "Type");

            Assert.Equal("Associate", (string)summary["RP_TYPE"]);
            // Each of the three transactions has opening 10 and closing 20, so the sums are 30 and
            // 60.
            Assert.Equal((30m, 60m), ((decimal)balances["OPENING"], (decimal)balances["CLOSING"]));
        }

        [Fact]
        public async Task MisReportsPickTheirTransactions()
        {
            HttpClient client = await SignedIn(_factory);

            // From report 8 on, reports holds the rows as a JSON string that is parsed again. The
            // three seeded rows sum to 600 + 550 + 100 = 1250.
            JToken[] byParty = JArray.Parse((string)(await Report(client, 8))["reports"]).Where(r => ((string)r["PARTY_ENTITY_CODE"]).StartsWith(prefix)).ToArray();
            Assert.Equal((3, 1250m), (byParty.Length, byParty.Sum(r => (decimal)r["VALUE_OF_TRANSACTION"])));
            // Each report type is paired with the SR_NOs, in order, that it must list for this
            // test.
            foreach (var (type, expected) in new[] { (9, new[] { sale }), (10, new[] { reverse }), (11, new[] { reverse }), (12, new[] { reverse }),
                                                     (13, new[] { sale, bonus }), (14, new[] { reverse }) })
            {
                JArray rows = JArray.Parse((string)(await Report(client, type))["reports"]);
                Assert.Equal(expected, rows.Where(r => ((string)r["PARTY_ENTITY_CODE"]).StartsWith(prefix)).Select(r => (int)r["SR_NO"]));
            }
        }

        /// <summary>Uploaded on the data preparation page, for its first quarter of 2026.</summary>
        [Fact]
        public async Task UploadedTransactionWithoutAnApprovalIsNotBeyondValidity()
        {
            HttpClient client = await SignedIn(_factory);
            Execute("INSERT INTO TBL_RELATIONSHIP_DROPDOWN (RELATIONSHIP) VALUES (:r)", ("r", prefix + "Rel"));
            // The rows differ only in amount. The 300 row gets an approval valid till 31 January
            // though its transaction is on 15 February, and the 400 row has no approval at all.
            object[] late = DataPreparationTests.Transaction(A, prefix + "Rel", 300, "15/02/2026", "0"), unapproved = DataPreparationTests.Transaction(A, prefix + "Rel", 400, "15/02/2026", "0");
            (late[29], unapproved[29]) = ("AC1-31/01/2026", null);

            Assert.Equal("Excel file uploaded successfully", (string)(await DataPreparationTests.Upload(client, late, unapproved))["message"]);

            // Report 11 must list the 300 row, which is past its approval's validity, but not the
            // 400 row, which has no approval.
            JArray rows = JArray.Parse((string)JObject.Parse(await client.GetStringAsync("/Report/LoadReportsList?StartDate=2026-01-01&EndDate=2026-03-31&RptType=11"))["reports"]);
            Assert.Equal(new[] { 300.0 }, rows.Where(r => (string)r["PARTY_ENTITY_CODE"] == A).Select(r => (double)r["VALUE_OF_TRANSACTION"]));
        }

        [Fact]
        public async Task ExportsFillTheTemplateOrASheetOfTheReport()
        {
            HttpClient client = await SignedIn(_factory);

            ExcelWorksheet collated = await Sheet(client, $"/Report/ExportToExcelReports?{Period}&RptType=1");
            ExcelWorksheet notApproved = await Sheet(client, $"/Report/ExportToExcelReports?{Period}&RptType=10");

            // The collated export writes data from sheet row 8, and the sale is found by its SR_NO
            // in column 1.
            int row = Enumerable.Range(8, collated.Dimension.End.Row - 7).Single(r => collated.Cells[r, 1].Text == sale.ToString());
            // The sheet is named Collated, dates come out as dd/MM/yyyy, and column 30 joins the
            // approval id with the valid-till date.
            Assert.Equal(("Collated", "600", "10/01/2041", "AP1-31/03/2041"), (collated.Name, collated.Cells[row, 13].Text, collated.Cells[row, 26].Text, collated.Cells[row, 30].Text));
            Assert.Equal("Transactions not Approved", notApproved.Name);
            // The MIS exports put data from row 2, below a single header row.
            Assert.Contains(Enumerable.Range(2, notApproved.Dimension.End.Row - 1), r => notApproved.Cells[r, 1].Text == reverse.ToString());
            foreach (var (type, expected) in new[] { (12, new[] { reverse }), (13, new[] { sale, bonus }), (14, new[] { reverse }) })
            {
                ExcelWorksheet sheet = await Sheet(client, $"/Report/ExportToExcelReports?{Period}&RptType={type}");
                Assert.Equal(expected, Enumerable.Range(2, sheet.Dimension.End.Row - 1).Where(r => sheet.Cells[r, 2].Text.StartsWith(prefix)).Select(r => int.Parse(sheet.Cells[r, 1].Text)));
            }
        }

        [Fact]
        public async Task SendToHoSendsTheUsersDraftsOfTheDate()
        {
            HttpClient client = await SignedIn(_factory);
            int draft = Transaction(A, B, "Rent", 10, new DateTime(2041, 1, 5), null, null, null, null, null, 0);

            // Sending for 1 January 2041 must move the new draft to status 1.
            Assert.Equal("Records sent succesfully.", (string)(await Post(client, "/Report/sendToHO", ("RptDate", "2041-01-01")))["message"]);
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT RECORD_STATUS FROM TBL_RELATED_PARTY_DETAILS WHERE SR_NO = :s", ("s", draft))));
        }

        [Fact]
        public async Task SalientTermsAreSavedOnTheTransaction()
        {
            JObject reply = await Post(await SignedIn(_factory), "/Report/UpdateData", ("srNo", sale.ToString()), ("salientTerms", "Monthly invoices"),
                ("justification", "Market price"), ("approvalDate", "2041-01-12"));

            Assert.Equal("Data updated successfully.", (string)reply["message"]);
            // The three fields are joined in SQL so that one scalar checks them all, with the date
            // as YYYY-MM-DD.
            Assert.Equal("Monthly invoices|Market price|2041-01-12", Scalar("SELECT BREIF_PARTICULAR_OF_TRANSACTION || '|' || JUSTIFICATION_FOR_ALP || '|' || " +
                "to_char(APPROVAL_DATE, 'YYYY-MM-DD') FROM TBL_RELATED_PARTY_DETAILS WHERE SR_NO = :s", ("s", sale)));
        }

        /// <summary>
        /// Inserts one transaction with opening 10, closing 20, reporting date 1 January 2041 and
        /// user admin, and returns its SR_NO.
        /// </summary>
        private int Transaction(string party, string counterparty, string nature, double value, DateTime date, string approvalId, DateTime? approvalDate,
            DateTime? validTill, string basisOfAlp, string justification, int status)
        {
            Execute("INSERT INTO TBL_RELATED_PARTY_DETAILS (PARTY_ENTITY_CODE, COUNTERPARTY_ENTITY_CODE, RELATION_OF_COUNTERPARTY, " +
                    "TYPE_OF_RELATED_PARTY_TRANSACTION, NATURE_OF_TRANSACTION, VALUE_OF_TRANSACTION, OPENING_BAL, CLOSING_BAL, TRANSACTION_DATE, " +
                    "APPROVAL_ID, APPROVAL_DATE, APPROVAL_VALID_TILL, BASIC_OF_ALP, JUSTIFICATION_FOR_ALP, RECORD_STATUS, REPORTING_DATE, USER_ID) " +
                    "VALUES (:p, :c, 'Associate', :t, :n, :v, 10, 20, :d, :ai, :ad, :vt, :alp, :j, :s, :r, 'admin')",
                ("p", party), ("c", counterparty), ("t", prefix + "Type"), ("n", nature), ("v", value), ("d", date), ("ai", approvalId),
                ("ad", approvalDate), ("vt", validTill), ("alp", basisOfAlp), ("j", justification), ("s", status), ("r", new DateTime(2041, 1, 1)));
            // The new row's SR_NO is read back as the highest one for its party.
            return Convert.ToInt32(Scalar("SELECT max(SR_NO) FROM TBL_RELATED_PARTY_DETAILS WHERE PARTY_ENTITY_CODE = :p", ("p", party)));
        }

        /// <summary>
        /// Fetches the report list as JSON; callers parse reports again for the types that return
        /// it as a string.
        /// </summary>
        private static async Task<JObject> Report(HttpClient client, int type) =>
            JObject.Parse(await client.GetStringAsync($"/Report/LoadReportsList?{Period}&RptType={type}"));

        /// <summary>The SR_NOs of this test's transactions in report type.</summary>
        private async Task<int[]> Mine(HttpClient client, int type) =>
            (await Report(client, type))["reports"].Where(r => ((string)r["PARTY_ENTITY_CODE"])?.StartsWith(prefix) == true).Select(r => (int)r["SR_NO"]).ToArray();

        /// <summary>
        /// Builds a URL-encoded form body from name and value pairs, as GetFrequencyOptions
        /// expects.
        /// </summary>
        private static FormUrlEncodedContent Form(params (string Name, string Value)[] fields) =>
            new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value)));
    }
}
