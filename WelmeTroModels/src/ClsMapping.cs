/*
 * Reads and rewrites the XML files kept on disk for each return. PreLnkBases.xml holds PreLnkBase
 * entries, each with a RoleURI and an Id. Mapping_{Id}.xml and ClmnMapping_{Id}.xml hold Row
 * elements keyed by their Cell attribute. Each public method first finds the entry whose RoleURI
 * matches, then builds the file path from the configured repository path, the return id, the
 * directory separator and that Id, and loads, edits and saves the whole file. The save methods
 * create a file with an empty Document root when none exists, while the delete, clear and remove
 * methods do nothing when the file is missing. Saving pre linkbase properties writes a Properties
 * element, then copies those values into rows of any existing mapping files.
 */
using System;
using Microsoft.AspNetCore.Http;
using System.Xml.Linq;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Data;
namespace WelmeTro.Models
{
    /// <summary>
    /// class for holds the properties for mapping the cell id with the pre linkbase for a form
    /// </summary>
    public class ClsMapping : ClsMasterModel
    {
        #region Private Variables

        /// <summary>
        /// to hold the data repository path
        /// </summary>
        private readonly string PriConstStrDataRepoPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath");

        /// <summary>
        /// path of the return xml file
        /// </summary>
        private readonly string PriConstStrReturnPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "Returns.xml";

        /// <summary>
        /// Variable to hold the start Range value
        /// </summary>
        private int _start = 0;

        /// <summary>
        /// Variable to hold the end Range value
        /// </summary>
        private int _end = 1000;

        #endregion Private Variables

        #region Public Properties

        /// <summary>
        /// gets or sets return id
        /// </summary>
        public int PropPubIntReturnId { get; set; }

        /// <summary>
        /// gets or sets the value specifying the list of Return for the form
        /// </summary>
        public IEnumerable<ClsReturn> PropPubLstReturns { get; set; }

        /// <summary>
        /// gets or sets the String which holds the PreLnkBase
        /// </summary>
        public string PropPubStrPreLnkBaseRoleURI { get; set; }

        /// <summary>
        /// gets or sets the value specifying the list of pre linkbase nodes
        /// </summary>
        public IEnumerable<ClsPreLnkBase> PropPubLstPreLnkBases { get; set; }

        /// <summary>
        /// gets or sets the value specifying the PrelnkBase Model
        /// </summary>
        public IEnumerable<ClsStaging> PropPubLstStaging { get; set; }

        /// <summary>
        /// To get and set the value for the data table
        /// </summary>
        public DataTable PropPubDtClmnStag { get; set; }

        /// <summary>
        /// content of the mapping xml file
        /// </summary>
        public string PropPubStrContent { get; set; }

        /// <summary>
        /// table view model
        /// </summary>
        public Tbl PropPubTblContView { get; set; }

        /// <summary>
        /// to hold the custom elements
        /// </summary>
        public IEnumerable<string> PropPubCustEles { get; set; }

        /// <summary>
        /// to hold the primary element cell count
        /// </summary>
        public int PropPubPriEleCnt { get; set; }

        /// <summary>
        /// to get and set the start
        /// </summary>
        public int Start 
        { 
            // Returns the backing field, which is 0 until a caller sets it.
            get
            {
                return _start;
            }

            // Stores any value as given; nothing here relates it to End or Total.
            set
            {
                _start = value;
            }
        }

        /// <summary>
        /// to get and set the end
        /// </summary>
        public int End 
        {
            // Returns the backing field, which is 1000 until a caller sets it.
            get
            {
                return _end;
            }

            // Stores any value as given, with no check against Start.
            set
            {
                _end = value;
            }
        }

        /// <summary>
        /// to get and set the total
        /// </summary>
        public int Total { get; set; }
        #endregion Public Properties

        #region Public Functions

        /// <summary>
        /// To select the mapping of all the return
        /// </summary>
        /// <param name="ParamIntReturnId">to hold the return id</param>
        /// <param name="ParamStrRoleURI">to hold the rolle uri</param>
        public void FunPubRemoveAllMappingByPreLnkBaseId(int ParamIntReturnId, string ParamStrRoleURI)
        {
            // Builds the path from repository path, return id, separator and file name, so return
            // id 5 gives "<repo>5/PreLnkBases.xml" on a '/' system; Descendants finds PreLnkBase
            // elements at any depth.
            var LinkElements = XDocument.Load(PriConstStrDataRepoPath + ParamIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml").Root.Descendants("PreLnkBase");
            // First throws InvalidOperationException when no entry has this RoleURI, and an entry
            // reached without a RoleURI attribute throws NullReferenceException.
            var PreLnkBaseEle = LinkElements.First(a => a.Attribute("RoleURI").Value == ParamStrRoleURI);
            ClsPreLnkBase objPrelink = new ClsPreLnkBase();
            objPrelink.FunPubSelect(ParamIntReturnId, ParamStrRoleURI);
            // The file name comes from the matched entry's Id, e.g. Id 12 gives Mapping_12.xml; a
            // missing file makes the method a no-op.
            if (File.Exists(PriConstStrDataRepoPath + ParamIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml"))
            {
                // Deleting the file drops every row for this pre linkbase at once, including unit
                // and period settings, unlike the method below which keeps rows.
                File.Delete(PriConstStrDataRepoPath + ParamIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml");
            }
        }

        /// <summary>
        /// To select the mapping of all the return
        /// </summary>
        /// <param name="ParamIntReturnId">to hold the return id</param>
        /// <param name="ParamStrRoleURI">to hold the rolle uri</param>
        public void FunPubRemoveMappingByPreLnkBaseId(int ParamIntReturnId, string ParamStrRoleURI)
        {
            // The "+ +" applies unary plus to the int return id, which leaves its value unchanged,
            // so this path matches the one built in the other methods.
            var LinkElements = XDocument.Load(PriConstStrDataRepoPath + +ParamIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml").Root.Descendants("PreLnkBase");
            var PreLnkBaseEle = LinkElements.First(a => a.Attribute("RoleURI").Value == ParamStrRoleURI);
            ClsPreLnkBase objPrelink = new ClsPreLnkBase();
            objPrelink.FunPubSelect(ParamIntReturnId, ParamStrRoleURI);
            XDocument ObjMapp = null;
            // When the mapping file is absent ObjMapp stays null and the method ends without
            // writing anything.
            if (File.Exists(PriConstStrDataRepoPath + ParamIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml"))
            {
                ObjMapp = XDocument.Load(PriConstStrDataRepoPath + ParamIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml");                
            }
            if (ObjMapp != null)
            {
                // Elements only visits Row children directly under the root, not nested ones.
                IEnumerable<XElement> objMappEle = ObjMapp.Root.Elements("Row");
                foreach (XElement ele in objMappEle)
                {
                    // Blanks the Code on every row but keeps each row and its properties, so a
                    // later FunPubSaveMapping for a cell reuses the existing row.
                    ele.SetAttributeValue("Code", string.Empty);
                    // SetAttributeValue would add a missing attribute, so this check stops rows
                    // that never had an FNCode from gaining an empty one.
                    if (ele.Attribute("FNCode") != null)
                    {
                        ele.SetAttributeValue("FNCode", string.Empty);
                    }
                }
                // Overwrites the same mapping file with the cleared codes.
                ObjMapp.Save(PriConstStrDataRepoPath + ParamIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml");
            }

        }

        /// <summary>
        /// function to save the mapping xml
        /// </summary>
        /// <param name="objMappingEle">mapping model</param>
        public void FunPubSaveFNMapping(ClsMappingEle objMappingEle)
        {
            var LinkElements = XDocument.Load(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml").Root.Descendants("PreLnkBase");
            var PreLnkBaseEle = LinkElements.First(a => a.Attribute("RoleURI").Value == objMappingEle.PropPubStrRoleURI);
            XDocument ObjMapp = null;
            // When no mapping file exists a new document with an empty Document root is built; no
            // Row can match in it, so the call writes that empty file and records no FNCode.
            if (File.Exists(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml"))
            {
                ObjMapp = XDocument.Load(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml");
            }
            else
            {
                ObjMapp = new XDocument();
                ObjMapp.Add(new XElement("Document"));
            }
            // Where is lazy, so the Row scan runs again on each Count and First call below; a Row
            // without a Cell attribute throws when reached.
            var Elements = ObjMapp.Root.Elements("Row").Where(a => a.Attribute("Cell").Value == objMappingEle.PropPubStrCell);
            // Only a row already made by FunPubSaveMapping or FunPubSaveProperties gets an FNCode;
            // this method never adds a row.
            if (Elements.Count() > 0)
            {
                // Both branches leave FNCode set; note that a null code passed to
                // SetAttributeValue removes the attribute, while the XAttribute constructor in the
                // other branch throws ArgumentNullException for null.
                if (Elements.First().Attribute("FNCode") != null)
                {
                    Elements.First().SetAttributeValue("FNCode", objMappingEle.PropPubStrFNCode);
                }
                else
                {
                    Elements.First().Add(new XAttribute("FNCode", objMappingEle.PropPubStrFNCode));
                }
            }
            // Saves even when no row matched, which rewrites the file unchanged or creates the
            // empty one.
            ObjMapp.Save(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml");
        }

        /// <summary>
        /// function to save the mapping xml
        /// </summary>
        /// <param name="objMappingEle">mapping model</param>
        public void FunPubSaveMapping(ClsMappingEle objMappingEle)
        {
            var LinkElements = XDocument.Load(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml").Root.Descendants("PreLnkBase");
            var PreLnkBaseEle = LinkElements.First(a => a.Attribute("RoleURI").Value == objMappingEle.PropPubStrRoleURI);
            XDocument ObjMapp = null;
            if (File.Exists(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml"))
            {
                ObjMapp = XDocument.Load(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml");
            }
            else
            {
                ObjMapp = new XDocument();
                ObjMapp.Add(new XElement("Document"));
            }
            // Rows are matched on Cell by exact, case-sensitive string equality; with duplicate
            // cells only the first is changed.
            var Elements = ObjMapp.Root.Elements("Row").Where(a => a.Attribute("Cell").Value == objMappingEle.PropPubStrCell);
            if (Elements.Count() > 0)
            {
                // For an existing row only Code changes, so unit, period and FNCode values set
                // earlier stay in place.
                Elements.First().SetAttributeValue("Code", objMappingEle.PropPubStrCode);
            }
            else
            {
                // A new row gets an empty FNCode and Formula and FS and TS fixed to "p"; null
                // strings become empty because the XAttribute constructor rejects null values, and
                // bool values are written as lowercase "true" or "false", the form
                // updateMappingFiles compares against.
                XElement PreLink = new XElement("Row", new XAttribute("Cell", objMappingEle.PropPubStrCell), new XAttribute("Code", objMappingEle.PropPubStrCode), new XAttribute("FNCode", string.Empty), new XAttribute("PriEle", (objMappingEle.PropPubPriEle != null) ? objMappingEle.PropPubPriEle : string.Empty), new XAttribute("DimDom", (objMappingEle.PropPubStrDimDoms != null) ? objMappingEle.PropPubStrDimDoms : string.Empty), new XAttribute("Dim", (objMappingEle.PropPubStrDim != null) ? objMappingEle.PropPubStrDim : string.Empty), new XAttribute("UnitId", (objMappingEle.PropPubStrUnitId != null) ? objMappingEle.PropPubStrUnitId : string.Empty), new XAttribute("Multiplier", objMappingEle.PropPubIntMultiplier), new XAttribute("FS", "p"), new XAttribute("FY", (objMappingEle.PropPubIntFY)), new XAttribute("FM", (objMappingEle.PropPubIntFM)), new XAttribute("FD", (objMappingEle.PropPubIntFD)), new XAttribute("FT", (objMappingEle.PropPubIntFT)), new XAttribute("TS", "p"), new XAttribute("TY", (objMappingEle.PropPubIntTY)), new XAttribute("TM", (objMappingEle.PropPubIntTM)), new XAttribute("TD", (objMappingEle.PropPubIntTD)), new XAttribute("TT", (objMappingEle.PropPubIntTT)), new XAttribute("IsDefaultProp", objMappingEle.PropPubIsByDefaultProp), new XAttribute("PeriodType", (objMappingEle.PropPubStrPeriodType != null) ? objMappingEle.PropPubStrPeriodType : string.Empty), new XAttribute("DataType", (objMappingEle.PropPubStrDataType != null) ? objMappingEle.PropPubStrDataType : string.Empty), new XAttribute("Formula", string.Empty), new XAttribute("IsCust", objMappingEle.PropPubIsCustom));
                
                // The row is appended after existing rows, so file order follows the order in
                // which cells were first mapped.
                ObjMapp.Root.Add(PreLink);
            }
            ObjMapp.Save(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml");
        }

        /// <summary>
        /// function to save the properties to the mapping xml
        /// </summary>
        /// <param name="objMappingEle">mapping model</param>
        public void FunPubSaveProperties(ClsMappingEle objMappingEle)
        {
            var LinkElements = XDocument.Load(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml").Root.Descendants("PreLnkBase");
            var PreLnkBaseEle = LinkElements.First(a => a.Attribute("RoleURI").Value == objMappingEle.PropPubStrRoleURI);
            XDocument ObjMapp = null;
            if (File.Exists(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml"))
            {
                ObjMapp = XDocument.Load(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml");
            }
            else
            {
                ObjMapp = new XDocument();
                ObjMapp.Add(new XElement("Document"));
            }
            // Same Cell lookup as in FunPubSaveMapping; only the first match is updated.
            var Elements = ObjMapp.Root.Elements("Row").Where(a => a.Attribute("Cell").Value == objMappingEle.PropPubStrCell);
            if (Elements.Count() > 0)
            {
                // Updates only unit, multiplier, period, default and formula attributes, leaving
                // Code, FNCode, PriEle, DimDom, Dim, PeriodType, DataType and IsCust as they were;
                // ClmnUnitId is added if missing.
                Elements.First().SetAttributeValue("UnitId", (objMappingEle.PropPubStrUnitId != null) ? objMappingEle.PropPubStrUnitId : string.Empty);
                Elements.First().SetAttributeValue("ClmnUnitId", (objMappingEle.PropPubStrClmnUnitId != null) ? objMappingEle.PropPubStrClmnUnitId : string.Empty);
                Elements.First().SetAttributeValue("Multiplier", objMappingEle.PropPubIntMultiplier);
                // Unlike FunPubSaveMapping, FS and TS here come from the model instead of the
                // fixed "p".
                Elements.First().SetAttributeValue("FS", objMappingEle.PropPubChrFS);
                Elements.First().SetAttributeValue("FY", (objMappingEle.PropPubIntFY));
                Elements.First().SetAttributeValue("FM", (objMappingEle.PropPubIntFM));
                Elements.First().SetAttributeValue("FD", (objMappingEle.PropPubIntFD));
                Elements.First().SetAttributeValue("FT", (objMappingEle.PropPubIntFT));
                Elements.First().SetAttributeValue("TS", (objMappingEle.PropPubChrTS));
                Elements.First().SetAttributeValue("TY", (objMappingEle.PropPubIntTY));
                Elements.First().SetAttributeValue("TM", (objMappingEle.PropPubIntTM));
                Elements.First().SetAttributeValue("TD", (objMappingEle.PropPubIntTD));
                Elements.First().SetAttributeValue("TT", (objMappingEle.PropPubIntTT));
                Elements.First().SetAttributeValue("IsDefaultProp", objMappingEle.PropPubIsByDefaultProp);
                Elements.First().SetAttributeValue("Formula", (objMappingEle.PropPubStrFormula != null) ? objMappingEle.PropPubStrFormula : string.Empty);
            }
            else
            {
                // A new row starts with empty Code and FNCode, so properties can be stored for a
                // cell before it is mapped; a later FunPubSaveMapping then sets Code on this same
                // row.
                XElement PreLink = new XElement("Row", new XAttribute("Cell", objMappingEle.PropPubStrCell), new XAttribute("Code", ""), new XAttribute("FNCode", ""), new XAttribute("PriEle", (objMappingEle.PropPubPriEle != null) ? objMappingEle.PropPubPriEle : string.Empty), new XAttribute("DimDom", (objMappingEle.PropPubStrDimDoms != null) ? objMappingEle.PropPubStrDimDoms : string.Empty), new XAttribute("Dim", (objMappingEle.PropPubStrDim != null) ? objMappingEle.PropPubStrDim : string.Empty), new XAttribute("UnitId", (objMappingEle.PropPubStrUnitId != null) ? objMappingEle.PropPubStrUnitId : string.Empty), new XAttribute("ClmnUnitId", (objMappingEle.PropPubStrClmnUnitId != null) ? objMappingEle.PropPubStrClmnUnitId : string.Empty), new XAttribute("Multiplier", objMappingEle.PropPubIntMultiplier), new XAttribute("FS", objMappingEle.PropPubChrFS), new XAttribute("FY", (objMappingEle.PropPubIntFY)), new XAttribute("FM", (objMappingEle.PropPubIntFM)), new XAttribute("FD", (objMappingEle.PropPubIntFD)), new XAttribute("FT", (objMappingEle.PropPubIntFT)), new XAttribute("TS", objMappingEle.PropPubChrTS), new XAttribute("TY", (objMappingEle.PropPubIntTY)), new XAttribute("TM", (objMappingEle.PropPubIntTM)), new XAttribute("TD", (objMappingEle.PropPubIntTD)), new XAttribute("TT", (objMappingEle.PropPubIntTT)), new XAttribute("IsDefaultProp", objMappingEle.PropPubIsByDefaultProp), new XAttribute("PeriodType", (objMappingEle.PropPubStrPeriodType != null) ? objMappingEle.PropPubStrPeriodType : string.Empty), new XAttribute("DataType", (objMappingEle.PropPubStrDataType != null) ? objMappingEle.PropPubStrDataType : string.Empty), new XAttribute("Formula", (objMappingEle.PropPubStrFormula != null) ? objMappingEle.PropPubStrFormula : string.Empty), new XAttribute("IsCust", objMappingEle.PropPubIsCustom));
                ObjMapp.Root.Add(PreLink);
            }
            // Writes the whole document back, creating the file when it did not exist.
            ObjMapp.Save(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml");
        }

        /// <summary>
        /// function to delete the mapping xml
        /// </summary>
        /// <param name="objMappingEle">mapping model</param>
        public void FunPubDeleteMapping(ClsMappingEle objMappingEle)
        {
            var LinkElements = XDocument.Load(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml").Root.Descendants("PreLnkBase");
            var PreLnkBaseEle = LinkElements.First(a => a.Attribute("RoleURI").Value == objMappingEle.PropPubStrRoleURI);
            // With no mapping file there is nothing to blank, and the method returns silently.
            if (File.Exists(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml"))
            {
                XDocument ObjMapp = XDocument.Load(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml");
                // First throws InvalidOperationException if no row has this Cell; the row itself
                // is kept and only its Code is emptied.
                ObjMapp.Root.Elements("Row").First(a => a.Attribute("Cell").Value == objMappingEle.PropPubStrCell).SetAttributeValue("Code", string.Empty) ;
                // The same Cell lookup runs again for each statement, rescanning the rows each
                // time; the FNCode guard stops rows without one from gaining an empty attribute.
                if (ObjMapp.Root.Elements("Row").First(a => a.Attribute("Cell").Value == objMappingEle.PropPubStrCell).Attribute("FNCode")!=null)
                {
                    ObjMapp.Root.Elements("Row").First(a => a.Attribute("Cell").Value == objMappingEle.PropPubStrCell).SetAttributeValue("FNCode", string.Empty);
                }
                // Saves only inside the file check, so a missing file is never created here.
                ObjMapp.Save(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml");
            }
        }

        /// <summary>
        /// function to delete the mapping xml
        /// </summary>
        /// <param name="objMappingEle">mapping model</param>
        public void FunPubDeleteFNMapping(ClsMappingEle objMappingEle)
        {
            var LinkElements = XDocument.Load(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml").Root.Descendants("PreLnkBase");
            var PreLnkBaseEle = LinkElements.First(a => a.Attribute("RoleURI").Value == objMappingEle.PropPubStrRoleURI);
            if (File.Exists(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml"))
            {
                XDocument ObjMapp = XDocument.Load(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml");
                // Only FNCode is emptied and Code is kept; SetAttributeValue adds an empty FNCode
                // to a row that had none, and a missing cell throws InvalidOperationException.
                ObjMapp.Root.Elements("Row").First(a => a.Attribute("Cell").Value == objMappingEle.PropPubStrCell).SetAttributeValue("FNCode", string.Empty);
                ObjMapp.Save(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml");
            }
        }

        /// <summary>
        /// function to delete the mapping xml
        /// </summary>
        /// <param name="objMappingEle">mapping model</param>
        public void FunPubClearMapping(ClsMappingEle objMappingEle)
        {
            var LinkElements = XDocument.Load(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml").Root.Descendants("PreLnkBase");
            var PreLnkBaseEle = LinkElements.First(a => a.Attribute("RoleURI").Value == objMappingEle.PropPubStrRoleURI);
            if (File.Exists(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml"))
            {
                XDocument ObjMapp = XDocument.Load(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml");
                // Unlike FunPubDeleteMapping, this removes the whole Row, so the cell's
                // properties, FNCode and Code all go; a missing cell throws
                // InvalidOperationException.
                ObjMapp.Root.Elements("Row").First(a => a.Attribute("Cell").Value == objMappingEle.PropPubStrCell).Remove();
                ObjMapp.Save(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "Mapping_" + PreLnkBaseEle.Attribute("Id").Value + ".xml");
            }
        }


        /// <summary>
        /// function to fetch the elements from the mapping xml
        /// </summary>
        /// <param name="objProperties">propeties model</param>
        public void FunPubFetchPreLinkBasePropeties(ClsMappingEle objProperties)
        {
            // Takes the Properties child of the first PreLnkBase with this RoleURI; First throws
            // when none matches, and the Select(a => a) steps return each item unchanged.
            XElement Elements = (from b in XDocument.Load(PriConstStrDataRepoPath + objProperties.PropPubIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml").Descendants("PreLnkBase").Where(b => b.Attribute("RoleURI").Value == objProperties.PropPubStrRoleURI)
                                 select b).Select(a => a).First().Element("Properties");
            // With no Properties element the model keeps whatever values the caller put in it.
            if (Elements != null)
            {
                // Each attribute is read with .Value, so a Properties element missing any of them
                // throws NullReferenceException.
                objProperties.PropPubStrUnitId = Elements.Attribute("UnitId").Value;
                // Multiplier is copied as the raw attribute string without parsing.
                objProperties.PropPubIntMultiplier = Elements.Attribute("Multiplier").Value;
                // Period parts must parse as Int32, e.g. FY="1" gives 1; text or out-of-range
                // values throw FormatException or OverflowException.
                objProperties.PropPubIntFY = Int32.Parse(Elements.Attribute("FY").Value);
                objProperties.PropPubIntFM = Int32.Parse(Elements.Attribute("FM").Value);
                objProperties.PropPubIntFD = Int32.Parse(Elements.Attribute("FD").Value);
                objProperties.PropPubIntFT = Int32.Parse(Elements.Attribute("FT").Value);
                objProperties.PropPubIntTY = Int32.Parse(Elements.Attribute("TY").Value);
                objProperties.PropPubIntTM = Int32.Parse(Elements.Attribute("TM").Value);
                objProperties.PropPubIntTD = Int32.Parse(Elements.Attribute("TD").Value);
                objProperties.PropPubIntTT = Int32.Parse(Elements.Attribute("TT").Value);
            }
        }

        /// <summary>
        /// function to save the prelink base propeties
        /// </summary>
        /// <param name="objSaveProperties">save properties model</param>
        public void FunPubSavePreLinkBasePropeties(ClsMappingEle objSaveProperties)
        {
            // Loaded into a variable, unlike the lookups above, because the edited document is
            // saved back to the same file.
            XDocument ObjDoc = XDocument.Load(PriConstStrDataRepoPath + objSaveProperties.PropPubIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml");
            // First throws InvalidOperationException when no PreLnkBase has this RoleURI.
            XElement NodeEle = (from a in ObjDoc.Descendants("PreLnkBase")
                                where a.Attribute("RoleURI").Value == objSaveProperties.PropPubStrRoleURI
                                select a).Select(b => b).First();
            XElement Elements = NodeEle.Element("Properties");
            if (Elements != null)
            {
                // Updates the existing Properties element in place; a null unit id is stored as an
                // empty string.
                Elements.SetAttributeValue("UnitId", (objSaveProperties.PropPubStrUnitId != null) ? objSaveProperties.PropPubStrUnitId : string.Empty);
                Elements.SetAttributeValue("Multiplier", objSaveProperties.PropPubIntMultiplier);
                Elements.SetAttributeValue("FY", (objSaveProperties.PropPubIntFY));
                Elements.SetAttributeValue("FM", (objSaveProperties.PropPubIntFM));
                Elements.SetAttributeValue("FD", (objSaveProperties.PropPubIntFD));
                Elements.SetAttributeValue("FT", (objSaveProperties.PropPubIntFT));
                Elements.SetAttributeValue("TY", (objSaveProperties.PropPubIntTY));
                Elements.SetAttributeValue("TM", (objSaveProperties.PropPubIntTM));
                Elements.SetAttributeValue("TD", (objSaveProperties.PropPubIntTD));
                Elements.SetAttributeValue("TT", (objSaveProperties.PropPubIntTT));
            }
            else
            {
                // Creates Properties with the same ten attributes when missing; FS, TS and
                // IsDefaultProp are not kept at this level.
                Elements = new XElement("Properties", new XAttribute("UnitId", (objSaveProperties.PropPubStrUnitId != null) ? objSaveProperties.PropPubStrUnitId : string.Empty), new XAttribute("Multiplier", objSaveProperties.PropPubIntMultiplier), new XAttribute("FY", (objSaveProperties.PropPubIntFY)), new XAttribute("FM", (objSaveProperties.PropPubIntFM)), new XAttribute("FD", (objSaveProperties.PropPubIntFD)), new XAttribute("FT", (objSaveProperties.PropPubIntFT)), new XAttribute("TY", (objSaveProperties.PropPubIntTY)), new XAttribute("TM", (objSaveProperties.PropPubIntTM)), new XAttribute("TD", (objSaveProperties.PropPubIntTD)), new XAttribute("TT", (objSaveProperties.PropPubIntTT)));
                NodeEle.Add(Elements);
            }
            // PreLnkBases.xml is saved before any mapping file is touched, so a failure in
            // updateMappingFiles leaves the new properties already stored here.
            ObjDoc.Save(PriConstStrDataRepoPath + objSaveProperties.PropPubIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml");
            // For Id 12 this gives "/Mapping_12.xml" on a '/' system, and with return id 5 the
            // full path is "<repo>5/Mapping_12.xml", the same file the other methods use.
            var PreLnkBaseId = string.Concat(Path.DirectorySeparatorChar + "Mapping_", NodeEle.Attribute("Id").Value, ".xml");

            var path = string.Concat(PriConstStrDataRepoPath, objSaveProperties.PropPubIntReturnId, PreLnkBaseId);
            // Values are copied into rows only when the mapping file already exists; none is
            // created here.
            if (File.Exists(path))
            {
                updateMappingFiles(path, objSaveProperties);
            }
            // The column mapping file for the same Id gets the same update, and either file, both
            // or neither may exist.
            var ClmnPreLnkBaseId = string.Concat(Path.DirectorySeparatorChar + "ClmnMapping_", NodeEle.Attribute("Id").Value, ".xml");
            path = string.Concat(PriConstStrDataRepoPath, objSaveProperties.PropPubIntReturnId, ClmnPreLnkBaseId);
            if (File.Exists(path))
            {
                updateMappingFiles(path, objSaveProperties);
            }
        }
        #endregion Public Functions

        #region Private Methods
        /// <summary>
        /// Method to update mapping values
        /// </summary>
        /// <param name="mappingFilePath"> Mapping file path</param>
        /// <param name="objSaveProperties"> Mapping model</param>
        private void updateMappingFiles(string mappingFilePath, ClsMappingEle objSaveProperties)
        {
            // update the new settings for selection of element group is default as per new requirement
            XDocument docMapping = XDocument.Load(mappingFilePath);
            // Holds the rows to overwrite; each branch below replaces the list.
            var elements = new List<XElement>();
            // When the new properties are not marked default, only rows already flagged
            // IsDefaultProp "true" are overwritten, so rows with their own settings keep them.
            // E.g. row A with "true" and row B with "false": only A changes. When marked default,
            // both change.
            if (!objSaveProperties.PropPubIsByDefaultProp)
            {
                // The exact, case-sensitive match on "true" fits the lowercase form that
                // XAttribute and SetAttributeValue write for a bool true; a row without the
                // attribute is skipped.
                elements = docMapping.Root.Elements("Row").Where(a => a.Attribute("IsDefaultProp") != null && a.Attribute("IsDefaultProp").Value.ToString().Equals("true")).Select(b => b).ToList();
            } else {
                elements = docMapping.Root.Elements("Row").Select(a => a).ToList();
            }

            // FS, TS, ClmnUnitId and Formula are not touched, so those row-level choices survive
            // the update.
            foreach (var ele in elements)
            {
                ele.SetAttributeValue("UnitId", (objSaveProperties.PropPubStrUnitId != null) ? objSaveProperties.PropPubStrUnitId : string.Empty);
                ele.SetAttributeValue("Multiplier", objSaveProperties.PropPubIntMultiplier);
                ele.SetAttributeValue("FY", (objSaveProperties.PropPubIntFY));
                ele.SetAttributeValue("FM", (objSaveProperties.PropPubIntFM));
                ele.SetAttributeValue("FD", (objSaveProperties.PropPubIntFD));
                ele.SetAttributeValue("FT", (objSaveProperties.PropPubIntFT));
                ele.SetAttributeValue("TY", (objSaveProperties.PropPubIntTY));
                ele.SetAttributeValue("TM", (objSaveProperties.PropPubIntTM));
                ele.SetAttributeValue("TD", (objSaveProperties.PropPubIntTD));
                ele.SetAttributeValue("TT", (objSaveProperties.PropPubIntTT));
                // Every updated row ends flagged default, so after a default save all rows also
                // follow later non-default saves.
                ele.SetAttributeValue("IsDefaultProp", true);
            }
            // Overwrites the mapping file passed in, which is either the Mapping_ or the
            // ClmnMapping_ file.
            docMapping.Save(mappingFilePath);
        }
        #endregion Private Methods
    }
}
