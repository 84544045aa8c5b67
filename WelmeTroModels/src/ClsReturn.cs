/*
 * Stores return definitions as XML. Each return is a Return element in a Returns.xml file under
 * the configured repository path. The pre link bases for a return are written to a PreLnkBases.xml
 * inside a folder named after its Id. The writers load a whole document, change or build elements
 * in memory and save it back. The readers project XML attributes into new ClsReturn objects, and
 * optional flags and numbers fall back to false or 0. PropPubIntId links the calls: FunPubSave
 * assigns it through MaxReturnId, and FunPubUpdate and both PreLnkBases writers find their element
 * or folder by it, so it must be set before any of them is called.
 */
using CommonClass;
using Microsoft.AspNetCore.Mvc.Rendering;
using Serilog;
using System.Xml.Linq;
using WelmeTro.Models;
using static Microsoft.AspNetCore.Http.HttpMethods;

namespace WelmeTro.Models
{
    /// <summary>
    /// Class Return is for Returns.
    /// </summary>
    public class ClsReturn:ClsMasterModel
    {

        /// <summary>
        /// This instance stores logs specific to the "ClsReturn" class.
        /// </summary>
        /// <param name="ClsReturn">Logger ClsReturn</param>
        private readonly ILogger logger = Log.ForContext<ClsReturn>();

        /// <summary>
        /// Gets or sets of Return Id.
        /// </summary>
        /// <param name="Return">Get and Set Id.</param>
        /// <value>Return.Prop.PubIntId</value>
        public int PropPubIntId { get; set; }

        /// <summary>
        /// Gets or sets of Return name.
        /// </summary>
        /// <param name="Return">Get and Set Name.</param>
        /// <value>Return.PropPubStrName</value>
        public string PropPubStrName { get; set; }

        /// <summary>
        /// Enable or Disable Return.
        /// </summary>
        /// <param name="Return">Get and Set bool value to Return.</param>
        /// <value>Return.PropPubBoolIsActive</value>
        public bool PropPubBoolIsActive { get; set; }


        /// <summary>
        /// IsLargeValidator.
        /// </summary>
        /// <param name="Return">IsLargeValidator.</param>
        /// <value>Return.PropPubBoolIsLargeValidator</value>
        public bool PropPubBoolIsLargeValidator { get; set; }


        /// <summary>
        /// IsEncryptionReq.
        /// </summary>
        /// <param name="Return">Get and Set bool value to return.</param>
        /// <value>Return.PropPubBoolIsEncryptionReq</value>
        public bool PropPubBoolIsEncryptionReq { get; set; }


        /// <summary>
        /// Enable or disable RBIValidation.
        /// </summary>
        public bool PropPubBoolIsRBIValidation { get; set; }


        /// <summary>
        /// Enable or disable SchCalcValidation.
        /// </summary>
        public bool PropPubBoolIsSchCalcValidation { get; set; }


        /// <summary>
        /// Enable or disable FormulaValidation.
        /// </summary>
        public bool PropPubBoolIsFormulaValidation { get; set; }


        /// <summary>
        /// Gets or sets of Instance Name Space.
        /// </summary>
        /// <param name="Return">Get and Set Instance Namespace.</param>
        /// <value>Return.PropPubStrInstanceNameSpace</value>
        public string PropPubStrInstanceNameSpace { get; set; }

        /// <summary>
        /// Gets or sets of Taxonomy Name Space.
        /// </summary>
        /// <param name="Return">Get and Set Taxonomy Namespace.</param>
        /// <value>Return.PropPubStrTaxonomyNameSpace</value>
        public string PropPubStrTaxonomyNameSpace { get; set; }

        /// <summary>
        /// XSD physical path.
        /// </summary>
        /// <param name="Return">Get and Set XSD Path.</param>
        /// <value>Return.PropPubStrXSDPath</value>
        public string PropPubStrXSDPath { get; set; }

        /// <summary>
        /// TLBPath.
        /// </summary>
        /// <param name="Return">Get and Set TLBPath.</param>
        /// <value>ClsReturn.PropPubStrTLBPath</value>
        public string PropPubStrTLBPath { get; set; }

        /// <summary>
        /// TLBGLPath.
        /// </summary>
        /// <param name="Return">Get and Set PropPubStrTLBGLPath.</param>
        /// <value>ClsReturn.PropPubStrTLBGLPath</value>
        public string PropPubStrTLBGLPath { get; set; }


        /// <summary>
        /// Gets or set Return properties by constructor.
        /// </summary>
        /// <param name="Return">pre link Base constructor.</param>
        /// <value>Return. PropPubLstPreLnkBase</value>
        public IEnumerable<ClsPreLnkBase> PropPubLstPreLnkBase { get; set; }

        /// <summary>
        /// Get or set Return properties as post back mode (New or Edit).
        /// </summary>
        /// <param name="Return">Return post back mode</param>
        /// <value>Return. PropPubStrPostBackMode</value>
        public string PropPubStrPostBackMode { get; set; }

        /// <summary>
        /// Get or set the XSD files
        /// </summary>
        /// <param name="Return">Returns Xsd Files</param>
        /// <value> Return.PropPubXsdFiles </value>
        public IEnumerable<SelectListItem> PropPubXsdFiles { get; set; }

        /// <summary>
        /// Get or set Return properties as period id.
        /// </summary>
        /// <param name="Return">Return period id</param>
        /// <value>Return. PropPubIntPeriodId</value>
        public int PropPubIntPeriodId { get; set; }

        /// <summary>
        /// Get or set Return properties as period.
        /// </summary>
        /// <param name="Return">Return period</param>
        /// <value>Return. PropPubLstPeriod</value>
        public IEnumerable<SelectListItem> PropPubLstPeriod { get; set; }

        /// <summary>
        /// Version for application used for schema versioning.
        /// Set by application
        /// </summary>
        /// <param name="Return">Return Version</param>
        /// <value>Return. PropPubStrVersion</value>
        public string PropPubStrVersion { get; set; }

        /// <summary>
        /// Href (link), in general, the link is used by providing the
        /// URI (Universal Resource Identifier) such as URL (World Wide
        /// Web Uniform Resource Locator) which defines the address of a linked resource: a resource
        /// (web page or other) that can be reached by following the
        /// link.
        /// According to the official specifications, the URI is divided into six components, with no particular separator
        /// before the first one: URI = Scheme "://" Authority Path Query Fragment,
        /// This attribute can have value for any of first two, second, third and fourth components of link address..
        /// Eg. If PropPubStrHref = ‘http://www.openlinksw.com/main/main_ie.vsp’ Then
        /// 1. Scheme = http
        /// 2. Authority= ‘www.openlinksw.com
        /// 3. Path = /main/main_ie.vsp
        /// 4. Query = <blank>
        /// 5. Fragment = <blank>
        /// </summary>
        /// <param name="Return">Return Href</param>
        /// <value>Return. PropPubStrHref</value>
        public string PropPubStrHref { get; set; }


        /// <summary>
        /// Add TBL property to Return.
        /// </summary>
        /// <param name="Return">Get Bool value</param>
        /// <value> Return.PropPubBoolIsTBL</value>
        public bool PropPubBoolIsTBL { get; set; }


        /// <summary>
        /// PropPubStrPriDimDomLoadCriteria
        /// </summary>
        public string PropPubStrPriDimDomLoadCriteria { get; set; }


        /// <summary>
        /// Add IsCims property to Return.
        /// </summary>
        /// <param name="Return">Get Bool value</param>
        /// <value> Return.PropPubBoolIsCims</value>
        public bool PropPubBoolIsCims { get; set; }


        /// <summary>
        /// Add ReportingFreq as a property to Return.
        /// </summary>
        /// <param name="Return">Get value</param>
        /// <value> Return.PropPubStrReportingFreq</value>
        public string PropPubStrReportingFreq { get; set; }


        /// <summary>
        /// Add DueDays as a property to Return.
        /// </summary>
        /// <param name="Return">Get value</param>
        /// <value> Return.PropPubIntDueDays</value>
        public int PropPubIntDueDays { get; set; }


        /// <summary>
        /// Data repository path.
        /// </summary>
        /// <param name="Return">Get physical path</param>
        /// <value>Return. PriConstStrDataRepoPath</value>
        private readonly string PriConstStrDataRepoPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath");

        /// <summary>
        /// Returns path.
        /// </summary>
        /// <param name="Return">Get physical path</param>
        /// <value>Return. PriConstStrReturnPath</value>
        private readonly string PriConstStrReturnPath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "Returns.xml";

        /// <summary>
        /// Update PreLnkBase using Return class.
        /// </summary>
        /// <returns>It returns void.</returns>
        public void FunPubUpdatePreLnkBases()
        {


            // Reads the existing PreLnkBases.xml from the folder named after PropPubIntId, so Id
            // 1005 reads <DataRepoPath>/1005/PreLnkBases.xml. The file must already exist, such as
            // one written by FunPubSavePreLnkBases, or Load throws.
            XDocument PreLnkBases = XDocument.Load(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + PropPubIntId.ToString() + Path.DirectorySeparatorChar + @"PreLnkBases.xml");

            // The document root must be named PreLnkBases. Any other root name leaves xelement
            // null, and the first lookup in the loop then fails.
            XElement xelement = PreLnkBases.Element("PreLnkBases");

            // A null list skips the attribute updates, but the file is still deleted and saved
            // again below with its content unchanged.
            if (PropPubLstPreLnkBase != null)
            {
                // Only three flags are copied back for each entry. Names, role URIs and the nested
                // DimDoms and PriEles already in the file stay as they are.
                foreach (ClsPreLnkBase PLB in PropPubLstPreLnkBase)
                {
                    // First throws InvalidOperationException when no PreLnkBase in the file has
                    // the entry's Id, so every Id in PropPubLstPreLnkBase must already be present.
                    // An element with a missing or non-numeric Id attribute also throws, because
                    // int.Parse runs on each element checked.
                    XElement xelePLB = xelement.Elements("PreLnkBase").First(a => int.Parse(a.Attribute("Id").Value) == PLB.PropPubIntId);
                    xelePLB.SetAttributeValue("IsSelected", PLB.PropPubBoolIsSelected);
                    xelePLB.SetAttributeValue("IsClmnMap", PLB.PropPubBoolIsClmnMap);
                    // SetAttributeValue adds the attribute when it is absent, so IsZAxis appears
                    // here on entries whose file was built by FunPubSavePreLnkBases, which never
                    // writes it.
                    xelePLB.SetAttributeValue("IsZAxis", PLB.PropPubBoolIsZAxis);
                }
            }

            // Creates the per-return folder when it is missing, so that the save below has a
            // target directory.
            if (!Directory.Exists(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + PropPubIntId.ToString()))
            {
                Directory.CreateDirectory(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + PropPubIntId.ToString());
            }

            // The whole document is already in memory at this point, so deleting the old file
            // loses nothing, and Save then writes a fresh file in its place.
            if (System.IO.File.Exists(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + PropPubIntId.ToString() + Path.DirectorySeparatorChar + @"PreLnkBases.xml"))
            {
                System.IO.File.Delete(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + PropPubIntId.ToString() + Path.DirectorySeparatorChar + @"PreLnkBases.xml");

            }
            // Writes the updated tree back to the same path it was read from.
            PreLnkBases.Save(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + PropPubIntId.ToString() + Path.DirectorySeparatorChar + @"PreLnkBases.xml");
        }

        /// <summary>
        /// Save PreLnkBase using Return class.
        /// </summary>
        /// <returns>It returns void.</returns>
        public void FunPubSavePreLnkBases()
        {
            // Loads the master Returns.xml, which is only read here and never saved by this
            // method.
            XDocument ReturnDoc = XDocument.Load(PriConstStrReturnPath);

            // First throws when no Return carries this PropPubIntId, so the return must already be
            // saved, for example by FunPubSave, before its pre link bases are written.
            XElement xeleReturn = ReturnDoc.Descendants("Return").First(xele => (int.Parse(xele.Attribute("Id").Value) == this.PropPubIntId));

            // Builds a brand-new PreLnkBases root in memory and merges nothing from any existing
            // file. Attributes that only FunPubUpdatePreLnkBases sets, such as IsZAxis, are
            // therefore not carried over when the file is replaced.
            XElement xelePreLnkBases = new XElement("PreLnkBases");
            // With a null list the root stays empty, and an empty PreLnkBases file is still
            // written.
            if (PropPubLstPreLnkBase != null)
            {
                foreach (ClsPreLnkBase PLB in PropPubLstPreLnkBase)
                {
                    // Each pre link base gets one DimDoms container, added even when empty, so
                    // every PreLnkBase written here has a DimDoms child.
                    XElement xeleDimDoms = new XElement("DimDoms");
                    if (PLB.PropPubLstDimDoms != null)
                    {
                        // Flattens the dimension and domain tree into rows. Each domain becomes
                        // one DimDom carrying its dimension's Dim, DimText, DimOrder and TypeDim.
                        // A dimension with three domains yields three rows that repeat the same
                        // dimension values, and a dimension with an empty domain list yields none.
                        foreach (ClsDimDoms Dim in PLB.PropPubLstDimDoms)
                        {
                            foreach (ClsDoms Dom in Dim.PropPubLstDoms)
                            {
                                // Dom and DomText fall back to empty strings when null because an
                                // XAttribute cannot hold a null value. The other values, including
                                // DimText, are written exactly as given.
                                xeleDimDoms.Add(new XElement("DimDom",
                                                             new XAttribute("Id", Dom.PropPubIntId),
                                                             new XAttribute("DimOrder", Dim.PropPubDecDimOrder),
                                                             new XAttribute("Dim", Dim.PropPubStrDim),
                                                             new XAttribute("DimText", Dim.PropPubStrDimText),
                                                             new XAttribute("Dom", (Dom.PropPubStrDom == null) ? String.Empty : Dom.PropPubStrDom),
                                                             new XAttribute("DomText", (Dom.PropPubStrDomText == null) ? String.Empty : Dom.PropPubStrDomText),
                                                             new XAttribute("Selected", Dom.PropPubBoolIsSelected),
                                                             new XAttribute("TypeDim", Dim.PropPubBoolIsTypeDim)
                                        )
                                               );
                            }
                        }
                    }

                    // Primary elements are written like the DimDoms, one PriEle per entry, under a
                    // PriEles container that is present even when the list is null.
                    XElement xelePriEles = new XElement("PriEles");
                    if (PLB.PropPubLstPriEles != null)
                    {
                        foreach (ClsPriEles PriEle in PLB.PropPubLstPriEles)
                        {
                            // Each PriEle keeps its Id, names, abstract flag, period type, data
                            // type and selection as attributes. Pri, PriText, PerType and DataType
                            // must be non-null for the XAttribute constructors to succeed.
                            xelePriEles.Add(new XElement("PriEle",
                                                        new XAttribute("Id", PriEle.PropPubIntId),
                                                        new XAttribute("Pri", PriEle.PropPubStrPri),
                                                        new XAttribute("PriText", PriEle.PropPubStrPriText),
                                                        new XAttribute("IsAbstr", PriEle.PropPubBoolIsAbstract),
                                                        new XAttribute("PerType", PriEle.PropPubStrPerType),
                                                        new XAttribute("DataType", PriEle.PropPubStrDataType),
                                                        new XAttribute("Selected", PriEle.PropPubBoolIsSelected)
                                                        )
                                           );
                        }
                    }

                    // Each pre link base becomes one PreLnkBase element with its flags as
                    // attributes and three children in fixed order: DimDoms, an always-empty
                    // CustEles, and PriEles. Name and RoleURI must be non-null.
                    xelePreLnkBases.Add(new XElement("PreLnkBase",
                                                    new XAttribute("Id", PLB.PropPubIntId),
                                                    new XAttribute("Name", PLB.PropPubStrName),
                                                    new XAttribute("RoleURI", PLB.PropPubStrRoleURI),
                                                    new XAttribute("IsSelected", PLB.PropPubBoolIsSelected),
                                                    new XAttribute("IsPriEleVert", PLB.PropPubBoolIsPriEleVert),
                                                    new XAttribute("IsScenario", PLB.PropPubBoolIsScenario),
                                                    new XAttribute("IsClmnMap", PLB.PropPubBoolIsClmnMap),
                                                    xeleDimDoms,
                                                    new XElement("CustEles"),
                                                    xelePriEles
                                                    )
                                       );
                }
            }

            // A fresh document receives the built root below, after the folder check.
            XDocument PreLnkBases = new XDocument();

            // Creates the folder named by PropPubIntId when it is missing, since XDocument.Save
            // does not create directories.
            if (!Directory.Exists(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + PropPubIntId.ToString()))
            {
                Directory.CreateDirectory(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + PropPubIntId.ToString());
            }

            // The root goes into the new document only now, so the document saved below holds
            // exactly the tree built above.
            PreLnkBases.Add(xelePreLnkBases);
            // Removes the previous file so that the newly built tree fully replaces it instead of
            // being merged with it.
            if (System.IO.File.Exists(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + PropPubIntId.ToString() + Path.DirectorySeparatorChar + @"PreLnkBases.xml"))
            {
                System.IO.File.Delete(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + PropPubIntId.ToString() + Path.DirectorySeparatorChar + @"PreLnkBases.xml");

            }
            // Saves to the same per-return path that FunPubUpdatePreLnkBases later loads and
            // rewrites.
            PreLnkBases.Save(PriConstStrDataRepoPath + Path.DirectorySeparatorChar + PropPubIntId.ToString() + Path.DirectorySeparatorChar + @"PreLnkBases.xml");
        }


        /// <summary>
        /// Add Return details in xml.
        /// </summary>
        /// <param Return>Return.FunPubSave is a class method.
        /// This method takes no parameter.
        /// Assigns a new Id and adds the Return details in xml.</param>
        /// <returns>The saved Return.</returns>
        public ClsReturn FunPubSave()
        {
            // Loads the full Returns.xml. The new Return is appended in memory and the whole file
            // is saved back afterwards.
            XDocument xdoc = XDocument.Load(PriConstStrReturnPath);
            // The new Id is one above the current maximum. With no returns MaxReturnId gives 1000,
            // so the first Id is 1001. With Ids 1001 and 1004 present, the next is 1005.
            // MaxReturnId reads the file separately from disk.
            PropPubIntId = (MaxReturnId()) + 1;

            // Appends the new Return under the Returns root with every property as an attribute.
            // XSDPath always starts empty and is filled only by FunPubUpdate. Name, both
            // namespaces, Version, Href and RepFreq must be non-null here, since XAttribute throws
            // on a null value.
            xdoc.Element("Returns").Add(new XElement("Return",
                                                    new XAttribute("Id", PropPubIntId),
                                                    new XAttribute("Name", PropPubStrName),
                                                    new XAttribute("InstanceNameSpace", PropPubStrInstanceNameSpace),
                                                    new XAttribute("TaxonomyNameSpace", PropPubStrTaxonomyNameSpace),
                                                    new XAttribute("PeriodId", PropPubIntPeriodId),
                                                    new XAttribute("DueDays", PropPubIntDueDays),
                                                    new XAttribute("Status", PropPubBoolIsActive),
                                                    new XAttribute("IsLargeValidator", PropPubBoolIsLargeValidator),
                                                    new XAttribute("IsRBIValidation", PropPubBoolIsRBIValidation),
                                                    new XAttribute("IsEncryptionReq", PropPubBoolIsEncryptionReq),
                                                    new XAttribute("IsSchCalValidation", PropPubBoolIsSchCalcValidation),
                                                    new XAttribute("IsFormulaValidation", PropPubBoolIsFormulaValidation),
                                                    new XAttribute("Version", PropPubStrVersion),
                                                    new XAttribute("IsTBL", this.PropPubBoolIsTBL),
                                                    new XAttribute("Href", PropPubStrHref),
                                                    new XAttribute("XSDPath", ""),
                                                    new XAttribute("IsCims", this.PropPubBoolIsCims),
                                                    new XAttribute("RepFreq", PropPubStrReportingFreq)
                                                ));

            // Persists the whole document, replacing the file's previous contents.
            xdoc.Save(PriConstStrReturnPath);
            // Returns this same instance, which now carries the assigned Id, so the caller can go
            // on to folder-based steps such as FunPubSavePreLnkBases.
            return this;
        }

        /// <summary>
        /// Update a Return
        /// </summary>
        /// <param Return>Return.FunPubUpdate is a class method.
        /// This method takes no parameter.
        /// Update Return details in Returns.xml.</param>
        /// <returns>It returns void.</returns>
        public void FunPubUpdate()
        {
            // Loads the file and finds the Return by PropPubIntId. First throws when nothing
            // matches, and any element checked without a numeric Id attribute also throws.
            XDocument xdoc = XDocument.Load(PriConstStrReturnPath);
            XElement xeleReturn = xdoc.Descendants("Return").First(xele => (int.Parse(xele.Attribute("Id").Value) == this.PropPubIntId));
            // Name, Version and Href are passed as given, and SetAttributeValue removes an
            // attribute when given null. The namespaces and XSDPath below are turned into empty
            // strings instead, so their attributes always stay present.
            xeleReturn.SetAttributeValue("Name", PropPubStrName);
            xeleReturn.SetAttributeValue("InstanceNameSpace", PropPubStrInstanceNameSpace != null ? PropPubStrInstanceNameSpace : string.Empty);
            xeleReturn.SetAttributeValue("TaxonomyNameSpace", PropPubStrTaxonomyNameSpace != null ? PropPubStrTaxonomyNameSpace : string.Empty);
            // PeriodId and DueDays are ints, so they are always written. PeriodId is stored as its
            // decimal string, for example 3 becomes "3".
            xeleReturn.SetAttributeValue("PeriodId", PropPubIntPeriodId.ToString());
            xeleReturn.SetAttributeValue("DueDays", PropPubIntDueDays);
            xeleReturn.SetAttributeValue("XSDPath", PropPubStrXSDPath == null ? string.Empty : PropPubStrXSDPath);
            xeleReturn.SetAttributeValue("Version", PropPubStrVersion);
            xeleReturn.SetAttributeValue("Href", PropPubStrHref);
            // Status holds PropPubBoolIsActive and is the attribute that the active-return selects
            // filter on.
            xeleReturn.SetAttributeValue("Status", PropPubBoolIsActive);
            xeleReturn.SetAttributeValue("IsTBL", PropPubBoolIsTBL);

            // The optional string attributes are touched only when their property is non-null. A
            // null RepFreq, TblPath or TblGlPath keeps whatever the file already holds, while an
            // empty string overwrites it.
            if (PropPubStrReportingFreq != null)
            {
                // XElement.Add throws when the attribute already exists, so presence is checked
                // first. Both branches leave the attribute holding the new value.
                if (xeleReturn.Attribute("RepFreq") == null)
                {
                    xeleReturn.Add(new XAttribute("RepFreq", PropPubStrReportingFreq));
                }
                else
                {
                    xeleReturn.SetAttributeValue("RepFreq", PropPubStrReportingFreq);
                }
            }

            // TblPath follows the same rule as RepFreq: null keeps the stored value, and any other
            // string replaces it.
            if (PropPubStrTLBPath != null)
            {
                if (xeleReturn.Attribute("TblPath") == null)
                {
                    xeleReturn.Add(new XAttribute("TblPath", PropPubStrTLBPath));
                }
                else
                {
                    xeleReturn.SetAttributeValue("TblPath", PropPubStrTLBPath);
                }
            }

            // TblGlPath follows the same keep-on-null rule. Note the attribute name TblGlPath,
            // which FunPubSelect reads back into PropPubStrTLBGLPath.
            if (PropPubStrTLBGLPath != null)
            {
                if (xeleReturn.Attribute("TblGlPath") == null)
                {
                    xeleReturn.Add(new XAttribute("TblGlPath", PropPubStrTLBGLPath));
                }
                else
                {
                    xeleReturn.SetAttributeValue("TblGlPath", PropPubStrTLBGLPath);
                }
            }


            // The boolean flags from here on are always written as true or false. A Return element
            // that lacks any of them gains it on its first update.
            if (xeleReturn.Attribute("IsLargeValidator") == null)
            {
                xeleReturn.Add(new XAttribute("IsLargeValidator", PropPubBoolIsLargeValidator));
            }
            else
            {
                xeleReturn.SetAttributeValue("IsLargeValidator", PropPubBoolIsLargeValidator);
            }

            if (xeleReturn.Attribute("IsRBIValidation") == null)
            {
                xeleReturn.Add(new XAttribute("IsRBIValidation", PropPubBoolIsRBIValidation));
            }
            else
            {
                xeleReturn.SetAttributeValue("IsRBIValidation", PropPubBoolIsRBIValidation);
            }


            // IsCims is written on every update, so the Cims filter in the RType overload of
            // FunPubSelectAllActiveForms sees the value set here.
            if (xeleReturn.Attribute("IsCims") == null)
            {
                xeleReturn.Add(new XAttribute("IsCims", PropPubBoolIsCims));
            }
            else
            {
                xeleReturn.SetAttributeValue("IsCims", PropPubBoolIsCims);
            }


            if (xeleReturn.Attribute("IsEncryptionReq") == null)
            {
                xeleReturn.Add(new XAttribute("IsEncryptionReq", PropPubBoolIsEncryptionReq));
            }
            else
            {
                xeleReturn.SetAttributeValue("IsEncryptionReq", PropPubBoolIsEncryptionReq);
            }

            // The attribute is spelled IsSchCalValidation, and it is stored from
            // PropPubBoolIsSchCalcValidation. FunPubSave and the selects use the same spelling.
            if (xeleReturn.Attribute("IsSchCalValidation") == null)
            {
                xeleReturn.Add(new XAttribute("IsSchCalValidation", PropPubBoolIsSchCalcValidation));
            }
            else
            {
                xeleReturn.SetAttributeValue("IsSchCalValidation", PropPubBoolIsSchCalcValidation);
            }

            if (xeleReturn.Attribute("IsFormulaValidation") == null)
            {
                xeleReturn.Add(new XAttribute("IsFormulaValidation", PropPubBoolIsFormulaValidation));
            }
            else
            {
                xeleReturn.SetAttributeValue("IsFormulaValidation", PropPubBoolIsFormulaValidation);
            }

            if (xeleReturn.Attribute("IsTBL") == null)
            {
                xeleReturn.Add(new XAttribute("IsTBL", PropPubBoolIsTBL));
            }
            else
            {
                xeleReturn.SetAttributeValue("IsTBL", PropPubBoolIsTBL);
            }
            // Saves the full document, so all attribute changes land together. If anything above
            // throws, the file on disk stays unchanged.
            xdoc.Save(PriConstStrReturnPath);
        }

        /// <summary>
        /// Select Return details based on Id for edit and view.
        /// </summary>
        /// <param Return>Return.FunPubSelect is a class method.
        /// This method takes the Return Id.
        /// Select Return details with ParamIntId.</param>
        /// <returns>The Return with its pre link bases.</returns>
        public ClsReturn FunPubSelect(int ParamIntId)
        {
            // Loads Returns.xml and filters the Return elements by Id. int.Parse runs on each
            // element's Id and throws on a missing or non-numeric value.
            XDocument xdoc = XDocument.Load(PriConstStrReturnPath);
            var xdocUsers = from xeleUser in xdoc.Descendants("Return")
                            where int.Parse(xeleUser.Attribute("Id").Value) == ParamIntId
                            select xeleUser;

            // Requires exactly one match, so both an unknown Id and a duplicated Id throw. The
            // message lists every Id found: asking for 7 with returns 1001 and 1002 gives
            // "In-valid Return Id! 7,Possible Returns are: 1001,1002".
            if (xdocUsers.Count() != 1)
            {
                throw new Exception("In-valid Return Id! " + ParamIntId.ToString() + ",Possible Returns are: " + String.Join(",", (from a in xdoc.Descendants("Return") select a.Attribute("Id").Value).ToArray()));
            }
            // The filter query is deferred, so it runs again here after Count, and First takes the
            // single match. Name, both namespaces, PeriodId, XSDPath, Version, Href and Status are
            // required and throw when absent. DueDays falls back to 0, the flags to false, and the
            // two paths and RepFreq to empty strings.
            ClsReturn ret = (from xdocUser in xdocUsers
                             select new ClsReturn
                             {
                                 PropPubIntId = ParamIntId,
                                 PropPubStrName = xdocUser.Attribute("Name").Value,
                                 PropPubStrInstanceNameSpace = xdocUser.Attribute("InstanceNameSpace").Value,
                                 PropPubStrTaxonomyNameSpace = xdocUser.Attribute("TaxonomyNameSpace").Value,
                                 PropPubIntPeriodId = int.Parse(xdocUser.Attribute("PeriodId").Value),
                                 PropPubIntDueDays = xdocUser.Attribute("DueDays") == null ? 0 : int.Parse(xdocUser.Attribute("DueDays").Value),
                                 PropPubStrXSDPath = xdocUser.Attribute("XSDPath").Value,
                                 PropPubStrVersion = xdocUser.Attribute("Version").Value,
                                 PropPubStrHref = xdocUser.Attribute("Href").Value,
                                 PropPubBoolIsActive = Convert.ToBoolean(xdocUser.Attribute("Status").Value),
                                 PropPubBoolIsLargeValidator = xdocUser.Attribute("IsLargeValidator") != null && Convert.ToBoolean(xdocUser.Attribute("IsLargeValidator").Value),
                                 PropPubBoolIsRBIValidation = xdocUser.Attribute("IsRBIValidation") != null && Convert.ToBoolean(xdocUser.Attribute("IsRBIValidation").Value),
                                 PropPubBoolIsEncryptionReq = xdocUser.Attribute("IsEncryptionReq") != null && Convert.ToBoolean(xdocUser.Attribute("IsEncryptionReq").Value),
                                 PropPubBoolIsSchCalcValidation = xdocUser.Attribute("IsSchCalValidation") != null && Convert.ToBoolean(xdocUser.Attribute("IsSchCalValidation").Value),
                                 PropPubBoolIsFormulaValidation = xdocUser.Attribute("IsFormulaValidation") != null && Convert.ToBoolean(xdocUser.Attribute("IsFormulaValidation").Value),
                                 PropPubBoolIsTBL = xdocUser.Attribute("IsTBL") != null && Convert.ToBoolean(xdocUser.Attribute("IsTBL").Value),
                                 PropPubStrTLBPath = xdocUser.Attribute("TblPath") == null ? "" : xdocUser.Attribute("TblPath").Value,
                                 PropPubStrTLBGLPath = xdocUser.Attribute("TblGlPath") == null ? "" : xdocUser.Attribute("TblGlPath").Value,
                                 PropPubBoolIsCims = xdocUser.Attribute("IsCims") != null && Convert.ToBoolean(xdocUser.Attribute("IsCims").Value),
                                 PropPubStrReportingFreq = xdocUser.Attribute("RepFreq") == null ? "" : xdocUser.Attribute("RepFreq").Value

                             }).First();

            // Pre link bases are loaded only when XSDPath is non-empty. A return created by
            // FunPubSave has XSDPath "" until FunPubUpdate sets it, so a fresh return comes back
            // with PropPubLstPreLnkBase left null.
            if (ret.PropPubStrXSDPath != null && ret.PropPubStrXSDPath != string.Empty)
            {
                // The PreLnkBases.xml for this Id must exist whenever XSDPath is set, or Load
                // throws.
                XDocument PreLnkBases = XDocument.Load(PriConstStrDataRepoPath + ParamIntId.ToString() + "/PreLnkBases.xml");
                // The projection is lazy, so each enumeration of PropPubLstPreLnkBase runs the
                // query again. For each PreLnkBase it calls
                // ClsDimDoms.FunPubSelectByPreLnkBaseRoleURI with the return Id and role URI.
                // PriEles are not loaded here.
                ret.PropPubLstPreLnkBase = (from a in PreLnkBases.Descendants("PreLnkBase")
                                            select new ClsPreLnkBase
                                            {
                                                // Every attribute here is required except IsZAxis,
                                                // which falls back to false because
                                                // FunPubSavePreLnkBases never writes it. bool.Parse
                                                // ignores case, so it accepts the lowercase true and
                                                // false that XAttribute writes for bools.
                                                PropPubIntId = int.Parse(a.Attribute("Id").Value),
                                                PropPubStrName = a.Attribute("Name").Value,
                                                PropPubStrRoleURI = a.Attribute("RoleURI").Value,
                                                PropPubBoolIsSelected = bool.Parse(a.Attribute("IsSelected").Value),
                                                PropPubBoolIsPriEleVert = bool.Parse(a.Attribute("IsPriEleVert").Value),
                                                PropPubLstDimDoms = new ClsDimDoms().FunPubSelectByPreLnkBaseRoleURI(ParamIntId, a.Attribute("RoleURI").Value),
                                                PropPubBoolIsScenario = bool.Parse(a.Attribute("IsScenario").Value),
                                                PropPubBoolIsClmnMap = bool.Parse(a.Attribute("IsClmnMap").Value),
                                                PropPubBoolIsZAxis = a.Attribute("IsZAxis") != null ? bool.Parse(a.Attribute("IsZAxis").Value) : false
                                            });
            }
            return ret;

        }

        /// <summary>
        /// Select all Returns by FunPubSelectAll method.
        /// </summary>
        /// <param Return>FunPubSelectAll is a class method.
        /// This method takes no parameter.
        /// Select details of all Returns.</param>
        /// <returns>All Returns in a List.</returns>
        public IEnumerable<ClsReturn> FunPubSelectAll()
        {
            // The file is loaded at once, but the query is returned lazily. Attributes are parsed
            // only as the caller enumerates, so a malformed element throws during enumeration
            // rather than inside this method.
            XDocument Returns = XDocument.Load(PriConstStrReturnPath);
            return from Return in Returns.Descendants("Return")
                   select new ClsReturn
                   {
                       // Reads the same core attributes as FunPubSelect. IsCims, RepFreq, TblPath
                       // and TblGlPath are not mapped and keep their defaults, and pre link bases
                       // are not loaded.
                       PropPubIntId = int.Parse(Return.Attribute("Id").Value),
                       PropPubStrName = Return.Attribute("Name").Value,
                       PropPubStrInstanceNameSpace = Return.Attribute("InstanceNameSpace").Value,
                       PropPubStrTaxonomyNameSpace = Return.Attribute("TaxonomyNameSpace").Value,
                       PropPubIntPeriodId = int.Parse(Return.Attribute("PeriodId").Value),
                       PropPubIntDueDays = Return.Attribute("DueDays") == null ? 0 : int.Parse(Return.Attribute("DueDays").Value),
                       PropPubStrXSDPath = Return.Attribute("XSDPath").Value,
                       PropPubStrVersion = Return.Attribute("Version").Value,
                       PropPubStrHref = Return.Attribute("Href").Value,
                       PropPubBoolIsActive = Convert.ToBoolean(Return.Attribute("Status").Value),
                       PropPubBoolIsLargeValidator = Return.Attribute("IsLargeValidator") != null && Convert.ToBoolean(Return.Attribute("IsLargeValidator").Value),
                       PropPubBoolIsRBIValidation = Return.Attribute("IsRBIValidation") != null && Convert.ToBoolean(Return.Attribute("IsRBIValidation").Value),
                       PropPubBoolIsEncryptionReq = Return.Attribute("IsEncryptionReq") != null && Convert.ToBoolean(Return.Attribute("IsEncryptionReq").Value),
                       PropPubBoolIsSchCalcValidation = Return.Attribute("IsSchCalValidation") != null && Convert.ToBoolean(Return.Attribute("IsSchCalValidation").Value),
                       PropPubBoolIsFormulaValidation = Return.Attribute("IsFormulaValidation") != null && Convert.ToBoolean(Return.Attribute("IsFormulaValidation").Value),
                       PropPubBoolIsTBL = Return.Attribute("IsTBL") != null && Convert.ToBoolean(Return.Attribute("IsTBL").Value),
                   };
        }

        /// <summary>
        /// Get max return id.
        /// </summary>
        /// <param Return>Get max value of Return id.</param>
        /// <returns>Maximum of Return Id of type int.</returns>
        public int MaxReturnId()
        {
            // Reads the master file from disk each time. FunPubSave uses the result to derive the
            // next Id.
            XDocument xdoc = XDocument.Load(PriConstStrReturnPath);
            IEnumerable<XElement> lstRet = xdoc.Descendants("Return"); 
          
            // With no Return elements the method returns 1000 as a base, so FunPubSave's first Id
            // becomes 1001. Max would throw on an empty sequence.
            if (lstRet.Count() == 0)
            {
                return 1000;
            }
          
            // Takes the numeric maximum whatever the file order: Ids 1001, 1003 and 1002 give
            // 1003. A missing or non-numeric Id throws.
            var result = lstRet.Max(ele => int.Parse(ele.Attribute("Id").Value));
            return result;


        }

        /// <summary>
        /// Select all active returns by Login Id a method
        /// </summary>
        /// <param Return>An IEnumerable of Returns based on user login id.</param>
        /// <returns>Id, Name, PropPubBoolIsActive and version of the Returns exist in Returns.xml</returns>
        public IEnumerable<ClsReturn> FunPubSelectAllActiveFormsByLoginId(string LoginId)
        {
            ClsUserModel User = new ClsUserModel().FunPubSelectUserByLoginId(LoginId);
            // Hands off to the parameterless FunPubSelectAllActiveForms, so the result has the
            // same fields and order as that method.
            return FunPubSelectAllActiveForms();
        }

        /// <summary>
        /// Select all active returns a method
        /// </summary>
        /// <param Return>An IEnumerable of Returns.</param>
        /// <returns>Returns.</returns>
        public IEnumerable<ClsReturn> FunPubSelectAllActiveForms()
        {

            // Keeps only Returns whose Status parses to true. Boolean.Parse throws on a missing or
            // non-boolean Status, and the query runs once in the loop below.
            IEnumerable<XElement> lstForms = from xForm in XDocument.Load(PriConstStrReturnPath).Descendants("Return")
                                             where Boolean.Parse(xForm.Attribute("Status").Value) == true
                                             select xForm;

            // Results are collected into a List, so the file is fully parsed before returning.
            // IsCims is mapped, but the encryption, schedule-calculation and formula flags,
            // RepFreq and both TBL paths keep their defaults.
            List<ClsReturn> lstReturnss = new List<ClsReturn>();
            foreach (var Frm in lstForms)
            {
                ClsReturn Return = new ClsReturn();
                Return.PropPubIntId = Convert.ToInt32(Frm.Attribute("Id").Value);
                Return.PropPubStrName = Frm.Attribute("Name").Value;
                Return.PropPubIntPeriodId = Convert.ToInt32(Frm.Attribute("PeriodId").Value);
                // DueDays falls back to 0 when the attribute is absent. Convert.ToInt32 throws on
                // a non-numeric value.
                Return.PropPubIntDueDays = Frm.Attribute("DueDays") == null ? 0 : Convert.ToInt32(Frm.Attribute("DueDays").Value);
                Return.PropPubStrTaxonomyNameSpace = Frm.Attribute("TaxonomyNameSpace").Value;
                Return.PropPubStrXSDPath = Frm.Attribute("XSDPath").Value;
                Return.PropPubStrInstanceNameSpace = Frm.Attribute("InstanceNameSpace").Value;
                Return.PropPubBoolIsActive = Convert.ToBoolean(Frm.Attribute("Status").Value);
                Return.PropPubBoolIsLargeValidator = Frm.Attribute("IsLargeValidator") != null && Convert.ToBoolean(Frm.Attribute("IsLargeValidator").Value);
                Return.PropPubBoolIsRBIValidation = Frm.Attribute("IsRBIValidation") != null && Convert.ToBoolean(Frm.Attribute("IsRBIValidation").Value);
                Return.PropPubBoolIsTBL = Frm.Attribute("IsTBL") != null && Convert.ToBoolean(Frm.Attribute("IsTBL").Value);
                Return.PropPubBoolIsCims = Frm.Attribute("IsCims") != null && Convert.ToBoolean(Frm.Attribute("IsCims").Value);
                Return.PropPubStrVersion = Frm.Attribute("Version").Value;
                Return.PropPubStrHref = Frm.Attribute("Href").Value;

                lstReturnss.Add(Return);
            }

            return lstReturnss;
        }
        /// <summary>
        /// Select all active returns a method
        /// </summary>
        /// <param Return>Array of Returns.</param>
        /// <returns>Returns.</returns>
        internal IEnumerable<ClsReturn> FunPubSelectAllActiveForms(string RType)
        {
            // RType "false" selects active regular returns and "true" selects active Cims returns.
            // Any other value, including null, selects all active returns. The == comparison is
            // exact and case-sensitive, so "False" lands in the last branch.
            List<ClsReturn> lstReturnss = new List<ClsReturn>();
            // Any exception, such as a missing file or a bad attribute, is logged and whatever was
            // built so far is returned. A caller may therefore get a partial or empty list instead
            // of an exception.
            try
            {
                IEnumerable<XElement> lstReturns;
                XDocument xreturns = XDocument.Load(PriConstStrReturnPath);
                //RType=false for Regular
                if (RType == "false")
                {
                    // A missing IsCims attribute counts as false, so returns without it are
                    // treated as regular and never as Cims.
                    lstReturns = from r in xreturns.Descendants("Return")
                                 where bool.Parse(r.Attribute("Status").Value) == true &&
                                 bool.Parse(r.Attribute("IsCims") == null ? "false" : r.Attribute("IsCims").Value) == false
                                 select r;
                }
                //RType=true for Cims
                else if (RType == "true")
                {
                    lstReturns = from r in xreturns.Descendants("Return")
                                 where bool.Parse(r.Attribute("Status").Value) == true &&
                                 bool.Parse(r.Attribute("IsCims") == null ? "false" : r.Attribute("IsCims").Value) == true
                                 select r;
                }
                else
                {
                    lstReturns = from xForm in xreturns.Descendants("Return")
                                 where Boolean.Parse(xForm.Attribute("Status").Value) == true
                                 select xForm;
                }

                // Maps the same fields as the parameterless overload. Fields it leaves out keep
                // their defaults.
                foreach (var Frm in lstReturns)
                {
                    ClsReturn Return = new ClsReturn();
                    Return.PropPubIntId = Convert.ToInt32(Frm.Attribute("Id").Value);
                    Return.PropPubStrName = Frm.Attribute("Name").Value;
                    Return.PropPubIntPeriodId = Convert.ToInt32(Frm.Attribute("PeriodId").Value);
                    Return.PropPubIntDueDays = Frm.Attribute("DueDays") == null ? 0 : Convert.ToInt32(Frm.Attribute("DueDays").Value);
                    Return.PropPubStrTaxonomyNameSpace = Frm.Attribute("TaxonomyNameSpace").Value;
                    Return.PropPubStrXSDPath = Frm.Attribute("XSDPath").Value;
                    Return.PropPubStrInstanceNameSpace = Frm.Attribute("InstanceNameSpace").Value;
                    Return.PropPubBoolIsActive = Convert.ToBoolean(Frm.Attribute("Status").Value);
                    Return.PropPubBoolIsLargeValidator = Frm.Attribute("IsLargeValidator") != null && Convert.ToBoolean(Frm.Attribute("IsLargeValidator").Value);
                    Return.PropPubBoolIsRBIValidation = Frm.Attribute("IsRBIValidation") != null && Convert.ToBoolean(Frm.Attribute("IsRBIValidation").Value);
                    Return.PropPubBoolIsTBL = Frm.Attribute("IsTBL") != null && Convert.ToBoolean(Frm.Attribute("IsTBL").Value);
                    Return.PropPubBoolIsCims = Frm.Attribute("IsCims") != null && Convert.ToBoolean(Frm.Attribute("IsCims").Value);
                    Return.PropPubStrVersion = Frm.Attribute("Version").Value;
                    Return.PropPubStrHref = Frm.Attribute("Href").Value;

                    lstReturnss.Add(Return);
                }
            }
            catch (Exception x)
            {
                // Logs through the Serilog logger scoped to ClsReturn, so the entry carries that
                // source context.
                logger.Error(x, "Unknow error while processing FunPubSelectAllActiveForms().");
            }

            // After a logged failure the list may hold only the returns mapped before the error.
            return lstReturnss;
        }


        /// <summary>
        /// Select PROPPUBINTPERIODID based on ReturnId
        /// </summary>
        /// <param Return>Takes returnid as string format</param>
        /// <returns>PROPPUBINTPERIODID as string value </returns>

        internal string FunPubStrSelectByReturnId(string Id)
        {
            // Goes through FunPubSelect, so an unknown or duplicated Id throws and a non-numeric
            // Id string fails in int.Parse. Pre link bases are also loaded when XSDPath is set,
            // although only PeriodId is used.
            ClsReturn PropsPubReturn = FunPubSelect(int.Parse(Id));
            // The period id is returned as a decimal string, so PeriodId 3 gives "3".
            return PropsPubReturn.PropPubIntPeriodId.ToString();
        }

        /// <summary>
        /// Returns every Return whose Id is absent from the form Ids that
        /// ClsCategoryModel.GetIntAllFormIdByCategoryId gives for Cid. It reads the same
        /// Returns.xml path as PriConstStrReturnPath, and when the category yields an empty list
        /// every return is included.
        /// </summary>
        internal IEnumerable<ClsReturn> FunPubSelectAllByNotInCategory(int Cid)
        {
            //Return the Id of form from formCategory.xml
            List<int> lstIntFormId = new ClsCategoryModel().GetIntAllFormIdByCategoryId(Cid);
            //Return the master details

            IEnumerable<XElement> lstReturn = from xRet in XDocument.Load(CommonClass.Config.Get("RepositoryPath") +
                                                    CommonClass.Config.Get("XmlDataBasePath") + "Returns.xml").Descendants("Return")
                                              where lstIntFormId.Contains(Convert.ToInt32(xRet.Attribute("Id").Value)) == false
                                              select xRet;

            // Results are collected into a List. IsCims and the encryption, schedule-calculation
            // and formula flags are not mapped, and DueDays falls back to 0 when absent.
            List<ClsReturn> lstRet = new List<ClsReturn>();
            //Insert form record from returns.xml
            foreach (var Ret in lstReturn)
            {
                ClsReturn Return = new ClsReturn();
                Return.PropPubIntId = Convert.ToInt32(Ret.Attribute("Id").Value);
                Return.PropPubStrName = Ret.Attribute("Name").Value;
                Return.PropPubIntPeriodId = Convert.ToInt32(Ret.Attribute("PeriodId").Value);
                Return.PropPubStrTaxonomyNameSpace = Ret.Attribute("TaxonomyNameSpace").Value;
                Return.PropPubStrXSDPath = Ret.Attribute("XSDPath").Value;
                Return.PropPubStrInstanceNameSpace = Ret.Attribute("InstanceNameSpace").Value;
                Return.PropPubBoolIsActive = Convert.ToBoolean(Ret.Attribute("Status").Value);
                Return.PropPubBoolIsLargeValidator = Ret.Attribute("IsLargeValidator") != null && Convert.ToBoolean(Ret.Attribute("IsLargeValidator").Value);
                Return.PropPubBoolIsRBIValidation = Ret.Attribute("IsRBIValidation") != null && Convert.ToBoolean(Ret.Attribute("IsRBIValidation").Value);
                Return.PropPubBoolIsTBL = Ret.Attribute("IsTBL") != null && Convert.ToBoolean(Ret.Attribute("IsTBL").Value);
                Return.PropPubStrVersion = Ret.Attribute("Version").Value;
                Return.PropPubStrHref = Ret.Attribute("Href").Value;
                Return.PropPubIntDueDays = Ret.Attribute("DueDays") != null ? int.Parse(Ret.Attribute("DueDays").Value) : 0;

                lstRet.Add(Return);
            }
            return lstRet;
        }

        /// <summary>
        /// The inverse filter of FunPubSelectAllByNotInCategory: only returns whose Id is in the
        /// category's form Id list. Read against the same files, the two methods split the returns
        /// between them with no overlap.
        /// </summary>
        internal IEnumerable<ClsReturn> FunPubSelectAllByCategory(int Cid)
        {
            //Return the Id of form from formCategory.xml
            List<int> lstIntFormId = new ClsCategoryModel().GetIntAllFormIdByCategoryId(Cid);
            //Return the master details

            IEnumerable<XElement> lstReturn = from xRet in XDocument.Load(CommonClass.Config.Get("RepositoryPath") +
                                                    CommonClass.Config.Get("XmlDataBasePath") + "Returns.xml").Descendants("Return")
                                              where lstIntFormId.Contains(Convert.ToInt32(xRet.Attribute("Id").Value))
                                              select xRet;

            // Uses the same field mapping as FunPubSelectAllByNotInCategory, so IsCims and the
            // three validation flags it skips keep their defaults here too.
            List<ClsReturn> lstRet = new List<ClsReturn>();
            //Insert form record from returns.xml
            foreach (var Ret in lstReturn)
            {
                ClsReturn Return = new ClsReturn();
                Return.PropPubIntId = Convert.ToInt32(Ret.Attribute("Id").Value);
                Return.PropPubStrName = Ret.Attribute("Name").Value;
                Return.PropPubIntPeriodId = Convert.ToInt32(Ret.Attribute("PeriodId").Value);
                Return.PropPubStrTaxonomyNameSpace = Ret.Attribute("TaxonomyNameSpace").Value;
                Return.PropPubStrXSDPath = Ret.Attribute("XSDPath").Value;
                Return.PropPubStrInstanceNameSpace = Ret.Attribute("InstanceNameSpace").Value;
                Return.PropPubBoolIsActive = Convert.ToBoolean(Ret.Attribute("Status").Value);
                Return.PropPubBoolIsLargeValidator = Ret.Attribute("IsLargeValidator") != null && Convert.ToBoolean(Ret.Attribute("IsLargeValidator").Value);
                Return.PropPubBoolIsRBIValidation = Ret.Attribute("IsRBIValidation") != null && Convert.ToBoolean(Ret.Attribute("IsRBIValidation").Value);
                Return.PropPubBoolIsTBL = Ret.Attribute("IsTBL") != null && Convert.ToBoolean(Ret.Attribute("IsTBL").Value);
                Return.PropPubStrVersion = Ret.Attribute("Version").Value;
                Return.PropPubStrHref = Ret.Attribute("Href").Value;
                Return.PropPubIntDueDays = Ret.Attribute("DueDays") != null ? int.Parse(Ret.Attribute("DueDays").Value) : 0;

                lstRet.Add(Return);
            }
            return lstRet;
        }

        /// <summary>
        /// Is exist return name.
        /// </summary>
        /// <param Return>Return.FunPubBoolIsExist is a class method.
        /// This method takes the return name.
        /// Is exist return name.</param>
        /// <returns>False if the name exists, otherwise true.</returns>
        public bool FunPubBoolIsExist(string ParamReturnName)
        {
            // Names are compared exactly and case-sensitively over the direct Return children of
            // the Returns root. A null name throws when ToString is called on it.
            XDocument xdoc = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "\\Returns.xml");
            var Forms = (from xForm in xdoc.Element("Returns").Elements("Return")
                         where xForm.Attribute("Name").Value == ParamReturnName.ToString()
                         select xForm);
            // The result is inverted: false means the name is already taken and true means it is
            // free. Passing an existing return's exact name yields false.
            if (Forms.Count() > 0)
            {
                return false;
            }

            // No Return has this name, so the name is reported as available.
            return true;
        }

        /// <summary>
        /// Is exist return name.
        /// </summary>
        /// <param Return>Return.FunPubBoolIsExist is a class method.
        /// This method takes the return name and the Id of the return to skip.
        /// Is exist return name.</param>
        /// <returns>False if the name exists on another return, otherwise true.</returns>
        public bool FunPubBoolIsExist(string ParamReturnName,int ReturnId)
        {
            // Edit variant: the return with ReturnId is skipped, so keeping a return's current
            // name yields true. A null name matches nothing here and also yields true.
            XDocument xdoc = XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "\\Returns.xml");
            var Forms = (from xForm in xdoc.Element("Returns").Elements("Return")
                         where xForm.Attribute("Name").Value == ParamReturnName &&
                         int.Parse(xForm.Attribute("Id").Value) != ReturnId
                         select xForm);
            // False means another return already uses the name.
            if (Forms.Count() > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Looks in the return's AlternateText.xml for an entry whose AltText equals AltTxt and
        /// whose Dim equals the part of Dim after the first colon. On a hit it returns
        /// "prefix:Dim~prefix:Domain". With Dim "ns:DimA" and an entry with Domain "DomX", it
        /// yields "ns:DimA~ns:DomX".
        /// </summary>
        public String FunPubStrDynamicDimDom(String AltTxt, String Dim, int ReturnId)
        {
            // The file sits in the same per-return folder that holds PreLnkBases.xml.
            string strAltFilePath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + ReturnId.ToString() + "\\AlternateText.xml";


            // A missing file returns an empty string without throwing.
            if (File.Exists(strAltFilePath))
            {
                XDocument xdocAlternateText = XDocument.Load(strAltFilePath);
                // The query is lazy and runs in FirstOrDefault. Every AlternateText element
                // checked needs AltText and Dim attributes, and a Dim argument without a colon
                // throws IndexOutOfRangeException on Split(':')[1].
                var xeleAltText = from xdocXBRLXML in xdocAlternateText.Descendants("AlternateText")
                                  where (xdocXBRLXML.Attribute("AltText").Value == AltTxt) &&
                                    (xdocXBRLXML.Attribute("Dim").Value == Dim.Split(':')[1])

                                  select xdocXBRLXML;

                // Only the first match is used, so duplicate entries for the same alt text and
                // dimension are ignored.
                XElement DimDom = xeleAltText.FirstOrDefault();

                if (DimDom != null)
                {
                    // The prefix before the colon in the input Dim is reused for both halves. The
                    // dimension name comes from the entry, which equals the input's local part
                    // because that is what matched.
                    return Dim.Split(':')[0].ToString() + ":" + (DimDom.Attribute("Dim").Value) + "~"
                                        + Dim.Split(':')[0].ToString() + ":" + (DimDom.Attribute("Domain").Value);
                }
            }
            // An empty string means no mapping was found.
            return String.Empty;
        }

        /// <summary>
        /// Same lookup, but the domain half is rebuilt from a schema element in lstCoreEle whose
        /// name equals the entry's Domain. That element's id is split on '_' into a prefix and a
        /// local name. For Dim "ns:DimA", Domain "DomX" and id "abc_DomX", the result is
        /// "ns:DimA~abc:DomX".
        /// </summary>
        public String FunPubStrDynamicDimDom(String AltTxt, String Dim, int ReturnId, IEnumerable<XElement> lstCoreEle)
        {
            string strAltFilePath = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + ReturnId.ToString() + "\\AlternateText.xml";


            // Without the file there is nothing to look up, and the method returns an empty
            // string.
            if (File.Exists(strAltFilePath))
            {
                XDocument xdocAlternateText = XDocument.Load(strAltFilePath);

                // Same matching rule as the other overload: AltText equals AltTxt and Dim equals
                // the local part of the Dim argument.
                var xeleAltText = from xdocXBRLXML in xdocAlternateText.Descendants("AlternateText")
                                  where (xdocXBRLXML.Attribute("AltText").Value == AltTxt) &&
                                    (xdocXBRLXML.Attribute("Dim").Value == Dim.Split(':')[1])

                                  select xdocXBRLXML;

                // Only the first matching entry counts.
                XElement DimDom = xeleAltText.FirstOrDefault();
              
                if (DimDom != null)
                {
                    List<ClsDimDom> lstDimDom = new List<ClsDimDom>();
                    // Keeps nodes whose local name is "element", in any namespace, and takes the
                    // first whose name attribute equals Domain. Any such node without a name
                    // attribute throws.
                    var DomMem = lstCoreEle.Where(a=>a.Name.LocalName == "element").ToList().Find(q => q.Attribute("name").Value == DimDom.Attribute("Domain").Value);
                    // When no schema element carries the domain name, the method falls through to
                    // an empty string even though the alternate text matched.
                    if (DomMem != null)
                    {
                        // Looks for an attribute named "id" without a namespace. If there is none,
                        // the result is an empty string.
                        var xAttribute = DomMem.Attributes().Where(d=>d.Name == "id").FirstOrDefault();
                        if (xAttribute != null)
                        {
                            var xaId = xAttribute.Value;                            
                            // Only the first two '_' parts of the id are used: "a_b_c" gives
                            // "a:b". An id with no underscore throws IndexOutOfRangeException.
                            return (Dim.Split(':')[0].ToString() + ":" + (DimDom.Attribute("Dim").Value) + "~"
                                        + xaId.Split('_')[0].ToString() + ":" + (xaId.Split('_')[1]));
                        }
                    }
                }
            }
            // An empty string is returned when the file, the alternate text entry, the schema
            // element or its id is missing.
            return String.Empty;
        }
                
    }
}
