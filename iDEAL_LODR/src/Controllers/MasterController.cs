/*
 * An MVC controller for seven master-data screens, each identified by an integer MasterFlag from 1
 * to 7. The page actions store that flag in ViewBag, and most data actions branch on it. Grid and
 * edit data come back from ClsCommonMethods as DataTables, are mapped onto model types and
 * returned as JSON carrying success and message fields. Excel uploads are saved under a per-login,
 * per-day folder and validated cell by cell. A sheet with errors produces an ExcelErrors.xlsx
 * workbook that DownloadExcelError serves once; a clean sheet replaces the stored master rows
 * through the bulk-import helpers. The session keys SubType, Role and LoginId scope most of these
 * calls.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using OfficeOpenXml;
using OfficeOpenXml.Drawing.Chart;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Transactions;
using WelmeTro.Models;
using static CommonClass.ClsCommonMethods;
using iDEAL_LODR.Models;
using EnumsNET;
using CommonClass;
using IdealModel = iDEAL_LODR.Models;
namespace iDEAL_LODR.Controllers
{
    /// <summary>
    /// Every action runs through CustomAuthorizationFilter. ServiceFilter resolves that filter from
    /// the dependency-injection container, so the filter type has to be registered as a service or
    /// requests to this controller fail when the filter is activated.
    /// </summary>
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class MasterController : Controller
    {
        #region Index
        /// <summary>
        /// One logger per controller type, tagged with the MasterController source context through
        /// ForContext. Each catch block below writes only ex.Message through it and then falls
        /// through to a generic JSON failure, so callers never see the exception text.
        /// </summary>
        private readonly Serilog.ILogger _logger = Serilog.Log.ForContext<MasterController>();
        /// <summary>
        /// Renders the Subsidiary master page (MasterFlag 1). It fills ViewBag with the dropdown
        /// sources the view binds to: related parties, reporting currencies, relationship types and
        /// several enum-backed option lists. It also sets two feature switches read from
        /// configuration. No model is passed to the view.
        /// </summary>
        public IActionResult Subsidiary()
        {
            // Role can be null when the session lacks it; the null-conditional comparison below
            // turns that case into false instead of throwing.
            string Role = HttpContext.Session.GetString("Role");

            // Convert.ToBoolean only accepts the text "true" or "false" in any letter case, so any
            // other configured value throws FormatException. This action has no catch block, so
            // that exception leaves the action unhandled.
            bool IsSAML = Convert.ToBoolean(CommonClass.Config.Get("IsSAMLAuthentication"));
            ViewBag.IsSAMLAuthentication = IsSAML;

            // The step-down option is shown only when two things hold: the configuration switch is
            // on, and the session Role equals the configured HOId value. For example, switch
            // "true" with Role matching HOId gives true; switch "true" with any other or missing
            // Role gives false.
            bool isStepDown = Convert.ToBoolean(CommonClass.Config.Get("isActiveStepDownSubsidiaries"));
            ViewBag.isActiveStepDownSubsidiaries = isStepDown && (Role?.Equals(CommonClass.Config.Get("HOId")) ?? false);

            // SubType has to be present in the session. The Replace calls below dereference it
            // directly, so a missing key throws before the view is built.
            var SUBType = HttpContext.Session.GetString("SubType");
            // Fixed default reporting date used for the lookup fetches on this page.
            // LoadMasterData and ExportToExcelMaster fall back to the same date when no date is
            // posted.
            DateTime RtpDate = Convert.ToDateTime("01-Jan-1990");
            var obsSub = new SubsidiaryModel();
            // getSelRelatedParty receives SubType with commas turned into pipes, so "A,B" arrives
            // as "A|B". The FetchMasterData calls below convert in the opposite direction, from
            // pipes to commas.
            var subsidiarylist = obsSub.getSelRelatedParty(SUBType.Replace(",", "|"));
            // Each related party becomes a dropdown item whose value is the entity code and whose
            // text is the entity name.
            var result = subsidiarylist.Select(x => new SelectListItem
            {
                Value = Convert.ToString(x.EntityCode),
                Text = x.EntityName
            }).ToList();

            // Feeds ViewBag.subsidiaryListAll. It is built from a second model instance called
            // with the same SubType filter as the list above.
            var obsSubAll = new SubsidiaryModel();
            var subsidiarylistAll = obsSubAll.getSelRelatedParty(SUBType.Replace(",", "|"));
            var resultAll = subsidiarylistAll.Select(x => new SelectListItem
            {
                Value = Convert.ToString(x.EntityCode),
                Text = x.EntityName
            }).ToList();

            // Flag 2 fetches the currency rate rows, which feed the reporting-currency dropdown.
            // SubType is passed with pipes replaced by commas, so "A|B" becomes "A,B".
            DataTable dtCurrency = ClsCommonMethods.FetchMasterData(2, RtpDate, HttpContext.Session.GetString("SubType").Replace('|', ','));
            // DataTableToList is told the target type. Its items are then cast with
            // Cast<CurrencyRateMaster>, which throws InvalidCastException if any item is of
            // another type.
            var curList = ClsCommonMethods.DataTableToList(typeof(IdealModel.CurrencyRateMaster), dtCurrency);

            // A currency name can occur in several rate rows, since each row also carries a period
            // and year. DistinctBy on the display text keeps the first item for each name, so the
            // dropdown lists each currency once.
            var curresult = curList.Cast<IdealModel.CurrencyRateMaster>().ToList().Select(x => new SelectListItem
            {
                Value = Convert.ToString(x.CURRENCY_NAME),
                Text = x.CURRENCY_NAME,
            }).DistinctBy(x => x.Text);

            // Flag 4 fetches the relationship master rows. Each RELATIONSHIP value becomes both
            // value and text of the RP type dropdown. These are not de-duplicated, so repeated
            // relationship values appear repeatedly.
            DataTable dtRpType = ClsCommonMethods.FetchMasterData(4, RtpDate, HttpContext.Session.GetString("SubType").Replace('|', ','));
            var RelList = ClsCommonMethods.DataTableToList(typeof(IdealModel.Relationship), dtRpType);

            var RpType = RelList.Cast<IdealModel.Relationship>().ToList().Select(x => new SelectListItem
            {
                Value = Convert.ToString(x.RELATIONSHIP),
                Text = x.RELATIONSHIP,
            });
            // Flag value the view reads to know which master it shows. It matches the MasterFlag
            // the data actions below branch on.
            ViewBag.MasterFlag = 1;
            ViewBag.ReportingCurrency = new SelectList(curresult, "Value", "Text");
            ViewBag.RPType = new SelectList(RpType, "Value", "Text");
            // The enum-backed sources are instance fields declared at the end of the class. Their
            // anonymous items expose Id and Name, which is why these SelectLists name "Id" and
            // "Name" as the value and text members.
            ViewBag.EntityTypeEnum = new SelectList(EntityTypeEnumVal, "Id", "Name");
            ViewBag.AccountingYearEndEnum = new SelectList(AccountingYearEndEnumVal, "Id", "Name");
            ViewBag.SegmentEnum = new SelectList(SegmentEnumVal, "Id", "Name");
            ViewBag.ListedEntityEnum = new SelectList(ListedEntityEnumVal, "Id", "Name");
            // OpenFrom and CloseTo reuse ListedEntityEnumVal, so they offer exactly the same
            // options as the listed-entity dropdown.
            ViewBag.OpenFrom = new SelectList(ListedEntityEnumVal, "Id", "Name");
            ViewBag.CloseTo = new SelectList(ListedEntityEnumVal, "Id", "Name");
            // SubsidaryType is built from the same enum type as ListedEntityEnumVal, so it holds
            // the same Id/Name pairs.
            ViewBag.SubsidaryType = new SelectList(SubsidaryType, "Id", "Name");
            ViewBag.subsidiaryList = new SelectList(result, "Value", "Text");
            ViewBag.subsidiaryListAll = new SelectList(resultAll, "Value", "Text");
            // Period items expose Value and Text rather than Id and Name, matching how the Period
            // field projects its enum.
            ViewBag.Period = new SelectList(Period, "Value", "Text");
            return View();
        }

        /// <summary>
        /// Currency rate page (flag 2). Its grid rows come from LoadMasterData. Only the period
        /// dropdown is prepared here.
        /// </summary>
        public IActionResult CurrencyRate()
        {
            ViewBag.MasterFlag = 2;
            ViewBag.Period = new SelectList(Period, "Value", "Text");
            return View();
        }

        /// <summary>
        /// Half-year page (flag 3). It only sets the flag; the rows are loaded afterwards by
        /// posting this flag to LoadMasterData.
        /// </summary>
        public IActionResult HalfYearReport()
        {
            ViewBag.MasterFlag = 3;
            return View();
        }

        /// <summary>
        /// Relationship page (flag 4). It sets the flag only; data arrives through the JSON actions
        /// below.
        /// </summary>
        public IActionResult Relationship()
        {
            ViewBag.MasterFlag = 4;
            return View();
        }
        /// <summary>
        /// ACM reporting page (flag 5). It sets the flag only; data arrives through the JSON
        /// actions below.
        /// </summary>
        public IActionResult ACMReporting()
        {
            ViewBag.MasterFlag = 5;
            return View();
        }
        /// <summary>
        /// ACM exception page (flag 6). It sets the flag only; data arrives through the JSON
        /// actions below.
        /// </summary>
        public IActionResult ACMMasterException()
        {
            ViewBag.MasterFlag = 6;
            return View();
        }
        /// <summary>
        /// Other-transaction page (flag 7). It sets the flag only; data arrives through the JSON
        /// actions below.
        /// </summary>
        public IActionResult OtherTransaction()
        {
            ViewBag.MasterFlag = 7;
            return View();
        }

        #endregion

        #region Load Master JSON
        /// <summary>
        /// Returns all rows of one master as JSON of the form { success, message, data }. The rows
        /// come from FetchMasterData for the flag, the reporting date and the session SubType, and
        /// each flag maps them onto its own model type. Every record also gets a pipe-joined status
        /// text made of its key, an active value and a true/false permission part. The method
        /// returns distinct messages for three cases: no rows, a flag outside 1–7, and an
        /// exception.
        /// </summary>
        [HttpPost]
        public ActionResult LoadMasterData(int MasterFlag, DateTime Rpt_Date)
        {
            try
            {
                // An unbound DateTime action parameter keeps its default value, DateTime.MinValue.
                // That case is replaced with the same fixed default date the Subsidiary page uses.
                if (Rpt_Date == DateTime.MinValue)
                {
                    Rpt_Date = Convert.ToDateTime("01-Jan-1990");
                }
                // SubType is converted from pipe-separated to comma-separated before the fetch. A
                // missing SubType throws here, which lands in the catch below.
                DataTable dt = ClsCommonMethods.FetchMasterData(MasterFlag, Rpt_Date, HttpContext.Session.GetString("SubType").Replace('|', ','));

                // An empty table returns the "No records" message. A table with rows but a flag
                // outside 1–7 reaches the generic failure after the branches.
                if (dt.Rows.Count > 0)
                {
                    if (MasterFlag == 1)
                    {

                        // The full related-party list for the configured HOId is fetched once,
                        // before the row loop. Every row then uses it in memory to resolve parent
                        // names and parent status.
                        var subsidiaryList = new ClsSubsidiaryModel().getAllRelatedParty(CommonClass.Config.Get("HOId")).ToList();
                        var ojListSubsidiary = new List<SubsidiaryModel>();
                        // Subsidiary rows are mapped field by field. Several column names differ
                        // from the property names (NAME_OF_THE_ENTITY becomes EntityName), and
                        // three properties are derived rather than copied.
                        foreach (DataRow dr in dt.Rows)
                        {
                            SubsidiaryModel Obj = new SubsidiaryModel();
                            // Convert.ToInt32, ToBoolean and ToDecimal throw on DBNull, so SR_NO,
                            // Active, ISOPEN, TURNOVR and NETWORTH must be non-null in every row.
                            // Otherwise the whole call ends in the catch. Convert.ToString turns
                            // DBNull into an empty string, so the text columns tolerate nulls.
                            Obj.SrNo = Convert.ToInt32(dr["SR_NO"]);
                            Obj.EntityCode = Convert.ToString(dr["ENTITY_CODE"]);
                            Obj.PanNo = Convert.ToString(dr["PAN_NO"]);
                            Obj.EntityName = Convert.ToString(dr["NAME_OF_THE_ENTITY"]);
                            Obj.COUNTERPARTY_ENTITY_CODE = Convert.ToString(dr["COUNTERPARTY_ENTITY_CODE"]);
                            Obj.COUNTERPARTY_ENTITY_PAN = Convert.ToString(dr["COUNTERPARTY_ENTITY_PAN"]);
                            Obj.NAME_OF_COUNTERPARTY = Convert.ToString(dr["NAME_OF_COUNTERPARTY"]);
                            Obj.RPType = Convert.ToString(dr["RP_TYPE"]);
                            Obj.DESCRIPTION = Convert.ToString(dr["DESCRIPTION"]);
                            Obj.EntityType = Convert.ToString(dr["ENTITY_TYPE"]);
                            Obj.CountryOfIncorporation = Convert.ToString(dr["COUNTRY_OF_INCORPORATION"]);
                            Obj.ReportingCurrency = Convert.ToString(dr["REPORTING_CURRENCY"]);
                            Obj.AccountingYearEnd = Convert.ToString(dr["ACCOUNTING_YEAR_END"]);
                            Obj.ListedEntity = Convert.ToString(dr["LISTED_ENTITY"]);
                            Obj.Segment = Convert.ToString(dr["SEGMENT"]);
                            // Holds the raw PARENT_RELATION code only for now. It is overwritten
                            // further down with the parent's display name.
                            Obj.ParentEntityCode = Convert.ToString(dr["PARENT_RELATION"]);
                            Obj.Active = Convert.ToBoolean(dr["Active"]);

                            Obj.TurnOver = Convert.ToDecimal(dr["TURNOVR"]);
                            Obj.NetWorth = Convert.ToDecimal(dr["NETWORTH"]);
                            // Enabled joins the entity code, ISOPEN and a third flag with pipes.
                            // The third flag is the row's Active value when the session Role
                            // equals HOId and false otherwise. Booleans print as "True"/"False",
                            // so code E1, open and active gives "E1|True|True" for that role and
                            // "E1|True|False" for any other role.
                            if (HttpContext.Session.GetString("Role") == CommonClass.Config.Get("HOId"))
                            {
                                Obj.Enabled = Convert.ToString(dr["ENTITY_CODE"]) + "|" + (Convert.ToBoolean(dr["ISOPEN"])) + "|" + Obj.Active;
                            }
                            else
                            {
                                Obj.Enabled = Convert.ToString(dr["ENTITY_CODE"]) + "|" + (Convert.ToBoolean(dr["ISOPEN"])) + "|" + false;
                            }

                            Obj.Reporting_Date = Convert.ToString(dr["REPORTING_DATE"]);
                            // The entity counts as a parent when any related party in the HOId
                            // list names this entity's code as its ParentEntityCode.
                            Obj.IsParent = subsidiaryList.Any(xRole => xRole.ParentEntityCode == Obj.EntityCode);
                            // Replaces the raw PARENT_RELATION code with the name of the matching
                            // related party, or with "NA" when no code matches. For example,
                            // PARENT_RELATION "P1" with a list entry whose code is "P1" yields
                            // that entry's name; an unknown or empty code yields "NA".
                            Obj.ParentEntityCode = subsidiaryList.Where(xRole => xRole.EntityCode == Convert.ToString(dr["PARENT_RELATION"])).Select(xRole => xRole.EntityName).FirstOrDefault() ?? "NA";
                            ojListSubsidiary.Add(Obj);
                        }
                        // The JSON carries the whole mapped list. Records are in the order the
                        // DataTable returned them.
                        return Json(new { success = true, message = "", data = ojListSubsidiary });
                    }
                    else if (MasterFlag == 2)
                    {
                        // Currency rates map generically by type. STATUS becomes
                        // "SR_NO|ISACTIVE|true" when the session SubType equals HOId and ends in
                        // "false" otherwise. For example, SR_NO 5 with ISACTIVE 1 gives "5|1|true"
                        // for that SubType.
                        var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.CurrencyRateMaster), dt);
                        var lstcurrencyrates = List.Cast<IdealModel.CurrencyRateMaster>().ToList();
                        foreach (IdealModel.CurrencyRateMaster currencymaster in lstcurrencyrates)
                        {
                            // This branch and the flags below compare the session SubType against
                            // HOId, whereas the subsidiary branch compares the session Role.
                            if (HttpContext.Session.GetString("SubType") == CommonClass.Config.Get("HOId"))
                            {
                                currencymaster.STATUS = $"{Convert.ToString(currencymaster.SR_NO)}|{currencymaster.ISACTIVE}|true";
                            }
                            else
                            {
                                currencymaster.STATUS = $"{Convert.ToString(currencymaster.SR_NO)}|{currencymaster.ISACTIVE}|false";
                            }
                        }

                        return Json(new { success = true, message = "", data = lstcurrencyrates });
                    }
                    else if (MasterFlag == 3)
                    {
                        // Half-year rows follow the same pattern, writing "SR_NO|ISACTIVE|true" or
                        // "…|false" into Status depending on whether SubType equals HOId.
                        var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.HalfYearReport), dt);
                        var lstHalfyears = List.Cast<IdealModel.HalfYearReport>().ToList();
                        foreach (IdealModel.HalfYearReport halfyears in lstHalfyears)
                        {
                            if (HttpContext.Session.GetString("SubType") == CommonClass.Config.Get("HOId"))
                            {
                                halfyears.Status = $"{Convert.ToString(halfyears.SR_NO)}|{halfyears.ISACTIVE}|true";
                            }
                            else
                            {
                                halfyears.Status = $"{Convert.ToString(halfyears.SR_NO)}|{halfyears.ISACTIVE}|false";
                            }
                        }
                        return Json(new { success = true, message = "", data = lstHalfyears });
                    }
                    else if (MasterFlag == 4)
                    {
                        // Relationship rows get the same three-part Status text. The third part is
                        // true only when the session SubType equals HOId.
                        var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.Relationship), dt);
                        var lstRelationship = List.Cast<IdealModel.Relationship>().ToList();
                        foreach (IdealModel.Relationship relationship in lstRelationship)
                        {
                            if (HttpContext.Session.GetString("SubType") == CommonClass.Config.Get("HOId"))
                            {
                                relationship.Status = $"{Convert.ToString(relationship.SR_NO)}|{relationship.ISACTIVE}|true";
                            }
                            else
                            {
                                relationship.Status = $"{Convert.ToString(relationship.SR_NO)}|{relationship.ISACTIVE}|false";
                            }
                        }
                        return Json(new { success = true, message = "", data = lstRelationship });
                    }
                    else if (MasterFlag == 5)
                    {
                        // ACM reporting rows get the same three-part Status text, built from SR_NO
                        // and ISACTIVE.
                        var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.ACMReporting), dt);
                        var lstACMReporting = List.Cast<IdealModel.ACMReporting>().ToList();
                        foreach (IdealModel.ACMReporting acmReporting in lstACMReporting)
                        {
                            if (HttpContext.Session.GetString("SubType") == CommonClass.Config.Get("HOId"))
                            {
                                acmReporting.Status = $"{Convert.ToString(acmReporting.SR_NO)}|{acmReporting.ISACTIVE}|true";
                            }
                            else
                            {
                                acmReporting.Status = $"{Convert.ToString(acmReporting.SR_NO)}|{acmReporting.ISACTIVE}|false";
                            }
                        }
                        return Json(new { success = true, message = "", data = lstACMReporting });
                    }
                    else if (MasterFlag == 6)
                    {
                        // ACM exception rows are modified through dynamic before being cast.
                        // Dynamic member access is bound at run time, so a missing STATUS, SR_NO
                        // or ISACTIVE member throws RuntimeBinderException, which the catch below
                        // turns into the generic failure.
                        var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.ACMExceptionMaster), dt);

                        foreach (dynamic row in List)
                        {
                            if (HttpContext.Session.GetString("SubType") == CommonClass.Config.Get("HOId"))
                            {
                                row.STATUS = $"{Convert.ToString(row.SR_NO)}|{row.ISACTIVE}|true";
                            }
                            else
                            {
                                row.STATUS = $"{Convert.ToString(row.SR_NO)}|{row.ISACTIVE}|false";
                            }
                        }

                        // The cast to ACMExceptionMaster happens after the STATUS loop. Every
                        // mapped item must be that type for the JSON list to build.
                        var lstACMExceptionMaster = List.Cast<IdealModel.ACMExceptionMaster>().ToList();

                        return Json(new { success = true, message = "", data = lstACMExceptionMaster });
                    }
                    else if (MasterFlag == 7)
                    {
                        // Other-transaction rows (flag 7) receive the same
                        // SR_NO|ISACTIVE|true-or-false STATUS text as the other generic masters.
                        var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.ToBeConsideredMaster), dt);
                        var lstToBeConsideredMaster = List.Cast<IdealModel.ToBeConsideredMaster>().ToList();

                        foreach (IdealModel.ToBeConsideredMaster x in lstToBeConsideredMaster)
                        {
                            if (HttpContext.Session.GetString("SubType") == CommonClass.Config.Get("HOId"))
                            {
                                x.STATUS = $"{Convert.ToString(x.SR_NO)}|{x.ISACTIVE}|true";
                            }
                            else
                            {
                                x.STATUS = $"{Convert.ToString(x.SR_NO)}|{x.ISACTIVE}|false";
                            }
                        }

                        return Json(new { success = true, message = "", data = lstToBeConsideredMaster });
                    }
                    // Reached only when rows exist but MasterFlag is not 1–7.
                    return Json(new { success = false, message = "Something went wrong while fetching records" });
                }
                // Empty result for a known or unknown flag.
                return Json(new { success = false, message = "No records are available for this master" });
            }
            catch (Exception ex)
            {
                // Any exception, including a missing SubType or a null column in the subsidiary
                // mapping, is logged by message only. Execution then continues to the generic
                // failure JSON.
                _logger.Error(ex.Message, "Error occured in MasterController/LoadMasterData");
            }

            return Json(new { success = false, message = "Something went wrong while fetching records" });
        }

        /// <summary>
        /// Loads a single record for an edit form. FetchEditMasterData receives the record key
        /// EditData, the flag and the date. Only the first mapped record is returned, as data. For
        /// flag 1 the response also carries the related-party dropdown, and the record lists which
        /// entities already name it as their parent.
        /// </summary>
        [HttpGet]
        public ActionResult LoadEditMasterData(string EditData, int MasterFlag, DateTime Rpt_Date)
        {
            try
            {
                // Despite its name, Role holds the session SubType. It is converted from pipes to
                // commas before filtering the related parties, so "A|B" becomes "A,B".
                string Role = HttpContext.Session.GetString("SubType");
                var subsidiarylist = new SubsidiaryModel().getSelRelatedParty(Role.Replace('|', ','));

                // This projection is lazy and is only enumerated when the SelectList is built for
                // the flag-1 response. For other flags it is never evaluated.
                var resultAll = subsidiarylist.Select(x => new SelectListItem
                {
                    Value = Convert.ToString(x.EntityCode),
                    Text = x.EntityName
                });

                // Rpt_Date is passed exactly as bound. Unlike LoadMasterData, an absent value
                // reaches the fetch as DateTime.MinValue.
                DataTable dt = ClsCommonMethods.FetchEditMasterData(EditData, MasterFlag, Rpt_Date);
                if (dt.Rows.Count > 0)
                {
                    if (MasterFlag == 1)
                    {
                        var ojListSubsidiary = new List<SubsidiaryModel>();
                        foreach (DataRow dr in dt.Rows)
                        {
                            SubsidiaryModel Obj = new SubsidiaryModel();
                            Obj.SrNo = Convert.ToInt32(dr["SR_NO"]);
                            Obj.EntityCode = Convert.ToString(dr["ENTITY_CODE"]);
                            Obj.PanNo = Convert.ToString(dr["PAN_NO"]);
                            Obj.EntityName = Convert.ToString(dr["NAME_OF_THE_ENTITY"]);
                            Obj.COUNTERPARTY_ENTITY_CODE = Convert.ToString(dr["COUNTERPARTY_ENTITY_CODE"]);
                            Obj.COUNTERPARTY_ENTITY_PAN = Convert.ToString(dr["COUNTERPARTY_ENTITY_PAN"]);
                            Obj.NAME_OF_COUNTERPARTY = Convert.ToString(dr["NAME_OF_COUNTERPARTY"]);
                            Obj.RPType = Convert.ToString(dr["RP_TYPE"]);
                            Obj.DESCRIPTION = Convert.ToString(dr["DESCRIPTION"]);
                            Obj.EntityType = Convert.ToString(dr["ENTITY_TYPE"]);
                            Obj.CountryOfIncorporation = Convert.ToString(dr["COUNTRY_OF_INCORPORATION"]);
                            Obj.ReportingCurrency = Convert.ToString(dr["REPORTING_CURRENCY"]);
                            Obj.AccountingYearEnd = Convert.ToString(dr["ACCOUNTING_YEAR_END"]);
                            Obj.ListedEntity = Convert.ToString(dr["LISTED_ENTITY"]);
                            Obj.Segment = Convert.ToString(dr["SEGMENT"]);
                            Obj.ParentEntityCode = Convert.ToString(dr["PARENT_RELATION"]);
                            // Compared with LoadMasterData, the edit payload adds SUB_LOGIN_ACCESS
                            // as Sub_Type and both audited and unaudited turnover. It omits the
                            // Enabled and Active fields.
                            Obj.Sub_Type = Convert.ToString(dr["SUB_LOGIN_ACCESS"]);

                            Obj.YTD_AUD = Convert.ToDecimal(dr["TURNOVR"]);
                            Obj.YTD_PROV = Convert.ToDecimal(dr["TURNOVR_UNAUDITED"]);
                            Obj.NetWorth = Convert.ToDecimal(dr["NETWORTH"]);
                            // REPORTING_DATE must be text in exactly dd/MM/yyyy form. ParseExact
                            // throws on anything else, which the catch turns into the generic
                            // failure. The value is then re-emitted as dd-MMM-yyyy for the form,
                            // so day/month/year digits become day, three-letter month and year.
                            DateTime ReportingDate = DateTime.ParseExact(Convert.ToString(dr["REPORTING_DATE"]), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                            Obj.Reporting_Date = ReportingDate.ToString("dd-MMM-yyyy");

                            // Related parties for the edited key are fetched inside the row loop.
                            // Those whose ParentEntityCode equals this entity's code become
                            // RequestedSelected, the child codes preselected in the form, and the
                            // same test sets IsParent.
                            var subsidiarylistAll = new ClsSubsidiaryModel().getAllRelatedParty(EditData);

                            var preselectedElements = subsidiarylistAll
                            .Where(subsidiary => subsidiary.ParentEntityCode == Obj.EntityCode)
                            .Select(x => x.EntityCode)
                            .ToArray();

                            Obj.RequestedSelected = preselectedElements;

                            var subsidiaryList = subsidiarylistAll.ToList();
                            Obj.IsParent = subsidiaryList.Any(xRole => xRole.ParentEntityCode == Obj.EntityCode);
                            ojListSubsidiary.Add(Obj);
                        }
                        // Only the first mapped record is sent, even if the fetch returned several
                        // rows. Alongside it goes the SelectList built from the session-filtered
                        // related parties.
                        return Json(new { success = true, message = "", data = ojListSubsidiary.FirstOrDefault(), subsidiaryListAll = new SelectList(resultAll, "Value", "Text") });
                    }
                    else if (MasterFlag == 2)
                    {
                        // Flags 2 to 7 share one shape: map the table to the flag's model type and
                        // return only the first record. There is no Status or STATUS text here,
                        // unlike in the grid load.
                        var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.CurrencyRateMaster), dt);
                        var lstcurrencyrates = List.Cast<IdealModel.CurrencyRateMaster>().ToList();
                        return Json(new { success = true, message = "", data = lstcurrencyrates.FirstOrDefault() });
                    }
                    else if (MasterFlag == 3)
                    {
                        var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.HalfYearReport), dt);
                        var lstHalfyears = List.Cast<IdealModel.HalfYearReport>().ToList();
                        return Json(new { success = true, message = "", data = lstHalfyears.FirstOrDefault() });
                    }
                    else if (MasterFlag == 4)
                    {
                        var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.Relationship), dt);
                        var lstRelationship = List.Cast<IdealModel.Relationship>().ToList();
                        return Json(new { success = true, message = "", data = lstRelationship.FirstOrDefault() });
                    }
                    else if (MasterFlag == 5)
                    {
                        var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.ACMReporting), dt);
                        var lstACMReporting = List.Cast<IdealModel.ACMReporting>().ToList();
                        return Json(new { success = true, message = "", data = lstACMReporting.FirstOrDefault() });
                    }
                    else if (MasterFlag == 6)
                    {
                        var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.ACMExceptionMaster), dt);
                        var lstACMException = List.Cast<IdealModel.ACMExceptionMaster>().ToList();
                        return Json(new { success = true, message = "", data = lstACMException.FirstOrDefault() });
                    }
                    else if (MasterFlag == 7)
                    {
                        var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.ToBeConsideredMaster), dt);
                        var lstType = List.Cast<IdealModel.ToBeConsideredMaster>().ToList();
                        return Json(new { success = true, message = "", data = lstType.FirstOrDefault() });
                    }
                    // Rows exist but the flag matches none of the branches above.
                    return Json(new { success = false, message = "Something went wrong while fetching records" });
                }
                return Json(new { success = false, message = "No records are available for this master" });
            }
            catch (Exception ex)
            {
                // Logged by message only; the response falls through to the generic failure below.
                _logger.Error(ex.Message, "Error occured in MasterController/LoadEditMasterData");
            }
            return Json(new { success = false, message = "Something went wrong while fetching records" });
        }
        #endregion

        #region Import/Export Master File

        /// <summary>
        /// Imports an uploaded workbook into one master. The file is saved under the login's daily
        /// folder and checked, and every used cell of rows 2 onward on the first sheet is validated
        /// by column position for the flag. Any recorded cell error writes ExcelErrors.xlsx and
        /// returns isValidationError true without touching stored data. Otherwise existing rows are
        /// deleted and the new rows go through ImportMasterBulkData and
        /// ImportMasterBulkDataToTable; a non-empty staging table from the latter is treated as
        /// failure.
        /// </summary>
        [HttpPost]
        public ActionResult ImportMasterFile(IFormFile postedFiles, int MasterFlag, DateTime RtpDate)
        {
            try
            {
                // The upload folder is RepositoryPath + InputPath + LoginId + the current date. In
                // the date format, "/" stands for the current culture's date separator. Where that
                // separator is "/", Path.Combine yields nested day, month and year folders.
                // ExportToExcelValidation and DownloadExcelError rebuild the same path, so they
                // must run on the same day to find the file.
                var path = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InputPath");
                path = Path.Combine(path, HttpContext.Session.GetString("LoginId"), DateTime.Now.ToString("dd/MMM/yyyy"));
                // CreateDirectory also creates any missing intermediate folders, so the per-login
                // and per-day levels appear on first use.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // Every file already in today's folder is deleted before saving. That removes an
                // earlier upload and any ExcelErrors.xlsx from a previous attempt, so only the
                // latest attempt's files remain. Subfolders are left alone.
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(path);
                foreach (FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }

                // GetFileName keeps only the last segment of the client-supplied name, so the copy
                // is written inside the upload folder.
                var fileName = Path.GetFileName(postedFiles.FileName);
                var extension = Path.GetExtension(fileName);

                // FileMode.Create overwrites a same-named file. The stream is closed before EPPlus
                // reopens the file below.
                using (var stream = new FileStream(Path.Combine(path, fileName), FileMode.Create))
                {
                    postedFiles.CopyTo(stream);
                }
                // EPPlus requires LicenseContext to be set before any package is created, or it
                // throws. The setting is static and applies to the whole process.
                ExcelPackage.LicenseContext = LicenseContext.Commercial;
                using (ExcelPackage excelPackage = new ExcelPackage(new FileInfo(Path.Combine(path, fileName))))
                {
                    // Only the first worksheet is read. Any other sheets in the workbook are
                    // ignored.
                    ExcelWorksheet workSheet = excelPackage.Workbook.Worksheets[0];

                    // Dimension is null when the sheet has no cells, so this rejects blank
                    // workbooks before any row loop runs.
                    if (workSheet == null || workSheet.Dimension == null)
                    {
                        return Json(new { success = false, message = "Please upload a valid file.", isValidationError = false });
                    }

                        if (!CommonClass.ClsCommonSanitization.IsValidFileExtension(fileName))
                        {
                            return Json(new { success = false, message = "Invalid file extension or potential malicious file detected.", isValidationError = false });
                        }

                        // A failed file-signature check goes to the else branch at the end, which
                        // returns the "File format not matching" message.
                        if (CommonClass.ClsCommonMethods.IsSecureExcelByMagicNumber(postedFiles))
                        {


                            // Row 1 is treated as the header. rowEnd and colEnd come from the
                            // sheet's used range, so every used column is visited, including
                            // columns beyond those a master reads; unmatched column numbers are
                            // simply ignored.
                            int rowStart = 2;
                            int rowEnd = workSheet.Dimension.End.Row;
                            int colEnd = workSheet.Dimension.End.Column;
                            // A single error list serves whichever flag branch runs. Entries are
                            // added per failing cell, and a fresh ExcelErrors object is created
                            // for each cell.
                            List<ExcelErrors> errors = new List<ExcelErrors> { };
                            ExcelErrors error = new ExcelErrors();
                            Boolean isError = false;

                            // Subsidiary layout, by column: 1 ENTITY_CODE, 2 entity name, 3 PAN, 4
                            // ENTITY_TYPE, 5 counterparty code, 6 counterparty name, 7
                            // counterparty PAN, 8 COUNTERPARTY_TYPE, 9 RP_TYPE, 10 DESCRIPTION, 11
                            // country, 12 currency, 13 accounting year end, 14 LISTED_ENTITY, 15
                            // SEGMENT, 16 SUB_LOGIN_ACCESS, 17–19 turnover, provisional turnover
                            // and net worth.
                            if (MasterFlag == 1)
                            {
                                var ojSubsidiaryMaster = new List<SubsidiaryMasterModel>();

                                _logger.Information("list cheked/ExportToExcelSubsidiaryMaster");
                                for (int row = rowStart; row <= rowEnd; row++)
                                {
                                    SubsidiaryMasterModel Obj = new SubsidiaryMasterModel();
                                    // Rows whose first cell is null or whitespace are skipped
                                    // entirely. Blank lines inside the used range therefore add
                                    // neither records nor errors.
                                    var checkColl = workSheet.Cells[row, 1].Value;
                                    if (checkColl != null && !string.IsNullOrWhiteSpace(Convert.ToString(checkColl)))
                                    {
                                        for (int col = 1; col <= colEnd; col++)
                                        {
                                            _logger.Information("in loop/ExportToExcelSubsidiaryMaster");
                                            // The raw cell value is used as-is. Convert.ToString
                                            // turns a null cell into an empty string, which is
                                            // what the empty-value checks below rely on.
                                            var value = workSheet.Cells[row, col].Value;
                                            error = new ExcelErrors();
                                            string errorvalue = "";
                                            isError = false;
                                            if (col == 1)
                                            {
                                                // ENTITY_CODE must be non-empty and pass
                                                // ValidateInput with only the last option set, which
                                                // the error text describes as alphanumeric. Accepted
                                                // values are trimmed and passed through
                                                // SanitizeAndEncode before storing, so a blank cell
                                                // in column 1 cannot reach here, because the row
                                                // check above already skipped it.
                                                if(Convert.ToString(value) != "" && CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), false, false, false, true))
                                                {
                                                    Obj.ENTITY_CODE = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // Entity_Code
                                                }                                                
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid ENTITY_CODE. Only Alphanumeric values are allowed";
                                                }
                                                
                                            }

                                            if (col == 2)
                                            {
                                                // Entity and counterparty names are only trimmed;
                                                // they carry no validation and no encoding, and a
                                                // null cell becomes an empty string.
                                                Obj.NAME_OF_THE_ENTITY = Convert.ToString(value).Trim(); // Name_Of_The_Entity
                                            }

                                            if (col == 3)
                                            {
                                                // PAN is checked with ValidatePAN on the untrimmed
                                                // text and stored untrimmed. A failing value is
                                                // reported with the cell's original content.
                                                if (CommonClass.ClsCommonSanitization.ValidatePAN(Convert.ToString(value)))
                                                {
                                                    Obj.PAN_NO = Convert.ToString(value); // PAN_NO
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid PAN. only alphanumeric and '-' is allowed";

                                                }

                                                
                                            }

                                            if (col == 4)
                                            {
                                                // Letters-only check (ValidateInput with only the
                                                // first option set). The sanitized value is stored;
                                                // a failing value is still recorded as an error, and
                                                // any error blocks the whole import.
                                                Obj.ENTITY_TYPE = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // ENTITY_TYPE
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), true, false, false, false))
                                                {
                                                    Obj.ENTITY_TYPE = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // ENTITY_TYPE
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid ENTITY_TYPE. Only Characters are allowed";

                                                }
                                            }

                                            if (col == 5)
                                            {
                                                // Counterparty code follows the same rule as
                                                // ENTITY_CODE: it must be non-empty and pass the
                                                // alphanumeric check.
                                                if (Convert.ToString(value) != "" && CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), false, false, false, true))
                                                {
                                                    Obj.COUNTERPARTY_ENTITY_CODE = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // COUNTERPARTY_ENTITY_CODE
                                                }                                                
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid COUNTERPARTY_ENTITY_CODE. Only Alphanumeric values are allowed";

                                                }

                                            }

                                            if (col == 6)
                                            {
                                                Obj.NAME_OF_COUNTERPARTY = Convert.ToString(value).Trim(); // NAME_OF_COUNTERPARTY
                                            }

                                            if (col == 7)
                                            {
                                                // Counterparty PAN uses the same ValidatePAN rule as
                                                // column 3.
                                                if (CommonClass.ClsCommonSanitization.ValidatePAN(Convert.ToString(value)))
                                                {
                                                    Obj.COUNTERPARTY_ENTITY_PAN = Convert.ToString(value); // COUNTERPARTY_ENTITY_PAN
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid PAN. only alphanumeric and '-' is allowed";

                                                }

                                            }

                                            if (col == 8)
                                            {
                                                // Counterparty type is checked with the same
                                                // letters-only option set as ENTITY_TYPE.
                                                Obj.COUNTERPARTY_TYPE = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // COUNTERPARTY_TYPE                                                
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), true, false, false, false))
                                                {
                                                    Obj.COUNTERPARTY_TYPE = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // COUNTERPARTY_TYPE
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid ENTITY_TYPE. Only Characters are allowed";

                                                }
                                            }

                                            if (col == 9)
                                            {
                                                // RP_TYPE only has to be a non-null cell. Any text
                                                // is accepted after trimming and SanitizeAndEncode,
                                                // while an empty cell is recorded as an error.
                                                Obj.RP_TYPE = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // RP_TYPE

                                                if (value != null)
                                                {
                                                    Obj.RP_TYPE = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // RP_TYPE
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid RP_TYPE.";

                                                }
                                            }

                                            if (col == 10)
                                            {
                                                // DESCRIPTION is trimmed and stored without
                                                // validation or encoding.
                                                Obj.DESCRIPTION = Convert.ToString(value).Trim(); // DESCRIPTION
                                            }

                                            if (col == 11)
                                            {

                                                // Country, reporting currency, accounting year end
                                                // and listed entity (columns 11–14) all use the
                                                // letters-only check and are stored sanitized.
                                                Obj.COUNTRY_OF_INCORPORATION = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // COUNTRY_OF_INCORPORATION
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), true, false, false, false))
                                                {
                                                    Obj.COUNTRY_OF_INCORPORATION = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // COUNTRY_OF_INCORPORATION
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid COUNTRY_OF_INCORPORATIO. Only Characters are allowed";

                                                }
                                            }

                                            if (col == 12)
                                            {
                                                Obj.REPORTING_CURRENCY = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // REPORTING_CURRENCY
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), true, false, false, false))
                                                {
                                                    Obj.REPORTING_CURRENCY = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // REPORTING_CURRENCY
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid REPORTING_CURRENCY. Only Characters are allowed";

                                                }

                                            }

                                            if (col == 13)
                                            {
                                                Obj.ACCOUNTING_YEAR_END = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // ACCOUNTING_YEAR_END
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), true, false, false, false))
                                                {
                                                    Obj.ACCOUNTING_YEAR_END = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // ACCOUNTING_YEAR_END
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid ACCOUNTING_YEAR_END. Only Characters are allowed";

                                                }

                                            }

                                            if (col == 14)
                                            {
                                                Obj.LISTED_ENTITY = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // LISTED_ENTITY
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), true, false, false, false))
                                                {
                                                    Obj.LISTED_ENTITY = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // LISTED_ENTITY
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid LISTED_ENTITY. Only Characters are allowed";
                                                }
                                            }

                                            if (col == 15)
                                            {
                                                _logger.Information("in 14/ExportToExcelSubsidiaryMaster");

                                                // SEGMENT uses the alphanumeric option set rather
                                                // than the letters-only one used by the neighbouring
                                                // columns.
                                                Obj.SEGMENT = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // SEGMENT
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), false, false, false, true))
                                                {
                                                    Obj.SEGMENT = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value).Trim()); // SEGMENT
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid SEGMENT.";

                                                }
                                            }

                                            if (col == 16)
                                            {
                                                _logger.Information("in 15/ExportToExcelSubsidiaryMaster");

                                                // The step-down switch decides which
                                                // SUB_LOGIN_ACCESS values are legal. The config
                                                // value is compared as a string ignoring case, so
                                                // "True" counts as on, and a missing key throws a
                                                // NullReferenceException here that the outer catch
                                                // handles.
                                                var isActiveStepDownSubsidiaries = CommonClass.Config.Get("isActiveStepDownSubsidiaries").Equals("true", StringComparison.OrdinalIgnoreCase);

                                                var strValue = Convert.ToString(value);

                                                // An empty cell is accepted and stored as an empty
                                                // string in both modes.
                                                if (string.IsNullOrEmpty(strValue))
                                                {
                                                    Obj.SUB_LOGIN_ACCESS = "";
                                                }
                                                else if (isActiveStepDownSubsidiaries)
                                                {
                                                    // With step-down on, ValidateInput runs with the
                                                    // first two options set. The error text describes
                                                    // what this allows as Yes, No or entity codes.
                                                    if (CommonClass.ClsCommonSanitization.ValidateInput(strValue, true, true, false, false))
                                                    {
                                                        Obj.SUB_LOGIN_ACCESS = CommonClass.ClsCommonSanitization.SanitizeAndEncode(strValue);
                                                    }
                                                    else
                                                    {
                                                        isError = true;
                                                        errorvalue = "Invalid SUB_LOGIN_ACCESS. Only 'Yes', 'No' or 'Entity Codes' are allowed.";
                                                    }
                                                }
                                                else
                                                {
                                                    // With step-down off, only YES or NO in any case is
                                                    // accepted, compared after ToUpper. The value is
                                                    // stored as typed, so "yes" stays "yes" and "Maybe"
                                                    // is an error.
                                                    if (strValue.ToUpper() == "YES" || strValue.ToUpper() == "NO")
                                                    {
                                                        Obj.SUB_LOGIN_ACCESS = CommonClass.ClsCommonSanitization.SanitizeAndEncode(strValue);
                                                    }
                                                    else
                                                    {
                                                        isError = true;
                                                        errorvalue = "Invalid SUB_LOGIN_ACCESS. Only 'Yes' or 'No' are allowed.";
                                                    }
                                                }
                                            }

                                            if (col == 17)
                                            {
                                                // The turnover, provisional turnover and net worth
                                                // columns parse with NumberStyles.Any under the
                                                // invariant culture. That allows a thousands
                                                // separator, exponent and parentheses: "1,234.50"
                                                // gives 1234.5 and "(100)" gives -100. An empty cell
                                                // fails the parse and is recorded as an error.
                                                if (Double.TryParse(Convert.ToString(value), NumberStyles.Any,
                                                CultureInfo.InvariantCulture, out var n1))
                                                {
                                                    Obj.TURNOVR = n1; // TURN_OVER_AUDITED
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid TURN_OVER_AUDITED. Must be a valid number.";
                                                }
                                            }

                                            if (col == 18)
                                            {
                                                if (Double.TryParse(Convert.ToString(value), NumberStyles.Any,
               CultureInfo.InvariantCulture, out var n2))
                                                {
                                                    Obj.TURN_OVER_PROVISINAL = n2; // TURN_OVER_PROVISINAL
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid TURN_OVER_PROVISINAL. Must be a valid number.";
                                                }                                                
                                            }

                                            if (col == 19)
                                            {
                                                if (Double.TryParse(Convert.ToString(value), NumberStyles.Any,
                                                CultureInfo.InvariantCulture, out var n3))
                                                {
                                                    Obj.NETWORTH = n3; // NETWORTH
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid NetWorth. Must be a valid number.";
                                                }

                                            }

                                            _logger.Information("passed coloums/ExportToExcelSubsidiaryMaster");

                                            // These audit values are the same for every row of one
                                            // upload: the row is marked open, takes the posted
                                            // reporting date, and is stamped with the current time
                                            // and the session LoginId. They are reassigned on each
                                            // column pass.
                                            Obj.ISOPEN = true;
                                            Obj.REPORTING_DATE = RtpDate;
                                            Obj.CREATION_DATE = DateTime.Now;
                                            Obj.CREATED_BY = HttpContext.Session.GetString("LoginId");

                                            // Each failing cell adds one entry holding the sheet
                                            // row, the column number, the raw value as text and
                                            // the message.
                                            if (isError)
                                            {
                                                error.Row = row;
                                                error.Col = col;
                                                error.Value = Convert.ToString(value);
                                                error.Error = errorvalue;
                                                errors.Add(error);
                                            }
                                        }
                                        // A row object joins the import list only if no error
                                        // stands once its column loop ends. Because any recorded
                                        // error anywhere aborts the import at the next step, rows
                                        // reach the import only from sheets with no errors at all.
                                        if (!isError)
                                        {
                                            _logger.Information("passed error/ExportToExcelSubsidiaryMaster");
                                            ojSubsidiaryMaster.Add(Obj);
                                        }
                                    }
                                }
                                // Error rows start at sheet row 2, so the first error's row number
                                // is above zero whenever the list has entries. Any single cell
                                // error therefore produces the error workbook and stops before
                                // anything is deleted.
                                if (errors.Select(x => x.Row).FirstOrDefault() > 0)
                                {
                                    // Error workbook layout: one sheet named Errors, with a bold
                                    // centred header row of Row, Col, Value and Error, then one
                                    // line per failed cell from row 2 down.
                                    ExcelPackage excel1 = new ExcelPackage();
                                    var workSheet1 = excel1.Workbook.Worksheets.Add("Errors");
                                    workSheet1.TabColor = System.Drawing.Color.Black;
                                    workSheet1.DefaultRowHeight = 12;
                                    workSheet1.Row(1).Height = 20;
                                    workSheet1.Row(1).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                                    workSheet1.Row(1).Style.Font.Bold = true;
                                    //header
                                    workSheet1.Cells[1, 1].Value = "Row";
                                    workSheet1.Cells[1, 2].Value = "Col";
                                    workSheet1.Cells[1, 3].Value = "Value";
                                    workSheet1.Cells[1, 4].Value = "Error";

                                    int index = 2;
                                    //inserting rows
                                    foreach (var err in errors)
                                    {
                                        workSheet1.Cells[index, 1].Value = err.Row;
                                        workSheet1.Cells[index, 2].Value = err.Col;
                                        workSheet1.Cells[index, 3].Value = err.Value;
                                        workSheet1.Cells[index, 4].Value = err.Error;
                                        index++;
                                    }
                                    //autofitting
                                    workSheet1.Column(1).AutoFit();
                                    workSheet1.Column(2).AutoFit();
                                    workSheet1.Column(3).AutoFit();
                                    workSheet1.Column(4).AutoFit();

                                    // The workbook is saved as ExcelErrors.xlsx in the upload
                                    // folder, which is the exact path DownloadExcelError reads and
                                    // then deletes. FileMode.Create replaces any earlier copy.
                                    string excelPath = Path.Combine(path, "ExcelErrors.xlsx");

                                    //opening excel
                                    using (FileStream stream = new FileStream(excelPath, FileMode.Create))
                                        stream.Write(excel1.GetAsByteArray());
                                    // isValidationError true separates this case from plain
                                    // failures. The response does not carry the error list itself,
                                    // only the message.
                                    return Json(new { success = false, message = "Invalid content found in excel file", isValidationError = true });
                                }

                                // An error-free sheet with no data rows, for example only a
                                // header, returns "No master data available for import!" without
                                // touching stored data.
                                if (ojSubsidiaryMaster.Count > 0)
                                {
                                    _logger.Information("invalid ListToDataTable/ExportToExcelSubsidiaryMaster");
                                    DataTable maindt = ClsCommonMethods.ListToDataTable(ojSubsidiaryMaster);
                                    // CheckMasterTable and CreateMasterTable are called
                                    // unqualified through the using static import of
                                    // ClsCommonMethods. A failed create stops the import before
                                    // any deletion.
                                    bool isMasterTable = CheckMasterTable(MasterFlag);
                                    if (!isMasterTable)
                                    {
                                        _logger.Information("invalid CreateMasterTable/ExportToExcelSubsidiaryMaster");
                                        var istableCreated = CreateMasterTable(MasterFlag);
                                        if (!istableCreated)
                                        {
                                            return Json(new { success = false, message = "Error while creating subsidiary master table!" });
                                        }
                                    }
                                    // Subsidiary rows are deleted for the session SubType, passed
                                    // as stored without pipe-to-comma conversion. The deletion
                                    // must succeed before the import is attempted; a false result
                                    // ends with the deletion error message.
                                    var isdeleted = ClsCommonMethods.DeleteSubMasterData(HttpContext.Session.GetString("SubType"));
                                    if (isdeleted)
                                    {
                                        _logger.Information("invalid DeleteSubMasterData/ExportToExcelSubsidiaryMaster");
                                        // ImportMasterBulkData's result feeds
                                        // ImportMasterBulkDataToTable along with the reporting
                                        // date, flag and SubType. A returned table with any rows
                                        // is treated as import failure.
                                        var lstresult = ImportMasterBulkData(maindt, MasterFlag);
                                        var Stagingdt = ImportMasterBulkDataToTable(lstresult, RtpDate, MasterFlag, HttpContext.Session.GetString("SubType"));

                                        if (Stagingdt.Rows.Count > 0)
                                        {
                                            // The staging rows are written into ExcelErrors.xlsx
                                            // by ExportToExcelValidation, and isValidationError
                                            // true lets the client fetch them through
                                            // DownloadExcelError. The file-result value of that
                                            // call is not used.
                                            ExportToExcelValidation(Stagingdt);
                                            _logger.Information("invalid ExportToExcelValidation/ExportToExcelSubsidiaryMaster");
                                            return Json(new { success = false, message = "Error while importing subsidiary master data!", isValidationError = true });
                                        }
                                        else
                                        {
                                            return Json(new { success = true, message = "Subsidiary master data imported successfully!", isValidationError = false });
                                        }

                                    }
                                    return Json(new { success = false, message = "Error while deleting subsidiary master data!" });
                                }
                                return Json(new { success = false, message = "No master data available for import!" });
                            }

                            // Currency rate layout: 1 code, 2 name, 3 accounting year end period,
                            // 4 PERIOD, 5 average rate, 6 closing rate, 7 opening rate, 8 YEAR, 9
                            // from date, 10 to date.
                            if (MasterFlag == 2)
                            {
                                var ojCurrencyMaster = new List<IdealModel.CurrencyRateMaster>();
                                for (int row = rowStart; row <= rowEnd; row++)
                                {
                                    var checkRow = workSheet.Cells[row, 1].Value;
                                    if (checkRow != null && !string.IsNullOrWhiteSpace(Convert.ToString(checkRow)))
                                    {
                                        IdealModel.CurrencyRateMaster Obj = new IdealModel.CurrencyRateMaster();
                                        for (int col = 1; col <= colEnd; col++)
                                        {
                                            error = new ExcelErrors();
                                            string errorvalue = "";
                                            isError = false;
                                            var value = workSheet.Cells[row, col].Value;
                                            // The first null cell ends this row's column loop, so
                                            // later columns are neither read nor validated. For
                                            // example, a blank column 5 leaves all three rates and
                                            // both dates at their model defaults, and no error is
                                            // recorded for them.
                                            if (value == null && string.IsNullOrWhiteSpace(Convert.ToString(value))) { break; }
                                            if (col == 1)
                                            {
                                                if (value != null)
                                                {
                                                    // Currency code, currency name and the accounting
                                                    // year end period (columns 1–3) must pass the
                                                    // letters-only check and are stored trimmed, without
                                                    // SanitizeAndEncode.
                                                    if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), true, false, false, false))
                                                    {
                                                        Obj.CURRENCY_CODE = Convert.ToString(value).Trim(); // CURRENCY_CODE
                                                    }
                                                    else
                                                    {
                                                        isError = true;
                                                        errorvalue = "Invalid CURRENCY_CODE. Only Characters are allowed";

                                                    }

                                                }

                                            }
                                            if (col == 2)
                                            {
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), true, false, false, false))
                                                {
                                                    Obj.CURRENCY_NAME = Convert.ToString(value).Trim(); // CURRENCY_NAME
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid CURRENCY_NAME. Only Characters are allowed";

                                                }
                                            }
                                            if (col == 3)
                                            {
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), true, false, false, false))
                                                {
                                                    Obj.ACCOUNTING_YEAR_END_PERIOD = Convert.ToString(value).Trim(); // ACCOUNTING_YEAR_END_PERIOD
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid ACCOUNTING_YEAR_END_PERIOD. Only Characters are allowed";

                                                }
                                            }

                                            if (col == 4)
                                            {
                                                // PERIOD must pass the alphanumeric check, so a
                                                // value mixing letters and digits is accepted.
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), false, false, false, true))
                                                {
                                                    Obj.PERIOD = Convert.ToString(value).Trim(); // PERIOD
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid PERIOD.  Only alphanumeric values are allowed";
                                                }
                                            }
                                            if (col == 5)
                                            {
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), false, false, true, false))
                                                {
                                                    Obj.AVERAGE_RATE = Convert.ToDouble(value); // AVERAGE_RATE
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid AVERAGE_RATE.";

                                                }

                                            }
                                            if (col == 6)
                                            {
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), false, false, true, false))
                                                {
                                                    Obj.CLOSING_RATE = Convert.ToDouble(value); // CLOSING_RATE
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid CLOSING_RATE.";

                                                }

                                            }
                                            if (col == 7)
                                            {
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), false, false, true, false))
                                                {
                                                    Obj.OPENING_RATE = Convert.ToDouble(value); // OPENING_RATE
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid OPENING_RATE.";

                                                }

                                            }
                                            if (col == 8)
                                            {
                                                // YEAR must parse as an int and lie between 1000 and
                                                // 9999, so only four-digit years pass. For example,
                                                // 999, 12345 and "20x4" are all rejected with
                                                // "Invalid YEAR.". The accepted value is stored as
                                                // text.
                                                int year;
                                                bool result = int.TryParse(Convert.ToString(value), out year);
                                                if (result)
                                                {
                                                    if (year >= 1000 && year <= 9999)
                                                    {
                                                        Obj.YEAR = year.ToString(); // YEAR
                                                    }
                                                    else
                                                    {
                                                        isError = true;
                                                        errorvalue = "Invalid YEAR.";

                                                    }

                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid YEAR.";

                                                }
                                            }
                                            if (col == 9)
                                            {
                                                if (value != null)
                                                {
                                                    // A numeric cell is read as an OLE Automation date
                                                    // and formatted as dd/MM/yyyy, while any other value
                                                    // is taken as text. Either form is passed through
                                                    // SanitizeAndEncode and then parsed against
                                                    // dd-MMM-yy, dd-MMM-yyyy or dd/MM/yyyy using en-GB
                                                    // conventions, so day comes before month.
                                                    string tempValue = CommonClass.ClsCommonSanitization.SanitizeAndEncode(value is double oaDate ? DateTime.FromOADate(oaDate).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) : Convert.ToString(value));
                                                    if (DateTime.TryParseExact(tempValue, new[] { "dd-MMM-yy", "dd-MMM-yyyy", "dd/MM/yyyy" }, new CultureInfo("en-GB"), DateTimeStyles.None, out var dateValue))
                                                    {
                                                        // The parsed date is normalised by formatting it as
                                                        // dd-MMM-yyyy and parsing that text back, which
                                                        // leaves only the calendar date.
                                                        Obj.FROMDATE = DateTime.ParseExact(dateValue.ToString("dd-MMM-yyyy"), "dd-MMM-yyyy", CultureInfo.InvariantCulture);
                                                    }
                                                    else
                                                    {
                                                        isError = true;
                                                        errorvalue = "from date format is not valid.";

                                                    }
                                                }
                                            }
                                            if (col == 10)
                                            {
                                                if (value != null)
                                                {
                                                    // The to-date follows the same conversion and
                                                    // accepted formats as the from-date above. A value
                                                    // matching none of the formats is reported with its
                                                    // own message.
                                                    string tempValue = CommonClass.ClsCommonSanitization.SanitizeAndEncode(value is double oaDate ? DateTime.FromOADate(oaDate).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) : Convert.ToString(value));
                                                    if (DateTime.TryParseExact(tempValue, new[] { "dd-MMM-yy", "dd-MMM-yyyy", "dd/MM/yyyy" }, new CultureInfo("en-GB"), DateTimeStyles.None, out var dateValue))
                                                    {
                                                        Obj.TODATE = DateTime.ParseExact(dateValue.ToString("dd-MMM-yyyy"), "dd-MMM-yyyy", CultureInfo.InvariantCulture);
                                                    }
                                                    else
                                                    {
                                                        isError = true;
                                                        errorvalue = "To date format is not valid.";

                                                    }
                                                }
                                            }
                                            // Every imported currency row is stored as active
                                            // (ISACTIVE 1), whatever the sheet holds.
                                            Obj.ISACTIVE = 1; // Active
                                            if (isError)
                                            {
                                                error.Row = row;
                                                error.Col = col;
                                                error.Value = Convert.ToString(value);
                                                error.Error = errorvalue;
                                                errors.Add(error);
                                            }
                                        }
                                        if (!isError)
                                        {
                                            ojCurrencyMaster.Add(Obj);
                                        }
                                    }
                                }
                                // Same error-workbook path as the subsidiary import: any error
                                // writes ExcelErrors.xlsx and returns isValidationError true, with
                                // no deletion.
                                if (errors.Select(x => x.Row).FirstOrDefault() > 0)
                                {
                                    ExcelPackage excel1 = new ExcelPackage();
                                    var workSheet1 = excel1.Workbook.Worksheets.Add("Errors");
                                    workSheet1.TabColor = System.Drawing.Color.Black;
                                    workSheet1.DefaultRowHeight = 12;
                                    workSheet1.Row(1).Height = 20;
                                    workSheet1.Row(1).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                                    workSheet1.Row(1).Style.Font.Bold = true;
                                    //header
                                    workSheet1.Cells[1, 1].Value = "Row";
                                    workSheet1.Cells[1, 2].Value = "Col";
                                    workSheet1.Cells[1, 3].Value = "Value";
                                    workSheet1.Cells[1, 4].Value = "Error";

                                    int index = 2;
                                    //inserting rows
                                    foreach (var err in errors)
                                    {
                                        workSheet1.Cells[index, 1].Value = err.Row;
                                        workSheet1.Cells[index, 2].Value = err.Col;
                                        workSheet1.Cells[index, 3].Value = err.Value;
                                        workSheet1.Cells[index, 4].Value = err.Error;
                                        index++;
                                    }
                                    //autofitting
                                    workSheet1.Column(1).AutoFit();
                                    workSheet1.Column(2).AutoFit();
                                    workSheet1.Column(3).AutoFit();
                                    workSheet1.Column(4).AutoFit();

                                    string excelPath = Path.Combine(path, "ExcelErrors.xlsx");

                                    //opening excel
                                    using (FileStream stream = new FileStream(excelPath, FileMode.Create))
                                        stream.Write(excel1.GetAsByteArray());
                                    return Json(new { success = false, message = "Invalid content found in excel file", isValidationError = true });
                                }
                                else
                                {
                                    // SR_NO is renumbered from 1 in sheet order, replacing
                                    // anything the model held. Three imported rows become 1, 2 and
                                    // 3.
                                    if (ojCurrencyMaster.Count > 0)
                                    {
                                        int j = 0;
                                        foreach (IdealModel.CurrencyRateMaster currencyMaster in ojCurrencyMaster)
                                        {
                                            currencyMaster.SR_NO = j + 1;
                                            j++;
                                        }
                                        DataTable maindt = ClsCommonMethods.ListToDataTable(ojCurrencyMaster);

                                        // DeleteAllMasterData takes only the flag, so the delete
                                        // is not scoped by SubType, unlike the subsidiary import.
                                        // It must succeed before the bulk import runs.
                                        var isdeleted = ClsCommonMethods.DeleteAllMasterData(MasterFlag);
                                        if (isdeleted)
                                        {
                                            var lstresult = ImportMasterBulkData(maindt, MasterFlag);
                                            var Stagingdt = ImportMasterBulkDataToTable(lstresult, RtpDate, MasterFlag, HttpContext.Session.GetString("SubType"));

                                            // A non-empty staging result reports failure here
                                            // without writing an error workbook, and the response
                                            // has no isValidationError field.
                                            if (Stagingdt.Rows.Count > 0)
                                            {
                                                return Json(new { success = false, message = "Error while importing subsidiary master data!" });
                                            }
                                            else
                                            {
                                                return Json(new { success = true, message = "Currency rate master data imported successfully!" });
                                            }

                                        }
                                        return Json(new { success = false, message = "Error while deleting currency master data!" });
                                    }
                                    return Json(new { success = false, message = "No master data available for import!" });
                                }
                            }

                            // Half-year import reads only column 1 as REPORTING_HEAD, which must
                            // pass the letters-only check and is stored sanitized. Other used
                            // columns are visited but ignored.
                            if (MasterFlag == 3)
                            {
                                var ojHalfYearReport = new List<IdealModel.HalfYearReport>();
                                for (int row = rowStart; row <= rowEnd; row++)
                                {
                                    IdealModel.HalfYearReport Obj = new IdealModel.HalfYearReport();
                                    var checkRow = workSheet.Cells[row, 1].Value;
                                    if (checkRow != null && !string.IsNullOrWhiteSpace(Convert.ToString(checkRow)))
                                    {
                                        for (int col = 1; col <= colEnd; col++)
                                        {
                                            var value = workSheet.Cells[row, col].Value;
                                            error = new ExcelErrors();
                                            string errorvalue = "";
                                            isError = false;
                                            if (col == 1)
                                            {
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), true, false, false, false))
                                                {
                                                    Obj.REPORTING_HEAD = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value)); // REPORTING_HEAD
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid REPORTING_HEAD. Only Characters are allowed";

                                                }
                                            }

                                            if (isError)
                                            {
                                                error.Row = row;
                                                error.Col = col;
                                                error.Value = Convert.ToString(value);
                                                error.Error = errorvalue;
                                                errors.Add(error);
                                            }
                                        }
                                        if (!isError)
                                        {
                                            ojHalfYearReport.Add(Obj);
                                        }
                                    }
                                }
                                // Any recorded REPORTING_HEAD error produces the same Errors
                                // workbook and isValidationError response as the other flags.
                                if (errors.Select(x => x.Row).FirstOrDefault() > 0)
                                {
                                    ExcelPackage excel1 = new ExcelPackage();
                                    var workSheet1 = excel1.Workbook.Worksheets.Add("Errors");
                                    workSheet1.TabColor = System.Drawing.Color.Black;
                                    workSheet1.DefaultRowHeight = 12;
                                    workSheet1.Row(1).Height = 20;
                                    workSheet1.Row(1).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                                    workSheet1.Row(1).Style.Font.Bold = true;
                                    //header
                                    workSheet1.Cells[1, 1].Value = "Row";
                                    workSheet1.Cells[1, 2].Value = "Col";
                                    workSheet1.Cells[1, 3].Value = "Value";
                                    workSheet1.Cells[1, 4].Value = "Error";

                                    int index = 2;
                                    //inserting rows
                                    foreach (var err in errors)
                                    {
                                        workSheet1.Cells[index, 1].Value = err.Row;
                                        workSheet1.Cells[index, 2].Value = err.Col;
                                        workSheet1.Cells[index, 3].Value = err.Value;
                                        workSheet1.Cells[index, 4].Value = err.Error;
                                        index++;
                                    }
                                    //autofitting
                                    workSheet1.Column(1).AutoFit();
                                    workSheet1.Column(2).AutoFit();
                                    workSheet1.Column(3).AutoFit();
                                    workSheet1.Column(4).AutoFit();

                                    string excelPath = Path.Combine(path, "ExcelErrors.xlsx");

                                    //opening excel
                                    using (FileStream stream = new FileStream(excelPath, FileMode.Create))
                                        stream.Write(excel1.GetAsByteArray());
                                    return Json(new { success = false, message = "Invalid content found in excel file", isValidationError = true });
                                }
                                else
                                {
                                    if (ojHalfYearReport.Count > 0)
                                    {
                                        // The half-year rows replace the whole master: all
                                        // existing rows are deleted by flag, then the bulk import
                                        // runs.
                                        DataTable maindt = ClsCommonMethods.ListToDataTable(ojHalfYearReport);

                                        var isdeleted = ClsCommonMethods.DeleteAllMasterData(MasterFlag);
                                        if (isdeleted)
                                        {
                                            var lstresult = ImportMasterBulkData(maindt, MasterFlag);
                                            var Stagingdt = ImportMasterBulkDataToTable(lstresult, RtpDate, MasterFlag, HttpContext.Session.GetString("SubType"));

                                            if (Stagingdt.Rows.Count > 0)
                                            {
                                                return Json(new { success = false, message = "Error while importing halfyear report  master data!" });
                                            }
                                            else
                                            {
                                                return Json(new { success = true, message = "Halfyear report master data imported successfully!" });
                                            }

                                        }
                                        return Json(new { success = false, message = "Error while deleting halfyear report master data!" });
                                    }
                                    return Json(new { success = false, message = "No master data available for import!" });
                                }
                            }

                            // Relationship import needs at least two used columns. A narrower
                            // sheet is rejected as a format error before any row is read.
                            if (MasterFlag == 4)
                            {
                                int colEnd2 = 2;
                                if (colEnd < colEnd2)
                                {
                                    return Json(new { success = false, message = "Invalid file format.", isValidationError = false });
                                }


                                var ojRelationshipMaster = new List<IdealModel.Relationship>();
                                for (int row = rowStart; row <= rowEnd; row++)
                                {
                                    IdealModel.Relationship Obj = new IdealModel.Relationship();
                                    var checkRow = workSheet.Cells[row, 1].Value;
                                    if (checkRow != null && !string.IsNullOrWhiteSpace(Convert.ToString(checkRow)))
                                    {
                                        for (int col = 1; col <= colEnd; col++)
                                        {
                                            var value = workSheet.Cells[row, col].Value;
                                            error = new ExcelErrors();
                                            string errorvalue = "";
                                            isError = false;
                                            if (col == 1)
                                            {
                                                // RELATIONSHIP is checked with the alphanumeric
                                                // option set and stored sanitized. Column 2,
                                                // DESCRIPTION, is sanitized but not validated.
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), false, false, false, true))
                                                {
                                                    Obj.RELATIONSHIP = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value)); // RELATIONSHIP
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid RELATIONSHIP. Only Characters are allowed";

                                                }
                                            }

                                            if (col == 2)
                                            {
                                                Obj.DESCRIPTION = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value));// DESCRIPTION
                                            }

                                            if (isError)
                                            {
                                                error.Row = row;
                                                error.Col = col;
                                                error.Value = Convert.ToString(value);
                                                error.Error = errorvalue;
                                                errors.Add(error);
                                            }
                                        }
                                        if (!isError)
                                        {
                                            ojRelationshipMaster.Add(Obj);
                                        }
                                    }
                                }
                                // Relationship cell errors are reported through the same Errors
                                // workbook written to the upload folder.
                                if (errors.Select(x => x.Row).FirstOrDefault() > 0)
                                {
                                    ExcelPackage excel1 = new ExcelPackage();
                                    var workSheet1 = excel1.Workbook.Worksheets.Add("Errors");
                                    workSheet1.TabColor = System.Drawing.Color.Black;
                                    workSheet1.DefaultRowHeight = 12;
                                    workSheet1.Row(1).Height = 20;
                                    workSheet1.Row(1).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                                    workSheet1.Row(1).Style.Font.Bold = true;
                                    //header
                                    workSheet1.Cells[1, 1].Value = "Row";
                                    workSheet1.Cells[1, 2].Value = "Col";
                                    workSheet1.Cells[1, 3].Value = "Value";
                                    workSheet1.Cells[1, 4].Value = "Error";

                                    int index = 2;
                                    //inserting rows
                                    foreach (var err in errors)
                                    {
                                        workSheet1.Cells[index, 1].Value = err.Row;
                                        workSheet1.Cells[index, 2].Value = err.Col;
                                        workSheet1.Cells[index, 3].Value = err.Value;
                                        workSheet1.Cells[index, 4].Value = err.Error;
                                        index++;
                                    }
                                    //autofitting
                                    workSheet1.Column(1).AutoFit();
                                    workSheet1.Column(2).AutoFit();
                                    workSheet1.Column(3).AutoFit();
                                    workSheet1.Column(4).AutoFit();

                                    string excelPath = Path.Combine(path, "ExcelErrors.xlsx");

                                    //opening excel
                                    using (FileStream stream = new FileStream(excelPath, FileMode.Create))
                                        stream.Write(excel1.GetAsByteArray());
                                    return Json(new { success = false, message = "Invalid content found in excel file", isValidationError = true });
                                }
                                else
                                {
                                    if (ojRelationshipMaster.Count > 0)
                                    {
                                        // Relationship rows are renumbered 1..n in sheet order
                                        // before conversion to a DataTable, as with currency
                                        // rates.
                                        int j = 0;
                                        foreach (IdealModel.Relationship relationship in ojRelationshipMaster)
                                        {
                                            relationship.SR_NO = j + 1;
                                            j++;
                                        }
                                        DataTable maindt = ClsCommonMethods.ListToDataTable(ojRelationshipMaster);

                                        // All relationship rows are deleted by flag before the
                                        // import; a failed delete returns its own message and
                                        // nothing is imported.
                                        var isdeleted = ClsCommonMethods.DeleteAllMasterData(MasterFlag);
                                        if (isdeleted)
                                        {
                                            var lstresult = ImportMasterBulkData(maindt, MasterFlag);
                                            var Stagingdt = ImportMasterBulkDataToTable(lstresult, RtpDate, MasterFlag, HttpContext.Session.GetString("SubType"));

                                            if (Stagingdt.Rows.Count > 0)
                                            {
                                                return Json(new { success = false, message = "Error while importing relationship  master data!" });
                                            }
                                            else
                                            {
                                                return Json(new { success = true, message = "Relationship master data imported successfully!" });
                                            }

                                        }
                                        return Json(new { success = false, message = "Error while deleting relationship master data!" });
                                    }
                                    return Json(new { success = false, message = "No master data available for import!" });
                                }
                            }

                            // ACM reporting import reads column 1 only, as DESCRIPTION after
                            // SanitizeAndEncode. A blank first cell never reaches this point
                            // because the row check skips such rows.
                            if (MasterFlag == 5)
                            {
                                var ojACMMaster = new List<IdealModel.ACMReporting>();
                                for (int row = rowStart; row <= rowEnd; row++)
                                {
                                    IdealModel.ACMReporting Obj = new IdealModel.ACMReporting();
                                    var checkRow = workSheet.Cells[row, 1].Value;
                                    if (checkRow != null && !string.IsNullOrWhiteSpace(Convert.ToString(checkRow)))
                                    {
                                        for (int col = 1; col <= colEnd; col++)
                                        {
                                            var value = workSheet.Cells[row, col].Value;
                                            error = new ExcelErrors();
                                            string errorvalue = "";
                                            isError = false;

                                            if (col == 1)
                                            {
                                                if (Convert.ToString(value) != null)
                                                {
                                                    Obj.DESCRIPTION = CommonClass.ClsCommonSanitization.SanitizeAndEncode(Convert.ToString(value)); // DESCRIPTION
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid DESCRIPTION.";

                                                }
                                            }

                                            if (isError)
                                            {
                                                error.Row = row;
                                                error.Col = col;
                                                error.Value = Convert.ToString(value);
                                                error.Error = errorvalue;
                                                errors.Add(error);
                                            }
                                        }
                                        if (!isError)
                                        {
                                            ojACMMaster.Add(Obj);
                                        }
                                    }
                                }
                                // Any error for this flag produces the same Errors workbook and
                                // isValidationError response.
                                if (errors.Select(x => x.Row).FirstOrDefault() > 0)
                                {
                                    ExcelPackage excel1 = new ExcelPackage();
                                    var workSheet1 = excel1.Workbook.Worksheets.Add("Errors");
                                    workSheet1.TabColor = System.Drawing.Color.Black;
                                    workSheet1.DefaultRowHeight = 12;
                                    workSheet1.Row(1).Height = 20;
                                    workSheet1.Row(1).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                                    workSheet1.Row(1).Style.Font.Bold = true;
                                    //header
                                    workSheet1.Cells[1, 1].Value = "Row";
                                    workSheet1.Cells[1, 2].Value = "Col";
                                    workSheet1.Cells[1, 3].Value = "Value";
                                    workSheet1.Cells[1, 4].Value = "Error";

                                    int index = 2;
                                    //inserting rows
                                    foreach (var err in errors)
                                    {
                                        workSheet1.Cells[index, 1].Value = err.Row;
                                        workSheet1.Cells[index, 2].Value = err.Col;
                                        workSheet1.Cells[index, 3].Value = err.Value;
                                        workSheet1.Cells[index, 4].Value = err.Error;
                                        index++;
                                    }
                                    //autofitting
                                    workSheet1.Column(1).AutoFit();
                                    workSheet1.Column(2).AutoFit();
                                    workSheet1.Column(3).AutoFit();
                                    workSheet1.Column(4).AutoFit();

                                    string excelPath = Path.Combine(path, "ExcelErrors.xlsx");

                                    //opening excel
                                    using (FileStream stream = new FileStream(excelPath, FileMode.Create))
                                        stream.Write(excel1.GetAsByteArray());
                                    return Json(new { success = false, message = "Invalid content found in excel file", isValidationError = true });
                                }
                                else
                                {
                                    if (ojACMMaster.Count > 0)
                                    {
                                        // ACM reporting rows are numbered 1..n in sheet order
                                        // before conversion.
                                        int j = 0;
                                        foreach (IdealModel.ACMReporting acmReporting in ojACMMaster)
                                        {
                                            acmReporting.SR_NO = j + 1;
                                            j++;
                                        }
                                        DataTable maindt = ClsCommonMethods.ListToDataTable(ojACMMaster);
                                        // Like the subsidiary import, this flag ensures its table
                                        // exists first. A failed create returns before anything is
                                        // deleted.
                                        bool isMasterTable = CheckMasterTable(MasterFlag);
                                        if (!isMasterTable)
                                        {
                                            var istableCreated = CreateMasterTable(MasterFlag);
                                            if (!istableCreated)
                                            {
                                                return Json(new { success = false, message = "Error while creating ACMReporting master table!" });
                                            }
                                        }
                                        // All existing ACM reporting rows are removed by flag,
                                        // then the renumbered rows are imported through the
                                        // staging step.
                                        var isdeleted = ClsCommonMethods.DeleteAllMasterData(MasterFlag);
                                        if (isdeleted)
                                        {
                                            var lstresult = ImportMasterBulkData(maindt, MasterFlag);
                                            var Stagingdt = ImportMasterBulkDataToTable(lstresult, RtpDate, MasterFlag, HttpContext.Session.GetString("SubType"));

                                            if (Stagingdt.Rows.Count > 0)
                                            {
                                                return Json(new { success = false, message = "Error while importing ACMReporting  master data!" });
                                            }
                                            else
                                            {
                                                return Json(new { success = true, message = "ACMReporting master data imported successfully!" });
                                            }

                                        }
                                        return Json(new { success = false, message = "Error while deleting ACMReporting master data!" });
                                    }
                                    return Json(new { success = false, message = "No master data available for import!" });
                                }
                            }
                            // ACM exception layout: 1 PARTY_NAME, 2 PARTY_ENTITY_CODE, 3
                            // COUNTERPARTY_NAME and 4 COUNTERPARTY_ENTITY_CODE, each passing the
                            // alphanumeric check and stored unencoded, then 5 RIL_APPROVAL as an
                            // integer.
                            if (MasterFlag == 6)
                            {
                                var ojApprovalMaster = new List<IdealModel.ACMExceptionMaster>();
                                for (int row = rowStart; row <= rowEnd; row++)
                                {
                                    IdealModel.ACMExceptionMaster Obj = new IdealModel.ACMExceptionMaster();
                                    var checkRow = workSheet.Cells[row, 1].Value;
                                    if (checkRow != null && !string.IsNullOrWhiteSpace(Convert.ToString(checkRow)))
                                    {
                                        for (int col = 1; col <= colEnd; col++)
                                        {
                                            error = new ExcelErrors();
                                            string errorvalue = "";
                                            isError = false;
                                            var value = workSheet.Cells[row, col].Value;
                                            if (col == 1)
                                            {
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), false, false, false, true))
                                                {
                                                    Obj.PARTY_NAME = Convert.ToString(value); // PARTY_NAME
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid PARTY_NAME . Only alphanumeric values are allowed";

                                                }
                                            }

                                            if (col == 2)
                                            {
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), false, false, false, true))
                                                {
                                                    Obj.PARTY_ENTITY_CODE = Convert.ToString(value); // PARTY_ENTITY_CODE
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid ENTITY_CODE 1 . Only alphanumeric values are allowed";

                                                }
                                            }

                                            if (col == 3)
                                            {
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), false, false, false, true))
                                                {
                                                    Obj.COUNTERPARTY_NAME = Convert.ToString(value); // COUNTERPARTY_NAME
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid COUNTERPARTY_NAME. Only alphanumeric values are allowed";

                                                }
                                            }

                                            if (col == 4)
                                            {
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), false, false, false, true))
                                                {
                                                    Obj.COUNTERPARTY_ENTITY_CODE = Convert.ToString(value); // COUNTERPARTY_ENTITY_CODE
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid ENTITY_CODE 2. Only alphanumeric values are allowed";

                                                }
                                            }

                                            if (col == 5)
                                            {
                                                int SelectionType;
                                                // RIL_APPROVAL must parse as an int, so "12" passes
                                                // while "1.5" or "yes" is recorded as an error. A
                                                // whole-number numeric cell such as 1 passes too,
                                                // because it converts to the text "1".
                                                bool result = int.TryParse(Convert.ToString(value), out SelectionType);
                                                if (result)
                                                {
                                                    Obj.RIL_APPROVAL = Convert.ToInt32(value); // HO_APPROVAL
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid HO_APPROVAL. Only Numeric values are allowed";

                                                }

                                            }

                                            if (isError)
                                            {
                                                error.Row = row;
                                                error.Col = col;
                                                error.Value = Convert.ToString(value);
                                                error.Error = errorvalue;
                                                errors.Add(error);
                                            }
                                        }
                                        if (!isError)
                                        {
                                            ojApprovalMaster.Add(Obj);
                                        }
                                    }
                                }
                                // Exception-master cell errors follow the shared pattern: write
                                // the Errors workbook and stop before deletion.
                                if (errors.Select(x => x.Row).FirstOrDefault() > 0)
                                {
                                    ExcelPackage excel1 = new ExcelPackage();
                                    var workSheet1 = excel1.Workbook.Worksheets.Add("Errors");
                                    workSheet1.TabColor = System.Drawing.Color.Black;
                                    workSheet1.DefaultRowHeight = 12;
                                    workSheet1.Row(1).Height = 20;
                                    workSheet1.Row(1).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                                    workSheet1.Row(1).Style.Font.Bold = true;
                                    //header
                                    workSheet1.Cells[1, 1].Value = "Row";
                                    workSheet1.Cells[1, 2].Value = "Col";
                                    workSheet1.Cells[1, 3].Value = "Value";
                                    workSheet1.Cells[1, 4].Value = "Error";

                                    int index = 2;
                                    //inserting rows
                                    foreach (var err in errors)
                                    {
                                        workSheet1.Cells[index, 1].Value = err.Row;
                                        workSheet1.Cells[index, 2].Value = err.Col;
                                        workSheet1.Cells[index, 3].Value = err.Value;
                                        workSheet1.Cells[index, 4].Value = err.Error;
                                        index++;
                                    }
                                    //autofitting
                                    workSheet1.Column(1).AutoFit();
                                    workSheet1.Column(2).AutoFit();
                                    workSheet1.Column(3).AutoFit();
                                    workSheet1.Column(4).AutoFit();

                                    string excelPath = Path.Combine(path, "ExcelErrors.xlsx");

                                    //opening excel
                                    using (FileStream stream = new FileStream(excelPath, FileMode.Create))
                                        stream.Write(excel1.GetAsByteArray());
                                    return Json(new { success = false, message = "Invalid content found in excel file", isValidationError = true });
                                }
                                else
                                {
                                    if (ojApprovalMaster.Count > 0)
                                    {
                                        // No SR_NO renumbering happens for this flag before the
                                        // rows are converted and the master is cleared by flag.
                                        DataTable maindt = ClsCommonMethods.ListToDataTable(ojApprovalMaster);

                                        var isdeleted = ClsCommonMethods.DeleteAllMasterData(MasterFlag);
                                        if (isdeleted)
                                        {
                                            var lstresult = ImportMasterBulkData(maindt, MasterFlag);
                                            var Stagingdt = ImportMasterBulkDataToTable(lstresult, RtpDate, MasterFlag, HttpContext.Session.GetString("SubType"));

                                            if (Stagingdt.Rows.Count > 0)
                                            {
                                                return Json(new { success = false, message = "Error while importing subsidiary master data!" });
                                            }
                                            else
                                            {
                                                return Json(new { success = true, message = "ACM Exception master data imported successfully!" });
                                            }

                                        }
                                        return Json(new { success = false, message = "Error while deleting ACM Exception master data!" });
                                    }
                                    return Json(new { success = false, message = "No master data available for import!" });
                                }
                            }

                            // Other-transaction layout: column 1 CONSIDER and column 2
                            // NOT_CONSIDER, both passing the alphanumeric check and stored as
                            // read.
                            if (MasterFlag == 7)
                            {
                                var ojCurrencyMaster = new List<IdealModel.ToBeConsideredMaster>();
                                for (int row = rowStart; row <= rowEnd; row++)
                                {
                                    IdealModel.ToBeConsideredMaster Obj = new IdealModel.ToBeConsideredMaster();
                                    var checkRow = workSheet.Cells[row, 1].Value;
                                    if (checkRow != null && !string.IsNullOrWhiteSpace(Convert.ToString(checkRow)))
                                    {
                                        for (int col = 1; col <= colEnd; col++)
                                        {
                                            error = new ExcelErrors();
                                            string errorvalue = "";
                                            isError = false;
                                            var value = workSheet.Cells[row, col].Value;
                                            if (col == 1)
                                            {
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), false, false, false, true))
                                                {
                                                    Obj.CONSIDER = Convert.ToString(value);                                                        
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid Transaction Type . Only alphanumeric values are allowed";

                                                }
                                            }

                                            if (col == 2)
                                            {
                                                if (CommonClass.ClsCommonSanitization.ValidateInput(Convert.ToString(value), false, false, false, true))
                                                {
                                                    Obj.NOT_CONSIDER = Convert.ToString(value); // NOT_CONSIDER
                                                }
                                                else
                                                {
                                                    isError = true;
                                                    errorvalue = "Invalid Transaction Type  . Only alphanumeric values are allowed";

                                                }
                                            }

                                            if (isError)
                                            {
                                                error.Row = row;
                                                error.Col = col;
                                                error.Value = Convert.ToString(value);
                                                error.Error = errorvalue;
                                                errors.Add(error);
                                            }
                                        }
                                        if (!isError)
                                        {
                                            ojCurrencyMaster.Add(Obj);
                                        }
                                    }
                                }
                                // Any error in either column writes the Errors workbook and aborts
                                // before deletion.
                                if (errors.Select(x => x.Row).FirstOrDefault() > 0)
                                {
                                    ExcelPackage excel1 = new ExcelPackage();
                                    var workSheet1 = excel1.Workbook.Worksheets.Add("Errors");
                                    workSheet1.TabColor = System.Drawing.Color.Black;
                                    workSheet1.DefaultRowHeight = 12;
                                    workSheet1.Row(1).Height = 20;
                                    workSheet1.Row(1).Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                                    workSheet1.Row(1).Style.Font.Bold = true;
                                    //header
                                    workSheet1.Cells[1, 1].Value = "Row";
                                    workSheet1.Cells[1, 2].Value = "Col";
                                    workSheet1.Cells[1, 3].Value = "Value";
                                    workSheet1.Cells[1, 4].Value = "Error";

                                    int index = 2;
                                    //inserting rows
                                    foreach (var err in errors)
                                    {
                                        workSheet1.Cells[index, 1].Value = err.Row;
                                        workSheet1.Cells[index, 2].Value = err.Col;
                                        workSheet1.Cells[index, 3].Value = err.Value;
                                        workSheet1.Cells[index, 4].Value = err.Error;
                                        index++;
                                    }
                                    //autofitting
                                    workSheet1.Column(1).AutoFit();
                                    workSheet1.Column(2).AutoFit();
                                    workSheet1.Column(3).AutoFit();
                                    workSheet1.Column(4).AutoFit();

                                    string excelPath = Path.Combine(path, "ExcelErrors.xlsx");

                                    //opening excel
                                    using (FileStream stream = new FileStream(excelPath, FileMode.Create))
                                        stream.Write(excel1.GetAsByteArray());
                                    return Json(new { success = false, message = "Invalid content found in excel file", isValidationError = true });
                                }
                                else
                                {
                                    if (ojCurrencyMaster.Count > 0)
                                    {
                                        DataTable maindt = ClsCommonMethods.ListToDataTable(ojCurrencyMaster);

                                        // All other-transaction rows are deleted by flag before
                                        // the new rows are imported.
                                        var isdeleted = ClsCommonMethods.DeleteAllMasterData(MasterFlag);
                                        if (isdeleted)
                                        {
                                            var lstresult = ImportMasterBulkData(maindt, MasterFlag);
                                            var Stagingdt = ImportMasterBulkDataToTable(lstresult, RtpDate, MasterFlag, HttpContext.Session.GetString("SubType"));

                                            // Staging rows are written to ExcelErrors.xlsx as in
                                            // the subsidiary import, but the response omits
                                            // isValidationError.
                                            if (Stagingdt.Rows.Count > 0)
                                            {
                                                ExportToExcelValidation(Stagingdt);
                                                return Json(new { success = false, message = "Error while importing subsidiary master data!" });
                                            }
                                            else
                                            {
                                                return Json(new { success = true, message = "Other Transaction master data imported successfully!" });
                                            }

                                        }
                                        return Json(new { success = false, message = "Error while deleting Other Transaction master data!" });
                                    }
                                    return Json(new { success = false, message = "No master data available for import!" });
                                }
                            }
                        }
                        else
                        {
                            // Reached when IsSecureExcelByMagicNumber rejects the uploaded
                            // stream's signature.
                            return Json(new { success = false, message = "File format not matching with the signature of file type." });
                        }
                }

            }
            catch (Exception ex)
            {
                // Any exception, for example an unreadable workbook or a failed write, is logged
                // by message only and ends in the "Invalid File!" response.
                _logger.Error(ex.Message, "Error occured in MasterController/ImportMasterFile");
            }
            // Also reached when MasterFlag matches none of the seven branches, because the flag
            // blocks only return from inside their own branch.
            return Json(new { success = false, message = "Invalid File! Please check file " });
        }

        /// <summary>
        /// Writes the rows of the given table into ExcelErrors.xlsx in the caller's upload folder
        /// for the current day, with a header row taken from the column names. ImportMasterFile
        /// calls it directly and ignores its result; the workbook on disk is what
        /// DownloadExcelError later serves. An empty table writes nothing.
        /// </summary>
        [HttpGet]
        public ActionResult ExportToExcelValidation(DataTable Validation)
        {
            byte[] fileBytes = [];
            try
            {


                DataTable dt = Validation;
                if (dt.Rows.Count > 0)
                {
                    // The path is rebuilt exactly as in ImportMasterFile from the session LoginId
                    // and the current date, so it must run in the same session and on the same day
                    // as the upload that produced the table.
                    string path = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InputPath");
                    path = Path.Combine(path, HttpContext.Session.GetString("LoginId"), DateTime.Now.ToString("dd/MMM/yyyy"));
                    string excelPath = Path.Combine(path, "ExcelErrors.xlsx");

                    ExcelPackage.LicenseContext = LicenseContext.Commercial;
                    // Opening a package on an existing file loads that workbook, and EPPlus throws
                    // when adding a sheet name it already holds. The folder is emptied at the
                    // start of each upload, so this normally creates a fresh file; any exception
                    // is caught below.
                    using (ExcelPackage pck = new ExcelPackage(new FileInfo(excelPath)))
                    {
                        ExcelWorksheet worksheet = pck.Workbook.Worksheets.Add("Sheet1");
                        //Add the headers
                        worksheet.Cells["A1"].LoadFromDataTable(dt, true);

                        // Columns of DateTime type get an explicit date-time number format.
                        // Without it they would show as raw serial numbers.
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            if (dt.Columns[i].DataType == typeof(DateTime))
                            {
                                worksheet.Column(i + 1).Style.Numberformat.Format = "dd-MMM-yyyy HH:mm:ss";
                            }
                        }
                        // Dimension is non-null here because LoadFromDataTable wrote at least the
                        // header row.
                        worksheet.Cells[worksheet.Dimension.Address].AutoFitColumns();


                        // Save writes the package to the FileInfo path given at construction.
                        pck.Save();
                    }



                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occurred in DashboardController/ExportToExcelValidation");
            }
            return File(fileBytes, "application/vnd.ms-excel", "ValidationError.xlsx");
        }
        #endregion

        #region AddUpdate Master
        /// <summary>
        /// Adds or updates one master record from a JSON array posted as Model. Element 0 is the
        /// record key: "0" means add, and anything else updates that record. For example, ["0", …]
        /// inserts a new record, while ["12", …] updates record 12. Subsidiary records go through
        /// AddUpdateSUBMasterData, which returns a table of problem rows; the other flags use
        /// boolean helpers.
        /// </summary>
        [HttpPost]
        public ActionResult AddUpdateMasterData(string Model, int MasterFlag, DateTime Rpt_Date)
        {
            try
            {
                // Newtonsoft yields JSON values as token objects. ToString gives the raw text of a
                // scalar, but an array element becomes multi-line JSON text, which is why element
                // 14 is rewritten below for subsidiaries. Null elements become empty strings.
                var json = Newtonsoft.Json.JsonConvert.DeserializeObject<List<object>>(Model);

                String[] jsonArray = json.Select(item => item?.ToString() ?? string.Empty).ToArray();

                List<string> Segments = new List<string>();

                // An empty array throws IndexOutOfRangeException here, which the catch turns into
                // the generic failure.
                if (jsonArray[0] != "0")
                {
                    
                    if (MasterFlag == 1)
                    {
                        // For subsidiaries, element 14 holds a JSON array of segments. It is
                        // deserialized and joined with commas, so ["A","B"] becomes "A,B" before
                        // the helper sees it.
                        if (json[14] != null)
                        {
                            Segments = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(json[14].ToString());
                            jsonArray[14] = String.Join(",", Segments);
                        }


                        // An empty result table means success. Any returned rows are sent back
                        // unchanged as Data, with success false, so the client can show them.
                        var dtupdate = ClsCommonMethods.AddUpdateSUBMasterData(jsonArray, MasterFlag, Rpt_Date, HttpContext.Session.GetString("SubType"));
                        if (dtupdate.Rows.Count == 0)
                        {
                            return Json(new { success = true, message = "Record updated successfully" });
                        }
                        return Json(new { success = false, Data = dtupdate });
                    }

                    // Flags other than 1 update through UpdateMasterData, which returns only true
                    // or false.
                    var isUpdated = ClsCommonMethods.UpdateMasterData(jsonArray, MasterFlag, Rpt_Date);
                    if (isUpdated)
                    {
                        return Json(new { success = true, message = "Record updated successfully" });
                    }
                    return Json(new { success = false, message = "Something went wrong while updating record" });

                }
                else
                {
                    // In the add path, the existing rows for the flag and date are fetched to
                    // derive the next record key.
                    DataTable dt = ClsCommonMethods.FetchMasterData(MasterFlag, Rpt_Date, HttpContext.Session.GetString("SubType").Replace('|', ','));
                    if (dt.Rows.Count > 0)
                    {
                        int RecordValue = 0;

                        if (MasterFlag == 1)
                        {
                            var ojListSubsidiary = new List<SubsidiaryModel>();
                            foreach (DataRow dr in dt.Rows)
                            {
                                SubsidiaryModel Obj = new SubsidiaryModel();
                                Obj.SrNo = Convert.ToInt32(dr["SR_NO"]);
                                Obj.EntityCode = Convert.ToString(dr["ENTITY_CODE"]);
                                Obj.PanNo = Convert.ToString(dr["PAN_NO"]);
                                Obj.EntityName = Convert.ToString(dr["NAME_OF_THE_ENTITY"]);
                                Obj.COUNTERPARTY_ENTITY_CODE = Convert.ToString(dr["COUNTERPARTY_ENTITY_CODE"]);
                                Obj.COUNTERPARTY_ENTITY_PAN = Convert.ToString(dr["COUNTERPARTY_ENTITY_PAN"]);
                                Obj.NAME_OF_COUNTERPARTY = Convert.ToString(dr["NAME_OF_COUNTERPARTY"]);
                                Obj.RPType = Convert.ToString(dr["RP_TYPE"]);
                                Obj.DESCRIPTION = Convert.ToString(dr["DESCRIPTION"]);
                                Obj.EntityType = Convert.ToString(dr["ENTITY_TYPE"]);
                                Obj.CountryOfIncorporation = Convert.ToString(dr["COUNTRY_OF_INCORPORATION"]);
                                Obj.ReportingCurrency = Convert.ToString(dr["REPORTING_CURRENCY"]);
                                Obj.AccountingYearEnd = Convert.ToString(dr["ACCOUNTING_YEAR_END"]);
                                Obj.ListedEntity = Convert.ToString(dr["LISTED_ENTITY"]);
                                Obj.Segment = Convert.ToString(dr["SEGMENT"]);
                                // This mapping reads PARENT_ENTITY_CODE and takes Active from
                                // ISOPEN. Only SrNo feeds the key calculation below.
                                Obj.ParentEntityCode = Convert.ToString(dr["PARENT_ENTITY_CODE"]);
                                Obj.Sub_Type = Convert.ToString(dr["SUB_LOGIN_ACCESS"]);
                                Obj.Active = Convert.ToBoolean(dr["ISOPEN"]);
                                ojListSubsidiary.Add(Obj);
                            }
                            // Max is safe here because the enclosing branch runs only when the
                            // table has rows.
                            RecordValue = ojListSubsidiary.Max(x => x.SrNo);
                        }
                        else if (MasterFlag == 2)
                        {
                            var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.CurrencyRateMaster), dt);
                            var lstcurrencyrates = List.Cast<IdealModel.CurrencyRateMaster>().ToList();
                            RecordValue = lstcurrencyrates.Max(x => x.SR_NO);
                        }
                        else if (MasterFlag == 3)
                        {
                            var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.HalfYearReport), dt);
                            var lstHalfyears = List.Cast<IdealModel.HalfYearReport>().ToList();
                            RecordValue = lstHalfyears.Max(x => x.SR_NO);
                        }
                        else if (MasterFlag == 4)
                        {
                            var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.Relationship), dt);
                            var lstRelationship = List.Cast<IdealModel.Relationship>().ToList();
                            RecordValue = lstRelationship.Max(x => x.SR_NO);
                        }
                        else if (MasterFlag == 5)
                        {
                            var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.ACMReporting), dt);
                            var lstACMReporting = List.Cast<IdealModel.ACMReporting>().ToList();
                            RecordValue = lstACMReporting.Max(x => x.SR_NO);
                        }
                        else if (MasterFlag == 6)
                        {
                            var List = ClsCommonMethods.DataTableToList(typeof(IdealModel.ACMExceptionMaster), dt);
                            var lstACMExceptionMaster = List.Cast<IdealModel.ACMExceptionMaster>().ToList();
                            RecordValue = lstACMExceptionMaster.Max(x => x.SR_NO);
                        }
                        // The new key is the largest existing SR_NO plus one. Existing keys 3, 7
                        // and 5 give 8, and an empty table gives 1.
                        RecordValue += 1;
                        jsonArray[0] = Convert.ToString(RecordValue);
                    }
                    else
                    {
                        jsonArray[0] = Convert.ToString(1);
                    }


                    // The third argument is fixed at 1. For every flag except 6, any returned row
                    // means the record already exists and the add is refused.
                    var isExists = ClsCommonMethods.FetchexistingSubsidiary(jsonArray, MasterFlag, 1);
                    if (MasterFlag != 6)
                    {
                        if (isExists.Rows.Count > 0)
                        {
                            return Json(new { success = false, message = isExists.ToString() });
                        }
                    }

                    if (MasterFlag == 1)
                    {
                        // Subsidiary adds use the same helper as updates, now with the freshly
                        // computed key in element 0. Returned rows again mean failure.
                        var dtupdate = ClsCommonMethods.AddUpdateSUBMasterData(jsonArray, MasterFlag, Rpt_Date, HttpContext.Session.GetString("SubType"));
                        if (dtupdate.Rows.Count > 0)
                        {
                            return Json(new { success = false, Data = dtupdate });
                        }
                        return Json(new { success = true, message = "Record added successfully" });
                    }
                    else
                    {
                        // For flag 6 the existence rule is inverted: the add goes ahead only when
                        // FetchexistingSubsidiary found a matching row. Otherwise the message
                        // names the value from JSON element 1.
                        if (MasterFlag == 6)
                        {
                            if (isExists.Rows.Count > 0)
                            {
                                var isInserted = ClsCommonMethods.AddMasterData(jsonArray, MasterFlag);
                                if (isInserted)

                                {
                                    return Json(new { success = true, message = "Record added successfully" });
                                }
                                return Json(new { success = false, message = "Something went wrong while adding record" });
                            }
                            else
                            {
                                return Json(new { success = false, message = "No record exists for this Party Entity code and Counter Party Entity Code :" + json[1] });
                            }

                        }
                        // Remaining flags (2–5 and 7) insert through AddMasterData after the
                        // duplicate check above has passed.
                        var isInserted1 = ClsCommonMethods.AddMasterData(jsonArray, MasterFlag);
                        if (isInserted1)
                        {
                            return Json(new { success = true, message = "Record added successfully" });
                        }
                        return Json(new { success = false, message = "Something went wrong while adding record" });

                    }

                }
            }
            catch (Exception ex)
            {
                // Deserialization errors, a missing SubType and helper exceptions all end in the
                // generic retry message below.
                _logger.Error(ex.Message, "Error occurred in MasterController/AddUpdateMasterData");
            }
            return Json(new { success = false, message = "Something went wrong, Please try again later!" });
        }


        #endregion

        #region LockUnlock triggersubbtn
        /// <summary>
        /// Passes the open date, close date and report lock date straight to UpdateLockData. No
        /// defaults are applied, so an unbound date arrives as DateTime.MinValue.
        /// </summary>
        [HttpPost]
        public ActionResult LockUnlockData(DateTime OpenDate, DateTime CloseDate, DateTime RptLockDate)
        {

            try
            {

                var isUpdated = ClsCommonMethods.UpdateLockData(OpenDate, CloseDate, RptLockDate);
                if (isUpdated)
                {
                    return Json(new { success = true, message = "Record updated successfully" });
                }
                return Json(new { success = false, message = "Something went wrong while updating record" });

            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in MasterController/AddUpdateMasterData");
            }
            return Json(new { success = false, message = "Something went wrong, Please try again later!" });
        }
        #endregion

        #region DeleteMaster
        /// <summary>
        /// Changes the active status of the records identified by DisableData within the given
        /// master. The flag only chooses the label in the success message.
        /// </summary>
        [HttpPost]
        public ActionResult DeactivateMasterData(string DisableData, int MasterFlag)
        {
            try
            {
                // An empty DisableData skips the helper and falls through to the generic failure
                // at the end.
                if (DisableData != "")
                {
                    var isDisabled = ClsCommonMethods.DeactiveMasterData(DisableData, MasterFlag);
                    if (isDisabled)
                    {
                        // A flag outside 1–7 still reports success, with a blank name. Labels are
                        // joined with two spaces, so flag 2 gives "Currency Rate  status changed
                        // successfully!".
                        string masterName = "";
                        if (MasterFlag == 1)
                        {
                            masterName = "Subsidiary";
                        }
                        else if (MasterFlag == 2)
                        {
                            masterName = "Currency Rate";
                        }
                        else if (MasterFlag == 3)
                        {
                            masterName = "Transaction Type";
                        }
                        else if (MasterFlag == 4)
                        {
                            masterName = "Relationship ";
                        }
                        else if (MasterFlag == 5)
                        {
                            masterName = "Acm reporting ";

                        }
                        else if (MasterFlag == 6)
                        {
                            masterName = "Acm Exception reporting";

                        }
                        else if (MasterFlag == 7)
                        {
                            masterName = "Other Transaction reporting";

                        }
                        return Json(new { success = true, message = masterName + "  status changed successfully!" });
                    }
                    return Json(new { success = false, message = "Something went wrong while deleting record!" });
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occurred in MasterController/DeactivateMasterData");
            }
            return Json(new { success = false, message = "Something went wrong, Please try again later!" });
        }
        #endregion

        #region ExportToExcel
        /// <summary>
        /// Builds an in-memory workbook with one sheet named after the master and returns it as a
        /// download. The data comes from FetchMasterDataExport for the flag, the date and the raw
        /// session SubType. When the table is empty or an exception occurs, the download still
        /// happens but contains no bytes.
        /// </summary>
        [HttpGet]
        public ActionResult ExportToExcelMaster(int MasterValue, DateTime Rpt_Date)
        {
            // A missing date binds as DateTime.MinValue and is replaced by the same fixed default
            // used when loading grid data.
            if (Rpt_Date == DateTime.MinValue)
            {
                Rpt_Date = Convert.ToDateTime("01-Jan-1990");
            }
            string sheetName = "";
            if (MasterValue == 1)
            {
                sheetName = "SubsidaryMaster";
            }
            else if (MasterValue == 2)
            {
                sheetName = "CurrencyRateMaster";
            }
            else if (MasterValue == 3)
            {
                sheetName = "HalfYearMaster";
            }
            else if (MasterValue == 4)
            {
                sheetName = "RelationshipMaster";
            }
            else if (MasterValue == 5)
            {
                sheetName = "AcmReportingMaster";
            }
            else if (MasterValue == 6)
            {
                sheetName = "AcmExceptionMaster";
            }
            else if (MasterValue == 7)
            {
                sheetName = "OtherTransactionMaster";
            }
            byte[] fileBytes = [];
            try
            {

                // SubType is passed as stored in the session, with no pipe-to-comma conversion.
                DataTable dt = ClsCommonMethods.FetchMasterDataExport(MasterValue, Rpt_Date, HttpContext.Session.GetString("SubType"));
                if (dt.Rows.Count > 0)
                {
                    // The license context is set again before this package is created, as EPPlus
                    // requires.
                    OfficeOpenXml.ExcelPackage.LicenseContext = OfficeOpenXml.LicenseContext.Commercial;
                    ExcelPackage pck = new OfficeOpenXml.ExcelPackage();
                    ExcelWorksheet worksheet = pck.Workbook.Worksheets.Add(sheetName);
                    //Add the headers
                    worksheet.Cells["A1"].LoadFromDataTable(dt, true);

                    // DateTime columns get the same date-time number format as the validation
                    // export.
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        if (dt.Columns[i].DataType == typeof(DateTime))
                        {
                            worksheet.Column(i + 1).Style.Numberformat.Format = "dd-MMM-yyyy HH:mm:ss";
                        }
                    }
                    worksheet.Columns.AutoFit();


                    pck.Save();
                    // GetAsByteArray serialises the whole workbook into the bytes returned below.
                    fileBytes = pck.GetAsByteArray();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occurred in MasterController/ExportToExcelSubsidiaryMaster");
            }
            // The download name joins the sheet name, an underscore and the current time. The
            // format places spaced hyphens between day, month, year, hour, minute and second.
            return File(fileBytes, "application/vnd.ms-excel", sheetName + "_" + DateTime.Now.ToString("dd - MM - yyyy - HH - mm - ss") + ".xlsx");
        }

        /// <summary>
        /// Serves the blank template workbook for a master from the configured TemplatePath. Flag 6
        /// maps to AcmApprovalMaster here rather than AcmExceptionMaster.
        /// </summary>
        [HttpGet]
        public ActionResult DownloadSampleMasterFile(int MasterValue)
        {
            byte[] fileBytes = [];
            string name = "";
            try
            {

                if (MasterValue == 1)
                {
                    name = "SubsidaryMaster";
                }
                else if (MasterValue == 2)
                {
                    name = "CurrencyRateMaster";
                }
                else if (MasterValue == 3)
                {
                    name = "HalfYearMaster";
                }
                else if (MasterValue == 4)
                {
                    name = "RelationshipMaster";
                }

                else if (MasterValue == 5)
                {
                    name = "AcmReportingMaster";
                }
                else if (MasterValue == 6)
                {
                    name = "AcmApprovalMaster";
                }
                else if (MasterValue == 7)
                {
                    name = "OtherTransactionMaster";
                }

                // For an unknown flag, name stays empty and the path ends in ".xlsx". Reading it
                // fails, the catch logs the error, and the response is an empty file named
                // ".xlsx".
                string masterpath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("TemplatePath");
                string path = Path.Combine(masterpath, name + ".xlsx");
                fileBytes = System.IO.File.ReadAllBytes(path);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occurred in MasterController/DownloadSampleMasterFile");
            }
            return File(fileBytes, "application/vnd.ms-excel", name + ".xlsx");
        }
        /// <summary>
        /// Returns today's ExcelErrors.xlsx for the session login and deletes it immediately after
        /// reading, so each error workbook can be downloaded only once.
        /// </summary>
        [HttpGet]
        public ActionResult DownloadExcelError()
        {
            byte[] fileBytes = [];
            try
            {
                var path = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InputPath");
                // The path depends on the current date. A request made after the day changes looks
                // in a different folder, fails to read, and returns an empty file.
                path = Path.Combine(path, HttpContext.Session.GetString("LoginId"), DateTime.Now.ToString("dd/MMM/yyyy"));
                string excelPath = Path.Combine(path, "ExcelErrors.xlsx");

                fileBytes = System.IO.File.ReadAllBytes(excelPath);
                System.IO.File.Delete(excelPath);

            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in Master/DownloadExcelError");
            }
            return File(fileBytes, "application/vnd.ms-excel", "ExcelErrors.xlsx");
        }
        #endregion

        #region Defined Datasource
        /// <summary>
        /// The enum-backed option lists are instance fields, so they are rebuilt each time the
        /// controller is constructed. Each maps every member of its enum to an anonymous item of Id
        /// (the numeric value) and Name (the text EnumsNET reads from the member's Description).
        /// </summary>
        private System.Collections.IEnumerable EntityTypeEnumVal = Enumerable.Cast<iDEAL_LODR.Helper.iDEALEnums.EntityType>(Enum.GetValues(typeof(iDEAL_LODR.Helper.iDEALEnums.EntityType))).Select(v => new { Id = (int)v, Name = v.AsString(EnumFormat.Description) }).ToList();
        private System.Collections.IEnumerable AccountingYearEndEnumVal = Enumerable.Cast<iDEAL_LODR.Helper.iDEALEnums.AccountingYearEnd>(Enum.GetValues(typeof(iDEAL_LODR.Helper.iDEALEnums.AccountingYearEnd))).Select(v => new { Id = (int)v, Name = v.AsString(EnumFormat.Description) }).ToList();
        private System.Collections.IEnumerable SegmentEnumVal = Enumerable.Cast<iDEAL_LODR.Helper.iDEALEnums.Segment>(Enum.GetValues(typeof(iDEAL_LODR.Helper.iDEALEnums.Segment))).Select(v => new { Id = (int)v, Name = v.AsString(EnumFormat.Description) }).ToList();
        /// <summary>
        /// ListedEntityEnumVal and SubsidaryType are both built from FixDepAddInt, so they hold
        /// identical items.
        /// </summary>
        private System.Collections.IEnumerable ListedEntityEnumVal = Enumerable.Cast<iDEAL_LODR.Helper.iDEALEnums.FixDepAddInt>(Enum.GetValues(typeof(iDEAL_LODR.Helper.iDEALEnums.FixDepAddInt))).Select(v => new { Id = (int)v, Name = v.AsString(EnumFormat.Description) }).ToList();
        private System.Collections.IEnumerable SubsidaryType = Enumerable.Cast<iDEAL_LODR.Helper.iDEALEnums.FixDepAddInt>(Enum.GetValues(typeof(iDEAL_LODR.Helper.iDEALEnums.FixDepAddInt))).Select(v => new { Id = (int)v, Name = v.AsString(EnumFormat.Description) }).ToList();
        /// <summary>
        /// Period projects the same way but names its members Value and Text, which is what the
        /// Period SelectLists above refer to.
        /// </summary>
        private System.Collections.IEnumerable Period = Enumerable.Cast<iDEAL_LODR.Helper.iDEALEnums.Period>(Enum.GetValues(typeof(iDEAL_LODR.Helper.iDEALEnums.Period))).Select(v => new { Value = (int)v, Text = v.AsString(EnumFormat.Description) }).ToList();
        #endregion
        /// <summary>
        /// Toggles the status of one period by its integer key through DeactivePeriodStatus. It
        /// reports success or failure, and an exception falls through to the generic retry message.
        /// </summary>
        [HttpPost]
        public ActionResult DeactivatePeriod(int DisableData)
        {
            try
            {
                var isDisabled = ClsCommonMethods.DeactivePeriodStatus(DisableData);
                if (isDisabled)
                {
                    return Json(new { success = true, message = " Period status changed successfully!" });
                }
                return Json(new { success = false, message = "Something went wrong while deleting record!" });
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occurred in MasterController/DeactivateMasterData");
            }
            return Json(new { success = false, message = "Something went wrong, Please try again later!" });
        }
    }
}
