/*
 * Keeps email notifications as Event entries in one XML file and lets callers add, list and update
 * them. RaiseNotification normalises its arguments into a NotificationData, whose fields are
 * packed into a Key|Value; message body before AppendNotificationToFileThreadSafe adds an entry
 * with the next Id, status 0 and try count 0. ReadNotificationFromFileThreadSafe returns the
 * entries still pending, with status 0, 2 or 3 and a try count under the limit, as EmailData keyed
 * by Id. UpdateNotificationStatusThreadSafe records each attempt's outcome and raises the try
 * count, so an entry drops out once the limit is reached. All file access goes through one
 * process-wide reader/writer lock.
 */
using CommonClass;
using Microsoft.Extensions.Configuration;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace LODRNotificationFileIO
{
    public class NotificationIO
    {
        /// <summary>
        /// Lock wait in milliseconds, 120000 being two minutes; a method that cannot get the lock
        /// in that time gives up and returns its empty or failure result instead of throwing.
        /// </summary>
        private static int timeout = 120000;
        /// <summary>
        /// Static, so every NotificationIO instance in the process shares it: appends and updates
        /// take it exclusively, while reads take it shared so several reads may run together. It
        /// only coordinates threads within this process.
        /// </summary>
        private static ReaderWriterLockSlim readWriteLock = new ReaderWriterLockSlim();
        private ILogger logger = Log.ForContext<NotificationIO>();

        private IConfiguration _config;
        private string fileName;
        private string dbPath = string.Empty;
        /// <summary>
        /// False unless the IsNotificationEnabled setting is present and parses as true; when
        /// false, every public method except the user lookup returns at once.
        /// </summary>
        private bool isNotificationEnabled;
        /// <summary>
        /// Entries whose TryCount has reached this value are no longer returned by the reader; it
        /// defaults to 5 when the setting is blank.
        /// </summary>
        ushort sendEmailMaxTryCount;
        /// <summary>
        /// Static map of return Id to Name, filled once per process by PrepareRetunList from the
        /// first enabled instance.
        /// </summary>
        static Dictionary<string, string> dicReturnList = null;

        /// <summary>
        /// Reads the settings once; when notifications are disabled, the path fields stay unset and
        /// no files are touched. bool.Parse and ushort.Parse throw on values that are not a boolean
        /// or a number from 0 to 65535, so a malformed setting fails construction.
        /// </summary>
        public NotificationIO()
        {
            if (string.IsNullOrWhiteSpace(Config.Get("IsNotificationEnabled")))
            {
                isNotificationEnabled = false;
            }
            else
            {
                isNotificationEnabled = bool.Parse(Config.Get("IsNotificationEnabled"));
            }

            if (isNotificationEnabled)
            {
                // Paths are joined by plain concatenation, so RepositoryPath and XmlDataBasePath
                // must already end in a directory separator.
                fileName = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "Notifications.xml";
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    if (!string.IsNullOrWhiteSpace(Config.Get("SendEmailMaxTryCount")))
                    {
                        sendEmailMaxTryCount = ushort.Parse(Config.Get("SendEmailMaxTryCount"));
                    }
                    else
                    {
                        sendEmailMaxTryCount = 5;
                        logger.Error("Unable to find SendEmailMaxTryCount in config file. Setting default = 5");
                    }

                    // Same folder as the notification file; the return lists and the user list are
                    // read from here.
                    dbPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath");
                    if (dicReturnList == null)
                    {
                        PrepareRetunList();
                    }
                }
                else
                {
                    logger.Error("Notification file name is either NULL or empty. Is related key configured in config file?");
                    throw new ArgumentNullException("Notification file name is either NULL or empty.");
                }
            }
        }

        /// <summary>
        /// Entry point for callers. Every optional argument that is null becomes an empty string,
        /// because XAttribute rejects null values when the entry is built later. Returns the result
        /// of the append, or false when notifications are off.
        /// </summary>
        public bool RaiseNotification(NotificationType type, string returnId, string dateTime, string toEmailIds, string ccEmailIds = "",
                                        string submittedBy = "", string approveBy = "", string uploadBy = ""
                                        , string comments = "", string note = "", string departmentId = "", string from = "", string eventTrigger = "")
        {
            // check if notification is enabled
            if (!isNotificationEnabled)
            {
                logger.Information("isNotificationEnabled == false or config key for IsNotificationEnabled NOT found.");
                return false;
            }

            // check filename availability
            if (string.IsNullOrWhiteSpace(fileName))
            {
                logger.Warning("FileName is null or empty.");
                return false;
            }

            // Attachments are never set on this path, so entries created through RaiseNotification
            // have an empty AttachmentsLocation.
            NotificationData nd = new NotificationData
            {
                NType = type,
                ReturnId = returnId,
                NotificationDateTime = dateTime,
                RecipientsEmailId = toEmailIds,
                RecipientsInCC = ccEmailIds == null ? "" : ccEmailIds,
                SubmittedBy = submittedBy == null ? "" : submittedBy,
                ApproveRejectBy = approveBy == null ? "" : approveBy,
                UploadedBy = uploadBy == null ? "" : uploadBy,
                Comments=comments==null?"": comments,
                Note=note==null?"": note,
                AttachmentsLocation="",
                From=from==null?"":from,
                DepartmentId=departmentId==null?"":departmentId,
                eventTriggered = eventTrigger == null ? "" : eventTrigger
            };

            return AppendNotificationToFileThreadSafe(nd);
        }

        /// <summary>
        /// Appends one Event entry and saves the whole file, returning true only when the save
        /// completed. Any exception inside the locked block is logged and turned into false, and
        /// the lock is released in finally whatever happens.
        /// </summary>
        public bool AppendNotificationToFileThreadSafe(NotificationData notificationData)
        {
            // check if notification is enabled
            if (!isNotificationEnabled)
            {
                logger.Information("isNotificationEnabled == false or config key for IsNotificationEnabled NOT found.");
                return false;
            }

            // check filename availability
            if (string.IsNullOrWhiteSpace(fileName))
            {
                logger.Warning("FileName is null or empty.");
                return false;
            }

            string response = string.Empty;
            bool status = false;
            ulong maxId = 0;

            // The body is built before taking the lock, so the user-name lookups it may do do not
            // hold up other threads. An exception thrown here, such as a date that DateTime.Parse
            // rejects, leaves this method before the try block.
            string message = PrepareMessageBody(notificationData);

            // Only allow 1 thread to enter at a time
            if (!readWriteLock.TryEnterWriteLock(timeout))
            {
                logger.Error("Unable to get access to write lock to append notification.");
                return status;
            }
            try
            {
                XDocument xDoc = null;
                IEnumerable<XElement> nodes = null;
                logger.Information("Received data for notification of type {type}", notificationData.NType);

                // A missing file is not an error: a new document with an empty NotificationList
                // root is created, and the Save below writes it.
                if (File.Exists(fileName))
                {
                    xDoc = XDocument.Load(fileName);
                    nodes = xDoc.Root.Elements("Event");
                    if (nodes != null && nodes.Count() > 0)
                    {
                        // The new Id is the highest existing Id plus one, not the entry count, so
                        // Ids stay unique even when the sequence has gaps. For example, entries
                        // with Ids 3 and 7 give the new entry Id 8, and an empty or new file gives
                        // 1. An Id that fails ulong.Parse throws and ends in the generic catch.
                        maxId = nodes.Max(e => ulong.Parse(e.Attribute("Id").Value));
                    }
                }
                else
                {
                    xDoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                                        new XComment("Notification Doc..."),
                                                        new XElement("NotificationList")
                                        );
                }

                maxId++;
                // Subject stays empty and IsBodyHtml false, and the reader copies these values
                // back into EmailData. CurrentStatus 0 and TryCount 0 make the entry eligible for
                // the next read. The Action child stamps creation time with DateTime.Now in the
                // current culture's format.
                XElement eventElement = new XElement("Event",
                                                new XAttribute("Id", maxId),
                                                new XAttribute("Name", notificationData.NType.ToString()),
                                                new XAttribute("CurrentStatus", 0),
                                                new XAttribute("Subject", string.Empty),
                                                new XAttribute("MessageBody", message),
                                                new XAttribute("IsBodyHtml", false),
                                                new XAttribute("RecipientsEmailId", notificationData.RecipientsEmailId),
                                                new XAttribute("RecipientsInCC", notificationData.RecipientsInCC),
                                                new XAttribute("AttachmentsLocation", notificationData.AttachmentsLocation),
                                                new XAttribute("TryCount", 0),
                                                new XAttribute("TargetedEvent", notificationData.eventTriggered),
                                                new XAttribute("From", notificationData.From),
                                                new XElement("Action",
                                                            new XAttribute("Name", "Created"),
                                                            new XAttribute("TimeStamp", DateTime.Now.ToString()),
                                                            new XAttribute("Description", "")
                                                    )
                                            );

                logger.Debug("Adding notification and then saving file. filename = {@fileName}", fileName);
                xDoc.Root.Add(eventElement);
                // Saving rewrites the whole file while the write lock is held, so no reader in
                // this process sees it half written.
                xDoc.Save(fileName);
                status = true;
                response += "Success: Notification successfully added to notification file.";
                logger.Information(response);
            }
            catch (FileNotFoundException nfEx)
            {
                response += "Failed: File not found.";
                logger.Error(nfEx, response);
            }
            catch (UnauthorizedAccessException uaEx)
            {
                response += "Failed: File is not accessible.";
                logger.Error(uaEx, response);
            }
            catch (IOException ioEx)
            {
                response += "Looks like File is in use.";
                logger.Error(ioEx, response);
            }
            catch (Exception ex)
            {
                response += "Failed: Caught unknown exception.";
                logger.Error(ex, response);
            }
            finally
            {
                readWriteLock.ExitWriteLock();
            }

            return status;
        }

        /// <summary>
        /// Returns the entries that still need sending, keyed by Id. An empty dictionary can mean
        /// notifications are disabled, there is no file, the lock timed out, nothing is pending, or
        /// a failure happened before any entry was read.
        /// </summary>
        public Dictionary<ulong, EmailData> ReadNotificationFromFileThreadSafe()
        {
            logger.Information("Inside DetectXmlForChanges() method. {fileName}", fileName);
            Dictionary<ulong, EmailData> dicNotificationData = new Dictionary<ulong, EmailData>();

            // check if notification is enabled
            if (!isNotificationEnabled)
            {
                logger.Information("isNotificationEnabled == false or config key for IsNotificationEnabled NOT found.");
                return dicNotificationData;
            }

            // check filename availability
            if (string.IsNullOrWhiteSpace(fileName))
            {
                logger.Warning("FileName is null or empty.");
                return dicNotificationData;
            }

            // Checked before taking the lock, so a missing file returns at once without waiting.
            if (!File.Exists(fileName))
            {
                logger.Warning("File doesn't exist and so no notification.");
                return dicNotificationData;
            }
            FileInfo file = new FileInfo(fileName);
            // A read lock lets several reads run together but waits while an append or update
            // holds the write lock.
            if (!readWriteLock.TryEnterReadLock(timeout))
            {
                logger.Error("Looks like File is in use. waited to gain read access but timeout occured. Timeout value is {timeout}", timeout);
                return dicNotificationData;
            }
            try
            {
                using (Stream stream = file.Open(FileMode.Open, FileAccess.Read))
                {
                    // Only entries with CurrentStatus 0, 2 or 3 are taken; any other value set
                    // through UpdateNotificationStatusThreadSafe drops the entry from every later
                    // read. The query runs lazily inside the loop, so an entry lacking
                    // CurrentStatus throws there, and entries already added are still returned.
                    IEnumerable<XElement> evenementtList = (from item in XElement.Load(stream).Elements("Event")
                                                            where (int)item.Attribute("CurrentStatus") == 0 || (int)item.Attribute("CurrentStatus") == 2 || (int)item.Attribute("CurrentStatus") == 3
                                                            select item);
                    foreach (XElement evenement in evenementtList)
                    {
                        // Each update adds one to TryCount, so with the default limit of 5, an
                        // entry at TryCount 4 is still returned and one at 5 is not. A missing or
                        // non-numeric TryCount throws and ends the whole read in the catch below.
                        if (ushort.Parse(evenement.Attribute("TryCount").Value) < sendEmailMaxTryCount)
                        {
                            // FillEmailComponents returns null for an unknown type name or a
                            // missing attribute, and such entries are skipped.
                            var emailData = FillEmailComponents(evenement);
                            ulong id;
                            if (emailData != null && ulong.TryParse(evenement.Attribute("Id").Value, out id))
                            {
                                // When Ids are duplicated, the first entry read wins and later
                                // ones are only logged.
                                if (!dicNotificationData.ContainsKey(id))
                                    dicNotificationData.Add(id, emailData);
                                else
                                {
                                    logger.Error("{id} already present.", id);
                                }
                            }
                        }
                    }
                    stream.Close();
                    logger.Information("Success: Information successfully retrieved from xml file.");
                }
            }
            catch (FileNotFoundException nfEx)
            {
                logger.Error(nfEx, "Failed: File not found.");
            }
            catch (UnauthorizedAccessException uaEx)
            {
                logger.Error(uaEx, "Failed: File is not accessible.");
            }
            catch (IOException ioEx)
            {
                logger.Error(ioEx, "IO exception while reading notification xml file.");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed: Caught unknown exception.");
            }
            finally
            {
                readWriteLock.ExitReadLock();
            }
            logger.Information("Returning from DetectXmlForChanges() method. Count = {count}", dicNotificationData.Count);
            return dicNotificationData;
        }

        /// <summary>
        /// Records one send attempt for an entry: sets its CurrentStatus, adds one to TryCount and
        /// appends an Action child, then saves. The returned text begins with Success, NotFound or
        /// Failed; an empty string means notifications are off or no file name is set.
        /// </summary>
        public string UpdateNotificationStatusThreadSafe(NotificationUpdateData updateData)
        {
            // check if notification is enabled
            if (!isNotificationEnabled)
            {
                logger.Information("isNotificationEnabled == false or config key for IsNotificationEnabled NOT found.");
                return string.Empty;
            }

            // check filename availability
            if (string.IsNullOrWhiteSpace(fileName))
            {
                logger.Warning("FileName is null or empty.");
                return string.Empty;
            }

            logger.Information("Inside UpdateNotificationStatus() method. Value is {@updateData}", updateData);
            FileInfo file = new FileInfo(fileName);
            string response = string.Empty;

            // Holding the write lock across load, change and save keeps an append from adding an
            // entry that this save would then overwrite.
            if (!readWriteLock.TryEnterWriteLock(timeout))
            {
                logger.Error("Unable to access write lock of notification file to update.");
                return "Failed: File is not accessible.";
            }

            try
            {
                // FileMode.Open throws FileNotFoundException when the file is missing, which the
                // catch below handles; FileShare.None keeps other handles out while the document
                // loads.
                using (Stream stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(stream);

                    // Id is a ulong, so the XPath holds a plain number, for example
                    // /NotificationList/Event[@Id='12'].
                    string xPath = "/NotificationList/Event[@Id='" + updateData.Id + "']";
                    XmlNodeList evenement = doc.SelectNodes(xPath);
                    // When no entry matches, the method returns from inside the try, finally still
                    // releases the lock, and the file is left untouched.
                    if (evenement.Count < 1)
                    {
                        response += "NotFound: Unable to found event entry in xml file for id = " + updateData.Id;
                        return response;
                    }

                    // Only the first match is changed if several entries share the Id.
                    evenement.Item(0).Attributes["CurrentStatus"].InnerText = updateData.CurrentStatus.ToString();
                    // Example: TryCount 2 becomes 3. A missing or non-numeric TryCount throws, the
                    // exception is caught, and nothing is saved.
                    evenement.Item(0).Attributes["TryCount"].InnerText = (ushort.Parse(evenement.Item(0).Attributes["TryCount"].InnerText) + 1).ToString();

                    XmlElement actionElement = doc.CreateElement("Action");
                    actionElement.Attributes.Append(doc.CreateAttribute("Name"));
                    actionElement.Attributes.Append(doc.CreateAttribute("TimeStamp"));
                    actionElement.Attributes.Append(doc.CreateAttribute("Description"));

                    actionElement.Attributes["Name"].Value = updateData.ActionName;
                    actionElement.Attributes["TimeStamp"].Value = updateData.TimeStamp;
                    actionElement.Attributes["Description"].Value = updateData.Description;

                    //Add the new node to the document.
                    evenement.Item(0).AppendChild(actionElement);

                    // The stream was opened with FileShare.None, so it is closed first;
                    // doc.Save(fileName) opens the same file again by path and would otherwise be
                    // refused.
                    stream.Close();
                    Task.Delay(100);
                    doc.Save(fileName);
                    response += "Success: xml updated successfully.";
                    logger.Information("Returning from UpdateNotificationStatus(). Response = {response}", response);
                    return response;
                }
            }
            catch (FileNotFoundException nfEx)
            {
                logger.Error(nfEx, "{fileName} file not found.", fileName);
                response += "Failed: File not found. Exception message = " + nfEx.Message;
            }
            catch (UnauthorizedAccessException uaEx)
            {
                logger.Error(uaEx, "{fileName} file not accessible.", fileName);
                response += "Failed: File is not accessible. Exception message = " + uaEx.Message;
            }
            catch (IOException ioEx)
            {
                logger.Error(ioEx, "{fileName} IO exception.", fileName);
                response += "Failed: Looks like File is in use.";
            }
            catch (Exception ex)
            {
                logger.Error(ex, "{fileName} Unknown exception.", fileName);
                response += "Failed: Caught unknown exception. Exception message = " + ex.Message;
            }
            finally
            {
                readWriteLock.ExitWriteLock();
            }
            logger.Information("Returning from UpdateNotificationStatus(). Response = {response}", response);
            return response;
        }

        #region Helper Methods

        /// <summary>
        /// Maps one Event entry back to EmailData. Returns null, with an error logged, when Name is
        /// not a NotificationType name, when any attribute is missing, or when IsBodyHtml is not a
        /// boolean, since those exceptions are caught here.
        /// </summary>
        private EmailData FillEmailComponents(XElement xe)
        {
            EmailData ed = null;
            try
            {
                NotificationType nType;
                if (Enum.TryParse(xe.Attribute("Name").Value, out nType))//eg. SubmitReminder,RejectedReminder
                {
                    ed = new EmailData();
                    ed.EmailType = nType;
                    ed.Subject = xe.Attribute("Subject").Value;
                    ed.RecipientsEmailId = xe.Attribute("RecipientsEmailId").Value;
                    ed.RecipientsInCC = xe.Attribute("RecipientsInCC").Value;
                    ed.MessageBody = xe.Attribute("MessageBody").Value;
                    ed.IsBodyHtml = bool.Parse(xe.Attribute("IsBodyHtml").Value);
                    ed.AttachmentsLocation = xe.Attribute("AttachmentsLocation").Value;
                }
                else
                    logger.Error("Unable to parse email format type. Value received is {name}", xe.Attribute("Name").Value);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "While filling notification data from xml file. Id = {id}", xe.Attribute("Id")?.Value);
            }
            return ed;
        }

        /// <summary>
        /// Builds the static return Id to Name map from Returns.xml and then NonXBRLReturns.xml,
        /// keeping only Return elements whose Status parses as true. Dictionary.Add throws on an Id
        /// already present from either file, and a missing file or attribute also throws; either
        /// way the exception propagates out of the constructor.
        /// </summary>
        void PrepareRetunList()
        {
            if (dicReturnList == null)
            {
                dicReturnList = new Dictionary<string, string>();

                XDocument xDm = XDocument.Load(dbPath + "Returns.xml");
                IEnumerable<XElement> elements = from xForm in xDm.Descendants("Return")
                                                 where bool.Parse(xForm.Attribute("Status").Value)
                                                 select xForm;
                foreach (XElement x in elements)
                {
                    dicReturnList.Add(x.Attribute("Id").Value, x.Attribute("Name").Value);
                }

                XDocument xDm2 = XDocument.Load(dbPath + "NonXBRLReturns.xml");
                IEnumerable<XElement> elements2 = from xForm in xDm2.Descendants("Return")
                                                  where bool.Parse(xForm.Attribute("Status").Value)
                                                  select xForm;
                foreach (XElement x in elements2)
                {
                    dicReturnList.Add(x.Attribute("Id").Value, x.Attribute("Name").Value);
                }
            }
        }

        /// <summary>
        /// Packs the notification into Key|Value; pairs in a fixed order: the ReturnId value, then
        /// SubmittedBy, ApproveRejectBy, UploadedBy, Comments and the date parts. Each pair is
        /// added only when its source field is non-empty. The key used for a field depends on the
        /// type, because account-related types reuse the same fields for other data.
        /// </summary>
        string PrepareMessageBody(NotificationData data)
        {
            string body = "";

            // For these account-related types ReturnId carries a user name, for three reminder
            // types it carries the return name, and otherwise it carries the return id.
            if (NotificationType.WelcomeEmail == data.NType ||
                NotificationType.ResetPassword == data.NType ||
                NotificationType.WelcomeNewUserEmail == data.NType ||
                NotificationType.AccLock == data.NType ||
                NotificationType.EditUser == data.NType ||
                NotificationType.EditUserDept == data.NType ||
                NotificationType.MasterUpload == data.NType
                )
            {
                body = "UserName|" + data.ReturnId + ";";
            }
            else if (NotificationType.UploadReminder == data.NType || NotificationType.RejectedReminder == data.NType || NotificationType.ApprovalReminder == data.NType)
            {
                body += "ReturnName|" + data.ReturnId + ";";
            }
            else
            {
                body += "ReturnId|" + data.ReturnId + ";";
            }


            // Example: ResetPassword with ReturnId u1 and SubmittedBy p gives
            // UserName|u1;Password|p; before the date parts. Types not named here have the login
            // id replaced by a display name from XML_User.xml.
            if (!string.IsNullOrEmpty(data.SubmittedBy))
            {
                if (NotificationType.ResetPassword == data.NType)
                {
                    body += "Password|" + data.SubmittedBy + ";";
                }
                else
                if (NotificationType.WelcomeNewUserEmail == data.NType)
                {
                    body += "EmailID|" + data.SubmittedBy + ";";
                }
                else
                if (NotificationType.WelcomeEmail == data.NType)
                {
                    body += "LoginId|" + data.SubmittedBy + ";";
                }
                else if (NotificationType.EditUser == data.NType || NotificationType.EditUserDept == data.NType)
                {
                    body += "Admin|" + data.SubmittedBy + ";";
                }
                else
                if (NotificationType.MasterUpload == data.NType)
                {
                    body += "MasterName|" + data.SubmittedBy + ";";
                }
                else
                {
                    // A login id with no active match yields an empty name, giving SubmittedBy|;.
                    body += "SubmittedBy|" + FunPubSelectUserByLoginId(data.SubmittedBy) + ";";
                }
            }


            if (!string.IsNullOrEmpty(data.ApproveRejectBy))
            {
                if (NotificationType.WelcomeEmail == data.NType)
                {
                    body += "Password|" + data.ApproveRejectBy + ";";
                }
                else if (NotificationType.ResetPassword == data.NType)
                {
                    body += "Password|" + data.ApproveRejectBy + ";";
                }
                else
                {
                    body += "ApproveRejectBy|" + FunPubSelectUserByLoginId(data.ApproveRejectBy) + ";";
                }
            }
            else if (NotificationType.UploadReminder == data.NType)
            {
                // UploadReminder with no approver still gets an ApproveRejectBy pair carrying the
                // fixed text Auto approval.
                body += "ApproveRejectBy|Auto approval;";
            }

            // For the user-account types, UploadedBy holds a role rather than a login id and is
            // written unchanged.
            if (!string.IsNullOrEmpty(data.UploadedBy))
            {
                if (NotificationType.WelcomeNewUserEmail == data.NType || NotificationType.WelcomeEmail == data.NType
                    || NotificationType.EditUser == data.NType || NotificationType.EditUserDept == data.NType)
                {
                    body += "Role|" + data.UploadedBy + ";";
                }
                else
                {
                    body += "UploadedBy|" + FunPubSelectUserByLoginId(data.UploadedBy) + ";";
                }
            }
            // The same four account types reuse Comments as the department name.
            if (!string.IsNullOrEmpty(data.Comments))//only populated in case of comments
            {
                if (NotificationType.WelcomeNewUserEmail == data.NType || NotificationType.WelcomeEmail == data.NType
                    || NotificationType.EditUser == data.NType || NotificationType.EditUserDept == data.NType)
                {
                    body += "DepartmentName|" + data.Comments + ";";
                }
                else
                {
                    body += "Comments|" + data.Comments + ";";
                }
            }

            string dayofWeek = "";
            string time = "";
            string date = "";
            if (!string.IsNullOrEmpty(data.NotificationDateTime))
            {
                // These four types get Date and Time but no DayOfWeek; all other types get all
                // three after the raw value. DateTime.Parse and the short date and time strings
                // follow the current culture, so the output format depends on the machine's
                // culture.
                if (NotificationType.WelcomeEmail == data.NType || NotificationType.EditUser == data.NType || NotificationType.ResetPassword == data.NType || NotificationType.MasterUpload == data.NType)
                {

                    body += "NotificationDateTime|" + data.NotificationDateTime + ";";
                    DateTime dateTime = DateTime.Parse(data.NotificationDateTime);
                    time = dateTime.ToShortTimeString();
                    date = dateTime.ToShortDateString();
                    body += "Date|" + date + ";";
                    body += "Time|" + time + ";";
                }
                else
                {
                    body += "NotificationDateTime|" + data.NotificationDateTime + ";";
                    DateTime dateTime = DateTime.Parse(data.NotificationDateTime);
                    dayofWeek = dateTime.DayOfWeek.ToString();
                    time = dateTime.ToShortTimeString();
                    date = dateTime.ToShortDateString();
                    body += "DayOfWeek|" + dayofWeek + ";";
                    body += "Date|" + date + ";";
                    body += "Time|" + time + ";";
                }


            }

            return body;
        }

        /// <summary>
        /// Turns a login id into a display name from XML_User.xml. LoginId must match exactly and
        /// Status must equal true ignoring case, and the first match wins. Returns an empty string
        /// for a blank id or when there is no match.
        /// </summary>
        public string FunPubSelectUserByLoginId(string loginId)
        {
            string userName = string.Empty;
            if (string.IsNullOrWhiteSpace(loginId))
            {
                logger.Warning("loginId is null or empty.");
                return userName;
            }

            var user = (from usr in ParallalOperations.GetXDocument(dbPath + "XML_User.xml").Descendants("Row")
                        where usr.Attribute("LoginId").Value == loginId && usr.Attribute("Status").Value.ToLower() == "true"
                        select usr).FirstOrDefault();

            if (user != null)
            {
                userName = user.Attribute("Name").Value;
            }
            else
            {
                logger.Warning("Unable to find user name in XML_User for loginId = {loginId}", loginId);
            }
            return userName;
        }
        #endregion Helper Methods

    }
}
