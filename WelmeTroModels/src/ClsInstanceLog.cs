/*
 * Stores log entries keyed by form id and timestamp as Row elements in an XML file, and hands rows
 * back as objects of this class. Most update methods load the whole file through
 * CommonClass.ParallalOperations, find the first Row whose FormId and formatted DTC text match,
 * change attributes or append child elements, and save the whole document back. A second file
 * holds non-XBRL rows, with partly different attribute names. Insert may move this object's DTC
 * forward by whole seconds, so updates must use the DTC on the object after Insert. Select
 * overloads return deferred LINQ queries that parse row text into typed properties.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Serilog;
using Serilog.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Xml.Linq;
using static System.Net.Mime.MediaTypeNames;

namespace WelmeTro.Models
{
    /// <summary>
    /// The Select projections build their objects through the parameterless constructor, so each
    /// returned row reads the IsSendNotification setting again. The properties below serve both as
    /// the values Insert writes and as the fields the readers fill.
    /// </summary>
    public class ClsInstanceLog : ClsMasterModel
    {
        /// <summary>
        /// Set only by the constructors. Read after saving in the approval, render-update and
        /// rejection methods. bool.TryParse accepts "true" or "false" in any letter case; any other
        /// text, or a missing setting, leaves it false.
        /// </summary>
        private bool isSendNotification;
        /// <summary>
        /// ForContext tags every entry from this logger with this class as its Serilog source
        /// context, so the messages below can be filtered by class.
        /// </summary>
        private readonly Serilog.ILogger logger = Serilog.Log.ForContext<ClsInstanceLog>();

        /// <summary>
        /// Used by callers and by every object-initializer projection in the readers. Apart from
        /// the notification flag, it leaves all properties at their defaults.
        /// </summary>
        public ClsInstanceLog()
        {
            // A null setting value also fails TryParse, so a missing IsSendNotification key
            // behaves like an explicit false.
            if (!bool.TryParse(CommonClass.Config.Get("IsSendNotification"), out isSendNotification))
            {
                isSendNotification = false; //if conversion fails do not send any notification to approver
            }
        }
        /// <summary>
        /// Copies the arguments straight into the matching properties with no checks. BTPath,
        /// Comment, VersionSelected, MaxId and PropPubBoolIsCims keep their defaults, so Insert
        /// writes IsCims as false and BTPath as empty unless they are set after construction.
        /// </summary>
        public ClsInstanceLog(string InsCompare,string RequestId, int FormId, DateTime DTC, DateTime ReportingDate, int Status, string UserId, string InstanceDocPath, string EncryptedDocPath, string ErrorDocPath, string RenderedExcelDocPath, bool IsExtract, bool IsInstance,ClsParameters[] ObjParams,string sExcelPath)
        {
            this.InsCompare = InsCompare;
            this.RequestId = RequestId;
            this.FormId = FormId;
            this.DTC = DTC;
            this.ReportingDate = ReportingDate;
            this.Status = Status;
            this.UserId = UserId;
            this.InstanceDocPath = InstanceDocPath;
            this.EncryptedDocPath = EncryptedDocPath;
            this.ErrorDocPath = ErrorDocPath;
            this.PropPubBoolIsExtract = IsExtract;
            this.PropPubBoolIsInstance = IsInstance;
            this.PropPubMacroParams = ObjParams;
            this.RenderedExcelDocPath = RenderedExcelDocPath;
            this.ExcelPath = sExcelPath;

            // This constructor does not chain to the parameterless one, so it repeats the same
            // flag read.
            if (!bool.TryParse(CommonClass.Config.Get("IsSendNotification"), out isSendNotification))
            {
                isSendNotification = false; //if conversion fails do not send any notification to approver
            }

        }

        /// <summary>
        /// Insert writes it as an empty string when null, and FunPubUpdateErrorFileForAPI replaces
        /// it when a request id is given. Readers return empty when the attribute is absent, as it
        /// is on the row made by Create.
        /// </summary>
        public string RequestId { get; set; }

        /// <summary>
        /// Empty at Insert and missing on the row made by Create. FunPubBoolUpdateCompareStatus
        /// sets it later on the row whose InstanceDocPath matches.
        /// </summary>
        public string InsCompare { get; set; }
        public int FormId { get; set; }
        /// <summary>
        /// Half of the row key. Only the formatted text is stored, so sub-second parts are lost: a
        /// DTC of 14:05:09.750 and one of 14:05:09.100 both format as "02:05:09 PM" on the same day
        /// and find the same row. A DTC read back from the log therefore matches its own row again.
        /// </summary>
        public DateTime DTC { get; set; }
        /// <summary>
        /// Stored as "dd-MMM-yyyy" only, so any time of day is dropped and the value reads back as
        /// midnight of that date.
        /// </summary>
        public DateTime ReportingDate { get; set; }
        /// <summary>
        /// Kept as decimal text in the file. Most readers parse it with int.Parse, but
        /// Select(string) and FunPubClearInstanceLog also compare the raw text.
        /// </summary>
        public int Status { get; set; }
        public string UserId { get; set; }
        public string InstanceDocPath { get; set; }
        public string EncryptedDocPath { get; set; }
        public string ErrorDocPath { get; set; }
        /// <summary>
        /// Insert writes it as an empty string, and UpdateBTDetailsForAPI is the method here that
        /// sets a value. Rows without the attribute read back as empty.
        /// </summary>
        public string BTPath {  get; set; }
        public string RenderedExcelDocPath { get; set; }
        /// <summary>
        /// Readers fill this from the first Comment child, except Select(string, DateTime,
        /// DateTime), which takes the last one.
        /// </summary>
        public string Comment { get; set; }
        public string ExcelPath { get; set; }
        /// <summary>
        /// Filled only by the category-filtered Select overloads and SelectForAudit, from the first
        /// ApprovedBy child; other readers leave it null.
        /// </summary>
        public string ApprovedBy { get; set; }
        /// <summary>
        /// CIMSUploadBy and CIMSUploadStatus come only from optional child elements of a row. The
        /// write methods in this class never add those elements.
        /// </summary>
        public string CIMSUploadBy { get; set; }
        public string CIMSUploadStatus { get; set; }
        /// <summary>
        /// Insert writes these as Param children of the row's Params element. Readers set the
        /// property to null, not to an empty array, when Params has no children, so callers must
        /// test for null.
        /// </summary>
        public ClsParameters[] PropPubMacroParams { get; set; }
        public static Mutex mutex = new Mutex();
        public static Mutex mutexNX = new Mutex();
        public IEnumerable<SelectListItem> PropPubEnForms { get; set; }
        public IEnumerable<SelectListItem> PropPubEnReport { get; set; }
        /// <summary>
        /// Several readers fill this with the name that ClsReturn.FunPubSelect returns for the
        /// row's FormId. It is not stored in the log.
        /// </summary>
        public string PropPubOptionName { get; set; }

        public bool PropPubBoolIsExtract { get; set; } // this return instance is extracted from database or not.
        public bool PropPubBoolIsInstance { get; set; } // this return instance is uploaded, extracted or validated.
        public string PropPubBoolFileUpload { get; set; }
        public string RejectionComment { get; set; }

        public string VersionSelected { get; set; }
        /// <summary>
        /// Used only with the non-XBRL log. It is written as the Id attribute and parsed back with
        /// int.Parse by the SelectNonXBRL readers.
        /// </summary>
        public int MaxId { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Written by Insert and Create. Readers treat a missing IsCims attribute as false instead
        /// of failing.
        /// </summary>
        public bool PropPubBoolIsCims { get; set; }
        public string CIMSUploadDt { get; set; }

        /// <summary>
        /// Writes a new log file holding a single Row for this instance. The Row carries an empty
        /// Params child, which the Select overloads read on every row.
        /// </summary>
        private void Create()
        {
            // Unlike Insert, Create puts each path into its attribute unchanged. UserId and all
            // four path properties must therefore be non-null on the first insert; a null makes
            // XAttribute throw, and Insert's catch logs it and returns false. Create writes no
            // InsCompare attribute, which the readers default to empty.
            XDocument XDoc = null;
            // Every DTC is written as "dd-MMM-yyyy hh:mm:ss tt", and this exact string is the key
            // that all updates match on. The hours are 12-hour, so the AM/PM marker is what tells
            // 02:05:09 PM apart from 02:05:09 AM. Precision is one second, so two runs of one form
            // started in the same second get the same key.
            XDoc = new XDocument(
                                 new XDeclaration("1.0", "utf-8", "yes"),
                                 new XComment("Instance Log Doc..."),
                                 new XElement("Document",
                                              new XElement("Row", new XAttribute("RequestId", RequestId), new XAttribute("FormId", FormId), new XAttribute("DTC", DTC.ToString("dd-MMM-yyyy hh:mm:ss tt")),
                                                           new XAttribute("ReportingDate", ReportingDate.ToString("dd-MMM-yyyy")), new XAttribute("Status", Status),
                                                           new XAttribute("UserId", UserId), new XAttribute("InstanceDocPath", InstanceDocPath),
                                                           new XAttribute("EncryptDocPath", EncryptedDocPath), new XAttribute("ErrorDocPath", ErrorDocPath),
                                                           new XAttribute("RenderedExcelDocPath", RenderedExcelDocPath), new XAttribute("IsExtract", PropPubBoolIsExtract), new XAttribute("IsInstance", PropPubBoolIsInstance),new XAttribute("IsCims", PropPubBoolIsCims),
                                                           new XAttribute("BTPath", string.Empty), new XElement("Params"))));

            // The result of the save is dropped here; Insert returns false on this path whatever
            // the result is.
            FunPriSaveInstanceLogXml(XDoc);
        }
        private void CreateNonXBRL()
        {
            XDocument XDoc = null;
            XDoc = new XDocument(
                                 new XDeclaration("1.0", "utf-8", "yes"),
                                 new XComment("Instance Log Doc..."),
                                 new XElement("Document",
                                              new XElement("Row", new XAttribute("FormId", FormId), new XAttribute("Id", MaxId), new XAttribute("VersionSelected", VersionSelected),
                                                           new XAttribute("DTC", DTC.ToString("dd-MMM-yyyy hh:mm:ss tt")),  new XAttribute("ReportingDate", ReportingDate.ToString("dd-MMM-yyyy")),
                                                           new XAttribute("Status", Status), new XAttribute("UserId", UserId),
                                                           new XAttribute("InstanceDocPath", (InstanceDocPath != null) ? InstanceDocPath : string.Empty),
                                                           new XAttribute("ErrorDocPath", (ErrorDocPath != null) ? ErrorDocPath : string.Empty),
                                                           new XAttribute("RenderedDocPath", (RenderedExcelDocPath != null) ? RenderedExcelDocPath : string.Empty),
                                                           new XAttribute("IsExtract", PropPubBoolIsExtract), new XAttribute("IsInstance", PropPubBoolIsInstance),new XAttribute("IsCims", PropPubBoolIsCims)
                                                           ))
                                 );
        }

        /// <summary>
        /// Precondition: FormId, DTC, ReportingDate and UserId must be set. Worked case: two runs
        /// of form 5 are inserted at 10:00:00 AM. The second append finds two rows with that key,
        /// so its DTC becomes 10:00:01 AM and the loop tries again. Callers should take DTC from
        /// this object afterwards.
        /// </summary>
        public bool Insert()
        {
            try
            {
                XDocument XDoc = null;
                // True when, after the append, more than one row has this form and DTC key; it
                // drives the retry loop.
                bool boolDuplicate;

                // Loops until the appended row is the only one with its key. The file-existence
                // test is repeated on every pass.
                do
                {
                    // The log path is RepositoryPath and XmlDataBasePath joined with no separator.
                    // The XmlDataBasePath setting must therefore end with a path separator.
                    if (!File.Exists(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_InstanceLog.xml"))
                    {
                        // The first insert creates the file with this instance as its only row. It
                        // then returns false even though the row was written, so callers cannot
                        // treat false as "nothing saved".
                        Create();
                        return false;
                    }
                    else
                    {
                        // Reloading on each pass drops the row appended in the previous pass,
                        // which existed only in memory, so a retry never leaves two copies behind.
                        XDoc = FunPriLoadInstanceLogXml();

                        // Built before the row so that it can be passed to the row's constructor
                        // as its last child.
                        XElement XEleParams = new XElement("Params");

                        // A null or empty parameter array still adds an empty Params element. The
                        // readers call Params.HasElements, which needs the element to exist.
                        if (this.PropPubMacroParams != null && this.PropPubMacroParams.Count() > 0)
                        {
                            // Parameters are written in array order, and FunPubGetParamsFromXEle
                            // returns them in that same order. A parameter with a null key or
                            // value makes Trim throw, which the catch turns into false.
                            foreach (ClsParameters Prm in this.PropPubMacroParams)
                            {
                                // Keys and values are trimmed before storage.
                                // FunPubAddMetadataParams stores them untrimmed.
                                XElement XElePrm = new XElement("Param", new XAttribute("Key", Prm.PropPubStrKey.Trim()), new XAttribute("Value", Prm.PropPubStrValue.Trim()));
                                XEleParams.Add(XElePrm);
                            }
                        }

                        // XAttribute throws on a null value, so each optional path is stored as an
                        // empty string. UserId is not guarded this way and must be non-null.
                        XDoc.Element("Document").Add(new XElement("Row", new XAttribute("InsCompare", (InsCompare != null) ? InsCompare : string.Empty),new XAttribute("RequestId", (RequestId != null) ? RequestId : string.Empty), new XAttribute("FormId", FormId), new XAttribute("DTC", DTC.ToString("dd-MMM-yyyy hh:mm:ss tt")),
                                                           new XAttribute("ReportingDate", ReportingDate.ToString("dd-MMM-yyyy")), new XAttribute("Status", Status),
                                                           new XAttribute("UserId", UserId), new XAttribute("InstanceDocPath", (InstanceDocPath != null) ? InstanceDocPath : string.Empty),
                                                           new XAttribute("EncryptDocPath", (EncryptedDocPath != null) ? EncryptedDocPath : string.Empty),
                                                           new XAttribute("ErrorDocPath", (ErrorDocPath != null) ? ErrorDocPath : string.Empty),
                                                           new XAttribute("RenderedExcelDocPath", (RenderedExcelDocPath != null) ? RenderedExcelDocPath : string.Empty),
                                                           new XAttribute("IsExtract", PropPubBoolIsExtract), new XAttribute("IsInstance", PropPubBoolIsInstance), new XAttribute("IsCims", PropPubBoolIsCims),new XAttribute("BTPath", string.Empty),
                                                           XEleParams));
                    }
                    // A row of this form with the same DTC is already logged: the next pass reloads
                    // the file and adds this row a second later.
                    boolDuplicate = XDoc.Descendants("Row").Count(e => int.Parse(e.Attribute("FormId").Value) == this.FormId && e.Attribute("DTC").Value == DTC.ToString("dd-MMM-yyyy hh:mm:ss tt")) > 1;
                    if (boolDuplicate)
                    {
                        // The count includes the row just appended, which is why the test is ">
                        // 1". The new DTC is checked again on the next pass, so a third run
                        // inserted in the same second ends up two seconds later.
                        DTC = DTC.AddSeconds(1);
                    }
                } while (boolDuplicate);

                // The result of the save is returned. Any exception, such as a null UserId or a
                // malformed row, is logged and reported as false.
                return FunPriSaveInstanceLogXml(XDoc);
            }
            catch (Exception exp)
            {
                // The exception object is passed to Serilog, so its stack trace goes with this
                // message.
                logger.Error(exp,"Insert(): Error while inserting to instance log.");
                return false;
            }
        }

        /// <summary>
        /// FormId and InstName are compared as raw attribute strings. First() throws when no row
        /// matches; that is caught and returned as false.
        /// </summary>
        public bool FunPubBoolUpdateCompareStatus(string FormId, string InstName,string DocName)
        {
            // The load, the lookup and the save all sit inside one try, so any failure along the
            // way becomes false with nothing logged.
            try
            {
                XDocument XDoc = null;

                XDoc = FunPriLoadInstanceLogXml();

                // SetAttributeValue adds InsCompare when the row lacks it, as the row made by
                // Create does, and removes it when DocName is null; readers then show an empty
                // string.
                XDoc.Descendants("Row").Where(xml2 => xml2.Attribute("FormId").Value == FormId && xml2.Attribute("InstanceDocPath").Value == InstName)
                    .First().SetAttributeValue("InsCompare", DocName);

                // The save result is ignored, so true means only that the row was found and
                // changed in memory.
                FunPriSaveInstanceLogXml(XDoc);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// This takes the first row whose FormId and ErrorDocPath match. It copies the row's DTC
        /// and ReportingDate into static members of ClsCRILCValidation, not into the returned
        /// instance. With no match, XEleRow stays null and the next line throws.
        /// </summary>
        public ClsCRILCValidation SelectForCRILCValidation(string ErrorDoc,string FormId)
        {
            // Stays null when no row matches.
            XElement XEleRow = null;
            ClsCRILCValidation ObjCRILC = new ClsCRILCValidation();
            string strReportingDate = string.Empty;

            XDocument XDoc = FunPriLoadInstanceLogXml();

            // The error document name is the lookup key here, not FormId plus DTC.
            IEnumerable<XElement> XEle = from xml2 in XDoc.Descendants("Row") where xml2.Attribute("FormId").Value == FormId && xml2.Attribute("ErrorDocPath").Value == ErrorDoc select xml2;

            // Count() runs the query once and First() runs it again; both scan the loaded
            // document, not the file.
            if (XEle.Count() > 0)
            {
                XEleRow = XEle.First();
            }

            // DateTime.Parse reads the stored "dd-MMM-yyyy hh:mm:ss tt" text using the current
            // culture. Month abbreviations from another culture would fail to parse.
            ClsCRILCValidation.LogDTC = DateTime.Parse(XEleRow.Attribute("DTC").Value);
            // ReportingDate has no time part in the file, so it parses to midnight of that day.
            ClsCRILCValidation.ReportingDate = DateTime.Parse(XEleRow.Attribute("ReportingDate").Value);

            return ObjCRILC;
        }

        /// <summary>
        /// Lists rows in a date window, limited to the forms in the calling user's category. Status
        /// 20 is always excluded. A null UserId or FormId means no filter on that field.
        /// </summary>
        public IEnumerable<ClsInstanceLog> Select(string FormId, string UserId, DateTime FromDate, DateTime Todate,string strUserId)
        {
            // The dropdown value "All" is turned into null so that the FormId test below lets
            // every form through.
            if (FormId=="All")
            {
                // Null here turns off the FormId test below.
                FormId = null;
            }
            ClsUserModel objusermodel = new ClsUserModel();
            ClsUserModel Userobj = new ClsUserModel();
            // strUserId is the login whose category decides which forms are visible. It is
            // separate from the UserId argument, which filters whose rows are listed.
            Userobj = objusermodel.FunPubSelectUserByLoginId(strUserId); 
            ClsCategoryModel ObjCategory = new ClsCategoryModel();
            // The category's forms come back as one '|'-separated string of form ids. An empty
            // string splits into a single empty entry, which matches no FormId.
            string StrformIds = ObjCategory.FunPubStrGetFormsByCategoryIdForInstance(Userobj.PropPubIntCategoryId);
            // List.Contains compares exact strings, so a category entry "012" does not match a
            // FormId stored as "12", and spaces around entries also block a match.
            List<string> strreturns = StrformIds.Split('|').ToList();


            // The log file is loaded once, when this query is built. Filtering and projection run
            // on each enumeration of the result, and each enumeration repeats the ClsReturn lookup
            // for every row.
            var listInstance = from Inst in FunPriLoadInstanceLogXml().Descendants("Row")
                               where (UserId == null || Inst.Attribute("UserId").Value == UserId)
                                && (FormId == null || Inst.Attribute("FormId").Value == FormId)
                               && ((DateTime.Parse(Inst.Attribute("DTC").Value)) >= (FromDate)
                               && DateTime.Parse(Inst.Attribute("DTC").Value) <= (Todate.AddDays(1))) && strreturns.Contains(Inst.Attribute("FormId").Value) && int.Parse(Inst.Attribute("Status").Value) != 20

                               select new ClsInstanceLog
                               {
                                   
                                   // These attributes and elements may be absent on rows written
                                   // by other paths, so they default. For example, a missing
                                   // CIMSUploadStatus becomes "0".
                                   InsCompare = (Inst.Attribute("InsCompare") != null) ? Inst.Attribute("InsCompare").Value : string.Empty,
                                   RequestId = (Inst.Attribute("RequestId") != null) ? Inst.Attribute("RequestId").Value : string.Empty,
                                   FormId = int.Parse(Inst.Attribute("FormId").Value),
                                   PropPubOptionName = new ClsReturn().FunPubSelect(int.Parse(Inst.Attribute("FormId").Value)).PropPubStrName,
                                   DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                   ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),
                                   Status = int.Parse(Inst.Attribute("Status").Value),
                                   UserId = Inst.Attribute("UserId").Value,
                                  
                                   InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                   EncryptedDocPath = Inst.Attribute("EncryptDocPath").Value,
                                   ErrorDocPath = Inst.Attribute("ErrorDocPath").Value,
                                   RenderedExcelDocPath = Inst.Attribute("RenderedExcelDocPath").Value,
                                   PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                   PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                   Comment = Inst.Element("Comment") != null ? Inst.Element("Comment").Value : string.Empty,

                                   RejectionComment = Inst.Element("RejectComment") != null ? Inst.Element("RejectComment").Value : string.Empty,
                                   PropPubMacroParams = (Inst.Element("Params").HasElements) ? FunPubGetParamsFromXEle(Inst.Element("Params")) : null,
                                   ApprovedBy = Inst.Element("ApprovedBy") != null ? Inst.Element("ApprovedBy").Value : string.Empty,
                                   CIMSUploadBy = Inst.Element("CIMSUploadBy") != null ? Inst.Element("CIMSUploadBy").Value : string.Empty,
                                   CIMSUploadStatus = Inst.Element("CIMSUploadStatus") != null ? Inst.Element("CIMSUploadStatus").Value : "0",
                                   PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                                  BTPath =  Inst.Attribute("BTPath") != null ? Inst.Attribute("BTPath").Value : string.Empty
                               };

            // The window runs from FromDate to Todate plus one day, with both ends included. With
            // FromDate 1 March 00:00 and Todate 5 March 00:00, the upper limit is 6 March 00:00,
            // so every run on 5 March counts, and so does one at exactly midnight on 6 March. A
            // Todate carrying a time of day moves the limit by that much too.
            return listInstance;
        }

        /// <summary>
        /// Same as the five-argument overload, but the category's form list is further narrowed by
        /// RType.
        /// </summary>
        public IEnumerable<ClsInstanceLog> Select(string FormId, string UserId, DateTime FromDate, DateTime Todate, string strUserId,string RType)
        {
            if (FormId == "All")
            {
                FormId = null;
            }
            ClsUserModel objusermodel = new ClsUserModel();
            ClsUserModel Userobj = new ClsUserModel();
            Userobj = objusermodel.FunPubSelectUserByLoginId(strUserId);
            ClsCategoryModel ObjCategory = new ClsCategoryModel();
            // RType is passed to the category lookup, which returns the '|'-separated form id list
            // narrowed by it. The splitting and exact matching that follow are the same as in the
            // five-argument overload.
            string StrformIds = ObjCategory.FunPubStrGetFormsByCategoryIdForInstance(Userobj.PropPubIntCategoryId,RType);
            List<string> strreturns = StrformIds.Split('|').ToList();


            // Same filters as the five-argument overload: optional user, optional form, the date
            // window ending a day after Todate, category forms only, and status 20 left out.
            var listInstance = from Inst in FunPriLoadInstanceLogXml().Descendants("Row")
                               where (UserId == null || Inst.Attribute("UserId").Value == UserId)
                                && (FormId == null || Inst.Attribute("FormId").Value == FormId)
                               && ((DateTime.Parse(Inst.Attribute("DTC").Value)) >= (FromDate)
                               && DateTime.Parse(Inst.Attribute("DTC").Value) <= (Todate.AddDays(1))) && strreturns.Contains(Inst.Attribute("FormId").Value) && int.Parse(Inst.Attribute("Status").Value) != 20

                               select new ClsInstanceLog
                               {

                                   // Every row must have a Params child, because HasElements is
                                   // read without a null test; Insert and Create always write one.
                                   // A row without it throws NullReferenceException when the
                                   // result is enumerated, not when this method returns.
                                   InsCompare = (Inst.Attribute("InsCompare") != null) ? Inst.Attribute("InsCompare").Value : string.Empty,
                                   RequestId = (Inst.Attribute("RequestId") != null) ? Inst.Attribute("RequestId").Value : string.Empty,
                                   FormId = int.Parse(Inst.Attribute("FormId").Value),
                                   PropPubOptionName = new ClsReturn().FunPubSelect(int.Parse(Inst.Attribute("FormId").Value)).PropPubStrName,
                                   DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                   ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),
                                   Status = int.Parse(Inst.Attribute("Status").Value),
                                   UserId = Inst.Attribute("UserId").Value,

                                   InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                   EncryptedDocPath = Inst.Attribute("EncryptDocPath").Value,
                                   ErrorDocPath = Inst.Attribute("ErrorDocPath").Value,
                                   RenderedExcelDocPath = Inst.Attribute("RenderedExcelDocPath").Value,
                                   PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                   PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                   Comment = Inst.Element("Comment") != null ? Inst.Element("Comment").Value : string.Empty,

                                   RejectionComment = Inst.Element("RejectComment") != null ? Inst.Element("RejectComment").Value : string.Empty,
                                   PropPubMacroParams = (Inst.Element("Params").HasElements) ? FunPubGetParamsFromXEle(Inst.Element("Params")) : null,
                                   ApprovedBy = Inst.Element("ApprovedBy") != null ? Inst.Element("ApprovedBy").Value : string.Empty,
                                   CIMSUploadBy = Inst.Element("CIMSUploadBy") != null ? Inst.Element("CIMSUploadBy").Value : string.Empty,
                                   CIMSUploadStatus = Inst.Element("CIMSUploadStatus") != null ? Inst.Element("CIMSUploadStatus").Value : "0",
                                   PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                                   BTPath = Inst.Attribute("BTPath") != null ? Inst.Attribute("BTPath").Value : string.Empty
                               };

            // Nothing has been read from the rows yet. Parsing errors surface in the caller's
            // enumeration, not here.
            return listInstance;
        }

        //Show All Instance for Final Audit

        public IEnumerable<ClsInstanceLog> SelectForAudit(string FormId, string UserId, DateTime FromDate, DateTime Todate, string strUserId)
        {
            // Same user and category lookup as Select, so audit results are still limited to the
            // forms of the caller's category.
            ClsUserModel objusermodel = new ClsUserModel();
            ClsUserModel Userobj = new ClsUserModel();
            Userobj = objusermodel.FunPubSelectUserByLoginId(strUserId);
            ClsCategoryModel ObjCategory = new ClsCategoryModel();
            string StrformIds = ObjCategory.FunPubStrGetFormsByCategoryIdForInstance(Userobj.PropPubIntCategoryId);
            List<string> strreturns = StrformIds.Split('|').ToList();


            // Unlike Select, rows with status 20 are kept and "All" is not turned into null. A
            // FormId of "All" matches no row, so callers must pass null to list every form.
            var listInstance = from Inst in FunPriLoadInstanceLogXml().Descendants("Row")
                               where (UserId == null || Inst.Attribute("UserId").Value == UserId)
                                && (FormId == null || (Inst.Attribute("FormId").Value) == FormId)
                               && ((DateTime.Parse(Inst.Attribute("DTC").Value)) >= (FromDate)
                               && DateTime.Parse(Inst.Attribute("DTC").Value) <= (Todate.AddDays(1))) && strreturns.Contains(Inst.Attribute("FormId").Value)

                               select new ClsInstanceLog
                               {

                                   // The projection matches the category-filtered Select
                                   // overloads, including ApprovedBy, the CIMS fields and the form
                                   // name lookup for each row.
                                   InsCompare = (Inst.Attribute("InsCompare") != null) ? Inst.Attribute("InsCompare").Value : string.Empty,
                                   RequestId = (Inst.Attribute("RequestId") != null) ? Inst.Attribute("RequestId").Value : string.Empty,
                                   FormId = int.Parse(Inst.Attribute("FormId").Value),
                                   PropPubOptionName = new ClsReturn().FunPubSelect(int.Parse(Inst.Attribute("FormId").Value)).PropPubStrName,
                                   DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                   ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),
                                   Status = int.Parse(Inst.Attribute("Status").Value),
                                   UserId = Inst.Attribute("UserId").Value,

                                   InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                   EncryptedDocPath = Inst.Attribute("EncryptDocPath").Value,
                                   ErrorDocPath = Inst.Attribute("ErrorDocPath").Value,
                                   RenderedExcelDocPath = Inst.Attribute("RenderedExcelDocPath").Value,
                                   PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                   PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                   Comment = Inst.Element("Comment") != null ? Inst.Element("Comment").Value : string.Empty,

                                   RejectionComment = Inst.Element("RejectComment") != null ? Inst.Element("RejectComment").Value : string.Empty,
                                   PropPubMacroParams = (Inst.Element("Params").HasElements) ? FunPubGetParamsFromXEle(Inst.Element("Params")) : null,
                                   ApprovedBy = Inst.Element("ApprovedBy") != null ? Inst.Element("ApprovedBy").Value : string.Empty,
                                   CIMSUploadBy = Inst.Element("CIMSUploadBy") != null ? Inst.Element("CIMSUploadBy").Value : string.Empty,
                                   CIMSUploadStatus = Inst.Element("CIMSUploadStatus") != null ? Inst.Element("CIMSUploadStatus").Value : "0",
                                   PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                                  BTPath =  Inst.Attribute("BTPath") != null ? Inst.Attribute("BTPath").Value : string.Empty
                               };

            return listInstance;
        }

        /// <summary>
        /// Converts each Param child into a key/value pair in document order. A Param missing Key
        /// or Value throws.
        /// </summary>
        public ClsParameters[] FunPubGetParamsFromXEle(XElement XEleParams)
        {
            // Descendants finds Param elements at any depth under the given element; Insert writes
            // them as direct children. An element with no Param gives an empty array, whereas the
            // readers skip this call and use null.
            ClsParameters[] ObjParams = (from Prm in XEleParams.Descendants("Param")
                                         select new ClsParameters
                                         {
                                             PropPubStrKey = Prm.Attribute("Key").Value,
                                             PropPubStrValue = Prm.Attribute("Value").Value
                                         }).ToArray();
            return ObjParams;
        }

        /// <summary>
        /// Sets Status on the first row matching FormId and the DTC key. Each non-null comment adds
        /// a new Comment element instead of replacing one, so a row can hold several. Readers using
        /// Element get the oldest and Elements().LastOrDefault gets the newest.
        /// </summary>
        public void FunPubUpdateStatus(int Status, int StrFormId, DateTime StrDTC,string comment)
        {
            // The DTC is logged in the same text form used for matching, so a failed lookup can be
            // compared directly with the stored attribute.
            logger.Debug("Input values are Status={st} ReturnId={rt} DTC={dtc} comment={comment}", Status, StrFormId, StrDTC.ToString("dd-MMM-yyyy hh:mm:ss tt"), comment);

            XDocument XDoc = null;

            XDoc = FunPriLoadInstanceLogXml();
            // A null load result ends the method quietly after a debug entry, and nothing is
            // written.
            if (XDoc == null)
            {
                logger.Debug("XMLDoc == null");
                return;
            }
            // Where never returns null; the null check below applies to the load result only. A
            // missing row is detected by FirstOrDefault.
            var XEle = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == StrFormId && xml2.Attribute("DTC").Value == StrDTC.ToString("dd-MMM-yyyy hh:mm:ss tt"));
            if (XEle == null)
            {
                logger.Debug("Elements == null");
                return;
            }
            // FirstOrDefault takes the earliest row in document order when the key appears more
            // than once.
            var XElement = XEle.FirstOrDefault();
            if (XElement == null)
            {                
                logger.Error("Unable to find entry in InstanceLog with input values are Status={st} ReturnId={rt} DTC={dtc} comment={comment}", Status, StrFormId, StrDTC.ToString("dd-MMM-yyyy hh:mm:ss tt"), comment);
                return;
            }

            XElement.SetAttributeValue("Status", Status);
            // An empty string still appends an empty Comment element; only null skips it.
            if (comment!=null)
            {
                XElement.Add(new XElement("Comment", comment));
            }

            // The save result is dropped, so the caller gets no signal when writing the file
            // fails.
            FunPriSaveInstanceLogXml(XDoc);
        }
        /// <summary>
        /// Unlike FunPubUpdateStatus, this replaces the text of the first existing Comment. A null
        /// or empty comment leaves the comments untouched.
        /// </summary>
        public void FunPubUpdateStatusService(int Status, int StrFormId, DateTime StrDTC, string comment)
        {
            XDocument XDoc = null;
            XDoc = FunPriLoadInstanceLogXml();
            // The key is matched as in the other update methods: FormId is parsed from each row
            // with int.Parse, and DTC is compared as formatted text.
            var XEle = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == StrFormId
                 && xml2.Attribute("DTC").Value == StrDTC.ToString("dd-MMM-yyyy hh:mm:ss tt"));

            var XElement = XEle.FirstOrDefault();

            if (XElement == null)
            {
                logger.Error("Unable to find entry in InstanceLog with input values are Status={st} ReturnId={rt} DTC={dtc} comment={commnet}", Status, StrFormId, StrDTC.ToString("dd-MMM-yyyy hh:mm:ss tt"), comment);
                return;
            }

            XElement.SetAttributeValue("Status", Status);
            if (!string.IsNullOrEmpty(comment))
            {
                // SetElementValue changes only the first Comment. A row holding "a" then "b",
                // updated with "c", ends up with "c" then "b". Readers that take the first comment
                // see the new text, while Select(string, DateTime, DateTime), which takes the
                // last, still sees "b".
                if (XElement.Elements("Comment").Count() > 0)
                {
                    XElement.SetElementValue("Comment", comment);
                }
                else
                {
                    XElement.Add(new XElement("Comment", comment));
                }

            }

            FunPriSaveInstanceLogXml(XDoc);
        }

        /// <summary>
        /// Records approval: sets Status, appends Comment and ApprovedBy when given, saves, and
        /// only then runs the notification step. A failure there cannot undo the saved status.
        /// </summary>
        public void FunPubUpdateStatus(int Status, int StrFormId, DateTime StrDTC, string comment,string ApprovedBy)
        {
            XDocument XDoc = null;
            XDoc = FunPriLoadInstanceLogXml();
            // No try block surrounds the load or the lookup, so a failing load, or a row whose
            // FormId is not an integer, throws to the caller.
            var XEle = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == StrFormId 
                   && xml2.Attribute("DTC").Value == StrDTC.ToString("dd-MMM-yyyy hh:mm:ss tt"));

            var XElement = XEle.FirstOrDefault();

            if (XElement == null)
            {
                logger.Error("Unable to find entry in InstanceLog with input values are Status={st} ReturnId={rt} DTC={dtc} comment={comment}",Status,StrFormId, StrDTC.ToString("dd-MMM-yyyy hh:mm:ss tt"),comment);
                return;
            }

            // Status is replaced even when comment and ApprovedBy are both null.
            XElement.SetAttributeValue("Status", Status);
            if (comment != null)
            {
                XElement.Add(new XElement("Comment", comment));
            }

            // Each call adds another ApprovedBy element. The readers that fill ApprovedBy take the
            // first, so a row approved twice still shows the first approver.
            if (ApprovedBy != null)
            {
                XElement.Add(new XElement("ApprovedBy", ApprovedBy));
            }

            // The row is saved before the notification branch runs, and the save result is not
            // checked.
            FunPriSaveInstanceLogXml(XDoc);

            // Notification runs only when the config flag parsed as true and an approver was
            // given. Otherwise the decision is logged at information level.
            if (isSendNotification && ApprovedBy!=null)
            {
                ClsUserModel objUserModel = new ClsUserModel();
                ClsDepartmentModel objDepartmentModel = new ClsDepartmentModel();                

                ClsUserModel objUsermodelDetails = new ClsUserModel();
                // The submitting user is read from the row's UserId to find their department. An
                // exception here is not caught in this method.
                objUsermodelDetails = objUserModel.FunPubSelectUserByLoginId(XElement.Attribute("UserId").Value);
                objDepartmentModel.FunPubStrGetDepatmentEmailId(objUsermodelDetails.PropPubIntDepartmentId);

            }
            else
            {
                // Logged when either the flag is off or ApprovedBy is null. Both values are
                // included, so the reason can be read from the entry.
                logger.Information("Return id {StrFormId} isSendNotification={notification} ApprovedBy={ApprovedBy}", StrFormId,isSendNotification, ApprovedBy);
            }

            


        }


        /// <summary>
        /// Same as the five-argument FunPubUpdateStatus, but against the separate non-XBRL log
        /// file.
        /// </summary>
        public void FunPubUpdateStatusNonXBRL(int Status, int StrFormId, DateTime StrDTC, string comment, string ApprovedBy)
        {
            // Same steps as the five-argument FunPubUpdateStatus, with the load here and the save
            // below pointed at XML_NonXBRLInstanceLog.xml. The row key format is the same.
            XDocument XDoc = null;
            XDoc = FunPriLoadInstanceLogXmlNonXBRL();
            var XEle = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == StrFormId
                  && xml2.Attribute("DTC").Value == StrDTC.ToString("dd-MMM-yyyy hh:mm:ss tt"));

            var XElement = XEle.FirstOrDefault();

            if (XElement == null)
            {
                logger.Error("Unable to find entry in InstanceLog with input values are Status={st} ReturnId={rt} DTC={dtc} comment={comment}", Status, StrFormId, StrDTC.ToString("dd-MMM-yyyy hh:mm:ss tt"), comment);
                return;
            }

            XElement.SetAttributeValue("Status", Status);
            if (comment != null)
            {
                XElement.Add(new XElement("Comment", comment));
            }

            if (ApprovedBy != null)
            {
                XElement.Add(new XElement("ApprovedBy", ApprovedBy));
            }

            // Saved to the non-XBRL file only; the main log is not touched.
            FunPriSaveInstanceLogXmlNonXBRL(XDoc);

            if (isSendNotification && ApprovedBy != null)
            {
                ClsUserModel objUserModel = new ClsUserModel();
                ClsDepartmentModel objDepartmentModel = new ClsDepartmentModel();

                ClsUserModel objUsermodelDetails = new ClsUserModel();
                // The user id is taken from the matched non-XBRL row. No try block wraps this, so
                // a failing lookup throws after the save has already happened.
                objUsermodelDetails = objUserModel.FunPubSelectUserByLoginId(XElement.Attribute("UserId").Value);
                objDepartmentModel.FunPubStrGetDepatmentEmailId(objUsermodelDetails.PropPubIntDepartmentId);
      
            }
            else
            {
                logger.Information("Return id {StrFormId} isSendNotification={notification} ApprovedBy={ApprovedBy}", StrFormId, isSendNotification, ApprovedBy);
            }
        }

        /// <summary>
        /// FormId 0 always yields an empty list; there is no "all forms" shortcut here. Note that
        /// RenderedExcelDocPath is not filled in by this overload.
        /// </summary>
        public IEnumerable<ClsInstanceLog> Select(int FormId)
        {
            // The file is loaded when this method is called; the filter and the parsing run on
            // enumeration. Because FormId != 0 is tested first, an argument of 0 skips int.Parse
            // on every row.
            IEnumerable<ClsInstanceLog> listInstance = from Inst in FunPriLoadInstanceLogXml().Descendants("Row")
                                                       where (FormId != 0 && int.Parse(Inst.Attribute("FormId").Value) == FormId)

                                                       select new ClsInstanceLog
                                                       {
                                                           // No form name, Params, ApprovedBy or BTPath is read
                                                           // here, so those properties keep their defaults.
                                                           FormId = int.Parse(Inst.Attribute("FormId").Value),
                                                           DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                                           ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),
                                                           Status = int.Parse(Inst.Attribute("Status").Value),
                                                           UserId = Inst.Attribute("UserId").Value,
                                                           InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                                           EncryptedDocPath = Inst.Attribute("EncryptDocPath").Value,
                                                           ErrorDocPath = Inst.Attribute("ErrorDocPath").Value,
                                                           PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                                           PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                                           PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                                                           Comment = Inst.Element("Comment") != null ? Inst.Element("Comment").Value : string.Empty,
                                                           
                                                       };
            return listInstance;
        }

        /// <summary>
        /// Rows in the non-XBRL log carry Id and VersionSelected and store the rendered path under
        /// "RenderedDocPath". The attribute names differ from the main log.
        /// </summary>
        public IEnumerable<ClsInstanceLog> SelectNonXBRL(int FormId)
        {
            // Reads XML_NonXBRLInstanceLog.xml. FormId 0 gives an empty list here too, by the same
            // short-circuit.
            IEnumerable<ClsInstanceLog> listInstance = from Inst in FunPriLoadInstanceLogXmlNonXBRL().Descendants("Row")
                                                       where (FormId != 0 && int.Parse(Inst.Attribute("FormId").Value) == FormId)

                                                       select new ClsInstanceLog
                                                       {
                                                           // Id is parsed into MaxId, so every matching
                                                           // non-XBRL row needs an integer Id attribute.
                                                           FormId = int.Parse(Inst.Attribute("FormId").Value),
                                                           DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                                           MaxId = int.Parse(Inst.Attribute("Id").Value),
                                                           VersionSelected = Inst.Attribute("VersionSelected").Value,                                                       
                                                           ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),
                                                           Status = int.Parse(Inst.Attribute("Status").Value),
                                                           UserId = Inst.Attribute("UserId").Value,
                                                           InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                                           ErrorDocPath = Inst.Attribute("ErrorDocPath").Value != null ? Inst.Attribute("ErrorDocPath").Value : string.Empty,
                                                           RenderedExcelDocPath = Inst.Attribute("RenderedDocPath").Value,
                                                          PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                                           PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                                           Comment = Inst.Element("Comment") != null ? Inst.Element("Comment").Value : string.Empty,
                                                           PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                                                       };
            return listInstance;
        }

        /// <summary>
        /// Statuses are compared as text, so only the exact strings "6", "7" and "9" match. A
        /// stored "06" would not.
        /// </summary>
        public IEnumerable<ClsInstanceLog> Select(string loginId)
        {
            // The login comparison is exact and case-sensitive, because it is plain string
            // equality on the stored UserId.
            IEnumerable<ClsInstanceLog> listInstance = from Inst in FunPriLoadInstanceLogXml().Descendants("Row")
                                                       where (loginId == Inst.Attribute("UserId").Value) && ((Inst.Attribute("Status").Value == "6") || (Inst.Attribute("Status").Value == "7") || (Inst.Attribute("Status").Value == "9"))
                                                       select new ClsInstanceLog
                                                       {
                                                           // Params and the form name are not read, so
                                                           // PropPubMacroParams and PropPubOptionName stay
                                                           // null.
                                                           FormId = int.Parse(Inst.Attribute("FormId").Value),
                                                           DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                                           ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),
                                                           Status = int.Parse(Inst.Attribute("Status").Value),
                                                           UserId = Inst.Attribute("UserId").Value,
                                                           InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                                           EncryptedDocPath = Inst.Attribute("EncryptDocPath").Value,
                                                           ErrorDocPath = Inst.Attribute("ErrorDocPath").Value,
                                                           RenderedExcelDocPath = Inst.Attribute("RenderedExcelDocPath").Value,
                                                           PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                                           PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                                           PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                                                           Comment = Inst.Element("Comment") != null ? Inst.Element("Comment").Value : string.Empty,
                                                           BTPath = Inst.Attribute("BTPath") != null ? Inst.Attribute("BTPath").Value : string.Empty
                                                       };
            return listInstance;
        }


        /// <summary>
        /// Reads the rendered path from "RenderedDocPath", the name this file's writers use.
        /// EncryptDocPath is not written to these rows, so it reads as empty when absent.
        /// </summary>
        public IEnumerable<ClsInstanceLog> SelectNonXBRL(string loginId)
        {
            // Same status and login filter as Select(string), applied to the non-XBRL file.
            IEnumerable<ClsInstanceLog> listInstance = from Inst in FunPriLoadInstanceLogXmlNonXBRL().Descendants("Row")
                                                       where (loginId == Inst.Attribute("UserId").Value) && ((Inst.Attribute("Status").Value == "6") || (Inst.Attribute("Status").Value == "7") || (Inst.Attribute("Status").Value == "9"))
                                                       select new ClsInstanceLog
                                                       {
                                                           // MaxId is not read here, unlike in
                                                           // SelectNonXBRL(int), so it stays 0.
                                                           FormId = int.Parse(Inst.Attribute("FormId").Value),
                                                           DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                                           VersionSelected = Inst.Attribute("VersionSelected").Value,
                                                           ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),
                                                           Status = int.Parse(Inst.Attribute("Status").Value),
                                                           UserId = Inst.Attribute("UserId").Value,
                                                           InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                                           EncryptedDocPath = Inst.Attribute("EncryptDocPath") != null ? Inst.Attribute("EncryptDocPath").Value : string.Empty,
                                                           ErrorDocPath = Inst.Attribute("ErrorDocPath").Value,
                                                           RenderedExcelDocPath = Inst.Attribute("RenderedDocPath").Value,
                                                           PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                                           PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                                           PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                                                           Comment = Inst.Element("Comment") != null ? Inst.Element("Comment").Value : string.Empty,
                                                       };
            return listInstance;
        }

        /// <summary>
        /// Returns every row with no filter. The ClsReturn name lookup runs once per row on each
        /// enumeration.
        /// </summary>
        public IEnumerable<ClsInstanceLog> Select()
        {
            // The file is loaded once per call. Every row must carry a Params child and an integer
            // FormId and Status, or enumeration throws partway through.
            var listInstance = from Inst in FunPriLoadInstanceLogXml().Descendants("Row")
                               select new ClsInstanceLog
                               {
                                   FormId = int.Parse(Inst.Attribute("FormId").Value),
                                   PropPubOptionName = new ClsReturn().FunPubSelect(int.Parse(Inst.Attribute("FormId").Value)).PropPubStrName,
                                   DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                   ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),
                                   Status = int.Parse(Inst.Attribute("Status").Value),
                                   UserId = Inst.Attribute("UserId").Value,
                                   InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                   EncryptedDocPath = Inst.Attribute("EncryptDocPath").Value,
                                   ErrorDocPath = Inst.Attribute("ErrorDocPath").Value,
                                   RenderedExcelDocPath = Inst.Attribute("RenderedExcelDocPath").Value,
                                   PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                   PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                   Comment= Inst.Element("Comment") != null ? Inst.Element("Comment").Value : string.Empty,
                                   PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                                   PropPubMacroParams = (Inst.Element("Params").HasElements) ? FunPubGetParamsFromXEle(Inst.Element("Params")) : null,
                                   BTPath = Inst.Attribute("BTPath") != null ? Inst.Attribute("BTPath").Value : string.Empty
                               };
            return listInstance;
        }

        /// <summary>
        /// Its query and projection match the parameterless Select exactly, returning every row
        /// unfiltered.
        /// </summary>
        public IEnumerable<ClsInstanceLog> SelectRptType()
        {
            var listInstance = from Inst in FunPriLoadInstanceLogXml().Descendants("Row")
                               select new ClsInstanceLog
                               {
                                   FormId = int.Parse(Inst.Attribute("FormId").Value),
                                   PropPubOptionName = new ClsReturn().FunPubSelect(int.Parse(Inst.Attribute("FormId").Value)).PropPubStrName,
                                   DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                   ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),
                                   Status = int.Parse(Inst.Attribute("Status").Value),
                                   UserId = Inst.Attribute("UserId").Value,
                                   InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                   EncryptedDocPath = Inst.Attribute("EncryptDocPath").Value,
                                   ErrorDocPath = Inst.Attribute("ErrorDocPath").Value,
                                   RenderedExcelDocPath = Inst.Attribute("RenderedExcelDocPath").Value,
                                   PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                   PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                   Comment = Inst.Element("Comment") != null ? Inst.Element("Comment").Value : string.Empty,
                                   PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                                   PropPubMacroParams = (Inst.Element("Params").HasElements) ? FunPubGetParamsFromXEle(Inst.Element("Params")) : null,
                                   BTPath = Inst.Attribute("BTPath") != null ? Inst.Attribute("BTPath").Value : string.Empty
                               };
            return listInstance;
        }

        /// <summary>
        /// Projects only Status, so every other member of the results keeps its default value.
        /// </summary>
        public IEnumerable<ClsInstanceLog> SelectAllInstanceByStatus()
        {
            // Each result is a full ClsInstanceLog built through the parameterless constructor, so
            // each one reads the notification setting even though only Status is filled.
            var listInstance= from Inst in FunPriLoadInstanceLogXml().Descendants("Row")
            select new ClsInstanceLog
            { 
                Status = int.Parse(Inst.Attribute("Status").Value) };
            return listInstance;
        }
        /// <summary>
        /// Projects FormId, Status and ReportingDate only. ReportingDate comes back as midnight,
        /// since the file stores no time for it.
        /// </summary>
        public IEnumerable<ClsInstanceLog> SelectAllInstanceByStatusDt()
        {
            var listInstance= from Inst in FunPriLoadInstanceLogXml().Descendants("Row")
            select new ClsInstanceLog
            {FormId = int.Parse(Inst.Attribute("FormId").Value) ,
                Status = int.Parse(Inst.Attribute("Status").Value),
                ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value) };
            return listInstance;
        }

        /// <summary>
        /// Matches FormId, the exact DTC string and UserId. First() throws
        /// InvalidOperationException when nothing matches, and it takes the earliest row when the
        /// key is duplicated.
        /// </summary>
        public ClsInstanceLog Select(int FormId, DateTime Date,string UserId)
        {
            XDocument XDoc = FunPriLoadInstanceLogXml();

            logger.Debug("Select(): FormId={id} Date={date} userId={uid}",FormId,Date.ToString("dd-MMM-yyyy hh:mm:ss tt"),UserId);

            // FormId is turned into its decimal text and compared with the stored text. A stored
            // "05" therefore would not match form 5, whereas the update methods, which use
            // int.Parse, would find it.
            var listInstance = from Inst in XDoc.Descendants("Row")
                               where ((FormId.ToString()) == Inst.Attribute("FormId").Value) && (Inst.Attribute("DTC").Value == Date.ToString("dd-MMM-yyyy hh:mm:ss tt"))
                               && Inst.Attribute("UserId").Value == UserId
                               select new ClsInstanceLog
                               {
                                   FormId = int.Parse(Inst.Attribute("FormId").Value),
                                   DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                   ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),
                                   Status = int.Parse(Inst.Attribute("Status").Value),
                                   UserId = Inst.Attribute("UserId").Value,
                                   InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                   EncryptedDocPath = Inst.Attribute("EncryptDocPath").Value,
                                   ErrorDocPath = Inst.Attribute("ErrorDocPath") != null ? Inst.Attribute("ErrorDocPath").Value : string.Empty,
                                   RenderedExcelDocPath = Inst.Attribute("RenderedExcelDocPath").Value,
                                   PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                   PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                   PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                                   Comment = Inst.Element("Comment") != null ? Inst.Element("Comment").Value : string.Empty,
                                   BTPath =  Inst.Attribute("BTPath") != null ? Inst.Attribute("BTPath").Value : string.Empty
                               };

            return listInstance.First();
        }



        /// <summary>
        /// Same lookup as the overload above but without the user check, so any user's row with
        /// this key is returned.
        /// </summary>
        public ClsInstanceLog Select(int FormId, DateTime Date)
        {
            XDocument XDoc = FunPriLoadInstanceLogXml();

            logger.Debug("FormId={id} Date={date}", FormId, Date.ToString("dd-MMM-yyyy hh:mm:ss tt"));

            var listInstance = from Inst in XDoc.Descendants("Row")
                               where ((FormId.ToString()) == Inst.Attribute("FormId").Value) && (Inst.Attribute("DTC").Value == Date.ToString("dd-MMM-yyyy hh:mm:ss tt"))

                               select new ClsInstanceLog
                               {
                                   // ErrorDocPath is read without a null test here, unlike the
                                   // three-argument overload, so the attribute must be present on
                                   // the matched row.
                                   FormId = int.Parse(Inst.Attribute("FormId").Value),
                                   DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                   ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),
                                   Status = int.Parse(Inst.Attribute("Status").Value),
                                   UserId = Inst.Attribute("UserId").Value,
                                   InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                   EncryptedDocPath = Inst.Attribute("EncryptDocPath").Value,
                                   ErrorDocPath = Inst.Attribute("ErrorDocPath").Value,
                                   RenderedExcelDocPath = Inst.Attribute("RenderedExcelDocPath").Value,
                                   PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                   PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                   PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                                   Comment = Inst.Element("Comment") != null ? Inst.Element("Comment").Value : string.Empty,
                               };

            return listInstance.First();
        }

        /// <summary>
        /// Non-XBRL counterpart of Select(int, DateTime, string). It throws when no row matches.
        /// </summary>
        public ClsInstanceLog SelectNonXBRL(int FormId, DateTime Date,string UserId)
        {
            // Loads XML_NonXBRLInstanceLog.xml. The key text and the exact UserId test are the
            // same as in Select(int, DateTime, string).
            XDocument XDoc = FunPriLoadInstanceLogXmlNonXBRL();

            logger.Debug("FormId={id} Date={date} userId={uid}", FormId, Date.ToString("dd-MMM-yyyy hh:mm:ss tt"), UserId);

            var listInstance = from Inst in XDoc.Descendants("Row")
                               where ((FormId.ToString()) == Inst.Attribute("FormId").Value) && (Inst.Attribute("DTC").Value == Date.ToString("dd-MMM-yyyy hh:mm:ss tt"))
                               && Inst.Attribute("UserId").Value== UserId

                               select new ClsInstanceLog
                               {
                                   // Id must be present and an integer, and the rendered path is
                                   // read from RenderedDocPath, the non-XBRL attribute name.
                                   FormId = int.Parse(Inst.Attribute("FormId").Value),
                                   DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                   MaxId = int.Parse(Inst.Attribute("Id").Value),
                                   VersionSelected = Inst.Attribute("VersionSelected").Value,   
                                   ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),
                                   Status = int.Parse(Inst.Attribute("Status").Value),
                                   UserId = Inst.Attribute("UserId").Value,
                                   InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                   ErrorDocPath = Inst.Attribute("ErrorDocPath").Value != null ? Inst.Attribute("ErrorDocPath").Value : string.Empty,
                                   RenderedExcelDocPath = Inst.Attribute("RenderedDocPath").Value,
                                   PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                   PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                   Comment = Inst.Element("Comment") != null ? Inst.Element("Comment").Value : string.Empty,
                                   PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                               };

            return listInstance.First();
        }

        /// <summary>
        /// Same lookup as the three-argument SelectNonXBRL without the user check. First() throws
        /// InvalidOperationException when no row matches.
        /// </summary>
        public ClsInstanceLog SelectNonXBRL(int FormId, DateTime Date)
        {
            XDocument XDoc = FunPriLoadInstanceLogXmlNonXBRL();

            logger.Debug("FormId={id} Date={date}", FormId, Date.ToString("dd-MMM-yyyy hh:mm:ss tt"));

            var listInstance = from Inst in XDoc.Descendants("Row")
                               where ((FormId.ToString()) == Inst.Attribute("FormId").Value) && (Inst.Attribute("DTC").Value == Date.ToString("dd-MMM-yyyy hh:mm:ss tt"))

                               select new ClsInstanceLog
                               {
                                   FormId = int.Parse(Inst.Attribute("FormId").Value),
                                   DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                   MaxId = int.Parse(Inst.Attribute("Id").Value),
                                   VersionSelected = Inst.Attribute("VersionSelected").Value,
                                   ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),
                                   Status = int.Parse(Inst.Attribute("Status").Value),
                                   UserId = Inst.Attribute("UserId").Value,
                                   InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                   ErrorDocPath = Inst.Attribute("ErrorDocPath").Value != null ? Inst.Attribute("ErrorDocPath").Value : string.Empty,
                                   RenderedExcelDocPath = Inst.Attribute("RenderedDocPath").Value,
                                   PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                   PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                   Comment = Inst.Element("Comment") != null ? Inst.Element("Comment").Value : string.Empty,
                                   PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                               };

            return listInstance.First();
        }

        /// <summary>
        /// Status 10 stores the given path in ErrorDocPath and status 11 stores it in
        /// RenderedExcelDocPath. Any other status changes nothing, yet the file is still saved and
        /// true is returned.
        /// </summary>
        public bool FunPubUpdateRenderedExcel(string RenderedExcel, int FormId, DateTime DTC,int status)
        {
            // Unlike several status updates here, the whole operation, including the row lookup,
            // sits in one try, so a missing row returns false after an error entry.
            try
            {
                XDocument XDoc = null;
                XElement XELe = null;

                XDoc = FunPriLoadInstanceLogXml();

                // First takes the earliest row with this key when it is duplicated.
                XELe = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == FormId && xml2.Attribute("DTC").Value == DTC.ToString("dd-MMM-yyyy hh:mm:ss tt")).First();

                // Status is written only inside these two branches, so within this method a status
                // and its matching path always change together.
                if (status==10)
                {
                    XELe.SetAttributeValue("ErrorDocPath", RenderedExcel);
                    XELe.SetAttributeValue("Status", status);
                }

                else if (status==11)
                {
                    XELe.SetAttributeValue("RenderedExcelDocPath", RenderedExcel);
                    XELe.SetAttributeValue("Status", status);
                }

                // The save result is not checked; the true below is returned either way.
                FunPriSaveInstanceLogXml(XDoc);

                // Only a successful render (status 11) triggers the approver notification. Its
                // errors are logged separately so that the log update already saved still reports
                // true.
                if (isSendNotification && status==11)
                {
                    // This inner try keeps a failed user or department lookup from reaching the
                    // outer catch, which would turn the already saved update into false.
                    try
                    {
                        ClsUserModel objUserModel = new ClsUserModel();
                        ClsDepartmentModel objDepartmentModel = new ClsDepartmentModel();                     

                        ClsUserModel objUsermodelDetails = new ClsUserModel();
                        // The user id comes from the row just updated, not from this object.
                        objUsermodelDetails = objUserModel.FunPubSelectUserByLoginId(XELe.Attribute("UserId").Value);
                        objDepartmentModel.FunPubStrGetDepatmentEmailId(objUsermodelDetails.PropPubIntDepartmentId);

                    }
                    catch (Exception eMail)
                    {
                        logger.Error(eMail, "Unable to raise notification email for ApprovalReminder for {@FormId}", FormId);
                    }
                }

                return true;
            }
            catch (Exception exp)
            {
                // Failures of the load, the lookup or the attribute writes land here and give
                // false.
                logger.Error(exp,"FunPubUpdateRenderedExcel(): While updating instance log.");
                return false;
            }
        }

        /// <summary>
        /// On status 10 only ErrorDocPath is used. On status 11 the rendered and instance paths are
        /// stored, and a null in either of them makes SetAttributeValue remove that attribute.
        /// </summary>
        public bool FunPubUpdateRenderedNonXBRL(string RenderedOutPut, string InstancePath, string ErrorDocPath, int FormId, DateTime DTC, int status)
        {
            // Same flow as FunPubUpdateRenderedExcel against the non-XBRL file, without any
            // notification step.
            try
            {
                XDocument XDoc = null;
                XElement XELe = null;

                XDoc = FunPriLoadInstanceLogXmlNonXBRL();

                // First() throws when no row has this key; the outer catch logs it and returns
                // false.
                XELe = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == FormId && xml2.Attribute("DTC").Value == DTC.ToString("dd-MMM-yyyy hh:mm:ss tt")).First();

                if (status == 10)
                {
                    // A null ErrorDocPath becomes an empty string, so the attribute stays present
                    // and readers that call .Value on it keep working.
                    XELe.SetAttributeValue("ErrorDocPath", (ErrorDocPath != null) ? ErrorDocPath : string.Empty);
                    XELe.SetAttributeValue("Status", status);
                }

                else if (status == 11)
                {                  
                    XELe.SetAttributeValue("RenderedDocPath", RenderedOutPut);
                    XELe.SetAttributeValue("InstanceDocPath", InstancePath);
                    XELe.SetAttributeValue("Status", status);

                }

                FunPriSaveInstanceLogXmlNonXBRL(XDoc);

                return true;
            }
            catch (Exception exp)
            {
                logger.Error(exp,"FunPubUpdateRenderedNonXBRL(): While updating NX instance log.");
                return false;
            }
        }

        /// <summary>
        /// Overwrites InstanceDocPath and Status together on the row keyed by FormId and DTC. A
        /// null file name removes the attribute, which later breaks readers that call .Value on it.
        /// </summary>
        public bool FunPubUpdateInstanceFile(string InstanceFileName, int FormId, DateTime DTC,int status)
        {
           try
            {
                XDocument XDoc = null;
                XElement XELe = null;

                XDoc = FunPriLoadInstanceLogXml();

                // First takes the earliest row with this key. When no row exists, the exception is
                // logged with all four inputs and false is returned.
                XELe = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == FormId && xml2.Attribute("DTC").Value == DTC.ToString("dd-MMM-yyyy hh:mm:ss tt")).First();

                XELe.SetAttributeValue("InstanceDocPath", InstanceFileName);
                XELe.SetAttributeValue("Status", status);

                FunPriSaveInstanceLogXml(XDoc);

                return true;
            }
            catch(Exception exp)
            {
                logger.Error(exp,"FunPubUpdateInstanceFile(): input values are: {fname} {rid} {dtc} status={status}", InstanceFileName, FormId, DTC, status);
                return false;
            }
        }
        /// <summary>
        /// Same pattern as FunPubUpdateInstanceFile, writing to EncryptDocPath, the attribute name
        /// that the readers map to EncryptedDocPath.
        /// </summary>
        public bool FunPubUpdateEncryptionFile(string EncryptionFileName, int FormId, DateTime DTC, int status)
        {
            try
            {
                XDocument XDoc = null;
                XElement XELe = null;

                XDoc = FunPriLoadInstanceLogXml();

                XELe = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == FormId && xml2.Attribute("DTC").Value == DTC.ToString("dd-MMM-yyyy hh:mm:ss tt")).First();

                XELe.SetAttributeValue("EncryptDocPath", EncryptionFileName);
                XELe.SetAttributeValue("Status", status);
                FunPriSaveInstanceLogXml(XDoc);

                return true;
            }
            catch (Exception exp)
            {
                logger.Error(exp, "FunPubUpdateEncryptionFile(): input values are: {fname} {rid} {dtc} status={status}", EncryptionFileName, FormId, DTC, status);
                return false;
            }
        }

        /// <summary>
        /// Appends this instance's parameters to the existing Params of its row, so calling it
        /// twice duplicates them. The row is found by this object's FormId and DTC, which must be
        /// set beforehand.
        /// </summary>
        public void FunPubAddMetadataParams()
        {
            XDocument XDoc = null;

            XDoc = FunPriLoadInstanceLogXml();

            // No try block here: a missing row makes First() throw to the caller, and nothing is
            // saved.
            XElement XELe = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == FormId && xml2.Attribute("DTC").Value == DTC.ToString("dd-MMM-yyyy hh:mm:ss tt")).First()
                .Element("Params");


            if (PropPubMacroParams!=null && PropPubMacroParams.Count()>0)
            {
                foreach (ClsParameters item in PropPubMacroParams)
                {
                    // Keys and values go in untrimmed, unlike in Insert, so " A" is stored as "
                    // A". A null key or value makes XAttribute throw.
                    XElement xEleBaseInputs = new XElement("Param", new XAttribute("Key", item.PropPubStrKey), new XAttribute("Value", item.PropPubStrValue));
                    XELe.Add(xEleBaseInputs);
                }
            }
           
            FunPriSaveInstanceLogXml(XDoc);
        }

        /// <summary>
        /// Writes ErrorMsg as a one-element XML file under InstancePath\FormId, then points the row
        /// at it. A per-file mutex named by the full path is held across both steps.
        /// </summary>
        public bool FunPubUpdateErrorFile(string ErrorFile, string ErrorMsg, int FormId, DateTime DTC, int status)
        {
            try
            {
                Mutex mutexErrorFile = null;

                // The error file is a separate XML document whose only element, Error, holds
                // ErrorMsg as text. A null ErrorMsg gives an empty element.
                XDocument ErrorDoc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XElement("Error", ErrorMsg));

                // The folder is created first because XDocument.Save does not create missing
                // directories.
                if (!Directory.Exists(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InstancePath") + FormId.ToString()))
                {
                    // The existence test checks the folder without a trailing slash, while
                    // creation adds one; both name the same folder.
                    Directory.CreateDirectory(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InstancePath") + FormId.ToString() + "/");
                }

                try
                {
                    // The full error file path is passed as the mutex key, the same string used
                    // for the save below.
                    mutexErrorFile = CommonClass.ParallalOperations.AcquireMutex(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InstancePath") + FormId.ToString() + "/" + ErrorFile);

                    ErrorDoc.Save(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("InstancePath") + FormId.ToString() + "/" + ErrorFile);


                    XDocument XDoc = null;

                    // The log is loaded, changed and saved while the error-file mutex is still
                    // held, so the row update finishes before finally releases it.
                    XDoc = FunPriLoadInstanceLogXml();

                    XElement XELe = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == FormId && xml2.Attribute("DTC").Value == DTC.ToString("dd-MMM-yyyy hh:mm:ss tt")).First();

                    // Only the file name is stored, not the folder. To open the file, readers must
                    // rebuild the folder from RepositoryPath, InstancePath and the form id.
                    XELe.SetAttributeValue("ErrorDocPath", ErrorFile);
                    XELe.SetAttributeValue("Status",  status);

                    FunPriSaveInstanceLogXml(XDoc);

                }
                catch(Exception exp)
                {
                    logger.Error(exp,"Failed aquired mutex");
                }
                finally { CommonClass.ParallalOperations.ReleaseMutex(mutexErrorFile); }             

                return true;
            }
            catch (Exception exp)
            {
                return false;
            }
        }

        public bool FunPubUpdateErrorFile(string ErrorFile, int FormId, DateTime DTC,  int status)
        {
            try
            {
                XDocument XDoc = null;

                XDoc = FunPriLoadInstanceLogXml();

                // Lookup, update and save share one try. A missing row or a failed load is logged
                // with its message and gives false.
                XElement XELe = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == FormId && xml2.Attribute("DTC").Value == DTC.ToString("dd-MMM-yyyy hh:mm:ss tt")).First() ;

                // A null or empty file name keeps the existing ErrorDocPath and only changes
                // Status.
                if (!string.IsNullOrEmpty(ErrorFile))
                {
                    XELe.SetAttributeValue("ErrorDocPath", ErrorFile);
                }
                // Status is written in every case, even when ErrorDocPath is left alone.
                XELe.SetAttributeValue("Status", status);

                FunPriSaveInstanceLogXml(XDoc);

                return true;

            }
            catch (Exception exp)
            {
                logger.Error(exp,"Exception while updating instance log for error file. Message = {Message}", exp.Message);
                return false;
            }
        }

        /// <summary>
        /// Non-XBRL counterpart of the four-argument FunPubUpdateErrorFile, except that ErrorFile
        /// is always written: null removes the attribute and an empty string clears it.
        /// </summary>
        public bool FunPubUpdateErrorFileNonXBRL(string ErrorFile, int FormId, DateTime DTC, int status)
        {
            try
            {
                XDocument XDoc = null;

                XDoc = FunPriLoadInstanceLogXmlNonXBRL();

                XElement XELe = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == FormId && xml2.Attribute("DTC").Value == DTC.ToString("dd-MMM-yyyy hh:mm:ss tt")).First();

                XELe.SetAttributeValue("ErrorDocPath", ErrorFile);
                XELe.SetAttributeValue("Status", status);

                FunPriSaveInstanceLogXmlNonXBRL(XDoc);

                return true;

            }
            catch (Exception exp)
            {
                // Failures are not logged here; false is the only sign of them.
                return false;
            }
        }

        /// <summary>
        /// Sets Status and appends a RejectComment element. Repeated rejections add more
        /// RejectComment elements, and readers using Element see the first one.
        /// </summary>
        public void FunPubUpdateRejectionComment(int Status, int StrFormId, DateTime StrDTC, string Rcomment)
        {
            // No try block surrounds the lookup, so a missing row throws InvalidOperationException
            // to the caller and nothing is saved.
            XDocument XDoc = null;

            XDoc = FunPriLoadInstanceLogXml();

            XElement XELe = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == StrFormId && xml2.Attribute("DTC").Value == StrDTC.ToString("dd-MMM-yyyy hh:mm:ss tt")).First();

            XELe.SetAttributeValue("Status", Status);
            // Only null skips the element; an empty string still appends an empty RejectComment.
            if (Rcomment != null)
                XELe.Add(new XElement("RejectComment", Rcomment));

            FunPriSaveInstanceLogXml(XDoc);
        }

        /// <summary>
        /// Rejection with approver: after saving, the notification is sent whenever the flag is on,
        /// with no check that ApprovedBy is set. Its errors are logged and not rethrown.
        /// </summary>
        public void FunPubUpdateRejectionComment(int Status, int StrFormId, DateTime StrDTC, string Rcomment,string ApprovedBy)
        {
            XDocument XDoc = null;

            XDoc = FunPriLoadInstanceLogXml();

            XElement XELe = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == StrFormId && xml2.Attribute("DTC").Value == StrDTC.ToString("dd-MMM-yyyy hh:mm:ss tt")).First();

            XELe.SetAttributeValue("Status", Status);

            if (Rcomment!=null)
                XELe.Add(new XElement("RejectComment", Rcomment));

            // ApprovedBy is appended on rejection too. Readers take the first ApprovedBy, so a row
            // rejected before any approval shows the person who rejected it.
            if (ApprovedBy!=null)
                XELe.Add(new XElement("ApprovedBy", ApprovedBy));

            FunPriSaveInstanceLogXml(XDoc);

            if (isSendNotification)
            {
                try
                {
                    ClsUserModel objUserModel = new ClsUserModel();
                    ClsDepartmentModel objDepartmentModel = new ClsDepartmentModel();                  

                    ClsUserModel objUsermodelDetails = new ClsUserModel();
                    // The submitting user comes from the row's UserId. A failure here is logged
                    // and swallowed after the status has already been saved.
                    objUsermodelDetails = objUserModel.FunPubSelectUserByLoginId(XELe.Attribute("UserId").Value);
                    objDepartmentModel.FunPubStrGetDepatmentEmailId(objUsermodelDetails.PropPubIntDepartmentId);

                }
                catch (Exception exp)
                {
                    logger.Error(exp,"Error while send notification for rejection.");
                }
            }
        }

        /// <summary>
        /// Non-XBRL counterpart of the five-argument FunPubUpdateRejectionComment. It reads and
        /// saves XML_NonXBRLInstanceLog.xml, and a missing row throws to the caller before anything
        /// is saved.
        /// </summary>
        public void FunPubUpdateRejectionCommentNonXBRL(int Status, int StrFormId, DateTime StrDTC, string Rcomment, string ApprovedBy)
        {
            XDocument XDoc = null;

            XDoc = FunPriLoadInstanceLogXmlNonXBRL();

            XElement XELe = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == StrFormId && xml2.Attribute("DTC").Value == StrDTC.ToString("dd-MMM-yyyy hh:mm:ss tt")).First();

            XELe.SetAttributeValue("Status", Status);

            if (Rcomment != null)
            {
                XELe.Add(new XElement("RejectComment", Rcomment));
            }

            if (ApprovedBy != null)
                XELe.Add(new XElement("ApprovedBy", ApprovedBy));

            FunPriSaveInstanceLogXmlNonXBRL(XDoc);

            if (isSendNotification)
            {
                try
                {
                    ClsUserModel objUserModel = new ClsUserModel();
                    ClsDepartmentModel objDepartmentModel = new ClsDepartmentModel();

                    ClsUserModel objUsermodelDetails = new ClsUserModel();
                    objUsermodelDetails = objUserModel.FunPubSelectUserByLoginId(XELe.Attribute("UserId").Value);
                    objDepartmentModel.FunPubStrGetDepatmentEmailId(objUsermodelDetails.PropPubIntDepartmentId);

                }
                catch (Exception exp)
                {
                    logger.Error(exp,"Error while sending notification for NX rejection.");
                }
            }
        }

        /// <summary>
        /// Rewrites only ReportingDate, in "dd-MMM-yyyy" form with no time part, on the row keyed
        /// by this object's FormId and DTC.
        /// </summary>
        public void FunPubUpdateReportingDate()
        {
            XDocument XDoc = null;

            XDoc = FunPriLoadInstanceLogXml();

            // The key uses this object's FormId and DTC, and the new value comes from this
            // object's ReportingDate, so all three must be set before the call.
            XElement XELe = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == FormId && xml2.Attribute("DTC").Value == DTC.ToString("dd-MMM-yyyy hh:mm:ss tt")).First();

            XELe.SetAttributeValue("ReportingDate", this.ReportingDate.ToString("dd-MMM-yyyy"));

            FunPriSaveInstanceLogXml(XDoc);
        }

        /// <summary>
        /// Saving and loading go through ParallalOperations with the full file path. Every reader
        /// and writer of this log must use this same path for that coordination to apply.
        /// </summary>
        private bool FunPriSaveInstanceLogXml(XDocument XDoc)
        {
            // RepositoryPath, XmlDataBasePath and the file name are joined as plain text, so the
            // load method below must build exactly the same string.
            string strFileName = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_InstanceLog.xml";

            // The bool from SaveXDocument is passed through, but most callers in this class ignore
            // it.
            return CommonClass.ParallalOperations.SaveXDocument(XDoc, strFileName);
        }

        /// <summary>
        /// The non-XBRL log lives in the same folder under its own file name. Each writer must pair
        /// it with FunPriLoadInstanceLogXmlNonXBRL.
        /// </summary>
        private bool FunPriSaveInstanceLogXmlNonXBRL(XDocument XDoc)
        {
            string strFileName = CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_NonXBRLInstanceLog.xml";

            return CommonClass.ParallalOperations.SaveXDocument(XDoc, strFileName);
        }

        private XDocument FunPriLoadInstanceLogXml()
        {
            // Returns whatever GetXDocument gives for this path. The four-argument
            // FunPubUpdateStatus is the one caller here that tests the result for null.
            return CommonClass.ParallalOperations.GetXDocument(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_InstanceLog.xml");
        }

        private XDocument FunPriLoadInstanceLogXmlNonXBRL()
        {
            return CommonClass.ParallalOperations.GetXDocument(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "XML_NonXBRLInstanceLog.xml");
        }

        /// <summary>
        /// Returns the BaseFileName of the Return element whose Id matches, or null when none
        /// matches or the attribute is absent. The file is read directly on every call.
        /// </summary>
        public string FunPubReturnBaseInputFileName(int ParamIntReturnId)
        {
            string strBaseInputFileName = string.Empty;

            // Unlike the log paths, this one puts a backslash before the file name. The Id
            // comparison is text against the decimal form of ParamIntReturnId, and a Return
            // element without an Id attribute throws NullReferenceException.
            strBaseInputFileName = (from XDoc in XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "\\Returns.xml").Descendants("Return")
                                    where XDoc.Attribute("Id").Value == ParamIntReturnId.ToString() && XDoc.Attribute("BaseFileName") != null
                                    select XDoc.Attribute("BaseFileName").Value.ToString()).FirstOrDefault();

            return strBaseInputFileName;
        }

        public string FunPubReturnBaseInputFileNameNX(int ParamIntReturnId)
        {
            string strBaseInputFileName = string.Empty;

            // Same lookup against NonXBRLReturns.xml in the same folder.
            strBaseInputFileName = (from XDoc in XDocument.Load(CommonClass.Config.Get("RepositoryPath") + CommonClass.Config.Get("XmlDataBasePath") + "\\NonXBRLReturns.xml").Descendants("Return")
                                    where XDoc.Attribute("Id").Value == ParamIntReturnId.ToString() && XDoc.Attribute("BaseFileName") != null
                                    select XDoc.Attribute("BaseFileName").Value.ToString()).FirstOrDefault();

            return strBaseInputFileName;
        }

        /// <summary>
        /// Lists rows of one form whose status text is in arrStatusCodeId, always leaving out
        /// status 20. FormId 0 gives an empty list.
        /// </summary>
        public IEnumerable<ClsInstanceLog> FunPubClearInstanceLog(int FormId, double IntervalMinutes,string [] arrStatusCodeId)
        {
            // Status is tested twice: with int.Parse against 20, and as text for membership in
            // arrStatusCodeId. With arrStatusCodeId {"6", "20"}, a row with Status "20" is still
            // left out, and a row with Status "6" is kept only when its form id also matches.
            IEnumerable<ClsInstanceLog> listInstance = from Inst in FunPriLoadInstanceLogXml().Descendants("Row")
                                                       where (FormId != 0 && int.Parse(Inst.Attribute("FormId").Value) == FormId) && int.Parse(Inst.Attribute("Status").Value) != 20
                                                        && arrStatusCodeId.Contains(Inst.Attribute("Status").Value)
                                                       select new ClsInstanceLog
                                                       {
                                                           // No Params, BTPath or IsCims is read, so those
                                                           // properties keep their defaults.
                                                           FormId = int.Parse(Inst.Attribute("FormId").Value),
                                                           DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                                           ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),
                                                           Status = int.Parse(Inst.Attribute("Status").Value),
                                                           UserId = Inst.Attribute("UserId").Value,
                                                           InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                                           EncryptedDocPath = Inst.Attribute("EncryptDocPath").Value,
                                                           RenderedExcelDocPath = Inst.Attribute("RenderedExcelDocPath").Value,
                                                           ErrorDocPath = Inst.Attribute("ErrorDocPath").Value,
                                                           PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                                           PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                                           Comment = Inst.Element("Comment") != null ? Inst.Element("Comment").Value : string.Empty,
                                                       };
            return listInstance;
        }
        /// <summary>
        /// Minutes from dt to the current local time. A time 90 minutes ago gives 90.0, and a
        /// future time gives a negative value.
        /// </summary>
        public double DateDifference(DateTime dt)
        {
            DateTime dtLog = dt;
            // DateTime subtraction compares raw ticks and ignores Kind, and DTC values parsed from
            // the log have no Kind, so they are treated as local time.
            TimeSpan tsDifference = DateTime.Now - dtLog;
            // TotalMinutes keeps fractions, so a difference of 90 seconds gives 1.5.
            return tsDifference.TotalMinutes;
        }

        /// <summary>
        /// Points the row at the new instance file and clears ErrorDocPath to an empty string, so
        /// the row no longer refers to the earlier error.
        /// </summary>
        public bool FunPubUpdateBuschInsValPath(string InsFileName, int FormId, DateTime DTC, int status)
        {
            try
            {
                XDocument XDoc = null;
                XElement XELe = null;

                XDoc = FunPriLoadInstanceLogXml();

                // The lookup and all three attribute writes sit inside one try. Any failure,
                // including a missing row, returns false with nothing logged.
                XELe = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == FormId && xml2.Attribute("DTC").Value == DTC.ToString("dd-MMM-yyyy hh:mm:ss tt")).First();

                XELe.SetAttributeValue("ErrorDocPath","");
                XELe.SetAttributeValue("InstanceDocPath", InsFileName);
                XELe.SetAttributeValue("Status", status);

                FunPriSaveInstanceLogXml(XDoc);

                return true;
            }
            catch (Exception exp)
            {
                return false;
            }
        }

        public IEnumerable<ClsInstanceLog> Select(string UserId, DateTime FromDate, DateTime ToDate)
        {
            XDocument XDoc = FunPriLoadInstanceLogXml();
            // Holds the chosen mode: "", "Id", "Date" or "All".
            var compareControl = "";
            // A DateTime left at its default prints as year 0001. "/" in a custom format is
            // replaced by the culture's date separator, so both the "-" and "/" spellings are
            // tested.
            if (UserId == "All" && (FromDate.ToString("dd/MMM/yyyy") == "01-Jan-0001" || FromDate.ToString("dd/MMM/yyyy") == "01/Jan/0001") && (ToDate.ToString("dd/MMM/yyyy") == "01-Jan-0001" || ToDate.ToString("dd/MMM/yyyy") == "01/Jan/0001"))
            {
                // Four modes: no user and no dates gives everything, a user alone filters by user,
                // dates alone filter by date, and both filter by both. If only one of the two
                // dates is set, no branch matches and the empty value falls through to the
                // unfiltered query.
                compareControl = "";
            }
            else if (UserId != "All" && (FromDate.ToString("dd/MMM/yyyy") == "01-Jan-0001" || FromDate.ToString("dd/MMM/yyyy") == "01/Jan/0001") && (ToDate.ToString("dd/MMM/yyyy") == "01-Jan-0001" || ToDate.ToString("dd/MMM/yyyy") == "01/Jan/0001"))
            {
                // A specific user and no dates: filter on UserId only.
                compareControl = "Id";
            }
            else if (UserId == "All" && FromDate.ToString("dd/MMM/yyyy") != "01-Jan-0001" && FromDate.ToString("dd/MMM/yyyy") != "01/Jan/0001" && ToDate.ToString("dd/MMM/yyyy") != "01-Jan-0001" && ToDate.ToString("dd/MMM/yyyy") != "01/Jan/0001")
            {
                // All users inside the date window, which ends a day after ToDate.
                compareControl = "Date";
            }
            else if (UserId != "All" && FromDate.ToString("dd/MMM/yyyy") != "01-Jan-0001" && FromDate.ToString("dd/MMM/yyyy") != "01/Jan/0001" && ToDate.ToString("dd/MMM/yyyy") != "01-Jan-0001" && ToDate.ToString("dd/MMM/yyyy") != "01/Jan/0001")
            {
                // Both the user test and the date window apply.
                compareControl = "All";
            }
             
            // The ternary chain picks one of four deferred queries, all over the same loaded
            // document. None of them limits rows by category or leaves out status 20, unlike the
            // Select overloads above.
            var listInstance = compareControl == "All" ? from Inst in XDoc.Descendants("Row")
                               where (UserId == null || Inst.Attribute("UserId").Value == UserId)
                                && ((DateTime.Parse(Inst.Attribute("DTC").Value)) >= (FromDate)
                               && DateTime.Parse(Inst.Attribute("DTC").Value) <= (ToDate.AddDays(1)))

                               select new ClsInstanceLog
                               {
                                   // Comment is taken from the last Comment child. A row with
                                   // comments "a" then "b" shows "b" here, while Select(int) shows
                                   // "a".
                                   FormId = int.Parse(Inst.Attribute("FormId").Value),
                                   PropPubOptionName = new ClsReturn().FunPubSelect(int.Parse(Inst.Attribute("FormId").Value)).PropPubStrName,
                                   DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                   ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),                              
                                   Status = int.Parse(Inst.Attribute("Status").Value),
                                   UserId = Inst.Attribute("UserId").Value,
                                   InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                   EncryptedDocPath = Inst.Attribute("EncryptDocPath").Value,
                                   ErrorDocPath = Inst.Attribute("ErrorDocPath").Value,
                                   RenderedExcelDocPath = Inst.Attribute("RenderedExcelDocPath").Value,
                                   PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                   PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                   Comment = Inst.Element("Comment") != null ? Inst.Elements("Comment").LastOrDefault().Value : string.Empty,

                                   PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                                   PropPubMacroParams = (Inst.Element("Params").HasElements) ? FunPubGetParamsFromXEle(Inst.Element("Params")) : null,
                                   BTPath = Inst.Attribute("BTPath") != null ? Inst.Attribute("BTPath").Value : string.Empty
                               } :
                              compareControl == "Date" ? from Inst in XDoc.Descendants("Row")
                                                         where ((DateTime.Parse(Inst.Attribute("DTC").Value)) >= (FromDate)
                                                         && DateTime.Parse(Inst.Attribute("DTC").Value) <= (ToDate.AddDays(1)))
                                                         select new ClsInstanceLog
                                                         {
                                                             // Date mode: no user test, only the DTC window.
                                                             FormId = int.Parse(Inst.Attribute("FormId").Value),
                                                             PropPubOptionName = new ClsReturn().FunPubSelect(int.Parse(Inst.Attribute("FormId").Value)).PropPubStrName,
                                                             DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                                             ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),                                                            
                                                             Status = int.Parse(Inst.Attribute("Status").Value),
                                                             UserId = Inst.Attribute("UserId").Value,
                                                             InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                                             EncryptedDocPath = Inst.Attribute("EncryptDocPath").Value,
                                                             ErrorDocPath = Inst.Attribute("ErrorDocPath").Value,
                                                             RenderedExcelDocPath = Inst.Attribute("RenderedExcelDocPath").Value,
                                                             PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                                             PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                                             Comment = Inst.Element("Comment") != null ? Inst.Elements("Comment").LastOrDefault().Value : string.Empty,

                                                             PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                                                             PropPubMacroParams = (Inst.Element("Params").HasElements) ? FunPubGetParamsFromXEle(Inst.Element("Params")) : null,
                                                             BTPath = Inst.Attribute("BTPath") != null ? Inst.Attribute("BTPath").Value : string.Empty
                                                         } :
                              compareControl == "Id" ? from Inst in XDoc.Descendants("Row")
                                                       where (UserId == null || Inst.Attribute("UserId").Value == UserId)
                                                       select new ClsInstanceLog
                                                       {
                                                           // Id mode: UserId is a specific login here, since
                                                           // "All" never reaches this branch.
                                                           FormId = int.Parse(Inst.Attribute("FormId").Value),
                                                           PropPubOptionName = new ClsReturn().FunPubSelect(int.Parse(Inst.Attribute("FormId").Value)).PropPubStrName,
                                                           DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                                           ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),                                                          
                                                           Status = int.Parse(Inst.Attribute("Status").Value),
                                                           UserId = Inst.Attribute("UserId").Value,
                                                           InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                                           EncryptedDocPath = Inst.Attribute("EncryptDocPath").Value,
                                                           ErrorDocPath = Inst.Attribute("ErrorDocPath").Value,
                                                           RenderedExcelDocPath = Inst.Attribute("RenderedExcelDocPath").Value,
                                                           PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                                           PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                                           Comment = Inst.Element("Comment") != null ? Inst.Elements("Comment").LastOrDefault().Value : string.Empty,

                                                           PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                                                           PropPubMacroParams = (Inst.Element("Params").HasElements) ? FunPubGetParamsFromXEle(Inst.Element("Params")) : null,
                                                           BTPath = Inst.Attribute("BTPath") != null ? Inst.Attribute("BTPath").Value : string.Empty
                                                       } : (from Inst in XDoc.Descendants("Row")
                                                            select new ClsInstanceLog
                                                            {

                                                                // Unfiltered mode: every row is returned, as in the
                                                                // parameterless Select, but with the newest comment.
                                                                FormId = int.Parse(Inst.Attribute("FormId").Value),
                                                                PropPubOptionName = new ClsReturn().FunPubSelect(int.Parse(Inst.Attribute("FormId").Value)).PropPubStrName,
                                                                DTC = DateTime.Parse(Inst.Attribute("DTC").Value),
                                                                ReportingDate = DateTime.Parse(Inst.Attribute("ReportingDate").Value),
                                                                Status = int.Parse(Inst.Attribute("Status").Value),
                                                                UserId = Inst.Attribute("UserId").Value,
                                                                InstanceDocPath = Inst.Attribute("InstanceDocPath").Value,
                                                                EncryptedDocPath = Inst.Attribute("EncryptDocPath").Value,
                                                                ErrorDocPath = Inst.Attribute("ErrorDocPath").Value,
                                                                RenderedExcelDocPath = Inst.Attribute("RenderedExcelDocPath").Value,
                                                                PropPubBoolIsExtract = bool.Parse(Inst.Attribute("IsExtract").Value),
                                                                PropPubBoolIsInstance = bool.Parse(Inst.Attribute("IsInstance").Value),
                                                                Comment = Inst.Element("Comment") != null ? Inst.Elements("Comment").LastOrDefault().Value : string.Empty,

                                                                PropPubBoolIsCims = Inst.Attribute("IsCims") != null ? bool.Parse(Inst.Attribute("IsCims").Value) : false,
                                                                PropPubMacroParams = (Inst.Element("Params").HasElements) ? FunPubGetParamsFromXEle(Inst.Element("Params")) : null,
                                                                BTPath = Inst.Attribute("BTPath") != null ? Inst.Attribute("BTPath").Value : string.Empty
                                                            });

            return listInstance;
        }
        /// <summary>
        /// For API runs: sets the error path and status, and stores the request id and instance
        /// name only when they are non-empty. ".xml" is appended to the instance name, so "inst1"
        /// is stored as "inst1.xml".
        /// </summary>
        public bool FunPubUpdateErrorFileForAPI(string ErrorFile, int FormId, DateTime DTC, int status, string RequestID, string instName)
        {
            try
            {
                XDocument XDoc = null;

                XDoc = FunPriLoadInstanceLogXml();

                XElement XELe = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == FormId && xml2.Attribute("DTC").Value == DTC.ToString("dd-MMM-yyyy hh:mm:ss tt")).First();

                // ErrorFile and status are always written. A null ErrorFile removes the
                // ErrorDocPath attribute, since SetAttributeValue treats null as removal.
                XELe.SetAttributeValue("ErrorDocPath", ErrorFile);
                XELe.SetAttributeValue("Status", status);
                if (RequestID!=null && RequestID != string.Empty)
                {
                    XELe.SetAttributeValue("RequestId", RequestID);
                }
                if (instName!=null && instName!=string.Empty)
                {
                    // ".xml" is appended without checking the name, so a caller passing
                    // "inst1.xml" stores "inst1.xml.xml".
                    XELe.SetAttributeValue("InstanceDocPath", instName+".xml");
                }               

                FunPriSaveInstanceLogXml(XDoc);

                return true;

            }
            catch (Exception exp)
            {
                // Failures, including a missing row, return false with nothing logged.
                return false;
            }
        }

        /// <summary>
        /// Only BTPath is written, replacing the empty value that Insert sets. A row without a
        /// match makes First() throw, and the method returns false.
        /// </summary>
        public bool UpdateBTDetailsForAPI(string BTFile, int FormId, DateTime DTC)
        {
            try
            {
                XDocument XDoc = null;

                XDoc = FunPriLoadInstanceLogXml();

                // The row is matched by form id and DTC text, the same key as the other API
                // update.
                XElement XELe = XDoc.Descendants("Row").Where(xml2 => int.Parse(xml2.Attribute("FormId").Value) == FormId && xml2.Attribute("DTC").Value == DTC.ToString("dd-MMM-yyyy hh:mm:ss tt")).First();

                // A null BTFile removes the attribute, and readers then default BTPath to an empty
                // string.
                XELe.SetAttributeValue("BTPath", BTFile);

                FunPriSaveInstanceLogXml(XDoc);

                return true;

            }
            catch (Exception exp)
            {
                return false;
            }
        }
    }
}
