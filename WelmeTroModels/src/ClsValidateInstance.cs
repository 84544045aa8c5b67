/*
 * Runs an external XBRL validator on an instance document and turns the XML reports it leaves into
 * one HTML error page. FunPubValidateInstance deletes the previous Error.xml and FormulaError.xml
 * in the per-id instance folder, builds the validator's flags from the ObjReturn switches, and
 * waits for the process with a configurable timeout. It requires a fresh Error.xml before passing
 * both report paths to FunPubErrorToHTML. That method appends one table per error section it
 * finds, writes the page beside the instance only when an error was flagged, and returns the
 * status object. SessionExtensions separately stores and reads objects in an ASP.NET Core session
 * as JSON strings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using CommonClass;


namespace WelmeTro.Models
{
    public static class SessionExtensions
    {
        // We can call ".SetObject" because ".SetObject" was declared with "this" in front of "ISession"
        public static void SetObject(this ISession session, string key, object value)
        {
            // The session holds only the JSON text, so a later GetObject must name a type whose
            // shape matches what was serialized here.
            session.SetString(key, JsonConvert.SerializeObject(value));
        }

        // We can call ".GetObject" because ".GetObject" was declared with "this" in front of "ISession"
        public static T GetObject<T>(this ISession session, string key)
        {
            string value = session.GetString(key);
            // A missing key yields default(T), so GetObject<int> on an absent key returns 0, the
            // same as a stored 0.
            return value == null ? default : JsonConvert.DeserializeObject<T>(value);
        }
    }

    /// <summary>
    /// Returned by FunPubErrorToHTML: IsHasError true comes with StrErrorFileName holding just the
    /// file name of the written HTML page, otherwise the name is an empty string.
    /// </summary>
    public class ClsValidationReturnStatus
    {
        public bool IsHasError { get; set; }
        public bool IsHasWarning { get; set; }
        public string StrErrorFileName { get; set; }
    }

    public class ClsValidateInstance
    {
        /// <summary>
        /// Validates the instance at instancePath for the form whose id is ObjReturn.PropPubIntId
        /// and returns the status built from the validator's reports; a timeout or a missing
        /// Error.xml ends in an exception instead of a status.
        /// </summary>
        public ClsValidationReturnStatus FunPubValidateInstance(string instancePath, ClsReturn ObjReturn)
        {
            try
            {
                // Report path is RepositoryPath + InstancePath + id + separator + Error.xml,
                // joined as plain strings, so the configured values must already end with a
                // separator. Deleting the old file matters because the check after the run treats
                // any existing Error.xml as this run's output.
                string strErrorFilePath = Config.Get("RepositoryPath") + Config.Get("InstancePath") + ObjReturn.PropPubIntId.ToString() +
                    Path.DirectorySeparatorChar + "Error.xml";

                //Delete error.xml if it exists
                if (File.Exists(strErrorFilePath))
                    File.Delete(strErrorFilePath);

                // FormulaError.xml is cleared for the same reason, so that a stale formula report
                // from an earlier run is not rendered.
                string strFormulaErrorFilePath = Config.Get("RepositoryPath") + Config.Get("InstancePath") + ObjReturn.PropPubIntId.ToString() +
                    Path.DirectorySeparatorChar + "FormulaError.xml";

                //Delete FormulaError.xml if it exists
                if (File.Exists(strFormulaErrorFilePath))
                    File.Delete(strFormulaErrorFilePath);

                string strMultiThreadExePath = Config.Get("XbrlValidatorExePath");
                string strConfFilePath = string.Empty;
                // The conf folder under the repository is passed to the validator as its last
                // argument.
                strConfFilePath = Config.Get("RepositoryPath") + "conf" + Path.DirectorySeparatorChar;
                string strCommand = string.Empty;

                if (ObjReturn.PropPubBoolIsRBIValidation)
                    strCommand = "-xbrl -rbi ";
                else
                    strCommand = "-xbrl ";

                // For example, RBI on, schema on and formula off gives "-xbrl -rbi -instance
                // -dimension -taxpath"; with schema off, "-schemaDisable" is sent instead of
                // "-dimension".
                if (ObjReturn.PropPubBoolIsSchCalcValidation && ObjReturn.PropPubBoolIsFormulaValidation)//Enabled Schema and Formula validation
                    strCommand += "-formula -instance -dimension -taxpath";
                else if (ObjReturn.PropPubBoolIsSchCalcValidation && !ObjReturn.PropPubBoolIsFormulaValidation)
                    strCommand += "-instance -dimension -taxpath";
                else if (!ObjReturn.PropPubBoolIsSchCalcValidation && ObjReturn.PropPubBoolIsFormulaValidation)
                    strCommand += "-schemaDisable -formula -instance -taxpath";
                else //Disable Schema and Formula Validation
                    strCommand += "-schemaDisable -instance -taxpath";

                Process myProcess = new Process();
                // Arguments are the instance path, the flag string and the conf folder, each
                // separated by one space.
                myProcess.StartInfo = new ProcessStartInfo(strMultiThreadExePath, instancePath + " " + strCommand + " " + strConfFilePath);
                // Redirecting standard output requires UseShellExecute to be false.
                myProcess.StartInfo.UseShellExecute = false;
                // Standard output is redirected and drained asynchronously so the pipe never fills.
                myProcess.StartInfo.RedirectStandardOutput = true;
                myProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                myProcess.StartInfo.CreateNoWindow = true;
                myProcess.Start();
                myProcess.BeginOutputReadLine();
                // Ten minutes is used when the setting is missing or not a whole number, because
                // int.Parse then throws and the empty catch keeps the default.
                int iValidatorTimeOutMinutes = 10;
                try
                {
                    iValidatorTimeOutMinutes = int.Parse(Config.Get("XValidatorTimeOutMinutes"));
                }
                catch { }
                // WaitForExit takes milliseconds, so the default gives 10 * 60 * 1000 = 600000; it
                // returns false when that time runs out with the process still alive.
                bool boolExited = myProcess.WaitForExit((iValidatorTimeOutMinutes * 60) * 1000);
                try
                {
                    // The process may end between the check and Kill, which then throws. The empty
                    // catch ignores this.
                    if (!myProcess.HasExited)
                        myProcess.Kill();
                }
                catch { }

                // A run that timed out or left no report is not treated as a passing result.
                if (!boolExited || !File.Exists(strErrorFilePath))
                    throw new Exception("The validator did not complete or did not produce a report.");

                // This reads the reports once the validator has finished.
                return FunPubErrorToHTML(instancePath, strErrorFilePath, strFormulaErrorFilePath, ObjReturn.PropPubIntId.ToString(), ObjReturn.PropPubBoolIsSchCalcValidation, ObjReturn.PropPubBoolIsFormulaValidation);
            }
            catch (Exception ex)
            {
                // Every failure, including the missing-report exception above, reaches the caller.
                throw ex;
            }
        }

        #region Convert Error XML to HTML

        /// <summary>
        /// Builds one HTML page from the schema report and, when formula validation is on, from the
        /// formula report. IsHasError collects whether any section found a problem and decides
        /// whether the page is written to disk.
        /// </summary>
        public ClsValidationReturnStatus FunPubErrorToHTML(string instancePath, string SchemaErrorFile, string FormulaErrorFile, string FormId, bool isSchemaEnabled, bool IsFormulaEnabled)
        {
            // The page starts with this style block and no html or body wrapper; every table
            // appended below relies on it for borders and header colours.
            string strHeader = "<style type='text/css'>\r\n                        table \r\n                        {\r\n                          border: solid 2px #e8eef4;\r\n                          border-collapse: collapse;\r\n                        }\r\n                        table td \r\n                        {\r\n                        text-align: left;\r\n                          padding: 5px;   \r\n                          border: solid 1px #e8eef4;\r\n                        }\r\n                        table th\r\n                        {\r\n                          padding: 6px 5px;\r\n                          text-align: left;\r\n                          background-color: rgb(203, 221, 243) ; \r\n                          border: solid 1px #e8eef4; \r\n                          color: rgb(4, 64, 140);\r\n                        }\r\n                     </style>";


            StringBuilder strHTML = new StringBuilder(strHeader);
            bool IsHasError = false;
            

            // A missing or zero-length report skips all four sections, leaving IsHasError false
            // unless the formula part sets it.
            if (File.Exists(SchemaErrorFile) && new FileInfo(SchemaErrorFile).Length != 0)
            {
                // XDocument.Load throws on malformed XML, and nothing here catches it.
                XDocument doc = XDocument.Load(SchemaErrorFile);

                // Warnings count as errors here: ErrorCount 0 with WarningCount 2 still sets the
                // flag. A missing count element or a non-numeric count makes this line throw.
                if (int.Parse(doc.Root.Element("ErrorCount").Value) != 0 || int.Parse(doc.Root.Element("WarningCount").Value) != 0)
                    IsHasError = true;

                // Any FORMULA element anywhere clears the flag set from the counts; the section
                // checks below can set it again.
                if (doc.Descendants("FORMULA").Count() > 0)
                {
                    IsHasError = false;
                }
                var schErrorLst = doc.Descendants("Schema");
                int i = 0;
                // A Schema element alone sets the flag, even if it holds no ElementName rows, and
                // only the first Schema element is listed.
                if (schErrorLst.Count() > 0)
                {
                    IsHasError = true;
                    strHTML.Append("<table class='table table-bordered tabled-hover' cellspacing='0' id='tblData'><thead><tr>");
                    foreach (var item in schErrorLst.First().Descendants("ElementName"))
                    {
                        // The header rows are written only before the first row, so a Schema
                        // element without ElementName children leaves a table with no heading.
                        if (i == 0)
                        {
                            strHTML.Append("<th colspan='2'>Schema Error(s)</th></tr>");
                            strHTML.Append("<tr><th>Line Number</th><th>Description</th></tr>");
                        }
                        // Line numbers and texts are HTML-encoded so that report content cannot
                        // break the page markup.
                        strHTML.AppendFormat("<tr><td>{0}</td><td>{1}</td></tr>", WebUtility.HtmlEncode(item.Attribute("linenumber").Value), WebUtility.HtmlEncode(item.Value));
                        i++;
                    }
                    strHTML.AppendLine("</tbody></table><br/><br/><br/>");
                }

                var cvErrorLst = doc.Descendants("XBRL");
                int j = 0;
                if (cvErrorLst.Count() > 0)
                {
                    IsHasError = true;
                    string err = "";
                    strHTML.Append("<table class='table table-bordered tabled-hover' cellspacing='0' id='tblData'><thead><tr>");
                    strHTML.Append("<th colspan='2'>Calculation  Error(s)</th></tr>");
                    // Only Error elements under the first XBRL element are listed, and j restarts
                    // for each one so every Error gets its own heading.
                    foreach (var item in cvErrorLst.First().Descendants("Error"))
                    {
                        j = 0;
                        foreach (var iitem in item.Descendants("ErrorDescription"))
                        {
                            // The heading repeats for each ErrorDescription until one of them has
                            // produced an ElementName row for this Error.
                            if (j == 0)
                            {
                                // The loop keeps only the last Description's text. When none
                                // exists, err still holds the text from the previous Error, so
                                // that text is shown again.
                                if (iitem.Descendants("Description").Any())
                                {
                                    foreach (var desc in iitem.Descendants("Description"))
                                    {

                                        err = desc.Value;

                                    }

                                }

                                // This row follows the colspan header row above without opening a
                                // new tr.
                                strHTML.Append("<th>Error</th><td>" + WebUtility.HtmlEncode(err) + "</td></tr>");

                                strHTML.Append("<tr><th>Line Number</th><th>Description</th></tr>");
                            }
                            foreach (var iiitem in iitem.Descendants("ElementName"))
                            {
                                strHTML.AppendFormat("<tr><td>{0}</td><td>{1}</td></tr>", WebUtility.HtmlEncode(iiitem.Attribute("linenumber").Value), WebUtility.HtmlEncode(iiitem.Value));
                                j++;
                            }
                        }
                    }
                    strHTML.AppendLine("</tbody></table><br/><br/><br/>");

                }

                // Dimension rows are gathered from the first Dimension element only.
                var DerrorLst = doc.Descendants("Dimension");
                int k = 0;
                if (DerrorLst.Count() > 0)
                {
                    IsHasError = true;
                    string desc = "";
                    strHTML.Append("<table class='table table-bordered tabled-hover' cellspacing='0' id='tblData'><thead><tr>");

                    foreach (var item in DerrorLst.First().Descendants("ErrorDescription"))
                    {
                        // k counts rows across all ErrorDescriptions, so the heading with its
                        // description is written again for each leading ErrorDescription that has
                        // no ElementName children, and never once a row exists.
                        if (k == 0)
                        {

                            if (item.Descendants("Description").Any())
                            {
                                foreach (var desce in item.Descendants("Description"))
                                {
                                    desc = desce.Value;
                                }
                            }

                            strHTML.Append("<th colspan='2'>Dimension Error(s)</th></tr>");
                            strHTML.Append("<th colspan='2'>" + WebUtility.HtmlEncode(desc) + "</th></tr>");
                            strHTML.Append("<tr><th>Line Number</th><th>Description</th></tr>");
                        }
                        foreach (var iitem in item.Descendants("ElementName"))
                        {
                            strHTML.AppendFormat("<tr><td>{0}</td><td>{1}</td></tr>", WebUtility.HtmlEncode(iitem.Attribute("linenumber").Value), WebUtility.HtmlEncode(iitem.Value));
                            k++;
                        }
                    }
                    strHTML.AppendLine("</tbody></table><br/><br/><br/>");
                }

                // RBI errors follow the same layout as the dimension table: one heading taken from
                // the last Description of the first ErrorDescription that yields rows.
                var rbiErrorLst = doc.Descendants("RBI");
                int l = 0;
                if (rbiErrorLst.Count() > 0)
                {
                    IsHasError = true;
                    string rbiDesc = "";
                    strHTML.Append("<table class='table table-bordered tabled-hover' cellspacing='0' id='tblData'><thead><tr>");

                    foreach (var rbiItem in rbiErrorLst.First().Descendants("ErrorDescription"))
                    {
                        if (l == 0)
                        {

                            if (rbiItem.Descendants("Description").Any())
                            {
                                foreach (var rbiDescNode in rbiItem.Descendants("Description"))
                                {
                                    rbiDesc = rbiDescNode.Value;
                                }
                            }

                            strHTML.Append("<th colspan='2'>RBI Error(s)</th></tr>");
                            strHTML.Append("<th colspan='2'>" + WebUtility.HtmlEncode(rbiDesc) + "</th></tr>");
                            strHTML.Append("<tr><th>Line Number</th><th>Description</th></tr>");
                        }
                        foreach (var rbiItem3 in rbiItem.Descendants("ElementName"))
                        {
                            strHTML.AppendFormat("<tr><td>{0}</td><td>{1}</td></tr>", WebUtility.HtmlEncode(rbiItem3.Attribute("linenumber").Value), WebUtility.HtmlEncode(rbiItem3.Value));
                            l++;
                        }
                    }
                    strHTML.AppendLine("</tbody></table><br/><br/><br/>");
                }
            }
            #region Check Formula Validations
            // The formula report is read only when formula validation was requested, even if an
            // older file were present.
            if (IsFormulaEnabled && File.Exists(FormulaErrorFile) && new FileInfo(FormulaErrorFile).Length != 0)
            {
                XDocument doc2 = XDocument.Load(FormulaErrorFile);
                var lstErrs = doc2.Descendants("assertion");
                bool isFirst = true;

                foreach (var item in lstErrs)
                {
                    // Only assertions whose summary falsecount is above zero are listed; a missing
                    // summary or falsecount attribute throws.
                    if (Convert.ToInt32(item.Element("summary").Attribute("falsecount").Value) > 0)
                    {
                        // isFirst makes the table open once, before the first failing assertion,
                        // and it later decides whether the table is closed.
                        if (isFirst)
                        {
                            strHTML.Append("<table class='table table-bordered tabled-hover' cellspacing='0' id='tblData'><thead><tr>");
                            strHTML.Append("<th colspan='8'>Formula Error(s)</th></tr>");
                            isFirst = false;
                        }

                        // Each failing assertion starts with its expression and precondition on
                        // one row of 3 + 1 + 3 + 1 = 8 columns.
                        strHTML.AppendFormat("<th>Expression</th><td colspan='3'>{0}</td>", WebUtility.HtmlEncode(item.Attribute("expression").Value));
                        strHTML.AppendFormat("<th>Precondition</th><td colspan='3'>{0}</td></tr>", WebUtility.HtmlEncode(item.Attribute("precondition").Value));
                        // k is the serial number shown in the Sr No column and restarts at 1 for
                        // each assertion.
                        int k = 1;
                        string strHeader2 = "<tr><th>Sr No</th><th>Name</th><th>Fact Name</th><th>Context Ref</th><th>Report Value</th><th>Line number</th><th>Unit</th><th>Decimal</th></tr>";
                        bool isHeader = true;
                        // With no result elements, the assertion's label is shown as the message
                        // and the assertion still counts as an error.
                        if (item.Descendants("result").Count() < 1)
                        {
                            strHTML.AppendFormat("<tr><th>Message</th><td colspan='7'>{0}</td></tr>", WebUtility.HtmlEncode(item.Attribute("label").Value));
                            IsHasError = true;
                        }
                        foreach (var status in item.Descendants("result"))
                        {
                            if (status.Attribute("value").Value == "false")
                            {
                                int j = 0;
                                IsHasError = true;
                                // The message and the column header are written once per
                                // assertion, before its first false result.
                                if (isHeader)
                                {
                                    if (status.Element("message") != null)
                                        strHTML.AppendFormat("<tr><th>Message</th><td colspan='7'>{0}</td></tr>", WebUtility.HtmlEncode(status.Element("message").Value));
                                    strHTML.Append(strHeader2);
                                    isHeader = false;
                                }

                                // continue also skips the k++ below, so a false result without var
                                // elements does not use up a serial number.
                                if (status.Descendants("var").Count() < 1) continue;

                                foreach (var node in status.Descendants("var"))
                                {
                                    foreach (var node1 in node.Descendants("value"))
                                    {
                                        // Only rows of the first var carry the serial number. If
                                        // the first var has two value elements, both rows show k,
                                        // and rows of later vars show a blank cell.
                                        if (j == 0)
                                            strHTML.AppendFormat("<tr><td>{0}</td>", k);
                                        else
                                            strHTML.AppendFormat("<tr><td>{0}</td>", "");
                                        strHTML.AppendFormat("<td>{0}</td>", WebUtility.HtmlEncode(node.Attribute("name").Value));

                                        // The three tests add exactly one cell per attribute, in
                                        // the order the attributes appear. The cells line up with
                                        // the Fact Name, Context Ref and following headers only
                                        // when the value element lists its attributes in that
                                        // order.
                                        foreach (var attribute in node1.Attributes())
                                        {
                                            if (attribute.Name == "factname")
                                                strHTML.AppendFormat("<td>{0}</td>", WebUtility.HtmlEncode(attribute.Value));
                                            if (attribute.Name == "contextref")
                                                strHTML.AppendFormat("<td>{0}</td>", WebUtility.HtmlEncode(attribute.Value));
                                            if (attribute.Name != "contextref" && attribute.Name != "factname")
                                                strHTML.AppendFormat("<td>{0}</td>", WebUtility.HtmlEncode(attribute.Value));

                                        }

                                        strHTML.Append("</tr>");
                                    }
                                    j++;
                                }
                            }
                            // k advances for true results as well. If result 1 is true and result
                            // 2 is false, the false one is numbered 2.
                            k++;
                        }
                        // An empty eight-column row separates one assertion's block from the next.
                        strHTML.Append("<tr><td colspan='8'></td></tr>");
                    }
                }

                // The table is closed only if at least one failing assertion opened it.
                if (!isFirst)
                {
                    strHTML.AppendLine("</tbody></table><br/><br/><br/>");
                }
            }
            #endregion

            ClsValidationReturnStatus objReturn = new ClsValidationReturnStatus();
            if (IsHasError)
            {
                objReturn.IsHasError = true;
                // The page is written beside the instance. For example, a path ending in
                // 42/Instance.xml becomes 42/FLXBRLError.html, and any existing file there is
                // overwritten.
                string strErrorFilePath = instancePath.Replace("Instance.xml", "FLXBRLError.html");
                // Only the bare file name is returned; callers combine it with their own folder.
                objReturn.StrErrorFileName = Path.GetFileName(strErrorFilePath);
                using (FileStream fs = File.Create(strErrorFilePath))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.Write(strHTML);
                    }

                }

            }
            else
            {
                // No page is written in this case, so a caller sees an empty file name.
                objReturn.IsHasError = false;
                objReturn.StrErrorFileName = "";
            }


            return objReturn;
        }
        #endregion
    }
}
