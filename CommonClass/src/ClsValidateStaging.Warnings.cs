/*
 * Checks the staged rows of an upload against rules read from a validation configuration document,
 * and appends one element per failing row to a shared result document. Each method picks
 * configuration rows by a ValType code (7, 8 or 9) and the form number. For each rule it filters
 * the staging rows whose PreLnkBaseId equals the rule's FieldPID, then tests the attribute values
 * the rule names. Failures from the first two methods become Error elements numbered by the
 * caller's error counter, and those from the third become Warning elements numbered by a separate
 * warning counter. Both counters are passed by reference, so numbering carries on across calls
 * that share the result document.
 */
using CommonClass;
using Serilog;
using Serilog.Events;
using System;
using System.Linq;
using System.Web;
using System.Xml.Linq;


namespace CommonClass
{
    public partial class ClsValidateStaging
    {

        /// <summary>
        /// Applies each ValType 7 rule: a staged value must not be less than the smaller of two
        /// differences built from the pipe-separated OtherField1 and OtherField2 column lists. When
        /// Istotal is "0", each list supplies two columns (a minus b); otherwise each supplies
        /// three (a minus (b plus c)). Blank attribute values count as zero, and every row below
        /// the minimum adds one Error and raises iErrCount by one.
        /// </summary>
        public void FnCompareMINCalculation(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName = "";
            string FieldPID = "";
            string OtherField1 = "";
            string OtherField2 = "";
            string PrimaryField = "";
            string SheetID = "";
            // These placeholder arrays are replaced by the Split results before any query reads
            // them.
            string[] Field1 = new string[1] { "" };
            string[] Field2 = new string[1] { "" };
            // Deferred: the filter runs only when the foreach below enumerates it, which is inside
            // the try, so a Row lacking ValType or FormId fails there and is wrapped by the catch.
            var ObjQry = from q in ObjXDocValConfig.Descendants("Row")
                         where q.Attribute("ValType").Value == "7" && q.Attribute("FormId").Value == FormId.ToString()
                         select q;


            // Every Row of the staging document, unfiltered; each rule narrows it by PreLnkBaseId.
            // It is also deferred, so each rule's query walks the whole staging document again.
            var StgObj = from q in ObjXDocStagging.Descendants("Row") select q;
            try
            {

                foreach (var Data in ObjQry)
                {
                    FieldName = Data.Attribute("FieldName").Value;
                    FieldPID = Data.Attribute("FieldPID").Value;
                    OtherField1 = Data.Attribute("OtherField1").Value;
                    OtherField2 = Data.Attribute("OtherField2").Value;
                    PrimaryField = Data.Attribute("PrimaryField").Value;
                    var Istotal = Data.Attribute("Istotal").Value;
                    SheetID = Data.Attribute("SheetID").Value;

                    // Lists look like "A|B" when Istotal is "0" and "A|B|C" otherwise; a list with
                    // fewer parts than its branch reads throws IndexOutOfRangeException when the
                    // query runs, and the catch wraps it.
                    Field1 = OtherField1.Split('|');
                    Field2 = OtherField2.Split('|');
                    // Any Istotal other than "0" selects the three-column form below.
                    if (Istotal == "0")
                    {
                        // Flags rows of this rule's sheet where FieldName is strictly below
                        // Math.Min(F1[0] - F1[1], F2[0] - F2[1]). Example: F1 values 100 and 30
                        // give 70, and F2 values 50 and 10 give 40, so the minimum is 40; a
                        // reported 35 is flagged and 40 is not. A blank value is parsed as "0",
                        // but a missing attribute makes Attribute return null and the .Value
                        // access throws.
                        var Val = from q in StgObj
                                  where q.Attribute("PreLnkBaseId").Value == FieldPID
                                  where Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(FieldName).Value) ? q.Attribute(FieldName).Value : "0") < Math.Min(Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(Field1[0]).Value) ? q.Attribute(Field1[0]).Value : "0") - Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(Field1[1]).Value) ? q.Attribute(Field1[1]).Value : "0"), Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(Field2[0]).Value) ? q.Attribute(Field2[0]).Value : "0") - Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(Field2[1]).Value) ? q.Attribute(Field2[1]).Value : "0"))
                                  select new
                                  {
                                      // PanNo holds the value of the rule's PrimaryField column,
                                      // used only to identify the row in the Description.
                                      PanNo = q.Attribute(PrimaryField).Value,
                                      ReportedValue = q.Attribute(FieldName).Value
                                    ,
                                  };
                        // The query captures FieldName, Field1 and the other locals, so it must
                        // run in this iteration before the next rule overwrites them; each ToArray
                        // call re-runs the whole filter.
                        if (Val.ToArray().Count() > 0)
                        {
                            foreach (var ValData in Val.ToArray())
                            {
                                iErrCount = iErrCount + 1;
                                // Enum.GetName returns null when SheetID is not a defined
                                // SheetDetail value, and XAttribute rejects a null value, so the
                                // add throws in that case.
                                xmlRecordError.Root.Add(new XElement("Error",
                                   new XAttribute("ErrorNo", iErrCount.ToString()),
                                   new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                   new XAttribute("ColumnName", FieldName),
                                   new XAttribute("ReportedValue", ValData.ReportedValue),
                                   new XAttribute("ExpectedValue", "Greater Than Or Equal To Minimum of(" + Field1[0] + " MINUS " + Field1[1] + "," + Field2[0] + " MINUS " + Field2[1] + ")"),
                                   new XAttribute("Description", FieldName + " Should Greater Than Or Equal To Minimum of(" + Field1[0] + " MINUS " + Field1[1] + "," + Field2[0] + " MINUS " + Field2[1] + ")" + PrimaryField + ":" + ValData.PanNo)));
                            }
                        }
                    }
                    else
                    {
                        // Same test with three columns per side: FieldName must be at least
                        // Math.Min(F1[0] - (F1[1] + F1[2]), F2[0] - (F2[1] + F2[2])). Example: 100
                        // - (30 + 20) = 50 and 80 - (10 + 5) = 65 give a minimum of 50, so 49.99
                        // is flagged and 50 is not.
                        var Val = from q in StgObj
                                  where q.Attribute("PreLnkBaseId").Value == FieldPID
                                  where Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(FieldName).Value) ? q.Attribute(FieldName).Value : "0") < Math.Min(Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(Field1[0]).Value) ? q.Attribute(Field1[0]).Value : "0") - (Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(Field1[1]).Value) ? q.Attribute(Field1[1]).Value : "0") + Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(Field1[2]).Value) ? q.Attribute(Field1[2]).Value : "0")), Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(Field2[0]).Value) ? q.Attribute(Field2[0]).Value : "0") - (Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(Field2[1]).Value) ? q.Attribute(Field2[1]).Value : "0") + Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(Field2[2]).Value) ? q.Attribute(Field2[2]).Value : "0")))                                  
                                  select new
                                  {
                                      PanNo = q.Attribute(PrimaryField).Value,
                                      ReportedValue = q.Attribute(FieldName).Value
                                    ,
                                  };
                        if (Val.ToArray().Count() > 0)
                        {
                            foreach (var ValData in Val.ToArray())
                            {

                                iErrCount = iErrCount + 1;
                                // Unlike the two-column branch, ExpectedValue is left empty and
                                // the formula appears only in Description.
                                xmlRecordError.Root.Add(new XElement("Error",
                                   new XAttribute("ErrorNo", iErrCount.ToString()),
                                   new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                   new XAttribute("ColumnName", FieldName),
                                   new XAttribute("ReportedValue", ValData.ReportedValue),
                                   new XAttribute("ExpectedValue", ""),
                                   new XAttribute("Description", FieldName + " Should Greater Than Or Equal To Minimum of((" + Field1[0] + " - ( " + Field1[1] + "+" + Field1[2] + ")) ," +
                                   " (" + Field2[0] + " - ( " + Field2[1] + "+" + Field2[2] + ")) )" + PrimaryField + ":" + ValData.PanNo)));
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Wraps any failure with the sheet name and field of the last rule read, so the
                // message points at the rule being checked when it failed.
                throw new SystemException("Sheet:-" + Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID)) + "" + "|" + FieldName + "|" + Ex.ToString(), Ex);
            }
        }

        /// <summary>
        /// Applies each ValType 8 rule: every column in the pipe-separated FieldName list may hold
        /// at most DecimalCheck digits after the decimal point. Each column is checked on its own,
        /// and each offending row adds one Error and raises iErrCount by one.
        /// </summary>
        public void FnCheckDecimal(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName = "";
            string FieldPID = "";
            string PrimaryField = "";
            string DecimalCheck = "";
            string SheetID = "";
            string field = "";
            string[] Fields = new string[1] { "" };
            var ObjQry = from q in ObjXDocValConfig.Descendants("Row")
                         where q.Attribute("ValType").Value == "8" && q.Attribute("FormId").Value == FormId.ToString()
                         select q;


            var StgObj = from q in ObjXDocStagging.Descendants("Row") select q;
            try
            {

                foreach (var Data in ObjQry)
                {
                    FieldName = Data.Attribute("FieldName").Value;
                    FieldPID = Data.Attribute("FieldPID").Value;
                    DecimalCheck = Data.Attribute("DecimalCheck").Value;
                    SheetID = Data.Attribute("SheetID").Value;

                    // One rule may cover several columns, for example "A|B"; each column gets its
                    // own query and its own errors.
                    Fields = FieldName.Split('|');
                    for (int i = 0; i < Fields.Length; i++)
                    {                        
                        field = Fields[i];
                        // For these sheet numbers the checked column itself also serves as the
                        // identifying column in the message; other sheets use the rule's
                        // PrimaryField.
                        if (new[] { "9", "10", "11", "12", "13", "19", "20", "21" }.Contains(SheetID))
                        {
                            PrimaryField = field;
                        }
                        else
                        {
                            PrimaryField = Data.Attribute("PrimaryField").Value;
                        }
                        // Counts the characters between the first and second '.' of the raw
                        // string. Example: DecimalCheck "2" flags "12.345" (three digits) but not
                        // "12.30" or "12"; a value without a dot is never flagged. No numeric
                        // parsing happens here, so non-numeric text containing a dot is judged the
                        // same way.
                        var Val = from q in StgObj
                                  where q.Attribute("PreLnkBaseId").Value == FieldPID
                                  where q.Attribute(field).Value.ToString().Contains('.') && q.Attribute(field).Value.ToString().Split('.')[1].Length > Convert.ToInt32(DecimalCheck)
                                  select new
                                  {
                                      PanNo = q.Attribute(PrimaryField).Value,
                                      ReportedValue = q.Attribute(field).Value
                                    ,
                                  };
                        // The query reads field and PrimaryField from this iteration, so it is
                        // materialized here before the loop moves to the next column.
                        if (Val.ToArray().Count() > 0)
                        {
                            foreach (var ValData in Val.ToArray())
                            {

                                iErrCount = iErrCount + 1;
                                // The Sheet attribute here is named from FieldPID, not from
                                // SheetID.
                                xmlRecordError.Root.Add(new XElement("Error",
                                   new XAttribute("ErrorNo", iErrCount.ToString()),
                                   new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(FieldPID))),
                                   new XAttribute("ColumnName", field),
                                   new XAttribute("ReportedValue", ValData.ReportedValue),
                                   new XAttribute("ExpectedValue", ""),
                                   new XAttribute("Description", field + " Should Have Maximum Upto " + DecimalCheck + " Decimal Places ," + PrimaryField + ":" + ValData.PanNo)));
                            }
                        }
                    }


                }

            }
            catch (Exception Ex)
            {
                // The message carries the rule's whole FieldName list, not the single column being
                // checked when the failure occurred.
                throw new SystemException("Sheet:-" + Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID)) + "" + "|" + FieldName + "|" + Ex.ToString(), Ex);
            }
        }

        /// <summary>
        /// Adds Warning elements in two stages: fixed minimum row counts for form 1009, then every
        /// ValType 9 rule, which flags rows whose value exceeds CompareValue times another column
        /// or times the larger of two columns. Each warning raises iWrnCount by one, and ColumnName
        /// and ExpectedValue are left empty.
        /// </summary>
        public void FnWarnings(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iWrnCount, string ErrorFile, int FormId)
        {
            try
            {
                string FieldName = "";
                string FieldPID = "";
                string OtherField = "";
                string CompareValue = "";
                string PrimaryField = "";
                string[] Field = new string[1] { "" };
                string SheetID;

                var ObjQry = from q in ObjXDocValConfig.Descendants("Row")
                             where q.Attribute("ValType").Value == "9" && q.Attribute("FormId").Value == FormId.ToString()
                             select q;

                var StgObj = from q in ObjXDocStagging.Descendants("Row") select q;

                // Form 1009 only: sheets 3 and 4 need at least 50 staged rows, and sheets 5, 6 and
                // 7 need at least 20. Each shortfall gives one sheet-level warning with no column
                // or value. Example: 49 rows with PreLnkBaseId "3" give a warning and 50 do not; a
                // sheet with no rows at all also warns.
                if (FormId == 1009)
                {
                    // Each Count re-enumerates all staging rows, and a row without PreLnkBaseId
                    // throws here.
                    if (StgObj.Where(x => x.Attribute("PreLnkBaseId").Value == "3").Count() < 50)
                    {
                        iWrnCount = iWrnCount + 1;
                        xmlRecordError.Root.Add(new XElement("Warning",
                               new XAttribute("No", iWrnCount.ToString()),
                               new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32("3"))),
                               new XAttribute("ColumnName", ""),
                               new XAttribute("ReportedValue", ""),
                               new XAttribute("ExpectedValue", ""),
                               new XAttribute("Description", "Total Number of records are less than 50.")));
                    }
                    if (StgObj.Where(x => x.Attribute("PreLnkBaseId").Value == "4").Count() < 50)
                    {
                        iWrnCount = iWrnCount + 1;
                        xmlRecordError.Root.Add(new XElement("Warning",
                               new XAttribute("No", iWrnCount.ToString()),
                               new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32("4"))),
                               new XAttribute("ColumnName", ""),
                               new XAttribute("ReportedValue", ""),
                               new XAttribute("ExpectedValue", ""),
                               new XAttribute("Description", "Total Number of records are less than 50.")));
                    }
                    if (StgObj.Where(x => x.Attribute("PreLnkBaseId").Value == "5").Count() < 20)
                    {
                        iWrnCount = iWrnCount + 1;
                        xmlRecordError.Root.Add(new XElement("Warning",
                               new XAttribute("No", iWrnCount.ToString()),
                               new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32("5"))),
                               new XAttribute("ColumnName", ""),
                               new XAttribute("ReportedValue", ""),
                               new XAttribute("ExpectedValue", ""),
                               new XAttribute("Description", "Total Number of records are less than 20.")));
                    }
                    if (StgObj.Where(x => x.Attribute("PreLnkBaseId").Value == "6").Count() < 20)
                    {
                        iWrnCount = iWrnCount + 1;
                        xmlRecordError.Root.Add(new XElement("Warning",
                               new XAttribute("No", iWrnCount.ToString()),
                               new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32("6"))),
                               new XAttribute("ColumnName", ""),
                               new XAttribute("ReportedValue", ""),
                               new XAttribute("ExpectedValue", ""),
                               new XAttribute("Description", "Total Number of records are less than 20.")));
                    }
                    if (StgObj.Where(x => x.Attribute("PreLnkBaseId").Value == "7").Count() < 20)
                    {
                        iWrnCount = iWrnCount + 1;
                        xmlRecordError.Root.Add(new XElement("Warning",
                               new XAttribute("No", iWrnCount.ToString()),
                               new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32("7"))),
                               new XAttribute("ColumnName", ""),
                               new XAttribute("ReportedValue", ""),
                               new XAttribute("ExpectedValue", ""),
                               new XAttribute("Description", "Total Number of records are less than 20.")));
                    }

                }

                // Rule warnings are added after the form-level ones, so their numbers continue
                // from them.
                foreach (var Data in ObjQry)
                {
                    FieldName = Data.Attribute("FieldName").Value;
                    FieldPID = Data.Attribute("FieldPID").Value;
                    PrimaryField = Data.Attribute("PrimaryField").Value;
                    OtherField = Data.Attribute("OtherField").Value;
                    CompareValue = Data.Attribute("CompareValue").Value;
                    // When OtherField holds a '|', only the first two parts are read; any further
                    // part is ignored.
                    Field = OtherField.Split('|');
                    SheetID = Data.Attribute("SheetID").Value;
                    if (OtherField.Contains('|'))
                    {
                        // Flags rows where FieldName is strictly greater than CompareValue times
                        // Math.Max of the two other columns. Example: CompareValue "3" with other
                        // values 10 and 20 gives 3 x 20 = 60, so 61 warns and 60 does not.
                        // CompareValue has no blank fallback, so an empty one throws
                        // FormatException.
                        var Val = from q in StgObj
                                  where q.Attribute("PreLnkBaseId").Value == FieldPID
                                  where Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(FieldName).Value) ? q.Attribute(FieldName).Value : "0") > Convert.ToDecimal(CompareValue) * Math.Max(Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(Field[0]).Value) ? q.Attribute(Field[0]).Value : "0"), Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(Field[1]).Value) ? q.Attribute(Field[1]).Value : "0"))
                                  select new
                                  {
                                      PanNo = q.Attribute(PrimaryField).Value,
                                      ReportedValue = q.Attribute(FieldName).Value
                                    ,
                                  };
                        if (Val.ToArray().Count() > 0)
                        {
                            foreach (var ValData in Val.ToArray())
                            {
                                iWrnCount = iWrnCount + 1;
                                xmlRecordError.Root.Add(new XElement("Warning",
                                   new XAttribute("No", iWrnCount.ToString()),
                                   new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                   new XAttribute("ColumnName", ""),
                                   new XAttribute("ReportedValue", ValData.ReportedValue),
                                   new XAttribute("ExpectedValue", ""),
                                   new XAttribute("Description", FieldName + " IS " + CompareValue + "TIMES GREATER THAN  MAX OF (" + Field[0] + "," + Field[1] + ").")));
                            }
                        }
                    }
                    else
                    {
                        // Single-column form: FieldName is compared with CompareValue times
                        // OtherField's value. A blank OtherField counts as zero, so then any
                        // positive FieldName warns.
                        var Val = from q in StgObj
                                  where q.Attribute("PreLnkBaseId").Value == FieldPID
                                  where Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(FieldName).Value) ? q.Attribute(FieldName).Value : "0") > Convert.ToDecimal(CompareValue) * Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(OtherField).Value) ? q.Attribute(OtherField).Value : "0")
                                  select new
                                  {
                                      PanNo = q.Attribute(PrimaryField).Value,
                                      ReportedValue = q.Attribute(FieldName).Value
                                    ,
                                  };
                        if (Val.ToArray().Count() > 0)
                        {
                            foreach (var ValData in Val.ToArray())
                            {
                                iWrnCount = iWrnCount + 1;
                                xmlRecordError.Root.Add(new XElement("Warning",
                                   new XAttribute("No", iWrnCount.ToString()),
                                   new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                   new XAttribute("ColumnName", ""),
                                   new XAttribute("ReportedValue", ValData.ReportedValue),
                                   new XAttribute("ExpectedValue", ""),
                                   new XAttribute("Description", FieldName + " IS " + CompareValue + " TIMES GREATER THAN " + OtherField)));
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Failures pass to the caller as the original exception, without the sheet and
                // field context the other two methods add.
                throw Ex;
            }
        }

    }

}
