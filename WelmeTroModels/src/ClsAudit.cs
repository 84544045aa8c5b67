/*
 * Records audit entries as Row elements in a single XML file and reads them back as ClsAudit
 * objects for display. A caller builds an instance through one of the constructors, which stamp
 * the local time and record the action, user, remark and column name/value pairs. It then calls
 * FunPubInsertAudit, which either creates the file holding that one row or loads the file, appends
 * the row and saves it. The three FunPubSelectAuditDetails overloads load the same file, sort rows
 * newest first, optionally filter them and project each into a new ClsAudit carrying its option's
 * display name. All file access goes through the private load and save helpers, which share one
 * static mutex.
 */
using CommonClass;
using Microsoft.AspNetCore.Mvc.Rendering;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Xml.Linq;

namespace WelmeTro.Models
{
    public class ClsAudit : ClsMasterModel
    {
        /// <summary>
        /// Serilog logger tagged with this class as its source context; insert, load and save
        /// failures are only logged here, while the select methods also throw.
        /// </summary>
        ILogger logger = Log.ForContext<ClsAudit>();

        public ClsAudit() { }

        /// <summary>
        /// PropPubDTC is stamped with local time when the object is built, not when it is inserted.
        /// AuditType is stored by enum name, so auditType.Update becomes "Update", the text the
        /// filtered select compares against. ColumnName and ColumnValue are paired by index, so
        /// ColumnValue needs at least as many entries as ColumnName.
        /// </summary>
        public ClsAudit(
            string OptionId, 
            auditType AuditType, 
            string UserId, 
            string Remark, 
            string[] ColumnName, 
            string[] ColumnValue) 
        {
            this.PropPubStrOptionId = OptionId;
            this.PropPubDTC = System.DateTime.Now;
            this.PropPubStrAuditType = AuditType.ToString();
            this.PropPubIntUserId = UserId;
            this.PropPubStrRemark = Remark;
            this.PropPubArrStrColumnNames = ColumnName;
            this.PropPubArrStrColumnValues = ColumnValue;
        }

        /// <summary>
        /// Same as the six-argument constructor plus VersionSelected, which only the append path of
        /// FunPubInsertAudit writes into the row.
        /// </summary>
        public ClsAudit(
            string OptionId,
            auditType AuditType,
            string UserId,
            string Remark,
            string[] ColumnName,
            string[] ColumnValue,
            string VersionSelected)
        {
            this.PropPubStrOptionId = OptionId;
            this.PropPubDTC = System.DateTime.Now;
            this.PropPubStrAuditType = AuditType.ToString();
            this.PropPubIntUserId = UserId;
            this.PropPubStrRemark = Remark;
            this.PropPubArrStrColumnNames = ColumnName;
            this.PropPubArrStrColumnValues = ColumnValue;
            this.VersionSelected = VersionSelected;
        }

        /// <summary>
        /// The member names, not the numbers, are what end up in the file, so renaming a member
        /// changes the text written and stops it matching existing rows.
        /// </summary>
        public enum auditType
        {
            Insert = 0,
            Update = 1
        }

        public DateTime PropPubDTC { get; set; }
        public string PropPubStrRemark { get; set; }
        public string[] PropPubArrStrColumnNames { get; set; }
        public string[] PropPubArrStrColumnValues { get; set; }
        public IEnumerable<SelectListItem> PropPubEnSelItmOptions { get; set; }
        public string PropPubStrOptionId { get; set; }
        public IEnumerable<SelectListItem> PropPubEnSelItmForms { get; set; }
        public string PropPubIntId { get; set; }
        public IEnumerable<SelectListItem> PropPubEnSelItmUsers { get; set; }
        public string PropPubIntUserId { get; set; }
        public IEnumerable<SelectListItem> PropPubEnSelItmAuditTypes { get; set; }
        public string PropPubStrAuditType { get; set; }
        public DateTime ProPubDTFromDate { get; set; }
        public DateTime ProPubDTToDate { get; set; }
        public string PropPubOptionName { get; set; }
        public string PropPubAuditMode { get; set; }

        /// <summary>
        /// Static, so every instance in the process shares it. Load and save each take it for their
        /// own file access; inserting also holds it across its load and save.
        /// </summary>
        private static Mutex mutexAudit = new Mutex();
        public bool IsApproval { get; set; }
        public bool IsCIMSApproval { get; set; }
        public int PropPubIntSelectedTab { get; set; }
        public int PropPubIntLinkId { get; set; }
        public string VersionSelected { get; set; }

        public IEnumerable<ClsInstanceLog> PropPubInstanceLog { get; set; }

        [DefaultValue(false)]
        public bool IsAdminUser { get; set; }
        /// <summary>
        /// Builds a fresh document whose root holds just this instance's row and saves it over the
        /// audit path; FunPubInsertAudit calls it only when the file does not exist yet. The time
        /// uses a 12-hour clock with an AM/PM designator, so 14:05:09 is written as 02:05:09 PM.
        /// The select methods read it back with DateTime.Parse, so both sides depend on the current
        /// culture's month names and designators.
        /// </summary>
        void FunPriCreateAudit()
        {
            XDocument objXDoc = new XDocument
                (
                    new XDeclaration("1.0", "utf-8", "yes"),
                    new XComment("Audit Doc..."),
                    new XElement("Document",
                                 new XElement("Row",
                                              new XAttribute("OptionId", PropPubStrOptionId),
                                              new XAttribute("AuditDateTime", PropPubDTC.ToString("dd-MMM-yyyy hh:mm:ss tt")),
                                              new XAttribute("AuditType", PropPubStrAuditType),
                                              new XAttribute("UserId", PropPubIntUserId),
                                              new XAttribute("Remark", PropPubStrRemark),
                                              new XAttribute("VersionSelected", "")
                                 )
                    )
                );

            // A null name array means the row is written with no Element children.
            if (PropPubArrStrColumnNames != null)
            {
                for (int i = 0; i < PropPubArrStrColumnNames.Count(); i++)
                {
                    // Element i pairs the name at index i with the value at the same index; a
                    // shorter value array throws IndexOutOfRangeException, and a null value entry
                    // makes XAttribute throw.
                    objXDoc.Root.Element("Row").Add(new XElement("Element",
                                                                   new XAttribute("ColumnName", PropPubArrStrColumnNames[i]),
                                                                   new XAttribute("ColumnValue", PropPubArrStrColumnValues[i])
                                                                   )
                                                                              );
                }
            }

            FunPriSaveAuditXml(objXDoc);

        }

        /// <summary>
        /// Takes the mutex first so the existence check, load, append and save run without another
        /// caller's write landing in between. The nested WaitOne calls in the helpers succeed
        /// because a Mutex already owned by this thread can be acquired again, and each acquisition
        /// is balanced by its own ReleaseMutex. Errors are logged and swallowed, so callers get no
        /// signal that an entry was lost.
        /// </summary>
        public void FunPubInsertAudit()
        {
            try
            {
                mutexAudit.WaitOne();
                // The path is plain string concatenation, so RepositoryPath and XmlDataBasePath
                // must carry their own trailing separators.
                if (!(System.IO.File.Exists(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Audit.xml")))
                {
                    FunPriCreateAudit();
                    return;
                }

                XDocument objxdoc = FunPriLoadAuditXml();
                if (objxdoc == null)
                {
                    logger.Error("Unable to load audit file.");
                    return;
                }

                // Same layout as the row FunPriCreateAudit writes. A null VersionSelected becomes
                // an empty string because XAttribute does not accept a null value; the other
                // properties get no such substitution.
                XElement objXNewAuditRow = new XElement("Row",
                                               new XAttribute("OptionId", PropPubStrOptionId),
                                               new XAttribute("AuditDateTime", PropPubDTC.ToString("dd-MMM-yyyy hh:mm:ss tt")),
                                               new XAttribute("AuditType", PropPubStrAuditType),
                                               new XAttribute("UserId", PropPubIntUserId),
                                               new XAttribute("Remark", PropPubStrRemark),
                                               new XAttribute("VersionSelected", VersionSelected != null ? VersionSelected : "")
                                               );

                if (PropPubArrStrColumnNames != null)
                {
                    for (int i = 0; i < PropPubArrStrColumnNames.Count(); i++)
                    {
                        objXNewAuditRow.Add(new XElement("Element",
                                                       new XAttribute("ColumnName", PropPubArrStrColumnNames[i]),
                                                       new XAttribute("ColumnValue", PropPubArrStrColumnValues[i])
                                                      )
                                                      );
                    }
                }

                // New rows go after existing ones, so the file stays in insertion order and the
                // select methods do the time sorting when reading.
                objxdoc.Element("Document").Add(objXNewAuditRow);
                FunPriSaveAuditXml(objxdoc);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error while inserting to audit log.");
            }
            finally
            {
                mutexAudit.ReleaseMutex();
            }
        }

        /// <summary>
        /// Returns rows whose time lies from FromDate through Todate plus one day, optionally
        /// narrowed by exact, case-sensitive matches on option, user and audit type; a null or
        /// empty filter argument is skipped. The result is a lazy query over the loaded document,
        /// so parsing and option lookup run only when the caller enumerates it. Errors therefore
        /// surface during enumeration, and each enumeration repeats the work.
        /// </summary>
        public IEnumerable<ClsAudit> FunPubSelectAuditDetails(string OptionId, string UserId, string AuditType, DateTime FromDate, DateTime Todate)
        {
            XDocument objxdoc = FunPriLoadAuditXml();
            if (objxdoc == null)
            {
                logger.Error("Unable to load audit log file");
                // Unlike FunPubInsertAudit, the readers treat a missing or unreadable file as an
                // exception.
                throw new Exception("Unable to load audit log file");
            }

            // AddDays(1) widens the upper bound by a day. With Todate at midnight of day D, rows
            // up to and including midnight of D+1 match, so the whole of D is covered.
            IEnumerable<XElement> elements = (from xml2 in objxdoc.Descendants("Row")
                                              orderby Convert.ToDateTime(xml2.Attribute("AuditDateTime").Value) descending
                                              where DateTime.Parse(xml2.Attribute("AuditDateTime").Value) >= FromDate && DateTime.Parse(xml2.Attribute("AuditDateTime").Value) <= Todate.AddDays(1)
                                              select xml2);

            if (!string.IsNullOrEmpty(OptionId))
            {
                elements = from xml2 in elements
                           where xml2.Attribute("OptionId").Value == OptionId
                           select xml2;
            }

            if (!string.IsNullOrEmpty(UserId))
            {
                elements = from xml2 in elements
                           where xml2.Attribute("UserId").Value == UserId
                           select xml2;
            }

            if (!string.IsNullOrEmpty(AuditType))
            {
                elements = from xml2 in elements
                           where xml2.Attribute("AuditType").Value == AuditType
                           select xml2;
            }

            // Option names come from ClsOptionsModel.FunPubSelectAllOptions and are matched to
            // each row by OptionId.
            IEnumerable<ClsOptionsModel> ObjOptions = new ClsOptionsModel().FunPubSelectAllOptions();

            // First() throws InvalidOperationException when no option has the row's OptionId, so
            // the null check on OptionName only applies when such an option exists. An absent
            // OptionId attribute on its own falls back to an empty string.
            return (from Aud in elements
                    select new ClsAudit
                    {
                        PropPubStrOptionId = Aud.Attribute("OptionId") != null ? Aud.Attribute("OptionId").Value : "",
                        PropPubOptionName = ObjOptions.Where(Opt => Opt.OptionId == Aud.Attribute("OptionId").Value).First().OptionName != null ? ObjOptions.Where(Opt => Opt.OptionId == Aud.Attribute("OptionId").Value).First().OptionName : "",
                        PropPubDTC = (Aud.Attribute("AuditDateTime") != null ? DateTime.Parse(Aud.Attribute("AuditDateTime").Value) : DateTime.Parse(Aud.Attribute("AuditDateTime").Value)),
                        PropPubStrAuditType = Aud.Attribute("AuditType") != null ? Aud.Attribute("AuditType").Value : "",
                        PropPubIntUserId = Aud.Attribute("UserId") != null ? Aud.Attribute("UserId").Value : "",
                        PropPubStrRemark = Aud.Attribute("Remark") != null ? Aud.Attribute("Remark").Value : "",
                        VersionSelected = Aud.Attribute("VersionSelected") != null ? Aud.Attribute("VersionSelected").Value : "",
                    });
        }

        /// <summary>
        /// Returns every row whose UserId equals LoginId exactly, newest first, with the same lazy
        /// evaluation as the filtered overload. Only VersionSelected is read with a null check, so
        /// a row lacking any other attribute makes enumeration throw NullReferenceException.
        /// PropPubStrOptionId is left unset in the results.
        /// </summary>
        public IEnumerable<ClsAudit> FunPubSelectAuditDetails(string LoginId)
        {
            XDocument objxdoc = FunPriLoadAuditXml();
            if (objxdoc == null)
            {
                logger.Error("Unable to load audit log file");
                throw new Exception("Unable to load audit log file");
            }

            IEnumerable<XElement> elements = (from xml2 in objxdoc.Descendants("Row")
                                              orderby Convert.ToDateTime(xml2.Attribute("AuditDateTime").Value) descending
                                              where xml2.Attribute("UserId").Value == LoginId
                                              select xml2);

            IEnumerable<ClsOptionsModel> ObjOptions = new ClsOptionsModel().FunPubSelectAllOptions();

            return from Aud in elements
                   select new ClsAudit
                   {
                       PropPubOptionName = ObjOptions.Where(Opt => Opt.OptionId == Aud.Attribute("OptionId").Value).First().OptionName,
                       PropPubDTC = DateTime.Parse(Aud.Attribute("AuditDateTime").Value),
                       PropPubStrAuditType = Aud.Attribute("AuditType").Value,
                       PropPubIntUserId = Aud.Attribute("UserId").Value,
                       PropPubStrRemark = Aud.Attribute("Remark").Value,
                       VersionSelected = Aud.Attribute("VersionSelected") != null ? Aud.Attribute("VersionSelected").Value : string.Empty,
                   };
        }

        /// <summary>
        /// Returns all rows newest first with no filtering, projected the same way as the LoginId
        /// overload, including its need for each row's OptionId to match an option.
        /// </summary>
        public IEnumerable<ClsAudit> FunPubSelectAuditDetails()
        {
            XDocument objxdoc = FunPriLoadAuditXml();
            if (objxdoc == null)
            {
                logger.Error("Unable to load audit log file");
                throw new Exception("Unable to load audit log file");
            }
            IEnumerable<XElement> elements = (from xml2 in objxdoc.Descendants("Row")
                                              orderby Convert.ToDateTime(xml2.Attribute("AuditDateTime").Value) descending
                                              select xml2);

            IEnumerable<ClsOptionsModel> ObjOptions = new ClsOptionsModel().FunPubSelectAllOptions();

            return from Aud in elements
                   select new ClsAudit
                   {
                       PropPubOptionName = ObjOptions.Where(Opt => Opt.OptionId == Aud.Attribute("OptionId").Value).First().OptionName,
                       PropPubDTC = DateTime.Parse(Aud.Attribute("AuditDateTime").Value),
                       PropPubStrAuditType = Aud.Attribute("AuditType").Value,
                       PropPubIntUserId = Aud.Attribute("UserId").Value,
                       PropPubStrRemark = Aud.Attribute("Remark").Value,
                       VersionSelected = Aud.Attribute("VersionSelected") != null ? Aud.Attribute("VersionSelected").Value : string.Empty,
                   };
        }

        /// <summary>
        /// Writes the whole document over the audit file, so every append rewrites the file in
        /// full. Returns true on success and false after logging any exception.
        /// </summary>
        private bool FunPriSaveAuditXml(XDocument xDoc)
        {
            try
            {
                mutexAudit.WaitOne();
                xDoc.Save(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Audit.xml");
                return true;

            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error while saving audit file.");
            }
            finally
            {
                mutexAudit.ReleaseMutex();
            }

            return false;
        }

        /// <summary>
        /// Returns the parsed audit file, or null when it is absent or fails to load, after logging
        /// the cause. Callers must treat null as failure: FunPubInsertAudit logs it and gives up,
        /// and the select methods throw.
        /// </summary>
        private XDocument FunPriLoadAuditXml()
        {
            try
            {

                mutexAudit.WaitOne();
                XDocument objxdoc = new XDocument();
                string strFileName = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Audit.xml";
                if (File.Exists(strFileName))
                {
                    objxdoc = XDocument.Load(strFileName);
                    return objxdoc;
                }
                else
                    logger.Error("Unable to find audit file {filename}", strFileName);

            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error while loading audit file.");
            }
            finally
            {
                mutexAudit.ReleaseMutex();
            }

            return null;
        }
    }
}
