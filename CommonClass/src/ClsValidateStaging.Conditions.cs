/*
 * Applies configuration-driven checks to staging rows and records each failure as an Error element
 * under the root of xmlRecordError. Each method picks the config Rows for the given FormId (and,
 * except the master compare, a fixed ValType) and reads a rule's attributes. It then selects
 * staging Rows whose PreLnkBaseId equals the rule's FieldPID and emits one error per offending
 * row. iErrCount is passed by reference, so ErrorNo numbering carries on across calls and the
 * caller's call order fixes the numbering order. Failures are rethrown after any errors already
 * added have stayed in the document.
 */
using CommonClass;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace CommonClass
{
    public partial class ClsValidateStaging
    {
        /// <summary>
        /// Flags staging values that disagree with a master table: a staging row is joined to
        /// master rows where its FieldName value equals the master's MasterField value, and it is
        /// reported when its CompareFieldName value differs from the master's MasterFieldCompare
        /// value. Example: a staging row with FieldName "A1" and compare "X", against a master row
        /// with MasterField "A1" and compare "Y", gives ReportedValue X and ExpectedValue Y. If the
        /// master has two rows keyed "A1" that both differ, the join yields two errors for that one
        /// staging row.
        /// </summary>
        public void FnValidateCompare(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref Int32 iErrCount, String ErrorFile, Int32 FormId)
        {
        #region Validate With Masters
            // These hold the current rule's attributes and are overwritten on each pass of the
            // rule loop.
            String sFieldName = "";
            String sCompareFldName = "";
            String sFieldPID = "";
            
            String sDescdMaster = "";
            String sMasterField = "";
            String sMasterFieldCompare = "";
            String sPrimaryField = "";
            try
            {
                // The master file is loaded once per call and shared by every rule.
                // XmlDataBasePath is appended directly to RepositoryPath, with the separator only
                // before the file name, so any separator between the first two parts must come
                // from the config values.
                XDocument ObjXDocMaster = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "MasterFile.xml");
                // Config rows of this form that carry the master-compare attributes are treated as
                // master-compare rules, whatever their ValType. Such rows must still carry the other
                // attributes read below, or Value on a missing attribute throws.
                foreach (XElement ObjXRMasterVal in ObjXDocValConfig.Descendants("Row").Where(q => q.Attribute("FormId").Value == FormId.ToString()
                    && q.Attribute("CompareFieldName") != null && q.Attribute("DescdMaster") != null
                    && q.Attribute("MasterField") != null && q.Attribute("MasterFieldCompare") != null))
                {
                    sFieldName = ObjXRMasterVal.Attribute("FieldName").Value;
                    sCompareFldName = ObjXRMasterVal.Attribute("CompareFieldName").Value;
                    sFieldPID = ObjXRMasterVal.Attribute("FieldPID").Value;
                    
                    sDescdMaster = ObjXRMasterVal.Attribute("DescdMaster").Value;
                    sMasterField = ObjXRMasterVal.Attribute("MasterField").Value;
                    sMasterFieldCompare = ObjXRMasterVal.Attribute("MasterFieldCompare").Value;
                    sPrimaryField = ObjXRMasterVal.Attribute("PrimaryField").Value;
                    string SheetID = ObjXRMasterVal.Attribute("SheetID").Value;
                    // Descendants searches at any depth, so Rows are gathered from every element
                    // named by DescdMaster, not just one table.
                    var MasterDesc = ObjXDocMaster.Descendants(sDescdMaster).Descendants("Row");
                    // Unlike the other checks, staging rows here are also limited by their own
                    // FormID attribute, spelled with a capital D, unlike the config's FormId.
                    var ReportedData = ObjXDocStagging.Descendants("Row").Where(x => x.Attribute("FormID").Value == FormId.ToString());
                    
                    // The query is deferred, so a staging or master row lacking one of the named
                    // attributes throws only when the query is enumerated by Count or foreach, not
                    // here.
                    var result =
                                    from ReportedVal in ReportedData
                                    join master in MasterDesc on ReportedVal.Attribute(sFieldName).Value equals master.Attribute(sMasterField).Value
                                    where ReportedVal.Attribute("PreLnkBaseId").Value == sFieldPID && ReportedVal.Attribute(sCompareFldName).Value != master.Attribute(sMasterFieldCompare).Value
                                    select new
                                    {
                                        ReportedValue = ReportedVal.Attribute(sCompareFldName).Value,
                                        ExpectedValue = master.Attribute(sMasterFieldCompare).Value,
                                        PanNo = ReportedVal.Attribute(sPrimaryField).Value
                                    };
                    if (result.Count() > 0)
                    {
                        foreach (var iVal in result)
                        {
                            // Numbering continues from the caller's count; entering with 5, the
                            // first error here gets ErrorNo 6.
                            iErrCount = iErrCount + 1;
                            // SheetID must be numeric and name a SheetDetail member:
                            // Convert.ToInt32 throws on non-numeric text, and a number with no
                            // member makes Enum.GetName return null, which XAttribute rejects.
                            xmlRecordError.Root.Add(new XElement("Error",
                                   new XAttribute("ErrorNo", iErrCount.ToString()),
                                   new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                   new XAttribute("ColumnName", sFieldName),
                                   new XAttribute("ReportedValue", iVal.ReportedValue),
                                   new XAttribute("ExpectedValue", iVal.ExpectedValue),
                                   new XAttribute("Description", sFieldName + " Doesnot Match With The Corresponding " + sCompareFldName + " From Masters."+ "," + sPrimaryField + ":" + iVal.PanNo)));
                        }

                    }
                   
                }                
            }
            catch (Exception ex)
            {
                // Errors appended and count increments made before the exception are not undone,
                // so the caller sees a partly filled error document.
                throw ex;
            }
        #endregion

        }
        /// <summary>
        /// Runs ValType 12 rules, where CompareValue is a pipe-separated list of trigger values for
        /// CompareField. With Mandatory "0", FieldName must be blank whenever CompareField is in
        /// the list, and a filled value is reported as one that should be blocked. Any other
        /// Mandatory value takes the opposite path, where a blank value is reported as mandatory.
        /// ResolutionPlanStatus, in either casing shown, gets an extra condition when the list
        /// names one of three standard statuses.
        /// </summary>
        public void FnEnableDisable(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref Int32 iErrCount, String ErrorFile, Int32 FormId)
        {
        #region EnableDisable
            String sFieldName = "";
            String sFieldPID = "";
            String sCompareField = "";
            String sCompareValue = "";
            String sPrimaryField = "";
            string[] sFieldValue = { "" };
            try
            {
                foreach (XElement ObjXRMasterVal in ObjXDocValConfig.Descendants("Row").Where(q => q.Attribute("ValType").Value == "12" && q.Attribute("FormId").Value == FormId.ToString()))
                {
                    sFieldName = ObjXRMasterVal.Attribute("FieldName").Value;
                    sFieldPID = ObjXRMasterVal.Attribute("FieldPID").Value;
                    sCompareField = ObjXRMasterVal.Attribute("CompareField").Value;
                    sCompareValue = ObjXRMasterVal.Attribute("CompareValue").Value;
                    string sMandatory = ObjXRMasterVal.Attribute("Mandatory").Value;
                    sPrimaryField = ObjXRMasterVal.Attribute("PrimaryField").Value;
                    string SheetID = ObjXRMasterVal.Attribute("SheetID").Value;
                    // Matching against the list is exact and case-sensitive, and compare values
                    // are not trimmed. An empty CompareValue splits to a single empty string, so
                    // it matches rows whose CompareField is empty.
                    sFieldValue = sCompareValue.Split('|');
                    if (sMandatory == "0")
                    {
                        if ((sFieldName == "ResolutionPlanStatus" || sFieldName == "RESOLUTIONPLANSTATUS"))
                        {
                            // The whole list is tested, not the row's value. Example: with
                            // CompareValue "Standard|Sub-Standard", a row whose CompareField is
                            // "Sub-Standard" also falls under the SMA restriction below.
                            if ((sFieldValue.Contains("Standard")) || (sFieldValue.Contains("Non-CDR Standard Restructured")) || (sFieldValue.Contains("Standard Restructured under CDR")))
                            {

                                // Only rows whose SMA status trims to "NA" are reported here.
                                // Example: a filled ResolutionPlanStatus with SMA "NA" is an
                                // error, while the same row with "SMA-1" passes. The mixed-case
                                // attribute is read when present, otherwise the all-caps one, and
                                // a row with neither throws.
                                var Result = ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == sFieldPID)
                                    .Where(x => sFieldValue.Contains(x.Attribute(sCompareField).Value.ToString()) && x.Attribute(sFieldName).Value.ToString().Trim() != ""
                                    && (x.Attribute("SpecialMentionAccountsSMA")!=null ? x.Attribute("SpecialMentionAccountsSMA").Value.ToString().Trim() : x.Attribute("SPECIALMENTIONACCOUNTSSMA").Value.ToString().Trim()) == "NA")
                                    .Select(x => new { PanNo = x.Attribute(sPrimaryField).Value, ReportedValue = x.Attribute(sFieldName).Value, CompareFldVal = x.Attribute(sCompareField).Value }
                                ).ToArray();
                                if (Result.Count() > 0)
                                {
                                    foreach (var iVal in Result)
                                    {

                                        iErrCount = iErrCount + 1;
                                        xmlRecordError.Root.Add(new XElement("Error",
                                               new XAttribute("ErrorNo", iErrCount.ToString()),
                                               new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                               new XAttribute("ColumnName", sFieldName),
                                               new XAttribute("ReportedValue", iVal.ReportedValue),
                                               new XAttribute("ExpectedValue", ""),
                                               new XAttribute("Description", sFieldName + " Should Be Blocked When " + sCompareField + " is Equal To '" + iVal.CompareFldVal + "', and SpecialMentionAccountsSMA is 'NA'" + sPrimaryField + ":" + iVal.PanNo)));
                                    }
                                }

                            }
                            else
                            {
                                // Outside the three standard statuses, the SMA status plays no
                                // part, and any filled value with a listed compare value is
                                // reported.
                                var Result = ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == sFieldPID)
                                   .Where(x => sFieldValue.Contains(x.Attribute(sCompareField).Value.ToString()) && x.Attribute(sFieldName).Value.ToString().Trim() != "")
                                   .Select(x => new { PanNo = x.Attribute(sPrimaryField).Value, ReportedValue = x.Attribute(sFieldName).Value, CompareFldVal = x.Attribute(sCompareField).Value }
                               ).ToArray();
                                if (Result.Count() > 0)
                                {
                                    foreach (var iVal in Result)
                                    {

                                        iErrCount = iErrCount + 1;
                                        xmlRecordError.Root.Add(new XElement("Error",
                                               new XAttribute("ErrorNo", iErrCount.ToString()),
                                               new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                               new XAttribute("ColumnName", sFieldName),
                                               new XAttribute("ReportedValue", iVal.ReportedValue),
                                               new XAttribute("ExpectedValue", ""),
                                               new XAttribute("Description", sFieldName + " Should Be Blocked When " + sCompareField + " is Equal To '" + iVal.CompareFldVal + "'," + sPrimaryField + ":" + iVal.PanNo)));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Fields other than ResolutionPlanStatus use the same blocked check
                            // with no SMA condition.
                            var Result = ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == sFieldPID)
                                 .Where(x => sFieldValue.Contains(x.Attribute(sCompareField).Value.ToString()) && x.Attribute(sFieldName).Value.ToString().Trim() != "")
                                 .Select(x => new { PanNo = x.Attribute(sPrimaryField).Value, ReportedValue = x.Attribute(sFieldName).Value, CompareFldVal = x.Attribute(sCompareField).Value }
                             ).ToArray();
                            if (Result.Count() > 0)
                            {
                                foreach (var iVal in Result)
                                {

                                    iErrCount = iErrCount + 1;
                                    xmlRecordError.Root.Add(new XElement("Error",
                                           new XAttribute("ErrorNo", iErrCount.ToString()),
                                           new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                           new XAttribute("ColumnName", sFieldName),
                                           new XAttribute("ReportedValue", iVal.ReportedValue),
                                           new XAttribute("ExpectedValue", ""),
                                           new XAttribute("Description", sFieldName + " Should Be Blocked When " + sCompareField + " is Equal To '" + iVal.CompareFldVal + "'," + sPrimaryField + ":" + iVal.PanNo)));
                                }
                            }
                        }
                    }
                    else
                    {
                        // Mandatory path: a value that trims to empty is reported, so
                        // ReportedValue carries the blank or whitespace text as found.
                        var Result = ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == sFieldPID)
                            .Where(x => sFieldValue.Contains(x.Attribute(sCompareField).Value.ToString()) && x.Attribute(sFieldName).Value.ToString().Trim() == "")
                            .Select(x => new { PanNo = x.Attribute(sPrimaryField).Value, ReportedValue = x.Attribute(sFieldName).Value, CompareFldVal = x.Attribute(sCompareField).Value }
                        ).ToArray();
                        if (Result.Count() > 0)
                        {
                            foreach (var iVal in Result)
                            {

                                iErrCount = iErrCount + 1;
                                xmlRecordError.Root.Add(new XElement("Error",
                                       new XAttribute("ErrorNo", iErrCount.ToString()),
                                       new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                       new XAttribute("ColumnName", sFieldName),
                                       new XAttribute("ReportedValue", iVal.ReportedValue),
                                       new XAttribute("ExpectedValue", ""),
                                       new XAttribute("Description", sFieldName + " Is Mandatory When " + sCompareField + " is Equal To '" + iVal.CompareFldVal + "'," + sPrimaryField + ":" + iVal.PanNo)));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            #endregion

        }
        /// <summary>
        /// Runs ValType 62 rules, but only a rule whose FieldName is exactly "ResolutionPlanStatus"
        /// in this casing, and whose list names one of the three standard statuses, can produce
        /// errors. For it, a staging row is reported when its CompareField is in the list,
        /// ResolutionPlanStatus is blank, and the SMA status trims to SMA-0, SMA-1 or SMA-2.
        /// Example: compare value "Standard", a blank status and SMA " SMA-2 " is reported, while
        /// SMA "NA" is not.
        /// </summary>
        public void FnMantatoryWithCondition(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref Int32 iErrCount, String ErrorFile, Int32 FormId)
        {
        #region MandatoryWithCondition
            String sFieldName = "";
            String sFieldPID = "";
            String sCompareField = "";
            String sCompareValue = "";
            String sPrimaryField = "";
            string[] sFieldValue = { "" };
            try
            {
                foreach (XElement ObjXRMasterVal in ObjXDocValConfig.Descendants("Row").Where(q => q.Attribute("ValType").Value == "62" && q.Attribute("FormId").Value == FormId.ToString()))
                {
                    sFieldName = ObjXRMasterVal.Attribute("FieldName").Value;
                    sFieldPID = ObjXRMasterVal.Attribute("FieldPID").Value;
                    sCompareField = ObjXRMasterVal.Attribute("CompareField").Value;
                    sCompareValue = ObjXRMasterVal.Attribute("CompareValue").Value;
                    string sMandatory = ObjXRMasterVal.Attribute("Mandatory").Value;
                    sPrimaryField = ObjXRMasterVal.Attribute("PrimaryField").Value;
                    string SheetID = ObjXRMasterVal.Attribute("SheetID").Value;
                    sFieldValue = sCompareValue.Split('|');
                    if (sFieldName == "ResolutionPlanStatus")
                    {
                        if ((sFieldValue.Contains("Standard")) || (sFieldValue.Contains("Non-CDR Standard Restructured")) || (sFieldValue.Contains("Standard Restructured under CDR")))
                        {
                            // Only the mixed-case SpecialMentionAccountsSMA attribute is read
                            // here, so every selected staging row must carry it. The SMAStatus
                            // shown in the description is the untrimmed text.
                            var Result = ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == sFieldPID)
                                .Where(x => sFieldValue.Contains(x.Attribute(sCompareField).Value.ToString()) && x.Attribute(sFieldName).Value.ToString().Trim() == "" && 
                                (x.Attribute("SpecialMentionAccountsSMA").Value.ToString().Trim() == "SMA-0" || x.Attribute("SpecialMentionAccountsSMA").Value.ToString().Trim() == "SMA-1" ||
                                x.Attribute("SpecialMentionAccountsSMA").Value.ToString().Trim() == "SMA-2"))
                                .Select(x => new { PanNo = x.Attribute(sPrimaryField).Value, ReportedValue = x.Attribute(sFieldName).Value, CompareFldVal = x.Attribute(sCompareField).Value, SMAStatus= x.Attribute("SpecialMentionAccountsSMA").Value }
                            ).ToArray();
                            if (Result.Count() > 0)
                            {
                                foreach (var iVal in Result)
                                {

                                    iErrCount = iErrCount + 1;
                                    xmlRecordError.Root.Add(new XElement("Error",
                                           new XAttribute("ErrorNo", iErrCount.ToString()),
                                           new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                           new XAttribute("ColumnName", sFieldName),
                                           new XAttribute("ReportedValue", iVal.ReportedValue),
                                           new XAttribute("ExpectedValue", ""),
                                           new XAttribute("Description", sFieldName + " is Mandatory When '" + sCompareField + "' is Equal To '" + iVal.CompareFldVal + "', and SpecialMentionAccountsSMA is '"+ iVal.SMAStatus + "'  "  + sPrimaryField + ":" + iVal.PanNo)));
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            #endregion
        }
        /// <summary>
        /// Runs ValType 2 rules, where FieldName may list several fields separated by pipes and
        /// each must be non-blank after trimming. Every staging row under FieldPID with a blank
        /// listed field yields one error, using the rule's ErrorMsg text and the row's primary
        /// field value. Example: FieldName "A|B" with one row blank in both gives two errors, and
        /// all rows for A are numbered before any for B.
        /// </summary>
        public void FnMandatoryWithCodeAndValue(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref Int32 iErrCount, string ErrorFile, Int32 FormId)
        {
           #region Mandatory with Value and Code
            String sFieldName = "";
            String sFieldPID = "";
            String sErrorMsg = "";
            String sPrimaryField = "";
            // The array is replaced for each listed field, so it only ever holds the current
            // field's offending rows.
            XAttribute[] result = Array.Empty<XAttribute>(); ;
            
            try
            {
                foreach (XElement ObjXRMasterVal in ObjXDocValConfig.Descendants("Row").Where(q => q.Attribute("ValType").Value == "2" && q.Attribute("FormId").Value == FormId.ToString()))
                {
                    string sValType = ObjXRMasterVal.Attribute("ValType").Value;
                    sFieldName = ObjXRMasterVal.Attribute("FieldName").Value;
                    sFieldPID = ObjXRMasterVal.Attribute("FieldPID").Value;
                    sErrorMsg = ObjXRMasterVal.Attribute("ErrorMsg").Value;
                    sPrimaryField = ObjXRMasterVal.Attribute("PrimaryField").Value;
                    string SheetID = ObjXRMasterVal.Attribute("SheetID").Value;
                    string[] sFieldNames = sFieldName.Split('|');
                    foreach (var iFieldName in sFieldNames)
                    {
                        // The query selects the primary-field attribute itself, not the row. A row
                        // without that attribute adds a null entry, and reading its Value while
                        // building the description throws.
                        result =
                           (from ReportedVal in ObjXDocStagging.Descendants("Row")
                            where ReportedVal.Attribute("PreLnkBaseId").Value == sFieldPID && ReportedVal.Attribute(iFieldName).Value.Trim() == ""
                            select ReportedVal.Attribute(sPrimaryField)).ToArray();
                        if (result.Count() > 0)
                        {
                            foreach (var iVal in result)
                            {
                                // ReportedValue is left empty because only blank fields reach this
                                // point, and the offending row is identified by its primary field
                                // in the description.
                                iErrCount = iErrCount + 1;
                                xmlRecordError.Root.Add(new XElement("Error",
                                       new XAttribute("ErrorNo", iErrCount.ToString()),
                                       new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(SheetID))),
                                       new XAttribute("ColumnName", iFieldName),
                                       new XAttribute("ReportedValue", ""),
                                       new XAttribute("ExpectedValue", ""),
                                       new XAttribute("Description", sErrorMsg + ": Field:-" + iFieldName + "," + sPrimaryField + ":" + iVal.Value)));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors already appended for earlier fields or rules stay in xmlRecordError when
                // this rethrows.
                throw ex;
            }
            #endregion
        }
    }
}
