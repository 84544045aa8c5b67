/*
 * Serves an XBRL status page with a user dropdown built from instance log entries, a POST endpoint
 * that returns log rows filtered by user and date range as JSON, and two GET endpoints that send
 * stored documents. Both download actions build a folder path from configuration settings and pass
 * it, with the form id and file name, through ResolvePathUnder, which keeps the resolved path
 * inside that folder. Failures in the JSON and download actions are logged and answered with a
 * failure response or an empty file rather than rethrown.
 */
using CommonClass;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Data;
using static CommonClass.ClsCommonSanitization;
using WelmeTro.Models;

namespace iDEAL_LODR.Controllers
{
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class XBRLStatusController : Controller
    {
        private readonly IWebHostEnvironment _webhostEnvironment;
        private readonly IConfiguration _configuration;
        private readonly Serilog.ILogger _logger = Serilog.Log.ForContext<XBRLStatusController>();
        public XBRLStatusController(IWebHostEnvironment webhostEnvironment, IConfiguration configuration)
        {
            _webhostEnvironment = webhostEnvironment;
            _configuration = configuration;
        }
        public IActionResult Status()
        {
            List<SelectListItem> UserLoginList = new List<SelectListItem>();
            ClsInstanceLog clsInstanceLog = new ClsInstanceLog();
            // Each user id appears once, because DistinctBy keeps the first log row it sees for
            // each id. The option's text and value are both that id.
            var data = clsInstanceLog.Select().DistinctBy(x => x.UserId);
            foreach (var item in data)
            {
                SelectListItem selectListItem = new SelectListItem { Text = Convert.ToString(item.UserId), Value = Convert.ToString(item.UserId) };
                UserLoginList.Add(selectListItem);
            }
            ViewBag.UserLoginList = UserLoginList;
            return View();
        }
        [HttpPost]
        public async Task<ActionResult> LoadXBRLStatusList(string? UserId, DateTime FromDate, DateTime ToDate)
        {
            try
            {
                ClsInstanceLog clsInstanceLog = new ClsInstanceLog();
                if (!ValidateDate(FromDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)) && !ValidateDate(ToDate.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture)))
                {
                    return Json(new { Success = false, Response = "Date format is correct." });
                }
                else
                {
                    var data = clsInstanceLog.Select(UserId, FromDate, ToDate);
                    // Rows are copied into a list so the JSON carries them under the property name
                    // list. An empty result gives Success false with a message instead of an empty
                    // array.
                    if (data.Count() > 0)
                    {
                        List<ClsInstanceLog> list = new List<ClsInstanceLog>();
                        foreach (ClsInstanceLog row in data)
                        {
                            list.Add(row);
                        }
                        return Json(new { Success = true, Response = "", list });
                    }
                    else
                    {
                        return Json(new { Success = false, Response = "XBRL Status is not available!" });
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in XBRLStatusController/LoadXBRLStatusList");
            }
            return Json(new { Success = false, Response = "Something went wrong while fetching records" });
        }
        [HttpGet]
        public ActionResult DownloadStatusDocument(string filename, string formId)
        {
            // Starting with an empty array means a failed lookup or read is logged and still
            // answered with a zero-length file under the requested name.
            byte[] fileBytes = Array.Empty<byte>();
            string ext = "";
            try
            {
                ext = Path.GetExtension(filename);
                string instancePath = Config.Get("RepositoryPath") + Config.Get("InstancePath");

                string formPath = ResolvePathUnder(instancePath, formId, filename);

                fileBytes = System.IO.File.ReadAllBytes(formPath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in XBRLStatusController/DownloadStatusDocument");
            }


            // The content type depends only on the requested name's extension: .xml gives
            // application/xml, and anything else, including no extension, gives text/html.
            return File(fileBytes, ext == ".xml" ? "application/xml" : "text/html", filename);
        }
        [HttpGet]
        public ActionResult DownloadStatusRenderDocument(string filename, string formId)
        {
            byte[] fileBytes = Array.Empty<byte>();
            string ext = "";
            try
            {
               
                ext = Path.GetExtension(filename);
                // This reads from the RenderPath folder setting rather than "InstancePath". The
                // folder path is built by plain concatenation, so RepositoryPath must end with a
                // separator.
                string instancePath = Config.Get("RepositoryPath") + Config.Get("RenderPath");

                string formPath = ResolvePathUnder(instancePath, formId, filename);

                fileBytes = System.IO.File.ReadAllBytes(formPath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, "Error occured in XBRLStatusController/DownloadStatusDocument");
            }


            return File(fileBytes, ext == ".xml" ? "application/xml" : "text/xls", filename);
        }
        private static string ResolvePathUnder(string basePath, string formId, string filename)
        {
            // A null or empty base path falls back to the current directory, so a missing setting
            // resolves relative to the process working directory.
            string root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            // The trailing separator makes the prefix test match whole folder names, so a root of
            // /repo/inst does not accept /repo/inst2/a.xml.
            string rootWithSeparator = Path.EndsInDirectorySeparator(root) ? root : root + Path.DirectorySeparatorChar;
            // GetFullPath collapses .. segments before the check. With root /repo/inst, form 12
            // and name a.xml, the result /repo/inst/12/a.xml passes, while the name ../../x
            // becomes /repo/x and fails. A rooted formId or filename makes Combine drop the
            // earlier parts, so that path fails the check as well.
            string fullPath = Path.GetFullPath(Path.Combine(root, formId, filename));
            // The comparison is ordinal and therefore case-sensitive. The exception thrown here is
            // caught by the calling action, which logs it.
            if (!fullPath.StartsWith(rootWithSeparator, StringComparison.Ordinal))
            {
                throw new UnauthorizedAccessException("Requested file is outside the document folder.");
            }
            return fullPath;
        }
    }
}
