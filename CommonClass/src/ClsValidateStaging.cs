/*
 * Checks a staging XML document against rules held in a validation configuration XML and writes
 * the failures to an error XML file. FnValidateStagging loads both documents and creates an empty
 * error document with a Document root. It then chooses a fixed sequence of rule methods by FormId
 * and passes every one of them the same three documents by ref, along with a running error count.
 * Each rule method shown here selects configuration Row elements by ValType and FormId and finds
 * the matching staging Row elements by their PreLnkBaseId attribute. For every failure it adds an
 * Error element, numbered from the shared count, under the error root. The returned flag and
 * whether the file is saved depend on the error and warning counts left at the end.
 */
using System;
using System.Linq;
using System.Data;
using System.Xml.Linq;
using System.Xml.XPath;
using System.IO;
using CommonClass;
using System.Collections.Generic;


namespace CommonClass
{
    public partial class ClsValidateStaging
    {
        /// <summary>
        /// Returns the staging Row elements whose PreLnkBaseId text equals the given number, or
        /// null when the return's Staging.xml does not exist. The path is built as RepositoryPath,
        /// then XmlDataBasePath, then the return id with no separator between them, then a
        /// separator and Staging.xml. For return id 57 this gives XmlDataBasePath followed by
        /// "57/Staging.xml". The query is deferred, so a Row with no PreLnkBaseId attribute throws
        /// only when the caller enumerates the result.
        /// </summary>
        public IEnumerable<XElement> FunPubSelectByPreLnkBaseIdForValidate(int ParamIntReturnId, int ParamStrPreLnkBaseId)
        {
            // Callers must be ready for a null result, because the file may be missing.
            if (File.Exists(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "" + ParamIntReturnId + "" + Path.DirectorySeparatorChar + "Staging.xml"))
            {
                XDocument LODoc = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "" + ParamIntReturnId + "" + Path.DirectorySeparatorChar + "Staging.xml");
                var stgRows = from rows in LODoc.Descendants("Row")
                              where rows.Attribute("PreLnkBaseId").Value == ParamStrPreLnkBaseId.ToString()
                              select rows;
                return stgRows;
            }
            return null;
        }

        /// <summary>
        /// Runs the validation for one form. It returns 0 when nothing was recorded, 1 when at
        /// least one error was counted, and 2 when there were no errors but at least one warning.
        /// For 1 and 2 the error document is saved to ErrorFilePath + ErrorFileName. These two
        /// values are joined directly, so the path must already end in a separator.
        /// </summary>
        public int FnValidateStagging(int FormId, string ErrorFileName, string ErrorFilePath, string ReportingDate, string strStagingFile)
        {
            int xmlError = 0;
            int iWarningErrCount = 0;

            string strErrorFileNameWithExtension = ErrorFilePath + ErrorFileName;
            int iFailFlag = 0;

            // All rule methods append their Error elements under this Document root, so one file
            // collects every failure from a run.
            XDocument xmlRecordError = new XDocument(
                       new XDeclaration("1.0", "utf-8", "yes"), new XElement("Document"));

            // The configuration is read from the repository's XML database folder. Every rule
            // method filters its rules out of this one document by ValType and FormId.
            XDocument xmlValConf = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + @"ValidationConfiguration.xml");

            // strStagingFile is a full path. Load failures here happen before the try block and
            // reach the caller directly.
            XDocument xmlStagging = XDocument.Load(strStagingFile);



            try
            {




                // Form 1021 runs only the mandatory, master, date-format and length checks, in
                // that order.
                if (FormId == 1021)
                {
                    FnMandatoryValidate(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnValidateMaster(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);


                    FnDateFormatForBEF(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnLengthBEF(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                }
                else if (FormId == 2066 || FormId == 2067 || FormId == 2068)
                {
                    FnAuthorisedSignatoryGE(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnGEAuditedUnaudited(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnValidateMaster(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnValidateTop1000Borrower(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);

                }

                else
                {
                    // Every other form runs this general sequence. Error numbers come from the
                    // shared xmlError counter in call order, so reordering these calls renumbers
                    // the entries in the error file.
                    FnAuthorisedSignatoryGE(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnTotalValidate(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnMandatoryValidate(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnRegulatoryValidate(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnTEAndTCEValidate(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnEnableDisable(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);

                    FnAdditionAndSub(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnAdditionAndSubFor3(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnCompareFields(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnCompareMINCalculation(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnCheckDecimal(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnValidateMaster(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnValidateCompare(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnValidateGroup(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnCheckUnique(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnCheckNegative(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    FnDuplicatePanRDB(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);

                    // Forms 1039 and 2039 get the extra checks named for CRILC. All other forms in
                    // this branch run FnTCEValForRlc instead.
                    if (FormId == 1039 || FormId == 2039)
                    {
                        FnGEAuditedUnaudited(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                        FnAdditionCrilc(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                        FnAdditionCrilc2(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                        FnCompareTwoFieldsForCrilc(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);

                        FnLengthForCrilc(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                        FnDateFormatForCrilc(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                        FnCompareDateWithSysForCrilc(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                        FnValidateSec4ForDirectors(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                        FnLengthForCrilcDirectors(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                        FnEnableDisableForDateSMA(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);

                        FnMatchRegExpForCrilc(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                        FnDateLessThan(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                        FnMantatoryWithCondition(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);

                        FnValidateTop1000Borrower(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);
                    }
                    else
                    {


                        FnTCEValForRlc(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);


                    }


                    // Runs for every form that reaches this general branch, whichever of the two
                    // paths above was taken.
                    FnCompareTwoSheetvalueForCRILC(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);

                    // The two warning passes add to iWarningErrCount instead of xmlError. Their
                    // findings can therefore lead to a return of 2, but never to 1.
                    FnWarnings(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref iWarningErrCount, strErrorFileNameWithExtension, FormId);
                    FnWarningsForGreaterOrLessThan(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref iWarningErrCount, strErrorFileNameWithExtension, FormId);

                    // FnValidateSec4 runs after the warning passes and adds to the error counter
                    // again.
                    FnValidateSec4(ref xmlStagging, ref xmlValConf, ref xmlRecordError, ref xmlError, strErrorFileNameWithExtension, FormId);


                }



                // Any counted error sets the flag to 1 and writes the whole error document,
                // including anything the warning passes added to it.
                if (xmlError > 0)
                {
                    iFailFlag = 1;
                    xmlRecordError.Save(strErrorFileNameWithExtension);
                }


                // Warnings alone lead to flag 2. The file is still saved, so callers need the flag
                // to tell the two outcomes apart.
                if (xmlError == 0)
                {
                    if (iWarningErrCount > 0)
                    {
                        iFailFlag = 2;
                        xmlRecordError.Save(strErrorFileNameWithExtension);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure inside a rule method goes to the caller. No error file is saved in
                // that case.
                throw ex;
            }


            // 0 means no error file was written by this call.
            return iFailFlag;
        }


        /// <summary>
        /// Handles ValType 1 rules, where a reported total must equal the sum of a column. For each
        /// rule it adds up FieldName over the staging rows with PreLnkBaseId FieldPID whose value
        /// is not empty. The reported figure is the first non-empty TotalFieldName on the rows with
        /// PreLnkBaseId TotalPID. Example: column values 10, 20.5 and "" give a sum of 30.5, and a
        /// total of 30 records an error with ReportedValue 30 and ExpectedValue 30.5.
        /// </summary>
        public void FnTotalValidate(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string ValType;
            string FieldName = "";
            string TotalFieldName = "";
            string FieldPID = "";
            string TotalPID = "";
            decimal FieldValue = 0;
            decimal TotalFieldValue = 0;
            string DecimalReq;
            string ErrorMsg;
            string SheetID = "";


            // Each configuration Row must carry ValType and FormId, otherwise the filter throws
            // while it is enumerated.
            IEnumerable<XElement> allResults = from valRow in ObjXDocValConfig.Descendants("Row")
                                               where valRow.Attribute("ValType").Value == "1" && valRow.Attribute("FormId").Value == FormId.ToString()
                                               select valRow;
            // Deferred query. Every Where below enumerates all staging rows again.
            var stgRows = from rows in ObjXDocStagging.Descendants("Row")
                          select rows;
            try
            {
                foreach (XElement valRow in allResults)
                {
                    ValType = valRow.Attribute("ValType").Value;
                    FieldName = valRow.Attribute("FieldName").Value;
                    TotalFieldName = valRow.Attribute("TotalFieldName").Value;
                    FieldPID = valRow.Attribute("FieldPID").Value;
                    TotalPID = valRow.Attribute("TotalPID").Value;
                    DecimalReq = valRow.Attribute("Decimal").Value;
                    ErrorMsg = valRow.Attribute("ErrorMsg").Value;
                    SheetID = valRow.Attribute("SheetID").Value;
                    // Both values are reset for each rule, so a rule with no data does not inherit
                    // the figures of the previous rule.
                    FieldValue = 0;
                    TotalFieldValue = 0;
                    // If no row of FieldPID has a non-empty value, both figures stay 0 and no
                    // error is raised, even if the total row has a value.
                    if (stgRows.Where(dr => dr.Attribute("PreLnkBaseId").Value == FieldPID && dr.Attribute(FieldName).Value != "").Count() > 0)
                    {

                        if (stgRows.Where(dr => dr.Attribute("PreLnkBaseId").Value == TotalPID && dr.Attribute(TotalFieldName).Value != "").Count() > 0)
                        {

                            // The total is parsed with Convert.ToDecimal, which uses the current
                            // culture. Text that cannot be parsed throws, and the catch below
                            // wraps it.
                            TotalFieldValue = Convert.ToDecimal(stgRows.Where(dr => dr.Attribute("PreLnkBaseId").Value == TotalPID && dr.Attribute(TotalFieldName).Value != "").Attributes(TotalFieldName).FirstOrDefault().Value);
                        }

                        // The explicit decimal cast on each XAttribute parses with XmlConvert,
                        // which is culture-independent. Any matching row without the FieldName
                        // attribute throws here.
                        FieldValue = stgRows.Where(dr => dr.Attribute("PreLnkBaseId").Value == FieldPID && dr.Attribute(FieldName).Value != "").Sum(x => (decimal)x.Attribute(FieldName));

                    }


                    // The comparison is exact decimal equality with no tolerance. An empty total
                    // row counts as 0, so any non-zero sum fails.
                    if (TotalFieldValue != FieldValue)
                    {
                        iErrCount = iErrCount + 1;
                        // Enum.GetName returns null when SheetID is not a defined SheetDetail
                        // value, and the XAttribute constructor rejects a null value. Every
                        // SheetID in the configuration must therefore map to a member.
                        xmlRecordError.Root.Add(new XElement("Error",
                               new XAttribute("ErrorNo", iErrCount.ToString()),
                               new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), (Convert.ToInt32(SheetID)))),
                               new XAttribute("ColumnName", FieldName),
                               new XAttribute("ReportedValue", TotalFieldValue),
                               new XAttribute("ExpectedValue", FieldValue),
                               new XAttribute("Description", "Total Value of :" + FieldName + " Doesnot match with Summation of column total.")));

                    }
                }

            }
            catch (Exception ex)
            {

                // The rethrown exception names the sheet and field of the rule being processed
                // when the failure happened.
                throw new SystemException("Sheet:-" + Enum.GetName(typeof(SheetDetail), (Convert.ToInt32(SheetID))) + "|" + FieldName + "|" + ex.ToString(), ex);

            }
        }

        /// <summary>
        /// Handles ValType 2 rules, which are mandatory-field checks. FieldName may list several
        /// columns separated by "|". For each column, every staging row of FieldPID whose value is
        /// empty after trimming produces its own error. That error quotes the row's PrimaryField
        /// value so the row can be found. Example: FieldName "A|B" with three rows, where only the
        /// second row has an empty B, records one error for column B.
        /// </summary>
        public void FnMandatoryValidate(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string ValType;
            string FieldPID = "";
            string ErrorMsg;
            string PrimaryField;
            XAttribute[] LongName = { };
            string[] ColumnName = { "" };


            string SheetID;

            // Only configuration rows with ValType 2 for this form are processed.
            IEnumerable<XElement> allResults = from valRow in ObjXDocValConfig.Descendants("Row")
                                               where valRow.Attribute("ValType").Value == "2" && valRow.Attribute("FormId").Value == FormId.ToString()
                                               select valRow;


            var stgRows = from rows in ObjXDocStagging.Descendants("Row")
                          select rows;

            try
            {


                foreach (XElement valRow in allResults)
                {

                    ValType = valRow.Attribute("ValType").Value;

                    string FieldName = valRow.Attribute("FieldName").Value;

                    FieldPID = valRow.Attribute("FieldPID").Value;

                    ErrorMsg = valRow.Attribute("ErrorMsg").Value;

                    PrimaryField = valRow.Attribute("PrimaryField").Value;

                    SheetID = valRow.Attribute("SheetID").Value;


                    // Each column name in the pipe list is checked on its own against the same set
                    // of rows.
                    string[] valueArray = FieldName.Split('|');
                    foreach (string value in valueArray)
                    {

                        // The result is materialized so it can be counted and looped over. A
                        // matching row without the PrimaryField attribute contributes null, and
                        // reading dr.Value below then throws.
                        LongName = (from dr in stgRows
                                    where dr.Attribute("PreLnkBaseId").Value == FieldPID && dr.Attribute(value).Value.Trim() == ""
                                    select dr.Attribute(PrimaryField)).ToArray();

                        if (LongName.Count() > 0)
                        {
                            foreach (XAttribute dr in LongName)
                            {
                                // Each empty cell adds one error. A form with many empty rows can
                                // therefore add many entries for a single rule.
                                iErrCount = iErrCount + 1;
                                xmlRecordError.Root.Add(new XElement("Error",
                                       new XAttribute("ErrorNo", iErrCount.ToString()),
                                       new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), (Convert.ToInt32(SheetID)))),
                                       new XAttribute("ColumnName", value),
                                       new XAttribute("ReportedValue", ""),
                                       new XAttribute("ExpectedValue", ""),
                                       new XAttribute("Description", ErrorMsg + ": Field:-" + value + "," + PrimaryField + ":" + dr.Value)));
                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {

                // Unlike the other two rule methods here, failures are passed on without the sheet
                // and field added to the message.
                throw ex;
            };
        }

        /// <summary>
        /// Handles ValType 3 regulatory-capital rules. For each rule it reads FieldName from the
        /// first staging row of FieldPID only, then applies checks chosen by FormId and
        /// RestrictValue. For any form other than 1009, 1039 and 2039, the value is read but no
        /// error is recorded.
        /// </summary>
        public void FnRegulatoryValidate(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            string ValType;
            string FieldName = "";
            string FieldPID = "";
            string ErrorMsg;
            string[] ColumnName = { "" };
            string FieldValue = "";
            string CompareFieldValue;
            string CompareType;
            string SheetID = "";
            string RestrictValue;


            IEnumerable<XElement> allResults = from valRow in ObjXDocValConfig.Descendants("Row")
                                               where valRow.Attribute("ValType").Value == "3" && valRow.Attribute("FormId").Value == FormId.ToString()
                                               select valRow;



            var stgRows = from rows in ObjXDocStagging.Descendants("Row")
                          select rows;

            try
            {



                foreach (XElement valRow in allResults)
                {

                    ValType = valRow.Attribute("ValType").Value;

                    FieldName = valRow.Attribute("FieldName").Value;

                    FieldPID = valRow.Attribute("FieldPID").Value;

                    ErrorMsg = valRow.Attribute("ErrorMsg").Value;

                    CompareFieldValue = valRow.Attribute("CompareValue").Value;

                    CompareType = valRow.Attribute("CompareType").Value;

                    RestrictValue = valRow.Attribute("RestrictValue").Value;

                    SheetID = valRow.Attribute("SheetID").Value;

                    // FirstOrDefault returns null when no staging row has this PreLnkBaseId, and
                    // reading .Value then throws, which the catch wraps. A missing FieldName
                    // attribute on that row fails the same way.
                    FieldValue = (from dr in stgRows
                                  where dr.Attribute("PreLnkBaseId").Value == FieldPID
                                  select dr).Attributes(FieldName).FirstOrDefault().Value;


                    string[] RestrictiValue = RestrictValue.Split('|');


                    // Form 1009: RestrictValue "1" requires a value that is not empty and not "0".
                    // The test compares text, so a negative value is accepted and so is "0.00".
                    if (FormId == 1009)
                    {
                        if (RestrictValue == "1")
                        {
                            if (FieldValue.Trim() == "0" || FieldValue.Trim() == "")
                            {
                                iErrCount = iErrCount + 1;
                                xmlRecordError.Root.Add(new XElement("Error",
                                       new XAttribute("ErrorNo", iErrCount.ToString()),
                                       new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), (Convert.ToInt32(SheetID)))),
                                       new XAttribute("ColumnName", FieldName),
                                       new XAttribute("ReportedValue", FieldValue),
                                       new XAttribute("ExpectedValue", ""),
                                       new XAttribute("Description", "Regulatory Capital (Tier-I and Tier-II Capital) of previous March can be negative but not zero  AND is Mandatory")));
                            }
                        }
                        else if (RestrictValue == "0")
                        {
                            // Form 1009, RestrictValue "0": an empty value passes. A value is an
                            // error only if it parses to less than zero, for example "-5".
                            if (FieldValue.Trim() != "" && Convert.ToDecimal(FieldValue.Trim()) < 0)
                            {
                                iErrCount = iErrCount + 1;
                                xmlRecordError.Root.Add(new XElement("Error",
                                       new XAttribute("ErrorNo", iErrCount.ToString()),
                                       new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), (Convert.ToInt32(SheetID)))),
                                       new XAttribute("ColumnName", FieldName),
                                       new XAttribute("ReportedValue", FieldValue),
                                       new XAttribute("ExpectedValue", ""),
                                       new XAttribute("Description", "Capital Infusion during the period (April to date) cannot have negative values")));
                            }
                        }
                    }

                    // Forms 1039 and 2039 are stricter for RestrictValue "0": the value must be
                    // present and must not be negative. RestrictValue "1" only requires the value
                    // to be present.
                    if (FormId == 1039 || FormId == 2039)
                    {
                        if (RestrictValue == "1")
                        {
                            // For RestrictValue "1" on these forms, a "0" or a negative value
                            // passes. Only an empty value is an error.
                            if (FieldValue.Trim() == "")
                            {
                                iErrCount = iErrCount + 1;
                                xmlRecordError.Root.Add(new XElement("Error",
                                       new XAttribute("ErrorNo", iErrCount.ToString()),
                                       new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), (Convert.ToInt32(SheetID)))),
                                       new XAttribute("ColumnName", FieldName),
                                       new XAttribute("ReportedValue", FieldValue),
                                       new XAttribute("ExpectedValue", ""),
                                       new XAttribute("Description", "Regulatory Capital (Tier-I and Tier-II Capital) of previous March is Mandatory")));
                            }
                        }
                        else if (RestrictValue == "0")
                        {
                            if (FieldValue.Trim() == "")
                            {
                                iErrCount = iErrCount + 1;
                                xmlRecordError.Root.Add(new XElement("Error",
                                       new XAttribute("ErrorNo", iErrCount.ToString()),
                                       new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), (Convert.ToInt32(SheetID)))),
                                       new XAttribute("ColumnName", FieldName),
                                       new XAttribute("ReportedValue", FieldValue),
                                       new XAttribute("ExpectedValue", ""),
                                       new XAttribute("Description", "Capital Infusion during the period (April to date) is mandatory and should be greater than or equal to 0")));
                            }
                            else if (Convert.ToDecimal(FieldValue.Trim()) < 0)
                            {
                                // A negative value gets the same message as an empty one. Text
                                // that is not numeric makes Convert.ToDecimal throw, and the catch
                                // wraps that exception.
                                iErrCount = iErrCount + 1;
                                xmlRecordError.Root.Add(new XElement("Error",
                                       new XAttribute("ErrorNo", iErrCount.ToString()),
                                       new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), (Convert.ToInt32(SheetID)))),
                                       new XAttribute("ColumnName", FieldName),
                                       new XAttribute("ReportedValue", FieldValue),
                                       new XAttribute("ExpectedValue", ""),
                                       new XAttribute("Description", "Capital Infusion during the period (April to date) is mandatory and should be greater than or equal to 0")));
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                // Wraps the failure with the sheet name and field of the rule being processed, as
                // FnTotalValidate does.
                throw new SystemException("Sheet:-" + Enum.GetName(typeof(SheetDetail), (Convert.ToInt32(SheetID))) + "|" + FieldName + "|" + ex.ToString(), ex);

            };
        }
    }
}
