/*
 * Wraps Oracle stored-procedure calls for the dashboard, reports, exports, subsidiary status,
 * related-party auto-population and general info as static methods that each return a DataTable,
 * DataSet, string list or bool. Each method builds its own connection from the DBConnection
 * setting and its own command, so no state is shared and the methods can be called in any order.
 * OracleCommand binds parameters by position unless BindByName is set, and it is never set here,
 * so the order of the Add calls must match each procedure's signature. Result rows come back
 * through REF CURSOR output parameters, which OracleDataAdapter.Fill reads. Errors are rethrown,
 * sometimes wrapped with a message, except in two delete methods that turn any error into false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace CommonClass
{
    public partial class ClsCommonMethods
    {
        #region Static Method for Export ACM

        /// <summary>
        /// Returns the export rows for one entity, reporting date and user, read from the P_RESULT
        /// cursor of SP_GET_RELATED_PARTY_DETAILS_EXPORT.
        /// </summary>
        public static DataTable FetchACMListDownload(string entityCode, DateTime ReportingDate, string userid)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection OraCon = new OracleConnection(Config.Get("DBConnection")))
                {
                    OraCon.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = "SP_GET_RELATED_PARTY_DETAILS_EXPORT";
                    cmd.Connection = OraCon;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Positional binding: the report date, user id and entity code must stay in
                    // this order, followed by the cursor.
                    cmd.Parameters.Add("P_RPT_DATE", OracleDbType.Date).Value = ReportingDate;
                    cmd.Parameters.Add("P_USER_ID", OracleDbType.Varchar2).Value = userid;
                    cmd.Parameters.Add("P_ENTITY_CODE", OracleDbType.Varchar2).Value = entityCode;
                    cmd.Parameters.Add("P_RESULT", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    cmd.ExecuteNonQuery();
                    cmd.Connection = OraCon;
                    OracleDataAdapter da1 = new OracleDataAdapter(cmd);
                    da1.SelectCommand = cmd;
                    OraCon.Close();
                    // Fill runs the command through the adapter and loads the P_RESULT cursor rows
                    // into dt. The adapter opens the connection itself when it finds it closed.
                    da1.Fill(dt);
                }
            }
            catch (Exception)
            {

                // A bare throw keeps the original exception and stack trace for the caller.
                throw;
            }
            return dt;
        }
        #endregion
        #region DashBoard Status Method
        /// <summary>
        /// Returns three counts as strings, read from Int32 output parameters. Callers must index
        /// the list by position: 0 is SUBMITTED, 1 is IN_PROCESS and 2 is NOT_SUBMITTED.
        /// </summary>
        public static List<string> GetDashboardStatus(string SpName, string EntityCode, int role)
        {
            List<string> StatusList = new List<string>();
            try
            {
                using (OracleConnection OraCon = new OracleConnection(Config.Get("DBConnection")))
                {
                    OraCon.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = SpName;
                    cmd.Connection = OraCon;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The two inputs are bound first, then the three outputs. Positional binding
                    // makes this order the procedure's parameter order, not the order of the
                    // returned list.
                    cmd.Parameters.Add("Sub_Code", OracleDbType.Varchar2).Value = EntityCode;
                    cmd.Parameters.Add("UID_FLAG", OracleDbType.Int32).Value = role;

                    cmd.Parameters.Add("SUBMITTED", OracleDbType.Int32).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add("NOT_SUBMITTED", OracleDbType.Int32).Direction = ParameterDirection.Output;
                    cmd.Parameters.Add("IN_PROCESS", OracleDbType.Int32).Direction = ParameterDirection.Output;

                    cmd.ExecuteNonQuery();

                    // The list order differs from the bind order. If the procedure sets
                    // SUBMITTED=5, NOT_SUBMITTED=7 and IN_PROCESS=2, the list is ["5","2","7"].
                    // Convert.ToString gives an empty string only for a null reference.
                    StatusList.Add(Convert.ToString(cmd.Parameters["SUBMITTED"].Value));
                    StatusList.Add(Convert.ToString(cmd.Parameters["IN_PROCESS"].Value));
                    StatusList.Add(Convert.ToString(cmd.Parameters["NOT_SUBMITTED"].Value));

                    OraCon.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return StatusList;
        }
        #endregion
        #region DashBoard Details Method
        /// <summary>
        /// Returns one DataSet with a table for each of the eleven REF CURSOR outputs, in the order
        /// they are added. The procedure name is passed in, so any procedure with this exact
        /// positional signature can be used.
        /// </summary>
        public static DataSet GetDashboardDetails(string spName, DateTime? fromDate, DateTime? toDate, string Entitycode, string CounterPartyCode, string HO_ENTITY, int role)
        {
            DataSet ds = new DataSet();
            try
            {
                using (OracleConnection OraCon = new OracleConnection(Config.Get("DBConnection")))
                {
                    OraCon.Open();
                    using (OracleCommand cmd = new OracleCommand(spName, OraCon))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        // Output parameters
                        cmd.Parameters.Add("p_SUBCOUNT", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        // Callers find these results by table index. p_SUBCOUNT is ds.Tables[0],
                        // this cursor is ds.Tables[1], and so on up to P_TRANSACTION_ANALYSIS at
                        // ds.Tables[10]. Inserting or reordering a cursor shifts every index after
                        // it.
                        cmd.Parameters.Add("p_APROVALNONAPPROVAL", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        cmd.Parameters.Add("p_MATERIALITY", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        cmd.Parameters.Add("p_APPROVALCOMPLIENCE", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        cmd.Parameters.Add("P_TRANSACTIONTREND", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        cmd.Parameters.Add("P_FINANCIALYEARTREND", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        cmd.Parameters.Add("P_ENTITY_WISE_TRANSACTION", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        cmd.Parameters.Add("P_INDEBTNESS_TRANSACTION", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        cmd.Parameters.Add("P_AUDIT_COMMITY", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        cmd.Parameters.Add("P_CURRENCY_IMAPCT", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        cmd.Parameters.Add("P_TRANSACTION_ANALYSIS", OracleDbType.RefCursor).Direction = ParameterDirection.Output;


                        // Input parameters
                        cmd.Parameters.Add("p_from_date", OracleDbType.Date).Value = fromDate ?? (object)DBNull.Value;
                        cmd.Parameters.Add("p_to_date", OracleDbType.Date).Value = toDate ?? (object)DBNull.Value;
                        // Both null and empty codes become DBNull. An empty entity code and a
                        // missing one therefore reach the procedure the same way.
                        cmd.Parameters.Add("p_party_entity_code", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(Entitycode) ? (object)DBNull.Value : Entitycode;
                        cmd.Parameters.Add("p_counterparty_entity_code", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(CounterPartyCode) ? (object)DBNull.Value : CounterPartyCode;
                        cmd.Parameters.Add("P_HO_ENTITY_CODE", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(HO_ENTITY) ? (object)DBNull.Value : HO_ENTITY;

                        // Execute and fill DataSet
                        using (OracleDataAdapter da = new OracleDataAdapter(cmd))
                        {
                            // One Fill reads every REF CURSOR output and adds one DataTable per
                            // cursor to ds.
                            da.Fill(ds);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps the error so the caller gets this message, with the Oracle exception
                // available as InnerException.
                throw new Exception("Error while fetching approval data", ex);
            }
            return ds;
        }
        #endregion

        #region Static Method for Report

        /// <summary>
        /// Same call shape as GetDashboardDetails but with a single p_SUBCOUNT cursor, so the rows
        /// land in ds.Tables[0]. reportId is passed through as FLAG, which lets the same procedure
        /// produce different reports.
        /// </summary>
        public static DataSet GetReportDetails(string spName, DateTime? fromDate, DateTime? toDate, string Entitycode, string CounterPartyCode, string HO_ENTITY, int role, int reportId)
        {
            DataSet ds = new DataSet();
            try
            {
                using (OracleConnection OraCon = new OracleConnection(Config.Get("DBConnection")))
                {
                    OraCon.Open();
                    using (OracleCommand cmd = new OracleCommand(spName, OraCon))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        // Output parameters
                        cmd.Parameters.Add("p_SUBCOUNT", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        // FLAG is an input despite the heading above it. With positional binding
                        // it must sit second, after the cursor and before the dates.
                        cmd.Parameters.Add("FLAG", OracleDbType.Int32).Value = reportId;
                        // Input parameters
                        cmd.Parameters.Add("p_from_date", OracleDbType.Date).Value = fromDate ?? (object)DBNull.Value;
                        cmd.Parameters.Add("p_to_date", OracleDbType.Date).Value = toDate ?? (object)DBNull.Value;
                        cmd.Parameters.Add("p_party_entity_code", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(Entitycode) ? (object)DBNull.Value : Entitycode;
                        cmd.Parameters.Add("p_counterparty_entity_code", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(CounterPartyCode) ? (object)DBNull.Value : CounterPartyCode;
                        // Null or empty codes become DBNull, the same mapping as in
                        // GetDashboardDetails.
                        cmd.Parameters.Add("P_HO_ENTITY_CODE", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(HO_ENTITY) ? (object)DBNull.Value : HO_ENTITY;

                        // Execute and fill DataSet
                        using (OracleDataAdapter da = new OracleDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Wrapped the same way as the other dashboard reads; the original error stays in
                // InnerException.
                throw new Exception("Error while fetching dashboard data", ex);
            }
            return ds;
        }
        #endregion

        #region Method for Currecny analysis
        /// <summary>
        /// Calls SP_DASHBOARD_GRAPH_CURRENCY. Unlike the DataSet methods, all inputs come first and
        /// the single cursor comes last, matching that procedure's positional order.
        /// </summary>
        public static DataTable GetCurrencyConversionDetails(DateTime? fromDate, DateTime? toDate,string entitycode, string CounterPartyCode, string currencyCode, int role)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection OraCon = new OracleConnection(Config.Get("DBConnection")))
                {
                    OraCon.Open();
                    using (OracleCommand cmd = new OracleCommand("SP_DASHBOARD_GRAPH_CURRENCY", OraCon))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        // Input parameters
                        cmd.Parameters.Add("p_from_date", OracleDbType.Date).Value = fromDate ?? (object)DBNull.Value;
                        cmd.Parameters.Add("p_to_date", OracleDbType.Date).Value = toDate ?? (object)DBNull.Value;
                        // The currency code is third in the bind order, ahead of the counterparty
                        // and party codes. Swapping these Adds would silently pass one code in
                        // another's slot.
                        cmd.Parameters.Add("p_currency_code", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(currencyCode) ? (object)DBNull.Value : currencyCode;
                        cmd.Parameters.Add("p_counterparty_entity_code", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(CounterPartyCode) ? (object)DBNull.Value : CounterPartyCode;
                        cmd.Parameters.Add("p_party_entity_code", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(entitycode) ? (object)DBNull.Value : entitycode;

                        cmd.Parameters.Add("P_CURRENCY_IMPACT", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                        // Execute and fill DataTable
                        using (OracleDataAdapter da = new OracleDataAdapter(cmd))
                        {
                            // Only one cursor is returned, so filling a DataTable rather than a
                            // DataSet is enough.
                            da.Fill(dt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error while fetching approval data", ex);
            }
            return dt;
        }

        #endregion


        #region Method for Dashboard Transaction_Trend_Analysis
        /// <summary>
        /// Binds just the party and counterparty codes plus one cursor. The rows are returned as
        /// ds.Tables[0].
        /// </summary>
        public static DataSet GetDashboardTrnsactionTrendAnalysis(string spName,DateTime? fromDate, DateTime? toDate, string entitycode, string counterpartycode, int role)
        {
            DataSet ds = new DataSet();
            try
            {
                using (OracleConnection OraCon = new OracleConnection(Config.Get("DBConnection")))
                {
                    OraCon.Open();
                    using (OracleCommand cmd = new OracleCommand(spName, OraCon))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        // Input parameters
                        cmd.Parameters.Add("p_party_entity_code", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(entitycode) ? (object)DBNull.Value : entitycode;
                        cmd.Parameters.Add("p_counterparty_entity_code", OracleDbType.NVarchar2).Value = string.IsNullOrEmpty(counterpartycode) ? (object)DBNull.Value : counterpartycode;
                        cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                        // Execute and fill DataSet
                        using (OracleDataAdapter da = new OracleDataAdapter(cmd))
                        {
                            da.Fill(ds);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error while fetching transaction trend analysis data", ex);
            }

            return ds;
        }
        #endregion

        #region Static Method for Subsidiary Status
        /// <summary>
        /// Returns subsidiary status rows from OUT_CURSOR for an entity and head-office entity. The
        /// caller passes the procedure name.
        /// </summary>
        public static DataTable GetSubsidiaryStatus(string SpName, string entityCode, string HOEntity , int role)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection OraCon = new OracleConnection(Config.Get("DBConnection")))
                {
                    OraCon.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = SpName;
                    cmd.Connection = OraCon;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Unlike the dashboard reads, these codes are bound as given, with no
                    // empty-to-DBNull mapping.
                    cmd.Parameters.Add("entityCode", OracleDbType.Varchar2).Value = entityCode;
                    cmd.Parameters.Add("HO_ENTITY", OracleDbType.Varchar2).Value = HOEntity;
                    // The integer role is bound to a Varchar2 parameter, so the value is passed in
                    // text form.
                    cmd.Parameters.Add("U_ID_FLAG", OracleDbType.Varchar2).Value = role;
                    cmd.Parameters.Add("OUT_CURSOR", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    OracleDataAdapter da1 = new OracleDataAdapter(cmd);
                    da1.SelectCommand = cmd;
                    // Fill opens the command's already-open connection and reads OUT_CURSOR into
                    // dt.
                    da1.Fill(dt);
                    OraCon.Close();
                }
            }
            catch (Exception)
            {

                throw;
            }
            return dt;
        }
        #endregion
        #region Static Method for Delete Sp
        /// <summary>
        /// First calls DeleteTempData for TBL_RELATED_PARTY_DETAILS_TEMP, then, only if that
        /// returns true, runs SpName for the user and date. It returns false only when an exception
        /// is thrown; if DeleteTempData returns false, the procedure is skipped and the method
        /// still returns true.
        /// </summary>
        public static bool DeleteRelatedPartyDetails(string SpName, string USERID, DateTime ReportingDate)
        {
            try
            {
                string tableName = "TBL_RELATED_PARTY_DETAILS_TEMP";

                // The reporting date is passed as both range bounds, so the temp-data call covers
                // that single date.
                if (DeleteTempData(ReportingDate, ReportingDate, USERID, tableName))
                {
                    using (OracleConnection OraCon = new OracleConnection(Config.Get("DBConnection")))
                    {
                        OraCon.Open();
                        OracleCommand cmd = new OracleCommand
                        {
                            CommandText = SpName,
                            Connection = OraCon,
                            CommandType = CommandType.StoredProcedure
                        };

                        // Positional order is USERID then RPT_DATE, the same shape
                        // DeleteACMDetails uses.
                        cmd.Parameters.Add("USERID", OracleDbType.Varchar2).Value = USERID;
                        cmd.Parameters.Add("RPT_DATE", OracleDbType.Date).Value = ReportingDate;

                        cmd.ExecuteNonQuery();
                        OraCon.Close();
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, whether from DeleteTempData, opening the connection or the
                // procedure, is reduced to false and the exception is discarded.
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs SpName with the user id and reporting date. It returns true on success and false on
        /// any exception, without the temp-table step of DeleteRelatedPartyDetails.
        /// </summary>
        public static bool DeleteACMDetails(string SpName,string USERID, DateTime ReportingDate)
        {
            try
            {
                using (OracleConnection OraCon = new OracleConnection(Config.Get("DBConnection")))
                {
                    OraCon.Open();
                    OracleCommand cmd = new OracleCommand
                    {
                        CommandText = SpName,
                        Connection = OraCon,
                        CommandType = CommandType.StoredProcedure
                    };

                    cmd.Parameters.Add("USERID", OracleDbType.Varchar2).Value = USERID;
                    cmd.Parameters.Add("RPT_DATE", OracleDbType.Date).Value = ReportingDate;

                    cmd.ExecuteNonQuery();
                    OraCon.Close();
                }
            }
            catch (Exception)
            {
                // The error is swallowed, so callers see only false, with no message.
                return false;
            }
            return true;
        }

        #endregion

        #region Static Method for Subsidiary Status by Subsidiary
        /// <summary>
        /// Returns subsidiary status rows for one entity and user. The head-office code is taken
        /// from the HOId setting instead of a parameter, and the reporting date is optional.
        /// </summary>
        public static DataTable GetSubsidiaryStatusBySubsidiary(string SpName, string entityCode, string UserID,DateTime ReportingDate, int Role)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection OraCon = new OracleConnection(Config.Get("DBConnection")))
                {
                    OraCon.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = SpName;
                    cmd.Connection = OraCon;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("ENT_CODE", OracleDbType.Varchar2).Value = entityCode;
                    // HO_ENTITY comes from configuration, so every call uses the same head-office
                    // code.
                    cmd.Parameters.Add("HO_ENTITY", OracleDbType.Varchar2).Value = Config.Get("HOId");
                    cmd.Parameters.Add("USERID", OracleDbType.Varchar2).Value = UserID;
                    cmd.Parameters.Add("U_ID_FLAG", OracleDbType.Varchar2).Value = Role;
                    // A default DateTime is sent as null instead of a date. The "/" in the format
                    // is the culture's date separator, so 0001-01-01 formats as "01/Jan/0001" or
                    // "01-Jan-0001" depending on culture, and both forms are checked. Any other
                    // date, for example 31 Mar 2024, is bound as is.
                    cmd.Parameters.Add("RPT_DATE", OracleDbType.Date).Value = ReportingDate.ToString("dd/MMM/yyyy") != "01-Jan-0001" && ReportingDate.ToString("dd/MMM/yyyy") != "01/Jan/0001" ?  ReportingDate : null;
                    // OUT_CURSOR is last, after the five inputs, matching positional binding.
                    cmd.Parameters.Add("OUT_CURSOR", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    OracleDataAdapter da1 = new OracleDataAdapter(cmd);
                    da1.SelectCommand = cmd;
                    da1.Fill(dt);
                    OraCon.Close();
                }
            }
            catch (Exception)
            {

                throw;
            }
            return dt;
        }
        #endregion

        #region Static Method for Related Party Autopopulate validate data
        /// <summary>
        /// Returns the rows of the AUTOPOP_ERROR cursor for a date range, report code and user. The
        /// head-office code comes from the HOId setting. The first argument, though named StartEnd,
        /// is bound as START_DATE.
        /// </summary>
        public static DataTable AutoPopulateRelatedListValidation(string SpName, DateTime StartEnd, DateTime EndDate, string USER_ID,string Rpt)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection OraCon = new OracleConnection(Config.Get("DBConnection")))
                {
                    OraCon.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = SpName;
                    cmd.Connection = OraCon;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Bind order is START_DATE, END_DATE, RPT, HO_ENTITY, UID, then the cursor.
                    // This must match the procedure exactly because binding is positional.
                    cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartEnd;
                    cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                    cmd.Parameters.Add("RPT", OracleDbType.Varchar2).Value = Rpt;
                    cmd.Parameters.Add("HO_ENTITY", OracleDbType.Varchar2).Value = Config.Get("HOId");
                    cmd.Parameters.Add("UID", OracleDbType.Varchar2).Value = USER_ID;
                    cmd.Parameters.Add("AUTOPOP_ERROR", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    OracleDataAdapter da1 = new OracleDataAdapter(cmd);
                    da1.SelectCommand = cmd;
                    // The rows returned are whatever the procedure puts in AUTOPOP_ERROR; an empty
                    // table means it returned no rows.
                    da1.Fill(dt);
                    OraCon.Close();
                }
            }
            catch (Exception)
            {

                throw;
            }
            return dt;
        }
        #endregion


        #region Static Method for Related Party Autopopulate
        /// <summary>
        /// Runs SpName with only the reporting date, as rptdate. It returns true after the
        /// procedure completes; errors are rethrown, so false is never returned.
        /// </summary>
        public static bool AutoPopulateRelatedList(string SpName,DateTime ReportingDate)
        {
            try
            {
                using (OracleConnection OraCon = new OracleConnection(Config.Get("DBConnection")))
                {
                    OraCon.Open();
                    OracleCommand cmd = new OracleCommand
                    {
                        CommandText = SpName,
                        Connection = OraCon,
                        CommandType = CommandType.StoredProcedure
                    };
                    cmd.Parameters.Add("rptdate", OracleDbType.Date).Value = ReportingDate;
                    // ExecuteNonQuery is used because no cursor or output value is read back.
                    cmd.ExecuteNonQuery();
                    OraCon.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return true;
        }
        #endregion
        #region Static Method Fetch General Info
        /// <summary>
        /// Returns the GEN_SELECT cursor rows for one entity code, bound as SUB_ID, and reporting
        /// date.
        /// </summary>
        public static DataTable FetchGeneralInfo(string SpName, string EntityCode, DateTime ReportingDate)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection OraCon = new OracleConnection(Config.Get("DBConnection")))
                {
                    OraCon.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = SpName;
                    cmd.Connection = OraCon;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // SUB_ID then RPT_DATE, the same pair DeleteGeneralInfo binds, then the
                    // cursor.
                    cmd.Parameters.Add("SUB_ID", OracleDbType.Varchar2).Value = EntityCode;
                    cmd.Parameters.Add("RPT_DATE", OracleDbType.Date).Value = ReportingDate;
                    cmd.Parameters.Add("GEN_SELECT", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    OracleDataAdapter da1 = new OracleDataAdapter(cmd);
                    da1.SelectCommand = cmd;
                    da1.Fill(dt);
                    OraCon.Close();
                }
            }
            catch(Exception)
            {
                throw;
            }
            return dt;
        }
        #endregion

        #region Static Method for Delete General Info
        /// <summary>
        /// Runs SpName with the same SUB_ID and RPT_DATE pair FetchGeneralInfo uses. It returns
        /// true on completion and rethrows any error, unlike the other delete methods, which return
        /// false.
        /// </summary>
        public static bool DeleteGeneralInfo(string SpName, string EntityCode, DateTime ReportingDate)
        {
            try
            {
                using (OracleConnection OraCon = new OracleConnection(Config.Get("DBConnection")))
                {
                    OraCon.Open();
                    OracleCommand cmd = new OracleCommand
                    {
                        CommandText = SpName,
                        Connection = OraCon,
                        CommandType = CommandType.StoredProcedure
                    };
                    cmd.Parameters.Add("SUB_ID", OracleDbType.Varchar2).Value = EntityCode;
                    cmd.Parameters.Add("RPT_DATE", OracleDbType.Date).Value = ReportingDate;
                    // No result is read back; only the completion of the procedure is reported
                    // through the true return.
                    cmd.ExecuteNonQuery();
                    OraCon.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return true;
        }
        #endregion
    }

}
