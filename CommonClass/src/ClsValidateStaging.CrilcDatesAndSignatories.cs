/*
 * Checks staging XML rows against rules taken from a validation config document and appends an
 * Error element to xmlRecordError for each failure. Each method picks config Rows by ValType and
 * FormId, then finds staging Rows whose PreLnkBaseId equals that config row's FieldPID and tests
 * the value they carry. All methods share one running counter: iErrCount is passed by ref and
 * incremented before each error is written as ErrorNo, so numbering carries on across calls in
 * whatever order the caller runs them. Sheet names come from the numeric SheetID mapped through
 * the SheetDetail enum.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CommonClass
{
    public partial class ClsValidateStaging
    {
        /// <summary>
        /// Reports every non-blank value of the configured column that is not shaped as four, two
        /// and two characters joined by hyphens. Blank or whitespace-only values are never
        /// reported.
        /// </summary>
        public void FnDateFormatForCrilc(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string FieldName = "";
            string FieldPID = "";
            string PrimaryField = "";
            string SheetId = "";

            // The query is deferred, so its filter and any missing-attribute exception run only
            // when the foreach enumerates it, inside the try.
            var drValid = from q in ObjXDocValConfig.Descendants("Row")
                          where q.Attribute("ValType").Value == "19" && q.Attribute("FormId").Value == FormId.ToString()
                          select q;
            try
            {
                foreach (var record in drValid)
                {
                    FieldName = record.Attribute("FieldName").Value;
                    FieldPID = record.Attribute("FieldPID").Value;
                    PrimaryField = record.Attribute("PrimaryField").Value;
                    SheetId = record.Attribute("SheetID").Value;
                    // Catches values that contain a hyphen but have the wrong segment lengths.
                    // Length < 3 is tested first, and the || chain short-circuits, so indexes [1]
                    // and [2] are only read when three segments exist. Example: "1234-5-67" splits
                    // into 1234, 5 and 67 and is reported because the middle segment has one
                    // character.
                    var ValDate = (from q in ObjXDocStagging.Descendants("Row") where q.Attribute("PreLnkBaseId").Value == FieldPID select q).Where(x => x.Attribute(FieldName).Value.ToString().Trim() != "" && x.Attribute(FieldName).Value.Contains('-') && (x.Attribute(FieldName).Value.ToString().Split('-').Length < 3 || x.Attribute(FieldName).Value.ToString().Split('-')[0].Length > 4 || x.Attribute(FieldName).Value.ToString().Split('-')[0].Length < 4 || x.Attribute(FieldName).Value.ToString().Split('-')[1].Length > 2 || x.Attribute(FieldName).Value.ToString().Split('-')[1].Length < 2 || x.Attribute(FieldName).Value.ToString().Split('-')[2].Length > 2 || x.Attribute(FieldName).Value.ToString().Split('-')[2].Length < 2)).Select(x => new { PanNo = x.Attribute(PrimaryField).Value, ReportedValue = x.Attribute(FieldName).Value }).ToArray();

                    if (ValDate.Count() > 0)
                    {
                        foreach (var s in ValDate)
                        {
                            iErrCount = iErrCount + 1;
                            // Convert.ToInt32 throws on a non-numeric SheetID, and Enum.GetName
                            // returns null for a number with no SheetDetail name, which makes the
                            // XAttribute constructor throw.
                            xmlRecordError.Root.Add(new XElement("Error",
                                     new XAttribute("ErrorNo", iErrCount.ToString()),
                                     new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetId))),
                                     new XAttribute("ColumnName", FieldName),
                                     new XAttribute("ReportedValue", s.ReportedValue),
                                     new XAttribute("ExpectedValue", ""),
                                     new XAttribute("Description", FieldName + " Should be in the format (yyyy-mm-dd)," + PrimaryField + ":" + s.PanNo)
                                 ));
                        }
                    }

                    // Second pass for non-blank values with no hyphen at all, which the query
                    // above excludes; together the two passes cover every malformed non-blank
                    // value with the same message.
                    var ValDate1 = (from q in ObjXDocStagging.Descendants("Row") where q.Attribute("PreLnkBaseId").Value == FieldPID select q).Where(x => x.Attribute(FieldName).Value.ToString().Trim() != "" && !x.Attribute(FieldName).Value.Contains('-')).Select(x => new { PanNo = x.Attribute(PrimaryField).Value, ReportedValue = x.Attribute(FieldName).Value }).ToArray();

                    if(ValDate1.Count() > 0)
                    {
                        foreach(var s in ValDate1)
                        {
                            iErrCount = iErrCount + 1;
                            xmlRecordError.Root.Add(new XElement("Error",
                                    new XAttribute("ErrorNo", iErrCount.ToString()),
                                    new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetId))),
                                    new XAttribute("ColumnName", FieldName),
                                     new XAttribute("ReportedValue", s.ReportedValue),
                                     new XAttribute("ExpectedValue", ""),
                                     new XAttribute("Description", FieldName + " Should be in the format (yyyy-mm-dd)," + PrimaryField + ":" + s.PanNo)
                                 ));
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                // Wraps any failure with the sheet name and the field being checked at that point,
                // keeping the original exception as InnerException.
                throw new SystemException("Sheet:-" + Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetId)) + "|" + FieldName + "|" +Ex.ToString(), Ex);
            }
        }

        /// <summary>
        /// Applies ValType 20 rules to code/value staging rows, where each rule's TypeVal picks the
        /// check: MAN for a required value, DAT for the date shape and MAST for membership in a
        /// master list. TypeVal is compared after ToUpper, so "man" and "MAN" behave the same; any
        /// other TypeVal adds no errors.
        /// </summary>
        public void FnAuthorisedSignatoryGE(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string SheetId = "";
            string Code = "";
            string TypeVal = "";
            string FieldPID = "";
            string Description = "";

            var drValid = from q in ObjXDocValConfig.Descendants("Row")
                          where q.Attribute("ValType").Value == "20" && q.Attribute("FormId").Value == FormId.ToString()
                          select q;
            try
            {
                foreach (var record in drValid)
                {
                    SheetId = record.Attribute("SheetID").Value;
                    Code = record.Attribute("Code").Value;
                    TypeVal = record.Attribute("TypeVal").Value;
                    FieldPID = record.Attribute("FieldPID").Value;
                    Description = record.Attribute("Desc").Value;
                    if (TypeVal.ToUpper() == "MAN")
                    {
                        // Matches rows by the trimmed Code and reports those whose trimmed Value
                        // is empty, naming the column by the row's CodeDescription rather than by
                        // an attribute name.
                        var ValMan = (from q in ObjXDocStagging.Descendants("Row") where q.Attribute("PreLnkBaseId").Value == FieldPID select q).Where(x => x.Attribute("Code").Value.ToString().Trim() == Code && x.Attribute("Value").Value.ToString().Trim() == "").Select(x => new { Desc = x.Attribute("CodeDescription").Value, ReportedValue = x.Attribute("Value").Value }).ToArray();
                        if (ValMan.Count() > 0)
                        {
                            foreach (var s in ValMan)
                            {
                                iErrCount = iErrCount + 1;
                                xmlRecordError.Root.Add(new XElement("Error",
                                         new XAttribute("ErrorNo", iErrCount.ToString()),
                                         new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetId))),
                                         new XAttribute("ColumnName", s.Desc),
                                         new XAttribute("ReportedValue", s.ReportedValue),
                                         new XAttribute("ExpectedValue", ""),
                                         new XAttribute("Description", s.Desc + " Is Mandatory.")
                                     ));
                            }
                        }
                    }
                    else if (TypeVal.ToUpper() == "DAT")
                    {
                        // Unlike the column check above, this one needs no separate no-hyphen
                        // pass: a value without '-' splits into one segment, so Length < 3 already
                        // reports it.
                        var ValDat = (from q in ObjXDocStagging.Descendants("Row") where q.Attribute("PreLnkBaseId").Value == FieldPID select q).Where(x => x.Attribute("Value").Value.ToString().Trim() != "" && x.Attribute("Code").Value.ToString().Trim() == Code && (x.Attribute("Value").Value.ToString().Split('-').Length < 3 || x.Attribute("Value").Value.ToString().Split('-')[0].Length > 4 || x.Attribute("Value").Value.ToString().Split('-')[0].Length < 4 || x.Attribute("Value").Value.ToString().Split('-')[1].Length > 2 || x.Attribute("Value").Value.ToString().Split('-')[1].Length < 2 || x.Attribute("Value").Value.ToString().Split('-')[2].Length > 2 || x.Attribute("Value").Value.ToString().Split('-')[2].Length < 2)).Select(x => new { Desc = x.Attribute("CodeDescription").Value, ReportedValue = x.Attribute("Value").Value }).ToArray();
                        if (ValDat.Count() > 0)
                        {
                            foreach (var s in ValDat)
                            {
                                iErrCount = iErrCount + 1;
                                xmlRecordError.Root.Add(new XElement("Error",
                                         new XAttribute("ErrorNo", iErrCount.ToString()),
                                         new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetId))),
                                         new XAttribute("ColumnName", s.Desc),
                                         new XAttribute("ReportedValue", s.ReportedValue),
                                         new XAttribute("ExpectedValue", ""),
                                         new XAttribute("Description", s.Desc + "Should be in the format (yyyy-mm-dd).")
                                     ));
                            }
                        }
                    }
                    else if (TypeVal.ToUpper() == "MAST")
                    {

                        string RepositoryPath = Config.Get("RepositoryPath");
                        string DataBase = Config.Get("XmlDataBasePath");
                        // The master file is read again for every MAST rule in the loop. The path
                        // is RepositoryPath and XmlDataBasePath concatenated, then a directory
                        // separator and MasterFile.xml.
                        var ObjXDocMasterValConfig = XDocument.Load(RepositoryPath + DataBase + Path.DirectorySeparatorChar + "MasterFile.xml");
                        // The rule's Desc attribute names the element in the master file whose
                        // descendant Row Code values make up the allowed list.
                        var lstMasterFile = (from q in ObjXDocMasterValConfig.Descendants(Description).Descendants("Row") select q.Attribute("Code").Value).ToList();

                        // The trimmed Value is compared with the list using case-sensitive string
                        // equality. Blank values are not skipped, so an empty Value is reported
                        // unless the list contains an empty code.
                        var ValMast = (from q in ObjXDocStagging.Descendants("Row") where q.Attribute("PreLnkBaseId").Value == FieldPID select q).Where(x => x.Attribute("Code").Value.ToString().Trim() == Code && (!lstMasterFile.Contains(x.Attribute("Value").Value.ToString().Trim()))).Select(x => new { Desc = x.Attribute("CodeDescription").Value, ReportedValue = x.Attribute("Value").Value }).ToArray();
                        if (ValMast.Count() > 0)
                        {
                            foreach (var s in ValMast)
                            {
                                iErrCount = iErrCount + 1;
                                xmlRecordError.Root.Add(new XElement("Error",
                                         new XAttribute("ErrorNo", iErrCount.ToString()),
                                         new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetId))),
                                         new XAttribute("ColumnName", s.Desc),
                                         new XAttribute("ReportedValue", s.ReportedValue),
                                         new XAttribute("ExpectedValue", ""),
                                         new XAttribute("Description", s.Desc + " Doesnt Match with Master.,")
                                     ));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

                // Rethrows with the original stack trace and adds no sheet or field context.
                throw;
            }

        }
        /// <summary>
        /// Cross-checks one audit-status row against one audit-date row. The date is required when
        /// the status is Audited and must be absent when it is Un-Audited, so at most two errors
        /// are added per call.
        /// </summary>
        public void FnGEAuditedUnaudited(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string SheetId = "";
            string strAuditCode = "";
            string strAuditDtCode = "";
            string AuditFieldPID = "";
            string AuditDtFieldPID = "";
            string Description = "";
            string ReportedValue = "";

            // Only codes 1004, 1005 and 1006 are loaded. Which code holds the status and which
            // holds the date depends on FormId below.
            var drValidStatus = from q in ObjXDocValConfig.Descendants("Row")
                                where q.Attribute("ValType").Value == "20" && q.Attribute("FormId").Value == FormId.ToString() && (q.Attribute("Code").Value == "1005" || q.Attribute("Code").Value == "1004" || q.Attribute("Code").Value == "1006")
                                select q;
            try
            {
                // For form 1039, code 1005 holds the status and 1006 holds the date. First throws
                // InvalidOperationException if either config row is missing.
                if (FormId == 1039)
                {
                    var Status = drValidStatus.Where(x => x.Attribute("Code").Value == "1005").First();
                    AuditFieldPID = Status.Attribute("FieldPID").Value;

                    var AuditDt = drValidStatus.Where(x => x.Attribute("Code").Value == "1006").First();
                    AuditDtFieldPID = AuditDt.Attribute("FieldPID").Value;

                    strAuditCode = Status.Attribute("Code").Value;
                    strAuditDtCode = AuditDt.Attribute("Code").Value;
                    SheetId = Status.Attribute("SheetID").Value;
                }
                // For these forms the codes shift down by one: 1004 holds the status and 1005
                // holds the date. For any other FormId the PIDs and codes stay empty, so the
                // lookups below search for rows with empty PreLnkBaseId and Code.
                if (FormId == 2039 || FormId == 2066 || FormId == 2067 || FormId == 2068)
                {
                    var Status = drValidStatus.Where(x => x.Attribute("Code").Value == "1004").First();
                    AuditFieldPID = Status.Attribute("FieldPID").Value;

                    var AuditDt = drValidStatus.Where(x => x.Attribute("Code").Value == "1005").First();
                    AuditDtFieldPID = AuditDt.Attribute("FieldPID").Value;

                    strAuditCode = Status.Attribute("Code").Value;
                    strAuditDtCode = AuditDt.Attribute("Code").Value;

                    SheetId = Status.Attribute("SheetID").Value;
                }

                // Only the first staging row matching each PID and code is checked; First throws
                // if none exists.
                var AuditStatus = (from q in ObjXDocStagging.Descendants("Row") where q.Attribute("PreLnkBaseId").Value == AuditFieldPID && q.Attribute("Code").Value.ToString().Trim() == strAuditCode select q).First();
                var AuditDate = (from q in ObjXDocStagging.Descendants("Row") where q.Attribute("PreLnkBaseId").Value == AuditDtFieldPID && q.Attribute("Code").Value.ToString().Trim() == strAuditDtCode select q).First();

                // The status is upper-cased but not trimmed. The date counts as missing only when
                // it is exactly empty, so a value of a single space is treated as reported.
                if (AuditStatus.Attribute("Value").Value.ToUpper() == "AUDITED" && string.IsNullOrEmpty(AuditDate.Attribute("Value").Value))
                {
                    iErrCount = iErrCount + 1;
                    Description = AuditDate.Attribute("CodeDescription").Value;
                    ReportedValue = AuditDate.Attribute("Value").Value;
                    xmlRecordError.Root.Add(new XElement("Error",
                                new XAttribute("ErrorNo", iErrCount.ToString()),
                                new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetId))),
                                new XAttribute("ColumnName", Description),
                                new XAttribute("ReportedValue", ReportedValue),
                                new XAttribute("ExpectedValue", ""),
                                new XAttribute("Description", Description + " Is Mandatory.")
                            ));
                }
                // Example: status "un-audited" with any non-empty date adds an error whose message
                // quotes the date row's CodeDescription.
                if (AuditStatus.Attribute("Value").Value.ToUpper() == "UN-AUDITED" && !string.IsNullOrEmpty(AuditDate.Attribute("Value").Value))
                {
                    iErrCount = iErrCount + 1;
                    Description = AuditDate.Attribute("CodeDescription").Value;
                    ReportedValue = AuditDate.Attribute("Value").Value;
                    xmlRecordError.Root.Add(new XElement("Error",
                                new XAttribute("ErrorNo", iErrCount.ToString()),
                                new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetId))),
                                new XAttribute("ColumnName", Description),
                                new XAttribute("ReportedValue", ReportedValue),
                                new XAttribute("ExpectedValue", ""),
                                new XAttribute("Description", "When Report status is Un-Audited " + Description + " Must not be reported.")
                            ));
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so a missing config or staging row surfaces to the caller as
                // the InvalidOperationException from First.
                throw;
            }

        }
    }
}
