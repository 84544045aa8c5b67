/*
 * Exercises the dashboard's related-party endpoints through an in-process test server: upload,
 * listing, submission and approval, edit, delete and export. The constructor seeds an entity,
 * relationship and subsidiary user named from a random letter prefix, and Dispose removes the
 * database rows those names own. This lets tests share one database without seeing each other's
 * data. Most tests upload with Upload, which fills the downloaded sample workbook from row 8 and
 * posts it. They read the result back through List, which keeps only this test's entity. The
 * approval test needs the clerk to submit before the admin approves or rejects.
 */
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using Xunit;
using static LODR.Tests.DatabaseTests;
using static LODR.Tests.MasterTests;
using static LODR.Tests.SignInTests;

namespace LODR.Tests
{
    /// <summary>
    /// The related-party transaction jobs through the web app. Each test has its own entity (a
    /// subsidiary of the head office, at the master's latest reporting date, with no upload window
    /// set), relationship and subsidiary user, all starting with a prefix of letters, and deletes
    /// them afterwards. Uploads are for the first quarter of 2026.
    /// </summary>
    public class RelatedPartyTests : IClassFixture<WebApplicationFactory<Program>>, IDisposable
    {
        /// <summary>
        /// The quarter all uploads cover. Start is posted as each upload's StartDate and becomes
        /// the rows' reporting date, and End is posted as EndDate with every upload.
        /// </summary>
        private const string Start = "2026-01-01", End = "2026-03-31";
        private readonly WebApplicationFactory<Program> _factory;
        /// <summary>
        /// Takes eight hex digits of a new GUID and maps each to a capital letter by its char code
        /// modulo 26. For example '3' (code 51) gives 'A' + 25 = 'Z', and 'a' (97) gives 'A' + 19 =
        /// 'T', so the prefix holds only letters.
        /// </summary>
        private readonly string prefix = new string(Guid.NewGuid().ToString("N")[..8].Select(c => (char)('A' + c % 26)).ToArray());
        private string Entity => prefix + "A";
        private string Relation => prefix + "Sub";
        /// <summary>
        /// The clerk's login id is the prefix in lower case, which the list and export tests
        /// compare with USER_ID.
        /// </summary>
        private string Clerk => prefix.ToLowerInvariant();

        public RelatedPartyTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
            TestRepository.Reset();
            // The clerk is tied to this test's entity. Since each fact gets a new instance, every
            // test has its own user, entity and relationship.
            AddUser(Clerk, Entity, questionId: "1");
            // A reporting date of 31 March 2099 is what GetLatestDate is later checked against. No
            // LOCKOPNDATE or LOCKCLSDATE is set here, and the uploads in the other tests are
            // accepted.
            Execute("INSERT INTO TBL_SUBSIDARY_MASTER (ENTITY_CODE, NAME_OF_THE_ENTITY, PARENT_RELATION, REPORTING_DATE) VALUES (:c, 'Sub A', 'HO001', :d)",
                ("c", Entity), ("d", new DateTime(2099, 3, 31)));
            Execute("INSERT INTO TBL_RELATIONSHIP_DROPDOWN (RELATIONSHIP) VALUES (:r)", ("r", Relation));
        }

        public void Dispose()
        {
            // Every table is cleared by this test's entity or relationship, so nothing the test
            // wrote outlives it.
            foreach (string table in new[] { "TBL_RELATED_PARTY_DETAILS", "TBL_RELATED_PARTY_DETAILS_TEMP", "TBL_FINAL_CONSIDERED_SHEET" })
            {
                Execute($"DELETE FROM {table} WHERE PARTY_ENTITY_CODE = :c", ("c", Entity));
            }
            Execute("DELETE FROM TBL_SUBSIDARY_MASTER WHERE ENTITY_CODE = :c", ("c", Entity));
            Execute("DELETE FROM TBL_RELATIONSHIP_DROPDOWN WHERE RELATIONSHIP = :r", ("r", Relation));
        }

        [Fact]
        public async Task PageOffersTheUsersEntitiesAndTheMastersLists()
        {
            HttpClient client = await SignedIn(_factory, Clerk);
            string page = await client.GetStringAsync("/Dashboard/Home");

            Assert.Contains($"<option value=\"{Entity}\">Sub A</option>", page);
            Assert.Contains($"<option value=\"{Relation}\">{Relation}</option>", page);
            // Both the dashboard and the data preparation page must offer exactly the clerk in the
            // user drop-down, and no other user of the group.
            Assert.Equal(new[] { Clerk }, UserOptions(page));
            Assert.Equal(new[] { Clerk }, UserOptions(await client.GetStringAsync("/DataPreparation/Index")));
            Assert.Contains("href=\"/Dashboard/Home\"", await client.GetStringAsync("/Dashboard/Index"));
        }

        [Fact]
        public async Task UploadedSampleIsListedAsDraftsOfTheUser()
        {
            HttpClient client = await SignedIn(_factory, Clerk);

            // Three rows with distinct amounts; the list returns them in reverse upload order,
            // 1250.5, 750, 500.
            JObject reply = await Upload(client, Transaction("HO001", 500, "15/01/2026"), Transaction("SUBB", 750, "10/02/2026"), Transaction("HO001", 1250.5, "20/03/2026"));

            Assert.Equal("Excel file uploaded successfully", (string)reply["msg"]);
            JToken[] rows = await List(client, "All");
            Assert.Equal(new[] { 1250.5, 750, 500 }, rows.Select(r => (double)r["VALUE_OF_TRANSACTION"]));
            // Every uploaded row is a draft: RECORD_STATUS 0, editable, and owned by the clerk.
            Assert.All(rows, r => Assert.Equal((0, 1, Clerk), ((int)r["RECORD_STATUS"], (int)r["ISEDITABLE"], (string)r["USER_ID"])));
            // The reporting date is the posted StartDate, not the transaction date.
            Assert.Equal(DateTime.Parse(Start), (DateTime)rows[0]["REPORTING_DATE"]);
        }

        [Fact]
        public async Task UploadWithABadAmountIsRefusedWithTheErrorFile()
        {
            HttpClient client = await SignedIn(_factory, Clerk);
            object[] bad = Transaction("HO001", 500, "15/01/2026");
            // Index 12 is sheet column 13, the value of the transaction. The error row names sheet
            // row 8, column 13, the bad text and the message, and nothing is stored.
            bad[12] = "5x0";

            JObject reply = await Upload(client, bad);

            Assert.Equal("Invalid content found in excel file", (string)reply["msg"]);
            Assert.True((bool)reply["excelError"]);
            Assert.Equal(new[] { "8", "13", "5x0", "Invalid Value of transaction during the reporting period" }, await ErrorRow(client, "/Dashboard/DownloadExcelError", "Errors"));
            Assert.Empty(await List(client, "All"));
        }

        [Fact]
        public async Task StagedRowsOutsideThePeriodOrWithAnUnknownRelationshipAreRefused()
        {
            HttpClient client = await SignedIn(_factory, Clerk);
            object[] unknown = Transaction("HO001", 500, "15/01/2026");
            // Index 7 is the relationship column, and "Cousin" is not in the relationship dropdown
            // table.
            unknown[7] = "Cousin";

            // The first row is dated 10 April, outside the quarter, so both rows fail at the
            // staging check rather than in the Excel check.
            JObject reply = await Upload(client, Transaction("HO001", 750, "10/04/2026"), unknown);

            Assert.Equal("Validation error !", (string)reply["msg"]);
            // Only the first error row is compared: row 1 with the entity, the counterparty and
            // the out-of-period message, read from sheet Sheet1 of the error file.
            Assert.Equal(new[] { "1", Entity, "HO001", "Transaction date is outside the period" }, await ErrorRow(client, "/Dashboard/DownloadExcelError", "Sheet1"));
            Assert.Empty(await List(client, "All"));
        }

        [Fact]
        public async Task UploadOfAnUploadedPeriodAsksAndThenReplacesIt()
        {
            HttpClient client = await SignedIn(_factory, Clerk);
            await Upload(client, Transaction("HO001", 500, "15/01/2026"));

            JObject reply = await Upload(client, Transaction("HO001", 600, "16/01/2026"), Transaction("SUBB", 700, "17/01/2026"));

            // recordStatus 1 signals that the period already holds this user's rows; nothing is
            // replaced yet, so the list still shows only 500.
            Assert.Equal(1, (int)reply["recordStatus"]);
            Assert.Equal(new[] { 500.0 }, (await List(client, "All")).Select(r => (double)r["VALUE_OF_TRANSACTION"]));
            // Posting back the relatedPartyList the upload returned replaces the earlier 500 row
            // with the two new rows.
            reply = await PostJson(client, "/Dashboard/UpdateRelatedPartyDetails", reply["relatedPartyList"]);
            Assert.Equal("Excel file uploaded successfully", (string)reply["msg"]);
            Assert.Equal(new[] { 700.0, 600 }, (await List(client, "All")).Select(r => (double)r["VALUE_OF_TRANSACTION"]));
        }

        [Fact]
        public async Task HeadOfficeUploadForAnEntityGoesThroughTheHeadOfficeImport()
        {
            // As the head-office admin, the upload answers recordStatus 0 and the rows; they are
            // stored only once ImportRelatedPartyDetailsByHO receives them, under admin.
            HttpClient client = await SignedIn(_factory, "admin");

            JObject reply = await Upload(client, Transaction("HO001", 500, "15/01/2026"));
            Assert.Equal(0, (int)reply["recordStatus"]);
            reply = await PostJson(client, "/Dashboard/ImportRelatedPartyDetailsByHO", reply["relatedPartyList"]);

            Assert.True((bool)reply["obj"]);
            JToken row = Assert.Single(await List(client, Entity, "admin"));
            Assert.Equal("admin", (string)row["USER_ID"]);
        }

        [Fact]
        public async Task ListForAReportingDateShowsThatDatesRows()
        {
            HttpClient client = await SignedIn(_factory, Clerk);
            await Upload(client, Transaction("HO001", 500, "15/01/2026"));

            // The list for Start holds the upload because its reporting date is Start, while End
            // matches no rows and yields a message instead.
            JObject onStart = await Post(client, "/Dashboard/LoadRelatedPartyList", ("entityCode", Entity), ("reportingDate", Start), ("userid", ""));
            JObject otherDay = await Post(client, "/Dashboard/LoadRelatedPartyList", ("entityCode", Entity), ("reportingDate", End), ("userid", ""));

            Assert.Equal(500, (double)Assert.Single(onStart["dataList"])["VALUE_OF_TRANSACTION"]);
            Assert.Equal("No records are available for this subsidiary", (string)otherDay["msg"]);
        }

        [Fact]
        public async Task SubmittedRowsAreApprovedOrRejectedWithAReasonTheUserSees()
        {
            HttpClient clerk = await SignedIn(_factory, Clerk);
            await Upload(clerk, Transaction("HO001", 500, "15/01/2026"), Transaction("SUBB", 750, "10/02/2026"));
            // SR_NOs follow list order, so srNos[0] is the 750 row and srNos[1] the 500 row.
            int[] srNos = (await List(clerk, "All")).Select(r => (int)r["SR_NO"]).ToArray();
            // Status 1 submits to the head office; the admin then sets 3 (approve) on the first
            // row and 2 (reject, with a reason) on the second.
            Assert.Equal("Data Submitted to HO", (string)(await Status(clerk, srNos, 1, ""))["msg"]);

            HttpClient admin = await SignedIn(_factory, "admin");
            Assert.Equal("Data Approved", (string)(await Status(admin, srNos[..1], 3, ""))["msg"]);
            Assert.Equal("Data Rejected", (string)(await Status(admin, srNos[1..], 2, "Amount differs"))["msg"]);

            // The approved row is locked (ISEDITABLE 0), while the rejected row becomes editable
            // again.
            Assert.Equal(new[] { (3, 0), (2, 1) }, (await List(clerk, "All")).Select(r => ((int)r["RECORD_STATUS"], (int)r["ISEDITABLE"])));
            Assert.Equal("Amount differs", (string)JObject.Parse(await clerk.GetStringAsync("/Dashboard/ShowRejectionReason?srNo=" + srNos[1]))["msg"]);
            // A row that was never rejected gets a fixed message instead of a reason.
            Assert.Equal("Reason is not listed!", (string)JObject.Parse(await clerk.GetStringAsync("/Dashboard/ShowRejectionReason?srNo=" + srNos[0]))["msg"]);
        }

        [Fact]
        public async Task DeleteRemovesTheChosenRows()
        {
            HttpClient client = await SignedIn(_factory, Clerk);
            await Upload(client, Transaction("HO001", 500, "15/01/2026"), Transaction("SUBB", 750, "10/02/2026"));
            int srNo = (int)(await List(client, "All"))[0]["SR_NO"];

            // keyVal is a JSON array of SR_NOs; deleting the first listed row (750) leaves only
            // the 500 row.
            JObject reply = await Post(client, "/Dashboard/DeleteRelatedPartyContent", ("keyVal", $"[{srNo}]"));

            Assert.Equal("Records are deleted!", (string)reply["msg"]);
            Assert.Equal(new[] { 500.0 }, (await List(client, "All")).Select(r => (double)r["VALUE_OF_TRANSACTION"]));
        }

        [Fact]
        public async Task EditedRowKeepsItsPartiesAndTakesTheFormsValues()
        {
            HttpClient client = await SignedIn(_factory, Clerk);
            await Upload(client, Transaction("HO001", 500, "15/01/2026"));
            int srNo = (int)Assert.Single(await List(client, "All"))["SR_NO"];

            JObject loaded = JObject.Parse(await client.GetStringAsync("/Dashboard/LoadEditRecordData?Sr_no=" + srNo));
            JToken party = loaded["relatedParty"];
            Assert.Equal(new DateTime(2026, 1, 15), (DateTime)party["TRANSACTION_DATE"]);
            // The form model is a 37-entry string array posted as JSON. Per the asserts below,
            // index 30 lands in VALUE_OF_TRANSACTION, 12 in OPENING_BAL, 19 in NATURE, 25 in
            // RIL_ACM_APPROVAL, 26 in REIMBURSEMENT and 33 in TRANSACTION_DATE.
            string[] model = new string[37];
            model[0] = srNo.ToString();
            model[7] = (string)party["RELATION_OF_COUNTERPARTY"];
            (model[9], model[12], model[13], model[19], model[25], model[26], model[30], model[33]) = ("2500", "10", "20", "Term loan", "1.2345", "No", "800", "2026-02-10");
            // The loaded valid-till date, 31 March 2026 from the upload's AC1-31/03/2026, is sent
            // back unchanged and must survive the save.
            model[35] = ((DateTime)party["APPROVAL_VALID_TILL"]).ToString("yyyy-MM-dd");
            JObject saved = await Post(client, "/Dashboard/AddUpdateRecordData", ("Model", JsonConvert.SerializeObject(model)), ("Sr_No", srNo.ToString()));

            Assert.Equal("Record updated successfully", (string)saved["msg"]);
            party = JObject.Parse(await client.GetStringAsync("/Dashboard/LoadEditRecordData?Sr_no=" + srNo))["relatedParty"];
            // COUNTERPARTY_ENTITY_CODE stays HO001 although no model index supplies it.
            Assert.Equal(("HO001", 800, 10, "Term loan", 1.2345, "No"), ((string)party["COUNTERPARTY_ENTITY_CODE"], (double)party["VALUE_OF_TRANSACTION"],
                (double)party["OPENING_BAL"], (string)party["NATURE"], (double)party["RIL_ACM_APPROVAL"], (string)party["REIMBURSEMENT"]));
            Assert.Equal((new DateTime(2026, 2, 10), new DateTime(2026, 3, 31)), ((DateTime)party["TRANSACTION_DATE"], (DateTime)party["APPROVAL_VALID_TILL"]));
        }

        [Fact]
        public async Task ExportFillsTheTemplateFromRowEight()
        {
            HttpClient client = await SignedIn(_factory, Clerk);
            await Upload(client, Transaction("HO001", 500, "15/01/2026"));

            byte[] file = await client.GetByteArrayAsync($"/Dashboard/ExportToExcelRelatedParty?StartDate={Start}&EndDate={End}&entityCode={Entity}&userid={Clerk}");

            using var package = new ExcelPackage(new MemoryStream(file));
            ExcelWorksheet sheet = package.Workbook.Worksheets[0];
            Assert.Equal("PARTY_ENTITY_CODE", sheet.Cells[7, 2].Text);
            // Row 7 holds the column names and data starts at row 8. Column 30 joins the approval
            // id with the valid-till date as DateTime's default text in the current culture.
            Assert.Equal((Entity, "500", "AC1-" + new DateTime(2026, 3, 31)), (sheet.Cells[8, 2].Text, sheet.Cells[8, 13].Text, sheet.Cells[8, 30].Text));
            Assert.Equal(Clerk, sheet.Cells[8, 36].Text);
            // An empty row 9 shows that only the single upload was written.
            Assert.Equal("", sheet.Cells[9, 2].Text);
        }

        [Fact]
        public async Task ExportOfAllUsersGivesASubsidiaryUserOnlyTheirOwnRows()
        {
            // A second user of the same entity uploads 900 first. The clerk's all-users export
            // must still hold only the clerk's row at row 8, with row 9 empty.
            AddUser(Clerk + "b", Entity, questionId: "1");
            Assert.Equal("Excel file uploaded successfully", (string)(await Upload(await SignedIn(_factory, Clerk + "b"), Transaction("HO001", 900, "15/01/2026")))["msg"]);
            HttpClient client = await SignedIn(_factory, Clerk);
            await Upload(client, Transaction("HO001", 500, "15/01/2026"));

            byte[] file = await client.GetByteArrayAsync($"/Dashboard/ExportToExcelRelatedParty?StartDate={Start}&EndDate={End}&entityCode=All&userid=All");

            using var package = new ExcelPackage(new MemoryStream(file));
            ExcelWorksheet sheet = package.Workbook.Worksheets[0];
            Assert.Equal((Clerk, ""), (sheet.Cells[8, 36].Text, sheet.Cells[9, 36].Text));
        }

        [Fact]
        public async Task DateHelpersGiveTheYearTheLatestMasterDateAndWhetherRowsExist()
        {
            HttpClient client = await SignedIn(_factory, Clerk);

            // periodId 3 for year 2026 gives the whole calendar year.
            JObject range = await Post(client, "/Dashboard/GetDateRange", ("periodId", "3"), ("frequency", ""), ("year", "2026"));
            Assert.Equal(("2026-01-01", "2026-12-31"), ((string)range["startDate"], (string)range["endDate"]));
            // This test's entity carries 31 March 2099, returned as plain text in dd-MMM-yyyy
            // form.
            Assert.Equal("31-Mar-2099", await client.GetStringAsync("/Dashboard/GetLatestDate"));
            Assert.False((bool)(await Post(client, "/Dashboard/CheckRelatedPartyListByDate", ("StartDate", "2099-01-01"), ("EndDate", "2099-12-31")))["obj"]);
            await Upload(client, Transaction("HO001", 500, "15/01/2026"));
            Assert.True((bool)(await Post(client, "/Dashboard/CheckRelatedPartyListByDate", ("StartDate", Start), ("EndDate", End)))["obj"]);
        }

        [Fact]
        public async Task UploadIsRefusedOutsideTheUploadWindow()
        {
            HttpClient client = await SignedIn(_factory, Clerk);
            // The window closed yesterday, so today falls outside it.
            Execute("UPDATE TBL_SUBSIDARY_MASTER SET LOCKOPNDATE = :o, LOCKCLSDATE = :c WHERE ENTITY_CODE = :e",
                ("o", DateTime.Today.AddDays(-10)), ("c", DateTime.Today.AddDays(-1)), ("e", Entity));

            JObject reply = await Upload(client, Transaction("HO001", 500, "15/01/2026"));

            Assert.Equal("Period is lock kindly  contact admin .", (string)reply["msg"]);
            Assert.Empty(await List(client, "All"));
        }

        [Fact]
        public async Task InstanceUploadFillsTheConsideredSheetOrGivesItsErrorFile()
        {
            HttpClient client = await SignedIn(_factory, "admin");
            // An instance upload takes the first 25 columns of an upload row, and End is posted as
            // reportingDate instead of StartDate.
            object[] row = Transaction("HO001", 500, "15/01/2026")[..25];

            JObject reply = await Upload(client, "/Dashboard/ImportInstanceDataFile", "/Dashboard/DownloadInstanceSampleInputFile", ("reportingDate", End), row);

            Assert.Equal("Excel file uploaded successfully.", (string)reply["msg"]);
            Assert.Equal(Relation, Scalar("SELECT RELATION_OF_COUNTERPARTY FROM TBL_FINAL_CONSIDERED_SHEET WHERE PARTY_ENTITY_CODE = :c", ("c", Entity)));
            // Blanking the relationship makes the same file fail, and the first cell of its error
            // row names sheet row 8.
            row[7] = null;
            reply = await Upload(client, "/Dashboard/ImportInstanceDataFile", "/Dashboard/DownloadInstanceSampleInputFile", ("reportingDate", End), row);
            Assert.True((bool)reply["excelError"]);
            Assert.Equal("8", (await ErrorRow(client, "/Dashboard/DownloadInstanceExcelError", "Errors"))[0]);
        }

        /// <summary>Columns 1-35 of the upload: the test's entity with a counterparty, amounts and dates as texts.</summary>
        private object[] Transaction(string counterparty, double value, string transactionDate) => new object[]
        {
            null, Entity, "Sub A", "ABCDE1234F", counterparty, "Counterparty", "ABCDE0000H", Relation, "Sale of goods", "Goods",
            "1000", "Approved", value.ToString(), "0", "0", null, null, null, null, null, null, null, null, null, null, transactionDate,
            "Sale of goods", "Cost plus method", "Omnibus-Audit Committee", "AC1-31/03/2026", "0", null, "Income", "01/01/2026", null
        };

        /// <summary>The login ids the page's user drop-down offers.</summary>
        internal static string[] UserOptions(string page) =>
            Regex.Matches(Regex.Match(page, "<select id=\"user\".*?</select>", RegexOptions.Singleline).Value, "<option value=\"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// The default upload goes to the dashboard import with that page's own sample and posts
        /// Start as StartDate.
        /// </summary>
        private static Task<JObject> Upload(HttpClient client, params object[][] rows) =>
            Upload(client, "/Dashboard/ImportDataFile", "/Dashboard/DownloadSampleInputFile", ("StartDate", Start), rows);

        /// <summary>The page's sample file with these rows from row 8, posted with the period (or the reporting date).</summary>
        private static async Task<JObject> Upload(HttpClient client, string url, string sample, (string Name, string Value) date, params object[][] rows)
        {
            // The sample is fetched from the server on every call so the rows are written into its
            // current template. End is always posted as EndDate, even for the instance import.
            var form = new MultipartFormDataContent
            {
                { new ByteArrayContent(Filled(await client.GetByteArrayAsync(sample), 8, rows)), "postedFiles", "transactions.xlsx" },
                { new StringContent(date.Value), date.Name },
                { new StringContent(End), "EndDate" }
            };
            // The reply is parsed as JSON whatever the status code.
            return JObject.Parse(await (await client.PostAsync(url, form)).Content.ReadAsStringAsync());
        }

        private async Task<JToken[]> List(HttpClient client, string entityCode, string userId = "")
        {
            JObject reply = JObject.Parse(await client.GetStringAsync(
                $"/Dashboard/LoadRelatedPartyList?entityCode={entityCode}&startDate={Start}&endDate={End}&userId={userId}&excelUpload=false&DetailFlag=0"));
            // Rows of other entities are dropped; a reply with no dataList gives an empty array.
            return reply["dataList"]?.Where(r => (string)r["PARTY_ENTITY_CODE"] == Entity).ToArray() ?? Array.Empty<JToken>();
        }

        /// <summary>
        /// keyVal carries the SR_NOs as a JSON array. recordStatus 1 submits, 2 rejects and 3
        /// approves, as the approval test shows.
        /// </summary>
        private static Task<JObject> Status(HttpClient client, int[] srNos, int recordStatus, string reason) =>
            Post(client, "/Dashboard/SubmitDataFile", ("keyVal", JsonConvert.SerializeObject(srNos)), ("recordStatus", recordStatus.ToString()), ("reasonNotes", reason));

        /// <summary>What the page sends back after the upload's question: the rows it was handed and the period.</summary>
        private static async Task<JObject> PostJson(HttpClient client, string url, JToken rows)
        {
            // The JSON body carries the returned rows as RelatedPartyList, with the quarter's
            // dates as strings.
            string body = new JObject { ["RelatedPartyList"] = rows, ["StartDate"] = Start, ["EndDate"] = End }.ToString();
            var content = new StringContent(body, System.Text.Encoding.UTF8, "application/json");
            return JObject.Parse(await (await client.PostAsync(url, content)).Content.ReadAsStringAsync());
        }
    }
}
