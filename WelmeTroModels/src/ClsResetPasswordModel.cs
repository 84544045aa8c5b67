/*
 * Carries a user name, email address and redirect URL as plain settable properties.
 */
namespace WelmeTro.Models
{
    public class ClsResetPasswordModel
    {
        public string UserName { get; set; }
        public string EmailID { get; set; }
        public string RedirectURL { get; set; }
    }
}
