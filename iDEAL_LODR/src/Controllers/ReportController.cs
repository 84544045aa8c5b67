/*
 * Serves the pages, JSON data and Excel downloads for related-party reporting in ASP.NET Core MVC.
 * The page actions fill ViewBag dropdowns from several sources: the active-report list, the users,
 * the logged-in user's related parties, currency and relationship master data, and enum
 * descriptions. AJAX actions turn a period choice into date ranges and return report rows as JSON.
 * They also pass send, move and update requests to ClsCommonMethods. Export actions build EPPlus
 * workbooks, either as plain sheets or as copies of xlsx templates, and return them as file
 * downloads. Most actions read the session keys SubType, LoginId and Role, and SubType's '|'
 * separators become commas before any query.
 */
using System.Data;
using System.IO;
using CommonClass;
using EnumsNET;
using iDEAL_LODR.Helper;
using iDEAL_LODR.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Newtonsoft.Json;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using WelmeTro.Controllers;
using WelmeTro.Models;

namespace iDEAL_LODR.Controllers
{
    /// <summary>
    /// ServiceFilter resolves CustomAuthorizationFilter from the dependency injection container and
    /// runs it for every action in this controller. The filter type must therefore be registered as
    /// a service, or ASP.NET Core cannot create it when a request arrives.
    /// </summary>
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class ReportController : Controller
    {
        /// <summary>
        /// Serilog logger whose events carry this controller's type as their source context. The
        /// message templates below fill their named holes from the following arguments in order, so
        /// adding a hole without adding an argument leaves it unfilled in the output.
        /// </summary>
        private readonly Serilog.ILogger logger = Serilog.Log.ForContext<ReportController>();
        // GET: Report
        public static string requestID = string.Empty;
        static List<ClsError> ErrorList = new List<ClsError>();
        /// <summary>
        /// Id/Name pairs built from the EntityType enum, with each member's description text from
        /// EnumsNET as Name and its integer value as Id. The list is typed dynamic so SelectList
        /// can read the anonymous Id and Name properties by reflection. It is rebuilt each time a
        /// controller instance is constructed.
        /// </summary>
        private dynamic EntityTypeEnumVal = Enum.GetValues(typeof(iDEALEnums.EntityType))
                              .Cast<iDEALEnums.EntityType>()
                              .Select(v => new
                              {
                                  Id = (int)v,
                                  Name = v.AsString(EnumFormat.Description)
                              })
                              .ToList();

        /// <summary>
        /// Same construction as EntityTypeEnumVal, applied to the Segment enum; the page actions
        /// feed it into ViewBag.SegmentEnum.
        /// </summary>
        private dynamic SegmentEnumVal = Enum.GetValues(typeof(iDEALEnums.Segment))
                              .Cast<iDEALEnums.Segment>()
                              .Select(v => new
                              {
                                  Id = (int)v,
                                  Name = v.AsString(EnumFormat.Description)
                              })
                              .ToList();

        /// <summary>
        /// Built from the FixDepAddInt enum in the same way and exposed to the views as
        /// ViewBag.ListedEntityEnum.
        /// </summary>
        private dynamic ListedEntityEnumVal = Enum.GetValues(typeof(iDEALEnums.FixDepAddInt))
                              .Cast<iDEALEnums.FixDepAddInt>()
                              .Select(v => new
                              {
                                  Id = (int)v,
                                  Name = v.AsString(EnumFormat.Description)
                              })
                              .ToList();

        private dynamic Period = Enum.GetValues(typeof(iDEALEnums.Period))
                              .Cast<iDEALEnums.Period>()
                              .Select(v => new
                              {
                                  Id = (int)v,
                                  Name = v.AsString(EnumFormat.Description)
                              })
                              .ToList();

        /// <summary>
        /// Fixed period choices for the view. Their values "1" to "4" are exactly the periodId
        /// strings that GetFrequencyOptions switches on, so changing a value here needs the same
        /// change to the matching case there, or that choice falls into the default branch.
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

        /// <summary>
        /// Returns as JSON the sub-periods of the chosen period type, each with yyyy-MM-dd start
        /// and end dates. Monthly and quarterly options lie inside the given calendar year.
        /// Half-yearly and yearly options follow an April-to-March year that starts in the given
        /// year, so their end dates roll into year + 1.
        /// </summary>
        [HttpPost]
        public IActionResult GetFrequencyOptions(string periodId, string year)
        {
            logger.Debug("GetFrequencyOptions called with periodId={PeriodId}, year={Year}", periodId, year);

            int cYear = DateTime.Now.Year; // current year
            // year must convert to an integer, and a non-numeric string throws FormatException. A
            // null year converts to 0, which the DateTime constructor rejects. The half-yearly and
            // yearly cases also build dates in iYear + 1, so iYear must stay at or below 9998 for
            // them.
            int iYear = System.Convert.ToInt32(year); // iYear will be same as cYear if the case is current year
            List<FrequencyOption> frequencyOptions = new List<FrequencyOption>();

            // periodId is matched as a string, so "01" or " 1" does not select Monthly. Unknown
            // values reach the default branch, which logs a warning and returns an empty JSON
            // array rather than an error status.
            switch (periodId)
            {
                case "1": // Monthly
                    // February's last day comes from DateTime.DaysInMonth, so a leap year gives
                    // the 29th and any other year the 28th. The other months use their fixed last
                    // days. Values are month numbers as strings, "1" to "12".
                    frequencyOptions = new List<FrequencyOption>
                            {
                                new FrequencyOption { Value = "1", Text = "January", StartDate = new DateTime(iYear,1,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear,1,31).ToString("yyyy-MM-dd")},
                                new FrequencyOption { Value = "2", Text = "February", StartDate = new DateTime(iYear,2,1).ToString("yyyy-MM-dd"), EndDate =  new DateTime(iYear,2,DateTime.DaysInMonth(iYear,2)).ToString("yyyy-MM-dd")},
                                new FrequencyOption { Value = "3", Text = "March", StartDate = new DateTime(iYear,3,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear,3,31).ToString("yyyy-MM-dd")},
                                new FrequencyOption { Value = "4", Text = "April", StartDate = new DateTime(iYear,4,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear,4,30).ToString("yyyy-MM-dd") },
                                new FrequencyOption { Value = "5", Text = "May", StartDate = new DateTime(iYear,5,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear,5,31).ToString("yyyy-MM-dd") },
                                new FrequencyOption { Value = "6", Text = "June", StartDate = new DateTime(iYear,6,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear,6,30).ToString("yyyy-MM-dd") },
                                new FrequencyOption { Value = "7", Text = "July", StartDate = new DateTime(iYear,7,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear,7,31).ToString("yyyy-MM-dd") },
                                new FrequencyOption { Value = "8", Text = "August", StartDate = new DateTime(iYear,8,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear, 8,31).ToString("yyyy-MM-dd") },
                                new FrequencyOption { Value = "9", Text = "September", StartDate = new DateTime(iYear,9,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear,9,30).ToString("yyyy-MM-dd") },
                                new FrequencyOption { Value = "10", Text = "October", StartDate = new DateTime(iYear,10,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear,10,31).ToString("yyyy-MM-dd") },
                                new FrequencyOption { Value = "11", Text = "November", StartDate = new DateTime(iYear,11,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear,11,30).ToString("yyyy-MM-dd") },
                                new FrequencyOption { Value = "12", Text = "December", StartDate = new DateTime(iYear,12,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear,12,31).ToString("yyyy-MM-dd") }
                            
                            };

                    break;

                case "2": // Quarterly
                    // Quarter values are the strings "Q1" to "Q4" rather than numbers, so a client
                    // reading option values across period types must not assume they are numeric.
                    frequencyOptions = new List<FrequencyOption>
                            {
                                new FrequencyOption { Value = "Q1", Text = "Quarter 1 (Jan-Mar)", StartDate = new DateTime(iYear,1,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear,3,31).ToString("yyyy-MM-dd") },
                                new FrequencyOption { Value = "Q2", Text = "Quarter 2 (Apr-Jun)", StartDate = new DateTime(iYear,4,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear,6,30).ToString("yyyy-MM-dd") },
                                new FrequencyOption { Value = "Q3", Text = "Quarter 3 (Jul-Sep)", StartDate = new DateTime(iYear,7,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear,9,30).ToString("yyyy-MM-dd") },
                                new FrequencyOption { Value = "Q4", Text = "Quarter 4 (Oct-Dec)", StartDate = new DateTime(iYear,10,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear,12,31).ToString("yyyy-MM-dd") }
                                
                            };
                    break;

                case "3": // Half Yearly                          

                    // Both halves follow the April-to-March year. For an entered year N, FH1 runs
                    // from 1 April to 30 September of N. FH2 runs from 1 October of N to 31 March
                    // of N + 1.
                    frequencyOptions = new List<FrequencyOption>
                            {
                                new FrequencyOption { Value = "FH1", Text = "[FY] Half Yearly 1 (Apr-Sep)", StartDate = new DateTime(iYear,4,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear,9,30).ToString("yyyy-MM-dd") },
                                new FrequencyOption { Value = "FH2", Text = "[FY] Half Yearly 2 (Oct-Mar)", StartDate = new DateTime(iYear,10,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear+1,3,31).ToString("yyyy-MM-dd") },
                                
                            };
                    break;

                case "4": // Yearly
                    // One option spanning 1 April of iYear to 31 March of iYear + 1. Entering year
                    // N therefore selects the financial year that begins in N.
                    frequencyOptions = new List<FrequencyOption>
                    {
                        new FrequencyOption { Value = "FY", Text = "Financial Year (Apr-Mar)", StartDate = new DateTime(iYear,4,1).ToString("yyyy-MM-dd"), EndDate = new DateTime(iYear+1,3,31).ToString("yyyy-MM-dd") }
                        
                    };
                    break;
                default:
                    logger.Warning("Unrecognized periodId: {PeriodId}", periodId);
                    frequencyOptions = new List<FrequencyOption>();
                    break;
            }

            // The count is 12, 4, 2 or 1 for the four known period types, and 0 for an
            // unrecognized one.
            logger.Debug("Returning {Count} frequency options for periodId={PeriodId}", frequencyOptions.Count, periodId);
            return Json(frequencyOptions);
        }

        /// <summary>
        /// Builds the main report page from several sources: the active reports listed for argument
        /// 1, the user dropdown, the related parties of the logged-in user, currency and
        /// relationship lists from master data, and the enum dropdowns. All of these reach the view
        /// through ViewBag. LoginId and SubType must be in the session, because a missing SubType
        /// makes the Replace calls below throw.
        /// </summary>
        public IActionResult Report()
        {
            // Fetch Active reports from the database
            ClsInstanceLog _ClsinstanceLog = new ClsInstanceLog();
            // The Select and OrderBy are deferred LINQ. They run again each time PropPubEnReport
            // is enumerated: once for the Count in the log line below, and again when the view
            // renders the list. Options are sorted by display name, not by id.
            _ClsinstanceLog.PropPubEnReport = new ClsReports().FunPubSelectAllActiveReports(1)
                                      .Select(dar => new SelectListItem
                                      {
                                          Value = dar.PropPubIntId.ToString(),
                                          Text = dar.PropPubStrName
                                      })
                                      .OrderBy(Frm => Frm.Text);

            logger.Information("Fetched {ReportCount} active reports", _ClsinstanceLog.PropPubEnReport.Count());

            var UserName = new List<SelectListItem>();
            WelmeTro.Models.ClsUserModel userdata = new WelmeTro.Models.ClsUserModel();
            // The whole user list is loaded before the HO test, even though the non-HO branch
            // below does not use it.
            IEnumerable<WelmeTro.Models.ClsUserModel> _Ienu_data = userdata.FunPubEnLiSelectUser();

            string oLoginId = HttpContext.Session.GetString("LoginId");


            // The full user list, headed by an "All" entry, is offered only when the session
            // SubType equals the configured HOId value. Any other session gets a single option
            // holding its own login id.
            if (Config.Get("HOId") == HttpContext.Session.GetString("SubType"))
            {
                logger.Information("User is HO; adding all users to dropdown");

                UserName.Add(new SelectListItem
                {
                    Text = "All",
                    Value = "All"
                });
                // DistinctBy keeps the first record for each user id, but the option shows and
                // posts the login id. Two records that share a user id yet differ in login id
                // therefore produce one option, from whichever record comes first.
                foreach (var user in _Ienu_data.DistinctBy(x => x.PropPubStrUserId))
                {
                    UserName.Add(new SelectListItem
                    {
                        Text = System.Convert.ToString(user.PropPubStrLoginId),
                        Value = System.Convert.ToString(user.PropPubStrLoginId)
                    });
                }
            }
            else
            {
                logger.Information("User is not HO; showing only logged-in user: {User}", oLoginId);

                UserName.Add(new SelectListItem
                {
                    Text = System.Convert.ToString(oLoginId),
                    Value = System.Convert.ToString(oLoginId)
                });
            }


            // SubType can hold several codes joined by '|'. They are rejoined with ',' before
            // being passed on, the same conversion the master-data fetches below use. The
            // resulting lstRelatedParty feeds both ViewBag.SubsidiaryList and ViewBag.EntityCode.
            ClsSubsidiaryModel objsub = new ClsSubsidiaryModel().getUserRelatedParty(HttpContext.Session.GetString("LoginId"), HttpContext.Session.GetString("SubType").Replace("|", ","));

            // A fixed early start date, parsed from text by Convert.ToDateTime and shared by both
            // FetchMasterData calls below.
            DateTime startDt = System.Convert.ToDateTime("01-Jan-1990");
            // Rows fetched with key 2 are mapped onto CurrencyRateMaster objects, and only their
            // CURRENCY_NAME is used for the dropdown.
            DataTable dt = ClsCommonMethods.FetchMasterData(2, startDt, HttpContext.Session.GetString("SubType").Replace('|', ','));


            logger.Information("Fetched {CurrencyCount} currencies", dt.Rows.Count);

            List<object> list = ClsCommonMethods.DataTableToList(typeof(CurrencyRateMaster), dt);
            // DistinctBy on the display text keeps the first of any repeated currency names, so a
            // name that appears on several rows is offered once.
            var currencyNames = list.Cast<CurrencyRateMaster>()
                                  .Select(x => new SelectListItem
                                  {
                                      Value = x.CURRENCY_NAME,
                                      Text = x.CURRENCY_NAME
                                  })
                                  .DistinctBy(x => x.Text); // Avoid duplicates
            // Rows fetched with key 4 become Relationship objects. Unlike the currencies they are
            // not de-duplicated, so a RELATIONSHIP value that repeats in the data appears
            // repeatedly in the RPType dropdown.
            DataTable dt1 = ClsCommonMethods.FetchMasterData(4, startDt, HttpContext.Session.GetString("SubType").Replace('|', ','));

            List<object> list1 = ClsCommonMethods.DataTableToList(typeof(Relationship), dt1);
            var relationTypes = list1.Cast<Relationship>().Select(x => new SelectListItem
            {
                Value = x.RELATIONSHIP,
                Text = x.RELATIONSHIP
            });

            logger.Information("Fetched {RelationshipCount} relationship types", dt1.Rows.Count);

            // ViewBag is untyped, so a misspelled key here or in the view yields null at render
            // time rather than a compile error.
            ViewBag.UserLoginList = UserName;
            ViewBag.ReportingCurrency = new SelectList(currencyNames, "Value", "Text");
            ViewBag.RPType = new SelectList(relationTypes, "Value", "Text");
            // SelectList reads the Id and Name properties of the anonymous enum items by name, so
            // the form posts the enum's integer value and shows its description.
            ViewBag.EntityTypeEnum = new SelectList(EntityTypeEnumVal, "Id", "Name");
            ViewBag.SegmentEnum = new SelectList(SegmentEnumVal, "Id", "Name");
            ViewBag.ListedEntityEnum = new SelectList(ListedEntityEnumVal, "Id", "Name");


            // Assign the queried DataTable to the ReportList property
            ViewBag.ReportList = _ClsinstanceLog.PropPubEnReport;
            ViewBag.SubsidiaryList = objsub.lstRelatedParty;
            ViewBag.EntityCode = objsub.lstRelatedParty;
            // A new period list is created for each request. Its values line up with the periodId
            // cases of GetFrequencyOptions.
            ViewBag.PeriodList = GetPeriodList();
            // Pass the view the report list
            ViewData["relatedPartyList"] = null;

            logger.Debug("Report() method completed successfully for user {LoginId}", oLoginId);

            return View();
        }

        /// <summary>
        /// Fetches report rows for a date range and report type and returns them as JSON, shaped
        /// differently per type. For types outside 6 to 14, a non-zero flag from the fetch turns
        /// the response into an Excel download of the returned table. Any exception is logged and
        /// answered with the generic failure JSON at the end.
        /// </summary>
        [HttpGet]
        public ActionResult LoadReportsList(DateTime StartDate, DateTime EndDate, int RptType)
        {
            try
            {
                // SubType and LoginId must be in the session; a missing value makes Replace or
                // ToString throw. That exception is caught below and reported as the generic
                // failure.
                string subType = HttpContext.Session.GetString("SubType").Replace("|", ",");
                string userID = HttpContext.Session.GetString("LoginId").ToString();
                string role2 = HttpContext.Session.GetString("Role");
                // roleflg is 1 when the session Role equals the configured HOId and 2 otherwise.
                // The fetch receives it together with the comma-joined subType and the login id.
                int roleflg = role2 == Config.Get("HOId") ? 1 : 2;
                logger.Debug("LoadReportsList called with StartDate={StartDate}, EndDate={EndDate}, RptType={RptType}, Role={Role}, UserID={UserID}", StartDate, EndDate, RptType, roleflg, userID);
                (DataTable dt, int flagValue) = ClsCommonMethods.FetchReportsByReportingDate(StartDate, EndDate, RptType, subType, roleflg, userID);


                // Return a JSON result with status and the data
                // Auditing Reports


                if (RptType == 6)
                {
                    // Type 6 rows are turned into SUBRELATION objects through DataTableToList
                    // before serialization. The raw session Role string travels back to the client
                    // as role.
                    logger.Information("Report Type 6: Mapping to SUBRELATION");

                    List<object> pbList = ClsCommonMethods.DataTableToList(typeof(SUBRELATION), dt);
                    List<SUBRELATION> list = pbList.Cast<SUBRELATION>().ToList();

                    return Json(new { success = true, reports = list, role = role2 });
                }
                else if (RptType == 7)
                {
                    // Type 7 follows the same pattern as type 6 but uses the SUBRELATIONOPNCLS
                    // model.
                    logger.Information("Report Type 7: Mapping to SUBRELATIONOPNCLS");


                    List<object> pbList = ClsCommonMethods.DataTableToList(typeof(SUBRELATIONOPNCLS), dt);
                    List<SUBRELATIONOPNCLS> list = pbList.Cast<SUBRELATIONOPNCLS>().ToList();
                    return Json(new { success = true, reports = list, role = role2 });
                }
                else if (RptType == 8 || RptType == 9 || RptType == 10 || RptType == 11 || RptType == 12|| RptType == 13 || RptType == 14)
                {
                    // Types 8 to 14 are not mapped to models. Newtonsoft serializes the DataTable
                    // as an array of row objects keyed by column name, and that string is placed
                    // inside the JSON response. The client must therefore parse reports a second
                    // time.
                    logger.Information("Report Type {RptType}: Returning serialized JSON data", RptType);
                    return Json(new { success = true, reports = JsonConvert.SerializeObject(dt), role = role2 });
                }

                // Else part for remaining reports

                else
                {
                    // Any type outside 6 to 14 lands here, and the flag returned alongside the
                    // table decides whether the answer is JSON or a file.
                    logger.Information("Default case report type={RptType}. FlagValue={FlagValue}, Rows={RowCount}", RptType, flagValue, dt?.Rows.Count);

                    DataTable dt_ = dt;
                    int flagValue_ = flagValue;

                    // With flagValue 0, rows become RelatedParty objects and are returned with
                    // success true. An empty table instead returns success false with a "No
                    // reports found!" message, so the client can tell the two cases apart.
                    if (flagValue_ == 0)
                    {
                        if (dt.Rows.Count > 0)
                        {
                            List<object> pbList = ClsCommonMethods.DataTableToList(typeof(RelatedParty), dt);
                            List<RelatedParty> list = pbList.Cast<RelatedParty>().ToList();

                            return Json(new { success = true, reports = list, role = role2 });
                        }
                        else
                        {
                            logger.Information("No records found for report type={RptType}");
                            return Json(new { success = false, message = "No reports found!", role = role2 });
                        }
                    }
                    else
                    {
                        // A non-zero flag makes this request return an xlsx file built by
                        // ExportToExcelValidation instead of JSON. The caller of this endpoint
                        // must be ready to receive a file response on the same request.
                        logger.Information("Validation error encountered for report type={RptType}, exporting for review", RptType);
                        return ExportToExcelValidation(dt);
                    }
                }
            }
            catch (Exception e)
            {
                // Log any errors and return a JSON result with status false
                logger.Error(e.Message, "Error occured in ACMController/LoadACMReportsList");

            }

            // Reached only after an exception, because every branch inside the try returns. This
            // reply carries no role field.
            return Json(new
            {
                success = false,
                message = "Something went wrong while fetching reports"
            });
        }

        #region Company Disclosure Report
        /// <summary>
        /// Builds the company disclosure page with the same ViewBag contents as Report, except that
        /// active reports are requested with argument 6. Here subType is read once and reused for
        /// both master-data fetches.
        /// </summary>
        public IActionResult CompanyDisclosureReport()
        {
            string subType = HttpContext.Session.GetString("SubType").Replace("|", ",");
            string role = HttpContext.Session.GetString("Role");
            int role2 = role == Config.Get("HOId") ? 1 : 2;


            logger.Debug("CompanyDisclosureReport called with SubType={SubType}, Role={Role}", subType, role);

            // Fetch Active reports from the database
            ClsInstanceLog _ClsinstanceLog = new ClsInstanceLog();
            _ClsinstanceLog.PropPubEnReport = new ClsReports().FunPubSelectAllActiveReports(6)
                                      .Select(dar => new SelectListItem
                                      {
                                          Value = dar.PropPubIntId.ToString(),
                                          Text = dar.PropPubStrName
                                      })
                                      .OrderBy(Frm => Frm.Text);
            var UserName = new List<SelectListItem>();
            WelmeTro.Models.ClsUserModel userdata = new WelmeTro.Models.ClsUserModel();
            IEnumerable<WelmeTro.Models.ClsUserModel> _Ienu_data = userdata.FunPubEnLiSelectUser();

            string oLoginId = HttpContext.Session.GetString("LoginId");
            // As in Report, the "All" entry plus every distinct user is offered only when the
            // session SubType equals the configured HOId; otherwise only the current login is
            // listed.
            if (Config.Get("HOId") == HttpContext.Session.GetString("SubType"))
            {


                UserName.Add(new SelectListItem
                {
                    Text = "All",
                    Value = "All"
                });
                foreach (var user in _Ienu_data.DistinctBy(x => x.PropPubStrUserId))
                {
                    SelectListItem ist = new SelectListItem
                    {
                        Text = System.Convert.ToString(user.PropPubStrLoginId),
                        Value = System.Convert.ToString(user.PropPubStrLoginId)
                    };
                    UserName.Add(ist);
                }
                logger.Information("User is HO. Added all distinct login users.");

            }
            else
            {
                SelectListItem ist = new SelectListItem
                {
                    Text = System.Convert.ToString(oLoginId),
                    Value = System.Convert.ToString(oLoginId)
                };
                UserName.Add(ist);
            }
            ViewBag.UserLoginList = UserName;

            // Related parties are looked up for the current login and the comma-joined SubType.
            // The result is exposed under two ViewBag keys below.
            ClsSubsidiaryModel objsub = new ClsSubsidiaryModel().getUserRelatedParty(HttpContext.Session.GetString("LoginId"), HttpContext.Session.GetString("SubType").Replace("|", ","));

            DateTime startDt = System.Convert.ToDateTime("01-Jan-1990");
            DataTable dt = ClsCommonMethods.FetchMasterData(2, startDt, subType);
            List<object> list = ClsCommonMethods.DataTableToList(typeof(CurrencyRateMaster), dt);
            // ToList materializes the mapped rows, but the Select and DistinctBy after it stay
            // deferred. They are enumerated by Count() in the log line and again by the SelectList
            // the view renders.
            var currencyNames = list.Cast<CurrencyRateMaster>().ToList()
                                  .Select(x => new SelectListItem
                                  {
                                      Value = System.Convert.ToString(x.CURRENCY_NAME),
                                      Text = x.CURRENCY_NAME
                                  })
                                  .DistinctBy(x => x.Text); // Avoid duplicates

            DataTable dt1 = ClsCommonMethods.FetchMasterData(4, startDt, subType);
            List<object> list1 = ClsCommonMethods.DataTableToList(typeof(Relationship), dt1);
            var relationTypes = list1.Cast<Relationship>().ToList().Select(x => new SelectListItem
            {
                Value = System.Convert.ToString(x.RELATIONSHIP),
                Text = x.RELATIONSHIP
            });

            // Each Count() walks its deferred query once just for this log entry. Because of
            // DistinctBy, the currency count can be lower than the fetched row count.
            logger.Information("Fetched {CurrencyCount} currencies and {RelationshipCount} relationships.", currencyNames.Count(), relationTypes.Count());

            ViewBag.ReportingCurrency = new SelectList(currencyNames, "Value", "Text");
            ViewBag.RPType = new SelectList(relationTypes, "Value", "Text");
            ViewBag.EntityTypeEnum = new SelectList(EntityTypeEnumVal, "Id", "Name");
            ViewBag.SegmentEnum = new SelectList(SegmentEnumVal, "Id", "Name");
            ViewBag.ListedEntityEnum = new SelectList(ListedEntityEnumVal, "Id", "Name");


            // Assign the queried DataTable to the ReportList property
            ViewBag.ReportList = _ClsinstanceLog.PropPubEnReport;
            ViewBag.SubsidiaryList = objsub.lstRelatedParty;
            ViewBag.EntityCode = objsub.lstRelatedParty;
            ViewBag.PeriodList = GetPeriodList();
            // Pass the view the report list
            ViewData["relatedPartyList"] = null;
            logger.Debug("CompanyDisclosureReport view initialized successfully.");

            return View();
        }

        #endregion

        #region Mismatch Report
        /// <summary>
        /// Builds the mismatch page with the same setup as Report, but requests active reports with
        /// argument 5. Its download is produced by ExportToExcelMisMatchReports.
        /// </summary>
        public IActionResult MismatchReport()
        {
            // Fetch Active reports from the database
            ClsInstanceLog _ClsinstanceLog = new ClsInstanceLog();
            _ClsinstanceLog.PropPubEnReport = new ClsReports().FunPubSelectAllActiveReports(5)
                                      .Select(dar => new SelectListItem
                                      {
                                          Value = dar.PropPubIntId.ToString(),
                                          Text = dar.PropPubStrName
                                      })
                                      .OrderBy(Frm => Frm.Text);

            var UserName = new List<SelectListItem>();
            WelmeTro.Models.ClsUserModel userdata = new WelmeTro.Models.ClsUserModel();
            IEnumerable<WelmeTro.Models.ClsUserModel> _Ienu_data = userdata.FunPubEnLiSelectUser();

            string oLoginId = HttpContext.Session.GetString("LoginId");
            // The user dropdown follows the same HOId rule on the session SubType as in Report.
            if (Config.Get("HOId") == HttpContext.Session.GetString("SubType"))
            {


                UserName.Add(new SelectListItem
                {
                    Text = "All",
                    Value = "All"
                });
                foreach (var user in _Ienu_data.DistinctBy(x => x.PropPubStrUserId))
                {
                    SelectListItem ist = new SelectListItem
                    {
                        Text = System.Convert.ToString(user.PropPubStrLoginId),
                        Value = System.Convert.ToString(user.PropPubStrLoginId)
                    };
                    UserName.Add(ist);
                }
            }
            else
            {
                SelectListItem ist = new SelectListItem
                {
                    Text = System.Convert.ToString(oLoginId),
                    Value = System.Convert.ToString(oLoginId)
                };
                UserName.Add(ist);
            }
            ViewBag.UserLoginList = UserName;

            // The comma-joined SubType is computed again from the session for each of the three
            // calls below rather than being stored once.
            ClsSubsidiaryModel objsub = new ClsSubsidiaryModel().getUserRelatedParty(HttpContext.Session.GetString("LoginId"), HttpContext.Session.GetString("SubType").Replace("|", ","));

            DateTime startDt = System.Convert.ToDateTime("01-Jan-1990");
            DataTable dt = ClsCommonMethods.FetchMasterData(2, startDt, HttpContext.Session.GetString("SubType").Replace('|', ','));
            List<object> list = ClsCommonMethods.DataTableToList(typeof(CurrencyRateMaster), dt);
            var currencyNames = list.Cast<CurrencyRateMaster>().ToList()
                                  .Select(x => new SelectListItem
                                  {
                                      Value = System.Convert.ToString(x.CURRENCY_NAME),
                                      Text = x.CURRENCY_NAME
                                  })
                                  .DistinctBy(x => x.Text); // Avoid duplicates

            DataTable dt1 = ClsCommonMethods.FetchMasterData(4, startDt, HttpContext.Session.GetString("SubType").Replace('|', ','));
            List<object> list1 = ClsCommonMethods.DataTableToList(typeof(Relationship), dt1);
            var relationTypes = list1.Cast<Relationship>().ToList().Select(x => new SelectListItem
            {
                Value = System.Convert.ToString(x.RELATIONSHIP),
                Text = x.RELATIONSHIP
            });

            // These counts come from the de-duplicated currency options and the full relationship
            // list, not from raw row counts.
            logger.Information("Fetched {CurrencyCount} currencies and {RelationshipCount} relationships.", currencyNames.Count(), relationTypes.Count());


            ViewBag.ReportingCurrency = new SelectList(currencyNames, "Value", "Text");
            ViewBag.RPType = new SelectList(relationTypes, "Value", "Text");
            ViewBag.EntityTypeEnum = new SelectList(EntityTypeEnumVal, "Id", "Name");
            ViewBag.SegmentEnum = new SelectList(SegmentEnumVal, "Id", "Name");
            ViewBag.ListedEntityEnum = new SelectList(ListedEntityEnumVal, "Id", "Name");


            // Assign the queried DataTable to the ReportList property
            ViewBag.ReportList = _ClsinstanceLog.PropPubEnReport;
            ViewBag.SubsidiaryList = objsub.lstRelatedParty;
            ViewBag.EntityCode = objsub.lstRelatedParty;
            ViewBag.PeriodList = GetPeriodList();
            // Pass the view the report list
            ViewData["relatedPartyList"] = null;

            return View();
        }


        #endregion

        #region MIS Report
        /// <summary>
        /// Builds the MIS page with the same setup as Report, but requests active reports with
        /// argument 7.
        /// </summary>
        public IActionResult MIS()
        {
            // Fetch Active reports from the database
            ClsInstanceLog _ClsinstanceLog = new ClsInstanceLog();
            _ClsinstanceLog.PropPubEnReport = new ClsReports().FunPubSelectAllActiveReports(7)
                                      .Select(dar => new SelectListItem
                                      {
                                          Value = dar.PropPubIntId.ToString(),
                                          Text = dar.PropPubStrName
                                      })
                                      .OrderBy(Frm => Frm.Text);

            var UserName = new List<SelectListItem>();
            WelmeTro.Models.ClsUserModel userdata = new WelmeTro.Models.ClsUserModel();
            IEnumerable<WelmeTro.Models.ClsUserModel> _Ienu_data = userdata.FunPubEnLiSelectUser();

            string oLoginId = HttpContext.Session.GetString("LoginId");
            // HO sessions, judged by SubType against HOId, see "All" plus each distinct login;
            // others see only their own.
            if (Config.Get("HOId") == HttpContext.Session.GetString("SubType"))
            {


                UserName.Add(new SelectListItem
                {
                    Text = "All",
                    Value = "All"
                });
                foreach (var user in _Ienu_data.DistinctBy(x => x.PropPubStrUserId))
                {
                    SelectListItem ist = new SelectListItem
                    {
                        Text = System.Convert.ToString(user.PropPubStrLoginId),
                        Value = System.Convert.ToString(user.PropPubStrLoginId)
                    };
                    UserName.Add(ist);
                }
            }
            else
            {
                SelectListItem ist = new SelectListItem
                {
                    Text = System.Convert.ToString(oLoginId),
                    Value = System.Convert.ToString(oLoginId)
                };
                UserName.Add(ist);
            }
            ViewBag.UserLoginList = UserName;

            ClsSubsidiaryModel objsub = new ClsSubsidiaryModel().getUserRelatedParty(HttpContext.Session.GetString("LoginId"), HttpContext.Session.GetString("SubType").Replace("|", ","));

            DateTime startDt = System.Convert.ToDateTime("01-Jan-1990");
            DataTable dt = ClsCommonMethods.FetchMasterData(2, startDt, HttpContext.Session.GetString("SubType").Replace('|', ','));
            List<object> list = ClsCommonMethods.DataTableToList(typeof(CurrencyRateMaster), dt);
            var currencyNames = list.Cast<CurrencyRateMaster>().ToList()
                                  .Select(x => new SelectListItem
                                  {
                                      Value = System.Convert.ToString(x.CURRENCY_NAME),
                                      Text = x.CURRENCY_NAME
                                  })
                                  .DistinctBy(x => x.Text); // Avoid duplicates

            DataTable dt1 = ClsCommonMethods.FetchMasterData(4, startDt, HttpContext.Session.GetString("SubType").Replace('|', ','));
            List<object> list1 = ClsCommonMethods.DataTableToList(typeof(Relationship), dt1);
            var relationTypes = list1.Cast<Relationship>().ToList().Select(x => new SelectListItem
            {
                Value = System.Convert.ToString(x.RELATIONSHIP),
                Text = x.RELATIONSHIP
            });

            // Counting here enumerates the deferred projections once; the view enumerates them
            // again when rendering the dropdowns.
            logger.Information("Fetched {CurrencyCount} currencies and {RelationshipCount} relationships.", currencyNames.Count(), relationTypes.Count());

            ViewBag.ReportingCurrency = new SelectList(currencyNames, "Value", "Text");
            ViewBag.RPType = new SelectList(relationTypes, "Value", "Text");
            ViewBag.EntityTypeEnum = new SelectList(EntityTypeEnumVal, "Id", "Name");
            ViewBag.SegmentEnum = new SelectList(SegmentEnumVal, "Id", "Name");
            ViewBag.ListedEntityEnum = new SelectList(ListedEntityEnumVal, "Id", "Name");


            // Assign the queried DataTable to the ReportList property
            ViewBag.ReportList = _ClsinstanceLog.PropPubEnReport;
            ViewBag.SubsidiaryList = objsub.lstRelatedParty;
            ViewBag.EntityCode = objsub.lstRelatedParty;
            ViewBag.PeriodList = GetPeriodList();
            // Pass the view the report list
            ViewData["relatedPartyList"] = null;

            return View();
        }
        #endregion

        /// <summary>
        /// Passes three values to ClsCommonMethods.sendToHO: the report date, the session SubType
        /// as stored (still '|'-separated, unlike the other actions), and the login id. A true
        /// result gives success JSON and false gives a validation-error message. An exception is
        /// logged and answered by the generic failure JSON after the catch.
        /// </summary>
        [HttpPost]
        public ActionResult sendToHO(DateTime RptDate)
        {
            try
            {
                string subType = HttpContext.Session.GetString("SubType");
                string userid = HttpContext.Session.GetString("LoginId");
                bool flgSend = ClsCommonMethods.sendToHO(RptDate, subType, userid);

                if (flgSend)
                {
                    return Json(new
                    {
                        success = true,
                        message = $"Records sent succesfully."
                    });
                }
                else
                {
                    return Json(new
                    {
                        success = false,
                        message = $"Validation Error!"
                    });
                }
            }
            catch (Exception e)
            {
                // Log any errors and return a JSON result with status false
                logger.Error(e.Message, "Error occured in ACMController/LoadACMReportsList");

            }

            return Json(new
            {
                success = false,
                message = $"Something went wrong while fetching reports"
            });
        }

        /// <summary>
        /// Delegates to MoveCrRecords with the posted date, report type and serial number. On
        /// success it echoes Srno back so the client can tell which record the reply belongs to.
        /// Unlike most actions here, it reads nothing from the session.
        /// </summary>
        [HttpPost]
        public ActionResult MoveRecordData(DateTime RptDate, int RptType, int Srno)
        {
            try
            {
                bool flgSend = ClsCommonMethods.MoveCrRecords(RptDate, RptType, Srno);

                if (flgSend)
                {
                    return Json(new
                    {
                        success = true,
                        Srno = Srno
                    });
                }
                else
                {
                    return Json(new
                    {
                        success = false,
                        message = $"Validation Error!"
                    });
                }
            }
            catch (Exception e)
            {
                // Log any errors and return a JSON result with status false
                logger.Error(e.Message, "Error occured in ACMController/LoadACMReportsList");

            }

            return Json(new
            {
                success = false,
                message = $"Something went wrong while fetching reports"
            });
        }

        /// <summary>
        /// Fetches export rows for the range and type using the session's subType, role flag and
        /// login id, then adds one worksheet named sheetName to the given package. Types 6 to 14
        /// get a plain sheet with a header row. Other types copy the first sheet of a template
        /// workbook and write data beneath its heading rows. When the fetch returns no rows, no
        /// worksheet is added.
        /// </summary>
        private void AddReportSheet(ExcelPackage package, int rptType, DateTime StartDate, DateTime EndDate, string sheetName)
        {
            string subType = HttpContext.Session.GetString("SubType").Replace("|", ",");
            string role = HttpContext.Session.GetString("Role");
            string userID = HttpContext.Session.GetString("LoginId");
            // Same role flag as in LoadReportsList: 1 when Role equals the configured HOId, 2
            // otherwise.
            int role2 = role == Config.Get("HOId") ? 1 : 2;

            logger.Information("AddReportSheet started. SheetName={Sheet}, ReportType={RptType}, StartDate={Start}, EndDate={End}, UserId={User}, Role={Role}", sheetName, rptType, StartDate, EndDate, userID, role2);


            DataTable dt = ClsCommonMethods.FetchReportsByReportingDateExport(StartDate, EndDate, rptType, subType, role2, userID);

            #region Report Generation

            DataTable dt_ = dt;


            if (dt_.Rows.Count > 0)
            {
                if (rptType == 6 || rptType == 7 || rptType == 8 || rptType == 9 || rptType == 10 || rptType == 11 || rptType == 12 || rptType == 13 || rptType == 14)
                {
                    logger.Information("Creating blank worksheet for ReportType={RptType}", rptType);

                    var worksheet = package.Workbook.Worksheets.Add(sheetName);
                    ExcelRange cell = worksheet.Cells["A1"];        // starting point           
                    // The bordered range covers the header plus every data row. With 10 rows and 4
                    // columns, GetAddress(11, 4) gives D11, so the range is A1:D11.
                    string lastCellAddress = "A1:" + ExcelCellBase.GetAddress(dt_.Rows.Count + 1, dt_.Columns.Count);
                    ExcelRange firstRow = worksheet.Cells[lastCellAddress];
                    // true writes the DataTable's column names as row 1, which is why the range
                    // above adds one to the row count.
                    cell.LoadFromDataTable(dt_, true);

                    firstRow.Style.Border.Top.Style = ExcelBorderStyle.Thin;
                    firstRow.Style.Border.Left.Style = ExcelBorderStyle.Thin;
                    firstRow.Style.Border.Right.Style = ExcelBorderStyle.Thin;
                    firstRow.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                    worksheet.Cells.AutoFitColumns();
                }
                else
                {
                    // RepositoryPath and TemplatePath are joined as plain strings, so the
                    // configured values must supply any separator between them. Path.Combine then
                    // appends the template file name.
                    string pathMain = Config.Get("RepositoryPath") + Config.Get("TemplatePath");
                    string pathCnt = Path.Combine(pathMain, "RelatedPartyContent.xlsx");
                    string pathRel = Path.Combine(pathMain, "RelatedPartyReport.xlsx");
                    // Type 1 uses the content template. Every other type outside 6 to 14 uses the
                    // report template.
                    string path = (rptType == 1) ? pathCnt : pathRel;

                    FileInfo fileInfo = new FileInfo(path);

                    // The template is opened only to copy its first sheet into package. It is
                    // disposed without saving, so the file on disk is left unchanged, and the copy
                    // lives on in the outer package.
                    using (ExcelPackage excelPackage = new ExcelPackage(fileInfo))
                    {
                        var sourceSheet = excelPackage.Workbook.Worksheets[0];

                        var worksheet = package.Workbook.Worksheets.Add(sheetName, sourceSheet);
                        // Rows 1 to 7 are left to the template's own content. Data starts at A8
                        // without a header row, so the last row is Rows.Count + 7: 10 rows and 5
                        // columns give the range A8:E17.
                        ExcelRange cell = worksheet.Cells["A8"];        // starting point
                        int rowCount = dt.Rows.Count + 7;
                        string lastCellAddress = "A8:" + ExcelCellBase.GetAddress(rowCount, dt.Columns.Count);
                        ExcelRange firstRow = worksheet.Cells[lastCellAddress];


                        // false suppresses the column-name row, so the template's headings are the
                        // only ones shown.
                        cell.LoadFromDataTable(dt, false);

                        firstRow.Style.Border.Top.Style = ExcelBorderStyle.Thin;
                        firstRow.Style.Border.Left.Style = ExcelBorderStyle.Thin;
                        firstRow.Style.Border.Right.Style = ExcelBorderStyle.Thin;
                        firstRow.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                        // Auto-fitting covers the copied template cells as well as the loaded
                        // data.
                        worksheet.Cells.AutoFitColumns();


                    }
                }
                logger.Information("Excel package populated with worksheet: {SheetName}", sheetName);
            }
            #endregion
        }

        /// <summary>
        /// Builds a one-sheet workbook for the chosen type and returns it as an xlsx download named
        /// after the report and the current time.
        /// </summary>
        [HttpGet]
        public ActionResult ExportToExcelReports(DateTime StartDate, DateTime EndDate, int RptType)
        {

            logger.Debug("ExportToExcelReports started for RptType={RptType}, StartDate={StartDate}, EndDate={EndDate}", RptType, StartDate, EndDate);

            string reportName = "";
            // The chosen name both names the worksheet and prefixes the download file name. Types
            // without a branch here, such as 5, leave it empty.
            if (RptType == 1)
            {
                reportName = "Collated";
            }
            else if (RptType == 2)
            {
                reportName = "Merged";
            }
            else if (RptType == 3)
            {
                reportName = "Consider";
            }
            else if (RptType == 4)
            {
                reportName = "NotConsidered";
            }
            else if (RptType == 6)
            {
                reportName = "Related party balances and transaction summary";
            }
            else if (RptType == 7)
            {
                reportName = "Related party disclosure as per IND AS 24";
            }
            else if (RptType == 8)
            {
                reportName = "Related party transaction summary";
            }
            else if (RptType == 9)
            {
                reportName = "Approval After Transaction Date";
            }
            else if (RptType == 10)
            {
                reportName = "Transactions not Approved";
            }
            else if (RptType == 11)
            {
                reportName = "Transaction Beyond Validity";
            }

            else if (RptType == 12)
            {
                reportName = "Transactions  not at arm’s length basis";
            }
            else if (RptType == 13)
            {
                reportName = "Transactions at arm’s length basis";
            }
            else if (RptType == 14)
            {
                reportName = "Justification for not being at arm’s length basis";
            }


            // Create an empty byte array to hold the Excel file data
            byte[] excelData = Array.Empty<byte>();

            try
            {
                // Create a new DataTable to hold the report data
                DataTable dt = new DataTable();

                // Set the license context for ExcelPackage to Commercial
                ExcelPackage.LicenseContext = LicenseContext.Commercial;

                // Create a new ExcelPackage object
                using (ExcelPackage package = new ExcelPackage())
                {

                    // AddReportSheet reads the session and the database itself; this action only
                    // chooses the sheet name and serializes the resulting package.
                    AddReportSheet(package, RptType, StartDate, EndDate, reportName);

                    // Save the Excel package to a memory stream
                    using (MemoryStream stream = new MemoryStream())
                    {
                        package.SaveAs(stream);
                        // ToArray copies the saved bytes out of the stream before the stream and
                        // the package are disposed.
                        excelData = stream.ToArray();
                    }
                }
            }
            catch (Exception e)
            {
                // Log any errors that occur and return an empty byte array
                logger.Error(e.Message, "Error occured in ReportsController/ExportToExcelReports");
            }
            // After a caught exception, excelData is still empty, so the client receives a
            // zero-byte .xlsx file with a normal status rather than an error.
            logger.Debug("ExportToExcelReports completed.");

            // Return the Excel file data as a File result with the appropriate content type and filename
            return File(excelData, "application/vnd.ms-excel", reportName + "_" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss") + ".xlsx");
        }


        /// <summary>
        /// Turns a DataTable into a single-sheet xlsx. The header row comes from the column names,
        /// DateTime columns get a day-month-year-with-time format, and columns are auto-fitted. An
        /// empty table, or an exception, leaves the byte array empty, and that is what the returned
        /// file contains. LoadReportsList calls this method directly with the table it fetched.
        /// </summary>
        [HttpGet]
        public ActionResult ExportToExcelValidation(DataTable Validation)
        {
            // Create an empty byte array to hold the Excel file data
            byte[] excelData = Array.Empty<byte>();
            string fileName = "";
            try
            {
                // Create a new DataTable to hold the report data
                DataTable dt = Validation;

                if (dt.Rows.Count > 0)
                {
                    // fileName only names the worksheet; the download name is built separately in
                    // the return statement.
                    fileName = "ValidationFile.xlsx";
                    // Set the license context for ExcelPackage to Commercial
                    ExcelPackage.LicenseContext = LicenseContext.Commercial;

                    // Create a new ExcelPackage object
                    using (ExcelPackage package = new ExcelPackage())
                    {
                        // Create a new worksheet named after the file
                        ExcelWorksheet worksheet = package.Workbook.Worksheets.Add(fileName);

                        // Load the DataTable into the worksheet, starting at cell A1
                        worksheet.Cells["A1"].LoadFromDataTable(dt, true);

                        // Format any DateTime columns in the worksheet with a custom date/time format
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            // Worksheet columns are 1-based while DataTable columns are 0-based,
                            // hence i + 1. Only columns typed DateTime get the format, so dates
                            // held as strings keep their text.
                            if (dt.Columns[i].DataType == typeof(DateTime))
                            {
                                worksheet.Column(i + 1).Style.Numberformat.Format = "dd-MMM-yyyy HH:mm:ss";
                            }
                        }
                        // Auto-fit the columns in the worksheet to accommodate the loaded data
                        worksheet.Columns.AutoFit();
                        // GetAsByteArray serializes the package straight to bytes, so no
                        // MemoryStream is needed here.
                        excelData = package.GetAsByteArray();
                    }
                }

            }
            catch (Exception e)
            {
                // Log any errors that occur and return an empty byte array
                logger.Error(e.Message, "Error occured in ReportController/ExportToExcelValidation");

            }

            // Return the Excel file data as a File result with the appropriate content type and filename
            return File(excelData, "application/vnd.ms-excel", "ValidationError_" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss") + ".xlsx");
        }

        /// <summary>
        /// Builds the mismatch sheet from the MismatchReport template. Data rows are written cell
        /// by cell from row 8, and a blank spacer row follows each row whose
        /// DETAIL_OF_RELATED_PARTY_TRANSACTION reads DIFFERENCE. A table without that column throws
        /// ArgumentException before the template is opened. An empty table adds no sheet.
        /// </summary>
        private void AddMisMatchReportSheet(ExcelPackage package, int rptType, DateTime StartDate, DateTime EndDate, string sheetName)
        {
            string subType = HttpContext.Session.GetString("SubType").Replace("|", ",");
            string role = HttpContext.Session.GetString("Role");
            string userID = HttpContext.Session.GetString("LoginId");
            int role2 = role == Config.Get("HOId") ? 1 : 2;

            DataTable dt = ClsCommonMethods.FetchReportsByReportingDateExport(StartDate, EndDate, rptType, subType, role2, userID);

            #region Report Generation

            DataTable dt_ = dt;

            // The spacer rule depends on this exact column name in the fetched data.
            string columnName = "DETAIL_OF_RELATED_PARTY_TRANSACTION";

            if (dt_.Rows.Count > 0)
            {
                string pathMain = Config.Get("RepositoryPath") + Config.Get("TemplatePath");
                string path = Path.Combine(pathMain, "MismatchReport.xlsx");

                if (!dt.Columns.Contains(columnName))
                {
                    throw new ArgumentException($"Column '{columnName}' does not exist in the data.");
                }

                FileInfo fileInfo = new FileInfo(path);

                using (ExcelPackage excelPackage = new ExcelPackage(fileInfo))
                {
                    var sourceSheet = excelPackage.Workbook.Worksheets[0];

                    var worksheet = package.Workbook.Worksheets.Add(sheetName, sourceSheet);

                    // Rows 1 to 7 belong to the template, so data starts at row 8.
                    int startRow = 8;  // data will start from here

                    int startColumn = 1;
                    int rowIndex = startRow;

                    // Worked example: rows X, Y and Z, where only Y reads DIFFERENCE, are written
                    // to rows 8, 9 and 11. Row 10 is the spacer, and rowIndex ends at 12.
                    for (int i = 0; i < dt_.Rows.Count; i++)
                    {
                        DataRow row = dt_.Rows[i]; // accessing all rows at a time.

                        // Access all columns Value in a row at a time.
                        for (int j = 0; j < dt.Columns.Count; j++)
                        {
                            // Raw cell values are copied in column order. DataTable column j lands
                            // in worksheet column startColumn + j, so the first column goes to A.
                            worksheet.Cells[rowIndex, startColumn + j].Value = row[j];
                        }

                        // Trim and OrdinalIgnoreCase make " difference " match as well. A null
                        // database value is DBNull, whose ToString is empty, so it never matches.
                        if (row[columnName].ToString().Trim().Equals("DIFFERENCE", StringComparison.OrdinalIgnoreCase))
                        {
                            rowIndex++;
                            // Writes an empty string into the first cell of the spacer row. The
                            // border range below still covers that row.
                            worksheet.Cells[rowIndex, startColumn].Value = "";
                        }
                        rowIndex++;
                    }

                    // Apply border to the entire data range
                    ExcelRange dataRange = worksheet.Cells[startRow, startColumn, rowIndex - 1, startColumn + dt.Columns.Count - 1];
                    // The border range runs from row 8 to rowIndex - 1, the last row written, with
                    // spacers included; in the example above that is rows 8 to 11. The column span
                    // equals the DataTable's column count.
                    dataRange.Style.Border.Top.Style = ExcelBorderStyle.Thin;
                    dataRange.Style.Border.Left.Style = ExcelBorderStyle.Thin;
                    dataRange.Style.Border.Right.Style = ExcelBorderStyle.Thin;
                    dataRange.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                    worksheet.Cells.AutoFitColumns();
                }
            }
            #endregion
        }

        /// <summary>
        /// Always builds report type 5 into a sheet named Mismatch, while RptType and RptDate are
        /// only logged. A missing column or any other failure is caught and logged, leaving a
        /// zero-byte file in the response.
        /// </summary>
        [HttpGet]
        public ActionResult ExportToExcelMisMatchReports(DateTime StartDate, DateTime EndDate, int RptType, DateTime RptDate)
        {
            // Create an empty byte array to hold the Excel file data
            byte[] excelData = Array.Empty<byte>();
            string reportName = "";

            try
            {
                logger.Information("ExportToExcelMisMatchReports started. StartDate={Start}, EndDate={End}, RptType={Type}, RptDate={Rpt}", StartDate, EndDate, RptType, RptDate);


                // Create a new DataTable to hold the report data
                DataTable dt = new DataTable();

                // Set the license context for ExcelPackage to Commercial
                ExcelPackage.LicenseContext = LicenseContext.Commercial;
                // Create a new ExcelPackage object
                using (ExcelPackage package = new ExcelPackage())
                {

                    logger.Debug("Calling AddMisMatchReportSheet...");
                    // The fixed 5 and "Mismatch" replace the posted RptType for both the data
                    // fetch and the sheet name.
                    AddMisMatchReportSheet(package, 5, StartDate, EndDate, "Mismatch");

                    // Save the Excel package to a memory stream
                    using (MemoryStream stream = new MemoryStream())
                    {
                        package.SaveAs(stream);
                        excelData = stream.ToArray();
                    }

                    // FileSize is 0 only if SaveAs produced no bytes. A failure before this point
                    // skips the log and leaves excelData empty.
                    logger.Information("Mismatch Excel report generated successfully. FileSize={Size} bytes", excelData.Length);

                }
            }
            catch (Exception e)
            {
                // Log any errors that occur and return an empty byte array
                logger.Error(e.Message, "Error occured in ReportsController/ExportToExcelReports");

            }

            // Return the Excel file data as a File result with the appropriate content type and filename
            return File(excelData, "application/vnd.ms-excel", "Mismatch_" + DateTime.Now.ToString("dd-MM-yyyy-HH-mm-ss") + ".xlsx");
        }


        /// <summary>
        /// Sends the edited salient terms, justification and approval date for record srNo,
        /// together with the session login id, to ClsCommonMethods.UpdateData. approvalDate is
        /// passed on as an unparsed string. Replies use a status key rather than success, and an
        /// exception's message is returned to the client as the message text.
        /// </summary>
        [HttpPost]
        public JsonResult UpdateData(string srNo, string salientTerms, string justification, string approvalDate)
        {
            try
            {
                string userId = HttpContext.Session.GetString("LoginId");

                logger.Debug("UpdateData called by UserId={UserId} with SrNo={SrNo}, ApprovalDate={ApprovalDate}", userId, srNo, approvalDate);

                // The boolean result alone decides which of the two replies below is sent.
                bool flgSend = ClsCommonMethods.UpdateData(srNo, salientTerms, justification, approvalDate, userId);

                if (flgSend)
                {
                    logger.Information("Data updated successfully for SrNo={SrNo} by UserId={UserId}", srNo, userId);

                    return Json(new
                    {
                        status = true,
                        message = $"Data updated successfully."
                    });
                }
                else
                {
                    logger.Warning("UpdateData failed for SrNo={SrNo} by UserId={UserId}", srNo, userId);

                    return Json(new
                    {
                        status = false,
                        message = $"Something went wrong try again later."
                    });
                }
            }
            catch (Exception e)
            {

                return Json(new
                {
                    status = false,
                    message = e.Message
                });
            }
        }
    }
}
