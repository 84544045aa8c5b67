/*
 * Runs the sign-in and password pages of an ASP.NET Core MVC app, with session values and
 * configuration settings steering each step. A login post goes through a captcha, optional field
 * rules read from an XML file, the credential check in CheckUser and an active-account check. It
 * then reaches CompleteSignIn, which writes the user's details into session and redirects to one
 * of two home pages. LoginId in session marks a signed-in user for the other actions; UID holds a
 * per-login GUID that the login page compares against. Flags such as ServerCheck,
 * IsSAMLAuthentication and HOId switch branches. The password actions cover an external recovery
 * post, a security-question flow into UpdatePassword, and an admin reset returning values
 * encrypted through ClsSSLEncDec.
 */
#region NameSpaces
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using System.Text.Json;
using System.Xml.Linq;
using WelmeTro;
using CommonClass;
using System.Xml.XPath;
using System.Security.Cryptography;
using System.Text;
using System.Net.Http;
using WelmeTro.Models;
using Serilog;
using System.Threading.Tasks;
using iDEAL_LODR;
using DNTCaptcha.Core;
using Microsoft.Extensions.Options;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Mvc.Rendering;
#endregion NameSpaces

namespace iDEAL_LODR.Controllers
{
    /// <summary>
    /// MVC controller whose actions share state only through HttpContext.Session, TempData and the
    /// injected captcha services.
    /// </summary>
    public class LoginController : Controller
    {
        /// <summary>
        /// Captcha validator used by the login post before any credential lookup.
        /// </summary>
        private readonly IDNTCaptchaValidatorService _validatorService;
        /// <summary>
        /// Captcha settings; only CaptchaComponent.CaptchaInputName is read, to attach the captcha
        /// error to the right field.
        /// </summary>
        private readonly DNTCaptchaOptions _captchaOptions;

        public LoginController(IDNTCaptchaValidatorService validatorService,
                            IOptions<DNTCaptchaOptions> options)
        {
            _validatorService = validatorService;
            // A null options wrapper throws ArgumentNullException at construction;
            // validatorService is stored without a check.
            _captchaOptions = options != null ? options.Value : throw new ArgumentNullException(nameof(options));
        }
        #region Variable Declaration
        /// <summary>
        /// Logger tagged with this controller as its source context, so every entry below can be
        /// filtered by class.
        /// </summary>
        private readonly Serilog.ILogger logger = Log.ForContext<LoginController>();
        #endregion Variable Declaration

        /// <summary>
        /// Per-instance list of signed-in user entries; it starts null and CompleteSignIn creates
        /// it on first use.
        /// </summary>
        private List<User> UserList;
        public object Session { get; private set; }

        #region Login
        /// <summary>
        /// Login page GET: refreshes the daily user list when the day has changed, optionally ends
        /// an existing session, then either hands off to SAML or renders an empty login model.
        /// </summary>
        public IActionResult Index()
        {
            IEnumerable<ClsUserModel> UList = new ClsUserModel().FunPubSelectUserLastLogin();

            ClsUserModel userModel = new ClsUserModel();
            DateTime currentDate = DateTime.Now;
            // The stored date must be in exact dd-MM-yyyy form with the invariant culture; any
            // other form throws FormatException, which this action does not catch.
            DateTime lastDate = DateTime.ParseExact(userModel.FunPubVoidInsertTodayDate(), "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);

            // Only the calendar parts are compared, so the time of day on either value makes no
            // difference.
            bool isSameDay = (currentDate.Year == lastDate.Year && currentDate.Month == lastDate.Month && currentDate.Day == lastDate.Day);

            if (isSameDay == false)
            {
                // Runs on any request where the stored date falls on a different day from the
                // server's local date.
                userModel.FunPubUpdateDateUserList();
            }

            // Convert.ToBoolean yields false for a missing (null) setting and throws for text
            // other than true/false; the block only runs when a LoginId is already in session.
            if (Convert.ToBoolean(CommonClass.Config.Get("IsActiveSessionKill")) && HttpContext.Session.GetString("LoginId") != null)
            {
                List<User> LoggedInUsers = new List<User>();

                if (HttpContext.Session.GetString("LoginId") != null)
                {
                    string json = System.Text.Json.JsonSerializer.Serialize(LoggedInUsers);
                    HttpContext.Session.SetString("LoggedInUsers", json);
                    json = HttpContext.Session.GetString("LoggedInUsers");
                    LoggedInUsers = System.Text.Json.JsonSerializer.Deserialize<List<User>>(json);
                }

                List<User> toRemove = new List<User>();
                User rowItem = new User();

                if (HttpContext.Session.GetString("LoginId") != null)
                {
                    foreach (User item in LoggedInUsers.Where(x => x.UserID == Convert.ToString(HttpContext.Session.GetString("LoginId"))))
                    {
                        // An entry counts as this session's only when both the user id and the UID
                        // GUID match, the GUIDs compared trimmed and upper-cased.
                        if (item != null && Convert.ToString(HttpContext.Session.GetString("UID")).ToUpper().Trim() == item.GUID.ToString().ToUpper().Trim())
                        {
                            rowItem = item;
                        }
                    }
                }

                // A found entry is dropped from the list; when none matches, the page shows the
                // message that another login with the same credentials closed this session.
                if (!string.IsNullOrEmpty(rowItem.GUID))
                {
                    toRemove.Add(rowItem);
                }
                else
                {
                    ModelState.AddModelError("", "Your application session is closed because another user has logged in with same login credentials.");
                }

                foreach (User item in toRemove)
                {
                    LoggedInUsers.Remove(item);
                }
                // The session is wiped in both branches, so the login form always renders with no
                // session keys once this block has run.
                HttpContext.Session.Clear();
            }

            //add for SSO
            bool isSAMLAuthentication;
            // A missing or unparsable setting falls back to false, so the local login form is the
            // default.
            if (!bool.TryParse(CommonClass.Config.Get("IsSAMLAuthentication"), out isSAMLAuthentication))
            {
                isSAMLAuthentication = false;
            }
            if (isSAMLAuthentication)
            {
                // In SAML mode the local form is never shown; sign-in is handled by the SAML
                // controller.
                return RedirectToAction("SAML", "SAML");
            }

            ClsLoginModel LoginObj = new ClsLoginModel();
            return View(LoginObj);
        }


        public ActionResult ResetPassword()
        {
            return View();
        }

        [HttpPost]
        public async Task<ActionResult> ResetPassword(ClsResetPasswordModel Obj)
        {
            // The configured address is used when present; the built-in address applies only when
            // the setting is null.
            string baseUrl = CommonClass.Config.Get("SSOPasswordRecoveryURL") ?? "https://sso.example/userMgmt/passwordRecovery";
            var data = new { UserName = Obj.UserName, EmailID = Obj.EmailID, RedirectURL = Obj.RedirectURL };

            try
            {
                // A new HttpClient is created per call and disposed when the try block ends.
                using var client = new HttpClient();
                var response = await client.PostAsJsonAsync(baseUrl, data);

                if (response.IsSuccessStatusCode)
                {
                    ModelState.Clear();
                    return RedirectToAction("Index");
                }
                else
                {
                    // Non-success status codes and thrown exceptions (network failures included)
                    // give the same generic message and re-render the form with the posted values.
                    ModelState.AddModelError(string.Empty, "Server Error. Please contact administrator.");
                }
            }
            catch (Exception)
            {
                ModelState.AddModelError(string.Empty, "Server Error. Please contact administrator.");
            }

            return View(Obj);
        }

        [HttpPost]
        public IActionResult Index(ClsLoginModel obj)
        {
            //Get Access Details
            string strLoginId = "";
            try
            {
                if (ModelState.IsValid)
                {
                    // The captcha is checked before the database is touched, so a wrong code
                    // returns the form without a credential lookup or failed-attempt stamp.
                    if (!_validatorService.HasRequestValidCaptchaEntry())
                    {
                        ModelState.AddModelError(_captchaOptions.CaptchaComponent.CaptchaInputName, "Please enter the security code as sum of numbers");
                        logger.Warning("Please enter the security code as sum of numbers");
                        return View(obj);
                    }

                    // The submitted id is trimmed before every later use; a null ELoginId throws
                    // here and ends on the error page through the outer catch.
                    String StrLoginId = obj.ELoginId.Trim();

                    logger.Debug("LoginId = {lid}", StrLoginId);
                    // ServerCheck turns on the server-side field rules below; a missing setting
                    // converts to false and skips them.
                    bool bool_Result = Convert.ToBoolean(CommonClass.Config.Get("ServerCheck"));
                    bool result = true;
                    if (bool_Result)
                    {
                        string emailId_Text = "";
                        string emailId_Value = "";
                        string errorStr = "";
                        int iValidateType = 0;
                        int iLength = 0;
                        bool isError = true;
                        WelmeTro.ClsValidateData objClsValidation = new WelmeTro.ClsValidateData();
                        IEnumerable<XElement> validateRow = new List<XElement>();
                        // The path is plain concatenation with no separator added, so
                        // RepositoryPath and XmlDataBasePath must end with one.
                        XDocument validateDoc = ParallalOperations.GetXDocument(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_ValidateMaster.xml");
                        // Only rows with Menu LOGIN and Active TRUE (any case) apply; a row
                        // missing either attribute throws and leads to the error page.
                        validateRow = validateDoc.Element("Document").Elements("Row").Where(xUser =>
                                    xUser.Attribute("Menu").Value.ToUpper() == "LOGIN" && xUser.Attribute("Active").Value.ToUpper() == "TRUE");
                        foreach (XElement xRow in validateRow)
                        {
                            emailId_Text = xRow.Attribute("ControlName").Value;
                            iValidateType = Convert.ToInt32((xRow.Attribute("ValidateType").Value));
                            iLength = Convert.ToInt32((xRow.Attribute("Length").Value));
                            errorStr = xRow.Attribute("ErrorMsg").Value;
                            // A ControlName of LOGINID uses the trimmed id; any other name is read
                            // from the model by reflection. A name matching no property makes
                            // GetProperty return null, which throws and ends on the error page.
                            if (emailId_Text.ToUpper() == "LOGINID")
                            {
                                emailId_Value = StrLoginId;
                            }
                            else
                            {
                                emailId_Value = Convert.ToString(obj.GetType().GetProperty(emailId_Text).GetValue(obj, null));
                            }
                            // Each rule is checked with its ValidateType and Length; every failing
                            // rule adds its own ErrorMsg under its ControlName, so several errors
                            // can show at once.
                            result = objClsValidation.fn_Validate(emailId_Value, iValidateType, iLength);
                            if (!result)
                            {
                                isError = false;
                                ModelState.AddModelError(emailId_Text, errorStr);
                            }
                        }
                        // isError is false once any rule failed; only LoginId and Password are
                        // blanked, and the credential check below still runs with StrLoginId and
                        // EPassword.
                        if (!isError)
                        {
                            obj.LoginId = "";
                            obj.Password = "";
                        }

                    }

                    // CheckUser also stamps the failed-login time on a mismatch, before the fail
                    // count is read below.
                    if (CheckUser(StrLoginId, obj.EPassword))
                    {
                        logger.Debug("User check passed for LoginId = {lid}", StrLoginId);

                        bool isAccountLocked1 = false;
                        bool isAccountLocked = false;

                        // A correct password on an inactive account stops here with the
                        // activate-account message instead of signing in.
                        if (!obj.getAccountStatus(StrLoginId))//Not An Active Account
                        {
                            TempData["Message"] = "Please contact to Admin to Activate your Account.";
                            isAccountLocked = true;
                            this.ModelState.AddModelError("", "Please contact to Admin to Activate your Account");
                            obj.LoginId = "";
                            obj.Password = "";
                        }

                        if (isAccountLocked1 || isAccountLocked)
                        {
                            logger.Information(StrLoginId, Config.Get("HOId"));
                            return View(obj);
                        }

                        // Only path that signs a user in from the local form.
                        return CompleteSignIn(StrLoginId);

                    }
                    logger.Warning("User check failed for LoginId = {lid}", StrLoginId);

                    // The threshold is 5: for example, a count of 4 gives the invalid-credentials
                    // message and a count of 5 or more gives the locked message. Both blank the
                    // form's id and password.
                    int failcount = obj.getFailCount(StrLoginId);
                    if (failcount >= 5)
                    {
                        TempData["Message"] = "User is Locked due to 5 unsuccessful attempts";

                        this.ModelState.AddModelError("", "User is Locked due to 5 unsuccessful attempts");
                        obj.LoginId = "";
                        obj.Password = "";
                        logger.Warning("User is Locked due to 5 unsuccessful attempts");
                    }
                    else
                    {
                        TempData["Message"] = "Invalid loginId  and  password  ";
                        this.ModelState.AddModelError("", "Invalid loginId  and   password ");
                        obj.LoginId = "";
                        obj.Password = "";
                        logger.Warning("Invalid loginId  password ");
                    }
                }
                // Reached when model validation fails or the credentials were rejected,
                // re-rendering the form with its errors.
                return View(obj);
            }
            catch (Exception ex)
            {
                // Any exception, including those from the XML rules or reflection, is logged and
                // sends the user to the error page.
                logger.Error(ex, "LoginController Login Post(), Error in LoginController/Login");
                return RedirectToAction("Index", "Error");
            }

        }



        /// <summary>
        /// The steps of a sign-in once the user is known: role, session, last-login stamp and the
        /// redirect to the home page. The SAML sign-in takes the same steps.
        /// </summary>
        protected IActionResult CompleteSignIn(string StrLoginId)
        {
            string strRole = "";
            logger.Warning("User is Locked due to 5 unsuccessful attempts");
            logger.Information(StrLoginId, Config.Get("HOId"));

            // The user's subsidiary ids are stored pipe-separated and turned into a comma list,
            // for example "A|B" becomes "A,B".
            ClsUserModel userObj = new ClsUserModel().FunPubSelectUserByLoginId(StrLoginId);
            var subsidaryIds = userObj.PubStrSubcidiaryId.Replace("|", ",");
            var subsidaryTypes = (HOId: Config.Get("HOId"), subsidaryIds: subsidaryIds);
            // Uses exact entry matching after the split: with HOId "1", "1,7" matches but "11,7"
            // does not.
            bool containsHOId = subsidaryTypes.subsidaryIds.Split(',').Contains(Config.Get("HOId"));

            // FetchSubsidaryCount returns three values; the third is discarded and the first two
            // are DataTables tested for rows.
            var (listOrNot, has_entity, _) = ClsCommonMethods.FetchSubsidaryCount(Config.Get("HOId"), subsidaryTypes.subsidaryIds);
            bool hasListEntity = has_entity != null && has_entity.Rows.Count > 0;
            bool hasEntity = listOrNot != null && listOrNot.Rows.Count > 0;

            if (hasEntity)
            {
                // isListed is true only when the first row's LISTED_ENTITY, trimmed and
                // lower-cased, equals "yes"; it is stored as the text "true" or "false".
                bool isListed = listOrNot.Rows[0]["LISTED_ENTITY"]?.ToString()?.Trim().ToLower() == "yes";
                HttpContext.Session.SetString("isListed", isListed.ToString().ToLower());
            }

            // Cases are tried top to bottom: an HOId match gives the HOId value as role, otherwise
            // rows in listOrNot give "HO", and all other cases give "User".
            var subsidaryType = (containsHOId, hasListEntity, hasEntity) switch
            {
                (true, _, _) => Config.Get("HOId"),
                (_, _, true) => "HO",
                (_, true, _) => "User",
                _ => "User"
            };
            strRole = subsidaryType;
            // This block only runs when a LoggedInUsers value is already in session.
            if (HttpContext.Session.GetString("LoggedInUsers") != null)
            {
                if (Convert.ToBoolean(HttpContext.Session.GetString("IsSessionFixation")))
                {
                    // IsSessionFixation is read from session, not configuration;
                    // RegenerateSessionID clears session and deletes the cookie, and its return
                    // value is ignored here.
                    RegenerateSessionID(HttpContext);
                }

                if (UserList == null)
                {
                    UserList = new List<User>();
                }

                // Any earlier entry for the same id is removed first, so the list keeps at most
                // one entry per user id.
                if (UserList.Where(x => x.UserID == Convert.ToString(StrLoginId.Trim())).Count() > 0)
                {
                    UserList.Remove(UserList.Where(x => x.UserID == Convert.ToString(StrLoginId.Trim())).FirstOrDefault());
                }

                User item = new User();
                item.UserID = StrLoginId.Trim();
                // The GUID becomes 32 upper-case hex characters with no hyphens; stored as UID, it
                // is what the login page GET compares against.
                item.GUID = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
                UserList.Add(item);
                HttpContext.Session.SetString("UID", item.GUID);

                // The LoggedInUsers key is set to the plain user id here, while the login page GET
                // writes a JSON list under the same key.
                HttpContext.Session.SetString("LoggedInUsers", item.UserID);
                HttpContext.Session.SetString("UserName", userObj.PropPubStrName);

                HttpContext.Session.SetString("Role", strRole);
                HttpContext.Session.SetString("SubType", userObj.PubStrSubcidiaryId);

            }
            logger.Debug("Redirect from Login Post() method to Home/Index");
            // These keys are written whether or not the block above ran, so pages after sign-in
            // can rely on them.
            HttpContext.Session.SetString("LoginId", StrLoginId.Trim());
            HttpContext.Session.SetString("SubType", userObj.PubStrSubcidiaryId);
            HttpContext.Session.SetString("Role", strRole);
            HttpContext.Session.SetString("UserName", userObj.PropPubStrName);
            HttpContext.Session.SetString("RoleId", Convert.ToString(userObj.PropPubIntRoleId));
            HttpContext.Session.SetString("LastLoginDT", userObj.PropPubStrLastLoginDateTime);
            HttpContext.Session.SetString("LastFailedLoginDT", userObj.PropPubStrLastFailedLoginDateTime);
            //Update Last Login Time.
            string strLoginDateTime = System.DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt");

            userObj.FunPubBoolUpdateLastLoginDateTime(strLoginDateTime, StrLoginId.Trim());

            IEnumerable<ClsRoleAccess> rData = new ClsRoleAccess().FunPubSelectAllActiveRoles();

            // A user with no question id and an empty or null answer is sent to change password
            // first. Session is already filled at that point, so that page sees a signed-in user.
            if (userObj.PropPubIntQuestionId == 0)
            {
                if (userObj.PropPubStrAnswer == string.Empty || userObj.PropPubStrAnswer == null)
                {
                    TempData["Message"] = "You need to change current password.";
                    logger.Information("Redirect from Login Post() method to User/ChangePasswordNewUser");
                    return RedirectToAction("ChangePasswordNewUser", "User");
                }
            }

            // Head-office roles (the HOId value or "HO") land on Home/Index; "User" lands on
            // Home/IndexSub.
            if (strRole == Config.Get("HOId") || strRole=="HO")
            {
                logger.Information("Returning from LoginController Login Post() method.");
                return RedirectToAction("Index", "Home");
            }
            else
            {
                logger.Information("Returning from LoginController Login Post() method.");
                return RedirectToAction("IndexSub", "Home");
            }
        }


        #endregion Login
        /// <summary>
        /// Returns true only when FunPubBoolUserAuthentication accepts the id and password; on
        /// rejection it stamps the failed-login time for that id.
        /// </summary>
        public bool CheckUser(string LLoginId, string PPassword)
        {
            bool result = false;
            
            try
            {
                ClsLoginModel LoginObj = new ClsLoginModel();
                LoginObj.LoginId = LLoginId;
                LoginObj.Password = PPassword;
                if (LoginObj.FunPubBoolUserAuthentication())
                {
                    result = true;
                }
                if (!result)
                {
                    ClsUserModel userObj = new ClsUserModel();
                    string strLoginDateTime = System.DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt");
                    // Only a clean rejection is stamped; if authentication throws, the catch below
                    // returns false without recording a failed attempt.
                    userObj.FunPubBoolUpdateLastFailedLoginDateTime(strLoginDateTime, LoginObj.LoginId);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported as false, so the caller cannot tell a lookup
                // failure from wrong credentials.
                result = false;
                logger.Error(ex, "LoginController Login CheckUser(), Error in LoginController/Login");
            }
            return result;
        }

        /// <summary>
        /// URL-decodes the value and reads it as Base64-encoded UTF-8 text; for example "YWJj"
        /// yields "abc".
        /// </summary>
        public string GetDecryptedValue(string Val)
        {
            try
            {
                Val = System.Web.HttpUtility.UrlDecode(Val);
                byte[] decbuff = Convert.FromBase64String(Val);
                return System.Text.Encoding.UTF8.GetString(decbuff);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "GetDecryptedValue(): Error While Listing");
                this.RedirectToAction("Index", "Error");
                // Invalid Base64 or a null value ends here with an empty string after logging.
                return "";
            }
        }

        #region Logout
        /// <summary>
        /// Records the logout time, ends the session and any authentication sign-in, then returns
        /// to the SAML flow or to the local login page.
        /// </summary>
        public IActionResult Logout()
        {
            try
            {
                //LogHistory
                
                var loginId = HttpContext.Session.GetString("LoginId");
               
                DateTime now = DateTime.Now;
                // The logout stamp uses dd-MM-yyyy with a 12-hour clock and no AM/PM marker.
                var iStartDateTime = now.ToString("dd-MM-yyyy hh:mm:ss");
                ClsUserModel objClsUserModel = new ClsUserModel();
                // loginId is null when no one is signed in and is passed on unchanged.
                objClsUserModel.FunPubBoolUpdateLastLogOutDateTime(loginId, iStartDateTime);
                
                HttpContext.Session.Clear();
                // Clearing only empties the session data; deleting the default session cookie also
                // drops the session id the browser sends.
                HttpContext.Response.Cookies.Delete(".AspNetCore.Session");


                // Signs out of the default authentication scheme, blocking until it finishes.
                HttpContext.SignOutAsync().Wait();



                //add for SSO
                bool isSAMLAuthentication;
                if (bool.TryParse(CommonClass.Config.Get("IsSAMLAuthentication"), out isSAMLAuthentication) && isSAMLAuthentication)
                {
                    return RedirectToAction("SAML", "SAML");
                }

                return RedirectToAction("Index", "Login");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Logout failed");
                return RedirectToAction("Index", "Error");
            }
        }
        #endregion Logout

        #region ChangePassword
        /// <summary>
        /// Requires a signed-in session; builds the change-password model with the
        /// security-question dropdown and the user's menus.
        /// </summary>
        public ActionResult ChangePassword()
        {
            try
            {
                if (HttpContext.Session.GetString("LoginId") == null)
                {
                    return RedirectToAction("Index", "Login");
                }
                ClsChangePasswordModel ObjLocChngPwdCol = new ClsChangePasswordModel();
                ObjLocChngPwdCol.PropPubEnClsQuestionModel = new ClsQuestionModel().GetQuesttion().Select(dr => new SelectListItem { Value = dr.PropPubIntQuestionId.ToString(), Text = dr.PropPubStrQuestion });
                ObjLocChngPwdCol.PropPubEnOptions = new ClsOptionsModel().FunPubGetMenus(HttpContext.Session.GetString("LoginId"));
                return View(ObjLocChngPwdCol);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "ChangePassword(): Error While change Password");
                return RedirectToAction("Index", "Error");
            }
        }
        #endregion ChangePassword

        #region ForgotPassword
        /// <summary>
        /// Shows the forgot-password form with the security-question dropdown; no session is
        /// needed.
        /// </summary>
        public ActionResult ForgotPassword()
        {
            try
            {
                ClsForgotPasswordModel objClsForgotPasswordModelCol = new ClsForgotPasswordModel();
                objClsForgotPasswordModelCol.PropPubEnClsQuestionModel = new ClsQuestionModel().GetQuesttion().Select(dr => new SelectListItem { Value = dr.PropPubIntQuestionId.ToString(), Text = dr.PropPubStrQuestion });
                return View(objClsForgotPasswordModelCol);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "ForgotPassword(): Error While forgot Password");
                return RedirectToAction("Index", "Error");
            }
        }

        [HttpPost]
        public ActionResult ForgotPassword(ClsForgotPasswordModel fpObj)
        {

            string strLoginId;
            try
            {
                bool bool_Result = Convert.ToBoolean(CommonClass.Config.Get("ServerCheck"));
                bool result = true;
                // The posted id arrives encrypted and is decrypted before the user lookup.
                strLoginId = ClsCommon.DecryptMixedEncryption(fpObj.ELoginId);

                // All users are loaded, then filtered on id, decrypted answer and question id. The
                // filter is deferred and runs when Count or First enumerates it below.
                IEnumerable<ClsUserModel> userobj = new ClsUserModel().FunPubEnLiSelectUser().Where(dr => dr.PropPubStrLoginId == strLoginId && dr.PropPubStrAnswer == ClsCommon.DecryptMixedEncryption(fpObj.EAnswer) && dr.PropPubIntQuestionId == fpObj.PropPubIntQuestionId);

                // The dropdown is refilled so every re-rendered view still has its questions.
                fpObj.PropPubEnClsQuestionModel = new ClsQuestionModel().GetQuesttion().Select(dr => new SelectListItem { Value = dr.PropPubIntQuestionId.ToString(), Text = dr.PropPubStrQuestion });
                if (ModelState.IsValid)
                {
                    if (bool_Result)
                    {
                        string emailId_Text = "";
                        string emailId_Value = "";
                        string errorStr = "";
                        int iValidateType = 0;
                        int iLength = 0;
                        WelmeTro.ClsValidateData objClsValidation = new WelmeTro.ClsValidateData();
                        IEnumerable<XElement> validateRow = new List<XElement>();
                        XDocument validateDoc = ParallalOperations.GetXDocument(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_ValidateMaster.xml");
                        validateRow = validateDoc.Element("Document").Elements("Row").Where(xRole =>
                                    xRole.Attribute("Menu").Value.ToUpper() == "FORGOTPASSWORD" && xRole.Attribute("Active").Value.ToUpper() == "TRUE");
                        // Unlike the login post, checking stops at the first failing rule and
                        // reports only that rule's message.
                        foreach (XElement xRow in validateRow)
                        {
                            emailId_Text = xRow.Attribute("ControlName").Value;
                            iValidateType = Convert.ToInt32((xRow.Attribute("ValidateType").Value));
                            iLength = Convert.ToInt32((xRow.Attribute("Length").Value));
                            errorStr = xRow.Attribute("ErrorMsg").Value;
                            emailId_Value = Convert.ToString(fpObj.GetType().GetProperty(emailId_Text).GetValue(fpObj, null));
                            result = objClsValidation.fn_Validate(emailId_Value, iValidateType, iLength);
                            if (!result)
                            {
                                break;
                            }
                        }
                        if (!result)
                        {
                            ModelState.AddModelError(emailId_Text, errorStr);
                            return View(fpObj);
                        }
                    }

                    // Where never returns null, so Count decides whether any user matched all
                    // three values.
                    if (userobj != null && userobj.Count() > 0)
                    {
                        if (userobj.First().PropPubStrPassword != null)
                        {
                            // The stored password is decrypted into PropPubStrMessage; a user with
                            // no stored password is rejected as invalid.
                            fpObj.PropPubStrMessage = CommonClass.EncryptDecrypt.Decrypt(userobj.First().PropPubStrPassword, "<ENCRYPTION_KEY>");
                        }
                        else
                        {
                            ModelState.AddModelError("", "Invalid Requested Details.");
                            return View(fpObj);
                        }
                        fpObj.loginId = strLoginId;
                    }
                    else
                    {
                        // No match on id, question and answer gives both the admin message and the
                        // invalid-details error.
                        TempData["Message"] = "The user has detained. Please contact to admin.";
                        ModelState.AddModelError("", "Invalid Requested Details.");
                        return View(fpObj);
                    }
                }
                if (!ModelState.IsValid)
                {
                    return View(fpObj);
                }
                // The query carries the decrypted login id, the question id and PropPubStrAnswer.
                return RedirectToAction("UpdatePassword", "Login", new { LoginId = fpObj.loginId, QuetionId = fpObj.PropPubIntQuestionId, Ans = fpObj.PropPubStrAnswer });

            }
            catch (Exception ex)
            {
                logger.Error(ex, "ForgotPassword(): Error While forgot Password with parameters.");
                return RedirectToAction("Index", "Error");
            }
        }
        #endregion ForgotPassword

        #region UpdatePassword
        /// <summary>
        /// Pre-fills the update form from the query string values and the security-question list.
        /// </summary>
        public ActionResult UpdatePassword(string LoginId, int QuetionId, string Ans)
        {
            ClsChangePasswordModel ObjLocChngPwdCol = new ClsChangePasswordModel();
            ObjLocChngPwdCol.loginId = LoginId;
            ObjLocChngPwdCol.PropPubIntQuestionId = QuetionId;
            ObjLocChngPwdCol.PropPubStrAnswer = Ans;
            ObjLocChngPwdCol.PropPubEnClsQuestionModel = new ClsQuestionModel().GetQuesttion().AsEnumerable().Select(dr => new SelectListItem { Value = dr.PropPubIntQuestionId.ToString(), Text = dr.PropPubStrQuestion });
            return View(ObjLocChngPwdCol);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult UpdatePassword(ClsChangePasswordModel ObjLocChngPwdCol)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // A null encrypted field makes Trim throw; the catch logs it and the form is
                    // re-rendered.
                    ObjLocChngPwdCol.NewPassword = ClsCommon.DecryptMixedEncryption(ObjLocChngPwdCol.ENewPassword.Trim());
                    ObjLocChngPwdCol.ConfirmPassword = ClsCommon.DecryptMixedEncryption(ObjLocChngPwdCol.EConfirmPassword.Trim());
                    ObjLocChngPwdCol.loginId = ClsCommon.DecryptMixedEncryption(ObjLocChngPwdCol.loginId.Trim());
                    if (ObjLocChngPwdCol.NewPassword == ObjLocChngPwdCol.ConfirmPassword)
                    {
                        // A match with one of the last five passwords is refused with an error on
                        // NewPassword.
                        if (ObjLocChngPwdCol.FunPubIsPasswordAlreadyExists())
                        {
                            ModelState.AddModelError("NewPassword", "New Password can't match with last 5 passwords!");
                        }
                        else
                        {

                            if (ObjLocChngPwdCol.FunPubBoolUpdatePassword())
                            {
                                TempData["Message"] = "Password updated successfully,login again.";
                                return Redirect(Url.Action("Index", "Login"));
                            }
                            else
                            {
                                ModelState.AddModelError("NewPassword", "New Password couldn't change, go back to forgot password page and check with valid login id !");
                            }
                        }
                    }
                    else
                    {
                        ModelState.AddModelError("NewPassword", "New Password and Confirm Password doesn't match.");
                    }
                }

                //POST FIRING AUDIT LOG INSERTION.
                ClsAudit objAudit = new ClsAudit(this.ControllerContext.RouteData.Values["Controller"].ToString(), ClsAudit.auditType.Update, ObjLocChngPwdCol.loginId, "Change Password", null, null);
                objAudit.FunPubInsertAudit();


            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in UpdatePassword() method.");
            }
            return View(ObjLocChngPwdCol);
        }
        #endregion UpdatePassword

        #region CheckLoginAvailability
        /// <summary>
        /// Decrypts the posted id, checks whether that id already exists, and returns "true" or
        /// "false" encrypted with the decrypted id as key.
        /// </summary>
        public JsonResult CheckLoginAvailabilityE(string ELoginId)
        {
            string LoginId = ClsCommon.DecryptMixedEncryption(ELoginId);
            string hash = ClsCommon.DecryptMixedEncryption(ELoginId);

            bool result = new ClsUserModel().FunPubIsUserAlreadyExists(LoginId, 0);
            return Json(new ClsSSLEncDec().OpenSSLEncrypt(Convert.ToString(result).ToLower(), hash));
        }
        #endregion CheckLoginAvailability

        #region SetRequestToAdmin
        public JsonResult SetRequestToAdmin(string loginId)
        {
            string hashKey = ClsCommon.DecryptMixedEncryption(loginId);
            // The request address is the text before the first "::" in the raw input, e.g. "a::b"
            // gives "a"; input without "::" is used whole, and an empty input leaves no entry, so
            // [0] throws.
            string reqEmailId = loginId.Split(new[] { "::" }, StringSplitOptions.RemoveEmptyEntries)[0];

            bool result = new ClsReqForPassword().SetRequest(reqEmailId, hashKey);
            // The request result is returned as "true" or "false", encrypted with the decrypted
            // value as key.
            return Json(new ClsSSLEncDec().OpenSSLEncrypt(result.ToString().ToLower(), hashKey));

        }
        #endregion SetRequestToAdmin

        #region ReqForPassword
        /// <summary>
        /// Admin page listing open password requests; needs a signed-in session and both new and
        /// edit rights, and is closed when SAML or Aura sign-in is on.
        /// </summary>
        public ActionResult ReqForPassword()
        {
            try
            {

                if (HttpContext.Session.GetString("LoginId") == null)
                {
                    return RedirectToAction("Index", "Login");
                }
                if (Convert.ToBoolean((CommonClass.Config.Get("IsSAMLAuthentication"))) || Convert.ToBoolean((CommonClass.Config.Get("IsAuraAuthentication"))))
                {
                    return RedirectToAction("Index", "Home");
                }
                ClsRoleAccess objClsRoleAccess = new ClsRoleAccess().FunPubIsAccessible(HttpContext.Session.GetString("LoginId"), this.ControllerContext.RouteData.Values["Controller"].ToString());
                if (!objClsRoleAccess.PropPubIntHasNew || !objClsRoleAccess.PropPubIntHasEdit)
                {
                    logger.Error("NoAccess to ReqForPassword page.");
                    return RedirectToAction("Index", "NoAccess");
                }
                ClsReqForPasswordLst objClsReqForPasswordLst = new ClsReqForPasswordLst();
                objClsReqForPasswordLst.PropPubEnOptions = new ClsOptionsModel().FunPubGetMenus(HttpContext.Session.GetString("LoginId"));
                // Only requests with PropPubBoolIsReq true are listed.
                objClsReqForPasswordLst.PropPubEnReqForPassword = new ClsReqForPassword().SelectAllReq().Where(dr => dr.PropPubBoolIsReq == true);
                return View(objClsReqForPasswordLst);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "ReqForPassword(): Error While request for Password");
                return RedirectToAction("Index", "Error");
            }
        }
        #endregion ReqForPassword

        #region ResetPassword
        /// <summary>
        /// Admin reset over JSON. Replies are pairs of [success, message]; on success the message
        /// is the new password encrypted with the RSA-decrypted login id as key.
        /// </summary>
        public JsonResult password(string LoginId)
        {
            try
            {
                if (HttpContext.Session.GetString("LoginId") == null)
                {
                    this.RedirectToAction("Index", "Login");
                    return Json(new List<object> { false, "Invalid session, login again" });
                }
                if (Convert.ToBoolean((CommonClass.Config.Get("IsSAMLAuthentication"))) || Convert.ToBoolean((CommonClass.Config.Get("IsAuraAuthentication"))))
                {
                    this.RedirectToAction("Index", "Home");
                    return Json(new List<object> { false, "Invalid operation." });
                }
                if (string.IsNullOrEmpty(LoginId))
                {
                    logger.Error("Error in ResetPassword(): Input loginId is empty");
                    return Json(new List<object> { false, "Invalid input." });
                }
                ClsRoleAccess objClsRoleAccess = new ClsRoleAccess().FunPubIsAccessible(HttpContext.Session.GetString("LoginId"), this.ControllerContext.RouteData.Values["Controller"].ToString());
                if (!objClsRoleAccess.PropPubIntHasNew || !objClsRoleAccess.PropPubIntHasEdit)
                {
                    logger.Error("NoAccess to ResetPassword.");
                    this.RedirectToAction("Index", "NoAccess");
                    return Json(new List<object> { false, "No access right." });
                }
                // The login id arrives RSA-encrypted; the decrypted id serves both as the request
                // filter and as the encryption key.
                string strLoginId = ClsCommon.DecryptRsaEncrytion(LoginId);
                string hash = ClsCommon.DecryptRsaEncrytion(LoginId);

                ClsReqForPasswordLst objClsReqForPasswordLst = new ClsReqForPasswordLst();
                objClsReqForPasswordLst.PropPubEnOptions = new ClsOptionsModel().FunPubGetMenus(HttpContext.Session.GetString("LoginId"));
                objClsReqForPasswordLst.PropPubEnReqForPassword = new ClsReqForPassword().SelectAllReq().Where(dr => strLoginId.Equals(dr.PropPubStrLoginId));
                string random = string.Empty;
                string encRandom = string.Empty;
                // Each matching request gets its own new 8-character password, saved for that
                // request's login id, and the request is then marked as handled. Only the last
                // generated value is returned; with no matching request the reply is [true, ""].
                foreach (ClsReqForPassword objClsReqForPassword in objClsReqForPasswordLst.PropPubEnReqForPassword)
                {
                    ClsUserModel objClsUserModel = new ClsUserModel();
                    random = CreateRandomPassword(8);
                    encRandom = new ClsSSLEncDec().OpenSSLEncrypt(random, hash);
                    objClsUserModel.PropPubStrPassword = random;
                    objClsUserModel.FunPubBoolUpdatePassword(objClsReqForPassword.PropPubStrLoginId);
                    objClsReqForPassword.SelectForRequpdated();
                }
                return Json(new List<object> { true, encRandom });

            }
            catch (Exception ex)
            {
                logger.Error(ex, "ResetPassword(): Error While rest Password.");
                // On an exception the reply is a bare false rather than the two-item pair.
                return Json(false);
            }
        }

        #endregion ResetPassword
        /// <summary>
        /// Builds a password of the given length: all but the last character come from letters and
        /// symbols, and the last is always a digit; for length 8 that is 7 such characters plus 1
        /// digit. length must be at least 1, or the last index is -1.
        /// </summary>
        private static string CreateRandomPassword(int length)
        {
            string RandomChars = "ABCDEFGHJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz!@#$%^&*?_-";
            string numbers = "0123456789";
            char[] chars = new char[length];

            for (int i = 0; i < length - 1; i++)
            {
                // GetInt32 takes an exclusive upper bound and a cryptographic source, so every
                // index from 0 to Length-1 can be drawn.
                chars[i] = RandomChars[RandomNumberGenerator.GetInt32(0, RandomChars.Length)];
            }
            chars[(length - 1)] = numbers[RandomNumberGenerator.GetInt32(0, numbers.Length)];
            return new string(chars);
        }

        /// <summary>
        /// Joins LoginId, current ticks, User-Agent and a new GUID with "^" and stores the Base64
        /// of its ASCII bytes under encryptedSession.
        /// </summary>
        private void sessionEncryption()
        {
            logger.Information("Inside sessionEncryption()");
            // Retrieve the user agent information from the headers
            var userAgent1 = HttpContext.Request.Headers["User-Agent"];

            // Get the IP address of the client making the request
            var ipAddress = HttpContext.Connection.RemoteIpAddress.ToString();

            // Create a string containing the session variables
            string stringToEncrypt = $"{HttpContext.Session.GetString("LoginId")}^{DateTime.Now.Ticks}^{userAgent1}^{Guid.NewGuid()}";

            // ASCII encoding replaces any non-ASCII character, such as one in the User-Agent, with
            // '?'.
            byte[] inputBytes = Encoding.ASCII.GetBytes(stringToEncrypt);
            string encryptedString = Convert.ToBase64String(inputBytes);

            // Store the encrypted string in a session variable
            HttpContext.Session.SetString("encryptedSession", encryptedString);
        }

        /// <summary>
        /// Empties the session and deletes the default session cookie so the browser gets a fresh
        /// session id; the returned EmptyResult carries no content.
        /// </summary>
        public IActionResult RegenerateSessionID(HttpContext context)
        {
            context.Session.Clear();
            context.Response.Cookies.Delete(".AspNetCore.Session");

            return new EmptyResult();
        }
    }
}
