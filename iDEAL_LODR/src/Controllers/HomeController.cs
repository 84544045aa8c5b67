/*
 * Serves a dashboard of report data drawn from stored procedures and scoped by the caller's
 * session. Each action reads Role and SubType from the session, turns Role into a numeric type and
 * derives an entity scope, then calls ClsCommonMethods helpers that run named procedures. Results
 * leave in one of three forms: JSON row dictionaries, Excel workbooks built with EPPlus, or, for a
 * chart image posted as base64, a one-page PDF built with ImageSharp and PdfSharpCore. The JSON
 * report endpoints keep only the first ten rows unless the request sets FetchAll. ReportData and
 * ExportToExcelReports send report 11 to the subsidiary status procedure instead of the graph
 * procedure.
 */
using CommonClass;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using iDEAL_LODR.Models;
using WelmeTro.Models;
using Newtonsoft.Json;
using System.Text;
using System.Threading.Tasks;
using OfficeOpenXml;
using System.IO;
using static System.Runtime.InteropServices.JavaScript.JSType;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;
using PdfSharpCore.Pdf;
using PdfSharpCore.Drawing;


namespace iDEAL_LODR.Controllers
{
    /// <summary>
    /// The service filter is resolved from dependency injection and runs around every action in
    /// this controller; the actions do no access checks of their own and scope their queries by
    /// session values alone.
    /// </summary>
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class HomeController : Controller
    {
        /// <summary>
        /// Logger tagged with this controller's type as source context and shared by all actions;
        /// it only writes, so it holds no per-request state.
        /// </summary>
        private readonly Serilog.ILogger _logger = Serilog.Log.ForContext<HomeController>();
        public IActionResult Index()
        {
            try
            {
                _logger.Debug("Index method started.");
                string Role = HttpContext.Session.GetString("Role");
                // Role becomes the type code passed to the procedures throughout this controller:
                // 1 when it equals the configured HOId value, 2 for the literal "HO", and 3 for
                // any other value.
                int Type = Role == (Config.Get("HOId")) ? 1 : (Role == ("HO") ? 2 : 3);
                DateTime asondate = Convert.ToDateTime("01-Jan-1990");
                // SubType holds entity codes separated by '|', while the procedures take them
                // comma separated, so "A|B" becomes "A,B"; the null-conditional leaves a missing
                // SubType as null rather than throwing.
                var entity = HttpContext.Session.GetString("SubType")?.Replace("|", ",");
                // The HOId role is scoped by the configured HOId value itself rather than by an
                // entity list; every other role uses the converted SubType.
                var Hoentity = Role == Config.Get("HOId") ? Config.Get("HOId") : entity;
                _logger.Information("Session data retrieved: Role={Role}, Entity={Entity}, HoEntity={HoEntity}", Role, entity, Hoentity);

                ClsSubsidiaryModel obj = new ClsSubsidiaryModel();
                // Related parties are looked up for the logged-in user within the converted entity
                // list, and lstRelatedParty feeds the subsidiary list, while the period list comes
                // from a shared helper that does not depend on the session.
                var objrelated = obj.getUserRelatedParty(HttpContext.Session.GetString("LoginId"), entity);
                ViewBag.PeriodList = ClsCommonMethods.GetPeriodList();
                ViewBag.SubsidiaryList = objrelated.lstRelatedParty;

                _logger.Debug("Index method execution completed successfully.");
                return View();
            }
            catch (Exception ex)
            {
                // Any failure while reading the session or loading the lists renders the shared
                // Error view instead of a partly filled dashboard.
                _logger.Error(ex, "Unhandled exception in Index method.");
                return View("Error");
            }
        }

        /// <summary>
        /// Returns every dashboard section in one response from SP_DASHBOARD_GRAPH, which yields
        /// several result tables; each section name is bound to a table position, and the JSON is
        /// an object keyed by section name whose values are arrays of row dictionaries.
        /// </summary>
        [HttpPost]
        public IActionResult LoadFilterData([FromBody] DashboardFilterRequest request)
        {
            try
            {
                // Session and role-based code filters
                string Role = HttpContext.Session.GetString("Role");
                int Type = Role == (Config.Get("HOId")) ? 1 : (Role == ("HO") ? 2 : 3);
                // Unlike Index, a missing SubType becomes an empty string here, so for non-HOId
                // roles the HO scope argument is never null.
                string entity = HttpContext.Session.GetString("SubType")?.Replace("|", ",") ?? "";
                string hoEntity = Role == Config.Get("HOId")? Config.Get("HOId") : entity;
                // Convert string dates to DateTime (nullable)
                DateTime? startDate = string.IsNullOrEmpty(request.StartDate) ? (DateTime?)null : DateTime.Parse(request.StartDate);
                // An empty or null date string means no bound and is passed as null; any other
                // text goes through DateTime.Parse with the server's current culture, and
                // unparseable text throws into the catch below, which answers 500.
                DateTime? endDate = string.IsNullOrEmpty(request.EndDate) ? (DateTime?)null : DateTime.Parse(request.EndDate);

                // Fetch dashboard details using SP
                DataSet ds = ClsCommonMethods.GetDashboardDetails(
                    "SP_DASHBOARD_GRAPH",
                    startDate,
                    endDate,
                    string.Join(",", request.EntityCode ?? Array.Empty<string>()),
                    string.Join(",", request.CounterPartyCode ?? Array.Empty<string>()),
                    hoEntity,
                    Type
                );

                // Map table index to report section name
                var tableMap = new Dictionary<string, int>
                {
                    { "SuybCountDetails", 0 },
                    { "PaiChartDetails", 1 },
                    { "MaterilaityDetails", 2 },
                    { "ComplienceApprovalDetails", 3 },
                    { "FinancialTrendDetails", 5 },
                    { "RptWiseTransaction", 6 },
                    { "IndebtNessTransaction", 7 },
                    { "AuditCommity", 8 },
                    { "CurrencyImpact", 9 },
                    { "TransactionAnalysis", 10 }
                };

                // Ensure every expected table is present (even if empty)
                var dataDict = new Dictionary<string, object>();

                // Position 4 is not in the map, so that table is never returned. A missing
                // position yields an empty table instead of an index error: if the procedure
                // returns only 8 tables, positions 8, 9 and 10 (AuditCommity, CurrencyImpact,
                // TransactionAnalysis) come back as empty arrays, so the response always carries
                // all ten keys.
                foreach (var item in tableMap)
                {
                    if (ds.Tables.Count > item.Value)
                    {
                        // Without FetchAll only the first 10 rows, in procedure order, are kept,
                        // so a 25-row table yields 10. The Any check matters because
                        // CopyToDataTable throws on an empty sequence.
                        var dt = ds.Tables[item.Value];

                        // Return top 10 rows unless FetchAll is true
                        var dr = request.FetchAll
                            ? dt.AsEnumerable()
                            : dt.AsEnumerable().Take(10);

                        // Convert to DataTable if not empty, else assign empty DataTable
                        dataDict[item.Key] = dr.Any() ? dr.CopyToDataTable() : new DataTable();
                    }
                    else
                    {
                        // Table not present — fallback to empty DataTable
                        dataDict[item.Key] = new DataTable();
                    }
                }

                // Convert all values to list of dictionaries (to ensure JSON is clean)
                var jsonOutput = dataDict.ToDictionary(
                    pair => pair.Key,
                    pair =>
                    {
                        // Each row becomes a dictionary from column name to cell value: a table
                        // with columns Entity and Amount and 3 rows turns into an array of 3
                        // objects with those two keys, and an empty DataTable turns into an empty
                        // array.
                        var dt = pair.Value as DataTable;
                        return dt.AsEnumerable()
                                 .Select(row => dt.Columns.Cast<DataColumn>()
                                 .ToDictionary(col => col.ColumnName, col => row[col]))
                                 .ToList();
                    });

                // The dictionary goes to the configured JSON formatter, and the keys keep the
                // exact spellings from tableMap.
                return Ok(jsonOutput);
            }
            catch (Exception ex)
            {
                // Any exception, including a bad date or a procedure failure, becomes a 500 whose
                // body is the exception message.
                return StatusCode(500, "Internal server error: " + ex.Message);
            }
        }


        /// <summary>
        /// Single-report variant: reportId comes from the query string and the filters from the
        /// body, and the response is a bare JSON array rather than ReportData's success wrapper;
        /// report 11 gets no special routing here.
        /// </summary>
        [HttpPost]
        public IActionResult LoadByRportId([FromQuery] int reportId, [FromBody] DashboardFilterRequest request)
        {
            try
            {
                string Role = HttpContext.Session.GetString("Role");
                int Type = Role == (Config.Get("HOId")) ? 1 : (Role == ("HO") ? 2 : 3);
                string entity = HttpContext.Session.GetString("SubType")?.Replace("|", ",") ?? "";
                string hoEntity = Role == Config.Get("HOId") ? Config.Get("HOId") : entity;
                DateTime? startDate = string.IsNullOrEmpty(request.StartDate) ? (DateTime?)null : DateTime.Parse(request.StartDate);
                DateTime? endDate = string.IsNullOrEmpty(request.EndDate) ? (DateTime?)null : DateTime.Parse(request.EndDate);

                // Entity and counterparty codes are joined with commas, so ["E1","E2"] becomes
                // "E1,E2" and a null or empty array becomes ""; the HO scope, role type and report
                // id follow.
                DataSet ds = ClsCommonMethods.GetReportDetails("SP_DASHBOARD_GRAPH_LATEST", startDate, endDate, string.Join(",", request.EntityCode ?? Array.Empty<string>()), string.Join(",", request.CounterPartyCode ?? Array.Empty<string>()), hoEntity, Type, reportId);

                // No result table gives an empty array rather than an error; only the first table
                // is read, and any further tables are ignored.
                if (ds.Tables.Count == 0)
                {
                    return Ok(new List<Dictionary<string, object>>()); // Return empty list
                }

                DataTable dt = ds.Tables[0];

                // Apply row limit only if FetchAll is false
                var rows = request.FetchAll
                    ? dt.AsEnumerable()
                    : dt.AsEnumerable().Take(10);

                // Same row shape as LoadFilterData: one object per row, keyed by column name.
                var json = rows.Select(row => dt.Columns.Cast<DataColumn>()
                                    .ToDictionary(col => col.ColumnName, col => row[col]))
                               .ToList();

                return Ok(json);
            }
            catch (Exception ex)
            {
                return StatusCode(500, "Internal server error: " + ex.Message);
            }
        }

        /// <summary>
        /// Status counts for the home chart come from SP_STATUS_HOME using the session entity list
        /// and the role type. The entity is null when SubType is absent, because this action has no
        /// empty-string fallback, and with no try block any failure goes to the framework's error
        /// handling.
        /// </summary>
        [HttpPost]
        public IActionResult GetStatusChartData([FromBody] DashboardFilterRequest request)
        {
            string Role = HttpContext.Session.GetString("Role");
            int Type = Role == (Config.Get("HOId")) ? 1 : (Role == ("HO") ? 2 : 3);
            var entity = HttpContext.Session.GetString("SubType")?.Replace("|", ",");

            var statusDetails = ClsCommonMethods.GetDashboardStatus("SP_STATUS_HOME", entity, Type);            

            return Ok(statusDetails);
        }

        /// <summary>
        /// Returns one report as { success, data }, with reportid bound from the route or query and
        /// the filters from the body. This action has no try block, so parse or procedure errors
        /// propagate to the framework.
        /// </summary>
        [HttpPost]
        public IActionResult ReportData(int reportid, [FromBody] DashboardFilterRequest request)
        {
            // EntityCode and CounterPartyCode may be null; the ?? fallbacks log them as empty
            // strings instead of throwing.
            _logger.Debug(
                "ReportData called with reportid={ReportId}, EntityCode={EntityCode}, CounterPartyCode={CounterPartyCode}, StartDate={StartDate}, EndDate={EndDate}",
                reportid,
                string.Join(",", request.EntityCode ?? new string[0]),
                string.Join(",", request.CounterPartyCode ?? new string[0]),
                request.StartDate,
                request.EndDate
            );

            string role = HttpContext.Session.GetString("Role");
            int roleType = (role == Config.Get("HOId")) ? 1 : (role == "HO" ? 2 : 3);
            string subType = HttpContext.Session.GetString("SubType")?.Replace("|", ",") ?? "";
            string hoEntity = role == Config.Get("HOId") ? Config.Get("HOId") : subType;

            _logger.Debug("Resolved session values: Role={Role}, Entity={Entity}, HoEntity={HoEntity}", roleType, subType, hoEntity);

            // The null branch relies on target typing to DateTime? and behaves like the explicit
            // casts in the other actions.
            DateTime? startDate = string.IsNullOrEmpty(request.StartDate) ? null : DateTime.Parse(request.StartDate);
            DateTime? endDate = string.IsNullOrEmpty(request.EndDate) ? null : DateTime.Parse(request.EndDate);

            if (reportid == 11)
            {
                _logger.Information("Handling reportid=11 as a special case for subsidiary status.");

                DataTable dt11 = ClsCommonMethods.GetSubsidiaryStatus("SP_SUBSIDARY_STATUS", subType, hoEntity, roleType);
                // Report 11 is answered from SP_SUBSIDARY_STATUS as typed SubsidiaryStatus objects
                // only when rows exist; an empty table is not returned as an empty list, and
                // execution falls through to the generic query below with reportid 11.
                if(dt11.Rows.Count>0)
                {
                    // DataTableToList returns a list of object built for the given type, so the
                    // Cast restores SubsidiaryStatus as the element type before it goes into the
                    // JSON.
                    List<object> lst11 = ClsCommonMethods.DataTableToList(typeof(SubsidiaryStatus), dt11);
                    List<SubsidiaryStatus> subsidiaryRecords = lst11.Cast<SubsidiaryStatus>().ToList();

                    return Json(new { success = true, message = "", data = subsidiaryRecords });
                }
               
            }



            // --- Fetch Data ---
            _logger.Information("Fetching DashboardGraphData for reportid={ReportId}.", reportid);
            DataSet ds = ClsCommonMethods.GetReportDetails(
                "SP_DASHBOARD_GRAPH_LATEST",
                startDate,
                endDate,
                string.Join(",", request.EntityCode ?? Array.Empty<string>()),
                string.Join(",", request.CounterPartyCode ?? Array.Empty<string>()),
                hoEntity,
                roleType,
                reportid
            );

            // A missing result set still reports success, with an empty data array.
            if (ds.Tables.Count == 0)
            {
                _logger.Warning("No data returned from stored procedure for reportid={ReportId}", reportid);
                return Ok(new { success = true, data = new List<Dictionary<string, object>>() });
            }

            var dt = ds.Tables[0];

            // --- Apply FetchAll Restriction ---
            var rows = request.FetchAll ? dt.AsEnumerable() : dt.AsEnumerable().Take(10);

            // Rows are capped at 10 unless FetchAll is set: a 40-row report returns 10 rows when
            // FetchAll is false and all 40 when it is true. Each row then becomes a column-name
            // dictionary.
            var json = rows.Select(row =>
                dt.Columns.Cast<DataColumn>().ToDictionary(col => col.ColumnName, col => row[col])
            ).ToList();

            _logger.Information("Report data converted to JSON for reportid={ReportId}.", reportid);

            return Ok(new { success = true, data = json });
        }

        /// <summary>
        /// Serialises a table with Newtonsoft.Json as an array of objects keyed by column name, the
        /// same row shape the actions above return.
        /// </summary>
        public static string ConvertDataTableToJson(DataTable dt)
        {
            var list = dt.AsEnumerable().Select(row =>
                       dt.Columns.Cast<DataColumn>().ToDictionary(col => col.ColumnName, col => row[col])
                      ).ToList();

            return Newtonsoft.Json.JsonConvert.SerializeObject(list);
        }
        /// <summary>
        /// Passes SubType to the view unchanged, still '|' separated, unlike the other actions,
        /// which convert it to commas.
        /// </summary>
        public IActionResult IndexSub()
        {
            ViewBag.EntityCode = HttpContext.Session.GetString("SubType");
            return View();
        }

        public IActionResult Privacy()
        {
            return View();
        }

        /// <summary>
        /// Caching is disabled so each error page carries the current request's id: the ambient
        /// Activity id when one is active, otherwise the ASP.NET trace identifier.
        /// </summary>
        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Error()
        {
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }

        /// <summary>
        /// Returns every subsidiary status row in the session's scope as { success, message, data
        /// }. SubType is dereferenced without a null check, so a missing value throws inside the
        /// try. That case, any other exception and an empty result all end in Json(null), so the
        /// client receives a JSON null for each of them.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult> LoadSubsidiaryStatus()
        {
            _logger.Debug("LoadSubsidiaryStatus method called.");
            try
            {
                var entity = HttpContext.Session.GetString("SubType").Replace("|", ",");
                var Role = HttpContext.Session.GetString("Role");
                int Type = (Role == CommonClass.Config.Get("HOId")) ? 1 : (Role == ("HO") ? 2 : 3);
                // For non-HOId roles this repeats the SubType conversion, so Hoentity equals
                // entity in that case.
                var Hoentity = Role == CommonClass.Config.Get("HOId") ? CommonClass.Config.Get("HOId") : HttpContext.Session.GetString("SubType").Replace("|", ",");

                _logger.Information("Session values resolved: Role={Role}, Entity={Entity}, HoEntity={HoEntity}", Type, entity, Hoentity);

                // Arguments are the entity list, the HO scope and the role type, in the same order
                // the other GetSubsidiaryStatus callers use.
                DataTable scc = CommonClass.ClsCommonMethods.GetSubsidiaryStatus("SP_SUBSIDARY_STATUS", entity, Hoentity, Type);
                _logger.Information("Subsidiary status data fetched. Row count: {RowCount}", scc.Rows.Count);

                if (scc.Rows.Count > 0)
                {
                    var lst = ClsCommonMethods.DataTableToList(typeof(SubsidiaryStatus), scc);
                    List<SubsidiaryStatus> subsidiaryRecords = lst.Cast<SubsidiaryStatus>().ToList();

                    _logger.Debug("Subsidiary status data successfully processed and returned.");
                    return Json(new { success = true, message = "", data = subsidiaryRecords });
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occurred in HomeController/LoadSubsidiaryStatus");
            }
            return Json(null);
        }
        /// <summary>
        /// Builds a single-sheet workbook named after Title from a DataTable bound from the
        /// request. A null or empty table, or any EPPlus failure, still returns a file, with zero
        /// bytes, because fileContent starts empty and the catch only logs.
        /// </summary>
        [HttpGet]
        public ActionResult ExportToExcel(DataTable dblist, string Title)
        {
            _logger.Debug("ExportToExcel called with Title={Title} and row count={RowCount}", Title, dblist?.Rows.Count ?? 0);

            byte[] fileContent = Array.Empty<byte>();
            try
            {
                if (dblist.Rows.Count > 0)
                {
                    // EPPlus needs a license context before a package is created; the setting is
                    // static and shared by the whole process.
                    ExcelPackage.LicenseContext = LicenseContext.NonCommercial;

                    using (var workbook = new ExcelPackage())
                    {
                        var worksheet = workbook.Workbook.Worksheets.Add(Title);
                        // Passing true writes the column names in row 1 and the data from row 2.
                        worksheet.Cells["A1"].LoadFromDataTable(dblist, true);

                        // Formatting date columns
                        for (int i = 0; i < dblist.Columns.Count; i++)
                        {
                            // Worksheet columns are 1-based while DataTable columns are 0-based,
                            // hence i + 1: table column i = 2 is formatted as sheet column C,
                            // which is column 3.
                            if (dblist.Columns[i].DataType == typeof(DateTime))
                            {
                                worksheet.Column(i + 1).Style.Numberformat.Format = "dd-MMM-yyyy HH:mm:ss";
                            }
                        }

                        worksheet.Columns.AutoFit();
                        workbook.Save();
                        fileContent = workbook.GetAsByteArray();

                        _logger.Debug("Excel file byte array generated successfully.");
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occurred in MasterController/ExportToExcelSubsidiaryMaster");
            }

            // The timestamp pattern keeps a space on each side of every hyphen, giving names
            // shaped like Title_dd - MM - yyyy - HH - mm - ss.xlsx in local server time; this
            // action uses a different content type from ExportToExcelReports.
            return File(fileContent, "application/vnd.ms-excel", Title + "_" +
                DateTime.Now.ToString("dd - MM - yyyy - HH - mm - ss") + ".xlsx");
        }

        /// <summary>
        /// Exports the full result of one report as .xlsx with no row cap, since FetchAll is not
        /// consulted here. Report 11 reads SP_SUBSIDARY_STATUS and answers 400 when it is empty.
        /// Every other id reads the first table of SP_DASHBOARD_GRAPH_LATEST and answers 400 when
        /// there is no table or no row.
        /// </summary>
        [HttpPost]
        public IActionResult ExportToExcelReports(int reportid, [FromBody] DashboardFilterRequest request)
        {
            _logger.Debug(
        "ExportToExcelReports called with reportid={ReportId}, EntityCode={EntityCode}, CounterPartyCode={CounterPartyCode}, StartDate={StartDate}, EndDate={EndDate}",
        reportid,
        string.Join(",", request.EntityCode ?? new string[0]),
        string.Join(",", request.CounterPartyCode ?? new string[0]),
        request.StartDate,
        request.EndDate
            );

            byte[] fileContent = Array.Empty<byte>();
            try
            {
                // Session values
                string Role = HttpContext.Session.GetString("Role");
                int Type = Role == (Config.Get("HOId")) ? 1 : (Role == "HO" ? 2 : 3);
                string entity = HttpContext.Session.GetString("SubType")?.Replace("|", ",") ?? "";
                string hoEntity = Role == Config.Get("HOId") ? Config.Get("HOId") : entity;

                // Parse dates
                DateTime? startDate = string.IsNullOrEmpty(request.StartDate) ? (DateTime?)null : DateTime.Parse(request.StartDate);
                DateTime? endDate = string.IsNullOrEmpty(request.EndDate) ? (DateTime?)null : DateTime.Parse(request.EndDate);

                // ✅ Report name map
                var reportNameMap = new Dictionary<int, string>
        {
            { 1, "Relationship Report" },
            { 2, "Approval Report" },
            { 3, "Materiality Report" },
            { 4, "Compliance Report" },
            { 5, "Transaction Analysis Report" },
            { 6, "Audit Committee Report" },
            { 7, "RPT Wise Transaction Report" },
            { 8, "Currency Impact Report" },
            { 9, "Indebtedness Report" },
            { 10, "Annual Trend Report" },
                     { 11, "Subsidiary Status Report" }
         };

                // ✅ If reportid = 11 → use SP_SUBSIDARY_STATUS
                if (reportid == 11)
                {
                    _logger.Information("Handling reportid=11 using SP_STATUS_HOME");

                    DataTable dt11 = ClsCommonMethods.GetSubsidiaryStatus(
                        "SP_SUBSIDARY_STATUS",
                        entity,
                        hoEntity,
                        Type
                    );

                    // Unlike the generic path, a null table is tolerated here and treated like an
                    // empty one.
                    if (dt11 != null && dt11.Rows.Count > 0)
                    {
                        // Ids 1 to 11 name both the worksheet and the download; because 11 is in
                        // the map, this direct index always finds its entry.
                        var reportName11 = reportNameMap[reportid];

                        ExcelPackage.LicenseContext = LicenseContext.NonCommercial;
                        using (var workbook11 = new ExcelPackage())
                        {
                            var worksheet11 = workbook11.Workbook.Worksheets.Add(reportName11);
                            worksheet11.Cells["A1"].LoadFromDataTable(dt11, true);

                            // Date formatting
                            for (int i11 = 0; i11 < dt11.Columns.Count; i11++)
                            {
                                if (dt11.Columns[i11].DataType == typeof(DateTime))
                                {
                                    worksheet11.Column(i11 + 1).Style.Numberformat.Format = "dd-MMM-yyyy HH:mm:ss";
                                }
                            }

                            // Dimension would be null on an empty sheet, but the header row plus
                            // at least one data row guarantee a range: six columns and twelve rows
                            // give A1:F13.
                            worksheet11.Cells[worksheet11.Dimension.Address].AutoFitColumns();

                            fileContent = workbook11.GetAsByteArray();

                            // The timestamp pattern here uses underscores and no spaces, and the
                            // spaces inside the report name are kept, giving Subsidiary Status
                            // Report_dd-MM-yyyy_HH-mm-ss.xlsx.
                            string fileName11 = $"{reportName11}_{DateTime.Now:dd-MM-yyyy_HH-mm-ss}.xlsx";
                            return File(fileContent, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileName11);
                        }
                    }

                    return BadRequest("No subsidiary status data found.");
                }

                // ✅ Normal reports → fetch from stored procedure
                _logger.Information("Calling SP_DASHBOARD_GRAPH_LATEST for reportid={ReportId}", reportid);

                DataSet ds = ClsCommonMethods.GetReportDetails(
                    "SP_DASHBOARD_GRAPH_LATEST",
                    startDate,
                    endDate,
                    string.Join(",", request.EntityCode ?? Array.Empty<string>()),
                    string.Join(",", request.CounterPartyCode ?? Array.Empty<string>()),
                    hoEntity,
                    Type,
                    reportid
                );

                // Both empty cases return 400 with a message rather than an empty workbook.
                if (ds.Tables.Count == 0)
                    return BadRequest("No data available for export.");

                DataTable dt = ds.Tables[0];
                if (dt.Rows.Count == 0)
                    return BadRequest("Report returned no rows.");

                // Ids outside the map still export under a generated name, so reportid 42 gives a
                // sheet and file prefix of Report_42.
                string reportName = reportNameMap.ContainsKey(reportid)
                    ? reportNameMap[reportid]
                    : $"Report_{reportid}";

                ExcelPackage.LicenseContext = LicenseContext.NonCommercial;
                using (var workbook = new ExcelPackage())
                {
                    var worksheet = workbook.Workbook.Worksheets.Add(reportName);
                    worksheet.Cells["A1"].LoadFromDataTable(dt, true);

                    // Date formatting
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        if (dt.Columns[i].DataType == typeof(DateTime))
                        {
                            worksheet.Column(i + 1).Style.Numberformat.Format = "dd-MMM-yyyy HH:mm:ss";
                        }
                    }

                    worksheet.Cells[worksheet.Dimension.Address].AutoFitColumns();

                    fileContent = workbook.GetAsByteArray();

                    string fileName = $"{reportName}_{DateTime.Now:dd-MM-yyyy_HH-mm-ss}.xlsx";
                    _logger.Information("Excel file for {ReportName} generated successfully.", reportName);

                    return File(fileContent, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileName);
                }
            }
            catch (Exception ex)
            {
                // On any failure the client still gets a 200 response with an .xlsx attachment
                // under a generic Export_ name; its bytes are whatever fileContent held before the
                // exception, which here is zero bytes.
                _logger.Error(ex, "Error exporting report.");
                string fileName = $"Export_{DateTime.Now:dd-MM-yyyy_HH-mm-ss}.xlsx";
                return File(fileContent, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", fileName);
            }
        }

        /// <summary>
        /// Turns a posted base64 PNG chart into a one-page PDF sized to the image plus a fixed
        /// margin. The body must be a JSON string, and a missing or blank value gets 400; invalid
        /// base64 or an image that cannot be decoded gets 500 with the exception text.
        /// </summary>
        [HttpPost]
        public IActionResult ExportChartPdf([FromBody] string chartBase64)
        {
            if (string.IsNullOrWhiteSpace(chartBase64))
                return BadRequest("Base64 chart image is missing.");

            // Only the PNG data-URI prefix is stripped; a prefix for any other media type stays in
            // the string and makes FromBase64String throw.
            try
            {
                // Strip prefix if given
                if (chartBase64.StartsWith("data:image/png;base64,"))
                    chartBase64 = chartBase64.Replace("data:image/png;base64,", "");

                // Convert base64 → bytes
                byte[] imageBytes = Convert.FromBase64String(chartBase64);

                using (var imageStream = new MemoryStream(imageBytes))
                using (var image = SixLabors.ImageSharp.Image.Load(imageStream))
                {
                    // --- Convert pixels to PDF points (72 DPI)
                    double imgW = image.Width * 72.0 / 96.0;
                    // Pixels are taken as 96 per inch and PDF points as 72 per inch, so each pixel
                    // spans 0.75 pt; a 960x480 image becomes 720x360 pt.
                    double imgH = image.Height * 72.0 / 96.0;

                    // --- PDF margins
                    double margin = 100;

                    // --- Total page size
                    double pageW = imgW + 2 * margin;
                    // A 100 pt margin on every side makes the page for that example 920x560 pt.
                    double pageH = imgH + 2 * margin;

                    // --- Create PDF
                    var pdf = new PdfSharpCore.Pdf.PdfDocument();
                    var page = pdf.AddPage();
                    page.Width = PdfSharpCore.Drawing.XUnit.FromPoint(pageW);
                    page.Height = PdfSharpCore.Drawing.XUnit.FromPoint(pageH);

                    using (var gfx = PdfSharpCore.Drawing.XGraphics.FromPdfPage(page))
                    {
                        // ⬇ Save image into memory
                        using var imageForPdfStream = new MemoryStream();
                        // The image is re-encoded as PNG into a new stream because XImage reads
                        // from a stream and not from an ImageSharp object. Position goes back to 0
                        // so reading starts at the first byte rather than at the end left by the
                        // write.
                        image.SaveAsPng(imageForPdfStream);
                        imageForPdfStream.Position = 0;

                        // ⬇ PdfSharpCore expects XImage, not ImageSharp Image
                        var pdfChart = PdfSharpCore.Drawing.XImage.FromStream(() => imageForPdfStream);

                        // --- Center it inside the page
                        double xOffset = (pageW - imgW) / 2;
                        double yOffset = (pageH - imgH) / 2;

                        // Centring gives both offsets equal to the margin, 100 pt each, because
                        // the page is exactly the image size plus two margins.
                        gfx.DrawImage(pdfChart, xOffset, yOffset, imgW, imgH);

                        // --- Export PDF
                        using var outputStream = new MemoryStream();
                        // Passing false leaves the output stream open so that ToArray can copy the
                        // bytes before the using blocks dispose it.
                        pdf.Save(outputStream, false);

                        string fileName = $"ChartReport_{DateTime.Now:dd-MM-yyyy_HH-mm-ss}.pdf";
                        return File(outputStream.ToArray(), "application/pdf", fileName);
                    }
                }
            }
            catch (Exception ex)
            {
                return StatusCode(500, "Failed to generate PDF: " + ex.Message);
            }
        }

        /// <summary>
        /// Collects SubsidiaryStatus rows for the requested entity codes at a reporting date and
        /// returns them as { success, message, data }. A non-blank code queries
        /// SP_SUBSIDARYWISE_STATUS for that code alone, while a blank code, or no codes at all,
        /// queries the full status list for the session's scope. Results are appended in request
        /// order.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> LoadSubsidiaryStatusBySubsidiary(string[] entityCode,DateTime reportingDate)
        {
            try
            {
                _logger.Debug(
                    "LoadSubsidiaryStatusBySubsidiary called with {EntityCodeCount} entity codes and ReportingDate={ReportingDate}",
                    entityCode?.Length ?? 0,
                    reportingDate
                );
                List<SubsidiaryStatus> subsidiaryRecords = new List<SubsidiaryStatus>();
                DataTable dblist = new DataTable();
                // SubType is dereferenced without a null check; a missing value throws and is
                // answered by the failure JSON at the end.
                var entity = HttpContext.Session.GetString("SubType").Replace("|", ",");
                var UserId = HttpContext.Session.GetString("LoginId");
                var Role = HttpContext.Session.GetString("Role") ?? "";
                int Type = Role == Config.Get("HOId") ? 1 : Role == "HO" ? 2 : 3;
                var Hoentity = Role == Config.Get("HOId") ? Config.Get("HOId") : HttpContext.Session.GetString("SubType").Replace("|", ",");

                _logger.Information("Resolved session: Role={Role}, UserId={UserId}, EntityAll={EntityAll}, HoEntity={HoEntity}",
                                    Type, UserId, entity, Hoentity);

                // HO-level users (the HOId role or "HO") pass an empty user id to
                // SP_SUBSIDARYWISE_STATUS; every other role passes its LoginId.
                if (HttpContext.Session.GetString("Role") ==Config.Get("HOId") || HttpContext.Session.GetString("Role")=="HO")
                {
                    UserId = "";
                    _logger.Information("User is HO. UserId cleared.");
                }

                if (entityCode != null && entityCode.Length > 0)
                {
                    subsidiaryRecords = new List<SubsidiaryStatus>();

                    foreach (var code in entityCode)
                    {
                        // For codes ["A", "B"] the result is A's rows followed by B's; a code with
                        // no rows is logged and skipped without stopping the loop.
                        if (code != null && code.Length > 0)
                        {
                            //To get current selected subsidiary status
                            dblist = CommonClass.ClsCommonMethods.GetSubsidiaryStatusBySubsidiary("SP_SUBSIDARYWISE_STATUS", code, UserId, reportingDate, Type);
                            if(dblist != null && dblist.Rows.Count > 0)
                        {
                                var lst = ClsCommonMethods.DataTableToList(typeof(SubsidiaryStatus), dblist);
                            if (lst == null) continue;
                                subsidiaryRecords.AddRange(lst.Cast<SubsidiaryStatus>());
                            }
                            else
                        {
                                _logger.Warning("No records found for entity code {Code}", code);
                            continue;
                            }
                        }
                        else
                        {
                            // If Blank received then get All Suybsidiary List
                            _logger.Information("Blank code found. Fetching default subsidiary status.");
                            // A blank entry appends the full scoped list, but if that list is
                            // empty the method returns at once with what earlier codes gathered
                            // and skips the remaining codes.
                            dblist = CommonClass.ClsCommonMethods.GetSubsidiaryStatus("SP_SUBSIDARY_STATUS", entity, Hoentity, Type);
                            if (dblist != null && dblist.Rows.Count > 0)
                        {
                                var fallbackList = ClsCommonMethods.DataTableToList(typeof(SubsidiaryStatus), dblist);
                                if (fallbackList != null)
                                    subsidiaryRecords.AddRange(fallbackList.Cast<SubsidiaryStatus>());
                            }
                            else
                        {
                                _logger.Warning("No records found for default entity set.");
                            return Json(new { success = true, message = "No Records found", data = subsidiaryRecords });
                            }
                        }
                    }
                }
                else
                {
                    //Only current login user entity
                    _logger.Information("No specific entity codes provided. Fetching all subsidiaries for user.");
                    // Only an empty result from this query returns the "No Records found" message;
                    // when rows exist, the shared success response below is used.
                    dblist = CommonClass.ClsCommonMethods.GetSubsidiaryStatus("SP_SUBSIDARY_STATUS", entity, Hoentity, Type);

                    if (dblist != null && dblist.Rows.Count > 0)
                {
                        var lst = ClsCommonMethods.DataTableToList(typeof(SubsidiaryStatus), dblist);
                        if (lst != null)
                            subsidiaryRecords.AddRange(lst.Cast<SubsidiaryStatus>());
                    }
                    else
                    {
                        return Json(new { success = true, message = "No Records found", data = subsidiaryRecords });
                    }
                }

                // ✅ Return JSON
                _logger.Information("Successfully returning {Count} subsidiary records.", subsidiaryRecords.Count);
                return Json(new { success = true, message = "", data = subsidiaryRecords });

            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in HomeController/LoadSubsidiaryStatusBySubsidiary");
            }

            // Reached only after an exception; this response shape carries no data key.
            return Json(new { success = false, message = "No records are available for subsidiary" });
        }

        /// <summary>
        /// Downloads a workbook of all subsidiaries with their status and a ResponsibleUser column.
        /// GetAllSubsidiaryStatus gates the export, and false returns a JSON failure instead of a
        /// file; when it is true, an empty table or an exception still yields a zero-byte
        /// Status.xlsx.
        /// </summary>
        [HttpGet]
        public ActionResult DownloadAllSubStatus()
        {
            _logger.Debug("DownloadAllSubStatus method started.");
            byte[] fileContent = Array.Empty<byte>();
 
            try
            {
                var entity = HttpContext.Session.GetString("SubType").Replace("|", ",");
                _logger.Information("Session EntityCode resolved: {EntityCode}", entity);
 
                bool Status = CommonClass.ClsCommonMethods.GetAllSubsidiaryStatus();
 
                if (Status == true)
                {
                    string title = "Subsidary Status";
                    _logger.Debug("Fetching detailed status for all subsidiaries.");
 
                    // Fetch subsidiary + status details
                    DataTable dt = CommonClass.ClsCommonMethods.FetchSubsidiaryWithStatus(entity);
 
                    // Add ResponsibleUser column if not present
                    if (!dt.Columns.Contains("ResponsibleUser"))
                    {
                        // The column is appended last, so it becomes the final sheet column; if
                        // the procedure already returns it, the loop below overwrites its values.
                        dt.Columns.Add("ResponsibleUser", typeof(string));
                        _logger.Information("'ResponsibleUser' column added to DataTable.");
                    }
 
                    // Populate ResponsibleUser per entity
                    foreach (DataRow row in dt.Rows)
                    {
                        // ENTITY_CODE must exist in the table, or the indexer throws and the
                        // download is empty. One user-name lookup runs per row, so 50 subsidiaries
                        // mean 50 lookups, and a null result is stored as an empty string.
                        string entityCode = row["ENTITY_CODE"].ToString();
                        string responsibleUser = new ClsUserModel().FunPubSelectUserNamesBySUBCode(entityCode);
                        row["ResponsibleUser"] = responsibleUser ?? string.Empty;
                    }
                    if (dt.Rows.Count > 0)
                    {
                        ExcelPackage.LicenseContext = LicenseContext.NonCommercial;
 
                        using (var workbook = new ExcelPackage())
                        {
                            var worksheet = workbook.Workbook.Worksheets.Add(title);
                            worksheet.Cells["A1"].LoadFromDataTable(dt, true);
 
                            // Format date columns
                            for (int i = 0; i < dt.Columns.Count; i++)
                            {
                                if (dt.Columns[i].DataType == typeof(DateTime))
                                {
                                    // Date columns here show no time part, unlike the report
                                    // exports.
                                    worksheet.Column(i + 1).Style.Numberformat.Format = "dd-MMM-yyyy";
                                }
                            }
 
                            worksheet.Columns.AutoFit();
                            workbook.Save();
                            fileContent = workbook.GetAsByteArray();
 
                            _logger.Information("Excel file for '{Filename}' generated successfully.", title);
                        }
                    }
                }
                else
                {
                    _logger.Warning("GetAllSubsidiaryStatus returned false — no records to download.");
                    return Json(new { success = false, message = "No records are available for subsidiary" });
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in HomeController/DownloadAllSubStatus");
            }
 
            return File(fileContent, "application/vnd.ms-excel", "Status.xlsx");
        }

        /// <summary>
        /// Returns currency conversion rows for a date range and currency, echoing the session role
        /// back as Role. Here the role type has only two values: 1 for the HOId role and 2 for
        /// every other role, "HO" included.
        /// </summary>
        [HttpGet]
        public ActionResult CurrencyConversion(DateTime StartDate,DateTime EndDate, string Currency)
        {
            try
            {                
                _logger.Debug(
              "CurrencyConversion called with StartDate={StartDate}, EndDate={EndDate}, Currency={Currency}",
              StartDate,
              EndDate,
              Currency
                );
                var entity = HttpContext.Session.GetString("SubType").Replace("|", ",");
                var role = HttpContext.Session.GetString("Role");                
                int Type = role == Config.Get("HOId") ? 1 : 2;

                _logger.Information(
                    "Session resolved: SubType={SubType}, Role={Role} ({RoleName})",
                    entity,
                    Type,
                    role
                );
                
                // The third and fourth arguments are passed as null, so only the dates, the
                // currency and the role type are supplied from this action.
                DataTable DT = CommonClass.ClsCommonMethods.GetCurrencyConversionDetails(StartDate, EndDate, null, null, Currency, Type);
                DataTable DT1 = DT;
                if (DT.Rows.Count>0)
                {                    
                    // The DataTable itself goes into the payload, so its JSON shape depends on the
                    // serializer configured for JsonResult.
                    return Json(new { success = true, data = DT, Role = role });
                }                

                _logger.Warning("No currency conversion data found for the given range and currency.");
                return Json(new { success = false, message = "No reports found!",Role=role });
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in HomeController/DownloadAllSubStatus");
            }
            // Reached only when an exception was caught, including a missing SubType in the
            // session.
            return Json(new { success = false, message = "Something went wrong while fetching reports" });
        }

        /// <summary>
        /// Maps report ids 1 to 10 to download file names and falls back to Report.xlsx for
        /// anything else, 11 included; these names differ from the sheet titles in
        /// ExportToExcelReports' map.
        /// </summary>
        private string GetReportName(int reportId)
        {
            switch (reportId)
            {
                case 1:return "Relationship_Report.xlsx";
                case 2:return "Approval_Report.xlsx";
                case 3:return "Materiality_Report.xlsx";
                case 4:return "ApprovalAndCompliance_Report.xlsx";
                case 5:return "TransactionTypeAnalysis_Report.xlsx";
                case 6:return "AuditCommitteeCompliance_Report.xlsx";
                case 7:return "EntityWiseRPT_Report.xlsx";
                case 8:return "CurrencyImpactOnTransaction_Report.xlsx";
                case 9:return "IndebtednessAndFinancialExposure_Report.xlsx";
                case 10:return "AnnualRPTTrend_Report.xlsx";
                default:
                    return "Report.xlsx";
            }            
        }
    }
}
