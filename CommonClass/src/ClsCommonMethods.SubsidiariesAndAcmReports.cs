/*
 * Helpers that read and write subsidiary master rows, related-party rows and ACM report data in an
 * Oracle database. Each method opens its own connection from the DBConnection setting and disposes
 * it through a using block, so methods share no state and need no call order. Reads either take
 * one column from an OracleDataReader or let an OracleDataAdapter fill a new DataTable, often from
 * a ref cursor output parameter of a stored procedure. Writes run stored procedures or DELETE
 * statements with ExecuteNonQuery. Fourteen methods rethrow failures unchanged, two wrap them in a
 * new Exception, and FnCheckOpenWindow writes the message to the console and returns zero.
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
        /// Returns NAME_OF_THE_ENTITY for one ENTITY_CODE by reading the first column of the first
        /// row; the code is sent as a bind variable rather than joined into the SQL text.
        /// </summary>
        public static string FetchSubsidiaryName(string entityCode)
        {
            string Name = string.Empty;
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {

                    con.Open();
                    OracleCommand cmd = new OracleCommand()
                    {
                        CommandText = "SELECT NAME_OF_THE_ENTITY FROM TBL_SUBSIDARY_MASTER WHERE ENTITY_CODE =:code",
                        Parameters =
                        {
                            { "code",entityCode},
                        },
                        Connection = con
                    };
                    var reader = cmd.ExecuteReader();
                    // The result of Read is not checked, so when no row matches, or the name is
                    // NULL, GetString throws and the exception reaches the caller instead of an
                    // empty string being returned.
                    reader.Read();
                    Name = reader.GetString(0);
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows the original exception with its stack trace; the same
                // pattern in the later methods changes nothing about the error the caller sees.
                throw;
            }
            return Name;
        }
        /// <summary>
        /// Runs the caller-named stored procedure with the entity code as ENT and returns the rows
        /// of the SUB_MASTER_FILTER ref cursor as a DataTable; the procedure must declare exactly
        /// these two parameters in this order.
        /// </summary>
        public static DataTable FetchSubsidiaryUsingEntityCode(string SpName, string EntityCode)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = SpName;
                    cmd.Connection = con;
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.Parameters.Add("ENT", OracleDbType.Varchar2).Value = EntityCode;
                    // The output ref cursor carries the result set, so no command text query is
                    // involved; the adapter turns the cursor into table rows.
                    cmd.Parameters.Add("SUB_MASTER_FILTER", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    OracleDataAdapter oda = new OracleDataAdapter(cmd);
                    oda.SelectCommand = cmd;
                    // Fill executes the procedure and reads every row of the returned cursor into
                    // dt, creating its columns from the cursor's metadata.
                    oda.Fill(dt);
                    con.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Calls the caller-named insert procedure with twelve Varchar2 values taken from fixed
        /// slots of subsidiaryModel, and returns true once it completes; any failure throws instead
        /// of returning false.
        /// </summary>
        public static bool AddSubsidiaryDetails(string SpName, string[] subsidiaryModel)
        {

            try
            {
                using (OracleConnection conn = new OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();
                    OracleCommand cmd = new OracleCommand
                    {
                        CommandText = SpName,
                        Connection = conn,
                        CommandType = System.Data.CommandType.StoredProcedure
                    };
                    // ODP.NET binds parameters by position unless BindByName is set, so the order
                    // of these Add calls must match the procedure's parameter list; the array
                    // slots are read in the order 1, 3, 2, 5, 6, 9, 7, 8, 11, 10, 4, 0, and an
                    // array shorter than twelve elements throws IndexOutOfRangeException before
                    // anything runs.
                    cmd.Parameters.Add("EntityCode", OracleDbType.Varchar2).Value = subsidiaryModel[1];
                    cmd.Parameters.Add("PanNo", OracleDbType.Varchar2).Value = subsidiaryModel[3];
                    cmd.Parameters.Add("NameOfEntity", OracleDbType.Varchar2).Value = subsidiaryModel[2];
                    cmd.Parameters.Add("RPType", OracleDbType.Varchar2).Value = subsidiaryModel[5];
                    cmd.Parameters.Add("EntityType", OracleDbType.Varchar2).Value = subsidiaryModel[6];
                    cmd.Parameters.Add("CountryOfIncorporation", OracleDbType.Varchar2).Value = subsidiaryModel[9];
                    cmd.Parameters.Add("ReportingCurrency", OracleDbType.Varchar2).Value = subsidiaryModel[7];
                    cmd.Parameters.Add("AccountingYearEnd", OracleDbType.Varchar2).Value = subsidiaryModel[8];
                    cmd.Parameters.Add("ListedEntity", OracleDbType.Varchar2).Value = subsidiaryModel[11];
                    cmd.Parameters.Add("Segment", OracleDbType.Varchar2).Value = subsidiaryModel[10];
                    cmd.Parameters.Add("ParentEntityCode", OracleDbType.Varchar2).Value = subsidiaryModel[4];
                    cmd.Parameters.Add("CreatedBy", OracleDbType.Varchar2).Value = subsidiaryModel[0];
                    // The insert happens here; without an explicit transaction ODP.NET commits the
                    // statement on its own.
                    cmd.ExecuteNonQuery();
                    conn.Close();

                }
            }
            catch (Exception)
            {
                throw;
            }
            // Reached only when no exception occurred, so the value is always true.
            return true;
        }
        /// <summary>
        /// Same slot mapping and positional binding as AddSubsidiaryDetails, sent to the
        /// caller-named update procedure; only the last parameter differs, carrying the user in
        /// slot 0 as UpdatedBy.
        /// </summary>
        public static bool UpdateSubsidiaryDetails(string SpName, string[] subsidiaryModel)
        {
            try
            {
                using (OracleConnection conn = new OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();
                    OracleCommand cmd = new OracleCommand
                    {
                        CommandText = SpName,
                        Connection = conn,
                        CommandType = System.Data.CommandType.StoredProcedure
                    };

                    cmd.Parameters.Add("EntityCode", OracleDbType.Varchar2).Value = subsidiaryModel[1];
                    cmd.Parameters.Add("PanNo", OracleDbType.Varchar2).Value = subsidiaryModel[3];
                    cmd.Parameters.Add("NameOfEntity", OracleDbType.Varchar2).Value = subsidiaryModel[2];
                    cmd.Parameters.Add("RPType", OracleDbType.Varchar2).Value = subsidiaryModel[5];
                    cmd.Parameters.Add("EntityType", OracleDbType.Varchar2).Value = subsidiaryModel[6];
                    cmd.Parameters.Add("CountryOfIncorporation", OracleDbType.Varchar2).Value = subsidiaryModel[9];
                    cmd.Parameters.Add("ReportingCurrency", OracleDbType.Varchar2).Value = subsidiaryModel[7];
                    cmd.Parameters.Add("AccountingYearEnd", OracleDbType.Varchar2).Value = subsidiaryModel[8];
                    cmd.Parameters.Add("ListedEntity", OracleDbType.Varchar2).Value = subsidiaryModel[11];
                    cmd.Parameters.Add("Segment", OracleDbType.Varchar2).Value = subsidiaryModel[10];
                    cmd.Parameters.Add("ParentEntityCode", OracleDbType.Varchar2).Value = subsidiaryModel[4];
                    // Slot 0 holds the acting user in both the add and the update array, so
                    // callers can build the array the same way for either call.
                    cmd.Parameters.Add("UpdatedBy", OracleDbType.Varchar2).Value = subsidiaryModel[0];
                    cmd.ExecuteNonQuery();
                    conn.Close();

                }
            }
            catch (Exception)
            {
                throw;
            }
            return true;
        }
        /// <summary>
        /// Fills a DataTable with TBL_RELATED_PARTY_DETAILS rows selected by a TRANSACTION_DATE
        /// range query with two bound Date parameters.
        /// </summary>
        public static DataTable FetchRelatedListUsingReportingDate(DateTime StartDate, DateTime EndDate)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    OracleCommand cmd = new OracleCommand
                    {
                        CommandText = $"SELECT * FROM TBL_RELATED_PARTY_DETAILS WHERE TRANSACTION_DATE BETWEEN :Start_DATE AND :Start_DATE",
                    };
                    cmd.Parameters.Add("Start_DATE", OracleDbType.Date).Value = StartDate;
                    cmd.Parameters.Add("RPT_DATE", OracleDbType.Date).Value = EndDate;
                    cmd.Connection = con;
                    OracleDataAdapter oda = new OracleDataAdapter(cmd);
                    oda.SelectCommand = cmd;
                    // A DbDataAdapter opens a closed connection for Fill and closes it again
                    // afterwards, so closing here does not stop the query from running.
                    con.Close();
                    oda.Fill(dt);

                }
            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Runs SP_GET_ACM_APPROVAL_DATA for one reporting date and user and returns the rows of
        /// its p_cursor output as a DataTable.
        /// </summary>
        public static DataTable FetchACMListUsingReportingDate(DateTime reportingDate, string UserId)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();

                    OracleCommand cmd = new OracleCommand
                    {
                        CommandType = CommandType.StoredProcedure,
                        CommandText = "SP_GET_ACM_APPROVAL_DATA"
                    };
                    cmd.Parameters.Add("p_reporting_date", OracleDbType.Date).Value = reportingDate;
                    cmd.Parameters.Add("p_user_id", OracleDbType.Varchar2).Value = UserId;
                    // The ref cursor is the third parameter by position, after the date and the
                    // user id, and is what Fill reads its rows from.
                    cmd.Parameters.Add("p_cursor", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    cmd.Connection = con;
                    OracleDataAdapter adapter = new OracleDataAdapter(cmd);
                    adapter.Fill(dt);
                    con.Close();
                }
            }
            catch (Exception)
            {

                throw;
            }
            return dt;
        }
        /// <summary>
        /// Returns all TBL_SUBSIDARY_MASTER rows whose CREATION_DATE equals the given value.
        /// </summary>
        public static DataTable FetchSubsidaryMasterUsingRptDate(DateTime reportingDate)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    OracleCommand cmd = new OracleCommand
                    {
                        CommandText = "SELECT * FROM TBL_SUBSIDARY_MASTER WHERE CREATION_DATE =:CREATION_DATE",
                    };
                    // Oracle DATE holds a time of day, and the DateTime is bound with its time, so
                    // a row matches only when both date and time are equal; for example a midnight
                    // value matches only rows stored at midnight.
                    cmd.Parameters.Add("CREATION_DATE", OracleDbType.Date).Value = reportingDate;
                    cmd.Connection = con;
                    OracleDataAdapter oda = new OracleDataAdapter(cmd);
                    oda.SelectCommand = cmd;
                    con.Close();
                    oda.Fill(dt);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Deletes each related-party row whose SR_NO is in keys and returns true when every
        /// statement has run.
        /// </summary>
        public static bool DeleteRelatedPartyBySrNo(int[] keys)
        {
            try
            {
                using (OracleConnection conn = new OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();
                    // Each key runs its own DELETE outside any transaction, so if one fails part
                    // way the earlier deletions stay committed; an empty array runs nothing and
                    // still returns true, and a duplicate or missing key just deletes zero rows.
                    foreach (int item in keys)
                    {
                        OracleCommand cmd = conn.CreateCommand();
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = "DELETE FROM TBL_RELATED_PARTY_DETAILS WHERE SR_NO = :key";
                        // Add with a name and an int value lets the provider infer the Oracle type
                        // from the value.
                        cmd.Parameters.Add("key", item);
                        cmd.ExecuteNonQuery();
                    }
                    conn.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }

            return true;
        }
        /// <summary>
        /// Instance method that returns the day count from the first row of the VALID_DAYS ref
        /// cursor of SP_CHECK_OPEN_WINDOW, or 0 when that value is NULL or any step throws.
        /// </summary>
        public int FnCheckOpenWindow(string keys)
        {
            int NumDays = 0;
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    using (OracleCommand cmd = con.CreateCommand())
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = "SP_CHECK_OPEN_WINDOW";
                        // The procedure takes no input, so the output cursor is its only
                        // parameter.
                        cmd.Parameters.Add("VALID_DAYS", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        cmd.ExecuteNonQuery();
                        // ODP.NET returns the output ref cursor of a stored procedure as the
                        // reader's result set, so the reader's first column is the cursor's first
                        // column.
                        OracleDataReader dr = cmd.ExecuteReader();
                        dr.Read();
                        // GetInt16 reads the value as a 16-bit integer and widens it to int for
                        // NumDays; a NULL keeps the initial 0.
                        NumDays = dr.IsDBNull(0) ? NumDays : dr.GetInt16(0);
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other methods, errors are not passed on: the caller gets 0 and only
                // the console sees the message.
                Console.WriteLine(ex.Message);
            }
            return NumDays;
        }
        /// <summary>
        /// Returns REASON_FOR_REJECTION for one related-party SR_NO, giving an empty string when
        /// the column is NULL.
        /// </summary>
        public static string FetchRejectionReason(int srNo)
        {
            string Reason = string.Empty;
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    OracleCommand cmd = new OracleCommand()
                    {
                        CommandText = "SELECT REASON_FOR_REJECTION FROM TBL_RELATED_PARTY_DETAILS WHERE SR_NO =:code",
                        Parameters =
                        {
                            { "code",srNo},
                        },
                        Connection = con
                    };
                    var reader = cmd.ExecuteReader();
                    reader.Read();
                    // IsDBNull guards the NULL case, but Read is still not checked, so a missing
                    // SR_NO throws when the column is accessed.
                    Reason = reader.IsDBNull(0) ? Reason : reader.GetString(0);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return Reason;
        }
        /// <summary>
        /// Returns either the whole subsidiary master or the rows for one entity code, depending on
        /// the value passed.
        /// </summary>
        public static DataTable FetchSubsidiaryDetailsByCode(string entityCode)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    OracleCommand cmd = new OracleCommand
                    {
                    };
                    // The literal "All" is compared case-sensitively, so "all" or "ALL" is treated
                    // as an entity code and goes to the filtered query.
                    if (entityCode == "All")
                    {
                        // This query returns every row of the table sorted by SR_NO and binds no
                        // parameters.
                        cmd.CommandText = "SELECT * FROM TBL_SUBSIDARY_MASTER WHRE ORDER BY SR_NO";
                    }
                    else
                    {
                        // Only this branch binds a parameter, so the code value never enters the
                        // SQL text.
                        cmd.CommandText = "SELECT * FROM TBL_SUBSIDARY_MASTER WHERE ENTITY_CODE =:code";
                        cmd.Parameters.Add("code", entityCode);
                    }
                    cmd.Connection = con;
                    OracleDataAdapter oda = new OracleDataAdapter(cmd);
                    oda.SelectCommand = cmd;
                    con.Close();
                    oda.Fill(dt);

                }
            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Reads every row of TBL_CURRENCT_RATE_MASTER into a DataTable with a fixed query that
        /// binds no parameters.
        /// </summary>
        public static DataTable FetchCurrencyMasterByDate(string UpdatedDate)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    OracleCommand cmd = new OracleCommand
                    {
                        CommandText = $"SELECT * FROM TBL_CURRENCT_RATE_MASTER",
                    };
                    cmd.Connection = con;
                    OracleDataAdapter oda = new OracleDataAdapter(cmd);
                    oda.SelectCommand = cmd;
                    con.Close();
                    oda.Fill(dt);

                }
            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }


        /// <summary>
        /// Picks one of two ACM report procedures by RptType and returns the rows of its output
        /// cursor between the two dates.
        /// </summary>
        public static DataTable FetchACMReportsByReportingDate(int RptType, DateTime startDate, DateTime EndDate)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))

                {
                    con.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.Connection = con;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // RptType 1 runs SP_ACM_REPORTS_EXPORT, which also receives the type and
                    // returns REP_AS_PER_TYPE; any other value, for example 2 or 0, runs
                    // SP_REVISED_ACM_REPORTS with only the dates.
                    if (RptType == 1)
                    {

                        cmd.CommandText = "SP_ACM_REPORTS_EXPORT";
                        cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = startDate;
                        cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                        cmd.Parameters.Add("RPT_TYPE", OracleDbType.Int32).Value = RptType;
                        cmd.Parameters.Add("REP_AS_PER_TYPE", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    }

                    else
                    {

                        // The revised procedure takes three parameters, so the output cursor here
                        // is the third by position and is named FINAL_DATA.
                        cmd.CommandText = "SP_REVISED_ACM_REPORTS";

                        cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = startDate;
                        cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                        cmd.Parameters.Add("FINAL_DATA", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    }

                    cmd.ExecuteNonQuery();

                    OracleDataAdapter adapter = new OracleDataAdapter(cmd);
                    adapter.SelectCommand = cmd;
                    // Closing before Fill is harmless, because the adapter reopens the connection
                    // for the fill and closes it afterwards.
                    con.Close();
                    adapter.Fill(dt);
                }

            }

            catch (Exception)
            {
                throw;
            }
            return dt;
        }

        /// <summary>
        /// Same dispatch by RptType as FetchACMReportsByReportingDate, except that type 1 calls
        /// SP_ACM_REPORTS; errors are wrapped with a message before reaching the caller.
        /// </summary>
        public static DataTable FetchACMReportsByDateRange(int RptType, DateTime StartDate, DateTime EndDate)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {

                    con.Open();
                    using (OracleCommand cmd = new OracleCommand() { Connection = con, CommandType = CommandType.StoredProcedure })
                    {

                        // Only the value 1 selects the typed procedure; every other integer falls
                        // to the revised report, which ignores the type.
                        if (RptType == 1)
                        {
                            // Use the stored procedure for RptType == 1
                            cmd.CommandText = "SP_ACM_REPORTS";
                            cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                            cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                            cmd.Parameters.Add("RPT_TYPE", OracleDbType.Int32).Value = RptType;
                            cmd.Parameters.Add("REP_AS_PER_TYPE", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                        }


                        else

                        {
                            cmd.CommandText = "SP_REVISED_ACM_REPORTS";
                            cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                            cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                            cmd.Parameters.Add("FINAL_DATA", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                        }
                        // The adapter and command are disposed by their using blocks before the
                        // connection, after Fill has copied the rows into dt.
                        using (OracleDataAdapter adapter = new OracleDataAdapter(cmd))
                        {


                            adapter.Fill(dt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // The original error stays available as InnerException, so callers can still
                // inspect the Oracle error code.
                throw new Exception("Error fetching ACM reports by date range", ex);
            }
            finally
            {
                // DataSet is non-null only when dt belongs to a DataSet; in that case the owning
                // DataSet is disposed before dt is returned.
                if (dt.DataSet != null)
                {
                    dt.DataSet.Dispose();
                }
            }

            return dt;
        }

        /// <summary>
        /// RptType 1 calls SP_ACM_REPORTS and any other value SP_ACM_REPORTS_EXPORT, each with the
        /// reporting date as both ends of the range and the type.
        /// </summary>
        public static DataTable FetchACMReportsByReportingDateExport(int RptType, DateTime RptDate)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.Connection = con;

                    // The two if blocks test complementary conditions, so exactly one of them sets
                    // the procedure name and its four parameters.
                    if (RptType == 1)
                    {
                        cmd.CommandText = "SP_ACM_REPORTS";
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = RptDate;
                        cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = RptDate;
                        cmd.Parameters.Add("RPT_TYPE", OracleDbType.Int32).Value = RptType;
                        cmd.Parameters.Add("REP_AS_PER_TYPE", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    }
                    // For these types the cursor is named FINAL_DATA, but because binding is
                    // positional it is still read as the fourth parameter.
                    if (RptType != 1)
                    {
                        cmd.CommandText = "SP_ACM_REPORTS_EXPORT";
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = RptDate;
                        cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = RptDate;
                        cmd.Parameters.Add("RPT_TYPE", OracleDbType.Int32).Value = RptType;
                        cmd.Parameters.Add("FINAL_DATA", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    }
                    cmd.ExecuteNonQuery();

                    // Fill runs the command again and reads the output cursor into dt, reopening
                    // the connection closed on the next line.
                    OracleDataAdapter adapter = new OracleDataAdapter(cmd);
                    adapter.SelectCommand = cmd;
                    con.Close();
                    adapter.Fill(dt);
                }

            }

            catch (Exception)
            {
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Runs SP_ACM_INSERT_EXCEP_DATA for one reporting date and returns the rows of its
        /// ACM_EXCEPTION output cursor.
        /// </summary>
        public static DataTable FetchACMExReportsByReportingDate(int RptType, DateTime RptDate)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.Connection = con;

                    {
                        cmd.CommandText = "SP_ACM_INSERT_EXCEP_DATA";
                        cmd.Connection = con;
                        cmd.CommandType = CommandType.StoredProcedure;
                        // The procedure receives only the date, bound as RPT, plus the output
                        // cursor.
                        cmd.Parameters.Add("RPT", OracleDbType.Date).Value = RptDate;
                        cmd.Parameters.Add("ACM_EXCEPTION", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    }
                    // This call runs the procedure once and leaves the opened cursor in the
                    // ACM_EXCEPTION parameter's Value.
                    cmd.ExecuteNonQuery();

                    OracleDataAdapter adapter = new OracleDataAdapter(cmd);
                    adapter.SelectCommand = cmd;
                    // The Fill overload taking an OracleRefCursor reads that already-opened cursor
                    // instead of executing the command again, so the procedure runs only once
                    // here.
                    adapter.Fill(dt, (OracleRefCursor)cmd.Parameters["ACM_EXCEPTION"].Value);
                    // The close comes after Fill because reading the cursor needs the connection
                    // that produced it to still be open.
                    con.Close();
                }

            }

            catch (Exception)
            {
                throw;
            }
            return dt;
        }

        /// <summary>
        /// Calls SP_ACM_INSERT_EXCEP_DATA with a date range and type and returns its ACM_EXCEPTION
        /// cursor rows; failures are wrapped with a message.
        /// </summary>
        public static DataTable FetchACMExReportsByDateRange(int RptType, DateTime StartDate, DateTime EndDate)
        {
            DataTable dt = new DataTable();
            try
            {
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    // The command is built with its connection, name and type in one initializer
                    // and is disposed with its using block.
                    using (OracleCommand cmd = new OracleCommand { Connection = con, CommandText = "SP_ACM_INSERT_EXCEP_DATA", CommandType = CommandType.StoredProcedure })
                    {

                        cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                        cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                        cmd.Parameters.Add("RPT_TYPE", OracleDbType.Int32).Value = RptType;
                        cmd.Parameters.Add("ACM_EXCEPTION", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                        using (OracleDataAdapter adapter = new OracleDataAdapter(cmd))
                        {
                            // Here Fill executes the procedure itself and reads the output cursor
                            // in the same call; ExecuteNonQuery is not called first.
                            adapter.Fill(dt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // The wrapper keeps the original exception as InnerException, so the underlying
                // Oracle error details remain available.
                throw new Exception("Error fetching ACM exception reports by date range", ex);
            }
            finally
            {
                // Mirrors the date-range report method: an owning DataSet, if dt has one, is
                // disposed before dt is returned.
                if (dt.DataSet != null)
                {
                    dt.DataSet.Dispose();
                }
            }
            return dt;
        }

    }
}
