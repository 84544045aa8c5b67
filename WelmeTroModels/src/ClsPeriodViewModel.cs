/*
 * Reads period rows from XML_Period.xml, under the configured repository and data path, either as
 * a full list of id and name pairs or as one name found through a return id. Both methods load the
 * file anew on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CommonClass;

namespace WelmeTro.Models
{
    public class ClsPeriodViewModel
    {
        public int PropPubIntPeriodId
        {
            get; set;
        }
        public string PropPubStrPeriodName
        {
            get; set;
        }

        public IEnumerable<ClsPeriodViewModel> FunPubCPVMSelect()
        {
            // Only Row elements directly under the root Document element are read, not deeper
            // ones.
            var XmlPeriods = from XmlPeriod in XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Period.xml").Element("Document").Elements("Row")
                             select XmlPeriod;
            var GetPeriodViewModel = new List<ClsPeriodViewModel>();
            foreach (var XmlPeriod1 in XmlPeriods)
            {
                ClsPeriodViewModel XmlPeriodVM = new();
                // Convert.ToInt32 throws FormatException when the Period_Id text is not a whole
                // number.
                XmlPeriodVM.PropPubIntPeriodId = Convert.ToInt32(XmlPeriod1.Attribute("Period_Id").Value);
                XmlPeriodVM.PropPubStrPeriodName = XmlPeriod1.Attribute("PeriodName").Value;
                GetPeriodViewModel.Add(XmlPeriodVM);
            }
            return GetPeriodViewModel;
        }
        public string FunPubStrSelectPeriod(string Id)
        {
            // FunPubStrSelectByReturnId is called again for every row the filter checks; First
            // throws InvalidOperationException when no Period_Id matches the value it returns.
            var XmlType = (from XmlPeriod in XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Period.xml").Element("Document").Elements("Row")
                          where XmlPeriod.Attribute("Period_Id").Value == new ClsReturn().FunPubStrSelectByReturnId(Id)
                          select XmlPeriod.Attribute("PeriodName").Value).First();

            return XmlType.ToString();
        }
    }
}
