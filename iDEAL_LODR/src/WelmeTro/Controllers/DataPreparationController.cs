/*
 * Serves the related party data preparation page. It fills the page's dropdowns, lists and exports
 * stored related party rows, imports a filled-in Excel sheet, and loads, updates and deletes
 * single records through CommonClass.ClsCommonMethods and named stored procedures. The session
 * values LoginId, Role and SubType decide which users, entities and rows each call covers. Export
 * and import share a sheet layout whose data starts on row 8 with up to 36 columns, and the first
 * 33 columns are in the same order in both. ImportDataFile keeps the upload in a folder for each
 * login and day. That folder also holds ExcelErrors.xlsx, which ImportDataFile or
 * ExportToExcelValidation write and DownloadExcelError hands out and removes.
 */
using CommonClass;
using EnumsNET;
using iDEAL_LODR.Helper;
using iDEAL_LODR.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WelmeTro.Models;
namespace WelmeTro.Controllers
{
    public class DataPreparationController : Controller
    {
        private readonly Serilog.ILogger logger = Serilog.Log.ForContext<DataPreparationController>();
        private int daysToFetch;

        #region Enums
        /// <summary>
        /// Each list is built when the controller is created, so once per request, by pairing every
        /// value of the enum with its number (Id) and its Description attribute text (Name) through
        /// EnumsNET. The fields are typed object, so Index casts them back through IEnumerable to
        /// dynamic items before SelectList reads Id and Name by property name. ListedEntityEnumVal
        /// is built from FixDepAddInt.
        /// </summary>
        private object EntityTypeEnumVal = Enum.GetValues(typeof(iDEALEnums.EntityType)).Cast<iDEALEnums.EntityType>().Select(v => new { Id = (int)v, Name = v.AsString(EnumFormat.Description) }).ToList();
        private object SegmentEnumVal = Enum.GetValues(typeof(iDEALEnums.Segment)).Cast<iDEALEnums.Segment>().Select(v => new { Id = (int)v, Name = v.AsString(EnumFormat.Description) }).ToList();
        private object ListedEntityEnumVal = Enum.GetValues(typeof(iDEALEnums.FixDepAddInt)).Cast<iDEALEnums.FixDepAddInt>().Select(v => new { Id = (int)v, Name = v.AsString(EnumFormat.Description) }).ToList();
        /// <summary>
        /// Period uses Value and Text rather than Id and Name, and Index names those two properties
        /// when it builds ViewBag.PeriodList from it.
        /// </summary>
        private object Period = Enum.GetValues(typeof(iDEALEnums.Period)).Cast<iDEALEnums.Period>().Select(v => new { Value = (int)v, Text = v.AsString(EnumFormat.Description) }).ToList();
        #endregion

        public string FilterDaysFetchData
        {
            get;
            private set;
        }

        /// <summary>
        /// Renders the page with an empty ClsDataPreparation after filling ViewBag with the user,
        /// entity, master and approval lists. Each master list is a SelectListItem sequence wrapped
        /// in a SelectList that names its Value and Text properties. A session without SubType
        /// throws at the first Split and lands in the catch, which renders the view with no model
        /// and only the ViewBag entries set before the throw.
        /// </summary>
        public IActionResult Index()
        {
            try
            {
                ClsDataPreparation clsDP = new ClsDataPreparation();
                // Role decides below whether the user list is limited to the caller. SubType holds
                // the caller's pipe-separated subsidiary codes and is read again several times
                // further down.
                var allProfiles = HttpContext.Session.GetString("Role");
                var AccSubsidiary = HttpContext.Session.GetString("SubType");

                // The two configured paths are joined by plain concatenation, not Path.Combine, so
                // the repository path must end with a separator, or the second part start with
                // one, for Approvals.xml to be found in the right folder.
                String UploadPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath");
                string xmlPath = Path.Combine(UploadPath, "Approvals.xml");
                List<SelectListItem> lstBasicAlp = new List<SelectListItem>();
                ClsUserModel objPropUserModel = new ClsUserModel();

                #region Add standard dropdownlist
                ViewBag.PeriodList = CommonClass.ClsCommonMethods.GetPeriodList();
                #endregion
                #region Active - Status
                // SubType holds subsidiary codes separated by pipes, and empty pieces from doubled
                // or trailing pipes are dropped. Example: "A||B|" gives the set {A, B}. The
                // HashSet makes each membership test in the filter below a single lookup.
                var subTypeSet = new HashSet<string>(AccSubsidiary.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries));

                // Keeps the users whose SelectedStepDownSubsidiary, also pipe-separated, shares at
                // least one code with the session's set. Example: with session "A|B", a user with
                // "B|C" is kept and one with "C|D" is dropped. AsParallel without AsOrdered means
                // the kept users need not come back in the order FunPubEnLiSelectBySub returned
                // them, so the dropdown order can differ between requests.
                var departmentIDS = objPropUserModel.FunPubEnLiSelectBySub(AccSubsidiary).AsParallel()
                .Where(x =>
                {
                    var selectedSubSidiary = x.SelectedStepDownSubsidiary.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    return selectedSubSidiary.Any(sub => subTypeSet.Contains(sub));
                })
.ToList();

                String LoginId = HttpContext.Session.GetString("LoginId");

                #endregion
                #region Related Party Dropdowns
                // Any role other than exactly "User" gets an "All" entry followed by the filtered
                // users. A "User" gets a list holding only their own login id, so the view offers
                // them no one else.
                if (allProfiles != "User")
                {
                    List<SelectListItem> userLogin = new List<SelectListItem>();
                    userLogin.Add(new SelectListItem { Text = "All", Value = "All" });
                    // DistinctBy keeps the first row for each user id, so a user listed under
                    // several subsidiaries appears once. Both text and value are the login id, not
                    // the user id.
                    foreach (var UserInfo in departmentIDS.DistinctBy(x => x.PropPubStrUserId))
                    {
                        SelectListItem selectListItem = new SelectListItem
                        {
                            Text = Convert.ToString(UserInfo.PropPubStrLoginId),
                            Value = Convert.ToString(UserInfo.PropPubStrLoginId),
                        };
                        userLogin.Add(selectListItem);
                    }
                    ViewBag.UserLoginList = userLogin;
                }
                else
                {
                    SelectListItem selectListItem = new SelectListItem
                    {
                        Text = Convert.ToString(LoginId),
                        Value = Convert.ToString(LoginId),
                    };
                    List<SelectListItem> userLogin = new List<SelectListItem>();
                    userLogin.Add(selectListItem);
                    ViewBag.UserLoginList = userLogin;
                }


                ClsSubsidiaryModel objPropUserModelReport = new ClsSubsidiaryModel();
                // Fetches the related parties for the session login, with the SubType pipes turned
                // into commas. The same lstRelatedParty feeds SubsidiaryList, EntityCode and,
                // further down, DDLRptId.
                var result = objPropUserModelReport.getUserRelatedParty(HttpContext.Session.GetString("LoginId"), HttpContext.Session.GetString("SubType").Replace("|", ","));


                ViewBag.SubsidiaryList = result.lstRelatedParty;
                ViewBag.EntityCode = result.lstRelatedParty;


                // The same fixed date is passed to every FetchMasterData call below, together with
                // the session subsidiaries as a comma list. The calls differ only in their first
                // argument and in the model type that DataTableToList maps the returned DataTable
                // onto.
                DateTime dt = Convert.ToDateTime("01-Jan-1990");
                #region Reporting Currency
                DataTable dtReportingCurrency = ClsCommonMethods.FetchMasterData(2, dt, HttpContext.Session.GetString("SubType").Replace('|', ','));
                var reportingCurrencyList = ClsCommonMethods.DataTableToList(typeof(CurrencyRateMaster), dtReportingCurrency);
                // Currencies are listed once per name: DistinctBy on Text keeps the first row when
                // the master holds a currency more than once. The name is both value and label.
                var reportingCurrency = reportingCurrencyList.Cast<iDEAL_LODR.Models.CurrencyRateMaster>().ToList().Select(x =>
                new SelectListItem
                {
                    Value = Convert.ToString(x.CURRENCY_NAME),
                    Text = x.CURRENCY_NAME
                }).DistinctBy(x => x.Text);

                #endregion

                #region Relationship Of Counter Party

                DataTable dtRelationship = ClsCommonMethods.FetchMasterData(4, dt, HttpContext.Session.GetString("SubType").Replace('|', ','));
                var relationshipList = ClsCommonMethods.DataTableToList(typeof(Relationship), dtRelationship);
                // Relationship entries carry SR_NO as the value and the relationship text as the
                // label. This list, not the reporting heads, is what ViewBag.RPType exposes.
                var relationship = relationshipList.Cast<iDEAL_LODR.Models.Relationship>().ToList().Select(x =>
                new SelectListItem
                {
                    Value = Convert.ToString(x.SR_NO),
                    Text = x.RELATIONSHIP
                });

                #endregion

                #region Type Of Related Party Transactions
                DataTable dtRPType = ClsCommonMethods.FetchMasterData(3, dt, HttpContext.Session.GetString("SubType").Replace('|', ','));
                var rpTypeList = ClsCommonMethods.DataTableToList(typeof(HalfYearReport), dtRPType);
                // The reporting heads of the HalfYearReport master, with SR_NO as the value,
                // become ViewBag.TransactionTypeList.
                var rpType = rpTypeList.Cast<iDEAL_LODR.Models.HalfYearReport>().ToList().Select(x =>
                new SelectListItem
                {
                    Value = Convert.ToString(x.SR_NO),
                    Text = x.REPORTING_HEAD
                });

                DataTable dtTrDetl = ClsCommonMethods.FetchMasterData(7, dt, HttpContext.Session.GetString("SubType").Replace('|', ','));
                var trDetlTypeList = ClsCommonMethods.DataTableToList(typeof(ToBeConsideredMaster), dtTrDetl);
                // Only the CONSIDER text is used, as both value and label, for
                // ViewBag.OtherTransactionTypeList; NOT_CONSIDER and the status fields are not
                // shown.
                var trDetlType = trDetlTypeList.Cast<iDEAL_LODR.Models.ToBeConsideredMaster>().ToList().Select(x =>
                 new SelectListItem
                 {
                     Value = Convert.ToString(x.CONSIDER),
                     Text = x.CONSIDER
                 });
                #endregion

                #region Nature Of Transactions
                DataTable dtNature = ClsCommonMethods.FetchMasterData(9, dt, HttpContext.Session.GetString("SubType").Replace('|', ','));
                var natureList = ClsCommonMethods.DataTableToList(typeof(OtherMasters), dtNature);
                // Nature of transaction and basis of ALP share the description-only OtherMasters
                // shape, so each entry is the DESCRIPTION text as both value and label.
                var nature = natureList.Cast<iDEAL_LODR.Models.OtherMasters>().ToList().Select(x =>
                 new SelectListItem
                 {
                     Value = Convert.ToString(x.DESCRIPTION),
                     Text = x.DESCRIPTION
                 });

                #endregion

                #region Basic of ALP
                DataTable dtBasicAlp = ClsCommonMethods.FetchMasterData(8, dt, HttpContext.Session.GetString("SubType").Replace('|', ','));
                var basicAlpList = ClsCommonMethods.DataTableToList(typeof(OtherMasters), dtBasicAlp);
                var basicAlpType = basicAlpList.Cast<iDEAL_LODR.Models.OtherMasters>().ToList().Select(x =>
                 new SelectListItem
                 {
                     Value = Convert.ToString(x.DESCRIPTION),
                     Text = x.DESCRIPTION
                 });

                #endregion
                // The Select queries above are deferred. Their mapping runs when these SelectLists
                // are enumerated, usually while the view renders, which is outside this try block.
                ViewBag.ReportingCurrency = new SelectList(reportingCurrency, "Value", "Text");
                ViewBag.RPType = new SelectList(relationship, "Value", "Text");
                ViewBag.EntityTypeEnum = new SelectList(((IEnumerable)EntityTypeEnumVal).Cast<dynamic>().ToList(), "Id", "Name");
                ViewBag.SegmentEnum = new SelectList(((IEnumerable)SegmentEnumVal).Cast<dynamic>().ToList(), "Id", "Name");
                ViewBag.ListedEntityEnum = new SelectList(((IEnumerable)ListedEntityEnumVal).Cast<dynamic>().ToList(), "Id", "Name");
                ViewBag.TransactionTypeList = new SelectList(rpType, "Value", "Text");
                ViewBag.OtherTransactionTypeList = new SelectList(trDetlType, "Value", "Text");
                ViewBag.NatureOfTransaction = new SelectList(nature, "Value", "Text");
                ViewBag.BasicAlpList = new SelectList(basicAlpType, "Value", "Text");
                ViewData["relatedPartyList"] = null;
                // This assignment replaces the PeriodList set at the top from GetPeriodList, so
                // the view receives the enum-based list.
                ViewBag.PeriodList = new SelectList(((IEnumerable)Period).Cast<dynamic>().ToList(), "Value", "Text");

                #endregion

                #region Approvals
                // Approvals are read from Approvals.xml under the configured repository path.
                // DDLRptId reuses the related party list fetched earlier instead of calling the
                // database again.
                var xmlData = CommonClass.ClsCommonMethods.GetApprovalsFromXml(xmlPath);
                ViewBag.Approvals = xmlData;
                ViewBag.DDLRptId = new SelectList(result.lstRelatedParty, "Value", "Text");
                #endregion

                return View(clsDP);
            }
            catch (System.Exception Ex)
            {
                logger.Error(Ex, "CreateInstance Bind FormId, Error in CreateInstance/InstanceCreation");
                return View();
            }
        }

        /// <summary>
        /// this method calls when get Tables when we serach
        /// </summary>
        /// <param name="subType"></param>
        /// <param name="Sdate"></param>
        /// <param name="Edate"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult GetTableNames(string subType, DateTime Sdate, DateTime Edate) // all tbale lsit
        {
            // Lists the uploads of related party rows for the posted subType and period.
            // SP_GET_RELATED_PARTY_DETAILS returns rows for subType, the two dates and the login.
            // The rows are grouped by UPLOAD_DATE and only the first row of each group is kept, so
            // an upload of 50 rows appears as one entry. The entries are ordered by UPLOAD_DATE
            // descending, and the reply echoes the login id and subType back to the page.
            try
            {
                var AccSubsidiary = HttpContext.Session.GetString("SubType").Replace("||", ",");
                String LoginId = HttpContext.Session.GetString("LoginId");
                var accessType = HttpContext.Session.GetString("Role");
                List<DataPreparation> relatedPartyList = new List<DataPreparation>();
                List<ClsDataPreparation.ClsDataPreparationDetail> lstDataPrep = new List<ClsDataPreparation.ClsDataPreparationDetail>();
                ClsSubsidiaryModel objPropUserModel = new ClsSubsidiaryModel();
                var result = objPropUserModel.getUserRelatedParty(LoginId, AccSubsidiary);

                DataTable relatedPartyBySubsidiaryTable = CommonClass.ClsCommonMethods.FetchRelatedListUsingEntity("SP_GET_RELATED_PARTY_DETAILS", subType, Sdate, Edate, LoginId);
                var relatedPartyBySubsidiaryList = CommonClass.ClsCommonMethods.DataTableToList(typeof(DataPreparation), relatedPartyBySubsidiaryTable);
                relatedPartyList.AddRange(relatedPartyBySubsidiaryList.Cast<DataPreparation>());
                var allUploaddata = relatedPartyList.GroupBy(r => r.UPLOAD_DATE)
                                        .Select(g => g.First())
                                        .OrderByDescending(r => r.UPLOAD_DATE)
                                        .ToList();

                // Status 1 marks a successful answer for the page, and UploadData holds one
                // representative row for each upload stamp.
                var dataConstruct = new
                {
                    Status = 1,
                    APPLICABLE_SHEETS = LoginId,
                    TABLE_INFO = subType,
                    UploadData = allUploaddata
                };

                return Json(new { error = true, data = dataConstruct });
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without the stack trace; the page gets a
                // fixed message.
                logger.Error("Error fetching Related Party data: " + ex.Message);
                return Json(new { error = false, message = "An error occurred while processing your request." });
            }
        }

        /// <summary>
        /// Returns the token after every whole-word "from" in the query, in any case. Example:
        /// "select * from A; select * from B" gives ["A", "B"]. The capture stops at the first
        /// whitespace, so "from A, B" gives "A," with its comma.
        /// </summary>
        private static string[] GetSheetOrTableName(string query)
        {
            string pattern = @"\bfrom\b\s+([^\s]+)";
            var matches = Regex.Matches(query, pattern, RegexOptions.IgnoreCase);
            return matches.Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        /// <summary>
        /// this method gets the table data 
        /// </summary>
        /// <param name="EntityCode"></param>
        /// <returns></returns>
        public ActionResult GetTableData(string EntityCode, DateTime sDate, DateTime eDate)
        {
            // Returns every stored related party row for the entity code between sDate and eDate,
            // for the session login. When the procedure returns nothing, the reply still succeeds
            // with an empty data list.
            try
            {
                List<DataPreparation> data = new List<DataPreparation>();
                var dataBySubsidiaryTable = CommonClass.ClsCommonMethods.FetchRelatedDetailListUsingEntity("SP_GET_RELATED_PARTY_DETAILS ", EntityCode, sDate, eDate, HttpContext.Session.GetString("LoginId"));
                if (dataBySubsidiaryTable.Rows.Count > 0)
                {
                    var dataBySubsidiaryList = CommonClass.ClsCommonMethods.DataTableToList(typeof(DataPreparation), dataBySubsidiaryTable);
                    data.AddRange(dataBySubsidiaryList.Cast<DataPreparation>());
                }


                // Rows go back as mapped DataPreparation objects, and their property names stay as
                // declared because of the DefaultContractResolver set in Program.cs.
                return Json(new { error = true, data = data });




            }
            catch (System.Exception)
            {

                // Any failure is reduced to a generic message, and nothing is logged.
                return Json(new { error = false, msg = "Internal server error" });
            }

        }

        /// <summary>
        /// this method is to download related parry data in excel
        /// </summary>
        /// <param name="StartDate"></param>
        /// <param name="EndDate"></param>
        /// <param name="entityCode"></param>
        /// <param name="userid"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ExportToExcelRelatedParty(DateTime StartDate, DateTime EndDate, string entityCode, string userid)
        {
            // Pipes in SubType become commas, so the subsidiary list can be passed to the
            // procedure as one comma-separated argument.
            var AccSubsidiary = HttpContext.Session.GetString("SubType").Replace("|", ",");
            var accessType = HttpContext.Session.GetString("Role") ?? "";
            // The role is compared first with the configured HOId value, then with the literal
            // "HO". Example: with HOId set to "HQ", role "HQ" gives 1, "HO" gives 2, and any other
            // role, including a missing one turned into "", gives 3.
            var loginType = accessType == CommonClass.Config.Get("HOId") ? 1 : (accessType == "HO" ? 2 : 3);
            // A "User" always exports their own rows: whatever userid was posted is replaced by
            // the session login.
            if (accessType == "User")
            {
                userid = HttpContext.Session.GetString("LoginId");
            }
            // The byte array starts empty, so every path that writes nothing still returns a
            // valid, empty file.
            byte[] fileBytes = Array.Empty<byte>();
            DataTable dataBySubsidiaryTable = new DataTable();
            try
            {
                // With "All", type 1 passes "All" through and type 2 passes its own
                // comma-separated subsidiaries to SP_GET_RELATED_PARTY_DETAILS. Every other case,
                // whether a named entity or a type 3 caller asking for "All", goes to
                // SP_GET_RELATED_PARTY_DETAILS_EXPORT with the posted entity code as given.
                if (entityCode == "All" && loginType == 1)
                {
                    dataBySubsidiaryTable = CommonClass.ClsCommonMethods.FetchRelatedListUsingEntityCode("SP_GET_RELATED_PARTY_DETAILS", "All", StartDate, EndDate, userid, loginType);
                }
                else if (entityCode == "All" && loginType == 2)
                {
                    dataBySubsidiaryTable = CommonClass.ClsCommonMethods.FetchRelatedListUsingEntityCode("SP_GET_RELATED_PARTY_DETAILS", AccSubsidiary, StartDate, EndDate, userid, loginType);
                }
                else
                {
                    dataBySubsidiaryTable = CommonClass.ClsCommonMethods.FetchRelatedListUsingEntityCode("SP_GET_RELATED_PARTY_DETAILS_EXPORT", entityCode, StartDate, EndDate, userid, loginType);
                }

                // With no rows nothing is written, and the action still returns a zero-byte file
                // under the usual name. The same happens when anything in the try throws, since
                // the catch only logs.
                if (dataBySubsidiaryTable.Rows.Count > 0)
                {

                    var dataBySubsidiaryList = CommonClass.ClsCommonMethods.DataTableToList(typeof(RelatedParty), (dataBySubsidiaryTable));
                    var relatedPartyList = dataBySubsidiaryList.Cast<RelatedParty>().ToList();
                    String templatePath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("TemplatePath");
                    // The template is copied to a fresh temp file, so the shared
                    // RelatedPartyContent.xlsx is never changed; the copy is filled, read back and
                    // deleted within this call.
                    string templateFilePath = Path.GetTempFileName();
                    System.IO.File.Copy(Path.Combine(templatePath, "RelatedPartyContent.xlsx"), templateFilePath, true);
                    var templateFile = new FileInfo(templateFilePath);

                    // The anonymous type's property order is the sheet's column order: 36
                    // properties fill columns A to AJ. Columns 1 to 33 hold the fields
                    // ImportDataFile reads from those same positions, with approvals joined as
                    // type-by and id-valid till, so an exported sheet can be edited and uploaded
                    // again. Columns 34 to 36 hold approval date, justification and user id, where
                    // the import reads YTD and H1. Adding or moving a property shifts every later
                    // column and must be matched in the AJ border range below.
                    var outputData = relatedPartyList.Select(x => new
                    {
                        x.SR_NO,
                        x.PARTY_ENTITY_CODE,
                        x.NAME_OF_PARTY,
                        x.PARTY_PAN,
                        x.COUNTERPARTY_ENTITY_CODE,
                        x.NAME_OF_COUNTERPARTY,
                        x.COUNTERPARTY_PAN,
                        x.RELATION_OF_COUNTERPARTY,
                        x.TYPE_OF_RELATED_PARTY_TRANSACTION,
                        x.DETAIL_OF_RELATED_PARTY_TRANSACTION,
                        x.VALUE_OF_RELATED_PARTY_TRANSACTION,
                        x.REMARKS_ON_APPROVAL_BY_AUDIT_COMMITTE,
                        x.VALUE_OF_TRANSACTION,
                        x.OPENING_BAL,
                        x.CLOSING_BAL,
                        x.NATURE_OF_INDEBTNESS,
                        x.DETAILS_OF_OTHER_DEBTNESS,
                        x.COST,
                        x.TENURE,
                        x.NATURE,
                        x.INTREST_RATE,
                        x.TENURE_LOANS,
                        x.SECURED_OR_UNSECURED,
                        x.PURPOSE_OF_FUND_UTILISATION,
                        x.NOTES,
                        x.TRANSACTION_DATE,
                        x.NATURE_OF_TRANSACTION,
                        x.BASIC_OF_ALP,
                        APPROVALS = x.APPROVAL_TYPE + "-" + x.APPROVAL_BY,
                        APPROVAL_ID = x.APPROVAL_ID + "-" + x.APPROVAL_VALID_TILL,
                        APPROVAL_AMOUNT = x.RIL_ACM_APPROVAL,
                        x.REIMBURSEMENT,
                        x.ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME,
                        x.APPROVAL_DATE,
                        x.JUSTIFICATION_FOR_ALP,
                        x.USER_ID
                    }).ToList();

                    ExcelPackage.LicenseContext = LicenseContext.Commercial;
                    using (ExcelPackage package = new ExcelPackage(templateFile))
                    {
                        var worksheet = package.Workbook.Worksheets[0];
                        var range = worksheet.Cells["A8"];
                        // Rows 1 to 7 are the template's heading, so data runs from A8 down to row
                        // 7 + count. Example: 5 rows give A8:AJ12, and every cell in that block
                        // gets a thin border on all four sides.
                        int lastRow = 7 + outputData.Count();
                        var fullRange = $"A8:AJ{lastRow}";
                        var fullRangeCell = worksheet.Cells[fullRange];
                        fullRangeCell.Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                        fullRangeCell.Style.Border.Left.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                        fullRangeCell.Style.Border.Right.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                        fullRangeCell.Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                        // With PrintHeaders false no header row is written, so the first record
                        // lands on row 8 under the template's own headings.
                        range.LoadFromCollection(outputData, false);
                        package.Save();
                    }

                    // Read file into byte array
                    fileBytes = System.IO.File.ReadAllBytes(templateFilePath);

                    // Remove the loaded rows from the working copy again
                    using (ExcelPackage package = new ExcelPackage(templateFile))
                    {
                        // The bytes already captured are not affected by this second pass, because
                        // they were read after the first package had been saved and closed.
                        var worksheet = package.Workbook.Worksheets[0];
                        int outputDataCount = 7 + outputData.Count();
                        worksheet.DeleteRow(8, outputDataCount);
                        package.Save();
                    }
                    System.IO.File.Delete(templateFilePath);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex.Message, "Error occured in DashboardController/ExportToExcelRelatedParty");
            }


            // The reply is always a file: the legacy Excel MIME type with an .xlsx name stamped
            // with the server's day, month, year, hour, minute and second.
            return File(fileBytes, "application/vnd.ms-excel", "RelatedPartyContent_" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss") + ".xlsx");

        }

        /// <summary>
        /// Builds the reference from a single letter, so it holds only for columns 1 to 26.
        /// Example: row 3, column 2 gives 'A' + 1 = 'B', so "B3".
        /// </summary>
        private string GetExcelCellReference(int rowIndex, int columnIndex)
        {
            // Converting the row and column indices to Excel-style cell reference (for example, A1, B1)
            return $"{(char)('A' + columnIndex - 1)}{rowIndex}";
        }
        /// <summary>
        /// Converts a 1-based column number to letters in base 26 with no zero digit. Example: 28
        /// gives modulo 1 ('B') and leaves (28 - 1) / 26 = 1, which gives 'A', so the result is
        /// "AB". 26 gives "Z", and 0 or less gives "".
        /// </summary>
        private string GetColumnName(int columnNumber)
        {
            string columnName = string.Empty;
            while (columnNumber > 0)
            {
                int modulo = (columnNumber - 1) % 26;
                columnName = Convert.ToChar(65 + modulo) + columnName;
                columnNumber = (columnNumber - modulo) / 26;
            }
            return columnName;
        }
        /// <summary>
        /// this method is to import Related Party Data
        /// </summary>

        [HttpPost]

        public async Task<ActionResult> ImportDataFile(IFormFile postedFiles, DateTime SDate, DateTime EDate)
        {
            // Imports a filled-in related party sheet for the period SDate to EDate. The file is
            // saved to the login's folder for today, checked by extension and file signature, then
            // read column by column from row 8 of the first worksheet. Every bad cell becomes an
            // entry in an error workbook, and any error stops the import. Clean rows are stamped
            // with the period start, one upload time and the login, bulk-copied to
            // TBL_RELATED_PARTY_DETAILS_TEMP and checked by SP_VALIDATE_AUTOPOPULATE_DATA_HISTORY.
            // Replies carry rErr true only when an error workbook is ready to download.
            try
            {
                string pathh = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InputPath");
                var AccSubsidiary = HttpContext.Session.GetString("SubType");
                // The folder is the configured input path, then the login id, then today's date
                // formatted dd/MMM/yyyy in the current culture. ExportToExcelValidation and
                // DownloadExcelError build the same path, so the error workbook is found only by
                // the same login on the same day.
                pathh = Path.Combine(pathh, HttpContext.Session.GetString("LoginId"), DateTime.Now.ToString("dd/MMM/yyyy"));
                if (!Directory.Exists(pathh))
                {
                    Directory.CreateDirectory(pathh);
                }
                // Every file already in today's folder is deleted first, including an
                // ExcelErrors.xlsx from an earlier upload, so a later download returns only this
                // upload's errors.
                DirectoryInfo d = new DirectoryInfo(pathh);
                foreach (FileInfo file in d.GetFiles())
                {
                    file.Delete();
                }

                // Path.GetFileName drops any folder part sent with the file name, so the copy is
                // written directly into today's folder.
                string fileName = Path.GetFileName(postedFiles.FileName);
                int fnCheckOpenWindow = new CommonClass.ClsCommonMethods().FnCheckOpenWindow(CommonClass.Config.Get("HOId"));
                // The session SubType, with commas turned into pipes, selects the related
                // entities. Their EntityCode and ParentEntityCode decide, row by row below, which
                // party codes this login may upload.
                var result = new SubsidiaryModel().getSelRelatedParty(AccSubsidiary.Replace(",", "|")).ToList();
                var AllCheckPartyList = result.Select(x => new SelectListItem
                {
                    Value = Convert.ToString(x.EntityCode),
                    Text = x.EntityName
                }).ToList();
                // The upload is written under its own name into the folder, replacing any file of
                // the same name. EPPlus later opens this saved copy, not the request stream.
                using (FileStream fs = new FileStream(Path.Combine(pathh, fileName), FileMode.Create))
                {
                    postedFiles.CopyTo(fs);
                }

                var fileExtension = Path.GetExtension(fileName);
                // Each rejection made before the sheet is parsed answers with rErr false, which
                // tells the page there is no error workbook to fetch.
                if (!CommonClass.ClsCommonSanitization.IsValidFileExtension(fileName))
                {
                    return Json(new { error = false, message = "Invalid file extension or potential malicious file detected.", rErr = false });
                }
                else
                {
                    // The signature check reads the posted file, not the saved copy; the saved
                    // copy is opened only when the check passes.
                    if (ClsCommonMethods.IsSecureExcelByMagicNumber(postedFiles))
                    {
                        ExcelPackage.LicenseContext = LicenseContext.Commercial;
                        using (ExcelPackage package = new ExcelPackage(new FileInfo(Path.Combine(pathh, fileName))))
                        {
                            var worksheet = package.Workbook.Worksheets[0];
                            // A sheet that uses more than 36 columns is rejected outright. A
                            // narrower sheet passes and simply never reaches the higher column
                            // cases.
                            int noOfColumn = 36;

                            if (worksheet == null || worksheet.Dimension == null)
                            {
                                return Json(new { error = false, message = "Please upload a valid file.", rErr = false });
                            }
                            else
                            {
                                //to check the number of column is correct.

                                if (worksheet.Dimension.End.Column > noOfColumn)
                                {
                                    return Json(new { error = false, message = "The uploaded file  is incorrect .", rErr = false });
                                }
                                else
                                {
                                    // Data starts on row 8, after the seven template rows that
                                    // ExportToExcelRelatedParty also leaves in place. The last row
                                    // is the end of the used range, so formatted but empty rows
                                    // below the data are still visited and then skipped by the
                                    // blank check.
                                    int startRow = 8; // Starting Row 

                                    int rowCount = worksheet.Dimension.End.Row;
                                    int colCount = worksheet.Dimension.End.Column;
                                    DataPreparation objDataPrep = new DataPreparation();
                                    List<DataPreparation> lstData = new List<DataPreparation>();
                                    List<ExcelErrors> excelErrors = new List<ExcelErrors>();
                                    var exc = new ExcelErrors();
                                    WelmeTro.ClsValidateData clsVldtDt = new ClsValidateData();
                                    bool IsError = false;
                                    // clsSubsd is the first subsidiary entry returned for this
                                    // login and SubType, and its RequestedSelected codes are the
                                    // entities the login may upload for. If the call returns no
                                    // entry, clsSubsd is null, and the first non-blank row throws
                                    // into the catch.
                                    ClsSubsidiaryList clsSubsd = new ClsUserModel().FunPubEnLiSelectSubType(HttpContext.Session.GetString("LoginId"), HttpContext.Session.GetString("SubType")).FirstOrDefault();


                                    // Each row starts with a new DataPreparation. One error entry
                                    // is recorded for each failing cell, so a single row can add
                                    // several entries.
                                    for (int row = startRow; row <= rowCount; row++)
                                    {
                                        objDataPrep = new DataPreparation();
                                        bool Isblank = false;
                                        // A row is read only when one of columns 1 to 4 holds
                                        // non-blank text. Other rows are skipped without any
                                        // error, so blank spacer rows are harmless.
                                        if (!string.IsNullOrWhiteSpace(Convert.ToString(worksheet.Cells[row, 1].Value)) ||
                                            !string.IsNullOrWhiteSpace(Convert.ToString(worksheet.Cells[row, 2].Value)) ||
                                            !string.IsNullOrWhiteSpace(Convert.ToString(worksheet.Cells[row, 3].Value)) ||
                                            !string.IsNullOrWhiteSpace(Convert.ToString(worksheet.Cells[row, 4].Value)))
                                        {
                                            // The party code's parent is the ParentEntityCode of
                                            // the first related entity whose EntityCode equals the
                                            // raw text in column 2. It is "" when nothing matches
                                            // or the parent is empty.
                                            var parentEntityCodes = result.Where(x => x.EntityCode == Convert.ToString(worksheet.Cells[row, 2].Value))
                                                .Select(x => x.ParentEntityCode).Distinct().ToList();
                                            var selectedStepDownSubsidiary = parentEntityCodes.Count > 0 && !string.IsNullOrEmpty(parentEntityCodes[0]?.ToString())
                                                ? parentEntityCodes[0].ToString() : "";
                                            // A party code is allowed when it is the configured
                                            // HOId, when it is itself in RequestedSelected, or
                                            // when its parent is; each comparison trims the list
                                            // entry and ignores case. Example: with
                                            // RequestedSelected {P1}, code C7 whose parent is P1
                                            // passes, and code C8 whose parent is P9 is reported
                                            // as inactive.
                                            var isHOEntity = Convert.ToString(worksheet.Cells[row, 2].Value).Equals(CommonClass.Config.Get("HOId"), StringComparison.OrdinalIgnoreCase);
                                            var isEntityCodeExistInLoginID = clsSubsd.RequestedSelected.Any(x => x.Trim().Equals(Convert.ToString(worksheet.Cells[row, 2].Value), StringComparison.OrdinalIgnoreCase));
                                            var isEntityCodeInAftLogin = clsSubsd.RequestedSelected.Any(x => x.Trim().Equals(selectedStepDownSubsidiary, StringComparison.OrdinalIgnoreCase));

                                            for (int col = 1; col <= colCount; col++)
                                            {
                                                var value = worksheet.Cells[row, col].Value;
                                                // Cell values are handled as trimmed text, and an
                                                // empty cell becomes "", never null. The
                                                // double.TryParse calls below use the server's
                                                // current culture, so the decimal separator follows
                                                // that culture.
                                                var cellValue = Convert.ToString(value)?.Trim() ?? "";
                                                exc = new ExcelErrors();
                                                string err = "";
                                                // IsError is reset for each cell, so each check
                                                // starts clean and records at most one entry for its
                                                // cell.
                                                IsError = false;

                                                switch (col)
                                                {
                                                    // Party entity code: an empty value, or one that
                                                    // fails ValidateInput, is reported as invalid. A
                                                    // well-formed code outside the login's reach is
                                                    // reported as inactive instead, so the two messages
                                                    // tell format problems from access problems.
                                                    case 2:
                                                        if (!string.IsNullOrEmpty(cellValue) && CommonClass.ClsCommonSanitization.ValidateInput(cellValue, false, false, false, true))
                                                        {
                                                            if (isHOEntity || isEntityCodeExistInLoginID || isEntityCodeInAftLogin)
                                                            {
                                                                objDataPrep.PARTY_ENTITY_CODE = cellValue;
                                                            }
                                                            else
                                                            {
                                                                IsError = true;
                                                                err = $"Inactive Party Entity Code: {cellValue}";
                                                            }
                                                        }
                                                        else
                                                        {
                                                            IsError = true;
                                                            err = $"Invalid Party Entity Code: {cellValue}";
                                                        }
                                                        break;
                                                    // Name of party is mandatory: an empty cell records
                                                    // an error and leaves the field unset.
                                                    case 3:
                                                        if (!string.IsNullOrEmpty(cellValue))
                                                        {
                                                            objDataPrep.NAME_OF_PARTY = cellValue;
                                                        }
                                                        else
                                                        {
                                                            IsError = true;
                                                            err = $"Invalid Name of party";
                                                        }
                                                        break;
                                                    // The PAN goes through the same ValidateInput flags
                                                    // as the entity codes and is not matched against any
                                                    // pattern here.
                                                    case 4:
                                                        if (!string.IsNullOrEmpty(cellValue) && CommonClass.ClsCommonSanitization.ValidateInput(cellValue, false, false, false, true))
                                                            objDataPrep.PARTY_PAN = cellValue;
                                                        else
                                                        {
                                                            IsError = true;
                                                            err = $"Invalid party PAN.";
                                                        }
                                                        break;
                                                    case 5:
                                                        if (!string.IsNullOrEmpty(cellValue) && CommonClass.ClsCommonSanitization.ValidateInput(cellValue, false, false, false, true))
                                                            objDataPrep.COUNTERPARTY_ENTITY_CODE = cellValue;
                                                        else
                                                        {
                                                            IsError = true;
                                                            err = $"Invalid Counter Party Entity Code";
                                                        }
                                                        break;

                                                    // Columns 6, 7, 9, 10, 25, 27 and 28 are optional
                                                    // free text: each is passed through
                                                    // SanitizeAndEncode and never records an error.
                                                    case 6:
                                                        objDataPrep.NAME_OF_COUNTERPARTY = CommonClass.ClsCommonSanitization.SanitizeAndEncode(cellValue);
                                                        break;

                                                    case 7:
                                                        objDataPrep.COUNTERPARTY_PAN = CommonClass.ClsCommonSanitization.SanitizeAndEncode(cellValue);
                                                        break;
                                                    // Relationship is mandatory, but only its presence
                                                    // is checked here, not a match with the relationship
                                                    // master that the message mentions.
                                                    case 8:
                                                        if (!string.IsNullOrEmpty(cellValue))
                                                            objDataPrep.RELATION_OF_COUNTERPARTY = cellValue;
                                                        else
                                                        {
                                                            IsError = true;
                                                            err = $"Relationship of counter party is Mandatory. Please select as per the Relationship master";
                                                        }
                                                        break;
                                                    case 9:
                                                        objDataPrep.TYPE_OF_RELATED_PARTY_TRANSACTION = CommonClass.ClsCommonSanitization.SanitizeAndEncode(cellValue);
                                                        break;
                                                    case 10:
                                                        objDataPrep.DETAIL_OF_RELATED_PARTY_TRANSACTION = CommonClass.ClsCommonSanitization.SanitizeAndEncode(cellValue);
                                                        break;
                                                    // Optional amount, checked only when present. It is
                                                    // an error when fn_Validate returns true, when the
                                                    // text is not a double, or when it has more than two
                                                    // decimals. Example: Math.Round(12.346, 2) is 12.35,
                                                    // which differs from 12.346, so that value is
                                                    // rejected; 12.5 rounds to itself and is stored.
                                                    case 11:
                                                        if (!string.IsNullOrEmpty(cellValue))
                                                        {
                                                            IsError = clsVldtDt.fn_Validate(cellValue, 9, 0);
                                                            if (IsError)
                                                            {
                                                                err = $"Invalid value of the related party transaction as approved by the audit committee.";
                                                            }
                                                            else if (double.TryParse(cellValue, out var vortpa))
                                                            {
                                                                if (Math.Round(vortpa, 2) != vortpa)
                                                                {
                                                                    IsError = true;
                                                                    err = $"Invalid value of the related party transaction as approved by the audit committee.";
                                                                }
                                                                else
                                                                    objDataPrep.VALUE_OF_RELATED_PARTY_TRANSACTION = vortpa;
                                                            }
                                                            else
                                                            {
                                                                IsError = true;
                                                                err = $"Invalid value of the related party transaction as approved by the audit committee.";
                                                            }
                                                        }
                                                        break;
                                                    case 12:
                                                        if (!string.IsNullOrEmpty(cellValue))
                                                        {
                                                            objDataPrep.REMARKS_ON_APPROVAL_BY_AUDIT_COMMITTE = cellValue;
                                                        }
                                                        else
                                                        {
                                                            IsError = true;
                                                            err = $"Remarks on approval by audit committee is Mandatory.";

                                                        }

                                                        break;
                                                    // Unlike column 11, this amount is checked even when
                                                    // empty: "" either fails fn_Validate or then fails
                                                    // double.TryParse, so a blank value of transaction
                                                    // is always an error. Columns 14 and 15 follow the
                                                    // same rule.
                                                    case 13:
                                                        IsError = clsVldtDt.fn_Validate(cellValue, 9, 0);
                                                        if (IsError)
                                                        {
                                                            err = $"Invalid Value of transaction during the reporting period";
                                                        }
                                                        else if (double.TryParse(cellValue, out var votp))
                                                        {
                                                            if (Math.Round(votp, 2) != votp)
                                                            {
                                                                IsError = true;
                                                                err = $"Invalid Value of transaction during the reporting period";
                                                            }
                                                            else
                                                                objDataPrep.VALUE_OF_TRANSACTION = votp;
                                                        }
                                                        else
                                                        {
                                                            IsError = true;
                                                            err = $"Invalid Value of transaction during the reporting period";
                                                        }

                                                        break;
                                                    // Opening balance is mandatory, with at most two
                                                    // decimals, and goes through the same steps as
                                                    // column 13.
                                                    case 14:
                                                        IsError = clsVldtDt.fn_Validate(cellValue, 9, 0);
                                                        if (IsError)
                                                        {
                                                            err = $"Invalid Opening Balance";
                                                        }
                                                        else if (double.TryParse(cellValue, out var vob))
                                                        {
                                                            if (Math.Round(vob, 2) != vob)
                                                            {
                                                                IsError = true;
                                                                err = $"Invalid Opening Balance";
                                                            }
                                                            else
                                                                objDataPrep.OPENING_BAL = vob;
                                                        }
                                                        else
                                                        {
                                                            IsError = true;
                                                            err = $"Invalid Opening Balance";
                                                        }
                                                        break;
                                                    // Closing balance follows the same rule; neither
                                                    // balance is compared with the other or with the
                                                    // transaction value.
                                                    case 15:
                                                        IsError = clsVldtDt.fn_Validate(cellValue, 9, 0);
                                                        if (IsError)
                                                        {
                                                            err = $"Invalid Closing Balance";
                                                        }
                                                        else if (double.TryParse(cellValue, out var vcb))
                                                        {
                                                            if (Math.Round(vcb, 2) != vcb)
                                                            {
                                                                IsError = true;
                                                                err = $"Invalid Closing Balance";
                                                            }
                                                            else
                                                                objDataPrep.CLOSING_BAL = vcb;
                                                        }
                                                        else
                                                        {
                                                            IsError = true;
                                                            err = $"Invalid Closing Balance";
                                                        }
                                                        break;
                                                    // Columns 16, 17, 19, 20, 22, 23, 24, 32 and 33 are
                                                    // stored as trimmed text, without SanitizeAndEncode
                                                    // and without any check.
                                                    case 16:
                                                        objDataPrep.NATURE_OF_INDEBTNESS = cellValue;
                                                        break;
                                                    case 17:
                                                        objDataPrep.DETAILS_OF_OTHER_DEBTNESS = cellValue;
                                                        break;
                                                    // Cost is optional with at most two decimals. It is
                                                    // stored as the text of the parsed double, so
                                                    // trailing zeros are lost: "1500.50" is stored as
                                                    // "1500.5".
                                                    case 18:
                                                        if (!string.IsNullOrEmpty(cellValue))
                                                        {
                                                            IsError = clsVldtDt.fn_Validate(cellValue, 9, 0);
                                                            if (IsError)
                                                            {
                                                                err = $"Invalid Cost";
                                                            }
                                                            else if (double.TryParse(cellValue, out var vc))
                                                            {
                                                                if (Math.Round(vc, 2) != vc)
                                                                {
                                                                    IsError = true;
                                                                    err = $"Invalid Cost";
                                                                }
                                                                else
                                                                    objDataPrep.COST = vc.ToString();
                                                            }
                                                            else
                                                            {
                                                                IsError = true;
                                                                err = $"Invalid Cost";
                                                            }
                                                        }
                                                        break;
                                                    case 19:
                                                        objDataPrep.TENURE = cellValue;
                                                        break;
                                                    // DETAILS_OF_LOANS is always blanked whatever the
                                                    // sheet holds, and the value in column 20 goes to
                                                    // NATURE.
                                                    case 20:
                                                        objDataPrep.DETAILS_OF_LOANS = "";
                                                        objDataPrep.NATURE = cellValue;
                                                        break;
                                                    // Interest rate follows the cost rule: optional, at
                                                    // most two decimals, and stored as the double's
                                                    // text.
                                                    case 21:
                                                        if (!string.IsNullOrEmpty(cellValue))
                                                        {
                                                            IsError = clsVldtDt.fn_Validate(cellValue, 9, 0);
                                                            if (IsError)
                                                            {
                                                                err = $"Invalid Interest Rate";
                                                            }
                                                            else if (double.TryParse(cellValue, out var vir))
                                                            {
                                                                if (Math.Round(vir, 2) != vir)
                                                                {
                                                                    IsError = true;
                                                                    err = $"Invalid Interest Rate";
                                                                }
                                                                else
                                                                    objDataPrep.INTREST_RATE = vir.ToString();
                                                            }
                                                            else
                                                            {
                                                                IsError = true;
                                                                err = $"Invalid Interest Rate";
                                                            }
                                                        }
                                                        break;
                                                    case 22:
                                                        objDataPrep.TENURE_LOANS = cellValue;
                                                        break;
                                                    case 23:
                                                        objDataPrep.SECURED_OR_UNSECURED = cellValue;
                                                        break;
                                                    case 24:
                                                        objDataPrep.PURPOSE_OF_FUND_UTILISATION = cellValue;
                                                        break;
                                                    case 25:
                                                        objDataPrep.NOTES = CommonClass.ClsCommonSanitization.SanitizeAndEncode(cellValue);
                                                        break;
                                                    // The transaction date must be exactly dd/MM/yyyy,
                                                    // read with en-GB, so a single-digit day or month, a
                                                    // dash separator or a time part fails. An empty cell
                                                    // arrives as "", not null, so a blank date also
                                                    // fails, which makes the date effectively mandatory.
                                                    case 26:
                                                        if (cellValue != null)
                                                        {
                                                            var sanitizedDateStr = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(cellValue));

                                                            if (DateTime.TryParseExact(sanitizedDateStr, "dd/MM/yyyy",
                                                                new CultureInfo("en-GB"),
                                                                DateTimeStyles.None, out DateTime Tdate))
                                                            {
                                                                objDataPrep.TRANSACTION_DATE = Tdate;
                                                            }
                                                            else
                                                            {
                                                                IsError = true;
                                                                err = $" TRANSACTION_DATE format is not valid .";
                                                            }
                                                        }
                                                        break;
                                                    case 27:
                                                        objDataPrep.NATURE_OF_TRANSACTION = CommonClass.ClsCommonSanitization.SanitizeAndEncode(cellValue);
                                                        break;
                                                    case 28:
                                                        objDataPrep.BASIC_OF_ALP = CommonClass.ClsCommonSanitization.SanitizeAndEncode(cellValue);
                                                        break;
                                                    // Approvals are taken only when the cell is
                                                    // non-empty and passes ValidateInput.
                                                    // ProcessAndSplitApprovals returns two parts, stored
                                                    // as approval type and approver. An empty or
                                                    // rejected cell leaves both unset and records no
                                                    // error.
                                                    case 29:
                                                        if (cellValue != "" && CommonClass.ClsCommonSanitization.ValidateInput(cellValue, false, false, false, true))
                                                        {
                                                            (string pre, string post) result1 = CommonClass.ClsCommonSanitization.ProcessAndSplitApprovals(cellValue);

                                                            objDataPrep.APPROVAL_TYPE = CommonClass.ClsCommonSanitization.SanitizeAndEncode(result1.pre);
                                                            objDataPrep.APPROVAL_BY = CommonClass.ClsCommonSanitization.SanitizeAndEncode(result1.post);
                                                        }
                                                        break;
                                                    // The approval cell is split by the same helper into
                                                    // an id and a valid-till date. The id is stored as
                                                    // given. The date part must be exactly dd/MM/yyyy
                                                    // under the invariant culture, and a missing date
                                                    // part is also an error, so a filled cell needs both
                                                    // id and date.
                                                    case 30:
                                                        if (cellValue != "")
                                                        {

                                                            (string approvalId, string approvalDate) result2 = CommonClass.ClsCommonSanitization.ProcessAndSplitApprovals(cellValue);

                                                            string approvalId = result2.approvalId;
                                                            string approvalDate = result2.approvalDate;

                                                            objDataPrep.APPROVAL_ID = CommonClass.ClsCommonSanitization.SanitizeAndEncode(approvalId);

                                                            if (approvalDate != null)
                                                            {
                                                                string sanitizedDateStr1 = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(approvalDate));

                                                                if (DateTime.TryParseExact(sanitizedDateStr1, "dd/MM/yyyy",
                                                                    CultureInfo.InvariantCulture,
                                                                    DateTimeStyles.None, out DateTime Tdate))
                                                                {
                                                                    objDataPrep.APPROVAL_VALID_TILL = Tdate;
                                                                }
                                                                else
                                                                {
                                                                    IsError = true;
                                                                    err = $"Input Approval Date in APPROVAL ID column with - eg ABSC1234-12/03/2025.";
                                                                }
                                                            }
                                                            else
                                                            {
                                                                IsError = true;
                                                                err = $"Input Approval Date in APPROVAL ID coloum with - eg ABSC1234-12/03/2025. ";
                                                            }
                                                        }
                                                        break;
                                                    // Approval amount allows four decimals instead of
                                                    // two: 10.1234 is kept, while 10.12345 does not
                                                    // round to itself at four places and is rejected.
                                                    case 31:
                                                        IsError = clsVldtDt.fn_Validate(cellValue, 9, 0);
                                                        if (IsError)
                                                        {
                                                            err = $"Invalid Approval amount";
                                                        }
                                                        else if (double.TryParse(cellValue, out var vacm))
                                                        {
                                                            if (Math.Round(vacm, 4) != vacm)
                                                            {
                                                                IsError = true;
                                                                err = $"Invalid Approval amount";
                                                            }
                                                            else
                                                                objDataPrep.ACM_APPROVAL = vacm;
                                                        }
                                                        else
                                                        {
                                                            err = $"Invalid Approval amount ";
                                                        }
                                                        break;
                                                    case 32:
                                                        objDataPrep.REIMBURSEMENT = cellValue;
                                                        break;
                                                    case 33:
                                                        objDataPrep.ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME = cellValue;
                                                        break;
                                                    // YTD amount follows the same four-decimal rule as
                                                    // column 31.
                                                    case 34:
                                                        IsError = clsVldtDt.fn_Validate(cellValue, 9, 0);
                                                        if (IsError)
                                                        {
                                                            err = $"Invalid YTD amount";
                                                        }
                                                        else if (double.TryParse(cellValue, out var vy))
                                                        {
                                                            if (Math.Round(vy, 4) != vy)
                                                            {
                                                                IsError = true;
                                                                err = $"Invalid YTD amount";
                                                            }
                                                            else
                                                                objDataPrep.YTD = vy;
                                                        }
                                                        else
                                                        {
                                                            err = $"Invalid YTD amount ";
                                                        }

                                                        break;
                                                    // H1 amount follows the four-decimal rule again, and
                                                    // this branch is entered for every cell, empty ones
                                                    // included, since they arrive as "".
                                                    case 35:
                                                        if (cellValue != null)
                                                        {
                                                            IsError = clsVldtDt.fn_Validate(cellValue, 9, 0);
                                                            if (IsError)
                                                            {
                                                                err = $"Invalid H1 amount";
                                                            }
                                                            else if (double.TryParse(cellValue, out var h1))
                                                            {
                                                                if (Math.Round(h1, 4) != h1)
                                                                {
                                                                    IsError = true;
                                                                    err = $"Invalid H1 amount";
                                                                }
                                                                else
                                                                    objDataPrep.H1 = h1;
                                                            }
                                                            else
                                                            {
                                                                err = $"Invalid H1 amount ";
                                                            }
                                                        }
                                                        break;
                                                }

                                                // Each error entry keeps the 1-based sheet row and
                                                // column, the trimmed value and the message, and the
                                                // error workbook lists the entries in the order they
                                                // were found.
                                                if (IsError)
                                                {
                                                    exc.Row = row;
                                                    exc.Col = col;
                                                    exc.Value = cellValue;
                                                    exc.Error = err;
                                                    excelErrors.Add(exc);

                                                }

                                            }
                                            // The collected rows are imported only when the whole
                                            // sheet recorded no error, as the next check decides.
                                            if (!IsError)
                                            {
                                                lstData.Add(objDataPrep);
                                            }
                                        }
                                    }
                                    // Recorded rows are never below 8, so the first entry's row is
                                    // positive exactly when at least one error exists, and an
                                    // empty list gives 0. Any error in any row returns before the
                                    // import, so a single bad cell blocks the whole upload.
                                    if (excelErrors.Select(x => x.Row).FirstOrDefault() > 0)
                                    {
                                        // The error workbook has a bold header row (Row, Col,
                                        // Value, Error) and one line per error. It is saved as
                                        // ExcelErrors.xlsx in the upload folder, where
                                        // DownloadExcelError picks it up, and rErr true tells the
                                        // page to offer that download.
                                        ExcelPackage package1 = new ExcelPackage();
                                        ExcelWorksheet worksheet1 = package1.Workbook.Worksheets.Add("Errors");
                                        worksheet1.TabColor = System.Drawing.Color.Black;
                                        worksheet1.DefaultRowHeight = 12;
                                        worksheet1.Row(1).Height = 20;
                                        worksheet1.Row(1).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                                        worksheet1.Row(1).Style.Font.Bold = true;

                                        worksheet1.Cells[1, 1].Value = "Row";
                                        worksheet1.Cells[1, 2].Value = "Col";
                                        worksheet1.Cells[1, 3].Value = "Value";
                                        worksheet1.Cells[1, 4].Value = "Error";
                                        int currentRow = 2;
                                        foreach (ExcelErrors error1 in excelErrors)
                                        {
                                            worksheet1.Cells[currentRow, 1].Value = error1.Row;
                                            worksheet1.Cells[currentRow, 2].Value = error1.Col;
                                            worksheet1.Cells[currentRow, 3].Value = error1.Value;
                                            worksheet1.Cells[currentRow, 4].Value = error1.Error;
                                            currentRow++;
                                        }
                                        worksheet1.Column(1).AutoFit();
                                        worksheet1.Column(2).AutoFit();
                                        worksheet1.Column(3).AutoFit();
                                        worksheet1.Column(4).AutoFit();

                                        String file1 = Path.Combine(pathh, "ExcelErrors.xlsx");
                                        FileStream fileStream = new FileStream(file1, FileMode.Create);
                                        fileStream.Write(package1.GetAsByteArray());
                                        fileStream.Close();
                                        return Json(new { error = false, message = "Invalid content found in excel file", rErr = true });
                                    }
                                    // Reaching here with no rows means the sheet had no non-blank
                                    // data rows, since any error would already have returned
                                    // above.
                                    if (lstData.Count > 0)
                                    {
                                        // One timestamp is taken for the whole upload and
                                        // formatted the same way for UPLOAD_DATE and for the
                                        // validation call below. The procedure therefore receives
                                        // exactly the stamp the rows carry, the same field that
                                        // GetTableNames groups by.
                                        DateTime Rpt = DateTime.Now;
                                        string USER_ID = HttpContext.Session.GetString("LoginId");
                                        // Every row gets the period start SDate as its reporting
                                        // date; EDate reaches only the bulk copy and the
                                        // validation procedure.
                                        lstData.ForEach(x => x.REPORTING_DATE = SDate);
                                        lstData.ForEach(x => x.UPLOAD_DATE = Rpt.ToString("dd-MMM-yy HH:mm"));
                                        lstData.ForEach(x => x.USER_ID = USER_ID);

                                        string reportingDate = lstData.Select(x => x.REPORTING_DATE).FirstOrDefault().ToString("dd-MMM-yyyy");

                                        int n = 0;

                                        // ListToDataTable turns the rows into a table. The four
                                        // approval and update columns are dropped before the table
                                        // is bulk-copied into the temp table with the period and
                                        // login.
                                        DataTable dt = CommonClass.ClsCommonMethods.ListToDataTable(lstData);
                                        dt.Columns.Remove("APPROVED_BY");
                                        dt.Columns.Remove("APPROVEDDATETIME");
                                        dt.Columns.Remove("APPROVED_DATA");
                                        dt.Columns.Remove("UPDATED_BY");

                                        // A false result stops the flow with a failure reply, and
                                        // the validation procedure is not run.
                                        bool isImported = CommonClass.ClsCommonMethods.ImportUsingOracleBulkCopyFDataPre("TBL_RELATED_PARTY_DETAILS_TEMP", (dt), SDate, EDate, USER_ID);
                                        if (isImported)
                                        {
                                            // Rows returned by the validation procedure are
                                            // problems with this upload. They are written to
                                            // ExcelErrors.xlsx through ExportToExcelValidation,
                                            // and the page is told to redirect. These two replies
                                            // use Status instead of error, so the page has to read
                                            // both keys.
                                            DataTable validationList = CommonClass.ClsCommonMethods.AutoPopulateRelatedListValidation("SP_VALIDATE_AUTOPOPULATE_DATA_HISTORY", SDate, EDate, USER_ID, Rpt.ToString("dd-MMM-yy HH:mm"));
                                            if (validationList.Rows.Count > 0)
                                            {
                                                ExportToExcelValidation(validationList);
                                                return Json(new { Status = false, message = "Validation error !", redirect = true, SDate = SDate });
                                            }
                                            else
                                            {
                                                return Json(new { Status = true, message = "Excel file uploaded successfully", AppScheduleType = "All", SDate = SDate });
                                            }
                                        }
                                        else
                                        {
                                            return Json(new { error = false, message = "Something went wrong while importing data into table", rErr = false });
                                        }
                                    }
                                    else
                                    {
                                        return Json(new { error = false, message = "Invalid File.", rErr = false });
                                    }

                                }
                            }
                        }
                    }
                    else
                    {
                        return Json(new { error = false, message = "File format not matching with the signature of file type.", rErr = false });
                    }
                }

            }
            catch (System.Exception)
            {
                // Every exception inside the import, from file access to a missing session value
                // or a null clsSubsd, gets the same "Invalid File." reply, and nothing is logged.
                return Json(new { error = false, message = "Invalid File.", rErr = false });
            }
        }

        /// <summary>
        /// Writes the validation rows to ExcelErrors.xlsx in today's upload folder for the session
        /// login. ImportDataFile calls it as a plain method and ignores the returned file result;
        /// the saved workbook is what DownloadExcelError later serves.
        /// </summary>
        [HttpGet]
        public ActionResult ExportToExcelValidation(DataTable Validation)
        {
            byte[] fileBytes = Array.Empty<byte>();
            try
            {
                var validationList = Validation;
                if (validationList.Rows.Count > 0)
                {
                    string excelPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InputPath");
                    // This path matches the one ImportDataFile builds, so the workbook lands in
                    // the folder the upload was saved to.
                    excelPath = Path.Combine(excelPath, HttpContext.Session.GetString("LoginId"), DateTime.Now.ToString("dd/MMM/yyyy"));
                    string file1 = Path.Combine(excelPath, "ExcelErrors.xlsx");
                    ExcelPackage.LicenseContext = OfficeOpenXml.LicenseContext.Commercial;
                    // ImportDataFile emptied this folder at the start of the same upload, so the
                    // package starts from a new file, and the DataTable's column names become row
                    // 1. Any failure is swallowed and leaves no workbook.
                    using (var package = new ExcelPackage(new FileInfo(file1)))
                    {
                        // Add a new worksheet
                        var worksheet = package.Workbook.Worksheets.Add("Sheet1");

                        // Load the DataTable into the worksheet starting from A1
                        worksheet.Cells["A1"].LoadFromDataTable(validationList, true);

                        // Iterate through columns to set format for DateTime columns
                        for (int colIndex = 0; colIndex < validationList.Columns.Count; colIndex++)
                        {
                            // Check if the column type is DateTime
                            if (validationList.Columns[colIndex].DataType == typeof(DateTime))
                            {
                                // Apply date format to the entire column
                                worksheet.Column(colIndex + 1).Style.Numberformat.Format = "dd-MMM-yyyy HH:mm:ss";
                            }
                        }

                        // Auto fit columns for better readability
                        worksheet.Cells[worksheet.Dimension.Address].AutoFitColumns();

                        // Save the Excel package
                        package.Save();
                    }
                }
            }
            catch (System.Exception)
            {

            }
            return File(fileBytes, "application/vnd.ms-excel", "ValidationError.xlsx");
        }

        /// <summary>
        /// Serves today's error workbook for the session login and deletes it at once. A second
        /// request, or one made when there is no workbook, returns an empty file under the same
        /// name.
        /// </summary>
        [HttpGet]
        public ActionResult DownloadExcelError()
        {
            byte[] fileBytes = Array.Empty<byte>();
            try
            {
                string pathh = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InputPath");
                // This is the same login-and-day folder that ImportDataFile writes to.
                pathh = Path.Combine(pathh, HttpContext.Session.GetString("LoginId"), DateTime.Now.ToString("dd/MMM/yyyy"));
                String file1 = Path.Combine(pathh, "ExcelErrors.xlsx");
                // Reading comes before deleting, so a failed read leaves the workbook in place for
                // another attempt.
                fileBytes = System.IO.File.ReadAllBytes(file1);
                System.IO.File.Delete(file1);
            }
            catch (System.Exception)
            {

            }
            return File(fileBytes, "application/vnd.ms-excel", "ExcelErrors.xlsx");
        }
        /// <summary>
        /// Splits an A1-style range at the colon into 0-based bounds. Example: "A8:AJ20" gives row
        /// 7, column 0, row 19 and column 35. A range without a colon throws
        /// IndexOutOfRangeException.
        /// </summary>
        private (int rowStart, int colStart, int rowEnd, int colEnd) ParseRange(string range)
        {
            var rangeParts = range.Split(':');
            string startCellAddress = rangeParts[0];
            string endCellAddress = rangeParts[1];

            int rowStart = GetRowIndex(startCellAddress);
            int colStart = GetColumnIndex(startCellAddress);
            int rowEnd = GetRowIndex(endCellAddress);
            int colEnd = GetColumnIndex(endCellAddress);

            return (rowStart, colStart, rowEnd, colEnd);
        }

        /// <summary>
        /// Takes the first run of digits as the row and makes it 0-based: "AB12" gives 11. A
        /// reference with no digits makes int.Parse throw.
        /// </summary>
        private int GetRowIndex(string cellReference)
        {
            string rowPart = Regex.Match(cellReference, @"\d+").Value;
            return int.Parse(rowPart) - 1; // Convert to 0-based index
        }

        /// <summary>
        /// Reads the letters as a base-26 number with A = 1, then makes it 0-based. Example: "AB12"
        /// gives A = 1, then 1 * 26 + 2 = 28, so 27. Lower-case letters are upper-cased first.
        /// </summary>
        private int GetColumnIndex(string cellReference)
        {
            string colPart = Regex.Match(cellReference, @"[A-Za-z]+").Value.ToUpper();
            int colIndex = 0;
            foreach (char c in colPart)
            {
                colIndex = colIndex * 26 + (c - 'A' + 1);
            }
            return colIndex - 1; // Convert to 0-based index
        }

        /// <summary>
        /// Passes the flag, ReturnCode, upload date, table name and session login to UpdateData and
        /// returns the rows it gives back, wrapped in a one-element array. An empty result is
        /// reported as a failure.
        /// </summary>
        [HttpPost]
        public ActionResult UpdateTable(string Updated_Date, string tableName, int Flage, DateTime SDate, DateTime EDate, DateTime ReturnCode)
        {
            try
            {
                string LoginId = HttpContext.Session.GetString("LoginId");
                List<DataPreparation> updatedDataPrep = new List<DataPreparation>();
                var dataPrepTable = CommonClass.ClsCommonMethods.UpdateData(Flage, ReturnCode, Updated_Date, tableName, LoginId);
                var dataPrepList = CommonClass.ClsCommonMethods.DataTableToList(typeof(DataPreparation), dataPrepTable);
                updatedDataPrep.AddRange(dataPrepList.Cast<DataPreparation>());
                if (dataPrepTable.Rows.Count > 0)
                {
                    return Json(new { error = true, tName = "Record Updated successfully!", data = new List<DataPreparation>[] { updatedDataPrep }, redirect = true, Updated_Date });
                }
                else
                {
                    return Json(new { error = false, tName = "", msg = "Something went wrong while importing data into table", redirect = false });
                }
            }
            catch (System.Exception)
            {
                return Json(new { error = false, message = "An error occurred while processing your request." });
            }

        }

        /// <summary>
        /// Maps a database kind to a fixed connection string. The kind must match one of the three
        /// names exactly, including case and the space in "SQL Server", or an exception is thrown.
        /// </summary>
        private string GetConnectionString(string dbType)
        {
            switch (dbType)
            {
                case "Oracle":
                    return "Data Source = (DESCRIPTION = (CID = GTU_APP)(ADDRESS_LIST = (ADDRESS = (PROTOCOL = TCP)(HOST = 203.0.113.10)(PORT = 1521)))(CONNECT_DATA = (SID = xe)(SERVER = DEDICATED))); User Id = <db-user>; Password = <password>;";
                case "SQL Server":
                    return "Server=203.0.113.11;Database=IDEALEWAYBILL;User Id=sa;Password=<password>;Connect Timeout=300;Max Pool Size=500";
                case "MySql":
                    return "Server=203.0.113.12;Port=3306;Database=crilc_sma2_data_analytic_db_monthly;Uid=root;Pwd=<password>;";
                default:
                    throw new Exception("Unsupported database type.");
            }

        }

        /// <summary>
        /// Deletes one related party row by its SR_NO. With the Newtonsoft input formatter the body
        /// binds as a JSON token, so ToString gives back JSON text for JObject.Parse. Example:
        /// {"colValues":{"sR_NO":12}} deletes row 12. A value such as "12.5", or a missing key, is
        /// refused before any delete.
        /// </summary>
        [HttpPost]
        public JsonResult DeleteRecord([FromBody] object requestData)
        {
            try
            {
                // Convert the request data to JObject
                JObject jsonData = JObject.Parse(requestData.ToString()!);
                // ToObject builds the dictionary with the default case-sensitive key comparison,
                // so the key must be spelled exactly sR_NO.
                var colValues = jsonData["colValues"]?.ToObject<Dictionary<string, object>>();

                // Ensure colValues contains SR_NO
                if (colValues == null || !colValues.ContainsKey("sR_NO"))
                {
                    return Json(new { error = false, msg = "Invalid request: Missing SR_NO." });
                }

                // Extract SR_NO safely
                if (!int.TryParse(colValues["sR_NO"]?.ToString(), out int srNo))
                {
                    return Json(new { error = false, msg = "Invalid SR NO format." });
                }

                // Delete record
                bool isDeleted = CommonClass.ClsCommonMethods.DeleteRelatedPartyDetail(srNo);

                if (isDeleted)
                {
                    return Json(new { error = true, msg = "Record deleted successfully." });
                }
                else
                {
                    return Json(new { error = false, msg = "Record not found or already deleted." });
                }
            }
            catch (Exception ex)
            {
                // The exception message is passed back to the page inside the reply text.
                return Json(new { error = false, msg = "Error deleting record: " + ex.Message });
            }
        }

        /// <summary>
        /// this method loads the record for edit
        /// </summary>
        /// <param name="Sr_no"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult LoadEditRecordData(int Sr_no)
        {
            // Loads one related party row for editing through SP_GET_EDIT_DETAILS.
            // APPROVAL_VALID_TILL is parsed leniently, but REPORTING_DATE and APPROVAL_DATE must
            // read exactly dd/MM/yyyy, and TRANSACTION_DATE exactly M/d/yyyy h:mm:ss tt. Any other
            // text throws, and the catch logs it and falls through to the generic reply at the
            // end.
            try
            {
                var dataTable = CommonClass.ClsCommonMethods.FetchEditRecordData(Sr_no, "SP_GET_EDIT_DETAILS");
                if (dataTable.Rows.Count > 0)
                {
                    var lstModelMaster = new List<RelatedParty>();
                    foreach (DataRow rw in dataTable.Rows)
                    {
                        var objModelMaster = new RelatedParty();
                        objModelMaster.SR_NO = Convert.ToInt32(rw["SR_NO"]);
                        objModelMaster.PARTY_ENTITY_CODE = Convert.ToString(rw["PARTY_ENTITY_CODE"]);
                        objModelMaster.NAME_OF_PARTY = Convert.ToString(rw["NAME_OF_PARTY"]);
                        objModelMaster.PARTY_PAN = Convert.ToString(rw["PARTY_PAN"]);
                        objModelMaster.COUNTERPARTY_ENTITY_CODE = Convert.ToString(rw["COUNTERPARTY_ENTITY_CODE"]);
                        objModelMaster.NAME_OF_COUNTERPARTY = Convert.ToString(rw["NAME_OF_COUNTERPARTY"]);
                        objModelMaster.COUNTERPARTY_PAN = Convert.ToString(rw["COUNTERPARTY_PAN"]);
                        objModelMaster.RELATION_OF_COUNTERPARTY = Convert.ToString(rw["RELATION_OF_COUNTERPARTY"]);
                        objModelMaster.TYPE_OF_RELATED_PARTY_TRANSACTION = Convert.ToString(rw["TYPE_OF_RELATED_PARTY_TRANSACTION"]);
                        objModelMaster.DETAIL_OF_RELATED_PARTY_TRANSACTION = Convert.ToString(rw["DETAIL_OF_RELATED_PARTY_TRANSACTION"]);
                        objModelMaster.REMARKS_ON_APPROVAL_BY_AUDIT_COMMITTE = Convert.ToString(rw["REMARKS_ON_APPROVAL_BY_AUDIT_COMMITTE"]);
                        objModelMaster.OPENING_BAL = Convert.ToDouble(rw["OPENING_BAL"]);
                        objModelMaster.CLOSING_BAL = Convert.ToDouble(rw["CLOSING_BAL"]);
                        objModelMaster.NATURE_OF_INDEBTNESS = Convert.ToString(rw["NATURE_OF_INDEBTNESS"]);
                        objModelMaster.DETAILS_OF_OTHER_DEBTNESS = Convert.ToString(rw["DETAILS_OF_OTHER_DEBTNESS"]);
                        objModelMaster.COST = Convert.ToString(rw["COST"]);
                        objModelMaster.TENURE = Convert.ToString(rw["TENURE"]);
                        objModelMaster.DETAILS_OF_LOANS = Convert.ToString(rw["DETAILS_OF_LOANS"]);
                        objModelMaster.NATURE = Convert.ToString(rw["NATURE"]);
                        objModelMaster.INTREST_RATE = Convert.ToString(rw["INTREST_RATE"]);
                        objModelMaster.TENURE_LOANS = Convert.ToString(rw["TENURE_LOANS"]);
                        objModelMaster.SECURED_OR_UNSECURED = Convert.ToString(rw["SECURED_OR_UNSECURED"]);
                        objModelMaster.PURPOSE_OF_FUND_UTILISATION = Convert.ToString(rw["PURPOSE_OF_FUND_UTILISATION"]);
                        objModelMaster.NOTES = Convert.ToString(rw["NOTES"]);
                        objModelMaster.APPROVAL_TYPE = Convert.ToString(rw["APPROVAL_TYPE"]);
                        objModelMaster.APPROVAL_BY = Convert.ToString(rw["APPROVAL_BY"]);
                        objModelMaster.SEGMENT_OF_COMPANY1 = Convert.ToString(rw["SEGMENT_OF_COMPANY1"]);
                        objModelMaster.NATURE_OF_TRANSACTION = Convert.ToString(rw["NATURE_OF_TRANSACTION"]);
                        objModelMaster.BREIF_PARTICULAR_OF_TRANSACTION = Convert.ToString(rw["BREIF_PARTICULAR_OF_TRANSACTION"]);
                        objModelMaster.BASIC_OF_ALP = Convert.ToString(rw["BASIC_OF_ALP"]);
                        objModelMaster.APPROVAL_ID = Convert.ToString(rw["APPROVAL_ID"]);
                        string dateStringAPPROVAL_VALID_TILL = Convert.ToString(rw["APPROVAL_VALID_TILL"]);

                        if (DateTime.TryParse(dateStringAPPROVAL_VALID_TILL, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTimeResultAPPROVAL_VALID_TILL))
                        {
                            objModelMaster.APPROVAL_VALID_TILL = dateTimeResultAPPROVAL_VALID_TILL;
                        }
                        else
                        {
                            // If parsing fails, set MinDate as a fallback
                            objModelMaster.APPROVAL_VALID_TILL = DateTime.MinValue;
                        }

                        objModelMaster.REIMBURSEMENT = Convert.ToString(rw["REIMBURSEMENT"]);
                        objModelMaster.ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME = Convert.ToString(rw["ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME"]);
                        DateTime reportingDate = DateTime.ParseExact(Convert.ToString(rw["REPORTING_DATE"]), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        objModelMaster.REPORTING_DATE = reportingDate;
                        objModelMaster.UPLOAD_DATE = Convert.ToString(rw["UPLOAD_DATE"]);
                        objModelMaster.RECORD_STATUS = Convert.ToInt32(rw["RECORD_STATUS"]);
                        objModelMaster.RIL_ACM_APPROVAL = Convert.ToDouble(rw["RIL_ACM_APPROVAL"]);
                        objModelMaster.VALUE_OF_RELATED_PARTY_TRANSACTION = Convert.ToDouble(rw["VALUE_OF_RELATED_PARTY_TRANSACTION"]);
                        objModelMaster.VALUE_OF_TRANSACTION = Convert.ToDouble(rw["VALUE_OF_TRANSACTION"]);
                        objModelMaster.REASON_FOR_REJECTION = Convert.ToString(rw["REASON_FOR_REJECTION"]);
                        objModelMaster.USER_ID = Convert.ToString(rw["USER_ID"]);
                        objModelMaster.JUSTIFICATION_FOR_ALP = Convert.ToString(rw["JUSTIFICATION_FOR_ALP"]);
                        DateTime transactionDate = DateTime.ParseExact(Convert.ToString(rw["TRANSACTION_DATE"]), "M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
                        objModelMaster.TRANSACTION_DATE = transactionDate;
                        DateTime approvalDate = DateTime.ParseExact(Convert.ToString(rw["APPROVAL_DATE"]), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        objModelMaster.APPROVAL_DATE = approvalDate;

                        lstModelMaster.Add(objModelMaster);
                    }
                    // Only the first mapped row reaches the page, even when the procedure returns
                    // several.
                    return Json(new { error = true, message = "", lData = lstModelMaster.FirstOrDefault() });
                }
                else
                {
                    return Json(new { error = false, message = "No records are available for this master" });
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message, "Error occured in DashboardController/LoadEditRecordData");

            }
            // This line is reached only after an exception, since both branches inside the try
            // return.
            return Json(new { error = false, message = "Something went wrong while fetching records" });
        }

        /// <summary>
        /// this method is to  add/update the record to summary table
        /// </summary>
        /// <param name="Model"></param>
        /// <param name="Sr_No"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult AddUpdateRecordData(string Model, int Sr_No)
        {
            // Model is a JSON array of strings. A first element of "0" loads the row for Sr_No the
            // way LoadEditRecordData does, adding ISEDITABLE but leaving out justification,
            // transaction date and approval date. Any other first element sends the whole array to
            // UpdateRecordsData. A null, empty or non-array Model throws and gets the generic
            // reply.
            try
            {
                var LoginId = HttpContext.Session.GetString("LoginId");
                var objData = JsonConvert.DeserializeObject<string[]>(Model);
                if (objData[0] == "0")
                {
                    var dataTable = CommonClass.ClsCommonMethods.FetchEditRecordData(Sr_No, "SP_GET_EDIT_DETAILS");
                    if (dataTable.Rows.Count > 0)
                    {
                        var lstModelMaster = new List<RelatedParty>();
                        foreach (DataRow rw in dataTable.Rows)
                        {
                            var objModelMaster = new RelatedParty();
                            objModelMaster.SR_NO = Convert.ToInt32(rw["SR_NO"]);
                            objModelMaster.PARTY_ENTITY_CODE = Convert.ToString(rw["PARTY_ENTITY_CODE"]);
                            objModelMaster.NAME_OF_PARTY = Convert.ToString(rw["NAME_OF_PARTY"]);
                            objModelMaster.PARTY_PAN = Convert.ToString(rw["PARTY_PAN"]);
                            objModelMaster.COUNTERPARTY_ENTITY_CODE = Convert.ToString(rw["COUNTERPARTY_ENTITY_CODE"]);
                            objModelMaster.NAME_OF_COUNTERPARTY = Convert.ToString(rw["NAME_OF_COUNTERPARTY"]);
                            objModelMaster.COUNTERPARTY_PAN = Convert.ToString(rw["COUNTERPARTY_PAN"]);
                            objModelMaster.RELATION_OF_COUNTERPARTY = Convert.ToString(rw["RELATION_OF_COUNTERPARTY"]);
                            objModelMaster.TYPE_OF_RELATED_PARTY_TRANSACTION = Convert.ToString(rw["TYPE_OF_RELATED_PARTY_TRANSACTION"]);
                            objModelMaster.DETAIL_OF_RELATED_PARTY_TRANSACTION = Convert.ToString(rw["DETAIL_OF_RELATED_PARTY_TRANSACTION"]);
                            objModelMaster.REMARKS_ON_APPROVAL_BY_AUDIT_COMMITTE = Convert.ToString(rw["REMARKS_ON_APPROVAL_BY_AUDIT_COMMITTE"]);
                            objModelMaster.OPENING_BAL = Convert.ToDouble(rw["OPENING_BAL"]);
                            objModelMaster.CLOSING_BAL = Convert.ToDouble(rw["CLOSING_BAL"]);
                            objModelMaster.NATURE_OF_INDEBTNESS = Convert.ToString(rw["NATURE_OF_INDEBTNESS"]);
                            objModelMaster.DETAILS_OF_OTHER_DEBTNESS = Convert.ToString(rw["DETAILS_OF_OTHER_DEBTNESS"]);
                            objModelMaster.COST = Convert.ToString(rw["COST"]);
                            objModelMaster.TENURE = Convert.ToString(rw["TENURE"]);
                            objModelMaster.DETAILS_OF_LOANS = Convert.ToString(rw["DETAILS_OF_LOANS"]);
                            objModelMaster.NATURE = Convert.ToString(rw["NATURE"]);
                            objModelMaster.INTREST_RATE = Convert.ToString(rw["INTREST_RATE"]);
                            objModelMaster.TENURE_LOANS = Convert.ToString(rw["TENURE_LOANS"]);
                            objModelMaster.SECURED_OR_UNSECURED = Convert.ToString(rw["SECURED_OR_UNSECURED"]);
                            objModelMaster.PURPOSE_OF_FUND_UTILISATION = Convert.ToString(rw["PURPOSE_OF_FUND_UTILISATION"]);
                            objModelMaster.NOTES = Convert.ToString(rw["NOTES"]);
                            objModelMaster.APPROVAL_TYPE = Convert.ToString(rw["APPROVAL_TYPE"]);
                            objModelMaster.APPROVAL_BY = Convert.ToString(rw["APPROVAL_BY"]);
                            objModelMaster.SEGMENT_OF_COMPANY1 = Convert.ToString(rw["SEGMENT_OF_COMPANY1"]);
                            objModelMaster.NATURE_OF_TRANSACTION = Convert.ToString(rw["NATURE_OF_TRANSACTION"]);
                            objModelMaster.BREIF_PARTICULAR_OF_TRANSACTION = Convert.ToString(rw["BREIF_PARTICULAR_OF_TRANSACTION"]);
                            objModelMaster.BASIC_OF_ALP = Convert.ToString(rw["BASIC_OF_ALP"]);
                            objModelMaster.APPROVAL_ID = Convert.ToString(rw["APPROVAL_ID"]);
                            // The TryParse result is not checked. On failure the out value is
                            // default(DateTime), so an unreadable valid-till date comes back as
                            // DateTime.MinValue, the same fallback LoadEditRecordData sets
                            // explicitly.
                            DateTime.TryParse(Convert.ToString(rw["APPROVAL_VALID_TILL"]), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime approvalValidTill);
                            objModelMaster.APPROVAL_VALID_TILL = approvalValidTill;
                            objModelMaster.REIMBURSEMENT = Convert.ToString(rw["REIMBURSEMENT"]);
                            objModelMaster.ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME = Convert.ToString(rw["ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME"]);
                            DateTime reportingDate = DateTime.ParseExact(Convert.ToString(rw["REPORTING_DATE"]), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                            objModelMaster.REPORTING_DATE = reportingDate;
                            objModelMaster.UPLOAD_DATE = Convert.ToString(rw["UPLOAD_DATE"]);
                            objModelMaster.RECORD_STATUS = Convert.ToInt32(rw["RECORD_STATUS"]);
                            objModelMaster.RIL_ACM_APPROVAL = Convert.ToDouble(rw["RIL_ACM_APPROVAL"]);
                            objModelMaster.VALUE_OF_RELATED_PARTY_TRANSACTION = Convert.ToDouble(rw["VALUE_OF_RELATED_PARTY_TRANSACTION"]);
                            objModelMaster.VALUE_OF_TRANSACTION = Convert.ToDouble(rw["VALUE_OF_TRANSACTION"]);
                            objModelMaster.REASON_FOR_REJECTION = Convert.ToString(rw["REASON_FOR_REJECTION"]);
                            objModelMaster.ISEDITABLE = Convert.ToInt32(rw["ISEDITABLE"]);
                            objModelMaster.USER_ID = Convert.ToString(rw["USER_ID"]);
                            lstModelMaster.Add(objModelMaster);
                        }
                        // As in LoadEditRecordData, only the first mapped row is returned.
                        return Json(new { error = true, message = "", lData = lstModelMaster.FirstOrDefault() });
                    }
                    else
                    {
                        return Json(new { error = false, message = "Something went wrong while adding record" });
                    }
                }
                else
                {

                    // The whole array, first element included, goes to UpdateRecordsData with the
                    // session login and the history procedure; a false result is reported as a
                    // failure.
                    var updateData = CommonClass.ClsCommonMethods.UpdateRecordsData(objData, LoginId, "SP_UPDATE_RELATED_PARTY_DETAILS_HISTORY");
                    if (updateData)
                    {
                        return Json(new { error = true, message = "Record updated successfully" });
                    }
                    else
                    {
                        return Json(new { error = false, message = "Something went wrong while updating record" });
                    }
                }

            }
            catch (Exception)
            {
                return Json(new { error = false, message = "Something went wrong, Please try again later!" });
            }
        }
    }
}
