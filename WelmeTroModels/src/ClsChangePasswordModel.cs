/*
 * Reads and rewrites one user's row in an XML user store to change passwords. Both change methods
 * follow the same path: load the document, find the row by LoginId, store the encrypted new
 * password in Password, move the previous password into a four-slot history (SecondPassword to
 * FifthPassword), stamp PasswordUpdateDate, and save the whole document. FunPubBoolChangePassword
 * also requires the old password to match, and it stores the security question and answer.
 * FunPubIsPasswordAlreadyExists compares the new password with the current value and the history
 * values without saving anything. The two change methods log any failure and return false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Xml.Linq;
using CommonClass;
using System.Data.Common;
using static ClsLogging;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace WelmeTro.Models
{
    public class ClsChangePasswordModel : ClsMasterModel
    {
        /// <summary>
        /// The three parts are joined with no separator, so the configured RepositoryPath and
        /// XmlDataBasePath values must supply any path separators themselves.
        /// </summary>
        private readonly string userConfigFileName = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_User.xml";
        private readonly Serilog.ILogger logger = Serilog.Log.ForContext<ClsChangePasswordModel>();
        #region Properties

        [DisplayName("Login Id")]
        public string loginId { get; set; }

        [DisplayName("Old Password")]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        [DisplayName("New Password")]
        [DataType(DataType.Password)]
        public string NewPassword { get; set; }

        [DisplayName("Confirm New Password")]
        [DataType(DataType.Password)]
        public string ConfirmPassword { get; set; }

        [Required(ErrorMessage = "* Required")]
        public int PropPubIntQuestionId { get; set; }

        [DisplayName("Question")]
        public IEnumerable<SelectListItem> PropPubEnClsQuestionModel { get; set; }

        [DisplayName("Answer")]
        public string PropPubStrAnswer { get; set; }
        #endregion
        #region Variables
        public string ENewPassword { get; set; }
        public string EPassword { get; set; }
        public string EConfirmPassword { get; set; }
        #endregion
        /// <summary>
        /// To change the password
        /// </summary>
        /// <returns>Status of password change</returns>
        public bool FunPubBoolChangePassword()
        {
            // Every exception here ends in the catch block and makes the method return false. That
            // includes having no matching row.
            try
            {
                XDocument xdocUser = ParallalOperations.GetXDocument(userConfigFileName);
                // The row must match the LoginId and also the encrypted, trimmed old password. A
                // wrong old password leaves no match, so First throws and the method reports
                // false.
                XElement xUserInfo = xdocUser.Element("Document").Elements("Row").Where(xUser =>
                xUser.Attribute("LoginId").Value == loginId &&
                xUser.Attribute("Password").Value == EncryptDecrypt.Encrypt(Password.Trim(), "<ENCRYPTION_KEY>")).First();

                // The new password is trimmed before it is encrypted, so leading and trailing
                // spaces are dropped. FunPubIsPasswordAlreadyExists trims the same way, which
                // keeps its comparisons consistent with what is stored here.
                xUserInfo.SetAttributeValue("Password", EncryptDecrypt.Encrypt(NewPassword.Trim(), "<ENCRYPTION_KEY>"));

                // Any missing history attribute is added empty, so its local copy stays an empty
                // string and every slot exists before the shift below.
                string secondPassword = string.Empty;
                string thirdPassword = string.Empty;
                string fourthPassword = string.Empty;
                string fivthPassword = string.Empty;
                //check for null
                if (xUserInfo.Attribute("SecondPassword") != null)
                {
                    secondPassword = xUserInfo.Attribute("SecondPassword").Value;
                }
                else
                {
                    xUserInfo.Add(new XAttribute("SecondPassword", string.Empty));
                }

                if (xUserInfo.Attribute("ThirdPassword") != null)
                {
                    thirdPassword = xUserInfo.Attribute("ThirdPassword").Value;
                }
                else
                {
                    xUserInfo.Add(new XAttribute("ThirdPassword", string.Empty));
                }

                if (xUserInfo.Attribute("FourthPassword") != null)
                {
                    fourthPassword = xUserInfo.Attribute("FourthPassword").Value;
                }
                else
                {
                    xUserInfo.Add(new XAttribute("FourthPassword", string.Empty));
                }

                if (xUserInfo.Attribute("FifthPassword") != null)
                {
                    fivthPassword = xUserInfo.Attribute("FifthPassword").Value;
                }
                else
                {
                    xUserInfo.Add(new XAttribute("FifthPassword", string.Empty));
                }
                //ignore maintaining password list for test password
                if (Password.Trim() != "test123")
                {
                    // Each slot moves down by one, unless the trimmed old password is the literal
                    // checked above. Example: with old password A and history B, C, D, X, changing
                    // to N leaves Password N and history A, B, C, D. X is dropped.
                    xUserInfo.SetAttributeValue("SecondPassword", EncryptDecrypt.Encrypt(Password.Trim(), "<ENCRYPTION_KEY>"));
                    xUserInfo.SetAttributeValue("ThirdPassword", secondPassword);
                    xUserInfo.SetAttributeValue("FourthPassword", thirdPassword);
                    xUserInfo.SetAttributeValue("FifthPassword", fourthPassword);
                }
                // Both branches write the current local time as day-month-year text with a 24-hour
                // clock.
                if (xUserInfo.Attribute("PasswordUpdateDate") != null)
                {
                    xUserInfo.SetAttributeValue("PasswordUpdateDate", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss"));
                }
                else
                {
                    xUserInfo.Add(new XAttribute("PasswordUpdateDate", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                }

                // The question id and answer are written as supplied; the answer does not pass
                // through Encrypt.
                xUserInfo.SetAttributeValue("QuestionId", PropPubIntQuestionId);
                xUserInfo.SetAttributeValue("Answer", PropPubStrAnswer);

                // The method returns whatever SaveXDocument reports, and the whole document is
                // written back.
                return ParallalOperations.SaveXDocument(xdocUser, userConfigFileName);
            }
            catch (Exception ex)
            {
               
                logger.Error(ex, "Error while changing password.");
                return false;
            }
        }

        /// <summary>
        /// To update password
        /// </summary>
        /// <returns>Status of password update</returns>
        public bool FunPubBoolUpdatePassword()
        {
            try
            {
                XDocument xdocUser = ParallalOperations.GetXDocument(userConfigFileName);
                // This method matches the row by LoginId only and does not check the old password.
                // If no row matches, First throws and the method returns false.
                XElement userInfo = xdocUser.Element("Document").Elements("Row").Where(xUser =>
                xUser.Attribute("LoginId").Value == loginId).First();
                // When no old password is supplied, the value already stored in the file is used
                // instead, so the history shift records the stored Password attribute.
                if (Password == null)
                {
                    Password = userInfo.Attribute("Password").Value;
                }
                userInfo.SetAttributeValue("Password", EncryptDecrypt.Encrypt(NewPassword.Trim(), "<ENCRYPTION_KEY>"));

                string secondPassword = string.Empty;
                string thirdPassword = string.Empty;
                string fourthPassword = string.Empty;
                string fivthPassword = string.Empty;
                //check for null
                if (userInfo.Attribute("SecondPassword") != null)
                {
                    secondPassword = userInfo.Attribute("SecondPassword").Value;
                }
                else
                {
                    // As in FunPubBoolChangePassword, a missing history attribute is created empty
                    // so that the shift below has a slot to write into.
                    userInfo.Add(new XAttribute("SecondPassword", string.Empty));
                }

                if (userInfo.Attribute("ThirdPassword") != null)
                {
                    thirdPassword = userInfo.Attribute("ThirdPassword").Value;
                }
                else
                {
                    userInfo.Add(new XAttribute("ThirdPassword", string.Empty));
                }

                if (userInfo.Attribute("FourthPassword") != null)
                {
                    fourthPassword = userInfo.Attribute("FourthPassword").Value;
                }
                else
                {
                    userInfo.Add(new XAttribute("FourthPassword", string.Empty));
                }

                if (userInfo.Attribute("FifthPassword") != null)
                {
                    fivthPassword = userInfo.Attribute("FifthPassword").Value;
                }
                else
                {
                    userInfo.Add(new XAttribute("FifthPassword", string.Empty));
                }
                if (EncryptDecrypt.Encrypt(Password.Trim(), "<ENCRYPTION_KEY>") != "test123")
                {
                    // The current password moves into SecondPassword and each older value moves
                    // down one slot; the FifthPassword value is discarded.
                    userInfo.SetAttributeValue("SecondPassword", Password);
                    userInfo.SetAttributeValue("ThirdPassword", secondPassword);
                    userInfo.SetAttributeValue("FourthPassword", thirdPassword);
                    userInfo.SetAttributeValue("FifthPassword", fourthPassword);
                }
                if (userInfo.Attribute("PasswordUpdateDate") != null)
                {
                    userInfo.SetAttributeValue("PasswordUpdateDate", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss"));
                }
                else
                {
                    userInfo.Add(new XAttribute("PasswordUpdateDate", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
                }

                // Only the password, its history and the timestamp change here; the question and
                // answer are left as they are.
                return ParallalOperations.SaveXDocument(xdocUser, userConfigFileName);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error while updating password.");
                return false;
            }
        }

        /// <summary>
        /// To check if there is any existence of password
        /// </summary>
        /// <returns>Status of password check</returns>
        public bool FunPubIsPasswordAlreadyExists()
        {
            // Root.Elements() takes every child of the root, not only Row elements. The query is
            // lazy and is enumerated again by Count and by First.
            IEnumerable<XElement> xelementUser = ParallalOperations.GetXDocument(userConfigFileName).Root.Elements();

            // This existence check keeps First from throwing; an unknown LoginId goes straight to
            // the false result. This method has no try block, so a row without a LoginId attribute
            // makes the exception reach the caller.
            if (xelementUser.Where(d => d.Attribute("LoginId").Value == loginId).Count() > 0)
            {
                XElement xRowUser = xelementUser.Where(d => d.Attribute("LoginId").Value == loginId).First();
                string secondPassword = string.Empty;
                string thirdPassword = string.Empty;
                string fourthPassword = string.Empty;
                string fivthPassword = string.Empty;

                //check for null
                if (xRowUser.Attribute("SecondPassword") != null)
                {
                    secondPassword = xRowUser.Attribute("SecondPassword").Value;
                }
                else
                {
                    // The empty attributes exist only in memory, because this method never saves
                    // the document.
                    xRowUser.Add(new XAttribute("SecondPassword", string.Empty));
                }

                if (xRowUser.Attribute("ThirdPassword") != null)
                {
                    thirdPassword = xRowUser.Attribute("ThirdPassword").Value;
                }
                else
                {
                    xRowUser.Add(new XAttribute("ThirdPassword", string.Empty));
                }

                if (xRowUser.Attribute("FourthPassword") != null)
                {
                    fourthPassword = xRowUser.Attribute("FourthPassword").Value;
                }
                else
                {
                    xRowUser.Add(new XAttribute("FourthPassword", string.Empty));
                }

                if (xRowUser.Attribute("FifthPassword") != null)
                {
                    fivthPassword = xRowUser.Attribute("FifthPassword").Value;
                }
                else
                {
                    xRowUser.Add(new XAttribute("FifthPassword", string.Empty));
                }

                // The comparison is made on encrypted text, so a match needs Encrypt to produce
                // the same output for the same trimmed input. A history slot that is missing or
                // empty compares as an empty string.
                if (xRowUser.Attribute("Password").Value == EncryptDecrypt.Encrypt(NewPassword.Trim(), "<ENCRYPTION_KEY>") ||
                 secondPassword == EncryptDecrypt.Encrypt(NewPassword.Trim(), "<ENCRYPTION_KEY>") ||
                 thirdPassword == EncryptDecrypt.Encrypt(NewPassword.Trim(), "<ENCRYPTION_KEY>") ||
                  fourthPassword == EncryptDecrypt.Encrypt(NewPassword.Trim(), "<ENCRYPTION_KEY>") ||
                  fivthPassword == EncryptDecrypt.Encrypt(NewPassword.Trim(), "<ENCRYPTION_KEY>")
                 )
                {
                    // True means the new password equals the current password or one of the four
                    // history entries.
                    return true;
                }

            }
            return false;
        }
    }
}
