/*
 * Static helpers for uploaded spreadsheets and Oracle data: they check an upload's leading bytes,
 * convert between object lists and DataTables by reflection, bulk-load DataTables into Oracle
 * tables, run fixed UPDATE statements, and read stored-procedure ref cursors into DataTables.
 * Every database method builds its own OracleConnection from Config.Get("DBConnection") and
 * disposes it before returning, so calls share no state and need no set order. ListToDataTable
 * names its columns after the type's properties, and ImportUsingOracleBulkCopy maps columns by
 * those same names. DataTableToList works the other way, matching result columns to property
 * names.
 */
using Microsoft.AspNetCore.Http;
using Oracle.ManagedDataAccess.Client;

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
namespace CommonClass
{
    public partial class ClsCommonMethods
    {
        /// <summary>
        /// Accepts a file only when its first four bytes match one of three well-known container
        /// signatures: the ZIP local-file header and ZIP spanning marker used by .xlsx, and the
        /// OLE2 compound-document header used by .xls. Only the signature is checked, not the
        /// content. A file shorter than four bytes makes Substring throw instead of returning
        /// false.
        /// </summary>
        public static bool IsSecureExcelByMagicNumber(IFormFile uploadFile)
        {
            using (Stream stream = uploadFile.OpenReadStream())
            {
                // Disposing the reader also disposes the stream, and the using blocks release both
                // before the method returns either result.
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // BitConverter writes bytes as uppercase hex pairs joined by dashes. For
                    // example, a file starting 50 4B 03 04 14 00 gives "50-4B-03-04-14-00-…", and
                    // the first 11 characters keep exactly four bytes, "50-4B-03-04". Fewer than
                    // four bytes gives a string shorter than 11, so Substring throws
                    // ArgumentOutOfRangeException.
                    string fileSignature = BitConverter.ToString(reader.ReadBytes(16)).Substring(0, 11).ToUpper();

                    // A match on any one of the three signatures is enough. Anything else is
                    // rejected at once.
                    if (fileSignature != "50-4B-03-04" && fileSignature != "D0-CF-11-E0" && fileSignature != "50-4B-07-08")
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Builds a DataTable with one column per public instance property of T, in GetProperties
        /// order, and one row per item. An empty list still gives a table with all its columns and
        /// no rows. The table is named after T's simple type name.
        /// </summary>
        public static DataTable ListToDataTable<T>(List<T> items)
        {
            DataTable dataTable = new DataTable(typeof(T).Name);

            PropertyInfo[] props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var prop in props)
            {
                // DataTable columns cannot have a Nullable<> type, so an int? property becomes an
                // int column. A null value in it is then stored as a null cell, not as a boxed
                // nullable.
                Type propType = prop.PropertyType.IsGenericType && prop.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>)
                                 ? Nullable.GetUnderlyingType(prop.PropertyType)
                                 : prop.PropertyType;
                dataTable.Columns.Add(prop.Name, propType);
            }

            foreach (var item in items)
            {
                // The values array uses the same index order as props and as the columns added
                // above, so value i always lands in column i.
                var values = new object[props.Length];
                for (int i = 0; i < props.Length; i++)
                {
                    // Reads each property through reflection on every row. A getter that throws
                    // stops the whole conversion.
                    values[i] = props[i].GetValue(item, null);
                }
                dataTable.Rows.Add(values);
            }

            return dataTable;
        }
        /// <summary>
        /// Turns each DataRow into a new instance of className, copying every column whose name
        /// matches a property on that type. The list keeps the row order of the table. An empty
        /// table gives an empty list.
        /// </summary>
        public static List<object> DataTableToList(Type className, DataTable dataTable)
        {
            List<object> entityList = new List<object>();

            foreach (DataRow row in dataTable.Rows)
            {
                // className must have a public parameterless constructor, or
                // Activator.CreateInstance throws.
                object entity = Activator.CreateInstance(className);
                Type entityType = entity.GetType();

                foreach (DataColumn column in row.Table.Columns)
                {
                    // GetProperty matches names case-sensitively, so a column named "SR_NO" fills
                    // only a property spelled exactly "SR_NO". Columns without such a property are
                    // skipped silently.
                    PropertyInfo prop = entityType.GetProperty(column.ColumnName);
                    // A DBNull cell leaves the property at whatever value the constructor gave it.
                    // For a nullable property with no constructor value, that is null.
                    if (prop != null && row[column.ColumnName] != DBNull.Value)
                    {
                        // The value is converted to the property's underlying type. For example,
                        // an Oracle NUMBER that arrives as decimal 12 is turned into int 12 for an
                        // int? property. A value that Convert.ChangeType cannot convert throws and
                        // ends the whole call.
                        Type propType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                        object converted = Convert.ChangeType(row[column.ColumnName], propType);
                        prop.SetValue(entity, converted, null);
                    }
                }

                entityList.Add(entity);
            }

            return entityList;
        }
        /// <summary>
        /// Clears earlier temporary rows through DeleteTempData, then bulk-inserts every row of dt
        /// into destTableName. If DeleteTempData returns false, nothing is inserted and the method
        /// still returns true. Failures are logged to the console and rethrown, so the method never
        /// returns false.
        /// </summary>
        public static bool ImportUsingOracleBulkCopy(string destTableName, DataTable dt, DateTime StartDate, DateTime EndDate, string USER_ID)
        {
            try
            {
                // The delete runs on its own, before this method opens a connection. If the later
                // insert fails, the delete is not undone by this code.
                bool flag = DeleteTempData(StartDate, EndDate, USER_ID, destTableName);
                if (flag)
                {
                    // For these two tables the helper columns are removed from the caller's own
                    // DataTable, so the caller sees them gone afterwards. Each removal is guarded,
                    // so either column may already be missing.
                    if (destTableName == "TBL_RELATED_PARTY_DETAILS_TEMP" || destTableName == "TBL_FINAL_CONSIDERED_SHEET")
                    {
                        if (dt.Columns.Contains("ISEDITABLE"))
                        {
                            dt.Columns.Remove("ISEDITABLE");
                        }
                        if (dt.Columns.Contains("UNICODE"))
                        {
                            dt.Columns.Remove("UNICODE");
                        }
                    }
                    using (Oracle.ManagedDataAccess.Client.OracleConnection con = new Oracle.ManagedDataAccess.Client.OracleConnection(Config.Get("DBConnection")))
                    {
                        con.Open();
                        using (OracleBulkCopy oBulkCopy = new OracleBulkCopy(con, OracleBulkCopyOptions.Default))
                        {
                            oBulkCopy.DestinationTableName = destTableName;
                            // BulkCopyTimeout is measured in seconds, so 60000 allows about 16.7
                            // hours.
                            oBulkCopy.BulkCopyTimeout = 60000;

                            // Mapping every column to a destination column of the same name lets
                            // dt's column order differ from the table's. Each remaining column
                            // name must exist in the destination table.
                            foreach (DataColumn col in dt.Columns)
                            {
                                oBulkCopy.ColumnMappings.Add(col.ColumnName, col.ColumnName);
                            }

                            // Writes the target table and each column's .NET type to the console
                            // before the insert, to help match them against the table definition.
                            Console.WriteLine("Inserting into: " + destTableName);
                            foreach (DataColumn col in dt.Columns)
                            {
                                Console.WriteLine($"Column: {col.ColumnName}, Type: {col.DataType}");
                            }
                            // Sends all rows of dt in one bulk operation under
                            // OracleBulkCopyOptions.Default.
                            oBulkCopy.WriteToServer(dt);
                            // Closing here is repeated by the using blocks, which also close the
                            // connection when an exception leaves early.
                            con.Close();
                        }
                    }
                }
            }
            catch (Exception ex1)
            {
                // On any failure, the table name, the exception message and the first row's values
                // are written to the console. A bare throw then passes the exception on with its
                // stack trace kept.
                Console.WriteLine("Bulk insert failed.");
                Console.WriteLine("Table: " + destTableName);
                Console.WriteLine("Exception: " + ex1.Message);

                // The sample row is printed only when dt has rows, because dt.Rows[0] would throw
                // on an empty table.
                if (dt.Rows.Count > 0)
                {
                    Console.WriteLine("Sample row (first record):");
                    DataRow row = dt.Rows[0];
                    foreach (DataColumn col in dt.Columns)
                    {
                        Console.WriteLine($"{col.ColumnName}: {row[col]}");
                    }
                }
                throw;
            }
            return true;
        }

        /// <summary>
        /// Works like ImportUsingOracleBulkCopy but with no column mappings, no console output, and
        /// a catch that only rethrows. If DeleteTempData returns false, nothing is inserted and the
        /// method returns true.
        /// </summary>
        public static bool ImportUsingOracleBulkCopyFDataPre(string destTableName, DataTable dt, DateTime startDate, DateTime EndDate, string USER_ID)
        {
            try
            {
                bool flag = DeleteTempData(startDate, EndDate, USER_ID, destTableName);
                if (flag)
                {
                    if (destTableName == "TBL_RELATED_PARTY_DETAILS_TEMP" || destTableName == "TBL_FINAL_CONSIDERED_SHEET")
                    {
                        // These removals are not guarded. DataColumnCollection.Remove throws
                        // ArgumentException for a missing column, so for these two tables dt must
                        // contain both UNICODE and ISEDITABLE.
                        dt.Columns.Remove("UNICODE");
                        dt.Columns.Remove("ISEDITABLE");
                    }
                    using (Oracle.ManagedDataAccess.Client.OracleConnection con = new Oracle.ManagedDataAccess.Client.OracleConnection(Config.Get("DBConnection")))
                    {
                        con.Open();
                        // With no ColumnMappings, OracleBulkCopy matches columns by position. dt's
                        // column order must therefore follow the destination table's column order.
                        using (OracleBulkCopy oBulkCopy = new OracleBulkCopy(con, OracleBulkCopyOptions.Default))
                        {
                            oBulkCopy.DestinationTableName = destTableName;
                            oBulkCopy.BulkCopyTimeout = 60000;
                            oBulkCopy.WriteToServer(dt);
                            con.Close();
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return true;
        }

        /// <summary>
        /// Bulk-inserts dt into destTableName with no earlier delete and no column changes. Because
        /// there are no mappings, columns match by position. Errors are rethrown, so the method
        /// either returns true or throws.
        /// </summary>
        public static bool ImportUsingOracleBulkCopyXBRL(string destTableName, DataTable dt)
        {
            try
            {
                using (Oracle.ManagedDataAccess.Client.OracleConnection con = new Oracle.ManagedDataAccess.Client.OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();
                    using (OracleBulkCopy oBulkCopy = new OracleBulkCopy(con, OracleBulkCopyOptions.Default))
                    {
                        oBulkCopy.DestinationTableName = destTableName;
                        oBulkCopy.BulkCopyTimeout = 60000;
                        oBulkCopy.WriteToServer(dt);
                        con.Close();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return true;
        }
        /// <summary>
        /// Runs the stored procedure named by SpName with a user id and a date range, and returns
        /// the rows of its RELATED_PARTY ref cursor. Exceptions reach the caller unchanged.
        /// </summary>
        public static DataTable FetchRelatedPartyDetails(string SpName, string USER_ID, DateTime StartDate, DateTime EndDate)
        {
            DataTable dt = new DataTable();
            try
            {
                using (Oracle.ManagedDataAccess.Client.OracleConnection conn = new Oracle.ManagedDataAccess.Client.OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = SpName;
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // ODP.NET binds parameters by position unless BindByName is set, so these four
                    // must be added in the order the procedure declares them. Their names here are
                    // not used for matching.
                    cmd.Parameters.Add("UserId", OracleDbType.Varchar2).Value = USER_ID;
                    cmd.Parameters.Add("START_DATE", OracleDbType.Date).Value = StartDate;
                    cmd.Parameters.Add("END_DATE", OracleDbType.Date).Value = EndDate;
                    // A RefCursor output parameter carries the result set, and OracleDataAdapter
                    // reads it when filling.
                    cmd.Parameters.Add("RELATED_PARTY", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    OracleDataAdapter da = new OracleDataAdapter(cmd);
                    da.SelectCommand = cmd;
                    // Fill runs the command on the already-open connection and loads the cursor's
                    // rows and columns into dt.
                    da.Fill(dt);
                    conn.Close();
                }

            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Sets RECORD_STATUS on each TBL_RELATED_PARTY_DETAILS row whose SR_NO is in keys. Only
        /// status 2 also writes reasonNotes into REASON_FOR_REJECTION. Any exception, including a
        /// connection failure, is turned into false. An empty keys array opens the connection,
        /// updates nothing and returns true.
        /// </summary>
        public static bool UpdateRecordStatus(int[] keys, int recordStatus, string reasonNotes)
        {
            try
            {
                using (Oracle.ManagedDataAccess.Client.OracleConnection conn = new Oracle.ManagedDataAccess.Client.OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();

                    // Each key gets its own command and UPDATE with no enclosing transaction. If
                    // key 3 of {5, 9, 12} fails, the updates for 5 and 9 stay applied and the
                    // method returns false.
                    foreach (var key in keys)
                    {
                        OracleCommand cmd = conn.CreateCommand();
                        cmd.CommandType = CommandType.Text;
                        if (recordStatus == 2)
                        {
                            // The parameters are added in the same order as the :val, :reason and
                            // :key placeholders, which matters because binding is positional by
                            // default.
                            cmd.CommandText = "UPDATE TBL_RELATED_PARTY_DETAILS SET RECORD_STATUS = :val, REASON_FOR_REJECTION = :reason WHERE SR_NO = :key";
                            cmd.Parameters.Add("val", recordStatus);
                            cmd.Parameters.Add("reason", reasonNotes);
                            cmd.Parameters.Add("key", key);
                        }
                        else
                        {
                            cmd.CommandText = "UPDATE TBL_RELATED_PARTY_DETAILS SET RECORD_STATUS = :val WHERE SR_NO = :key";
                            cmd.Parameters.Add("val", recordStatus);
                            cmd.Parameters.Add("key", key);
                        }
                        // The affected-row count is ignored, so a key with no matching SR_NO still
                        // counts as success.
                        cmd.ExecuteNonQuery();
                    }
                    conn.Close();
                }

            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes the lock open and close dates on TBL_SUBSIDARY_MASTER rows whose REPORTING_DATE
        /// equals RptLockDate. It returns false on any exception and true otherwise, even when no
        /// row matched.
        /// </summary>
        public static bool UpdateLockData(DateTime OpenDate, DateTime CloseDate, DateTime RptLockDate)
        {
            try
            {
                using (Oracle.ManagedDataAccess.Client.OracleConnection conn = new Oracle.ManagedDataAccess.Client.OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();

                    OracleCommand cmd = conn.CreateCommand();
                    cmd.CommandType = CommandType.Text;
                    // The three parameters are added in placeholder order, which positional
                    // binding needs.
                    cmd.CommandText = "UPDATE TBL_SUBSIDARY_MASTER SET LOCKOPNDATE = :OpenDate, LOCKCLSDATE = :ClsDate WHERE REPORTING_DATE =:RptDate";
                    cmd.Parameters.Add("OpenDate", OpenDate);
                    cmd.Parameters.Add("ClsDate", CloseDate);
                    cmd.Parameters.Add("RptDate", RptLockDate);
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }

            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Runs one UPDATE against the TBL_SUBSIDARY_MASTER rows that hold the table's latest
        /// REPORTING_DATE, binding EntCode and RptDate to the two placeholders in order. It returns
        /// false on any exception and true otherwise, whatever number of rows was updated.
        /// </summary>
        public static bool CheckLockData(string EntCode, DateTime RptDate)
        {
            try
            {
                using (Oracle.ManagedDataAccess.Client.OracleConnection conn = new Oracle.ManagedDataAccess.Client.OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();

                    OracleCommand cmd = conn.CreateCommand();
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "UPDATE TBL_SUBSIDARY_MASTER SET LOCKOPNDATE = :OpenDate, LOCKCLSDATE = :ClsDate WHERE REPORTING_DATE =  (SELECT MAX(REPORTING_DATE) FROM TBL_SUBSIDARY_MASTER)";
                    cmd.Parameters.Add("OpenDate", EntCode);
                    cmd.Parameters.Add("ClsDate", RptDate);
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }

            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Calls SP_GETLATESTDATESUBSIDARYMASTER and returns the text of its out_latest_date
        /// output. There is no try block, so connection and procedure errors reach the caller.
        /// </summary>
        public static string GetLatestDateFromSubsidaryMaster()
        {

            using (Oracle.ManagedDataAccess.Client.OracleConnection conn = new Oracle.ManagedDataAccess.Client.OracleConnection(Config.Get("DBConnection")))
            {
                conn.Open();

                OracleCommand cmd = new OracleCommand
                {
                    CommandText = "SP_GETLATESTDATESUBSIDARYMASTER",//Sp Name
                    Connection = conn,
                    CommandType = CommandType.StoredProcedure
                };

                // All three outputs are declared as VARCHAR2 with Size 20, in the procedure's
                // order. With positional binding, the procedure's parameter count and order must
                // match these declarations, and a longer value would not fit the buffer.
                OracleParameter outParam1 = new OracleParameter
                {
                    ParameterName = "out_latest_date",
                    OracleDbType = OracleDbType.Varchar2,
                    Size = 20,
                    Direction = ParameterDirection.Output
                };

                // Add parameters to the OracleCommand
                cmd.Parameters.Add(outParam1);

                OracleParameter outParam2 = new OracleParameter
                {
                    ParameterName = "VALID_DAYS",
                    OracleDbType = OracleDbType.Varchar2,
                    Size = 20,
                    Direction = ParameterDirection.Output
                };
                cmd.Parameters.Add(outParam2);

                OracleParameter outParam3 = new OracleParameter
                {
                    ParameterName = "Rep_period",
                    OracleDbType = OracleDbType.Varchar2,
                    Size = 20,
                    Direction = ParameterDirection.Output
                };
                cmd.Parameters.Add(outParam3);

                // Execute the stored procedure
                cmd.ExecuteNonQuery();

                // Retrieve the value of the output parameter
                string outputParamValue1 = outParam1.Value.ToString();
                string outputParamValue2 = outParam2.Value.ToString();
                string outputParamValue3 = outParam3.Value.ToString();
                // Only the first output's text is returned to the caller.
                return outputParamValue1;
            }
        }
        /// <summary>
        /// Overload that takes one reporting date and passes role as HO_ENTITY. It returns the rows
        /// of the P_RESULT cursor from the procedure named by spName.
        /// </summary>
        public static DataTable FetchRelatedListUsingEntityCode(string spName, string entityCode, DateTime ReportingDate, string userid, int role)
        {
            DataTable dt = new DataTable();

            try
            {
                using (Oracle.ManagedDataAccess.Client.OracleConnection conn = new Oracle.ManagedDataAccess.Client.OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = spName;
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("P_RPT_DATE", OracleDbType.Date).Value = ReportingDate;
                    cmd.Parameters.Add("P_USER_ID", OracleDbType.Varchar2).Value = userid;
                    cmd.Parameters.Add("P_ENTITY_CODE", OracleDbType.Varchar2).Value = entityCode;
                    cmd.Parameters.Add("HO_ENTITY", OracleDbType.Varchar2).Value = role;
                    cmd.Parameters.Add("P_RESULT", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    // The procedure first runs here on the open connection. The adapter below then
                    // runs the command again for its own Fill.
                    cmd.ExecuteNonQuery();

                    OracleDataAdapter da = new OracleDataAdapter(cmd);
                    da.SelectCommand = cmd;
                    // The connection is closed before Fill. DbDataAdapter.Fill opens a closed
                    // connection itself and closes it again afterwards, so dt holds the cursor
                    // from that second run.
                    conn.Close();
                    da.Fill(dt);
                }

            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Overload for a date range, chosen by its extra DateTime argument. It binds role as an
        /// Int32 HO_ENTITY and, like the other overload, runs the procedure and then fills dt
        /// through the adapter.
        /// </summary>
        public static DataTable FetchRelatedListUsingEntityCode(string spName, string entityCode, DateTime startDate, DateTime endDate, string userId, int role)
        {
            DataTable dt = new DataTable();

            try
            {
                using (Oracle.ManagedDataAccess.Client.OracleConnection conn = new Oracle.ManagedDataAccess.Client.OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = spName;
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("P_START_DATE", OracleDbType.Date).Value = startDate;
                    cmd.Parameters.Add("P_END_DATE", OracleDbType.Date).Value = endDate;
                    cmd.Parameters.Add("P_USER_ID", OracleDbType.Varchar2).Value = userId;
                    cmd.Parameters.Add("P_ENTITY_CODE", OracleDbType.Varchar2).Value = entityCode;
                    cmd.Parameters.Add("HO_ENTITY", OracleDbType.Int32).Value = role;
                    cmd.Parameters.Add("P_RESULT", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    cmd.ExecuteNonQuery();

                    OracleDataAdapter da = new OracleDataAdapter(cmd);
                    da.SelectCommand = cmd;
                    conn.Close();
                    da.Fill(dt);
                }

            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Same call pattern as the range overload of FetchRelatedListUsingEntityCode, but with
        /// P_S_DATE and P_E_DATE parameter names and a fixed HO_ENTITY instead of a role argument.
        /// </summary>
        public static DataTable FetchRelatedListUsingEntity(string spName, string entityCode, DateTime Sdate, DateTime Edate, string userid)
        {
            DataTable dt = new DataTable();

            try
            {
                using (Oracle.ManagedDataAccess.Client.OracleConnection conn = new Oracle.ManagedDataAccess.Client.OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = spName;
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("P_S_DATE", OracleDbType.Date).Value = Sdate;
                    cmd.Parameters.Add("P_E_DATE", OracleDbType.Date).Value = Edate;
                    cmd.Parameters.Add("P_USER_ID", OracleDbType.Varchar2).Value = userid;
                    cmd.Parameters.Add("P_ENTITY_CODE", OracleDbType.Varchar2).Value = entityCode;
                    cmd.Parameters.Add("HO_ENTITY", OracleDbType.Int32).Value = 3; // the procedure's role flag: a user's own rows
                    cmd.Parameters.Add("P_RESULT", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    cmd.ExecuteNonQuery();

                    OracleDataAdapter da = new OracleDataAdapter(cmd);
                    da.SelectCommand = cmd;
                    conn.Close();
                    da.Fill(dt);
                }

            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Has the same parameter list and flow as FetchRelatedListUsingEntity. It differs only in
        /// which procedure the caller names through spName.
        /// </summary>
        public static DataTable FetchRelatedDetailListUsingEntity(string spName, string entityCode, DateTime Sdate, DateTime Edate, string Userid)
        {
            DataTable dt = new DataTable();

            try
            {
                using (Oracle.ManagedDataAccess.Client.OracleConnection conn = new Oracle.ManagedDataAccess.Client.OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = spName;
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("P_S_DATE", OracleDbType.Date).Value = Sdate;
                    cmd.Parameters.Add("P_E_DATE", OracleDbType.Date).Value = Edate;
                    cmd.Parameters.Add("P_USER_ID", OracleDbType.Varchar2).Value = Userid;
                    cmd.Parameters.Add("P_ENTITY_CODE", OracleDbType.Varchar2).Value = entityCode;
                    cmd.Parameters.Add("HO_ENTITY", OracleDbType.Int32).Value = 3; // the procedure's role flag: a user's own rows
                    cmd.Parameters.Add("P_RESULT", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    cmd.ExecuteNonQuery();

                    OracleDataAdapter da = new OracleDataAdapter(cmd);
                    da.SelectCommand = cmd;
                    conn.Close();
                    da.Fill(dt);
                }

            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }

        /// <summary>
        /// Calls the procedure named by spName with the entity code and user id, binding Sub_Code,
        /// USERID and OUT_DATA in that order, and returns the OUT_DATA cursor rows.
        /// </summary>
        public static DataTable FetchDataPreparationList(string spName, string entityCode, DateTime Sdate, DateTime Edate, string userid)
        {
            DataTable dt = new DataTable();

            try
            {
                using (Oracle.ManagedDataAccess.Client.OracleConnection conn = new Oracle.ManagedDataAccess.Client.OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = spName;
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Only these three parameters are bound, so the procedure named by spName must
                    // declare exactly this positional list.
                    cmd.Parameters.Add("Sub_Code", OracleDbType.Varchar2).Value = entityCode;
                    cmd.Parameters.Add("USERID", OracleDbType.Varchar2).Value = userid;
                    cmd.Parameters.Add("OUT_DATA", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    cmd.ExecuteNonQuery();

                    OracleDataAdapter da = new OracleDataAdapter(cmd);
                    da.SelectCommand = cmd;
                    conn.Close();
                    da.Fill(dt);
                }

            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }

        /// <summary>
        /// Passes Sdate as the single reporting date P_RPT_DATE, together with the user and the
        /// entity code, and returns the P_RESULT cursor rows.
        /// </summary>
        public static DataTable FetchRelatedListDownload(string spName, string entityCode, DateTime Sdate, DateTime Edate, string userid)
        {
            DataTable dt = new DataTable();

            try
            {
                using (Oracle.ManagedDataAccess.Client.OracleConnection conn = new Oracle.ManagedDataAccess.Client.OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = spName;
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("P_RPT_DATE", OracleDbType.Date).Value = Sdate;
                    cmd.Parameters.Add("P_USER_ID", OracleDbType.Varchar2).Value = userid;
                    cmd.Parameters.Add("P_ENTITY_CODE", OracleDbType.Varchar2).Value = entityCode;
                    cmd.Parameters.Add("P_RESULT", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    cmd.ExecuteNonQuery();

                    OracleDataAdapter da = new OracleDataAdapter(cmd);
                    da.SelectCommand = cmd;
                    conn.Close();
                    da.Fill(dt);
                }

            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Same binding and flow as FetchRelatedListDownload. Only the procedure supplied through
        /// spName differs.
        /// </summary>
        public static DataTable FetchRelatedListBaseDownload(string spName, string entityCode, DateTime Sdate, DateTime Edate, string userid)
        {
            DataTable dt = new DataTable();

            try
            {
                using (Oracle.ManagedDataAccess.Client.OracleConnection conn = new Oracle.ManagedDataAccess.Client.OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = spName;
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("P_RPT_DATE", OracleDbType.Date).Value = Sdate;
                    cmd.Parameters.Add("P_USER_ID", OracleDbType.Varchar2).Value = userid;
                    cmd.Parameters.Add("P_ENTITY_CODE", OracleDbType.Varchar2).Value = entityCode;
                    cmd.Parameters.Add("P_RESULT", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    cmd.ExecuteNonQuery();

                    OracleDataAdapter da = new OracleDataAdapter(cmd);
                    da.SelectCommand = cmd;
                    conn.Close();
                    da.Fill(dt);
                }

            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Unlike the other fetch methods, this one always calls the fixed procedure
        /// SP_GET_ACM_DETAILS. It binds the reporting date, user and entity code in that order,
        /// then fills dt from P_RESULT after the connection is closed, as in the methods above.
        /// </summary>
        public static DataTable FetchACMListUsingEntityCode(string entityCode, DateTime ReportingDate, string userid)
        {
            DataTable dt = new DataTable();
            try
            {
                using (Oracle.ManagedDataAccess.Client.OracleConnection conn = new Oracle.ManagedDataAccess.Client.OracleConnection(Config.Get("DBConnection")))
                {
                    conn.Open();
                    OracleCommand cmd = new OracleCommand();
                    cmd.CommandText = "SP_GET_ACM_DETAILS";
                    cmd.Connection = conn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("P_RPT_DATE", OracleDbType.Date).Value = ReportingDate;
                    cmd.Parameters.Add("P_USER_ID", OracleDbType.Varchar2).Value = userid;
                    cmd.Parameters.Add("P_ENTITY_CODE", OracleDbType.Varchar2).Value = entityCode;
                    cmd.Parameters.Add("P_RESULT", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    cmd.ExecuteNonQuery();

                    OracleDataAdapter da = new OracleDataAdapter(cmd);
                    da.SelectCommand = cmd;
                    conn.Close();
                    da.Fill(dt);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dt;
        }
    }
}
