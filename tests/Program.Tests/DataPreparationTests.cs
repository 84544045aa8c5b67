/*
 * Drives the DataPreparation endpoints end to end. Each test signs in, seeds or uploads
 * related-party transactions for one entity, calls a page or JSON action, and reads the result
 * back through GetTableData or an exported sheet. The constructor registers the entity in the
 * subsidiary master and its relation in the relationship dropdown. Dispose deletes those rows
 * together with every transaction of the entity, so runs do not pile up data. Upload fills the
 * dashboard's sample workbook with rows built by Transaction. Both are internal static so other
 * test classes can reuse them.
 */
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
    /// The data preparation jobs through the web app, as the administrator, for an entity of the test
    /// (a subsidiary of the head office, code starting with a prefix of letters) in the first quarter of
    /// 2026. Each upload stays beside the earlier ones, told apart by its upload time, until one is kept.
    /// </summary>
    public class DataPreparationTests : IClassFixture<WebApplicationFactory<Program>>, IDisposable
    {
        /// <summary>
        /// The period sent with every upload, list and export. The seeded transactions fall inside
        /// it, and RefusedUploadsLeaveAnErrorFile dates one row after End so that it is rejected.
        /// </summary>
        private const string Start = "2026-01-01", End = "2026-03-31";
        private readonly WebApplicationFactory<Program> _factory;
        /// <summary>
        /// Eight random upper-case letters: each hex character of a GUID becomes 'A' plus its char
        /// code mod 26, so '0' (48) gives 'W' and 'a' (97) gives 'T'. The prefix keeps this
        /// instance's entity and relation apart from other tests that share the database.
        /// </summary>
        private readonly string prefix = new string(Guid.NewGuid().ToString("N")[..8].Select(c => (char)('A' + c % 26)).ToArray());
        private string Entity => prefix + "A";
        private string Relation => prefix + "Sub";

        public DataPreparationTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
            TestRepository.Reset();
            // The entity must exist in the master, with HO001 as parent, before the page offers it
            // or an upload names it.
            Execute("INSERT INTO TBL_SUBSIDARY_MASTER (ENTITY_CODE, NAME_OF_THE_ENTITY, PARENT_RELATION, REPORTING_DATE) VALUES (:c, 'Sub A', 'HO001', :d)",
                ("c", Entity), ("d", new DateTime(2099, 3, 31)));
            // Seeded and uploaded rows carry this relation in their relation column, so it is
            // added as a dropdown value first.
            Execute("INSERT INTO TBL_RELATIONSHIP_DROPDOWN (RELATIONSHIP) VALUES (:r)", ("r", Relation));
        }

        public void Dispose()
        {
            // Rows are removed from both the kept table and the temp table by entity code alone.
            // Whatever a test seeded or uploaded for this entity goes, whatever its upload time or
            // user.
            foreach (string table in new[] { "TBL_RELATED_PARTY_DETAILS", "TBL_RELATED_PARTY_DETAILS_TEMP" })
            {
                Execute($"DELETE FROM {table} WHERE PARTY_ENTITY_CODE = :c", ("c", Entity));
            }
            // The master and dropdown rows are deleted after the transactions that name them.
            Execute("DELETE FROM TBL_SUBSIDARY_MASTER WHERE ENTITY_CODE = :c", ("c", Entity));
            Execute("DELETE FROM TBL_RELATIONSHIP_DROPDOWN WHERE RELATIONSHIP = :r", ("r", Relation));
        }

        [Fact]
        public async Task PageOffersTheUsersEntities()
        {
            // With a second user on the entity, the user filter is expected to show exactly 'All'
            // and this user, not the signed-in administrator.
            AddUser("clerk", Entity, questionId: "1");
            string page = await (await SignedIn(_factory)).GetStringAsync("/DataPreparation/Index");

            Assert.Contains($"<option value=\"{Entity}\">", page);
            Assert.Equal(new[] { "All", "clerk" }, RelatedPartyTests.UserOptions(page));
            Assert.Contains("/DataPreparation/ImportDataFile", page);
        }

        [Fact]
        public async Task UploadStaysBesideTheEarlierUpload()
        {
            HttpClient client = await SignedIn(_factory);
            // Seeds an earlier upload of 100 with a fixed upload time, so the new upload carries a
            // different time and both sets stay.
            Earlier(100, "01-Jan-26 09:00");

            JObject reply = await Upload(client, Transaction(500, "15/01/2026", "2.5"));

            Assert.Equal("Excel file uploaded successfully", (string)reply["message"]);
            // GetTableNames lists the entity's uploads in the period. The seeded one comes second,
            // after the new upload.
            JToken[] uploads = (await Post(client, "/DataPreparation/GetTableNames", ("subType", Entity), ("Sdate", Start), ("Edate", End)))["data"]["UploadData"].ToArray();
            Assert.Equal(2, uploads.Length);
            Assert.Equal("01-Jan-26 09:00", (string)uploads[1]["UPLOAD_DATE"]);
            // Rows are sorted by SR_NO, so the seeded row comes first. It has value 100 and no
            // approval set, which reads as 0. The uploaded row follows with 500 and the 2.5 from
            // the approval column.
            Assert.Equal(new[] { (100.0, 0.0), (500, 2.5) }, (await Rows(client)).Select(r => ((double)r["VALUE_OF_TRANSACTION"], (double)r["ACM_APPROVAL"])));
        }

        [Fact]
        public async Task KeepingAnUploadDeletesTheOthersOfItsParties()
        {
            HttpClient client = await SignedIn(_factory);
            Earlier(100, "01-Jan-26 09:00");
            Earlier(200, "02-Jan-26 09:00");

            // Names the second upload's time as the one to keep, with Flage "1". Afterwards only
            // its 200 row remains, and the 100 of the first upload is gone.
            JObject reply = await Post(client, "/DataPreparation/UpdateTable", ("Updated_Date", "02-Jan-26 09:00"), ("tableName", Entity), ("Flage", "1"),
                ("SDate", Start), ("EDate", End), ("ReturnCode", Start));

            Assert.Equal("Record Updated successfully!", (string)reply["tName"]);
            Assert.Equal(200, (double)Assert.Single(await Rows(client))["VALUE_OF_TRANSACTION"]);
        }

        [Fact]
        public async Task RefusedUploadsLeaveAnErrorFile()
        {
            HttpClient client = await SignedIn(_factory);

            // A non-numeric approval is refused and rErr is set. The error file's first three
            // columns give row 8 (the first data row), column 31 (index 30 of the Transaction
            // array) and the bad value.
            JObject badCell = await Upload(client, Transaction(500, "15/01/2026", "abc"));
            Assert.True((bool)badCell["rErr"]);
            Assert.Equal(new[] { "8", "31", "abc" }, (await ErrorRow(client, "/DataPreparation/DownloadExcelError", "Errors"))[..3]);

            // A transaction date after End refuses the whole file. The reply asks for a redirect,
            // and the error file's Sheet1 names the entity.
            JObject outsidePeriod = await Upload(client, Transaction(500, "15/06/2026", "0"));
            Assert.True((bool)outsidePeriod["redirect"]);
            Assert.Contains(Entity, await ErrorRow(client, "/DataPreparation/DownloadExcelError", "Sheet1"));
            // Neither refused upload reached the table.
            Assert.Empty(await Rows(client));
        }

        [Fact]
        public async Task EditedTransactionIsSaved()
        {
            HttpClient client = await SignedIn(_factory);
            await Upload(client, Transaction(500, "15/01/2026", "2.5"));
            // The single row's SR_NO identifies it for both the edit load and the save.
            int srNo = (int)Assert.Single(await Rows(client))["SR_NO"];

            // The edit load reports the approval as RIL_ACM_APPROVAL, where the list reads
            // ACM_APPROVAL.
            JToken party = JObject.Parse(await client.GetStringAsync("/DataPreparation/LoadEditRecordData?Sr_no=" + srNo))["lData"];
            Assert.Equal(2.5, (double)party["RIL_ACM_APPROVAL"]);
            // The save takes 37 positional strings, and only the slots set here are filled. Slot 0
            // holds the SR_NO of the row to change.
            string[] model = new string[37];
            model[0] = srNo.ToString();
            // The relation is sent back unchanged from the loaded record.
            model[7] = (string)party["RELATION_OF_COUNTERPARTY"];
            (model[9], model[12], model[13], model[25], model[30], model[33]) = ("2500", "10", "20", "1.5", "800", "2026-02-10");
            // Sent back in yyyy-MM-dd form as loaded. After saving, the row's validity reads as
            // the last day of the period.
            model[35] = ((DateTime)party["APPROVAL_VALID_TILL"]).ToString("yyyy-MM-dd");
            JObject saved = await Post(client, "/DataPreparation/AddUpdateRecordData", ("Model", JsonConvert.SerializeObject(model)), ("Sr_No", srNo.ToString()));

            Assert.Equal("Record updated successfully", (string)saved["message"]);
            JToken row = (await Rows(client))[0];
            // Slot 30 becomes VALUE_OF_TRANSACTION (800) and slot 25 becomes ACM_APPROVAL (1.5).
            Assert.Equal((800, 1.5, new DateTime(2026, 3, 31)), ((double)row["VALUE_OF_TRANSACTION"], (double)row["ACM_APPROVAL"], (DateTime)row["APPROVAL_VALID_TILL"]));
        }

        [Fact]
        public async Task DeletedTransactionLeavesTheList()
        {
            HttpClient client = await SignedIn(_factory);
            Earlier(100, "01-Jan-26 09:00");
            int srNo = (int)Assert.Single(await Rows(client))["SR_NO"];

            // DeleteRecord takes a JSON body rather than a form, with the row's number under
            // colValues as sR_NO.
            var body = new StringContent(new JObject { ["colValues"] = new JObject { ["sR_NO"] = srNo } }.ToString(), System.Text.Encoding.UTF8, "application/json");
            JObject reply = JObject.Parse(await (await client.PostAsync("/DataPreparation/DeleteRecord", body)).Content.ReadAsStringAsync());

            Assert.Equal("Record deleted successfully.", (string)reply["msg"]);
            Assert.Empty(await Rows(client));
        }

        [Fact]
        public async Task ExportListsThePeriodsTransactions()
        {
            HttpClient client = await SignedIn(_factory);
            Earlier(100, "01-Jan-26 09:00");

            // Row 8 is the first data row of the export: column 2 holds the entity and column 13
            // the value. An empty row 9 shows that only the one seeded transaction is listed.
            ExcelWorksheet sheet = await AcmTests.Sheet(client, $"/DataPreparation/ExportToExcelRelatedParty?StartDate={Start}&EndDate={End}&entityCode={Entity}&userid=admin");

            Assert.Equal((Entity, "100"), (sheet.Cells[8, 2].Text, sheet.Cells[8, 13].Text));
            Assert.Equal("", sheet.Cells[9, 2].Text);
        }

        [Fact]
        public async Task ExportOfAllUsersGivesASubsidiaryUserOnlyTheirOwnRows()
        {
            AddUser("clerk", Entity, questionId: "1");
            HttpClient client = await SignedIn(_factory, "clerk");
            // The administrator's seeded 100 belongs to the same entity as the clerk's upload of
            // 500.
            Earlier(100, "01-Jan-26 09:00");
            await Upload(client, Transaction(500, "15/01/2026", "2.5"));

            // With entity and user both 'All', the clerk's export holds only the clerk's own 500
            // row, with the user in column 36. The administrator's 100 is left out.
            ExcelWorksheet sheet = await AcmTests.Sheet(client, $"/DataPreparation/ExportToExcelRelatedParty?StartDate={Start}&EndDate={End}&entityCode=All&userid=All");

            Assert.Equal(("500", "clerk"), (sheet.Cells[8, 13].Text, sheet.Cells[8, 36].Text));
            Assert.Equal("", sheet.Cells[9, 2].Text);
        }

        /// <summary>An upload of the administrator made before the test, of one transaction of this value.</summary>
        private void Earlier(double value, string uploadDate) =>
            Execute("INSERT INTO TBL_RELATED_PARTY_DETAILS (PARTY_ENTITY_CODE, NAME_OF_PARTY, COUNTERPARTY_ENTITY_CODE, NAME_OF_COUNTERPARTY, " +
                    "RELATION_OF_COUNTERPARTY, NATURE_OF_TRANSACTION, VALUE_OF_TRANSACTION, TRANSACTION_DATE, REPORTING_DATE, UPLOAD_DATE, " +
                    "USER_ID, RECORD_STATUS) VALUES (:c, 'Sub A', 'HO001', 'Head Office', :r, 'Sale of goods', :v, :t, :s, :u, 'admin', 0)",
                ("c", Entity), ("r", Relation), ("v", value), ("t", new DateTime(2026, 1, 10)), ("s", new DateTime(2026, 1, 1)), ("u", uploadDate));

        /// <summary>
        /// Fills in this instance's entity and relation.
        /// </summary>
        private object[] Transaction(double value, string transactionDate, string acmApproval) => Transaction(Entity, Relation, value, transactionDate, acmApproval);

        /// <summary>Columns 1-35 of the upload: the entity with the head office, the ACM approval, year and half-year to date.</summary>
        internal static object[] Transaction(string entity, string relation, double value, string transactionDate, string acmApproval) => new object[]
        {
            null, entity, "Sub A", "ABCDE1234F", "HO001", "Head Office", "ABCDE0000H", relation, "Sale of goods", "Goods",
            "1000", "Approved", value.ToString(), "0", "0", null, null, null, null, null, null, null, null, null, null, transactionDate,
            "Sale of goods", "Cost plus method", "Omnibus-Audit Committee", "AC1-31/03/2026", acmApproval, null, "Income", "500", "500"
        };

        /// <summary>The sample file with these rows from row 8, uploaded on this page for the first quarter of 2026.</summary>
        internal static async Task<JObject> Upload(HttpClient client, params object[][] rows)
        {
            // The file goes as postedFiles and the period as SDate and EDate. The file is the
            // dashboard's sample workbook with the rows written from row 8 on, so everything above
            // the data keeps the sample's layout.
            var form = new MultipartFormDataContent
            {
                { new ByteArrayContent(Filled(await client.GetByteArrayAsync("/Dashboard/DownloadSampleInputFile"), 8, rows)), "postedFiles", "preparation.xlsx" },
                { new StringContent(Start), "SDate" },
                { new StringContent(End), "EDate" }
            };
            // The reply is parsed as JSON whatever its status code. Callers read message, rErr or
            // redirect from it.
            return JObject.Parse(await (await client.PostAsync("/DataPreparation/ImportDataFile", form)).Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Lists the entity's transactions in the period, sorted by SR_NO so that tests can index
        /// rows in a fixed order.
        /// </summary>
        private async Task<JToken[]> Rows(HttpClient client) =>
            (await Post(client, "/DataPreparation/GetTableData", ("EntityCode", Entity), ("sDate", Start), ("eDate", End)))["data"].OrderBy(r => (int)r["SR_NO"]).ToArray();
    }
}
