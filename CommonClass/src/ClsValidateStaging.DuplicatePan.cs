/*
 * Validates staged XML rows against rules in a validation config document, one rule per config Row
 * picked by ValType and FormId. FnDuplicatePanRDB reports value pairs that repeat among the rows
 * of one linked sheet. FnValidateTop1000Borrower compares staged fields with a Top 1000 Borrower
 * master file. Both append Error elements to xmlRecordError's root. Errors are numbered by
 * incrementing the ref counter iErrCount, so numbering continues across calls that pass the same
 * counter. FnDuplicatePan reads ValType 62 rules and builds grouping queries over the staging
 * rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Data;

namespace CommonClass
{

    public partial class ClsValidateStaging
    {
        /// <summary>
        /// Each config Row with ValType "64" for the FormId names two staging attributes and a
        /// FieldPID; only staging rows whose PreLnkBaseId equals FieldPID are checked for repeats
        /// of the pair.
        /// </summary>
        public void FnDuplicatePanRDB(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName1 = "";
            string FieldName2 = "a";
            string FieldPID = "";
            string SheetId = "";
            // The query is deferred, so a config Row lacking ValType or FormId throws only when
            // the foreach first enumerates it, inside the try and its wrapping catch.
            IEnumerable<XElement> ObjXMLCongigNodes = from q in ObjXDocValConfig.Descendants("Row")
                                                      where q.Attribute("ValType").Value == "64" && q.Attribute("FormId").Value == FormId.ToString()
                                                      select q;
            IEnumerable<XElement> ObjXMLStagingNodes = ObjXDocStagging.Descendants("Row");

            try
            {
                foreach (XElement ObjXD in ObjXMLCongigNodes)
                {
                    FieldName1 = ObjXD.Attribute("FieldName1").Value;
                    FieldName2 = ObjXD.Attribute("FieldName2").Value.ToString();
                    FieldPID = ObjXD.Attribute("FieldPID").Value;
                    string PrimaryField = ObjXD.Attribute("PrimaryField").Value;
                    SheetId = ObjXD.Attribute("SheetID").Value;
                    // Rows are grouped on the two values concatenated without a separator, and
                    // Skip(1) yields every member after the first; for example, a pair appearing
                    // three times yields two rows here.
                    var duplicates = from x in ObjXDocStagging.Descendants("Row")
                                     where x.Attribute("PreLnkBaseId").Value == FieldPID
                                     group x by x.Attribute(FieldName1).Value + x.Attribute(FieldName2).Value into g
                                     from duplicate in g.Skip(1)
                                     select duplicate;
                    // Each repeated row becomes the text value1|value2 in a one-column table so
                    // that Distinct can collapse repeats; in the three-row example the two rows
                    // become one entry and so one error.
                    DataTable dt = new DataTable();
                    dt.Columns.Add("Temp");

                    foreach (var duplicate in duplicates)
                    {
                        string value1 = (string)duplicate.Attribute(FieldName1).Value;
                        string value2 = (string)duplicate.Attribute(FieldName2).Value;
                        dt.Rows.Add(value1 + "|" + value2);
                    }
                    var distinctDuplicates = dt.AsEnumerable()
                    .Select(row => row.Field<string>("Temp"))
                    .Distinct();
                    if (distinctDuplicates.Count() > 0)
                    {
                        foreach (string str in distinctDuplicates)
                        {
                            // The part before the bar is the FieldName1 value, quoted as the PAN
                            // in the description, and the part after it is the FieldName2 value,
                            // reported as not unique.
                            string val1 = str.Split('|')[0];
                            string val2 = str.Split('|')[1];
                            iErrCount = iErrCount + 1;
                            // Sheet holds the SheetDetail member name for the numeric SheetID;
                            // Convert.ToInt32 throws for a non-integer SheetID, which the catch
                            // below rewraps.
                            xmlRecordError.Root.Add(new XElement("Error",
                                    new XAttribute("ErrorNo", iErrCount.ToString()),
                                    new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetId))),
                                    new XAttribute("ColumnName", FieldName2),
                                    new XAttribute("ReportedValue", val2),
                                    new XAttribute("ExpectedValue", ""),
                                    new XAttribute("Description", FieldName2 + " should be Unique for same PAN , PAN: " + val1)));
                        }
                    }
                }


            }
            catch (Exception e)
            {
                // The failure is rewrapped with the sheet name and the current FieldName1 so the
                // rule that failed can be found; the original exception stays as InnerException.
                throw new SystemException("Sheet:-" + Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetId)) + "|" + FieldName1 + "|" + e.ToString(), e);
            }


        }
        /// <summary>
        /// Reads each ValType "62" config rule for the FormId and defines grouping queries over the
        /// staging rows for it; this method adds no Error elements and does not change iErrCount.
        /// </summary>
        public void FnDuplicatePan(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName1 = "";
            string FieldName2 = "a";
            string FieldPID = "";
            string SheetId = "";
            int rowIndex = 1;
            string[,] totalErrorCount = new string[rowIndex, 2];
            string[,] dupSheetError = new string[rowIndex, 2];
            IEnumerable<XElement> ObjXMLCongigNodes = from q in ObjXDocValConfig.Descendants("Row")
                                                      where q.Attribute("ValType").Value == "62" && q.Attribute("FormId").Value == FormId.ToString()
                                                      select q;
            IEnumerable<XElement> ObjXMLStagingNodes = ObjXDocStagging.Descendants("Row");

            try
            {
                foreach (XElement ObjXD in ObjXMLCongigNodes)
                {
                    FieldName1 = ObjXD.Attribute("FieldName1").Value;
                    FieldName2 = ObjXD.Attribute("FieldName2").Value.ToString();
                    FieldPID = ObjXD.Attribute("FieldPID").Value;
                    string PrimaryField = ObjXD.Attribute("PrimaryField").Value;
                    SheetId = ObjXD.Attribute("SheetID").Value;
                    // SheetRows is the set of staging rows whose PreLnkBaseId equals the rule's
                    // FieldPID.
                    IEnumerable<XElement> SheetRows = from q in ObjXDocStagging.Descendants("Row") where q.Attribute("PreLnkBaseId").Value == FieldPID select q;
                    // Takes rows with PreLnkBaseId "1", groups them on PAN concatenated with
                    // DateofDefault, and keeps each group's members after the first.
                    var duplicates = from x in (from q in ObjXDocStagging.Descendants("Row") where q.Attribute("PreLnkBaseId").Value == "1" select q)
                                     group x by x.Attribute("PAN").Value + x.Attribute("DateofDefault").Value into g
                                     from duplicate in g.Skip(1)
                                     select duplicate;

                    // Groups SheetRows by the FieldName1 value, with the FieldName2 values as
                    // group elements, and flattens every group except its first element.
                    var duplicatePans = SheetRows.GroupBy(s => s.Attribute(FieldName1).Value.ToString(), v => v.Attribute(FieldName2).Value.ToString())
                                        .SelectMany(grp => grp.Skip(1));
                }


            }
            catch (Exception e)
            {
                throw new SystemException("Sheet:-" + Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetId)) + "|" + FieldName1 + "|" + e.ToString(), e);
            }

        }
        /// <summary>
        /// For each ValType "65" rule, joins staging rows to Top 1000 Borrower master rows by PAN
        /// and reports each rule field that differs from the master's value.
        /// </summary>
        public void FnValidateTop1000Borrower(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName1 = "";
            string FieldPID = "";
            string Desc = "";
            string MasterField = "";
            string PrimaryField = "";
            string SheetId = "";
            // The master file path is RepositoryPath followed by XmlDataBasePath, a directory
            // separator and MasterFile.xml; XDocument.Load throws if the file is missing or
            // malformed.
            string MasterFile = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "MasterFile.xml";
            XDocument ObjXDoctop1000Borrower = XDocument.Load(MasterFile);
            IEnumerable<XElement> ObjXMLCongigNodes = from q in ObjXDocValConfig.Descendants("Row")
                                                      where q.Attribute("ValType").Value == "65" && q.Attribute("FormId").Value == FormId.ToString()
                                                      select q;
            IEnumerable<XElement> ObjXMLStagingNodes = ObjXDocStagging.Descendants("Row");
            // Only Row elements nested under Top1000Borrower elements act as master rows in the
            // join.
            IEnumerable<XElement> ObjXMLTop1000BorrowerNodes = ObjXDoctop1000Borrower.Descendants("Top1000Borrower").Descendants("Row");
            IEnumerable<XElement> ObjXMLStaggingNodes;
            try
            {
                foreach (XElement ObjXD in ObjXMLCongigNodes)
                {
                    FieldName1 = ObjXD.Attribute("FieldName").Value;
                    FieldPID = ObjXD.Attribute("FieldPID").Value;
                    Desc = ObjXD.Attribute("Descd").Value;
                    MasterField = ObjXD.Attribute("MasterField").Value;
                    PrimaryField = ObjXD.Attribute("PrimaryField").Value;
                    SheetId = ObjXD.Attribute("SheetID").Value;
                    List<string> Master = ObjXDoctop1000Borrower.Descendants(Desc).Descendants("Row").Select(q => q.Attribute(MasterField).Value).ToList();
                    ObjXMLStaggingNodes = ObjXMLStagingNodes;
                    // The staging key is PAN followed by PreLnkBaseId, matched against PanNo
                    // followed by the rule's FieldPID; for example, PAN ABCDE1234F with
                    // PreLnkBaseId 3 gives ABCDE1234F3, which matches PanNo ABCDE1234F when
                    // FieldPID is 3. A missing attribute casts to null and adds nothing to the
                    // key.
                    Func<XElement, string> selectorKeyFirstItemm = (X) => (string)X.Attribute("PAN") + (string)X.Attribute("PreLnkBaseId");
                    // Join pairs each staging row with every master row that has the same key, so
                    // a PAN absent from the master is never checked, and a PAN listed twice there
                    // is compared twice.
                    foreach (var singleItem in ObjXMLStaggingNodes.Join(ObjXMLTop1000BorrowerNodes, selectorKeyFirstItemm, Y => (string)Y.Attribute("PanNo") + FieldPID, (X, Y) => new { stagging = X, Master = Y }))
                    {
                        // The != comparison is an ordinal, case-sensitive string match, so values
                        // that differ only in case or whitespace still produce an error.
                        if (singleItem.Master.Attribute(MasterField).Value != singleItem.stagging.Attribute(FieldName1).Value)
                        {
                            iErrCount = iErrCount + 1;
                            // The error reports the staging value, with the master value as
                            // expected, and names the PAN under the PrimaryField label from the
                            // config.
                            xmlRecordError.Root.Add(new XElement("Error",
                                    new XAttribute("ErrorNo", iErrCount.ToString()),
                                    new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetId))),
                                    new XAttribute("ColumnName", FieldName1),
                                    new XAttribute("ReportedValue", singleItem.stagging.Attribute(FieldName1).Value),
                                    new XAttribute("ExpectedValue", singleItem.Master.Attribute(MasterField).Value),
                                    new XAttribute("Description", FieldName1 + " Doesnt Match with Top 1000 Borrower Master.," + PrimaryField + ":" + singleItem.stagging.Attribute("PAN").Value)));
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // The exception is rethrown as is, without the sheet context that the other
                // methods add.
                throw e;
            }
        }

    }
    
}
