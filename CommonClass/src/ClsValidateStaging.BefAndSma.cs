/*
 * Checks staged spreadsheet rows, held as Row elements of one XDocument, against rule rows from a
 * configuration XDocument, and records each violation as an Error element. Each public method
 * picks the configuration rows whose ValType matches its own code and whose FormId equals the
 * given form. For every such rule it queries the staging rows whose PreLnkBaseId equals the rule's
 * FieldPID. Hits are appended to the root of xmlRecordError, and iErrCount, passed by reference,
 * is incremented before each one. Calling several methods in sequence with the same counter
 * therefore gives one continuous ErrorNo run, and the caller must supply an error document that
 * already has a root element.
 */
using CommonClass;
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;

namespace CommonClass{
    public partial class ClsValidateStaging
    {
        /// <summary>
        /// Applies ValType 19 rules in three passes over non-blank values: first those with a dash
        /// but no readable yyyy-mm-dd shape, then those with no dash at all, then well-shaped dates
        /// later than now. The passes split on dash presence, shape and parsability, so a value can
        /// fail at most one of them and each bad cell yields a single Error.
        /// </summary>
        public void FnDateFormatForBEF(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName = "";
            string FieldPID = "";
            string PrimaryField = "";
            string SheetID = "";
            // The query is deferred, so it runs only when the foreach inside the try enumerates
            // it. A config Row missing ValType or FormId therefore throws there and is wrapped by
            // the catch. FormId is compared as text, so a config value of "07" would not match
            // form 7.
            var Vals = (from q in ObjXDocValConfig.Descendants("Row") where q.Attribute("ValType").Value == "19" && q.Attribute("FormId").Value == FormId.ToString() select q);
            var Stagg = (from q in ObjXDocStagging.Descendants("Row") select q);

            try
            { 
            foreach (var ValRow in Vals)
            {

                // These locals are declared outside the loop so the catch can name the rule being
                // processed when a query or error write fails. Every staging Row matched by
                // FieldPID must carry the FieldName and PrimaryField attributes, or reading Value
                // throws.
                FieldName = ValRow.Attribute("FieldName").Value;
                FieldPID = ValRow.Attribute("FieldPID").Value;
                PrimaryField = ValRow.Attribute("PrimaryField").Value;
                SheetID = ValRow.Attribute("SheetID").Value;

                // This finds values that contain a dash but whose parts have the wrong width. For
                // example, "24-01-05" fails because the year has 2 characters instead of 4. A
                // value with fewer than two dashes, such as "2024-01", is reported as well, as is
                // a value that does not parse as a date, such as "2024-13-40".
                var Records = ((from x in ObjXDocStagging.Descendants("Row")
                                where x.Attribute("PreLnkBaseId").Value == FieldPID
                                where ((x.Attribute(FieldName).Value.ToString().Trim() != "") && (x.Attribute(FieldName).Value.Contains('-')) 
                                && ((x.Attribute(FieldName).Value.ToString().Split('-').Length < 3) || !IsParsableStagingDate(x.Attribute(FieldName).Value) || (x.Attribute(FieldName).Value.ToString().Split('-')[0].Length > 4) || (x.Attribute(FieldName).Value.ToString().Split('-')[0].Length < 4)
                                || (x.Attribute(FieldName).Value.ToString().Split('-')[1].Length > 2) || (x.Attribute(FieldName).Value.ToString().Split('-')[1].Length < 2)
                                || (x.Attribute(FieldName).Value.ToString().Split('-')[2].Length > 2) || (x.Attribute(FieldName).Value.ToString().Split('-')[2].Length < 2) 
                                ))
                                select new { ReportedValue = x.Attribute(PrimaryField).Value, PanNo = x.Attribute(FieldName).Value }).ToArray());

                if (Records.Count() > 0)
                {
                    foreach (var rows in Records)
                    {
                        iErrCount += 1;
                        // ErrorNo uses the counter after its increment: with iErrCount at 5 on
                        // entry, two bad rows become ErrorNo 6 and 7, and iErrCount leaves as 7.
                        // The Sheet label is the SheetDetail member named by SheetID. An ID with
                        // no member gives a null name, which XAttribute rejects, ending the method
                        // in the catch. ReportedValue holds the row's PrimaryField value, while
                        // the checked date is carried in the description.
                        xmlRecordError.Root.Add(new XElement("Error", new XAttribute("ErrorNo", iErrCount.ToString()), new XAttribute("Sheet", Enum.GetName(typeof(CommonClass.ClsValidateStaging.SheetDetail),
                                                  Convert.ToInt32(SheetID))), new XAttribute("ColumnName", FieldName), new XAttribute("ReportedValue", rows.ReportedValue), new XAttribute("ExpectedValue", ""),
                                                  new XAttribute("Description", FieldName + " Should be in the format (yyyy-mm-dd)" + "," + (PrimaryField + ":" + rows.PanNo))));
                    }
                }



                // Catches dates written without dashes, such as "20240105" or "05/01/2024". Trim
                // is applied only to the blank test, so a value made only of spaces is skipped in
                // all three passes.
                Records = ((from x in ObjXDocStagging.Descendants("Row")
                            where x.Attribute("PreLnkBaseId").Value == FieldPID
                            where x.Attribute(FieldName).Value.ToString().Trim() != "" && !x.Attribute(FieldName).Value.Contains('-')
                            select new { ReportedValue = x.Attribute(PrimaryField).Value, PanNo = x.Attribute(FieldName).Value }).ToArray());

                if (Records.Count() > 0)
                {
                    foreach (var rows in Records)
                    {
                        iErrCount += 1;
                        xmlRecordError.Root.Add(new XElement("Error", new XAttribute("ErrorNo", iErrCount.ToString()), new XAttribute("Sheet", Enum.GetName(typeof(CommonClass.ClsValidateStaging.SheetDetail),
                                                  Convert.ToInt32(SheetID))), new XAttribute("ColumnName", FieldName), new XAttribute("ReportedValue", rows.ReportedValue), new XAttribute("ExpectedValue", ""),
                                                  new XAttribute("Description", FieldName + " Should be in the format (yyyy-mm-dd)" + "," + (PrimaryField + ":" + rows.PanNo))));
                    }
                }

                // Because && short-circuits, only values already shaped 4-2-2 reach
                // Convert.ToDateTime, and only if they parse in the current culture; impossible
                // dates such as "2024-13-40" are reported by the first check. DateTime.Now includes the time of day, so
                // today's date (midnight) is not flagged and "2099-01-01" is.
                Records = ((from x in ObjXDocStagging.Descendants("Row")
                            where x.Attribute("PreLnkBaseId").Value == FieldPID
                            where x.Attribute(FieldName).Value.ToString().Trim() != "" && x.Attribute(FieldName).Value.Contains('-') && x.Attribute(FieldName).Value.ToString().Split('-').Length >= 3 && x.Attribute(FieldName).Value.ToString().Split('-')[0].Length == 4 && x.Attribute(FieldName).Value.ToString().Split('-')[1].Length == 2 && x.Attribute(FieldName).Value.ToString().Split('-')[2].Length == 2 && x.Attribute(FieldName).Value.ToString().Split('-')[2].Length == 2 && IsParsableStagingDate(x.Attribute(FieldName).Value) && Convert.ToDateTime(x.Attribute(FieldName).Value) > DateTime.Now
                            select new { ReportedValue = x.Attribute(PrimaryField).Value, PanNo = x.Attribute(FieldName).Value }).ToArray());

                if (Records.Count() > 0)
                {
                    foreach (var rows in Records)
                    {
                        iErrCount += 1;
                        xmlRecordError.Root.Add(new XElement("Error", new XAttribute("ErrorNo", iErrCount.ToString()), new XAttribute("Sheet", Enum.GetName(typeof(CommonClass.ClsValidateStaging.SheetDetail),
                                                  Convert.ToInt32(SheetID))), new XAttribute("ColumnName", FieldName), new XAttribute("ReportedValue", rows.ReportedValue), new XAttribute("ExpectedValue", ""),
                                                  new XAttribute("Description", FieldName + " Should not be greater then todays date" + "," + (PrimaryField + ":" + rows.PanNo))));
                    }
                }
            }
            }
            catch (Exception Ex)
            {
                // The SystemException message is "Sheet:-<name>|<field>|<full exception text>",
                // built from the rule last assigned in the loop. It keeps the original as
                // InnerException, so callers can tell which rule and sheet failed.
                throw new SystemException("Sheet:-" + Enum.GetName(typeof(CommonClass.ClsValidateStaging.SheetDetail),
                                                      Convert.ToInt32(SheetID)) + "|" + FieldName + "|" + Ex.ToString(), Ex);
            }
        }
        /// <summary>
        /// Used by the first and third passes of FnDateFormatForBEF. TryParse uses the current
        /// culture, does not throw, and returns false for null or text it cannot read as a date, so
        /// Convert.ToDateTime only sees values that already parsed.
        /// </summary>
        private static bool IsParsableStagingDate(string value)
        {
            DateTime parsed;
            return DateTime.TryParse(value, out parsed);
        }
        /// <summary>
        /// Applies ValType 18 rules: every staging row under the rule's FieldPID whose field length
        /// differs from the required length is reported. Blank values are included, since nothing
        /// exempts an empty cell.
        /// </summary>
        public void FnLengthBEF(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName = "";
            string FieldPID = "";
            string PrimaryField = "";
            string SheetID = "";
            string CompareLength = "";
            var Vals = (from q in ObjXDocValConfig.Descendants("Row") where q.Attribute("ValType").Value == "18" && q.Attribute("FormId").Value == FormId.ToString() select q);
            var Stagg = (from q in ObjXDocStagging.Descendants("Row") select q);

            try
            {
                foreach (var ValRow in Vals)
                {

                    FieldName = ValRow.Attribute("FieldName").Value;
                    FieldPID = ValRow.Attribute("FieldPID").Value;
                    PrimaryField = ValRow.Attribute("PrimaryField").Value;
                    SheetID = ValRow.Attribute("SheetID").Value;
                    CompareLength = ValRow.Attribute("CompareLength").Value;

                    // The required length is the character count of the CompareLength text, not
                    // the number it spells: "12345" demands 5 characters, and "10" demands 2.
                    // Values are measured untrimmed, so with 5 required, "AB123" passes, while ""
                    // and "AB123 " are reported.
                    var Records = ((from x in ObjXDocStagging.Descendants("Row")
                                    where x.Attribute("PreLnkBaseId").Value == FieldPID
                                    where x.Attribute(FieldName).Value.ToString().Length != Convert.ToInt32(CompareLength.Length)
                                    select new { ReportedValue = x.Attribute(PrimaryField).Value, PanNo = x.Attribute(FieldName).Value }).ToArray());

                    if (Records.Count() > 0)
                    {
                        foreach (var rows in Records)
                        {
                            iErrCount += 1;
                            // The message quotes CompareLength exactly as configured, which is the
                            // same text whose length set the check.
                            xmlRecordError.Root.Add(new XElement("Error", new XAttribute("ErrorNo", iErrCount.ToString()), new XAttribute("Sheet", Enum.GetName(typeof(CommonClass.ClsValidateStaging.SheetDetail),
                                                      Convert.ToInt32(SheetID))), new XAttribute("ColumnName", FieldName), new XAttribute("ReportedValue", rows.ReportedValue), new XAttribute("ExpectedValue", ""),
                                                      new XAttribute("Description", FieldName + " Value should be of size (" + CompareLength + ")" + "," + (PrimaryField + ":" + rows.PanNo))));
                        }

                    }

                }
            }
            catch (Exception Ex)
            {
                throw new SystemException("Sheet:-" + Enum.GetName(typeof(CommonClass.ClsValidateStaging.SheetDetail),
                                                      Convert.ToInt32(SheetID)) + "|" + FieldName + "|" + Ex.ToString(), Ex);
            }
        }
        /// <summary>
        /// Applies ValType 50 rules. As in FnLengthBEF, the value must be exactly as long as the
        /// CompareLength text, but an empty value is allowed.
        /// </summary>
        public void FnLengthForCrilcDirectors(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName = "";
            string CompareLength = "";
            string FieldPID = "";
            string PrimaryField = "";
            string SheetID = "";
            string[] FieldValue = { "" };
            int ValLegth = 0;
            var Vals = (from q in ObjXDocValConfig.Descendants("Row") where q.Attribute("ValType").Value == "50" && q.Attribute("FormId").Value == FormId.ToString() select q);
            var Stagg = (from q in ObjXDocStagging.Descendants("Row") select q);

            try
            {
                foreach (var ValRow in Vals)
                {
                    FieldName = ValRow.Attribute("FieldName").Value;
                    CompareLength = ValRow.Attribute("CompareLength").Value;
                    FieldPID = ValRow.Attribute("FieldPID").Value;
                    PrimaryField = ValRow.Attribute("PrimaryField").Value;
                    SheetID = ValRow.Attribute("SheetID").Value;
                    // Set per rule before the query that reads it: CompareLength "00000000" gives
                    // 8.
                    ValLegth = CompareLength.Length;


                    // Only the exact empty string is exempt. A value of spaces is measured as it
                    // stands, so with ValLegth 8, "   " is reported, "12345678" passes and
                    // "1234567" is reported.
                    var Records = ((from x in ObjXDocStagging.Descendants("Row")
                                    where x.Attribute("PreLnkBaseId").Value == FieldPID
                                    where ((x.Attribute(FieldName).Value.ToString().Length != ValLegth) && x.Attribute(FieldName).Value.ToString() != "")
                                    select new { ReportedValue = x.Attribute(PrimaryField).Value, PanNo = x.Attribute(FieldName).Value }).ToArray());

                    if (Records.Count() > 0)
                    {
                        foreach (var rows in Records)
                        {
                            iErrCount += 1;
                            xmlRecordError.Root.Add(new XElement("Error", new XAttribute("ErrorNo", iErrCount.ToString()), new XAttribute("Sheet", Enum.GetName(typeof(CommonClass.ClsValidateStaging.SheetDetail),
                                                      Convert.ToInt32(SheetID))), new XAttribute("ColumnName", FieldName), new XAttribute("ReportedValue", rows.ReportedValue), new XAttribute("ExpectedValue", ""),
                                                      new XAttribute("Description", FieldName + " Value should be non-negative and of size (" + CompareLength + ")" + "," + (PrimaryField + ":" + rows.PanNo))));
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                throw new SystemException("Sheet:-" + Enum.GetName(typeof(CommonClass.ClsValidateStaging.SheetDetail),
                                                      Convert.ToInt32(SheetID)) + "|" + FieldName + "|" + Ex.ToString(), Ex);
            }
        }
        /// <summary>
        /// Applies ValType 112 rules, which tie one field to another. When a row's CompareField
        /// value is one of the rule's trigger values, FieldName must be empty if Mandatory is "0",
        /// and filled otherwise. Rows whose SMA column reads "NA" after trimming are left out of
        /// both checks.
        /// </summary>
        public void FnEnableDisableForDateSMA(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName = "";
            string FieldPID = "";
            string CompareField = "";
            string CompareFldVal = "";
            string PrimaryField = "";
            string SheetID = "";
            string Mandatory = "";
            string[] FieldValue = { "" };

            var Vals = (from q in ObjXDocValConfig.Descendants("Row") where q.Attribute("ValType").Value == "112" && q.Attribute("FormId").Value == FormId.ToString() select q);
            var Stagg = (from q in ObjXDocStagging.Descendants("Row") select q);

            try
            {
                foreach (var ValRow in Vals)
                {
                    FieldName = ValRow.Attribute("FieldName").Value;
                    FieldPID = ValRow.Attribute("FieldPID").Value;
                    CompareField = ValRow.Attribute("CompareField").Value;
                    CompareFldVal = ValRow.Attribute("CompareValue").Value;
                    Mandatory = ValRow.Attribute("Mandatory").Value;
                    PrimaryField = ValRow.Attribute("PrimaryField").Value;
                    SheetID = ValRow.Attribute("SheetID").Value;
                    // CompareValue lists the trigger values separated by '|', so "Yes|Y" becomes
                    // {"Yes", "Y"}. Matching below is exact and case-sensitive on the untrimmed
                    // CompareField value, so "yes" or "Y " would not trigger the rule.
                    FieldValue = CompareFldVal.Split('|');
                    // Mandatory is compared only with "0"; any other string, including "" or "1",
                    // takes the mandatory branch.
                    if (Mandatory == "0")
                    {
                        // Reports a filled FieldName where the rule says it should be blocked.
                        // With triggers {"Yes","Y"}, a row with CompareField "Y", FieldName
                        // "2024-01-05" and SMA column "SMA-1" gives one error. The same row with
                        // SMA column " NA " is skipped, because the value is trimmed first. The
                        // SMA column is read under the mixed-case name when present, else the
                        // upper-case one; a row with neither throws.
                        var Records = ((from x in ObjXDocStagging.Descendants("Row")
                                        where x.Attribute("PreLnkBaseId").Value == FieldPID
                                        where (FieldValue.Contains(x.Attribute(CompareField).Value.ToString()) 
                                               && (x.Attribute(FieldName).Value.ToString().Trim() != "")
                                               && ((x.Attribute("SpecialMentionAccountsSMA") != null ? x.Attribute("SpecialMentionAccountsSMA").Value.ToString().Trim() : x.Attribute("SPECIALMENTIONACCOUNTSSMA").Value.ToString().Trim()) != "NA"))
                                        select new { ReportedValue = x.Attribute(PrimaryField).Value, PanNo = x.Attribute(FieldName).Value, CompareFldVal = x.Attribute(CompareField).Value }).ToArray());

                        if (Records.Count() > 0)
                        {
                            foreach (var rows in Records)
                            {
                                iErrCount += 1;
                                xmlRecordError.Root.Add(new XElement("Error", new XAttribute("ErrorNo", iErrCount.ToString()), new XAttribute("Sheet", Enum.GetName(typeof(CommonClass.ClsValidateStaging.SheetDetail),
                                                          Convert.ToInt32(SheetID))), new XAttribute("ColumnName", FieldName), new XAttribute("ReportedValue", rows.ReportedValue), new XAttribute("ExpectedValue", ""),
                                                          new XAttribute("Description", FieldName + " Should Be Blocked When " + CompareField + " is Equal To \'" + rows.CompareFldVal + "\'" + "," + (PrimaryField + ":" + rows.PanNo))));
                            }
                        }
                    }
                    else
                    {
                        // Reports an empty or whitespace-only FieldName where a trigger value
                        // makes it mandatory. It uses the same trigger and NA tests as the branch
                        // above.
                        var Records = (((from x in ObjXDocStagging.Descendants("Row")
                                         where x.Attribute("PreLnkBaseId").Value == FieldPID
                                         where (FieldValue.Contains(x.Attribute(CompareField).Value.ToString()) 
                                         && (x.Attribute(FieldName).Value.ToString().Trim() == "") 
                                         && ((x.Attribute("SpecialMentionAccountsSMA") != null ? x.Attribute("SpecialMentionAccountsSMA").Value.ToString().Trim() : x.Attribute("SPECIALMENTIONACCOUNTSSMA").Value.ToString().Trim()) != "NA"))
                                         select new { ReportedValue = x.Attribute(PrimaryField).Value, PanNo = x.Attribute(FieldName).Value, CompareFldVal = x.Attribute(CompareField).Value }).ToArray()));

                        if (Records.Count() > 0)
                        {
                            foreach (var rows in Records)
                            {
                                iErrCount += 1;
                                // The description quotes the row's actual CompareField value
                                // rather than the configured list, so with triggers "Yes|Y" a row
                                // holding "Y" reads "is Equal To 'Y'".
                                xmlRecordError.Root.Add(new XElement("Error", new XAttribute("ErrorNo", iErrCount.ToString()), new XAttribute("Sheet", Enum.GetName(typeof(CommonClass.ClsValidateStaging.SheetDetail),
                                                          Convert.ToInt32(SheetID))), new XAttribute("ColumnName", FieldName), new XAttribute("ReportedValue", rows.ReportedValue), new XAttribute("ExpectedValue", ""),
                                                          new XAttribute("Description", FieldName + " Is Mandatory When " + CompareField + " is Equal To \'" + rows.CompareFldVal + "\'" + "," + (PrimaryField + ":" + rows.PanNo))));
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Unlike the other methods, the exception leaves without the sheet and field
                // prefix.
                throw Ex;
            }

        }
        /// <summary>
        /// Reads ValType 62 rules and, for each one, builds a query of the staging rows under
        /// FieldPID that repeat an earlier row's PAN and DateofDefault pair.
        /// </summary>
        public void FnDuplicatePanWithSameDate(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName1 = "";
            string FieldName2 = string.Empty;
            string FieldPID = "";
            string PrimaryField = string.Empty;
            string SheetID = "";
            var Vals = (from q in ObjXDocValConfig.Descendants("Row") where q.Attribute("ValType").Value == "62" && q.Attribute("FormId").Value == FormId.ToString() select q);
            var Stagg = (from q in ObjXDocStagging.Descendants("Row") select q);

           
            try
            {
                foreach (var ValRow in Vals)
                {
                    
                    FieldName1 = ValRow.Attribute("FieldName1").Value;
                    FieldName2 = string.Empty;
                    FieldName1 = ValRow.Attribute("FieldName1").Value;
                    FieldName2 = ValRow.Attribute("FieldName2").Value;
                    FieldName2 = ValRow.Attribute("FieldName2").Value.ToString();
                    FieldPID = ValRow.Attribute("FieldPID").Value;
                    PrimaryField = ValRow.Attribute("PrimaryField").Value;
                    SheetID = ValRow.Attribute("SheetID").Value;

                    // Rows are grouped on the PAN text followed directly by the DateofDefault
                    // text. Skip(1) drops the first row of each group in document order, so
                    // SelectMany yields only the repeats. Three rows with PAN "ABCDE1234F" and
                    // date "2024-01-05" share one key and yield the second and third. A row with
                    // another date forms its own group and yields nothing.
                    var  Records = (from A in ObjXDocStagging.Descendants("Row")
                                where A.Attribute("PreLnkBaseId").Value == FieldPID
                                group A by A.Attribute("PAN").Value + A.Attribute("DateofDefault").Value
                                    into g
                                    select g.Skip(1)).SelectMany(x => x);
                    // Holds every staging row under the same FieldPID, first occurrences and
                    // repeats alike.
                    var Records_Ext = (from q in ObjXDocStagging.Descendants("Row")
                                  where q.Attribute("PreLnkBaseId").Value == FieldPID                              
                                  select q);

                }
            }
            catch (Exception Ex)
            {
                // Wraps failures the same way as the other rules, with FieldName1 as the field
                // named in the message.
                throw new SystemException("Sheet:-" + Enum.GetName(typeof(CommonClass.ClsValidateStaging.SheetDetail),
                                                      Convert.ToInt32(SheetID)) + "|" + FieldName1 + "|" + Ex.ToString(), Ex);
            }
        }
    }
}
