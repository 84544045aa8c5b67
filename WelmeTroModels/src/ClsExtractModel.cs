/*
 * Keeps extraction query definitions as Row elements in an XML_Query.xml file per return, under
 * the folder RepositoryPath + XmlDataBasePath + return id, and maps each Row to and from a
 * ClsExtractModel. The read methods load the whole file and project Rows into new model instances;
 * the insert and update methods rewrite the file after editing the matching Row. Before saving,
 * insert and update may first copy an Excel file name from the chosen provider's connection string
 * into the BaseFileName attribute of the matching Return in Returns.xml. New query ids come from
 * maxId, which insert calls while it builds the new Row.
 */
#region NameSpaces

using CommonClass;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.Routing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;

#endregion

namespace WelmeTro.Models
{
    /// <summary>
    /// Each instance is both a form model for one query definition and the entry point for the XML
    /// read and write methods; some methods read the file path and key from the instance's own
    /// properties rather than from parameters.
    /// </summary>
    public class ClsExtractModel : ClsMasterModel
    {
        #region Public Properties

        [DisplayName("Query Id")]
        public int PropPubIntQueryId { get; set; }

        [DisplayName("Query Name")]
        public string PropPubStrQueryName { get; set; }

        [DisplayName("Query")]
        public string PropPubStrQuery { get; set; }

        /// <summary>
        /// Choices for the return drop-down; the selected id goes into PropPubIntReturnId.
        /// </summary>
        [DisplayName("RBI Return")]
        public IEnumerable<SelectListItem> PropPubEnSelLstItmForms { get; set; }

        /// <summary>
        /// Picks which folder's XML_Query.xml is used; FunPubUpdateStatus and
        /// FunPubIsQueryNameAlreadyExists read it from the instance, so it must be set before
        /// calling them.
        /// </summary>
        public int PropPubIntReturnId { get; set; }

        [DisplayName("Source Provider Name")]
        public IEnumerable<SelectListItem> PropPubEnSeleLstItmSourceProvider { get; set; }

        /// <summary>
        /// Kept as a string because it is compared as text with the ProviderId attribute in
        /// XML_Providers.xml.
        /// </summary>
        public string PropPubStrSourceProviderId { get; set; }

        /// <summary>
        /// Filled only by FunPubSelectQueryByPreLnkBaseId; the other readers leave it null.
        /// </summary>
        public string PropPubStrSourceProviderName { get; set; }

        [DisplayName("ReturnTemplate")]
        public IEnumerable<SelectListItem> PropPubEnSelLstItmTemplates { get; set; }

        /// <summary>
        /// Stored as the TemplateId attribute, which FunPubSelectQueryByPreLnkBaseId filters on.
        /// </summary>
        public int PropPubIntTemplateId { get; set; }

        [DisplayName("Reporting Date Column")]
        public string PropPubStrRptDtClmnName { get; set; }

        /// <summary>
        /// Held as text and written as-is; a null value makes update drop the attribute and insert
        /// write it as empty.
        /// </summary>
        [DisplayName("Code Start Index")]
        public string PropPubStrCodeStartIndex { get; set; }

        [DisplayName("Is Active")]
        public bool PropPubBoolIsActive { get; set; }

        public IEnumerable<ClsCollapsibleList> PropPubEnColLstTblClmn { get; set; }

        [DisplayName("Destination Table")]
        public IEnumerable<SelectListItem> PropPubEnSelLstItmDestTbls { get; set; }

        [DisplayName("Destination Columns")]
        public IEnumerable<MapTable> PropPubEnMTDestColmns { get; set; }

        /// <summary>
        /// Groups used by the mapping view; the text that is stored is PropPubStrMappedGroups.
        /// </summary>
        public IEnumerable<MapTablesIsGroup> PropPubMapGroups { get; set; }

        /// <summary>
        /// Loaded from the DTM attribute; insert and update overwrite that attribute with the
        /// current local time rather than this value.
        /// </summary>
        public DateTime PropPubDTDTM { get; set; }
        /// <summary>
        /// Written verbatim as the MappedFields attribute; every reader needs that attribute, so it
        /// must not be null when inserting.
        /// </summary>
        public string PropPubStrMappedFields { get; set; }
        /// <summary>
        /// Optional in the file; readers give an empty string when the attribute is absent.
        /// </summary>
        public string PropPubStrMappedGroups { get; set; }

        /// <summary>
        /// Readers treat a missing IsAutoCode attribute as false.
        /// </summary>
        [DisplayName("Is Auto Code")]
        public bool PropPubBoolIsAutoCode { get; set; }

        /// <summary>
        /// Read from FilterValue when present; insert and update never write this attribute, so an
        /// existing value stays as it was.
        /// </summary>
        [DisplayName("Filter Value")]
        public string PropPubStrFilterValue { get; set; }

        public string PropPubStrVersion { get; set; }

        /// <summary>
        /// Finds one query by id in the given return's file. It returns null when the file is
        /// missing or no Row matches; otherwise it returns the first match.
        /// </summary>
        public ClsExtractModel FunPubSelectQuery(Int32 ParamIntReturnId, string ParamStrQueryId)
        {
            // A missing file means the return has no queries yet, so the result is null instead of
            // a load exception.
            if (!File.Exists(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + ParamIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml"))
            {
                return null;
            }

            // The id is matched as exact text, so "1000" will not match a stored "01000". Missing
            // required attributes such as QueryName or RptDtClmnName throw when a Row is
            // projected; optional ones default to empty or false.
            IEnumerable<ClsExtractModel> locExtdata = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + ParamIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml").Descendants("Row")
               .Where(XDoc => XDoc.Attribute("QueryId").Value == ParamStrQueryId).Select(XDoc => new ClsExtractModel
               {
                   PropPubIntQueryId = Convert.ToInt32(XDoc.Attribute("QueryId").Value),
                   PropPubStrQueryName = XDoc.Attribute("QueryName").Value,
                   PropPubIntReturnId = Int32.Parse(XDoc.Attribute("FormId").Value),
                   PropPubIntTemplateId = Int32.Parse(XDoc.Attribute("TemplateId").Value),
                   PropPubDTDTM = DateTime.Parse(XDoc.Attribute("DTM").Value),
                   PropPubBoolIsActive = Boolean.Parse(XDoc.Attribute("IsActive").Value),
                   PropPubStrMappedFields = XDoc.Attribute("MappedFields").Value,
                   PropPubStrMappedGroups = XDoc.Attribute("MappedGroups") != null ? XDoc.Attribute("MappedGroups").Value : string.Empty,
                   PropPubStrQuery = XDoc.Element("SelectQuery").Value,
                   PropPubStrSourceProviderId = XDoc.Attribute("ProviderId").Value,
                   PropPubStrRptDtClmnName = XDoc.Attribute("RptDtClmnName").Value,
                   PropPubStrCodeStartIndex = XDoc.Attribute("CodeStartIndex") != null ? XDoc.Attribute("CodeStartIndex").Value : string.Empty,
                   PropPubBoolIsAutoCode = XDoc.Attribute("IsAutoCode") != null ? Boolean.Parse(XDoc.Attribute("IsAutoCode").Value) : false,
                   PropPubStrFilterValue = XDoc.Attribute("FilterValue") != null ? XDoc.Attribute("FilterValue").Value : string.Empty
               }); //LINQ

            // Count() runs the filter and projection once, and First() runs them again on the
            // already loaded document.
            if (locExtdata.Count() > 0)
            {
                return locExtdata.First();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns every query of a return, or null if its file is missing. Loading is eager, but
        /// parsing each Row into a model is deferred until the caller enumerates the result.
        /// </summary>
        public IEnumerable<ClsExtractModel> FunPubSelectQueryByReturnId(Int32 ParamIntReturnId)
        {
            if (!File.Exists(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + ParamIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml"))
            {
                return null;
            }

            // Same projection as FunPubSelectQuery without a filter, so a malformed Row only
            // throws when enumeration reaches it.
            return XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + ParamIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml").Descendants("Row")
                .Select(XDoc => new ClsExtractModel
                {
                    PropPubIntQueryId = Convert.ToInt32(XDoc.Attribute("QueryId").Value),
                    PropPubStrQueryName = XDoc.Attribute("QueryName").Value,
                    PropPubIntReturnId = Int32.Parse(XDoc.Attribute("FormId").Value),
                    PropPubIntTemplateId = Int32.Parse(XDoc.Attribute("TemplateId").Value),
                    PropPubDTDTM = DateTime.Parse(XDoc.Attribute("DTM").Value),
                    PropPubBoolIsActive = Boolean.Parse(XDoc.Attribute("IsActive").Value),
                    PropPubStrMappedFields = XDoc.Attribute("MappedFields").Value,
                    PropPubStrMappedGroups = XDoc.Attribute("MappedGroups") != null ? XDoc.Attribute("MappedGroups").Value : string.Empty,
                    PropPubStrQuery = XDoc.Element("SelectQuery").Value,
                    PropPubStrSourceProviderId = XDoc.Attribute("ProviderId").Value,
                    PropPubStrRptDtClmnName = XDoc.Attribute("RptDtClmnName").Value,
                    PropPubStrCodeStartIndex = XDoc.Attribute("CodeStartIndex") != null ? XDoc.Attribute("CodeStartIndex").Value : string.Empty,
                    PropPubBoolIsAutoCode = XDoc.Attribute("IsAutoCode") != null ? Boolean.Parse(XDoc.Attribute("IsAutoCode").Value) : false,
                    PropPubStrFilterValue = XDoc.Attribute("FilterValue") != null ? XDoc.Attribute("FilterValue").Value : string.Empty
                }); //LINQ
        }

        /// <summary>
        /// Returns the queries of a return whose TemplateId equals the given id, and also fills the
        /// provider name. CodeStartIndex is not read here, so it stays null.
        /// </summary>
        public IEnumerable<ClsExtractModel> FunPubSelectQueryByPreLnkBaseId(Int32 ParamIntReturnId, Int32 ParamIntPreLnkBaseId)
        {
            if (!File.Exists(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + ParamIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml"))
            {
                return null;
            }

            // For each Row this loads the full list of active providers and takes the first whose
            // id text matches ProviderId. First throws if the provider is missing or inactive, and
            // that happens during enumeration.
            return XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + ParamIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml").Descendants("Row")
                .Where(XDoc => XDoc.Attribute("TemplateId").Value == ParamIntPreLnkBaseId.ToString()).Select(XDoc => new ClsExtractModel
                {
                    PropPubIntQueryId = Convert.ToInt32(XDoc.Attribute("QueryId").Value),
                    PropPubStrQueryName = XDoc.Attribute("QueryName").Value,
                    PropPubIntReturnId = Int32.Parse(XDoc.Attribute("FormId").Value),
                    PropPubIntTemplateId = Int32.Parse(XDoc.Attribute("TemplateId").Value),
                    PropPubDTDTM = DateTime.Parse(XDoc.Attribute("DTM").Value),
                    PropPubBoolIsActive = Boolean.Parse(XDoc.Attribute("IsActive").Value),
                    PropPubStrMappedFields = XDoc.Attribute("MappedFields").Value,
                    PropPubStrMappedGroups = XDoc.Attribute("MappedGroups") != null ? XDoc.Attribute("MappedGroups").Value : string.Empty,
                    PropPubStrQuery = XDoc.Element("SelectQuery").Value,
                    PropPubStrSourceProviderId = XDoc.Attribute("ProviderId").Value,
                    PropPubStrSourceProviderName = new ClsProviderModel().FunPubSelectAllActiveProviders().First(a => a.PropPubIntProviderId.ToString() == XDoc.Attribute("ProviderId").Value).PropPubStrProviderName,
                    PropPubStrRptDtClmnName = XDoc.Attribute("RptDtClmnName").Value,
                    PropPubBoolIsAutoCode = XDoc.Attribute("IsAutoCode") != null ? Boolean.Parse(XDoc.Attribute("IsAutoCode").Value) : false,
                    PropPubStrFilterValue = XDoc.Attribute("FilterValue") != null ? XDoc.Attribute("FilterValue").Value : string.Empty
                }); //LINQ
        }

        /// <summary>
        /// Rewrites the Row whose QueryId equals the given id in the file of ParamExtrMod's return,
        /// after the optional BaseFileName step. The parameter id picks the Row, while FormId and
        /// the file path come from the model.
        /// </summary>
        public void FunPubUpdateQuery(Int32 ParamStrQueryId, ClsExtractModel ParamExtrMod)
        {
            string strProviderID = ParamExtrMod.PropPubStrSourceProviderId;
            // The providers file sits directly under XmlDataBasePath, not inside a return's
            // folder.
            var xmlProviders = System.Xml.Linq.XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "XML_Providers.xml").Descendants("Row");
            // First throws if no provider has this id, which stops the update before the query
            // file is touched.
            System.Xml.Linq.XElement xDoclist = xmlProviders.Where(xdoc => xdoc.Attribute("ProviderId").Value == strProviderID).First();
            string providerType = xDoclist.Attribute("ProviderType").Value;

            // The Excel step runs only when the IsAutoUpdateBaseFileName setting parses as true
            // and the provider type matches EXCEL in any casing.
            if (Convert.ToBoolean(Config.Get("IsAutoUpdateBaseFileName")) && providerType.ToUpper() == "EXCEL")
            {
                // The stored connection string is encrypted; it is decrypted with a fixed key and
                // then split into its semicolon-separated parts.
                string decryptedString = EncryptDecrypt.Decrypt(xDoclist.Element("ConnectionString").Value, "<CONNECTION_STRING_KEY>");
                string[] arrconstr = decryptedString.Split(';');

                foreach (string item in arrconstr)
                {
                    // ".XLSX" already contains ".XLS", so the first test alone decides; any part
                    // naming an Excel file matches.
                    if (item.ToUpper().Contains(".XLS") || item.ToUpper().Contains(".XLSX"))
                    {
                        // Path.GetFileName keeps the text after the last path separator, e.g.
                        // "Data Source=/data/book.xlsx" gives "book.xlsx".
                        string filename = Path.GetFileName(item);
                        var FormMan = System.Xml.Linq.XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "Returns.xml");

                        var returnDOc = from q in FormMan.Descendants("Return") where q.Attribute("Id").Value == ParamExtrMod.PropPubIntReturnId.ToString() select q;
                        // FirstOrDefault yields null if Returns.xml has no Return with this Id,
                        // and the next line would then throw.
                        System.Xml.Linq.XElement xDoclist1 = returnDOc.ToList().FirstOrDefault();
                        // The attribute is updated when present and added when absent, so each
                        // Return holds at most one BaseFileName.
                        if (xDoclist1.Attribute("BaseFileName") != null)
                        {
                            xDoclist1.Attribute("BaseFileName").Value = filename;
                        }
                        else
                        {
                            System.Xml.Linq.XAttribute bm = new System.Xml.Linq.XAttribute("BaseFileName", filename);
                            xDoclist1.Add(bm);
                        }
                        // Returns.xml is saved once per matching part, so if several parts match,
                        // the last one's file name is what remains.
                        FormMan.Save(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "Returns.xml");//Xml document save        
                    }
                }
            }


            // This load has no existence check, so updating a return without a query file throws.
            var extData = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + ParamExtrMod.PropPubIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml");

            // Single throws when no Row or more than one Row has this QueryId.
            XElement LocXElmFind = extData.Descendants("Row").Single(XDoc => XDoc.Attribute("QueryId").Value == ParamStrQueryId.ToString());

            // Setting Attribute(...).Value needs the attribute to exist already; rows created by
            // FunPubInsertQuery always have these.
            LocXElmFind.Attribute("QueryName").Value = ParamExtrMod.PropPubStrQueryName;
            LocXElmFind.Attribute("FormId").Value = ParamExtrMod.PropPubIntReturnId.ToString();
            LocXElmFind.Attribute("TemplateId").Value = ParamExtrMod.PropPubIntTemplateId.ToString();
            LocXElmFind.Attribute("ProviderId").Value = ParamExtrMod.PropPubStrSourceProviderId;
            LocXElmFind.Element("SelectQuery").Value = ParamExtrMod.PropPubStrQuery;
            // A null reporting-date column is stored as empty text, because a null value cannot be
            // assigned to an attribute.
            LocXElmFind.Attribute("RptDtClmnName").Value = ParamExtrMod.PropPubStrRptDtClmnName != null ? ParamExtrMod.PropPubStrRptDtClmnName : string.Empty;
            LocXElmFind.Attribute("MappedFields").Value = ParamExtrMod.PropPubStrMappedFields;
            // SetAttributeValue adds the attribute if it is missing and removes it when the value
            // is null; readers then treat it as empty.
            LocXElmFind.SetAttributeValue("MappedGroups", ParamExtrMod.PropPubStrMappedGroups);
            // Stamped in dd-MMM-yyyy HH:mm:ss form, which the readers parse back with
            // DateTime.Parse.
            LocXElmFind.Attribute("DTM").Value = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            LocXElmFind.Attribute("IsActive").Value = ParamExtrMod.PropPubBoolIsActive.ToString();
            // A null CodeStartIndex removes the attribute, and IsAutoCode is always written as a
            // Boolean string.
            LocXElmFind.SetAttributeValue("CodeStartIndex", ParamExtrMod.PropPubStrCodeStartIndex);
            LocXElmFind.SetAttributeValue("IsAutoCode", ParamExtrMod.PropPubBoolIsAutoCode.ToString());

            extData.Save(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + ParamExtrMod.PropPubIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml"); //Xml document save
        }

        /// <summary>
        /// Computes the next QueryId for a return: 1000 when its file is missing, 1 when the file
        /// has no Rows, otherwise the largest id plus one.
        /// </summary>
        public int maxId(int ParamIntReturnId)
        {
            // Gives the first query of a brand-new return the id 1000; FunPubInsertQuery calls
            // this before the file is first saved.
            if (!File.Exists(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + ParamIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml"))
            {
                return 1000;
            }

            XDocument docId = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + ParamIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml");

            int SrNo = 0;
            // Max would throw on an empty sequence, so an existing file with no Rows keeps 0 and
            // returns 1.
            if (docId.Descendants("Row").Count() > 0)
            {
                SrNo = docId.Descendants("Row").Select(emp => int.Parse(emp.Attribute("QueryId").Value)).Max();
            }
            // E.g. Rows with ids 1000, 1001 and 1005 give 1006; gaps are not reused.
            return SrNo = SrNo + 1;
        }

        /// <summary>
        /// Saves the instance's PropPubBoolIsActive onto the Row named by PropPubIntReturnId and
        /// PropPubIntQueryId, so all three must be set first; other attributes are left alone.
        /// </summary>
        public void FunPubUpdateStatus()
        {
            XDocument docId = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + PropPubIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml");
            // The id is compared as a number here, so "01000" matches 1000, unlike the text
            // comparisons in the readers. Single throws on zero or duplicate matches.
            XElement LocXElmFind1 = docId.Descendants("Row").Single(XDoc => Convert.ToInt32(XDoc.Attribute("QueryId").Value) == PropPubIntQueryId);
            // Writes the Boolean through XLinq value conversion; the readers parse it with
            // Boolean.Parse.
            LocXElmFind1.SetAttributeValue("IsActive", PropPubBoolIsActive);
            docId.Save(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + PropPubIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml");
        }

        /// <summary>
        /// Appends a new Row to the return's file, creating the document with a Document root when
        /// the file does not exist. It runs the same BaseFileName step as FunPubUpdateQuery first.
        /// </summary>
        public void FunPubInsertQuery(ClsExtractModel ParamExtrMod)
        {

            string strProviderID = ParamExtrMod.PropPubStrSourceProviderId;
            var xmlProviders = System.Xml.Linq.XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "XML_Providers.xml").Descendants("Row");
            System.Xml.Linq.XElement xDoclist = xmlProviders.Where(xdoc => xdoc.Attribute("ProviderId").Value == strProviderID).First();
            string providerType = xDoclist.Attribute("ProviderType").Value;

            // Same Excel rule as in FunPubUpdateQuery: it applies only when the setting is true
            // and the provider type is EXCEL.
            if (Convert.ToBoolean(Config.Get("IsAutoUpdateBaseFileName")) && providerType.ToUpper() == "EXCEL")
            {
                string decryptedString = EncryptDecrypt.Decrypt(xDoclist.Element("ConnectionString").Value, "<CONNECTION_STRING_KEY>");
                string[] arrconstr = decryptedString.Split(';');

                foreach (string item in arrconstr)
                {
                    if (item.ToUpper().Contains(".XLS") || item.ToUpper().Contains(".XLSX"))
                    {
                        string filename = Path.GetFileName(item);
                        var FormMan = System.Xml.Linq.XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "Returns.xml");

                        var returnDOc = from q in FormMan.Descendants("Return") where q.Attribute("Id").Value == ParamExtrMod.PropPubIntReturnId.ToString() select q;
                        System.Xml.Linq.XElement xDoclist1 = returnDOc.ToList().FirstOrDefault();
                        if (xDoclist1.Attribute("BaseFileName") != null)
                        {
                            xDoclist1.Attribute("BaseFileName").Value = filename;
                        }
                        else
                        {
                            System.Xml.Linq.XAttribute bm = new System.Xml.Linq.XAttribute("BaseFileName", filename);
                            xDoclist1.Add(bm);
                        }
                        FormMan.Save(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "Returns.xml");//Xml document save        
                    }
                }
            }

            XDocument extData;
            // Without a file, a fresh document is built in memory and saved at the end; its folder
            // must already exist for that save to succeed.
            if (!File.Exists(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + ParamExtrMod.PropPubIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml"))
            {
                extData = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XComment("Document..."), new XElement("Document"));
            }
            else
            {
                extData = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + ParamExtrMod.PropPubIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml");
            }
            // The id comes from maxId, which rereads the file on disk, not this in-memory
            // document. QueryName, ProviderId and MappedFields must be non-null because the
            // XAttribute constructor rejects null values; nullable optional fields are turned into
            // empty text.
            extData.Element("Document").Add(new XElement("Row", new XAttribute("QueryId", maxId(ParamExtrMod.PropPubIntReturnId)), new XAttribute("QueryName", ParamExtrMod.PropPubStrQueryName),
                new XAttribute("FormId", ParamExtrMod.PropPubIntReturnId), new XAttribute("TemplateId", ParamExtrMod.PropPubIntTemplateId), new XAttribute("ProviderId", ParamExtrMod.PropPubStrSourceProviderId),
                new XAttribute("RptDtClmnName", ParamExtrMod.PropPubStrRptDtClmnName != null ? ParamExtrMod.PropPubStrRptDtClmnName : string.Empty), new XElement("SelectQuery", ParamExtrMod.PropPubStrQuery), new XAttribute("MappedFields", ParamExtrMod.PropPubStrMappedFields),
                new XAttribute("MappedGroups", ParamExtrMod.PropPubStrMappedGroups != null ? ParamExtrMod.PropPubStrMappedGroups : string.Empty),
                new XAttribute("DTM", DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss")), new XAttribute("IsActive", ParamExtrMod.PropPubBoolIsActive.ToString()),
                new XAttribute("CodeStartIndex", ParamExtrMod.PropPubStrCodeStartIndex != null ? ParamExtrMod.PropPubStrCodeStartIndex : string.Empty),
                new XAttribute("IsAutoCode", ParamExtrMod.PropPubBoolIsAutoCode.ToString())));

            extData.Save(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + ParamExtrMod.PropPubIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml"); //Xml document save
        }

        /// <summary>
        /// Runs the given query through ClsSqlQuerys against the given provider and returns only
        /// the first result table; the call throws if no table comes back.
        /// </summary>
        internal DataTable FunPubExecuteQuery(string ParamStrQuery, int ParamProviderId)
        {
            return new ClsSqlQuerys().FunPubStaReturnDataSet(ParamProviderId, ParamStrQuery).Tables[0];
        }



        /// <summary>
        /// Reports whether another query in the instance's return already uses this exact,
        /// case-sensitive name. Pass the current query's id when editing so its own Row is skipped;
        /// a new query can pass an id not in the file, such as 0.
        /// </summary>
        public bool FunPubIsQueryNameAlreadyExists(String StrLocQueryName, int IntLocQueryId)
        {
            if (!File.Exists(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + PropPubIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml"))
            {
                return false;
            }
            // A Row counts as a duplicate only when its QueryId text differs from the given id and
            // its QueryName is equal to the given name.
            var LocXDoc = XDocument.Load(Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + PropPubIntReturnId + Path.DirectorySeparatorChar + "XML_Query.xml").Descendants("Row")
                .Where(xdocQuery => xdocQuery.Attribute("QueryId").Value != IntLocQueryId.ToString() && xdocQuery.Attribute("QueryName").Value == StrLocQueryName);
            if (LocXDoc.Count() > 0)
            {
                // Duplicate Value found in XML file
                return true;
            }

            return false;
        }
        #endregion
    }
}
