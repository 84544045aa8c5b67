/*
 * Keeps password reset requests in XML_ResetPassReq.xml as Row elements holding an encrypted
 * LoginId and an IsReq flag. SetRequest records or reopens a request, and SelectForReq and
 * SelectAllReq read the pending state. SelectForRequpdated clears the flag for the login id held
 * in PropPubStrLoginId. Stored ids are matched only after each row is decrypted with the fixed
 * key, so every lookup decrypts the whole file.
 */
using CommonClass;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace WelmeTro.Models
{
    public class ClsReqForPassword : ClsMasterModel
    {
        public string PropPubStrLoginId { get; set; }
        public bool PropPubBoolIsReq { get; set; }
        public string PropPubStrUserName { get; set; }

        /// <summary>
        /// Request for password reset
        /// </summary>
        /// <param name="LoginId">requested login id</param>
        /// <param name="passKey">passkey.</param>
        /// <returns type='bool'>bool</returns>
        public bool SetRequest(string LoginId,string passKey = "PASSKEY_PLACEHOLDER")
        {
            // The incoming LoginId is decrypted with passKey, then compared with each row
            // decrypted under the fixed key. A match gets IsReq set to true; otherwise a new Row
            // is appended with the id re-encrypted under the fixed key. Any failure, such as a
            // missing file or no Document root, returns false without saving.
            try
            {
                XDocument xDocument = System.Xml.Linq.XDocument.Load((Config.Get("RepositoryPath") + (Config.Get("XmlDataBasePath") + "XML_ResetPassReq.xml")));
                string decryptLoginId = new ClsSSLEncDec().OpenSSLDecrypt(LoginId,passKey);
                IEnumerable<XElement> xLstPassword = (from xdocUser in xDocument.Descendants("Row")
                                                      where new ClsSSLEncDec().OpenSSLDecrypt(xdocUser.Attribute("LoginId").Value,"PASSKEY_PLACEHOLDER") == decryptLoginId 
                                                      select xdocUser);
                if (xLstPassword.Count() > 0)
                {
                    xLstPassword.First().SetAttributeValue("IsReq",true);
                }
                else
                {
                    xDocument.Element("Document").Add(new XElement("Row", new XAttribute("LoginId", new ClsSSLEncDec().OpenSSLEncrypt(decryptLoginId,"PASSKEY_PLACEHOLDER")), new XAttribute("IsReq", true)));
                }
                xDocument.Save((Config.Get("RepositoryPath") + (Config.Get("XmlDataBasePath") + "XML_ResetPassReq.xml")));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True when at least one Row has IsReq true; a Row without IsReq throws, since nothing
        /// here catches it.
        /// </summary>
        public bool SelectForReq()
        {
            if ((from xUser in XDocument.Load((Config.Get("RepositoryPath") + (Config.Get("XmlDataBasePath") + "XML_ResetPassReq.xml"))).Descendants("Row") where Convert.ToBoolean(xUser.Attribute("IsReq").Value) == true select xUser).Count() > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

       
        /// <summary>
        /// Lazily yields every Row, pending or not, with its decrypted login id and the user name
        /// looked up for it.
        /// </summary>
        public IEnumerable<ClsReqForPassword> SelectAllReq()
        {
            return from Usr in XDocument.Load((Config.Get("RepositoryPath") + (Config.Get("XmlDataBasePath") + "XML_ResetPassReq.xml"))).Descendants("Row")
            select new ClsReqForPassword()
            {
                PropPubStrLoginId = new ClsSSLEncDec().OpenSSLDecrypt(Usr.Attribute("LoginId").Value,"PASSKEY_PLACEHOLDER"),
                PropPubBoolIsReq = Convert.ToBoolean(Usr.Attribute("IsReq").Value),
                PropPubStrUserName = new ClsUserModel().FunPubSelectUserNameByLoginId(new ClsSSLEncDec().OpenSSLDecrypt(Usr.Attribute("LoginId").Value,"PASSKEY_PLACEHOLDER"))
            };
        }

        /// <summary>
        /// PropPubStrLoginId must already hold the plain login id. Only Row children directly under
        /// Document are searched, and the first match gets IsReq set to false. With no match, First
        /// throws and the method returns false without saving.
        /// </summary>
        public bool SelectForRequpdated()
        {
            try
            {
                //Open the XDocument for Read/Write
                XDocument OpenXDBRD = XDocument.Load((Config.Get("RepositoryPath") + (Config.Get("XmlDataBasePath") + "XML_ResetPassReq.xml")));

                var lstReqApprove = from xUser in OpenXDBRD.Element("Document").Elements("Row")
                                    where new ClsSSLEncDec().OpenSSLDecrypt(xUser.Attribute("LoginId").Value,"PASSKEY_PLACEHOLDER") == PropPubStrLoginId
                                    select xUser;
                lstReqApprove.First().SetAttributeValue("IsReq", false);
                OpenXDBRD.Save(Config.Get("RepositoryPath") + (Config.Get("XmlDataBasePath") + "XML_ResetPassReq.xml"));

                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
