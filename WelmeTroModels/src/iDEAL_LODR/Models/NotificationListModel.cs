/*
 * Reads per-role notification settings from an XML file into model objects: one
 * ClsNotificationListModel per Row element, each holding six category sub-models.
 * GetNotificationRole loads and parses the whole file and hands each category child element to its
 * own Load method. GetNotificationModelDetail calls it and picks out one role, falling back to a
 * model filled with defaults. Each category class carries a distinct default NotificationTypeId,
 * which the TryParse-based loaders reuse when the attribute is absent or unparsable.
 */
using CommonClass;
using Microsoft.Extensions.Configuration;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml.Linq;

namespace iDEAL_LODR.Models
{
    /// <summary>
    /// Serves both as the settings record for one role and as the loader that builds a list of such
    /// records; the loading methods use none of the calling instance's own values.
    /// </summary>
    public class ClsNotificationListModel
    {
        public string RoleType { get; set; } = "";
        public string LastUpdatedDate { get; set; } = "";
        public bool EmailNotificationEnabled { get; set; }

        public UserNotificationModel UserNotification { get; set; } = new UserNotificationModel();
        public MasterNotificationModel MasterNotification { get; set; } = new MasterNotificationModel();
        public ReportNotificationModel ReportNotification { get; set; } = new ReportNotificationModel();
        public XbrlNotificationModel XbrlNotification { get; set; } = new XbrlNotificationModel();
        public DataProcessingNotificationModel DataProcessingNotification { get; set; } = new DataProcessingNotificationModel();
        public SendToHoNotificationModel SendToHoNotification { get; set; } = new SendToHoNotificationModel();
        /// <summary>
        /// The loaders here never read EventType from the XML, so loaded models leave it null.
        /// </summary>
        public string EventType { get; set; }
        /// <summary>
        /// Re-reads the file on every call. The path is a plain concatenation of the two
        /// configuration values and the file name, with no separator inserted between them. Any
        /// exception, such as a missing file, malformed XML or a bad value in LoadUserNotification,
        /// is written to the console, and the rows built before it are returned. A failure part-way
        /// through therefore yields a shortened list rather than an error.
        /// </summary>
        public List<ClsNotificationListModel> GetNotificationRole()
        {
            List<ClsNotificationListModel> notifications = new List<ClsNotificationListModel>();

            try
            {
                // Load the XML document
                XDocument xdoc = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "NotificationReturnDetails.xml");

                // Parse the XML into model objects
                foreach (var row in xdoc.Descendants("Row"))
                {
                    // bool.TryParse accepts true or false in any letter case; an absent or other
                    // value, such as yes, gives false rather than an exception.
                    ClsNotificationListModel model = new ClsNotificationListModel
                    {
                        RoleType = row.Attribute("RoleType")?.Value ?? "",
                        EmailNotificationEnabled = bool.TryParse(row.Attribute("EmailNotificationEnabled")?.Value, out var isActiveId) ? isActiveId : false,
                        LastUpdatedDate = row.Attribute("LastUpdatedDate")?.Value ?? "",
                    };

                    // An absent child element gives a sub-model filled with defaults, so no
                    // sub-model on a loaded row is null.
                    model.UserNotification = LoadUserNotification(row.Element("UserNotification"));

                    model.MasterNotification = LoadMasterNotification(row.Element("MasterNotification"));

                    model.ReportNotification = LoadReportNotification(row.Element("ReportNotification"));

                    model.XbrlNotification = LoadXbrlNotification(row.Element("XbrlNotification"));

                    model.DataProcessingNotification = LoadDataProcessingNotification(row.Element("DataProcessingNotification"));

                    model.SendToHoNotification = LoadSendToHoNotification(row.Element("SendToHoNotification"));

                    notifications.Add(model);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error loading XML: " + ex.Message);
            }

            return notifications;
        }

        /// <summary>
        /// Returns the first loaded row whose RoleType equals roleType exactly and
        /// case-sensitively, so among duplicate rows the first wins. With no match, including when
        /// loading failed, it returns a fresh model that carries roleType and all defaults: every
        /// flag false, and NotificationTypeId 1 for user, 2 for report, 3 for SendToHo, 4 for Xbrl,
        /// 5 for master and 6 for data processing.
        /// </summary>
        public ClsNotificationListModel GetNotificationModelDetail(string roleType)
        {
            var notificationlist = GetNotificationRole();
            var notification = notificationlist.FirstOrDefault(x=> x.RoleType == roleType);
            if (notification == null)
            {
                notification = new ClsNotificationListModel();
                notification.RoleType = roleType;
            }
           
                // Makes sure every sub-model is non-null before return, so callers can read nested
                // properties without checks.
                if(notification.UserNotification == null)
                       notification.UserNotification = new UserNotificationModel();
                if(notification.MasterNotification == null)
                       notification.MasterNotification =new MasterNotificationModel();
                if(notification.ReportNotification == null)
                      notification.ReportNotification =new ReportNotificationModel();
                if(notification.XbrlNotification == null)
                   notification.XbrlNotification = new XbrlNotificationModel();
                if(notification.DataProcessingNotification == null)
                    notification.DataProcessingNotification = new DataProcessingNotificationModel();
                if(notification.SendToHoNotification == null)
                    notification.SendToHoNotification = new SendToHoNotificationModel();
            
            return notification;
        }

        /// <summary>
        /// Unlike the other loaders this one uses int.Parse and bool.Parse. An absent attribute
        /// falls back to 0 or false, but a present malformed one throws FormatException, which ends
        /// GetNotificationRole's loop. For example, IsActive="" is not null, so the ?? fallback
        /// does not apply and bool.Parse("") throws. An absent NotificationTypeId gives 0, not the
        /// class default 1.
        /// </summary>
        private UserNotificationModel LoadUserNotification(XElement element)
        {
            if (element != null)
            {
                // NotifyCC, LastUpdatedDate, AccountLockEMailIds, PasswordResetEMailIds and
                // AdvanceExpiryNotificationDays have no ?? fallback, so an absent attribute stores
                // null in place of the empty-string default.
                return new UserNotificationModel
                {
                    NotificationTypeId = int.Parse(element.Attribute("NotificationTypeId")?.Value ?? "0"),
                    IsActive = bool.Parse(element.Attribute("IsActive")?.Value ?? "false"),
                    NotifyCC = element.Attribute("NotifyCC")?.Value,
                    LastUpdatedDate = element.Attribute("LastUpdatedDate")?.Value,
                    NotifyOnUserCreation = bool.Parse(element.Attribute("NotifyOnUserCreation")?.Value ?? "false"),
                    NotifyOnUpdateUser = bool.Parse(element.Attribute("NotifyOnUpdateUser")?.Value ?? "false"),
                    NotifyIdAndPasswordMail = bool.Parse(element.Attribute("NotifyIdAndPasswordMail")?.Value ?? "false"),
                    IdAndPasswordEMailIds = element.Attribute("IdAndPasswordEMailIds")?.Value ?? "",
                    NotifyOnAccountLock = bool.Parse(element.Attribute("NotifyOnAccountLock")?.Value ?? "false"),
                    AccountLockEMailIds = element.Attribute("AccountLockEMailIds")?.Value,
                    NotifyOnPasswordReset = bool.Parse(element.Attribute("NotifyOnPasswordReset")?.Value ?? "false"),
                    PasswordResetEMailIds = element.Attribute("PasswordResetEMailIds")?.Value,
                    NotifyPasswordExpiry = bool.Parse(element.Attribute("NotifyPasswordExpiry")?.Value ?? "false"),
                    AdvanceExpiryNotificationDays = element.Attribute("AdvanceExpiryNotificationDays")?.Value
                };
            }
            // A null element, meaning the row has no UserNotification child, yields all class
            // defaults, including type 1.
            return new UserNotificationModel();
        }

        /// <summary>
        /// Absent or unparsable values never throw here. The type ID falls back to 5, the same as
        /// the class default, flags fall back to false and strings to empty. For example,
        /// NotificationTypeId="abc" gives 5.
        /// </summary>
        private MasterNotificationModel LoadMasterNotification(XElement element)
        {
            if (element != null)
            {
                return new MasterNotificationModel
                {
                    NotificationTypeId = int.TryParse(element.Attribute("NotificationTypeId")?.Value, out var typeid) ? typeid : 5,
                    IsActive = bool.TryParse(element.Attribute("IsActive")?.Value, out var active) ? active : false,
                    NotifyCC = element.Attribute("NotifyCC")?.Value ?? "",
                    LastUpdatedDate = element.Attribute("LastUpdatedDate")?.Value ?? "",
                    NotifyOnUploadMaster = bool.TryParse(element.Attribute("NotifyOnUploadMaster")?.Value, out var uploadMaster) ? uploadMaster : false,
                    NotifyOnMasterUpload = bool.TryParse(element.Attribute("NotifyOnMasterUpload")?.Value, out var masterUpload) ? masterUpload : false,
                    NotifyOnActivateMaster = bool.TryParse(element.Attribute("NotifyOnActivateMaster")?.Value, out var activatenew) ? activatenew : false,
                    NotifyOnDeactivateMaster = bool.TryParse(element.Attribute("NotifyOnDeactivateMaster")?.Value, out var deactivatenew) ? deactivatenew : false,
                    NotifyOnAddNew = bool.TryParse(element.Attribute("NotifyOnAddNew")?.Value, out var addnew) ? addnew : false,
                    NotifyOnUpdateMaster = bool.TryParse(element.Attribute("NotifyOnUpdateMaster")?.Value, out var update) ? update : false
                };
            }
            return new MasterNotificationModel();
        }

        /// <summary>
        /// Same tolerant parsing as LoadMasterNotification, with type ID fallback 2.
        /// </summary>
        private ReportNotificationModel LoadReportNotification(XElement element)
        {
            if (element != null)
            {
                return new ReportNotificationModel
                {
                    NotificationTypeId = int.TryParse(element.Attribute("NotificationTypeId")?.Value, out var typeid) ? typeid : 2,
                    IsActive = bool.TryParse(element.Attribute("IsActive")?.Value, out var active) ? active : false,
                    NotifyCC = element.Attribute("NotifyCC")?.Value ?? "",
                    LastUpdatedDate = element.Attribute("LastUpdatedDate")?.Value ?? "",
                    NotifyOnReportGeneration = bool.TryParse(element.Attribute("NotifyOnReportGeneration")?.Value, out var notifyOnReportGeneration) ? notifyOnReportGeneration : false
                };
            }
            return new ReportNotificationModel();
        }

        /// <summary>
        /// Same tolerant parsing as LoadMasterNotification, with type ID fallback 4.
        /// </summary>
        private XbrlNotificationModel LoadXbrlNotification(XElement element)
        {
            if (element != null)
            {
                return new XbrlNotificationModel
                {
                    NotificationTypeId = int.TryParse(element.Attribute("NotificationTypeId")?.Value, out var typeid) ? typeid : 4,
                    IsActive = bool.TryParse(element.Attribute("IsActive")?.Value, out var active) ? active : false,
                    NotifyCC = element.Attribute("NotifyCC")?.Value ?? "",
                    LastUpdatedDate = element.Attribute("LastUpdatedDate")?.Value ?? "",
                    NotifyOnXbrlGeneration = bool.TryParse(element.Attribute("NotifyOnXbrlGeneration")?.Value, out var notifyOnXbrlGeneration) ? notifyOnXbrlGeneration : false
                };
            }
            return new XbrlNotificationModel();
        }

        /// <summary>
        /// Same tolerant parsing as LoadMasterNotification, with type ID fallback 6; the three
        /// flags are read independently of each other.
        /// </summary>
        private DataProcessingNotificationModel LoadDataProcessingNotification(XElement element)
        {
            if (element != null)
            {
                return new DataProcessingNotificationModel
                {
                    NotificationTypeId = int.TryParse(element.Attribute("NotificationTypeId")?.Value, out var typeid) ? typeid : 6,
                    IsActive = bool.TryParse(element.Attribute("IsActive")?.Value, out var active) ? active : false,
                    NotifyCC = element.Attribute("NotifyCC")?.Value ?? "",
                    LastUpdatedDate = element.Attribute("LastUpdatedDate")?.Value ?? "",
                    NotifyOnUpload = bool.TryParse(element.Attribute("NotifyOnUpload")?.Value, out var notifyOnUpload) ? notifyOnUpload : false,
                    NotifyOnUpdate = bool.TryParse(element.Attribute("NotifyOnUpdate")?.Value, out var notifyOnUpdate) ? notifyOnUpdate : false,
                    NotifyOnReplace = bool.TryParse(element.Attribute("NotifyOnReplace")?.Value, out var notifyOnReplace) ? notifyOnReplace : false
                };
            }
            return new DataProcessingNotificationModel();
        }

        /// <summary>
        /// Same tolerant parsing as LoadMasterNotification, with type ID fallback 3.
        /// </summary>
        private SendToHoNotificationModel LoadSendToHoNotification(XElement element)
        {
            if (element != null)
            {
                return new SendToHoNotificationModel
                {
                    NotificationTypeId = int.TryParse(element.Attribute("NotificationTypeId")?.Value, out var typeid) ? typeid : 3,
                    IsActive = bool.TryParse(element.Attribute("IsActive")?.Value, out var active) ? active : false,
                    NotifyCC = element.Attribute("NotifyCC")?.Value ?? "",
                    LastUpdatedDate = element.Attribute("LastUpdatedDate")?.Value ?? "",
                    NotifyOnSendToHo = bool.TryParse(element.Attribute("NotifyOnSendToHo")?.Value, out var notifyOnSendToHo) ? notifyOnSendToHo : false,
                };
            }
            return new SendToHoNotificationModel();
        }
    }

    /// <summary>
    /// Settings for the user category. The e-mail lists and the advance-expiry day count are kept
    /// as raw strings, with no parsing or validation here.
    /// </summary>
    public class UserNotificationModel
    {
        public int NotificationTypeId { get; set; } = 1;
        public bool IsActive { get; set; }
        public string NotifyCC { get; set; } = "";
        public string LastUpdatedDate { get; set; } = "";
        public bool NotifyOnUserCreation { get; set; }
        public bool NotifyOnUpdateUser { get; set; }
        public bool NotifyIdAndPasswordMail { get; set; }
        public string IdAndPasswordEMailIds { get; set; } = "";
        public bool NotifyOnAccountLock { get; set; }
        public string AccountLockEMailIds { get; set; } = "";
        public bool NotifyOnPasswordReset { get; set; }
        public string PasswordResetEMailIds { get; set; } = "";
        public bool NotifyPasswordExpiry { get; set; }
        public string AdvanceExpiryNotificationDays { get; set; } = "";
    }

    /// <summary>
    /// Settings for the master category; default type ID 5 is the value LoadMasterNotification also
    /// falls back to.
    /// </summary>
    public class MasterNotificationModel
    {
        public int NotificationTypeId { get; set; } = 5;
        public bool IsActive { get; set; }
        public string NotifyCC { get; set; } = "";
        public string LastUpdatedDate { get; set; } = "";
        public bool NotifyOnUploadMaster { get; set; }
        public bool NotifyOnMasterUpload { get; set; }
        public bool NotifyOnActivateMaster { get; set; }
        public bool NotifyOnDeactivateMaster { get; set; }
        public bool NotifyOnAddNew { get; set; }
        public bool NotifyOnUpdateMaster { get; set; }
    }

    /// <summary>
    /// Settings for the report category, default type ID 2.
    /// </summary>
    public class ReportNotificationModel
    {
        public int NotificationTypeId { get; set; } = 2;
        public bool IsActive { get; set; }
        public string NotifyCC { get; set; } = "";
        public string LastUpdatedDate { get; set; } = "";
        public bool NotifyOnReportGeneration { get; set; }
    }

    /// <summary>
    /// Settings for the Xbrl category, default type ID 4.
    /// </summary>
    public class XbrlNotificationModel
    {
        public int NotificationTypeId { get; set; } = 4;

        public bool IsActive { get; set; }
        public string NotifyCC { get; set; } = "";
        public string LastUpdatedDate { get; set; } = "";
        public bool NotifyOnXbrlGeneration { get; set; }
    }

    /// <summary>
    /// Settings for the data processing category, default type ID 6.
    /// </summary>
    public class DataProcessingNotificationModel
    {
        public int NotificationTypeId { get; set; } = 6;
        public bool IsActive { get; set; }
        public string NotifyCC { get; set; } = "";
        public string LastUpdatedDate { get; set; } = "";
        public bool NotifyOnUpload { get; set; }
        public bool NotifyOnUpdate { get; set; }
        public bool NotifyOnReplace { get; set; }
    }

    /// <summary>
    /// Settings for the SendToHo category, default type ID 3.
    /// </summary>
    public class SendToHoNotificationModel
    {
        public int NotificationTypeId { get; set; } = 3;
        public bool IsActive { get; set; }
        public string NotifyCC { get; set; } = "";
        public string LastUpdatedDate { get; set; } = "";
        public bool NotifyOnSendToHo { get; set; }
    }
}
