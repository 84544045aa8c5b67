/*
 * Runs cross-sheet checks on a staging XML document, each check driven by `Row` elements of a
 * validation-config document filtered by `ValType` and `FormId`. For every config row a method
 * selects the staging `Row`s whose `PreLnkBaseId` equals the configured `FieldPID` (and
 * `OtherFieldPID` when two row sets are compared) and tests the configured columns. Each failing
 * row increments the by-ref `iErrCount` and then appends an `Error` element under the root of
 * `xmlRecordError`. Because the counter and error document are shared, `ErrorNo` values keep
 * counting on across every call that passes them in. Exceptions are rethrown to the caller.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using CommonFunction;
namespace CommonClass
{
    public partial class ClsValidateStaging
    {
        /// <summary>
        /// Compares values between two staging row sets named by `ValType` 21 config rows. A
        /// `TypeVal` of `PAN` means values must not repeat across the sets. Any other `TypeVal`
        /// means rows sharing the same `PrimaryField` value must carry equal values in the two
        /// configured columns.
        /// </summary>
        public void FnCompareTwoSheetvalueForCRILC(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string iSheetID = "";
            string FieldName = "";
            string FieldPID = "";
            string OtherFieldPID = "", OtherFieldName = "";
            string PrimaryField = "";
            // Every config row that matches must carry all the attributes read below, since
            // `.Value` on a missing attribute throws before any check runs.
            var xValResp = ObjXDocValConfig.Descendants("Row").Where(q => q.Attribute("ValType").Value == "21" && q.Attribute("FormId").Value == FormId.ToString());
            var xStaggingResp = ObjXDocStagging.Descendants("Row");
            try
            {
                foreach (XElement objvalResp in xValResp)
                {
                    iSheetID = objvalResp.Attribute("SheetID").Value;
                    FieldName = objvalResp.Attribute("FieldName").Value;
                    string ExpectedValue = objvalResp.Attribute("TypeVal").Value;
                    FieldPID = objvalResp.Attribute("FieldPID").Value;
                    OtherFieldPID = objvalResp.Attribute("OtherFieldPID").Value;
                    OtherFieldName = objvalResp.Attribute("OtherFieldName").Value;
                    PrimaryField = objvalResp.Attribute("PrimaryField").Value;
                    // Compared after `ToUpper`, so `pan` or `Pan` also select the no-repeat check.
                    // Every other `TypeVal` falls to the join branch.
                    if (ExpectedValue.ToUpper() == "PAN")
                    {
                        // Collects the `FieldName` values of every `FieldPID` row, blanks
                        // included. Blanks never cause a hit, because the query below skips empty
                        // values.
                        var lstPan = xStaggingResp.Where(q => q.Attribute("PreLnkBaseId").Value == FieldPID).Select(s => s.Attribute(FieldName).Value).ToList();

                        // Flags each `OtherFieldPID` row whose `OtherFieldName` value is non-empty
                        // and also appears in `lstPan`. For example, if a `FieldPID` row holds
                        // `ABC` and an `OtherFieldPID` row also holds `ABC`, that row yields one
                        // error. Two such rows yield two errors.
                        var ReportedValue = (from q in ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == OtherFieldPID)
                                             where lstPan.Contains(q.Attribute(OtherFieldName).Value) && q.Attribute(OtherFieldName).Value != ""
                                             select new
                                             {
                                                 // The rows here are the OtherFieldPID rows, so the
                                                 // reported value is read from OtherFieldName.
                                                 PanNo = (string)q.Attribute(PrimaryField),
                                                 OtherFieldName = q.Attribute(OtherFieldName).Value
                                             }).ToArray();
                        if (ReportedValue.Count() > 0)
                        {
                            foreach (var objStag in ReportedValue)
                            {
                                iErrCount += 1;
                                // `SheetID` must convert to an int that names a defined
                                // `SheetDetail` member. Otherwise `Enum.GetName` returns null and
                                // building the `Sheet` attribute throws.
                                xmlRecordError.Root.Add(new XElement("Error",
                                    new XAttribute("ErrorNo", iErrCount.ToString()),
                                    new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(iSheetID))),
                                    new XAttribute("ColumnName", FieldName),
                                    new XAttribute("ReportedValue", objStag.OtherFieldName),
                                    new XAttribute("ExpectedValue", ""),
                                    new XAttribute("Description", "If the " + FieldName + " is reported in Sec 1 it should not be repeated in " + Enum.GetName(typeof(SheetDetail), Convert.ToInt32(iSheetID))
                                    ))
                                 );
                            }
                        }
                    }
                    else
                    {
                        // Both sets are filtered from the same staging rows, so `FieldPID` and
                        // `OtherFieldPID` may even be equal.
                        var xStaggingBaseResp = xStaggingResp.Where(q => q.Attribute("PreLnkBaseId").Value == FieldPID);
                        var xStaggingOtherBaseResp = xStaggingResp.Where(q => q.Attribute("PreLnkBaseId").Value == OtherFieldPID);
                        // Pairs every base row with every other-set row that has the same
                        // `PrimaryField` value, so two rows on each side for one key give four
                        // pairs. A pair is reported only when both values are non-empty and
                        // differ. For example, key `P1` with base `10` and other `12` reports `10`
                        // with expected `12`. Key `P1` with base `10` and other blank reports
                        // nothing.
                        var objError = from X in xStaggingBaseResp
                                       join Y in xStaggingOtherBaseResp on (string)X.Attribute(PrimaryField) equals (string)Y.Attribute(PrimaryField)
                                       where (string)X.Attribute(FieldName) != (string)Y.Attribute(OtherFieldName) && (string)Y.Attribute(OtherFieldName) != "" && (string)X.Attribute(FieldName) != ""
                                       select new
                                       {
                                           // Read with `.Value`, which would throw on a missing
                                           // attribute. The join key above already required a
                                           // match, so both rows carry `PrimaryField` here.
                                           PanNo = X.Attribute(PrimaryField).Value,
                                           ReportedValue1 = Y.Attribute(OtherFieldName).Value,
                                           ReportedValue = X.Attribute(FieldName).Value
                                       };
                        if (objError.Count() > 0)
                        {
                            foreach (var objStag in objError)
                            {
                                iErrCount += 1;
                                // `ColumnName` joins both column names with `|`. The other set's
                                // value is stored as `ExpectedValue`.
                                xmlRecordError.Root.Add(new XElement("Error",
                                    new XAttribute("ErrorNo", iErrCount.ToString()),
                                    new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(iSheetID))),
                                    new XAttribute("ColumnName", FieldName + "|" + OtherFieldName),
                                    new XAttribute("ReportedValue", objStag.ReportedValue),
                                    new XAttribute("ExpectedValue", objStag.ReportedValue1),
                                    new XAttribute("Description", "Data Reported in Section 1 for Column " + FieldName + " Does not Match with " + Enum.GetName(typeof(SheetDetail), Convert.ToInt32(iSheetID)) + " Column " + OtherFieldName + " for Common reported PanNo : " + objStag.PanNo)
                                ));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void FnTCEValForRlc(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
        }

        /// <summary>
        /// Checks each staging row against a master list. It finds the master row whose
        /// `MasterField` equals the staging row's `MasterFieldCompare` value, then requires the
        /// master's `CompareFieldName` value to equal the staging `FieldName` value.
        /// </summary>
        public void FnValidateGroup(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            //new sheet wise Cate validation
            string FieldName = "", CompareFieldName = "", FieldPID = "";
            string Category = "", iSheetID = "", PrimaryField = "";
            string MasterField = "", MasterFieldCompare = "";
            try
            {   
                // The master file path is `RepositoryPath` followed by `XmlDataBasePath`, a
                // directory separator and `MasterFile.xml`. A missing file makes `Load` throw, and
                // no config row is checked.
                string strMasterPath = $"{Config.Get("RepositoryPath")}{Config.Get("XmlDataBasePath")}{Path.DirectorySeparatorChar}" + "MasterFile.xml";
                // Loaded once per call and shared by every config row in the loop below.
                XDocument xmlDoc = XDocument.Load(strMasterPath);
                var category = ObjXDocValConfig.Descendants("Row").Where(q => q.Attribute("ValType").Value == ErrorCodes.Three && q.Attribute("FormId").Value == FormId.ToString());
                foreach (XElement val in category)
                {

                    FieldName = val.Attribute("FieldName").Value;
                    CompareFieldName = val.Attribute("CompareFieldName").Value;
                    FieldPID = val.Attribute("FieldPID").Value;
                    Category = val.Attribute("DescdMaster").Value;
                    MasterField = val.Attribute("MasterField").Value;
                    MasterFieldCompare = val.Attribute("MasterFieldCompare").Value;
                    PrimaryField = val.Attribute("PrimaryField").Value;   //PanNo
                    iSheetID = val.Attribute("SheetID").Value;
                    // `DescdMaster` names the element in the master file whose descendant `Row`s
                    // form the lookup list for this config row.
                    var objcate = xmlDoc.Descendants(Category).Descendants("Row");
                    var oStaggingCate = ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == FieldPID);


                    // Staging rows with no master match produce no error, since the inner join
                    // drops them. For example, a staging row with compare key `C1` and value `G2`,
                    // against a master row keyed `C1` with value `G1`, reports `G2` with expected
                    // `G1`. If several master rows share a key, each differing one adds its own
                    // error.
                    var objError = (from X in oStaggingCate
                                    join Y in objcate on (string)X.Attribute(MasterFieldCompare) equals (string)Y.Attribute(MasterField)
                                    where Y.Attribute(CompareFieldName).Value != X.Attribute(FieldName).Value
                                    select new
                                    {
                                        ExpectedValue = Y.Attribute(CompareFieldName).Value,
                                        ReportedValue = X.Attribute(FieldName).Value,
                                        PanNo = X.Attribute(PrimaryField).Value
                                    });
                    if (objError.Count() > 0)
                    {
                        foreach (var objStag in objError)
                        {
                            iErrCount += 1;
                            xmlRecordError.Root.Add(new XElement("Error",
                                new XAttribute("ErrorNo", iErrCount.ToString()),
                                new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(iSheetID))),
                                new XAttribute("ColumnName", FieldName),
                                new XAttribute("ReportedValue", objStag.ReportedValue),
                                new XAttribute("ExpectedValue", objStag.ExpectedValue),
                                new XAttribute("Description", FieldName + " Doesnot Match With The Corresponding " + CompareFieldName + " From Masters.," + PrimaryField + ":" + objStag.PanNo)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Flags date values that fall after a limit. The limit is the current time when the config
        /// row's `SysDate` is not `0`, and otherwise the staging `ReportingDate`.
        /// </summary>
        public void FnCompareDateWithSysForCrilc(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {

            string FieldName = "", FieldPID = "", PrimaryField = "", iSheetID ="", ErrMsg = "";
            // `ValType` 26 rows for this form. Each one sets the limit and message afresh before
            // its rows are tested.
            var objValResp = ObjXDocValConfig.Descendants("Row").Where(q => q.Attribute("ValType").Value == "26" && q.Attribute("FormId").Value == FormId.ToString());
            ErrMsg = "should not be greater than system date, ";
            // Captured once per call. For a `SysDate` of `0` with a `FormId` other than 1009, 1039
            // or 2039, no branch below assigns the limit, so it keeps this value or whatever an
            // earlier config row set.
            DateTime PeriodEndedDate = DateTime.Now;
            try
            {
                foreach (XElement objVal in objValResp)
                {
                    FieldName = objVal.Attribute("FieldName").Value;
                    FieldPID = objVal.Attribute("FieldPID").Value;
                    PrimaryField = objVal.Attribute("PrimaryField").Value;
                    iSheetID = objVal.Attribute("SheetID").Value;
                    if (objVal.Attribute("SysDate").Value == "0")
                    {
                        if (FormId.ToString() == "1009")
                        {
                            // The reporting date is the `Value` attribute of the staging row with
                            // `PreLnkBaseId` 1 and `Code` `ReportingDate`. If there is no such
                            // row, `Convert.ToDateTime(null)` gives `DateTime.MinValue`, so every
                            // parsed date counts as later.
                            PeriodEndedDate = Convert.ToDateTime(ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == "1" && q.Attribute("Code").Value == "ReportingDate").Select(q => q.Attribute("Value").Value).FirstOrDefault());
                        }
                        if (FormId.ToString() == "1039" || FormId.ToString() == "2039")
                        {
                            // Forms 1039 and 2039 assign the limit only when the reporting-date
                            // row exists. Otherwise the limit keeps its prior value.
                            if (ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == "1" && q.Attribute("Code").Value == "ReportingDate").Select(q => q.Attribute("Value").Value).FirstOrDefault() != null)
                            {
                                PeriodEndedDate = Convert.ToDateTime(ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == "1" && q.Attribute("Code").Value == "ReportingDate").Select(q => q.Attribute("Value").Value).FirstOrDefault());
                            }
                            else
                            {
                                ErrMsg = "Report ended date Can't be null";
                            }
                        }
                        ErrMsg = "should not be greater than Report ended date, ";
                    }
                    else
                    {
                        // Reset on each config row, so a `SysDate` row that follows a
                        // reporting-date row compares against the current time again.
                        PeriodEndedDate = DateTime.Now;
                        ErrMsg = "should not be greater than system date, ";
                    }
                    // The split test joins its three parts with OR. A value such as "2024-1-5"
                    // therefore passes because its first part has four digits, and then goes to
                    // the date parse. A missing part counts as a failed length check. A value
                    // that does not parse as a date is not flagged.
                    var objError = ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == FieldPID)
                        .Where(x => x.Attribute(FieldName).Value.ToString().Trim() != "" && x.Attribute(FieldName).Value.ToString().Contains('-')
                        && (x.Attribute(FieldName).Value.ToString().Split('-')[0].Length == 4
                        || x.Attribute(FieldName).Value.ToString().Split('-').ElementAtOrDefault(1)?.Length == 2
                        || x.Attribute(FieldName).Value.ToString().Split('-').ElementAtOrDefault(2)?.Length == 2)
                        && FnIsDateAfter(x.Attribute(FieldName).Value.ToString(), PeriodEndedDate))
                        .Select(x => new { ReportedValue = x.Attribute(FieldName).Value, PanNo= x.Attribute(PrimaryField).Value }).ToArray();
                    if (objError.Count() > 0)
                    {
                        foreach (var objStag in objError)
                        {
                            iErrCount += 1;
                            xmlRecordError.Root.Add(new XElement("Error",
                                new XAttribute("ErrorNo", iErrCount.ToString()),
                                new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(iSheetID))),
                                new XAttribute("ColumnName", FieldName),
                                new XAttribute("ReportedValue", objStag.ReportedValue),
                                new XAttribute("ExpectedValue", ""),
                                new XAttribute("Description", FieldName + ErrMsg + PrimaryField + ":" + objStag.PanNo)));
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// True only when `value` parses under the current culture and is strictly later than
        /// `limit`. For example, `2024-03-31` against a limit of 15 March 2024 returns true. An
        /// equal date returns false.
        /// </summary>
        private static bool FnIsDateAfter(string value, DateTime limit)
        {
            DateTime parsed;
            return DateTime.TryParse(value, out parsed) && parsed > limit;
        }
        /// <summary>
        /// Requires `FieldName` to be filled for each `PrimaryField` key within the `FieldPID`
        /// rows. A blank row is excused when another row with the same key has a value.
        /// </summary>
        public void FnValidateSec4(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string iSheetID = "", FieldName = "", FieldPID = "", PrimaryField = "";
            try
            {
                // `ValType` 27 rows for this form. Each one names the column that must be filled.
                var objValResp = ObjXDocValConfig.Descendants("Row").Where(q => q.Attribute("ValType").Value == "27" && q.Attribute("FormId").Value == FormId.ToString());

                foreach (XElement objval in objValResp)
                {
                    FieldName = objval.Attribute("FieldName").Value;
                    FieldPID = objval.Attribute("FieldPID").Value;
                    PrimaryField = objval.Attribute("PrimaryField").Value;
                    iSheetID = objval.Attribute("SheetID").Value;
                    // Blank rows, found after trimming, together with their key. A value of only
                    // spaces counts as blank here.
                    var Errorvalue = ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == FieldPID)
                       .Where(x => x.Attribute(FieldName).Value.ToString().Trim() == "")
                       .Select(x => new { PanNo = x.Attribute(PrimaryField).Value, ReportedValue = x.Attribute(FieldName).Value }).ToArray();
                    // For each blank row, finds rows with the same key whose `FieldName` is
                    // non-empty, and keeps just that key with an empty `ReportedValue`. For
                    // example, key `P1` with one blank row and one row holding `100` gives one
                    // entry for `P1`.
                    var objError = Errorvalue.Join(ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == FieldPID),
                         X => X.PanNo, 
                         Y => (string)Y.Attribute(PrimaryField),
                         (X, Y) => new { ErrorVal = X, NewErrorvalue = Y })
                         .Where(b => b.NewErrorvalue.Attribute(FieldName).Value != "")
                         .Select(b => new { PanNo = b.ErrorVal.PanNo, ReportedValue = "" }).ToList() ;
                    // Both sequences hold anonymous objects with the same property names and
                    // types, so `Except` compares them by value and removes the excused keys.
                    // `Except` also returns each distinct pair once, so two blank rows for the
                    // same uncovered key give a single error.
                    var diff = Errorvalue.Except(objError).ToList();
                    if (diff.Count() > 0)
                    {
                        foreach (var objStag in diff)
                        {
                            iErrCount += 1;
                            xmlRecordError.Root.Add(new XElement("Error",
                                new XAttribute("ErrorNo", iErrCount.ToString()),
                                new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(iSheetID))),
                                new XAttribute("ColumnName", FieldName),
                                new XAttribute("ReportedValue", objStag.ReportedValue),
                                new XAttribute("ExpectedValue", ""),
                                new XAttribute("Description", FieldName + " should be mandatory," + PrimaryField + ":" + objStag.PanNo)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
