/*
 * Static helpers for related-party records and drop-down lists. One runs a stored procedure that
 * updates history and returns rows through a ref cursor, another deletes one detail row by serial
 * number, and two build SelectListItem lists, one fixed and one read from an XML file. Each
 * database method opens its own connection from the "DBConnection" setting and disposes it before
 * returning, so no connection state is shared between calls. Update failures are written to the
 * console and rethrown, while delete failures are written and turned into false.
 */
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc.Rendering;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Xml.Linq;

namespace CommonClass
{
    public partial class ClsCommonMethods
    {
        /// <summary>
        /// Returns whatever rows the procedure places in its output cursor, so the table is empty
        /// when the cursor yields no rows.
        /// </summary>
        public static DataTable UpdateData(int Flag, DateTime Rpt_Time, string Updated_Date, string SubType, string UserId)
        {
            DataTable dataTable = new DataTable();
            try
            {
                using (OracleConnection conn = new OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();
                    using (OracleCommand cmd = new OracleCommand("SP_UPDATE_RELATED_PARTY_HISTORY",conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("p_Flag", OracleDbType.Int32).Value = Flag;
                        cmd.Parameters.Add("p_Rpt_Time", OracleDbType.Date).Value = Rpt_Time;
                        cmd.Parameters.Add("p_Updated_Date", OracleDbType.Varchar2).Value = Updated_Date;
                        cmd.Parameters.Add("p_SubType", OracleDbType.Varchar2).Value = SubType;
                        cmd.Parameters.Add("p_UserId", OracleDbType.Varchar2).Value = UserId;

                        // The cursor parameter is output-only, and after execution its Value holds
                        // the OracleRefCursor that the cast passed to Fill relies on.
                        OracleParameter resultCursorParam = new OracleParameter("p_ResultCursor", OracleDbType.RefCursor)
                        {
                            Direction = ParameterDirection.Output
                        };
                        cmd.Parameters.Add(resultCursorParam);

                        // ExecuteNonQuery runs the procedure once here, and Fill below reads the
                        // returned cursor without executing the command again.
                        cmd.ExecuteNonQuery();

                        using (OracleDataAdapter adapter = new OracleDataAdapter(cmd))
                        {
                            adapter.Fill(dataTable, (OracleRefCursor)resultCursorParam.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                // A bare throw keeps the original stack trace, so callers still receive the
                // failure after it is logged.
                throw;
            }
            return dataTable;
        }
        /// <summary>
        /// Returns true only when at least one row with that SR_NO was removed. An unknown number
        /// gives false, and so does any exception, which is logged and not passed on.
        /// </summary>
        public static bool DeleteRelatedPartyDetail(int SrNo)
        {
            try
            {
                using (OracleConnection conn = new OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();

                    using (OracleCommand cmd = new OracleCommand())
                    {
                        cmd.Connection = conn;
                        cmd.CommandText = @"
                DELETE FROM tbl_related_party_details 
                WHERE SR_NO = :SrNo";

                        cmd.Parameters.Add(":SrNo", OracleDbType.Int32).Value = SrNo;

                        return cmd.ExecuteNonQuery() > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error deleting record: " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Builds a new list on each call, so a caller can change or select items without affecting
        /// other callers. The values are the strings "1" to "4".
        /// </summary>
        public static List<SelectListItem> GetPeriodList()
        {
            var periodList = new List<SelectListItem>
            {
                new SelectListItem { Value = "1", Text = "Monthly" },
                new SelectListItem { Value = "2", Text = "Quarterly" },
                new SelectListItem { Value = "3", Text = "Half Yearly" },
                new SelectListItem { Value = "4", Text = "Yearly" }
            };

            return periodList;
        }
        //Static method
        public static List<SelectListItem> GetApprovalsFromXml(string xmlFilePath)
        {
            // Every Row element at any depth becomes one item. A missing attribute gives a null
            // Value, and a null part of Text concatenates as empty, so a row with neither type nor
            // approver shows " - ".
            var doc = XDocument.Load(xmlFilePath);
            var items = doc.Descendants("Row")
                       .Select(row => new SelectListItem
                       {
                           Value = row.Attribute("Approval_Id")?.Value,
                           Text = row.Attribute("ApprovalType")?.Value + " - " + row.Attribute("ApprovedBy")?.Value
                       }).ToList();
            return items;
        }
    }
}
