/*
 * Serves the subsidiary master screen and its AJAX endpoints. Home fills ViewBag with dropdown
 * data built from enum lists and from the related parties of the session's "Role". The POST
 * actions read or write subsidiary rows through stored-procedure helpers in ClsCommonMethods and
 * reply with JSON carrying status and error fields. ExportToExcelSubsidiaryData turns the same
 * lookup into an EPPlus workbook. Every action catches exceptions, logs them through the shared
 * Serilog logger, and falls back to a generic failure result, while the session keys "Role" and
 * "SubType" decide whose related parties are listed.
 */
using CommonClass;
using EnumsNET;
using iDEAL_LODR.Helper;
using iDEAL_LODR.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using OfficeOpenXml;
using System.Data;
using static iDEAL_LODR.Helper.iDEALEnums;

namespace iDEAL_LODR.Controllers
{
    /// <summary>
    /// The authorization filter is resolved from dependency injection and runs before every action
    /// in this controller.
    /// </summary>
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class SubsidiaryController : Controller
    {
        public IActionResult Home()
        {
            try
            {
                // The session "Role" value serves as the company identifier here, both for the
                // related-party lookup and for the head-office comparison.
                string company = HttpContext.Session.GetString("Role");
                ViewBag.IsSAMLAuthentication = Convert.ToBoolean(Config.Get("IsSAMLAuthentication"));
                // True only when the config flag is on and the role equals the configured HOId; a
                // missing role yields null from the ?. call, which ?? turns into false.
                ViewBag.isActiveStepDownSubsidiaries = Convert.ToBoolean(Config.Get("isActiveStepDownSubsidiaries")) && (company?.Equals(Config.Get("HOId")) ?? false);
                string? SubType = HttpContext.Session.GetString("SubType");
                var entityList = new SubsidiaryModel().getAllRelatedParty(company);
                var relatedPartyList = entityList.Select(x => new SelectListItem
                {
                    Value = Convert.ToString(x.EntityCode),
                    Text = x.EntityName
                }).ToList();
                // IsParent is true when the company has at least one related party.
                ViewBag.IsParent = relatedPartyList.Any();
                ViewBag.EntityTypeEnum = new SelectList(EntityTypeEnumVal, "Id", "Name");
                ViewBag.AccountingYearEndEnum = new SelectList(AccountingYearEndEnumVal, "Id", "Name");
                ViewBag.SegmentEnum = new SelectList(SegmentEnumVal, "Id", "Name");
                ViewBag.ListedEntityEnum = new SelectList(ListedEntityEnumVal, "Id", "Name");
                ViewBag.SubsidiaryList = new SelectList(relatedPartyList, "Value", "Text");
                // EntityCode comes from the session "SubType", not from the "Role" used for the
                // lookup above.
                ViewBag.EntityCode = SubType;
            }
            catch (Exception ex)
            {
                // The view is still returned after an error, with only the ViewBag entries set
                // before the failure.
                _logger.Error(ex.Message, "Error occured in SubsidiaryController/Home");
            }

            return View();
        }

        /// <summary>
        /// These field initializers run for each controller instance; each list holds objects with
        /// Id set to the enum's numeric value and Name set to its Description text via EnumsNET,
        /// matching the "Id"/"Name" keys that Home passes to SelectList.
        /// </summary>
        private System.Collections.IEnumerable EntityTypeEnumVal = Enum.GetValues(typeof(EntityType)).Cast<EntityType>().Select(v => new
        {
            Id = (int)v,
            Name = v.AsString(EnumFormat.Description)
        }).ToList();

        private System.Collections.IEnumerable AccountingYearEndEnumVal = Enum.GetValues(typeof(AccountingYearEnd)).Cast<AccountingYearEnd>().Select(v => new
        {
            Id = (int)v,
            Name = v.AsString(EnumFormat.Description)
        }).ToList();

        private System.Collections.IEnumerable SegmentEnumVal = Enum.GetValues(typeof(Segment)).Cast<Segment>().Select(v => new
        {
            Id = (int)v,
            Name = v.AsString(EnumFormat.Description)
        }).ToList();

        /// <summary>
        /// The ListedEntityEnum dropdown is built from the FixDepAddInt enum.
        /// </summary>
        private System.Collections.IEnumerable ListedEntityEnumVal = Enum.GetValues(typeof(FixDepAddInt)).Cast<FixDepAddInt>().Select(v => new
        {
            Id = (int)v,
            Name = v.AsString(EnumFormat.Description)
        }).ToList();

        [HttpPost]
        public async Task<ActionResult> LoadSubsidiaryDetails(string entityCode)
        {
            try
            {
                // An empty code skips the lookup and reaches the generic failure response at the
                // end.
                if (entityCode != "")
                {
                    var dt = CommonClass.ClsCommonMethods.FetchSubsidiaryUsingEntityCode("SP_SELECT_SUBSIDARY_MASTER_FILTER", entityCode);
                    if (dt.Rows.Count > 0)
                    {
                        // Rows are mapped onto SubsidiaryModel by DataTableToList and then cast;
                        // only the first mapped record is sent back as SubMaster.
                        List<object> subList = CommonClass.ClsCommonMethods.DataTableToList(typeof(iDEAL_LODR.Models.SubsidiaryModel), dt);
                        List<SubsidiaryModel> subBList = subList.Cast<iDEAL_LODR.Models.SubsidiaryModel>().ToList();

                        return Json(new { status = true, error = "", SubMaster = subBList.FirstOrDefault() });
                    }
                    else
                    {
                        return Json(new { status = false, error = "No content is available for this subsidiary" });
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in SubsidiaryController/LoadSubsidiaryDetails");
            }

            // Reached when the code is empty or an exception was logged.
            return Json(new { status = false, error = "Something went wrong while fetching records" });
        }

        [HttpPost]
        public async Task<ActionResult> AddUpdateSubsidiary(string SubsidiaryModel)
        {
            try
            {
                // The form arrives as a JSON array of strings; the element at index 1 is the
                // entity code that decides between update and insert, and the whole array is
                // handed to the stored-procedure helper.
                string[] subsidiaryData = Newtonsoft.Json.JsonConvert.DeserializeObject<string[]>(SubsidiaryModel);
                string SubType = HttpContext.Session.GetString("SubType");
                IEnumerable<SelectListItem> relatedPartyList;
                // An empty entity code performs no write and falls through to the generic failure
                // response.
                if (subsidiaryData[1] != "")
                {
                    var ifEntity = CommonClass.ClsCommonMethods.FetchSubsidiaryUsingEntityCode("SP_SELECT_SUBSIDARY_MASTER_FILTER", subsidiaryData[1]);
                    // An existing row for the code means update; no row means insert.
                    if (ifEntity.Rows.Count > 0)
                    {
                        var result = CommonClass.ClsCommonMethods.UpdateSubsidiaryDetails("SP_UPDATE_SUBSIDARY_MASTER", subsidiaryData);
                        if (result)
                        {
                            // The refreshed related-party list is keyed by the session "SubType",
                            // unlike Home, which uses "Role"; it is returned as a SelectList in
                            // data so the client can rebuild its dropdown, with entity echoing the
                            // saved code.
                            var entityList = new iDEAL_LODR.Models.SubsidiaryModel().getAllRelatedParty(SubType);
                            relatedPartyList = entityList.Select(x => new SelectListItem
                            {
                                Value = Convert.ToString(x.EntityCode),
                                Text = x.EntityName
                            });
                            return Json(new
                            {
                                status = true,
                                error = "Subsidiary details updated sucessfully",
                                entity = subsidiaryData[1],
                                data = new SelectList(relatedPartyList, "Value", "Text")
                            });
                        }
                        else
                        {
                            return Json(new { status = false, error = "Something went wrong while updating subsidiary details" });
                        }
                    }
                    else
                    {
                        // Insert path, taken when the filter procedure found no row for the code.
                        var result = CommonClass.ClsCommonMethods.AddSubsidiaryDetails("SP_INSERT_SUBSIDARY_MASTER", subsidiaryData);
                        if (result)
                        {
                            var entityList = new iDEAL_LODR.Models.SubsidiaryModel().getAllRelatedParty(SubType);
                            relatedPartyList = entityList.Select(x => new SelectListItem
                            {
                                Value = Convert.ToString(x.EntityCode),
                                Text = x.EntityName
                            });
                            return Json(new
                            {
                                status = true,
                                error = "Subsidiary details added sucessfully",
                                entity = subsidiaryData[1],
                                data = new SelectList(relatedPartyList, "Value", "Text")
                            });
                        }
                        else
                        {
                            return Json(new { status = false, error = "Something went wrong while adding subsidiary details" });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in SubsidiaryController/AddUpdateSubsidiary");
            }

            // Returned for an empty entity code or after a logged exception.
            return Json(new { status = false, error = "Something went wrong, Please try again later!" });
        }

        [HttpPost]
        public ActionResult CheckSubsidiaryDetails(string entityCode)
        {
            try
            {
                if (entityCode != "")
                {
                    // Uses FetchSubsidiaryDetailsByCode rather than the filter procedure; status
                    // true only means at least one row exists.
                    var dt = CommonClass.ClsCommonMethods.FetchSubsidiaryDetailsByCode(entityCode);
                    if (dt.Rows.Count > 0)
                    {
                        return Json(new { status = true });
                    }
                    else
                    {
                        return Json(new { status = false, error = "No details are available!" });
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in SubsidiaryController/CheckSubsidiaryDetails");
            }

            // Reached when the code is empty or an exception was logged.
            return Json(new { status = false, error = "Something went wrong while fetching records" });
        }

        /// <summary>
        /// One logger tagged with this controller's type serves every action.
        /// </summary>
        private readonly Serilog.ILogger _logger = Serilog.Log.ForContext<SubsidiaryController>();

        [HttpGet]
        public ActionResult ExportToExcelSubsidiaryData(string entityCode)
        {
            // Starts empty so that when there are no rows or an error occurs, a zero-length file
            // is still returned.
            byte[] excelbytedata = Array.Empty<byte>();
            try
            {
                DataTable dataTable = CommonClass.ClsCommonMethods.FetchSubsidiaryDetailsByCode(entityCode);
                if (dataTable.Rows.Count > 0)
                {
                    // EPPlus requires the license context to be set before an ExcelPackage is
                    // created.
                    ExcelPackage.LicenseContext = LicenseContext.Commercial;
                    using (var package = new ExcelPackage())
                    {
                        var sheet = package.Workbook.Worksheets.Add("Subsidiary Details");
                        // Passing true writes the column names as a header in row 1, with data
                        // starting at A2.
                        sheet.Cells["A1"].LoadFromDataTable(dataTable, true);
                        // Worksheet columns are 1-based, so DataTable column i maps to sheet
                        // column i + 1; column 0 becomes column A.
                        for (int i = 0; i < dataTable.Columns.Count; i++)
                        {
                            if (dataTable.Columns[i].DataType == typeof(DateTime))
                            {
                                // Without a number format, DateTime cells would show as raw serial
                                // numbers.
                                sheet.Column(i + 1).Style.Numberformat.Format = "dd-MMM-yyyy HH:mm:ss";
                            }
                        }
                        // Widths are fitted after formatting so the date text length is taken into
                        // account.
                        sheet.Columns.AutoFit();
                        excelbytedata = package.GetAsByteArray();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in SubsidiaryController/ExportToExcelSubsidiaryData");
            }
            // Sent as a download named SubsidiaryDetails.xlsx, which is empty when no rows were
            // found.
            return File(excelbytedata, "application/vnd.ms-excel", "SubsidiaryDetails.xlsx");
        }
    }
}
