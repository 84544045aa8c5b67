using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace WelmeTro.Models
{
    /// <summary>
    /// One Row of a return's Mapping_&lt;PreLnkBaseId&gt;.xml: the cell of a layout, the staging code
    /// mapped to it and the element, dimension, unit and period properties of its fact.
    /// </summary>
    public class ClsMappingEle
    {
        #region Public Properties

        public int PropPubIntReturnId { get; set; }

        public string PropPubStrRoleURI { get; set; }

        public string PropPubStrCell { get; set; }

        public string PropPubStrCode { get; set; }

        public string PropPubStrFNCode { get; set; }

        public string PropPubPriEle { get; set; }

        public string PropPubStrDimDoms { get; set; }

        public string PropPubStrDim { get; set; }

        public string PropPubStrUnitId { get; set; }

        public string PropPubStrClmnUnitId { get; set; }

        public string PropPubIntMultiplier { get; set; }

        public string PropPubChrFS { get; set; }

        public int PropPubIntFY { get; set; }

        public int PropPubIntFM { get; set; }

        public int PropPubIntFD { get; set; }

        public int PropPubIntFT { get; set; }

        public string PropPubChrTS { get; set; }

        public int PropPubIntTY { get; set; }

        public int PropPubIntTM { get; set; }

        public int PropPubIntTD { get; set; }

        public int PropPubIntTT { get; set; }

        public bool PropPubIsByDefaultProp { get; set; }

        public string PropPubStrPeriodType { get; set; }

        public string PropPubStrDataType { get; set; }

        public string PropPubStrFormula { get; set; }

        public bool PropPubIsCustom { get; set; }

        /// <summary>
        /// dimension order; no attribute of the mapping file supplies it
        /// </summary>
        public int PropPubIntOrder { get; set; }

        /// <summary>
        /// the DimDom Ids of the DimDom attribute (comma separated)
        /// </summary>
        public IEnumerable<string> PropPubLstDimDoms { get; set; } = new List<string>();

        #endregion Public Properties

        #region Public Functions

        /// <summary>
        /// Reads every Row of the mapping file of the pre linkbase with the given role URI;
        /// no mapping file gives an empty list.
        /// </summary>
        /// <param name="ParamIntReturnId">return id</param>
        /// <param name="ParamStrRoleURI">role uri of the pre linkbase</param>
        public IEnumerable<ClsMappingEle> FunPubSelectByPreLnkId(int ParamIntReturnId, string ParamStrRoleURI)
        {
            string StrDataRepoPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath");
            var PreLnkBaseEle = XDocument.Load(StrDataRepoPath + ParamIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml").Root.Descendants("PreLnkBase").First(a => a.Attribute("RoleURI").Value == ParamStrRoleURI);
            string StrMappingPath = StrDataRepoPath + ParamIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml";
            if (!File.Exists(StrMappingPath))
            {
                return new List<ClsMappingEle>();
            }
            return XDocument.Load(StrMappingPath).Root.Elements("Row").Select(a => new ClsMappingEle
            {
                PropPubIntReturnId = ParamIntReturnId,
                PropPubStrRoleURI = ParamStrRoleURI,
                PropPubStrCell = FunPriStr(a, "Cell"),
                PropPubStrCode = FunPriStr(a, "Code"),
                PropPubStrFNCode = FunPriStr(a, "FNCode"),
                PropPubPriEle = FunPriStr(a, "PriEle"),
                PropPubStrDimDoms = FunPriStr(a, "DimDom"),
                PropPubLstDimDoms = FunPriStr(a, "DimDom").Split(',', StringSplitOptions.RemoveEmptyEntries).ToList(),
                PropPubStrDim = FunPriStr(a, "Dim"),
                PropPubStrUnitId = FunPriStr(a, "UnitId"),
                PropPubStrClmnUnitId = FunPriStr(a, "ClmnUnitId"),
                PropPubIntMultiplier = FunPriStr(a, "Multiplier"),
                PropPubChrFS = FunPriStr(a, "FS"),
                PropPubIntFY = FunPriInt(a, "FY"),
                PropPubIntFM = FunPriInt(a, "FM"),
                PropPubIntFD = FunPriInt(a, "FD"),
                PropPubIntFT = FunPriInt(a, "FT"),
                PropPubChrTS = FunPriStr(a, "TS"),
                PropPubIntTY = FunPriInt(a, "TY"),
                PropPubIntTM = FunPriInt(a, "TM"),
                PropPubIntTD = FunPriInt(a, "TD"),
                PropPubIntTT = FunPriInt(a, "TT"),
                PropPubIsByDefaultProp = FunPriStr(a, "IsDefaultProp").ToLower() == "true",
                PropPubStrPeriodType = FunPriStr(a, "PeriodType"),
                PropPubStrDataType = FunPriStr(a, "DataType"),
                PropPubStrFormula = FunPriStr(a, "Formula"),
                PropPubIsCustom = FunPriStr(a, "IsCust").ToLower() == "true"
            }).ToList();
        }

        #endregion Public Functions

        #region Private Functions

        /// <summary>
        /// value of the attribute, or empty string when it is missing
        /// </summary>
        private static string FunPriStr(XElement ParamXEle, string ParamStrName)
        {
            return ParamXEle.Attribute(ParamStrName) != null ? ParamXEle.Attribute(ParamStrName).Value : string.Empty;
        }

        /// <summary>
        /// value of the attribute as int, or 0 when it is missing or empty
        /// </summary>
        private static int FunPriInt(XElement ParamXEle, string ParamStrName)
        {
            return FunPriStr(ParamXEle, ParamStrName) != string.Empty ? int.Parse(FunPriStr(ParamXEle, ParamStrName)) : 0;
        }

        #endregion Private Functions
    }
}
