/*
 * Serves the related-party reporting dashboard: it fills the page's dropdowns, imports
 * related-party rows from uploaded Excel workbooks, and lists, exports, edits, submits and deletes
 * stored rows. An upload is saved under a per-user, per-day folder and read cell by cell from row
 * 8. If any cell fails, ExcelErrors.xlsx is written to that folder and nothing is saved. Otherwise
 * the rows are stamped and numbered, then bulk-copied either into a staging table checked by a
 * stored procedure (whose findings go to the same file) or, for instance uploads, straight into
 * the final sheet table. DownloadExcelError and DownloadInstanceExcelError later read and delete
 * that file, so the folder layout has to match in every method that builds it. The session keys
 * LoginId, SubType and Role decide which user id, entity codes and role flag each query uses, and
 * the rows parsed by an import collect in the relatedPartyList field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommonClass;
using WelmeTro;
using WelmeTro.Models;
using EnumsNET;
using iDEAL_LODR.Helper;
using iDEAL_LODR.Models;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Serilog;
using Oracle.ManagedDataAccess.Client;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using static iDEAL_LODR.Helper.iDEALEnums;
using OfficeOpenXml;
using Path = System.IO.Path;
using Microsoft.Extensions.Configuration;

namespace iDEAL_LODR.Controllers
{

    /// <summary>
    /// ServiceFilter resolves CustomAuthorizationFilter from the dependency-injection container and
    /// runs it before every action in this controller, so that filter type has to be registered as
    /// a service for any of these actions to run.
    /// </summary>
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class DashboardController : Controller

    {
        private readonly IWebHostEnvironment _webhostEnvironment;
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Rows that passed cell parsing in ImportDataFile or ImportInstanceDataFile are appended
        /// here, then stamped, numbered and bulk-copied as one batch; the same list object is sent
        /// back to the client when an upload needs confirmation before it is saved.
        /// </summary>
        List<RelatedParty> relatedPartyList = new List<RelatedParty>();
        /// <summary>
        /// Serilog logger tagged with this controller's type as its source context; the catch
        /// blocks below log here and then return a generic JSON or file result instead of
        /// rethrowing.
        /// </summary>
        private readonly Serilog.ILogger _logger = Log.ForContext<DashboardController>();
        /// <summary>
        /// Turns the EntityType enum into Id/Name pairs, where Id is the numeric enum value and
        /// Name is the Description attribute text read through EnumsNET; the list is typed as
        /// object, so Home casts it back to IEnumerable before building a SelectList keyed on "Id"
        /// and "Name".
        /// </summary>
        readonly object EntityTypeEnumVal = Enum.GetValues(typeof(EntityType)).Cast<EntityType>().Select(v => new { Id = (int)v, Name = v.AsString(EnumFormat.Description) }).ToList();
        /// <summary>
        /// Same projection for Segment; a new enum member appears in the SegmentEnum dropdown with
        /// its Description text, or its plain name if none is set.
        /// </summary>
        readonly object SegmentEnumVal = Enum.GetValues(typeof(Segment)).Cast<Segment>().Select(v => new { Id = (int)v, Name = v.AsString(EnumFormat.Description) }).ToList();
        /// <summary>
        /// FixDepAddInt supplies the items of the ListedEntityEnum dropdown, built the same way as
        /// the two lists above.
        /// </summary>
        readonly object ListedEntityEnumVal = Enum.GetValues(typeof(FixDepAddInt)).Cast<FixDepAddInt>().Select(v => new { Id = (int)v, Name = v.AsString(EnumFormat.Description) }).ToList();

        public DashboardController(IWebHostEnvironment webhostEnvironment, IConfiguration configuration)
        {
            _webhostEnvironment = webhostEnvironment;
            _configuration = configuration;
        }

        public IActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Prepares the dashboard page by placing every dropdown the view needs in ViewBag before
        /// the view renders. SubType in the session holds pipe-separated entity codes and is turned
        /// into a comma-separated list wherever a master-data query takes it.
        /// </summary>
        public IActionResult Home()
        {
            try
            {
                // If SubType is missing from the session, the Split below throws; the catch logs
                // it and the view still renders with whatever ViewBag entries were set before the
                // failure.
                string sessRole = HttpContext.Session.GetString("Role");
                string sessSubType = HttpContext.Session.GetString("SubType");
                // The two configuration values are joined by plain string concatenation, so
                // XmlDataBasePath must supply its own leading separator when RepositoryPath has no
                // trailing one.
                string repoPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath");
                string filepath = Path.Combine(repoPath, "Approvals.xml");

                // Collects the user-filter dropdown items; which items go in depends on the role
                // test below.
                List<SelectListItem> objList = new List<SelectListItem>();
                ClsUserModel objClsUM = new ClsUserModel();
                // Period choices come from a shared helper and do not depend on the session.
                ViewBag.PeriodList = CommonClass.ClsCommonMethods.GetPeriodList();
                // A set of the session's entity codes gives a constant-time membership test per
                // code; empty segments from doubled or trailing pipes are dropped.
                HashSet<string> subTypeSet = new HashSet<string>(sessSubType.Split('|', StringSplitOptions.RemoveEmptyEntries));
                // Keeps a user record when any code in its pipe-separated
                // SelectedStepDownSubsidiary is among the session's codes: with session codes A|B,
                // a user with B|C is kept and one with C|D is dropped. AsParallel spreads only the
                // filter, and ToList gathers matches in no guaranteed order.
                var result = objClsUM.FunPubEnLiSelectBySub(sessSubType).AsParallel().Where(x =>
                {
                    var subValues = x.SelectedStepDownSubsidiary.Split('|', StringSplitOptions.RemoveEmptyEntries);
                    return subValues.Any(sub => subTypeSet.Contains(sub));
                }).ToList();

                // Any role other than "User" gets an "All" entry plus every matched user; a "User"
                // gets only their own login id as the single choice.
                if (sessRole != "User")
                {
                    objList.Add(new SelectListItem { Text = "All", Value = "All" });
                    // DistinctBy on the user id collapses users that matched through several
                    // records, while each item shows the login id as both text and value.
                    foreach (ClsUserModel item in result.DistinctBy(x => x.PropPubStrUserId))
                    {
                        SelectListItem objSelectListItem = new SelectListItem { Text = Convert.ToString(item.PropPubStrLoginId), Value = Convert.ToString(item.PropPubStrLoginId) };
                        objList.Add(objSelectListItem);
                    }
                }
                else
                {
                    // The session login id fills both text and value so the single choice matches
                    // the id the list actions use for this role.
                    SelectListItem objSelectListItem = new SelectListItem { Text = Convert.ToString(HttpContext.Session.GetString("LoginId")), Value = Convert.ToString(HttpContext.Session.GetString("LoginId")) };
                    objList.Add(objSelectListItem);
                }

                ViewBag.UserLoginList = objList;

                // The related-party list for this login and its subsidiaries feeds both the
                // SubsidiaryList and EntityCode dropdowns; pipes in SubType become commas for this
                // query.
                ClsSubsidiaryModel ObjClsSubsidiaryModel = new ClsSubsidiaryModel().getUserRelatedParty(HttpContext.Session.GetString("LoginId"), HttpContext.Session.GetString("SubType").Replace("|", ","));
                ViewBag.SubsidiaryList = ObjClsSubsidiaryModel.lstRelatedParty;
                ViewBag.EntityCode = ObjClsSubsidiaryModel.lstRelatedParty;
                // One fixed early reporting date is passed to every master-data fetch below, each
                // scoped to the session's entity codes as a comma-separated list.
                System.DateTime ReportingDate = Convert.ToDateTime("01-Jan-1990");
                // Each master fetch follows the same three steps: read a DataTable for one
                // MasterType, map its rows onto a model type with DataTableToList, and project one
                // column into SelectListItems with the same text and value.
                DataTable dtMasterData1 = CommonClass.ClsCommonMethods.FetchMasterData((int)MasterType.CurrencyRate, ReportingDate, sessSubType.Replace('|', ','));
                // DataTableToList returns plain objects, so each list is cast back to its model
                // type before projection; a type that does not match the rows makes the Cast
                // throw, which ends in the catch.
                List<object> ObjCurrencyRateMasterList = CommonClass.ClsCommonMethods.DataTableToList(typeof(CurrencyRateMaster), dtMasterData1);
                var objCurrencyRateMasterModel = from x in ObjCurrencyRateMasterList.Cast<CurrencyRateMaster>().ToList()
                                                 select new SelectListItem
                                                 {
                                                     Value = Convert.ToString(x.CURRENCY_NAME),
                                                     Text = x.CURRENCY_NAME
                                                 };
                // Currency rows can repeat a name, so duplicates are removed by text and the first
                // occurrence is kept; the other master lists keep any duplicates.
                objCurrencyRateMasterModel = objCurrencyRateMasterModel.DistinctBy(x => x.Text);
                // The related-party master supplies the relationship names offered as RPType.
                DataTable dtMasterData2 = CommonClass.ClsCommonMethods.FetchMasterData((int)MasterType.RelatedParty, ReportingDate, sessSubType.Replace('|', ','));
                List<object> ObjRelationshipMasterList = CommonClass.ClsCommonMethods.DataTableToList(typeof(Relationship), dtMasterData2);
                var objRelationshipMasterModel = from x in ObjRelationshipMasterList.Cast<Relationship>().ToList()
                                                 select new SelectListItem
                                                 {
                                                     Value = Convert.ToString(x.RELATIONSHIP),
                                                     Text = x.RELATIONSHIP
                                                 };
                // PartyDetails rows are mapped as HalfYearReport, and their REPORTING_HEAD values
                // become the transaction type choices.
                DataTable dtMasterData3 = CommonClass.ClsCommonMethods.FetchMasterData((int)MasterType.PartyDetails, ReportingDate, sessSubType.Replace('|', ','));
                List<object> ObjPartyTransactionMasterList = CommonClass.ClsCommonMethods.DataTableToList(typeof(HalfYearReport), dtMasterData3);
                var objPartyTransactionMasterModel = from x in ObjPartyTransactionMasterList.Cast<HalfYearReport>().ToList()
                                                     select new SelectListItem
                                                     {
                                                         Value = Convert.ToString(x.REPORTING_HEAD),
                                                         Text = x.REPORTING_HEAD
                                                     };
                // ToBeConsideredMaster supplies the CONSIDER values for the other-transaction-type
                // dropdown.
                DataTable dtMasterData4 = ClsCommonMethods.FetchMasterData((int)MasterType.ToBeConsideredMaster, ReportingDate, sessSubType.Replace('|', ','));
                List<object> ObjToBeConsidered = ClsCommonMethods.DataTableToList(typeof(ToBeConsideredMaster), dtMasterData4);
                var objToBeConsidered = from x in ObjToBeConsidered.Cast<ToBeConsideredMaster>().ToList()
                                        select new SelectListItem
                                        {
                                            Value = Convert.ToString(x.CONSIDER),
                                            Text = x.CONSIDER
                                        };
                // Nature-of-transaction and basis choices, here and in the next fetch, share the
                // OtherMasters model and its DESCRIPTION column.
                DataTable dtMasterData5 = ClsCommonMethods.FetchMasterData((int)MasterType.NatureOfTransactionMaster, ReportingDate, sessSubType.Replace('|', ','));
                List<object> ObjNatureOfTransactionMaster = ClsCommonMethods.DataTableToList(typeof(OtherMasters), dtMasterData5);
                var objNatureOfTransactionMaster = from x in ObjNatureOfTransactionMaster.Cast<OtherMasters>().ToList()
                                                   select new SelectListItem
                                                   {
                                                       Value = Convert.ToString(x.DESCRIPTION),
                                                       Text = x.DESCRIPTION
                                                   };
                DataTable dtMasterData6 = ClsCommonMethods.FetchMasterData((int)MasterType.BasicofALPMaster, ReportingDate, sessSubType.Replace('|', ','));
                List<object> ObjBasicofALPMaster = ClsCommonMethods.DataTableToList(typeof(OtherMasters), dtMasterData6);
                var objBasicofALPMaster = from x in ObjBasicofALPMaster.Cast<OtherMasters>().ToList()
                                          select new SelectListItem
                                          {
                                              Value = Convert.ToString(x.DESCRIPTION),
                                              Text = x.DESCRIPTION
                                          };

                // SelectList binds through the property names "Value" and "Text", which must match
                // the projections above; the three enum lists bind on "Id" and "Name" instead.
                ViewBag.ReportingCurrency = new SelectList(objCurrencyRateMasterModel, "Value", "Text");
                ViewBag.RPType = new SelectList(objRelationshipMasterModel, "Value", "Text");
                ViewBag.EntityTypeEnum = new SelectList((System.Collections.IEnumerable)EntityTypeEnumVal, "Id", "Name");
                ViewBag.SegmentEnum = new SelectList((System.Collections.IEnumerable)SegmentEnumVal, "Id", "Name");
                ViewBag.ListedEntityEnum = new SelectList((System.Collections.IEnumerable)ListedEntityEnumVal, "Id", "Name");
                ViewBag.TransactionTypeList = new SelectList(objPartyTransactionMasterModel, "Value", "Text");
                ViewBag.OtherTransactionTypeList = new SelectList(objToBeConsidered, "Value", "Text");
                ViewBag.NatureOfTransaction = new SelectList(objNatureOfTransactionMaster, "Value", "Text");
                ViewBag.BasicAlpList = new SelectList(objBasicofALPMaster, "Value", "Text");
                // Clears any related-party rows in ViewData so the page starts without a list.
                ViewData["relatedPartyList"] = null;

                // Approval options are read from Approvals.xml; if reading fails, the exception is
                // caught below and the Approvals dropdown stays unset.
                List<SelectListItem> aprovals = ClsCommonMethods.GetApprovalsFromXml(filepath);
                ViewBag.Approvals = aprovals;
            }
            catch (Exception ex)
            {
                // The exception message is used as the log template, and the view still renders,
                // possibly with some dropdowns missing from ViewBag.
                _logger.Error(ex.Message, "Error occured in DashboardController/Home");
            }

            return View();
        }

        /// <summary>
        /// Imports related-party rows for the period StartDate to EndDate. The file is saved, then
        /// checked by extension, open-period count and file signature, then parsed from row 8 into
        /// RelatedParty objects with one rule per column case. A failing cell writes an error
        /// workbook and nothing is saved; otherwise the batch is numbered and then either returned
        /// for confirmation or bulk-copied to the staging table and validated by a stored
        /// procedure. Replies carry obj for success, msg for the user and excelError when an error
        /// workbook is waiting.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> ImportDataFile(IFormFile postedFiles, DateTime StartDate, DateTime EndDate)
        {
            try
            {
                // The repository root is shared with the download and export actions, which build
                // their paths from the same configuration keys.
                string repositoryPath = CommonClass.Config.Get("RepositoryPath");
                string distination = repositoryPath + CommonClass.Config.Get("InputPath");
                string sessSubType = HttpContext.Session.GetString("SubType");
                // The upload folder is RepositoryPath plus InputPath, then the login id, then
                // today's date as dd/MMM/yyyy. DownloadExcelError and ExportToExcelValidation
                // rebuild this exact path to find ExcelErrors.xlsx, so all three must change
                // together, and an error workbook is only found on the day it was written.
                distination = Path.Combine(distination, HttpContext.Session.GetString("LoginId"), DateTime.Now.ToString("dd/MMM/yyyy"));

                // The folder is created on the first upload of the day; later uploads that day
                // reuse it.
                if (!Directory.Exists(distination))
                {
                    Directory.CreateDirectory(distination);
                }

                // Clearing the folder first means it holds only the current upload and, later,
                // that upload's error workbook; an earlier error workbook from the same day is
                // removed here.
                DirectoryInfo di = new DirectoryInfo(distination);
                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                    _logger.Information("Existing file Delete in DashboardController");
                }

                // GetFileName drops any directory part the client sent, so the file is written
                // inside the upload folder under its own name.
                string postedFileName = System.IO.Path.GetFileName(postedFiles.FileName);
                CommonClass.ClsCommonMethods objCls = new CommonClass.ClsCommonMethods();
                // FnCheckOpenWindow is asked about the configured HOId; its count is checked only
                // after the file is saved, and zero or less refuses the upload as a locked period.
                int dayCount = objCls.FnCheckOpenWindow(CommonClass.Config.Get("HOId"));

                // Subsidiary master rows for the session's codes, with commas turned into pipes
                // for this call; each non-blank row below searches them for the parent code of its
                // column 2 entity.
                List<SubsidiaryModel> masterData = new iDEAL_LODR.Models.SubsidiaryModel().getSelRelatedParty(sessSubType.Replace(",", "|")).ToList();
                var dynamicCompanyNameArr = masterData.Select(x => new SelectListItem
                {
                    Value = Convert.ToString(x.EntityCode),
                    Text = x.EntityName
                }).ToList();
                // FileMode.Create overwrites a file of the same name; EPPlus later opens this
                // saved copy, while the signature check reads the posted stream.
                using (FileStream stream = new FileStream(Path.Combine(distination, postedFileName), FileMode.Create))
                {
                    postedFiles.CopyTo(stream);
                }
                string extension = Path.GetExtension(postedFileName);
                // The extension test looks at the file name only; the signature check further down
                // looks at the content.
                if (!ClsCommonSanitization.IsValidFileExtension(postedFileName))
                {
                    _logger.Information("Invalid File extention");
                    // This reply and the others before parsing set excelError false, since no
                    // error workbook exists yet.
                    return Json(new { obj = false, msg = "Invalid file extension or potential malicious file detected.", excelError = false });
                }
                if (dayCount <= 0)
                {
                    // A day count of zero or less blocks every upload until the period is
                    // reopened, whatever the file contains.
                    _logger.Information("Daycount is 0");
                    return Json(new { obj = false, msg = "Period is lock kindly  contact admin .", excelError = false });
                }
                else if (ClsCommonMethods.IsSecureExcelByMagicNumber(postedFiles))
                {
                    // EPPlus will not open packages until LicenseContext is set; the setting is
                    // static and applies to the whole process.
                    ExcelPackage.LicenseContext = LicenseContext.Commercial;
                    using (var package = new ExcelPackage(new FileInfo(Path.Combine(distination, postedFileName))))
                    {
                        // Only the first worksheet is read, and a sheet with no used cells has a
                        // null Dimension, so it is rejected before any row loop.
                        var worksheet = package.Workbook.Worksheets[0];
                        // The export writes columns A to AJ, which is 36 columns, so a sheet used
                        // beyond column 36 is treated as the wrong template.
                        int maxColumns = 36;
                        if (worksheet == null || worksheet.Dimension == null)
                        {
                            _logger.Information("worksheet.Dimension == null");
                            return Json(new { obj = false, msg = "Please upload a valid file.", excelError = false });
                        }
                        if (worksheet.Dimension.End.Column > maxColumns)
                        {
                            _logger.Information($"File contains more than {maxColumns} columns.");
                            return Json(new { obj = false, msg = "The uploaded file  is incorrect .", excelError = false });
                        }
                        // Rows 1 to 7 hold the template header. Data starts at row 8, the row
                        // ExportToExcelRelatedParty writes from, so an exported file can be
                        // imported again with matching columns.
                        int startrow = 8;
                        // Bounds come from the sheet's used range, so formatting on empty cells
                        // beyond the data still extends the loops.
                        int rows = worksheet.Dimension.End.Row;
                        int cols = worksheet.Dimension.End.Column;
                        // One error object per failing cell is appended to excel_list, and that
                        // list decides below whether anything is saved.
                        var m_excel_error_data = new ExcelErrors();
                        var excel_list = new List<ExcelErrors>();
                        var related_party = new RelatedParty();
                        // Takes the user's first record for this login and subtype; its
                        // RequestedSelected list holds the entity codes this user may upload for.
                        // If no record is found, the first non-blank row throws and the catch
                        // returns "Invalid File.".
                        var currentUserdata = new WelmeTro.Models.ClsUserModel().FunPubEnLiSelectSubType(HttpContext.Session.GetString("LoginId"), HttpContext.Session.GetString("SubType")).FirstOrDefault();
                        ClsValidateData objValidation = new ClsValidateData();
                        // isError is reset for each cell inside the loop.
                        bool isError = false;
                        for (int row = startrow; row <= rows; row++)
                        {
                            // A fresh RelatedParty per row keeps values from a skipped or failed
                            // row out of the next one.
                            related_party = new RelatedParty();
                            bool IsEntityCode = false;

                            // A row whose first four columns are all empty or whitespace is logged
                            // and skipped with no error recorded, so blank rows inside the used
                            // range do no harm.
                            if (string.IsNullOrWhiteSpace(Convert.ToString(worksheet.Cells[row, 1].Value)) &&
                                string.IsNullOrWhiteSpace(Convert.ToString(worksheet.Cells[row, 2].Value)) &&
                                string.IsNullOrWhiteSpace(Convert.ToString(worksheet.Cells[row, 3].Value)) &&
                                string.IsNullOrWhiteSpace(Convert.ToString(worksheet.Cells[row, 4].Value)))
                            {
                                _logger.Information("Blank row: " + row.ToString());
                            }
                            else
                            {
                                // Finds the column 2 entity code in the subsidiary master and
                                // takes its distinct parent codes; only the first one is used
                                // below.
                                List<string> entityCode = masterData.Where(x => x.EntityCode == Convert.ToString(worksheet.Cells[row, 2].Value)).Select(x => x.ParentEntityCode).Distinct().ToList();
                                // An empty string stands in when no master row matches or the
                                // first parent code is empty.
                                var selectedStepDownSubsidiary = entityCode.Count > 0 && !string.IsNullOrEmpty(entityCode[0]?.ToString()) ? entityCode[0].ToString() : "";
                                // Column 2 is accepted when any of three tests holds: it equals
                                // the configured HOId, it is one of the user's RequestedSelected
                                // codes, or its parent code is. For example, with
                                // RequestedSelected holding P1 and a master row mapping E7 to
                                // parent P1, a row with E7 passes the third test.
                                bool isLogginCodeHo = Convert.ToString(worksheet.Cells[row, 2].Value).Equals(CommonClass.Config.Get("HOId"), StringComparison.OrdinalIgnoreCase);
                                // The user's codes are trimmed and both comparisons ignore case,
                                // so " e7 " in RequestedSelected still matches E7 in the sheet.
                                bool isCounterPartyCodeMatch = currentUserdata.RequestedSelected.Any(x => x.Trim().Equals(Convert.ToString(worksheet.Cells[row, 2].Value), StringComparison.OrdinalIgnoreCase));
                                bool isCounterPartyCodeMatchepC = currentUserdata.RequestedSelected.Any(x => x.Trim().Equals(selectedStepDownSubsidiary, StringComparison.OrdinalIgnoreCase));
                                // Every column up to the sheet's last used column is visited;
                                // columns without a case are ignored, though column 1 still counts
                                // in the blank-row test.
                                for (int col = 1; col <= cols; col++)
                                {
                                    var cellValue = worksheet.Cells[row, col].Value;
                                    // Each cell is converted to text and trimmed, and a null cell
                                    // becomes an empty string, so the cases below never see null.
                                    string cvalue = Convert.ToString(cellValue)?.Trim() ?? "";

                                    // A new error object and a cleared message for each cell keep
                                    // one cell's failure from carrying into the next excel_list
                                    // entry.
                                    m_excel_error_data = new ExcelErrors();

                                    string errorMassage = "";
                                    isError = false;

                                    switch (col)
                                    {
                                        // Party entity code must be non-empty and pass
                                        // ValidateInput, and it is stored only if one of the three
                                        // tests computed for this row holds. The two failures give
                                        // different messages, so a malformed code can be told
                                        // apart from one the user may not upload.
                                        case 2:
                                            if (!string.IsNullOrEmpty(cvalue) && ClsCommonSanitization.ValidateInput(cvalue))
                                            {
                                                if (isLogginCodeHo || isCounterPartyCodeMatch || isCounterPartyCodeMatchepC)
                                                {
                                                    related_party.PARTY_ENTITY_CODE = cvalue;
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorMassage = "Inactive Party Entity Code: " + cvalue;
                                                }
                                            }
                                            else
                                            {
                                                isError = true;
                                                errorMassage = "Invalid Party Entity Code: " + cvalue;
                                            }
                                            break;
                                        // Column 3, the party name, is mandatory and otherwise
                                        // stored as read.
                                        case 3:
                                            if (!string.IsNullOrEmpty(cvalue))
                                            {
                                                related_party.NAME_OF_PARTY = cvalue;
                                            }
                                            else
                                            {
                                                isError = true;
                                                errorMassage = "Invalid Name of party";
                                            }
                                            break;
                                        // Column 4 must be non-empty and pass ValidateInput before
                                        // it is stored as PARTY_PAN.
                                        case 4:
                                            if (!string.IsNullOrEmpty(cvalue) && ClsCommonSanitization.ValidateInput(cvalue))
                                            {
                                                related_party.PARTY_PAN = cvalue;
                                            }
                                            else
                                            {
                                                isError = true;
                                                errorMassage = "Invalid party PAN.";
                                            }
                                            break;
                                        // Column 5, the counterparty entity code, follows the same
                                        // rule as column 4 but has no permission test.
                                        case 5:
                                            if (!string.IsNullOrEmpty(cvalue) && ClsCommonSanitization.ValidateInput(cvalue))
                                            {
                                                related_party.COUNTERPARTY_ENTITY_CODE = cvalue;
                                            }
                                            else
                                            {
                                                isError = true;
                                                errorMassage = "Invalid Counter Party Entity Code";
                                            }
                                            break;
                                        // Columns 6, 7, 9, 10, 25, 27, 28 and 35 are optional free
                                        // text; each goes through SanitizeAndEncode and is stored
                                        // even when empty.
                                        case 6:
                                            related_party.NAME_OF_COUNTERPARTY = ClsCommonSanitization.SanitizeAndEncode(cvalue);
                                            break;
                                        case 7:
                                            related_party.COUNTERPARTY_PAN = ClsCommonSanitization.SanitizeAndEncode(cvalue);
                                            break;
                                        // Column 8 only has to be non-empty; the message points to
                                        // the Relationship master, but the value is not compared
                                        // with it here.
                                        case 8:

                                            if (!string.IsNullOrEmpty(cvalue))
                                            {
                                                related_party.RELATION_OF_COUNTERPARTY = cvalue;
                                            }
                                            else
                                            {
                                                isError = true;
                                                errorMassage = "Relationship of counter party is Mandatory. Please select as per the Relationship master";
                                            }

                                            break;
                                        case 9:
                                            related_party.TYPE_OF_RELATED_PARTY_TRANSACTION = ClsCommonSanitization.SanitizeAndEncode(cvalue);
                                            break;
                                        case 10:
                                            related_party.DETAIL_OF_RELATED_PARTY_TRANSACTION = ClsCommonSanitization.SanitizeAndEncode(cvalue);
                                            break;
                                        // Column 11 is optional, and an empty cell leaves the
                                        // value unset with no error. A non-empty cell must pass
                                        // fn_Validate, whose true result means failure, and then
                                        // parse as a double with at most two decimal places.
                                        case 11:
                                            if (!string.IsNullOrEmpty(cvalue))
                                            {
                                                isError = objValidation.fn_Validate(cvalue, 9, 0);
                                                if (isError)
                                                {
                                                    errorMassage = "Invalid value of the related party transaction as approved by the audit committee.";
                                                }
                                                else if (double.TryParse(cvalue, out double doubleValue))
                                                {
                                                    // Rounding to two places and comparing detects extra
                                                    // precision: 10.5 rounds to itself and is stored,
                                                    // while 10.1234 becomes 10.12, differs, and is
                                                    // rejected.
                                                    if (Math.Round(doubleValue, 2) != doubleValue)
                                                    {
                                                        isError = true;
                                                        errorMassage = "Invalid value of the related party transaction as approved by the audit committee.";
                                                    }
                                                    else
                                                    {
                                                        // Only a value that passed both tests reaches the
                                                        // model; a rejected cell leaves the property at its
                                                        // default.
                                                        related_party.VALUE_OF_RELATED_PARTY_TRANSACTION = doubleValue;
                                                    }
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorMassage = "Invalid value of the related party transaction as approved by the audit committee.";
                                                }
                                            }
                                            break;
                                        // Column 12 is mandatory text, stored without encoding.
                                        case 12:
                                            if (!string.IsNullOrEmpty(cvalue))
                                            {
                                                related_party.REMARKS_ON_APPROVAL_BY_AUDIT_COMMITTE = cvalue;
                                            }
                                            else
                                            {
                                                isError = true;
                                                errorMassage = "Remarks on approval by audit committee is Mandatory.";
                                            }
                                            break;
                                        // Columns 13, 14 and 15 follow the column 11 rule without
                                        // the empty check, so an empty cell always ends as an
                                        // error, either from fn_Validate or from TryParse failing
                                        // on the empty string.
                                        case 13:
                                            isError = objValidation.fn_Validate(cvalue, 9, 0);
                                            if (isError)
                                            {
                                                errorMassage = "Invalid Value of transaction during the reporting period";
                                            }
                                            else if (double.TryParse(cvalue, out double doubleValue))
                                            {
                                                if (Math.Round(doubleValue, 2) != doubleValue)
                                                {
                                                    isError = true;
                                                    errorMassage = "Invalid Value of transaction during the reporting period";
                                                }
                                                else
                                                {
                                                    related_party.VALUE_OF_TRANSACTION = doubleValue;
                                                }
                                            }
                                            else
                                            {
                                                isError = true;
                                                errorMassage = "Invalid Value of transaction during the reporting period";
                                            }
                                            break;
                                        case 14:
                                            // Opening balance: same tests and messages pattern as
                                            // column 13.
                                            isError = objValidation.fn_Validate(cvalue, 9, 0);
                                            if (isError)
                                            {
                                                errorMassage = "Invalid Opening Balance";
                                            }
                                            else if (double.TryParse(cvalue, out double doubleValue))
                                            {
                                                if (Math.Round(doubleValue, 2) != doubleValue)
                                                {
                                                    isError = true;
                                                    errorMassage = "Invalid Opening Balance";
                                                }
                                                else
                                                {
                                                    related_party.OPENING_BAL = doubleValue;
                                                }
                                            }
                                            else
                                            {
                                                isError = true;
                                                errorMassage = "Invalid Opening Balance";
                                            }
                                            break;
                                        case 15:
                                            // Closing balance: same tests as the opening balance.
                                            isError = objValidation.fn_Validate(cvalue, 9, 0);
                                            if (isError)
                                            {
                                                errorMassage = "Invalid Closing Balance";
                                            }
                                            else if (double.TryParse(cvalue, out double doubleValue))
                                            {
                                                if (Math.Round(doubleValue, 2) != doubleValue)
                                                {
                                                    isError = true;
                                                    errorMassage = "Invalid Closing Balance";
                                                }
                                                else
                                                {
                                                    related_party.CLOSING_BAL = doubleValue;
                                                }
                                            }
                                            else
                                            {
                                                isError = true;
                                                errorMassage = "Invalid Closing Balance";
                                            }
                                            break;
                                        // Columns 16, 17, 19, 22, 23, 24, 32 and 33 are stored
                                        // trimmed as read, with no check or encoding.
                                        case 16:
                                            related_party.NATURE_OF_INDEBTNESS = cvalue;
                                            break;
                                        case 17:
                                            related_party.DETAILS_OF_OTHER_DEBTNESS = cvalue;
                                            break;
                                        // Column 18 is optional; a value that passes the
                                        // two-decimal test is stored as its string form, so COST
                                        // holds text rather than a number.
                                        case 18:
                                            if (!string.IsNullOrEmpty(cvalue))
                                            {
                                                isError = objValidation.fn_Validate(cvalue, 9, 0);
                                                if (isError)
                                                {
                                                    errorMassage = "Invalid Cost";
                                                }
                                                else if (double.TryParse(cvalue, out double doubleValue))
                                                {
                                                    if (Math.Round(doubleValue, 2) != doubleValue)
                                                    {
                                                        isError = true;
                                                        errorMassage = "Invalid Cost";
                                                    }
                                                    else
                                                    {
                                                        related_party.COST = Convert.ToString(doubleValue);
                                                    }
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorMassage = "Invalid Cost";
                                                }
                                            }
                                            break;
                                        case 19:
                                            related_party.TENURE = cvalue;
                                            break;
                                        // Column 20 fills NATURE, and DETAILS_OF_LOANS is set to
                                        // an empty string because the sheet has no column for it.
                                        case 20:
                                            related_party.DETAILS_OF_LOANS = Convert.ToString("");
                                            related_party.NATURE = Convert.ToString(cvalue);
                                            break;
                                        // Column 21, the interest rate, uses the same optional
                                        // two-decimal rule as column 18 and is also kept as text.
                                        case 21:
                                            if (!string.IsNullOrEmpty(cvalue))
                                            {
                                                isError = objValidation.fn_Validate(cvalue, 9, 0);
                                                if (isError)
                                                {
                                                    errorMassage = "Invalid Interest Rate";
                                                }
                                                else if (double.TryParse(cvalue, out double doubleValue))
                                                {
                                                    if (Math.Round(doubleValue, 2) != doubleValue)
                                                    {
                                                        isError = true;
                                                        errorMassage = "Invalid Interest Rate";
                                                    }
                                                    else
                                                    {
                                                        related_party.INTREST_RATE = Convert.ToString(doubleValue);
                                                    }
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorMassage = "Invalid Interest Rate";
                                                }
                                            }
                                            break;
                                        case 22:
                                            related_party.TENURE_LOANS = cvalue;
                                            break;
                                        case 23:
                                            related_party.SECURED_OR_UNSECURED = cvalue;
                                            break;
                                        case 24:
                                            related_party.PURPOSE_OF_FUND_UTILISATION = cvalue;
                                            break;
                                        case 25:
                                            related_party.NOTES = ClsCommonSanitization.SanitizeAndEncode(cvalue);
                                            break;
                                        // Column 26 is in effect mandatory: cvalue is never null,
                                        // so an empty cell reaches TryParseExact, fails and is
                                        // reported. The text must be exactly two-digit day,
                                        // two-digit month and four-digit year separated by
                                        // slashes.
                                        case 26:
                                            if (cvalue != null)
                                            {
                                                // The text is encoded before parsing, so any
                                                // character the encoder changes makes the parse
                                                // fail.
                                                var dateStr = ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(cvalue));
                                                if (DateTime.TryParseExact(
                                                    dateStr,
                                                    "dd/MM/yyyy",
                                                    new CultureInfo("en-GB"),
                                                    DateTimeStyles.None,
                                                    out DateTime transaction_date))
                                                {
                                                    related_party.TRANSACTION_DATE = transaction_date;
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorMassage = " TRANSACTION_DATE format is not valid .";
                                                }
                                            }
                                            break;
                                        case 27:
                                            related_party.NATURE_OF_TRANSACTION = ClsCommonSanitization.SanitizeAndEncode(cvalue);
                                            break;
                                        case 28:
                                            related_party.BASIC_OF_ALP = ClsCommonSanitization.SanitizeAndEncode(cvalue);
                                            break;
                                        // Column 29 is optional. A non-empty value that passes
                                        // ValidateInput is split by ProcessAndSplitApprovals into
                                        // an approval part and a second part, stored as
                                        // APPROVAL_TYPE and APPROVAL_BY after encoding; a value
                                        // failing ValidateInput is dropped with no error.
                                        case 29:
                                            if (cvalue != "" && ClsCommonSanitization.ValidateInput(cvalue))
                                            {
                                                var (approvalOnly, dateOnly) = ClsCommonSanitization.ProcessAndSplitApprovals(cvalue);
                                                related_party.APPROVAL_TYPE = ClsCommonSanitization.SanitizeAndEncode(approvalOnly);
                                                related_party.APPROVAL_BY = ClsCommonSanitization.SanitizeAndEncode(dateOnly);
                                            }
                                            break;
                                        // Column 30 carries an approval code and a date joined by
                                        // a hyphen, as its message shows. The code becomes
                                        // APPROVAL_ID, and a missing date part or one not in
                                        // dd/MM/yyyy form is an error; ExportToExcelRelatedParty
                                        // writes this column back in the same joined form.
                                        case 30:
                                            if (cvalue != "")
                                            {
                                                var (codeOnly, dateOnly) = ClsCommonSanitization.ProcessAndSplitApprovals(cvalue);
                                                related_party.APPROVAL_ID = ClsCommonSanitization.SanitizeAndEncode(codeOnly);
                                                if (dateOnly != null)
                                                {
                                                    var dateStr = ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(dateOnly));
                                                    // The approval date here is parsed with the
                                                    // invariant culture, while columns 26 and 34 use
                                                    // en-GB; both read slash-separated day/month/year
                                                    // with this exact format.
                                                    if (DateTime.TryParseExact(
                                                        dateStr,
                                                        "dd/MM/yyyy",
                                                        CultureInfo.InvariantCulture,
                                                        DateTimeStyles.None,
                                                        out DateTime approval_date))
                                                    {
                                                        related_party.APPROVAL_VALID_TILL = approval_date;
                                                    }
                                                    else
                                                    {
                                                        isError = true;
                                                        errorMassage = "Input Approval Date in APPROVAL ID column with - eg ABSC1234-12/03/2025.";
                                                    }
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorMassage = "Input Approval Date in APPROVAL ID coloum with - eg ABSC1234-12/03/2025. ";
                                                }
                                            }
                                            break;
                                        // Column 31 allows up to four decimal places: 2.5 passes,
                                        // while 2.12345 rounds to 2.1235, differs, and is refused.
                                        case 31:
                                            isError = objValidation.fn_Validate(cvalue, 9, 0);
                                            if (isError)
                                            {
                                                errorMassage = "Invalid Approval amount";
                                            }
                                            else if (double.TryParse(cvalue, out double doubleValue))
                                            {
                                                if (Math.Round(doubleValue, 4) != doubleValue)
                                                {
                                                    isError = true;
                                                    errorMassage = "Invalid Approval amount";
                                                }
                                                else
                                                {
                                                    related_party.RIL_ACM_APPROVAL = doubleValue;
                                                }
                                            }
                                            else
                                            {
                                                errorMassage = "Invalid Approval amount ";
                                            }
                                            break;
                                        case 32:
                                            related_party.REIMBURSEMENT = cvalue;
                                            break;
                                        case 33:
                                            related_party.ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME = cvalue;
                                            break;
                                        // Column 34 is optional, unlike column 26, and an empty
                                        // cell leaves APPROVAL_DATE unset.
                                        case 34:
                                            if (cvalue != "")
                                            {
                                                var dateStr = ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(cvalue));
                                                if (DateTime.TryParseExact(
                                                    dateStr,
                                                    "dd/MM/yyyy",
                                                    new CultureInfo("en-GB"),
                                                    DateTimeStyles.None,
                                                    out DateTime approval_date))
                                                {
                                                    related_party.APPROVAL_DATE = approval_date;
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorMassage = " APPROVAL_DATE format is not valid .";
                                                }
                                            }
                                            break;
                                        case 35:
                                            related_party.JUSTIFICATION_FOR_ALP = ClsCommonSanitization.SanitizeAndEncode(cvalue);
                                            break;
                                    }
                                    // Each failing cell becomes one entry with its 1-based row and
                                    // column, the trimmed value and the message, which is what the
                                    // error workbook lists.
                                    if (isError == true)
                                    {
                                        m_excel_error_data.Row = row;
                                        m_excel_error_data.Col = col;
                                        m_excel_error_data.Value = cvalue;
                                        m_excel_error_data.Error = errorMassage;
                                        excel_list.Add(m_excel_error_data);
                                    }
                                }
                                // Parsed rows go into the shared list here, but if any cell of the
                                // upload failed, the excel_list check below returns before the
                                // list is saved.
                                if (!isError)
                                {
                                    relatedPartyList.Add(related_party);
                                }
                            }
                        }

                        // Data rows start at 8, so a first error row above zero means at least one
                        // error; an empty list gives the default 0 and skips the error workbook.
                        int firstrow = excel_list.Select(x => x.Row).FirstOrDefault();
                        if (firstrow > 0)
                        {
                            // The error workbook has one Errors sheet with a bold header (Row,
                            // Col, Value, Error) and one line per failing cell, in the order the
                            // cells were read.
                            ExcelPackage excel = new ExcelPackage();
                            var errorsheet = excel.Workbook.Worksheets.Add("Errors");
                            errorsheet.TabColor = System.Drawing.Color.Black;
                            errorsheet.DefaultRowHeight = 12;
                            errorsheet.Row(1).Height = 20;
                            errorsheet.Row(1).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                            errorsheet.Row(1).Style.Font.Bold = true;
                            errorsheet.Cells[1, 1].Value = "Row";
                            errorsheet.Cells[1, 2].Value = "Col";
                            errorsheet.Cells[1, 3].Value = "Value";
                            errorsheet.Cells[1, 4].Value = "Error";
                            // Error lines start at row 2, right under the header.
                            int recordIndex = 2;
                            foreach (var err in excel_list)
                            {
                                errorsheet.Cells[recordIndex, 1].Value = err.Row;
                                errorsheet.Cells[recordIndex, 2].Value = err.Col;
                                errorsheet.Cells[recordIndex, 3].Value = err.Value;
                                errorsheet.Cells[recordIndex, 4].Value = err.Error;
                                recordIndex++;
                            }
                            // AutoFit widens each of the four columns to its longest entry so the
                            // messages are readable without resizing.
                            errorsheet.Column(1).AutoFit();
                            errorsheet.Column(2).AutoFit();
                            errorsheet.Column(3).AutoFit();
                            errorsheet.Column(4).AutoFit();
                            // The workbook is saved as ExcelErrors.xlsx in the upload folder,
                            // where DownloadExcelError reads it; excelError true in the reply
                            // tells the client to fetch it.
                            string filePath = Path.Combine(distination, "ExcelErrors.xlsx");
                            var stream = new FileStream(filePath, FileMode.Create);
                            stream.Write(excel.GetAsByteArray());
                            stream.Close();
                            return Json(new { obj = false, msg = "Invalid content found in excel file", excelError = true });
                        }
                        else if (relatedPartyList.Count > 0)
                        {
                            // One timestamp is taken so every row in the batch carries the same
                            // UPLOAD_DATE string, and that same string is what the validation
                            // procedure receives below.
                            DateTime Rpt = DateTime.Now;
                            var USER_ID = HttpContext.Session.GetString("LoginId");
                            // Each row gets the period start as REPORTING_DATE and the session
                            // login as USER_ID; EndDate is not stored on the rows and only goes to
                            // the database calls.
                            relatedPartyList.ForEach(x => x.REPORTING_DATE = StartDate);
                            relatedPartyList.ForEach(x => x.UPLOAD_DATE = Rpt.ToString("dd-MMM-yy HH:mm"));
                            relatedPartyList.ForEach(x => x.USER_ID = USER_ID);
                            // The batch's reporting date as dd-MMM-yyyy text, returned to the
                            // client as lastUPDATE_DATE when validation fails.
                            var dtRD = (relatedPartyList.Select(x => x.REPORTING_DATE)).FirstOrDefault().ToString("dd-MMM-yyyy");
                            // SP_SELECT_ALL returns this user's existing rows for the period; the
                            // result decides where SR_NO numbering starts and whether a duplicate
                            // prompt is needed.
                            DataTable dtvalidation = ClsCommonMethods.FetchRelatedPartyDetails("SP_SELECT_ALL", USER_ID, StartDate, EndDate);
                            _logger.Information("SP_SELECT_ALL Executed.");
                            int record_count = 0;
                            // A non-empty result takes the branch that numbers after existing rows
                            // and checks for a same-date batch; an empty one numbers from 1.
                            if (dtvalidation.Rows.Count > 0)
                            {
                                _logger.Information("SP_SELECT_ALL Executed. Found data.");
                                var objList = ClsCommonMethods.DataTableToList(typeof(RelatedParty), dtvalidation);
                                var models = objList.Cast<RelatedParty>().ToList();
                                // New rows are numbered after the highest existing SR_NO: with
                                // existing numbers up to 40, three new rows get 41, 42 and 43.
                                int maxSR_NO = models.Count > 0 ? models.Max(x => x.SR_NO) : 0;
                                foreach (var party in relatedPartyList)
                                {
                                    party.SR_NO = maxSR_NO + 1;
                                    maxSR_NO += 1;
                                }
                                _logger.Information("SP_SELECT_ALL Executed. Check if loging user is Ho. ");
                                //checker check HO logged in or check Counter party entity code is same with loggedin user
                                if (CommonClass.Config.Get("HOId") == HttpContext.Session.GetString("SubType"))
                                {
                                    // Applies when the configured HOId equals the session SubType
                                    // and the first uploaded row's party entity code differs from
                                    // it. The numbered rows are then returned to the client
                                    // unsaved with recordStatus still 0;
                                    // ImportRelatedPartyDetailsByHO accepts a list of this shape
                                    // posted back.
                                    if (HttpContext.Session.GetString("SubType") != relatedPartyList.Select(x => x.PARTY_ENTITY_CODE).FirstOrDefault())
                                    {
                                        _logger.Information("If Ho then Upload by Ho Method. ");
                                        return Json(new { obj = true, msg = "", relatedPartyList, recordStatus = record_count, excelError = "" });
                                    }
                                }
                                //PopUp only if uploaded party data saved for the day for Ho or by subsidary own Id.
                                record_count = models.Where(x => x.USER_ID == relatedPartyList.Select(a => a.USER_ID).FirstOrDefault() && x.REPORTING_DATE == StartDate).Count();
                                // record_count, computed just above, counts existing rows saved by
                                // the same user for the same reporting date. Any match returns the
                                // rows unsaved with that count so the client can ask before saving
                                // again; UpdateRelatedPartyDetails stores such a list without
                                // repeating the check.
                                if (record_count > 0)
                                {
                                    _logger.Information("Records already exist Pop Up. ");
                                    return Json(new { obj = true, msg = "", relatedPartyList, recordStatus = record_count, excelError = "" });
                                }
                                // ListToDataTable builds the table that the bulk copy loads into
                                // the staging table TBL_RELATED_PARTY_DETAILS_TEMP.
                                var dtRelatedParty = ClsCommonMethods.ListToDataTable(relatedPartyList);
                                _logger.Information("Bulk Insert In TBL_RELATED_PARTY_DETAILS_TEMP. ");
                                // The period and user are passed with the table; a false result
                                // means the load did not complete.
                                bool insert_excel_record = ClsCommonMethods.ImportUsingOracleBulkCopy("TBL_RELATED_PARTY_DETAILS_TEMP", dtRelatedParty, StartDate, EndDate, USER_ID);
                                if (insert_excel_record == true)
                                {
                                    _logger.Information("Bulk Insert done In TBL_RELATED_PARTY_DETAILS_TEMP. validating SP_VALIDATE_AUTOPOPULATE_DATA  ");
                                    // After the staging load, SP_VALIDATE_AUTOPOPULATE_DATA is
                                    // called with the period, the user and the batch's upload-date
                                    // string; any rows it returns are validation findings, not
                                    // data.
                                    var Validation = ClsCommonMethods.AutoPopulateRelatedListValidation("SP_VALIDATE_AUTOPOPULATE_DATA", StartDate, EndDate, USER_ID, Rpt.ToString("dd-MMM-yy HH:mm"));
                                    if (Validation.Rows.Count > 0)
                                    {
                                        _logger.Information("SP_VALIDATE_AUTOPOPULATE_DATA  Done have some Validation error calling ExportToExcelValidation");
                                        // The findings are written to ExcelErrors.xlsx in the
                                        // upload folder. The action result is discarded here, and
                                        // the client learns through excelError that there is a
                                        // file to download.
                                        ExportToExcelValidation(Validation);
                                        return Json(new { obj = false, msg = "Validation error !", excelError = true, lastUPDATE_DATE = dtRD });
                                    }
                                    else
                                    {
                                        // The reply names "All" and the period so the client can
                                        // reload the list across entities for the same dates.
                                        return Json(new { obj = true, msg = "Excel file uploaded successfully", Entityode = "All", StartDate = StartDate, EndDate = EndDate });
                                    }
                                }
                                else
                                {
                                    _logger.Information(" Bulk Insert in TBL_RELATED_PARTY_DETAILS_TEMP fails. ");
                                    return Json(new { obj = false, msg = "Something went wrong while importing data into table", excelError = false });
                                }
                            }
                            else
                            {
                                _logger.Information("SP_SELECT_ALL Executed.no data found.");
                                // With no existing rows, numbering starts at 1, so three rows get
                                // 1, 2 and 3.
                                int xrecord_count = 0;
                                foreach (var party in relatedPartyList)
                                {
                                    party.SR_NO = xrecord_count + 1;
                                    xrecord_count += 1;
                                }
                                _logger.Information("Check if loging user is Ho or subsidary. ");
                                // Same HO test as in the branch above; there is no duplicate check
                                // here because the procedure found no rows for this user in the
                                // period.
                                if (CommonClass.Config.Get("HOId") == HttpContext.Session.GetString("SubType"))
                                {
                                    if (HttpContext.Session.GetString("SubType") != relatedPartyList.Select(x => x.PARTY_ENTITY_CODE).FirstOrDefault())
                                    {
                                        return Json(new { obj = true, msg = "", relatedPartyList, recordStatus = record_count, excelError = "" });
                                    }

                                }
                                _logger.Information("If not a subsidary. ");
                                // From here the flow matches the other branch: staging load,
                                // validation, then either the error workbook or success.
                                var dtRelatedParty = ClsCommonMethods.ListToDataTable(relatedPartyList);
                                _logger.Information(" Bulk Insert in TBL_RELATED_PARTY_DETAILS_TEMP. ");
                                bool insert_excel_record = ClsCommonMethods.ImportUsingOracleBulkCopy("TBL_RELATED_PARTY_DETAILS_TEMP", dtRelatedParty, StartDate, EndDate, USER_ID);
                                if (insert_excel_record == true)
                                {
                                    _logger.Information(" Autovalidate sp SP_VALIDATE_AUTOPOPULATE_DATA. ");
                                    var Validation = ClsCommonMethods.AutoPopulateRelatedListValidation("SP_VALIDATE_AUTOPOPULATE_DATA", StartDate, EndDate, USER_ID, Rpt.ToString("dd-MMM-yy HH:mm"));
                                    if (Validation.Rows.Count > 0)
                                    {
                                        _logger.Information(" Validation Issue calling ExportToExcelValidation ");
                                        ExportToExcelValidation(Validation);
                                        return Json(new { obj = false, msg = "Validation error !", excelError = true, StartDate = StartDate, EndDate = EndDate });
                                    }
                                    _logger.Information(" Excel file uploaded successfully. ");
                                    // This success reply returns the period but no entity code,
                                    // unlike the reply in the other branch.
                                    return Json(new { obj = true, msg = "Excel file uploaded successfully", StartDate = StartDate, EndDate = EndDate });
                                }
                                else
                                {
                                    _logger.Information(" Bulk Insert in TBL_RELATED_PARTY_DETAILS_TEMP fails. ");
                                    return Json(new { obj = false, msg = "Something went wrong while importing data into table", excelError = true });
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Reached when the file's leading bytes do not match an Excel signature.
                    return Json(new { obj = false, msg = "File format not matching with the signature of file type.", excelError = false });
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing user record or an unreadable workbook, is
                // logged and falls through to the "Invalid File." reply below. That reply is also
                // returned when no row was parsed at all, for example when every data row is
                // blank.
                _logger.Error(ex.Message, "Error occured in DashboardController/ImportDataFile");
            }
            return Json(new { obj = false, msg = "Invalid File.", excelError = false });
        }

        /// <summary>
        /// Changes RECORD_STATUS for the rows whose SR_NO values arrive as a JSON integer array
        /// such as [4,7]. Statuses 1, 2 and 3 produce submit, reject and approve messages; any
        /// other value is still passed to UpdateRecordStatus, and a successful update then returns
        /// an empty message.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> SubmitDataFile(string keyVal, int recordStatus, string reasonNotes)
        {
            try
            {
                // Malformed JSON throws here and ends in the generic failure reply.
                int[] SrNoArray = JsonConvert.DeserializeObject<int[]>(keyVal);
                // The reason text is encoded before it is stored, like other free text;
                // ShowRejectionReason later returns what was stored.
                reasonNotes = CommonClass.ClsCommonSanitization.SanitizeAndEncode(reasonNotes);
                // A null or empty array skips the update and falls through to the generic failure
                // reply.
                if (SrNoArray != null && SrNoArray.Length > 0)
                {
                    // UpdateRecordStatus receives every number, the status and the encoded reason
                    // in one call, and false gives its own failure message, distinct from the
                    // exception reply.
                    var response = CommonClass.ClsCommonMethods.UpdateRecordStatus(SrNoArray, recordStatus, reasonNotes);
                    if (response)
                    {
                        return Json(new { obj = true, msg = recordStatus == 1 ? "Data Submitted to HO"
                            : recordStatus == 2 ? "Data Rejected"
                            : recordStatus == 3 ? "Data Approved"
                            : "" });
                    }
                    return Json(new { obj = false, msg = "Something went wrong while updating record status" });
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in DashboardController/SubmitDataFile");
            }
            return Json(new { obj = false, msg = "Something went wrong, Please try again later!" });
        }

        /// <summary>
        /// Returns the whole calendar year given by year as yyyy-01-01 and yyyy-12-31 strings in
        /// ISO order.
        /// </summary>
        [HttpPost]
        public JsonResult GetDateRange(int periodId, string frequency, int year)
        {
            try
            {
                // A year outside 1 to 9999 makes the DateTime constructor throw, and the catch
                // returns success false with a message.
                DateTime startDate = new DateTime(year, 1, 1);
                DateTime endDate = new DateTime(year, 12, 31);
                return Json(new { success = true, startDate = startDate.ToString("yyyy-MM-dd"), endDate = endDate.ToString("yyyy-MM-dd") });
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error in GetDateRange");
                return Json(new { success = false, message = "Failed to get date range" });
            }
        }

        /// <summary>
        /// Collects stored rows for the period from startDate to endDate with one stored-procedure
        /// call per entity code, merges them and returns them with the highest SR_NO first. The
        /// role decides both the flag sent to the procedure and whose rows are requested.
        /// </summary>
        [HttpGet]
        public IActionResult LoadRelatedPartyList(string[] entityCode, bool excelUpload, DateTime startDate, DateTime endDate, string userId, int DetailFlag)
        {
            try
            {
                // The dates are sent back as dd-MMM-yyyy text so the client can show the period it
                // asked for.
                string startDated = startDate.ToString("dd-MMM-yyyy");
                string endDates = endDate.ToString("dd-MMM-yyyy");

                string SubType = HttpContext.Session.GetString("SubType");
                string role = HttpContext.Session.GetString("Role") ?? "";
                string loginId = HttpContext.Session.GetString("LoginId") ?? "";
                // roleFlag is 1 when Role equals the configured HOId, 2 when Role is the literal
                // "HO", and 3 otherwise; the procedure receives it with every call.
                int roleFlag = role == CommonClass.Config.Get("HOId") ? 1
                             : role == "HO" ? 2
                             : 3;
                // Only roles 1 and 2 may query another user through userId; any other role is held
                // to its own session login, whatever userId says.
                string id = (role == CommonClass.Config.Get("HOId") || role == "HO") ? userId : loginId;
                var userRelatedPartyList = new List<RelatedParty>();
                // Codes from the request are trimmed, so " All" still matches the tests below; a
                // null entityCode array throws here and ends in the generic failure reply.
                var entityCodeList = entityCode.Select(e => e.Trim()).ToArray();

                // Role 1 asking for All makes one call with the literal "All" and leaves the
                // expansion to the procedure.
                if (entityCodeList.Contains("All") && roleFlag == 1)
                {
                    entityCode = SubType.Split('|');
                    DataTable dtUserRelatedPartyList = ClsCommonMethods.FetchRelatedListUsingEntityCode(
                        "SP_GET_RELATED_PARTY_DETAILS", "All", startDate, endDate, id, roleFlag);

                    if (dtUserRelatedPartyList.Rows.Count > 0)
                    {
                        var lstUserRelatedParty = ClsCommonMethods.DataTableToList(typeof(RelatedParty), dtUserRelatedPartyList);
                        userRelatedPartyList.AddRange(lstUserRelatedParty.Cast<RelatedParty>());
                    }
                }
                else if (entityCodeList.Contains("All") && roleFlag == 2)
                {
                    // Role 2 asking for All is expanded to the session's own SubType codes with
                    // one call per code, so it sees only its subsidiaries.
                    entityCode = SubType.Split('|');
                    foreach (var item in entityCode)
                    {
                        DataTable dtUserRelatedPartyList = ClsCommonMethods.FetchRelatedListUsingEntityCode(
                            "SP_GET_RELATED_PARTY_DETAILS", item, startDate, endDate, id, roleFlag);
                        if (dtUserRelatedPartyList.Rows.Count > 0)
                        {
                            var lstUserRelatedParty = ClsCommonMethods.DataTableToList(typeof(RelatedParty), dtUserRelatedPartyList);
                            userRelatedPartyList.AddRange(lstUserRelatedParty.Cast<RelatedParty>());
                        }
                    }
                }
                else
                {
                    // Any explicit list, and All from role 3, queries each given code in turn; for
                    // role 3 "All" reaches the procedure as a literal code.
                    foreach (var item in entityCodeList)
                    {
                        DataTable dtUserRelatedPartyList = ClsCommonMethods.FetchRelatedListUsingEntityCode(
                            "SP_GET_RELATED_PARTY_DETAILS", item, startDate, endDate, id, roleFlag);
                        if (dtUserRelatedPartyList.Rows.Count > 0)
                        {
                            var lstUserRelatedParty = ClsCommonMethods.DataTableToList(typeof(RelatedParty), dtUserRelatedPartyList);
                            userRelatedPartyList.AddRange(lstUserRelatedParty.Cast<RelatedParty>());
                        }
                    }
                }

                // Rows from all calls are sorted by SR_NO descending; rows returned by more than
                // one call are not removed.
                if (userRelatedPartyList.Count > 0)
                {
                    return Json(new
                    {
                        obj = true,
                        msg = "Excel uploaded successfully",
                        dataList = userRelatedPartyList.OrderByDescending(x => x.SR_NO),
                        StartDate = startDated,
                        EndDate = endDates
                    });
                }
                // No rows is a normal outcome with obj false and the period echoed back, unlike
                // the exception reply, which carries no dates.
                return Json(new
                {
                    obj = false,
                    msg = "No records are available for this subsidiary and date range",
                    StartDate = startDated,
                    EndDate = endDates
                });
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error occurred in DashboardController/LoadRelatedPartyList");
            }
            return Json(new { obj = false, msg = "Something went wrong while fetching records" });
        }

        /// <summary>
        /// Runs a stored procedure that takes a date range, user id, entity code and role flag and
        /// returns its rows through the P_RESULT ref cursor as a DataTable.
        /// </summary>
        public static DataTable FetchRelatedListUsingEntityCode(string spName, string entityCode, DateTime startDate, DateTime endDate, string userId, int role)
        {
            DataTable dt = new DataTable();
            try
            {
                // The connection string comes from the DBConnection setting; the using block
                // disposes the connection even when the procedure fails.
                String ConnectionString = CommonClass.Config.Get("DBConnection");
                using (OracleConnection connection = new OracleConnection(ConnectionString))
                {
                    connection.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = spName;
                    cmd.Connection = connection;
                    // CommandType.StoredProcedure makes spName a procedure name, with the
                    // parameters bound by name below.
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("P_START_DATE", OracleDbType.Date).Value = startDate;
                    cmd.Parameters.Add("P_END_DATE", OracleDbType.Date).Value = endDate;
                    cmd.Parameters.Add("P_USER_ID", OracleDbType.Varchar2).Value = userId;
                    cmd.Parameters.Add("P_ENTITY_CODE", OracleDbType.Varchar2).Value = entityCode;
                    // The numeric role flag is sent as a Varchar2 value under HO_ENTITY.
                    cmd.Parameters.Add("HO_ENTITY", OracleDbType.Varchar2).Value = role;
                    // The output ref cursor is what the adapter reads rows from.
                    cmd.Parameters.Add("P_RESULT", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    // ExecuteNonQuery runs the procedure once on the open connection.
                    cmd.ExecuteNonQuery();
                    OracleDataAdapter dataAdapter = new OracleDataAdapter(cmd);
                    dataAdapter.SelectCommand = cmd;
                    connection.Close();
                    // Fill is called after the connection is closed; a DbDataAdapter opens a
                    // closed connection itself, runs its select command again to read the cursor,
                    // and closes the connection afterwards.
                    dataAdapter.Fill(dt);
                }
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, so callers get the original stack and
                // decide what to reply.
                throw;
            }
            return dt;
        }

        /// <summary>
        /// POST form of the list action for a single reportingDate. It follows the same role and
        /// entity-code rules as the GET overload, but each procedure call takes that one date, and
        /// the date comes back as lastUPDATE_DATE.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> LoadRelatedPartyList(string[] entityCode, bool excelUpload, DateTime reportingDate, string userid, int DetailFlag)
        {
            try
            {
                string StartDate = reportingDate.ToString("dd-MMM-yyyy");
                string SubType = HttpContext.Session.GetString("SubType");
                string role = HttpContext.Session.GetString("Role") ?? "";
                string loginId = HttpContext.Session.GetString("LoginId") ?? "";
                int roleFlag = role == CommonClass.Config.Get("HOId") ? 1
                             : role == "HO" ? 2
                             : 3;
                // As in the GET overload, only roles 1 and 2 may pass another user's id.
                string id = (role == CommonClass.Config.Get("HOId") || role == "HO") ? userid : loginId;
                var userRelatedPartyList = new List<RelatedParty>();
                var entityCodeList = entityCode.Select(e => e.Trim()).ToArray();
                if (entityCodeList.Contains("All") && roleFlag == 1)
                {
                    entityCode = SubType.Split('|');
                    // Role 1 with All makes a single call with the literal "All", here scoped to
                    // one reporting date.
                    DataTable dtUserRelatedPartyList = ClsCommonMethods.FetchRelatedListUsingEntityCode("SP_GET_RELATED_PARTY_DETAILS", "All", reportingDate, id, roleFlag);
                    if (dtUserRelatedPartyList.Rows.Count > 0)
                    {
                        var lstUserRelatedParty = ClsCommonMethods.DataTableToList(typeof(RelatedParty), dtUserRelatedPartyList);
                        userRelatedPartyList.AddRange(lstUserRelatedParty.Cast<RelatedParty>());
                    }
                }
                else if (entityCodeList.Contains("All") && roleFlag == 2)
                {
                    entityCode = SubType.Split('|');
                    foreach (var item in entityCode)
                    {
                        // Role 2 with All queries each of the session's SubType codes separately
                        // for the reporting date.
                        DataTable dtUserRelatedPartyList = ClsCommonMethods.FetchRelatedListUsingEntityCode("SP_GET_RELATED_PARTY_DETAILS", item, reportingDate, id, roleFlag);
                        if (dtUserRelatedPartyList.Rows.Count > 0)
                        {
                            var lstUserRelatedParty = ClsCommonMethods.DataTableToList(typeof(RelatedParty), dtUserRelatedPartyList);
                            userRelatedPartyList.AddRange(lstUserRelatedParty.Cast<RelatedParty>());
                        }
                    }
                }
                else
                {
                    foreach (var item in entityCodeList)
                    {
                        DataTable dtUserRelatedPartyList = ClsCommonMethods.FetchRelatedListUsingEntityCode("SP_GET_RELATED_PARTY_DETAILS", item, reportingDate, id, roleFlag);
                        if (dtUserRelatedPartyList.Rows.Count > 0)
                        {
                            var lstUserRelatedParty = ClsCommonMethods.DataTableToList(typeof(RelatedParty), dtUserRelatedPartyList);
                            userRelatedPartyList.AddRange(lstUserRelatedParty.Cast<RelatedParty>());
                        }
                    }
                }

                if (userRelatedPartyList.Count > 0)
                {
                    // Newest SR_NO first, as in the GET overload.
                    return Json(new { obj = true, msg = "Excel file uploaded successfully",
                        dataList = userRelatedPartyList.OrderByDescending(x => x.SR_NO), lastUPDATE_DATE = StartDate });
                }
                return Json(new { obj = false, msg = "No records are available for this subsidiary", lastUPDATE_DATE = StartDate });

            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error occurred in DashboardController/LoadRelatedPartyList");
            }
            return Json(new { obj = false, msg = "Something went wrong while fetching records" });
        }

        /// <summary>
        /// Stores a list the client posts back, such as rows an import returned for confirmation,
        /// with no duplicate check. The list is bulk-copied into TBL_RELATED_PARTY_DETAILS_TEMP and
        /// then checked by SP_VALIDATE_AUTOPOPULATE_DATA, whose findings become the error workbook.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> UpdateRelatedPartyDetails([FromBody] RelatedPartyUploadRequest request)
        {
            try
            {
                // The session login is the user id for the load and the validation, whatever
                // USER_ID the posted rows carry.
                string USER_ID = HttpContext.Session.GetString("LoginId");

                // A null or empty list skips everything and returns "Unexpected error occurred.".
                if (request.RelatedPartyList?.Count > 0)
                {
                    var dtRelatedParty = ClsCommonMethods.ListToDataTable(request.RelatedPartyList);
                    // The first row's UPLOAD_DATE is passed to the validation procedure as the
                    // batch stamp. Rows returned by ImportDataFile all carry the same dd-MMM-yy
                    // HH:mm string, so the stamp matches what was stored.
                    var lastUPDATE_DATE = request.RelatedPartyList.First().UPLOAD_DATE;

                    bool insert_excel_record = ClsCommonMethods.ImportUsingOracleBulkCopy(
                        "TBL_RELATED_PARTY_DETAILS_TEMP",
                        dtRelatedParty,
                        request.StartDate,
                        request.EndDate,
                        USER_ID);

                    // A failed load replies with excelError false because no error workbook was
                    // written.
                    if (insert_excel_record)
                    {
                        var Validation = ClsCommonMethods.AutoPopulateRelatedListValidation(
                            "SP_VALIDATE_AUTOPOPULATE_DATA",
                            request.StartDate,
                            request.EndDate,
                            USER_ID,
                            lastUPDATE_DATE
                        );

                        if (Validation.Rows.Count > 0)
                        {
                            // The findings go to ExcelErrors.xlsx in today's InputPath folder for
                            // this login, the file DownloadExcelError serves.
                            ExportToExcelValidation(Validation);
                            return Json(new
                            {
                                obj = false,
                                msg = "Validation error!",
                                StartDate = request.StartDate,
                                EndDate = request.EndDate,
                                excelError = true
                            });
                        }
                        else
                        {
                            return Json(new
                            {
                                obj = true,
                                msg = "Excel file uploaded successfully",
                                StartDate = request.StartDate,
                                EndDate = request.EndDate,
                                excelError = false
                            });
                        }
                    }
                    else
                    {
                        return Json(new { obj = false, msg = "Failed to import data", excelError = false });
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error occurred in UpdateRelatedPartyDetails");
            }

            return Json(new { obj = false, msg = "Unexpected error occurred." });
        }

        /// <summary>
        /// Stores a batch posted back on the HO path. It first looks for existing rows of this user
        /// in the period with the same party entity code and transaction date as the first posted
        /// row, and a match returns the list with the count for another prompt. Otherwise the list
        /// is bulk-copied and validated as in ImportDataFile.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> ImportRelatedPartyDetailsByHO([FromBody] RelatedPartyUploadRequest request)
        {
            try
            {
                var USER_ID = HttpContext.Session.GetString("LoginId");
                var responseList = request.RelatedPartyList;
                var startDate = request.StartDate;
                var endDate = request.EndDate;
                // A null list throws here and ends in the generic failure reply; an empty list
                // skips straight to that reply.
                if (responseList.Count() > 0)
                {
                    // The first row's UPLOAD_DATE serves as the batch stamp for the validation
                    // procedure.
                    var userUploadDate = responseList.Select(x => x.UPLOAD_DATE).FirstOrDefault();
                    // The existing rows are fetched for the session user and the posted period.
                    DataTable dtvalidation = ClsCommonMethods.FetchRelatedPartyDetails("SP_SELECT_ALL", USER_ID, startDate, endDate);
                    int record_count = 0;
                    if (dtvalidation.Rows.Count > 0)
                    {
                        var objList = ClsCommonMethods.DataTableToList(typeof(RelatedParty), dtvalidation);
                        var models = objList.Cast<RelatedParty>().ToList();
                        // Only the first posted row's party code and transaction date are
                        // compared, so the batch is flagged when any existing row shares both
                        // values with that row.
                        record_count = models.Where(x => x.PARTY_ENTITY_CODE == responseList.Select(a => a.PARTY_ENTITY_CODE).FirstOrDefault() && x.TRANSACTION_DATE == responseList.Select(b => b.TRANSACTION_DATE).FirstOrDefault()).Count();
                        if (record_count > 0)
                        {
                            return Json(new
                            {
                                obj = true,
                                msg = "",
                                relatedPartyList = responseList,
                                recordStatus = record_count,
                                StartDate = request.StartDate,
                                EndDate = request.EndDate,
                                excelError = ""
                            });
                        }
                        // Existing rows with no match are stored the same way as in the
                        // no-existing-rows path further down.
                        var dtRelatedParty = ClsCommonMethods.ListToDataTable(responseList);
                        bool insert_excel_record = ClsCommonMethods.ImportUsingOracleBulkCopy("TBL_RELATED_PARTY_DETAILS_TEMP", dtRelatedParty, startDate, endDate, USER_ID);
                        if (insert_excel_record == true)
                        {
                            var Validation = ClsCommonMethods.AutoPopulateRelatedListValidation("SP_VALIDATE_AUTOPOPULATE_DATA", startDate, endDate, USER_ID, userUploadDate);
                            if (Validation.Rows.Count > 0)
                            {
                                ExportToExcelValidation(Validation);
                                return Json(new { obj = false, msg = "Validation error !", StartDate = startDate, EndDate = endDate, excelError = true });
                            }
                            else
                            {
                                return Json(new { obj = true, msg = "Excel file uploaded sucessfully", StartDate = startDate, EndDate = endDate, excelError = false });
                            }
                        }
                        else
                        {
                            return Json(new { obj = false, msg = "Something went wrong while importing data into table", excelError = false });
                        }
                    }
                    // Reached when the user has no rows in the period, so no duplicate test is
                    // needed.
                    var dtNewRelatedParty = ClsCommonMethods.ListToDataTable(responseList);
                    bool insert_new_record = ClsCommonMethods.ImportUsingOracleBulkCopy("TBL_RELATED_PARTY_DETAILS_TEMP", dtNewRelatedParty, startDate, endDate, USER_ID);
                    if (insert_new_record == true)
                    {
                        var Validation = ClsCommonMethods.AutoPopulateRelatedListValidation("SP_VALIDATE_AUTOPOPULATE_DATA", startDate, endDate, USER_ID, userUploadDate);
                        if (Validation.Rows.Count > 0)
                        {
                            ExportToExcelValidation(Validation);
                            return Json(new { obj = false, msg = "Validation error !", excelError = true, StartDate = startDate, EndDate = endDate });
                        }
                        else
                        {
                            // This success reply carries the first row's party code and the upload
                            // stamp instead of the period, unlike the success reply in the branch
                            // above.
                            return Json(new { obj = true, msg = "Excel file uploaded sucessfully", EntityCode = responseList.Select(x => x.PARTY_ENTITY_CODE).FirstOrDefault(), lastUPDATE_DATE = userUploadDate });
                        }
                    }
                    else
                    {
                        return Json(new { obj = false, msg = "Something went wrong while importing data into table", excelError = false });
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in DashboardController/ImportRelatedPartyDetailsByHO");
            }
            return Json(new { obj = false, msg = "Something went wrong, Please try again later!" });
        }

        /// <summary>
        /// Reports only whether any row exists for the period, without returning the rows.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> CheckRelatedPartyListByDate(DateTime StartDate, DateTime EndDate)
        {
            try
            {
                DataTable dtUserRelatedPartyList = ClsCommonMethods.FetchRelatedListUsingReportingDate(StartDate, EndDate);
                if (dtUserRelatedPartyList.Rows.Count > 0)
                {
                    return Json(new { obj = true, msg = "Records available!" });
                }
                return Json(new { obj = false, msg = "No records are available!" });
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in DashboardController/CheckRelatedPartyListByDate");
            }
            return Json(new { obj = false, msg = "Something went wrong while fetching records" });

        }

        /// <summary>
        /// Returns the latest date from the subsidiary master as plain text, or status 500 with a
        /// message on failure.
        /// </summary>
        [HttpGet]
        public ActionResult GetLatestDate()
        {
            try
            {
                string latestDate = ClsCommonMethods.GetLatestDateFromSubsidaryMaster();
                return Content(latestDate);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in DashboardController/GetLatestDate");
                return StatusCode(500, "An error occurred while getting the latest date. Please try again later.");
            }
        }

        /// <summary>
        /// Builds a downloadable workbook of stored rows. It copies the RelatedPartyContent.xlsx
        /// template to a temporary file, writes the rows from A8 in the column order the import
        /// reads, captures the bytes and deletes the copy. The role rules are the same as in
        /// LoadRelatedPartyList.
        /// </summary>
        [HttpGet]
        public ActionResult ExportToExcelRelatedParty(DateTime StartDate, DateTime EndDate, string entityCode, string userid)
        {
            // SubType becomes a comma-separated list because role 2 asking for All passes it to
            // the procedure in a single call; a missing SubType throws here, outside the try, and
            // is not caught by this action.
            var SubType = HttpContext.Session.GetString("SubType").Replace("|", ",");
            var role = HttpContext.Session.GetString("Role") ?? "";
            string loginId = HttpContext.Session.GetString("LoginId") ?? "";
            int roleFlag = role == CommonClass.Config.Get("HOId") ? 1
                             : role == "HO" ? 2
                             : 3;
            // Roles 1 and 2 may export another user's rows; other roles always export their own.
            userid = (role == CommonClass.Config.Get("HOId") || role == "HO") ? userid : loginId;
            byte[] fileContent = Array.Empty<byte>();
            DataTable dt = new DataTable();
            try
            {
                if (entityCode == "All" && roleFlag == 1)
                {
                    // Role 1 with All sends the literal "All" and lets the procedure widen the
                    // scope.
                    dt = ClsCommonMethods.FetchRelatedListUsingEntityCode("SP_GET_RELATED_PARTY_DETAILS", "All", StartDate, EndDate, userid, roleFlag);
                }
                else if (entityCode == "All" && roleFlag == 2)
                {
                    // Role 2 with All sends every subsidiary code at once as the comma list,
                    // instead of one call per code as the list actions do.
                    dt = ClsCommonMethods.FetchRelatedListUsingEntityCode("SP_GET_RELATED_PARTY_DETAILS", SubType, StartDate, EndDate, userid, roleFlag);
                }
                else
                {
                    // Any specific entity code, and All from role 3, uses the separate export
                    // procedure.
                    dt = ClsCommonMethods.FetchRelatedListUsingEntityCode("SP_GET_RELATED_PARTY_DETAILS_EXPORT", entityCode, StartDate, EndDate, userid, roleFlag);
                }

                // With no rows the download is an empty file, since fileContent stays an empty
                // array.
                if (dt.Rows.Count > 0)
                {
                    var objList = ClsCommonMethods.DataTableToList(typeof(RelatedParty), dt);
                    var models = objList.Cast<RelatedParty>().ToList();
                    // The template folder is RepositoryPath joined by concatenation with
                    // TemplatePath, the same base the sample-file downloads use.
                    string repoPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("TemplatePath");
                    var relatedPartyTemplate = System.IO.Path.Combine(repoPath, "RelatedPartyContent.xlsx");
                    // A new GUID-named copy in the system temp folder keeps concurrent exports
                    // from writing to the same file and leaves the template unchanged.
                    string tempFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xlsx");
                    System.IO.File.Copy(relatedPartyTemplate, tempFile);
                    FileInfo fileInfo = new FileInfo(tempFile);
                    // The 36 properties follow the import's column order: SR_NO lands in column A,
                    // which the import does not read, and PARTY_ENTITY_CODE in column B, read as
                    // column 2. Approval type and approval by are joined with a hyphen, as are
                    // approval id and valid-till date, matching columns 29 and 30 that the import
                    // splits again.
                    var exportData = models.Select(x => new { x.SR_NO, x.PARTY_ENTITY_CODE, x.NAME_OF_PARTY, x.PARTY_PAN, x.COUNTERPARTY_ENTITY_CODE, x.NAME_OF_COUNTERPARTY, x.COUNTERPARTY_PAN, x.RELATION_OF_COUNTERPARTY, x.TYPE_OF_RELATED_PARTY_TRANSACTION, x.DETAIL_OF_RELATED_PARTY_TRANSACTION, x.VALUE_OF_RELATED_PARTY_TRANSACTION, x.REMARKS_ON_APPROVAL_BY_AUDIT_COMMITTE, x.VALUE_OF_TRANSACTION, x.OPENING_BAL, x.CLOSING_BAL, x.NATURE_OF_INDEBTNESS, x.DETAILS_OF_OTHER_DEBTNESS, x.COST, x.TENURE, x.NATURE, x.INTREST_RATE, x.TENURE_LOANS, x.SECURED_OR_UNSECURED, x.PURPOSE_OF_FUND_UTILISATION, x.NOTES, x.TRANSACTION_DATE, x.NATURE_OF_TRANSACTION, x.BASIC_OF_ALP, APPROVALS = x.APPROVAL_TYPE + "-" + x.APPROVAL_BY,APPROVAL_ID = x.APPROVAL_ID + "-" + x.APPROVAL_VALID_TILL,
                        x.RIL_ACM_APPROVAL, x.REIMBURSEMENT, x.ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME, x.APPROVAL_DATE, x.JUSTIFICATION_FOR_ALP, x.USER_ID })
                        .ToList();
                    ExcelPackage.LicenseContext = LicenseContext.Commercial;
                    using (var package = new ExcelPackage(fileInfo))
                    {
                        ExcelWorksheet worksheet = package.Workbook.Worksheets[0];
                        ExcelRange startCell = worksheet.Cells["A8"];
                        // Data ends at the row count plus 7 because it starts at row 8: 5 rows
                        // fill rows 8 to 12, giving the bordered range A8:AJ12, AJ being the 36th
                        // column.
                        var entityCount = exportData.Count() + 7;
                        string cellRange = "A8:AJ" + entityCount.ToString();
                        ExcelRange range = worksheet.Cells[cellRange];
                        // Thin borders on all four sides of every cell in the range outline each
                        // exported value.
                        range.Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                        range.Style.Border.Left.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                        range.Style.Border.Right.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                        range.Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                        // LoadFromCollection writes the property values in declaration order with
                        // no header row, because the template already has one.
                        startCell.LoadFromCollection(exportData, false);
                        package.Save();
                    }
                    // The bytes are read right after Save, so the download contains the data rows
                    // whatever is done to the temporary copy next.
                    fileContent = System.IO.File.ReadAllBytes(tempFile);
                    // TO DELETE EXTRA ROWS FROM TEMPLATE COPY
                    using (var package = new ExcelPackage(fileInfo))
                    {
                        ExcelWorksheet worksheet = package.Workbook.Worksheets[0];
                        int entityCount = exportData.Count() + 7;
                        // DeleteRow(8, n) removes n rows starting at row 8 from the copy.
                        worksheet.DeleteRow(8, entityCount);
                        package.Save();
                    }
                    // The temporary copy is removed once its bytes are in memory.
                    System.IO.File.Delete(tempFile);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in DashboardController/ExportToExcelRelatedParty");
            }
            // The download name carries the local time to the second; an exception leaves
            // fileContent empty, and a file is still returned.
            return File(fileContent, "application/vnd.ms-excel", "RelatedPartyContent_" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss") + ".xlsx");
        }

        /// <summary>
        /// Deletes the rows whose SR_NO values arrive as a JSON integer array; a null or empty
        /// array gets the generic failure reply, and malformed JSON throws and is caught.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteRelatedPartyContent(string keyVal)
        {
            try
            {
                int[] SrNoArray = JsonConvert.DeserializeObject<int[]>(keyVal);
                if (SrNoArray != null && SrNoArray.Length > 0)
                {
                    // DeleteRelatedPartyBySrNo gets all numbers in one call; false gives a
                    // delete-specific failure message.
                    var response = ClsCommonMethods.DeleteRelatedPartyBySrNo(SrNoArray);
                    if (response)
                    {
                        return Json(new { obj = true, msg = "Records are deleted!" });
                    }
                    return Json(new { obj = false, msg = "Something went wrong while deleting records!" });
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in DashboardController/DeleteRelatedPartyContent");
            }
            return Json(new { obj = false, msg = "Something went wrong, Please try again later!" });
        }

        [HttpGet]
        public ActionResult ShowRejectionReason(int srNo)
        {
            try
            {
                // srNo 0 is treated as no selection and returns the failure reply.
                if (srNo != 0)
                {
                    string reason = ClsCommonMethods.FetchRejectionReason(srNo);
                    // An empty stored reason still counts as success, with the fixed message
                    // "Reason is not listed!".
                    if (reason != "")
                    {
                        return Json(new { obj = true, msg = reason });
                    }
                    return Json(new { obj = true, msg = "Reason is not listed!" });
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in DashboardController/ShowRejectionReason");
            }
            return Json(new { obj = false, msg = "Something went wrong while fetching reason" });
        }

        /// <summary>
        /// Streams the InputFile.xlsx template from the template folder; if it cannot be read, an
        /// empty file is returned under the same name pattern.
        /// </summary>
        [HttpGet]
        public ActionResult DownloadSampleInputFile()
        {
            byte[] fileContent = Array.Empty<byte>();
            try
            {
                string repoPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("TemplatePath");
                string envPath = Path.Combine(repoPath, "InputFile.xlsx");
                fileContent = System.IO.File.ReadAllBytes(envPath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in DashboardController/DownloadSampleInputFie");
            }
            return File(fileContent, "application/vnd.ms-excel", "InputFile_" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss") + ".xlsx");
        }
        /// <summary>
        /// Same as DownloadSampleInputFile but for InstanceInputFile.xlsx; it has no HTTP verb
        /// attribute, so it matches any verb.
        /// </summary>
        public ActionResult DownloadInstanceSampleInputFile()
        {
            byte[] fileContent = Array.Empty<byte>();
            try
            {
                string repoPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("TemplatePath");
                string envPath = Path.Combine(repoPath, "InstanceInputFile.xlsx");
                fileContent = System.IO.File.ReadAllBytes(envPath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in DashboardController/DownloadInstanceSampleInputFie");
            }
            return File(fileContent, "application/vnd.ms-excel", "InstanceInputFile_" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss") + ".xlsx");
        }

        // LOAD ROW DETAILS FOR EDIT
        [HttpGet]
        public ActionResult LoadEditRecordData(int Sr_no)
        {
            try
            {
                // Loads one stored row by Sr_no through SP_GET_EDIT_DETAILS and copies each column
                // onto a RelatedParty for the edit form; only the first mapped row is returned.
                DataTable dt = ClsCommonMethods.FetchEditRecordData(Sr_no, "SP_GET_EDIT_DETAILS");
                if (dt.Rows.Count > 0)
                {
                    // This local list hides the relatedPartyList field of the same name.
                    List<RelatedParty> relatedPartyList = new List<RelatedParty>();

                    foreach (DataRow row in dt.Rows)
                    {
                        RelatedParty party = new RelatedParty();
                        party.SR_NO = Convert.ToInt32(row["SR_NO"]);
                        party.PARTY_ENTITY_CODE = Convert.ToString(row["PARTY_ENTITY_CODE"]);
                        party.NAME_OF_PARTY = Convert.ToString(row["NAME_OF_PARTY"]);
                        party.PARTY_PAN = Convert.ToString(row["PARTY_PAN"]);
                        party.COUNTERPARTY_ENTITY_CODE = Convert.ToString(row["COUNTERPARTY_ENTITY_CODE"]);
                        party.NAME_OF_COUNTERPARTY = Convert.ToString(row["NAME_OF_COUNTERPARTY"]);
                        party.COUNTERPARTY_PAN = Convert.ToString(row["COUNTERPARTY_PAN"]);
                        party.RELATION_OF_COUNTERPARTY = Convert.ToString(row["RELATION_OF_COUNTERPARTY"]);
                        party.TYPE_OF_RELATED_PARTY_TRANSACTION = Convert.ToString(row["TYPE_OF_RELATED_PARTY_TRANSACTION"]);
                        party.DETAIL_OF_RELATED_PARTY_TRANSACTION = Convert.ToString(row["DETAIL_OF_RELATED_PARTY_TRANSACTION"]);
                        party.REMARKS_ON_APPROVAL_BY_AUDIT_COMMITTE = Convert.ToString(row["REMARKS_ON_APPROVAL_BY_AUDIT_COMMITTE"]);
                        party.OPENING_BAL = Convert.ToDouble(row["OPENING_BAL"]);
                        party.CLOSING_BAL = Convert.ToDouble(row["CLOSING_BAL"]);
                        party.NATURE_OF_INDEBTNESS = Convert.ToString(row["NATURE_OF_INDEBTNESS"]);
                        party.DETAILS_OF_OTHER_DEBTNESS = Convert.ToString(row["DETAILS_OF_OTHER_DEBTNESS"]);
                        party.COST = Convert.ToString(row["COST"]);
                        party.TENURE = Convert.ToString(row["TENURE"]);
                        party.DETAILS_OF_LOANS = Convert.ToString(row["DETAILS_OF_LOANS"]);
                        party.NATURE = Convert.ToString(row["NATURE"]);
                        party.INTREST_RATE = Convert.ToString(row["INTREST_RATE"]);
                        party.TENURE_LOANS = Convert.ToString(row["TENURE_LOANS"]);
                        party.SECURED_OR_UNSECURED = Convert.ToString(row["SECURED_OR_UNSECURED"]);
                        party.PURPOSE_OF_FUND_UTILISATION = Convert.ToString(row["PURPOSE_OF_FUND_UTILISATION"]);
                        party.NOTES = Convert.ToString(row["NOTES"]);
                        party.APPROVAL_TYPE = Convert.ToString(row["APPROVAL_TYPE"]);
                        party.APPROVAL_BY = Convert.ToString(row["APPROVAL_BY"]);
                        party.SEGMENT_OF_COMPANY1 = Convert.ToString(row["SEGMENT_OF_COMPANY1"]);
                        party.NATURE_OF_TRANSACTION = Convert.ToString(row["NATURE_OF_TRANSACTION"]);
                        party.BREIF_PARTICULAR_OF_TRANSACTION = Convert.ToString(row["BREIF_PARTICULAR_OF_TRANSACTION"]);
                        party.BASIC_OF_ALP = Convert.ToString(row["BASIC_OF_ALP"]);
                        party.APPROVAL_ID = Convert.ToString(row["APPROVAL_ID"]);
                        var submittedDate = Convert.ToString(row["APPROVAL_VALID_TILL"]);

                        DateTime parsedDate;
                        // APPROVAL_VALID_TILL is parsed leniently with the invariant culture, and
                        // text that does not parse becomes DateTime.MinValue.
                        if (DateTime.TryParse(submittedDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
                        {
                            party.APPROVAL_VALID_TILL = parsedDate;
                        }
                        else
                        {
                            party.APPROVAL_VALID_TILL = DateTime.MinValue;
                        }

                        party.REIMBURSEMENT = Convert.ToString(row["REIMBURSEMENT"]);
                        party.ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME = Convert.ToString(row["ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME"]);
                        // REPORTING_DATE and APPROVAL_DATE must be text in exact dd/MM/yyyy form
                        // and TRANSACTION_DATE in M/d/yyyy h:mm:ss tt form. Any other shape,
                        // including an empty value, throws and gives the generic error reply, so
                        // this method depends on how the database returns these columns as text.
                        var REPORTING_DATE = DateTime.ParseExact(Convert.ToString(row["REPORTING_DATE"]), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        party.REPORTING_DATE = REPORTING_DATE;
                        party.UPLOAD_DATE = Convert.ToString(row["UPLOAD_DATE"]);
                        party.RECORD_STATUS = Convert.ToInt32(row["RECORD_STATUS"]);
                        // The approval amount property is filled from a database column with a
                        // different name.
                        party.RIL_ACM_APPROVAL = Convert.ToDouble(row["SOLLERA_ACM_APPROVAL"]);
                        party.VALUE_OF_RELATED_PARTY_TRANSACTION = Convert.ToDouble(row["VALUE_OF_RELATED_PARTY_TRANSACTION"]);
                        party.VALUE_OF_TRANSACTION = Convert.ToDouble(row["VALUE_OF_TRANSACTION"]);
                        party.REASON_FOR_REJECTION = Convert.ToString(row["REASON_FOR_REJECTION"]);
                        party.USER_ID = Convert.ToString(row["USER_ID"]);
                        party.JUSTIFICATION_FOR_ALP = Convert.ToString(row["JUSTIFICATION_FOR_ALP"]);
                        var TRANSACTION_DATE = DateTime.ParseExact(Convert.ToString(row["TRANSACTION_DATE"]), "M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
                        party.TRANSACTION_DATE = TRANSACTION_DATE;
                        var APPROVAL_DATE = DateTime.ParseExact(Convert.ToString(row["APPROVAL_DATE"]), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        party.APPROVAL_DATE = APPROVAL_DATE;

                        relatedPartyList.Add(party);
                    }

                    // Although every row is mapped, the reply carries only the first, which is
                    // enough when Sr_no picks out one row.
                    return Json(new { obj = true, msg = "", relatedParty = relatedPartyList.FirstOrDefault() });
                }
                return Json(new { obj = false, msg = "No records are available for this master" });
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in DashboardController/LoadEditRecordData");
            }
            return Json(new { obj = false, msg = "Something went wrong while fetching records" });
        }

        /// <summary>
        /// Handles the edit form, where Model is a JSON string array whose first element is the
        /// record key. A first element other than "0" updates the stored row through
        /// SP_UPDATE_RELATED_PARTY_DETAILS with the whole array. "0" instead reloads the row named
        /// by Sr_No and returns it, including ISEDITABLE, for the form.
        /// </summary>
        [HttpPost]
        public ActionResult AddUpdateRecordData(string Model, int Sr_No)
        {
            try
            {
                var userId = HttpContext.Session.GetString("LoginId");
                // Malformed JSON or a null result throws and ends in the generic failure reply; an
                // empty array throws on the index below.
                string[] partyFormData = JsonConvert.DeserializeObject<string[]>(Model);

                if (partyFormData[0] != "0")
                {
                    // The whole array is passed on, so its positions have to match what the update
                    // procedure helper expects.
                    bool updateRecordResponse = ClsCommonMethods.UpdateRecordsData(partyFormData, userId, "SP_UPDATE_RELATED_PARTY_DETAILS");

                    if (updateRecordResponse)
                    {
                        return Json(new { obj = true, msg = "Record updated successfully" });
                    }

                    return Json(new { obj = false, msg = "Something went wrong while updating record" });
                }

                // Add Record
                DataTable updatedData = ClsCommonMethods.FetchEditRecordData(Sr_No, "SP_GET_EDIT_DETAILS");

                // The mapping repeats LoadEditRecordData, except that it reads ISEDITABLE and does
                // not read JUSTIFICATION_FOR_ALP, TRANSACTION_DATE or APPROVAL_DATE.
                if (updatedData.Rows.Count > 0)
                {
                    List<RelatedParty> addRecordList = new List<RelatedParty>();

                    foreach (DataRow row in updatedData.Rows)
                    {
                        RelatedParty party = new RelatedParty();
                        party.SR_NO = Convert.ToInt32(row["SR_NO"]);
                        party.PARTY_ENTITY_CODE = Convert.ToString(row["PARTY_ENTITY_CODE"]);
                        party.NAME_OF_PARTY = Convert.ToString(row["NAME_OF_PARTY"]);
                        party.PARTY_PAN = Convert.ToString(row["PARTY_PAN"]);
                        party.COUNTERPARTY_ENTITY_CODE = Convert.ToString(row["COUNTERPARTY_ENTITY_CODE"]);
                        party.NAME_OF_COUNTERPARTY = Convert.ToString(row["NAME_OF_COUNTERPARTY"]);
                        party.COUNTERPARTY_PAN = Convert.ToString(row["COUNTERPARTY_PAN"]);
                        party.RELATION_OF_COUNTERPARTY = Convert.ToString(row["RELATION_OF_COUNTERPARTY"]);
                        party.TYPE_OF_RELATED_PARTY_TRANSACTION = Convert.ToString(row["TYPE_OF_RELATED_PARTY_TRANSACTION"]);
                        party.DETAIL_OF_RELATED_PARTY_TRANSACTION = Convert.ToString(row["DETAIL_OF_RELATED_PARTY_TRANSACTION"]);
                        party.REMARKS_ON_APPROVAL_BY_AUDIT_COMMITTE = Convert.ToString(row["REMARKS_ON_APPROVAL_BY_AUDIT_COMMITTE"]);
                        party.OPENING_BAL = Convert.ToDouble(row["OPENING_BAL"]);
                        party.CLOSING_BAL = Convert.ToDouble(row["CLOSING_BAL"]);
                        party.NATURE_OF_INDEBTNESS = Convert.ToString(row["NATURE_OF_INDEBTNESS"]);
                        party.DETAILS_OF_OTHER_DEBTNESS = Convert.ToString(row["DETAILS_OF_OTHER_DEBTNESS"]);
                        party.COST = Convert.ToString(row["COST"]);
                        party.TENURE = Convert.ToString(row["TENURE"]);
                        party.DETAILS_OF_LOANS = Convert.ToString(row["DETAILS_OF_LOANS"]);
                        party.NATURE = Convert.ToString(row["NATURE"]);
                        party.INTREST_RATE = Convert.ToString(row["INTREST_RATE"]);
                        party.TENURE_LOANS = Convert.ToString(row["TENURE_LOANS"]);
                        party.SECURED_OR_UNSECURED = Convert.ToString(row["SECURED_OR_UNSECURED"]);
                        party.PURPOSE_OF_FUND_UTILISATION = Convert.ToString(row["PURPOSE_OF_FUND_UTILISATION"]);
                        party.NOTES = Convert.ToString(row["NOTES"]);
                        party.APPROVAL_TYPE = Convert.ToString(row["APPROVAL_TYPE"]);
                        party.APPROVAL_BY = Convert.ToString(row["APPROVAL_BY"]);
                        party.SEGMENT_OF_COMPANY1 = Convert.ToString(row["SEGMENT_OF_COMPANY1"]);
                        party.NATURE_OF_TRANSACTION = Convert.ToString(row["NATURE_OF_TRANSACTION"]);
                        party.BREIF_PARTICULAR_OF_TRANSACTION = Convert.ToString(row["BREIF_PARTICULAR_OF_TRANSACTION"]);
                        party.BASIC_OF_ALP = Convert.ToString(row["BASIC_OF_ALP"]);
                        party.APPROVAL_ID = Convert.ToString(row["APPROVAL_ID"]);
                        // A failed parse leaves the out value at its default, DateTime.MinValue,
                        // which is the same result LoadEditRecordData sets explicitly.
                        DateTime.TryParse(Convert.ToString(row["APPROVAL_VALID_TILL"]), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime submittedDate);
                        party.APPROVAL_VALID_TILL = submittedDate;

                        party.REIMBURSEMENT = Convert.ToString(row["REIMBURSEMENT"]);
                        party.ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME = Convert.ToString(row["ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME"]);
                        // REPORTING_DATE must still be exact dd/MM/yyyy text, or the mapping
                        // throws.
                        var REPORTING_DATE = DateTime.ParseExact(Convert.ToString(row["REPORTING_DATE"]), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        party.REPORTING_DATE = REPORTING_DATE;
                        party.UPLOAD_DATE = Convert.ToString(row["UPLOAD_DATE"]);
                        party.RECORD_STATUS = Convert.ToInt32(row["RECORD_STATUS"]);
                        party.RIL_ACM_APPROVAL = Convert.ToDouble(row["SOLLERA_ACM_APPROVAL"]);
                        party.VALUE_OF_RELATED_PARTY_TRANSACTION = Convert.ToDouble(row["VALUE_OF_RELATED_PARTY_TRANSACTION"]);
                        party.VALUE_OF_TRANSACTION = Convert.ToDouble(row["VALUE_OF_TRANSACTION"]);
                        party.REASON_FOR_REJECTION = Convert.ToString(row["REASON_FOR_REJECTION"]);
                        party.ISEDITABLE = Convert.ToInt32(row["ISEDITABLE"]);
                        party.USER_ID = Convert.ToString(row["USER_ID"]);

                        addRecordList.Add(party);
                    }

                    return Json(new { obj = true, msg = "", relatedParty = addRecordList.FirstOrDefault() });
                }

                return Json(new { obj = false, msg = "Something went wrong while adding record" });
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in DashboardController/AddUpdateRecordData");
            }

            return Json(new { obj = false, msg = "Something went wrong, Please try again later!" });
        }

        /// <summary>
        /// Returns ExcelErrors.xlsx from today's upload folder for this login and deletes it after
        /// reading. A second request, or one on a later day, gets an empty file, because the read
        /// throws and the error is only logged.
        /// </summary>
        [HttpGet]
        public ActionResult DownloadExcelError()
        {
            byte[] fileContent = Array.Empty<byte>();
            try
            {
                string repositoryPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InputPath");
                // This path must match the one ImportDataFile and ExportToExcelValidation build:
                // InputPath, then login id, then today's dd/MMM/yyyy date.
                repositoryPath = Path.Combine(repositoryPath, HttpContext.Session.GetString("LoginId"), DateTime.Now.ToString("dd/MMM/yyyy"));
                string distination = Path.Combine(repositoryPath, "ExcelErrors.xlsx");
                fileContent = System.IO.File.ReadAllBytes(distination);
                // Deleting after reading means each error workbook can be downloaded once.
                System.IO.File.Delete(distination);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in DashboardController/DownloadExcelError");
            }
            return File(fileContent, "application/vnd.ms-excel", "ExcelErrors_" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss") + ".xlsx");
        }

        [HttpGet]
        public ActionResult DownloadInstanceExcelError()
        {
            byte[] fileContent = Array.Empty<byte>();
            try
            {
                string repositoryPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XBRLPath");
                // Uses the XBRLPath folder, where ImportInstanceDataFile writes its error
                // workbook.
                repositoryPath = Path.Combine(repositoryPath, HttpContext.Session.GetString("LoginId"), DateTime.Now.ToString("dd/MMM/yyyy"));
                string distination = Path.Combine(repositoryPath, "ExcelErrors.xlsx");
                fileContent = System.IO.File.ReadAllBytes(distination);
                System.IO.File.Delete(distination);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in DashboardController/DownloadExcelError");
            }
            // Unlike the other downloads, the file name carries no timestamp.
            return File(fileContent, "application/vnd.ms-excel", "ExcelErrors.xlsx");
        }

        /// <summary>
        /// Writes a validation DataTable to ExcelErrors.xlsx in today's InputPath folder for this
        /// login, the file DownloadExcelError serves. The import actions call it directly and
        /// ignore its result, and the File it returns carries no bytes.
        /// </summary>
        [HttpGet]
        public ActionResult ExportToExcelValidation(DataTable Validation)
        {
            byte[] fileContent = Array.Empty<byte>();
            try
            {
                DataTable dt = Validation;
                // An empty table writes nothing and leaves any existing error file as it is.
                if (dt.Rows.Count > 0)
                {

                    string repositoryPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InputPath");
                    repositoryPath = Path.Combine(repositoryPath, HttpContext.Session.GetString("LoginId"), DateTime.Now.ToString("dd/MMM/yyyy"));
                    string fileName = Path.Combine(repositoryPath, "ExcelErrors.xlsx");
                    ExcelPackage.LicenseContext = LicenseContext.Commercial;
                    // EPPlus opens the file if it exists or starts a new package at that path, and
                    // Save writes it there.
                    using (var excelpkg = new ExcelPackage(new FileInfo(fileName)))
                    {
                        var workSheet1 = excelpkg.Workbook.Worksheets.Add("Sheet1");
                        // The DataTable's column names become the header row at A1, with data from
                        // row 2.
                        workSheet1.Cells["A1"].LoadFromDataTable(dt, true);
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            // Only DateTime columns get a date-time display format; column index i
                            // maps to worksheet column i + 1 because EPPlus columns start at 1.
                            if (dt.Columns[i].DataType == typeof(DateTime))
                            {
                                workSheet1.Column(i + 1).Style.Numberformat.Format = "dd-MMM-yyyy HH:mm:ss";
                            }
                        }
                        // AutoFit runs over the used range, which is never empty here because of
                        // the row-count check above.
                        workSheet1.Cells[workSheet1.Dimension.Address].AutoFitColumns();
                        excelpkg.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occurred in DashboardController/ExportToExcelValidation");
            }
            return File(fileContent, "application/vnd.ms-excel", "ValidationError_" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss") + ".xlsx");
        }

        /// <summary>
        /// Imports an instance workbook into TBL_FINAL_CONSIDERED_SHEET for one reportingDate. It
        /// shares the save, extension and signature steps of ImportDataFile but uses the XBRLPath
        /// folder, reads only columns 2 to 25, has no open-period or column-count check, and calls
        /// no validation procedure after the bulk copy.
        /// </summary>
        [HttpPost]
        public ActionResult ImportInstanceDataFile(IFormFile postedFiles, DateTime reportingDate)
        {
            try
            {
                _logger.Information("ImportInstanceDataFile in DashboardController");
                // A missing or zero-length upload is refused before anything is written.
                if (postedFiles == null || postedFiles.Length == 0)
                {
                    return Json(new { obj = false, msg = "No file uploaded or the file is empty.", excelError = false });
                }

                // Define the destination path
                string destination = Path.Combine(CommonClass.Config.Get("RepositoryPath"), CommonClass.Config.Get("XBRLPath"), HttpContext.Session.GetString("LoginId"), DateTime.Now.ToString("dd/MMM/yyyy"));
                // The folder is RepositoryPath, XBRLPath, login id and today's dd/MMM/yyyy date,
                // the same path DownloadInstanceExcelError rebuilds.
                if (!Directory.Exists(destination))
                {
                    Directory.CreateDirectory(destination);
                }

                // Delete existing files in the directory
                DirectoryInfo di = new DirectoryInfo(destination);
                // Earlier files from the same day, including an old error workbook, are removed
                // before the new upload is saved.
                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }

                // Save the new file
                string postedFileName = Path.GetFileName(postedFiles.FileName);
                string filePath = Path.Combine(destination, postedFileName);
                // FileMode.Create overwrites any file of the same name.
                using (FileStream stream = new FileStream(filePath, FileMode.Create))
                {
                    postedFiles.CopyTo(stream);
                }

                // Validate file extension
                if (!ClsCommonSanitization.IsValidFileExtension(postedFileName))
                {
                    // The file stays on disk after this refusal, since it was saved before the
                    // check.
                    return Json(new { obj = false, msg = "Invalid file extension or potential malicious file detected.", excelError = false });
                }

                // Process the Excel file
                if (ClsCommonMethods.IsSecureExcelByMagicNumber(postedFiles))
                {
                    // LicenseContext is set again here, because EPPlus needs it before any package
                    // is opened.
                    ExcelPackage.LicenseContext = LicenseContext.Commercial;
                    using (var package = new ExcelPackage(new FileInfo(filePath)))
                    {
                        var worksheet = package.Workbook.Worksheets[0]; // Assuming the first worksheet
                        // A sheet with no used cells has a null Dimension and is refused before
                        // the loops.
                        if (worksheet == null || worksheet.Dimension == null)
                        {
                            _logger.Information("worksheet.Dimension == null");
                            return Json(new { obj = false, msg = "Please upload a valid file.", excelError = false });
                        }

                        // Row 8 is the first data row, as in ImportDataFile.
                        int startRow = 8;
                        int rows = worksheet.Dimension.End.Row;
                        int cols = worksheet.Dimension.End.Column;
                        var relatedParty = new RelatedParty();
                        var excelErrors = new List<ExcelErrors>();
                        var errorData = new ExcelErrors();
                        var validation = new ClsValidateData();
                        bool isError = false;

                        for (int row = startRow; row <= rows; row++)
                        {
                            // A fresh RelatedParty per row keeps values from one row out of the
                            // next.
                            relatedParty = new RelatedParty();

                            for (int col = 1; col <= cols; col++)
                            {
                                var cellValue = worksheet.Cells[row, col].Value;
                                errorData = new ExcelErrors();
                                string errorMessage = "";
                                // isError and the message are reset for every cell.
                                isError = false;

                                // Skip empty rows
                                if (Convert.ToString(worksheet.Cells[row, 1].Value) == "" && Convert.ToString(worksheet.Cells[row, 2].Value) == "" && Convert.ToString(worksheet.Cells[row, 3].Value) == "" && Convert.ToString(worksheet.Cells[row, 4].Value) == "")
                                {
                                    // The blank-row test runs at column 1. When the first four
                                    // cells convert to empty strings, isError is set and break
                                    // leaves the loop before the error-recording step, so the row
                                    // is skipped with no error entry and is not added. Unlike
                                    // ImportDataFile, cells holding only whitespace do not count
                                    // as blank here.
                                    _logger.Information("Blank row ." + row.ToString());
                                    isError = true;
                                    break;
                                }

                                // Columns are handled by a chain of if tests instead of a switch,
                                // and each column matches at most one of them.
                                if (col == 2)
                                {
                                    // Column 2 must be non-empty and pass ValidateInput; there is
                                    // no permission test against the user's codes as in
                                    // ImportDataFile.
                                    if (Convert.ToString(cellValue) != "" && ClsCommonSanitization.ValidateInput(Convert.ToString(cellValue)))
                                    {
                                        relatedParty.PARTY_ENTITY_CODE = Convert.ToString(cellValue);
                                    }
                                    else
                                    {
                                        isError = true;
                                        errorMessage = "Invalid  Party Entity Code.";
                                    }

                                }

                                // Columns 3 and 4 are stored as read, with no mandatory or
                                // ValidateInput check.
                                if (col == 3)
                                {
                                    relatedParty.NAME_OF_PARTY = Convert.ToString(cellValue);
                                }

                                if (col == 4)
                                {
                                    relatedParty.PARTY_PAN = Convert.ToString(cellValue);
                                }

                                if (col == 5)
                                {
                                    if (Convert.ToString(cellValue) != "" && ClsCommonSanitization.ValidateInput(Convert.ToString(cellValue)))
                                    {
                                        relatedParty.COUNTERPARTY_ENTITY_CODE = Convert.ToString(cellValue);
                                    }
                                    else
                                    {
                                        isError = true;
                                        errorMessage = "Invalid Counter Party Entity Code";
                                    }
                                }

                                if (col == 6)
                                {
                                    // Convert.ToString of a null object returns an empty string,
                                    // so Trim is safe on empty cells.
                                    relatedParty.NAME_OF_COUNTERPARTY = ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(cellValue).Trim());
                                }

                                if (col == 7)
                                {
                                    relatedParty.COUNTERPARTY_PAN = ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(cellValue).Trim());
                                }

                                // Column 8 is mandatory, as in the other import.
                                if (col == 8)
                                {
                                    if (Convert.ToString(cellValue) != "")
                                    {
                                        relatedParty.RELATION_OF_COUNTERPARTY = Convert.ToString(cellValue);
                                    }
                                    else
                                    {
                                        isError = true;
                                        errorMessage = "Relationship of counter party is Mandatory. Please select as per the Relationship master";
                                    }
                                }

                                if (col == 9)
                                {
                                    relatedParty.TYPE_OF_RELATED_PARTY_TRANSACTION = ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(cellValue));
                                }

                                if (col == 10)
                                {
                                    relatedParty.DETAIL_OF_RELATED_PARTY_TRANSACTION = ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(cellValue));
                                }

                                // Column 11 is mandatory here: an empty cell reaches fn_Validate
                                // and TryParse with no empty-cell skip.
                                if (col == 11)
                                {
                                    isError = validation.fn_Validate(Convert.ToString(cellValue), 9, 0);
                                    if (isError)
                                    {
                                        errorMessage = "Invalid Value of the related party transaction as approved by the audit committee.";
                                    }
                                    else if (double.TryParse(Convert.ToString(cellValue), out double doubleValue))
                                    {
                                        // The same two-decimal test: 10.5 is stored, and 10.1234
                                        // rounds to 10.12 and is refused.
                                        if (Math.Round(doubleValue, 2) != doubleValue)
                                        {
                                            isError = true;
                                            errorMessage = "Invalid Value of the related party transaction as approved by the audit committee.";
                                        }
                                        else
                                        {
                                            relatedParty.VALUE_OF_RELATED_PARTY_TRANSACTION = doubleValue;
                                        }
                                    }
                                    else
                                    {
                                        isError = true;
                                        errorMessage = "Invalid Value of the related party transaction as approved by the audit committee.";
                                    }
                                }

                                // Column 12 is mandatory text.
                                if (col == 12)
                                {
                                    if (Convert.ToString(cellValue) != "")
                                    {
                                        relatedParty.REMARKS_ON_APPROVAL_BY_AUDIT_COMMITTE = Convert.ToString(cellValue);
                                    }
                                    else
                                    {
                                        isError = true;
                                        errorMessage = "Remarks on approval by audit committee  is Mandatory.";
                                    }
                                }

                                if (col == 13)
                                {
                                    // Column 13 skips fn_Validate and only needs a double with at
                                    // most two decimals; an empty cell fails TryParse and is
                                    // reported.
                                    if (double.TryParse(Convert.ToString(cellValue), out double doubleValue))
                                    {
                                        if (Math.Round(doubleValue, 2) != doubleValue)
                                        {
                                            isError = true;
                                            errorMessage = "Invalid Value of transaction during the reporting period";
                                        }
                                        else
                                        {
                                            relatedParty.VALUE_OF_TRANSACTION = doubleValue;
                                        }
                                    }
                                    else
                                    {
                                        isError = true;
                                        errorMessage = "Invalid Value of transaction during the reporting period";
                                    }
                                }

                                // Opening and closing balances, here and in the next block, use
                                // fn_Validate plus the two-decimal test, with an empty cell ending
                                // as an error.
                                if (col == 14)
                                {
                                    isError = validation.fn_Validate(Convert.ToString(cellValue), 9, 0);
                                    if (isError)
                                    {
                                        errorMessage = "Invalid Opening Balance";
                                    }
                                    else if (double.TryParse(Convert.ToString(cellValue), out double doubleValue))
                                    {
                                        if (Math.Round(doubleValue, 2) != doubleValue)
                                        {
                                            isError = true;
                                            errorMessage = "Invalid Opening Balance";
                                        }
                                        else
                                        {
                                            relatedParty.OPENING_BAL = doubleValue;
                                        }
                                    }
                                    else
                                    {
                                        isError = true;
                                        errorMessage = "Invalid Opening Balance";
                                    }
                                }

                                if (col == 15)
                                {
                                    isError = validation.fn_Validate(Convert.ToString(cellValue), 9, 0);
                                    if (isError)
                                    {
                                        errorMessage = "Invalid Closing Balance";
                                    }
                                    else if (double.TryParse(Convert.ToString(cellValue), out double doubleValue))
                                    {
                                        if (Math.Round(doubleValue, 2) != doubleValue)
                                        {
                                            isError = true;
                                            errorMessage = "Invalid Closing Balance";
                                        }
                                        else
                                        {
                                            relatedParty.CLOSING_BAL = doubleValue;
                                        }
                                    }
                                    else
                                    {
                                        isError = true;
                                        errorMessage = "Invalid Closing Balance";
                                    }
                                }

                                if (col == 16)
                                {
                                    relatedParty.NATURE_OF_INDEBTNESS = Convert.ToString(cellValue);
                                }

                                if (col == 17)
                                {
                                    relatedParty.DETAILS_OF_OTHER_DEBTNESS = Convert.ToString(cellValue);
                                }

                                if (col == 18)
                                {
                                    // Columns 18 and 21 are optional only when the cell is null;
                                    // any present value must pass fn_Validate and the two-decimal
                                    // test, and it is stored as text.
                                    if (cellValue != null)
                                    {
                                        isError = validation.fn_Validate(Convert.ToString(cellValue), 9, 0);
                                        if (isError)
                                        {
                                            errorMessage = "Invalid Cost";
                                        }
                                        else if (double.TryParse(Convert.ToString(cellValue), out double doubleValue))
                                        {
                                            if (Math.Round(doubleValue, 2) != doubleValue)
                                            {
                                                isError = true;
                                                errorMessage = "Invalid Cost";
                                            }
                                            else
                                            {
                                                relatedParty.COST = Convert.ToString(doubleValue);
                                            }
                                        }
                                        else
                                        {
                                            isError = true;
                                            errorMessage = "Invalid Cost";
                                        }
                                    }
                                }

                                if (col == 19)
                                {
                                    relatedParty.TENURE = Convert.ToString(cellValue);
                                }

                                if (col == 20)
                                {
                                    // DETAILS_OF_LOANS is set to an empty string because the sheet
                                    // has no column for it.
                                    relatedParty.DETAILS_OF_LOANS = Convert.ToString("");
                                    relatedParty.NATURE = Convert.ToString(cellValue);
                                }

                                if (col == 21)
                                {
                                    if (cellValue != null)
                                    {
                                        isError = validation.fn_Validate(Convert.ToString(cellValue), 9, 0);
                                        if (isError)
                                        {
                                            errorMessage = "Invalid Interest Rate";
                                        }
                                        else if (double.TryParse(Convert.ToString(cellValue), out double doubleValue))
                                        {
                                            if (Math.Round(doubleValue, 2) != doubleValue)
                                            {
                                                isError = true;
                                                errorMessage = "Invalid Interest Rate";
                                            }
                                            else
                                            {
                                                relatedParty.INTREST_RATE = Convert.ToString(doubleValue);
                                            }
                                        }
                                        else
                                        {
                                            isError = true;
                                            errorMessage = "Invalid Interest Rate";
                                        }
                                    }
                                }

                                if (col == 22)
                                {
                                    relatedParty.TENURE_LOANS = Convert.ToString(cellValue);
                                }

                                if (col == 23)
                                {
                                    relatedParty.SECURED_OR_UNSECURED = Convert.ToString(cellValue);
                                }

                                if (col == 24)
                                {
                                    relatedParty.PURPOSE_OF_FUND_UTILISATION = Convert.ToString(cellValue);
                                }

                                if (col == 25)
                                {
                                    relatedParty.NOTES = ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(cellValue));
                                }

                                // Each failing cell is recorded with its row, column, text and
                                // message for the error workbook.
                                if (isError == true)
                                {
                                    _logger.Information("Error Occurred");
                                    errorData.Row = row;
                                    errorData.Col = col;
                                    errorData.Value = Convert.ToString(cellValue);
                                    errorData.Error = errorMessage;
                                    excelErrors.Add(errorData);
                                }
                            }
                            // A row enters the shared list when isError is false after its last
                            // processed cell; the error-list check below still stops the whole
                            // upload if any cell failed.
                            if (!isError)
                            {
                                _logger.Information("row added" + row.ToString());
                                relatedPartyList.Add(relatedParty);
                            }
                        }

                        // Handle errors
                        int firstErrorRow = excelErrors.Select(x => x.Row).FirstOrDefault();
                        // Any recorded error has a row number of 8 or more, so the error workbook
                        // is built and nothing is inserted; with no errors, the default 0 skips
                        // this block.
                        if (firstErrorRow > 0)
                        {
                            // Same Errors sheet layout as in ImportDataFile: a bold Row, Col,
                            // Value, Error header and one line per failing cell.
                            ExcelPackage excel = new ExcelPackage();
                            var errorSheet = excel.Workbook.Worksheets.Add("Errors");
                            errorSheet.TabColor = System.Drawing.Color.Black;
                            errorSheet.DefaultRowHeight = 12;
                            errorSheet.Row(1).Height = 20;
                            errorSheet.Row(1).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                            errorSheet.Row(1).Style.Font.Bold = true;
                            errorSheet.Cells[1, 1].Value = "Row";
                            errorSheet.Cells[1, 2].Value = "Col";
                            errorSheet.Cells[1, 3].Value = "Value";
                            errorSheet.Cells[1, 4].Value = "Error";
                            int recordIndex = 2;
                            foreach (var error in excelErrors)
                            {
                                errorSheet.Cells[recordIndex, 1].Value = error.Row;
                                errorSheet.Cells[recordIndex, 2].Value = error.Col;
                                errorSheet.Cells[recordIndex, 3].Value = error.Value;
                                errorSheet.Cells[recordIndex, 4].Value = error.Error;
                                recordIndex++;
                            }
                            errorSheet.Column(1).AutoFit();
                            errorSheet.Column(2).AutoFit();
                            errorSheet.Column(3).AutoFit();
                            errorSheet.Column(4).AutoFit();

                            // Written to the XBRLPath upload folder, where
                            // DownloadInstanceExcelError reads it.
                            string errorFilePath = Path.Combine(destination, "ExcelErrors.xlsx");
                            var errorFileStream = new FileStream(errorFilePath, FileMode.Create);
                            errorFileStream.Write(excel.GetAsByteArray());
                            errorFileStream.Close();

                            return Json(new { obj = false, msg = "Invalid content found in excel file", excelError = true });
                        }

                        // Process valid data
                        if (relatedPartyList.Count > 0)
                        {
                            // Every row shares one REPORTING_DATE, one UPLOAD_DATE string and the
                            // session login as USER_ID.
                            DateTime currentDate = DateTime.Now;
                            var userId = HttpContext.Session.GetString("LoginId");

                            relatedPartyList.ForEach(x => x.REPORTING_DATE = reportingDate);
                            relatedPartyList.ForEach(x => x.UPLOAD_DATE = currentDate.ToString("dd-MMM-yy HH:mm"));
                            relatedPartyList.ForEach(x => x.USER_ID = userId);

                            // Numbering starts above the largest SR_NO already on the parsed rows,
                            // with no lookup of stored rows; if every row still has SR_NO 0, they
                            // are numbered 1, 2, 3 and so on.
                            int maxSrNo = relatedPartyList.Count > 0 ? relatedPartyList.Max(x => x.SR_NO) : 0;
                            foreach (var party in relatedPartyList)
                            {
                                party.SR_NO = maxSrNo + 1;
                                maxSrNo += 1;
                            }

                            // Bulk insert into the database 
                            var dtRelatedParty = ClsCommonMethods.ListToDataTable(relatedPartyList);
                            _logger.Information(" BulK Insert in TBL_FINAL_CONSIDERED_SHEET");
                            // reportingDate is passed as both the start and the end of the period
                            // for this load.
                            bool insertResult = ClsCommonMethods.ImportUsingOracleBulkCopy("TBL_FINAL_CONSIDERED_SHEET", dtRelatedParty, reportingDate, reportingDate, HttpContext.Session.GetString("LoginId"));
                            if (insertResult == true)
                            {
                                _logger.Information(" BulK Insert Done in TBL_FINAL_CONSIDERED_SHEET");

                                return Json(new { obj = true, msg = "Excel file uploaded successfully." });
                            }
                            // A failed load gets a short failure reply without excelError, since
                            // no error workbook was written.
                            _logger.Information(" BulK Insert fails in TBL_FINAL_CONSIDERED_SHEET");
                            return Json(new { obj = false, msg = "Error while importing data into the table." });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch returns its own "An error occurred." reply instead of falling
                // through.
                _logger.Error(ex.Message, "Error occurred in ImportInstanceDataFile");
                return Json(new { obj = false, msg = "An error occurred.", excelError = false });
            }

            // Reached when the signature check fails or when no row was parsed, for example when
            // every data row is blank.
            return Json(new { obj = false, msg = "Invalid File.", excelError = false });
        }


    }

}
