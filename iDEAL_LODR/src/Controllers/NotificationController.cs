/*
 * Lets an authorized user read and edit per-role notification settings kept in an XML file under
 * the repository path. Index fills a role dropdown, GetEventsByRole lists the event sections a
 * role already has in the file, GetNotificationForm returns the partial form for one event, and
 * SaveNotification writes the posted values back. Each of these actions that touches the file
 * loads it fresh on every request with no caching, so a save is seen by the next read. Role and
 * event are carried by name: the role matches a Row element's RoleType attribute, and the event
 * matches the name of a child element under that Row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Security.Cryptography;
using Serilog;
using iDEAL_LODR.Models;

namespace iDEAL_LODR.Controllers
{
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class NotificationController : Controller
    {
        /// <summary>
        /// Log entries carry this controller as their source context.
        /// </summary>
        private readonly ILogger logger = Serilog.Log.ForContext<NotificationController>();
        private readonly string notificationConfigFileName;
        private readonly string userConfigFileName;

        /// <summary>
        /// Builds file paths by plain string concatenation of two configuration values and a file
        /// name, so XmlDataBasePath must end with a directory separator; the files are not opened
        /// here, so a missing file only fails when an action loads it.
        /// </summary>
        public NotificationController()
        {
            string XmlPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath");
            notificationConfigFileName = XmlPath + "NotificationReturnDetails.xml";
            userConfigFileName = XmlPath + "XML_User.xml";
        }

        [HttpGet]
        public IActionResult Index()
        {
            try
            {
                var model = new ClsNotificationListModel();
                var allRoleTypes = model.GetNotificationRole().OrderBy(x => x.RoleType).ToList();
                List<ClsNotificationListModel> RoleTypeList = allRoleTypes.ToList();
                // Blank role types are dropped and repeats removed; since Distinct keeps first
                // occurrences in order, the dropdown stays in the order OrderBy produced.
                ViewBag.RolType = new SelectList(RoleTypeList.Where(rt => !string.IsNullOrEmpty(rt.RoleType)).Select(rt => rt.RoleType).Distinct().Select(rt => new SelectListItem { Value = rt, Text = rt }), "Value", "Text");

                // The view gets an empty model, and only the dropdown in ViewBag carries data.
                return View(new ClsNotificationListModel());
            }
            catch (Exception ex)
            {
                // Any failure sends the user to the error page rather than rendering a partly
                // filled view.
                logger.Error(ex, "Error in NotificationController/Index");
                return RedirectToAction("Index", "Error");
            }
        }

        [HttpGet]
        public ActionResult GetEventsByRole(string roleType)
        {
            try
            {
                if (string.IsNullOrEmpty(roleType))
                {
                    // Errors come back as an object with a message and HTTP 200, while success
                    // returns an array, so callers tell the two apart by the shape of the JSON.
                    return Json(new { message = "RoleType is required" });
                }

                XDocument xDoc = XDocument.Load(notificationConfigFileName);
                // Collects the names of the child elements of every Row whose RoleType equals
                // roleType exactly, case included; children of several matching Rows are merged
                // and Distinct removes repeats, and a role with no Row yields an empty array.
                var eventTypes = xDoc.Descendants("Row")
                    .Where(r => (string)r.Attribute("RoleType") == roleType)
                    .Elements()
                    .Select(e => e.Name.LocalName)
                    .Distinct()
                    .ToList();

                // Serves both as filter and as label table: only these six element names reach the
                // client, so any other child element under a Row is hidden. A new event type needs
                // an entry here, in the switch in GetNotificationForm and in the switch in
                // SaveNotification.
                var eventMappings = new Dictionary<string, string>
                {
                    { "UserNotification", "User Management" },
                    { "MasterNotification", "Master Notification Management" },
                    { "ReportNotification", "Report Generation Notification" },
                    { "XbrlNotification", "XBRL Processing Notification" },
                    { "DataProcessingNotification", "Data Processing Notification" },
                    { "SendToHoNotification", "Send To HO Notification" }
                };

                // For example, a Row with children UserNotification and ReportNotification gives
                // two items, valued UserNotification and ReportNotification and labelled User
                // Management and Report Generation Notification, in document order.
                var events = eventTypes
                    .Where(name => eventMappings.ContainsKey(name))
                    .Select(name => new { value = name, text = eventMappings[name] })
                    .ToList();

                return Json(events);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in NotificationController/GetEventsByRole, RoleType: {RoleType}", roleType);
                return Json(new { message = "Error retrieving events" });
            }
        }

        [HttpGet]
        public IActionResult GetNotificationForm(string roleType, string eventType)
        {
            try
            {
                if (string.IsNullOrEmpty(roleType) || string.IsNullOrEmpty(eventType))
                {
                    logger.Warning("Invalid parameters: RoleType={RoleType}, EventType={EventType}", roleType, eventType);
                    return Content("Invalid parameters.");
                }

                // Loads the saved settings for the role, then stamps the requested event and role
                // onto the model so the partial form can post them back to SaveNotification, which
                // requires both.
                var model = new ClsNotificationListModel().GetNotificationModelDetail(roleType);
                model.EventType = eventType;
                model.RoleType = roleType; // Ensure RoleType is set

                // An event name outside the six known ones falls back to _DefaultForm instead of
                // failing, so an unknown eventType yields a default form, not an error.
                string partialViewName = eventType switch
                {
                    "UserNotification" => "_UserManagementForm",
                    "MasterNotification" => "_MasterNotificationForm",
                    "ReportNotification" => "_ReportNotificationForm",
                    "XbrlNotification" => "_XbrlForm",
                    "DataProcessingNotification" => "_DataProcessingForm",
                    "SendToHoNotification" => "_SendToHoForm",
                    _ => "_DefaultForm"
                };

                return PartialView(partialViewName, model);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in NotificationController/GetNotificationForm, RoleType: {RoleType}, EventType: {EventType}", roleType, eventType);
                // Failures return plain text, which the client shows in place of the form.
                return Content("Error loading form.");
            }
        }

        [HttpGet]
        public IActionResult GetNotificationModelDetail(string roleType)
        {
            try
            {
                if (string.IsNullOrEmpty(roleType))
                {
                    return Json(new { message = "RoleType is required" });
                }
                var model = new ClsNotificationListModel().GetNotificationModelDetail(roleType);
                // Only the role-level email switch is returned; the event-level settings of the
                // model are left out of this response.
                return Json(new { emailNotificationEnabled = model.EmailNotificationEnabled });
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in NotificationController/GetNotificationModelDetail, RoleType: {RoleType}", roleType);
                return Json(new { message = "Error retrieving model" });
            }
        }

        [HttpPost]
        public IActionResult SaveNotification(ClsNotificationListModel model)
        {
            try
            {

                // Logged before validation, with a null-conditional so that a post lacking the
                // user section can still be logged.
                logger.Information("Saving Notification: RoleType={RoleType}, EventType={EventType}, EmailNotificationEnabled={EmailNotificationEnabled}, UserNotification.IsActive={UserNotificationIsActive}",
                    model.RoleType, model.EventType, model.EmailNotificationEnabled, model.UserNotification?.IsActive);

                if (string.IsNullOrEmpty(model.RoleType) || string.IsNullOrEmpty(model.EventType))
                {
                    logger.Warning("Invalid parameters: RoleType={RoleType}, EventType={EventType}", model.RoleType, model.EventType);
                    return Json(new { success = false, message = "RoleType and EventType are required." });
                }

                // The whole file is loaded, changed in memory and saved at the end, so nothing
                // reaches disk unless every step up to the Save succeeds.
                XDocument xDoc = XDocument.Load(notificationConfigFileName);
                // Only the first Row with a matching RoleType is updated; later Rows with the same
                // RoleType are left as they are.
                XElement rowElement = xDoc.Descendants("Row")
                    .FirstOrDefault(r => (string)r.Attribute("RoleType") == model.RoleType);

                // A role with no Row gets a new one holding the role-level switch and a local-time
                // stamp in yyyy-MM-dd HH:mm:ss form, added under the Document root element.
                if (rowElement == null)
                {
                    rowElement = new XElement("Row",
                        new XAttribute("RoleType", model.RoleType),
                        new XAttribute("EmailNotificationEnabled", model.EmailNotificationEnabled),
                        new XAttribute("LastUpdatedDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
                    );
                    xDoc.Element("Document")?.Add(rowElement);
                }
                else
                {
                    // For an existing Row, only its email switch and timestamp are overwritten;
                    // its other attributes and event children stay.
                    rowElement.SetAttributeValue("EmailNotificationEnabled", model.EmailNotificationEnabled);
                    rowElement.SetAttributeValue("LastUpdatedDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                }

                string eventType = model.EventType;
                // The event name becomes an XML element name, so a name that is not a valid XML
                // name makes XElement throw, and the catch reports the save as failed.
                XElement eventElement = rowElement.Element(eventType);
                if (eventElement == null)
                {
                    eventElement = new XElement(eventType);
                    rowElement.Add(eventElement);
                }
                eventElement.SetAttributeValue("LastUpdatedDate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                // Each branch writes only the attributes of its own event, so attributes already
                // on the element but not listed in the branch are kept. The matching sub-model on
                // the posted model must be bound, since its properties are read without a null
                // check; if it is missing, the exception is caught and its message returned.
                switch (eventType)
                {
                    case "UserNotification":
                        eventElement.SetAttributeValue("NotificationTypeId", model.UserNotification.NotificationTypeId);
                        eventElement.SetAttributeValue("IsActive", model.UserNotification.IsActive);
                        // String fields fall back to an empty string because SetAttributeValue
                        // removes an attribute when given null; the fallback keeps the attribute
                        // present with an empty value, while bool values are written in XML form
                        // as true or false.
                        eventElement.SetAttributeValue("NotifyCC", model.UserNotification.NotifyCC ?? "");
                        eventElement.SetAttributeValue("NotifyOnUserCreation", model.UserNotification.NotifyOnUserCreation);
                        eventElement.SetAttributeValue("NotifyOnUpdateUser", model.UserNotification.NotifyOnUpdateUser);
                        eventElement.SetAttributeValue("NotifyIdAndPasswordMail", model.UserNotification.NotifyIdAndPasswordMail);
                        eventElement.SetAttributeValue("IdAndPasswordEMailIds", model.UserNotification.IdAndPasswordEMailIds ?? "");
                        eventElement.SetAttributeValue("NotifyOnAccountLock", model.UserNotification.NotifyOnAccountLock);
                        eventElement.SetAttributeValue("AccountLockEMailIds", model.UserNotification.AccountLockEMailIds ?? "");
                        eventElement.SetAttributeValue("NotifyOnPasswordReset", model.UserNotification.NotifyOnPasswordReset);
                        eventElement.SetAttributeValue("PasswordResetEMailIds", model.UserNotification.PasswordResetEMailIds ?? "");
                        eventElement.SetAttributeValue("NotifyPasswordExpiry", model.UserNotification.NotifyPasswordExpiry);
                        eventElement.SetAttributeValue("AdvanceExpiryNotificationDays", model.UserNotification.AdvanceExpiryNotificationDays ?? "");
                        break;
                    case "MasterNotification":
                        eventElement.SetAttributeValue("NotificationTypeId", model.MasterNotification.NotificationTypeId);
                        eventElement.SetAttributeValue("IsActive", model.MasterNotification.IsActive);
                        eventElement.SetAttributeValue("NotifyCC", model.MasterNotification.NotifyCC ?? "");
                        eventElement.SetAttributeValue("NotifyOnUploadMaster", model.MasterNotification.NotifyOnUploadMaster);
                        eventElement.SetAttributeValue("NotifyOnMasterUpload", model.MasterNotification.NotifyOnMasterUpload);
                        eventElement.SetAttributeValue("NotifyOnActivateMaster", model.MasterNotification.NotifyOnActivateMaster);
                        eventElement.SetAttributeValue("NotifyOnDeactivateMaster", model.MasterNotification.NotifyOnDeactivateMaster);
                        eventElement.SetAttributeValue("NotifyOnAddNew", model.MasterNotification.NotifyOnAddNew);
                        eventElement.SetAttributeValue("NotifyOnUpdateMaster", model.MasterNotification.NotifyOnUpdateMaster);
                        break;
                    case "ReportNotification":
                        eventElement.SetAttributeValue("NotificationTypeId", model.ReportNotification.NotificationTypeId);
                        eventElement.SetAttributeValue("IsActive", model.ReportNotification.IsActive);
                        eventElement.SetAttributeValue("NotifyCC", model.ReportNotification.NotifyCC ?? "");
                        eventElement.SetAttributeValue("NotifyOnReportGeneration", model.ReportNotification.NotifyOnReportGeneration);
                        break;
                    case "XbrlNotification":
                        eventElement.SetAttributeValue("NotificationTypeId", model.XbrlNotification.NotificationTypeId);
                        eventElement.SetAttributeValue("IsActive", model.XbrlNotification.IsActive);
                        eventElement.SetAttributeValue("NotifyCC", model.XbrlNotification.NotifyCC ?? "");
                        eventElement.SetAttributeValue("NotifyOnXbrlGeneration", model.XbrlNotification.NotifyOnXbrlGeneration);
                        break;
                    case "DataProcessingNotification":
                        eventElement.SetAttributeValue("NotificationTypeId", model.DataProcessingNotification.NotificationTypeId);
                        eventElement.SetAttributeValue("IsActive", model.DataProcessingNotification.IsActive);
                        eventElement.SetAttributeValue("NotifyCC", model.DataProcessingNotification.NotifyCC ?? "");
                        eventElement.SetAttributeValue("NotifyOnUpload", model.DataProcessingNotification.NotifyOnUpload);
                        eventElement.SetAttributeValue("NotifyOnUpdate", model.DataProcessingNotification.NotifyOnUpdate);
                        eventElement.SetAttributeValue("NotifyOnReplace", model.DataProcessingNotification.NotifyOnReplace);
                        break;
                    case "SendToHoNotification":
                        eventElement.SetAttributeValue("NotificationTypeId", model.SendToHoNotification.NotificationTypeId);
                        eventElement.SetAttributeValue("IsActive", model.SendToHoNotification.IsActive);
                        eventElement.SetAttributeValue("NotifyCC", model.SendToHoNotification.NotifyCC ?? "");
                        eventElement.SetAttributeValue("NotifyOnSendToHo", model.SendToHoNotification.NotifyOnSendToHo);
                        break;
                    // An unrecognised event returns before Save, so the element created above for
                    // it and the new Row timestamps are discarded along with the in-memory
                    // document.
                    default:
                        logger.Warning("Invalid EventType: {EventType}", eventType);
                        return Json(new { success = false, message = "Invalid EventType." });
                }

                // Save rewrites the whole file, replacing its earlier content.
                xDoc.Save(notificationConfigFileName);
                logger.Information("Successfully saved notification for RoleType={RoleType}, EventType={EventType}", model.RoleType, model.EventType);
                return Json(new { success = true });
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in NotificationController/SaveNotification, RoleType: {RoleType}, EventType: {EventType}", model.RoleType, model.EventType);
                // The exception message is passed to the client in the JSON response.
                return Json(new { success = false, message = ex.Message });
            }
        }
    }
}
