/*
 * Reads and inserts reference data in an Oracle database, using the connection string that Config
 * returns for the key DBConnection. Three list readers call stored procedures that hand their rows
 * back through a ref cursor. FetchEditMasterData loads a single record for editing, picked by a
 * numeric flag. AddMasterData inserts a new active row into the table that the same flag selects.
 * For flags 3 to 7, both of the last two methods use the same tables, so the edit reader loads
 * from the table the insert writes. Each method opens and disposes its own connection, and no
 * state is shared between calls.
 */
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Globalization;

namespace CommonClass
{
    public partial class ClsCommonMethods
    {

        /// <summary>
        /// Runs SP_MASTER_DATA with the flag, report date and parent entity and returns the rows of
        /// its MSTDATA cursor. The table is created before the try, so a query with no matching
        /// rows gives back an empty table rather than null.
        /// </summary>
        public static DataTable FetchMasterData(int MasterFlag, DateTime RPT_Date, string ParentEntity)
        {
            DataTable dt = new DataTable();

            try
            {
                using (OracleConnection loConn = new OracleConnection(Config.Get("DBConnection")))
                {
                    loConn.Open();
                    OracleCommand OracleCommand = new OracleCommand();
                    OracleCommand.Connection = loConn;
                    OracleCommand.CommandText = "SP_MASTER_DATA";
                    OracleCommand.Connection = loConn;
                    OracleCommand.CommandType = CommandType.StoredProcedure;

                    // ODP.NET binds parameters by position unless BindByName is set, so these Add
                    // calls must stay in the order the procedure declares its arguments. The names
                    // given here do not decide which argument receives which value.
                    OracleCommand.Parameters.Add("MSTFLAGE", OracleDbType.Int16).Value = MasterFlag;
                    OracleCommand.Parameters.Add("RPT_DATE", OracleDbType.Date).Value = RPT_Date;
                    OracleCommand.Parameters.Add("PARENTENTITY", OracleDbType.NVarchar2).Value = ParentEntity;
                    // MSTDATA returns the result set as a ref cursor, and the adapter reads the
                    // rows from it into the table.
                    OracleCommand.Parameters.Add("MSTDATA", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    OracleCommand.ExecuteNonQuery();

                    OracleDataAdapter OracleDataAdapter = new OracleDataAdapter(OracleCommand);
                    OracleDataAdapter.SelectCommand = OracleCommand;
                    // Fill executes SelectCommand, which is the same stored-procedure command.
                    // Because the connection has just been closed, Fill opens it for the read and
                    // closes it again afterwards.
                    loConn.Close();
                    OracleDataAdapter.Fill(dt);


                }
            }
            catch (Exception)
            {

                // A bare throw rethrows the same exception with its original stack trace, so
                // callers see database and conversion errors unchanged.
                throw;
            }


            return dt;
        }

        /// <summary>
        /// Follows the same pattern as FetchMasterData but calls SP_MASTER_DATA_OTHTRANSACTION. It
        /// passes no entity argument, so only the flag and the report date reach the procedure, in
        /// that positional order, ahead of the cursor.
        /// </summary>
        public static DataTable FetchOTHTransData(int MasterFlag, DateTime RPT_Date)
        {
            DataTable dt = new DataTable();

            try
            {
                using (OracleConnection loConn = new OracleConnection(Config.Get("DBConnection")))
                {
                    loConn.Open();
                    OracleCommand loCommand = new OracleCommand();
                    loCommand.Connection = loConn;
                    loCommand.CommandText = "SP_MASTER_DATA_OTHTRANSACTION";
                    loCommand.Connection = loConn;
                    loCommand.CommandType = CommandType.StoredProcedure;

                    loCommand.Parameters.Add("MSTFLAGE", OracleDbType.Int16).Value = MasterFlag;
                    loCommand.Parameters.Add("RPT_DATE", OracleDbType.Date).Value = RPT_Date;
                    loCommand.Parameters.Add("MSTDATA", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    loCommand.ExecuteNonQuery();

                    OracleDataAdapter ldbAdapter = new OracleDataAdapter(loCommand);
                    ldbAdapter.SelectCommand = loCommand;
                    loConn.Close();
                    ldbAdapter.Fill(dt);


                }
            }
            catch(Exception)
            {

                throw;
            }
           

            return dt;
        }

        /// <summary>
        /// Calls SP_MASTER_DATA_EXPORT. Subtype goes into the third slot, which FetchMasterData
        /// uses for the parent entity; because binding is positional, what counts is the slot and
        /// not the PARENTENTITY name.
        /// </summary>
        public static DataTable FetchMasterDataExport(int MasterFlag, DateTime RPT_Date, string Subtype)
        {
            DataTable dt = new DataTable();

            try
            {
                using (OracleConnection loConn = new OracleConnection(Config.Get("DBConnection")))
                {
                    loConn.Open();
                    OracleCommand OracleCommand = new OracleCommand();
                    OracleCommand.Connection = loConn;
                    OracleCommand.CommandText = "SP_MASTER_DATA_EXPORT";
                    OracleCommand.Connection = loConn;
                    OracleCommand.CommandType = CommandType.StoredProcedure;

                    OracleCommand.Parameters.Add("MSTFLAGE", OracleDbType.Int16).Value = MasterFlag;
                    OracleCommand.Parameters.Add("RPT_DATE", OracleDbType.Date).Value = RPT_Date;
                    OracleCommand.Parameters.Add("PARENTENTITY", OracleDbType.NVarchar2).Value = Subtype;

                    OracleCommand.Parameters.Add("MSTDATA", OracleDbType.RefCursor).Direction = ParameterDirection.Output;

                    OracleCommand.ExecuteNonQuery();

                    OracleDataAdapter OracleDataAdapter = new OracleDataAdapter(OracleCommand);
                    OracleDataAdapter.SelectCommand = OracleCommand;
                    loConn.Close();
                    OracleDataAdapter.Fill(dt);


                }
            }
            catch (Exception)
            {

                throw;
            }


            return dt;
        }

        /// <summary>
        /// Loads one record for an edit form, with MasterFlag picking the source. Flags 1 and 2 go
        /// through a stored procedure. Flags 3 to 7 run a plain SELECT filtered by SR_NO, so
        /// EditData must convert to an integer: Convert.ToInt32 throws FormatException on
        /// non-numeric text and turns null into 0.
        /// </summary>
        public static DataTable FetchEditMasterData(string EditData, int MasterFlag,DateTime Rpt_Date)
        {
            DataTable dt = new DataTable();

            try
            {
                using (OracleConnection loConn = new OracleConnection(Config.Get("DBConnection")))
                {
                    loConn.Open();
                    OracleCommand OracleCommand = new OracleCommand();

                    // Flag 1 is keyed by the entity code (ENT), flag 2 by the row id (Id); the
                    // procedure takes both arguments in that positional order.
                    if (MasterFlag == 1 || MasterFlag == 2)
                    {
                        OracleCommand.CommandText = "SP_GET_SUBSIDIARY_DATA";
                        OracleCommand.Connection = loConn;
                        OracleCommand.CommandType = CommandType.StoredProcedure;

                        // Flag 1 sends EditData as text and binds Id as 0, so there EditData need
                        // not be numeric. Flag 2 sends the same string in both slots, converting
                        // it to an integer for Id; for example, EditData "15" binds ENT as '15'
                        // and Id as 15.
                        OracleCommand.Parameters.Add("ENT", OracleDbType.Varchar2).Value = EditData;
                        OracleCommand.Parameters.Add("Rpt_dat", OracleDbType.Date).Value = Rpt_Date;
                        OracleCommand.Parameters.Add("Id", OracleDbType.Int32).Value = MasterFlag == 2 ? Convert.ToInt32(EditData) : 0;
                        OracleCommand.Parameters.Add("FLAGE", OracleDbType.Int32).Value = MasterFlag;
                        OracleCommand.Parameters.Add("MSTDATA", OracleDbType.RefCursor).Direction = ParameterDirection.Output;
                    }
                    else if (MasterFlag == 3)
                    {
                        // These branches leave CommandType at its default of Text. The single
                        // parameter added next fills the :Id placeholder.
                        OracleCommand.CommandText = "SELECT * FROM TBL_DROPDOWN_MASTER_HALF_YEAR WHERE SR_NO =:Id";                       
                        OracleCommand.Parameters.Add("Id", OracleDbType.Int32).Value = Convert.ToInt32(EditData);
                    }
                    else if (MasterFlag == 4)
                    {
                        OracleCommand.CommandText = "SELECT * FROM TBL_RELATIONSHIP_DROPDOWN WHERE SR_NO =:Id";                        
                        OracleCommand.Parameters.Add("Id", OracleDbType.Int32).Value = Convert.ToInt32(EditData);
                    }
                    else if (MasterFlag == 5)
                    {
                        OracleCommand.CommandText = "SELECT * FROM TB_DROPDOWN_MASTER_ACM_RPTNG WHERE SR_NO =:Id";                     
                        OracleCommand.Parameters.Add("Id", OracleDbType.Int32).Value = Convert.ToInt32(EditData);
                    }
                    else if (MasterFlag == 6)
                    {
                        OracleCommand.CommandText = "SELECT * FROM  TBL_SOLLERA_APPRO_SUB_MASTER  WHERE SR_NO =:Id";                       
                        OracleCommand.Parameters.Add("Id", OracleDbType.Int32).Value = Convert.ToInt32(EditData);
                    }
                    else if (MasterFlag == 7)
                    {
                        // Only four columns are selected here. A null ACTIVE comes back as 0 under
                        // the name ISACTIVE, the same column name that the other tables written by
                        // AddMasterData use.
                        OracleCommand.CommandText = "SELECT SR_NO ,CONSIDER,NOT_CONSIDER,nvl(ACTIVE ,0) ISACTIVE  FROM  TBL_REPORTING_LIST WHERE SR_NO =:Id";                        
                        OracleCommand.Parameters.Add("Id", OracleDbType.Int32).Value = Convert.ToInt32(EditData);
                    }
                    // Assigning the connection once here covers flags 3 to 7; flags 1 and 2 had
                    // already set it inside their branch.
                    OracleCommand.Connection = loConn;

                    OracleDataAdapter OracleDataAdapter = new OracleDataAdapter(OracleCommand);
                    OracleDataAdapter.SelectCommand = OracleCommand;
                    loConn.Close();
                    // No ExecuteNonQuery runs in this method, so Fill is the only place the query
                    // executes, reopening the closed connection to do so.
                    OracleDataAdapter.Fill(dt);


                }
            }
            catch (Exception)
            {

                throw;
            }


            return dt;
        }

        /// <summary>
        /// Inserts one row into the table chosen by MasterFlag, with the active flag set to 1 and
        /// the current time as update date, reading each value from MasterModel at a fixed index;
        /// no branch reads index 0. It returns true whenever the insert runs without throwing, so
        /// failures reach the caller only as exceptions and never as false.
        /// </summary>
        public static bool AddMasterData(string[] MasterModel, int MasterFlag)
        {
            try
            {
                using (OracleConnection loConn = new OracleConnection(Config.Get("DBConnection")))
                {
                    loConn.Open();
                    OracleCommand OracleCommand = new OracleCommand();

                    // Flag 2 reads indices 1 to 10, so the array must hold at least 11 entries. A
                    // shorter array throws IndexOutOfRangeException before anything is written.
                    if (MasterFlag == 2)
                    {
                        string[] inputFormats = { "dd-MMM-yyyy", "yyyy-MM-dd", "dd/MM/yyyy" }; /*Expected format which user will import*/

                        // The VALUES list fixes the positional binding order. The ten parameters
                        // below are added in that order and the two dates are added last, so the
                        // date parsing has to stay after the other Add calls.
                        OracleCommand.CommandText = "INSERT INTO TBL_CURRENCY_RATE_MASTER  (   CURRENCY_NAME, ACCOUNTING_YEAR_END_PERIOD, PERIOD,AVERAGE_RATE, CLOSING_RATE, OPENING_RATE, YEAR, ISACTIVE, UPDATED_DATE, CURRENCY_CODE, FROMDATE, TODATE ) \r\n                                        VALUES (:NAME, :ACC, :PER, :AVG, :CLO, :OPN, :YEAR,  :ACTIVE, :UPDATEDDATE, :CUR, :STRDATE_, :TODATE_)";

                        // Text fields pass through ClsCommonSanitization.SanitizeAndEncode before
                        // binding. The array order differs from the column order: for example, the
                        // currency name comes from index 8 and the currency code from index 1.
                        OracleCommand.Parameters.Add("NAME", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[8]);
                        OracleCommand.Parameters.Add("ACC", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[2]);
                        OracleCommand.Parameters.Add("PER", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[3]);
                        OracleCommand.Parameters.Add("AVG", OracleDbType.Double).Value = Convert.ToDouble(MasterModel[4]);
                        OracleCommand.Parameters.Add("CLO", OracleDbType.Double).Value = Convert.ToDouble(MasterModel[5]);
                        OracleCommand.Parameters.Add("OPN", OracleDbType.Double).Value = Convert.ToDouble(MasterModel[7]);
                        OracleCommand.Parameters.Add("YEAR", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[6]); 
                        OracleCommand.Parameters.Add("ACTIVE", OracleDbType.Int32).Value = 1;
                        OracleCommand.Parameters.Add("UPDATEDDATE", OracleDbType.Date).Value = DateTime.Now;            
                        OracleCommand.Parameters.Add("CUR", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[1]);
                        


                        // Each date must match one of inputFormats exactly under the invariant
                        // culture. A null entry passes through ?. as null and fails the parse.
                        // Under dd/MM/yyyy a slash-separated value is read day first, so 03/04 in
                        // it means the third day of the fourth month.
                        if (DateTime.TryParseExact(MasterModel[9]?.ToString(), inputFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime strdate))
                        {
                            OracleCommand.Parameters.Add("STRDATE_", OracleDbType.Date).Value = strdate;
                        }
                        else
                        {
                            // Throwing here, before ExecuteNonQuery, leaves the table unchanged
                            // when either date fails to parse.
                            throw new FormatException("Invalid FROM date format.");
                        }
                        if (DateTime.TryParseExact(MasterModel[10]?.ToString(), inputFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime todate))
                        {
                            OracleCommand.Parameters.Add("TODATE_", OracleDbType.Date).Value = todate;
                        }
                        else
                        {
                            throw new FormatException("Invalid TO date format.");
                        }
                    }
                    else if (MasterFlag == 3)
                    {

                        // Flags 3 to 7 take their text from index 1, and also from index 2 where
                        // the table has a second text column.
                        OracleCommand.CommandText = "INSERT INTO TBL_DROPDOWN_MASTER_HALF_YEAR (REPORTING_HEAD, ISACTIVE, UPDATED_DATE) VALUES (:REP, :ACTIVE, TO_DATE(:UPDATEDDATE, 'DD-MON-YY'))";                      
                        OracleCommand.Parameters.Add("REP", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[1]);
                        OracleCommand.Parameters.Add("ACTIVE", OracleDbType.Int32).Value = 1;
                        OracleCommand.Parameters.Add("UPDATEDDATE", OracleDbType.Date).Value = DateTime.Now;
                    }
                    else if (MasterFlag == 4)
                    {
                        OracleCommand.CommandText = "INSERT INTO TBL_RELATIONSHIP_DROPDOWN (RELATIONSHIP,DESCRIPTION, ISACTIVE, UPDATED_DATE) VALUES (:REL,:DES, :ACTIVE, TO_DATE(:UPDATEDDATE, 'DD-MON-YY'))";                      
                        OracleCommand.Parameters.Add("REL", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[1]);
                        OracleCommand.Parameters.Add("DES", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[2]);
                        OracleCommand.Parameters.Add("ACTIVE", OracleDbType.Int32).Value = 1;
                        OracleCommand.Parameters.Add("UPDATEDDATE", OracleDbType.Date).Value = DateTime.Now;
                    }
                    else if (MasterFlag == 5)
                    {
                        OracleCommand.CommandText = "INSERT INTO TB_DROPDOWN_MASTER_ACM_RPTNG (DESCRIPTION, ISACTIVE, UPDATED_DATE) VALUES (:DES, :ACTIVE, TO_DATE(:UPDATEDDATE, 'DD-MON-YY'))";                      
                        OracleCommand.Parameters.Add("DES", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[1]);
                        OracleCommand.Parameters.Add("ACTIVE", OracleDbType.Int32).Value = 1;
                        OracleCommand.Parameters.Add("UPDATEDDATE", OracleDbType.Date).Value = DateTime.Now;
                    }
                    else if (MasterFlag == 6)
                    {
                        OracleCommand.CommandText = "INSERT INTO TBL_SOLLERA_APPRO_SUB_MASTER (PARTY_ENTITY_CODE, COUNTERPARTY_ENTITY_CODE, ISACTIVE, UPDATED_DATE) VALUES (:CR, :NTCR, :ACTIVE, TO_DATE(:UPDATEDDATE, 'DD-MON-YY'))";                     
                        OracleCommand.Parameters.Add("CR", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[1]);
                        OracleCommand.Parameters.Add("NTCR", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[2]);
                        OracleCommand.Parameters.Add("ACTIVE", OracleDbType.Int32).Value = 1;
                        OracleCommand.Parameters.Add("UPDATEDDATE", OracleDbType.Date).Value = DateTime.Now;
                    }
                    else if (MasterFlag == 7)
                    {
                        OracleCommand.CommandText = "INSERT INTO TBL_REPORTING_LIST (CONSIDER,NOT_CONSIDER, ACTIVE, UPDATED_DATE) VALUES (:CR, :NTCR, :ACTIVE, TO_DATE(:UPDATEDDATE, 'DD-MON-YY'))";                      
                        OracleCommand.Parameters.Add("CR", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[1]);
                        OracleCommand.Parameters.Add("NTCR", OracleDbType.Varchar2).Value = ClsCommonSanitization.SanitizeAndEncode(MasterModel[2]);
                        OracleCommand.Parameters.Add("ACTIVE", OracleDbType.Int32).Value = 1;
                        OracleCommand.Parameters.Add("UPDATEDDATE", OracleDbType.Date).Value = DateTime.Now;
                    }
                    OracleCommand.Connection = loConn;
                    // The row count returned by ExecuteNonQuery is discarded; success is judged
                    // only by the absence of an exception.
                    OracleCommand.ExecuteNonQuery();
                    loConn.Close();
                }
            }
            catch (Exception)
            {

                throw;
            }


            return true;
        }



    }
}
