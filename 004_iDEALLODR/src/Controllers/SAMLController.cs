// Stand-in for the SAML sign-in: no identity provider can be had here. The page takes the login
// id the provider would assert and signs it in through the same steps as the password sign-in
// after its credential check. With IsSAMLAuthentication off there is no provider: both actions
// send the browser to the sign-in page.
using System;
using DNTCaptcha.Core;
using Microsoft.AspNetCore.Mvc;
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
            if (!IsSAMLAuthentication)
            {
                return RedirectToAction("Index", "Login");
            }
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult SAML(string LoginId)
        {
            if (!IsSAMLAuthentication)
            {
                return RedirectToAction("Index", "Login");
            }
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

        private static bool IsSAMLAuthentication =>
            bool.TryParse(CommonClass.Config.Get("IsSAMLAuthentication"), out bool isSAMLAuthentication) && isSAMLAuthentication;
    }
}
