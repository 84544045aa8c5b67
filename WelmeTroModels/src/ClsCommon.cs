using CommonClass;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.DirectoryServices;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using TaxonomyLoader;
using static ClsLogging;

namespace WelmeTro.Models
{   
    public class ClsCommon
    {
        /// <summary>
        /// To get the xsd element by href
        /// </summary>
        /// <param name="StrHref">It denotes the URL of the element.</param>
        /// <returns>Returns the xsd element by href</returns>
        public static XsdElement GetXsdElebyHref(string StrHref)
        {
            
            Hashtable hsXsd = new Hashtable();
            foreach (XsdSchema objSchema in TaxonomyManaging._DTS.XsdSchemas)
            {
                if (objSchema.Elements.Count > 0)
                {
                    foreach (XsdElement objXsdEle in objSchema.Elements)
                    {
                        if (objXsdEle.Id == StrHref)
                        {
                            return objXsdEle;
                        }
                    }
                }
                if (objSchema.SimpleTypes.Count > 0)
                {
                    foreach (var spType in objSchema.SimpleTypes)
                    {
                        if (spType.Id == StrHref)
                        {
                            return new XsdElement() { Id = spType.Id, Name = spType.Name };
                        }
                    }
                }
                
            }

            return null;
        }

        /// <summary>
        /// To get the label arc by Id
        /// </summary>
        /// <param name="StrId">It denotes the Id of the label arc.</param>
        /// <returns>Returns the label arc by Id</returns>
        public static LabelArc GetLabelArcById(string StrId)
        {
            foreach (LabelLinkbaseData label in TaxonomyManaging._DTS.LabelLinkbaseData)
            {
                foreach (LabelArc objLabelArc in label.LabelArcs)
                {
                    if (objLabelArc.FromHref.Split('#')[objLabelArc.FromHref.Split('#').Count() - 1] == StrId)
                    {
                        return objLabelArc;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// To get the label arc by Id
        /// </summary>
        /// <param name="StrId">It denotes the Id of the label arc.</param>
        /// <param name="StrPreferredLabel">It denotes the preferred label of the label arc.</param>
        /// <returns>Returns the label arc by Id</returns>
        public static LabelArc GetLabelArcById(string StrId, string StrPreferredLabel)
        {
            foreach (LabelLinkbaseData label in TaxonomyManaging._DTS.LabelLinkbaseData)
            {
                foreach (LabelArc objLabelArc in label.LabelArcs)
                {
                    if (objLabelArc.FromHref.Split('#')[objLabelArc.FromHref.Split('#').Count() - 1] == StrId
                        && objLabelArc.Role == StrPreferredLabel)
                    {
                        return objLabelArc;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// To check whether it's a scenario by hypercube name
        /// </summary>
        /// <param name="StrName">It denotes the name of the hypercube.</param>
        /// <returns>Returns whether it's a scenario by hypercube name</returns>
        public static bool GetIsScenarioByHypercubeName(string StrName)
        {
            bool IsScenario = false;
            foreach (DefinitionLinkbase objDefLb in TaxonomyManaging._DTS.DefinitionLinkbases)
            {
                foreach (DefinitionLink objDefLink in objDefLb.DefinitionLinks)
                {
                    foreach (DefinitionArc objDefArc in objDefLink.DefArcs)
                    {
                        if (objDefArc.ToLabel == StrName)
                        {
                            if (objDefArc.ContextElement == null)
                            {
                                IsScenario = false;
                            }
                            else
                            {
                                IsScenario = (objDefArc.ContextElement.ToUpper() == "SCENARIO");
                            }
                            continue;
                        }
                        if (objDefArc.Children.Count > 0)
                        {
                            GetIsScenarioByDefArc(objDefArc, StrName, ref IsScenario);
                        }
                    }
                }

            }
            return IsScenario;
        }

        /// <summary>
        /// To get the scenario by definition arc
        /// </summary>
        /// <param name="objDefArc">It denotes the Definition Arc.</param>
        /// <param name="StrName">It denotes the hypercube name.</param>
        /// <param name="IsScenario">It denotes whether the given data is of Scenario type</param>
        /// <returns>Returns whether it's a scenario by definition arc</returns>
        private static bool GetIsScenarioByDefArc(DefinitionArc objDefArc, string StrName, ref bool IsScenario)
        {
            if (objDefArc != null)
            {
                foreach (DefinitionArc objDefArcin in objDefArc.Children)
                {
                    if (objDefArcin.ToLabel == StrName)
                    {
                        IsScenario = objDefArcin.ContextElement != null && objDefArcin.ContextElement.ToUpper() == "SCENARIO";
                        continue;
                    }
                    if (objDefArcin.Children.Count > 0)
                    {
                        GetIsScenarioByDefArc(objDefArcin, StrName, ref IsScenario);
                    }
                }
            }
            return IsScenario;
        }

        /// <summary>
        /// To add dynamic code
        /// </summary>
        /// <param name="dt">It denotes the data table.</param>
        /// <param name="codeStartIndex">It denotes the code start index.</param>
        /// <returns>Returns the data table by adding dynamic code</returns>
        public static DataTable AddDynamicCode(DataTable dt, int codeStartIndex)
        {
            DataColumn dc = new DataColumn("Code", typeof(Int32));
            dt.Columns.Add(dc);
            foreach (DataRow dr in dt.Rows)
            {
                dr.SetField("Code", codeStartIndex++);
            }
            return dt;
        }

        /// <summary>
        /// To get the base item type of primary element
        /// </summary>
        /// <param name="complexType">It denotes the complex type of the primary element.</param>
        /// <returns>Returns the base item type of primary element</returns>
        public static string GetBaseItemTypeofPriElement(string complexType)
        {
            foreach (XsdSchema objSchema in TaxonomyManaging._DTS.XsdSchemas)
            {
                if (objSchema.ComplexTypes.Count > 0)
                {
                    foreach (ComplexTypeSimpleContent complexTypeElement in objSchema.ComplexTypes)
                    {
                        if (complexTypeElement.Name == complexType)
                        {
                            return complexTypeElement.BaseType.Split('/')[complexTypeElement.BaseType.Split('/').Length - 1].Split(':')[1];
                        }
                    }
                }
            }
            return complexType;
        }

        /// <summary>
        /// To calculate the date per type
        /// </summary>
        /// <param name="ParamDateTime">It denotes the date time.</param>
        /// <param name="ParamIntType">It denotes the integer type.</param>
        public void FunPriCalcDatePerType(ref DateTime ParamDateTime, int ParamIntType)
        {
            switch (ParamIntType)
            {
                case (int)ContextDateType.StartOfTheFirstMonthOfTheYear://Start of the first month of the year
                    ParamDateTime = new DateTime(ParamDateTime.Year, ParamDateTime.Month, 1);
                    break;
                case (int)ContextDateType.EndOfTheMonth://End of the month
                    ParamDateTime = new DateTime(ParamDateTime.Year, ParamDateTime.Month, DateTime.DaysInMonth(ParamDateTime.Year, ParamDateTime.Month));
                    break;
                case (int)ContextDateType.StartOfTheCalendarYear://Start of the calendar year
                    ParamDateTime = new DateTime(ParamDateTime.Year, 1, 1);
                    break;
                case (int)ContextDateType.StartOfTheQuarter://Start of the quarter
                    int IntMonth = 1;
                    switch (Convert.ToInt32(Math.Ceiling(ParamDateTime.Month / 3.0)))
                    {
                        case 1:
                            IntMonth = 1;
                            break;
                        case 2:
                            IntMonth = 4;
                            break;
                        case 3:
                            IntMonth = 7;
                            break;
                        case 4:
                            IntMonth = 10;
                            break;
                    }
                    ParamDateTime = new DateTime(ParamDateTime.Year, IntMonth, 1);
                    break;
                case (int)ContextDateType.StartOfTheFinancialYear://Start of the financial year
                    ParamDateTime = (ParamDateTime.Month < 4 ? new DateTime(ParamDateTime.Year - 1, 4, 1) : new DateTime(ParamDateTime.Year, 4, 1));
                    break;
                case (int)ContextDateType.EndOfTheFirstQuarter://End of the first quarter
                    ParamDateTime = (ParamDateTime.Month < 4 ? new DateTime(ParamDateTime.Year - 1, 10, 1) : new DateTime(ParamDateTime.Year, 10, 1));
                    break;
                case (int)ContextDateType.EndOfTheHalfYear://End of the half year
                    ParamDateTime = (ParamDateTime.Month > 8 || ParamDateTime.Month < 4) ? new DateTime(ParamDateTime.Month < 4 ? ParamDateTime.Year - 1 : ParamDateTime.Year, 9, 30) : new DateTime(ParamDateTime.Year, ParamDateTime.Month, DateTime.DaysInMonth(ParamDateTime.Year, ParamDateTime.Month));
                    break;
                case (int)ContextDateType.StartOfThirdQuarterOfTheCalendarYear://Start of the third quarter of the calendar year
                    ParamDateTime = (ParamDateTime.Month < 7) ? new DateTime(ParamDateTime.Year - 1, 7, 1) : new DateTime(ParamDateTime.Year, 7, 1);
                    break;
                case (int)ContextDateType.EndOfNextTheFinancialYear://End of the next financial year
                    ParamDateTime = ParamDateTime.Month < 4 ? new DateTime(ParamDateTime.Year - 1, 3, DateTime.DaysInMonth(ParamDateTime.Year, 3)) : new DateTime(ParamDateTime.Year, 3, DateTime.DaysInMonth(ParamDateTime.Year, 3));
                    break;
                case (int)ContextDateType.BiMonthlyEnd:
                    ParamDateTime = (ParamDateTime.Day > 15) ? new DateTime(ParamDateTime.Year, ParamDateTime.Month, DateTime.DaysInMonth(ParamDateTime.Year, ParamDateTime.Month)) : new DateTime(ParamDateTime.Year, ParamDateTime.Month, 15);
                    break;
                case (int)ContextDateType.BiMonthlyStart:
                    ParamDateTime = ((ParamDateTime.Day <= 15) ? new DateTime(ParamDateTime.Year, ParamDateTime.Month, 1) : new DateTime(ParamDateTime.Year, ParamDateTime.Month, 16));
                    break;
                case (int)ContextDateType.FortnightEnd:
                    ParamDateTime = FunPriGetLastFortnightlyDateOfMonth(ParamDateTime);
                    break;
                case (int)ContextDateType.FortnightStartPrevMonth:
                    ParamDateTime = FunPriGetLastFortnightlyDateOfMonth(ParamDateTime);
                    ParamDateTime = ParamDateTime.AddDays(-13);
                    break;
                case (int)ContextDateType.FortnightEndPrevMonth:
                    ParamDateTime = FunPriGetLastFortnightlyDateOfMonth(ParamDateTime);
                    ParamDateTime = ParamDateTime.AddDays(-14);
                    break;
                case (int)ContextDateType.FortnightStart2MonthsBack:
                    ParamDateTime = FunPriGetLastFortnightlyDateOfMonth(ParamDateTime);
                    ParamDateTime = ParamDateTime.AddDays(-27);
                    break;
                case (int)ContextDateType.FortnightEnd2MonthsBack:
                    ParamDateTime = FunPriGetLastFortnightlyDateOfMonth(ParamDateTime);
                    ParamDateTime = ParamDateTime.AddDays(-28);
                    break;
                case (int)ContextDateType.FortnightStart3MonthsBack:
                    ParamDateTime = FunPriGetLastFortnightlyDateOfMonth(ParamDateTime);
                    ParamDateTime = ParamDateTime.AddDays(-41);
                    break;
                case (int)ContextDateType.WeeklyStartFrom1Apr2017:
                    ParamDateTime = new DateTime(2017, 4, 1);
                    break;
                case (int)ContextDateType.FridayEnd:
                    ParamDateTime = GetLastFridayOfMonth(ParamDateTime);
                    break;
                case (int)ContextDateType.FridayStartPrevMonth:
                    ParamDateTime = GetLastFridayOfMonth(ParamDateTime.AddMonths(-1));
                    ParamDateTime = ParamDateTime.AddDays(1);
                    break;
                case (int)ContextDateType.FridayStart2MonthsBack:
                    ParamDateTime = GetLastFridayOfMonth(ParamDateTime.AddMonths(-2));
                    ParamDateTime = ParamDateTime.AddDays(1);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// To get the date
        /// </summary>
        /// <param name="ObjClsTagDetailRef">It denotes the details of the tags.</param>
        /// <param name="ObjXmlNodeRow">It denotes the row of the XML node.</param>
        /// <param name="PropPubDTAsOfDate">It denotes the date as specified above.</param>
        public void FunPriGetDate(ref ClsTagDetails ObjClsTagDetailRef, ClsMappingEle ObjXmlNodeRow, DateTime PropPubDTAsOfDate)
        {
            DateTime ParamDateTimeTo;
            DateTime ParamDateTimeFrom;
            DateTime ParamDateTimeTime;
            if (ObjClsTagDetailRef.PropPubStrPeriodType.ToUpper() == "INSTANT")
            {
                ObjClsTagDetailRef.PropPubDTDateFrom = "";
            }
            else
            {
                ParamDateTimeTime = PropPubDTAsOfDate.AddYears(ObjXmlNodeRow.PropPubIntFY);
                ParamDateTimeTime = ParamDateTimeTime.AddMonths(ObjXmlNodeRow.PropPubIntFM);
                ParamDateTimeFrom = ParamDateTimeTime.AddDays(ObjXmlNodeRow.PropPubIntFD);
                FunPriCalcDatePerType(ref ParamDateTimeFrom, ObjXmlNodeRow.PropPubIntFT);
                ObjClsTagDetailRef.PropPubDTDateFrom = ParamDateTimeFrom.ToString("yyyyMMdd");
            }
            ParamDateTimeTime = PropPubDTAsOfDate.AddYears(ObjXmlNodeRow.PropPubIntTY);
            ParamDateTimeTime = ParamDateTimeTime.AddMonths(ObjXmlNodeRow.PropPubIntTM);
            ParamDateTimeTo = ParamDateTimeTime.AddDays(ObjXmlNodeRow.PropPubIntTD);
            FunPriCalcDatePerType(ref ParamDateTimeTo, ObjXmlNodeRow.PropPubIntTT);
            ObjClsTagDetailRef.PropPubDTDateTo = ParamDateTimeTo.ToString("yyyyMMdd");
        }

        /// <summary>
        /// To get the last fortnightly date of the month
        /// </summary>
        /// <param name="dt">It denotes the date.</param>
        /// <returns>Returns the DateTime</returns>
        public DateTime FunPriGetLastFortnightlyDateOfMonth(DateTime dt)
        {
            DateTime startRef = new DateTime(2008, 1, 04);
            DateTime dtTime = new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month));
            TimeSpan dtSpan = dtTime.Subtract(startRef);
            while (dtSpan.TotalDays > 0)
            {
                if (dtSpan.TotalDays % 14 == 0)
                {
                    return dtTime;
                }
                dtTime = dtTime.AddDays(-1);
                dtSpan = dtTime.Subtract(startRef);
            }
            return dtTime;
        }

        /// <summary>
        /// To get the last friday of the month
        /// </summary>
        /// <param name="dt">It denotes the date.</param>
        /// <returns>Returns the DateTime</returns>
        public DateTime GetLastFridayOfMonth(DateTime dt)
        {
            DateTime FirstSunday = DateTime.MaxValue;
            DateTime dtTime = new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month));
            while (FirstSunday == DateTime.MaxValue)
            {
                if (FirstSunday == DateTime.MaxValue && dtTime.DayOfWeek == DayOfWeek.Friday)
                {
                    return dtTime;
                }
                dtTime = dtTime.AddDays(-1);
            }
            return dtTime;
        }

        /// <summary>
        /// To get the  alt text value
        /// </summary>
        /// <param name="isTBL">It denotes if it's TBL.</param> 
        /// <param name="xelementsAltText">It denotes the Xml element of alt text .</param>
        /// <param name="strDimName">It denotes the name of the dimension.</param>
        /// <returns>Returns the alt text value</returns>
        public static string FubPubGetAltTextValue(bool isTBL, IEnumerable<XElement> xelementsAltText, string strDimName)
        {
            string altText = string.Empty;
            IEnumerable<string> alttxts = null;
            if (xelementsAltText != null)
            {
                if (isTBL && strDimName.Split(':').Length > 1)
                {
                    alttxts = from d in xelementsAltText.Where(d => d.Attribute("Dim").Value == strDimName.Split(':')[1])
                              select d.Attribute("AltText").Value;
                }
                else
                {
                    alttxts = from d in xelementsAltText.Where(d => d.Attribute("Dim").Value == strDimName)
                              select d.Attribute("AltTxt").Value;
                }
                altText = alttxts != null && alttxts.Count() > 0 ? string.Join(",", alttxts.ToArray()) : string.Empty;
            }
            return altText;
        }

        /// <summary>
        /// To check whether the file is of secure excel type.
        /// </summary>
        /// <param name="uploadFile">It denotes the uploaded file.</param>
        /// <returns>Returns whether the file is of secure excel type.</returns>
        public static bool IsSecureExcelByMagicNumber(Microsoft.Extensions.FileProviders.IFileInfo uploadFile)
        {
            bool isExcelSignatureCheck = false;
            if (!bool.TryParse(Config.Get("FileSignatureCheckEnabled"), out isExcelSignatureCheck)) isExcelSignatureCheck = false;

            if (!isExcelSignatureCheck)
            {
                return true; // signature check is disabled
            }

            if (uploadFile == null || !uploadFile.Exists)
            {
                return false;
            }

            byte[] header = new byte[8];
            int bytesRead;
            using (Stream stream = uploadFile.CreateReadStream())
            {
                bytesRead = stream.ReadAtLeast(header, header.Length, false);
            }

            // Open XML workbooks (xlsx, xlsm, xlsb) are ZIP packages
            byte[] zipSignature = new byte[] { 0x50, 0x4B, 0x03, 0x04 };
            // Legacy workbooks (xls) are OLE2 compound documents
            byte[] oleSignature = new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

            bool isZip = bytesRead >= zipSignature.Length && header.Take(zipSignature.Length).SequenceEqual(zipSignature);
            bool isOle = bytesRead >= oleSignature.Length && header.Take(oleSignature.Length).SequenceEqual(oleSignature);
            return isZip || isOle;
        }

        /// <summary>
        /// To check whether the auto approval id applicable.
        /// </summary>
        /// <param name="ParamIntFormId">It denotes the int form id.</param>
        /// <returns>Returns whether the auto approval is applicable.</returns>
        public static bool IsAutoApprovalApplicable(string ParamIntFormId, bool isXBRLReturn)
        {
            string fileName = isXBRLReturn ? "XML_DisabledReturns.xml" : "XML_DisabledNXReturns.xml";
            string returnPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + fileName;
            if (File.Exists(returnPath))
            {
                XElement xelementNXautoApproved = XDocument.Load(returnPath).Descendants("Row").FirstOrDefault();
                if (xelementNXautoApproved != null && xelementNXautoApproved.Attribute("DisabledReturnIds") != null && !string.IsNullOrEmpty(xelementNXautoApproved.Attribute("DisabledReturnIds").Value))
                {
                    IEnumerable<string> arrformIds = xelementNXautoApproved.Attribute("DisabledReturnIds").Value.Split('|');
                    if (arrformIds.Contains(ParamIntFormId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// To check for any harmful characters
        /// </summary>
        /// <param name="toBeValidated">It denotes the string to be validated.</param>
        /// <returns>Returns whether the given string contains any harmful characters.</returns>
        public static bool HasValidCharacters(string toBeValidated)
        {
            bool hasValidCharacters = false;
            if (!string.IsNullOrWhiteSpace(toBeValidated))
            {
                string reqularExpression = @"^([A-Za-z0-9-_.:\\]*)$";
                string encodedString = HttpUtility.HtmlEncode(toBeValidated);
                hasValidCharacters = Regex.IsMatch(encodedString, reqularExpression);
            }
            return hasValidCharacters;
        }

        /// <summary>
        /// To get the ConnString For Excel
        /// </summary>
        /// <param name="appConfigKeyName">It denotes the appConfigKeyName.</param>
        /// <param name="datasourceFileName">It denotes the DatasourceFileName.</param>
        /// <returns>Returns the ConnString For Excel.</returns>
        public static string FunPubGetConnStringForExcel(string appConfigKeyName, string datasourceFileName)
        {
            string connString = string.Empty;

            if (!string.IsNullOrWhiteSpace(Config.Get(appConfigKeyName)))
            {
                connString = Config.Get(appConfigKeyName);
                DbConnectionStringBuilder csBuilder = new DbConnectionStringBuilder();
                csBuilder.ConnectionString = connString;

                // Some connection strings contain a data source placeholder.
                // Replace this placeholder with the full name to the file.
                if (!string.IsNullOrEmpty(datasourceFileName) &&
                    csBuilder.ContainsKey("Data Source") &&
                    csBuilder["Data Source"].ToString().Contains("{0}"))
                {
                    csBuilder["Data Source"] = datasourceFileName;
                }
                if (csBuilder.ContainsKey("Encrypt")) { csBuilder.Remove("Encrypt"); }
                connString = csBuilder.ConnectionString;
            }

            return connString;
        }

        #region Cryptography
        public static string DecryptMixedEncryption(string encryptedMessage)
        {
            string[] partsArray = encryptedMessage.Split(
              new string[] { "::" },
              System.StringSplitOptions.RemoveEmptyEntries);

            if (2 != partsArray.Length)
            {
                throw new InvalidDataException(
                  "Encrypted message not received in correct format.");
            }

            // decrypt cipher form and cipher key
            string decryptedcipherkey = ClsRSAOperations.RsaDecrypt(
              partsArray[1]);

            ClsSSLEncDec sslEncDecFile = new ClsSSLEncDec();
            return sslEncDecFile.OpenSSLDecrypt(partsArray[0], decryptedcipherkey);
        }

        public static string DecryptRsaEncrytion(string encryptedMessage)
        {
            string encryptedString;
            string[] splitMsgArray = encryptedMessage.Split(
              new string[] { "::" },
              System.StringSplitOptions.RemoveEmptyEntries);

            if (1 == splitMsgArray.Length)// no encryptedkey
            {
                encryptedString = splitMsgArray[0];
            }
            else if (2 == splitMsgArray.Length)
            {
                encryptedString = splitMsgArray[1];
            }
            else
            {
                throw new ArgumentException(
                  "Encrypted message not in correct format.");
            }

            return ClsRSAOperations.RsaDecrypt(encryptedString);
        }
        #endregion
    }
}
