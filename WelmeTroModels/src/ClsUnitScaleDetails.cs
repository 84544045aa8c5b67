/*
 * ClsUnitScaleDetails holds one unit entry, and the collection fills a list of them from
 * UnitsDetail.xml in the configured repository folder.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using CommonClass;
using System;
using System.Data;

namespace WelmeTro.Models
{
    public class ClsUnitScaleDetails
    {
        public string PropPubUnitsId { get; set; }
        public string PropPubUnitType { get; set; }
        public string PropPubUnitDetail { get; set; }
        public string PropPubMultiplier { get; set; }
        public string PropPubPeriodType { get; set; }
        public string PropPubNumerator { get; set; }
        public string PropPubDenominator { get; set; }

    }

    public class ClsUnitScaleDetailsCollection
    {

        private List<ClsUnitScaleDetails> _LstUnitScaleDetails = new List<ClsUnitScaleDetails>();

        public List<ClsUnitScaleDetails> PropPubLstUnitScaleDetails
        {
            set { _LstUnitScaleDetails = value; }
            get { return _LstUnitScaleDetails; }
        }

        /// <summary>
        /// Each UnitID under the UnitDetails root needs an Id attribute, a Type element and a
        /// UnitDetail element. A UnitDetail with child elements is read as Numerator and
        /// Denominator with an empty detail; plain text goes to the detail, leaving both empty.
        /// Multiplier and period type are not set here. The loaded list replaces the property's
        /// list, and a new array of it is returned.
        /// </summary>
        public ClsUnitScaleDetails[] FunPubFillUnitDetails() 
        {
            XDocument XDocUnitDetail = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "UnitsDetail.xml");
            _LstUnitScaleDetails = XDocUnitDetail.Elements("UnitDetails").Elements("UnitID").Select(dr => new ClsUnitScaleDetails
            {
                PropPubUnitsId = dr.Attribute("Id").Value,
                PropPubUnitType = dr.Element("Type").Value,
                PropPubUnitDetail = dr.Element("UnitDetail").HasElements ? "" : dr.Element("UnitDetail").Value,
                PropPubNumerator = dr.Element("UnitDetail").HasElements ? dr.Element("UnitDetail").Element("Numerator").Value : "",
                PropPubDenominator = dr.Element("UnitDetail").HasElements ? dr.Element("UnitDetail").Element("Denominator").Value : ""
            }).ToList();
            return _LstUnitScaleDetails.ToArray();
        }

    }
}
