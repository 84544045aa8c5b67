/*
 * Serves the XBRL generation screens: a form-and-date page, a JSON action that runs the whole
 * pipeline for one form and reporting date, actions that read and replace a subsidiary's
 * general-information rows, and downloads of generated instances and rendered output. The pipeline
 * runs in a fixed order. It validates the date and general info, inserts an instance-log row, runs
 * each active extract query and merges its rows into one staging XML document saved in the form's
 * repository folder, then generates the instance, checks it for duplicates, validates it through
 * ClsValidateInstanceWithAPI and renders HTML. Each stage writes its outcome to the same log row,
 * found by form id, creation time and user, and the action returns that row reloaded. The session
 * keys LoginId and SubType supply the user and entity code to most actions, and both download
 * actions confine requested paths to a configured folder through IsWithinFolder.
 */
using System;
using System.IO;
using System.Web;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Data;
using WelmeTro.Models;
using System.Globalization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using System.Xml.Linq;
using CommonClass;
using System.Text;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnumsNET;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using iDEAL_LODR.Models;
using Newtonsoft.Json;
using System.Runtime.Versioning;
using WelmeTro;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Mvc.Rendering;
using Serilog;
using iDEAL_LODR.Helper;
using WelmeTro.Controllers;

namespace iDEAL_LODR.Controllers
{
    /// <summary>
    /// Each action passes through CustomAuthorizationFilter before its body runs; the ServiceFilter
    /// attribute resolves that filter from dependency injection.
    /// </summary>
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class XBRLController : Controller
    {
        private readonly IWebHostEnvironment _webhostEnvironment;
        /// <summary>
        /// Dropdown source for reporting periods: one anonymous {Id, Name} item per enum member,
        /// with Name taken from its Description attribute through EnumsNET. The field is typed
        /// object, so GeneralInfoDetails casts it to IEnumerable before building a SelectList. The
        /// next two fields follow the same pattern for RoundingLevel and FixDepAddInt.
        /// </summary>
        object ReportingPeriodEnumVal = Enum.GetValues(typeof(iDEALEnums.ReportingPeriod)).Cast<iDEALEnums.ReportingPeriod>().Select(v => new { Id = (int)v, Name = v.AsString(EnumFormat.Description) }).ToList();
        object RoundingLevelEnumVal = Enum.GetValues(typeof(iDEALEnums.RoundingLevel)).Cast<iDEALEnums.RoundingLevel>().Select(v => new { Id = (int)v, Name = v.AsString(EnumFormat.Description) }).ToList();
        object FixDepAddIntEnumVal = Enum.GetValues(typeof(iDEALEnums.FixDepAddInt)).Cast<iDEALEnums.FixDepAddInt>().Select(v => new { Id = (int)v, Name = v.AsString(EnumFormat.Description) }).ToList();
        /// <summary>
        /// Logger bound to this controller type, so each entry carries it as the source context.
        /// </summary>
        private readonly Serilog.ILogger logger = Serilog.Log.ForContext<XBRLController>();
        public XBRLController(IWebHostEnvironment webhostEnvironment)
        {
            _webhostEnvironment = webhostEnvironment;
        }
        /// <summary>
        /// Static fields are shared by every controller instance and every request in the process,
        /// not kept per request.
        /// </summary>
        public static string requestID = string.Empty;
        private static List<ClsError> ErrorList = new List<ClsError>();

        /// <summary>
        /// Builds the generation page. The dropdown holds the active forms for the session's
        /// LoginId as id/name pairs sorted by name, and the reporting date defaults to the current
        /// time. Any failure is logged and the view is rendered without a model.
        /// </summary>
        public IActionResult Generation()
        {
            try
            {
                ClsInstanceLog ObjLog = new ClsInstanceLog();
                ObjLog.PropPubEnForms = new ClsReturn().FunPubSelectAllActiveFormsByLoginId(HttpContext.Session.GetString("LoginId")).Select(dar => new SelectListItem { Value = dar.PropPubIntId.ToString(), Text = dar.PropPubStrName }).OrderBy(Frm => Frm.Text);
                ObjLog.ReportingDate = DateTime.Now;
                ViewBag.EntityCode = HttpContext.Session.GetString("SubType");
                return View(ObjLog);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "CreateInstance Bind FormId, Error in CreateInstance/InstanceCreation");
                return View();

            }
        }

        /// <summary>
        /// Runs the full generation pipeline for one form and reporting date and always answers
        /// with a two-element JSON list. {false, 0} means ValidateDate rejected the date, and
        /// {false, 2} means no general info exists for the session's SubType on that date; neither
        /// case writes a log row. Every other outcome is {true, log}, where log is the instance-log
        /// row reloaded after the last status update, so the client reads success or the failure
        /// reason from the row, not from the flag.
        /// </summary>
        [HttpPost]
        public JsonResult FunPubInsertInstanceLog(int DDLFormId, string ParamDTRptDate)
        {
            // The date must be a two-digit day, an invariant-culture month abbreviation and a
            // four-digit year, separated by dashes. Any other text throws FormatException here,
            // before any log row exists.
            DateTime ParsedRepotingDate = DateTime.ParseExact(ParamDTRptDate, "dd-MMM-yyyy", CultureInfo.InvariantCulture);
            if (!new ClsGenerationProcess().ValidateDate(DDLFormId, ParsedRepotingDate))
            {
                return Json(new List<dynamic> { false, 0 });
            }
            // General info must already be saved for this entity and date through
            // AddUpdateGeneralInfo; without it generation stops.
            DataTable dataTable = ClsCommonMethods.FetchGeneralInfo("SP_SELECT_GEN_INFO", HttpContext.Session.GetString("SubType"), ParsedRepotingDate);
            if (dataTable.Rows.Count == 0)
            {
                return Json(new List<dynamic> { false, 2 });
            }

            string extractFile = string.Empty;
            string instanceDoc = string.Empty;
            var ObjInstanceLog = new ClsInstanceLog();
            ObjInstanceLog.FormId = DDLFormId;
            // The form definition is loaded once and supplies the CIMS flag, the template list
            // used to filter queries and the id of the staging folder.
            var ObjReturns = new ClsReturn().FunPubSelect(ObjInstanceLog.FormId);
            ObjInstanceLog.ReportingDate = ParsedRepotingDate;
            // Both stages are switched on unconditionally here; the flags still gate the extract
            // and instance blocks below.
            ObjInstanceLog.PropPubBoolIsExtract = true;
            ObjInstanceLog.PropPubBoolIsInstance = true;
            ObjInstanceLog.PropPubBoolIsCims = ObjReturns.PropPubBoolIsCims;
            ObjInstanceLog.InsCompare = string.Empty;
            Mutex mtx = null;
            try
            {
                // The current time is rebuilt from its parts, so sub-second precision is dropped.
                // FormId, DTC and UserId together are passed to every later status update and
                // Select, so this exact value must reach them unchanged.
                ObjInstanceLog.DTC = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                ObjInstanceLog.UserId = HttpContext.Session.GetString("LoginId");
                // The row written here is the one every later FunPubUpdateStatus,
                // FunPubUpdateErrorFile and Select call addresses through the same FormId and DTC,
                // so the insert has to come first.
                ObjInstanceLog.Insert();
                if (ObjInstanceLog.PropPubBoolIsExtract)
                {
                    var ObjTemplate = new ClsExtractModel().FunPubSelectQueryByReturnId(ObjInstanceLog.FormId);
                    if (ObjTemplate == null)
                    {
                        // With no extract queries for the form the run ends here: status 3 is
                        // stored with the reason, and the reloaded row is returned.
                        new ClsInstanceLog().FunPubUpdateStatus(3, ObjInstanceLog.FormId, ObjInstanceLog.DTC, "No queries present for selected Form");
                        ObjInstanceLog = ObjInstanceLog.Select(ObjInstanceLog.FormId, ObjInstanceLog.DTC, ObjInstanceLog.UserId);
                        return Json(new List<dynamic> { true, ObjInstanceLog });
                    }
                    // Status 2 is written before any query runs, so the row shows it between
                    // insert and completion.
                    new ClsInstanceLog().FunPubUpdateStatus(2, ObjInstanceLog.FormId, ObjInstanceLog.DTC, null);
                    // A query is kept only if it is active and its template id matches exactly one
                    // entry in the form's PropPubLstPreLnkBase list; zero matches or duplicate
                    // matches both drop it. The query is deferred, so each Count() below
                    // re-evaluates this filter.
                    var FilteredClassification = ObjTemplate.Where(dr => dr.PropPubBoolIsActive && (ObjReturns.PropPubLstPreLnkBase.Where(d => d.PropPubIntId == dr.PropPubIntTemplateId).Count() == 1));
                    if (FilteredClassification.Count() == 0)
                    {
                        new ClsInstanceLog().FunPubUpdateStatus(3, ObjInstanceLog.FormId, ObjInstanceLog.DTC, "No active queries present for selected Form");
                        ObjInstanceLog = ObjInstanceLog.Select(ObjInstanceLog.FormId, ObjInstanceLog.DTC, ObjInstanceLog.UserId);
                        return Json(new List<dynamic> { true, ObjInstanceLog });
                    }

                    // One staging document collects the rows and groups of every query in this run
                    // under a single Document root.
                    var stagingDoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XComment("Document..."), new XElement("Document"));
                    // ErrorBuilder gathers query failures and ListError gathers the names of
                    // queries that returned no rows; together they decide the outcome after the
                    // loop.
                    StringBuilder ErrorBuilder = new StringBuilder();
                    List<string> ListError = new List<string>();
                    string LocFilePath;
                    foreach (var item in FilteredClassification)
                    {
                        extractFile = item.PropPubStrSourceProviderId;
                        var curTempateObj = new ClsPreLnkBase().FunPubSelect(item.PropPubIntReturnId, item.PropPubIntTemplateId);
                        // Queries whose template is not selected are skipped entirely and are
                        // counted neither as errors nor as empty results.
                        if (curTempateObj.PropPubBoolIsSelected)
                        {
                            // Each mapping entry has the form attribute~column, with entries
                            // separated by '|'. For example, Amount~AMT makes column AMT appear as
                            // attribute Amount.
                            var mappedFields = item.PropPubStrMappedFields.Split('|');
                            DataTable dt = new DataTable();
                            try
                            {
                                // FunPriAddDateFilter adds a reporting-date filter on
                                // PropPubStrRptDtClmnName to the query text. The query then runs
                                // on the source identified by PropPubStrSourceProviderId, which
                                // must parse as an integer, and only the first result table is
                                // used.
                                dt = new ClsSqlQuerys().FunPubStaReturnDataSet(int.Parse(item.PropPubStrSourceProviderId), new ClsGenerationProcess().FunPriAddDateFilter(item.PropPubStrQuery, ObjInstanceLog.ReportingDate, item.PropPubStrRptDtClmnName)).Tables[0];
                                // For auto-coded queries ClsCommon.AddDynamicCode receives a start
                                // index. An empty value, or anything below 1, becomes 1000: "" and
                                // "-5" both give 1000, while "250" gives 250. Non-numeric text
                                // makes Convert.ToInt32 throw, and the catch below records that
                                // failure for this query.
                                if (item.PropPubBoolIsAutoCode)
                                {
                                    int LocStartIndex = 0;
                                    if (string.IsNullOrEmpty((item.PropPubStrCodeStartIndex)))
                                    {
                                        LocStartIndex = 1000;
                                    }
                                    else
                                    {
                                        LocStartIndex = Convert.ToInt32(item.PropPubStrCodeStartIndex);
                                    }
                                    if (LocStartIndex < 1)
                                    {
                                        LocStartIndex = 1000;
                                    }
                                    ClsCommon.AddDynamicCode(dt, LocStartIndex);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failing query does not stop the loop. Its name, message and
                                // stack trace are appended with a trailing comma, the remaining
                                // queries still run, and the whole run is failed afterwards.
                                ErrorBuilder.Append(item.PropPubStrQueryName + ": " + ex.Message + ex.StackTrace + ", ");
                                continue;
                            }
                            if (dt.Rows.Count == 0)
                            {
                                // An empty result only records the query name; the run fails for
                                // lack of data only if every considered query lands here.
                                ListError.Add(item.PropPubStrQueryName);
                            }
                            else
                            {
                                var LstGroups = new List<XElement>();
                                var LstRows = new List<XElement>();
                                // Each data row becomes one Row element whose attributes are the
                                // mapped columns, with values cleaned by
                                // ReplaceJunkCharactersByASCII.
                                foreach (DataRow dr in dt.Rows)
                                {
                                    var rowElement = new XElement("Row");
                                    foreach (DataColumn Dc in dt.Columns)
                                    {
                                        // Column names are matched case-insensitively against the
                                        // column part of each mapping, and only the first match is
                                        // used.
                                        var LocField = mappedFields.Where(a => a.Split('~')[1].Trim().ToUpper() == Dc.ColumnName.ToUpper());
                                        string LocMatch = LocField.Count() > 0 ? LocField.First() : string.Empty;
                                        // A mapping whose attribute part is PRELNKBASEID is not
                                        // copied from the data, because PreLnkBaseId is set from
                                        // the template id after the column loop.
                                        if (LocField.Count() > 0
                                               && LocMatch.Split('~')[0].Trim().ToUpper() != "PRELNKBASEID")
                                        {
                                            LocMatch = LocField.First();
                                            // The attribute name is taken exactly as written in
                                            // the mapping, untrimmed, and its value is read from
                                            // the mapped column.
                                            rowElement.Add(new XAttribute(LocMatch.Split('~')[0], (LocMatch.Split('~')[1] != string.Empty ? ReplaceJunkCharactersByASCII(dr[LocMatch.Split('~')[1]].ToString()) : string.Empty)));
                                        }
                                        else if (curTempateObj.PropPubBoolIsClmnMap || curTempateObj.PropPubBoolIsZAxis)
                                        {
                                            // This branch is reached only when the column has no
                                            // mapping (LocMatch is then empty) or when its mapping
                                            // targets PreLnkBaseId. Only the first case adds
                                            // anything, and only for column-mapped or Z-axis
                                            // templates: the column is copied under its own name,
                                            // so an unmapped column YEAR becomes attribute YEAR.
                                            // For other templates, unmapped columns are dropped.
                                            if (LocMatch.Split('~')[0].Trim().ToUpper() != "PRELNKBASEID"
                                                && LocField.Count(a => a.Split('~')[0].Trim().ToUpper() != Dc.ColumnName.ToUpper()) == 0) //for xaxis column with mapping to metric also handled while selecting column which is not with mapping
                                            {
                                                rowElement.Add(new XAttribute(Dc.ColumnName, ReplaceJunkCharactersByASCII(dr[Dc.ColumnName].ToString())));
                                            }
                                        }
                                    }
                                    // Every row is tagged with its template id, which is why
                                    // mapped PreLnkBaseId columns are skipped above.
                                    rowElement.Add(new XAttribute("PreLnkBaseId", item.PropPubIntTemplateId));
                                    LstRows.Add(rowElement);
                                }

                                // Group settings have the form column~true|column~false.
                                // Boolean.Parse throws on any other second part, and the outer
                                // catch turns that into a failed run.
                                var MapTablesColumns = (!String.IsNullOrEmpty(item.PropPubStrMappedGroups)) ? item.PropPubStrMappedGroups.Split('|').ToList() : new List<string>();
                                var DesiredMTLst = new List<MapTablesIsGroup>();
                                foreach (string Opr in MapTablesColumns)
                                {
                                    MapTablesIsGroup MTG = new MapTablesIsGroup();
                                    MTG.MapColmnName = Opr.Split('~').GetValue(0).ToString();
                                    MTG.MapColumnIsGroup = Boolean.Parse(Opr.Split('~').GetValue(1).ToString());
                                    DesiredMTLst.Add(MTG);
                                }

                                if (DesiredMTLst.Count > 0)
                                {
                                    // Only columns flagged true become grouping levels, applied in
                                    // the order they are listed, outermost first.
                                    DesiredMTLst = DesiredMTLst.Where(a => a.MapColumnIsGroup.Equals(true)).Select(b => b).ToList();
                                }
                                foreach (var LocMG in DesiredMTLst)
                                {
                                    // A grouping column is converted to its mapped attribute name
                                    // when a mapping exists. Otherwise its upper-cased name is
                                    // used, which only matches rows whose attribute has that exact
                                    // upper-case name.
                                    var LocCol = mappedFields.Where(a => a.Split('~')[1].Trim().ToUpper() == LocMG.MapColmnName.ToUpper());
                                    if (LocCol.Count() > 0)
                                    {
                                        generateStagingXml(ref LstGroups, ref LstRows, LocCol.First().Split('~')[0], false);
                                    }
                                    else
                                    {
                                        generateStagingXml(ref LstGroups, ref LstRows, LocMG.MapColmnName.ToUpper(), false);
                                    }
                                }

                                //Add Groups to Document
                                foreach (var group in LstGroups)
                                {
                                    // For each query, grouped elements are appended before the
                                    // rows left ungrouped, and both follow whatever earlier
                                    // queries added.
                                    stagingDoc.Element("Document").Add(group);
                                }

                                //Add Default Rows
                                foreach (var row in LstRows)
                                {
                                    stagingDoc.Element("Document").Add(row);
                                }
                            }
                        }
                    }
                    // Any query error fails the run with the joined messages, trailing comma and
                    // space trimmed, even if other queries produced data.
                    if (ErrorBuilder.Length > 0)
                    {
                        new ClsInstanceLog().FunPubUpdateStatus(3, ObjInstanceLog.FormId, ObjInstanceLog.DTC, "Some of the queries does not executed successfully: " + ErrorBuilder.ToString().TrimEnd(' ', ','));
                        ObjInstanceLog = ObjInstanceLog.Select(ObjInstanceLog.FormId, ObjInstanceLog.DTC, ObjInstanceLog.UserId);
                        return Json(new List<dynamic> { true, ObjInstanceLog });
                    }
                    else if (ListError.Count == FilteredClassification.Count())
                    {

                        // Reached when ListError holds as many names as there are filtered
                        // queries. Skipped unselected templates are never added to ListError, so
                        // if any are present this branch is not taken.
                        new ClsInstanceLog().FunPubUpdateStatus(3, ObjInstanceLog.FormId, ObjInstanceLog.DTC, "No data present for Selected reporting date. ");
                        ObjInstanceLog = ObjInstanceLog.Select(ObjInstanceLog.FormId, ObjInstanceLog.DTC, ObjInstanceLog.UserId);
                        return Json(new List<dynamic> { true, ObjInstanceLog });
                    }
                    else
                    {
                        //update staging xml in file system
                        LocFilePath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath").ToString() + Path.DirectorySeparatorChar + ObjReturns.PropPubIntId + "/Staging.xml";
                        // The staging file lives at RepositoryPath + XmlDataBasePath + separator +
                        // form id + /Staging.xml. A mutex obtained from ParallalOperations for
                        // this path is held while the old file is deleted and the new document is
                        // saved. The save and the release sit in finally, so they run whichever
                        // way the delete goes.
                        try
                        {
                            mtx = ParallalOperations.AcquireMutex(LocFilePath);
                            if (System.IO.File.Exists(LocFilePath))
                            {
                                System.IO.File.Delete(LocFilePath);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Only the message is carried into the new exception, which reaches
                            // the outer catch after the finally block has run.
                            throw new Exception(ex.Message);
                        }
                        finally
                        {
                            stagingDoc.Save(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath").ToString() + Path.DirectorySeparatorChar + ObjReturns.PropPubIntId + "/Staging.xml");
                            ParallalOperations.ReleaseMutex(mtx);
                        }
                        // Status 1 is written only after the staging file has been saved.
                        new ClsInstanceLog().FunPubUpdateStatus(1, ObjInstanceLog.FormId, ObjInstanceLog.DTC, null);
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception from any extract step is stored on the log row with its stack trace
                // and ends the run. With a form id of 0 the exception is not recorded, and
                // execution continues to instance generation.
                if (ObjInstanceLog.FormId != 0)
                {
                    new ClsInstanceLog().FunPubUpdateStatus(3, ObjInstanceLog.FormId, ObjInstanceLog.DTC, ex.Message + ex.StackTrace);
                    ObjInstanceLog = ObjInstanceLog.Select(ObjInstanceLog.FormId, ObjInstanceLog.DTC, ObjInstanceLog.UserId);
                    return Json(new List<dynamic> { true, ObjInstanceLog });
                }
            }
            // The instance stages run in order, and each returns as soon as it fails, storing its
            // own status id: generation, duplicate check, API validation, then HTML rendering.
            if (ObjInstanceLog.PropPubBoolIsInstance)
            {
                //step-2 generate instance
                var ObjBankDetails = new ClsBankDetailModel().FunPubSelectBankDetail();
                var ObjReturn = new ClsReturn().FunPubSelect(ObjInstanceLog.FormId);
                string instanceName = string.Empty;
                try
                {
                    // GenerateInstance returns the name used below to locate the instance file. If
                    // it throws, instanceName is still empty, so the error file is recorded as
                    // just XBRLError_.
                    instanceName = new ClsGenerationProcess().GenerateInstance(ObjInstanceLog, ObjReturn, ObjBankDetails);
                }
                catch (Exception ex)
                {
                    // Generation failures store the full exception text with
                    // InstanceGenerationFailed.
                    new ClsInstanceLog().FunPubUpdateErrorFile("XBRLError_" + instanceName, ex.ToString(), ObjInstanceLog.FormId, ObjInstanceLog.DTC, (int)iDEALEnums.GenerationStatusId.InstanceGenerationFailed);
                    ObjInstanceLog = ObjInstanceLog.Select(ObjInstanceLog.FormId, ObjInstanceLog.DTC, ObjInstanceLog.UserId);
                    return Json(new List<dynamic> { true, ObjInstanceLog });
                }



                //step-3 validate instance for duplicate contents
                try
                {
                    // Instance files sit at RepositoryPath + InstancePath + form id + separator +
                    // instance name; the same path is rebuilt for API validation and for
                    // rendering.
                    instanceDoc = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InstancePath") + ObjInstanceLog.FormId + Path.DirectorySeparatorChar + instanceName;
                    bool IsValid = ClsInstanceValidate.FunPubValidInstanceForDuplicate(instanceDoc);
                    if (!IsValid)
                    {
                        // A duplicate-content failure is stored as ValidationError under the
                        // XBRLError_ name, without exception text.
                        new ClsInstanceLog().FunPubUpdateErrorFile("XBRLError_" + instanceName, ObjInstanceLog.FormId, ObjInstanceLog.DTC, (int)iDEALEnums.GenerationStatusId.ValidationError);
                        ObjInstanceLog = ObjInstanceLog.Select(ObjInstanceLog.FormId, ObjInstanceLog.DTC, ObjInstanceLog.UserId);
                        return Json(new List<dynamic> { true, ObjInstanceLog });
                    }
                    ObjInstanceLog = ObjInstanceLog.Select(ObjInstanceLog.FormId, ObjInstanceLog.DTC, ObjInstanceLog.UserId);

                    // step-4 validate instance with API
                    ClsAPIValidationReturnStatus ObjAPIValidationStatus = new ClsAPIValidationReturnStatus();
                    ObjAPIValidationStatus = new ClsValidateInstanceWithAPI().FunPubValidateInstance(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InstancePath") + ObjInstanceLog.FormId + Path.DirectorySeparatorChar + instanceName, ObjReturn);
                    // A validation error with no error file name is stored as a plain message;
                    // with a file name, that file is attached to the row. Both cases return the
                    // reloaded row as a handled result.
                    if (ObjAPIValidationStatus.IsHasError)
                    {
                        if (string.IsNullOrEmpty(ObjAPIValidationStatus.StrErrorFileName))
                        {
                            new ClsInstanceLog().FunPubUpdateStatus((int)iDEALEnums.GenerationStatusId.ValidationError, ObjInstanceLog.FormId, ObjInstanceLog.DTC, "Validation Process Failed");
                            ObjInstanceLog = ObjInstanceLog.Select(ObjInstanceLog.FormId, ObjInstanceLog.DTC, ObjInstanceLog.UserId);
                            return Json(new List<dynamic> { true, ObjInstanceLog });
                            
                        }
                        new ClsInstanceLog().FunPubUpdateErrorFile(ObjAPIValidationStatus.StrErrorFileName, ObjInstanceLog.FormId, ObjInstanceLog.DTC, (int)iDEALEnums.GenerationStatusId.ValidationError);
                        ObjInstanceLog = ObjInstanceLog.Select(ObjInstanceLog.FormId, ObjInstanceLog.DTC, ObjInstanceLog.UserId);
                        return Json(new List<dynamic> { true, ObjInstanceLog });
                    }
                    else
                    {
                        // On success the instance file name is stored with ValidationSuccess, and
                        // the run continues to rendering.
                        new ClsInstanceLog().FunPubUpdateInstanceFile(instanceName, ObjInstanceLog.FormId, ObjInstanceLog.DTC, (int)iDEALEnums.GenerationStatusId.ValidationSuccess);
                    }
                    
                }
                catch (Exception ex)
                {
                    // Any exception during the duplicate check or the API validation is stored as
                    // ValidationError with its full text.
                    new ClsInstanceLog().FunPubUpdateErrorFile("XBRLError_" + instanceName, ex.ToString(), ObjInstanceLog.FormId, ObjInstanceLog.DTC, (int)iDEALEnums.GenerationStatusId.ValidationError);
                    ObjInstanceLog = ObjInstanceLog.Select(ObjInstanceLog.FormId, ObjInstanceLog.DTC, ObjInstanceLog.UserId);
                    return Json(new List<dynamic> { true, ObjInstanceLog });
                }


                //step-5 html rendering
                try
                {
                    //code added for rendering the html output from instance
                    string RenderErrorMessage = string.Empty;
                    // Whatever message HtmlRendering returns is stored together with
                    // RenderingSuccess; only an exception leads to RenderingError.
                    RenderErrorMessage = new ClsCustomRenderingForRelatedParty().HtmlRendering(ObjInstanceLog.FormId, CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InstancePath") + ObjInstanceLog.FormId + Path.DirectorySeparatorChar + instanceName);
                    new ClsInstanceLog().FunPubUpdateRenderedExcel(RenderErrorMessage, ObjInstanceLog.FormId, ObjInstanceLog.DTC, (int)iDEALEnums.GenerationStatusId.RenderingSuccess);
                }
                catch (Exception ex)
                {
                    new ClsInstanceLog().FunPubUpdateErrorFile("XBRLError_" + instanceName, ex.ToString(), ObjInstanceLog.FormId, ObjInstanceLog.DTC, (int)iDEALEnums.GenerationStatusId.RenderingError);
                    ObjInstanceLog = ObjInstanceLog.Select(ObjInstanceLog.FormId, ObjInstanceLog.DTC, ObjInstanceLog.UserId);
                    return Json(new List<dynamic> { true, ObjInstanceLog });
                }

            }

            // Normal end: the row is reloaded so the response shows every status written above.
            ObjInstanceLog = ObjInstanceLog.Select(ObjInstanceLog.FormId, ObjInstanceLog.DTC, ObjInstanceLog.UserId);
            return Json(new List<dynamic> { true, ObjInstanceLog });

        }

        /// <summary>
        /// Keeps characters with codes 32-126 (printable ASCII) or 257-8225 and turns every other
        /// character into a space, so the output has the same length as the input. For example, a
        /// tab (9) or é (233) becomes a space, Greek and Cyrillic letters are kept, and code points
        /// from 8226 up, including CJK, become spaces. The string is built by repeated
        /// concatenation, one character at a time.
        /// </summary>
        public static string ReplaceJunkCharactersByASCII(string xmlStr)
        {
            char[] charArr = xmlStr.ToCharArray();
            string RplStr = string.Empty;
            foreach (char chr in charArr)
            {
                int i = chr;

                // Codes 127 through 256 fall outside both ranges, so Latin-1 letters are replaced
                // as well.
                if ((32 <= i && i <= 126) || (256 < i && i < 8226))
                {
                    RplStr += chr;

                }

                else
                {
                    RplStr += " ";

                }
            }


            return RplStr;
        }

        /// <summary>
        /// Moves rows into nested Group elements by one attribute, LocAttrForGroup; callers invoke
        /// it once per grouping level, outermost first. When LstGroups is empty or isForGroup is
        /// set, each distinct value among LstRows becomes a Group carrying that attribute, and the
        /// matching rows move into it with the attribute stripped; rows lacking the attribute stay
        /// in LstRows. Otherwise it recurses into every existing group to group that group's rows
        /// one level deeper, then groups any rows still at this level. Both lists are changed in
        /// place.
        /// </summary>
        private void generateStagingXml(ref List<XElement> LstGroups, ref List<XElement> LstRows, string LocAttrForGroup, bool isForGroup)
        {
            if (LstGroups.Count == 0 | isForGroup)
            {
                // Rows with Region N, N and S give GroupValues N and S in first-seen order; the
                // comparison is ordinal and case-sensitive.
                var GroupValues = LstRows.Where(a => a.Attribute(LocAttrForGroup) != null).Select(b => b.Attribute(LocAttrForGroup).Value).Distinct().ToList();
                foreach (var temp in GroupValues)
                {
                    XElement group = new XElement("Group", new XAttribute(LocAttrForGroup, temp));

                    var RowsToAdd = LstRows.Where(a => a.Attribute(LocAttrForGroup) != null && a.Attribute(LocAttrForGroup).Value.Equals(temp)).Select(b => b).ToList();
                    foreach (var row in RowsToAdd)
                    {
                        // Rows are removed from LstRows while the loop walks RowsToAdd, a separate
                        // list, so the enumeration is not disturbed.
                        LstRows.Remove(row);
                        //remove grouping attribute to avoid duplicate attributes
                        row.Attributes(LocAttrForGroup).Remove();
                        group.Add(row);
                    }
                    LstGroups.Add(group);
                }
            }
            else
            {
                foreach (var group in LstGroups)
                {
                    // Child groups and rows are detached into lists, regrouped, then re-added with
                    // groups first. For example, with Region already grouped, a call for Year
                    // turns the rows inside Group Region=N into Group Year elements within it, and
                    // rows without Year stay after them.
                    var LstGrp = group.Elements("Group").Select(a => a).ToList();
                    var LstRow = group.Elements("Row").Select(a => a).ToList();
                    group.RemoveNodes();
                    generateStagingXml(ref LstGrp, ref LstRow, LocAttrForGroup, false);
                    foreach (var grp in LstGrp)
                    {
                        group.Add(grp);
                    }
                    foreach (var row in LstRow)
                    {
                        group.Add(row);
                    }
                }
                // Rows left at this level because they lacked an earlier grouping attribute are
                // grouped by this attribute here, and the new groups are appended after the
                // existing ones.
                if (LstRows.Count > 0)
                {
                    generateStagingXml(ref LstGroups, ref LstRows, LocAttrForGroup, true);
                }
            }
        }

    /// <summary>
    /// Loads general info for an entity and date and returns the _GeneralInfo partial view. Stored
    /// rows are keyed by CODE_HEADING 1000 to 1019, in the order AddUpdateGeneralInfo writes them.
    /// When no rows exist, only the party name is filled, from FetchSubsidiaryName.
    /// </summary>
    [HttpPost]
        public ActionResult GeneralInfoDetails(String EntityCode, DateTime ReportingDate)
        {
            GeneralDetails ObjGeneralInfo = new GeneralDetails();

            //To get all general informations
            DataTable dtGenInfo = ClsCommonMethods.FetchGeneralInfo("SP_SELECT_GEN_INFO", EntityCode, ReportingDate);

            if (dtGenInfo.Rows.Count > 0)
            {
                var CastedResult = ClsCommonMethods.DataTableToList(typeof(GeneralInfo), dtGenInfo);
                List<GeneralInfo> lstGenInfo = CastedResult.Cast<GeneralInfo>().ToList();
                // For a missing code, Convert.ToDateTime gives DateTime.MinValue and
                // Convert.ToBoolean gives false, but both throw on an empty or malformed value.
                // Code 1015 is read first so that an empty value can be treated as false below.
                String IsComplyProvision = lstGenInfo.Where(x => x.CODE_HEADING == "1015").Select(x => x.VALUE).FirstOrDefault();
                ObjGeneralInfo.NAME_OF_PARTY = lstGenInfo.Where(x => x.CODE_HEADING == "1000").Select(x => x.VALUE).FirstOrDefault();
                ObjGeneralInfo.BSE_CODE = lstGenInfo.Where(x => x.CODE_HEADING == "1001").Select(x => x.VALUE).FirstOrDefault();
                ObjGeneralInfo.NSE_SYMBOL = lstGenInfo.Where(x => x.CODE_HEADING == "1002").Select(x => x.VALUE).FirstOrDefault();
                ObjGeneralInfo.MSE_SYMBOL = lstGenInfo.Where(x => x.CODE_HEADING == "1003").Select(x => x.VALUE).FirstOrDefault();
                ObjGeneralInfo.FINANCIAL_YEAR_START = Convert.ToDateTime(lstGenInfo.Where(x => x.CODE_HEADING == "1004").Select(x => x.VALUE).FirstOrDefault());
                ObjGeneralInfo.FINANCIAL_YEAR_END = Convert.ToDateTime(lstGenInfo.Where(x => x.CODE_HEADING == "1005").Select(x => x.VALUE).FirstOrDefault());
                ObjGeneralInfo.REPORTING_PERIOD = lstGenInfo.Where(x => x.CODE_HEADING == "1006").Select(x => x.VALUE).FirstOrDefault();
                ObjGeneralInfo.REPORTING_PERIOD_START = Convert.ToDateTime(lstGenInfo.Where(x => x.CODE_HEADING == "1007").Select(x => x.VALUE).FirstOrDefault());
                ObjGeneralInfo.REPORTING_PERIOD_END = Convert.ToDateTime(lstGenInfo.Where(x => x.CODE_HEADING == "1008").Select(x => x.VALUE).FirstOrDefault());
                ObjGeneralInfo.LEVEL_OF_ROUNDING = lstGenInfo.Where(x => x.CODE_HEADING == "1009").Select(x => x.VALUE).FirstOrDefault();
                ObjGeneralInfo.IS_RELATED_PARTY = Convert.ToBoolean(lstGenInfo.Where(x => x.CODE_HEADING == "1010").Select(x => x.VALUE).FirstOrDefault());
                ObjGeneralInfo.IS_RELATED_PARTY_TRANSACTION = Convert.ToBoolean(lstGenInfo.Where(x => x.CODE_HEADING == "1011").Select(x => x.VALUE).FirstOrDefault());
                ObjGeneralInfo.FIXED_DEPOSIT = lstGenInfo.Where(x => x.CODE_HEADING == "1012").Select(x => x.VALUE).FirstOrDefault();
                ObjGeneralInfo.ADDITIONAL_INTEREST = lstGenInfo.Where(x => x.CODE_HEADING == "1013").Select(x => x.VALUE).FirstOrDefault();
                ObjGeneralInfo.IS_HIGH_VALUE_DEBT = Convert.ToBoolean(lstGenInfo.Where(x => x.CODE_HEADING == "1014").Select(x => x.VALUE).FirstOrDefault());
                ObjGeneralInfo.IS_COMPLY_WITH_PROVISION = !string.IsNullOrEmpty(IsComplyProvision) && Convert.ToBoolean(IsComplyProvision);
                ObjGeneralInfo.REASON_FOR_NOT_COMPLY = lstGenInfo.Where(x => x.CODE_HEADING == "1016").Select(x => x.VALUE).FirstOrDefault();
                ObjGeneralInfo.IS_UPLOADED_COMP = Convert.ToBoolean(lstGenInfo.Where(x => x.CODE_HEADING == "1017").Select(x => x.VALUE).FirstOrDefault());
                ObjGeneralInfo.LATEST_UPDATED_DATE = Convert.ToDateTime(lstGenInfo.Where(x => x.CODE_HEADING == "1018").Select(x => x.VALUE).FirstOrDefault());
                ObjGeneralInfo.WEBSITE_LINK = lstGenInfo.Where(x => x.CODE_HEADING == "1019").Select(x => x.VALUE).FirstOrDefault();
            }
            else
            {
                ObjGeneralInfo.NAME_OF_PARTY = ClsCommonMethods.FetchSubsidiaryName(EntityCode);
            }
            // The enum dropdowns are rebuilt on every call. ViewBag.EntityCode comes from the
            // session, not from the EntityCode argument.
            ViewBag.ReportingPeriodEnum = new SelectList((System.Collections.IEnumerable)ReportingPeriodEnumVal, "Id", "Name");
            ViewBag.RoundingLevelEnum = new SelectList((System.Collections.IEnumerable)RoundingLevelEnumVal, "Id", "Name");
            ViewBag.FixDepAddIntEnum = new SelectList((System.Collections.IEnumerable)FixDepAddIntEnumVal, "Id", "Name");
            ViewBag.EntityCode = HttpContext.Session.GetString("SubType");
            return PartialView("_GeneralInfo", ObjGeneralInfo);
        }


        /// <summary>
        /// Replaces the general info for one subsidiary and reporting date. GeneralDetailsObject is
        /// a JSON string array: element 0 is the subsidiary id and elements 1 onward are values in
        /// a fixed order. Element i gets SR_NO i and CODE_HEADING 999 + i, so element 1 is stored
        /// as 1000 NAME_OF_PARTY and element 20 as 1019 WEBSITE_LINK, matching the codes
        /// GeneralInfoDetails reads. Elements past 20 get a blank DESCRIPTION but still take the
        /// next heading.
        /// </summary>
        [HttpPost]
        async public Task<ActionResult> AddUpdateGeneralInfo(String GeneralDetailsObject, DateTime ReportingDate)
        {
            try
            {
                string[] lstGenDet = JsonConvert.DeserializeObject<string[]>(GeneralDetailsObject);
                List<GeneralInfo> ObjGeneralInfo = new List<GeneralInfo>();
                int CodeHeading = 1000;
                // Starting at 1 skips the subsidiary id; an array of one element produces no rows
                // and falls through to the generic failure message.
                for (int i = 1; i < lstGenDet.Length; i++)
                {
                    GeneralInfo ObjInfo = new GeneralInfo();
                    ObjInfo.SR_NO = i;
                    ObjInfo.CODE_HEADING = Convert.ToString(CodeHeading);
                    switch (i)
                    {
                        case 1:
                            ObjInfo.DESCRIPTION = "NAME_OF_PARTY";
                            break;
                        case 2:
                            ObjInfo.DESCRIPTION = "BSE_CODE";
                            break;
                        case 3:
                            ObjInfo.DESCRIPTION = "NSE_SYMBOL";
                            break;
                        case 4:
                            ObjInfo.DESCRIPTION = "MSE_SYMBOL";
                            break;
                        case 5:
                            ObjInfo.DESCRIPTION = "FINANCIAL_YEAR_START";
                            break;
                        case 6:
                            ObjInfo.DESCRIPTION = "FINANCIAL_YEAR_END";
                            break;
                        case 7:
                            ObjInfo.DESCRIPTION = "REPORTING_PERIOD";
                            break;
                        case 8:
                            ObjInfo.DESCRIPTION = "REPORTING_PERIOD_START";
                            break;
                        case 9:
                            ObjInfo.DESCRIPTION = "REPORTING_PERIOD_END";
                            break;
                        case 10:
                            ObjInfo.DESCRIPTION = "LEVEL_OF_ROUNDING";
                            break;
                        case 11:
                            ObjInfo.DESCRIPTION = "IS_RELATED_PARTY";
                            break;
                        case 12:
                            ObjInfo.DESCRIPTION = "IS_RELATED_PARTY_TRANSACTION";
                            break;
                        case 13:
                            ObjInfo.DESCRIPTION = "FIXED_DEPOSIT";
                            break;
                        case 14:
                            ObjInfo.DESCRIPTION = "ADDITIONAL_INTEREST";
                            break;
                        case 15:
                            ObjInfo.DESCRIPTION = "IS_HIGH_VALUE_DEBT";
                            break;
                        case 16:
                            ObjInfo.DESCRIPTION = "IS_COMPLY_WITH_PROVISION";
                            break;
                        case 17:
                            ObjInfo.DESCRIPTION = "REASON_FOR_NOT_COMPLY";
                            break;
                        case 18:
                            ObjInfo.DESCRIPTION = "IS_UPLOADED_COMP";
                            break;
                        case 19:
                            ObjInfo.DESCRIPTION = "LATEST_UPDATED_DATE";
                            break;
                        case 20:
                            ObjInfo.DESCRIPTION = "WEBSITE_LINK";
                            break;
                        default:
                            ObjInfo.DESCRIPTION = " ";
                            break;
                    }
                    // Values are stored as raw strings; they are parsed only when
                    // GeneralInfoDetails reads them back.
                    ObjInfo.VALUE = lstGenDet[i];
                    ObjInfo.SUBSIDARY_ID = lstGenDet[0];
                    ObjInfo.RDATE = ReportingDate;
                    ObjGeneralInfo.Add(ObjInfo);
                    CodeHeading = CodeHeading + 1;
                }
                if (ObjGeneralInfo.Count > 0)
                {
                    DataTable dt1 = ClsCommonMethods.ListToDataTable(ObjGeneralInfo);
                    // Existing rows decide between replacing and adding. The fetched table is also
                    // the copy that is put back if the new insert throws.
                    DataTable dtGenInfo = ClsCommonMethods.FetchGeneralInfo("SP_SELECT_GEN_INFO", lstGenDet[0], ReportingDate);
                    // When rows exist they are deleted and then bulk-inserted. A false result from
                    // the delete skips the insert and ends in the generic failure message.
                    if (dtGenInfo.Rows.Count > 0)
                    {

                        //delete data
                        var Results = ClsCommonMethods.DeleteGeneralInfo("SP_DELETE_GEN_INFO", lstGenDet[0], ReportingDate);

                        //insert data
                        if (Results)
                        {
                            bool finalResult;
                            try
                            {
                                // A thrown insert restores the previously fetched rows and then
                                // rethrows; a false result only produces the failure message.
                                finalResult = ClsCommonMethods.ImportUsingOracleBulkCopyXBRL("TBL_RELATED_GEN_INFO", dt1);
                            }
                            catch (Exception)
                            {
                                // The old rows are already deleted: put them back before failing.
                                ClsCommonMethods.ImportUsingOracleBulkCopyXBRL("TBL_RELATED_GEN_INFO", dtGenInfo);
                                throw;
                            }
                            if (finalResult)
                            {
                                return Json(new { Success = true, Message = "General Info updated sucessfully" });
                            }
                            else
                            {
                                return Json(new { Success = false, Message = "Something went wrong while updating general info" });
                            }
                        }
                    }
                    else
                    {
                        // With no existing rows, the new rows are inserted directly.
                        bool finalResult = ClsCommonMethods.ImportUsingOracleBulkCopyXBRL("TBL_RELATED_GEN_INFO", dt1);
                        if (finalResult)
                        {
                            return Json(new { Success = true, Message = "General Info added sucessfully" });
                        }
                        else
                        {
                            return Json(new { Success = false, Message = "Something went wrong while adding general info" });
                        }
                    }
                }
                return Json(new { Success = false, Message = "Something went wrong, Please try again later!" });
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Downloads a generated file for an instance. Access requires a session LoginId and view
        /// rights on this controller; a denied request is redirected to ~/Error/AccessFile and the
        /// action returns null. The first character of InstanceName is dropped and the rest names
        /// the form folder under RepositoryPath + InstancePath, while id is the file name in that
        /// folder: InstanceName F12 with id ABC_1.xml reads folder 12, file ABC_1.xml.
        /// </summary>
        public FileResult Get(string id, string InstanceName)
        {
            try
            {
                if (HttpContext.Session.GetString("LoginId") == null)
                {
                    logger.Error($"Get(): LoginId == null");
                    this.Response.Redirect("~/Error/AccessFile"); return null;
                }
                ClsRoleAccess objRoleAccess = new ClsRoleAccess().FunPubIsAccessible(HttpContext.Session.GetString("LoginId"), this.ControllerContext.RouteData.Values["Controller"].ToString());
                if (objRoleAccess.PropPubIntHasView == false)
                {
                    logger.Error("Get(): User={uid} has NO Access right to view AuditLog.", HttpContext.Session.GetString("LoginId"));
                    this.Response.Redirect("~/Error/AccessFile"); return null;
                }
                string folderPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InstancePath");


                // id must contain an underscore: without one, IndexOf returns -1, Remove throws,
                // and the catch returns null.
                string LoctoFind = id.Remove(id.IndexOf("_"));
                string FirstElement = InstanceName.Substring(0, 1);
                string Escapestring = InstanceName.Remove(0, 1);

                string filePath;

                filePath = @folderPath + Escapestring + "/" + id;
                // The combined path must resolve inside the instance folder, so an id or folder
                // name whose .. segments lead elsewhere is refused before the file is opened.
                if (!IsWithinFolder(folderPath, filePath))
                {
                    logger.Error("Get(): requested file is outside the instance folder, filename = {name}", filePath);
                    this.Response.Redirect("~/Error/AccessFile"); return null;
                }
                string extension = Path.GetExtension(id);
                MemoryStream memory = new MemoryStream();
                // A missing file makes FileStream throw here; the catch logs it and answers with
                // null.
                using (FileStream stream = new FileStream(filePath, FileMode.Open))
                {
                    stream.CopyTo(memory);
                }
                memory.Position = 0;
                logger.Debug("Get(): extension = {extension} and id = {id}", extension, id);
                // Error files and html files are served to any viewer. Other files need approve or
                // CIMS-approve rights, or else a log row for this form whose InstanceDocPath
                // equals id and whose status is ApprovedBySuperUser.
                if (!id.Contains("XBRLError") && !extension.Contains("html") && !objRoleAccess.PropPubIntHasApprove && !objRoleAccess.PropPubIntHasCIMSApprove)
                {

                    // A non-numeric folder name falls back to form id 0 for the log lookup.
                    if (!int.TryParse(Escapestring, out int formId))
                    {
                        formId = 0;
                    }
                    ClsInstanceLog ObjInstanceLog = new ClsInstanceLog().Select(formId).Where(
                       dr => dr.InstanceDocPath == id).FirstOrDefault();
                    if (ObjInstanceLog == null || ObjInstanceLog.Status != (int)iDEALEnums.GenerationStatusId.ApprovedBySuperUser)
                    {
                        if (ObjInstanceLog == null)
                         {

                            logger.Error("Get(): Unable to find instance details. formId = {id} and file = {name}", Escapestring, id);
                        }
                        else
                        {
                            logger.Error("Get(): Unable to download cims instance as it is not approved. instanceLog = {@instanceLogObj} ", ObjInstanceLog);
                        }
                        this.Response.Redirect("~/Error/AccessFile"); return null;
                    }
                }

                // The content type follows the extension, compared case-insensitively, with
                // application/txt for anything unlisted; the download name is the file-name part
                // of the path.
                string contentType = "";
                if (extension.ToLower() == ".encs")
                {
                    contentType = "application/encs";
                }
                else if (extension.ToLower() == ".xml")
                {
                    contentType = "application/xml";
                }
                else if (extension.ToLower() == ".zip")
                {
                    contentType = "application/zip";
                }
                else if (extension.ToLower() == ".html")
                {
                    contentType = "application/html";
                }
                else
                {
                    contentType = "application/txt";
                }

                // The file was already read into memory above, so this check only chooses between
                // returning it and logging.
                if (System.IO.File.Exists(filePath))
                {
                    //Send the File to Download.
                    return File(memory, contentType, Path.GetFileName(filePath));
                }
                else
                {
                    logger.Error("Get(): file not found, filename = {name}", filePath);
                    return null;
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex, "Get(): Exception in Download instance");
                return null;
            }

        }

        /// <summary>
        /// Downloads a rendered output file from RepositoryPath + RenderPath + Id + / + ExcelName.
        /// Only a session LoginId is checked, and the content type is always application/html. As
        /// in Get, ExcelName must contain an underscore or the catch returns null, and the resolved
        /// path must stay inside the render folder.
        /// </summary>
        public FileResult GetRenderingOutput(string Id, string ExcelName)
        {
            try
            {
                if (HttpContext.Session.GetString("LoginId") == null)
                {
                    this.Response.Redirect("~/Error/AccessFile");
                    return null;
                }
                String fullInstancePath = null;
                string folderPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("RenderPath");


                String renderedOPHTMLPath = "";
                string contentType = "";
                string LoctoFind = ExcelName.Remove(ExcelName.IndexOf("_"));
                String fileExtension = Path.GetExtension(ExcelName);


                renderedOPHTMLPath = (folderPath + Id + "/" + ExcelName);

                contentType = "application/html";

                fullInstancePath = (folderPath + Id + "/" + ExcelName);

                if (!IsWithinFolder(folderPath, fullInstancePath))
                {
                    this.Response.Redirect("~/Error/AccessFile");
                    return null;
                }

                MemoryStream memory = new MemoryStream();
                using (FileStream stream = new FileStream(fullInstancePath, FileMode.Open))
                {
                    stream.CopyTo(memory);
                }
                memory.Position = 0;

                if (System.IO.File.Exists(renderedOPHTMLPath))
                {
                    return File(memory, contentType, Path.GetFileName(renderedOPHTMLPath));
                }
                else
                {
                    return null;
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex, "Download Instance, Error in RendererController/Get");
                return null;

            }
        }

        /// <summary>
        /// Resolves both paths to absolute form and accepts the file only if its full path starts
        /// with the base path, case-insensitively, and is strictly longer, so the folder itself is
        /// rejected. An empty folder path stands for the current directory. For example, base
        /// /repo/inst/ accepts /repo/inst/12/a.xml but rejects /repo/inst/../x.xml, which resolves
        /// to /repo/x.xml.
        /// </summary>
        private static bool IsWithinFolder(string folderPath, string filePath)
        {
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? "." + Path.DirectorySeparatorChar : folderPath);
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }


}
