/*
 * Validates an XBRL instance through the ClsBushChatClient validator and turns its output into an
 * error flag plus, when errors exist, a tabbed HTML report beside the instance.
 * FunPubValidateInstance finds the taxonomy root with FunPubFilePath, builds the argument string,
 * puts the instance into a zip under a per-path mutex and calls the client. On success the
 * two-argument HasError extracts the matching output zip and checks the result CSVs. On any error
 * it has TabWiseHtmlMerger join the PRETTY HTML files. The one-argument HasError repeats the check
 * without HTML, and FunPubErrorToHTML zips an error folder from CSV paths it is given.
 */
using System.IO;
using System.IO.Compression;
using System.Threading;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using CommonClass;
using BushChatApiClient;
using System.Linq;
using WelmeTro.Controllers;

namespace WelmeTro.Models
{
    /// <summary>
    /// Holds no per-object state; the static token, base URL, argument and pretty-HTML fields below
    /// are shared by every caller.
    /// </summary>
    public class ClsValidateInstanceWithAPI
    {
        /// <summary>
        /// Validate the XBRL instance.
        /// </summary>
        /// <param name="instancePath">Path to XBRL instance</param>
        /// <param name="ObjReturn">Object of type ClsReturn</param>
        public ClsAPIValidationReturnStatus FunPubValidateInstance(string instancePath, ClsReturn ObjReturn)
        {
            // Any exception from the taxonomy lookup, zip update, client call or output parsing
            // propagates to the caller, so no partial status is returned.
            try
            {
                ClsAPIValidationReturnStatus ret = new ClsAPIValidationReturnStatus();
                string validationInputS3Path = instancePath.Replace(".xml", ".zip");
                // The bare file name is both the entry name inside the zip and the name handed to
                // the client, so the two stay identical.
                string fileName = Path.GetFileName(instancePath);
                string dirName = Path.GetDirectoryName(instancePath);
                string reportName = Path.GetFileNameWithoutExtension(instancePath);
                string formxbrldescrepancyFilePath = string.Empty;
                string ReturnForTblRendering = CommonClass.Config.Get("ReturnForTblRendering");
                string tableNode = string.Empty;
                string confPath = string.Empty;
                // Configured repository path plus "conf/"; the taxonomy search below walks this
                // whole tree.
                confPath = CommonClass.Config.Get("RepositoryPath") + "conf/";
                string taxonomyFilePath = string.Empty;
                Mutex mut = null;

                // Searches the conf tree for a file whose path ends with the href, with slashes
                // turned into backslashes, and keeps the folder part in front of it. For href
                // eu/fr/mod.xsd and a file C:\repo\conf\tax\eu\fr\mod.xsd, taxonomyFilePath
                // becomes C:\repo\conf\tax\.
                FunPubFilePath(confPath, ref taxonomyFilePath, ObjReturn.PropPubStrHref.Replace("/", "\\"));
                // When the search finds nothing, taxonomyFilePath stays empty and only the bare
                // href is tested. A missing taxonomy then normally ends here with
                // FileNotFoundException, before any zip or client work.
                if (!File.Exists(taxonomyFilePath + ObjReturn.PropPubStrHref))
                {
                    throw new FileNotFoundException("Taxonomy File Path for return id:- " + ObjReturn.PropPubIntId.ToString() + " for xsd file" + ObjReturn.PropPubStrHref + " is not found.");
                }

                // Builds a comma-separated level list. With formula validation on it ends as
                // XBRL,DIMENSION,formula,table -tr HTML, and without it as XBRL,DIMENSION,table
                // -tr HTML.
                string validationLevel = "XBRL,DIMENSION";
                // define parameters for BushChat validation 
                if (ObjReturn.PropPubBoolIsFormulaValidation)
                {
                    validationLevel += ",formula";
                }
                string ScaleFileName = string.Empty;
                validationLevel += ",table -tr HTML";

                // The scale file is keyed by return id: id 42 gives RepositoryPath + ScalePath +
                // 42.txt.
                ScaleFileName = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("ScalePath") + ObjReturn.PropPubIntId.ToString() + ".txt";

                ClsValidationParam helper = new ClsValidationParam();
                helper.ValidatonParam = @arguments;
                // The -ts option and scale file are added only when that file exists, giving e.g.
                // -sp XBRL,DIMENSION,table -tr HTML -ts <scale file> -u "<taxonomy folder>" -nxT.
                // Without the file the string is the same minus -ts and its path.
                if (File.Exists(ScaleFileName))
                {
                    helper.ValidatonParam = " -sp " + validationLevel + " -ts " + ScaleFileName + " -u \"" + taxonomyFilePath + "\"" + tableNode + " -nxT";
                }
                else
                {
                    helper.ValidatonParam = " -sp " + validationLevel + " -u \"" + taxonomyFilePath + "\"" + tableNode + " -nxT";
                }

                //every thread will execute it serial manner.
                mut = ParallalOperations.AcquireMutex(validationInputS3Path);
                // The archive is changed only while the mutex for this zip path is held, and
                // finally releases it even when opening or writing throws; the client call below
                // runs after the release.
                try
                {
                    // Update mode opens the archive, or creates it when it is missing, so the
                    // first validation of an instance needs no existing zip; other entries already
                    // in it are kept.
                    using (var zipFile = ZipFile.Open(validationInputS3Path, ZipArchiveMode.Update))
                    {
                        // Entries with this name are removed first because CreateEntryFromFile
                        // adds a new entry even when one with the same name exists. ToList
                        // snapshots them so deleting does not change Entries while it is
                        // enumerated.
                        foreach (var oldEntry in zipFile.Entries.Where(e => e.FullName == fileName).ToList())
                        {
                            oldEntry.Delete();
                        }
                        zipFile.CreateEntryFromFile(instancePath, fileName);
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
                finally
                {
                    ParallalOperations.ReleaseMutex(mut);
                }

                // Passes the shared token and base URL, the zip path, entry name, return id,
                // argument string and the "true" pretty-HTML flag. The returned success flag and
                // warning count drive the status below.
                ClsVIResponce ret1 = ClsBushChatClient.ValidateInstace(token, validationInputS3Path, fileName,  ObjReturn.PropPubIntId.ToString(), baseUrl, helper.ValidatonParam, generatePrettyHtmls);
                // A failed call leaves IsHasError true with no report name; the output zip is read
                // only after a successful call.
                ret.IsHasError = !ret1.IsSuccess;
                if (ret1.IsSuccess)
                {
                    // The output zip is expected next to the input with _Instance.zip swapped for
                    // _BushChatOut.zip, e.g. R1_Instance.zip becomes R1_BushChatOut.zip; the
                    // instance name must end in _Instance.xml for this swap to apply.
                    bool IsHasError = HasError(validationInputS3Path.Replace("_Instance.zip", "_BushChatOut.zip"), instancePath);
                    if (IsHasError)
                    {
                        // A successful call whose output holds no errors leaves IsHasError false
                        // and the warning flag unset, whatever warningCount says.
                        ret.IsHasError = IsHasError;
                        string _id = ret1.requestId;
                        string BushChatOut = Path.GetFileName(validationInputS3Path).Replace("_Instance.zip", "_BushChatOut.zip");

                        // This is the report TabWiseHtmlMerger wrote: zip R1_Instance.zip gives
                        // R1_Instance.html, the same name the merger derives from R1_Instance.xml
                        // in the instance folder.
                        ret.StrErrorFileName =  Path.GetFileName(validationInputS3Path).Replace(".zip", "") + ".html";
                        if (ret1.warningCount > 0)
                        {
                            ret.IsHasWarning = true;
                        }
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Method to get taxonomy path
        /// </summary>
        public void FunPubFilePath(string sDir, ref string StrPath, string StrFileName)
        {
            // Scans this folder's files before recursing, stopping at the first file here whose
            // full path ends with the name; EndsWith compares case-sensitively.
            foreach (string d in Directory.GetFiles(sDir))
            {
                if (d.EndsWith(StrFileName))
                {
                    // Removing the relative name leaves the root folder with its trailing
                    // separator; Replace removes every occurrence of the name, not only the
                    // suffix.
                    StrPath = d.Replace(StrFileName, "");
                    break;
                }
            }

            // Recursion into every subfolder continues after a match, so a later match overwrites
            // StrPath and the last hit in depth-first order wins; GetFiles and GetDirectories do
            // not guarantee their result order.
            foreach (string d in Directory.GetDirectories(sDir))
            {
                FunPubFilePath(d, ref StrPath, StrFileName);
            }
        }

        /// <summary>
        /// Returns true when the validator's output zip reports any schema, XBRL or formula
        /// problem. In that case it also writes the merged HTML report next to instancePath.
        /// </summary>
        public bool HasError(string bushchatOutZip, string instancePath) {

            // The target folder is the zip path minus .zip, e.g. C:\out\R1_BushChatOut.zip
            // extracts to C:\out\R1_BushChatOut; every ".zip" in the path is removed.
            string bushchatOutZipdir = bushchatOutZip.Replace(".zip", string.Empty);
            // Extraction fails if files with the same names already exist in the target folder, so
            // any earlier output folder is removed first.
            if (Directory.Exists(bushchatOutZipdir))
            {
                Directory.Delete(bushchatOutZipdir, true);
            }
            // Throws when the output zip does not exist, and that exception then ends
            // FunPubValidateInstance.
            ZipFile.ExtractToDirectory(bushchatOutZip, bushchatOutZipdir);

            List<string> lstErrorFiles = new List<string>();

            // These result files are expected at the top of the extracted folder; any of them may
            // be absent and is then skipped.
            string xbrlSchemaCsv = bushchatOutZipdir + Path.DirectorySeparatorChar + "XBRL_SCHEMA.csv";
            string xbrlCsv = bushchatOutZipdir + Path.DirectorySeparatorChar + "XBRL.csv";
            string formulaCsv = bushchatOutZipdir + Path.DirectorySeparatorChar + "FORMULA.csv";
            string formulaOutCsv = bushchatOutZipdir + Path.DirectorySeparatorChar + "FORMULAout.csv"; 

            // list of CSV files generated during validation .
            string[] files = Directory.GetFiles(bushchatOutZipdir + Path.DirectorySeparatorChar , "*.csv");
            foreach(var file in files)
            {
                lstErrorFiles.Add(file);
            }

            // Extracting inner result
            var XBRL_ERROR_MESSAGES = new List<string>();
            var SCHEMA_ERROR_MESSAGES = new List<string>();
            var FORMULA_ERROR_MESSAGES = new List<string>();

            // validation output folder.
            string valOut = bushchatOutZipdir + Path.DirectorySeparatorChar + "PRETTY" + Path.DirectorySeparatorChar;
            // isOutputErorr marks that the current FORMULAout.csv block opened with an error
            // header; isformulaEror records that such a block closed with a nonzero count.
            bool isformulaEror = false;
            bool isOutputErorr = false;
            var line = string.Empty;

            // Every line of XBRL_SCHEMA.csv, XBRL.csv or FORMULA.csv counts as a message, so a
            // single line of any kind, even a header, makes the result an error. An absent or
            // empty file counts as none.
            if (File.Exists(xbrlSchemaCsv))
            {
                using (StreamReader r = new StreamReader(File.OpenRead(xbrlSchemaCsv)))
                {
                    string xbrlSchemaCsvString = string.Empty;
                    while (!r.EndOfStream)
                    {
                        xbrlSchemaCsvString = r.ReadLine();
                        SCHEMA_ERROR_MESSAGES.Add(xbrlSchemaCsvString);
                    }
                }
            }
            if (File.Exists(xbrlCsv))
            {
                using (StreamReader r = new StreamReader(File.OpenRead(xbrlCsv)))
                {
                    string xbrlCsvString = string.Empty;
                    while (!r.EndOfStream)
                    {
                        xbrlCsvString = r.ReadLine();
                        XBRL_ERROR_MESSAGES.Add(xbrlCsvString);
                    }
                }
            }
            if (File.Exists(formulaCsv))
            {
                using (StreamReader r = new StreamReader(File.OpenRead(formulaCsv)))
                {
                    string formulaCsvString = string.Empty;
                    while (!r.EndOfStream)
                    {
                        formulaCsvString = r.ReadLine();
                        FORMULA_ERROR_MESSAGES.Add(formulaCsvString);
                    }
                }
            }
            if (File.Exists(formulaOutCsv))
            {
                using (StreamReader r = new StreamReader(File.OpenRead(formulaOutCsv)))
                {
                    string formulaOutCsvString = string.Empty;
                    while (!r.EndOfStream)
                    {
                        formulaOutCsvString = r.ReadLine();
                        // A header line opens a block, which is an error block when the seventh
                        // ##-separated field is exactly ERROR or Error. Example:
                        // Header##a##b##c##d##ERROR##ERROR splits into seven parts with tp[6] =
                        // ERROR; later headers are ignored while the flag is set.
                        if (formulaOutCsvString.Contains("Header##") && formulaOutCsvString.Contains("ERROR##") && !isOutputErorr)
                        {
                            var tp = formulaOutCsvString.Split(new[] { "##" }, StringSplitOptions.None);
                            if (tp.Length >= 7)
                            {
                                if (tp[6] == "ERROR" || tp[6] == "Error")
                                {
                                    isOutputErorr = true;
                                }
                            }
                        }
                        if (formulaOutCsvString.Contains("Footer##"))
                        {
                            var tpfooter = formulaOutCsvString.Split(new[] { "##" }, StringSplitOptions.None);
                            // A footer closes the block. After an error header, a third field
                            // above zero, e.g. Footer##x##3, fails the formula check and stops
                            // reading. A non-numeric third field makes Convert.ToInt32 throw
                            // FormatException.
                            if (tpfooter.Length >= 3 && Convert.ToInt32(tpfooter[2]) > 0 && isOutputErorr)
                            {
                                isformulaEror = true;
                                break;
                            }
                            // Any other footer clears the flag, so a count only counts against the
                            // block it closes.
                            isOutputErorr = false;
                        }
                    }
                }

            }

            // Any collected message or failed formula block makes the result true, and only then
            // is the HTML report built.
            if (SCHEMA_ERROR_MESSAGES.Count > 0 || XBRL_ERROR_MESSAGES.Count > 0 || FORMULA_ERROR_MESSAGES.Count > 0 || isformulaEror)
            {
                // Merges the files of the extracted PRETTY folder; the report is written next to
                // the instance, not into the output folder.
                TabWiseHtmlMerger(valOut, Path.GetFileName(bushchatOutZipdir), instancePath);
                return true;
            }

            return false;
        }


            /// <summary>
            /// Builds one HTML page with a tab per file in HtmlMergePath and writes it beside
            /// InstancePath.
            /// </summary>
            public void TabWiseHtmlMerger(string HtmlMergePath,string Filename,string InstancePath)
        {
            string strHtmlSource = string.Empty;
            // Every file in the folder becomes a tab, whatever its extension; a missing folder
            // makes GetFiles throw DirectoryNotFoundException.
            string[] filesFullPath = System.IO.Directory.GetFiles(HtmlMergePath);
            strHtmlSource = "<Body>";
            strHtmlSource = strHtmlSource + "<div class=\"container\">";
            strHtmlSource = strHtmlSource + "<div id=\"report\">";
            strHtmlSource = strHtmlSource + "<div class=\"row\">";
            strHtmlSource = strHtmlSource + "<br><Center><h3>iDeal Validation Output</h3></center><br>";
            strHtmlSource = strHtmlSource + "<div class=\"col-md-12\">";
            strHtmlSource = strHtmlSource + "<div class=\"panel with-nav-tabs panel-info\">";
            strHtmlSource = strHtmlSource + "<div class=\"panel - heading\">";
            strHtmlSource = strHtmlSource + "<ul class=\"nav nav-tabs\">";
            int i = 0;
            
            // Tabs are numbered from 1 and the first is marked active; the number is the anchor
            // that each link targets.
            foreach (string s in filesFullPath)
            {            
                string fileNameWithoutExtn = Path.GetFileName(s);
                i = i + 1;

                // The tab label is the file name minus .html, e.g. XBRL.html shows as XBRL;
                // Replace drops every ".html" in the name.
                if (fileNameWithoutExtn.Contains(".html"))
                {
                    fileNameWithoutExtn = fileNameWithoutExtn.Replace(".html", "");
                }
                if (i == 1)
                {
                    strHtmlSource = strHtmlSource + "<li class=\"active\"><a href=\"#" + i.ToString() + "\" data-toggle=\"tab\">" + fileNameWithoutExtn + "</a></li>";
                }
                else
                {
                    strHtmlSource = strHtmlSource + "<li><a href=\"#" + i.ToString() + "\" data-toggle=\"tab\">" + fileNameWithoutExtn + "</a></li>";
                }
            }
            strHtmlSource = strHtmlSource + "</ul>";
            strHtmlSource = strHtmlSource + "</div>";
            strHtmlSource = strHtmlSource + "<div class=\"panel-body\">";
            strHtmlSource = strHtmlSource + "<div class=\"tab-content\">";
            int j = 0;
            // Walks the same array in the same order as the tab loop, so pane id j matches link #i
            // for each file.
            foreach (string s in filesFullPath)
            {
                // The file's text is inserted as-is, so each file is expected to be an HTML
                // fragment.
                string HTMLTABLE = System.IO.File.ReadAllText(s);

                j = j + 1;
                if (j == 1)
                {
                    strHtmlSource = strHtmlSource + "<div class=\"tab-pane fade in active\" id=\"" + j.ToString() + "\">" + HTMLTABLE + "</div>";
                }
                else
                {
                    strHtmlSource = strHtmlSource + "<div class=\"tab-pane fade\" id=\"" + j.ToString() + "\">" + HTMLTABLE + "</div>";
                }
            }
            strHtmlSource = strHtmlSource + " </div>";
            strHtmlSource = strHtmlSource + "</div>";
            strHtmlSource = strHtmlSource + "</div>";
            strHtmlSource = strHtmlSource + "</div>";
            strHtmlSource = strHtmlSource + "</div>";
            strHtmlSource = strHtmlSource + "</div>";
            strHtmlSource = strHtmlSource + "</div>";
            strHtmlSource = strHtmlSource + "</div>";
            strHtmlSource = strHtmlSource + "</div>";


            /***************JS FILE INCLUDED FOR REPORT ******************************/
            var jsStr = "<script>if(\"undefined\"==typeof style){var css=\"\\n\\n.formulaErrorTest{padding-left: 1em;\\n        text-overflow: ellipsis;\\n        color: #ce7806;\\n}\\n.table{margin-bottom:10px;font-size:1.1rem;border:.1em solid #ddd!important;border-collapse:collapse}.formulaErrorTitle{cursor:pointer}.msgDetails{font-size:90%;color:#a00000}.hide{display:none}.reveal{display:table-row;transition:all .3s}.msgResult{text-align:center;text-transform:uppercase}.msgHead{background-color:#e4e4e4!important;color:#000;font-size:105%}.badge{float:right;margin-top:auto;margin-bottom:auto;border-radius:8px;color:#1a206e;z-index:+10;max-height:1.5em}a[data-toggle=collapse]{color:#000}.calcDetailsRow td:nth-child(3),.calcDetailsRow td:nth-child(4){text-align:right;padding-right:10px}.calcDetailsRow td:nth-child(2){text-align:center}.msgBodyCell{border-right:1px solid #fff!important}.headerCell{border-top:1px solid ivory!important;border-right:1px solid #fff!important;background-color:#7c7c7c;color:#fff;text-align:center;min-width:50px}.msgBody{border-bottom:10px solid #fff!important}\\n.panel-heading{display:grid;grid-template-columns:96% 4% }\\n.formula-panel-heading{display:grid;grid-template-columns:0.1fr 2.8fr 0.1fr}.panel-heading:hover{cursor:pointer}.panel-default>.panel-heading .badge{background-color:#d12e2b}.badge-warning{background-color:#f69c0c!important;color:#fff}.badge-danger{background-color:#d12e2b!important;color:#fff}.badge-ok{background-color:#8dba3a;color:#fff}.table.table-condensed{border:0!important;background-color:#eaf0fb}.table>tbody>tr>td{border-top:0;border-bottom:0}.calcRelHeader{font-weight:600}.table-striped>tbody>tr:nth-of-type(odd){background-color:#d2e6ff}.panel-body{padding:10px!important}#request-id{font-size:.8em;position:relative;z-index:1;float:right;padding:.4em;color:#2f2e2e;background-color:#eee;border-bottom-left-radius:1em;border-bottom-right-radius:1em}#request-id:hover{cursor:pointer;color:#ba7000}.info{text-align:right;padding:.5em;margin-left:1em;display:block}.info-box{width:.6em;height:.6em;display:inline-block}.info-box-desc{font-size:.8em;padding:3px}#ok{background-color:#8dba3a}#warn{background-color:#f69c0c}#error{background-color:#d12e2b}#download-report{background:0 0;border:none;color:#0c22f6;font-weight:600;text-decoration:underline}#overlayIframe{width:100%;min-height:80vh;background-color:#fff}#overlay{padding:4em}\";head=document.head||document.getElementsByTagName(\"head\")[0],style=document.createElement(\"style\"),head.appendChild(style),style.type=\"text/css\",style.styleSheet?style.styleSheet.cssText=css:style.appendChild(document.createTextNode(css))}for(node of(\"undefined\"==typeof findAncestor&&(findAncestor=function(e,o){for(;(e=e.parentElement)&&!e.classList.contains(o););return e}),\"undefined\"==typeof formulaErrorTitleHandler&&(formulaErrorTitleHandler=function(e){var o=findAncestor(e.target,\"table-condensed\").getElementsByClassName(\"hide\");if(o.length>0)for(;o.length>0;)o[0].classList.add(\"reveal\"),o[0].classList.remove(\"hide\");else for(o=findAncestor(e.target,\"table-condensed\").getElementsByClassName(\"reveal\");o.length>0;)o[0].classList.add(\"hide\"),o[0].classList.remove(\"reveal\")}),document.querySelectorAll(\".formulaErrorTitle\")))node.addEventListener(\"click\",formulaErrorTitleHandler);let nodes=document.querySelectorAll(\".panel.panel-default\");for(node of nodes){0==parseInt(node.querySelector(\".badge\").innerHTML)&&node.parentNode.removeChild(node)}<" + "/script>";
            // The appended script adds its stylesheet once. It makes each .formulaErrorTitle
            // toggle the hidden detail rows of its table between hide and reveal, and removes
            // every .panel.panel-default whose badge reads 0.
            strHtmlSource = strHtmlSource + jsStr;
            strHtmlSource = strHtmlSource + "</Body>";
            // The output path is the instance path minus .xml plus .html, e.g.
            // D:\in\R1_Instance.xml gives D:\in\R1_Instance.html; WriteAllText replaces any
            // earlier report.
            string htmlFileName = InstancePath.Replace(".xml", "") + ".html";
            System.IO.File.WriteAllText(htmlFileName, strHtmlSource);
            
        }               

        /// <summary>
        /// Runs the same extraction and checks as the two-argument HasError but writes no HTML and
        /// needs no PRETTY folder; only the true or false result comes out.
        /// </summary>
        public bool HasError(string bushchatOutZip)
        {

            string bushchatOutZipdir = bushchatOutZip.Replace(".zip", string.Empty);
            if (Directory.Exists(bushchatOutZipdir))
            {
                Directory.Delete(bushchatOutZipdir, true);
            }
            ZipFile.ExtractToDirectory(bushchatOutZip, bushchatOutZipdir);



            string xbrlSchemaCsv = bushchatOutZipdir + Path.DirectorySeparatorChar + "XBRL_SCHEMA.csv";
            string xbrlCsv = bushchatOutZipdir + Path.DirectorySeparatorChar + "XBRL.csv";
            string formulaCsv = bushchatOutZipdir + Path.DirectorySeparatorChar + "FORMULA.csv";
            string formulaOutCsv = bushchatOutZipdir + Path.DirectorySeparatorChar + "FORMULAout.csv";

            // Extracting inner result
            var XBRL_ERROR_MESSAGES = new List<string>();
            var SCHEMA_ERROR_MESSAGES = new List<string>();
            var FORMULA_ERROR_MESSAGES = new List<string>();

            bool isformulaEror = false;
            bool isOutputErorr = false;
            var line = string.Empty;

            if (File.Exists(xbrlSchemaCsv))
            {
                using (StreamReader r = new StreamReader(File.OpenRead(xbrlSchemaCsv)))
                {
                    string xbrlSchemaCsvString = string.Empty;
                    while (!r.EndOfStream)
                    {
                        xbrlSchemaCsvString = r.ReadLine();
                        SCHEMA_ERROR_MESSAGES.Add(xbrlSchemaCsvString);
                    }
                }
            }
            if (File.Exists(xbrlCsv))
            {
                using (StreamReader r = new StreamReader(File.OpenRead(xbrlCsv)))
                {
                    string xbrlCsvString = string.Empty;
                    while (!r.EndOfStream)
                    {
                        xbrlCsvString = r.ReadLine();
                        XBRL_ERROR_MESSAGES.Add(xbrlCsvString);
                    }
                }
            }
            if (File.Exists(formulaCsv))
            {
                using (StreamReader r = new StreamReader(File.OpenRead(formulaCsv)))
                {
                    string formulaCsvString = string.Empty;
                    while (!r.EndOfStream)
                    {
                        formulaCsvString = r.ReadLine();
                        FORMULA_ERROR_MESSAGES.Add(formulaCsvString);
                    }
                }
            }
            if (File.Exists(formulaOutCsv))
            {
                using (StreamReader r = new StreamReader(File.OpenRead(formulaOutCsv)))
                {
                    string formulaOutCsvString = string.Empty;
                    while (!r.EndOfStream)
                    {
                        formulaOutCsvString = r.ReadLine();
                        if (formulaOutCsvString.Contains("Header##") && formulaOutCsvString.Contains("ERROR##") && !isOutputErorr)
                        {
                            var tp = formulaOutCsvString.Split(new[] { "##" }, StringSplitOptions.None);
                            if (tp.Length >= 7)
                            {
                                if (tp[6] == "ERROR" || tp[6] == "Error")
                                {
                                    isOutputErorr = true;
                                }
                            }
                        }
                        if (formulaOutCsvString.Contains("Footer##"))
                        {
                            var tpfooter = formulaOutCsvString.Split(new[] { "##" }, StringSplitOptions.None);
                            if (tpfooter.Length >= 3 && Convert.ToInt32(tpfooter[2]) > 0 && isOutputErorr)
                            {
                                isformulaEror = true;
                                break;
                            }
                            isOutputErorr = false;
                        }
                    }
                }

            }

            // True when any of the three CSVs holds a line or a formula block failed; false
            // otherwise.
            if (SCHEMA_ERROR_MESSAGES.Count > 0 || XBRL_ERROR_MESSAGES.Count > 0 || FORMULA_ERROR_MESSAGES.Count > 0)
            {
                return true;
            }
            else
            {
                if (isformulaEror)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Decides the status from CSV paths supplied by the caller. On error it zips a report
        /// folder under the form's instance directory, and schema errors take priority over formula
        /// errors.
        /// </summary>
        public ClsAPIValidationReturnStatus FunPubErrorToHTML(string instancePath,string XRBLErrorCSV, string SchemaErrorCSV, string FormulaErrorCSV, string FormulaOutErrorCSV, string FormId, bool isSchemaEnabled, bool IsFormulaEnabled)
        {
            ClsAPIValidationReturnStatus retValidate = new ClsAPIValidationReturnStatus();
            List<string> SCHEMA_ERROR_MESSAGES = new List<string>();
            List<string> XBRL_ERROR_MESSAGES = new List<string>();
            List<string> FORMULA_ERROR_MESSAGES = new List<string>();
            bool isFormulaError = false;
            string ErrorzipFileName=string.Empty;

            if (File.Exists(SchemaErrorCSV))
            {
                using (StreamReader r = new StreamReader(File.OpenRead(SchemaErrorCSV)))
                {
                    string xbrlSchemaCsvString = string.Empty;
                    while (!r.EndOfStream)
                    {
                        xbrlSchemaCsvString = r.ReadLine();
                        SCHEMA_ERROR_MESSAGES.Add(xbrlSchemaCsvString);
                    }
                }
            }
            if (File.Exists(XRBLErrorCSV))
            {
                using (StreamReader r = new StreamReader(File.OpenRead(XRBLErrorCSV)))
                {
                    string xbrlCsvString = string.Empty;
                    while (!r.EndOfStream)
                    {
                        xbrlCsvString = r.ReadLine();
                        XBRL_ERROR_MESSAGES.Add(xbrlCsvString);
                    }
                }
            }
            if (File.Exists(FormulaErrorCSV))
            {
                using (StreamReader r = new StreamReader(File.OpenRead(FormulaErrorCSV)))
                {
                    string formulaCsvString = string.Empty;
                    while (!r.EndOfStream)
                    {
                        formulaCsvString = r.ReadLine();
                        FORMULA_ERROR_MESSAGES.Add(formulaCsvString);
                    }
                }
            }
            if (File.Exists(FormulaOutErrorCSV))
            {
                using (StreamReader r = new StreamReader(File.OpenRead(FormulaOutErrorCSV)))
                {
                    string formulaOutCsvString = string.Empty;
                    while (!r.EndOfStream)
                    {
                        formulaOutCsvString = r.ReadLine();
                        // Any footer with a third field above zero counts as a formula error here;
                        // unlike HasError, no error header is required first.
                        if (formulaOutCsvString.Contains("Footer##"))
                        {
                            var tpfooter = formulaOutCsvString.Split(new[] { "##" }, StringSplitOptions.None);
                            if (tpfooter.Length >= 3 && Convert.ToInt32(tpfooter[2]) > 0)
                            {
                                isFormulaError = true;
                                break;
                            }

                        }
                    }
                }

            }

            // Report folders live under RepositoryPath + InstancePath + FormId, and the zip takes
            // the instance name, e.g. R1.xml gives R1.zip in that folder.
            var dir = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InstancePath") + FormId;
            string fileName = Path.GetFileNameWithoutExtension(instancePath);
            // With schema checking on, lines in any of the three CSVs zip the SPECIFICATION folder
            // and return at once, so the formula branch is not reached in that case.
            if (isSchemaEnabled)
            {
                if (SCHEMA_ERROR_MESSAGES.Count > 0 || XBRL_ERROR_MESSAGES.Count > 0 || FORMULA_ERROR_MESSAGES.Count > 0)
                {
                    var start_path = dir + "\\SPECIFICATION ";
                    var zipPath = dir + "\\" + fileName + ".zip";
                    ErrorzipFileName = fileName + ".zip";

                    // File.Delete does nothing for a missing file but throws for a missing folder,
                    // hence the folder check. CreateFromDirectory throws IOException when the zip
                    // already exists, hence the delete.
                    if (Directory.Exists(Path.GetDirectoryName(zipPath)))
                    {
                        File.Delete(zipPath);
                    }
                    // Throws DirectoryNotFoundException when the source folder is absent.
                    System.IO.Compression.ZipFile.CreateFromDirectory(start_path, zipPath);
                    retValidate.IsHasError = true;
                    retValidate.StrErrorFileName = ErrorzipFileName;
                    return retValidate;
                }

            }
            // Formula errors are reported only when formula checking is enabled; they zip the
            // FORMULA folder under the same zip name.
            if (IsFormulaEnabled && isFormulaError)
            {
                var start_path = dir + "\\FORMULA";
                var zipPath = dir + "\\" + fileName + ".zip";
                ErrorzipFileName = fileName + ".zip";

                if (Directory.Exists(Path.GetDirectoryName(zipPath)))
                {
                    File.Delete(zipPath);
                }
                System.IO.Compression.ZipFile.CreateFromDirectory(start_path, zipPath);
                retValidate.IsHasError = true;
                retValidate.StrErrorFileName = ErrorzipFileName;
                return retValidate;
            }
            // No enabled check found errors, so no zip is written and the report name is empty.
            retValidate.IsHasError = false;
            retValidate.StrErrorFileName = "";
            return retValidate;

        }



        /// <summary>
        /// Token is generated to authenticate incomming API call.
        /// </summary>
        public static string token = String.Empty;

        /// <summary>
        /// need to fetch base url from environment.
        /// </summary>
        public static string baseUrl = CommonClass.Config.Get("BushchatBaseURL");

        /// <summary>
        /// value fetched from env system.
        /// </summary>
        public static string arguments = CommonClass.Config.Get("ValArg");

        /// <summary>
        /// generatePrettyHtmls = true ... for sending html reports ..
        /// </summary>
        public static string generatePrettyHtmls = "true";

    }
}
