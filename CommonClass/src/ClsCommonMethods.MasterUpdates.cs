/*
 * Writes edits to master and record tables in an Oracle database and reads back subsidiary rows.
 * Every method opens its own connection from the "DBConnection" setting, binds values taken by
 * fixed position from a string array, and runs either a stored procedure or a parameterized
 * UPDATE. The caller's integer flag picks the target table or procedure. The methods share no
 * state. Errors are not turned into return values: each method rethrows, so a returned true or a
 * filled table means the database call finished.
 */
using CommonClass;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace CommonClass
{
    public partial class ClsCommonMethods
    {
        /// <summary>
        /// Only when MasterFlag is 1 does it call SP_UPDATE_SUBSIDIARY_DATA and fill the returned
        /// table from the procedure's output cursor. For any other flag no command runs and the
        /// empty table is returned. MasterModel must hold at least 22 entries (indexes 0 to 21), or
        /// indexing throws before the call.
        /// </summary>
        public static DataTable AddUpdateSUBMasterData(string[] MasterModel, int MasterFlag, DateTime Rpt_Time, string SubType)
        {
            // Created before the try so the same instance is returned, either filled by the
            // adapter or left with no rows and columns.
            DataTable dt = new DataTable();
            try
            {
                // The using block closes the connection on every path, including the rethrown
                // exceptions below.
                using (OracleConnection OraclConn = new OracleConnection(Config.Get("DBConnection")))
                {
                    OraclConn.Open();
                    OracleCommand oracleSpCommand = new OracleCommand();
                    oracleSpCommand.Connection = OraclConn;
                    oracleSpCommand.CommandType = CommandType.StoredProcedure;
                    // Wrapping the existing command in using disposes it when this block ends,
                    // after the adapter has read the cursor.
                    using (oracleSpCommand)
                    {
                        // Other flag values fall through with no command text set and nothing
                        // executed.
                        if (MasterFlag == 1)
                        {
                            oracleSpCommand.CommandText = "SP_UPDATE_SUBSIDIARY_DATA";
                            // OracleCommand binds by position unless BindByName is set, so the
                            // order of these Add calls must match the procedure's parameter order,
                            // not the array indexes. A null or empty entry is sent as DBNull
                            // rather than an empty string.
                            oracleSpCommand.Parameters.Add("ENT_CODE", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[1]) ? MasterModel[1] : (object)DBNull.Value; //Entity id
                            oracleSpCommand.Parameters.Add("PAN", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[2]) ? MasterModel[2] : (object)DBNull.Value;//PAN
                            oracleSpCommand.Parameters.Add("NAME", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[3]) ? MasterModel[3] : (object)DBNull.Value;//Entity name
                            oracleSpCommand.Parameters.Add("RP", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[5]) ? MasterModel[5] : (object)DBNull.Value; //Reporting period
                            oracleSpCommand.Parameters.Add("ENT_TYPE", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[7]) ? MasterModel[7] : (object)DBNull.Value; //Entity Type
                            oracleSpCommand.Parameters.Add("COU", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[6]) ? MasterModel[6] : (object)DBNull.Value; //Country
                            oracleSpCommand.Parameters.Add("REP", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[8]) ? MasterModel[8] : (object)DBNull.Value; //Reporting Head
                            oracleSpCommand.Parameters.Add("ACC", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[9]) ? MasterModel[9] : (object)DBNull.Value; //Approved
                            oracleSpCommand.Parameters.Add("LIS", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[10]) ? MasterModel[10] : (object)DBNull.Value; //Listing Status
                            oracleSpCommand.Parameters.Add("SEG", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[11]) ? MasterModel[11] : (object)DBNull.Value; //Segment
                            oracleSpCommand.Parameters.Add("PAR", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[12]) ? MasterModel[12] : (object)DBNull.Value;
                            oracleSpCommand.Parameters.Add("SUB_TYPE", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[13]) ? MasterModel[13] : (object)DBNull.Value;
                            // Flattens a JSON-style array string by removing brackets and double
                            // quotes, so ["A","B"] becomes A,B. A null entry becomes empty and is
                            // then sent as DBNull.
                            var selSub = MasterModel[14]?.Replace("[", "").Replace("]", "").Replace("\"", "") ?? string.Empty;
                            oracleSpCommand.Parameters.Add("SEL_SUB", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(selSub) ? selSub : (object)DBNull.Value;
                            oracleSpCommand.Parameters.Add("Id", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[0]) ? MasterModel[0] : (object)DBNull.Value; //id

                            // The head-office id comes from configuration, not from the caller,
                            // and is sent as DBNull when that setting is missing or empty.
                            oracleSpCommand.Parameters.Add("HO_ENTITY", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(Config.Get("HOId")) ? Config.Get("HOId") : (object)DBNull.Value;

                            // These two decimal parameters receive the raw strings from indexes 16
                            // and 15. Conversion to a number is left to the provider when the
                            // command runs.
                            oracleSpCommand.Parameters.Add("TUNOV", OracleDbType.Decimal).Value = !string.IsNullOrEmpty(MasterModel[16]) ? MasterModel[16] : (object)DBNull.Value;
                            oracleSpCommand.Parameters.Add("TURNOVR_UNAUD", OracleDbType.Decimal).Value = !string.IsNullOrEmpty(MasterModel[15]) ? MasterModel[15] : (object)DBNull.Value;
                            oracleSpCommand.Parameters.Add("COU_ENT_CODE", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[17]) ? MasterModel[17] : (object)DBNull.Value;
                            oracleSpCommand.Parameters.Add("COU_PAN", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[18]) ? MasterModel[18] : (object)DBNull.Value;
                            oracleSpCommand.Parameters.Add("COU_NAME", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[19]) ? MasterModel[19] : (object)DBNull.Value;
                            oracleSpCommand.Parameters.Add("DES", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[20]) ? MasterModel[20] : (object)DBNull.Value;
                            // Turns a pipe-separated list into a comma-separated one, so "X|Y"
                            // becomes "X,Y". Unlike the other inputs, an empty value is sent as an
                            // empty string rather than DBNull. A null SubType throws here.
                            oracleSpCommand.Parameters.Add("Parent_Entity", OracleDbType.Varchar2).Value = SubType.ToString().Replace('|', ',');
                            oracleSpCommand.Parameters.Add("count_type", OracleDbType.Varchar2).Value = !string.IsNullOrEmpty(MasterModel[21]) ? MasterModel[21] : (object)DBNull.Value; //count
                            // The procedure returns its rows through this ref cursor, which is why
                            // the result is read with a data adapter instead of ExecuteNonQuery.
                            oracleSpCommand.Parameters.Add("cur_results", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                            using (var oracleAdapter = new OracleDataAdapter(oracleSpCommand))  // Ensure proper use of Oracle command
                            {
                                // Fill runs the command and copies every row of the cursor into
                                // dt, creating the columns from the cursor's shape.
                                oracleAdapter.Fill(dt);  // Fill DataTable with the result set
                            }
                        }
                    }
                }
            }
            catch (OracleException ex)
            {
                // The message is written to the console and the same exception is rethrown, so
                // callers still see the original failure and stack.
                Console.WriteLine("OracleException: " + ex.Message);
                throw;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                throw;
            }
            // Reached only when no exception escaped, either with the cursor rows or with an empty
            // table for flags other than 1.
            return dt;
        }
        /// <summary>
        /// Routes one edit to a table by MasterFlag. Flag 2 calls the currency-rate procedure;
        /// flags 3 to 7 run a single-row UPDATE keyed on SR_NO taken from MasterModel[0]. It
        /// returns true whenever it finishes; every failure reaches the caller as an exception,
        /// never as false.
        /// </summary>
        public static bool UpdateMasterData(string[] MasterModel, int MasterFlag, DateTime Rpt_Time)
        {
            try
            {
                using (OracleConnection orclConn = new OracleConnection(Config.Get("DBConnection")))
                {
                    orclConn.Open();
                    OracleCommand orclCmd = new OracleCommand();

                    // Only this branch sets CommandType to StoredProcedure; flags 3 to 7 keep the
                    // default text type, so their CommandText is run as SQL.
                    if (MasterFlag == 2)
                    {
                        orclCmd.CommandText = "SP_UPDATE_CURRENCY_RATE";
                        orclCmd.CommandType = CommandType.StoredProcedure;
                        // Text fields go through the sanitizing helper before binding, while
                        // numeric and date fields below are converted directly.
                        orclCmd.Parameters.Add("P_CUR", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[1]); //currency
                        orclCmd.Parameters.Add("P_ACC", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[2]);
                        orclCmd.Parameters.Add("P_PER", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[3]);
                        orclCmd.Parameters.Add("P_AVG", OracleDbType.Double).Value = Convert.ToDouble(MasterModel[4]);
                        orclCmd.Parameters.Add("P_CLO", OracleDbType.Double).Value = Convert.ToDouble(MasterModel[5]);
                        orclCmd.Parameters.Add("P_Id", OracleDbType.Int32).Value = Convert.ToInt32(MasterModel[0]); //id
                        orclCmd.Parameters.Add("P_YER", OracleDbType.Int32).Value = Convert.ToInt32(MasterModel[6]);
                        orclCmd.Parameters.Add("P_OPN", OracleDbType.Double).Value = Convert.ToDouble(MasterModel[7]);
                        orclCmd.Parameters.Add("P_NAME", OracleDbType.Varchar2).Value = Convert.ToString(MasterModel[8]);

                        // A blank or null entry binds DBNull; otherwise Convert.ToDateTime parses
                        // it with the current culture, so the expected day and month order depends
                        // on the server's culture settings.
                        orclCmd.Parameters.Add("P_FROM", OracleDbType.Date).Value = (!string.IsNullOrWhiteSpace(MasterModel[9]?.ToString())) ? Convert.ToDateTime(MasterModel[9].ToString()) : DBNull.Value;
                        orclCmd.Parameters.Add("P_TO", OracleDbType.Date).Value = (!string.IsNullOrWhiteSpace(MasterModel[10]?.ToString())) ? Convert.ToDateTime(MasterModel[10].ToString()) : DBNull.Value;
                    }
                    else if (MasterFlag == 3)
                    {
                        // Parameters are bound by position, so the Add order must follow the order
                        // of the placeholders in the SQL: REP first, then Id.
                        orclCmd.CommandText = "UPDATE TBL_DROPDOWN_MASTER_HALF_YEAR SET REPORTING_HEAD=:REP WHERE SR_NO=:Id";
                        orclCmd.Parameters.Add("REP", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[1]);
                        orclCmd.Parameters.Add("Id", OracleDbType.Int32).Value = Convert.ToInt32(MasterModel[0]); //id
                    }
                    else if (MasterFlag == 4)
                    {
                        // Update with fixed column names
                         orclCmd.CommandText = @"
                        UPDATE TBL_RELATIONSHIP_DROPDOWN 
                        SET 
                            RELATIONSHIP = :RELATIONSHIP, 
                            DESCRIPTION = :DESCRIPTION 
                         WHERE 
                     SR_NO = :SR_NO";

                        // The command was created new above, so the collection is already empty
                        // here; the call has no effect on the outcome.
                        orclCmd.Parameters.Clear(); // Clear previous parameters

                        orclCmd.Parameters.Add("RELATIONSHIP", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[1]);
                        orclCmd.Parameters.Add("DESCRIPTION", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[2]);
                        orclCmd.Parameters.Add("SR_NO", OracleDbType.Int32).Value = Convert.ToInt32(MasterModel[0]); //id

                    }
                    else if (MasterFlag == 5)
                    {
                        orclCmd.CommandText = "UPDATE TB_DROPDOWN_MASTER_ACM_RPTNG SET DESCRIPTION=:DES WHERE SR_NO=:Id";
                        orclCmd.Parameters.Add("DES", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[1]);
                        orclCmd.Parameters.Add("Id", OracleDbType.Int32).Value = Convert.ToInt32(MasterModel[0]); //id
                    }
                    else if (MasterFlag == 6)
                    {
                        orclCmd.CommandText = "UPDATE TBL_SOLLERA_APPRO_SUB_MASTER SET PARTY_ENTITY_CODE=:DES WHERE SR_NO=:Id";
                        orclCmd.Parameters.Add("DES", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[1]);
                        orclCmd.Parameters.Add("Id", OracleDbType.Int32).Value = Convert.ToInt32(MasterModel[0]); //id
                    }
                    else if (MasterFlag == 7)
                    {
                        orclCmd.CommandText = "UPDATE TBL_REPORTING_LIST SET CONSIDER=:CR ,NOT_CONSIDER=:NTCR  WHERE SR_NO=:Id";
                        orclCmd.Parameters.Add("CR", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[1]);
                        orclCmd.Parameters.Add("NTCR", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[2]);
                        orclCmd.Parameters.Add("Id", OracleDbType.Int32).Value = Convert.ToInt32(MasterModel[0]); //id
                    }
                    // The connection is attached only after a branch has built the command, so all
                    // branches share this single execute step.
                    orclCmd.Connection = orclConn;
                    orclCmd.ExecuteNonQuery();
                    orclConn.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }

            // Always true when reached; the catch above only rethrows.
            return true;
        }
        /// <summary>
        /// Calls the stored procedure whose name the caller passes in, binding one record's fields
        /// from RecordModel plus the user id. RecordModel must hold at least 37 entries (indexes 0
        /// to 36). The Add order sets the procedure's positional parameters, and the array indexes
        /// do not follow that order.
        /// </summary>
        public static bool UpdateRecordsData(string[] RecordModel, string userid, string SPName)
        {
            try
            {
                using OracleConnection conn = new OracleConnection(Config.Get("DBConnection"));
                // The using declaration disposes the connection when the try block ends, so the
                // explicit Close below is followed by disposal on every path.
                conn.Open();

                using (OracleCommand orclCmd = new OracleCommand(SPName, conn))
                {
                    orclCmd.CommandType = CommandType.StoredProcedure;
                    // Some fields are passed through the sanitizing helper and others are bound as
                    // the raw array values.
                    orclCmd.Parameters.Add("p_sr_no", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(RecordModel[0]); //ID
                    orclCmd.Parameters.Add("p_relation_of_counterparty", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(RecordModel[7]);
                    orclCmd.Parameters.Add("p_type_of_related_party_transaction", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(RecordModel[8]);
                    orclCmd.Parameters.Add("p_detail_of_related_party_transaction", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(RecordModel[10]);
                    orclCmd.Parameters.Add("p_remarks_on_approval_by_audit_committee", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(RecordModel[11]);
                    orclCmd.Parameters.Add("p_opening_bal", OracleDbType.Varchar2).Value = RecordModel[12];
                    orclCmd.Parameters.Add("p_closing_bal", OracleDbType.Varchar2).Value = RecordModel[13];
                    orclCmd.Parameters.Add("p_nature_of_indebtedness", OracleDbType.Varchar2).Value = RecordModel[14];
                    orclCmd.Parameters.Add("p_details_of_other_debtiness", OracleDbType.Varchar2).Value = RecordModel[15];
                    orclCmd.Parameters.Add("p_cost", OracleDbType.Varchar2).Value = RecordModel[16];
                    orclCmd.Parameters.Add("p_tenure", OracleDbType.Varchar2).Value = RecordModel[17];
                    orclCmd.Parameters.Add("p_details_of_loans", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(RecordModel[19]);
                    // Index 19 is read twice, once sanitized for p_details_of_loans and once raw
                    // here for p_nature, so both parameters come from the same input entry.
                    orclCmd.Parameters.Add("p_nature", OracleDbType.Varchar2).Value = RecordModel[19];
                    orclCmd.Parameters.Add("p_interest_rate", OracleDbType.Varchar2).Value = RecordModel[20];
                    orclCmd.Parameters.Add("p_tenure_loans", OracleDbType.Varchar2).Value = RecordModel[18];
                    orclCmd.Parameters.Add("p_secured_or_unsecured", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(RecordModel[21]);
                    orclCmd.Parameters.Add("p_purpose_of_fund_utilisation", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(RecordModel[22]);
                    orclCmd.Parameters.Add("p_notes", OracleDbType.Varchar2).Value = RecordModel[23];
                    orclCmd.Parameters.Add("p_nature_of_transaction", OracleDbType.Varchar2).Value = RecordModel[24];
                    orclCmd.Parameters.Add("p_basic_of_alp", OracleDbType.Varchar2).Value = RecordModel[27];
                    orclCmd.Parameters.Add("p_reimbursement", OracleDbType.Varchar2).Value = RecordModel[26];
                    orclCmd.Parameters.Add("p_assets_or_liabilities_or_asset_or_income", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(RecordModel[28]);
                    orclCmd.Parameters.Add("p_sollera_acm_approval", OracleDbType.Varchar2).Value = RecordModel[25];
                    // A decimal parameter that takes the raw string at index 9; the conversion
                    // happens in the provider when the command runs.
                    orclCmd.Parameters.Add("p_value_of_related_party_transaction", OracleDbType.Decimal).Value = RecordModel[9];
                    orclCmd.Parameters.Add("p_value_of_transaction", OracleDbType.Varchar2).Value = RecordModel[30];

                    // DateTime.MinValue marks "no date". A blank entry leaves it unchanged, and a
                    // failed TryParseExact also sets it to MinValue, so either case binds DBNull
                    // below.
                    DateTime parsedDate = DateTime.MinValue; // Initialize with a default value
                    if (!string.IsNullOrWhiteSpace(RecordModel[29]))
                    {
                        // Tries the four patterns in turn with invariant culture, so month
                        // abbreviations must be English and "dd/MM/yyyy" reads the first number as
                        // the day. With "dd-MMM-yy", a two-digit year is mapped by the invariant
                        // calendar's two-digit-year rule.
                        DateTime.TryParseExact(
                            RecordModel[29],
                            new[] { "dd-MMM-yy", "dd-MMM-yyyy", "dd/MM/yyyy", "yyyy-MM-dd" },
                            CultureInfo.InvariantCulture,
                            DateTimeStyles.None,
                            out parsedDate
                        );
                    }

                    // An unparseable date is sent as DBNull instead of raising an error, so bad
                    // input quietly clears the column.
                    orclCmd.Parameters.Add("p_APPROVAL_DATE", OracleDbType.Date).Value = parsedDate == DateTime.MinValue ? (object)DBNull.Value : parsedDate;
                    orclCmd.Parameters.Add("p_typeof_approval", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(RecordModel[31]);
                    orclCmd.Parameters.Add("p_approvedby", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(RecordModel[32]);
                    // Separate markers for the transaction date (index 33) and valid-till date
                    // (index 35) follow the same MinValue-means-none rule as the approval date.
                    DateTime parsedDate2 = DateTime.MinValue; // Initialize with a default value
                    DateTime parsedDate3 = DateTime.MinValue; // Initialize with a default value
                    if (!string.IsNullOrWhiteSpace(RecordModel[33]))
                    {
                        DateTime.TryParseExact(
                            RecordModel[33],
                            new[] { "dd-MMM-yy", "dd-MMM-yyyy", "dd/MM/yyyy", "yyyy-MM-dd" }, // List of formats
                            CultureInfo.InvariantCulture,
                            DateTimeStyles.None,
                            out parsedDate2
                        );
                    }
                    if (!string.IsNullOrWhiteSpace(RecordModel[35]))
                    {
                        DateTime.TryParseExact(
                            RecordModel[35],
                            new[] { "dd-MMM-yy", "dd-MMM-yyyy", "dd/MM/yyyy", "yyyy-MM-dd" }, // List of formats
                            CultureInfo.InvariantCulture,
                            DateTimeStyles.None,
                            out parsedDate3
                        );
                    }

                    orclCmd.Parameters.Add("p_transaction_date", OracleDbType.Date).Value = parsedDate2 == DateTime.MinValue ? (object)DBNull.Value : parsedDate2;
                    orclCmd.Parameters.Add("p_approval_id", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(RecordModel[34]);
                    orclCmd.Parameters.Add("p_validtill", OracleDbType.Date).Value = parsedDate3 == DateTime.MinValue ? (object)DBNull.Value : parsedDate3;
                    // The user id is bound as given, without the sanitizing helper.
                    orclCmd.Parameters.Add("p_user_id", OracleDbType.Varchar2).Value = userid;
                    orclCmd.Parameters.Add("p_jsutification_alp", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(RecordModel[36]);

                    orclCmd.ExecuteNonQuery();
                }

                // Explicit close before the using declaration disposes the connection at the end
                // of the try block.
                conn.Close();
            }
            catch (Exception ex)
            {
                throw;
            }

            // Always true when reached, because every exception is rethrown.
            return true;
        }
        /// <summary>
        /// Calls SP_ISACTIVE_MASTER_DATA with the flag and a single entity code; how the procedure
        /// uses them is decided in the database. It returns true once the call completes, and
        /// errors propagate.
        /// </summary>
        public static bool DeactiveMasterData(string DisableData, int MasterFlag)
        {
            try
            {
                using (OracleConnection orclConn = new OracleConnection(Config.Get("DBConnection")))
                {
                    orclConn.Open();
                    // CreateCommand already ties the command to this connection, so the later
                    // Connection assignment sets the same value again.
                    OracleCommand orclCmd = orclConn.CreateCommand();

                    orclCmd.CommandText = "SP_ISACTIVE_MASTER_DATA";
                    orclCmd.CommandType = CommandType.StoredProcedure;
                    // Convert.ToInt16 throws OverflowException for flags outside -32768 to 32767,
                    // before the procedure is called.
                    orclCmd.Parameters.Add("MSTFLAGE", OracleDbType.Int16).Value = Convert.ToInt16(MasterFlag); //MSTFLAGE
                    // Convert.ToString returns the same string, including null, so the code passes
                    // through as given.
                    orclCmd.Parameters.Add("ENT_CODE", OracleDbType.Varchar2).Value = Convert.ToString(DisableData); //id

                    orclCmd.Connection = orclConn;
                    orclCmd.ExecuteNonQuery();
                    orclConn.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }

            // Only reached when the procedure call did not throw.
            return true;
        }
        /// <summary>
        /// Builds a COUNT query for one table chosen by a flag from 1 to 5 and runs it. The count
        /// is not read back: the method reports only that the query ran, returning true, and any
        /// database error propagates.
        /// </summary>
        public static bool CheckMasterTable(int MasterFlag)
        {
            try
            {
                using (OracleConnection orclConn = new OracleConnection(Config.Get("DBConnection")))
                {
                    orclConn.Open();
                    OracleCommand orclCmd = orclConn.CreateCommand();
                    // Flags 1 and 2 count the TEMP tables, while 3 to 5 count the dropdown tables
                    // that UpdateMasterData edits with the same flag numbers.
                    if (MasterFlag == 1)
                    {
                        orclCmd.CommandText = "SELECT COUNT(*) FROM TBL_SUBSIDARY_MASTER_TEMP";
                    }
                    else if (MasterFlag == 2)
                    {
                        orclCmd.CommandText = "SELECT COUNT(*) FROM TBL_CURRENCY_RATE_MASTER_TEMP";
                    }
                    else if (MasterFlag == 3)
                    {
                        orclCmd.CommandText = "SELECT COUNT(*) FROM TBL_DROPDOWN_MASTER_HALF_YEAR";
                    }
                    else if (MasterFlag == 4)
                    {
                        orclCmd.CommandText = "SELECT COUNT(*) FROM TBL_RELATIONSHIP_DROPDOWN";
                    }
                    else if (MasterFlag == 5)
                    {
                        orclCmd.CommandText = "SELECT COUNT(*) FROM TB_DROPDOWN_MASTER_ACM_RPTNG";
                    }
                    orclCmd.Connection = orclConn;
                    // ExecuteNonQuery runs the SELECT without returning its rows, so the COUNT
                    // value is not available to this method.
                    orclCmd.ExecuteNonQuery();
                    orclConn.Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            // The result does not depend on the row count; it only signals that no exception
            // occurred.
            return true;
        }
    }
}
