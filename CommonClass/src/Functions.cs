/*
 * Fills in fields of a staging XML file from master XML lookups, and builds a table-to-column tree
 * from database metadata. Each ClsAutoPopulate method loads the staging file, rewrites attributes
 * on its Row elements in memory, and saves the whole document back to the same path. The borrower,
 * group and industry methods share one pattern: copy a master into a two-column array sorted by
 * key, pick the config rows whose FormId equals returnID, then for each config row walk the
 * matching staging rows in key order and copy the master's second value into the configured field.
 * ClsCollapsibleList only reads query results and writes no file.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using Serilog;
using System.Xml.Linq;
using System.Linq;
using System.IO;
using System.Collections;
using System.Xml.XPath;
using System.Xml.Xsl;
namespace CommonClass
{
    public class ClsAutoPopulate
    {
        /// <summary>
        /// Only staging rows whose PreLnkBaseId is "3" are touched. For each one, its COMMODITY
        /// value is looked up against the value attribute of data elements in CommodityMaster.xml,
        /// and the first hit supplies the unit name and unit id. Rows with no match keep their
        /// existing attributes.
        /// </summary>
        public void fn_autoPopulateCommodityDetails(string returnID, string stagingPath)
        {
            try
            {
                string plId = "3";
                string stagepath = stagingPath;
                // The path is built by plain concatenation with no separator, so the two
                // configuration values must already end in one.
                string masterPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + @"CommodityMaster.xml";
                XElement modelmodule = XElement.Load(stagepath);
                XElement modelmaster = XElement.Load(masterPath);
                foreach (XElement r in modelmodule.Descendants("Row").Where(r => r.Attribute("PreLnkBaseId").Value == plId).Select(r => r))
                {
                    string commodity = r.Attribute("COMMODITY").Value;
                    // The query is deferred, so Count and ElementAt below each run it again over
                    // the master.
                    var unitId = modelmaster.Descendants("data").Where(r => r.Attribute("value").Value == commodity).Select(r => r);
                    if (unitId.Count() > 0)
                    {
                        XElement unit = unitId.ElementAt(0);
                        r.SetAttributeValue("X010_MEASUREMENT_UNIT", unit.Attribute("unit").Value);
                        r.SetAttributeValue("MU", unit.Attribute("unit_Id").Value);
                    }
                }
                // The staging file is written back in place, and any rows that were not matched
                // are saved unchanged.
                modelmodule.Save(stagepath);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Each config row gives a staging field name (Field) and a row group (PLID). Every staging
        /// row in that group whose PAN appears in the PanMaster has that field overwritten with the
        /// second attribute of the matching master row.
        /// </summary>
        public void fn_autoPopulateBorrowerName(string masterPath, string stagepath, string configPath, string returnID)
        {
            XElement panMaster = XElement.Load(masterPath).Element("PanMaster");
            XElement staging = XElement.Load(stagepath);
            XElement configMaster = XElement.Load(configPath);
            // Sorting the master by PanNo and the staging rows by PAN lets the lookup below scan
            // forward from the last hit instead of from the start.
            var panMasterOrdered = panMaster.Elements("Row").OrderBy(s => (string)s.Attribute("PanNo"));
            var sort = configMaster.Descendants("Row").Where(r => (r.Attribute("FormId").Value == returnID)).Select(r => r);
            // Column 0 holds each master row's first attribute and column 1 its second, in
            // document order; the lookup compares column 0 against the PAN.
            string[,] dataArray = new string[(panMasterOrdered.Count()), 2];
            int rowId = 0;
            int coulumnId = 0;
            foreach (XElement pm in panMasterOrdered)
            {
                foreach (var attributes in pm.Attributes())
                {
                    dataArray[rowId, coulumnId] = attributes.Value.ToString();
                    coulumnId++;
                }
                coulumnId = 0;
                rowId++;
            }
            foreach (var item in sort)
            {
                string individual_fields = item.Attribute("Field").Value;
                string plId = item.Attribute("PLID").Value;
                var prenl = staging.Descendants("Row").Where(r => r.Attribute("PreLnkBaseId").Value == plId).Select(r => r);
                var ss = prenl.OrderBy(s => (string)s.Attribute("PAN")).Select(r => r);
                // check is reset for each config row because each one walks its own sorted subset
                // of staging rows.
                int check = 0;
                foreach (var abcd in ss)
                {
                    string pan = abcd.Attribute("PAN").Value;
                    string value = abcd.Attribute(individual_fields).Value;
                    // Length / 2 is the row count, since there are two columns: 3 master rows give
                    // Length 6, so i runs 0 to 2. Because check is set to i rather than i + 1, a
                    // repeated PAN matches the same master row again. A PAN with no master entry
                    // leaves both the field and check unchanged.
                    for (int i = check; i < (dataArray.Length / 2); i++)
                    {
                        if (dataArray[i, 0].ToString() == pan)
                        {
                            abcd.SetAttributeValue(individual_fields, dataArray[i, 1]);
                            check = i;
                            break;
                        }
                    }
                }
            }
            staging.Save(stagepath);
        }



        /// <summary>
        /// This follows the borrower-name pattern, with the config file fixed under the repository
        /// path and the key attribute chosen by returnID.
        /// </summary>
        public void fn_autoPopulateGroupName(string masterPath, string stagepath, string returnID)
        {

            // Unlike the commodity path, a directory separator is inserted here between the
            // database folder and the file name.
            string config = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "AutoPopulateGrupName.xml";
            XElement groupMaster = XElement.Load(masterPath).Element("GroupMaster");
            XElement staging = XElement.Load(stagepath);
            XElement configMaster = XElement.Load(config);
            var groupMasterOrdered = groupMaster.Elements("Row").OrderBy(s => (string)s.Attribute("Code"));
            var sort = configMaster.Descendants("Row").Where(r => (r.Attribute("FormId").Value == returnID)).Select(r => r);
            string[,] dataArray = new string[(groupMasterOrdered.Count()), 2];
            int rowId = 0;
            int coulumnId = 0;
            foreach (XElement pm in groupMasterOrdered)
            {
                foreach (var attributes in pm.Attributes())
                {
                    dataArray[rowId, coulumnId] = attributes.Value.ToString();
                    coulumnId++;
                }
                coulumnId = 0;
                rowId++;
            }
            foreach (var item in sort)
            {
                string individual_fields = item.Attribute("Field").Value;
                string plId = item.Attribute("PLID").Value;
                // Forms 1009/2009 key their staging rows on GroupBorrowercode and forms 1039/2039
                // on BorrowerGroupCode. Any other returnID changes no rows, but the file is still
                // saved.
                if ((returnID == "1009") || (returnID == "2009"))
                {
                    var prenl = staging.Descendants("Row").Where(r => r.Attribute("PreLnkBaseId").Value == plId).Select(r => r);
                    var ss = prenl.OrderBy(s => (string)s.Attribute("GroupBorrowercode")).Select(r => r);
                    int check = 0;
                    foreach (var abcd in ss)
                    {
                        if ((returnID == "1009") || (returnID == "2009"))
                        {
                            string groupcode = abcd.Attribute("GroupBorrowercode").Value;
                            string value = abcd.Attribute(individual_fields).Value;
                            // This is the same forward scan as the borrower lookup: master row i
                            // is compared by its first stored attribute, and the search resumes at
                            // the last match.
                            for (int i = check; i < (dataArray.Length / 2); i++)
                            {
                                if (dataArray[i, 0].ToString() == groupcode)
                                {
                                    abcd.SetAttributeValue(individual_fields, dataArray[i, 1]);
                                    check = i;
                                    break;
                                }
                            }
                        }
                    }
                }
                else if ((returnID == "1039") || (returnID == "2039"))
                {
                    var prenl = staging.Descendants("Row").Where(r => r.Attribute("PreLnkBaseId").Value == plId).Select(r => r);
                    var ss = prenl.OrderBy(s => (string)s.Attribute("BorrowerGroupCode")).Select(r => r);
                    int check = 0;
                    foreach (var abcd in ss)
                    {
                        string groupcode = abcd.Attribute("BorrowerGroupCode").Value;
                        string value = abcd.Attribute(individual_fields).Value;
                        for (int i = check; i < (dataArray.Length / 2); i++)
                        {
                            if (dataArray[i, 0].ToString() == groupcode)
                            {
                                abcd.SetAttributeValue(individual_fields, dataArray[i, 1]);
                                check = i;
                                break;
                            }
                        }
                    }

                }
            }
            staging.Save(stagepath);
        }


        /// <summary>
        /// This follows the same lookup pattern, keyed on IndustryCode in both the
        /// IndustryNameMaster and the staging rows.
        /// </summary>
        public void fn_autoPopulateIndustryName(string masterPath, string stagepath, string returnID)
        {
            string config = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + Path.DirectorySeparatorChar + "AutoPopulateIndustryConfig.xml";
            XElement industryMaster = XElement.Load(masterPath).Element("IndustryNameMaster");
            XElement staging = XElement.Load(stagepath);
            XElement configMaster = XElement.Load(config);
            var industryMasterOrdered = industryMaster.Elements("Row").OrderBy(s => (string)s.Attribute("IndustryCode"));
            var sort = configMaster.Descendants("Row").Where(r => (r.Attribute("FormId").Value == returnID)).Select(r => r);
            string[,] dataArray = new string[(industryMasterOrdered.Count()), 2];
            int rowId = 0;
            int coulumnId = 0;
            foreach (XElement pm in industryMasterOrdered)
            {
                foreach (var attributes in pm.Attributes())
                {
                    dataArray[rowId, coulumnId] = attributes.Value.ToString();
                    coulumnId++;
                }
                coulumnId = 0;
                rowId++;
            }
            foreach (var item in sort)
            {
                string individual_fields = item.Attribute("Field").Value;
                string plId = item.Attribute("PLID").Value;
                var prenl = staging.Descendants("Row").Where(r => r.Attribute("PreLnkBaseId").Value == plId).Select(r => r);
                var ss = prenl.OrderBy(s => (string)s.Attribute("IndustryCode")).Select(r => r);
                int check = 0;
                foreach (var abcd in ss)
                {
                    string industryCode = abcd.Attribute("IndustryCode").Value;
                    string value = abcd.Attribute(individual_fields).Value;
                    // The resume-from-check scan depends on both sequences being ordered by
                    // IndustryCode; a code with no master entry is skipped.
                    for (int i = check; i < (dataArray.Length / 2); i++)
                    {
                        if (dataArray[i, 0].ToString() == industryCode)
                        {
                            abcd.SetAttributeValue(individual_fields, dataArray[i, 1]);
                            check = i;
                            break;
                        }
                    }
                }
            }
            staging.Save(stagepath);
        }

    }




    public class ClsCollapsibleList
    {
        public string Id { get; set; }
        public List<ClsCollapsibleList> LstT { get; set; }

        /// <summary>
        /// Builds a two-level list with one node per distinct table_name, whose LstT holds one leaf
        /// per column_name row for that table. Leaf nodes leave LstT null.
        /// </summary>
        public List<ClsCollapsibleList> FunAllT(string ProviderId)
        {
            ClsSqlQuerys clsSqlQuerys = new ClsSqlQuerys();
            // int.Parse throws a FormatException if ProviderId is not numeric.
            IEnumerable<DataRow> tableName = clsSqlQuerys.FunPubReturnDataSetTableDetails(int.Parse(ProviderId)).AsEnumerable();
            // Distinct keeps the first-seen order, so tables appear in the order the query
            // returned them.
            var tableTitle = tableName.Select(dr => dr["table_name"].ToString()).Distinct();
            var commonList = new List<ClsCollapsibleList>();
            foreach (var TableName in tableTitle)
            {
                var objColums = new ClsCollapsibleList();
                objColums.Id = TableName;
                // Each table filters the full row set again, so the cost grows with tables times
                // rows.
                objColums.LstT = tableName.Where(dr => dr["table_name"].ToString() == TableName).Select(dr => new ClsCollapsibleList { Id = dr["column_name"].ToString() }).ToList();
                commonList.Add(objColums);
            }
            return commonList;
        }
    }
}
