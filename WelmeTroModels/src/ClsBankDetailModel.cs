/*
 * Reads and overwrites the bank's code, type, CRR and name, held as attributes of the first Row
 * element in an XML file. FunPubSelectBankDetail loads the file and returns those values in a new
 * instance. FunPubUpdate loads the file again, writes this instance's values into that same first
 * row and saves the whole document, without the mutex used by the audit model.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using CommonClass;
using TaxonomyLoader;


namespace WelmeTro.Models
{
    public class ClsBankDetailModel : ClsMasterModel
    {
        [DisplayName("Bank Code")]
        public string PropPubStrBankCode { get; set; }

        [DisplayName("Bank Type")]
        public IEnumerable<SelectListItem> PropPubIEBankType { get; set; }
        public string PropPubStrBankType { get; set; }

        [DisplayName("Bank CRR")]
        public string PropPubStrCRR { get; set; }


        [DisplayName("Bank Name")]
        public string PropPubStrBankName { get; set; }

        public string PropPubStatusMessage { get; set; }

        /// <summary>
        /// First() throws InvalidOperationException when the file has no Row, and any missing
        /// attribute throws NullReferenceException.
        /// </summary>
        public ClsBankDetailModel FunPubSelectBankDetail()
        {
            return (from dr in XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath").ToString() + "XML_BankDetail.xml").Descendants("Row")
                    select new ClsBankDetailModel
                    {
                        PropPubStrBankCode = dr.Attribute("BankCode").Value,
                        PropPubStrBankType = dr.Attribute("BankType").Value,

                        PropPubStrCRR = dr.Attribute("CRR").Value,
                        PropPubStrBankName = dr.Attribute("BankName").Value
                    }).First();
        }

        public void FunPubUpdate()
        {
            XDocument objxdoc = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath").ToString() + "XML_BankDetail.xml");
            XElement doc = objxdoc.Descendants("Row").First();

            // Null properties are stored as empty strings. All four attributes must already exist
            // on the row, since only their values are replaced and none are added.
            doc.Attribute("BankCode").Value = PropPubStrBankCode ?? string.Empty;
            doc.Attribute("BankType").Value = PropPubStrBankType ?? string.Empty;
            doc.Attribute("CRR").Value = PropPubStrCRR ?? string.Empty;
            doc.Attribute("BankName").Value = PropPubStrBankName ?? string.Empty;

            objxdoc.Save(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath").ToString() + "XML_BankDetail.xml");
        }
    }
}
