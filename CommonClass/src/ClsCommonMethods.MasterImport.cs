/*
 * Helpers that create, empty and load Oracle staging tables for master data, then run the stored
 * procedures that move that data into the masters and produce reports. Every method opens its own
 * connection from the "DBConnection" setting, runs one statement or procedure, and rethrows any
 * error unchanged. The only state they share is that configuration. DeleteAllMasterData and
 * ImportMasterBulkData use the same flag numbers for the same staging tables (1 to 7). Because a
 * bulk copy only adds rows, a caller has to truncate a staging table before loading it if it wants
 * the table to hold just the new upload. ImportMasterBulkDataToTable then runs the upload
 * procedure for that flag.
 */
using CommonClass;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace CommonClass
{
    public partial class ClsCommonMethods
    {
        /// <summary>
        /// Sorts a caller into one of three kinds, using the tuple from FetchSubsidaryCount. It
        /// returns the configured head office id when hasRows is true. It returns "HO" when both
        /// the head office table and the master table have rows. Otherwise it returns "User". For
        /// example, hasRows false with a non-empty hodt and an empty masterdt gives "User".
        /// </summary>
        public static string CheckParentDetials(string Subtype)
        {
            string type = "";
            try
            {

                // The same "HOId" setting sent here is what the method returns when hasRows is
                // true, so the caller gets back the configured id and not the Subtype.
                var (masterdt, hodt, hasRows) = ClsCommonMethods.FetchSubsidaryCount(Config.Get("HOId").ToString(), Subtype);
                // Each condition treats a null table the same as an empty one, so a null hodt or
                // masterdt cannot throw here.
                var (cond1, cond2, cond3) = (hasRows, hodt != null && hodt.Rows.Count > 0, masterdt != null && masterdt.Rows.Count > 0);

                if (cond1)
                {
                    type = Config.Get("HOId").ToString();
                }
                else if (cond2)
                {
                    // Inside this branch hodt is known to have rows. Only the master table decides
                    // between "HO" and "User".
                    if (cond3)
                    {
                        type = $"HO"; // HO and Subsidary info
                    }
                    else
                    {
                        type = "User"; //HO entries
                    }
                }
                else
                {
                    type = "User";//user entries
                }

            }
            catch (Exception ex)
            {
                // A bare throw keeps the original stack trace. Every catch block in this file does
                // the same and adds no handling.
                throw;
            }
            return type;
        }

        /// <summary>
        /// Runs one CREATE TABLE statement picked by MasterFlag (1 to 6). It returns true only when
        /// the statement succeeds, and any failure reaches the caller as an exception, never as
        /// false.
        /// </summary>
        public static bool CreateMasterTable(int MasterFlag)
        {
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    OracleCommand cmd = con.CreateCommand();

                    if (MasterFlag == 1)
                    {
                        // ENTITY_CODE is the only NOT NULL column here, so any row later loaded
                        // into this table needs an entity code.
                        cmd.CommandText = "CREATE TABLE TBL_SUBSIDARY_MASTER_TEMP" +
                             "(SR_NO NUMBER NULL, ENTITY_CODE VARCHAR2(50) NOT NULL, PAN_NO VARCHAR2(50) NULL, NAME_OF_THE_ENTITY VARCHAR2(100) NULL, RP_TYPE VARCHAR2(100) NULL" +
                             ", ENTITY_TYPE VARCHAR2(50) NULL, COUNTRY_OF_INCORPORATION VARCHAR2(50) NULL, REPORTING_CURRENCY VARCHAR2(50) NULL, ACCOUNTING_YEAR_END VARCHAR2(50) NULL" +
                             ", LISTED_ENTITY VARCHAR2(50) NULL, SEGMENT VARCHAR2(50) NULL, PARENT_ENTITY_CODE VARCHAR2(50) NULL, CREATED_BY VARCHAR2(50) NULL, CREATION_DATE TIMESTAMP(6) NULL" +
                             ", UPDATED_BY VARCHAR2(20) NULL, UPDATED_DATE TIMESTAMP(6) NULL)";
                    }
                    else if (MasterFlag == 2)
                    {
                        cmd.CommandText = "CREATE TABLE TBL_CURRENCY_RATE_MASTER" +
                        "(SR_NO NUMBER NULL, CURRENCY_NAME VARCHAR2(50) NULL, ACCOUNTING_YEAR_END_PERIOD VARCHAR2(50) NULL, PERIOD VARCHAR2(100) NULL" +
                        ", AVERAGE_RATE NUMBER(20,4) NULL, CLOSING_RATE NUMBER(20,4) NULL)";
                    }
                    else if (MasterFlag == 3)
                    {
                        cmd.CommandText = "CREATE TABLE TBL_DROPDOWN_MASTER_HALF_YEAR" +
                        "(SR_NO NUMBER NULL, REPORTING_HEAD VARCHAR2(100) NULL)";
                    }
                    else if (MasterFlag == 4)
                    {
                        cmd.CommandText = "CREATE TABLE TBL_RELATIONSHIP_DROPDOWN" +
                         "(SR_NO NUMBER NULL, RELATIONSHIP VARCHAR2(500) NULL)";
                    }
                    else if (MasterFlag == 5)
                    {
                        cmd.CommandText = "CREATE TABLE TB_DROPDOWN_MASTER_ACM_RPTNG" +
                       "(SR_NO NUMBER NULL, DESCRIPTION VARCHAR2(250) NULL)";
                    }
                    else if (MasterFlag == 6)
                    {
                        cmd.CommandText = "CREATE TABLE TBL_SOLLERA_APPRO_SUB_MASTER_TEMP" +
                       "(PARTY_NAME VARCHAR2(250) NULL, PARTY_ENTITY_CODE VARCHAR2(50) NULL, COUNTERPARTY_NAME VARCHAR2(250) NULL, COUNTERPARTY_ENTITY_CODE VARCHAR2(50) NULL" +
                       ", RIL_APPROVAL NUMBER NULL, ISACTIVE NUMBER NULL, UPDATED_DATE TIMESTAMP(6) NULL)";
                    }
                    cmd.Connection = con;
                    // In Oracle, DDL commits implicitly. Creating a table that already exists
                    // raises an Oracle error, which is rethrown.
                    cmd.ExecuteNonQuery();
                    con.Close();
                }


            }
            catch (Exception ex)
            {
                throw;
            }
            return true;
        }

        /// <summary>
        /// Removes subsidiary staging rows whose PARENT_ENTITY_CODE matches any code in a
        /// comma-separated list. Each code is trimmed, so "A, B" deletes rows for "A" and "B". A
        /// null subType throws on Split and the exception propagates.
        /// </summary>
        public static bool DeleteSubMasterData(string subType)
        {
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();

                    // Split and clean the input
                    List<string> subTypes = subType
                        .Split(',')
                        .Select(s => s.Trim())
                        .ToList();

                    if (subTypes.Count == 0)
                        return false;

                    // Create placeholders for IN clause
                    string inParams = string.Join(",", subTypes.Select((s, i) => $":subType{i}"));

                    // For "A, B" the placeholders are ":subType0,:subType1". Only these generated
                    // names go into the SQL text, and the codes themselves are bound as values.
                    using (OracleCommand cmd = con.CreateCommand())
                    {
                        cmd.CommandText = $"DELETE FROM TBL_SUBSIDARY_MASTER_TEMP WHERE PARENT_ENTITY_CODE IN ({inParams})";

                        // Add each parameter dynamically
                        for (int i = 0; i < subTypes.Count; i++)
                        {
                            // ODP.NET binds by position unless BindByName is set. The parameters
                            // are added in the same order as the placeholders, so the binding
                            // lines up either way.
                            cmd.Parameters.Add($":subType{i}", OracleDbType.Varchar2).Value = subTypes[i];
                        }

                        cmd.ExecuteNonQuery();
                    }
                }

                // True means the delete ran, even if it matched no rows.
                return true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Empties the staging table for MasterFlag 1 to 7. These are the same tables
        /// ImportMasterBulkData loads, so calling this first stops a new upload from being added to
        /// older rows.
        /// </summary>
        public static bool DeleteAllMasterData(int MasterFlag)
        {
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    OracleCommand cmd = con.CreateCommand();
                    if (MasterFlag == 1)
                    {
                        cmd.CommandText = "TRUNCATE TABLE TBL_SUBSIDARY_MASTER_TEMP";
                    }
                    else if (MasterFlag == 2)
                    {
                        cmd.CommandText = "TRUNCATE TABLE TBL_CURRENCY_RATE_MASTER_TEMP";
                    }
                    else if (MasterFlag == 3)
                    {
                        cmd.CommandText = "TRUNCATE TABLE TBL_DROPDOWN_MASTER_HALF_YEAR_TEMP";
                    }
                    else if (MasterFlag == 4)
                    {
                        cmd.CommandText = "TRUNCATE TABLE TBL_RELATIONSHIP_DROPDOWN_TEMP";
                    }
                    else if (MasterFlag == 5)
                    {
                        cmd.CommandText = "TRUNCATE TABLE TB_DROPDOWN_MASTER_ACM_RPTNG_TEMP";
                    }
                    else if (MasterFlag == 6)
                    {
                        cmd.CommandText = "TRUNCATE TABLE TBL_SOLLERA_APPRO_SUB_MASTER_TEMP";
                    }
                    else if (MasterFlag == 7)
                    {
                        cmd.CommandText = "TRUNCATE TABLE TBL_REPORTING_LIST_TEMP";
                    }
                    cmd.Connection = con;
                    // TRUNCATE is DDL in Oracle, so it commits at once and cannot be rolled back
                    // by a later transaction.
                    cmd.ExecuteNonQuery();
                    con.Close();
                }


            }
            catch (Exception ex)
            {
                throw;
            }
            return true;
        }
        /// <summary>
        /// Asks SP_DELETE_TEMPDATA to clear rows for one user, date range and table name. The
        /// procedure decides which rows that covers. The method returns true once the call
        /// completes without an error.
        /// </summary>
        public static bool DeleteTempData(DateTime StartDate, DateTime EndDate, string UserId, string Tbl_Name)
        {
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    OracleCommand cmd = con.CreateCommand();
                    cmd.CommandText = "SP_DELETE_TEMPDATA";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // These four Add calls are bound by position, so their order must match the
                    // procedure's argument order. The names are not used for matching.
                    cmd.Parameters.Add(":StartDate", OracleDbType.Date).Value = StartDate;
                    cmd.Parameters.Add(":EndDate", OracleDbType.Date).Value = EndDate;
                    cmd.Parameters.Add(":UserId", OracleDbType.Varchar2).Value = UserId;
                    cmd.Parameters.Add(":Tbl_Name", OracleDbType.Varchar2).Value = Tbl_Name;
                    cmd.ExecuteNonQuery();
                    con.Close();
                }

            }
            catch (Exception ex)
            {
                throw;
            }

            return true;
        }
        /// <summary>
        /// Bulk-loads an uploaded DataTable into the staging table chosen by MasterFlag (1 to 7).
        /// It first drops columns that have no counterpart in the load. The caller's DataTable is
        /// changed in place.
        /// </summary>
        public static bool ImportMasterBulkData(DataTable dt, int MasterFlag)
        {
            try
            {
                // If the column is missing, DataColumnCollection.Remove throws ArgumentException.
                // Passing the same table a second time therefore fails here.
                dt.Columns.Remove("SR_NO");
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    using (OracleBulkCopy bulkCopy = new OracleBulkCopy(con))
                    {
                        if (MasterFlag == 1)
                        {
                            // Flag 1 is the only case that keeps the STATUS column. Every other
                            // flag removes it before copying.
                            bulkCopy.DestinationTableName = "TBL_SUBSIDARY_MASTER_TEMP";
                        }
                        else if (MasterFlag == 2)
                        {
                            dt.Columns.Remove("STATUS");
                            bulkCopy.DestinationTableName = "TBL_CURRENCY_RATE_MASTER_TEMP";
                        }
                        else if (MasterFlag == 3)
                        {
                            dt.Columns.Remove("STATUS");
                            bulkCopy.DestinationTableName = "TBL_DROPDOWN_MASTER_HALF_YEAR_TEMP";
                        }
                        else if (MasterFlag == 4)
                        {
                            dt.Columns.Remove("STATUS");
                            bulkCopy.DestinationTableName = "TBL_RELATIONSHIP_DROPDOWN_TEMP";
                        }
                        else if (MasterFlag == 5)
                        {
                            dt.Columns.Remove("STATUS");
                            bulkCopy.DestinationTableName = "TB_DROPDOWN_MASTER_ACM_RPTNG_TEMP";
                        }
                        else if (MasterFlag == 6)
                        {
                            dt.Columns.Remove("STATUS");
                            bulkCopy.DestinationTableName = "TBL_SOLLERA_APPRO_SUB_MASTER_TEMP";
                        }
                        else if (MasterFlag == 7)
                        {
                            dt.Columns.Remove("STATUS");
                            bulkCopy.DestinationTableName = "TBL_REPORTING_LIST_TEMP";
                        }
                        // OracleBulkCopy measures this timeout in seconds.
                        bulkCopy.BulkCopyTimeout = 60000;
                        // No ColumnMappings are set, so OracleBulkCopy matches the columns left in
                        // dt to the table's columns by ordinal position. Their order in dt
                        // therefore has to match the table.
                        bulkCopy.WriteToServer(dt);
                        con.Close();

                    }

                }


            }
            catch (Exception ex)
            {
                throw;
            }

            return true;
        }
        /// <summary>
        /// Runs the procedure that moves uploaded staging data into the master tables and returns
        /// its result rows. Flag 1 uses the subsidiary procedure with the head office id and the
        /// parent code. Any other flag goes to SP_MASTERS_UPLOAD. Errors are rethrown to the
        /// caller.
        /// </summary>
        public static DataTable ImportMasterBulkDataToTable(bool importMaster, DateTime RptDate, int MST_FLAGE, string SubType)
        {
            DataTable dt = new DataTable();

            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    // A command created this way has no connection until the assignment below, so
                    // that assignment must stay before the adapter runs it.
                    OracleCommand cmd = new OracleCommand();

                    if (importMaster && MST_FLAGE == 1)
                    {
                        cmd.CommandText = "SP_INSERT_SUBSIDARY_MASTER_V1";
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("RPTDATE", OracleDbType.Date).Value = RptDate;
                        cmd.Parameters.Add("HO_ENTITY", OracleDbType.Varchar2).Value = Config.Get("HOId").ToString();
                        cmd.Parameters.Add("PARENT_CODE", OracleDbType.Varchar2).Value = SubType.ToString();
                        // The ref cursor output is what the data adapter reads into dt as the
                        // result rows.
                        cmd.Parameters.Add("SUB_MAST", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    }
                    else if (importMaster && MST_FLAGE != 1)
                    {
                        cmd.CommandText = "SP_MASTERS_UPLOAD";
                        cmd.CommandType = CommandType.StoredProcedure;
                        // Parameters are bound by position, so MASTERFLAG must stay ahead of
                        // RPTDATE to match the procedure.
                        cmd.Parameters.Add("MASTERFLAG", OracleDbType.Int32).Value = MST_FLAGE;
                        cmd.Parameters.Add("RPTDATE", OracleDbType.Date).Value = RptDate;
                    }
                    cmd.Connection = con;
                    OracleDataAdapter da = new OracleDataAdapter(cmd);
                    da.SelectCommand = cmd;
                    // Closing here is harmless: DbDataAdapter.Fill opens a closed connection
                    // itself and closes it again after filling.
                    con.Close();
                    da.Fill(dt);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

            return dt;
        }
        /// <summary>
        /// Runs the report procedure chosen by RptType and returns its cursor rows with a status.
        /// Types 6 to 14 go to dedicated procedures and always report status 0. Any other type goes
        /// to SP_REPORTS_UPDATED_TEST, which is the only one that uses Flag and returns a status.
        /// USERID is passed to types 6 to 14 only.
        /// </summary>
        public static (DataTable SubsidaryData, int RESULT_STATUS) FetchReportsByReportingDate(DateTime StartDate, DateTime EndDate, int RptType, string SubType, int Flag, string USERID)
        {
            DataTable dt = new DataTable();

            int result_status = 0;

            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    using (OracleCommand cmd = con.CreateCommand())
                    {

                        // This branch passes USERID before ENTITY_CODE_1, while types 7 to 14 pass
                        // them the other way round. With positional binding each order has to
                        // match its own procedure.
                        if (RptType == 6)
                        {
                            cmd.CommandText = "SP_GET_RP_REPORTING_COMBINATIONS";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("USERID", OracleDbType.Varchar2).Value = USERID;
                            cmd.Parameters.Add("ENTITY_CODE_1", OracleDbType.Varchar2).Value = SubType;
                            cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                            cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                            // Every branch declares a ref cursor output. The adapter after the
                            // branches turns it into the returned rows.
                            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor, ParameterDirection.Output);
                            cmd.ExecuteNonQuery();
                            result_status = 0;
                        }
                        else if (RptType == 7)
                        {
                            cmd.CommandText = "SP_GET_OPN_CLS_COMBINATIONS";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("ENTITY_CODE_1", OracleDbType.Varchar2).Value = SubType;
                            cmd.Parameters.Add("USERID", OracleDbType.Varchar2).Value = USERID;
                            cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                            cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor, ParameterDirection.Output);
                            cmd.ExecuteNonQuery();
                            result_status = 0;
                        }
                        else if (RptType == 8)
                        {
                            cmd.CommandText = "SP_GET_TRANDETAILS_SUBWISE";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("ENTITY_CODE_1", OracleDbType.Varchar2).Value = SubType;
                            cmd.Parameters.Add("USERID", OracleDbType.Varchar2).Value = USERID;
                            cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                            cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor, ParameterDirection.Output);
                            cmd.ExecuteNonQuery();
                            result_status = 0;
                        }
                        else if (RptType == 9)
                        {
                            cmd.CommandText = "SP_GET_EXTENDED_APPROVAL_VALIDITY";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("ENTITY_CODE_1", OracleDbType.Varchar2).Value = SubType;
                            cmd.Parameters.Add("USERID", OracleDbType.Varchar2).Value = USERID;
                            cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                            cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor, ParameterDirection.Output);
                            cmd.ExecuteNonQuery();
                            result_status = 0;
                        }
                        else if (RptType == 10)
                        {
                            cmd.CommandText = "SP_GET_UNAPROVED_TRANSACTIONS";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("ENTITY_CODE_1", OracleDbType.Varchar2).Value = SubType;
                            cmd.Parameters.Add("USERID", OracleDbType.Varchar2).Value = USERID;
                            cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                            cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor, ParameterDirection.Output);
                            cmd.ExecuteNonQuery();
                            result_status = 0;
                        }
                        else if (RptType == 11)
                        {
                            cmd.CommandText = "SP_GET_BEYOND_VALIDITY_TRANSACTIONS";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("ENTITY_CODE_1", OracleDbType.Varchar2).Value = SubType;
                            cmd.Parameters.Add("USERID", OracleDbType.Varchar2).Value = USERID;
                            cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                            cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor, ParameterDirection.Output);
                            cmd.ExecuteNonQuery();
                            result_status = 0;
                        }
                        // 12 - gross debit values, 13 - gross credit value, 14 - gross outstanding value
                        else if (RptType == 12 || RptType == 13 || RptType == 14)
                        {
                            cmd.CommandText = "SP_BASIS_ALP_SHEET";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("ENTITY_CODE_1", OracleDbType.Varchar2).Value = SubType;
                            cmd.Parameters.Add("USERID", OracleDbType.Varchar2).Value = USERID;
                            cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                            cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                            // RptType goes through unchanged as FLAGE, so one procedure serves all
                            // three gross value reports.
                            cmd.Parameters.Add("FLAGE", OracleDbType.Int32).Value = RptType;
                            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor, ParameterDirection.Output);
                            cmd.ExecuteNonQuery();
                            result_status = 0;
                        }
                        else
                        {
                            // Prepare the command to run the stored procedure
                            cmd.CommandText = "SP_REPORTS_UPDATED_TEST";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                            cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                            // This branch gets the status from the procedure's V_STATUS output and
                            // reads its rows from COL_SHEET.
                            cmd.Parameters.Add("FLAG", OracleDbType.Int32).Value = RptType;
                            cmd.Parameters.Add("ENTITY_CODE_1", OracleDbType.Varchar2).Value = SubType;
                            // Flag reaches the database only here, as U_ID_FLAG.
                            cmd.Parameters.Add("U_ID_FLAG", OracleDbType.Int32).Value = Flag;
                            cmd.Parameters.Add("V_STATUS", OracleDbType.Int32, ParameterDirection.Output);
                            cmd.Parameters.Add("COL_SHEET", OracleDbType.RefCursor, ParameterDirection.Output);
                            cmd.ExecuteNonQuery();
                            // A NULL status becomes 0, so a returned 3 gives 3 and a NULL gives 0.
                            // The value comes from the ExecuteNonQuery call just above.
                            result_status = cmd.Parameters["V_STATUS"].Value == DBNull.Value ? 0 : Convert.ToInt32(cmd.Parameters["V_STATUS"].Value);
                        }

                        // Fetch the result set
                        OracleDataAdapter da = new OracleDataAdapter(cmd);
                        da.SelectCommand = cmd;
                        // Fill runs the command again as its select command and loads the cursor
                        // output into dt.
                        da.Fill(dt);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }

            return (dt, result_status);
        }



        /// <summary>
        /// Updates one record through the procedure named "UpdateData". It sends the terms, the
        /// justification, an optional approval date and the user id. The method returns true once
        /// the call completes.
        /// </summary>
        public static bool UpdateData(string srNo, string salientTerms, string justification, string approvalDate, string UserId)
        {
            DataTable dt = new DataTable();

            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = "UpdateData";
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;

                    // Add parameters
                    cmd.Parameters.Add("P_SR_NO", OracleDbType.Varchar2).Value = srNo;
                    // Null text is sent as an empty string. In Oracle, an empty VARCHAR2 is stored
                    // as NULL.
                    cmd.Parameters.Add("P_SALIENT_TERMS", OracleDbType.Varchar2).Value = salientTerms ?? "";
                    cmd.Parameters.Add("P_JUSTIFICATION", OracleDbType.Varchar2).Value = justification ?? "";

                    // Ensure approvalDate is in a compatible format (e.g., DD-MM-YYYY -> convert if needed)
                    if (!string.IsNullOrEmpty(approvalDate) && DateTime.TryParse(approvalDate, out DateTime parsedDate))
                    {
                        // DateTime.TryParse uses the current culture, so the same text can parse
                        // differently on servers with different regional settings.
                        cmd.Parameters.Add("P_APPROVAL_DATE", OracleDbType.Date).Value = parsedDate;
                    }
                    else
                    {
                        // Text that is empty or cannot be parsed, such as "abc", sends NULL
                        // instead of raising an error.
                        cmd.Parameters.Add("P_APPROVAL_DATE", OracleDbType.Date).Value = DBNull.Value;
                    }

                    cmd.Parameters.Add("P_USERID", OracleDbType.Varchar2).Value = UserId;
                    // No output parameters are read. A failure inside the procedure reaches the
                    // caller only as a rethrown exception.
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw;
            }

            return true;
        }

        /// <summary>
        /// Calls SP_UPDATE_SEND_TO_HO_DATA for one entity, user and report date. The method returns
        /// true once the call completes without an error.
        /// </summary>
        public static bool sendToHO(DateTime RptDate, string Entity_Code, string userId)
        {
            DataTable dt = new DataTable();

            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    OracleCommand cmd = new OracleCommand
                    {
                        CommandText = "SP_UPDATE_SEND_TO_HO_DATA",
                        Connection = con,
                        CommandType = CommandType.StoredProcedure
                    };

                    cmd.Parameters.Add("ENTITY_CODE1", OracleDbType.Varchar2).Value = Entity_Code;
                    cmd.Parameters.Add("U_ID", OracleDbType.Varchar2).Value = userId;
                    // Bound by position after ENTITY_CODE1 and U_ID, so this order must match the
                    // procedure's argument list.
                    cmd.Parameters.Add("RPT", OracleDbType.Date).Value = RptDate;
                    OracleDataAdapter da = new OracleDataAdapter(cmd);
                    cmd.ExecuteNonQuery();
                    con.Close();

                }
            }
            catch (Exception ex)
            {
                throw;
            }

            return true;
        }
    }
}
