/*
 * Drives the master-data and subsidiary-details endpoints over HTTP and checks each result three
 * ways: the JSON reply, the listing the page reloads, and database rows read with Scalar. Uploads
 * start from the sample workbook the app serves for a master flag. Filled writes the test's rows
 * into that workbook before Upload posts it back. Error and export downloads are opened with
 * EPPlus and read cell by cell. xUnit builds a fresh instance for every test, so each test gets a
 * new prefix, and Dispose deletes that prefix's rows from the five tables the tests write to. List
 * keeps only rows carrying the prefix, so rows left by other runs do not disturb the assertions.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using Xunit;
using static LODR.Tests.DatabaseTests;
using static LODR.Tests.SignInTests;

namespace LODR.Tests
{
    /// <summary>
    /// The master pages' jobs through the web app, signed in as the head-office administrator
    /// (entity HO001). Codes and names start with a prefix of letters unique to the test (uploads
    /// allow letters only in some cells); its rows are deleted afterwards.
    /// </summary>
    public class MasterTests : IClassFixture<WebApplicationFactory<Program>>, IDisposable
    {
        /// <summary>
        /// Reporting date sent with every upload and save, and used as the reporting date of rows
        /// that the tests insert or list by date.
        /// </summary>
        private const string Date = "2026-03-31";
        private readonly WebApplicationFactory<Program> _factory;
        /// <summary>
        /// Takes eight hex digits of a new GUID and maps each to a letter by its character code
        /// modulo 26. For example '0' (48) gives 22, so 'W', and 'a' (97) gives 19, so 'T'. Only
        /// letters come out, so the prefix also passes the cells that accept letters alone.
        /// </summary>
        private readonly string prefix = new string(Guid.NewGuid().ToString("N")[..8].Select(c => (char)('A' + c % 26)).ToArray());

        public MasterTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
            // Runs before each test, since xUnit creates a new instance of the class for every
            // test.
            TestRepository.Reset();
        }

        public void Dispose()
        {
            // LIKE with the prefix and a trailing % removes only this test's rows; each table is
            // matched on the column the tests put the prefix into.
            Execute("DELETE FROM TBL_SUBSIDARY_MASTER WHERE ENTITY_CODE LIKE :p", ("p", prefix + "%"));
            Execute("DELETE FROM TBL_CURRENCY_RATE_MASTER WHERE CURRENCY_CODE LIKE :p", ("p", prefix + "%"));
            Execute("DELETE FROM TBL_DROPDOWN_MASTER_HALF_YEAR WHERE REPORTING_HEAD LIKE :p", ("p", prefix + "%"));
            Execute("DELETE FROM TBL_RELATIONSHIP_DROPDOWN WHERE RELATIONSHIP LIKE :p", ("p", prefix + "%"));
            Execute("DELETE FROM TBL_SOLLERA_APPRO_SUB_MASTER WHERE PARTY_ENTITY_CODE LIKE :p", ("p", prefix + "%"));
        }

        [Fact]
        public async Task EachMasterPageOpensFromTheMastersPage()
        {
            HttpClient client = await SignedIn(_factory);

            string masters = await client.GetStringAsync("/Masters/Masters");
            // Each master page must be linked from the masters page and must itself render the
            // form with id masterForm.
            foreach (string page in new[] { "Subsidiary", "CurrencyRate", "HalfYearReport", "Relationship", "ACMReporting", "ACMMasterException", "OtherTransaction" })
            {
                Assert.Contains($"href=\"/Master/{page}\"", masters);
                Assert.Contains("id=\"masterForm\"", await client.GetStringAsync("/Master/" + page));
            }
        }

        [Fact]
        public async Task SampleFilledWithTwoSubsidiariesIsUploadedAndListedUnderTheHeadOffice()
        {
            HttpClient client = await SignedIn(_factory);

            // Flag 1 is the subsidiary master; the two rows differ only in code suffix and PAN.
            JObject reply = await Upload(client, 1, Subsidiary("A", "ABCDE1234F"), Subsidiary("B", "ABCDE1235F"));

            Assert.Equal("Subsidiary master data imported successfully!", (string)reply["message"]);
            JToken[] rows = await List(client, 1, Date, "EntityCode");
            // Exactly these two codes, in this order, must be listed for the reporting date; a
            // duplicated or extra prefixed row would fail the sequence match.
            Assert.Equal(new[] { prefix + "A", prefix + "B" }, rows.Select(r => (string)r["EntityCode"]));
            // Enabled packs the code and two flags separated by '|'; the period-closing test
            // expects the first flag to turn False.
            Assert.Equal(prefix + "A|True|True", (string)rows[0]["Enabled"]);
            // The parent stored is the HO001 written in the fifth cell of each row built by
            // Subsidiary.
            Assert.Equal("HO001", Scalar("SELECT PARENT_RELATION FROM TBL_SUBSIDARY_MASTER WHERE ENTITY_CODE = :c", ("c", prefix + "A")));
        }

        [Fact]
        public async Task UploadAddsOnlyNewRowsAndTakesTheNewRatesOfKnownOnes()
        {
            HttpClient client = await SignedIn(_factory);
            // Seeds code A at 83.5 so that the second upload meets a known row.
            await Upload(client, 2, Rate("A", 83.5));

            // A comes again at 84.25 beside the new B; the listing must then hold one row for
            // each, with A's average rate replaced.
            JObject reply = await Upload(client, 2, Rate("A", 84.25), Rate("B", 105));

            Assert.True((bool)reply["success"]);
            // An empty date is passed for the currency-rate listing, and filtering on
            // CURRENCY_CODE keeps only this test's rows.
            JToken[] rows = await List(client, 2, "", "CURRENCY_CODE");
            Assert.Equal(new[] { prefix + "A", prefix + "B" }, rows.Select(r => (string)r["CURRENCY_CODE"]));
            Assert.Equal(84.25, (double)rows[0]["AVERAGE_RATE"]);
        }

        [Fact]
        public async Task UploadTakesFromAndToDatesKeptAsDatesInTheWorkbook()
        {
            // Rate writes the from and to dates as text. Swapping in DateTime values makes Filled
            // store real date cells with a date format, and the stored TODATE must match the to
            // date.
            object[] rate = Rate("A", 83.5);
            (rate[8], rate[9]) = (new DateTime(2026, 4, 1), new DateTime(2026, 6, 30));

            Assert.True((bool)(await Upload(await SignedIn(_factory), 2, rate))["success"]);
            Assert.Equal("2026-06-30", Scalar("SELECT to_char(TODATE, 'YYYY-MM-DD') FROM TBL_CURRENCY_RATE_MASTER WHERE CURRENCY_CODE = :c", ("c", prefix + "A")));
        }

        [Fact]
        public async Task UploadWithAnEmptyRequiredCellIsRefusedWithTheErrorFile()
        {
            HttpClient client = await SignedIn(_factory);

            // A null PAN leaves the third cell of the second data row empty.
            JObject reply = await Upload(client, 1, Subsidiary("A", "ABCDE1234F"), Subsidiary("B", null));

            Assert.Equal("Invalid content found in excel file", (string)reply["message"]);
            Assert.True((bool)reply["isValidationError"]);
            // The valid first row is not saved either: the whole file is refused.
            Assert.Empty(await List(client, 1, Date, "EntityCode"));
            // The error row names sheet row 3 and column 3. Data rows are written from row 2, so
            // the second one lands on row 3, and PAN is its third cell. The third field holds the
            // cell's value, which is empty.
            Assert.Equal(new[] { "3", "3", "", "Invalid PAN. only alphanumeric and '-' is allowed" }, await ErrorRow(client, "/Master/DownloadExcelError", "Errors"));
            // A second download of the error file comes back empty, so the file is not served
            // again after the first download.
            Assert.Empty(await client.GetByteArrayAsync("/Master/DownloadExcelError"));
        }

        [Fact]
        public async Task RelationshipErrorFileNamesTheBadCellOnce()
        {
            HttpClient client = await SignedIn(_factory);

            // Flag 4 is the relationship master; the '@' in the first cell is not a letter and
            // trips the cell check.
            Assert.True((bool)(await Upload(client, 4, new object[] { prefix + "@Enemy", "bad" }))["isValidationError"]);

            using var package = new ExcelPackage(new MemoryStream(await client.GetByteArrayAsync("/Master/DownloadExcelError")));
            ExcelWorksheet sheet = package.Workbook.Worksheets[0];
            // The tuple checks that the error sheet ends at row 2. That leaves a single error row,
            // which names data row 2, column 1 and the bad value.
            Assert.Equal((2, "2", "1", prefix + "@Enemy"), (sheet.Dimension.End.Row, sheet.Cells[2, 1].Text, sheet.Cells[2, 2].Text, sheet.Cells[2, 3].Text));
        }

        [Fact]
        public async Task UploadWithAnEntityAndCounterpartyTwiceIsRefusedWithTheProceduresRows()
        {
            HttpClient client = await SignedIn(_factory);

            // The same code with the same parent HO001 twice passes the cell checks but is refused
            // as a repeated pair.
            JObject reply = await Upload(client, 1, Subsidiary("A", "ABCDE1234F"), Subsidiary("A", "ABCDE1234F"));

            Assert.Equal("Error while importing subsidiary master data!", (string)reply["message"]);
            Assert.True((bool)reply["isValidationError"]);
            Assert.Empty(await List(client, 1, Date, "EntityCode"));
            // This error sheet, named Sheet1, lists code, counterparty and reason rather than row
            // and column numbers.
            Assert.Equal(new[] { prefix + "A", "HO001", "Entity and counterparty appear more than once" }, await ErrorRow(client, "/Master/DownloadExcelError", "Sheet1"));
        }

        [Fact]
        public async Task SubsidiaryIsAddedOnceThenLoadedForEditAndUpdated()
        {
            HttpClient client = await SignedIn(_factory);
            // Index 0 is the SrNo, with 0 meaning a new record; index 1 is the code, and index 3
            // is the name that is renamed later.
            string[] model = { "0", prefix + "A", prefix + "PAN", "Sub A", null, "Subsidiary", "India", "Indian", "INR", "FY", "No", "Retail",
                               "", "Yes", null, "90", "100", "HO001", "ABCDE0000H", "Head office", "Main", "Indian" };

            Assert.Equal("Record added successfully", (string)(await Save(client, 1, model))["message"]);
            // Saving the same new record again is refused, so a code is added at most once.
            Assert.False((bool)(await Save(client, 1, model))["success"]);

            // The edit lookup finds the row by code, flag and reporting date, and returns the SrNo
            // that turns the next save into an update.
            JObject edit = JObject.Parse(await client.GetStringAsync($"/Master/LoadEditMasterData?EditData={prefix}A&MasterFlag=1&Rpt_Date={Date}"));
            Assert.Equal("Sub A", (string)edit["data"]["EntityName"]);
            Assert.Equal("HO001", (string)edit["data"]["ParentEntityCode"]);
            model[0] = (string)edit["data"]["SrNo"];
            model[3] = "Sub A renamed";
            Assert.Equal("Record updated successfully", (string)(await Save(client, 1, model))["message"]);

            // Still one row after the update, and it carries the new name and the turnover of 100
            // given in the model.
            JToken row = Assert.Single(await List(client, 1, "", "EntityCode"));
            Assert.Equal("Sub A renamed", (string)row["EntityName"]);
            Assert.Equal(100m, (decimal)row["TurnOver"]);
        }

        [Fact]
        public async Task AcmExceptionIsAddedOnlyForAPartyOfTheSubsidiaryMasterAndEditedBySrNo()
        {
            HttpClient client = await SignedIn(_factory);

            // Flag 6 is the ACM exception master. The party code is not yet in the subsidiary
            // master, so the save is refused.
            JObject refused = await Save(client, 6, new[] { "0", prefix + "A", "HO001" });
            Assert.Equal($"No record exists for this Party Entity code and Counter Party Entity Code :{prefix}A", (string)refused["message"]);

            // Inserting the subsidiary row directly, with parent HO001, makes the same save
            // acceptable.
            Execute("INSERT INTO TBL_SUBSIDARY_MASTER (ENTITY_CODE, PARENT_RELATION) VALUES (:c, 'HO001')", ("c", prefix + "A"));
            Assert.True((bool)(await Save(client, 6, new[] { "0", prefix + "A", "HO001" }))["success"]);
            JToken added = Assert.Single(await List(client, 6, "", "PARTY_ENTITY_CODE"));
            Assert.Equal("HO001", (string)added["COUNTERPARTY_ENTITY_CODE"]);

            // Saving with the listed SR_NO and only a new party code edits the row in place. It
            // stays a single row, now under code B, which also carries the prefix.
            Assert.True((bool)(await Save(client, 6, new[] { (string)added["SR_NO"], prefix + "B" }))["success"]);
            Assert.Equal(prefix + "B", (string)Assert.Single(await List(client, 6, "", "PARTY_ENTITY_CODE"))["PARTY_ENTITY_CODE"]);
        }

        [Fact]
        public async Task ToggleSwitchesARowInactiveAndBack()
        {
            HttpClient client = await SignedIn(_factory);
            // Flag 3 adds a reporting head from just SrNo 0 and the name.
            await Save(client, 3, new[] { "0", prefix + "Head" });
            string srNo = (string)Assert.Single(await List(client, 3, "", "REPORTING_HEAD"))["SR_NO"];

            JObject reply = await Post(client, "/Master/DeactivateMasterData", ("DisableData", srNo), ("MasterFlag", "3"));

            Assert.Equal("Transaction Type  status changed successfully!", (string)reply["message"]);
            // Status packs SR_NO, the active flag and a third field; one toggle sets the flag to 0
            // and a second brings it back to 1.
            Assert.Equal($"{srNo}|0|true", (string)Assert.Single(await List(client, 3, "", "REPORTING_HEAD"))["Status"]);
            await Post(client, "/Master/DeactivateMasterData", ("DisableData", srNo), ("MasterFlag", "3"));
            Assert.Equal($"{srNo}|1|true", (string)Assert.Single(await List(client, 3, "", "REPORTING_HEAD"))["Status"]);
        }

        [Fact]
        public async Task LockingSetsTheLockDatesOfThatReportingDateOnly()
        {
            HttpClient client = await SignedIn(_factory);
            // Two rows at different reporting dates; only the one whose date equals RptLockDate
            // should be locked.
            Execute("INSERT INTO TBL_SUBSIDARY_MASTER (ENTITY_CODE, REPORTING_DATE) VALUES (:a, :d1), (:b, :d2)",
                ("a", prefix + "A"), ("d1", new DateTime(2031, 3, 31)), ("b", prefix + "B"), ("d2", new DateTime(2031, 6, 30)));

            // CloseDate is the value that must end up in LOCKCLSDATE of the matching row.
            JObject reply = await Post(client, "/Master/LockUnlockData", ("OpenDate", "2031-04-01"), ("CloseDate", "2031-04-15"), ("RptLockDate", "2031-03-31"));

            Assert.True((bool)reply["success"]);
            Assert.Equal("2031-04-15", Scalar("SELECT to_char(LOCKCLSDATE, 'YYYY-MM-DD') FROM TBL_SUBSIDARY_MASTER WHERE ENTITY_CODE = :c", ("c", prefix + "A")));
            // The other row's LOCKCLSDATE stays NULL, which is read back as DBNull.
            Assert.Equal(DBNull.Value, Scalar("SELECT LOCKCLSDATE FROM TBL_SUBSIDARY_MASTER WHERE ENTITY_CODE = :c", ("c", prefix + "B")));
        }

        [Fact]
        public async Task ClosingAPeriodShowsTheSubsidiaryClosed()
        {
            HttpClient client = await SignedIn(_factory);
            // The row is inserted at the test's reporting date so that the listing for Date shows
            // it.
            Execute("INSERT INTO TBL_SUBSIDARY_MASTER (ENTITY_CODE, PARENT_RELATION, REPORTING_DATE) VALUES (:c, 'HO001', :d)",
                ("c", prefix + "A"), ("d", DateTime.Parse(Date)));
            string srNo = (string)Assert.Single(await List(client, 1, Date, "EntityCode"))["SrNo"];

            // DeactivatePeriod is given the SrNo read from the listing.
            JObject reply = await Post(client, "/Master/DeactivatePeriod", ("DisableData", srNo));

            Assert.Equal(" Period status changed successfully!", (string)reply["message"]);
            Assert.Equal(prefix + "A|False|True", (string)Assert.Single(await List(client, 1, Date, "EntityCode"))["Enabled"]);
        }

        [Fact]
        public async Task ExportHoldsTheMastersRows()
        {
            HttpClient client = await SignedIn(_factory);
            // Flag 4 model: SrNo 0 for a new row, then the relationship name, then its type.
            await Save(client, 4, new[] { "0", prefix + "Partner", "Joint control" });

            using var package = new ExcelPackage(new MemoryStream(await client.GetByteArrayAsync("/Master/ExportToExcelMaster?MasterValue=4")));

            ExcelWorksheet sheet = package.Workbook.Worksheets[0];
            Assert.Equal("RelationshipMaster", sheet.Name);
            // Range(2, End.Row - 1) covers rows 2 through the last row; with End.Row 5 that is
            // rows 2 to 5. Single demands exactly one row whose second column is the new name.
            int row = Enumerable.Range(2, sheet.Dimension.End.Row - 1).Single(r => sheet.Cells[r, 2].Text == prefix + "Partner");
            Assert.Equal("Joint control", sheet.Cells[row, 3].Text);
        }

        [Fact]
        public async Task DetailsPageAddsASubsidiaryThatThenLoads()
        {
            HttpClient client = await SignedIn(_factory);
            Execute("INSERT INTO TBL_SUBSIDARY_MASTER (ENTITY_CODE, NAME_OF_THE_ENTITY, PARENT_RELATION) VALUES (:c, 'Sub A', 'HO001')", ("c", prefix + "A"));
            // The details page's dropdown offers each subsidiary as an option, with the code as
            // value and the name as text.
            Assert.Contains($"<option value=\"{prefix}A\">Sub A</option>", await client.GetStringAsync("/Subsidiary/Home"));

            // Details posts a JSON array whose parent is the prefix plus A, which the loaded
            // details later report.
            JObject added = await Post(client, "/Subsidiary/AddUpdateSubsidiary", ("SubsidiaryModel", Details("B", "Sub B")));

            // The confirmation arrives in the error property, and data holds the refreshed option
            // list, which must include the new code.
            Assert.Equal("Subsidiary details added sucessfully", (string)added["error"]);
            Assert.Contains(prefix + "B", added["data"].Select(o => (string)o["Value"]));
            JObject loaded = await Post(client, "/Subsidiary/LoadSubsidiaryDetails", ("entityCode", prefix + "B"));
            Assert.Equal(new[] { "Sub B", prefix + "A", "Indian" }, new[] { "EntityName", "ParentEntityCode", "EntityType" }.Select(f => (string)loaded["SubMaster"][f]));
        }

        [Fact]
        public async Task SavingAKnownSubsidiaryChangesItsLatestRowOnly()
        {
            HttpClient client = await SignedIn(_factory);
            // Two rows share one code at two reporting dates, both named Old.
            Execute("INSERT INTO TBL_SUBSIDARY_MASTER (ENTITY_CODE, NAME_OF_THE_ENTITY, REPORTING_DATE) VALUES (:c, 'Old', :d1), (:c2, 'Old', :d2)",
                ("c", prefix + "A"), ("d1", new DateTime(2025, 3, 31)), ("c2", prefix + "A"), ("d2", new DateTime(2026, 3, 31)));

            JObject reply = await Post(client, "/Subsidiary/AddUpdateSubsidiary", ("SubsidiaryModel", Details("A", "New")));

            Assert.Equal("Subsidiary details updated sucessfully", (string)reply["error"]);
            // Ordered by reporting date, only the later row has become New.
            Assert.Equal("Old,New", Scalar("SELECT string_agg(NAME_OF_THE_ENTITY, ',' ORDER BY REPORTING_DATE) FROM TBL_SUBSIDARY_MASTER WHERE ENTITY_CODE = :c", ("c", prefix + "A")));
            // UPDATED_BY comes from the first element of the posted array.
            Assert.Equal("admin", Scalar("SELECT UPDATED_BY FROM TBL_SUBSIDARY_MASTER WHERE NAME_OF_THE_ENTITY = 'New' AND ENTITY_CODE = :c", ("c", prefix + "A")));
        }

        [Fact]
        public async Task SubsidiaryWithoutAnEntityCodeIsRefused()
        {
            HttpClient client = await SignedIn(_factory);

            // Details with an empty suffix gives the bare prefix as code. Removing the prefix
            // everywhere then empties the code and leaves the parent as plain A. Dispose would not
            // remove such a row, so the count of Nameless rows is checked instead.
            JObject reply = await Post(client, "/Subsidiary/AddUpdateSubsidiary", ("SubsidiaryModel", Details("", "Nameless").Replace(prefix, "")));

            Assert.False((bool)reply["status"]);
            Assert.Equal("Something went wrong, Please try again later!", (string)reply["error"]);
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM TBL_SUBSIDARY_MASTER WHERE NAME_OF_THE_ENTITY = 'Nameless'"));
        }

        [Fact]
        public async Task CheckTellsWhetherASubsidiaryHasDetails()
        {
            HttpClient client = await SignedIn(_factory);
            // A row holding only the code is enough for the check to report true.
            Execute("INSERT INTO TBL_SUBSIDARY_MASTER (ENTITY_CODE) VALUES (:c)", ("c", prefix + "A"));

            Assert.True((bool)(await Post(client, "/Subsidiary/CheckSubsidiaryDetails", ("entityCode", prefix + "A")))["status"]);
            JObject missing = await Post(client, "/Subsidiary/CheckSubsidiaryDetails", ("entityCode", prefix + "B"));
            Assert.Equal("No details are available!", (string)missing["error"]);
        }

        [Fact]
        public async Task ExportGivesOneSubsidiarysRowsOrAll()
        {
            HttpClient client = await SignedIn(_factory);
            // Exporting one code must give only its row, while All gives every row. The All result
            // is filtered to the prefix here because other rows may exist.
            Execute("INSERT INTO TBL_SUBSIDARY_MASTER (ENTITY_CODE) VALUES (:a), (:b)", ("a", prefix + "A"), ("b", prefix + "B"));

            Assert.Equal(new[] { prefix + "A" }, await ExportedCodes(client, prefix + "A"));
            Assert.Equal(new[] { prefix + "A", prefix + "B" }, (await ExportedCodes(client, "All")).Where(c => c.StartsWith(prefix)));
        }

        private async Task<string[]> ExportedCodes(HttpClient client, string entityCode)
        {
            // The first sheet's column 2 holds the entity codes, under the header ENTITY_CODE.
            using var package = new ExcelPackage(new MemoryStream(await client.GetByteArrayAsync("/Subsidiary/ExportToExcelSubsidiaryData?entityCode=" + entityCode)));
            ExcelWorksheet sheet = package.Workbook.Worksheets[0];
            Assert.Equal("ENTITY_CODE", sheet.Cells[1, 2].Text);
            // Reads rows 2 to the last used row, skipping the header row.
            return Enumerable.Range(2, sheet.Dimension.End.Row - 1).Select(r => sheet.Cells[r, 2].Text).ToArray();
        }

        /// <summary>The array the details page posts: user, code, name, PAN, parent, relationship, type, currency, year end, country, segment, listed.</summary>
        private string Details(string code, string name) => JsonConvert.SerializeObject(new[]
        {
            "admin", prefix + code, name, "ABCDE1234F", prefix + "A", "Subsidiary", "Indian", "INR", "FY", "India", "Retail", "No"
        });

        /// <summary>
        /// One upload row for the subsidiary master; code and name share the suffix, and a null PAN
        /// leaves its cell empty.
        /// </summary>
        private object[] Subsidiary(string code, string pan) => new object[]
        {
            prefix + code, "Sub " + code, pan, "Indian", "HO001", "Head office", "ABCDE0000H", "Indian", "Subsidiary", "Main", "India",
            "INR", "FY", "No", "Retail", "Yes", 100, 90, 50
        };

        /// <summary>
        /// The average rate is followed by itself plus one and minus one, so 83.5 gives 84.5 and
        /// 82.5. The from and to dates are text in the ninth and tenth cells.
        /// </summary>
        private object[] Rate(string code, double average) =>
            new object[] { prefix + code, "Currency", "FY", "Quarterly", average, average + 1, average - 1, 2026, "01-Apr-2026", "30-Jun-2026" };

        /// <summary>The master's sample file, downloaded from the page, with these rows from row 2, uploaded for Date.</summary>
        private static async Task<JObject> Upload(HttpClient client, int flag, params object[][] rows)
        {
            // The sample is downloaded for the same flag, so the rows go into the workbook layout
            // the server expects, starting below its first row.
            var form = new MultipartFormDataContent
            {
                { new ByteArrayContent(Filled(await client.GetByteArrayAsync("/Master/DownloadSampleMasterFile?MasterValue=" + flag), 2, rows)), "postedFiles", "master.xlsx" },
                { new StringContent(flag.ToString()), "MasterFlag" },
                { new StringContent(Date), "RtpDate" }
            };
            // The reply is parsed as a JSON object; a reply that is not JSON throws and fails the
            // test.
            return JObject.Parse(await (await client.PostAsync("/Master/ImportMasterFile", form)).Content.ReadAsStringAsync());
        }

        /// <summary>The listed rows of this test (property named by codeProperty starting with the prefix).</summary>
        private async Task<JToken[]> List(HttpClient client, int flag, string date, string codeProperty)
        {
            JObject reply = await Post(client, "/Master/LoadMasterData", ("MasterFlag", flag.ToString()), ("Rpt_Date", date));
            // A reply without data gives an empty array. Rows whose code property is missing or
            // null are skipped, because the null-conditional StartsWith yields null, which is not
            // true.
            return reply["data"]?.Where(r => ((string)r[codeProperty])?.StartsWith(prefix) == true).ToArray() ?? Array.Empty<JToken>();
        }

        /// <summary>
        /// The model array travels as JSON text in the Model field; Rpt_Date is always the test's
        /// Date.
        /// </summary>
        private static Task<JObject> Save(HttpClient client, int flag, string[] model) =>
            Post(client, "/Master/AddUpdateMasterData", ("Model", JsonConvert.SerializeObject(model)), ("MasterFlag", flag.ToString()), ("Rpt_Date", Date));

        internal static async Task<JObject> Post(HttpClient client, string url, params (string Name, string Value)[] fields)
        {
            // Fields are URL-encoded in the given order.
            var content = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value)));
            return JObject.Parse(await (await client.PostAsync(url, content)).Content.ReadAsStringAsync());
        }

        /// <summary>Row 2 of the error file the page links to, after checking its sheet's name.</summary>
        internal static async Task<string[]> ErrorRow(HttpClient client, string url, string sheetName)
        {
            using var package = new ExcelPackage(new MemoryStream(await client.GetByteArrayAsync(url)));
            ExcelWorksheet sheet = package.Workbook.Worksheets[0];
            Assert.Equal(sheetName, sheet.Name);
            // Reads row 2 across every column the sheet uses; empty cells come back as empty
            // strings.
            return Enumerable.Range(1, sheet.Dimension.End.Column).Select(c => sheet.Cells[2, c].Text).ToArray();
        }

        /// <summary>A sample workbook with these rows written from firstRow on its first sheet.</summary>
        internal static byte[] Filled(byte[] workbook, int firstRow, object[][] rows)
        {
            using var package = new ExcelPackage(new MemoryStream(workbook));
            ExcelWorksheet sheet = package.Workbook.Worksheets[0];
            // Row index r lands on sheet row firstRow + r, and element c on column c + 1, since
            // EPPlus counts from 1. With firstRow 2, rows[1][2] fills cell (3, 3), the cell the
            // empty-PAN error names.
            for (int r = 0; r < rows.Length; r++)
            {
                for (int c = 0; c < rows[r].Length; c++)
                {
                    // A null value leaves the cell empty.
                    sheet.Cells[firstRow + r, c + 1].Value = rows[r][c];
                    if (rows[r][c] is DateTime)
                    {
                        // EPPlus stores a DateTime as a serial number; this format keeps it shown
                        // as a date in the workbook.
                        sheet.Cells[firstRow + r, c + 1].Style.Numberformat.Format = "dd-MMM-yyyy";
                    }
                }
            }
            // The filled workbook is returned as bytes for the upload form.
            return package.GetAsByteArray();
        }
    }
}
