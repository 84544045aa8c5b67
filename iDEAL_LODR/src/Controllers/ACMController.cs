/*
 * Serves an authorised reporting screen that lists and exports two kinds of ACM report data.
 * Reports fills the page's report and period dropdowns; the page then posts a period choice and a
 * year to GetFrequencyOptions to get concrete date ranges, and posts a report type and date range
 * to LoadACMReportsList to get rows as JSON. ExportToExcelACMReports fetches rows for the same
 * inputs through a separate query, writes them into a copy of an Excel template from the
 * configured repository, and returns the filled workbook. Report type 1 maps rows to RelatedParty
 * and every other value maps them to AcmReportFinal, in both the list and export paths.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using OfficeOpenXml;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using CommonClass;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using WelmeTro.Models;
using iDEAL_LODR.Models;


namespace iDEAL_LODR.Controllers
{
    /// <summary>
    /// Every action runs behind CustomAuthorizationFilter, which ServiceFilter resolves from
    /// dependency injection, so the filter must be registered as a service or requests fail before
    /// any action runs.
    /// </summary>
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class ACMController : Controller
    {
        #region Controller
        /// <summary>
        /// Logger tagged with this controller as its source context; the list and export actions
        /// use it to record failures they swallow.
        /// </summary>
        private readonly Serilog.ILogger _logger = Serilog.Log.ForContext<ACMController>();

        //get Reports
        public IActionResult Reports()
        {
            // Builds the report dropdown from the active reports returned for argument 2,
            // projecting each to an id/name pair sorted by name, then hands both dropdowns to the
            // view under the ViewBag keys ReportList and PeriodList.
            ClsInstanceLog objBizPub = new ClsInstanceLog();
            ClsReports objReports = new ClsReports();
            objBizPub.PropPubEnReport = objReports.FunPubSelectAllActiveReports(2)
                   .Select(dar => new SelectListItem { Value = dar.PropPubIntId.ToString(), Text = dar.PropPubStrName })
                   .OrderBy(Frm => Frm.Text);
            ViewBag.ReportList = objBizPub.PropPubEnReport;
            ViewBag.PeriodList = GetPeriodList();
            return View();
        }

        /// <summary>
        /// The values 1 to 4 are the keys GetFrequencyOptions switches on, so renumbering an entry
        /// here must be matched there, or that choice yields an empty list.
        /// </summary>
        private List<SelectListItem> GetPeriodList()
        {
            var defaultItem = new List<SelectListItem>
    {
        new SelectListItem { Value = "1", Text = "Monthly" },
        new SelectListItem { Value = "2", Text = "Quarterly" },
        new SelectListItem { Value = "3", Text = "Half Yearly" },
        new SelectListItem { Value = "4", Text = "Yearly" }
    };
            return defaultItem;
        }

        /// <summary>
        /// Shape of each JSON entry from GetFrequencyOptions; dates are yyyy-MM-dd strings with no
        /// time part, and EndDate is the inclusive last day of the range.
        /// </summary>
        public class FrequencyOption
        {
            public string Value { get; set; }
            public string Text { get; set; }
            public string StartDate { get; set; }
            public string EndDate { get; set; }
        }

        /// <summary>
        /// Turns a period id from GetPeriodList and a year into selectable sub-periods with first
        /// and last days. A year outside 1 to 9999 makes the DateTime constructor throw
        /// ArgumentOutOfRangeException, which this action doesn't catch; for 9999 the
        /// financial-year entries also throw because they use year + 1.
        /// </summary>
        [HttpPost]
        public IActionResult GetFrequencyOptions(string periodId, int year)
        {
            int currentYear = year;
            var options = new List<FrequencyOption>();

            switch (periodId)
            {
                // Only February's last day is computed: DaysInMonth gives 29 in a leap year, so
                // 2024 yields 2024-02-01 to 2024-02-29 and 2023 yields 2023-02-28; the other
                // months use fixed day counts.
                case "1": // Monthly
                    options = new List<FrequencyOption>
            {
                new FrequencyOption { Value = "1", Text = "January", StartDate = new DateTime(currentYear, 1, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 1, 31).ToString("yyyy-MM-dd") },
                new FrequencyOption { Value = "2", Text = "February", StartDate = new DateTime(currentYear, 2, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 2, DateTime.DaysInMonth(currentYear, 2)).ToString("yyyy-MM-dd") },
                new FrequencyOption { Value = "3", Text = "March", StartDate = new DateTime(currentYear, 3, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 3, 31).ToString("yyyy-MM-dd") },
                new FrequencyOption { Value = "4", Text = "April", StartDate = new DateTime(currentYear, 4, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 4, 30).ToString("yyyy-MM-dd") },
                new FrequencyOption { Value = "5", Text = "May", StartDate = new DateTime(currentYear, 5, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 5, 31).ToString("yyyy-MM-dd") },
                new FrequencyOption { Value = "6", Text = "June", StartDate = new DateTime(currentYear, 6, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 6, 30).ToString("yyyy-MM-dd") },
                new FrequencyOption { Value = "7", Text = "July", StartDate = new DateTime(currentYear, 7, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 7, 31).ToString("yyyy-MM-dd") },
                new FrequencyOption { Value = "8", Text = "August", StartDate = new DateTime(currentYear, 8, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 8, 31).ToString("yyyy-MM-dd") },
                new FrequencyOption { Value = "9", Text = "September", StartDate = new DateTime(currentYear, 9, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 9, 30).ToString("yyyy-MM-dd") },
                new FrequencyOption { Value = "10", Text = "October", StartDate = new DateTime(currentYear, 10, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 10, 31).ToString("yyyy-MM-dd") },
                new FrequencyOption { Value = "11", Text = "November", StartDate = new DateTime(currentYear, 11, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 11, 30).ToString("yyyy-MM-dd") },
                new FrequencyOption { Value = "12", Text = "December", StartDate = new DateTime(currentYear, 12, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 12, 31).ToString("yyyy-MM-dd") }
            };
                    break;

                // Calendar quarters only; their values Q1 to Q4 are not numeric, unlike the month
                // values.
                case "2": // Quarterly
                    options = new List<FrequencyOption>
            {
                new FrequencyOption { Value = "Q1", Text = "Quarter 1 (Jan-Mar)", StartDate = new DateTime(currentYear, 1, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 3, 31).ToString("yyyy-MM-dd") },
                new FrequencyOption { Value = "Q2", Text = "Quarter 2 (Apr-Jun)", StartDate = new DateTime(currentYear, 4, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 6, 30).ToString("yyyy-MM-dd") },
                new FrequencyOption { Value = "Q3", Text = "Quarter 3 (Jul-Sep)", StartDate = new DateTime(currentYear, 7, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 9, 30).ToString("yyyy-MM-dd") },
                new FrequencyOption { Value = "Q4", Text = "Quarter 4 (Oct-Dec)", StartDate = new DateTime(currentYear, 10, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 12, 31).ToString("yyyy-MM-dd") }
            };
                    break;

                // Offers both calendar halves (H1, H2) and financial halves (FH1, FH2) of one
                // year. FH2 crosses into the next year: for 2024 it runs 2024-10-01 to 2025-03-31,
                // so the year names the year the financial half starts in.
                case "3": // Half Yearly
                    options = new List<FrequencyOption>
            {
                 new FrequencyOption { Value = "H1", Text = "[CY] Half Yearly 1 (Jan-Jun)", StartDate = new DateTime(currentYear, 1, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 6, 30).ToString("yyyy-MM-dd") },
                 new FrequencyOption { Value = "H2", Text = "[CY] Half Yearly 2 (Jul-Dec)", StartDate = new DateTime(currentYear, 7, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 12, 31).ToString("yyyy-MM-dd") },
                new FrequencyOption { Value = "FH1", Text = "[FY] Half Yearly 1 (Apr-Sep)", StartDate = new DateTime(currentYear, 4, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 9, 30).ToString("yyyy-MM-dd") },
                new FrequencyOption { Value = "FH2", Text = "[FY] Half Yearly 2 (Oct-Mar)", StartDate = new DateTime(currentYear, 10, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear+1, 3, 31).ToString("yyyy-MM-dd") }
            };
                    break;

                // FY also runs from April of the given year to March of the next, e.g. 2024 gives
                // 2024-04-01 to 2025-03-31, while CY stays inside the given year.
                case "4": // Yearly
                    options = new List<FrequencyOption>
            {
                new FrequencyOption { Value = "CY", Text = "Calendar Year (Jan-Dec)", StartDate = new DateTime(currentYear, 1, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear, 12, 31).ToString("yyyy-MM-dd") },
                 new FrequencyOption { Value = "FY", Text = "Financial Year (Apr-Mar)", StartDate = new DateTime(currentYear, 4, 1).ToString("yyyy-MM-dd"), EndDate = new DateTime(currentYear + 1, 3, 31).ToString("yyyy-MM-dd") }
            };
                    break;

                // Any other id, null included, gives an empty list, which serialises as an empty
                // JSON array rather than an error.
                default:
                    options = new List<FrequencyOption>();
                    break;
            }

            return Json(options);
        }


        /// <summary>
        /// Returns rows for a report type and date range as JSON with a status flag the page
        /// checks: true with data when rows exist, false with a message when none exist or anything
        /// throws. Errors are logged and not rethrown, so a failure reaches the client as a status
        /// false body.
        /// </summary>
        [HttpPost]
        public IActionResult LoadACMReportsList(int RptType, DateTime StartDate, DateTime EndDate)
        {
            try
            {
                // Uses the date-range query, while the export action calls
                // FetchACMReportsByReportingDate with the same arguments, so a change to one query
                // does not carry over to the other.
                DataTable dt = ClsCommonMethods.FetchACMReportsByDateRange(RptType, StartDate, EndDate);

                if (dt.Rows.Count > 0)
                {
                    var RptData = RptType == 1 ? (List<object>)ClsCommonMethods.DataTableToList(typeof(iDEAL_LODR.Models.RelatedParty), dt)
                    : (List<object>)ClsCommonMethods.DataTableToList(typeof(iDEAL_LODR.Models.AcmReportFinal), dt);
                    // The type test repeats so each branch casts the objects back to the concrete
                    // model, letting the JSON serialiser emit that model's properties.
                    if (RptType == 1)
                    {
                        List<iDEAL_LODR.Models.RelatedParty> result = RptData.Cast<iDEAL_LODR.Models.RelatedParty>().ToList(); ;
                        return Json(new { status = true, data = result });
                    }
                    else
                    {
                        List<iDEAL_LODR.Models.AcmReportFinal> result = RptData.Cast<iDEAL_LODR.Models.AcmReportFinal>().ToList();
                        return Json(new { status = true, data = result });
                    }
                }
                else
                {
                    // An empty result is not logged as an error; it only sets status false with a
                    // message.
                    return Json(new { status = false, message = "No reports found!" });
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error occurred in ACMController/LoadACMReportsList");
                return Json(new { status = false, message = "Something went wrong while fetching reports" });
            }
        }

        /// <summary>
        /// Exports the same report types as an .xlsx download. The template is copied to a uniquely
        /// named temp file so the shared template is not changed, rows are written from row 8 below
        /// the template's headings, the bytes are read, and the temp copy is deleted.
        /// </summary>
        [HttpGet]
        public ActionResult ExportToExcelACMReports(DateTime StartDate, DateTime EndDate,int RptType)
        {

            // Starting empty gives the final File call a value on every path, including no rows
            // and exceptions.
            byte[] exceldata = Array.Empty<byte>();
            string FileName = "";
            try
            {
                _logger.Information("In ExportToExcelACMExReports");

                DataTable dt = ClsCommonMethods.FetchACMReportsByReportingDate(RptType, StartDate, EndDate);
                if (dt.Rows.Count > 0)
                {
                    var RptData = RptType == 1 ? (List<object>)ClsCommonMethods.DataTableToList(typeof(iDEAL_LODR.Models.RelatedParty), dt)
                    : (List<object>)ClsCommonMethods.DataTableToList(typeof(iDEAL_LODR.Models.AcmReportFinal), dt);

                    // The two config values are joined by plain concatenation, not Path.Combine,
                    // so the stored values themselves must supply the separator between them.
                    string RepositoryPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("TemplatePath");
                    string templateRltdPrtyPath = Path.Combine(RepositoryPath, "ACMReports.xlsx");
                    string templatePath = Path.Combine(RepositoryPath, "ACMFinalReports.xlsx");
                    string excelfilePath = RptType == 1 ? templateRltdPrtyPath : templatePath;
                    // The name carries a local-time stamp in the same order as its format, day
                    // first, then month, year, hour, minute and second, with ACMReports_ as the
                    // prefix for type 1 and ACMFinalReports_ for others, matching the template
                    // choice above.
                    FileName = RptType != 1 ? $"ACMFinalReports_{DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss")}.xlsx" : $"ACMReports_{DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss")}.xlsx";
                    // A GUID name keeps parallel requests off the same temp file; File.Copy throws
                    // if the template is missing, and the catch logs that.
                    string template = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xlsx");
                    System.IO.File.Copy(excelfilePath, template);
                    var excelFile = new FileInfo(template);
                    // EPPlus needs a licence context before a package is opened; this static
                    // setting applies process-wide.
                    ExcelPackage.LicenseContext = LicenseContext.Commercial;
                    if (RptType == 1)
                    {
                        // The anonymous type's property order fixes the column order, 16 columns
                        // from A to P; Sr_No is 1-based from the position in the list, so the
                        // query's row order becomes the numbering.
                        var tabledata = ((System.Collections.IEnumerable)RptData).Cast<iDEAL_LODR.Models.RelatedParty>()
                           .Select((x, index) => new
                           {
                               Sr_No = index + 1,
                               x.PARTY_ENTITY_CODE,
                               x.NAME_OF_PARTY,
                               x.COUNTERPARTY_ENTITY_CODE,
                               x.NAME_OF_COUNTERPARTY,
                               x.RELATION_OF_COUNTERPARTY,
                               x.VALUE_OF_RELATED_PARTY_TRANSACTION,
                               x.REMARKS_ON_APPROVAL_BY_AUDIT_COMMITTE,
                               x.VALUE_OF_TRANSACTION,
                               x.NATURE_OF_TRANSACTION,
                               x.BASIC_OF_ALP,
                               x.RIL_ACM_APPROVAL,
                               x.REIMBURSEMENT,
                               x.ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME,
                               x.YTD,
                               x.H1
                           }).ToList();
                        using (ExcelPackage package = new ExcelPackage(excelFile))
                        {
                            ExcelWorksheet worksheet = package.Workbook.Worksheets[0];
                            if (worksheet != null)
                            {
                                // Rows 1 to 7 belong to the template, so data starts at A8. With 3
                                // records rowsCount is 10 and the borders cover A8:P10, exactly
                                // the loaded block.
                                ExcelRange onlyFilledCells = worksheet.Cells[$"A8"];
                                int rowsCount = tabledata.Count() + 7;
                                string onlyFilledRangeAddress = $"A8:P{rowsCount.ToString()}";
                                ExcelRange fullDataRange = worksheet.Cells[onlyFilledRangeAddress];
                                fullDataRange.Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                                fullDataRange.Style.Border.Left.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                                fullDataRange.Style.Border.Right.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                                fullDataRange.Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                                // The false argument suppresses a header row, so the template's
                                // own headings stay and the first record lands on row 8.
                                onlyFilledCells.LoadFromCollection(tabledata, false);
                                package.Save();
                            }
                        }
                        // The workbook is read back from disk only after the save above has
                        // written the filled rows into this export's copy of the template, so these bytes
                        // hold the data. Moving this read before the first using block would
                        // return the empty template.
                        exceldata = System.IO.File.ReadAllBytes(template);
                        // The copy on disk is reopened and the data rows are deleted
                        // again. The bytes already
                        // read above are not affected by this change.
                        using (ExcelPackage readworksheet = new ExcelPackage(excelFile))
                        {
                            ExcelWorksheet worksheet = readworksheet.Workbook.Worksheets[0];
                            if (worksheet != null)
                            {
                                int rows = tabledata.Count() + 7;
                                // Deletion starts at row 8 and removes records plus 7 rows, e.g.
                                // 10 rows for 3 records.
                                worksheet.DeleteRow(8, rows);
                                readworksheet.Save();
                            }
                        }

                    }
                    else
                    {

                        // Here the serial number comes from each record's SR_NO rather than its
                        // list position; the 22 properties fill columns A to V.
                        var tabledata = ((System.Collections.IEnumerable)RptData).Cast<iDEAL_LODR.Models.AcmReportFinal>()
                      .Select((x, index) => new
                      {
                          x.SR_NO,
                          x.FIRST_PARTY,
                          x.FIRST_PARTY_CODE,
                          x.SECOND_PARTY,
                          x.SECOND_PARTY_CODE,
                          x.RELATIONSHIP,
                          x.NATURE_OF_TRANS,
                          x.ASSET_LIABILITY_INCM_EXPNS,
                          x.BASIS_ARMS_LENGTH_PRICE,
                          x.APPROVAL_TYPE,
                          x.LATEST_APPROVAL_DATE,
                          x.TOTAL_APPR_AMT,
                          x.ACTULS_BOOKS_OF_COMP1,
                          x.ACTULS_APR_TO_JUN_Q1,
                          x.ACTULS_IN_JUL_SEP_Q2,
                          x.ACTULS_APR_SEP_YTD_Q2_H1,
                          x.ACTULS_IN_OCT_DEC_Q3,
                          x.ACTULS_APR_DEC_YTD_Q3,
                          x.ACTULS_JAN_MAR_Q4,
                          x.ACTULS_OCT_MAR_H2,
                          x.ACTULS_IN_APR_MAR_FY,
                          x.YTD
                      }).ToList();

                        using (ExcelPackage package = new ExcelPackage(excelFile))
                        {
                            ExcelWorksheet worksheet = package.Workbook.Worksheets[0];
                            if (worksheet != null)
                            {
                                ExcelRange onlyFilledCells = worksheet.Cells[$"A8"];
                                int rowsCount = tabledata.Count() + 7;
                                // V matches those 22 columns; adding or removing a property means
                                // changing this letter and the template together.
                                string onlyFilledRangeAddress = $"A8:V{rowsCount.ToString()}";
                                ExcelRange fullDataRange = worksheet.Cells[onlyFilledRangeAddress];
                                fullDataRange.Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                                fullDataRange.Style.Border.Left.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                                fullDataRange.Style.Border.Right.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                                fullDataRange.Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                                onlyFilledCells.LoadFromCollection(tabledata, false);
                                package.Save();
                            }
                        }
                        // As in the other branch, reading after the save and before the cleanup is
                        // what yields the filled workbook.
                        exceldata = System.IO.File.ReadAllBytes(template);
                        using (ExcelPackage readworksheet = new ExcelPackage(excelFile))
                        {
                            ExcelWorksheet worksheet = readworksheet.Workbook.Worksheets[0];
                            if (worksheet != null)
                            {
                                int rows = tabledata.Count() + 7;
                                worksheet.DeleteRow(8, rows);
                                readworksheet.Save();
                            }
                        }
                    }
                    // Reached only when rows were found and nothing threw; on any other path the
                    // temp copy stays on disk.
                    System.IO.File.Delete(template);
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged and nothing is rethrown, so the caller gets the bytes
                // and name as they stood when the failure occurred.
                _logger.Error(ex.Message, "Error occured in ACMController/ExportToExcelACMReports");
            }
            // Sends the collected bytes under the computed download name; when no rows were found
            // both are still empty.
            return File(exceldata, "application/vnd.ms-excel", FileName);
        }
    }
}
#endregion
