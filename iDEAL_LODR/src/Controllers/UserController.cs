/*
 * Lets the signed-in login set a new password and choose a security question before going on. The
 * GET action fills the model with the session login id and the question list. The POST action runs
 * its checks in order: the confirmation must match, FunPubIsPasswordAlreadyExists must not report
 * the password as reused, and FunPubBoolChangePassword must succeed. On success it sends the user
 * back to sign in; any other outcome shows the form again.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Serilog;
using WelmeTro.Models;

namespace iDEAL_LODR.Controllers
{
    /// <summary>
    /// CustomAuthorizationFilter is resolved from the container on each request, which works
    /// because Program.cs registers it as scoped.
    /// </summary>
    [ServiceFilter(typeof(CustomAuthorizationFilter))]
    public class UserController : Controller
    {
        private readonly Serilog.ILogger logger = Log.ForContext<UserController>();

        /// <summary>
        /// A user whose password was issued by the administrator sets a new one and a security
        /// question before going on.
        /// </summary>
        public ActionResult ChangePasswordNewUser()
        {
            ClsChangePasswordModel ObjLocChngPwdCol = new ClsChangePasswordModel();
            ObjLocChngPwdCol.loginId = HttpContext.Session.GetString("LoginId");
            ObjLocChngPwdCol.PropPubEnClsQuestionModel = new ClsQuestionModel().GetQuesttion().Select(dr => new SelectListItem { Value = dr.PropPubIntQuestionId.ToString(), Text = dr.PropPubStrQuestion });
            return View(ObjLocChngPwdCol);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ChangePasswordNewUser(ClsChangePasswordModel ObjLocChngPwdCol)
        {
            try
            {
                // The login id always comes from the session, so a login id posted with the form
                // is ignored.
                ObjLocChngPwdCol.loginId = HttpContext.Session.GetString("LoginId");
                if (ObjLocChngPwdCol.NewPassword != ObjLocChngPwdCol.ConfirmPassword)
                {
                    ModelState.AddModelError("NewPassword", "New Password and Confirm Password doesn't match.");
                }
                else if (ObjLocChngPwdCol.FunPubIsPasswordAlreadyExists())
                {
                    ModelState.AddModelError("NewPassword", "New Password can't match with last 5 passwords!");
                }
                else if (ObjLocChngPwdCol.FunPubBoolChangePassword())
                {
                    TempData["Message"] = "Password updated successfully,login again.";
                    return RedirectToAction("Index", "Login");
                }
                else
                {
                    // A false result from FunPubBoolChangePassword is reported as a wrong old
                    // password.
                    ModelState.AddModelError("Password", "Old Password is not correct.");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in ChangePasswordNewUser() method.");
                return RedirectToAction("Index", "Error");
            }
            // The question list is not posted back, so it is rebuilt before the form is shown
            // again.
            ObjLocChngPwdCol.PropPubEnClsQuestionModel = new ClsQuestionModel().GetQuesttion().Select(dr => new SelectListItem { Value = dr.PropPubIntQuestionId.ToString(), Text = dr.PropPubStrQuestion });
            return View(ObjLocChngPwdCol);
        }
    }
}
