/*
 * Wraps Oracle stored procedures for reports, duplicate checks, record edits, subsidiary status
 * and period locking. Each method reads the connection string from Config under "DBConnection" and
 * opens its own connection inside a using block. It then binds parameters and either loads a ref
 * cursor into a DataTable or just executes the procedure. The methods share no state, and none has
 * to be called before another. Each catch block rethrows with throw;, so callers get the original
 * provider exception and stack trace.
 */
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;
using System;
using System.Data;

namespace CommonClass
{
    public partial class ClsCommonMethods
    {
        /// <summary>
        /// Picks one of six report procedures by RptType (6 to 11) and sends any other value to
        /// SP_REPORTS_UPDATED_EXPORT. USERID is bound only in the 6 to 11 branches and Flage only
        /// in the fallback, so each is ignored in the other case. Example: RptType 3 with Flage 1
        /// runs SP_REPORTS_UPDATED_EXPORT with FLAG 3 and U_ID_FLAG 1.
        /// </summary>
        public static DataTable FetchReportsByReportingDateExport(DateTime StartDate, DateTime EndDate, int RptType, string SubType, int Flage, string USERID)
        {
            DataTable dt = new DataTable();
            try
            {
                string constr = Config.Get("DBConnection");
                // The using block disposes the connection both on return and when an exception is
                // rethrown.
                using (OracleConnection con = new OracleConnection(constr))
                {
                    con.Open();
                    using (OracleCommand cmd = con.CreateCommand())
                    {
                        // ODP.NET binds parameters by position unless BindByName is set, so the
                        // order of the Add calls must follow the procedure's parameter order. This
                        // branch adds USERID before ENTITY_CODE_1, while branches 7 to 11 add it
                        // after.
                        if (RptType == 6) //Reporting Combinations
                        {
                            cmd.CommandText = "SP_GET_RP_REPORTING_COMBINATIONS";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("USERID", OracleDbType.Varchar2).Value = USERID;
                            cmd.Parameters.Add("ENTITY_CODE_1", OracleDbType.Varchar2).Value = SubType;
                            cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                            cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                            // The output ref cursor carries the report rows that Fill loads below.
                            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor, ParameterDirection.Output);
                            cmd.ExecuteNonQuery();
                        }
                        else if (RptType == 7)//Reporting Status
                        {
                            cmd.CommandText = "SP_GET_OPN_CLS_COMBINATIONS";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("ENTITY_CODE_1", OracleDbType.Varchar2).Value = SubType;
                            cmd.Parameters.Add("USERID", OracleDbType.Varchar2).Value = USERID;
                            cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                            cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor, ParameterDirection.Output);
                            cmd.ExecuteNonQuery();
                        }
                        else if (RptType == 8)//Transaction Details
                        {
                            cmd.CommandText = "SP_GET_TRANDETAILS_SUBWISE";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("ENTITY_CODE_1", OracleDbType.Varchar2).Value = SubType;
                            cmd.Parameters.Add("USERID", OracleDbType.Varchar2).Value = USERID;
                            cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                            cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor, ParameterDirection.Output);
                            cmd.ExecuteNonQuery();
                        }
                        else if (RptType == 9)//AOA Validity
                        {
                            cmd.CommandText = "SP_GET_EXTENDED_APPROVAL_VALIDITY";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("ENTITY_CODE_1", OracleDbType.Varchar2).Value = SubType;
                            cmd.Parameters.Add("USERID", OracleDbType.Varchar2).Value = USERID;
                            cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                            cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor, ParameterDirection.Output);
                            cmd.ExecuteNonQuery();
                        }
                        else if (RptType == 10)//Transactions Yet to be Approved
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
                        }
                        else if (RptType == 11)//Transactions validity Beyond0
                        {
                            cmd.CommandText = "SP_GET_BEYOND_VALIDITY_TRANSACTIONS";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("ENTITY_CODE_1", OracleDbType.Varchar2).Value = SubType;
                            cmd.Parameters.Add("USERID", OracleDbType.Varchar2).Value = USERID;
                            cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                            cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                            cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor, ParameterDirection.Output);
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            // This is the fallback for every RptType outside 6 to 11, including 0
                            // and negative values; RptType itself goes to the procedure as FLAG.
                            cmd.CommandText = "SP_REPORTS_UPDATED_EXPORT";
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                            cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                            cmd.Parameters.Add("FLAG", OracleDbType.Int32).Value = RptType;
                            cmd.Parameters.Add("ENTITY_CODE_1", OracleDbType.Varchar2).Value = SubType;
                            cmd.Parameters.Add("U_ID_FLAG", OracleDbType.Int32).Value = Flage;
                            // V_STATUS is an output integer; a null from the procedure is mapped
                            // to 0 after execution.
                            cmd.Parameters.Add("V_STATUS", OracleDbType.Int32, ParameterDirection.Output);
                            cmd.Parameters.Add("COL_SHEET", OracleDbType.RefCursor, ParameterDirection.Output);
                            cmd.ExecuteNonQuery();
                            int STATUS = cmd.Parameters["V_STATUS"].Value == DBNull.Value ? 0 : Convert.ToInt32(cmd.Parameters["V_STATUS"].Value);
                        }
                        // Fill executes the command again after the ExecuteNonQuery above. The
                        // chosen procedure therefore runs twice per call, and the table is loaded
                        // from the cursor of the second run.
                        OracleDataAdapter da = new OracleDataAdapter(cmd);
                        da.SelectCommand = cmd;
                        da.Fill(dt);
                    }
                }
            }
            catch (Exception ex)
            {
                // throw; without an operand rethrows the original exception with its stack trace;
                // ex itself is not used.
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Runs SP_ACM_INSERT_EXCEP_DATA once and returns both its COL_SHEET rows and its V_STATUS
        /// value.
        /// </summary>
        public static (DataTable dt, int STATUS) FetchExReportsByReportingDate(DateTime RptDate, int RptType)
        {
            DataTable dt = new DataTable();
            int STATUS = 0;
            try
            {
                string constr = Config.Get("DBConnection");

                using (OracleConnection con = new OracleConnection(constr))
                {
                    con.Open();
                    using (OracleCommand cmd = con.CreateCommand())
                    {
                        cmd.CommandText = "SP_ACM_INSERT_EXCEP_DATA";
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("RPT_DATE", OracleDbType.Date).Value = RptDate;
                        cmd.Parameters.Add("FLAG", OracleDbType.Int32).Value = RptType;
                        cmd.Parameters.Add("V_STATUS", OracleDbType.Int32, ParameterDirection.Output);
                        cmd.Parameters.Add("COL_SHEET", OracleDbType.RefCursor, ParameterDirection.Output);
                        cmd.ExecuteNonQuery();
                        // A null V_STATUS becomes 0, so a caller cannot tell a null status from a
                        // real 0.
                        STATUS = cmd.Parameters["V_STATUS"].Value == DBNull.Value ? 0 : Convert.ToInt32(cmd.Parameters["V_STATUS"].Value);
                        OracleDataAdapter da = new OracleDataAdapter(cmd);
                        da.SelectCommand = cmd;
                        // This Fill overload reads the already opened COL_SHEET cursor instead of
                        // executing the command again. Here the procedure runs only once, unlike
                        // the methods that call Fill(dt) after ExecuteNonQuery.
                        da.Fill(dt, (OracleRefCursor)cmd.Parameters["COL_SHEET"].Value);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return (dt, STATUS);
        }
        /// <summary>
        /// Loads the OMNIBUS_REPORTS cursor of SP_OMNIBUS_REPORTS_OA for one reporting date and
        /// flag.
        /// </summary>
        public static DataTable FetchACMApprovalReportsByReportingDate(DateTime RptDate, int RptType)
        {
            DataTable dt = new DataTable();
            try
            {
                string constr = Config.Get("DBConnection");
                using (OracleConnection con = new OracleConnection(constr))
                {
                    con.Open();
                    using (OracleCommand cmd = con.CreateCommand())
                    {
                        cmd.CommandText = "SP_OMNIBUS_REPORTS_OA";
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("RPT", OracleDbType.Date).Value = RptDate;
                        cmd.Parameters.Add("FLAG", OracleDbType.Int32).Value = RptType;
                        cmd.Parameters.Add("OMNIBUS_REPORTS", OracleDbType.RefCursor, ParameterDirection.Output);
                        cmd.ExecuteNonQuery();
                        // Fill(dt) executes the procedure again after ExecuteNonQuery, so it runs
                        // twice per call and the rows come from the second run.
                        OracleDataAdapter da = new OracleDataAdapter(cmd);
                        da.SelectCommand = cmd;
                        da.Fill(dt);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return dt;

        }
        /// <summary>
        /// Runs the procedure named by spName, which must take P_SR_NO followed by an EDITDATA ref
        /// cursor, since binding is by position.
        /// </summary>
        public static DataTable FetchEditRecordData(int Sr_no, string spName)
        {
            DataTable dt = new DataTable();
            try
            {
                string constr = Config.Get("DBConnection");

                using (OracleConnection con = new OracleConnection(constr))
                {
                    con.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = spName;
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("P_SR_NO", OracleDbType.Int32).Value = Sr_no;
                    cmd.Parameters.Add("EDITDATA", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    cmd.Connection = con;
                    OracleDataAdapter da = new OracleDataAdapter(cmd);
                    da.SelectCommand = cmd;
                    // Closing here still works because a data adapter opens a closed connection
                    // for Fill and closes it afterwards. The procedure runs only once, inside
                    // Fill.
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
        /// Fills a table from SP_CHECK_SUBS_DATA, but the rows are dropped and true is returned
        /// whenever the call completes. Only an exception tells the caller anything.
        /// </summary>
        public static bool GetAllSubsidiaryStatus()
        {
            DataTable dt = new DataTable();
            try
            {
                string constr = Config.Get("DBConnection");
                using (OracleConnection con = new OracleConnection(constr))
                {
                    con.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = "SP_CHECK_SUBS_DATA";
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("Check_data", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    OracleDataAdapter da = new OracleDataAdapter(cmd);
                    da.SelectCommand = cmd;
                    da.Fill(dt);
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
        /// Returns the OUTPUT_DATA cursor of GET_SUBS_WITH_RPD_DATA for one entity code.
        /// </summary>
        public static DataTable FetchSubsidiaryWithStatus(string EntityCode)
        {
            DataTable dt = new DataTable();
            try
            {
                string constr = Config.Get("DBConnection");
                using (OracleConnection con = new OracleConnection(constr))
                {
                    con.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = "GET_SUBS_WITH_RPD_DATA";
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("P_ENTITY_CODE", OracleDbType.Varchar2).Value = EntityCode;
                    cmd.Parameters.Add("OUTPUT_DATA", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    OracleDataAdapter da = new OracleDataAdapter(cmd);
                    da.SelectCommand = cmd;
                    // As in FetchEditRecordData, Fill reopens the closed connection and runs the
                    // procedure once.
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
        /// Checks a master or subsidiary record for duplicates. MasterModel is read by fixed index
        /// and element 0 is never read. MasterFlag 1 needs at least 18 elements and MasterFlag 2
        /// needs at least 7, or the array index throws.
        /// </summary>
        public static DataTable FetchexistingSubsidiary(string[]MasterModel, int MasterFlag, int Edit)
        {
            DataTable dt = new DataTable();
            try
            {
                string constr = Config.Get("DBConnection");

                using (OracleConnection con = new OracleConnection(constr))
                {
                    con.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.Connection = con;
                    // MasterFlag 1 checks entity code, counterparty code, PAN and name. Edit is sent
                    // as p_flag.
                    if (MasterFlag == 1)
                    {
                        cmd.CommandText = "SP_CHECK_ENTITY_PAN_EXIST";
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        // Index 17 supplies the counterparty code and is the highest index read in
                        // this branch.
                        cmd.Parameters.Add("p_entity_code", OracleDbType.Varchar2).Value = MasterModel[1];
                        cmd.Parameters.Add("p_counter_party_entity", OracleDbType.Varchar2).Value = MasterModel[17];
                        cmd.Parameters.Add("p_pan_no", OracleDbType.Varchar2).Value = MasterModel[2];
                        cmd.Parameters.Add("p_name", OracleDbType.Varchar2).Value = MasterModel[3];
                        cmd.Parameters.Add("p_flag", OracleDbType.Int32).Value = Edit;
                        cmd.Parameters.Add("p_entity_type", OracleDbType.Varchar2).Value = MasterModel[7];
                        cmd.Parameters.Add("p_status", OracleDbType.Boolean).Direction = ParameterDirection.Output;
                        cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    }

                    else if (MasterFlag == 2 && Edit != 2)
                    {
                        cmd.CommandText = "SP_CHECK_MASTER_DATA";
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("p_name", OracleDbType.Varchar2).Value = MasterModel[1];
                        cmd.Parameters.Add("p_Cur_Type", OracleDbType.Varchar2).Value = MasterModel[2];
                        // The string at index 6 is bound to an Int32 parameter, so it has to hold
                        // a whole number for the call to go through.
                        cmd.Parameters.Add("p_year", OracleDbType.Int32).Value = MasterModel[6];// Year                       
                        cmd.Parameters.Add("p_period", OracleDbType.Varchar2).Value = MasterModel[3]; // Period
                        cmd.Parameters.Add("p_mst_flage", OracleDbType.Varchar2).Value = MasterFlag;
                        cmd.Parameters.Add("p_status", OracleDbType.Boolean).Direction = ParameterDirection.Output;
                        cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    }
                    else if (MasterFlag == 7)
                    {
                        cmd.CommandText = "SP_CHECK_MASTER_DATA";
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("p_name", OracleDbType.Varchar2).Value = MasterModel[1]; 
                        cmd.Parameters.Add("p_Cur_Type", OracleDbType.Varchar2).Value = MasterModel[2];
                        cmd.Parameters.Add("p_year", OracleDbType.Varchar2).Value = ""; // Year
                        cmd.Parameters.Add("p_period", OracleDbType.Varchar2).Value = "";// Period
                        cmd.Parameters.Add("p_mst_flage", OracleDbType.Varchar2).Value = MasterFlag;
                        cmd.Parameters.Add("p_status", OracleDbType.Boolean).Direction = ParameterDirection.Output;
                        cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    }
                    else
                    {
                        cmd.CommandText = "SP_CHECK_MASTER_DATA";
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("p_name", OracleDbType.Varchar2).Value = MasterModel[1];
                        cmd.Parameters.Add("p_Cur_Type", OracleDbType.Varchar2).Value = MasterModel[1];
                        cmd.Parameters.Add("p_year", OracleDbType.Varchar2).Value = "";
                        cmd.Parameters.Add("p_period", OracleDbType.Varchar2).Value = "";
                        cmd.Parameters.Add("p_mst_flage", OracleDbType.Varchar2).Value = MasterFlag;
                        // p_status is bound as an output in every branch but is never read; the
                        // caller's result comes only from the cursor.
                        cmd.Parameters.Add("p_status", OracleDbType.Boolean).Direction = ParameterDirection.Output;
                        cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    }
                    // The check procedure runs here and again inside Fill below after Close,
                    // because Fill reopens the connection. Each duplicate check therefore executes
                    // twice.
                    cmd.ExecuteNonQuery();
                    OracleDataAdapter da = new OracleDataAdapter(cmd);
                    da.SelectCommand = cmd;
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
        /// Runs SP_RIL_CONS_NOTCONS_DATA_TRANSFER for one date, record number and flag, and returns
        /// true once it completes. Failures reach the caller only as exceptions.
        /// </summary>
        public static bool MoveCrRecords(DateTime RptDate, int RptType, int Srno)
        {
            DataTable dt = new DataTable();
            try
            {
                string constr = Config.Get("DBConnection");
                using (OracleConnection con = new OracleConnection(constr))
                {
                    con.Open();
                    OracleCommand cmd = new OracleCommand
                    {
                        CommandText = "SP_RIL_CONS_NOTCONS_DATA_TRANSFER",
                        Connection = con,
                        CommandType = CommandType.StoredProcedure
                    };
                    // Parameters bind by position as RPT, p_sr_no, p_flag. Srno therefore goes
                    // second, even though RptType comes before it in the method signature.
                    cmd.Parameters.Add("RPT", OracleDbType.Date).Value = RptDate;
                    cmd.Parameters.Add("p_sr_no", OracleDbType.Int32).Value = Srno;
                    cmd.Parameters.Add("p_flag", OracleDbType.Int32).Value = RptType;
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

        /// <summary>
        /// Reads three output cursors from one call of SP_CHECK_PARENT_SUBSIDARIES: a status flag
        /// and two data tables. HOId is sent as SUB_CODE and RptType as SUB_CODE_LIST.
        /// </summary>
        public static (DataTable dt, DataTable dt2, bool booleanVariable) FetchSubsidaryCount(string HOId,string RptType)
        {
            DataTable dt = new DataTable();
            DataTable dt2 = new DataTable();
            bool booleanVariable = false;
            try
            {
                string constr = Config.Get("DBConnection");

                using (OracleConnection con = new OracleConnection(constr))
                {
                    con.Open();
                    using (OracleCommand cmd = con.CreateCommand())
                    {
                        cmd.CommandText = "SP_CHECK_PARENT_SUBSIDARIES";
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("SUB_CODE", OracleDbType.Varchar2).Value = HOId;
                        cmd.Parameters.Add("SUB_CODE_LIST", OracleDbType.Varchar2).Value = RptType;
                        cmd.Parameters.Add("FINAL_STATUS", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        cmd.Parameters.Add("FINAL_DATA", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        cmd.Parameters.Add("FINAL_DATA_2", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        // The ref cursor outputs can be read only after execution. The three are
                        // read in turn while the connection is still open, and each reader is
                        // disposed before the next is created.
                        cmd.ExecuteNonQuery();
                        using (OracleDataReader reader = ((OracleRefCursor)cmd.Parameters["FINAL_STATUS"].Value).GetDataReader()) //Check if no subsidaries exist
                        {
                            // Only the first column of the first row is read. For example, "true"
                            // or "TRUE" gives true, "Y" or "1" gives false, and an empty cursor
                            // leaves the default false.
                            if (reader.Read())
                            {
                                booleanVariable = string.Equals(reader.GetValue(0).ToString(),"TRUE", StringComparison.OrdinalIgnoreCase);
                            }
                        }
                        using (OracleDataReader reader = ((OracleRefCursor)cmd.Parameters["FINAL_DATA"].Value).GetDataReader())
                        {
                            // DataTable.Load builds columns from each reader's schema, so dt and
                            // dt2 can differ in shape.
                            dt.Load(reader);
                        }
                        using (OracleDataReader reader = ((OracleRefCursor)cmd.Parameters["FINAL_DATA_2"].Value).GetDataReader())
                        {
                            dt2.Load(reader);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return (dt, dt2, booleanVariable);
        }
        /// <summary>
        /// Runs SP_ISACTIVE_LOCK_PERIOD with DisableData as MSTFLAGE and returns true once it
        /// completes; errors arrive only as exceptions.
        /// </summary>
        public static bool DeactivePeriodStatus(int DisableData)
        {
            try
            {
                string constr = Config.Get("DBConnection");
                using (OracleConnection con = new OracleConnection(constr))
                {
                    con.Open();
                    OracleCommand cmd = con.CreateCommand();
                    cmd.CommandText = "SP_ISACTIVE_LOCK_PERIOD";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Convert.ToInt16 throws OverflowException for values outside -32768 to 32767,
                    // for example 40000. That happens before the procedure is called, and the
                    // catch rethrows it.
                    cmd.Parameters.Add("MSTFLAGE", OracleDbType.Int16).Value = Convert.ToInt16(DisableData);
                    cmd.Connection = con;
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
