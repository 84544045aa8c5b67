/*
 * Serves an ACM exception report page: it fills the page's report and period dropdowns, turns a
 * chosen period into JSON date ranges, returns matching report rows as JSON, and exports rows for
 * one reporting date as an Excel file built from a template. The period values given to the view
 * are the same strings GetFrequencyOptions switches on. Both data actions fetch a DataTable
 * through ClsCommonMethods and map it to Models.ACMException objects with DataTableToList and
 * Cast. Each action builds its result from scratch, and the only field is the logger.
 */
using CommonClass;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace iDEAL_LODR.Controllers
{
    /// <summary>
    /// Every action runs through CustomAuthorizationFilter, which ServiceFilter resolves from the
    /// dependency injection container, so that filter must be registered there.
    /// </summary>
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class ACMExceptionController : Controller
    {
        /// <summary>
        /// Events from this logger carry this controller's type as their source context.
        /// </summary>
        private readonly Serilog.ILogger _logger = Serilog.Log.ForContext<ACMExceptionController>();
        /// <summary>
        /// Renders the page with two ViewBag lists: active reports of category 3 as ReportList and
        /// the four period choices as PeriodList.
        /// </summary>
        public IActionResult ACMException()
        {
            _logger.Information("In ACMException");
            WelmeTro.Models.ClsInstanceLog obj = new WelmeTro.Models.ClsInstanceLog();
            // Each report becomes a dropdown item with its id as Value and its name as Text, and
            // the items are sorted alphabetically by name.
            obj.PropPubEnReport = (from Frm in (from dar in new WelmeTro.Models.ClsReports().FunPubSelectAllActiveReports(3)
                                                select new SelectListItem
                                                {
                                                    Value = dar.PropPubIntId.ToString(),
                                                    Text = dar.PropPubStrName
                                                })
                                   orderby Frm.Text
                                   select Frm);
            ViewBag.ReportList = obj.PropPubEnReport;
            ViewBag.PeriodList = GetPeriodList();
            return View();
        }

        /// <summary>
        /// Values "1" to "4" must stay in step with the case labels in GetFrequencyOptions, because
        /// any other value there yields an empty option list.
        /// </summary>
        private List<SelectListItem> GetPeriodList()
        {
            return new List<SelectListItem>
            {
                new SelectListItem { Value = "1", Text = "Monthly" },
                new SelectListItem { Value = "2", Text = "Quarterly" },
                new SelectListItem { Value = "3", Text = "Half Yearly" },
                new SelectListItem { Value = "4", Text = "Yearly" }
            };
        }

        // Class for frequency options
        public class FrequencyOption
        {
            /// <summary>
            /// Value holds a month number or a period code (Q1, H1, FH1, CY and so on), depending
            /// on the period chosen. StartDate and EndDate are preformatted yyyy-MM-dd strings, so
            /// the JSON carries only the date part.
            /// </summary>
            public string Value { get; set; }
            public string Text { get; set; }
            public string StartDate { get; set; }
            public string EndDate { get; set; }
        }

        [HttpPost]
        public IActionResult GetFrequencyOptions(string periodId)
        {
            // Every range is built from the year of the server's local clock, so only the current
            // year (and, for financial ranges, the next March) can be offered.
            int currentYear = DateTime.Now.Year;
            List<FrequencyOption> options = new List<FrequencyOption>();

            // periodId is matched as a string, so a null or unrecognised value falls to the
            // default case.
            switch (periodId)
            {
                // Twelve options whose Value is the month number. Every end day is fixed except
                // February, which uses DaysInMonth and so ends on the 29th in a leap year and on
                // the 28th otherwise.
                case "1": // Monthly
                    options = new List<FrequencyOption>
                    {
                        new FrequencyOption {
                            Value = "1",
                            Text = "January",
                            StartDate = new DateTime(currentYear, 1, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 1, 31).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "2",
                            Text = "February",
                            StartDate = new DateTime(currentYear, 2, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 2, DateTime.DaysInMonth(currentYear, 2)).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "3",
                            Text = "March",
                            StartDate = new DateTime(currentYear, 3, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 3, 31).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "4",
                            Text = "April",
                            StartDate = new DateTime(currentYear, 4, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 4, 30).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "5",
                            Text = "May",
                            StartDate = new DateTime(currentYear, 5, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 5, 31).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "6",
                            Text = "June",
                            StartDate = new DateTime(currentYear, 6, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 6, 30).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "7",
                            Text = "July",
                            StartDate = new DateTime(currentYear, 7, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 7, 31).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "8",
                            Text = "August",
                            StartDate = new DateTime(currentYear, 8, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 8, 31).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "9",
                            Text = "September",
                            StartDate = new DateTime(currentYear, 9, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 9, 30).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "10",
                            Text = "October",
                            StartDate = new DateTime(currentYear, 10, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 10, 31).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "11",
                            Text = "November",
                            StartDate = new DateTime(currentYear, 11, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 11, 30).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "12",
                            Text = "December",
                            StartDate = new DateTime(currentYear, 12, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 12, 31).ToString("yyyy-MM-dd")
                        }
                    };
                    break;

                // Four calendar quarters coded Q1 to Q4, each running from the first day of its
                // first month to the last day of its third month.
                case "2": // Quarterly
                    options = new List<FrequencyOption>
                    {
                        new FrequencyOption {
                            Value = "Q1",
                            Text = "Quarter 1 (Jan-Mar)",
                            StartDate = new DateTime(currentYear, 1, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 3, 31).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "Q2",
                            Text = "Quarter 2 (Apr-Jun)",
                            StartDate = new DateTime(currentYear, 4, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 6, 30).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "Q3",
                            Text = "Quarter 3 (Jul-Sep)",
                            StartDate = new DateTime(currentYear, 7, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 9, 30).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "Q4",
                            Text = "Quarter 4 (Oct-Dec)",
                            StartDate = new DateTime(currentYear, 10, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 12, 31).ToString("yyyy-MM-dd")
                        }
                    };
                    break;

                // H1 and H2 split the calendar year. FH1 and FH2 split a financial year that
                // starts in April, so FH2 runs from October of this year to the end of March of
                // the next year.
                case "3": // Half Yearly
                    options = new List<FrequencyOption>
                    {
                        new FrequencyOption {
                            Value = "H1",
                            Text = "[CY] Half Yearly 1 (Jan-Jun)",
                            StartDate = new DateTime(currentYear, 1, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 6, 30).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "H2",
                            Text = "[CY] Half Yearly 2 (Jul-Dec)",
                            StartDate = new DateTime(currentYear, 7, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 12, 31).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "FH1",
                            Text = "[FY] Half Yearly 1 (Apr-Sep)",
                            StartDate =new DateTime(currentYear, 4, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 9, 30).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "FH2",
                            Text = "[FY] Half Yearly 2 (Oct-Mar)",
                            StartDate = new DateTime(currentYear, 10, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear + 1, 3, 31).ToString("yyyy-MM-dd")
                        }
                    };
                    break;

                // CY is the calendar year. FY starts on April 1 of this year and ends on March 31
                // of the next year, the same span as FH1 plus FH2.
                case "4": // Yearly
                    options = new List<FrequencyOption>
                    {
                        new FrequencyOption {
                            Value = "CY",
                            Text = "Calendar Year (Jan-Dec)",
                            StartDate = new DateTime(currentYear, 1, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear, 12, 31).ToString("yyyy-MM-dd")
                        },
                        new FrequencyOption {
                            Value = "FY",
                            Text = "Financial Year (Apr-Mar)",
                            StartDate = new DateTime(currentYear, 4, 1).ToString("yyyy-MM-dd"),
                            EndDate = new DateTime(currentYear + 1, 3, 31).ToString("yyyy-MM-dd")
                        }
                    };
                    break;

                default:
                    // An unknown period returns an empty JSON array rather than an error.
                    options = new List<FrequencyOption>();
                    break;
            }
            return Json(options);
        }

        /// <summary>
        /// Returns { success = true, ACMReportListData } when rows exist, and otherwise { success =
        /// false, message }. If a date fails to bind, its parameter keeps the default DateTime
        /// value.
        /// </summary>
        [HttpPost]
        public IActionResult LoadACMExReportsList(int RptType, DateTime StartDate, DateTime EndDate)
        {
            try
            {
                _logger.Information("In LoadACMExReportsList");
                DataTable ACMExReportList = ClsCommonMethods.FetchACMExReportsByDateRange(RptType, StartDate, EndDate);
                // An empty result and a thrown exception give different messages, so the client
                // can tell "no data" apart from a failure.
                if (ACMExReportList.Rows.Count > 0)
                {
                    // DataTableToList returns plain objects. Cast throws InvalidCastException if
                    // any item is not an ACMException, and the catch below turns that into the
                    // generic error response.
                    List<Object> objCheckList = ClsCommonMethods.DataTableToList(typeof(Models.ACMException), ACMExReportList);
                    List<Models.ACMException> ACMReportListData = objCheckList.Cast<Models.ACMException>().ToList();
                    return Json(new { success = true, ACMReportListData });
                }
                else
                {
                    return Json(new { success = false, message = "No reports found!" });
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error occurred in ACMExceptionController/LoadACMExReportsList");
                return Json(new { success = false, message = "Something went wrong while fetching reports" });
            }
        }

        /// <summary>
        /// Unlike LoadACMExReportsList, this export filters by one reporting date instead of a
        /// range. It is a GET, so the browser can download the result directly.
        /// </summary>
        [HttpGet]
        public ActionResult ExportToExcelACMExReports(int RptType, DateTime RptDate)
        {
            // Starts empty so that, when no rows are found or an early step throws, the response
            // is a zero-length file with the same name.
            byte[] byteArray = Array.Empty<byte>();

            string filename = "";
            filename = "Acm Exception Reporting.xlsx";
            try
            {
                DataTable ACMExReportList = ClsCommonMethods.FetchACMExReportsByReportingDate(RptType, RptDate);
                if (ACMExReportList.Rows.Count > 0)
                {
                    List<Object> objCheckList = ClsCommonMethods.DataTableToList(typeof(Models.ACMException), ACMExReportList);
                    List<Models.ACMException> achmListData = objCheckList.Cast<Models.ACMException>().ToList();
                    // The two config values are joined by plain concatenation, so TemplatePath
                    // must carry any separator the path needs.
                    string enContFolder = Config.Get("RepositoryPath") + Config.Get("TemplatePath");
                    string template_file = Path.Combine(enContFolder, "AcmExceptionReporting.xlsx");
                    // The template is copied to a uniquely named temp file, so the template itself
                    // is never written to and concurrent exports cannot clash. File.Copy throws if
                    // the template is missing, and the catch handles that.
                    string in_file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
                    System.IO.File.Copy(template_file, in_file);

                    FileInfo existingFile = new FileInfo(in_file);
                    // Property order here sets the column order. SNo plus 27 fields make 28
                    // columns, A through AB, which matches the bordered range below. SNo is
                    // 1-based, taken from the item's position in the list.
                    var excelData = achmListData.Select((x, index) => new
                    {
                        SNo = index + 1,
                        ENTITY_CODE_1 = x.ENTITY_CODE_1,
                        ENTITY_NAME = x.ENTITY_NAME,
                        PARTY_PAN = x.PARTY_PAN,
                        ENTITY_CODE_2 = x.ENTITY_CODE_2,
                        COUNTERPARTY_NAME = x.COUNTERPARTY_NAME,
                        COUNTERPARTY_PAN = x.COUNTERPARTY_PAN,
                        RELATION_COUNTER_PARTY = x.RELATION_COUNTER_PARTY,
                        TYPE_OF_RELATED_PARTY_TRANS = x.TYPE_OF_RELATED_PARTY_TRANS,
                        DETAIL_OF_RELATED_PARTY_TRANS = x.DETAIL_OF_RELATED_PARTY_TRANS,
                        RPT_VAL_APPR_AUD_COMM = x.RPT_VAL_APPR_AUD_COMM,
                        REMARKS_APPR_AUD_COMMITY = x.REMARKS_APPR_AUD_COMMITY,
                        VALUE_TRANS_DUR_REP_PERIOD = x.VALUE_TRANS_DUR_REP_PERIOD,
                        COMPANY1_RELA_WITH_SOLLERA = x.COMPANY1_RELA_WITH_SOLLERA,
                        COMPANY2_RELA_WITH_SOLLERA = x.COMPANY2_RELA_WITH_SOLLERA,
                        SEGMENT_COMPANY1 = x.SEGMENT_COMPANY1,
                        NATURE_TRANSACTION = x.NATURE_TRANSACTION,
                        BRIEF_PARTICULAR_TRANS = x.BRIEF_PARTICULAR_TRANS,
                        BASICS_ALP = x.BASICS_ALP,
                        METHOD_USED_FOR_ALP = x.METHOD_USED_FOR_ALP,
                        APPROVAL_ACM_2 = x.APPROVAL_ACM_2,
                        SOLLERA_ACM_APPROVAL = x.SOLLERA_ACM_APPROVAL,
                        REIMBURSEMENT = x.REIMBURSEMENT,
                        ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME = x.ASSETS_OR_LIABILITIES_OR_ASSET_OR_INCOME,
                        AGGREG_VALUE_TRAN_TWO_ENT = x.AGGREG_VALUE_TRAN_TWO_ENT,
                        THRESHOLD_SEEK_SOLLERA_APPR = x.THRESHOLD_SEEK_SOLLERA_APPR,
                        APPROVAL_OBTAINED_SOLLERA = x.APPROVAL_OBTAINED_SOLLERA,
                        ALERT_COLUMN = x.ALERT_COLUMN
                    });

                    // EPPlus needs a license context before the first ExcelPackage is created.
                    ExcelPackage.LicenseContext = LicenseContext.Commercial;

                    using (ExcelPackage xlPackage = new ExcelPackage(existingFile))
                    {
                        ExcelWorksheet worksheet = xlPackage.Workbook.Worksheets[0];
                        // Template rows 1 to 3 are left untouched and data starts at row 4, so the
                        // last row is count + 3. For example, 10 records are bordered over
                        // A4:AB13.
                        int totalRows = excelData.Count() + 3;
                        string modifiedCell = "A4:AB" + totalRows + "";
                        ExcelRange cell = worksheet.Cells["A4"];
                        var dataCells = worksheet.Cells[modifiedCell];
                        dataCells.Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                        dataCells.Style.Border.Left.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                        dataCells.Style.Border.Right.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                        dataCells.Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                        // With headers turned off, the first record goes into row 4 and each
                        // further record goes into the next row down.
                        cell.LoadFromCollection(excelData, false);

                        xlPackage.Save();
                    }
                    // The bytes are read only after the first package has been saved and disposed,
                    // so they contain the loaded rows.
                    byteArray = System.IO.File.ReadAllBytes(in_file);
                    //Logic to clear the template rows after successfull export
                    using (ExcelPackage xlPackage = new ExcelPackage(existingFile))
                    {
                        // DeleteRow takes a start row and a row count, so this removes count + 3
                        // rows starting at row 4 of the temp copy.
                        ExcelWorksheet worksheet = xlPackage.Workbook.Worksheets[0];
                        int totalRows = excelData.Count() + 3;
                        worksheet.DeleteRow(4, totalRows);
                        xlPackage.Save();
                    }
                    System.IO.File.Delete(in_file);
                }
            }
            catch (Exception ex)
            {
                // After logging, the response is still returned. byteArray is empty if the failure
                // came before ReadAllBytes, but it holds the full workbook if the failure came
                // after it, for example during the row clearing or the delete.
                _logger.Error(ex, "Error occured in ACMController/ExportToExcelACMReports");
            }
            // Passing a file name makes the result a download attachment called "Acm Exception
            // Reporting.xlsx".
            return File(byteArray, "application/vnd.ms-excel", filename);
        }
    }
}
