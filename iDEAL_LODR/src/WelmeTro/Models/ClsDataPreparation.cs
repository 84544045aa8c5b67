/*
 * View model for a data-preparation screen: it holds the selected report, return identifiers,
 * reporting date, table names, row values and upload or approval details, plus nested types that
 * describe Excel sheets, table ranges and extracted table data. funPubGetReturnData fills
 * ReportNames from an XML file found through two app settings, so it has to run before anything
 * reads ReportNames.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.Xml.Linq;
using WelmeTro.Models;

namespace WelmeTro.Models
{
    #region Data Prepartion

    public class ClsDataPreparation : ClsMasterModel
    {
        public ClsDataPreparation()
        {
        }

        public List<string> ReportNames { get; set; }
        public IEnumerable<SelectListItem> SelectedReportList { get; set; }
        public IEnumerable<SelectListItem> PropPubEnSelItmOptions { get; set; }

        public string SelectedReport { get; set; }
        public string ReturnCode { get; set; }
        public string ReturnId { get; set; }
        public DateTime ReportingDate { get; set; }
        public string TablesName  { get; set; }
        public string PreLnkBaseName { get; set; }
        public string DataSource { get; set; }
        public int RowId { get; set; }
        public string tableName{ get; set; }
        public Dictionary<string, string> ColValues { get; set; }
        public List<ClsDataPreparationDetail> Details { get; set; }

        public string SelecteTblNames { get; set; }
        public class ClsDataPreparationDetail
        {
            public string UPLOADED_BY { get; set; }
            /// <summary>
            /// Nullable, so a row with no upload date holds null.
            /// </summary>
            public DateTime? UPLOAD_DATE { get; set; }
            public string APPROVED_BY { get; set; }
            public string APPROVAL { get; set; }
            public DateTime? APPROVED_DATE { get; set; }
            public string USER_ID { get; set; }
        }
        public void funPubGetReturnData() 
        {
            // The path is RepositoryPath, XmlDataBasePath and "/Returns.xml" joined as-is, so any
            // separator between the first two settings must be inside their values; Load throws if
            // the file is missing or is not well-formed XML.
            XDocument xd = XDocument.Load(ConfigurationSettings.AppSettings["RepositoryPath"] + ConfigurationSettings.AppSettings["XmlDataBasePath"] + "/Returns.xml");
            // Takes every Return element at any depth, in document order; one without a Name
            // attribute adds a null entry, because the explicit string cast of a missing attribute
            // gives null, and duplicate names are kept.
            var reportNames = xd.Descendants("Return").Select(x => (string)x.Attribute("Name")).ToList();

            // Replaces any earlier list rather than appending to it.
            ReportNames = reportNames;

            // Create the ViewModel instance correctly
            ClsDataPreparation VM = new ClsDataPreparation
            {
                ReportNames = reportNames
            };
        }
        
        public class TableUploadViewModel
        {
            public string FilePath { get; set; }
            /// <summary>
            /// Starts as an empty list so callers can add sheet names without a null check.
            /// </summary>
            public List<string> SheetNames { get; set; } = new List<string>();
            public string SelectedSheet { get; set; }

            public List<TableRangeModel> TableRanges { get; set; } = new List<TableRangeModel>();

            public List<ExcelTableModel> Tables { get; set; } = new List<ExcelTableModel>();
            /// <summary>
            /// Set separately and not kept in step with Tables.Count by this code.
            /// </summary>
            public int TableCount { get; set; }
        }

        public class TableRangeModel
        {
            public string TableName { get; set; }
            public string SheetName { get; set; }
            public int TableCount { get; set; }
            public string StartCell { get; set; }
            public string EndCell { get; set; }
            public List<string> Ranges { get; set; } = new List<string>();
        }

        public class ExcelTableModel
        {
            public string TableName { get; set; }
            public List<string> Columns { get; set; } = new List<string>();
            public List<List<object>> Data { get; set; } = new List<List<object>>();
        }

        public class TableRange
        {
            public string Range { get; set; }
        }
        public class TableData
        {
            public string TableName { get; set; }
            public List<string> Columns { get; set; }
            /// <summary>
            /// Unlike ExcelTableModel, these lists have no initializer and stay null until
            /// assigned.
            /// </summary>
            public List<List<object>> Data { get; set; }
        }
    }

    #endregion
}
