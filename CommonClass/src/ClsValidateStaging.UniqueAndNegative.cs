/*
 * Flags duplicate values, values missing between two linked sheets, half-filled field pairs and
 * negative amounts in staged spreadsheet rows. Each check is driven by validation-config rows
 * chosen by a ValType code and the form id. Every method reads config Row elements and filters
 * staging Row elements by PreLnkBaseId against the config's FieldPID or OtherFieldPID. Cell values
 * are read as attributes named by the config. Each failure increments the shared iErrCount by ref
 * and appends an Error element to xmlRecordError's root, so ErrorNo keeps counting across calls
 * that share the counter.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Xml.Linq;
namespace CommonClass
{
    public partial class ClsValidateStaging
    {
        /// <summary>
        /// Reports repeated non-empty values of one column within one staging sheet, for each
        /// config row with ValType 28 and this form. Any missing attribute in config or staging
        /// rows makes .Value throw a NullReferenceException.
        /// </summary>
        public void FnCheckUnique(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string SheetID = "";
            string FieldName = "";
            string FieldPID = "";

            IEnumerable<XElement> DataTable = from q in ObjXDocValConfig.Descendants("Row")
                                              where q.Attribute("ValType").Value == "28" && q.Attribute("FormId").Value == FormId.ToString()
                                              select q;

            // Descendants is lazy, so the staging rows are walked again for every config row
            // rather than cached.
            IEnumerable<XElement> DataTable1 = ObjXDocStagging.Descendants("Row");

            try
            {
                foreach (XElement dr in DataTable)
                {
                    SheetID = dr.Attribute("SheetID").Value;
                    FieldName = dr.Attribute("FieldName").Value;
                    FieldPID = dr.Attribute("FieldPID").Value;

                    // Only staging rows whose PreLnkBaseId equals the config's FieldPID take part,
                    // and the cell is the attribute named by FieldName.
                    var lstPan = (from dr1 in DataTable1
                                  where dr1.Attribute("PreLnkBaseId").Value == FieldPID
                                  select dr1).Select(q => q.Attribute(FieldName).Value).ToList();

                    // Blank cells are dropped first, so any number of empty cells never counts as
                    // a duplicate.
                    lstPan.RemoveAll(x => x == "");

                    // Grouping and skipping the first of each group yields one entry per extra
                    // occurrence: values A, B, A, A give A, A, so two errors are written for A.
                    var lsrDuplicate = lstPan.GroupBy(s => s).SelectMany(grp => grp.Skip(1)).ToList();
                    if (lsrDuplicate.Count() > 0)
                    {
                        foreach (var dtval in lsrDuplicate)
                        {
                            iErrCount = iErrCount + 1;

                            // The sheet name comes from the SheetDetail enum member whose value
                            // equals the numeric SheetID. If no member matches, Enum.GetName
                            // returns null and the XAttribute constructor throws.
                            xmlRecordError.Root.Add(new XElement("Error",
                                 new XAttribute("ErrorNo", iErrCount.ToString()),
                                 new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), System.Convert.ToInt32(SheetID))),
                                 new XAttribute("ColumnName", FieldName),
                                 new XAttribute("ReportedValue", dtval),
                                 new XAttribute("ExpectedValue", ""),
                                 new XAttribute("Description", FieldName + " should be Unique" + "," + FieldName + ":" + dtval)));
                        }
                    }
                }
            }
            catch (Exception exe)
            {
                // Any failure above reaches the caller as the same exception object. Errors
                // already added to xmlRecordError and the raised iErrCount are not rolled back.
                throw exe;
            }
        }
        /// <summary>
        /// Runs the ValType 35 checks in both directions between two linked sheets, then a
        /// combination-uniqueness check, then the ValType 31 check for paired fields. All four
        /// checks write errors through the same counter.
        /// </summary>
        public void FnValidateSec4ForDirectors(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            try
            {
                string SheetID = "";
                string FieldName = "";
                string FieldPID = "";
                string OtherFieldPID = "";
                string OtherFieldName = "";
                string PrimaryField = "";
                string DepField = "";

                IEnumerable<XElement> DataTable = from q in ObjXDocValConfig.Descendants("Row")
                                                  where q.Attribute("ValType").Value == "35" && q.Attribute("FormId").Value == FormId.ToString()
                                                  select q;

                IEnumerable<XElement> DataTable1 = ObjXDocStagging.Descendants("Row");
                // First direction: every non-empty value in the other sheet's OtherFieldName
                // column must also appear in this sheet's FieldName column.
                foreach (XElement dr in DataTable)
                {
                    SheetID = dr.Attribute("SheetID").Value;
                    FieldName = dr.Attribute("FieldName").Value;
                    FieldPID = dr.Attribute("FieldPID").Value;
                    OtherFieldPID = dr.Attribute("OtherFieldPID").Value;
                    OtherFieldName = dr.Attribute("OtherFieldName").Value;
                    PrimaryField = dr.Attribute("PrimaryField").Value;
                    DepField = dr.Attribute("DepField").Value;

                    var lstPan = (from dr1 in DataTable1
                                  where dr1.Attribute("PreLnkBaseId").Value == FieldPID
                                  select dr1).Select(s => s.Attribute(FieldName).Value).ToList();

                    // Blank cells on the FieldPID side stay in lstPan, but blank OtherFieldName
                    // cells are filtered out. For example, with FieldName values X and Y and
                    // OtherFieldName values X and Z, only the row holding Z is reported, with its
                    // PrimaryField value.
                    var lstSec4 = (from dr1 in DataTable1
                                   where dr1.Attribute("PreLnkBaseId").Value == OtherFieldPID
                                   select dr1).Where(x => !lstPan.Contains(x.Attribute(OtherFieldName).Value) && x.Attribute(OtherFieldName).Value != "")
                        .Select(x => new { ReportedValue = x.Attribute(PrimaryField).Value, PanNo = x.Attribute(OtherFieldName).Value }).ToArray();
                    if (lstSec4.Count() > 0)
                    {
                        foreach (var dt in lstSec4)
                        {
                            iErrCount = iErrCount + 1;

                            xmlRecordError.Root.Add(new XElement("Error",
                                 new XAttribute("ErrorNo", iErrCount.ToString()),
                                 new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), System.Convert.ToInt32(SheetID))),
                                 new XAttribute("ColumnName", FieldName),
                                 new XAttribute("ReportedValue", dt.ReportedValue),
                                 new XAttribute("ExpectedValue", ""),
                                 new XAttribute("Description", OtherFieldName + " Is Missing For The " + OtherFieldName + "," + PrimaryField + ":" + dt.PanNo)));
                        }
                    }
                }


                // Second direction runs the same config rows with the roles swapped. DepField is
                // not read here, so it keeps the value from the last row of the first loop.
                foreach (XElement dr in DataTable)
                {
                    SheetID = dr.Attribute("SheetID").Value;
                    FieldName = dr.Attribute("FieldName").Value;
                    FieldPID = dr.Attribute("FieldPID").Value;
                    OtherFieldPID = dr.Attribute("OtherFieldPID").Value;
                    OtherFieldName = dr.Attribute("OtherFieldName").Value;
                    PrimaryField = dr.Attribute("PrimaryField").Value;


                    // The lookup list comes from the OtherFieldPID sheet and the rows being checked
                    // come from the FieldPID sheet. FieldName is compared against OtherFieldName
                    // values taken from the other sheet.
                    var lstPan = (from dr1 in DataTable1
                                  where dr1.Attribute("PreLnkBaseId").Value == OtherFieldPID
                                  select dr1).Select(s => s.Attribute(OtherFieldName).Value).ToList();

                    var lstSec4 = (from dr1 in DataTable1
                                   where dr1.Attribute("PreLnkBaseId").Value == FieldPID
                                   select dr1).Where(x => !lstPan.Contains(x.Attribute(FieldName).Value) && x.Attribute(FieldName).Value != "")
                        .Select(x => new { ReportedValue = x.Attribute(PrimaryField).Value, PanNo = x.Attribute(FieldName).Value }).ToArray();

                    if (lstSec4.Count() > 0)
                    {
                        foreach (var dt in lstSec4)
                        {
                            iErrCount = iErrCount + 1;

                            xmlRecordError.Root.Add(new XElement("Error",
                                 new XAttribute("ErrorNo", iErrCount.ToString()),
                                 new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), System.Convert.ToInt32(SheetID))),
                                 new XAttribute("ColumnName", FieldName),
                                 new XAttribute("ReportedValue", dt.ReportedValue),
                                 new XAttribute("ExpectedValue", ""),
                                 new XAttribute("Description", FieldName + "Is Missing For The " + OtherFieldName + " , " + PrimaryField + ":-" + dt.PanNo)));
                        }
                    }
                }

                // Runs once, after both loops, with SheetID, FieldName, OtherFieldPID,
                // OtherFieldName and DepField left by the last config row. With several ValType 35
                // rows, only the last one's pair is checked. Each OtherFieldName-DepField pair is
                // joined with a hyphen, and repeats beyond the first become errors.
                var lsrDuplicate = (from dr1 in DataTable1 where dr1.Attribute("PreLnkBaseId").Value == OtherFieldPID select dr1).Select(q => q.Attribute(OtherFieldName).Value + "-" + q.Attribute(DepField).Value).ToList().GroupBy(s => s).SelectMany(grp => grp.Skip(1)).ToList();
                if (lsrDuplicate.Count() > 0)
                {
                    foreach (var dtval in lsrDuplicate)
                    {
                        iErrCount = iErrCount + 1;

                        // The description splits the joined key on '-' and shows its first two
                        // parts. A key X1-D1 shows X1 and D1, but a cell value that contains its
                        // own hyphen splits at that hyphen instead.
                        xmlRecordError.Root.Add(new XElement("Error",
                             new XAttribute("ErrorNo", iErrCount.ToString()),
                             new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), System.Convert.ToInt32(SheetID))),
                             new XAttribute("ColumnName", FieldName),
                             new XAttribute("ReportedValue", dtval),
                             new XAttribute("ExpectedValue", ""),
                             new XAttribute("Description", "Combination of " + FieldName + "," + DepField + " should be Unique" + ",Pan:-" + dtval.Split('-')[0] + "-" + DepField + "-" + dtval.Split('-')[1])));
                    }
                }

                // Reuses the same variables for config rows with ValType 31. The staging query is
                // rebuilt, though it reads the same document.
                DataTable = from q in ObjXDocValConfig.Descendants("Row")
                            where q.Attribute("ValType").Value == "31" && q.Attribute("FormId").Value == FormId.ToString()
                            select q;

                DataTable1 = ObjXDocStagging.Descendants("Row");
                foreach (XElement dr in DataTable)     //Validation for When Individual HLID is Submitted, then promoter HLID Should not Empty Vice versa
                {
                    SheetID = dr.Attribute("SheetID").Value;
                    FieldName = dr.Attribute("FieldName").Value;
                    FieldPID = dr.Attribute("FieldPID").Value;
                    PrimaryField = dr.Attribute("PrimaryField").Value;

                    string[] Field = new string[] { "" };

                    // FieldName must hold at least two names separated by '|', since Field[0] and
                    // Field[1] are read below. Extra names after the second are ignored.
                    Field = FieldName.Split('|');

                    // && binds tighter than ||, so a row is flagged when exactly one of the two
                    // cells is empty. Blank and H1 is flagged, while two blanks or two filled
                    // cells pass.
                    var lstSec4 = (from dr1 in DataTable1
                                   where dr1.Attribute("PreLnkBaseId").Value == FieldPID
                                   select dr1).Where(x => (x.Attribute(Field[0]).Value == "" &&
                                  x.Attribute(Field[1]).Value != "" ||
                                   x.Attribute(Field[0]).Value != "" &&
                                   x.Attribute(Field[1]).Value == ""))
                        .Select(x => new { ReportedValue = x.Attribute(PrimaryField).Value, PanNo = x.Attribute(Field[0]).Value }).ToArray();
                    if (lstSec4.Count() > 0)
                    {
                        foreach (var dt in lstSec4)
                        {
                            iErrCount = iErrCount + 1;

                            xmlRecordError.Root.Add(new XElement("Error",
                                 new XAttribute("ErrorNo", iErrCount.ToString()),
                                 new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), System.Convert.ToInt32(SheetID))),
                                 new XAttribute("ColumnName", FieldName),
                                 new XAttribute("ReportedValue", dt.ReportedValue),
                                 new XAttribute("ExpectedValue", ""),
                                 new XAttribute("Description", Field[0] + " And " + Field[1] + " Are Interdependent. , " + PrimaryField + ":-" + dt.PanNo)));
                        }
                    }
                }
            }
            catch (Exception exe)
            {
                throw exe;
            }

        }
        /// <summary>
        /// Reports negative numbers in one or more columns of a staging sheet, for each config row
        /// with ValType 30 and this form.
        /// </summary>
        public void FnCheckNegative(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string SheetID = "";
            string FieldPID = "";
            string PrimaryField = "";
            string IsTotal = "";
            string[] strCellF = new string[] { "" };

            IEnumerable<XElement> DataTable = from q in ObjXDocValConfig.Descendants("Row")
                                              where q.Attribute("ValType").Value == "30" && q.Attribute("FormId").Value == FormId.ToString()
                                              select q;

            IEnumerable<XElement> DataTable1 = ObjXDocStagging.Descendants("Row");

            try
            {
                foreach (XElement dr in DataTable)
                {
                    // Despite its name, SheetID holds the config's FieldName list. The sheet used
                    // in the error comes from SheetDestID.
                    SheetID = dr.Attribute("FieldName").Value;
                    FieldPID = dr.Attribute("FieldPID").Value;
                    string SheetDestID = dr.Attribute("SheetID").Value;

                    IsTotal = dr.Attribute("IsTotal").Value;
                    strCellF = SheetID.Split('|');

                    // This value is set again inside the loop for each field, so it has no effect
                    // on the result.
                    if (IsTotal == "0")
                    {
                        PrimaryField = dr.Attribute("PrimaryField").Value;
                    }

                    foreach (string sFld in strCellF)
                    {
                        // Only IsTotal "0" uses the config's PrimaryField to identify the row. Any
                        // other value makes the checked column its own identifier, so
                        // ReportedValue is then the negative amount itself.
                        if (IsTotal == "0")
                        {
                            PrimaryField = dr.Attribute("PrimaryField").Value;
                        }
                        else
                        {
                            PrimaryField = sFld;
                        }


                        // Blank cells are skipped before conversion. Convert.ToDecimal parses with
                        // the current culture: -5 is flagged, 0 is not, and non-numeric text
                        // throws a FormatException.
                        var DataTableExcel = (from dr1 in DataTable1
                                              where dr1.Attribute("PreLnkBaseId").Value == FieldPID
                                              select dr1).Where(
                                                x => x.Attribute(sFld).Value.ToString() != "" && System.Convert.ToDecimal(x.Attribute(sFld).Value) < 0).Select(
                                                x => new { ReportedValue = x.Attribute(PrimaryField).Value, PanNo = x.Attribute(sFld).Value }).ToArray();

                        if (DataTableExcel.Count() > 0)
                        {
                            foreach (var dtval in DataTableExcel)
                            {
                                iErrCount = iErrCount + 1;

                                xmlRecordError.Root.Add(new XElement("Error",
                                               new XAttribute("ErrorNo", iErrCount.ToString()),
                                               new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), System.Convert.ToInt32(SheetDestID))),
                                               new XAttribute("ColumnName", sFld),
                                               new XAttribute("ReportedValue", dtval.ReportedValue),
                                               new XAttribute("ExpectedValue", ""),
                                               new XAttribute("Description", sFld + " Should Be 0 or Greater Than 0., " + PrimaryField + ":" + dtval.PanNo)));
                            }
                        }
                    }
                }
            }
            catch (Exception exe)
            {
                // A parse or lookup failure stops the remaining config rows. Errors appended
                // before it stay in xmlRecordError.
                throw exe;
            }
        }
    }
}
