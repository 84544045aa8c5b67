/*
 * Stores and queries user accounts in an XML file, where each user is a Row element whose
 * attributes hold profile, role, subsidiary links, encrypted passwords and login timestamps. Two
 * more XML files hold a user history log and a single last-update date. Each operation loads a
 * whole document through ParallalOperations.GetXDocument, reads or changes Row elements by UserId
 * or LoginId, and writes the whole document back with SaveXDocument. Write methods take their
 * values from the instance's properties, and read methods return new instances filled from
 * attributes. Pipe-separated subsidiary codes are resolved against ClsSubsidiaryModel
 * related-party data into parent entity codes, and role changes and dormancy deactivation also
 * append history rows.
 */
using CommonClass;
using iDEAL_LODR.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Web;
using System.Xml.Linq;
using static System.IO.File;
using MailMessage = System.Net.Mail.MailMessage;
using Microsoft.Extensions.Configuration;


namespace WelmeTro.Models
{
    /// <summary>
    /// Derives from ClsMasterModel and caches no XML. Every call re-reads the file, so each call
    /// sees what earlier calls saved. An instance's properties are not refreshed after a save.
    /// </summary>
    public class ClsUserModel : ClsMasterModel
    {
        /// <summary>
        /// Serilog logger tagged with this class as its source context. The password, login-time,
        /// status and lookup methods log through it, while insert and update write errors to the
        /// console instead.
        /// </summary>
        private readonly ILogger logger = Log.ForContext<ClsUserModel>();

        /// <summary>
        /// Full path of the user store, built by joining the two config values and the file name
        /// with no separator, so RepositoryPath and XmlDataBasePath must carry their own. Every
        /// user read and write in this class goes through this path.
        /// </summary>
        private readonly string userConfigFileName = Config.Get("RepositoryPath") +
                                                     Config.Get("XmlDataBasePath") + "XML_User.xml";

        /// <summary>
        /// Path of the history log that FunPubVoidUserHistory and FunPubVoidUserHistoryBySystem
        /// append to, and that FunPubVoidCreateUserHistory creates when it is missing.
        /// </summary>
        private readonly string userHistoryFileName = Config.Get("RepositoryPath") +
                                                      Config.Get("XmlDataBasePath") + "XML_UserHistory.xml";

        /// <summary>
        /// Path of a small file whose first Row holds one UserUpdateDate attribute in dd-MM-yyyy
        /// form. FunPubVoidInsertTodayDate reads it and FunPubUpdateDateUserList rewrites it.
        /// </summary>
        private readonly string updateUsersFileName = Config.Get("RepositoryPath") +
                                                      Config.Get("XmlDataBasePath") + "XML_UpdateUsers.xml";

        /// <summary>
        /// Read once per instance. Convert.ToBoolean turns a missing setting into false and throws
        /// FormatException for any text other than true or false, which would fail construction.
        /// </summary>
        private bool isSendNotification = Convert.ToBoolean(Config.Get("IsNotificationEnabled"));

        private readonly IConfiguration _config;

        /// <summary>
        /// Holds the numeric UserId attribute despite the Str in its name; every select method
        /// fills it with Convert.ToInt32.
        /// </summary>
        public int PropPubStrUserId { get; set; }

        [DisplayName("User Name")]
        public string PropPubStrName { get; set; }

        [DisplayName("Email Address")]
        public string PropPubStrEmail { get; set; }

        [DisplayName("Is Active")]
        public bool PropPubBoolIsActive { get; set; }

        [DisplayName("Is Parent")]
        public bool PropPubBoolIsParent { get; set; }

        [DisplayName("Is Disabled")]
        public bool PropPubBoolIsDisabled { get; set; }

        /// <summary>
        /// An integer count of failed logins, read from FailedLoginCount. Insert writes 0, and
        /// FunPubBoolUpdatePassword(string) resets it to 0.
        /// </summary>
        [DisplayName("Is Lock")]
        public int PropPubIntFailedLoginCount { get; set; }

        [DisplayName("Role")]
        public IEnumerable<SelectListItem> PropPubEnSelLstItmRoles { get; set; }

        [DisplayName("Department")]
        public IEnumerable<SelectListItem> PropPubEnSelLstItmSubcidiary { get; set; }

        [DisplayName("Step Down Subcidary")]
        public IEnumerable<SelectListItem> PropPubStepDownSubsidiaries { get; set; }

        public string PropPubStrRoleDescri { get; set; }

        public int PropPubIntRoleId { get; set; }

        [DisplayName("Login-Id")]
        public string PropPubStrLoginId { get; set; }

        [DataType(DataType.Password)]
        [DisplayName("Password")]
        public string PropPubStrPassword { get; set; }

        [DataType(DataType.Password)]
        [DisplayName("Confirm Password")]
        public string PropPubStrConfirmPassword { get; set; }

        /// <summary>
        /// This and the next three properties are encrypted into SecondPassword through
        /// FifthPassword when a user is created or inserted. FunPubBoolUpdatePassword(string) later
        /// shifts those four history slots itself.
        /// </summary>
        public string PropPubStr2ndPassword { get; set; }

        public string PropPubStr3rdPassword { get; set; }

        public string PropPubStr4thPassword { get; set; }

        public string PropPubStr5thPassword { get; set; }

        public string PropPubStrForms { get; set; }

        /// <summary>
        /// Pipe-separated subsidiary codes as stored in SubsidiaryID. FunPubVoidCreateUser prefers
        /// this value over RequestedSelected whenever it is not null.
        /// </summary>
        public string PubStrSubcidiaryId { get; set; }

        /// <summary>
        /// Subsidiary selection from the form. Insert uses only the first element, with its commas
        /// turned into pipes, so ["S1,S2"] is stored as "S1|S2". Update joins all elements with
        /// pipes and drops duplicates.
        /// </summary>
        public string[] RequestedSelected { get; set; }

        public string RequestSubSelected { get; set; }

        /// <summary>
        /// Parent entity codes joined with '|'. The select methods compute it from related-party
        /// data or from ClsSubsidiaryModel.CheckUserDetails.
        /// </summary>
        public string SelectedStepDownSubsidiary { get; set; }

        public int PropPubIntCategoryId { get; set; }

        [DisplayName("Category")]
        public IEnumerable<SelectListItem> PropPubEnClsCategoryModel { get; set; }

        public string PropPubStrCategoryName { get; set; }

        public int PropPubIntQuestionId { get; set; }

        [DisplayName("Question")]
        public IEnumerable<SelectListItem> PropPubEnClsQuestionModel { get; set; }

        [DisplayName("Answer")]
        public string PropPubStrAnswer { get; set; }

        /// <summary>
        /// Last login text. FunPubUpdateUserActiveStatus parses it with the dd-MMM-yyyy hh:mm:ss tt
        /// format and treats an empty string as the current moment.
        /// </summary>
        public string PropPubStrLastLoginDateTime { get; set; }

        public string PropPubStrLastFailedLoginDateTime { get; set; }

        public string PropPubStrPasswordUpdateDate { get; set; }

        public int PropPubIntDepartmentId { get; set; }

        public string PropPubStrDepartmentDescri { get; set; }

        public string PropPubLastPasswordDate { get; set; }
        public string ELoginId { get; set; }

        public string EPassword { get; set; }

        public string UserCreatedBy { get; set; }

        public string UserCreationDate { get; set; }

        public string ActionBy { get; set; }

        public string ActionDate { get; set; }

        public string ModifiedBy { get; set; }

        public string ModifiedDate { get; set; }

        /// <summary>
        /// FunPubUpdateParent writes this property, not one of its parameters, into the row's
        /// SubType attribute.
        /// </summary>
        public string SubType { get; set; }

        /// <summary>
        /// Text stored in a history row's RoleRemark attribute. FunPubSelectUserByUserId fills it
        /// from a Remark attribute on the user row instead.
        /// </summary>
        public string RoleRemark { get; set; }
        public IEnumerable<ClsUserHistory> PropUserHistory { get; set; }
        
        /// <summary>
        /// Creates the user file from scratch with a single Row for this instance, and is called
        /// only when the file does not exist yet. This first user always gets UserId 101, which
        /// maxId later counts up from. Passwords are stored encrypted, DepartmentId is fixed at 0
        /// and Disabled starts as false. Unlike insert, it writes no CreatedBy, creation date or
        /// action attributes.
        /// </summary>
        private void FunPubVoidCreateUser()
        {
            var xmltoCreate =
                new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("***** User Details ******"),
                    new XElement("Document",
                        new XElement("Row",
                            new XAttribute("UserId", "101"),
                            new XAttribute("Name", PropPubStrName),
                            new XAttribute("EmailId", PropPubStrEmail),
                            new XAttribute("RoleId", PropPubIntRoleId),
                            new XAttribute("DepartmentId", 0),
                            new XAttribute("LoginId", PropPubStrLoginId),
                            new XAttribute("Password", EncryptDecrypt.Encrypt(PropPubStrPassword, "<ENCRYPTION_KEY>")),
                            new XAttribute("SecondPassword",
                                EncryptDecrypt.Encrypt(PropPubStr2ndPassword, "<ENCRYPTION_KEY>")),
                            new XAttribute("ThirdPassword",
                                EncryptDecrypt.Encrypt(PropPubStr3rdPassword, "<ENCRYPTION_KEY>")),
                            new XAttribute("FourthPassword",
                                EncryptDecrypt.Encrypt(PropPubStr4thPassword, "<ENCRYPTION_KEY>")),
                            new XAttribute("FifthPassword",
                                EncryptDecrypt.Encrypt(PropPubStr5thPassword, "<ENCRYPTION_KEY>")),
                            new XAttribute("PasswordUpdateDate",
                                PropPubStrPasswordUpdateDate == null ? string.Empty : PropPubStrPasswordUpdateDate),
                            new XAttribute("Status", PropPubBoolIsActive),
                            new XAttribute("Disabled", "false"),
                            new XAttribute("QuestionId", PropPubIntQuestionId),
                            new XAttribute("LastLoginDT", ""),
                            new XAttribute("LastFailedLoginDT", ""),
                            new XAttribute("Answer", PropPubStrAnswer == null ? "" : PropPubStrAnswer),
                            new XAttribute("CategoryId", PropPubIntCategoryId),
                            new XAttribute("FailedLoginCount", PropPubIntFailedLoginCount),
                            new XAttribute("SubsidiaryID", PubStrSubcidiaryId ??
                                (RequestedSelected != null && RequestedSelected.Length > 0
                                    ? RequestedSelected[0].Replace(',', '|')
                                    : string.Empty)))));
            // Writes the one-row document as the whole file.
            ParallalOperations.SaveXDocument(xmltoCreate, userConfigFileName);
        }

        /// <summary>
        /// Creates the history file with one seed row built from this instance's Name, Status,
        /// Disabled and action fields, with UserId fixed at 101. Both history methods call it only
        /// when the file is missing. On that path the row they would have appended, with its passed
        /// UserId, is not written.
        /// </summary>
        private void FunPubVoidCreateUserHistory()
        {
            var xmltoCreate =
                new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("***** User Details ******"),
                    new XElement("Document",
                        new XElement("Row",
                            new XAttribute("UserId", "101"),
                            new XAttribute("Name", PropPubStrName == null ? "" : PropPubStrName),
                            new XAttribute("Status", PropPubBoolIsActive),
                            new XAttribute("Disabled", PropPubBoolIsDisabled),
                            new XAttribute("ActionBy", ActionBy == null ? "" : ActionBy),
                            new XAttribute("ActionDate", ActionDate == null ? "" : ActionDate)
                        )));
            ParallalOperations.SaveXDocument(xmltoCreate, userHistoryFileName);
        }

        /// <summary>
        /// Returns one more than the largest UserId in the store; for example, ids 101, 102 and 105
        /// give 106. Every Row needs a numeric UserId or int.Parse throws, and a Document with no
        /// Row makes Max throw InvalidOperationException. Disabled rows are kept in the file and
        /// still count, so their ids are not handed out again.
        /// </summary>
        public int maxId()
        {
            var xDocument = ParallalOperations.GetXDocument(userConfigFileName);
            var element = new XElement("Document");

            var maxId = xDocument.Descendants("Row")
                .Select(emp => int.Parse(emp.Attribute("UserId").Value))
                .Max() + 1;

            return maxId;
        }

        /// <summary>
        /// Returns the stored last user-update date as dd-MM-yyyy text. On the first call the file
        /// does not exist, so it is created holding today's date. That call then returns
        /// yesterday's date, one day before what it stored.
        /// </summary>
        public string FunPubVoidInsertTodayDate()
        {
            if (!Exists(updateUsersFileName))
            {
                ParallalOperations.SaveXDocument(
                    new XDocument(
                        new XDeclaration("1.0", "utf-8", "yes"),
                        new XComment("***** User Update Date ******"),
                        new XElement("Document",
                            new XElement("Row",
                                new XAttribute("UserUpdateDate", DateTime.Now.ToString("dd-MM-yyyy"))))),
                    updateUsersFileName);
                var date = DateTime.Now;
                date = date.AddDays(-1);
                return date.ToString("dd-MM-yyyy");
            }

            // Reads the UserUpdateDate attribute of the first Row; First throws if no Row carries
            // that attribute.
            return ParallalOperations.GetXDocument(updateUsersFileName)
                .Descendants("Row")
                .Attributes("UserUpdateDate")
                .Select(a => a.Value)
                .First()
                .ToString();
        }

        /// <summary>
        /// Adds a new user from this instance's properties and reports success. If the store does
        /// not exist, it is created with this user alone as UserId 101 and true is returned at
        /// once, skipping the notification step. Otherwise the new row gets maxId as its UserId,
        /// encrypted passwords, FailedLoginCount 0 and audit attributes, and the whole file is
        /// saved. Any exception is written to the console and yields false.
        /// </summary>
        public bool FunPubVoidInsertUser()
        {
            try
            {
                if (!Exists(userConfigFileName))
                {
                    FunPubVoidCreateUser();
                    return true;
                }

                var xmlInsert = ParallalOperations.GetXDocument(userConfigFileName);
                // Only the first element of RequestedSelected is stored, with its commas turned
                // into pipes. A null or empty array throws here, so the insert returns false
                // before anything is saved.
                var request = RequestedSelected[0].Replace(',', '|');

                xmlInsert.Element("Document")
                    .Add(new XElement("Row",
                        new XAttribute("UserId", maxId()),
                        new XAttribute("Name", PropPubStrName),
                        new XAttribute("EmailId", PropPubStrEmail),
                        new XAttribute("RoleId", PropPubIntRoleId),
                        new XAttribute("DepartmentId", 0),
                        new XAttribute("LoginId", PropPubStrLoginId),
                        new XAttribute("Password", EncryptDecrypt.Encrypt(PropPubStrPassword, "<ENCRYPTION_KEY>")),
                        new XAttribute("SecondPassword",
                            EncryptDecrypt.Encrypt(PropPubStr2ndPassword, "<ENCRYPTION_KEY>")),
                        new XAttribute("ThirdPassword",
                            EncryptDecrypt.Encrypt(PropPubStr3rdPassword, "<ENCRYPTION_KEY>")),
                        new XAttribute("FourthPassword",
                            EncryptDecrypt.Encrypt(PropPubStr4thPassword, "<ENCRYPTION_KEY>")),
                        new XAttribute("FifthPassword",
                            EncryptDecrypt.Encrypt(PropPubStr5thPassword, "<ENCRYPTION_KEY>")),
                        new XAttribute("PasswordUpdateDate",
                            PropPubStrPasswordUpdateDate == null ? string.Empty : PropPubStrPasswordUpdateDate),
                        new XAttribute("Status", PropPubBoolIsActive),
                        new XAttribute("Disabled", "false"),
                        new XAttribute("QuestionId", PropPubIntQuestionId),
                        new XAttribute("Answer", PropPubStrAnswer == null ? "" : PropPubStrAnswer),
                        new XAttribute("CategoryId", PropPubIntCategoryId),
                        new XAttribute("CreatedBy",
                            UserCreatedBy == null
                                ? string.Empty
                                : UserCreatedBy), //UserCreatedBy
                        new XAttribute("UserCreationDate",UserCreationDate == null ? string.Empty : UserCreationDate),
                        new XAttribute("ActionBy", ActionBy == null ? string.Empty : ActionBy),
                        new XAttribute("ActionDate", ActionDate == null ? string.Empty : ActionDate),
                        new XAttribute("LastLoginDT", ""),
                        new XAttribute("LastFailedLoginDT", ""),
                        new XAttribute("FailedLoginCount", "0"),
                        new XAttribute("SubsidiaryID", request)));

                ParallalOperations.SaveXDocument(xmlInsert, userConfigFileName);
                // Runs after the save. An exception here still returns false, even though the user
                // row is already stored.
                if (isSendNotification)
                {
                    ClsNotificationListModel notification = new ClsNotificationListModel();
                    var notificationAdded= notification.GetNotificationModelDetail(PropPubStrName).UserNotification;
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error inserting user: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Scans the rows in order and returns the UserId text of the first Row whose LoginId
        /// matches exactly, or null when none does. The null-conditional operators let rows without
        /// LoginId or UserId pass without throwing.
        /// </summary>
        public string FunPubGetUserIdByLoginId(string loginid)
        {
            var xDocument = ParallalOperations.GetXDocument(userConfigFileName);
            var users = xDocument.Descendants("Row");

            foreach (var user in users)
            {
                if (user.Attribute("LoginId")?.Value == loginid)
                {
                    return user.Attribute("UserId")?.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Overwrites the editable fields of the row with the given UserId from this instance and
        /// saves. It returns false when no row has that id, or on any exception, which goes to the
        /// console. Passwords, the security answer and the failed-login count are left untouched.
        /// </summary>
        public bool FunPubVoidUpdateUser(int UserId)
        {
            try
            {
                // A null RequestedSelected makes string.Join throw ArgumentNullException, so the
                // method returns false without touching the file.
                var request = string.Join("|", RequestedSelected);
                var xmlUpdate = ParallalOperations.GetXDocument(userConfigFileName);
                var xUser = xmlUpdate.Element("Document").Elements("Row")
                    .Where(xUser => xUser.Attribute("UserId").Value == UserId.ToString())
                    .FirstOrDefault();

                if (xUser != null)
                {
                    xUser.SetAttributeValue("Name", PropPubStrName);
                    xUser.SetAttributeValue("EmailId", PropPubStrEmail);
                    xUser.SetAttributeValue("RoleId", PropPubIntRoleId);

                    // Joining and then splitting on '|' flattens elements that hold several codes,
                    // and the HashSet drops repeats. For example, ["S1","S2|S1"] becomes
                    // "S1|S2|S1", which yields S1 and S2 once each. Commas inside elements are
                    // kept here, whereas insert converts them to pipes.
                    var requestArray = request.Split('|');

                    var requestSet = new HashSet<string>(requestArray);

                    string updatedRequest= string.Join("|", requestSet);

                    xUser.SetAttributeValue("SubsidiaryID", updatedRequest);
                     
                    xUser.SetAttributeValue("Status", PropPubBoolIsActive);
                    xUser.SetAttributeValue("CategoryId", PropPubIntCategoryId);
                    // SetAttributeValue with a null value removes the attribute, so a null
                    // ActionBy or ActionDate deletes the stored one.
                    xUser.SetAttributeValue("ActionBy", ActionBy);
                    xUser.SetAttributeValue("ActionDate", ActionDate);
                    // Saving an active user stamps LastLoginDT with the current time in
                    // dd-MMM-yyyy hh:mm:ss tt form. This is the format
                    // FunPubUpdateUserActiveStatus parses, and it restarts the dormancy count.
                    if (PropPubBoolIsActive)
                    {
                        xUser.SetAttributeValue("LastLoginDT", System.DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt"));
                    }
                    ParallalOperations.SaveXDocument(xmlUpdate, userConfigFileName);


                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error updating user: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Adds the attribute with the default value only when the element lacks it; an existing
        /// value is never overwritten.
        /// </summary>
        private void EnsureAttributeExists(XElement element, string attributeName, string defaultValue)
        {
            if (element.Attribute(attributeName) == null)
            {
                element.Add(new XAttribute(attributeName, defaultValue));
            }
        }

        /// <summary>
        /// Appends a history row for UserId with status, action and modification fields and a role
        /// remark, then saves the history file. An XAttribute cannot hold null, so a null ActionBy,
        /// ActionDate, ModifiedBy or ModifiedDate throws ArgumentNullException. Nothing catches
        /// that exception here, so it reaches the caller.
        /// </summary>
        public void FunPubVoidUserHistory(int UserId)
        {
            if (!Exists(userHistoryFileName))
            {
                FunPubVoidCreateUserHistory();
                return;
            }

            var xmlInsert = ParallalOperations.GetXDocument(userHistoryFileName);
            xmlInsert.Element("Document").Add(
                new XElement("Row",
                    new XAttribute("UserId", UserId),
                    new XAttribute("Status", PropPubBoolIsActive),
                    new XAttribute("ActionBy", ActionBy),
                    new XAttribute("ActionDate", ActionDate),
                    new XAttribute("ModifiedBy", ModifiedBy),
                    new XAttribute("ModifiedDate", ModifiedDate),
                    new XAttribute("RoleRemark", RoleRemark != null ? RoleRemark : "")));
            ParallalOperations.SaveXDocument(xmlInsert, userHistoryFileName);
        }

        /// <summary>
        /// Records an automatic deactivation: ActionBy is the fixed text Dormant and ActionDate is
        /// the given moment in dd-MM-yyyy HH:mm:ss form. FunPubUpdateUserActiveStatus passes the
        /// day after the dormancy limit ran out, not the current time.
        /// </summary>
        public void FunPubVoidUserHistoryBySystem(int UserId, DateTime DTLastLogin)
        {
            if (!Exists(userHistoryFileName))
            {
                FunPubVoidCreateUserHistory();
                return;
            }

            var xmlInsert = ParallalOperations.GetXDocument(userHistoryFileName);
            xmlInsert.Element("Document").Add(
                new XElement("Row",
                    new XAttribute("UserId", UserId),
                    new XAttribute("Status", PropPubBoolIsActive),
                    new XAttribute("Disabled", PropPubBoolIsDisabled),
                    new XAttribute("ActionBy", "Dormant"),
                    new XAttribute("ActionDate", DTLastLogin.ToString("dd-MM-yyyy HH:mm:ss"))));
            ParallalOperations.SaveXDocument(xmlInsert, userHistoryFileName);
        }

        /// <summary>
        /// Replaces the password of the user with the given LoginId with the trimmed, encrypted new
        /// value and stamps PasswordUpdateDate, adding that attribute if it is missing. Unlike the
        /// one-argument overload, it neither shifts older passwords nor resets security fields. It
        /// returns the save result, or false after logging when the login is unknown or the
        /// password is null.
        /// </summary>
        public bool FunPubBoolUpdatePassword(string Password, string LoginId)
        {
            try
            {
                var xmlUpdate = ParallalOperations.GetXDocument(userConfigFileName);
                var xUser = xmlUpdate.Element("Document").Elements("Row")
                    .Where(xUser => xUser.Attribute("LoginId").Value == LoginId)
                    .First();
                xUser.SetAttributeValue("Password", EncryptDecrypt.Encrypt(Password.Trim(), "<ENCRYPTION_KEY>"));
                if (xUser.Attribute("PasswordUpdateDate") != null)
                {
                    xUser.SetAttributeValue("PasswordUpdateDate", System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss"));
                }
                else
                {
                    xUser.Add(new XAttribute("PasswordUpdateDate", System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                }

                return ParallalOperations.SaveXDocument(xmlUpdate, userConfigFileName);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error while updating password.");
                return false;
            }
        }

        /// <summary>
        /// Stores the given text as LastLoginDT exactly as passed. FunPubUpdateUserActiveStatus
        /// later parses this value as dd-MMM-yyyy hh:mm:ss tt, so callers must pass that format.
        /// Returns the save result, or false after logging when the login is not found.
        /// </summary>
        public bool FunPubBoolUpdateLastLoginDateTime(string DateTime, string LoginId)
        {
            try
            {
                var xmlUpdate = ParallalOperations.GetXDocument(userConfigFileName);
                var xUser = xmlUpdate.Element("Document").Elements("Row")
                    .Where(xUser => xUser.Attribute("LoginId").Value == LoginId)
                    .First();
                if (xUser.Attributes("LastLoginDT") != null)
                {
                    xUser.SetAttributeValue("LastLoginDT", DateTime);
                }
                else
                {
                    xUser.Add(new XAttribute("LastLoginDT", DateTime));
                }

                return ParallalOperations.SaveXDocument(xmlUpdate, userConfigFileName);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error while updating last login datetime.");
                return false;
            }
        }

        /// <summary>
        /// Same pattern for LastLogOutDT, except that LoginId comes first here, the reverse of the
        /// login-time method's parameter order.
        /// </summary>
        public bool FunPubBoolUpdateLastLogOutDateTime(string LoginId, string DateTime)
        {
            try
            {
                var xmlUpdate = ParallalOperations.GetXDocument(userConfigFileName);
                var xUser = xmlUpdate.Element("Document").Elements("Row")
                    .Where(xUser => xUser.Attribute("LoginId").Value == LoginId)
                    .First();
                if (xUser.Attributes("LastLogOutDT") != null)
                {
                    xUser.SetAttributeValue("LastLogOutDT", DateTime);
                }
                else
                {
                    xUser.Add(new XAttribute("LastLogOutDT", DateTime));
                }

                return ParallalOperations.SaveXDocument(xmlUpdate, userConfigFileName);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error while updating last login datetime.");
                return false;
            }
        }

        /// <summary>
        /// Sets Status to the given flag on the row with the numeric UserId and saves. Failures are
        /// logged and swallowed, including an unknown id or a non-numeric UserId on a row checked
        /// before the match, so the caller gets no signal.
        /// </summary>
        public void FunPubBoolUserActiveorDeactive(int UserID, bool status)
        {
            try
            {
                var xmlUpdate = ParallalOperations.GetXDocument(userConfigFileName);
                var xUser = xmlUpdate.Element("Document").Elements("Row")
                    .Where(xUser => Convert.ToInt32(xUser.Attribute("UserId").Value) == UserID).First();
                xUser.SetAttributeValue("Status", status);

                ParallalOperations.SaveXDocument(xmlUpdate, userConfigFileName);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Exception while updating User active status for {UserID}", UserID);
            }
        }

        /// <summary>
        /// Lists users as new instances, and the TMB setting picks the shape. When TMB is true,
        /// only active, not-disabled users are returned, without name or email, and step-down codes
        /// come from ClsSubsidiaryModel.CheckUserDetails. Otherwise every not-disabled user is
        /// returned with name and email, and step-down codes are parents of head-office related
        /// parties. The result is lazy, so attributes are parsed, and parse errors thrown, only
        /// when the caller enumerates it.
        /// </summary>
        public IEnumerable<ClsUserModel> FunPubEnLiSelectUser()
        {
            bool isTmbEnviroment = Convert.ToBoolean(Config.Get("TMB"));
            var xmlDocument = ParallalOperations.GetXDocument(userConfigFileName);
            if (isTmbEnviroment)
            {
                // This shape reads LastLoginDT and FailedLoginCount with no null check, so a row
                // missing either throws during enumeration.
                System.Collections.Generic.IEnumerable<ClsUserModel> EnumerableList = xmlDocument.Descendants("Row")
                    .Where(x => x.Attribute("Status").Value.ToString() == "true" &&
                                x.Attribute("Disabled").Value.ToString() == "false")
                    .Select(Usr => new ClsUserModel
                    {
                        PropPubStrUserId = Convert.ToInt32(Usr.Attribute("UserId").Value),
                        PropPubStrLastLoginDateTime = Usr.Attribute("LastLoginDT").Value,
                        PropPubIntRoleId = int.Parse(Usr.Attribute("RoleId").Value),
                        PropPubIntDepartmentId = int.Parse(Usr.Attribute("DepartmentId").Value),
                        PubStrSubcidiaryId = Usr.Attribute("SubsidiaryID").Value,
                        PropPubStrLoginId = Usr.Attribute("LoginId").Value,
                        PropPubStrPassword = Usr.Attribute("Password").Value,
                        PropPubIntQuestionId = int.Parse(Usr.Attribute("QuestionId").Value),
                        PropPubStrAnswer = Usr.Attribute("Answer").Value,
                        PropPubBoolIsActive = Convert.ToBoolean(Usr.Attribute("Status").Value),
                        PropPubBoolIsDisabled = Convert.ToBoolean(Usr.Attribute("Disabled").Value),
                        PropPubIntFailedLoginCount = int.Parse(Usr.Attribute("FailedLoginCount").Value),
                        PropPubIntCategoryId = int.Parse(Usr.Attribute("CategoryId").Value),
                        UserCreatedBy = Usr.Attribute("CreatedBy") != null ? Usr.Attribute("CreatedBy").Value : string.Empty,
                        UserCreationDate =  Usr.Attribute("UserCreationDate") != null ? Usr.Attribute("UserCreationDate").Value : string.Empty,
                        ActionBy  = Usr.Attribute("ActionBy") != null ? Usr.Attribute("ActionBy").Value : string.Empty,
                        ActionDate = Usr.Attribute("ActionDate") != null ? Usr.Attribute("ActionDate").Value : string.Empty,
                        SelectedStepDownSubsidiary = ClsSubsidiaryModel.CheckUserDetails(Usr.Attribute("SubsidiaryID").Value)
                    });
                return EnumerableList;
            }
            else
            {
                // The related parties of the configured HOId are loaded eagerly, once per call,
                // and reused for every user row.
                List<ClsSubsidiaryModel> lsRelatedPartyModel = new ClsSubsidiaryModel().getAllRelatedParty(Config.Get("HOId")).ToList();

                System.Collections.Generic.IEnumerable<ClsUserModel> EnumerableList = xmlDocument.Descendants("Row")
                    .Where(x =>
                    
                                x.Attribute("Disabled").Value.ToString() == "false")
                    .Select(Usr => {
                        // This is a substring test. SubsidiaryID "S10|S2" becomes "S10,S2", which
                        // contains entity code S1 as well as S10 and S2, so S1's parent is
                        // included too. The distinct parents are then joined with '|'.
                        List<string> parentEntityCode = lsRelatedPartyModel.Where(x => Usr.Attribute("SubsidiaryID").Value.Replace("|",",").Contains(x.EntityCode))
                                .Select(x => x.ParentEntityCode).Distinct().ToList();
                        String currentEntityCode=String.Join("|", parentEntityCode);
                        return new ClsUserModel
                        {
                   
                            PropPubStrUserId = Convert.ToInt32(Usr.Attribute("UserId").Value),
                            PropPubStrName = Usr.Attribute("Name").Value,
                            PropPubStrEmail = Usr.Attribute("EmailId").Value,
                            PropPubIntRoleId = int.Parse(Usr.Attribute("RoleId").Value),
                            PubStrSubcidiaryId = Usr.Attribute("SubsidiaryID").Value,
                            PropPubIntDepartmentId = int.Parse(Usr.Attribute("DepartmentId").Value),
                            PropPubStrLoginId = Usr.Attribute("LoginId").Value,
                            PropPubStrPassword = Usr.Attribute("Password").Value,
                            PropPubIntQuestionId = int.Parse(Usr.Attribute("QuestionId").Value),
                            PropPubStrAnswer = Usr.Attribute("Answer").Value,
                            PropPubBoolIsActive = Convert.ToBoolean(Usr.Attribute("Status").Value),
                            PropPubBoolIsDisabled = Convert.ToBoolean(Usr.Attribute("Disabled").Value),
                            PropPubIntFailedLoginCount = Usr.Attribute("FailedLoginCount") != null ? int.Parse(Usr.Attribute("FailedLoginCount").Value) : 0,
                            PropPubIntCategoryId = int.Parse(Usr.Attribute("CategoryId").Value),
                            UserCreatedBy = Usr.Attribute("CreatedBy") != null ? Usr.Attribute("CreatedBy").Value : string.Empty,
                            UserCreationDate = Usr.Attribute("UserCreationDate") != null ? Usr.Attribute("UserCreationDate").Value : string.Empty,
                            ActionBy = Usr.Attribute("ActionBy") != null ? Usr.Attribute("ActionBy").Value : string.Empty,
                            ActionDate = Usr.Attribute("ActionDate") != null ? Usr.Attribute("ActionDate").Value : string.Empty,
                            SelectedStepDownSubsidiary = currentEntityCode
                        };
                    });
                return EnumerableList;
            }
        }

        /// <summary>
        /// Builds the same shape as the non-TMB branch of FunPubEnLiSelectUser, but the related
        /// parties come from SubType with its pipes turned into commas. A null SubType throws
        /// before any row is read.
        /// </summary>
        public IEnumerable<ClsUserModel> FunPubEnLiSelectBySub(string SubType)
        {
            bool isTmbEnviroment = Convert.ToBoolean(Config.Get("TMB"));
            var xmlDocument = ParallalOperations.GetXDocument(userConfigFileName);
            List<ClsSubsidiaryModel> lsRelatedPartyModel = new ClsSubsidiaryModel().getAllRelatedParty(SubType.Replace("|", ",")).ToList();

            System.Collections.Generic.IEnumerable<ClsUserModel> EnumerableList = xmlDocument.Descendants("Row")
                .Where(x =>
                    x.Attribute("Disabled").Value.ToString() == "false")
                .Select(Usr => {
                    // Uses the same substring test as FunPubEnLiSelectUser, so a stored code that
                    // contains another entity's code also pulls in that entity's parent.
                    List<string> parentEntityCode = lsRelatedPartyModel.Where(x => Usr.Attribute("SubsidiaryID").Value.Replace("|",",").Contains(x.EntityCode))
                                .Select(x => x.ParentEntityCode).Distinct().ToList();
                    String currentEntityCode=String.Join("|", parentEntityCode);
                    return new ClsUserModel
                    {
                        PropPubStrUserId = Convert.ToInt32(Usr.Attribute("UserId").Value),
                        PropPubStrName = Usr.Attribute("Name").Value,
                        PropPubStrEmail = Usr.Attribute("EmailId").Value,
                        PropPubIntRoleId = int.Parse(Usr.Attribute("RoleId").Value),
                        PubStrSubcidiaryId = Usr.Attribute("SubsidiaryID").Value,
                        PropPubIntDepartmentId = int.Parse(Usr.Attribute("DepartmentId").Value),
                        PropPubStrLoginId = Usr.Attribute("LoginId").Value,
                        PropPubStrPassword = Usr.Attribute("Password").Value,
                        PropPubIntQuestionId = int.Parse(Usr.Attribute("QuestionId").Value),
                        PropPubStrAnswer = Usr.Attribute("Answer").Value,
                        PropPubBoolIsActive = Convert.ToBoolean(Usr.Attribute("Status").Value),
                        PropPubBoolIsDisabled = Convert.ToBoolean(Usr.Attribute("Disabled").Value),
                        PropPubIntFailedLoginCount = Usr.Attribute("FailedLoginCount") != null ? int.Parse(Usr.Attribute("FailedLoginCount").Value) : 0,
                        PropPubIntCategoryId = int.Parse(Usr.Attribute("CategoryId").Value),
                        UserCreatedBy = Usr.Attribute("CreatedBy") != null ? Usr.Attribute("CreatedBy").Value : string.Empty,
                        UserCreationDate = Usr.Attribute("UserCreationDate") != null ? Usr.Attribute("UserCreationDate").Value : string.Empty,
                        ActionBy = Usr.Attribute("ActionBy") != null ? Usr.Attribute("ActionBy").Value : string.Empty,
                        ActionDate = Usr.Attribute("ActionDate") != null ? Usr.Attribute("ActionDate").Value : string.Empty,
                        SelectedStepDownSubsidiary = currentEntityCode
                    };
                });
            return EnumerableList;
        }

        /// <summary>
        /// Lists active, not-disabled users with name, email, login, subsidiary and audit fields,
        /// but no passwords or role. Every returned row must have LastLoginDT and FailedLoginCount,
        /// or enumeration throws.
        /// </summary>
        public IEnumerable<ClsUserModel> FunPubEnLidownloadSelectUser()
        {
            var xmlDocument = ParallalOperations.GetXDocument(userConfigFileName);
            System.Collections.Generic.IEnumerable<ClsUserModel> EnumerableList = xmlDocument.Descendants("Row")
                .Where(x => x.Attribute("Status").Value.ToString() == "true" &&
                            x.Attribute("Disabled").Value.ToString() == "false")
                .Select(Usr => new ClsUserModel
                {
                    PropPubStrUserId = Convert.ToInt32(Usr.Attribute("UserId").Value),
                    PropPubStrLastLoginDateTime = Usr.Attribute("LastLoginDT").Value,
                    PropPubStrName = Usr.Attribute("Name").Value,
                    PropPubIntDepartmentId = int.Parse(Usr.Attribute("DepartmentId").Value),
                    PubStrSubcidiaryId = Usr.Attribute("SubsidiaryID").Value,
                    PropPubStrLoginId = Usr.Attribute("LoginId").Value,
                    PropPubStrEmail = Usr.Attribute("EmailId").Value,
                    PropPubBoolIsActive = Convert.ToBoolean(Usr.Attribute("Status").Value),
                    PropPubBoolIsDisabled = Convert.ToBoolean(Usr.Attribute("Disabled").Value),
                    PropPubIntFailedLoginCount = int.Parse(Usr.Attribute("FailedLoginCount").Value),
                    UserCreatedBy = Usr.Attribute("CreatedBy") != null ? Usr.Attribute("CreatedBy").Value : string.Empty,
                        UserCreationDate =  Usr.Attribute("UserCreationDate") != null ? Usr.Attribute("UserCreationDate").Value : string.Empty,
                        ActionBy  = Usr.Attribute("ActionBy") != null ? Usr.Attribute("ActionBy").Value : string.Empty,
                        ActionDate = Usr.Attribute("ActionDate") != null ? Usr.Attribute("ActionDate").Value : string.Empty,
                });

            return EnumerableList;
        }
        
        /// <summary>
        /// For the active, not-disabled row with the given LoginId, returns its subsidiary codes
        /// together with their parent entity codes. The list is empty when no such row exists and
        /// holds one entry per matching row. Related parties come from SubType with its pipes
        /// turned into commas.
        /// </summary>
        public IEnumerable<ClsSubsidiaryList> FunPubEnLiSelectSubType(string LoginId, string SubType)
        {

            var xmlDocument = ParallalOperations.GetXDocument(userConfigFileName);

            

            List<ClsSubsidiaryModel> lsRelatedPartyModel =
                new ClsSubsidiaryModel().getAllRelatedParty(SubType.Replace("|", ",")).ToList();

            var List = xmlDocument.Descendants("Row")
                .Where(x =>
                {
                    if (x.Attribute("LoginId")?.Value == LoginId)
                    {
                        if (x.Attribute("Status")?.Value == "true")
                        {
                            return x.Attribute("Disabled")?.Value == "false";
                        }
                    }

                    return false;
                })
                .Select(Usr =>
                {
                    // Splits on both separators and trims, so "S1|S2, S3" gives S1, S2 and S3, and
                    // a missing attribute gives an empty list. Matching below is by exact code,
                    // unlike the substring test in FunPubEnLiSelectUser.
                    var subsidiaryIds = Usr.Attribute("SubsidiaryID")?.Value
                                            .Replace("|", ",")
                                            .Split(',', StringSplitOptions.RemoveEmptyEntries)
                                            .Select(id => id.Trim())
                                            .ToList()
                                        ?? new List<string>();

                    List<string> parentEntityCode = lsRelatedPartyModel.Where(x => subsidiaryIds.Contains(x.EntityCode))
                        .Select(x => x.ParentEntityCode).Distinct().ToList();

                    String currentEntityCode = String.Join("|", parentEntityCode);

                    return new ClsSubsidiaryList
                    {
                        RequestedSelected = subsidiaryIds.ToArray(),
                        SelectedEntityCode = currentEntityCode
                    };
                }).ToList();

            return List;
        }

        /// <summary>
        /// Among the related parties of SubType, takes those whose own EntityCode equals SubType
        /// and returns the first distinct parent code. It returns an empty string when none is
        /// found or that code is null or empty.
        /// </summary>
        public string FunPubSelectSubType(string SubType)
        {
            List<ClsSubsidiaryModel> lsRelatedPartyModel =
                new ClsSubsidiaryModel().getAllRelatedParty(SubType).ToList();

            var parentEntityCode = lsRelatedPartyModel.Where(x => x.EntityCode == (SubType))
                .Select(x => x.ParentEntityCode).Distinct().ToList();

            if (parentEntityCode.Count > 0 && !string.IsNullOrEmpty(parentEntityCode[0]?.ToString()))
            {
                return parentEntityCode[0].ToString();
            }
            else
            {
                // Handle case where no parentEntityCode is found or it's null/empty
                return "";
            }
        }

        /// <summary>
        /// Projects every row, including disabled ones, to just id, last login, status, role and
        /// step-down codes, which are the fields FunPubUpdateUserActiveStatus reads.
        /// Convert.ToInt16 limits RoleId to -32768 through 32767; a larger value throws
        /// OverflowException during enumeration.
        /// </summary>
        public IEnumerable<ClsUserModel> FunPubSelectUserLastLogin()
        {
            var xmlDocument = ParallalOperations.GetXDocument(userConfigFileName);
            IEnumerable<ClsUserModel> EnumerableList = xmlDocument.Descendants("Row")
                .Select(Usr => new ClsUserModel
                {
                    PropPubStrUserId = Convert.ToInt32(Usr.Attribute("UserId").Value),
                    PropPubStrLastLoginDateTime = Usr.Attribute("LastLoginDT") != null
                        ? Usr.Attribute("LastLoginDT").Value
                        : string.Empty,
                    PropPubBoolIsActive = Convert.ToBoolean(Usr.Attribute("Status").Value),
                    PropPubIntRoleId = Convert.ToInt16(Usr.Attribute("RoleId").Value),
                    SelectedStepDownSubsidiary = ClsSubsidiaryModel.CheckUserDetails(Usr.Attribute("SubsidiaryID").Value)
                });
            return EnumerableList;
        }

        /// <summary>
        /// Stores the given text as LastFailedLoginDT for the LoginId. Any failure, including an
        /// unknown login, is logged and not reported to the caller.
        /// </summary>
        public void FunPubBoolUpdateLastFailedLoginDateTime(string DateTime, string LoginId)
        {
            try
            {
                var xmlUpdate = ParallalOperations.GetXDocument(userConfigFileName);
                var xUser = xmlUpdate.Element("Document").Elements("Row")
                    .Where(xUser => xUser.Attribute("LoginId").Value == LoginId)
                    .First();
                if (xUser.Attributes("LastFailedLoginDT") != null)
                {
                    xUser.SetAttributeValue("LastFailedLoginDT", DateTime);
                }
                else
                {
                    xUser.Add(new XAttribute("LastFailedLoginDT", DateTime));
                }

                ParallalOperations.SaveXDocument(xmlUpdate, userConfigFileName);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error while updating last failed login datetime.");
            }
        }

        /// <summary>
        /// Loads the full record for a UserId given as text, compared as an exact string, so "007"
        /// does not match "7". First throws InvalidOperationException when no row matches.
        /// RequestedSelected is the stored SubsidiaryID split on '|', so it can feed the form's
        /// multi-select directly.
        /// </summary>
        public ClsUserModel FunPubSelectUserByUserId(string Id)
        {
            var xmlDocument = ParallalOperations.GetXDocument(userConfigFileName);
            System.Collections.Generic.IEnumerable<ClsUserModel> EnumerableList = xmlDocument.Descendants("Row")
                .Where(Usr => Usr.Attribute("UserId").Value == Id)
                .Select(Usr => new ClsUserModel
                {
                    PropPubStrUserId = Convert.ToInt32(Usr.Attribute("UserId").Value),
                    PropPubStrName = Usr.Attribute("Name").Value,
                    PropPubStrEmail = Usr.Attribute("EmailId").Value,
                    PropPubIntRoleId = int.Parse(Usr.Attribute("RoleId").Value),
                    PropPubIntDepartmentId = int.Parse(Usr.Attribute("DepartmentId").Value),
                    PubStrSubcidiaryId = Usr.Attribute("SubsidiaryID").Value,
                    RequestedSelected = Usr.Attribute("SubsidiaryID").Value
                        .Split('|'), //Users selected subsidiaries in assigned entities
                    PropPubStrLoginId = Usr.Attribute("LoginId").Value,
                    PropPubStrPassword = Usr.Attribute("Password").Value,
                    PropPubIntQuestionId = int.Parse(Usr.Attribute("QuestionId").Value),
                    PropPubStrAnswer = Usr.Attribute("Answer").Value,
                    PropPubIntCategoryId = int.Parse(Usr.Attribute("CategoryId").Value),
                    PropPubBoolIsActive = Convert.ToBoolean(Usr.Attribute("Status").Value),
                    PropPubIntFailedLoginCount = Usr.Attribute("FailedLoginCount") != null
                        ? Convert.ToInt32(Usr.Attribute("FailedLoginCount").Value)
                        : 0,
                    PropPubStrPasswordUpdateDate = Usr.Attribute("PasswordUpdateDate") != null
                        ? Usr.Attribute("PasswordUpdateDate").Value
                        : string.Empty,
                     UserCreatedBy = Usr.Attribute("CreatedBy") != null ? Usr.Attribute("CreatedBy").Value : string.Empty,
                        UserCreationDate =  Usr.Attribute("UserCreationDate") != null ? Usr.Attribute("UserCreationDate").Value : string.Empty,
                        ActionBy  = Usr.Attribute("ActionBy") != null ? Usr.Attribute("ActionBy").Value : string.Empty,
                        ActionDate = Usr.Attribute("ActionDate") != null ? Usr.Attribute("ActionDate").Value : string.Empty,
                    PropPubStrLastLoginDateTime = Usr.Attribute("LastLoginDT") != null
                        ? Usr.Attribute("LastLoginDT").Value
                        : string.Empty,
                    PropPubStrLastFailedLoginDateTime = Usr.Attribute("LastFailedLoginDT") != null
                        ? Usr.Attribute("LastFailedLoginDT").Value
                        : string.Empty,
                    RoleRemark = Usr.Attribute("Remark") != null
                        ? Usr.Attribute("Remark").Value
                        : string.Empty
                    ,
                    PropPubBoolIsDisabled = Convert.ToBoolean(Usr.Attribute("Disabled").Value),
                     SelectedStepDownSubsidiary = ClsSubsidiaryModel.CheckUserDetails(Usr.Attribute("SubsidiaryID").Value)
                });
            return EnumerableList.First();
        }

        /// <summary>
        /// Looks up one user by LoginId and tolerates missing attributes: text fields default to
        /// empty and numeric ones to 0, though a present non-numeric value still throws. Returns
        /// null when no row matches. Passwords, status and audit fields are left unset. Step-down
        /// codes are the parents of head-office related parties whose code exactly equals one of
        /// the user's codes.
        /// </summary>
        public ClsUserModel FunPubSelectUserByLoginId(string ParamLoginId)
        {
            var xmlDocument = ParallalOperations.GetXDocument(userConfigFileName);
            List<ClsSubsidiaryModel> lsRelatedPartyModel = new ClsSubsidiaryModel().getAllRelatedParty(Config.Get("HOId")).ToList();
            IEnumerable<ClsUserModel> EnumerableList = xmlDocument.Descendants("Row")
                .Where(Usr => Usr.Attribute("LoginId")?.Value == ParamLoginId)
                .Select(Usr =>
                {
                    // Process SubsidiaryID attribute
                    var subsidiaryIds = Usr.Attribute("SubsidiaryID")?.Value
                                            .Replace("|", ",")
                                            .Split(',', StringSplitOptions.RemoveEmptyEntries)
                                            .Select(id => id.Trim())
                                            .ToList()
                                        ?? new List<string>();

                    // Process parentEntityCode and join with '|'
                    var parentEntityCodes = lsRelatedPartyModel
                        .Where(x => subsidiaryIds.Contains(x.EntityCode))
                        .Select(x => x.ParentEntityCode)
                        .Distinct()
                        .ToList();
                    var currentEntityCode = string.Join("|", parentEntityCodes);

                    // Return the user model
                    return new ClsUserModel
                    {
                        PropPubIntRoleId = int.Parse(Usr.Attribute("RoleId")?.Value ?? "0"),
                        PropPubIntCategoryId = int.Parse(Usr.Attribute("CategoryId")?.Value ?? "0"),
                        PropPubStrName = Usr.Attribute("Name")?.Value ?? string.Empty,
                        PubStrSubcidiaryId = Usr.Attribute("SubsidiaryID")?.Value ?? string.Empty,
                        PropPubStrLoginId = Usr.Attribute("LoginId")?.Value ?? string.Empty,
                        PropPubStrEmail = Usr.Attribute("EmailId")?.Value ?? string.Empty,
                        PropPubIntQuestionId = int.Parse(Usr.Attribute("QuestionId")?.Value ?? "0"),
                        PropPubIntDepartmentId = int.Parse(Usr.Attribute("DepartmentId")?.Value ?? "0"),
                        PropPubStrLastLoginDateTime = Usr.Attribute("LastLoginDT")?.Value ?? string.Empty,
                        PropPubStrLastFailedLoginDateTime = Usr.Attribute("LastFailedLoginDT")?.Value ?? string.Empty,
                        PropPubStrPasswordUpdateDate = Usr.Attribute("PasswordUpdateDate")?.Value ?? string.Empty,
                        SelectedStepDownSubsidiary = currentEntityCode
                        
                    };
                });

           
            return EnumerableList.FirstOrDefault();

        }

        /// <summary>
        /// Deactivates each non-admin user in the list whose last login is older than
        /// PasswordDormantDays, writing a Dormant history row for each, then saves the user file
        /// once. A setting of 0, or a missing one, means 5000 days. An empty last login counts as
        /// now, so such users are never deactivated. Any exception is logged and the user file is
        /// not saved, but history rows already written remain.
        /// </summary>
        public void FunPubUpdateUserActiveStatus(IEnumerable<ClsUserModel> UserAll)
        {
            try
            {
                var xmlDocument = ParallalOperations.GetXDocument(userConfigFileName);
                var PasswordDormantDays = Convert.ToInt32(Config.Get("PasswordDormantDays")) == 0
                    ? 5000
                    : Convert.ToInt32(Config.Get("PasswordDormantDays"));
                foreach (var item in UserAll)
                {
                    var userId = Convert.ToInt32(item.PropPubStrUserId);
                    // Example: with 90 dormant days and a last login 100 days ago, now minus 90
                    // days is later than that login. The user is therefore turned off, and the
                    // history date is the login plus 91 days. A value in any other format makes
                    // ParseExact throw.
                    var LastLoginDT = DateTime.ParseExact(
                        item.PropPubStrLastLoginDateTime == "" ? DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt") :
                        item.PropPubStrLastLoginDateTime, "dd-MMM-yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture);
                    // The role is compared with the AdminRoleId setting. Users already inactive
                    // are skipped, so repeated runs write no duplicate history rows.
                    if (DateTime.Now.AddDays(-PasswordDormantDays) > LastLoginDT)
                        if (item.PropPubBoolIsActive == true &&
                            item.PropPubIntRoleId != Convert.ToInt32(Config.Get("AdminRoleId")))
                        {
                            // Finds the user in the loaded document by id. First throws if the
                            // list holds a user that is no longer in the file, which aborts the
                            // whole run.
                            xmlDocument.Descendants("Row")
                                .Where(d => Convert.ToInt32(d.Attribute("UserId").Value) ==
                                            item.PropPubStrUserId).First()
                                .Attribute("Status").Value = "false";
                            FunPubVoidUserHistoryBySystem(userId, LastLoginDT.AddDays(PasswordDormantDays + 1));
                        }
                }

                // Saves once after the loop, even when no user changed.
                ParallalOperations.SaveXDocument(xmlDocument, userConfigFileName);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Exception while updating status for all non-admin users.");
            }
        }

        /// <summary>
        /// Soft-deletes by setting Disabled to true on the row with the given UserId. The row keeps
        /// its id and stays in the file, but lists that filter on Disabled hide it. Returns false
        /// on any exception, such as an unknown id, without logging.
        /// </summary>
        public bool FunPubDeleteUser(int ParamLoginId)
        {
            try
            {
                var xmlDocument = ParallalOperations.GetXDocument(userConfigFileName);
                var PasswordDormantDays = Convert.ToInt32(Config.Get("PasswordDormantDays"));
                var xUser = xmlDocument.Descendants("Row")
                    .Where(d => Convert.ToInt32(d.Attribute("UserId").Value) == ParamLoginId)
                    .Select(xUser => xUser);
                xUser.First().SetAttributeValue("Disabled", "true");

                ParallalOperations.SaveXDocument(xmlDocument, userConfigFileName);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the first Row's UserUpdateDate to today in dd-MM-yyyy form. The file must already
        /// exist, which FunPubVoidInsertTodayDate ensures on its first call; nothing is caught
        /// here.
        /// </summary>
        public void FunPubUpdateDateUserList()
        {
            var xmlDocument = ParallalOperations.GetXDocument(updateUsersFileName);
            var xUser = xmlDocument.Element("Document").Elements("Row")
                .Select(xUser => xUser);
            xUser.First().SetAttributeValue("UserUpdateDate", DateTime.Now.ToString("dd-MM-yyyy"));
            ParallalOperations.SaveXDocument(xmlDocument, updateUsersFileName);
        }

        /// <summary>
        /// Returns the Name of the first row with exactly this LoginId. A null id or no match logs
        /// an error and returns null. Every row scanned before the match must have a LoginId
        /// attribute.
        /// </summary>
        public string FunPubSelectUserNameByLoginId(string ParamLoginId)
        {
            if (ParamLoginId != null)
            {
                var xmlDocument = ParallalOperations.GetXDocument(userConfigFileName);
                var usr = xmlDocument.Descendants("Row")
                    .Where(Usr => Usr.Attribute("LoginId").Value == ParamLoginId)
                    .FirstOrDefault();
                var xUserName = usr?.Attribute("Name").Value;
                if (xUserName != null) return xUserName;
            }

            logger.Error("Unable to find user name by login id and login id = {ParamLoginId}", ParamLoginId);
            return null;
        }

        /// <summary>
        /// Returns the names of all users, disabled ones included, whose SubsidiaryID contains
        /// SubCode as a substring, joined with commas. A null SubCode or no match logs an error and
        /// returns null.
        /// </summary>
        public string FunPubSelectUserNamesBySUBCode(string SubCode)
        {
            if (SubCode != null)
            {
                var xmlDocument = ParallalOperations.GetXDocument(userConfigFileName);
                var userNames = xmlDocument.Descendants("Row")
                    .Where(Usr => Usr.Attribute("SubsidiaryID").Value.Contains(SubCode))
                    .Select(Usr => Usr.Attribute("Name").Value)
                    .ToList();

                if (userNames.Any()) return string.Join(",", userNames);
            }

            logger.Error("Unable to find user names by SubCode = {SubCode}", SubCode);
            return null;
        }

        /// <summary>
        /// True when a not-disabled user with a UserId other than IntLocUserId already has this
        /// LoginId. Passing the edited user's own id lets an update keep that user's login, and for
        /// a new user any id not in the file works.
        /// </summary>
        public bool FunPubIsUserAlreadyExists(string StrLocLoginId, int IntLocUserId)
        {
            if (ParallalOperations.GetXDocument(userConfigFileName).Descendants("Row")
                    .Where(xdocUser => xdocUser.Attribute("UserId").Value != IntLocUserId.ToString()
                                       && xdocUser.Attribute("LoginId").Value == StrLocLoginId
                                       && xdocUser.Attribute("Disabled").Value == "false")
                    .Count()
                > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the same test on the Name attribute: true when a different not-disabled user
        /// already has this exact, case-sensitive name.
        /// </summary>
        public bool FunPubIsUserNameAlreadyExists(string StrLocUserName, int IntLocUserId)
        {
            if (ParallalOperations.GetXDocument(userConfigFileName).Descendants("Row")
                    .Where(xdocUser => xdocUser.Attribute("UserId").Value != IntLocUserId.ToString()
                                       && xdocUser.Attribute("Name").Value == StrLocUserName
                                       && xdocUser.Attribute("Disabled").Value == "false")
                    .Count()
                > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns every form in XML_Form.xml, with IsChecked set when the user's category assigns
        /// it. A CategoryId of 0 counts all active forms from ClsReturn as assigned. Otherwise,
        /// assigned forms are those whose Form_Id appears in the category's pipe-separated list.
        /// First throws when the LoginId is unknown.
        /// </summary>
        public List<ClsFormListModel> FunPubSelectAllActiveFormsByLoginId(string LoginId)
        {
            var xmlDocument = ParallalOperations.GetXDocument(Config.Get("RepositoryPath") +
                                                              Config.Get("XmlDataBasePath") + "XML_Form.xml");
            var xmlUserDocument = ParallalOperations.GetXDocument(userConfigFileName);
            var cateId = System.Convert.ToInt32(xmlUserDocument.Descendants("Row")
                .Where(xUser => xUser.Attribute("LoginId").Value == LoginId)
                .Select(xUser => xUser.Attribute("CategoryId").Value)
                .First());

            IEnumerable<ClsReturn> getAssignedForms;

            if (cateId != 0)
            {
                // This query is lazy and calls FunPubStrGetFormsByCategoryId once per form row.
                // The loop below walks it again for every form, so that call is repeated on each
                // pass.
                getAssignedForms = xmlDocument.Descendants("Row")
                    .Where(x => new ClsCategoryModel().FunPubStrGetFormsByCategoryId(cateId)
                        .Split('|').Contains(x.Attribute("Form_Id").Value))
                    .Select(xForm => new ClsReturn
                    {
                        PropPubIntId = Convert.ToInt32(xForm.Attribute("Form_Id").Value)
                    });
            }
            else
            {
                getAssignedForms = new ClsReturn().FunPubSelectAllActiveForms();
            }


            // Every form row in the file is listed, checked or not.
            var listAllForms = new List<ClsFormListModel>();
            foreach (var Usr in xmlDocument.Descendants("Row"))
            {
                var ClsFormList = new ClsFormListModel();
                ClsFormList.IntFormId = Convert.ToInt32(Usr.Attribute("Form_Id").Value);
                ClsFormList.StrFormName = Usr.Attribute("FormName").Value.ToString();
                ClsFormList.IsChecked = false;
                foreach (var frm in getAssignedForms)
                {
                    if (Convert.ToInt32(Usr.Attribute("Form_Id").Value) == frm.PropPubIntId)
                    {
                        ClsFormList.IsChecked = true;
                        break;
                    }
                }

                listAllForms.Add(ClsFormList);
            }

            return listAllForms;
        }


        /// <summary>
        /// Changes the password for the LoginId to the trimmed, encrypted PropPubStrPassword and
        /// keeps four earlier passwords. Missing history attributes are first added as empty. The
        /// old password moves into SecondPassword and each slot moves down one, so the old
        /// FifthPassword value is dropped. QuestionId, FailedLoginCount and Answer are then reset,
        /// and the save result is returned, or false after logging.
        /// </summary>
        public bool FunPubBoolUpdatePassword(string LoginId)
        {
            try
            {
                var xmlUpdate = ParallalOperations.GetXDocument(userConfigFileName);
                var xUser = xmlUpdate.Element("Document").Elements("Row")
                    .Where(xUser => xUser.Attribute("LoginId").Value == LoginId)
                    .First();
                var oldPassword = xUser.Attribute("Password").Value;
                xUser.SetAttributeValue("Password",
                    EncryptDecrypt.Encrypt(PropPubStrPassword.Trim(), "<ENCRYPTION_KEY>"));
                var password2 = string.Empty;
                var password3 = string.Empty;
                var password4 = string.Empty;
                var password5 = string.Empty;
                if (xUser.Attribute("SecondPassword") != null)
                {
                    password2 = xUser.Attribute("SecondPassword").Value;
                }
                else
                {
                    xUser.Add(new XAttribute("SecondPassword", string.Empty));
                }

                if (xUser.Attribute("ThirdPassword") != null)
                {
                    password3 = xUser.Attribute("ThirdPassword").Value;
                }
                else
                {
                    xUser.Add(new XAttribute("ThirdPassword", string.Empty));
                }

                if (xUser.Attribute("FourthPassword") != null)
                {
                    password4 = xUser.Attribute("FourthPassword").Value;
                }
                else
                {
                    xUser.Add(new XAttribute("FourthPassword", string.Empty));
                }

                if (xUser.Attribute("FifthPassword") != null)
                {
                    password5 = xUser.Attribute("FifthPassword").Value;
                }
                else
                {
                    xUser.Add(new XAttribute("FifthPassword", string.Empty));
                }

                // The shift is skipped when the old password decrypts to the fixed literal, so
                // that value is not copied into the history slots. The new password still replaces
                // it.
                if (EncryptDecrypt.Decrypt(oldPassword.Trim(), "<ENCRYPTION_KEY>") != "test123")
                {
                    xUser.SetAttributeValue("SecondPassword", oldPassword);
                    xUser.SetAttributeValue("ThirdPassword", password2);
                    xUser.SetAttributeValue("FourthPassword", password3);
                    xUser.SetAttributeValue("FifthPassword", password4);
                }

                if (xUser.Attribute("PasswordUpdateDate") != null)
                {
                    xUser.SetAttributeValue("PasswordUpdateDate", System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss"));
                }
                else
                {
                    xUser.Add(new XAttribute("PasswordUpdateDate", System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                }

                xUser.SetAttributeValue("QuestionId", 0);
                xUser.SetAttributeValue("FailedLoginCount", 0);
                xUser.SetAttributeValue("Answer", "");

                return ParallalOperations.SaveXDocument(xmlUpdate, userConfigFileName);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error while updating password.");
                return false;
            }
        }

        /// <summary>
        /// On the row whose UserId equals ParamLoginId, stores ParentEntityCode as ParentID and
        /// this instance's SubType property as SubType. A null SubType removes that attribute.
        /// Returns false on any exception, without logging.
        /// </summary>
        public bool FunPubUpdateParent(int ParamLoginId, string ParentEntityCode)
        {
            try
            {
                
                var xmlDocument = ParallalOperations.GetXDocument(userConfigFileName);
                var PasswordDormantDays = Convert.ToInt32(Config.Get("PasswordDormantDays"));
       
                var xUser = xmlDocument.Descendants("Row")
                    .Where(d => Convert.ToInt32(d.Attribute("UserId").Value) == ParamLoginId)
                    .Select(xUser => xUser);
                // Each call to First re-runs the lazy query and finds the same row both times.
                xUser.First().SetAttributeValue("ParentID", ParentEntityCode);
                    xUser.First().SetAttributeValue("SubType", SubType);

                ParallalOperations.SaveXDocument(xmlDocument, userConfigFileName);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces the user's role with the id that getRoleIdFromCn maps from CN, and logs the
        /// change. The current role's name is looked up among active roles before RoleId changes,
        /// for the remark "Role has changed from X to Y". The history row, with the user's own
        /// LoginId as actor, is saved before the user file. Nothing is caught, so an unknown UserId
        /// or an inactive current role throws before either save.
        /// </summary>
        public void FunPubChangeRoleForUser(int UserId, string CN)
        {
            var xmlDocument = ParallalOperations.GetXDocument(userConfigFileName);
            var xele = xmlDocument.Descendants("Row")
                .Where(xle => int.Parse(xle.Attribute("UserId").Value) == UserId)
                .First();
            var role = new ClsRoleAccess().FunPubSelectAllActiveRoles()
                .Where(x => x.PropPubIntRoleId == int.Parse(xele.Attribute("RoleId").Value))
                .First();

            xele.SetAttributeValue("RoleId", new ClsRoleAccess().getRoleIdFromCn(CN));

            var userHistory = new ClsUserModel();
            userHistory.ActionBy = xele.Attribute("LoginId").Value;
            userHistory.ActionDate = Convert.ToString(System.DateTime.Now.ToString("dd-MM-yyyy hh:mm:ss"));
            userHistory.ModifiedBy = xele.Attribute("LoginId").Value;
            userHistory.ModifiedDate = Convert.ToString(System.DateTime.Now.ToString("dd-MM-yyyy hh:mm:ss"));
            userHistory.RoleRemark = "Role has changed from " + role.PropPubIntRoleName + " to " + CN;
            userHistory.PropPubBoolIsActive = Convert.ToBoolean(xele.Attribute("Status").Value);
            userHistory.FunPubVoidUserHistory(int.Parse(xele.Attribute("UserId").Value));

            ParallalOperations.SaveXDocument(xmlDocument, userConfigFileName);
        }

        /// <summary>
        /// Returns two flags for a prospective user. Index 0 is true when a not-disabled user
        /// already has this name, and index 1 when one already has this login id. Unlike
        /// FunPubIsUserAlreadyExists, no UserId is excluded from the check.
        /// </summary>
        public bool[] CheckIfUserExists(string username, string loginId)
        {
            bool[] result = new bool[2];
            XDocument xdoc = ParallalOperations.GetXDocument(userConfigFileName);
            int userNameCheck = xdoc.Descendants("Row")
                .Where(user => user.Attribute("Name").Value == username && user.Attribute("Disabled").Value == "false")
                .Count();
            result[0] = userNameCheck > 0;
            int loginIdCheck = xdoc.Descendants("Row")
                .Where(user => user.Attribute("LoginId").Value == loginId && user.Attribute("Disabled").Value == "false")
                .Count();
            result[1] = loginIdCheck > 0;
            return result;
        }
    }
}
