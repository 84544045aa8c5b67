/*
 * Runs four row-level consistency checks over a staging XML document. Each check is driven by the
 * configuration rows whose ValType picks it ("15", "16", "17" or "18") and whose FormId matches
 * the caller's form. For every matching configuration row, a method reads the column name, the
 * link id FieldPID and other settings. It then tests each staging Row whose PreLnkBaseId equals
 * that id: a total against the sum of eight or six addend columns, one column not exceeding
 * another, or a value's character counts against a length pattern. Each failing row bumps the
 * shared iErrCount and appends an Error element to the error document's root, so ErrorNo keeps
 * counting across calls that reuse one counter. An exception inside a check is rethrown as a
 * SystemException naming the sheet and column being processed.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Data.Common;

namespace CommonClass
{
    public partial class ClsValidateStaging
    {
        /// <summary>
        /// For ValType "15" rules, checks that each linked row's FieldName equals the sum of eight
        /// addend columns named in AddFieldName. Empty values count as 0 on both sides. Example:
        /// total "100" with addends "10", "20", "30" and five empty ones gives an expected 60, and
        /// since 100 differs from 60, one Error with ReportedValue "100" and ExpectedValue 60 is
        /// added.
        /// </summary>
        public void FnAdditionCrilc(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            // Declared outside the try so the catch can report the FieldName and SheetId of the
            // rule that was being processed when something failed.
            string FieldName = "", FieldPID = "";
            string strAddFieldName = "", PrimaryField = "";
            string[] Field = { "" };
            string SheetId = "";

            // Deferred query that runs when the foreach below enumerates it, inside the try. A
            // configuration Row lacking ValType or FormId therefore throws there and is wrapped by
            // the catch.
            var vals = from q in ObjXDocValConfig.Descendants("Row")
                       where q.Attribute("ValType").Value == "15" && q.Attribute("FormId").Value == FormId.ToString()
                       select q;

            var items = from iDat in ObjXDocStagging.Descendants("Row")
                        select iDat;
            try
            {
                // Rules run in configuration document order, and each rule's errors are appended
                // before the next rule is read.
                foreach (var val in vals)
                {
                    FieldName = val.Attribute("FieldName").Value;
                    FieldPID = val.Attribute("FieldPID").Value;
                    strAddFieldName = val.Attribute("AddFieldName").Value;
                    PrimaryField = val.Attribute("PrimaryField").Value;
                    SheetId = val.Attribute("SheetID").Value;
                    // AddFieldName must hold at least eight '|'-separated names, because Field[0]
                    // to Field[7] are read. With fewer parts, testing a linked row throws
                    // IndexOutOfRangeException, and any extra parts are ignored.
                    Field = strAddFieldName.Split('|');
                    // Every staging Row is read for PreLnkBaseId, so each needs that attribute.
                    // Linked rows also need FieldName, all eight addends and PrimaryField, and
                    // Convert.ToDecimal parses with the current culture, throwing FormatException
                    // on non-numeric text. ToArray runs the query once. The sum is written again
                    // in the select for ExpectedValue, so changing the addends means editing both
                    // places.
                    var SummationTrex = (from x in (from q in ObjXDocStagging.Descendants("Row")
                                                    where q.Attribute("PreLnkBaseId").Value == FieldPID
                                                    select q)
                                         where Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(FieldName).Value) ? "0" : x.Attribute(FieldName).Value)
                                         != Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[0]).Value) ? "0" : x.Attribute(Field[0]).Value) +
                                         Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[1]).Value) ? "0" : x.Attribute(Field[1]).Value) +
                                         Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[2]).Value) ? "0" : x.Attribute(Field[2]).Value) +
                                         Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[3]).Value) ? "0" : x.Attribute(Field[3]).Value) +
                                         Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[4]).Value) ? "0" : x.Attribute(Field[4]).Value) +
                                         Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[5]).Value) ? "0" : x.Attribute(Field[5]).Value) +
                                         Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[6]).Value) ? "0" : x.Attribute(Field[6]).Value) +
                                         Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[7]).Value) ? "0" : x.Attribute(Field[7]).Value)
                                         select new
                                         {
                                             PanNo = x.Attribute(PrimaryField).Value.ToString(),
                                             ReportedValue = x.Attribute(FieldName).Value.ToString(),
                                             ExpectedValue = (Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[0]).Value) ? "0" : x.Attribute(Field[0]).Value) +
                                             Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[1]).Value) ? "0" : x.Attribute(Field[1]).Value) +
                                             Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[2]).Value) ? "0" : x.Attribute(Field[2]).Value) +
                                             Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[3]).Value) ? "0" : x.Attribute(Field[3]).Value) +
                                             Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[4]).Value) ? "0" : x.Attribute(Field[4]).Value) +
                                             Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[5]).Value) ? "0" : x.Attribute(Field[5]).Value) +
                                             Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[6]).Value) ? "0" : x.Attribute(Field[6]).Value) +
                                             Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[7]).Value) ? "0" : x.Attribute(Field[7]).Value))
                                         }).ToArray();
                    if (SummationTrex.Count() > 0)
                    {
                        foreach (var var in SummationTrex)
                        {
                            // The counter is bumped before use, so with iErrCount 4 on entry the
                            // first new error gets ErrorNo 5, and the caller sees the updated
                            // count through ref.
                            iErrCount = iErrCount + 1;

                            // SheetID must be a defined SheetDetail value. Otherwise Enum.GetName
                            // returns null, the XAttribute constructor throws on the null value,
                            // and the catch wraps that exception.
                            xmlRecordError.Root.Add(new XElement("Error",
                            new XAttribute("ErrorNo", iErrCount.ToString()),
                                new XAttribute("Sheet", Enum.GetName(typeof(ClsValidateStaging.SheetDetail), Convert.ToInt32(SheetId))),
                                new XAttribute("ColumnName", FieldName),
                                new XAttribute("ReportedValue", var.ReportedValue),
                                new XAttribute("ExpectedValue", var.ExpectedValue),
                            new XAttribute("Description", @"Value Of '" + FieldName + "' Should Be Equal To Addition of(" + Field[0] + " + " + Field[1] + " + " + Field[2] + " + " + Field[3] + " + " + Field[4] + " + " + Field[5] + " + " + Field[6] + " + " + Field[7] + ")")));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as InnerException and its full text is also
                // embedded after the sheet name and column, separated by '|'.
                throw new System.SystemException("Sheet:-" + Enum.GetName(typeof(ClsValidateStaging.SheetDetail), Convert.ToInt32(SheetId)) +
                    "|" + FieldName + "|" + ex.ToString(), ex);
            }
        }

        /// <summary>
        /// Same check as FnAdditionCrilc, but for ValType "16" rules and with six addends, Field[0]
        /// to Field[5]. Example: total "50" with addends "10", "15", "", "20", "5", "0" sums to 50,
        /// so no error is raised.
        /// </summary>
        public void FnAdditionCrilc2(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName = "", FieldPID = "";
            string strAddFieldName = "", PrimaryField = "";
            string[] Field = { "" };
            string SheetId = "";

            var vals = from q in ObjXDocValConfig.Descendants("Row")
                       where q.Attribute("ValType").Value == "16" && q.Attribute("FormId").Value == FormId.ToString()
                       select q;

            var items = from iDat in ObjXDocStagging.Descendants("Row")
                        select iDat;
            try
            {
                foreach (var val in vals)
                {
                    FieldName = val.Attribute("FieldName").Value;
                    FieldPID = val.Attribute("FieldPID").Value;
                    strAddFieldName = val.Attribute("AddFieldName").Value;
                    PrimaryField = val.Attribute("PrimaryField").Value;
                    SheetId = val.Attribute("SheetID").Value;
                    // AddFieldName needs at least six '|'-separated names here. Names past the
                    // sixth are ignored.
                    Field = strAddFieldName.Split('|');
                    // As in the eight-column version, the six-term sum appears twice, once in the
                    // filter and once for ExpectedValue, and both must stay in step. Empty values
                    // count as 0.
                    var SummationTrex = (from x in (from q in ObjXDocStagging.Descendants("Row")
                                                    where q.Attribute("PreLnkBaseId").Value == FieldPID
                                                    select q)
                                         where Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(FieldName).Value) ? "0" : x.Attribute(FieldName).Value)
                                         != Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[0]).Value) ? "0" : x.Attribute(Field[0]).Value) +
                                         Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[1]).Value) ? "0" : x.Attribute(Field[1]).Value) +
                                         Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[2]).Value) ? "0" : x.Attribute(Field[2]).Value) +
                                         Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[3]).Value) ? "0" : x.Attribute(Field[3]).Value) +
                                         Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[4]).Value) ? "0" : x.Attribute(Field[4]).Value) +
                                         Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[5]).Value) ? "0" : x.Attribute(Field[5]).Value)
                                         select new
                                         {
                                             PanNo = x.Attribute(PrimaryField).Value.ToString(),
                                             ReportedValue = x.Attribute(FieldName).Value.ToString(),
                                             ExpectedValue = (Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[0]).Value) ? "0" : x.Attribute(Field[0]).Value) +
                                             Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[1]).Value) ? "0" : x.Attribute(Field[1]).Value) +
                                             Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[2]).Value) ? "0" : x.Attribute(Field[2]).Value) +
                                             Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[3]).Value) ? "0" : x.Attribute(Field[3]).Value) +
                                             Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[4]).Value) ? "0" : x.Attribute(Field[4]).Value) +
                                             Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(Field[5]).Value) ? "0" : x.Attribute(Field[5]).Value))
                                         }).ToArray();
                    if (SummationTrex.Count() > 0)
                    {
                        foreach (var var in SummationTrex)
                        {
                            iErrCount = iErrCount + 1;

                            // Each failing row adds one Error, numbered from the shared counter.
                            xmlRecordError.Root.Add(new XElement("Error",
                            new XAttribute("ErrorNo", iErrCount.ToString()),
                                new XAttribute("Sheet", Enum.GetName(typeof(ClsValidateStaging.SheetDetail), Convert.ToInt32(SheetId))),
                                new XAttribute("ColumnName", FieldName),
                                new XAttribute("ReportedValue", var.ReportedValue),
                                new XAttribute("ExpectedValue", var.ExpectedValue),
                            new XAttribute("Description", @"Value Of '" + FieldName + "' Should Be Equal To Addition of( " + Field[0] + " + " + Field[1] + " + " + Field[2] + " + " + Field[3] + " + " + Field[4] + " + " + Field[5] + ")")));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Wrapped with the sheet and column of the rule that failed, as in the other
                // checks.
                throw new System.SystemException("Sheet:-" + Enum.GetName(typeof(ClsValidateStaging.SheetDetail), Convert.ToInt32(SheetId)) +
                    "|" + FieldName + "|" + ex.ToString(), ex);
            }
        }

        /// <summary>
        /// For ValType "17" rules, flags linked rows where FieldName is greater than
        /// OtherFieldName, with empty values counting as 0; equal values pass. Example: "120"
        /// against "100" gives one error, and "100" against "" also fails because 100 is compared
        /// with 0. One specific column also gets a second check further down.
        /// </summary>
        public void FnCompareTwoFieldsForCrilc(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName = "", OtherFieldName = "", FieldPID = "";
            string PrimaryField = "";
            string SheetId = "";

            var vals = from q in ObjXDocValConfig.Descendants("Row")
                       where q.Attribute("ValType").Value == "17" && q.Attribute("FormId").Value == FormId.ToString()
                       select q;

            var items = from iDat in ObjXDocStagging.Descendants("Row")
                        select iDat;
            try
            {
                ////Start Case 1 Greater than Field: -> Error                  
                foreach (var val in vals)
                {
                    FieldName = val.Attribute("FieldName").Value;
                    OtherFieldName = val.Attribute("OtherFieldName").Value;
                    FieldPID = val.Attribute("FieldPID").Value;
                    PrimaryField = val.Attribute("PrimaryField").Value;
                    SheetId = val.Attribute("SheetID").Value;
                    // Both compared columns and PrimaryField must exist on every linked row, and
                    // both values must parse as decimals in the current culture.
                    var CompareField = (from x in (from q in ObjXDocStagging.Descendants("Row")
                                                   where q.Attribute("PreLnkBaseId").Value == FieldPID
                                                   select q)
                                        where Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(FieldName).Value) ? "0" : x.Attribute(FieldName).Value) > Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(OtherFieldName).Value) ? "0" : x.Attribute(OtherFieldName).Value)
                                        select new
                                        {
                                            // PanNo carries the PrimaryField value so the
                                            // description can name the offending row, because
                                            // ReportedValue shows only FieldName.
                                            PanNo = x.Attribute(PrimaryField).Value.ToString(),
                                            ReportedValue = x.Attribute(FieldName).Value.ToString()
                                        }).ToArray();
                    if (CompareField.Count() > 0)
                    {
                        foreach (var var in CompareField)
                        {
                            iErrCount = iErrCount + 1;

                            // ExpectedValue holds descriptive text naming the other column rather
                            // than its numeric value.
                            xmlRecordError.Root.Add(new XElement("Error",
                            new XAttribute("ErrorNo", iErrCount.ToString()),
                                new XAttribute("Sheet", Enum.GetName(typeof(ClsValidateStaging.SheetDetail), Convert.ToInt32(SheetId))),
                                new XAttribute("ColumnName", FieldName),
                                new XAttribute("ReportedValue", var.ReportedValue),
                                new XAttribute("ExpectedValue", "Less Than or equal to :-" + OtherFieldName),
                            new XAttribute("Description", FieldName + " Should be less than or equal to " + OtherFieldName + " :- " + PrimaryField + ":" + var.PanNo)));

                        }

                    }

                    // Deferred query over the same linked rows. It is enumerated only when the
                    // column-name test below matches.
                    var FieldNameD = from q in ObjXDocStagging.Descendants("Row")
                                     where q.Attribute("PreLnkBaseId").Value == FieldPID
                                     select q;
                    // Exact, case-sensitive name match. Errors from this extra check follow the
                    // comparison errors of the same rule in the error document.
                    if (FieldName == "OfTEExposurethroughOverseasBranchesofIndianBanks")
                        foreach (var var in FieldNameD)
                        {
                            // float.Parse uses the current culture. An empty exposure value counts
                            // as 0, as in the decimal checks above.
                            float OfTEExposures = float.Parse(string.IsNullOrEmpty(var.Attribute(FieldName).Value) ? "0" : var.Attribute(FieldName).Value);
                            // The flag must be exactly "true", so "True" or "1" does not trigger.
                            // Every linked row must carry NPADueToForeignCountryRegulation, or
                            // reading it throws into the catch. Example: flag "true" with an empty
                            // exposure parses to 0 and raises an error, while flag "true" with
                            // "0.5" does not.
                            if (var.Attribute("NPADueToForeignCountryRegulation").Value == "true" && OfTEExposures == 0.0f)
                            {
                                string PrimaryFieldval = var.Attribute(PrimaryField).Value;
                                string FieldValue = var.Attribute(FieldName).Value;
                                iErrCount = iErrCount + 1;
                                // ReportedValue is the parsed float rather than the raw text.
                                // ExpectedValue is empty because the rule only forbids zero.
                                xmlRecordError.Root.Add(new XElement("Error",
                                   new XAttribute("ErrorNo", iErrCount.ToString()),
                                    new XAttribute("Sheet", Enum.GetName(typeof(ClsValidateStaging.SheetDetail), Convert.ToInt32(SheetId))),
                                    new XAttribute("ColumnName", FieldName),
                                    new XAttribute("ReportedValue", OfTEExposures),
                                    new XAttribute("ExpectedValue", ""),
                             new XAttribute("Description", "NPA due to foreign country regulations” is true then “Of TE, Exposure through Overseas' Branches of Indian Banks” cannot be 0.00 " + PrimaryField + ":" + PrimaryFieldval)));

                            }
                        }
                }

            }
            catch (Exception ex)
            {
                // Wrapped with the sheet and column of the rule being processed.
                throw new System.SystemException("Sheet:-" + Enum.GetName(typeof(ClsValidateStaging.SheetDetail), Convert.ToInt32(SheetId)) +
                    "|" + FieldName + "|" + ex.ToString(), ex);
            }
        }

        /// <summary>
        /// For ValType "18" rules, checks each linked row's FieldName text against CompareLength,
        /// where only the pattern's character counts matter, not its digits. A pattern with a dot
        /// caps the integer and fraction lengths and rejects negatives. A pattern without a dot
        /// demands an exact length.
        /// </summary>
        public void FnLengthForCrilc(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName = "", CompareLength = "", FieldPID = "";
            string PrimaryField = "";
            string SheetId = "";
            string[] Field = { "" };
            // Set per configuration row from the pattern. In the no-dot branch DecimalLegth keeps
            // the previous rule's value but is not read.
            int DecimalLegth = 0;
            int ValLegth = 0;
            var vals = from q in ObjXDocValConfig.Descendants("Row")
                       where q.Attribute("ValType").Value == "18" && q.Attribute("FormId").Value == FormId.ToString()
                       select q;

            var items = from iDat in ObjXDocStagging.Descendants("Row")
                        select iDat;
            try
            {
                foreach (var val in vals)
                {
                    FieldName = val.Attribute("FieldName").Value;
                    CompareLength = val.Attribute("CompareLength").Value;
                    FieldPID = val.Attribute("FieldPID").Value;
                    PrimaryField = val.Attribute("PrimaryField").Value;
                    SheetId = val.Attribute("SheetID").Value;
                    // With pattern "12345.12", Field[0] is "12345" and Field[1] is "12", giving
                    // ValLegth 5 and DecimalLegth 2.
                    Field = CompareLength.Split('.');
                    if (CompareLength.Contains('.'))
                    {
                        DecimalLegth = Field[1].Length;
                        ValLegth = Field[0].Length;
                        // && binds tighter than ||, so a row fails if it has a dot and a fraction
                        // longer than DecimalLegth, an integer part longer than ValLegth, or a
                        // negative value. A row without a dot fails if it is longer than ValLegth
                        // or negative. With pattern "12345.12", "123456" and "12.345" fail and
                        // "1234.5" passes. An empty value passes as 0. Text within the length
                        // limits that is not numeric reaches Convert.ToDecimal and throws
                        // FormatException into the catch.
                        var FieldValidation = (from x in (from q in ObjXDocStagging.Descendants("Row")
                                                          where q.Attribute("PreLnkBaseId").Value == FieldPID
                                                          select q)
                                               where x.Attribute(FieldName).Value.ToString().Contains('.') && (x.Attribute(FieldName).Value.ToString().Split('.')[1].Length > DecimalLegth || x.Attribute(FieldName).Value.ToString().Split('.')[0].Length > ValLegth || Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(FieldName).Value) ? "0" : x.Attribute(FieldName).Value) < 0) ||
                                               !x.Attribute(FieldName).Value.ToString().Contains('.') && (x.Attribute(FieldName).Value.ToString().Length > ValLegth || Convert.ToDecimal(string.IsNullOrEmpty(x.Attribute(FieldName).Value) ? "0" : x.Attribute(FieldName).Value) < 0)
                                               select new
                                               {
                                                   PanNo = x.Attribute(PrimaryField).Value.ToString(),
                                                   ReportedValue = x.Attribute(FieldName).Value.ToString()
                                               }).ToArray();
                        if (FieldValidation.Count() > 0)
                        {
                            foreach (var var in FieldValidation)
                            {
                                iErrCount = iErrCount + 1;

                                xmlRecordError.Root.Add(new XElement("Error",
                                new XAttribute("ErrorNo", iErrCount.ToString()),
                                    new XAttribute("Sheet", Enum.GetName(typeof(ClsValidateStaging.SheetDetail), Convert.ToInt32(SheetId))),
                                    new XAttribute("ColumnName", FieldName),
                                    new XAttribute("ReportedValue", var.ReportedValue),
                                    new XAttribute("ExpectedValue", ""),
                                new XAttribute("Description", FieldName + " Value should be non-negative and of size (" + CompareLength + ")," + PrimaryField + ":" + var.PanNo)));

                            }
                        }
                    }
                    else
                    {
                        // Without a dot, the whole pattern length is the required length. For
                        // example, pattern "0000000000" demands exactly ten characters.
                        ValLegth = CompareLength.Length;
                        // Any dot fails at once. Otherwise Split('.')[0] is the whole value, so
                        // the row fails unless its length equals ValLegth exactly. The value is
                        // never parsed in this branch, so letters of the right length pass, and an
                        // empty value fails whenever the pattern is non-empty.
                        var FieldValidation = (from x in (from q in ObjXDocStagging.Descendants("Row")
                                                          where q.Attribute("PreLnkBaseId").Value == FieldPID
                                                          select q)
                                               where x.Attribute(FieldName).Value.ToString().Contains('.') || x.Attribute(FieldName).Value.ToString().Split('.')[0].Length != ValLegth
                                               select new
                                               {
                                                   PanNo = x.Attribute(PrimaryField).Value.ToString(),
                                                   ReportedValue = x.Attribute(FieldName).Value.ToString()
                                               }).ToArray();


                        if (FieldValidation.Count() > 0)
                        {
                            foreach (var var in FieldValidation)
                            {
                                iErrCount = iErrCount + 1;

                                // The description text matches the dotted branch and quotes the
                                // raw pattern in parentheses.
                                xmlRecordError.Root.Add(new XElement("Error",
                                new XAttribute("ErrorNo", iErrCount.ToString()),
                                    new XAttribute("Sheet", Enum.GetName(typeof(ClsValidateStaging.SheetDetail), Convert.ToInt32(SheetId))),
                                    new XAttribute("ColumnName", FieldName),
                                    new XAttribute("ReportedValue", var.ReportedValue),
                                    new XAttribute("ExpectedValue", ""),
                                new XAttribute("Description", FieldName + " Value should be non-negative and of size (" + CompareLength + ")," + PrimaryField + ":" + var.PanNo)));

                            }

                        }
                    }


                }

            }
            catch (Exception ex)
            {
                // Same wrapping as the other checks: the sheet and column are those of the rule
                // being processed when the exception was raised.
                throw new System.SystemException("Sheet:-" + Enum.GetName(typeof(ClsValidateStaging.SheetDetail), Convert.ToInt32(SheetId)) +
                    "|" + FieldName + "|" + ex.ToString(), ex);
            }
        }
    }
}
