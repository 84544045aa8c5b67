/*
 * Runs four rule-driven checks over a staging XDocument. Each check selects config Row elements by
 * ValType and FormId, then applies each rule to every staging Row whose PreLnkBaseId equals the
 * rule's FieldPID. Failures are added as Error or Warning elements under the root of
 * xmlRecordError. Their numbers come from a caller-owned counter passed by ref, so numbering
 * continues across successive calls. The checks cover regex format, numeric ceilings and floors,
 * date ranges and date ordering, and membership in lists read from a master XML file.
 */
using System.Data;
using System.Xml.Linq;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace CommonClass
{
    public partial class ClsValidateStaging
    {
        /// <summary>
        /// Reports an Error for each non-blank staging value that fails its rule's regular
        /// expression. The rules are config rows with ValType 55 for this FormId. ErrorFile is not
        /// read here. iErrCount is incremented once per error and keeps its final value for the
        /// caller, so error numbers stay unique when several validators share one counter.
        /// </summary>
        public void FnMatchRegExpForCrilc(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            // These are declared outside the try so the catch can name the sheet and field of the
            // rule being processed when the failure happened.
            var FieldName = "";
            var RegExp = "";
            var FieldPID = "";
            var PrimaryField = "";
            var SheetID = "";

            //Regular Expression

            var filteredData = ObjXDocValConfig.Descendants("Row").Where(q => q.Attribute("ValType").Value == "55" && q.Attribute("FormId").Value == FormId.ToString());
            var filteredData1 = ObjXDocStagging.Descendants("Row");

            try
            {
                // filteredData is a deferred query, so its ValType and FormId predicate runs here
                // inside the try. A config row lacking either attribute throws and is wrapped by
                // the catch below.
                foreach (var item in filteredData)
                {
                    FieldName = item.Attribute("FieldName").Value;
                    RegExp = item.Attribute("RegExp").Value;
                    FieldPID = item.Attribute("FieldPID").Value;
                    PrimaryField = item.Attribute("PrimaryField").Value;
                    SheetID = item.Attribute("SheetID").Value;
                    // Staging rows are tied to a rule by PreLnkBaseId equal to the rule's
                    // FieldPID. Each rule rescans the whole staging document.
                    var ObjXElement = ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == FieldPID);
                    foreach (var item1 in ObjXElement)
                    {
                        // Blank and whitespace-only values are skipped, so an empty cell never
                        // fails the pattern. Every matched row must carry the FieldName attribute,
                        // or Value throws on the null attribute.
                        if ((item1.Attribute(FieldName).Value.Trim() != ""))
                        {
                            var FieldValue = item1.Attribute(FieldName).Value;
                            // The pattern comes straight from config, and an invalid pattern makes
                            // the Regex constructor throw ArgumentException, which the catch
                            // wraps. The untrimmed value is tested.
                            Regex RegEx = new Regex(RegExp);
                            // IsMatch succeeds if the pattern matches anywhere in the value.
                            // Unless the configured pattern is anchored with ^ and $, a value such
                            // as "AB1234X" passes the pattern \d{4}.
                            if (!RegEx.IsMatch(FieldValue))
                            {
                                var ReportFieldDes = item1.Attribute(PrimaryField).Value;
                                var Val1 = item1.Attribute(FieldName).Value;
                                iErrCount = iErrCount + 1;
                                // SheetID must parse as an int that names a SheetDetail member.
                                // Otherwise Enum.GetName returns null and the XAttribute
                                // constructor rejects the null value. The description pairs the
                                // field with the row's PrimaryField value so the offending record
                                // can be located.
                                xmlRecordError.Root.Add(new XElement("Error",
                                new XAttribute("ErrorNo", iErrCount.ToString()),
                                new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                new XAttribute("ColumnName", FieldName),
                                new XAttribute("ReportedValue", Val1),
                                new XAttribute("ExpectedValue", ""),
                                new XAttribute("Description", FieldName + " Invalid Format, " + PrimaryField + ":" + ReportFieldDes)));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // Wraps any failure with the context "Sheet:-<sheet name>|<FieldName>|<full
                // exception text>" and keeps the original as InnerException. The values are those
                // of the last rule assigned before the failure.
                throw new SystemException("Sheet:-" + Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID)) + "|" + FieldName + "|" + ex.ToString(), ex);
            }
        }

        /// <summary>
        /// Adds Warning elements, counted by iWrnCount, for ValType 58 rules. For CompareType
        /// "Number", it checks a percentage ceiling, fixed upper limits and one lower limit. For
        /// CompareType "Date", it flags dates inside a fixed window. Rules with any other
        /// CompareType are ignored.
        /// </summary>
        public void FnWarningsForGreaterOrLessThan(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iWrnCount, string ErrorFile, int FormId)
        {
            var FieldName = "";
            var FieldPID = "";
            var PrimaryField = "";
            var SheetID = "";

            // The predicate runs lazily inside the foreach below, so a config row missing ValType
            // or FormId throws inside the try.
            var filteredData = ObjXDocValConfig.Descendants("Row").Where(q => q.Attribute("ValType").Value == "58" && q.Attribute("FormId").Value == FormId.ToString());
            var filteredData1 = ObjXDocStagging.Descendants("Row");
            try
            {
                foreach (var item in filteredData)
                {
                    //Warnings for lessThanOrGreater
                    if (item.Attribute("CompareType").Value == "Number")
                    {
                        // These rule values stay assigned after the loop moves on, so the catch
                        // reports the most recently started rule.
                        FieldName = item.Attribute("FieldName").Value;
                        FieldPID = item.Attribute("FieldPID").Value;
                        PrimaryField = item.Attribute("PrimaryField").Value;
                        SheetID = item.Attribute("SheetID").Value;
                        var ObjXElement = ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == FieldPID);
                        foreach (var item1 in ObjXElement)
                        {
                            // This read happens before the blank check, so a matched row without
                            // the FieldName attribute throws here even when the value would be
                            // skipped.
                            var Value = item1.Attribute(FieldName).Value;
                            if ((item1.Attribute(FieldName).Value.Trim() != ""))
                            {


                                // These two fields hold fractions that are scaled by 100 and
                                // warned when the result is above 20. For example, 0.25 becomes 25
                                // and warns, while 0.2 becomes exactly 20 and does not.
                                if (FieldName == "TCEasPerofCapitalFunds")
                                {

                                    // float.Parse uses the current culture and throws
                                    // FormatException on text that is not a number, ending the
                                    // whole method through the catch. The scaled value, not the
                                    // raw text, becomes ReportedValue.
                                    float Val = float.Parse(item1.Attribute(FieldName).Value) * 100;
                                    if (Val > 20)
                                    {
                                        var ReportFieldDes = item1.Attribute(PrimaryField).Value;
                                        var Val1 = item1.Attribute(FieldName).Value;
                                        iWrnCount = iWrnCount + 1;
                                        xmlRecordError.Root.Add(new XElement("Warning",
                                        new XAttribute("No", iWrnCount.ToString()),
                                        new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                        new XAttribute("ColumnName", FieldName),
                                        new XAttribute("ReportedValue", Val),
                                        new XAttribute("ExpectedValue", ""),
                                        new XAttribute("Description", "TCE as % of Capital Funds should be less than 20. " + PrimaryField + ":" + ReportFieldDes)));
                                    }
                                }
                                else if (FieldName == "TEasPerofCapitalFunds")
                                {
                                    float Val = float.Parse(item1.Attribute(FieldName).Value) * 100;
                                    if (Val > 20)
                                    {
                                        var ReportFieldDes = item1.Attribute(PrimaryField).Value;
                                        var Val1 = item1.Attribute(FieldName).Value;
                                        iWrnCount = iWrnCount + 1;
                                        xmlRecordError.Root.Add(new XElement("Warning",
                                        new XAttribute("No", iWrnCount.ToString()),
                                        new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                        new XAttribute("ColumnName", FieldName),
                                        new XAttribute("ReportedValue", Val),
                                        new XAttribute("ExpectedValue", ""),
                                        new XAttribute("Description", "TE as % of Capital Funds should be less than 20. " + PrimaryField + ":" + ReportFieldDes)));
                                    }
                                }
                                else if (FieldName == "AmounttechnicallyprudentiallyWrittenOff" || (FieldName == "BalanceInCurrentAccount" && SheetID == "17"))
                                {
                                    // This branch covers the named write-off field on any sheet,
                                    // and the current-account field only when SheetID is "17". The
                                    // current-account field on any other sheet falls through to
                                    // the general limit in the final else.
                                    float Val = float.Parse(item1.Attribute(FieldName).Value);
                                    float TotalCurrentLimit = 1000000;
                                    // When the IsCRILCValueActual setting converts to true, the
                                    // ceiling rises from 1,000,000 to 100,000,000,000. For
                                    // example, 1,500,000 warns under the default ceiling but not
                                    // under the raised one.
                                    if (Convert.ToBoolean(Config.Get("IsCRILCValueActual")))
                                    {
                                        TotalCurrentLimit = 100000000000;
                                    }
                                    // The comparison is strict, so a value equal to the ceiling
                                    // does not warn. ReportedValue and the limit are formatted
                                    // with "#,##0", which rounds to whole numbers and uses the
                                    // current culture's group separator.
                                    if (Val > TotalCurrentLimit)
                                    {
                                        var ReportFieldDes = item1.Attribute(PrimaryField).Value;
                                        var Val1 = item1.Attribute(FieldName).Value;
                                        iWrnCount = iWrnCount + 1;
                                        xmlRecordError.Root.Add(new XElement("Warning",
                                        new XAttribute("No", iWrnCount.ToString()),
                                        new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                        new XAttribute("ColumnName", FieldName),
                                        new XAttribute("ReportedValue", Val.ToString("#,##0")),
                                        new XAttribute("ExpectedValue", ""),
                                        new XAttribute("Description", "Field Value should not be greater than " + TotalCurrentLimit.ToString("#,##0") + " lakhs. " + PrimaryField + ":" + ReportFieldDes)));
                                    }
                                    // Only the current-account field also gets a floor check, and
                                    // it runs after the ceiling check. A single row can therefore
                                    // produce at most one of the two warnings, since a value
                                    // cannot exceed the ceiling and fall below the floor at once.
                                    if (FieldName == "BalanceInCurrentAccount")
                                    {
                                        Val = float.Parse(item1.Attribute(FieldName).Value);
                                        // The floor is -500, or -50,000,000 when
                                        // IsCRILCValueActual converts to true. Under the default,
                                        // -600 warns and -500 does not, because the test is
                                        // strict.
                                        float TotalCurrentsLimit = -500;
                                        if (Convert.ToBoolean(Config.Get("IsCRILCValueActual")))
                                        {
                                            TotalCurrentsLimit = -50000000;
                                        }
                                        if (Val < TotalCurrentsLimit)
                                        {
                                            var ReportFieldDes = item1.Attribute(PrimaryField).Value;
                                            var Val1 = item1.Attribute(FieldName).Value;
                                            iWrnCount = iWrnCount + 1;
                                            xmlRecordError.Root.Add(new XElement("Warning",
                                            new XAttribute("No", iWrnCount.ToString()),
                                            new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                            new XAttribute("ColumnName", FieldName),
                                            new XAttribute("ReportedValue", Val),
                                            new XAttribute("ExpectedValue", ""),
                                            new XAttribute("Description", "Current Account Balance less than -5 crore is considerably large. " + PrimaryField + ":" + ReportFieldDes)));
                                        }
                                    }
                                }
                                else
                                {

                                    // Every other numeric field gets a single ceiling: 100,000,000
                                    // by default, or 10,000,000,000,000 when IsCRILCValueActual
                                    // converts to true. For example, 250,000,000 warns under the
                                    // default and is reported as "250,000,000".
                                    float Val = float.Parse(item1.Attribute(FieldName).Value);

                                    float TotalLimit = 100000000;
                                    if (Convert.ToBoolean(Config.Get("IsCRILCValueActual")))
                                    {
                                        TotalLimit = 10000000000000;
                                    }
                                    if (Val > TotalLimit)
                                    {
                                        var ReportFieldDes = item1.Attribute(PrimaryField).Value;
                                        var Val1 = item1.Attribute(FieldName).Value;

                                        iWrnCount = iWrnCount + 1;
                                        xmlRecordError.Root.Add(new XElement("Warning",
                                        new XAttribute("No", iWrnCount.ToString()),
                                        new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                        new XAttribute("ColumnName", FieldName),
                                        new XAttribute("ReportedValue", Val.ToString("#,##0")),
                                        new XAttribute("ExpectedValue", ""),
                                        new XAttribute("Description", "Field Value should not be greater than " + TotalLimit.ToString("#,##0") + " lakhs. " + PrimaryField + ":" + ReportFieldDes)));
                                    }
                                }


                            }
                        }
                    }
                    //Warnings for dates between '01-01-1900' and '01-01-2000'
                    if (item.Attribute("CompareType").Value == "Date")
                    {
                        FieldName = item.Attribute("FieldName").Value;
                        FieldPID = item.Attribute("FieldPID").Value;
                        PrimaryField = item.Attribute("PrimaryField").Value;
                        SheetID = item.Attribute("SheetID").Value;
                        var ObjXElement = ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == FieldPID);
                        foreach (var item1 in ObjXElement)
                        {
                            if ((item1.Attribute(FieldName).Value.Trim() != ""))
                            {
                                var FieldValue = item1.Attribute(FieldName).Value;
                                // Convert.ToDateTime parses with the current culture, so the
                                // expected day and month order depends on the machine. Unparseable
                                // text throws and is wrapped by the catch.
                                var DateVal = Convert.ToDateTime(item1.Attribute(FieldName).Value);
                                var CompValue = new DateTime(1900, 01, 01);
                                var CompValue1 = new DateTime(2000, 01, 01);

                                // Both bounds are exclusive: a date in 1950 warns, while exactly
                                // 1900-01-01 or exactly 2000-01-01 does not. Dates before 1900 are
                                // not flagged by this method.
                                if (DateVal > CompValue && DateVal < CompValue1)
                                {
                                    var ReportFieldDes = item1.Attribute(PrimaryField).Value;
                                    var Val1 = item1.Attribute(FieldName).Value;

                                    // Date warnings report the untouched attribute text rather
                                    // than the parsed DateTime.
                                    iWrnCount = iWrnCount + 1;
                                    xmlRecordError.Root.Add(new XElement("Warning",
                                    new XAttribute("No", iWrnCount.ToString()),
                                    new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                    new XAttribute("ColumnName", FieldName),
                                    new XAttribute("ReportedValue", FieldValue),
                                    new XAttribute("ExpectedValue", ""),
                                    new XAttribute("Description", "Date should not be less than 01-01-2000. " + PrimaryField + ":" + ReportFieldDes)));

                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {

                throw new SystemException("Sheet:-" + Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID)) + "|" + FieldName + "|" + ex.ToString(), ex);
            }
        }


        /// <summary>
        /// Adds Error elements for ValType 60 rules whose CompareType is "Date". Any non-blank date
        /// earlier than 1900-01-01 is an error. For the two NCLT field names, it also checks the
        /// filing-versus-admission order and checks each date against the reporting date held in
        /// the staging document. One row can raise several errors for the same field.
        /// </summary>
        public void FnDateLessThan(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            var FieldName = "";
            var FieldPID = "";
            var PrimaryField = "";
            var SheetID = "";

            // As in the other checks, this filter is deferred and evaluated inside the try when
            // the foreach starts.
            var filteredData = ObjXDocValConfig.Descendants("Row").Where(q => q.Attribute("ValType").Value == "60" && q.Attribute("FormId").Value == FormId.ToString());
            var filteredData1 = ObjXDocStagging.Descendants("Row");

            try
            {
                foreach (var item in filteredData)
                {
                    // Rules with any other CompareType are skipped entirely, even though they
                    // match ValType 60.
                    if (item.Attribute("CompareType").Value == "Date")
                    {
                        FieldName = item.Attribute("FieldName").Value;
                        FieldPID = item.Attribute("FieldPID").Value;
                        PrimaryField = item.Attribute("PrimaryField").Value;
                        SheetID = item.Attribute("SheetID").Value;

                        var ObjXElement = ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == FieldPID);
                        foreach (var item1 in ObjXElement)
                        {
                            // Blank values skip every check below, since each block repeats this
                            // non-blank test before parsing.
                            if ((item1.Attribute(FieldName).Value.Trim() != ""))
                            {
                                var FieldValue = item1.Attribute(FieldName).Value;
                                var DateVal = Convert.ToDateTime(item1.Attribute(FieldName).Value);
                                var CompValue = new DateTime(1900, 01, 01);
                                // The comparison is strict, so exactly 1900-01-01 is accepted
                                // while 1899-12-31 is an error.
                                if (DateVal < CompValue)
                                {
                                    var ReportFieldDes = item1.Attribute(PrimaryField).Value;
                                    var Val1 = item1.Attribute(FieldName).Value;

                                    iErrCount = iErrCount + 1;
                                    xmlRecordError.Root.Add(new XElement("Error",
                                    new XAttribute("ErrorNo", iErrCount.ToString()),
                                    new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                    new XAttribute("ColumnName", FieldName),
                                    new XAttribute("ReportedValue", Val1),
                                    new XAttribute("ExpectedValue", ""),
                                    new XAttribute("Description", "Date should not be less than 01-01-1900. " + PrimaryField + ":" + ReportFieldDes)));

                                }
                            }

                            // This applies only when the rule's field is DateOfFilingWithNCLT. The
                            // same row must carry a DateOfAddmissionInNCLT attribute, because its
                            // Value is read unconditionally inside this block.
                            if ((item1.Attribute(FieldName).Value.Trim() != "") && (FieldName == "DateOfFilingWithNCLT"))
                            {
                                var FieldValue = item1.Attribute(FieldName).Value;
                                var DateVal = Convert.ToDateTime(item1.Attribute(FieldName).Value);

                                // A blank admission date leaves nothing to compare against, so
                                // only the filing-versus-reporting-date check below applies to the
                                // row.
                                if (item1.Attribute("DateOfAddmissionInNCLT").Value.Trim() != "")
                                {
                                    var DateVal2 = Convert.ToDateTime(item1.Attribute("DateOfAddmissionInNCLT").Value);
                                    // A filing date later than the admission date is an error.
                                    // Equal dates pass. For example, filing 10-05 with admission
                                    // 01-05 of the same year fails.
                                    if (DateVal > DateVal2)
                                    {
                                        var ReportFieldDes = item1.Attribute(PrimaryField).Value;
                                        var Val1 = item1.Attribute(FieldName).Value;

                                        iErrCount = iErrCount + 1;
                                        xmlRecordError.Root.Add(new XElement("Error",
                                        new XAttribute("ErrorNo", iErrCount.ToString()),
                                        new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                        new XAttribute("ColumnName", FieldName),
                                        new XAttribute("ReportedValue", Val1),
                                        new XAttribute("ExpectedValue", ""),
                                        new XAttribute("Description", "\u00A0'Date of filing with NCLT' should not be Greater than 'Date of admission in NCLT' ," + PrimaryField + ":" + ReportFieldDes)));
                                    }
                                }
                            }

                            // This block runs independently of the one above, so a filing date can
                            // be reported for both ordering problems.
                            if ((item1.Attribute(FieldName).Value.Trim() != "") && (FieldName == "DateOfFilingWithNCLT"))
                            {
                                var FieldValue = item1.Attribute(FieldName).Value;
                                var DateVal = Convert.ToDateTime(item1.Attribute(FieldName).Value);

                                // The reporting date is taken from the first staging row with
                                // PreLnkBaseId "1" and Code "ReportingDate", read from its Value
                                // attribute. If no such row exists, FirstOrDefault gives null, and
                                // Convert.ToDateTime of a null string returns DateTime.MinValue.
                                var DateValue = Convert.ToDateTime(ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == "1" && q.Attribute("Code").Value == "ReportingDate").Select(q => q.Attribute("Value").Value).FirstOrDefault());
                                // Any filing date later than the reporting date is an error. A
                                // filing date equal to the reporting date passes.
                                if (DateVal > DateValue)
                                {
                                    var ReportFieldDes = item1.Attribute(PrimaryField).Value;
                                    var Val1 = item1.Attribute(FieldName).Value;

                                    iErrCount = iErrCount + 1;
                                    xmlRecordError.Root.Add(new XElement("Error",
                                    new XAttribute("ErrorNo", iErrCount.ToString()),
                                    new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                    new XAttribute("ColumnName", FieldName),
                                    new XAttribute("ReportedValue", Val1),
                                    new XAttribute("ExpectedValue", ""),
                                    new XAttribute("Description", "'" + FieldName + "' should not greater than 'Report for the period ended' ," + PrimaryField + ":" + ReportFieldDes)));

                                }
                            }

                            // This runs when the rule itself targets DateOfAddmissionInNCLT. It
                            // applies the same comparison against the reporting date, with the
                            // same lookup as above.
                            if ((item1.Attribute(FieldName).Value.Trim() != "") && (FieldName == "DateOfAddmissionInNCLT"))
                            {
                                var FieldValue = item1.Attribute(FieldName).Value;
                                // The admission attribute is read by its literal name, which here
                                // is the same attribute as FieldName.
                                var DateVal = Convert.ToDateTime(item1.Attribute("DateOfAddmissionInNCLT").Value);

                                var DateValue = Convert.ToDateTime(ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == "1" && q.Attribute("Code").Value == "ReportingDate").Select(q => q.Attribute("Value").Value).FirstOrDefault());
                                if (DateVal > DateValue)
                                {
                                    var ReportFieldDes = item1.Attribute(PrimaryField).Value;
                                    var Val1 = item1.Attribute(FieldName).Value;

                                    iErrCount = iErrCount + 1;
                                    xmlRecordError.Root.Add(new XElement("Error",
                                    new XAttribute("ErrorNo", iErrCount.ToString()),
                                    new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                    new XAttribute("ColumnName", FieldName),
                                    new XAttribute("ReportedValue", Val1),
                                    new XAttribute("ExpectedValue", ""),
                                    new XAttribute("Description", "'" + FieldName + "' should not greater than 'Report for the period ended' ," + PrimaryField + ":" + ReportFieldDes)));

                                }

                            }


                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // The failure is wrapped with sheet and field context in the same format as the
                // other date and pattern checks.
                throw new SystemException("Sheet:-" + Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID)) + "|" + FieldName + "|" + ex.ToString(), ex);
            }
        }


        /// <summary>
        /// Reports an Error for each non-blank staging value that is absent from a list in
        /// MasterFile.xml. The rules are config rows with ValType 10. Each rule's Descd names the
        /// master element whose Row children supply the allowed values, and MasterField names the
        /// attribute holding each value. The master file is loaded once per call and shared by all
        /// rules.
        /// </summary>
        public void FnValidateMaster(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            var FieldName = "";
            var FieldPID = "";
            var Descd = "";
            var MasterField = "";
            var PrimaryField = "";
            var SheetID = "";
            // The two settings are joined by plain concatenation with no separator between them,
            // and a directory separator is added only before the file name.
            var RepositoryPath = Config.Get("RepositoryPath");
            var XmlDataBasePath = Config.Get("XmlDataBasePath");
            // This load is outside the try, so a missing or malformed master file propagates its
            // own exception without the sheet and field context.
            var XDocInstitutionMaster = XDocument.Load(RepositoryPath + XmlDataBasePath + Path.DirectorySeparatorChar + "MasterFile.xml");

            var filteredData = ObjXDocValConfig.Descendants("Row").Where(q => q.Attribute("ValType").Value == "10" && q.Attribute("FormId").Value == FormId.ToString());
            var filteredData1 = ObjXDocStagging.Descendants("Row");

            try
            {
                foreach (var item in filteredData)
                {
                    FieldName = item.Attribute("FieldName").Value;
                    FieldPID = item.Attribute("FieldPID").Value;
                    Descd = item.Attribute("Descd").Value;
                    MasterField = item.Attribute("MasterField").Value;
                    PrimaryField = item.Attribute("PrimaryField").Value;
                    SheetID = item.Attribute("SheetID").Value;

                    List<string> lstMasterFile;
                    // This collects the MasterField values of every Row under every element named
                    // Descd anywhere in the master document. Each of those rows must carry
                    // MasterField, or the query throws.
                    lstMasterFile = XDocInstitutionMaster.Descendants(Descd).Descendants("Row").Select(q => q.Attribute(MasterField).Value).ToList<string>();
                    var ObjXElement = ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == FieldPID);
                    // Deferred query: List.Contains compares ordinally, case-sensitively and
                    // without trimming. "abc" does not match a master entry "ABC", and " " is
                    // checked because only the exact empty string is excluded.
                    var MasterXData = from x in ObjXElement
                                      where !lstMasterFile.Contains(x.Attribute(FieldName).Value) && x.Attribute(FieldName).Value != ""
                                      select new
                                      {
                                          // PanNo holds whatever the rule's PrimaryField attribute
                                          // contains. That value appears after the colon in the
                                          // error description.
                                          PanNo = x.Attribute(PrimaryField).Value,
                                          ReportedValue = x.Attribute(FieldName).Value
                                      };

                    // Count() runs the query once, and ToArray() runs it again for the loop. Both
                    // see the same result because neither document is modified in between.
                    if (MasterXData.Count() > 0)
                    {
                        foreach (var items in MasterXData.ToArray())
                        {
                            iErrCount = iErrCount + 1;
                            xmlRecordError.Root.Add(new XElement("Error",
                            new XAttribute("ErrorNo", iErrCount.ToString()),
                            new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                            new XAttribute("ColumnName", FieldName),
                            new XAttribute("ReportedValue", items.ReportedValue),
                            new XAttribute("ExpectedValue", ""),
                            new XAttribute("Description", FieldName + " Doesnt Match with Master.," + PrimaryField + ":" + items.PanNo)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other three checks, the exception is rethrown as is, without the
                // sheet and field prefix.
                throw ex;

            }
        }
    }
}
