/*
 * Checks rows of a staging XML document against rule rows in a validation-config XML document, and
 * adds an "Error" element to the error document for each staging record that fails. Each method
 * picks the config rows that have its own ValType ("4", "5" or "6") and the given FormId. It reads
 * column names and a row-group id (matched against each staging row's PreLnkBaseId) from each
 * rule, then queries the staging rows of that group. The error counter is passed by reference and
 * incremented before each error is added, so successive calls share one running ErrorNo sequence
 * in the same error document. Any exception is rethrown wrapped in a SystemException that names
 * the sheet and field of the rule being processed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using System.Linq;
using Microsoft.AspNetCore.Http;

namespace CommonClass
{
    // T E And TC E Validation
    public partial class ClsValidateStaging
    {
        /// <summary>
        /// Ratio check for ValType "4" rules. A field in each staging row must equal a calculated
        /// column divided by a total taken from another row group. For FormId 1009 the total is the
        /// sum of two columns. For FormId 1039 and 2039 it is the sum of every SumField column plus
        /// optional OtherFieldName columns. When the total is not positive, any non-zero field is
        /// reported instead. Config rows for other FormIds still run the lookups at the top of the
        /// loop but record no errors.
        /// </summary>
        public void FnTEAndTCEValidate(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName = "", FieldPID = "", SumFieldPID = "", CalField = "", PrimaryField, ErrorMsg;
            string[] SumField = { "" };
            string sRegCap, sCap;
            string SheetID = "";

            // Both queries are deferred, so the config and staging documents are searched again
            // each time they are enumerated.
            IEnumerable<XElement> ObjXDocValRows = ObjXDocValConfig.Descendants("Row").Where(q => q.Attribute("ValType").Value == "4" && q.Attribute("FormId").Value == FormId.ToString());
            IEnumerable<XElement> ObjXDocFile = ObjXDocStagging.Descendants("Row");

            try
            {

                foreach (XElement dr in ObjXDocValRows)
                {
                    // Every rule row must carry all of these attributes, because reading .Value on
                    // a missing attribute throws and the catch below wraps the exception.
                    FieldName = dr.Attribute("FieldName").Value;
                    FieldPID = dr.Attribute("FieldPID").Value;
                    string SumFields = dr.Attribute("SumField").Value;
                    SumFieldPID = dr.Attribute("SumFieldPID").Value;
                    CalField = dr.Attribute("CalField").Value;
                    PrimaryField = dr.Attribute("PrimaryField").Value;
                    ErrorMsg = dr.Attribute("ErrorMsg").Value;
                    SheetID = dr.Attribute("SheetID").Value;

                    // SumField holds pipe-separated column names, for example "A|B" gives { "A",
                    // "B" }. The lookups below index [0] and [1], so at least two names are
                    // required for every FormId.
                    SumField = SumFields.Split('|');
                    sRegCap = "";
                    sCap = "";

                    // Each value is taken from the first attribute with that name among the rows
                    // of the SumFieldPID group, in document order. If no such attribute exists,
                    // FirstOrDefault returns null and .Value throws.
                    sRegCap = ObjXDocFile.Where(dr => dr.Attribute("PreLnkBaseId").Value == SumFieldPID).Attributes().Where(dr => dr.Name == SumField[0]).FirstOrDefault().Value;
                    sCap = ObjXDocFile.Where(dr => dr.Attribute("PreLnkBaseId").Value == SumFieldPID).Attributes().Where(dr => dr.Name == SumField[1]).FirstOrDefault().Value;


                    // Blank or whitespace totals count as zero, so that Convert.ToDecimal does not
                    // fail on them.
                    sRegCap = sRegCap.Trim() == "" ? "0" : sRegCap;
                    sCap = sCap.Trim() == "" ? "0" : sCap;


                    if (FormId == 1009)
                    {
                        // A zero total would make the division below impossible. In that case any
                        // row whose field is non-zero is reported with an expected value of 0.
                        if ((Convert.ToDecimal(sRegCap) + Convert.ToDecimal(sCap)) == 0)
                        {
                            // The test is on the raw text, so any value other than the exact
                            // string "0", including an empty one, is reported.
                            var availableRecord = (from x in ObjXDocStagging.Descendants("Row")
                                                   where x.Attribute("PreLnkBaseId").Value == FieldPID && x.Attribute(FieldName).Value != "0"
                                                   select new { PanNo1 = x.Attribute(PrimaryField).Value, ReportedValue = x.Attribute(FieldName).Value }).ToArray();

                            if (availableRecord.Count() > 0)
                            {
                                foreach (var dr1 in availableRecord)
                                {
                                    // The counter is incremented first, so the first error of this
                                    // call is numbered one past the incoming count.
                                    iErrCount++;
                                    xmlRecordError.Root.Add(
                                       new XElement("Error",
                                       new XAttribute("ErrorNo", iErrCount.ToString()),
                                       new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                       new XAttribute("ColumnName", FieldName),
                                       new XAttribute("ReportedValue", dr1.ReportedValue),
                                       new XAttribute("ExpectedValue", 0),
                                       new XAttribute("Description", ErrorMsg + ": Field:-" + FieldName + "," + PrimaryField + ":" + dr1.PanNo1)));

                                }
                            }
                        }
                        else
                        {
                            // Each row's field, rounded to 4 places, must equal CalField divided
                            // by the total, also rounded to 4 places. For example, sRegCap 60 and
                            // sCap 40 give a total of 100, so CalField 25 expects 0.25. A reported
                            // "0.25" passes and "0.3" is reported. Empty values count as 0.
                            var errRecords = (from x in ObjXDocStagging.Descendants("Row")
                                              where x.Attribute("PreLnkBaseId").Value == FieldPID
                                              && (Math.Round(Convert.ToDecimal((!string.IsNullOrEmpty(x.Attribute(FieldName).Value)) ? x.Attribute(FieldName).Value : "0"), 4) != Math.Round(Convert.ToDecimal((!string.IsNullOrEmpty(x.Attribute(CalField).Value)) ? x.Attribute(CalField).Value : "0") / (Convert.ToDecimal(sRegCap) + Convert.ToDecimal(sCap)), 4))
                                              select new { PanNo1 = x.Attribute(PrimaryField).Value, ReportedValue = x.Attribute(FieldName).Value }).ToArray();

                            if (errRecords.Count() > 0)
                            {
                                foreach (var dr1 in errRecords)
                                {
                                    iErrCount++;
                                    xmlRecordError.Root.Add(
                                       new XElement("Error",
                                       new XAttribute("ErrorNo", iErrCount.ToString()),
                                       new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                       new XAttribute("ColumnName", FieldName),
                                       new XAttribute("ReportedValue", dr1.ReportedValue),
                                       new XAttribute("ExpectedValue", ""),
                                       new XAttribute("Description", ErrorMsg + ": Field:-" + FieldName + "," + PrimaryField + ":" + dr1.PanNo1)));
                                }
                            }

                        }
                    }

                    // This is a separate if rather than an else-if, but its FormIds never match
                    // the 1009 branch, so at most one branch runs per rule.
                    if (FormId == 1039 || FormId == 2039)
                    {
                        decimal sRegCap1 = 0;

                        // OtherFieldPID is optional. When it is absent or empty, only the SumField
                        // columns form the total.
                        string OtherFieldPID = (dr.Attribute("OtherFieldPID") != null) ? dr.Attribute("OtherFieldPID").Value : "";

                        if (OtherFieldPID != "")
                        {
                            // These columns come from the OtherFieldPID group. Unlike the SumField
                            // values, they are not blank-checked, so an empty value makes
                            // Convert.ToDecimal throw.
                            string[] OtherFields = dr.Attribute("OtherFieldName").Value.Split('|');
                            foreach (string OtherField in OtherFields)
                            {
                                sRegCap1 = ((Convert.ToDecimal(ObjXDocStagging.Descendants("Row").Where(dr => dr.Attribute("PreLnkBaseId").Value == OtherFieldPID).Attributes().Where(dr => dr.Name == OtherField).FirstOrDefault().Value)) + sRegCap1);
                            }
                        }

                        // Here every listed SumField column is added in, not just the first two.
                        // Blank values count as 0. For example, A=10, B=20 and C="" give 30, plus
                        // any OtherField values.
                        foreach (string sField in SumField)
                        {
                            string sSumVal = ObjXDocStagging.Descendants("Row").Where(dr => dr.Attribute("PreLnkBaseId").Value == SumFieldPID).Attributes().Where(dr => dr.Name == sField).FirstOrDefault().Value;
                            sRegCap1 = ((Convert.ToDecimal(sSumVal.Trim() == "" ? "0" : sSumVal)) + sRegCap1);
                        }



                        // With a total of zero or below, no ratio is meaningful. Any row whose
                        // field text is not exactly "0" is reported with expected value 0.
                        if (Convert.ToDecimal(sRegCap1) <= 0)
                        {
                            var errStage = (from x in ObjXDocStagging.Descendants("Row")
                                            where x.Attribute("PreLnkBaseId").Value == FieldPID && x.Attribute(FieldName).Value != "0"
                                            select new { PanNo1 = x.Attribute(PrimaryField).Value, ReportedValue = x.Attribute(FieldName).Value }).ToArray();

                            if (errStage.Count() > 0)
                            {
                                foreach (var dr1 in errStage)
                                {
                                    iErrCount++;
                                    xmlRecordError.Root.Add(
                                       new XElement("Error",
                                       new XAttribute("ErrorNo", iErrCount.ToString()),
                                       new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                       new XAttribute("ColumnName", FieldName),
                                       new XAttribute("ReportedValue", dr1.ReportedValue),
                                       new XAttribute("ExpectedValue", 0),
                                       new XAttribute("Description", ErrorMsg + ": Field:-" + FieldName + "," + PrimaryField + ":" + dr1.PanNo1)));

                                }
                            }
                        }
                        else
                        {
                            // CalField and the total are each rounded to 2 places before dividing,
                            // and the quotient is rounded to 4. For example, CalField 7.456
                            // becomes 7.46, and 7.46 / 30 gives 0.2487. The row fails unless its
                            // field, rounded to 4 places, is 0.2487.
                            var errStaging = (from x in ObjXDocStagging.Descendants("Row")
                                              where x.Attribute("PreLnkBaseId").Value == FieldPID
                                              && (Math.Round(Convert.ToDecimal((!string.IsNullOrEmpty(x.Attribute(FieldName).Value)) ? x.Attribute(FieldName).Value : "0"), 4) != Math.Round(Math.Round(Convert.ToDecimal((!string.IsNullOrEmpty(x.Attribute(CalField).Value)) ? x.Attribute(CalField).Value : "0"), 2) / Math.Round(sRegCap1, 2), 4))
                                              select new { PanNo1 = x.Attribute(PrimaryField).Value, ReportedValue = x.Attribute(FieldName).Value, ExpectedResult = Math.Round(Math.Round(Convert.ToDecimal((!string.IsNullOrEmpty(x.Attribute(CalField).Value)) ? x.Attribute(CalField).Value : "0"), 2) / Math.Round(sRegCap1, 2), 4) }).ToArray();

                            if (errStaging.Count() > 0)
                            {
                                foreach (var dr1 in errStaging)
                                {
                                    iErrCount++;
                                    xmlRecordError.Root.Add(
                                       new XElement("Error",
                                       new XAttribute("ErrorNo", iErrCount.ToString()),
                                       new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                       new XAttribute("ColumnName", FieldName),
                                        new XAttribute("ReportedValue", dr1.ReportedValue),
                                       new XAttribute("ExpectedValue", dr1.ExpectedResult),
                                       new XAttribute("Description", ErrorMsg + ": Field:-" + FieldName + "," + PrimaryField + ":" + dr1.PanNo1)));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // SheetID and FieldName still hold the values of the rule that was running when
                // the failure happened, which points the message at that rule.
                throw (new SystemException("Sheet:-" + Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID)) + "|" + FieldName + "|" + ex.ToString(), ex));
            }
        }

        //Records an error when a field value is not equal to the sum of the first two other fields.

        public void FnAdditionAndSub(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName = "", FieldPID = "", OtherField = "", PrimaryField, ErrorMsg, CalculationType;
            string[] Field = { "" };
            string SheetID = "";

            // Only ValType "5" rules for this form are processed.
            IEnumerable<XElement> ObjXDocValRows = ObjXDocValConfig.Descendants("Row").Where(q => q.Attribute("ValType").Value == "5" && q.Attribute("FormId").Value == FormId.ToString());

            try
            {
                foreach (XElement dr in ObjXDocValRows)
                {
                    // CalculationType and OtherFieldPID must be present on the rule row, because
                    // reading them throws when they are missing, even though the check below only
                    // uses OtherField.
                    FieldName = dr.Attribute("FieldName").Value;
                    FieldPID = dr.Attribute("FieldPID").Value;
                    OtherField = dr.Attribute("OtherField").Value;
                    string OtherFieldPID = dr.Attribute("OtherFieldPID").Value;
                    CalculationType = dr.Attribute("CalculationType").Value;
                    PrimaryField = dr.Attribute("PrimaryField").Value;
                    ErrorMsg = dr.Attribute("ErrorMsg").Value;
                    SheetID = dr.Attribute("SheetID").Value;

                    // OtherField must name at least two pipe-separated columns. Only the first two
                    // are added, and both are read from the same staging row as FieldName.
                    Field = OtherField.Split('|');

                    // Empty values count as 0 on both sides. For example, with Field[0]=5 and
                    // Field[1]=3, a field of 8 passes and 9 is reported. The comparison is exact,
                    // with no rounding.
                    var Stage1 = (from x in ObjXDocStagging.Descendants("Row")
                                  where x.Attribute("PreLnkBaseId").Value == FieldPID &&
                                  (Convert.ToDecimal((!string.IsNullOrEmpty(x.Attribute(FieldName).Value)) ? x.Attribute(FieldName).Value : "0") !=
                                  Convert.ToDecimal((!string.IsNullOrEmpty(x.Attribute(Field[0]).Value)) ? x.Attribute(Field[0]).Value : "0") +
                                  Convert.ToDecimal((!string.IsNullOrEmpty(x.Attribute(Field[1]).Value)) ? x.Attribute(Field[1]).Value : "0"))

                                  select new { PanNo = x.Attribute(PrimaryField).Value, ReportedValue = x.Attribute(FieldName).Value }).ToArray();

                    if (Stage1.Count() > 0)
                    {
                        foreach (var dr1 in Stage1)
                        {
                            iErrCount++;
                            xmlRecordError.Root.Add(
                               new XElement("Error",
                               new XAttribute("ErrorNo", iErrCount.ToString()),
                               new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                               new XAttribute("ColumnName", FieldName),
                               new XAttribute("ReportedValue", dr1.ReportedValue),
                               new XAttribute("ExpectedValue", Field[0] + "+" + Field[1]),
                               new XAttribute("Description", ErrorMsg + ": Field:-" + FieldName + "," + PrimaryField + ":" + dr1.PanNo)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw (new SystemException("Sheet:-" + Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID)) + "|" + FieldName + "|" + ex.ToString(), ex));
            }
        }

        //Check that a field is greater than a particular value.

        public void FnCompareFields(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName = "", FieldPID = "", OtherField = "", CompareValue, PrimaryField, ErrorMsg;
            string SheetID = "";
            // Only ValType "6" rules for this form are processed.
            IEnumerable<XElement> ObjXDocValRows = ObjXDocValConfig.Descendants("Row").Where(q => q.Attribute("ValType").Value == "6" && q.Attribute("FormId").Value == FormId.ToString());

            string OtherFieldPID, CompareType;

            try
            {
                foreach (XElement dr in ObjXDocValRows)
                {
                    FieldName = dr.Attribute("FieldName").Value;
                    FieldPID = dr.Attribute("FieldPID").Value;
                    OtherField = dr.Attribute("OtherField").Value;
                    // OtherFieldPID and CompareType must exist on the rule row, even though the
                    // queries below filter only on FieldPID.
                    OtherFieldPID = dr.Attribute("OtherFieldPID").Value;
                    CompareType = dr.Attribute("CompareType").Value;
                    // CompareValue must parse as a decimal. It is converted again for every
                    // staging row examined.
                    CompareValue = dr.Attribute("CompareValue").Value;
                    PrimaryField = dr.Attribute("PrimaryField").Value;
                    ErrorMsg = dr.Attribute("ErrorMsg").Value;
                    SheetID = dr.Attribute("SheetID").Value;

                    // "NA", in any case and with surrounding spaces trimmed, means there is no
                    // condition column, so the field is checked on its own.
                    if (OtherField.Trim().ToUpper() != "NA")
                    {
                        // A row is reported only when OtherField exceeds CompareValue while
                        // FieldName does not. For example, with CompareValue 0, OtherField 100 and
                        // FieldName 0, the row is reported. With OtherField 0, nothing is checked.
                        // Both values come from the same row of the FieldPID group, and empty
                        // values count as 0.
                        var stage = (from x in ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == FieldPID)
                                     where Convert.ToDecimal((!string.IsNullOrEmpty(x.Attribute(OtherField).Value)) ? x.Attribute(OtherField).Value : "0") > Convert.ToDecimal(CompareValue) &&
                                     Convert.ToDecimal((!string.IsNullOrEmpty(x.Attribute(FieldName).Value)) ? x.Attribute(FieldName).Value : "0") <= Convert.ToDecimal(CompareValue)
                                     select new { PanNo = x.Attribute(PrimaryField).Value, ReportedValue = x.Attribute(FieldName).Value }).ToArray();

                        if (stage.Count() > 0)
                        {
                            foreach (var dr1 in stage)
                            {
                                iErrCount++;
                                xmlRecordError.Root.Add(
                                   new XElement("Error",
                                   new XAttribute("ErrorNo", iErrCount.ToString()),
                                   new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                   new XAttribute("ColumnName", FieldName),
                                   new XAttribute("ReportedValue", dr1.ReportedValue),
                                   new XAttribute("ExpectedValue", "Greater Then:- " + CompareValue),
                                   new XAttribute("Description", "If " + OtherField + " Greater Than: " + CompareValue + " Then " + FieldName + " Should Be Greater Than: " + CompareValue + " Field:" + FieldName + "," + PrimaryField + ":" + dr1.PanNo)));
                            }
                        }

                    }
                    else
                    {


                        // Values at or below CompareValue are reported, as the message says the
                        // value should be greater than it.
                        var stage = (from x in ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == FieldPID)
                                     where Convert.ToDecimal((!string.IsNullOrEmpty(x.Attribute(FieldName).Value)) ? x.Attribute(FieldName).Value : "0") <= Convert.ToDecimal(CompareValue)
                                     select new { PanNo = x.Attribute(PrimaryField).Value, ReportedValue = x.Attribute(FieldName).Value }).ToArray();

                        if (stage.Count() > 0)
                        {
                            foreach (var dr1 in stage)
                            {
                                iErrCount++;
                                xmlRecordError.Root.Add(
                                   new XElement("Error",
                                   new XAttribute("ErrorNo", iErrCount.ToString()),
                                   new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                   new XAttribute("ColumnName", FieldName),
                                   new XAttribute("ReportedValue", dr1.ReportedValue),
                                   new XAttribute("ExpectedValue", "Greater Then:- " + CompareValue),
                                   new XAttribute("Description", FieldName + " Should Be Greater Than: " + CompareValue + " Field:" + FieldName + "," + PrimaryField + ":" + dr1.PanNo)));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // SheetID is empty until the first rule has been read. Once a rule has been read,
                // the message names the sheet and field of the rule being processed when the
                // failure happened.
                throw (new SystemException("Sheet:-" + Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID)) + "|" + FieldName + "|" + ex.ToString(), ex));
            }

        }
    }
}
