/*
 * Looks up a return's stored validation argument string by return id in XML_ValidationParam.xml
 * under the repository's XML data path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Web;
using CommonClass;

namespace WelmeTro.Models
{
    public class ClsValidationParam
    {
        public string Id { get; set; }
        public string ValidatonParam { get; set; }
        /// <summary>
        /// Loads the file on every call and returns the first Return element whose Id matches, or
        /// null when none does. A Return without an Id, or a match without ValidatonParam, makes
        /// .Value throw NullReferenceException.
        /// </summary>
        public ClsValidationParam FunPubSelectValidationParam(string ReturnId)
        {
            IEnumerable<XElement> returndetails = from xml2 in XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_ValidationParam.xml").Descendants("Return")
                                                  where xml2.Attribute("Id").Value == ReturnId
                                                  select xml2;
            if (!returndetails.Any())
            {
                return null;
            }
            return (from Aud in returndetails
                    select new ClsValidationParam
                    {
                        Id = Aud.Attribute("Id").Value,
                        ValidatonParam = Aud.Attribute("ValidatonParam").Value
                    }).First();
        }
    }
}
