/*
 * Checks staging rows against "less than sum" rules from the validation config and records each
 * violation as an Error element. For every config Row with ValType "555" and the given FormId, the
 * method selects staging rows whose PreLnkBaseId equals the rule's FieldPID. It flags those where
 * the FieldName value is below the sum of the three fields named in OtherField. Errors are
 * appended to xmlRecordError and numbered through the shared iErrCount, and the SheetDetail enum
 * turns the rule's numeric SheetID into the sheet name shown in each error.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Data;
using System.Data.Common;

namespace CommonClass
{
    public partial class ClsValidateStaging
    {
        /// <summary>
        /// Numbered from 1, so a SheetID of 1 maps to GeneralInformation and 2 to
        /// SignatoryInformation; a SheetID outside 1 to 27 has no name.
        /// </summary>
        private enum SheetDetail
        {
            GeneralInformation = 1,
            SignatoryInformation,
            SectionA,
            SectionB,
            SectionCOverSea,
            SectionCDomestic,
            SectionCGlobal,
            RegulatoryCapital,
            SectionATotal,
            SectionBTotal,
            SectionCOverSeaTotal,
            SectionCDomesticTotal,
            SectionCGlobalTotal,
            CRILC_GeneralInformation,
            Sec_1_Exp_LargeBorr,
            Sec_2_WriteOff,
            Sec_3_CurrAcc,
            Sec_4_NonCo_op_Borr,
            Sec_1_Exp_LargeBorr_total,
            Sec_2_WriteOff_total,
            Sec_3_CurrAcc_total,
            SignatoryInfo,
            RBI137BEFReport,
            Sheet1,
            DefaultBorrowers,
            OutOfDefault,
            RFA_Fraud
        }

        #region Addition & Sub 3

        /// <summary>
        /// The error document is changed in place, and iErrCount starts from the caller's value, so
        /// running this after other checks continues the same error numbering.
        /// </summary>
        public void FnAdditionAndSubFor3(ref XDocument ObjXDocStagging, ref XDocument ObjXDocValConfig, ref XDocument xmlRecordError, ref int iErrCount, string ErrorFile, int FormId)
        {
            String FieldName = String.Empty;
            String FieldPID = String.Empty;
            String OtherField = String.Empty;
            String OtherFieldPID = String.Empty;
            String CalculationType = String.Empty;
            String PrimaryField = String.Empty;
            String ErrorMsg = string.Empty;
            string[] Field = new string[1];
            string sheetId = string.Empty;

            var records = from q in ObjXDocValConfig.Descendants("Row")
                          where q.Attribute("ValType").Value == "555" && q.Attribute("FormId").Value == FormId.ToString()
                          select q;

            var Docrecords = ObjXDocStagging.Descendants("Row");

            try
            {
                foreach (var record in records)
                {
                    FieldName = record.Attribute("FieldName").Value;
                    FieldPID = record.Attribute("FieldPID").Value;
                    OtherField = record.Attribute("OtherField").Value;
                    OtherFieldPID = record.Attribute("OtherFieldPID").Value;
                    CalculationType = record.Attribute("CalculationType").Value;
                    PrimaryField = record.Attribute("PrimaryField").Value;
                    ErrorMsg = record.Attribute("ErrorMsg").Value;
                    sheetId = record.Attribute("SheetID").Value;
                    // OtherField must hold at least three '|'-separated attribute names and only
                    // the first three are summed; fewer throws inside the try and is rethrown with
                    // the sheet and field.
                    Field = OtherField.Split('|');

                    // Empty attribute values count as 0. Example: a FieldName value of 100 against
                    // 40, 50 and 20 (sum 110) gives 100 < 110, so the row is flagged; a sum of
                    // exactly 100 passes.
                    var errorrec = (from q in ObjXDocStagging.Descendants("Row").Where(q => q.Attribute("PreLnkBaseId").Value == FieldPID)
                                    where Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(FieldName).Value) ? q.Attribute(FieldName).Value : "0") < Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(Field[0]).Value) ? q.Attribute(Field[0]).Value : "0") +
                                    Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(Field[1]).Value) ? q.Attribute(Field[1]).Value : "0") + Convert.ToDecimal(!string.IsNullOrEmpty(q.Attribute(Field[2]).Value) ? q.Attribute(Field[2]).Value : "0")
                                    select new
                                    {
                                        PanNo = q.Attribute(PrimaryField).Value,
                                        ReportedValue = q.Attribute(FieldName).Value
                                    }).ToArray();

                    if (errorrec.Count() > 0)
                    {
                        foreach (var err in errorrec)
                        {

                            iErrCount = iErrCount + 1;
                            // ExpectedValue is left empty; the Description joins the rule message,
                            // the checked field and the row's PrimaryField value.
                            xmlRecordError.Root.Add(new XElement("Error", new XAttribute("ErrorNo", iErrCount.ToString()), new XAttribute("Sheet", Enum.GetName(typeof(SheetDetail), Convert.ToInt32(sheetId))),
                                                                         new XAttribute("ColumnName", FieldName),
                                                                         new XAttribute("ReportedValue", err.ReportedValue), new XAttribute("ExpectedValue", ""),
                                                                         new XAttribute("Description", ErrorMsg + ": Field:-" + FieldName + "," + PrimaryField + ":" + err.PanNo)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps any failure with the sheet name and the field of the rule being processed,
                // and keeps the original as the inner exception.
                throw new SystemException("Sheet:-" + Enum.GetName(typeof(SheetDetail), Convert.ToInt32(sheetId)) + "|" + FieldName + "|" + ex.ToString(), ex);
            }

        }
        #endregion

    }
}
