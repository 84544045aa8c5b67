/*
 * Reads and edits one XML file per return, PreLnkBases.xml, stored under a repository path taken
 * from configuration. Each PreLnkBase element in that file is found by its RoleURI or numeric Id
 * attribute. Every mutating method loads the whole file, changes the matching element in memory
 * and saves it back, so nothing is cached between calls. Select methods project elements into new
 * ClsPreLnkBase instances and fill their dimension/domain lists through ClsDimDoms. Split and copy
 * append a cloned PreLnkBase whose Id and RoleURI are derived from the element count, while custom
 * elements and disabled cells are child collections edited in place.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using CommonClass;
namespace WelmeTro.Models
{
    /// <summary>
    /// Instances double as query results and as input state: FunPubSplit and FunPubUpdate read
    /// PropPubStrRoleURI and PropPubLstDimDoms from the instance, and FunPubSplit also reads
    /// PropPubStrSplitName, so these must be set before those calls. Every lookup uses First(), so
    /// an unknown RoleURI or Id throws InvalidOperationException rather than returning null.
    /// </summary>
    public class ClsPreLnkBase : ClsMasterModel
    {
        /// <summary>
        /// Parsed from the "Id" attribute; FunPubCopy and FunPubSplit assign it the root's child
        /// count after appending the new element.
        /// </summary>
        public int PropPubIntId { get; set; }
        /// <summary>
        /// Key that most methods use to locate the PreLnkBase element in the file.
        /// </summary>
        public string PropPubStrRoleURI { get; set; }
        [DisplayName("New Presentantion Linkbase Name:")]
        public string PropPubStrName { get; set; }
        public bool PropPubBoolIsSelected { get; set; }
        /// <summary>
        /// Persisted by FunPubUpdate and FunPubUpdatePriEleDir as the "IsPriEleVert" attribute.
        /// </summary>
        public bool PropPubBoolIsPriEleVert { get; set; }
        public IEnumerable<ClsPriEles> PropPubLstPriEles { get; set; }
        /// <summary>
        /// Input to FunPubSplit and FunPubUpdate, where each domain of each ClsDimDoms becomes one
        /// DimDom element.
        /// </summary>
        public IEnumerable<ClsDimDoms> PropPubLstDimDoms { get; set; }
        /// <summary>
        /// The "text" attributes of CustEles/Element children; the select methods leave this as a
        /// lazy query over the loaded document.
        /// </summary>
        public IEnumerable<string> PropPubCustEles { get; set; }
        public bool PropPubBoolIsScenario { get; set; }
        public bool PropPubBoolIsClmnMap { get; set; }
        public bool PropPubBoolIsZAxis { get; set; }
        /// <summary>
        /// Becomes the Name attribute of the element created by FunPubSplit.
        /// </summary>
        public string PropPubStrSplitName { get; set; }
        /// <summary>
        /// Paths are built by plain string concatenation: some methods append the return id
        /// directly after this value and others add a separator or "/" first.
        /// </summary>
        private readonly string PriConstStrDataRepoPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath");
        /// <summary>
        /// Read only by FunPubSelectByReturnId to look up the return's XSD path.
        /// </summary>
        private readonly string PriConstStrReturnPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "Returns.xml";

        /// <summary>
        /// Yields the Id attribute of each Cell under DesabledCells for the PreLnkBase whose
        /// RoleURI matches.
        /// </summary>
        public IEnumerable<string> FunPubSelectDesabledCells(int ParamIntReturnId, string ParamPreLinkBase)
        {
            XDocument objXDoc = XDocument.Load(PriConstStrDataRepoPath + ParamIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml");
            XElement objXEle = objXDoc.Root.Descendants("PreLnkBase").Where(a => a.Attribute("RoleURI").Value == ParamPreLinkBase).First();
            // A missing DesabledCells element and an empty one both give null rather than an empty
            // sequence, so callers must check for null.
            if (objXEle.Element("DesabledCells") != null && objXEle.Element("DesabledCells").HasElements)
            {
                return objXEle.Element("DesabledCells").Elements("Cell").Select(a => a.Attribute("Id").Value);
            }
            return null;
        }
        /// <summary>
        /// Toggles one cell in the DesabledCells list of the PreLnkBase named by the mapping's
        /// RoleURI.
        /// </summary>
        public void FunPubDesOrEnableCell(ClsMappingEle objMappingEle)
        {
            XDocument objXDoc = XDocument.Load(PriConstStrDataRepoPath + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml");
            XElement objXEle = objXDoc.Root.Descendants("PreLnkBase").Where(a => a.Attribute("RoleURI").Value == objMappingEle.PropPubStrRoleURI).First();
            // The container is created on first use so the lookups below never see a null element.
            if (objXEle.Element("DesabledCells") == null)
            {
                objXEle.Add(new XElement("DesabledCells"));
            }
            // A present cell is removed and an absent one is added, so two calls with the same
            // cell restore the original state. Example: "A1" absent, first call adds it, second
            // call removes it.
            if (objXEle.Element("DesabledCells").Elements("Cell").Where(a => a.Attribute("Id").Value == objMappingEle.PropPubStrCell).Count() > 0)
            {
                objXEle.Element("DesabledCells").Elements("Cell").Where(a => a.Attribute("Id").Value == objMappingEle.PropPubStrCell).First().Remove();
            }
            else
            {
                objXEle.Element("DesabledCells").Add(new XElement("Cell", new XAttribute("Id", objMappingEle.PropPubStrCell)));
            }

            objXDoc.Save(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + objMappingEle.PropPubIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml");
        }
        /// <summary>
        /// Clones the PreLnkBase named by PropPubStrRoleURI, limits the clone's DimDoms to the
        /// selection in PropPubLstDimDoms, then strips the selected domains from the source
        /// element.
        /// </summary>
        public void FunPubSplit(int ParamIntReturnId)
        {
            XDocument objXDocPreLnkBases = XDocument.Load(PriConstStrDataRepoPath + ParamIntReturnId.ToString() + Path.DirectorySeparatorChar + "PreLnkBases.xml");
            XElement objXEle = objXDocPreLnkBases.Root.Descendants("PreLnkBase").Where(a => a.Attribute("RoleURI").Value == PropPubStrRoleURI).First();
            // LINQ to XML clones content that already has a parent, so the source element keeps
            // its own children and attributes.
            XElement objNewXEle = new XElement("PreLnkBase", objXEle.Elements());
            foreach (XAttribute objXAtrr in objXEle.Attributes())
            {
                objNewXEle.Add(objXAtrr);
            }
            // Appending before the count below means the new element is included in the Id it
            // receives.
            objXDocPreLnkBases.Root.Add(objNewXEle);
            // The copied DimDoms are dropped and rebuilt from PropPubLstDimDoms instead.
            objNewXEle.Element("DimDoms").Remove();
            XElement objXDimDom = new XElement("DimDoms");
            foreach (ClsDimDoms objDimDoms in PropPubLstDimDoms)
            {

                // A dimension with no selected domain carries all its domains into the split,
                // otherwise only the selected ones. Example: domains x, y, z with only y selected
                // gives the split just y; with none selected it gets x, y and z.
                if (objDimDoms.PropPubLstDoms.Where(a => a.PropPubBoolIsSelected).Count() == 0)
                {
                    foreach (ClsDoms objDoms in objDimDoms.PropPubLstDoms)
                    {
                        // Null Dom and DomText are written as empty strings, which the removal
                        // loop below relies on when it compares values.
                        objXDimDom.Add(new XElement("DimDom"
                                , new XAttribute("DimOrder", objDimDoms.PropPubDecDimOrder)
                                , new XAttribute("Dim", objDimDoms.PropPubStrDim)
                                , new XAttribute("DimText", objDimDoms.PropPubStrDimText)
                                , new XAttribute("Dom", objDoms.PropPubStrDom ?? string.Empty)
                                , new XAttribute("DomText", objDoms.PropPubStrDomText ?? string.Empty)
                                , new XAttribute("Selected", objDoms.PropPubBoolIsSelected)
                                , new XAttribute("TypeDim", objDimDoms.PropPubBoolIsTypeDim)));
                    }
                }
                else
                {
                    foreach (ClsDoms objDoms in objDimDoms.PropPubLstDoms.Where(a => a.PropPubBoolIsSelected))
                    {
                        objXDimDom.Add(new XElement("DimDom"
                                , new XAttribute("DimOrder", objDimDoms.PropPubDecDimOrder)
                                , new XAttribute("Dim", objDimDoms.PropPubStrDim)
                                , new XAttribute("DimText", objDimDoms.PropPubStrDimText)
                                , new XAttribute("Dom", objDoms.PropPubStrDom ?? string.Empty)
                                , new XAttribute("DomText", objDoms.PropPubStrDomText ?? string.Empty)
                                , new XAttribute("Selected", objDoms.PropPubBoolIsSelected)
                                , new XAttribute("TypeDim", objDimDoms.PropPubBoolIsTypeDim)));
                    }
                }
            }
            objNewXEle.Add(objXDimDom);
            // The split starts with an empty CustEles list.
            objNewXEle.Elements("CustEles").Remove();
            objNewXEle.Add(new XElement("CustEles"));
            // Id is the number of root child elements after the append. Example: three existing
            // elements give Id 4 and RoleURI "source~4".
            string strPrelinkBaseId = (objXDocPreLnkBases.Root.Elements().Count()).ToString();
            objNewXEle.SetAttributeValue("Id", objXDocPreLnkBases.Root.Elements().Count());
            objNewXEle.SetAttributeValue("Name", PropPubStrSplitName);
            objNewXEle.SetAttributeValue("RoleURI", objXEle.Attribute("RoleURI").Value + "~" + strPrelinkBaseId);
            // Removing every DimDom that matches a selected domain moves those domains out of the
            // source. Dimensions with nothing selected stay whole in the source and also appear
            // whole in the split.
            foreach (ClsDimDoms objDimDoms in PropPubLstDimDoms)
            {
                foreach (ClsDoms objDoms in objDimDoms.PropPubLstDoms.Where(a => a.PropPubBoolIsSelected))
                {
                    // A null Dim or Dom is compared as an empty string, mirroring how it was
                    // written.
                    objXEle.Element("DimDoms")
                            .Elements("DimDom").Where(a => a.Attribute("Dim").Value == (objDimDoms.PropPubStrDim != null ? objDimDoms.PropPubStrDim : string.Empty) && a.Attribute("Dom").Value == (objDoms.PropPubStrDom != null ? objDoms.PropPubStrDom : string.Empty)).Remove();
                }
            }
            objXDocPreLnkBases.Save(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + ParamIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml");
        }

        /// <summary>
        /// Same cloning as FunPubSplit but keeps every child unchanged, including DimDoms, CustEles
        /// and DesabledCells; only Id, Name and RoleURI differ.
        /// </summary>
        public void FunPubCopy(int ParamIntReturnId, string ParamPreLinkBase, string NewPreLnkName)
        {
            XDocument objXDocPreLnkBases = XDocument.Load(PriConstStrDataRepoPath + ParamIntReturnId.ToString() + Path.DirectorySeparatorChar + "PreLnkBases.xml");
            XElement objXEle = objXDocPreLnkBases.Root.Descendants("PreLnkBase").Where(a => a.Attribute("RoleURI").Value == ParamPreLinkBase).First();
            XElement objNewXEle = new XElement("PreLnkBase", objXEle.Elements());
            foreach (XAttribute objXAtrr in objXEle.Attributes())
            {
                objNewXEle.Add(objXAtrr);
            }
            objXDocPreLnkBases.Root.Add(objNewXEle);
            // Same Id and RoleURI scheme as in FunPubSplit: root child count after the append,
            // joined to the source RoleURI with "~".
            string strPrelinkBaseId = (objXDocPreLnkBases.Root.Elements().Count()).ToString();
            objNewXEle.SetAttributeValue("Id", objXDocPreLnkBases.Root.Elements().Count());
            objNewXEle.SetAttributeValue("Name", NewPreLnkName);
            objNewXEle.SetAttributeValue("RoleURI", objXEle.Attribute("RoleURI").Value + "~" + strPrelinkBaseId);
            objXDocPreLnkBases.Save(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + ParamIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml");
        }

        /// <summary>
        /// Like FunPubSelect by Id, but loads dimensions through the table-link query of ClsDimDoms
        /// and fills PropPubEnOptions from ClsOptionsModel using strID.
        /// </summary>
        public ClsPreLnkBase FunPubSelectTblLink(int ParamIntReturnId, int ParamIntPreLnkBaseId, string strID)
        {
            // int.Parse runs on every element's Id while filtering, so any PreLnkBase without a
            // numeric Id makes the whole lookup throw.
            return XDocument.Load(PriConstStrDataRepoPath + "/" + ParamIntReturnId + "/PreLnkBases.xml")
                        .Descendants("PreLnkBase")
                        .Where(b => int.Parse(b.Attribute("Id").Value) == ParamIntPreLnkBaseId)
                        .Select(a => new ClsPreLnkBase
                        {
                            PropPubIntId = int.Parse(a.Attribute("Id").Value),
                            PropPubStrName = a.Attribute("Name").Value,
                            PropPubStrRoleURI = a.Attribute("RoleURI").Value,
                            PropPubLstDimDoms = new ClsDimDoms().FunPubSelectByPreLnkBaseRoleURIForTblLnkBase(ParamIntReturnId, a.Attribute("RoleURI").Value,ParamIntPreLnkBaseId),
                            PropPubCustEles = a.Element("CustEles").Elements("Element").Select(b => b.Attribute("text").Value),
                            PropPubBoolIsPriEleVert = bool.Parse(a.Attribute("IsPriEleVert").Value),
                            PropPubBoolIsScenario = bool.Parse(a.Attribute("IsScenario").Value),
                            PropPubBoolIsClmnMap = bool.Parse(a.Attribute("IsClmnMap").Value),
                            PropPubBoolIsZAxis = a.Attribute("IsZAxis") != null ? bool.Parse(a.Attribute("IsZAxis").Value) : false,
                            PropPubEnOptions = new ClsOptionsModel().FunPubGetMenus(strID)
                        }).First();
        }

        /// <summary>
        /// Changes only the Name attribute; uniqueness is checked by FunPubBoolIsExist, which this
        /// method does not call.
        /// </summary>
        public void FunPubRename(int ParamIntReturnId, string ParamPreLinkBase, string NewPreLnkName)
        {
            XDocument objXDocQry = XDocument.Load(PriConstStrDataRepoPath + ParamIntReturnId.ToString() + Path.DirectorySeparatorChar + "PreLnkBases.xml");
            objXDocQry.Root.Descendants("PreLnkBase").Where(a => a.Attribute("RoleURI").Value == ParamPreLinkBase).First().SetAttributeValue("Name", NewPreLnkName);
            objXDocQry.Save(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + ParamIntReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml");
        }
        /// <summary>
        /// Replaces the DimDoms of the element named by PropPubStrRoleURI with every domain in
        /// PropPubLstDimDoms and its Selected flag, unlike FunPubSplit which filters, and stores
        /// IsPriEleVert. Other attributes and children stay as they are.
        /// </summary>
        public void FunPubUpdate(int ParamIntReturnId)
        {
            XDocument objXDocPreLnkBases = XDocument.Load(PriConstStrDataRepoPath + ParamIntReturnId.ToString() + Path.DirectorySeparatorChar + "PreLnkBases.xml");
            XElement objXEle = objXDocPreLnkBases.Root.Descendants("PreLnkBase").Where(a => a.Attribute("RoleURI").Value == PropPubStrRoleURI).First();
            // Requires an existing DimDoms element, which is removed and rebuilt rather than
            // merged.
            objXEle.Element("DimDoms").Remove();
            XElement objXDimDom = new XElement("DimDoms");
            foreach (ClsDimDoms objDimDoms in PropPubLstDimDoms)
            {

                foreach (ClsDoms objDoms in objDimDoms.PropPubLstDoms)
                {
                    objXDimDom.Add(new XElement("DimDom"
                        , new XAttribute("DimOrder", objDimDoms.PropPubDecDimOrder)
                        , new XAttribute("Dim", objDimDoms.PropPubStrDim)
                        , new XAttribute("DimText", objDimDoms.PropPubStrDimText)
                        , new XAttribute("Dom", objDoms.PropPubStrDom ?? string.Empty)
                        , new XAttribute("DomText", objDoms.PropPubStrDomText ?? string.Empty)
                        , new XAttribute("Selected", objDoms.PropPubBoolIsSelected)
                        , new XAttribute("TypeDim", objDimDoms.PropPubBoolIsTypeDim)));
                }

            }
            objXEle.Add(objXDimDom);
            objXEle.SetAttributeValue("IsPriEleVert", PropPubBoolIsPriEleVert);
            objXDocPreLnkBases.Save(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + ParamIntReturnId+Path.DirectorySeparatorChar + "PreLnkBases.xml");
        }
        /// <summary>
        /// Sets only the IsPriEleVert attribute of the PreLnkBase with the given RoleURI.
        /// </summary>
        public void FunPubUpdatePriEleDir(int ParamIntReturnId, string ParamStrRoleURI, bool IsPriEleVert)
        {
            XDocument objXDocPreLnkBases = XDocument.Load(PriConstStrDataRepoPath + "/" + ParamIntReturnId + "/PreLnkBases.xml");
            objXDocPreLnkBases.Descendants("PreLnkBase")
                            .Where(b => b.Attribute("RoleURI").Value == ParamStrRoleURI)
                            .First().SetAttributeValue("IsPriEleVert", IsPriEleVert);
            objXDocPreLnkBases.Save(PriConstStrDataRepoPath + "/" + ParamIntReturnId + "/PreLnkBases.xml");
        }

        /// <summary>
        /// Looks up by RoleURI and fetches dimensions with the RoleURI parameter; IsSelected is not
        /// read here and stays false.
        /// </summary>
        public ClsPreLnkBase FunPubSelect(int ParamIntReturnId, string ParamStrRoleURI)
        {
            return XDocument.Load(PriConstStrDataRepoPath + "/" + ParamIntReturnId + "/PreLnkBases.xml")
                        .Descendants("PreLnkBase")
                        .Where(b => b.Attribute("RoleURI").Value == ParamStrRoleURI)
                        .Select(a => new ClsPreLnkBase
                        {
                            PropPubIntId = int.Parse(a.Attribute("Id").Value),
                            PropPubStrName = a.Attribute("Name").Value,
                            PropPubStrRoleURI = a.Attribute("RoleURI").Value,
                            PropPubLstDimDoms = new ClsDimDoms().FunPubSelectByPreLnkBaseRoleURI(ParamIntReturnId, ParamStrRoleURI),
                            PropPubCustEles = a.Element("CustEles").Elements("Element").Select(b => b.Attribute("text").Value),
                            PropPubBoolIsPriEleVert = bool.Parse(a.Attribute("IsPriEleVert").Value),
                            PropPubBoolIsScenario = bool.Parse(a.Attribute("IsScenario").Value),
                            PropPubBoolIsClmnMap = bool.Parse(a.Attribute("IsClmnMap").Value),
                            PropPubBoolIsZAxis = a.Attribute("IsZAxis") != null ? bool.Parse(a.Attribute("IsZAxis").Value) : false
                        }).First();
        }
        /// <summary>
        /// Looks up by numeric Id, also reads IsSelected, and fetches dimensions with the RoleURI
        /// found on the element.
        /// </summary>
        public ClsPreLnkBase FunPubSelect(int ParamIntReturnId, int ParamIntPreLnkBaseId)
        {
            return XDocument.Load(PriConstStrDataRepoPath + "/" + ParamIntReturnId + "/PreLnkBases.xml")
                        .Descendants("PreLnkBase")
                        .Where(b => int.Parse(b.Attribute("Id").Value) == ParamIntPreLnkBaseId)
                        .Select(a => new ClsPreLnkBase
                        {
                            PropPubIntId = int.Parse(a.Attribute("Id").Value),
                            PropPubStrName = a.Attribute("Name").Value,
                            PropPubStrRoleURI = a.Attribute("RoleURI").Value,
                            PropPubLstDimDoms = new ClsDimDoms().FunPubSelectByPreLnkBaseRoleURI(ParamIntReturnId, a.Attribute("RoleURI").Value),
                            PropPubCustEles = a.Element("CustEles").Elements("Element").Select(b => b.Attribute("text").Value),
                            PropPubBoolIsPriEleVert = bool.Parse(a.Attribute("IsPriEleVert").Value),
                            PropPubBoolIsScenario = bool.Parse(a.Attribute("IsScenario").Value),
                            PropPubBoolIsClmnMap = bool.Parse(a.Attribute("IsClmnMap").Value),
                            PropPubBoolIsSelected = bool.Parse(a.Attribute("IsSelected").Value),
                            PropPubBoolIsZAxis = a.Attribute("IsZAxis") != null ? bool.Parse(a.Attribute("IsZAxis").Value) : false
                        }).First();
        }

        /// <summary>
        /// Returns the PreLnkBases marked IsSelected for a return, but only when that return has an
        /// XSD path in Returns.xml; otherwise null. An unknown return id throws from First().
        /// </summary>
        public IEnumerable<ClsPreLnkBase> FunPubSelectByReturnId(int ParamReturnId)
        {
            ClsReturn objRtn = XDocument.Load(PriConstStrReturnPath)
                .Descendants("Return")
                .Where(xele => int.Parse(xele.Attribute("Id").Value) == ParamReturnId)
                .Select(b => new ClsReturn()
                {
                    PropPubIntId = ParamReturnId,
                    PropPubStrName = b.Attribute("Name").Value,
                    PropPubStrXSDPath = b.Attribute("XSDPath").Value
                }).First();

            // A null or empty XSDPath yields null instead of an empty sequence.
            if (objRtn.PropPubStrXSDPath != null && objRtn.PropPubStrXSDPath != string.Empty)
            {
                // The file loads at call time, but the Where and Select run again on each
                // enumeration of the returned sequence.
                return XDocument.Load(PriConstStrDataRepoPath + "/" + ParamReturnId + "/PreLnkBases.xml")
                            .Descendants("PreLnkBase")
                            .Where(b => bool.Parse(b.Attribute("IsSelected").Value))
                            .Select(a => new ClsPreLnkBase
                            {
                                PropPubIntId = int.Parse(a.Attribute("Id").Value),
                                PropPubStrName = a.Attribute("Name").Value,
                                PropPubStrRoleURI = a.Attribute("RoleURI").Value,
                                PropPubBoolIsPriEleVert = bool.Parse(a.Attribute("IsPriEleVert").Value),
                                PropPubBoolIsScenario = bool.Parse(a.Attribute("IsScenario").Value),
                                PropPubBoolIsZAxis = a.Attribute("IsZAxis") != null ? bool.Parse(a.Attribute("IsZAxis").Value) : false,
                                PropPubBoolIsClmnMap = bool.Parse(a.Attribute("IsClmnMap").Value)
                            });
            }
            return null;
        }
        /// <summary>
        /// Returns false when another PreLnkBase, one with a different RoleURI, already has this
        /// Name, and true otherwise. Example: keeping an element's own name gives true because its
        /// own entry is excluded.
        /// </summary>
        public bool FunPubBoolIsExist(string ParamReturnName, int ParamIntReturnId, string PreLnkBaseId)
        {
            XDocument objXDoc = XDocument.Load(PriConstStrDataRepoPath + "/" + ParamIntReturnId + "/PreLnkBases.xml");

            // The PreLnkBaseId argument is compared against RoleURI, and only direct children of a
            // root named PreLnkBases are checked.
            if (objXDoc.Element("PreLnkBases").Elements("PreLnkBase").Where(xForm => xForm.Attribute("Name").Value == ParamReturnName && xForm.Attribute("RoleURI").Value != PreLnkBaseId).Count() > 0)
                return false;
            return true;
        }

        /// <summary>
        /// Returns 2 and saves nothing when an Element with the same text already exists (exact,
        /// case-sensitive match), or 1 after appending and saving.
        /// </summary>
        public int FunPubInsertCustEle(int ReturnId, string PreLinkBase, string CustEleName)
        {
            XDocument objXDoc = XDocument.Load(PriConstStrDataRepoPath + ReturnId.ToString() + Path.DirectorySeparatorChar + "PreLnkBases.xml");
            XElement objPreLnkBase = objXDoc.Root.Descendants("PreLnkBase").Where(a => a.Attribute("RoleURI").Value == PreLinkBase).First();
            if (objPreLnkBase.Element("CustEles").Elements("Element").Where(a => a.Attribute("text").Value == CustEleName).Count() > 0)
            {
                return 2;
            }
            objPreLnkBase.Element("CustEles").Add(new XElement("Element", new XAttribute("text", CustEleName)));
            objXDoc.Save(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + ReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml");
            return 1;
        }

        /// <summary>
        /// Removes the first custom element with the given text, deletes the mapping for StrCellId
        /// through ClsMapping, then saves this file.
        /// </summary>
        public void FunPubDeleteCustEle(int ReturnId, string PreLinkBase, string CustEleName, string StrCellId)
        {
            XDocument objXDoc = XDocument.Load(PriConstStrDataRepoPath + ReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml");
            // If the name is absent, First() throws here before the mapping call, so neither file
            // changes.
            objXDoc.Root.Descendants("PreLnkBase").Where(a => a.Attribute("RoleURI").Value == PreLinkBase).First().Element("CustEles").Elements("Element").Where(a => a.Attribute("text").Value == CustEleName).First().Remove();
            new ClsMapping().FunPubDeleteMapping(new ClsMappingEle
            {
                PropPubIntReturnId = ReturnId, 
                PropPubStrRoleURI = PreLinkBase, 
                PropPubStrCell = StrCellId
            });

            objXDoc.Save(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + ReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml");
        }
        /// <summary>
        /// Returns 2 when the new name already exists, which includes renaming to the same name,
        /// and 1 after renaming the first match and saving; an absent old name throws.
        /// </summary>
        public int FunPubRenameCustEle(int ReturnId, string PreLinkBase, string CustEleName, string CustEleNewName)
        {
            XDocument objXDoc = XDocument.Load(PriConstStrDataRepoPath + ReturnId.ToString() + Path.DirectorySeparatorChar + "PreLnkBases.xml");
            XElement objPreLnkBase = objXDoc.Root.Descendants("PreLnkBase").Where(a => a.Attribute("RoleURI").Value == PreLinkBase).First();
            if (objPreLnkBase.Element("CustEles").Elements("Element").Where(a => a.Attribute("text").Value == CustEleNewName).Count() > 0)
            {
                return 2;
            }
            objPreLnkBase.Element("CustEles").Elements("Element").Where(a => a.Attribute("text").Value == CustEleName).First().SetAttributeValue("text", CustEleNewName);
            objXDoc.Save(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + ReturnId + Path.DirectorySeparatorChar + "PreLnkBases.xml");
            return 1;
        }
        /// <summary>
        /// Builds a new instance whose Id holds ParamIntReturnId; no file is read.
        /// </summary>
        public ClsPreLnkBase FunPubSelectDomainDim(int ParamIntReturnId,int IntPreLnkBaseId, string strID)
        {
            return new ClsPreLnkBase { PropPubIntId = ParamIntReturnId };
        }
    }
}
