/*
 * MVC controller for the ACM data screens: loading and filtering records, changing their status,
 * deleting them, fetching rejection reasons and producing Excel downloads. Most actions read the
 * session's LoginId and SubType, and they compare SubType with the configured HOId to decide
 * whether the caller may pick any user or only themselves. Data comes from static ClsCommonMethods
 * calls as DataTables, which are turned into ACMData or ACMApprovalData lists and then sent back
 * as JSON or written into an Excel template with EPPlus. Each action catches every exception, logs
 * its message, and returns either a failure JSON or a file built from an empty byte array.
 */
using CommonClass;
using iDEAL_LODR.Models;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Serilog;
using System;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using WelmeTro.Models;
using System.Collections.Generic;
using System.Linq;

namespace iDEAL_LODR.Controllers
{
    /// <summary>
    /// Requests pass through CustomAuthorizationFilter, resolved from dependency injection, before
    /// any action here runs.
    /// </summary>
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class ACMDataController : Controller
    {
        private readonly IWebHostEnvironment _webhostEnvironment;
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Holds the mapped rows only for the duration of one action call, because ASP.NET Core
        /// creates a new controller instance for each request; nothing carries over between calls.
        /// </summary>
        private List<ACMData> ACMDetailsList = new List<ACMData>();
        /// <summary>
        /// The logger is given HomeController as its source context, so entries from this
        /// controller are tagged with that type name.
        /// </summary>
        private readonly Serilog.ILogger _logger = Log.ForContext<HomeController>();


        public ACMDataController(IWebHostEnvironment webhostEnvironment, IConfiguration configuration)
        {
            _webhostEnvironment = webhostEnvironment;
            _configuration = configuration;
        }

        public IActionResult AcmData()
        {
            try
            {
                // The dropdown contents depend on the caller's role: head-office users get "All"
                // plus every distinct user in the instance log, and everyone else gets only their
                // own login id.
                List<SelectListItem> UserLoginList = new List<SelectListItem>();
                var res = new ClsInstanceLog();
                var result = res.Select();
                var loginId = HttpContext.Session.GetString("LoginId");
                // A plain string comparison, so a SubType that holds several ids joined by "|"
                // counts as head office only if it equals HOId exactly.
                if (Config.Get("HOId") == HttpContext.Session.GetString("SubType"))
                {
                    UserLoginList.Add(new SelectListItem { Text = "All", Value = "All" });
                    // DistinctBy keeps the first log entry for each UserId, so each user appears
                    // once even when there are many log rows.
                    foreach (var item in result.DistinctBy(x => x.UserId))
                    {
                        SelectListItem UserLogin = new SelectListItem
                        {
                            Text = Convert.ToString(item.UserId),
                            Value = Convert.ToString(item.UserId)
                        };
                        UserLoginList.Add(UserLogin);
                    }
                }
                else
                {
                    SelectListItem UserLogin = new SelectListItem
                    {
                        Text = Convert.ToString(loginId),
                        Value = Convert.ToString(loginId)
                    };
                    UserLoginList.Add(UserLogin);
                }
                ViewBag.UserLoginList = UserLoginList;


                // SubType may hold several ids separated by "|"; they are rewritten as a comma
                // list, for example "A|B" becomes "A,B", before being passed on.
                var objCommonMethods = new ClsSubsidiaryModel().getUserRelatedParty(HttpContext.Session.GetString("LoginId"),
                    HttpContext.Session.GetString("SubType").Replace("|", ","));

                // SubsidiaryList and EntityCode both receive the same related-party list.
                ViewBag.SubsidiaryList = objCommonMethods.lstRelatedParty;
                ViewBag.EntityCode = objCommonMethods.lstRelatedParty;
                ViewData["relatedPartyList"] = null;
            }
            catch (Exception ex)
            {
                // If any lookup fails, the view is still returned, but with only those ViewBag
                // entries that were set before the failure.
                _logger.Error(ex.Message, "Error occured in ACMDataController/AcmData");
            }
            return View();
        }

        [HttpPost, HttpGet]
        public ActionResult DownloadExcelError()
        {
            byte[] fileBytes = Array.Empty<byte>();
            try
            {
                // The path must match the one ExportToExcelValidation writes to: repository root,
                // ACM input folder, login id, then today's date. An error file written on one day
                // is therefore not found the next day.
                string dirpath = Config.Get("RepositoryPath") + Config.Get("InputPathAcm");
                // The "/" in the format is the culture's date separator, so with a slash separator
                // the date expands into nested day, month and year folders inside Path.Combine.
                dirpath = Path.Combine(dirpath, HttpContext.Session.GetString("LoginId"), DateTime.Now.ToString("dd/MMM/yyyy"));
                string filePath = Path.Combine(dirpath, "ExcelErrors.xlsx");

                fileBytes = System.IO.File.ReadAllBytes(filePath);
                // The error file is deleted once it has been read, so only the first download
                // succeeds and later calls return an empty file.
                System.IO.File.Delete(filePath);

            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in ACMDataController/DownloadExcelError");
            }
            return File(fileBytes, "application/vnd.ms-excel", @"ExcelErrors.xlsx");
        }

        [HttpPost]
        public async Task<ActionResult> SubmitDataFile(string keyVal, int recordStatus, string reasonNotes)
        {
            try
            {
                // keyVal is expected to be a JSON array of serial numbers, for example "[4,7]".
                // JSON "null" or "[]" skips the update and falls through to the generic failure
                // message.
                int[] SrNo = JsonConvert.DeserializeObject<int[]>(keyVal);
                if (SrNo != null && SrNo.Length != 0)
                {
                    bool result = ClsCommonMethods.UpdateRecordStatus(SrNo, recordStatus, reasonNotes);
                    if (result)
                    {
                        // Status 1 maps to "Submitted to HO", 2 to "Rejected" and 3 to "Approved".
                        // Any other status that updates successfully still reports success, with
                        // an empty message.
                        return Json(new { success = true, responseText = (recordStatus == 1 ? "Data Submitted to HO" : recordStatus == 2 ? "Data Rejected" : recordStatus == 3 ? "Data Approved" : "") });
                    }
                    return Json(new { success = false, responseText = "Something went wrong while updating record status" });
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in ACMDataController/SubmitDataFile");
            }
            return Json(new { success = false, responseText = "Something went wrong, Please try again later!" });
        }

        [HttpPost]
        public async Task<ActionResult> LoadACMDataDetailsList(string entityCode, bool excelUpload, DateTime reportingDate,string userid)
        {
            try
            {
                // Users who are not head office always get their own records: the userid sent by
                // the client is overwritten with the session login id.
                if (Config.Get("HOId") != HttpContext.Session.GetString("SubType"))
                {
                    userid = HttpContext.Session.GetString("LoginId");
                }
                DataTable objdt = ClsCommonMethods.FetchACMListUsingEntityCode(entityCode, reportingDate,userid);
                var reportDate = reportingDate.ToString("dd-MMM-yyyy");
                // Both branches map the rows in the same way and differ only in the message. An
                // Excel-upload call that finds no rows gets the generic "Something went wrong"
                // reply rather than the no-records message.
                if (excelUpload)
                {
                    if (objdt.Rows.Count > 0)
                    {
                        List<object> list = ClsCommonMethods.DataTableToList(typeof(ACMData), objdt);
                        ACMDetailsList = list.Cast<ACMData>().ToList();
                        // Rows are ordered by SR_NO, highest first. reportDate is sent as text
                        // such as "05-Mar-2024", while the no-records reply carries the raw
                        // DateTime.
                        return Json(new { success = true, responseText = "Excel file uploaded successfully", dataresult = ACMDetailsList.OrderByDescending(x => x.SR_NO), reportDate });
                    }
                }
                else
                {
                    if (objdt.Rows.Count > 0)
                    {
                        List<object> list = ClsCommonMethods.DataTableToList(typeof(ACMData), objdt);
                        ACMDetailsList = list.Cast<ACMData>().ToList();
                        return Json(new { success = true, responseText = " ", dataresult = ACMDetailsList.OrderByDescending(x => x.SR_NO), reportDate });
                    }
                    return Json(new { success = false, responseText = "No records are available for this subsidiary", reportDate = reportingDate });
                }

            }
            catch (Exception ex)
            {
                // The log text names LoadRelatedPartyList, not this action.
                _logger.Error(ex.Message, "Error occured in ACMDataController/LoadRelatedPartyList");
            }
            return Json(new { success = false, responseText = "Something went wrong while fetching records" });
        }

        [HttpPost]
        public async Task<ActionResult> CheckACLMDetailsListByDate(DateTime reportingDate)
        {
            try
            {
                // Unlike the other fetch actions, this one applies no head-office override and
                // always checks the session user's own records.
                var userid = HttpContext.Session.GetString("LoginId");
                if (Convert.ToString(reportingDate) != "")
                {
                    DataTable objdt = ClsCommonMethods.FetchACMListUsingReportingDate(reportingDate,userid);
                    if (objdt.Rows.Count > 0)
                    {
                        // Only reports whether rows exist; the rows themselves are not returned.
                        return Json(new { success = true });
                    }
                    return Json(new { success = false, responseText = "No records are available!" });
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in ACMDataController/CheckRelatedPartyListByDate");
            }
            return Json(new { success = false, responseText = "Something went wrong while fetching records" });
        }

        [HttpGet]
        public ActionResult ExportToExcelRelatedParty(DateTime reportingDate,string UserId)
        {
            byte[] fileBytes = Array.Empty<byte>();
            try
            {
                // Same role rule as LoadACMDataDetailsList: non-head-office callers can export
                // only their own rows.
                if (Config.Get("HOId") != HttpContext.Session.GetString("SubType"))
                {
                    UserId = HttpContext.Session.GetString("LoginId");
                }
                DataTable FinalOutputValue = ClsCommonMethods.FetchACMListUsingReportingDate(reportingDate,UserId);
                if (FinalOutputValue.Rows.Count > 0)
                {
                    List<object> list = ClsCommonMethods.DataTableToList(typeof(ACMData), FinalOutputValue);
                    List<ACMData> finalOutputValue = list.Cast<ACMData>().ToList();


                    string templatePath = Config.Get("RepositoryPath") + Config.Get("TemplatePath");
                    // The template is copied to a temporary file with a GUID name, so simultaneous
                    // exports never write to the same file and the template itself is never
                    // changed.
                    string inputFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xlsx");
                    System.IO.File.Copy(Path.Combine(templatePath, "ACMDataContent.xlsx"), inputFilePath);
                    var InputFilePath = new FileInfo(inputFilePath);

                    // Projects each record into exactly these sixteen fields. Their order here
                    // sets the column order in the sheet, starting at column A.
                    var FinalOutputValue1 = finalOutputValue.Select(x => new { x.SR_NO, x.COMPANY_1_NAME, x.ENTITY_CODE_1, x.COMPANY_2_NAME,x.ENTITY_CODE_2,
                        x.RELATIONSHIP_COMPANY1_SOLLERA, x.RELATIONSHIP_COMPANY2_SOLLERA, x.TURNOVER_COMPANY1, x.TURNOVER_COMPANY2,x.LOWER_TURNOVER_COMP_1,x.NATURE_OF_TRANSACTION,
                        x.BASIS_OF_ALP, x.CURRENCY, x.PROJECTED_AMOUNT, x.ESTIMATED_AMOUNT, x.ASSET_LIABILITY_INCOME_EXPENSE }).ToList();

                    // EPPlus needs a license context before any package is opened; this sets it to
                    // non-commercial for the whole process.
                    ExcelPackage.LicenseContext = LicenseContext.NonCommercial;
                    using (ExcelPackage objExcelpackage = new ExcelPackage(InputFilePath))
                    {
                        ExcelWorksheet objWorksheet = objExcelpackage.Workbook.Worksheets[0];
                        ExcelRange objExcelRange = objWorksheet.Cells["A8"];
                        // Data starts at row 8 below the template's header rows, so the last data
                        // row is count + 7. For example, 3 records give rows 8 to 10 and a border
                        // range of "A8:Y10".
                        int FinalOutputValueCount = FinalOutputValue1.Count() + 7;
                        string rangeString = "A8:Y" + FinalOutputValueCount;
                        ExcelRange objrg2 = objWorksheet.Cells[rangeString];

                        objrg2.Style.Border.Top.Style = ExcelBorderStyle.Thin;
                        objrg2.Style.Border.Left.Style = ExcelBorderStyle.Thin;
                        objrg2.Style.Border.Right.Style = ExcelBorderStyle.Thin;
                        objrg2.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;

                        // With false, no header row is written, so the first record goes straight
                        // into A8.
                        objExcelRange.LoadFromCollection(FinalOutputValue1, false);
                        objExcelpackage.Save();
                    }

                    // The bytes are read only after Save has closed the workbook write, so the
                    // download holds the filled sheet.
                    fileBytes = System.IO.File.ReadAllBytes(inputFilePath);


                    // The workbook is reopened and rows from row 8 onward are removed, then the
                    // temporary file is deleted in any case.
                    using (ExcelPackage objExcelpackage = new ExcelPackage(InputFilePath))
                    {
                        ExcelWorksheet objWorksheet = objExcelpackage.Workbook.Worksheets[0];
                        int rowscount = FinalOutputValue1.Count() + 7;
                        objWorksheet.DeleteRow(8, rowscount);
                        objExcelpackage.Save();
                    }
                    System.IO.File.Delete(inputFilePath);
                }

        
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in ACMDataController/ExportToExcelRelatedParty");
            }
            // If no rows are found, or anything fails, the download is an empty file that still
            // carries the xlsx name.
            return File(fileBytes, "application/vnd.ms-excel", @"ACMDataContent.xlsx");
        }

        [HttpPost]
        public ActionResult DeleteRelatedPartyContent(string keyVal)
        {
            try
            {
                // Uses the same JSON array format and the same empty-input handling as
                // SubmitDataFile.
                int[] SrNo = JsonConvert.DeserializeObject<int[]>(keyVal);
                if (SrNo != null && SrNo.Length != 0)
                {
                    bool result = ClsCommonMethods.DeleteRelatedPartyBySrNo(SrNo);
                    if (result)
                    {
                        return Json(new { success = true, responseText = "Records are deleted!" });
                    }
                    return Json(new { success = false, responseText = "Something went wrong while deleting records!" });
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in ACMDataController/DeleteRelatedPartyContent");
            }
            return Json(new { success = false, responseText = "Something went wrong, Please try again later!" });
        }

        [HttpGet]
        public ActionResult ShowRejectionReason(int srNo)
        {
            try
            {
                // A serial number of 0 is treated as no selection and gets the generic failure
                // reply.
                if (srNo != 0)
                {
                    var result = ClsCommonMethods.FetchRejectionReason(srNo);
                    // An empty reason still counts as success, but a placeholder text is shown in
                    // place of the reason.
                    if (result != "")
                    {
                        return Json(new { success = true, reason = result });
                    }
                    return Json(new { success = true, reason = "Reason is not listed!" });
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in ACMDataController/ShowRejectionReason");
            }
            return Json(new { success = false, responseText = "Something went wrong while fetching reason" });
        }
        [HttpGet]
        public ActionResult DownloadSampleInputFie()
        {
            byte[] fileBytes = Array.Empty<byte>();
            try
            {
                string dirpath = Config.Get("RepositoryPath") + Config.Get("TemplatePath");
                string filePath = Path.Combine(dirpath, "ACMInputFile.xlsx");
                // Reads the blank input template as it is stored; a missing file results in an
                // empty download under the template name.
                fileBytes = System.IO.File.ReadAllBytes(filePath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in ACMDataController/DownloadSampleInputFie");
            }
            return File(fileBytes, "application/vnd.ms-excel", @"ACMInputFile.xlsx");
        }

        [HttpGet]
        public ActionResult ExportToExcelValidation(DataTable Validation)
        {
            byte[] fileBytes = Array.Empty<byte>();
            try
            {
                // Writes the validation rows to the dated per-user ExcelErrors.xlsx path that
                // DownloadExcelError later reads and deletes. The two path-building steps must
                // stay identical.
                DataTable excelErrors = Validation;
                if (excelErrors.Rows.Count > 0)
                {
                    string dirpath = Config.Get("RepositoryPath") + Config.Get("InputPathAcm");
                    dirpath = Path.Combine(dirpath, HttpContext.Session.GetString("LoginId"), DateTime.Now.ToString("dd/MMM/yyyy"));
                    string excelPath = Path.Combine(dirpath, "ExcelErrors.xlsx");

                    ExcelPackage.LicenseContext = LicenseContext.NonCommercial;
                    using (ExcelPackage excelPackage = new ExcelPackage(new FileInfo(excelPath)))
                    {
                        ExcelWorksheet sheet = excelPackage.Workbook.Worksheets.Add("Sheet1");
                        // With true, column names become the header in row 1, so data rows start
                        // at row 2.
                        sheet.Cells["A1"].LoadFromDataTable(excelErrors, true);
                        for (int i = 0; i < excelErrors.Columns.Count; i++)
                        {
                            // EPPlus columns are 1-based, so DataTable column i is formatted as
                            // sheet column i + 1; only DateTime columns get the date-time format.
                            if (excelErrors.Columns[i].DataType == typeof(DateTime))
                            {
                                sheet.Column(i + 1).Style.Numberformat.Format = "dd-MMM-yyyy HH:mm:ss";
                            }
                        }
                        // Dimension covers the used range, from A1 to the last filled cell, so
                        // only those columns are auto-fitted.
                        sheet.Cells[sheet.Dimension.Address].AutoFitColumns();
                        excelPackage.Save();
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occurred in DashboardController/ExportToExcelValidation");
            }
            return File(fileBytes, "application/vnd.ms-excel", @"ValidationError.xlsx");
        }




        public IActionResult ACMApproval()
        {
            var data = new ClsInstanceLog();
            //featch the report type
            data.PropPubEnReport = new ClsReports().FunPubSelectAllActiveReports(2)
                  .Select(dar => new SelectListItem
                  {
                      Value = dar.PropPubIntId.ToString(),
                      Text = dar.PropPubStrName,
                  }).OrderBy(Frm => Frm.Text);
            ViewBag.ACMReportList = data.PropPubEnReport;
            return View();
        }

        [HttpGet]
        public ActionResult LoadACMDataReportsList(DateTime RptDate, int RptType)
        {
            try
            {
                // Rows are fetched by both reporting date and report type. The same query feeds
                // ExportToExcelReports, so the grid and the export show the same rows.
                DataTable data = ClsCommonMethods.FetchACMApprovalReportsByReportingDate(RptDate, RptType);
                DataTable objdt = data;
                if (objdt.Rows.Count > 0)
                {
                    List<object> list = ClsCommonMethods.DataTableToList(typeof(ACMApprovalData), objdt);
                    List<ACMApprovalData> redResult = list.Cast<ACMApprovalData>().ToList();
                    return Json(new { success = true, result = redResult });
                }
                return Json(new { success = false, responseText = "No reports found!" });
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occurred in ACMDataController/LoadACMReportsList");
            }
            return Json(new { success = false, responseText = "Something went wrong while fetching reports" });

        }
        [HttpGet]
        public ActionResult ExportToExcelReports(int RptType, DateTime RptDate)
        {
            byte[] fileBytes = Array.Empty<byte>();
            string Tempname = "";
            try
            {
                DataTable data = ClsCommonMethods.FetchACMApprovalReportsByReportingDate(RptDate, RptType);

                DataTable FinalOutputValue = data;
                // The report type chooses only the download file name: 1 gives Collated, 2
                // Considered and 3 NotConsidered. Any other value leaves the name as an empty
                // string.
                if (RptType == 1)
                {
                    Tempname = "Collated.xlsx";
                }
                if (RptType == 2)
                {
                    Tempname = "Considered.xlsx";
                }
                if (RptType == 3)
                {
                    Tempname = "NotConsidered.xlsx";
                }
                if (FinalOutputValue.Rows.Count > 0)
                {
                    List<object> list = ClsCommonMethods.DataTableToList(typeof(ACMApprovalData), FinalOutputValue);
                    List<ACMApprovalData> finalOutputValue = list.Cast<ACMApprovalData>().ToList();


                    string templatePath = Config.Get("RepositoryPath") + Config.Get("TemplatePath");
                    string inputFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xlsx");
                    // The same ACMDataContent template as the related-party export is used, copied
                    // to a temporary file with a GUID name.
                    System.IO.File.Copy(Path.Combine(templatePath, "ACMDataContent.xlsx"), inputFilePath);
                    var InputFilePath = new FileInfo(inputFilePath);

                    // Adds nine more fields to the sixteen from the related-party export, giving
                    // twenty-five columns from A onward.
                    var FinalOutputValue1 = finalOutputValue.Select(x => new {
                        x.SR_NO,
                        x.COMPANY_1_NAME,
                        x.ENTITY_CODE_1,
                        x.COMPANY_2_NAME,
                        x.ENTITY_CODE_2,
                        x.RELATIONSHIP_COMPANY1_SOLLERA,
                        x.RELATIONSHIP_COMPANY2_SOLLERA,
                        x.TURNOVER_COMPANY1,
                        x.TURNOVER_COMPANY2,
                        x.LOWER_TURNOVER_COMP_1,
                        x.NATURE_OF_TRANSACTION,
                        x.BASIS_OF_ALP,
                        x.CURRENCY,
                        x.PROJECTED_AMOUNT,
                        x.ESTIMATED_AMOUNT,
                        x.ASSET_LIABILITY_INCOME_EXPENSE,
                        x.PROJECTED_ACT_AMT_INR,
                        x.ESTIMATED_ACT_AMT_INR,
                        x.CURRENCY_RATE,
                        x.AGGREGATED_PROJECTED_AMOUNT,
                        x.AGGREGATED_ESTIMATED_AMOUNT,
                        x.TURNOVER_ENTITY_1,
                        x.TURNOVER_ENTITY_2,
                        x.THRESHOLD_SOLLERA_APPROVAL,
                        x.WHETH_SOLLERA_APROV_APPLICABLE}).ToList();

                    ExcelPackage.LicenseContext = LicenseContext.NonCommercial;
                    using (ExcelPackage objExcelpackage = new ExcelPackage(InputFilePath))
                    {
                        ExcelWorksheet objWorksheet = objExcelpackage.Workbook.Worksheets[0];
                        ExcelRange objExcelRange = objWorksheet.Cells["A8"];
                        // The row arithmetic matches the related-party export: data begins at row
                        // 8, and the border range ends at row count + 7, through column X.
                        int FinalOutputValueCount = FinalOutputValue1.Count() + 7;
                        string rangeString = "A8:X" + FinalOutputValueCount;
                        ExcelRange objrg2 = objWorksheet.Cells[rangeString];

                        objrg2.Style.Border.Top.Style = ExcelBorderStyle.Thin;
                        objrg2.Style.Border.Left.Style = ExcelBorderStyle.Thin;
                        objrg2.Style.Border.Right.Style = ExcelBorderStyle.Thin;
                        objrg2.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;

                        objExcelRange.LoadFromCollection(FinalOutputValue1, false);
                        objExcelpackage.Save();
                    }

                    fileBytes = System.IO.File.ReadAllBytes(inputFilePath);


                    using (ExcelPackage objExcelpackage = new ExcelPackage(InputFilePath))
                    {
                        ExcelWorksheet objWorksheet = objExcelpackage.Workbook.Worksheets[0];
                        int rowscount = FinalOutputValue1.Count() + 7;
                        objWorksheet.DeleteRow(8, rowscount);
                        objExcelpackage.Save();
                    }
                    System.IO.File.Delete(inputFilePath);
                }


            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occurred in ReportsController/ExportToExcelReports");
            }
            // The response is always sent under Tempname, so an empty result or a failed export
            // yields an empty file named after the report type.
            return File(fileBytes, "application/vnd.ms-excel", @Tempname);
        }
    }
}
