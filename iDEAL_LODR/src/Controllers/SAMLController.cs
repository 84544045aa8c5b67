// Stand-in for the SAML sign-in: no identity provider can be had here. The page takes the login
// id the provider would assert and signs it in through the same steps as the password sign-in
// after its credential check. With IsSAMLAuthentication off there is no provider: before either
// action runs, OnActionExecuting sends the browser to the sign-in page.
using System;
using DNTCaptcha.Core;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Options;
using WelmeTro.Models;

namespace iDEAL_LODR.Controllers
{
    public class SAMLController : LoginController
    {
        public SAMLController(IDNTCaptchaValidatorService validatorService, IOptions<DNTCaptchaOptions> options)
            : base(validatorService, options)
        {
        }

        public IActionResult SAML()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult SAML(string LoginId)
        {
            try
            {
                if (new ClsLoginModel().getAccountStatus(LoginId))
                {
                    return CompleteSignIn(LoginId);
                }
                ModelState.AddModelError("", "Please contact to Admin to Activate your Account");
                return View();
            }
            catch (Exception)
            {
                return RedirectToAction("Index", "Error");
            }
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            if (!IsSAMLAuthentication)
            {
                context.Result = RedirectToAction("Index", "Login");
            }
        }

        private static bool IsSAMLAuthentication =>
            bool.TryParse(CommonClass.Config.Get("IsSAMLAuthentication"), out bool isSAMLAuthentication) && isSAMLAuthentication;
    }
}
