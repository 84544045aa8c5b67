/*
 * Builds reminder-email notifications for active returns whose due dates fall in an upcoming
 * window, reading all inputs from XML files under a configured repository path.
 * FindAndProcessNewNotifications drives a run: MaxDaysForNotification sizes the look-ahead window,
 * and GetAllApplicableReturns expands each active return over candidate reporting dates using
 * IsValidReturnDate. It drops dates already logged as submitted and attaches users and departments
 * through FillUserAndDeptDetails. Each surviving return then emails all its departments when
 * inside the mandatory window, or else emails individual users on their own advance-and-frequency
 * schedule through NotificationIO.RaiseNotification. The constructor must run first, since it
 * fixes dbPath and the mandatory day count and creates UserNotificationDetails.xml when absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CommonClass;
using LODRNotificationFileIO;
using Serilog;

namespace LODRNotificationService
{
    /// <summary>
    /// Only configuration is kept between calls; every method that reads data loads its XML files
    /// again on each call, so results follow the file contents at call time.
    /// </summary>
    public class NotificationAggregator
    {
        private readonly ILogger _logger = Log.ForContext<NotificationAggregator>();

        /// <summary>
        /// Days before a due date within which reminders go to every assigned department regardless
        /// of user settings; also the lower bound of the look-ahead window.
        /// </summary>
        private readonly int mandetoryAdvanceNotificationDays;
        /// <summary>
        /// File names are appended to this prefix by plain string concatenation, so the combined
        /// setting needs its own trailing separator.
        /// </summary>
        private readonly string dbPath;

        public NotificationAggregator()
        {
            dbPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath");

            // Convert.ToInt32 throws on non-numeric text, so a bad setting stops construction.
            mandetoryAdvanceNotificationDays = Convert.ToInt32(Config.Get("MandatoryReminderDaysInAdvance"));

            // Seeds the file with a bare Document root so later loads find a root element; it
            // holds no Row children until something else writes them.
            if (!File.Exists(dbPath + "UserNotificationDetails.xml"))
            {
                XDocument xDocument = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("User Notification Doc..."), new XElement("Document"));

                xDocument.Save(dbPath + "UserNotificationDetails.xml");
            }
        }

        public void FindAndProcessNewNotifications()
        {
            try
            {
                // The window runs from today to today plus the larger of the mandatory days and
                // the biggest user advance setting, e.g. mandatory 5 and one user at 10 gives ten
                // days.
                var maxDaysCount = MaxDaysForNotification();
                List<ReturnNotificationDetails> applicableReturns = GetAllApplicableReturns(DateTime.Today, DateTime.Today.AddDays(maxDaysCount));

                _logger.Information("No. of applicable returs are {count}", applicableReturns.Count);

                NotificationIO notificationIO = new NotificationIO();

                foreach (var applicableReturn in applicableReturns)
                {
                    _logger.Information("To check SendEmail condition, Selecting return {@ApplicableReturn}", applicableReturn);

                    // Whole days until due: a return due today gives 0 and one due yesterday gives
                    // -1, which the next test excludes.
                    var noOfDaysDue = (applicableReturn.RepotingDueDate - DateTime.Today).Days;

                    // Due dates from today through the mandatory window go to departments and
                    // bypass user schedules; with 5 mandatory days, a return due in 3 days takes
                    // this branch.
                    if (noOfDaysDue > -1 && noOfDaysDue <= mandetoryAdvanceNotificationDays)
                    {
                        _logger.Information("Inside mandetoryAdvanceNotificationDays");

                        //department-wise email for reporting dates as per notification days and Notification Frequency is operational.
                        foreach (var dept in applicableReturn.AssignedDeptList)
                        {
                            string emailId = dept.EmailId;
                            // A department without an address is skipped, so its users get no copy
                            // in this branch either.
                            if (string.IsNullOrWhiteSpace(emailId))
                            {
                                _logger.Warning("Unable to send email. Department EmailId is null or empty {@Dept}", dept);
                                continue;
                            }

                            // The department's users are appended to its address as one
                            // comma-separated recipient string, e.g. a department and two users
                            // yields three addresses.
                            string ccEmailIds = string.Join(",", applicableReturn.AssignedUsersList.Where(e => e.DeptId == dept.Id).Select(u => u.EmailId));
                            if (!string.IsNullOrEmpty(ccEmailIds))
                            {
                                emailId += "," + ccEmailIds;
                            }

                            notificationIO.RaiseNotification(NotificationType.ReminderEmail, applicableReturn.Id.ToString(), applicableReturn.RepotingDueDate.ToString("dd-MMM-yyyy hh:mm:ss tt"), emailId);
                        }

                        // Skips the per-user schedule so no one gets a second reminder for this
                        // return in the same run.
                        continue;
                    }

                    _logger.Information("Inside Else part to check users for whom email to be sent.");

                    // As per user Advance notification days and Notification Frequency

                    DateTime notificationDate, dueDate = applicableReturn.RepotingDueDate;

                    foreach (var user in applicableReturn.AssignedUsersList)
                    {
                        _logger.Information("Checking for user {@User}", user);

                        var n = new TimeSpan(user.AdvanceNotificationDays, 0, 0, 0);
                        // First reminder date is the due date minus the user's advance days; the
                        // default of 0 puts it on the due date itself.
                        notificationDate = applicableReturn.RepotingDueDate.Subtract(n);

                        // Users whose first reminder date is still ahead get nothing today.
                        if (notificationDate <= DateTime.Today)
                        {
                            // Steps forward by the user's frequency until a date lands on today or
                            // passes the due date; due in 4 days with advance 10 and frequency 3
                            // gives -6, -3, 0 relative to today, so a reminder goes out now.
                            while (notificationDate <= dueDate)
                            {
                                if (notificationDate.Subtract(DateTime.Today).Days == 0)
                                {
                                    //send notification 
                                    string deptEmailId = "";
                                    // The user's department address goes as a separate argument
                                    // when that department is attached to the return, otherwise an
                                    // empty string.
                                    var deptDetail = applicableReturn.AssignedDeptList.Find(d => d.Id == user.DeptId);
                                    if (deptDetail != null)
                                    {
                                        deptEmailId = deptDetail.EmailId;
                                    }

                                    _logger.Debug("Sending notification for {@User}", user);

                                    notificationIO.RaiseNotification(NotificationType.ReminderEmail, applicableReturn.Id.ToString(), applicableReturn.RepotingDueDate.ToString("dd-MMM-yyyy hh:mm:ss tt"), user.EmailId, deptEmailId);
                                    // At most one reminder per user per return per run.
                                    break;
                                }
                                else
                                {
                                    // A zero or negative frequency would never move the date
                                    // forward, so the loop stops after the first date when that
                                    // date is not today.
                                    if (user.NotificationFrequency <= 0)
                                    {
                                        break;
                                    }

                                    notificationDate = notificationDate.AddDays(user.NotificationFrequency);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the run after logging; returns handled before it are not
                // revisited.
                _logger.Error(ex, "Unhandled exception while executing notification aggregator.");
            }
        }

        /// <summary>
        /// Returns the largest AdvanceNotificationDays among users who are active and have email
        /// notification enabled, but never less than the mandatory day count.
        /// </summary>
        public int MaxDaysForNotification()
        {
            int maxVal = 0;
            try
            {
                // User Status is compared case-insensitively, while EmailNotificationEnabled below
                // must be exactly "true".
                IEnumerable<XElement> activeAndWantNotificationUsers = ParallalOperations.GetXDocument(dbPath + "XML_User.xml").Root.Elements("Row").
                Where(ce => ce.Attribute("Status").Value.ToLower() == "true");

                IEnumerable<XElement> xUserNotificationList = ParallalOperations.GetXDocument(dbPath + "UserNotificationDetails.xml").Root.Elements("Row")
                                                                    .Where(un => un.Attribute("EmailNotificationEnabled").Value == "true");

                int localInt = 0;
                foreach (XElement xUserNotification in xUserNotificationList)
                {
                    //find user Active or not
                    var xUser = activeAndWantNotificationUsers.Where(u => u.Attribute("UserId").Value == xUserNotification.Attribute("UserId").Value).FirstOrDefault();

                    if (xUser != null)
                    {
                        if (xUserNotification.Attribute("AdvanceNotificationDays") != null)
                        {
                            // Unparsable values count as 0 and so never raise the maximum.
                            if (!int.TryParse(xUserNotification.Attribute("AdvanceNotificationDays").Value, out localInt))
                            {
                                localInt = 0;
                            }

                            maxVal = localInt > maxVal ? localInt : maxVal;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On a read failure the maximum found so far is kept, so the result can fall back
                // to the mandatory days.
                _logger.Error(ex, "Unable to calculate max advance days notification from user xml file.");
            }

            // E.g. mandatory 7 with users at 3 and 12 returns 12.
            return mandetoryAdvanceNotificationDays > maxVal ? mandetoryAdvanceNotificationDays : maxVal;
        }

        /// <summary>
        /// The window is shifted back by each return's DueDays so that any reporting date found
        /// inside it gives a due date inside the original window; DueDays 21 with a window of today
        /// to today+10 scans today-21 to today-11.
        /// </summary>
        public List<ReturnNotificationDetails> GetAllApplicableReturns(DateTime fromDate, DateTime toDate)
        {
            List<ReturnNotificationDetails> assignedUserReturnList = new List<ReturnNotificationDetails>();

            List<ReturnNotificationDetails> allActiveReturnDeatils = new List<ReturnNotificationDetails>();

            allActiveReturnDeatils.AddRange(GetAllActiveXBRLReturnDetails());
            allActiveReturnDeatils.AddRange(GetAllActiveNXReturnDetails());

            // All applicable return on today

            foreach (var returnDetails in allActiveReturnDeatils)
            {
                _logger.Information("Selecting active return to check isApplicable. {@ReturnDetails}", returnDetails);

                var n = new TimeSpan(returnDetails.DueDays, 0, 0, 0);
                DateTime tmpFromDt = fromDate.Subtract(n);
                DateTime tmpToDt = toDate.Subtract(n);

                // Both ends are inclusive and each day is tested once.
                for (DateTime currentDate = tmpFromDt; currentDate <= tmpToDt; currentDate = currentDate.AddDays(1))
                {

                    if (IsValidReturnDate(currentDate, returnDetails.PeriodId))
                    {
                        // The same returnDetails object is overwritten for every matching date,
                        // which is why a separate copy is built before it is added.
                        returnDetails.ReportingDate = currentDate;
                        returnDetails.RepotingDueDate = currentDate.AddDays(returnDetails.DueDays);

                        // Submission is matched by the reporting date formatted as dd-MMM-yyyy.
                        if (IsReturnSubmittedByDateRange(returnDetails.Id.ToString(), returnDetails.IsXBRL, returnDetails.ReportingDate.ToString("dd-MMM-yyyy")))
                        {
                            _logger.Information("Return already submitted. {@ReturnDetails}", returnDetails);
                            continue;
                        }

                        // Runs for each matching date, reloading the XML files and replacing both
                        // lists on returnDetails.
                        FillUserAndDeptDetails(returnDetails);

                        // A return with no notifying users is kept only when due within the
                        // mandatory window, where department emails still apply; with 5 mandatory
                        // days, no users and a due date 8 days away, it is dropped.
                        if (returnDetails.AssignedUsersList.Count <= 0 && (returnDetails.RepotingDueDate - DateTime.Today).Days > mandetoryAdvanceNotificationDays)
                        {
                            _logger.Information("Ignoring return, {@returnDetails}", returnDetails);
                            continue;
                        }

                        _logger.Information("Adding return, {@ReturnDetails}", returnDetails);

                        // Fresh lists and copied fields give each reporting date its own entry,
                        // unaffected by the next overwrite of returnDetails.
                        ReturnNotificationDetails returnNotificationDetails = new ReturnNotificationDetails();
                        returnNotificationDetails.AssignedDeptList = new List<DeptNotificationDetails>();
                        returnNotificationDetails.AssignedUsersList = new List<UserNotificationDetails>();

                        returnNotificationDetails.AssignedDeptList.AddRange(returnDetails.AssignedDeptList);
                        returnNotificationDetails.AssignedUsersList.AddRange(returnDetails.AssignedUsersList);
                        returnNotificationDetails.DueDays = returnDetails.DueDays;
                        returnNotificationDetails.Id = returnDetails.Id;
                        returnNotificationDetails.IsXBRL = returnDetails.IsXBRL;
                        returnNotificationDetails.Name = returnDetails.Name;
                        returnNotificationDetails.PeriodId = returnDetails.PeriodId;
                        returnNotificationDetails.PeriodName = returnDetails.PeriodName;
                        returnNotificationDetails.ReportingDate = returnDetails.ReportingDate;
                        returnNotificationDetails.RepotingDueDate = returnDetails.RepotingDueDate;

                        assignedUserReturnList.Add(returnNotificationDetails);
                    }
                }
            }

            return assignedUserReturnList;
        }

        /// <summary>
        /// Maps active Return elements of Returns.xml to details flagged as XBRL; bool.Parse and
        /// the integer conversions throw on missing or malformed attributes, which aborts the whole
        /// load.
        /// </summary>
        public List<ReturnNotificationDetails> GetAllActiveXBRLReturnDetails()
        {
            List<ReturnNotificationDetails> returnDetailsList = new List<ReturnNotificationDetails>();
            XDocument xDocument = XDocument.Load(dbPath + "Returns.xml");

            foreach (var xForm in xDocument.Descendants("Return").Where(xForm => bool.Parse(xForm.Attribute("Status").Value)))
            {
                ReturnNotificationDetails returnNotificationDetails = new ReturnNotificationDetails();

                returnNotificationDetails.Id = Convert.ToInt32(xForm.Attribute("Id").Value);
                returnNotificationDetails.Name = xForm.Attribute("Name").Value;
                returnNotificationDetails.PeriodId = Convert.ToInt32(xForm.Attribute("PeriodId").Value);
                // Without DueDays the due date equals the reporting date.
                returnNotificationDetails.DueDays = xForm.Attribute("DueDays") == null ? 0 : int.Parse(xForm.Attribute("DueDays").Value);
                // XML_Period.xml is loaded again for every return.
                returnNotificationDetails.PeriodName = GetPeridNameByPeriodId(returnNotificationDetails.PeriodId);
                // IsXBRL later selects the instance log and the category attribute (Forms or
                // NXForms) used for this return.
                returnNotificationDetails.IsXBRL = true;

                returnDetailsList.Add(returnNotificationDetails);
            }

            return returnDetailsList;
        }

        /// <summary>
        /// Same mapping as the XBRL reader, from NonXBRLReturns.xml, with IsXBRL set to false.
        /// </summary>
        public List<ReturnNotificationDetails> GetAllActiveNXReturnDetails()
        {
            List<ReturnNotificationDetails> returnDetailsList = new List<ReturnNotificationDetails>();
            XDocument xDocument = XDocument.Load(dbPath + "NonXBRLReturns.xml");

            foreach (var xForm in xDocument.Descendants("Return").Where(xForm => bool.Parse(xForm.Attribute("Status").Value)))
            {
                ReturnNotificationDetails returnNotificationDetails = new ReturnNotificationDetails();

                returnNotificationDetails.Id = Convert.ToInt32(xForm.Attribute("Id").Value);
                returnNotificationDetails.Name = xForm.Attribute("Name").Value;
                returnNotificationDetails.PeriodId = Convert.ToInt32(xForm.Attribute("PeriodId").Value);
                returnNotificationDetails.DueDays = xForm.Attribute("DueDays") == null ? 0 : int.Parse(xForm.Attribute("DueDays").Value);
                returnNotificationDetails.PeriodName = GetPeridNameByPeriodId(returnNotificationDetails.PeriodId);
                returnNotificationDetails.IsXBRL = false;

                returnDetailsList.Add(returnNotificationDetails);
            }

            return returnDetailsList;
        }

        /// <summary>
        /// Looks up PeriodName by matching Period_Id as text; an unknown id yields an empty string.
        /// </summary>
        public string GetPeridNameByPeriodId(int id)
        {
            string periodName = string.Empty;
            XDocument xPeriod = XDocument.Load(dbPath + "XML_Period.xml");

            XElement xElement = xPeriod.Root.Elements("Row").Where(e => e.Attribute("Period_Id").Value == id.ToString()).FirstOrDefault();

            if (xElement != null)
            {
                periodName = xElement.Attribute("PeriodName").Value;
            }

            return periodName;
        }

        /// <summary>
        /// Decides whether a date is a reporting date for a period id; unlisted ids return false,
        /// so their returns never produce notifications.
        /// </summary>
        public bool IsValidReturnDate(DateTime dateTime, int periodId)
        {
            switch (periodId)
            {
                // Last day of March, June, September or December.
                case 105:
                    if (dateTime.Month % 3 == 0 && DateTime.DaysInMonth(dateTime.Year, dateTime.Month) == dateTime.Day)
                    {
                        return true;
                    }
                    return false;
                // Only the last day of March.
                case 107:
                    if (dateTime.Month == 3 && DateTime.DaysInMonth(dateTime.Year, dateTime.Month) == dateTime.Day)
                    {
                        return true;
                    }
                    return false;
                // Only the last day of December.
                case 110:
                    if (dateTime.Month == 12 && DateTime.DaysInMonth(dateTime.Year, dateTime.Month) == dateTime.Day)
                    {
                        return true;
                    }
                    return false;
                // Last day of March or September.
                case 106:
                    if (dateTime.Month == 3 || dateTime.Month == 9)
                    {
                        if (DateTime.DaysInMonth(dateTime.Year, dateTime.Month) == dateTime.Day)
                        {
                            return true;
                        }
                    }
                    return false;
                case 103:
                    if (IsFortnightDate(dateTime))
                    {
                        return true;
                    }
                    return false;
                // Every day qualifies, so these returns match each day of the scanned window.
                case 101:
                case 111:
                    return true;
                // Last day of June or December.
                case 108:
                    if (dateTime.Month == 6 || dateTime.Month == 12)
                    {
                        if (DateTime.DaysInMonth(dateTime.Year, dateTime.Month) == dateTime.Day)
                        {
                            return true;
                        }
                    }
                    return false;
                case 104:
                    // Month end is taken as the first of the next month minus one day, e.g. the
                    // 29th for February in a leap year.
                    DateTime another = new DateTime(dateTime.Year, dateTime.Month, 1);
                    DateTime newdate = another.AddMonths(1).AddDays(-1);
                    if (newdate.Day == dateTime.Day)
                    {
                        return true;
                    }
                    return false;
                // Any fortnight date qualifies; otherwise the month's last Friday, except in
                // March, where only the last day counts.
                case 109:
                    if (IsFortnightDate(dateTime))
                    {
                        return true;
                    }

                    DateTime monthStartDate = new DateTime(dateTime.Year, dateTime.Month, 1);
                    DateTime monthEndDate = monthStartDate.AddMonths(1).AddDays(-1);
                    if (dateTime.Month != 3)
                    {
                        DateTime newdate1 = LastOccurenceOfDay(dateTime, DayOfWeek.Friday);

                        if (dateTime == newdate1)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (monthEndDate.Day == dateTime.Day)
                        {
                            return true;
                        }
                    }
                    return false;
                // Every Friday.
                case 102:
                    if (dateTime.DayOfWeek == DayOfWeek.Friday)
                    {
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Walks each day of dt's month and keeps the last one on dow, at midnight; every month
        /// contains each weekday, so the initial dt is always replaced, and callers comparing with
        /// dt get equality only for a midnight dt.
        /// </summary>
        public DateTime LastOccurenceOfDay(DateTime dt, DayOfWeek dow)
        {
            DateTime dayOfLastOccurence = new DateTime(dt.Year, dt.Month, 1);
            DateTime lastDate = dt;
            //Go through all days of month
            for (; dayOfLastOccurence.Month == dt.Month; dayOfLastOccurence = dayOfLastOccurence.AddDays(1))
            {   //Is the day that day what is searched
                if (dayOfLastOccurence.DayOfWeek == dow)
                {
                    lastDate = dayOfLastOccurence;
                }
            }
            return lastDate;
        }

        /// <summary>
        /// True when dt is a whole multiple of 14 days from the fixed anchor date, when it is 31
        /// March, or when it is a Friday within the month's final seven days.
        /// </summary>
        public bool IsFortnightDate(DateTime dt)
        {
            DateTime isFortnightStartDate = new DateTime(2008, 1, 4);
            int count = 0;
            DateTime i = dt;
            // Counts back one day at a time until the anchor, which requires dt at midnight and
            // not earlier than the anchor.
            while (i != isFortnightStartDate)
            {
                i = i.AddDays(-1);
                count++;
            }
            if (count % 14 == 0)
            {
                return true;
            }
            if (dt.Day == 31 && dt.Month == 3)
            {
                return true;
            }
            int days = DateTime.DaysInMonth(dt.Year, dt.Month);
            DayOfWeek dw = dt.DayOfWeek;
            // Days minus Day below 7 means one of the last seven days, e.g. in a 30-day month the
            // 24th through the 30th.
            if (dw == DayOfWeek.Friday && (days - dt.Day) < 7)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds both lists from scratch: each active category that lists the return id
        /// contributes every active user in it, adding the user's active department once and, when
        /// email is enabled, a user entry with that user's schedule.
        /// </summary>
        public void FillUserAndDeptDetails(ReturnNotificationDetails returnNotificationDetails)
        {
            returnNotificationDetails.AssignedUsersList = new List<UserNotificationDetails>();
            returnNotificationDetails.AssignedDeptList = new List<DeptNotificationDetails>();

            var xDeptList = GetDeptDetailsList();

            XDocument xDocumentUserNotificationList = XDocument.Load(dbPath + "UserNotificationDetails.xml");
            IEnumerable<XElement> xUserNotificationList = xDocumentUserNotificationList.Root.Elements("Row");

            IEnumerable<XElement> activeAndWantNotificationUsers = ParallalOperations.GetXDocument(dbPath + "XML_User.xml").Root.Elements("Row").
                                                                Where(ce => ce.Attribute("Status").Value.ToLower() == "true");

            IEnumerable<XElement> activeCategories = ParallalOperations.GetXDocument(dbPath + "XML_Category.xml").Root.Elements("Row").
                                                            Where(ce => ce.Attribute("IsActive").Value.ToLower() == "true");

            foreach (XElement xElement in activeCategories)
            {
                // XBRL returns are listed in Forms and others in NXForms, each as pipe-separated
                // ids.
                XAttribute t = returnNotificationDetails.IsXBRL ? xElement.Attribute("Forms") : xElement.Attribute("NXForms");

                if (t != null && !string.IsNullOrWhiteSpace(t.Value))
                {
                    // Whole-token match after the split, so id 12 does not match 120.
                    if (t.Value.Split('|').Contains(returnNotificationDetails.Id.ToString()))
                    {
                        foreach (XElement xUser in activeAndWantNotificationUsers)
                        {
                            if (xUser.Attribute("CategoryId").Value == xElement.Attribute("Id").Value)
                            {
                                // Keeps each department once even when several of its users match.
                                if (!returnNotificationDetails.AssignedDeptList.Exists(d => d.Id.ToString() == xUser.Attribute("DepartmentId").Value))
                                {
                                    // Departments that are inactive or not found are left out.
                                    var deptDetail = xDeptList.Find(d => d.Id.ToString() == xUser.Attribute("DepartmentId").Value);
                                    if (deptDetail != null)
                                    {
                                        returnNotificationDetails.AssignedDeptList.Add(deptDetail);
                                    }
                                }

                                // Users without a notification row, or with it disabled, stay out
                                // of AssignedUsersList but still bring their department.
                                var xUserNotificationUser = xUserNotificationList.Where(n => n.Attribute("UserId").Value == xUser.Attribute("UserId").Value).FirstOrDefault();

                                if (xUserNotificationUser != null && bool.Parse(xUserNotificationUser.Attribute("EmailNotificationEnabled").Value))
                                {
                                    UserNotificationDetails uNotification = new UserNotificationDetails();
                                    uNotification.Id = int.Parse(xUser.Attribute("UserId").Value);
                                    uNotification.Name = xUser.Attribute("Name").Value;
                                    uNotification.EmailId = xUser.Attribute("EmailId").Value;
                                    uNotification.CategoryId = int.Parse(xUser.Attribute("CategoryId").Value);
                                    uNotification.DeptId = int.Parse(xUser.Attribute("DepartmentId").Value);
                                    // A missing or non-numeric AdvanceNotificationDays or
                                    // NotificationFrequency throws here, ending the run through
                                    // the caller's catch.
                                    uNotification.AdvanceNotificationDays = int.Parse(xUserNotificationUser.Attribute("AdvanceNotificationDays").Value);
                                    uNotification.NotificationFrequency = int.Parse(xUserNotificationUser.Attribute("NotificationFrequency").Value);

                                    returnNotificationDetails.AssignedUsersList.Add(uNotification);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Active departments from XML_Dept.xml, matched on Status case-insensitively.
        /// </summary>
        public List<DeptNotificationDetails> GetDeptDetailsList()
        {
            List<DeptNotificationDetails> deptDetailsList = new List<DeptNotificationDetails>();
            foreach (XElement xDept in ParallalOperations.GetXDocument(dbPath + "XML_Dept.xml").Root.Elements("Row")
                .Where(d => d.Attribute("Status").Value.ToLower() == "true"))
            {
                var dept = new DeptNotificationDetails();
                // A missing EmailId becomes an empty string, which the department branch then
                // skips.
                dept.EmailId = xDept.Attribute("EmailId") != null ? xDept.Attribute("EmailId").Value : "";
                dept.Id = int.Parse(xDept.Attribute("DeptId").Value);
                dept.Name = xDept.Attribute("Name").Value;

                deptDetailsList.Add(dept);
            }
            return deptDetailsList;
        }

        /// <summary>
        /// Reports whether the chosen instance log holds any row for formId with Status 9 or 11 and
        /// the given ReportingDate; dates are compared as case-insensitive text, so the log must
        /// store them in the same dd-MMM-yyyy form the caller builds.
        /// </summary>
        public bool IsReturnSubmittedByDateRange(string formId, bool isXBRL, string reportingDate)
        {
            List<ReturnCurrentStatus> returnCurrentStatusDetails = new List<ReturnCurrentStatus>();
            XDocument xInstanceLog;

            if (isXBRL)
            {
                xInstanceLog = XDocument.Load(dbPath + "XML_InstanceLog.xml");
            }
            else
            {
                xInstanceLog = XDocument.Load(dbPath + "XML_NonXBRLInstanceLog.xml");
            }

            var xInsLastSubmitted = xInstanceLog.Descendants("Row").Where(xIns =>
            {
                if (xIns.Attribute("FormId").Value == formId)
                {
                    if (xIns.Attribute("Status").Value == "9" || xIns.Attribute("Status").Value == "11")
                    {
                        return xIns.Attribute("ReportingDate").Value.ToLower() == reportingDate.ToLower();
                    }
                }

                return false;
            }).FirstOrDefault();

            if (xInsLastSubmitted == null)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// One return at one reporting date; RepotingDueDate is ReportingDate plus DueDays, and both
    /// lists stay null until FillUserAndDeptDetails or the copy step assigns them.
    /// </summary>
    public class ReturnNotificationDetails
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int DueDays { get; set; }
        public int PeriodId { get; set; }
        public string PeriodName { get; set; }
        public DateTime ReportingDate { get; set; }
        public DateTime RepotingDueDate { get; set; }
        public bool IsXBRL { get; set; }

        public List<UserNotificationDetails> AssignedUsersList { get; set; }
        public List<DeptNotificationDetails> AssignedDeptList { get; set; }
    }

    public class ReturnCurrentStatus
    {
        public int Id { get; set; }
        public string DTC { get; set; }
        public string Status { get; set; }
    }

    public class UserNotificationDetails
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int AdvanceNotificationDays { get; set; }
        public int NotificationFrequency { get; set; }
        public int CategoryId { get; set; }
        public string EmailId { get; set; }
        public int DeptId { get; set; }

        /// <summary>
        /// These defaults matter only for objects not filled from XML, since FillUserAndDeptDetails
        /// sets both values from the notification file.
        /// </summary>
        public UserNotificationDetails()
        {
            AdvanceNotificationDays = 0; // No. of days will be decreased from reporting due date and on this date reminder email will be sent.
            NotificationFrequency = 99; // No. of days interval to send reminder email if reporting return in Not submitted state
        }
    }

    public class DeptNotificationDetails
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string EmailId { get; set; }
    }
}
