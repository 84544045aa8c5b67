/*
 * Cross-checks a staging XML file by pairing rows whose PreLnkBaseId is "3" with rows whose
 * PreLnkBaseId is "4" when they share a PAN attribute. For each pair, every rule row of a
 * per-return StagingValidation.xml names a SecA attribute and a SecB attribute, and the two values
 * are compared as plain strings. Only rules whose column names match one of the hard-coded names
 * below are checked. Each mismatch becomes a numbered Error element. The errors are saved to a
 * file only when at least one was found, and the boolean result tells the caller whether that
 * happened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CommonClass
{
    public partial class ClsValidateStaging
    {
        /// <summary>
        /// Returns true only after writing an error file with one or more mismatches, and false
        /// when nothing differed, in which case no file is written and any earlier file at that
        /// path is left as it was. ReturnCode picks both the folder of the validation rules and the
        /// folder the error file goes to. ErrorFileName is appended to that folder unchanged.
        /// </summary>
        public Boolean FnValidateRLCSectionASectionB(String StagingFilePath,String ReturnCode,String ErrorFileName)
        {
            try
            {
                // Counts the mismatches found so far across all pairs and rules. It also numbers
                // them, so the first Error gets ErrorNo "1". It decides at the end whether
                // anything is saved.
                Int32 CheckedRec = 0;
                
                // The configuration values are joined with nothing between them, so RepositoryPath
                // and InstancePath must already end with a separator for this path to be valid.
                // The trailing separator added here is what lets ErrorFileName be appended
                // directly when saving.
                String subFolderPath = @$"{Config.Get("RepositoryPath")}{Config.Get("InstancePath")}{ReturnCode}{System.IO.Path.DirectorySeparatorChar}";

                // Every Row element of the rules file is one comparison rule. Each must carry both
                // SecA and SecB attributes, or the .Value reads in the loop throw. The list is
                // built once and reused for every joined pair.
                List<XElement> validationDoc = XDocument.Load($"{Config.Get("RepositoryPath")}{Config.Get("XmlDataBasePath")}{ReturnCode}{System.IO.Path.DirectorySeparatorChar}" + @"StagingValidation.xml").Descendants("Row").ToList();

                // The whole staging file is loaded into memory. Every Row in it must have a
                // PreLnkBaseId attribute, because the two filters below read .Value without a null
                // check and would throw on a row that lacks one.
                XDocument finalDocument = XDocument.Load(StagingFilePath);
                // This query and the next are deferred, so the filtering runs only when the join
                // below is enumerated in the foreach. The match on "3" is an exact, case-sensitive
                // string match.
                var SheetA = from x in finalDocument.Descendants("Row") where x.Attribute("PreLnkBaseId").Value == "3" select x;
                var SheetB = from x in finalDocument.Descendants("Row") where x.Attribute("PreLnkBaseId").Value == "4" select x;

                // The root Document element collects one Error child per mismatch. It is built in
                // memory and written out only when CheckedRec ends above zero.
                XDocument ErrorExcel = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                    new XElement("Document"));

                // This is an inner join on PAN. Rows with no partner of the same PAN in the other
                // group are never checked. A PAN that appears in several rows of each group yields
                // every combination: 2 rows with "3" and 3 rows with "4" for one PAN give 6 pairs,
                // and each pair is checked and can report errors separately.
                var SectionAB = from X in SheetA
                                join Y in SheetB
                                on (string)X.Attribute("PAN") equals
                                    (string)Y.Attribute("PAN")
                                select new { SectionA = X, SectionB = Y };

                Int32 i = 0;
                // Each pair is checked against the full rule list in order. Errors from all pairs
                // go into one document with continuous numbering.
                foreach (var dv in SectionAB)
                {
                    // i is reset here for each pair, so declaring it outside the loops has no
                    // effect on the result.
                    for (i = 0; i < validationDoc.Count; i++)
                    {
                        // These are attribute names, not values. They are used both as lookup keys
                        // on the paired rows and as the text matched against the fixed column
                        // names below.
                        String strSecA = validationDoc[i].Attribute("SecA").Value.ToString();
                        String strSecB = validationDoc[i].Attribute("SecB").Value.ToString();
                        // A missing attribute gives null instead of throwing. If both sides are
                        // missing, null equals null and no error is raised. If only one is
                        // missing, the pair counts as a mismatch, and that side is written as an
                        // empty string in the Error.
                        String strSecAValue = dv.SectionA.Attribute(strSecA)?.Value;
                        String strSecBValue = dv.SectionB.Attribute(strSecB)?.Value;


                        // Column names are upper-cased before matching, so the rule's spelling
                        // case does not matter here. The attribute lookups above are still
                        // case-sensitive. The conditions below are independent ifs, not else-ifs,
                        // so a rule that satisfies more than one condition adds one Error per
                        // satisfied condition.
                        if (strSecA.ToUpper() == "FUNDEDLIMITSANCTIONED")
                        {
                            // The values are compared ordinally as raw strings, with no numeric
                            // parsing. For example, "100" and "100.00" differ and are reported,
                            // while "500" and "500" pass.
                            if (strSecAValue != strSecBValue)
                            {
                                CheckedRec++;

                                // For a rule SecA="FundedLimitSanctioned" and
                                // SecB="FundedLimitSanctioned", with 500 in the "3" row and 450 in
                                // the "4" row, this adds ErrorNo "1" with ColumnName
                                // "FundedLimitSanctioned|FundedLimitSanctioned", ReportedValue
                                // "450" and ExpectedValue "500". The side with value 450 is
                                // treated as reported and the side with value 500 as expected. An
                                // absent attribute leaves its half of ColumnName empty, giving for
                                // example "|ColB".
                                ErrorExcel.Root.Add(new XElement("Error"
                                                            , new XAttribute("ErrorNo", CheckedRec.ToString())
                                                            , new XAttribute("Sheet", "SectionB")
                                                            , new XAttribute("ColumnName", dv.SectionA.Attribute(strSecA)?.Name.ToString() + "|"  + dv.SectionB.Attribute(strSecB)?.Name.ToString())
                                                            , new XAttribute("ReportedValue", strSecBValue ?? string.Empty)
                                                            , new XAttribute("ExpectedValue", strSecAValue ?? string.Empty)
                                                            , new XAttribute("Description", "Data Reported in Section B for Column " + strSecB + " Does not Match with Section A column " + strSecA + " for Common reported PanNo : " + dv.SectionA.Attribute("PAN").Value)
                                                            ));

                            }
                        }

                       // This check and the other exact-name checks on SecA below behave the same
                       // way as the one above. Only the name they match differs.
                       if (strSecA.ToUpper() == "FUNDEDAMOUNTOUTSTANDING")
                        {
                            if (strSecAValue != strSecBValue)
                            {
                                CheckedRec++;
                                ErrorExcel.Root.Add(new XElement("Error"
                                                            , new XAttribute("ErrorNo", CheckedRec.ToString())
                                                            , new XAttribute("Sheet", "SectionB")
                                                            , new XAttribute("ColumnName", dv.SectionA.Attribute(strSecA)?.Name.ToString() + "|" + dv.SectionB.Attribute(strSecB)?.Name.ToString())
                                                            , new XAttribute("ReportedValue", strSecBValue ?? string.Empty)
                                                            , new XAttribute("ExpectedValue", strSecAValue ?? string.Empty)
                                                            , new XAttribute("Description", "Data Reported in Section B for Column " + strSecB + " Does not Match with Section A column " + strSecA + " for Common reported PanNo : " + dv.SectionA.Attribute("PAN").Value)
                                                            ));


                            }
                        }

                        // This check matches on the SecB name rather than the SecA name. A rule is
                        // selected here whatever its SecA column is called.
                        if (strSecB.ToUpper() == "AMOUNTELEGIBLEFUNDEDEXPOSURE")
                        {
                            if (strSecAValue != strSecBValue)
                            {
                                CheckedRec++;

                                ErrorExcel.Root.Add(new XElement("Error"
                                                            , new XAttribute("ErrorNo", CheckedRec.ToString())
                                                            , new XAttribute("Sheet", "SectionB")
                                                            , new XAttribute("ColumnName", dv.SectionA.Attribute(strSecA)?.Name.ToString() + "|" + dv.SectionB.Attribute(strSecB)?.Name.ToString())
                                                            , new XAttribute("ReportedValue", strSecBValue ?? string.Empty)
                                                            , new XAttribute("ExpectedValue", strSecAValue ?? string.Empty)
                                                            , new XAttribute("Description", "Data Reported in Section B for Column " + strSecB + " Does not Match with Section A column " + strSecA + " for Common reported PanNo : " + dv.SectionA.Attribute("PAN").Value)
                                                            ));


                            }
                        }

                        // This is an exact match, so a SecA name that only contains this text,
                        // such as one with a prefix, is not selected by this check. It can still
                        // be selected by the broader Contains checks further down.
                        if (strSecA.ToUpper() == "FUNDEDCREDITEXPOSURE")
                        {
                            if (strSecAValue != strSecBValue)
                            {
                                CheckedRec++;

                                ErrorExcel.Root.Add(new XElement("Error"
                                                            , new XAttribute("ErrorNo", CheckedRec.ToString())
                                                            , new XAttribute("Sheet", "SectionB")
                                                            , new XAttribute("ColumnName", dv.SectionA.Attribute(strSecA)?.Name.ToString() + "|" + dv.SectionB.Attribute(strSecB)?.Name.ToString())
                                                            , new XAttribute("ReportedValue", strSecBValue ?? string.Empty)
                                                            , new XAttribute("ExpectedValue", strSecAValue ?? string.Empty)
                                                            , new XAttribute("Description", "Data Reported in Section B for Column " + strSecB + " Does not Match with Section A column " + strSecA + " for Common reported PanNo : " + dv.SectionA.Attribute("PAN").Value)
                                                            ));


                            }
                        }

                        // This is again an exact upper-cased match on the SecA name. The Error
                        // produced is identical in form to those above.
                        if (strSecA.ToUpper() == "NONFUNDEDLIMITSANCTIONED")
                        {
                            if (strSecAValue != strSecBValue)
                            {
                                CheckedRec++;
                                ErrorExcel.Root.Add(new XElement("Error"
                                                            , new XAttribute("ErrorNo", CheckedRec.ToString())
                                                            , new XAttribute("Sheet", "SectionB")
                                                            , new XAttribute("ColumnName", dv.SectionA.Attribute(strSecA)?.Name.ToString() + "|" + dv.SectionB.Attribute(strSecB)?.Name.ToString())
                                                            , new XAttribute("ReportedValue", strSecBValue ?? string.Empty)
                                                            , new XAttribute("ExpectedValue", strSecAValue ?? string.Empty)
                                                            , new XAttribute("Description", "Data Reported in Section B for Column " + strSecB + " Does not Match with Section A column " + strSecA + " for Common reported PanNo : " + dv.SectionA.Attribute("PAN").Value)
                                                            ));


                            }
                        }

                        // This uses the same exact SecA match and the same Error layout as the
                        // checks before it.
                        if (strSecA.ToUpper() == "NONFUNDEDAMOUNTOUTSTANDING")
                        {
                            if (strSecAValue != strSecBValue)
                            {
                                CheckedRec++;

                                ErrorExcel.Root.Add(new XElement("Error"
                                                            , new XAttribute("ErrorNo", CheckedRec.ToString())
                                                            , new XAttribute("Sheet", "SectionB")
                                                            , new XAttribute("ColumnName", dv.SectionA.Attribute(strSecA)?.Name.ToString() + "|" + dv.SectionB.Attribute(strSecB)?.Name.ToString())
                                                            , new XAttribute("ReportedValue", strSecBValue ?? string.Empty)
                                                            , new XAttribute("ExpectedValue", strSecAValue ?? string.Empty)
                                                            , new XAttribute("Description", "Data Reported in Section B for Column " + strSecB + " Does not Match with Section A column " + strSecA + " for Common reported PanNo : " + dv.SectionA.Attribute("PAN").Value)
                                                            ));
                                

                            }
                        }

                        //NonFundedExposure(Off_Balance Sheet Exposures)
                        if (strSecA.ToUpper() == $"AMT_ELIGIBLE_NETNG_NONFUNDED" || strSecA.Contains("AmountElegibleForNettingFromNonFundedExposure"))
                        {
                            // The condition above accepts either an exact upper-cased name or a
                            // case-sensitive substring test on the original SecA spelling. So a
                            // name that only contains the long form is selected only if its case
                            // matches exactly.
                            if (strSecAValue != strSecBValue)
                            {
                                CheckedRec++;
                                ErrorExcel.Root.Add(new XElement("Error"
                                                            , new XAttribute("ErrorNo", CheckedRec.ToString())
                                                            , new XAttribute("Sheet", "SectionB")
                                                            , new XAttribute("ColumnName", dv.SectionA.Attribute(strSecA)?.Name.ToString() + "|" + dv.SectionB.Attribute(strSecB)?.Name.ToString())
                                                            , new XAttribute("ReportedValue", strSecBValue ?? string.Empty)
                                                            , new XAttribute("ExpectedValue", strSecAValue ?? string.Empty)
                                                            , new XAttribute("Description", "Data Reported in Section B for Column " + strSecB + " Does not Match with Section A column " + strSecA + " for Common reported PanNo : " + dv.SectionA.Attribute("PAN").Value)
                                                            ));


                            }
                        }

                        // This exact match does not overlap with the funded credit exposure check,
                        // because the two upper-cased names differ in full.
                        if (strSecA.ToUpper() == "NONFUNDEDCREDITEXPOSURE")
                        {
                            if (strSecAValue != strSecBValue)
                            {
                                CheckedRec++;

                                ErrorExcel.Root.Add(new XElement("Error"
                                                            , new XAttribute("ErrorNo", CheckedRec.ToString())
                                                            , new XAttribute("Sheet", "SectionB")
                                                            , new XAttribute("ColumnName", dv.SectionA.Attribute(strSecA)?.Name.ToString() + "|" + dv.SectionB.Attribute(strSecB)?.Name.ToString())
                                                            , new XAttribute("ReportedValue", strSecBValue ?? string.Empty)
                                                            , new XAttribute("ExpectedValue", strSecAValue ?? string.Empty)
                                                            , new XAttribute("Description", "Data Reported in Section B for Column " + strSecB + " Does not Match with Section A column " + strSecA + " for Common reported PanNo : " + dv.SectionA.Attribute("PAN").Value)
                                                            ));


                            }
                        }

                        // From here on, several checks use Contains instead of equality. Any SecB
                        // name containing this text, anywhere in any case, selects the rule.
                        if (strSecB.ToUpper().Contains("TOTALLIMITBORROWER"))
                        {
                            if (strSecAValue != strSecBValue)
                            {
                                CheckedRec++;

                                ErrorExcel.Root.Add(new XElement("Error"
                                                            , new XAttribute("ErrorNo", CheckedRec.ToString())
                                                            , new XAttribute("Sheet", "SectionB")
                                                            , new XAttribute("ColumnName", dv.SectionA.Attribute(strSecA)?.Name.ToString() + "|" + dv.SectionB.Attribute(strSecB)?.Name.ToString())
                                                            , new XAttribute("ReportedValue", strSecBValue ?? string.Empty)
                                                            , new XAttribute("ExpectedValue", strSecAValue ?? string.Empty)
                                                            , new XAttribute("Description", "Data Reported in Section B for Column " + strSecB + " Does not Match with Section A column " + strSecA + " for Common reported PanNo : " + dv.SectionA.Attribute("PAN").Value)
                                                            ));


                            }
                        }

                        // This is a substring match on the upper-cased SecB name. A rule whose
                        // SecA name also meets a later SecA condition is reported twice for the
                        // same pair.
                        if (strSecB.ToUpper().Contains("TOTALAMOUNTOUTSTANDING"))
                        {
                            if (strSecAValue != strSecBValue)
                            {
                                CheckedRec++;
                                ErrorExcel.Root.Add(new XElement("Error"
                                                            , new XAttribute("ErrorNo", CheckedRec.ToString())
                                                            , new XAttribute("Sheet", "SectionB")
                                                            , new XAttribute("ColumnName", dv.SectionA.Attribute(strSecA)?.Name.ToString() + "|" + dv.SectionB.Attribute(strSecB)?.Name.ToString())
                                                            , new XAttribute("ReportedValue", strSecBValue ?? string.Empty)
                                                            , new XAttribute("ExpectedValue", strSecAValue ?? string.Empty)
                                                            , new XAttribute("Description", "Data Reported in Section B for Column " + strSecB + " Does not Match with Section A column " + strSecA + " for Common reported PanNo : " + dv.SectionA.Attribute("PAN").Value)
                                                            ));


                            }
                        }

                        // This substring match on SecA also catches longer names that embed this
                        // text. Each such rule adds its own Error on a mismatch.
                        if (strSecA.ToUpper().Contains("TOTALCREDITEXPOSURE"))
                        {
                            if (strSecAValue != strSecBValue)
                            {
                                CheckedRec++;
                                ErrorExcel.Root.Add(new XElement("Error"
                                                            , new XAttribute("ErrorNo", CheckedRec.ToString())
                                                            , new XAttribute("Sheet", "SectionB")
                                                            , new XAttribute("ColumnName", dv.SectionA.Attribute(strSecA)?.Name.ToString() + "|" + dv.SectionB.Attribute(strSecB)?.Name.ToString())
                                                            , new XAttribute("ReportedValue", strSecBValue ?? string.Empty)
                                                            , new XAttribute("ExpectedValue", strSecAValue ?? string.Empty)
                                                            , new XAttribute("Description", "Data Reported in Section B for Column " + strSecB + " Does not Match with Section A column " + strSecA + " for Common reported PanNo : " + dv.SectionA.Attribute("PAN").Value)
                                                            ));


                            }
                        }

                        // This is a substring match on the SecB name. It is distinct from the
                        // "TEPER" check below, because "TCEPER" does not contain "TEPER".
                        if (strSecB.ToUpper().Contains("TCEPER"))
                        {
                            if (strSecAValue != strSecBValue)
                            {
                                CheckedRec++;
                                ErrorExcel.Root.Add(new XElement("Error"
                                                            , new XAttribute("ErrorNo", CheckedRec.ToString())
                                                            , new XAttribute("Sheet", "SectionB")
                                                            , new XAttribute("ColumnName", dv.SectionA.Attribute(strSecA)?.Name.ToString() + "|" + dv.SectionB.Attribute(strSecB)?.Name.ToString())
                                                            , new XAttribute("ReportedValue", strSecBValue ?? string.Empty)
                                                            , new XAttribute("ExpectedValue", strSecAValue ?? string.Empty)
                                                            , new XAttribute("Description", "Data Reported in Section B for Column " + strSecB + " Does not Match with Section A column " + strSecA + " for Common reported PanNo : " + dv.SectionA.Attribute("PAN").Value)
                                                            ));


                            }
                        }

                        // This Contains test does not overlap with the plain total exposure check
                        // that follows, because this name does not contain "TOTALEXPOSURE" as one
                        // run of text.
                        if (strSecA.ToUpper().Contains("TOTALINVESTMENTEXPOSURE"))
                        {
                            if (strSecAValue != strSecBValue)
                            {
                                CheckedRec++;

                                ErrorExcel.Root.Add(new XElement("Error"
                                                            , new XAttribute("ErrorNo", CheckedRec.ToString())
                                                            , new XAttribute("Sheet", "SectionB")
                                                            , new XAttribute("ColumnName", dv.SectionA.Attribute(strSecA)?.Name.ToString() + "|" + dv.SectionB.Attribute(strSecB)?.Name.ToString())
                                                            , new XAttribute("ReportedValue", strSecBValue ?? string.Empty)
                                                            , new XAttribute("ExpectedValue", strSecAValue ?? string.Empty)
                                                            , new XAttribute("Description", "Data Reported in Section B for Column " + strSecB + " Does not Match with Section A column " + strSecA + " for Common reported PanNo : " + dv.SectionA.Attribute("PAN").Value)
                                                            ));


                            }
                        }

                        // Any SecA name holding "TOTALEXPOSURE" as a contiguous substring is
                        // selected, whatever comes before or after it.
                        if (strSecA.ToUpper().Contains("TOTALEXPOSURE"))
                        {
                            if (strSecAValue != strSecBValue)
                            {
                                CheckedRec++;

                                ErrorExcel.Root.Add(new XElement("Error"
                                                            , new XAttribute("ErrorNo", CheckedRec.ToString())
                                                            , new XAttribute("Sheet", "SectionB")
                                                            , new XAttribute("ColumnName", dv.SectionA.Attribute(strSecA)?.Name.ToString() + "|" + dv.SectionB.Attribute(strSecB)?.Name.ToString())
                                                            , new XAttribute("ReportedValue", strSecBValue ?? string.Empty)
                                                            , new XAttribute("ExpectedValue", strSecAValue ?? string.Empty)
                                                            , new XAttribute("Description", "Data Reported in Section B for Column " + strSecB + " Does not Match with Section A column " + strSecA + " for Common reported PanNo : " + dv.SectionA.Attribute("PAN").Value)
                                                            ));


                            }
                        }
                        // This is the last check. Like the other SecB substring checks, it can
                        // fire for the same rule as a SecA check above, adding a second Error for
                        // one mismatch.
                        if (strSecB.ToUpper().Contains("TEPER"))
                        {
                            if (strSecAValue != strSecBValue)
                            {
                                CheckedRec++;
                                ErrorExcel.Root.Add(new XElement("Error"
                                                            , new XAttribute("ErrorNo", CheckedRec.ToString())
                                                            , new XAttribute("Sheet", "SectionB")
                                                            , new XAttribute("ColumnName", dv.SectionA.Attribute(strSecA)?.Name.ToString() + "|" + dv.SectionB.Attribute(strSecB)?.Name.ToString())
                                                            , new XAttribute("ReportedValue", strSecBValue ?? string.Empty)
                                                            , new XAttribute("ExpectedValue", strSecAValue ?? string.Empty)
                                                            , new XAttribute("Description", "Data Reported in Section B for Column " + strSecB + " Does not Match with Section A column " + strSecA + " for Common reported PanNo : " + dv.SectionA.Attribute("PAN").Value)
                                                            ));


                            }
                        }

                    }// end of for loop i
                }

                // The file is written only when at least one Error exists. Save creates or
                // overwrites the file, but the target folder must already exist.
                if (CheckedRec > 0)
                {
                    // Save the error XML content to the error file
                    ErrorExcel.Save(subFolderPath + ErrorFileName);
                    // True tells the caller that an error file now exists at the folder plus
                    // ErrorFileName.
                    return true;

                }

                // This is reached when no pair differed on any selected column. That includes the
                // case where no PAN is shared between the two groups, or where the staging file or
                // rule list is empty.
                return false;
            }
            catch (Exception Ex)
            {

                // Any failure, such as a missing file, a missing required attribute or a failed
                // save, reaches the caller as an exception instead of a false result.
                throw Ex;
            }
        }
    }
}
