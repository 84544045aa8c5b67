/*
 * Shows the notification log kept in Notifications.xml under the repository path, letting a user
 * filter entries by event, status and date range. Each action reloads the file through
 * ClsNotificationLog.LoadFromXml, so results reflect the file as it is at request time.
 */
using iDEAL_LODR.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.Configuration;
using System;
using System.Linq;

namespace iDEAL_LODR.Controllers
{
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class NotificationLogController : Controller
    {
        private readonly IConfiguration _config;
        string notificationLog;


        public NotificationLogController(IConfiguration configuration)
        {
            _config = configuration;
            // Paths are joined by string concatenation, so XmlDataBasePath must end with a
            // directory separator.
            string XmlPath = _config["RepositoryPath"] + _config["XmlDataBasePath"];

            notificationLog = XmlPath + "Notifications.xml";
        }
        public IActionResult Index()
        {
            var model = new ClsNotificationLog();
            // Event names come from the logged entries, so an event that has never been logged
            // does not appear in the dropdown.
            var notifications = ClsNotificationLog.LoadFromXml(notificationLog);

            // Dynamically build the EventTrigger dropdown
            model.PropPubEvents = notifications
                .Select(n => n.EventTrigger)
                .Distinct()
                .OrderBy(e => e)
                .Select(e => new SelectListItem { Text = e, Value = e })
                .ToList();

            return View(model);
        }

        [HttpPost]
        public IActionResult GetFilteredNotifications(string eventName, int? status, string fromDate, string toDate)
        {
            var notifications = ClsNotificationLog.LoadFromXml(notificationLog);
            // Each filter is added only when its parameter is present, so a request with none
            // returns every entry, newest first.
            var query = notifications.AsQueryable();

            if (!string.IsNullOrEmpty(eventName))
            {
                query = query.Where(n => n.EventTrigger == eventName);
            }

            if (status.HasValue)
            {
                query = query.Where(n => n.Status == status.Value);
            }

            // A date that fails to parse is ignored rather than rejected, which widens the result
            // instead of failing the request.
            if (!string.IsNullOrEmpty(fromDate) && DateTime.TryParse(fromDate, out DateTime fromDt))
            {
                // fromDate is cut to midnight, so entries from the whole start day are kept.
                fromDt = fromDt.Date;
                query = query.Where(n => n.DTC >= fromDt);
            }

            if (!string.IsNullOrEmpty(toDate) && DateTime.TryParse(toDate, out DateTime toDt))
            {
                // toDate is moved to the last tick of its day, 23:59:59.9999999, so entries logged
                // later on the end day still match, and any time part given with toDate is
                // dropped.
                toDt = toDt.Date.AddDays(1).AddTicks(-1);
                query = query.Where(n => n.DTC <= toDt);
            }
            var filteredNotifications = query.OrderByDescending(n => n.DTC).ToList();

            return PartialView("_NotificationTable", filteredNotifications);
        }

        public IActionResult GetNotifications()
        {
            var notifications = ClsNotificationLog.LoadFromXml(notificationLog);
            // Unlike the filtered action, entries come back in the order LoadFromXml returns them,
            // without sorting.
            return PartialView("_NotificationTable", notifications);
        }
    }
}
