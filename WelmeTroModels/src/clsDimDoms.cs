/*
 * Reads and saves dimension and domain data for one return, kept as XML files under a repository
 * path taken from Config. One path finds the return in Returns.xml and, if it has an XSD path,
 * groups the DimDom elements of the PreLnkBase matching a RoleURI by their Dim attribute. Another
 * path scans every definition.xml under the return's Taxonomy folder and pairs dimension-domain
 * arcs with domain-member arcs. Each domain's alternate text comes from AlternateText.xml, which
 * FunPubSaveTBL writes and FunCheckAlterNatetext reads, while FunPubSave writes alternate text as
 * attributes in PreLnkBases.xml.
 */
using CommonClass;
using System.Xml.Linq;

namespace WelmeTro.Models
{
    #region Dimensions and Domain Models

    public class ClsDimDoms
    {
        public decimal PropPubDecDimOrder { get; set; }

        public string PropPubStrDim { get; set; }

        public string PropPubStrDimText { get; set; }

        public bool PropPubBoolIsTypeDim { get; set; }

        public IEnumerable<ClsDoms> PropPubLstDoms { get; set; }
        private readonly string PriConstStrDataRepoPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath");
        /// <summary>
        /// "Returns.xml" is joined straight onto the configured folders with no separator, so
        /// XmlDataBasePath must end with one for this to name a file inside that folder.
        /// </summary>
        private readonly string PriConstStrReturnPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "Returns.xml";

        #region Public Methods

        public IEnumerable<ClsDimDoms> FunPubSelectByPreLnkBaseRoleURI(int ParamIntReturnId, string ParamStrRoleURI)
        {
            // First throws InvalidOperationException when no Return element has this Id, and
            // int.Parse throws if any Id attribute scanned before a match is not numeric.
            ClsReturn ObjClsReturn = (from xele in XDocument.Load(PriConstStrReturnPath).Descendants("Return")
                                      where int.Parse(xele.Attribute("Id").Value) == ParamIntReturnId
                                      select new ClsReturn
                                      {
                                          PropPubIntId = ParamIntReturnId,
                                          PropPubStrName = xele.Attribute("Name").Value,
                                          PropPubStrXSDPath = xele.Attribute("XSDPath").Value
                                      }).First();

            // A return without an XSD path yields null, not an empty sequence, so callers must
            // check for null.
            if (ObjClsReturn.PropPubStrXSDPath != null && ObjClsReturn.PropPubStrXSDPath != string.Empty)
            {
                // DimDom elements from every PreLnkBase sharing this RoleURI are merged into one
                // sequence.
                var XEleResult = (from a in XDocument.Load(PriConstStrDataRepoPath + "/" + ParamIntReturnId.ToString() + "/PreLnkBases.xml").Descendants("PreLnkBase")
                                  where a.Attribute("RoleURI").Value == ParamStrRoleURI
                                  select a).Descendants("DimDom");

                // Distinct keeps first-seen order, so dimensions come out in document order, not
                // sorted by DimOrder.
                var DistDims = (from a in XEleResult
                                select a.Attribute("Dim").Value).Distinct();

                List<ClsDimDoms> lstClsDimDoms = [];

                foreach (string Dim in DistDims)
                {
                    // This query is deferred and runs again on every enumeration, including each
                    // First() call below.
                    var XEleDoms = from a in XEleResult
                                   where a.Attribute("Dim").Value == Dim
                                   select a;

                    List<ClsDoms> lstClsDoms = [];

                    foreach (var item in XEleDoms)
                    {
                        // AltTxt is optional and becomes an empty string; a missing Id, Dom or
                        // DomText attribute throws NullReferenceException.
                        lstClsDoms.Add(new ClsDoms()
                        {
                            PropPubIntId = int.Parse(item.Attribute("Id").Value),
                            PropPubStrDom = item.Attribute("Dom").Value,
                            PropPubStrDomText = item.Attribute("DomText").Value,
                            PropPubStrAltTxt = item.Attribute("AltTxt") != null ? item.Attribute("AltTxt").Value : string.Empty
                        });
                    }

                    // Dimension-level values come from the first DimDom of that dimension; with
                    // two DimDom for one Dim carrying DimOrder 1 and 2, the dimension gets 1.
                    // TypeDim must parse as "true" or "false", in any case.
                    lstClsDimDoms.Add(new ClsDimDoms
                    {
                        PropPubDecDimOrder = decimal.Parse(XEleDoms.First().Attribute("DimOrder").Value),
                        PropPubStrDim = XEleDoms.First().Attribute("Dim").Value,
                        PropPubStrDimText = XEleDoms.First().Attribute("DimText").Value,
                        PropPubLstDoms = lstClsDoms.AsEnumerable<ClsDoms>(),
                        PropPubBoolIsTypeDim = bool.Parse(XEleDoms.First().Attribute("TypeDim").Value)
                    });
                }

                return lstClsDimDoms.AsEnumerable<ClsDimDoms>();
            }

            return null;
        }

        /// <summary>
        /// Finds the PreLnkBase by Id, not RoleURI, and updates only its DimDom elements for the
        /// given dimension, matching each to an LstDoms entry by Dom value.
        /// </summary>
        public void FunPubSave(int IntReturnId, int IntPreLnkBaseId, string StrDimension, IEnumerable<ClsDoms> LstDoms)
        {
            XDocument xdoc = XDocument.Load(PriConstStrDataRepoPath + "/" + IntReturnId.ToString() + "/PreLnkBases.xml");

            foreach (XElement XEle in from a in xdoc.Descendants("PreLnkBase")
                                      where a.Attribute("Id").Value == IntPreLnkBaseId.ToString()
                                      select a.Descendants("DimDom") into d
                                                                            from b in d
                                                                            where b.Attribute("Dim").Value == StrDimension
                                                                            select b)
            {
                // First throws if a DimDom has no LstDoms entry with the same Dom.
                // SetAttributeValue with a null value removes the AltTxt attribute instead of
                // writing an empty one.
                XEle.SetAttributeValue("AltTxt", LstDoms.First(a => a.PropPubStrDom == XEle.Attribute("Dom").Value).PropPubStrAltTxt);
            }

            xdoc.Save(PriConstStrDataRepoPath + "/" + IntReturnId.ToString() + "/PreLnkBases.xml");
        }

        /// <summary>
        /// Replaces the dimension's alternate texts in AlternateText.xml: existing entries for the
        /// Dim are deleted, then one entry per LstDoms item is appended. Deletion filters on Dim
        /// alone, so entries for that Dim stored under another TliD are removed too.
        /// </summary>
        public void FunPubSaveTBL(int IntReturnId, int IntPreLnkBaseId, string StrDimension, IEnumerable<ClsDoms> LstDoms)
        {
            string StrAlterNateCore = PriConstStrDataRepoPath + "/" + IntReturnId.ToString() + "/AlternateText.xml";

            XDocument xdoc = new();

            if (File.Exists(StrAlterNateCore))
            {
                xdoc = XDocument.Load(StrAlterNateCore);

                // ToList takes a snapshot before removing, so removal does not disturb the lazy
                // Descendants query.
                List<XElement> xele = (from XleElement in xdoc.Descendants("AlternateText")
                                       where XleElement.Attribute("Dim").Value == StrDimension
                                       select XleElement).ToList<XElement>();

                foreach (var x in xele)
                {
                    x.Remove();
                }
            }
            else
            {
                // A missing file starts a new document with a "Document" root, to which the
                // entries below are added.
                xdoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XElement("Document"));
            }

            foreach (ClsDoms item in LstDoms)
            {
                // A null alternate text is stored as an empty AltText attribute.
                xdoc.Root.Add(new XElement("AlternateText",
                                new XAttribute("ReturnId", IntReturnId),
                                new XAttribute("TliD", IntPreLnkBaseId),
                                new XAttribute("Dim", StrDimension),
                                new XAttribute("Domain", item.PropPubStrDom),
                                new XAttribute("AltText", item.PropPubStrAltTxt != null ? item.PropPubStrAltTxt : "")));
            }
            xdoc.Save(PriConstStrDataRepoPath + "/" + IntReturnId.ToString() + "/AlternateText.xml");
        }

        public IEnumerable<ClsDimDoms> FunPubSelectByPreLnkBaseRoleURIForTblLnkBase(int ParamIntReturnId, string ParamStrRoleURI, int IntPreLnkBaseId)
        {
            List<string> lstPath = FnGetDefPath(ParamIntReturnId);
            List<ClsDimDoms> LstClsDimDoms = new();
            List<XElement> LstXEle = new();
            foreach (string item in lstPath)
            {
                XDocument xdoc = XDocument.Load(item);
                // Only grandchildren of the root are taken, such as arcs inside a definition link.
                // Matching is by local name, so any namespace prefix is accepted.
                LstXEle.AddRange(xdoc.Root.Elements().Elements().Where(a => a.Name.LocalName == "definitionArc"));
            }

            foreach (var item in LstXEle)
            {
                // An arc with no arcrole attribute throws here, outside the try block.
                if (item.Attributes().First(a => a.Name.LocalName == "arcrole").Value.EndsWith("dimension-domain"))
                {
                    try
                    {
                        ClsDimDoms a = new();
                        // Newlines are stripped, and a label containing '_' is cut to its third
                        // part, so "a_b_Dim1" gives "Dim1". A label with only two parts, such as
                        // "a_b", throws at Split(...)[2], and the catch skips that arc.
                        a.PropPubStrDim = item.Attributes().First(a => a.Name.LocalName == "from").Value.Replace("\n", string.Empty).Contains('_') ? item.Attributes().First(a => a.Name.LocalName == "from").Value.Replace("\n", string.Empty).Split('_')[2] : item.Attributes().First(a => a.Name.LocalName == "from").Value.Replace("\n", string.Empty);
                        // PropPubStrDimText holds the domain name taken from the arc's "to" end,
                        // which the next loop matches against each domain-member arc's "from" end.
                        a.PropPubStrDimText = item.Attributes().First(a => a.Name.LocalName == "to").Value.Replace("\n", string.Empty).Contains('_') ? item.Attributes().First(a => a.Name.LocalName == "to").Value.Replace("\n", string.Empty).Split('_')[2] : item.Attributes().First(a => a.Name.LocalName == "to").Value.Replace("\n", string.Empty);
                        LstClsDimDoms.Add(a);
                    }
                    catch { }
                }
            }

            List<ClsDimDoms> LstClsDimDoms1 = new();

            foreach (var item in LstClsDimDoms)
            {
                // Each dimension-domain pair is handled separately, so the same pair found in two
                // files produces two output entries.
                string StrDim = item.PropPubStrDim.ToString();
                string StrDimText = item.PropPubStrDimText.ToString();

                List<ClsDoms> LstClsDoms = new();
                // Distinct on XElement compares references, so it drops an element only when the
                // same instance appears twice.
                foreach (var item1 in LstXEle.Distinct())
                {
                    if (item1.Attributes().First(a => a.Name.LocalName == "arcrole").Value.EndsWith("domain-member"))
                    {
                        // Unlike above, newlines are not stripped here, and ElementAtOrDefault
                        // gives null for labels with fewer than three parts, so those arcs just
                        // fail to match.
                        if ((item1.Attributes().First(a => a.Name.LocalName == "from").Value.Contains('_') ? item1.Attributes().First(a => a.Name.LocalName == "from").Value.Split('_').ElementAtOrDefault(2) : item1.Attributes().First(a => a.Name.LocalName == "from").Value) == StrDimText)
                        {
                            string StrDom = item1.Attributes().First(a => a.Name.LocalName == "to").Value.Contains('_') ? item1.Attributes().First(a => a.Name.LocalName == "to").Value.Split('_')[2] : item1.Attributes().First(a => a.Name.LocalName == "to").Value;
                            // Keeps domain names unique within one dimension, keeping the first
                            // arc seen.
                            if (LstClsDoms.Where(q => q.PropPubStrDom == StrDom).Count() <= 0)
                            {
                                // PropPubIntId is given the return id. Dom and DomText hold the
                                // same shortened name. AlternateText.xml is reloaded from disk
                                // once for each domain added.
                                LstClsDoms.Add(new ClsDoms
                                {
                                    PropPubIntId = ParamIntReturnId,
                                    PropPubStrDom = item1.Attributes().First(a => a.Name.LocalName == "to").Value.Contains('_') ? item1.Attributes().First(a => a.Name.LocalName == "to").Value.Split('_')[2] : item1.Attributes().First(a => a.Name.LocalName == "to").Value,
                                    PropPubStrDomText = item1.Attributes().First(a => a.Name.LocalName == "to").Value.Contains('_') ? item1.Attributes().First(a => a.Name.LocalName == "to").Value.Split('_')[2] : item1.Attributes().First(a => a.Name.LocalName == "to").Value,
                                    PropPubStrAltTxt = FunCheckAlterNatetext(ParamIntReturnId, IntPreLnkBaseId, StrDim, (item1.Attributes().First(a => a.Name.LocalName == "to").Value.Contains('_') ? item1.Attributes().First(a => a.Name.LocalName == "to").Value.Split('_')[2] : item1.Attributes().First(a => a.Name.LocalName == "to").Value))
                                });
                            }
                        }
                    }
                }

                // DimText is set to the dimension name, not the domain, and DimOrder and IsTypeDim
                // stay at their defaults. Distinct compares ClsDoms by reference, so duplicates
                // are prevented only by the check above.
                LstClsDimDoms1.Add(new ClsDimDoms
                {
                    PropPubStrDim = item.PropPubStrDim,
                    PropPubStrDimText = item.PropPubStrDim,
                    PropPubLstDoms = LstClsDoms.AsEnumerable().Distinct(),
                });

            }

            return LstClsDimDoms1.AsEnumerable<ClsDimDoms>();
        }

        /// <summary>
        /// Returns an empty string when AlternateText.xml is missing or has no entry. Matching uses
        /// only the Dim and Domain attributes, so the first entry for that pair wins whatever its
        /// ReturnId or TliD.
        /// </summary>
        public string FunCheckAlterNatetext(int IntReturnId, int IntPreLnkBaseId, string StrDimension, string strDomain)
        {
            string strAltText = "";
            string StrAlterNateCore = PriConstStrDataRepoPath + "/" + IntReturnId.ToString() + "/AlternateText.xml";
            if (File.Exists(StrAlterNateCore))
            {
                XDocument xdoc = XDocument.Load(StrAlterNateCore);
                // Any element without a Dim or Domain attribute throws NullReferenceException
                // during this filter.
                if (xdoc.Root.Elements().Where(q => q.Attribute("Dim").Value == StrDimension && q.Attribute("Domain").Value == strDomain).Count() > 0)
                {
                    strAltText = xdoc.Root.Elements().Where(q => q.Attribute("Dim").Value == StrDimension && q.Attribute("Domain").Value == strDomain).Select(q => q.Attribute("AltText").Value).FirstOrDefault().ToString();
                }
            }
            return strAltText;
        }

        /// <summary>
        /// Returns every file under the return's Taxonomy folder whose path ends with
        /// "definition.xml", using an ordinal, case-sensitive comparison. The list is empty when
        /// the folder does not exist.
        /// </summary>
        public List<string> FnGetDefPath(int IntReturnId)
        {
            List<string> lstPath = [];
            // The return id is appended without a separator, and backslashes are used, unlike the
            // "/" joins in the other methods.
            var odriectoryPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + IntReturnId.ToString() + "\\Taxonomy\\";
            if (Directory.Exists(odriectoryPath))
            {
                var lstFilePath = DirSearch(odriectoryPath);
                foreach (var item in lstFilePath)
                {
                    if (item.EndsWith("definition.xml"))
                    {
                        lstPath.Add(item);
                    }
                }
            }
            return lstPath;
        }

        /// <summary>
        /// Lists files depth-first: a directory's own files come before those of its
        /// subdirectories. An exception stops the listing for that directory and returns what was
        /// gathered. Because each subdirectory is searched by its own call, one that fails is
        /// caught there and its siblings are still listed.
        /// </summary>
        private List<string> DirSearch(string sDir)
        {
            List<string> lstFiles = [];
            try
            {
                foreach (string f in Directory.GetFiles(sDir))
                {
                    lstFiles.Add(f);
                }
                foreach (string d in Directory.GetDirectories(sDir))
                {
                    lstFiles.AddRange(DirSearch(d));
                }
            }
            catch
            {
            }
            return lstFiles;
        }
        #endregion
    }

    /// <summary>
    /// One domain member of a dimension. PropPubBoolIsSelected and PropPubBoolIsRemoved are never
    /// set by the methods above.
    /// </summary>
    public class ClsDoms
    {
        public int PropPubIntId { get; set; }

        public string PropPubStrDom { get; set; }

        public string PropPubStrDomText { get; set; }

        public bool PropPubBoolIsSelected { get; set; }

        public bool PropPubBoolIsRemoved { get; set; }

        public string PropPubStrAltTxt { get; set; }
    }
    #endregion
}
