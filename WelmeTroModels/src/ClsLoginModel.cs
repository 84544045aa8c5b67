/*
 * Holds login form fields and checks them against Row elements in an XML file whose path is built
 * from the RepositoryPath and XmlDataBasePath settings. FunPubBoolUserAuthentication matches
 * LoginId, the encrypted password and Status, and keeps a per-row FailedLoginCount up to date; the
 * other methods read or reset those attributes. Each call loads the document through
 * ParallalOperations and saves it back when rows change, so the file is the only shared state.
 */
using CommonClass;
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Linq;

namespace WelmeTro.Models
{
    public class ClsLoginModel
    {
        public IEnumerable<SelectListItem> lstRelatedParty { get; set; }

        public string EntityCode { get; set; }

        public string RoleId { get; set; }

        [DisplayName("User Name")]
        [Required]
        public string LoginId { get; set; }

        public string ELoginId { get; set; }


        [Required]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        public string EPassword { get; set; }
        private readonly Serilog.ILogger logger = Serilog.Log.ForContext<ClsLoginModel>();

        private readonly string userConfigFileName = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_User.xml";

        /// <summary>
        /// Returns true when at least one Row has this LoginId, a stored Password equal to the
        /// encrypted form of Password, and a true Status. On failure, the counter of every row with
        /// this LoginId rises by one and LastFailedLoginDT is stamped; on success, a counter of 1
        /// to 4 is reset to 0. For example, a count of 3 with a wrong password becomes 4. A count
        /// of 5 or more is left unchanged, yet a correct password still returns true.
        /// </summary>
        public bool FunPubBoolUserAuthentication()
        {
            try
            {
                int intFailedLoginCount = 0;
                bool isValidUser = false;
                XDocument loginDoc = ParallalOperations.GetXDocument(userConfigFileName);
                int intvalidCredentialCount = loginDoc.Descendants("Row").Where(xml2 => xml2.Attribute("LoginId").Value == this.LoginId &&
                                                         xml2.Attribute("Password").Value == EncryptDecrypt.Encrypt(this.Password, "<ENCRYPTION_KEY>")
                                              && bool.Parse(xml2.Attribute("Status").Value)).Count();

                IEnumerable<XElement> elements = loginDoc.Descendants("Row").Where(el => (string)el.Attribute("LoginId") == this.LoginId);

                foreach (XElement el in elements)
                {
                    // With several rows for one LoginId, the last row's count wins; a missing
                    // attribute counts as 0.
                    intFailedLoginCount = Convert.ToInt32(el.Attribute("FailedLoginCount") != null ? el.Attribute("FailedLoginCount").Value : "0");
                }
                if (intvalidCredentialCount == 0)
                {
                    intFailedLoginCount++;
                    foreach (XElement el in elements)
                    {
                        el.SetAttributeValue("FailedLoginCount", intFailedLoginCount.ToString());
                        el.SetAttributeValue("LastFailedLoginDT", System.DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt"));
                        // isValidUser here only records that rows changed, so the file gets saved
                        // below. When no row has this LoginId, nothing is written.
                        isValidUser = true;
                    }
                }
                if (intvalidCredentialCount > 0 && intFailedLoginCount != 0)
                {
                    if (intFailedLoginCount < 5)
                    {
                        foreach (XElement el in elements)
                        {
                            el.Attribute("FailedLoginCount").Value = "0";
                            isValidUser = true;
                        }
                    }
                }
                if (isValidUser)
                {
                    ParallalOperations.SaveXDocument(loginDoc, userConfigFileName);
                }
                if (intvalidCredentialCount > 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in FunPubBoolUserAuthentication().");
            }
            return false;
        }

        /// <summary>
        /// Returns the FailedLoginCount of the last row with this LoginId, or 0 when there is no
        /// such row or attribute. Errors are logged and rethrown.
        /// </summary>
        public Int32 getFailCount(string LoginId)
        {
            try
            {
                Int32 intFailedLoginCount = 0;
                XDocument loginDoc = ParallalOperations.GetXDocument(userConfigFileName);
                IEnumerable<XElement> elements = loginDoc.Descendants("Row").Where(el => (string)el.Attribute("LoginId") == LoginId);

                foreach (XElement el in elements)
                {
                    intFailedLoginCount = Convert.ToInt32(el.Attribute("FailedLoginCount") != null ? el.Attribute("FailedLoginCount").Value : "0");
                }
                return intFailedLoginCount;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in getFailCount().");
                throw ex;
            }
        }

        /// <summary>
        /// Sets FailedLoginCount to 0 on rows matched by the UserId attribute, not LoginId, and
        /// saves the file even when no row matched.
        /// </summary>
        public void resetFailCounter(string UserId)
        {
            try
            {
                XDocument loginDoc = ParallalOperations.GetXDocument(userConfigFileName);
                IEnumerable<XElement> elements = loginDoc.Descendants("Row").Where(el => (string)el.Attribute("UserId") == UserId);
                foreach (XElement el in elements)
                {
                    el.SetAttributeValue("FailedLoginCount", "0");
                }
                ParallalOperations.SaveXDocument(loginDoc, userConfigFileName);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in resetFailCounter().");
                throw ex;
            }
        }

        /// <summary>
        /// Returns true only when the last row with this LoginId has Status exactly "true". The
        /// comparison is case-sensitive, so True gives false, and no matching row also gives false.
        /// </summary>
        public bool getAccountStatus(string LoginId)
        {
            try
            {
                string flag = "false";
                XDocument loginDoc = ParallalOperations.GetXDocument(userConfigFileName);
                IEnumerable<XElement> elements = (from el in loginDoc.Descendants("Row")
                                                  where (string)el.Attribute("LoginId") == LoginId
                                                  select el);

                foreach (XElement el in elements)
                {
                    flag = el.Attribute("Status").Value;
                }
                if (flag == "true")
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in getAccountStatus().");
                throw ex;
            }
        }
    }
}
