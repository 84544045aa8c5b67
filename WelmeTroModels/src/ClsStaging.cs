/*
 * Reads staging XML files whose root is a Document element holding Row elements, possibly nested
 * inside Group elements, and turns those rows into ClsStaging objects or DataTables.
 * FunPubReGenerateStagingXmlWithoutGroups loads a file and, through FunRemoveGroupsRecursively,
 * moves every grouped row under the root, tagging it with the first attribute of each enclosing
 * group. The selection methods then read Row elements from that flattened document. Paths are
 * either passed in or built from the repository folder, a return id and Staging.xml, and the
 * IEnumerable results are deferred LINQ queries over the loaded document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using CommonClass;

namespace WelmeTro.Models
{
    public class ClsStaging
    {
        /// <summary>
        /// Folder holding per-return data; the PreLnkBaseId lookups append
        /// "/&lt;returnId&gt;/Staging.xml", so a return id of 7 reads &lt;folder&gt;/7/Staging.xml.
        /// </summary>
        private readonly string PriConstStrDataRepoPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath");
        private readonly string PriConstStrReturnPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "Returns.xml";

        /// <summary>
        /// Each of these properties carries one Row attribute (Code, CodeDescription,
        /// ReportingDate, PreLnkBaseId, Value) as its raw string.
        /// </summary>
        public string PropPubStrCode { get; set; }
        public string PropPubStrCodeDescription { get; set; }
        public string PropPubStrRptDate { get; set; }
        public string PropPubStrPreLnkBaseId { get; set; }
        public string PropPubStrValue { get; set; }

        #region Selection
        /// <summary>
        /// The file must exist, have an .xml extension in any case (data.Xml passes), hold at least
        /// one root-level Row after flattening, and give every such row all five attributes. Each
        /// failure throws a plain Exception with its own message, and the checks run in that order,
        /// so a row missing both Code and Value reports Code.
        /// </summary>
        public IEnumerable<ClsStaging> FunPubSelectAllByStagingXMLPath(string ParamStrStagingPath)
        {
            if (File.Exists(ParamStrStagingPath))
            {
                if (new FileInfo(ParamStrStagingPath).Extension.ToUpper() != ".XML")
                {
                    throw new Exception("Inproper Input File Format. Only xml File Format Allowed!");
                }

                // Rows inside groups are moved up to the root first, tagged by their group.
                XDocument XDocCapital = FunPubReGenerateStagingXmlWithoutGroups(ParamStrStagingPath);
                // Only direct children of the root are checked, which is enough because flattening
                // has already moved grouped rows there.
                IEnumerable<XElement> XECapital = XDocCapital.Root.Elements("Row");

                if (XECapital.Count() == 0)
                {
                    throw new Exception("Invalid Input XML Format. Row Elements not present in Input XML!");
                }

                foreach (XElement element in XECapital)
                {
                    if (element.Attributes().Count(a => a.Name == "Code") == 0)
                    {
                        throw new Exception("Invalid Input XML Format. \'Code\' Attribute Not present!");
                    }
                    if (element.Attributes().Count(a => a.Name == "CodeDescription") == 0)
                    {
                        throw new Exception("Invalid Input XML Format. \'CodeDescription\' Attribute Not present!");
                    }
                    if (element.Attributes().Count(a => a.Name == "ReportingDate") == 0)
                    {
                        throw new Exception("Invalid Input XML Format. \'ReportingDate\' Attribute Not present!");
                    }
                    if (element.Attributes().Count(a => a.Name == "Value") == 0)
                    {
                        throw new Exception("Invalid Input XML Format. \'Value\' Attribute Not present!");
                    }
                    if (element.Attributes().Count(a => a.Name == "PreLnkBaseId") == 0)
                    {
                        throw new Exception("Invalid Input XML Format. \'PreLnkBaseId\' Attribute Not present!");
                    }
                }

                // The result is lazy and re-reads the document on each enumeration.
                return XDocCapital.Descendants("Row").Select(a => new ClsStaging
                {
                    PropPubStrCode = a.Attribute("Code") != null ? a.Attribute("Code").Value : string.Empty,
                    PropPubStrCodeDescription = a.Attribute("CodeDescription") != null ? a.Attribute("CodeDescription").Value : string.Empty,
                    PropPubStrRptDate = a.Attribute("ReportingDate") != null ? a.Attribute("ReportingDate").Value : string.Empty,
                    PropPubStrValue = a.Attribute("Value") != null ? a.Attribute("Value").Value : string.Empty,
                    PropPubStrPreLnkBaseId = a.Attribute("PreLnkBaseId").Value
                });
            }
            else
            {
                throw new Exception("Input File Path does not exist!");
            }
        }

        /// <summary>
        /// Returns rows whose PreLnkBaseId text equals the id's decimal text, so an attribute of
        /// "07" does not match 7, and every Row must carry PreLnkBaseId or enumeration throws.
        /// PropPubStrPreLnkBaseId is left null on the results, and a missing file gives null rather
        /// than an empty sequence.
        /// </summary>
        public IEnumerable<ClsStaging> FunPubSelectByPreLnkBaseId(int ParamIntReturnId, int ParamStrPreLnkBaseId)
        {
            XDocument XDoc = FunPubReGenerateStagingXmlWithoutGroups(PriConstStrDataRepoPath + "/" + ParamIntReturnId + "/Staging.xml");
            if (XDoc != null)
            {
                var XDocPreLnkBases = XDoc.Descendants("Row").Where(b => b.Attribute("PreLnkBaseId").Value == ParamStrPreLnkBaseId.ToString()).Select(a => new ClsStaging
                {
                    PropPubStrCode = a.Attribute("Code") != null ? a.Attribute("Code").Value : string.Empty,
                    PropPubStrCodeDescription = a.Attribute("CodeDescription") != null ? a.Attribute("CodeDescription").Value : string.Empty,
                    PropPubStrRptDate = a.Attribute("ReportingDate") != null ? a.Attribute("ReportingDate").Value : string.Empty,
                    PropPubStrValue = a.Attribute("Value") != null ? a.Attribute("Value").Value : string.Empty
                });
                return XDocPreLnkBases;
            }
            return null;
        }


        /// <summary>
        /// Columns come from the attributes of every matching row, in order of first appearance.
        /// A missing file or no match gives an empty table with no columns.
        /// </summary>
        public DataTable FunPubSelectStagClmnByPreLnkBaseId(int ParamIntReturnId, int ParamStrPreLnkBaseId)
        {
            DataTable Structure = new DataTable();
            XDocument XDoc = FunPubReGenerateStagingXmlWithoutGroups(PriConstStrDataRepoPath + "/" + ParamIntReturnId + "/Staging.xml");
            if (XDoc != null)
            {
                var XDocPreLnkBases = XDoc.Descendants("Row").Where(b => b.Attribute("PreLnkBaseId").Value == ParamStrPreLnkBaseId.ToString());

                // Count and the column pass each re-run the filter over the document.
                if (XDocPreLnkBases.Count() > 0)
                {
                    // The Where reads Structure.Columns while the loop adds to it, so a repeated
                    // name is skipped; rows {Code, Value} then {Code, Extra} give Code, Value,
                    // Extra, all string columns.
                    foreach (var XAttr in XDocPreLnkBases.SelectMany(r => r.Attributes()).Where(x => !Structure.Columns.Contains(x.Name.LocalName)))
                    {
                        Structure.Columns.Add(XAttr.Name.LocalName);
                    }

                    foreach (var XE in XDocPreLnkBases)
                    {
                        // Cells for columns this row lacks stay DBNull.
                        DataRow dr = Structure.NewRow();
                        foreach (var XAttr in XE.Attributes())
                        {
                            dr[XAttr.Name.LocalName] = XE.Attribute(XAttr.Name.LocalName).Value;
                        }
                        Structure.Rows.Add(dr);
                    }
                }
            }
            return Structure;
        }

        /// <summary>
        /// Builds the same table from a document the caller already loaded, also filtering on
        /// reporting date: a row is kept when ReportingDate is absent, empty, or equals the given
        /// date written as dd-MMM-yyyy or yyyy-MM-dd, compared upper-cased. The month abbreviation
        /// comes from the current culture, so dd-MMM-yyyy text matches only in that culture's month
        /// names.
        /// </summary>
        public DataTable FunPubSelectStagClmnByPreLnkBaseId(XDocument XDocPreLnkBases, int ParamStrPreLnkBaseId, DateTime ParamRptDate)
        {
            var XDocPreLnkBase = XDocPreLnkBases.Descendants("Row").Where(b => b.Attribute("PreLnkBaseId").Value == ParamStrPreLnkBaseId.ToString() 
            && (b.Attribute("ReportingDate") == null || b.Attribute("ReportingDate").Value == string.Empty || 
            b.Attribute("ReportingDate").Value.ToUpper() == ParamRptDate.ToString("dd-MMM-yyyy").ToUpper() || b.Attribute("ReportingDate").Value.ToUpper() == ParamRptDate.ToString("yyyy-MM-dd").ToUpper()));

            DataTable Structure = new DataTable();
            if (XDocPreLnkBase != null && XDocPreLnkBase.Count() > 0)
            {
                // As in the path overload, each attribute name becomes one column, and no matching
                // row leaves a table without columns.
                foreach (var XAttr in XDocPreLnkBase.SelectMany(r => r.Attributes()).Where(x => !Structure.Columns.Contains(x.Name.LocalName)))
                {
                    Structure.Columns.Add(XAttr.Name.LocalName);
                }

                foreach (var XE in XDocPreLnkBase)
                {
                    DataRow dr = Structure.NewRow();
                    foreach (var XAttr in XE.Attributes())
                    {
                        dr[XAttr.Name.LocalName] = XE.Attribute(XAttr.Name.LocalName).Value;
                    }
                    Structure.Rows.Add(dr);
                }
            }
            return Structure;
        }

        /// <summary>
        /// Maps every Row anywhere in the document without the checks of
        /// FunPubSelectAllByStagingXMLPath. Rows still inside Group elements are included but get
        /// no group attribute unless the document was flattened first, and a row without
        /// PreLnkBaseId makes enumeration throw.
        /// </summary>
        public IEnumerable<ClsStaging> FunPubSelectAllMetadata(XDocument XDocPreLnkBases)
        {
            IEnumerable<XElement> XELFinancialYear = XDocPreLnkBases.Root.Elements("Row");
            return XDocPreLnkBases.Descendants("Row").Select(a => new ClsStaging
            {
                PropPubStrCode = a.Attribute("Code") != null ? a.Attribute("Code").Value : string.Empty,
                PropPubStrCodeDescription = a.Attribute("CodeDescription") != null ? a.Attribute("CodeDescription").Value : string.Empty,
                PropPubStrRptDate = a.Attribute("ReportingDate") != null ? a.Attribute("ReportingDate").Value : string.Empty,
                PropPubStrValue = a.Attribute("Value") != null ? a.Attribute("Value").Value : string.Empty,
                PropPubStrPreLnkBaseId = a.Attribute("PreLnkBaseId").Value
            });
        }
        #endregion

        #region ReGeneration
        /// <summary>
        /// Returns the loaded document with its rows placed directly under the root, root rows
        /// first and then grouped rows in group order; a missing file gives null. The root must be
        /// named Document. When any rows exist, RemoveAll clears the root's attributes, Group
        /// elements and any other children before the rows are added back.
        /// </summary>
        public XDocument FunPubReGenerateStagingXmlWithoutGroups(string stagingXMLWithGroupsFilePath)
        {
            if (File.Exists(stagingXMLWithGroupsFilePath))
            {
                XDocument XDocStagingXmlGroups = XDocument.Load(stagingXMLWithGroupsFilePath);
                List<XElement> LstRows = XDocStagingXmlGroups.Element("Document").Elements("Row").Select(a=> a).ToList<XElement>();
                List<XElement> LstGroups = XDocStagingXmlGroups.Element("Document").Elements("Group").Select(a=> a).ToList<XElement>();

                if (LstGroups.Count > 0)
                {
                    // Appends the grouped rows to LstRows and empties LstGroups through the ref
                    // parameter.
                    FunRemoveGroupsRecursively(ref LstGroups, ref LstRows);
                }

                if(LstGroups.Count == 0)
                {
                    // A document with neither rows nor groups is returned as loaded.
                    if (LstRows.Count > 0)
                    {
                        XDocStagingXmlGroups.Element("Document").RemoveAll();
                        foreach (XElement XLRow in LstRows)
                        {
                            XDocStagingXmlGroups.Element("Document").Add(XLRow);
                        }
                    }
                }
                return XDocStagingXmlGroups;
            }
            return null;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Depth-first: a group's sub-groups are handled first so their rows join after the group's
        /// own rows, then all of them receive the group's first attribute and go to LstRows. A row
        /// under Group Sec="A" then Group Sub="B" ends with Sub="B" followed by Sec="A". Every
        /// Group needs at least one attribute or First throws, and nested groups whose first
        /// attributes share a name make Add throw on the duplicate.
        /// </summary>
        private void FunRemoveGroupsRecursively(ref List<XElement> LstGroups, ref List<XElement> LstRows)
        {
            for (int Idx = 0; Idx < LstGroups.Count; Idx++)
            {   
                List<XElement> LstSubGroups = LstGroups[Idx].Elements("Group").Select(a => a).ToList<XElement>();
                List<XElement> LstSubRows = LstGroups[Idx].Elements("Row").Select(a => a).ToList<XElement>();

                if (LstSubGroups.Count > 0)
                {
                    FunRemoveGroupsRecursively(ref LstSubGroups, ref LstSubRows);
                }
                XAttribute XAttrFirst = LstGroups[Idx].Attributes().First();

                foreach(XElement XETR in LstSubRows)
                {
                    XETR.Add(XAttrFirst);
                }
                LstRows.AddRange(LstSubRows);
                // Removing the handled group and stepping Idx back keeps the loop on index 0, so
                // it drains the list and the caller's list ends empty.
                LstGroups.RemoveAt(Idx);
                Idx--;
            }
        }
        #endregion
    }
}
