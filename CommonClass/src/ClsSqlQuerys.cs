/*
 * Runs SQL text and stored procedures against a database and returns DataTables, DataSets,
 * scalars, row counts or schema listings. Connection settings come from the configuration keys
 * DBConnection and DatabaseType. In the overloads that take a provider id, they come instead from
 * a row of an XML provider file, and that row's IsActive flag must parse as true. Generic members
 * build connections, commands and adapters through ClsDataFactory for the configured database
 * type, while the Oracle-specific members create Oracle objects directly. The class keeps no
 * fields, so each call builds its own connection. The exception is a caller-held connection passed
 * from FunPubOpenConnection, through the execute methods, to FunPubCloseConnection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Data;
using System.Data.Common;
using Oracle.ManagedDataAccess.Client;

namespace CommonClass
{
    public class ClsSqlQuerys
    {
        /// <summary>
        /// Fills a DataTable through the Oracle provider. The caller's parameters are added in
        /// array order, and when refCursor is not null an output ref-cursor parameter with that
        /// name follows them. A commandType of exactly "SP" runs ParamStrQuery as a stored
        /// procedure; any other value, null included, runs it as SQL text. myParamArray must not be
        /// null, because its Length is read, but an empty array is fine and adds nothing.
        /// </summary>
        public DataTable FunPubStaReturnDataTable(String ParamStrQuery, IDbDataParameter[] myParamArray, String refCursor,String commandType)
        {
            DataTable dt = new DataTable();
            String str;
		        str =FunPriStaGetConnectionString();
		// The database type read from configuration only chooses the adapter; the connection
		// itself is an OracleConnection whatever the setting says.
		DatabaseType DatabaseType = FunPriStaGetDatabaseType();
		OracleConnection OraCon = new OracleConnection(str);
		// This open-and-close is a probe. An unreachable database becomes an exception worded
		// "Connection Failed (...)" before any command is built. The adapter's Fill later opens
		// the closed connection for its own run and closes it again, so no explicit open is needed
		// afterwards.
		try
		{
			OraCon.Open();

			OraCon.Close();

		}
		catch (Exception exp)
		{
			throw new Exception("Connection Failed ("+exp.Message.ToString()+")");
		}
		OracleCommand OraCmd = new OracleCommand();
		OraCmd.Connection = OraCon;
		for (int i = 0; i < myParamArray.Length; i++)
		{
			OraCmd.Parameters.Add(myParamArray[i]);
		}
		
		// The cursor is added after the caller's parameters. OracleCommand binds by position by
		// default, so this order has to match the procedure's argument list.
		if (null != refCursor)
		{
			OraCmd.Parameters.Add(refCursor, OracleDbType.RefCursor).Direction = ParameterDirection.Output;
		}

		OraCmd.CommandText = ParamStrQuery;
		if(commandType=="SP")
		{
			OraCmd.CommandType = CommandType.StoredProcedure;
		}
		else{
			OraCmd.CommandType = CommandType.Text;
		}

		OraCmd.Connection = OraCon;
		(ClsDataFactory.CreateAdapter(OraCmd, DatabaseType)).Fill(dt);
		
		// When a cursor is named, the table holds the cursor's rows; otherwise it holds the result
		// set that the text or procedure yields.
		return dt;
	}

        /// <summary>
        /// Returns an opened connection built from the default settings, for callers that run
        /// several commands on one connection, such as FunPubExecuteNonQuery. The caller owns the
        /// connection and releases it through FunPubCloseConnection. Any failure while creating or
        /// opening it is rethrown as "Connection Failed (message)".
        /// </summary>
        public IDbConnection FunPubOpenConnection()
        {
            
            string strConnLocString = FunPriStaGetConnectionString();
            DatabaseType databaseType = FunPriStaGetDatabaseType();

            try
            {
                IDbConnection objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);

                // A newly created connection is closed, so it is opened here before being handed
                // to the caller.
                if (objIDbConnection.State == ConnectionState.Closed && objIDbConnection != null)
                {
                    objIDbConnection.Open();
                }
                return objIDbConnection;
            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }
        }

        /// <summary>
        /// Closes conObj when it is open and leaves it alone in any other state. The return value
        /// is false both after a close and when the connection was not open. Exceptions from Close
        /// are passed on to the caller.
        /// </summary>
        public Boolean FunPubCloseConnection(IDbConnection conObj)
        {
            try
            {
                if (conObj.State == ConnectionState.Open)
                {
                    conObj.Close();
                    conObj = null;
                    return false;
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return false;
        }

        /// <summary>
        /// Runs one statement or procedure on a caller-supplied connection and returns the
        /// affected-row count from ExecuteNonQuery. The connection is opened here if it is closed,
        /// and closed again after success and after failure. A connection from FunPubOpenConnection
        /// is therefore no longer open once this method returns. paramArray must be non-null; its
        /// entries are attached in order.
        /// </summary>
        public int FunPubIntExecuteNonQuery(IDbConnection conObj, string Sp_Query_Name, IDbDataParameter[] paramArray, String commandType)
        {
            int retVale = 0;

            DatabaseType databaseType = FunPriStaGetDatabaseType();

            IDbCommand command = conObj.CreateCommand();
            command = ClsDataFactory.CreateCommand(databaseType);

            command.Connection = conObj;
            if (conObj.State == ConnectionState.Closed)
            {
                conObj.Open();
            }
            // A timeout of zero lets the command wait without limit instead of stopping at the
            // provider's default timeout.
            command.CommandTimeout = 0;

            for (int i = 0; i < paramArray.Length; i++)
            {
                command.Parameters.Add(paramArray[i]);
            }

            try
            {
                // Only the exact, case-sensitive string "SP" selects a stored procedure; "sp" or
                // null run the name as plain text.
                if (commandType == "SP")
                {
                    command.CommandType = CommandType.StoredProcedure;
                }
                else
                {
                    command.CommandType = CommandType.Text;
                }
                command.CommandText = Sp_Query_Name;
                retVale = command.ExecuteNonQuery();
            }
            catch (Exception exp)
            {
                // On failure the connection is closed before the rethrow. The new exception's
                // message joins the inner message with its stack trace.
                if (conObj.State == ConnectionState.Open)
                {
                    conObj.Close();
                }

                command = null;
                throw new Exception(exp.Message + exp.StackTrace);
            }
            
            if (conObj.State == ConnectionState.Open)
            {
                conObj.Close();
            }
            command = null;
            return retVale;
        }

        /// <summary>
        /// The default connection string is the value of the DBConnection configuration key.
        /// </summary>
        private string FunPriStaGetConnectionString()
        {
            return Config.Get("DBConnection");
        }
        /// <summary>
        /// This overload takes the configuration key name itself. FunPubStaReturnDataSet(query,
        /// key) uses it to read a connection string other than DBConnection.
        /// </summary>
        private string FunPriStaGetConnectionString(string ConnString)
        {
            return Config.Get(ConnString);
        }

        /// <summary>
        /// Maps the DatabaseType configuration text to the enum by name. Enum.Parse is
        /// case-sensitive in this form, so the text must match a member exactly, for example
        /// "Oracle" or "SQLServer". Unknown text throws ArgumentException.
        /// </summary>
        private DatabaseType FunPriStaGetDatabaseType()
        {
            object objDatabaseType = Config.Get("DatabaseType");
            string strDatabaseType = objDatabaseType.ToString();

            return (DatabaseType)Enum.Parse(typeof(DatabaseType), strDatabaseType);
        }
        /// <summary>
        /// Looks up a provider in XML_Providers.xml. The folder comes from joining the
        /// RepositoryPath and XmlDataBasePath settings with no separator added. The result has
        /// three elements: [0] is the decrypted connection string, [1] is the ProviderType text
        /// that callers parse as DatabaseType, and [2] is the IsActive text that callers parse as
        /// Boolean.
        /// </summary>
        private string[] FunPriStaGetProviderDetails(Int32 ProviderId)
        {
            try
            {
                string path = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "XML_Providers.xml";
                XDocument xdoc = XDocument.Load(path);

                // The first Row whose ProviderId attribute text equals the id's decimal form is
                // chosen; id 7 matches "7" but not "07". If no Row matches, the null element makes
                // the following reads throw. A matching Row that lacks one of the attributes read
                // below throws the same way.
                XElement xmlProvider = xdoc.Descendants("Row")
                          .Where(xml2 => (xml2.Attribute("ProviderId").Value == ProviderId.ToString())).FirstOrDefault();


                // The connection string is kept encrypted in the file and is decrypted with
                // EncryptDecrypt.Decrypt before it is returned.
                string strconn = EncryptDecrypt.Decrypt(xmlProvider.Element("ConnectionString").Value, "<CONNECTION_STRING_KEY>");
                string strProviderType = xmlProvider.Attribute("ProviderType").Value;
                string strIsActive = xmlProvider.Attribute("IsActive").Value;

                string[] tmpProviderDetails = new string[] { strconn, strProviderType, strIsActive };
                return tmpProviderDetails;
            }
            catch (Exception exp)
            {
                // Every failure, including a missing file or an unknown provider, leaves as a
                // plain Exception whose message is the inner message followed by its stack trace.
                throw new Exception(exp.Message.ToString() + exp.StackTrace.ToString());
            }
        }
        /// <summary>
        /// This Function is to return Dataset with multiple Dataset.
        /// </summary>
        /// <param name="ParamStrQuery">Queries to be executed</param>
        /// <returns>Dataset with multiple dataset</returns>
        public DataSet FunPubStaReturnDataSet(string[] ParamStrQuery)
        {
            // Each query fills its own table, named by its index as text, so three queries give
            // tables "0", "1" and "2". An empty array returns an empty DataSet, and a null array
            // throws at Count().
            DataSet objDataSet = new DataSet();

            string strConnLocString = FunPriStaGetConnectionString();
            DatabaseType databaseType = FunPriStaGetDatabaseType();

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();

            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }

            // One command object is reused, and only CommandText changes between queries. Each
            // Fill opens and closes the connection that the probe left closed.
            IDbCommand objIDbCommand = ClsDataFactory.CreateCommand(databaseType);
            objIDbCommand.Connection = objIDbConnection;

            for (int i = 0; i < ParamStrQuery.Count(); i++)
            {
                objIDbCommand.CommandText = ParamStrQuery[i];
                (ClsDataFactory.CreateAdapter(objIDbCommand, databaseType)).Fill(objDataSet, i.ToString());
            }
            return objDataSet;
        }
/// <summary>
/// Calls stored procedure SpName with SubType as the Sub_Code input and reads the SUB_MASTER output
/// cursor into a DataTable. The connection is never opened here because Fill opens and closes it.
/// The using block disposes the connection when the table is returned.
/// </summary>
public DataTable GetTable(string SpName,String SubType)
{
           using (OracleConnection conn = new OracleConnection(FunPriStaGetConnectionString()))
            {
                OracleCommand cmd = new OracleCommand();
                cmd.CommandText = SpName;    
                cmd.Connection = conn;
                cmd.CommandType = CommandType.StoredProcedure;            
                var outputCursor = new OracleParameter()
                 {
                ParameterName = "SUB_MASTER",
                 OracleDbType = OracleDbType.RefCursor,
                 Direction = ParameterDirection.Output
                     };
               // Sub_Code is added before the cursor. Because OracleCommand binds by position by
               // default, this order must follow the procedure's argument order.
               cmd.Parameters.Add("Sub_Code",OracleDbType.Varchar2).Value = SubType;
                cmd.Parameters.Add(outputCursor);

                OracleDataAdapter sda = new OracleDataAdapter(cmd);
                sda.SelectCommand = cmd;
                DataTable dt = new DataTable();
                sda.Fill(dt);
                return dt;
    }     
}
/// <summary>
/// Works like GetTable(SpName, SubType) but also passes the configured HOId value as HO_ENTITY.
/// </summary>
public DataTable GetSelTable(string SpName,String SubType)
{
           using (OracleConnection conn = new OracleConnection(FunPriStaGetConnectionString()))
            {
                OracleCommand cmd = new OracleCommand();
                cmd.CommandText = SpName;    
                cmd.Connection = conn;
                cmd.CommandType = CommandType.StoredProcedure;            
                var outputCursor = new OracleParameter()
                 {
                ParameterName = "SUB_MASTER",
                 OracleDbType = OracleDbType.RefCursor,
                 Direction = ParameterDirection.Output
                     };
                // HO_ENTITY sits between Sub_Code and the cursor, which keeps the positional order
                // the procedure expects.
                cmd.Parameters.Add("Sub_Code",OracleDbType.Varchar2).Value = SubType;
                cmd.Parameters.Add("HO_ENTITY",OracleDbType.Varchar2).Value = Config.Get("HOId"); 
                cmd.Parameters.Add(outputCursor);

                OracleDataAdapter sda = new OracleDataAdapter(cmd);
                sda.SelectCommand = cmd;
                DataTable dt = new DataTable();
                sda.Fill(dt);
                return dt;
    }     
}

/// <summary>
/// Variant with no inputs. The procedure's only argument is the SUB_MASTER output cursor, and every
/// row it returns goes into the table.
/// </summary>
public DataTable GetTableAll(string SpName)
{
           using (OracleConnection conn = new OracleConnection(FunPriStaGetConnectionString()))
            {
                OracleCommand cmd = new OracleCommand();
                cmd.CommandText = SpName;    
                cmd.Connection = conn;
                cmd.CommandType = CommandType.StoredProcedure;            
                var outputCursor = new OracleParameter()
                 {
                ParameterName = "SUB_MASTER",
                 OracleDbType = OracleDbType.RefCursor,
                 Direction = ParameterDirection.Output
                     };

                cmd.Parameters.Add(outputCursor);

                OracleDataAdapter sda = new OracleDataAdapter(cmd);
                sda.SelectCommand = cmd;
                DataTable dt = new DataTable();
                sda.Fill(dt);
                return dt;
    }     
}

        /// <summary>
        /// Calls SP_RERURN_SUBSIDARIES_NAMES with subCodes unchanged and joins the first column of
        /// every cursor row with "|". Rows "A" and "B" give "A|B", and no rows leave the empty
        /// string the method starts with.
        /// </summary>
        public string GetSubsidiaryNames(string subCodes)
        {
            string result = "";

            try
            {
                // The connection is opened explicitly because a data reader, unlike a data
                // adapter, needs an open connection.
                using (OracleConnection con = new OracleConnection(Config.Get("DBConnection")))
                {
                    con.Open();

                    using (OracleCommand cmd = new OracleCommand("SP_RERURN_SUBSIDARIES_NAMES", con))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add("SUB_CODES", OracleDbType.Varchar2).Value = subCodes;

                        // Create an Oracle ref cursor parameter to capture the output cursor
                        OracleParameter SubsidiaryRefCursor = new OracleParameter
                        {
                            ParameterName = "FINAL_DATA",
                            OracleDbType = OracleDbType.RefCursor,
                            Direction = ParameterDirection.Output
                        };
                        cmd.Parameters.Add(SubsidiaryRefCursor);

                        // Execute the stored procedure
                        using (OracleDataReader sdr = cmd.ExecuteReader())
                        {
                            List<string> resultList = new List<string>();
                            // GetString(0) reads the first column as text, so that column must be
                            // a string type and must not be null, or the read throws.
                            while (sdr.Read())
                            {
                                // Read each row from the cursor
                                resultList.Add(sdr.GetString(0));
                            }

                            // Combine results into a single string
                            result = String.Join("|", resultList);
                        }
                    } // End of using (OracleCommand)
                } // End of using (OracleConnection)
            }
            catch (OracleException oracleEx)
            {
                // Oracle errors and all other errors are written to the console and then rethrown
                // with throw;, which keeps the caught exception and its stack trace for the
                // caller.
                Console.WriteLine("OracleException: " + oracleEx.Message);
                throw;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception: " + ex.Message);
                throw;
            }

            return result;
        }

/// <summary>
/// Calls SpName with ReportingDate as RptDate and fills a DataTable from the TableData output
/// cursor. The connection is opened explicitly, so Fill leaves it open. The finally block closes it
/// whether the call succeeds or throws.
/// </summary>
public DataTable GetTable(string SpName, String ProviderId, String ReportingDate)
{



            String str;
            str = FunPriStaGetConnectionString();
            OracleConnection OraCon = new OracleConnection(str);
            DataTable dt = new DataTable();
            try
            {
                OraCon.Open();
                OracleCommand OraCmd = new OracleCommand();
                OraCmd.CommandText = SpName;
                OraCmd.Connection = OraCon;
                OraCmd.CommandType = CommandType.StoredProcedure;
                // Parameters.Add(name, value) creates an input parameter whose Oracle type is
                // taken from the string value.
                OraCmd.Parameters.Add("RptDate", ReportingDate);
                DataTable data= new DataTable();
                var outputCursor = new OracleParameter()
                {
                    ParameterName = "TableData",
                    OracleDbType = OracleDbType.RefCursor,
                    Direction = ParameterDirection.Output
                };

                OraCmd.Parameters.Add(outputCursor);

                (new OracleDataAdapter(OraCmd)).Fill(dt);
                return dt;

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                OraCon.Close();
            }
}
 /// <summary>
 /// Runs SpName once with the string argument DataTable passed unchanged as DATATABLEName, and
 /// returns nothing. The finally block closes the connection on both the success and the failure
 /// path.
 /// </summary>
 public void DeleteTable(string SpName, String DataTable)
{
            String str;
            str = FunPriStaGetConnectionString();
            OracleConnection OraCon = new OracleConnection(str);
            DataTable dt = new DataTable();
            try
            {
                OraCon.Open();
                OracleCommand OraCmd = new OracleCommand();
                OraCmd.CommandText = SpName;
                OraCmd.Connection = OraCon;
                OraCmd.CommandType = CommandType.StoredProcedure;
                OraCmd.Parameters.Add("DATATABLEName", DataTable);
				OraCmd.ExecuteNonQuery();
				return;
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                OraCon.Close();
            };

}	
        /// <summary>
        /// This Function returns true if the ParamConnectionString provided is valid
        /// </summary>
        /// <param name="ParamConnectionString">The Connection String with which the function to test the connection </param>
        /// <param name="ParamDatabasetype">The Database type with which the connection is to be Tested like - (Oracle/SQlServer/Excel/Access)</param>
        /// <returns>true on successful Connection</returns>
        public Boolean FunPubBoolCheckConnection(string ParamConnectionString, string ParamDatabasetype)
        {
            // Returns true only when a connection of the named type opens. A failed parse of
            // ParamDatabasetype or a failed open never gives false; either one surfaces as an
            // exception carrying the inner message and stack trace.
            try
            {
                string strConnLocString = ParamConnectionString;
                DatabaseType databaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), ParamDatabasetype);

                IDbConnection objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();
                return true;
            }
            catch (Exception exp)
            {
                throw new Exception(exp.Message+exp.StackTrace);
            }
        }

        /// <summary>
        /// This Function is to return Dataset with multiple Dataset.
        /// </summary>
        /// <param name="ProviderId">Provider whose connection settings are used.</param>
        /// <param name="ParamStrQuery">Queries to be executed</param>
        /// <returns>Dataset with multiple dataset</returns>
        public DataSet FunPubStaReturnDataSet(Int32 ProviderId, string[] ParamStrQuery)
        {
            // Provider-based form of the query-array overload. The provider's IsActive text must
            // parse as true before any connection is tried. Boolean.Parse accepts "True" or
            // "false" in any letter case and throws FormatException on other text such as "1".
            DataSet objDataSet = new DataSet();

            string[] tmpProviderDetails = FunPriStaGetProviderDetails(ProviderId);
            if (!Boolean.Parse(tmpProviderDetails[2]))
            {
                throw new Exception("Provider is In-Active");
            }
            string strConnLocString = tmpProviderDetails[0];
            // ProviderType must name a DatabaseType member, so the provider row decides which kind
            // of connection and adapter the factory builds.
            DatabaseType databaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), tmpProviderDetails[1]);

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();

            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed ("+exp.Message.ToString()+")");
            }

            IDbCommand objIDbCommand = ClsDataFactory.CreateCommand(databaseType);
            objIDbCommand.Connection = objIDbConnection;

            for (int i = 0; i < ParamStrQuery.Count(); i++)
            {
                objIDbCommand.CommandText = ParamStrQuery[i];
                (ClsDataFactory.CreateAdapter(objIDbCommand, databaseType)).Fill(objDataSet, i.ToString());
            }
            return objDataSet;
        }
      
        /// <summary>
        /// This Function is to return Dataset with the default Database Connection Settings.
        /// </summary>
        /// <param name="ParamStrQuery">Query to be executed</param>
        /// <returns>Dataset</returns>
        public DataSet FunPubStaReturnDataSet(string ParamStrQuery)
        {
            // Single-query form. Fill(DataSet) puts the first result set into the DataSet's
            // default table, named "Table".
            DataSet objDataSet = new DataSet();

            string strConnLocString = FunPriStaGetConnectionString();
            DatabaseType databaseType = FunPriStaGetDatabaseType();

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();

            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }

            IDbCommand objIDbCommand = ClsDataFactory.CreateCommand(databaseType);
            objIDbCommand.CommandText = ParamStrQuery;
            objIDbCommand.Connection = objIDbConnection;

            (ClsDataFactory.CreateAdapter(objIDbCommand, databaseType)).Fill(objDataSet);

            return objDataSet;
        }
      
        /// <summary>
        /// This Function is to return Dataset with the connection settings of a provider.
        /// </summary>
        /// <param name="ProviderId">Provider whose connection settings are used.</param>
        /// <param name="ParamStrQuery">Query to be executed</param>
        /// <returns>Dataset</returns>
        public DataSet FunPubStaReturnDataSet(Int32 ProviderId, string ParamStrQuery)
        {
            DataSet objDataSet = new DataSet();
            string[] tmpProviderDetails = FunPriStaGetProviderDetails(ProviderId);

            string strConnLocString = tmpProviderDetails[0];
            if (!Boolean.Parse(tmpProviderDetails[2]))
            {
                throw new Exception("Provider is In-Active");
            }
            DatabaseType databaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), tmpProviderDetails[1]);

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();
            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }

            IDbCommand objIDbCommand = ClsDataFactory.CreateCommand(databaseType);
            objIDbCommand.CommandText = ParamStrQuery;
            objIDbCommand.Connection = objIDbConnection;

            DbDataAdapter sqldataadapter = ClsDataFactory.CreateAdapter(objIDbCommand, databaseType);
            // Unlike the other provider overloads, this one also wraps Fill. An error in the query
            // itself therefore reaches the caller worded "Connection Failed (...)".
            try
            {
                sqldataadapter.Fill(objDataSet);
            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }

            return objDataSet;
        }
      
        /// <summary>
        /// This Function is to return Dataset with a user defined connection setting.
        /// </summary>
        /// <param name="ParamStrQuery">Query to be executed</param>
        /// <param name="Connstring">Name of the connection setting to be used.</param>
        /// <returns>Dataset</returns>
        public DataSet FunPubStaReturnDataSet(string ParamStrQuery, string Connstring)
        {
            DataSet objDataSet = new DataSet();

            // Connstring is a configuration key, not a connection string, and its value is looked
            // up here. The database type still comes from the default DatabaseType key, so the
            // named setting must point at a database of that type.
            string strConnLocString = FunPriStaGetConnectionString(Connstring);
            DatabaseType databaseType = FunPriStaGetDatabaseType();

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();

            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }

            IDbCommand objIDbCommand = ClsDataFactory.CreateCommand(databaseType);
            objIDbCommand.CommandText = ParamStrQuery;
            objIDbCommand.Connection = objIDbConnection;

            (ClsDataFactory.CreateAdapter(objIDbCommand, databaseType)).Fill(objDataSet);

            return objDataSet;
        }
         /// <summary>
        /// This Function is use to return scalar object with default database settings.
        /// </summary>
        /// <param name="ParamStrQuery">Query to be executed</param>
        /// <returns>object with scalar value.</returns>
        public object FunPubStaReturnExecuteScalar(string ParamStrQuery)
        {
            // Returns the first column of the first row the query yields. ExecuteScalar gives null
            // when there are no rows and DBNull.Value when that value is a database null.
            string strConnLocString = FunPriStaGetConnectionString();
            DatabaseType databaseType = FunPriStaGetDatabaseType();

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();
            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }
            
            IDbCommand cmd = ClsDataFactory.CreateCommand(databaseType);
            cmd.CommandText = ParamStrQuery;
            cmd.Connection = objIDbConnection;  
            // The probe above leaves the connection closed, so it is reopened here for
            // ExecuteScalar and closed afterwards, also when ExecuteScalar throws.
            if (objIDbConnection.State == ConnectionState.Closed && objIDbConnection != null)
            {
                objIDbConnection.Open();
            }
            object objReturn;
            try
            {
                objReturn=cmd.ExecuteScalar();
            }
            finally
            {
                if (objIDbConnection.State == ConnectionState.Open)
                {
                    objIDbConnection.Close();
                }
            }
            return objReturn;
        }
        /// <summary>
        /// This Function is use to return scalar object with the connection settings of a provider.
        /// </summary>
        /// <param name="ProviderId">Provider whose connection settings are used.</param>
        /// <param name="ParamStrQuery">Query to be executed</param>
        /// <returns>object with scalar value.</returns>
        public object FunPubStaReturnExecuteScalar(Int32 ProviderId, string ParamStrQuery)
        {
            // Same flow as the default-settings scalar overload, except that the provider's
            // IsActive check comes first and the provider's connection string and type are used.
            string[] tmpProviderDetails = FunPriStaGetProviderDetails(ProviderId);
            if (!Boolean.Parse(tmpProviderDetails[2]))
            {
                throw new Exception("Provider is In-Active");
            }
            string strConnLocString = tmpProviderDetails[0];
            DatabaseType databaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), tmpProviderDetails[1]);

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();
            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }
            
            IDbCommand cmd = ClsDataFactory.CreateCommand(databaseType);
            cmd.CommandText = ParamStrQuery;
            cmd.Connection = objIDbConnection;  
            if (objIDbConnection.State == ConnectionState.Closed && objIDbConnection != null)
            {
                objIDbConnection.Open();
            }
            object objReturn;
            try
            {
                objReturn=cmd.ExecuteScalar();
            }
            finally
            {
                if (objIDbConnection.State == ConnectionState.Open)
                {
                    objIDbConnection.Close();
                }
            }
            return objReturn;
        }

        /// <summary>
        /// Runs one statement on the configured database and returns the count that ExecuteNonQuery
        /// reports. The connection is reopened after the probe and closed once the statement
        /// returns.
        /// </summary>
        public int FunPubStaReturnExecuteNonQuery(string ParamStrQuery)
        {
            string strConnLocString = FunPriStaGetConnectionString();
            DatabaseType databaseType = FunPriStaGetDatabaseType();

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();
            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }
            
            IDbCommand cmd = ClsDataFactory.CreateCommand(databaseType);
            cmd.CommandText = ParamStrQuery;
            cmd.Connection = objIDbConnection;  
            if (objIDbConnection.State == ConnectionState.Closed && objIDbConnection != null)
            {
                objIDbConnection.Open();
            }
            int intRetVal = cmd.ExecuteNonQuery();
            
            if (objIDbConnection.State == ConnectionState.Open)
            {
                objIDbConnection.Close();
            }

            return intRetVal;            
        }

        public int FunPubStaReturnExecuteNonQuery(Int32 ProviderId, string ParamStrQuery)
        {
            string[] tmpProviderDetails = FunPriStaGetProviderDetails(ProviderId);
            if (!Boolean.Parse(tmpProviderDetails[2]))
            {
                throw new Exception("Provider is In-Active");
            }
            string strConnLocString = tmpProviderDetails[0];
            DatabaseType databaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), tmpProviderDetails[1]);

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();
            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }

            IDbCommand cmd = ClsDataFactory.CreateCommand(databaseType);
            cmd.CommandText = ParamStrQuery;
            cmd.Connection = objIDbConnection;
            if (objIDbConnection.State == ConnectionState.Closed && objIDbConnection != null)
            {
                objIDbConnection.Open();
            }
            int intRetVal = cmd.ExecuteNonQuery();

            if (objIDbConnection.State == ConnectionState.Open)
            {
                objIDbConnection.Close();
            }
            return intRetVal;
        }

        
        /// <summary>
        /// Runs every query in array order inside one transaction and returns their affected-row
        /// counts in the same order. For example, an update touching three rows and a delete
        /// touching none give [3, 0]. If any query throws, the batch is rolled back, so nothing is
        /// committed unless all of them succeed.
        /// </summary>
        public List<Int32> FunPubStaReturnExecuteNonQuery(string[] ParamStrQuery)
        {
            List<Int32> ints = new List<Int32>();
            string strConnLocString = FunPriStaGetConnectionString();
            DatabaseType databaseType = FunPriStaGetDatabaseType();

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);

                if (objIDbConnection.State == ConnectionState.Closed && objIDbConnection != null)
                {
                    objIDbConnection.Open();
                }
            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }

            IDbCommand objIDbCommand = objIDbConnection.CreateCommand();
            IDbTransaction objIdbTrn = objIDbConnection.BeginTransaction(); 
            objIDbCommand = ClsDataFactory.CreateCommand(databaseType);
            objIDbCommand.Connection = objIDbConnection;
            // The command is tied to this transaction explicitly so that each statement in the
            // loop runs inside it.
            objIDbCommand.Transaction = objIdbTrn;
            try
            {
                for (int i = 0; i < ParamStrQuery.Count(); i++)
                {
                    objIDbCommand.CommandText = ParamStrQuery[i];
                    ints.Add(objIDbCommand.ExecuteNonQuery());                }

                objIdbTrn.Commit();
            }
            catch (Exception exp)
            {
                // A rollback is attempted first. If the rollback itself fails, that failure is
                // thrown in place of the first error.
                try
                {
                    objIdbTrn.Rollback();
                }
                catch (Exception exp1)
                {
                    throw new Exception(exp1.Message.ToString() + exp1.StackTrace.ToString());
                }
                throw new Exception(exp.Message.ToString() + exp.StackTrace.ToString());
            }
            finally
            {
                // The finally block closes the connection after a commit, after a rollback, and
                // when an exception is leaving the method.
                if (objIDbConnection.State == ConnectionState.Open)
                {
                    objIDbConnection.Close();
                }
            }

            return ints;
        }

        /// <summary>
        /// Provider-based form of the transactional batch. The IsActive check runs before any
        /// connection is made, so an inactive provider throws without touching its database.
        /// </summary>
        public List<Int32> FunPubStaReturnExecuteNonQuery(Int32 ProviderId, string[] ParamStrQuery)
        {
            List<Int32> ints = new List<Int32>();

            string[] tmpProviderDetails = FunPriStaGetProviderDetails(ProviderId);
            if (!Boolean.Parse(tmpProviderDetails[2]))
            {
                throw new Exception("Provider is In-Active");
            }
            string strConnLocString = tmpProviderDetails[0];
            DatabaseType databaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), tmpProviderDetails[1]);

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);

                if (objIDbConnection.State == ConnectionState.Closed && objIDbConnection != null)
                {
                    objIDbConnection.Open();
                }
            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }

            IDbCommand objIDbCommand = objIDbConnection.CreateCommand();
            IDbTransaction objIdbTrn = objIDbConnection.BeginTransaction(); 
            objIDbCommand = ClsDataFactory.CreateCommand(databaseType);
            objIDbCommand.Connection = objIDbConnection;
            objIDbCommand.Transaction = objIdbTrn;
            try
            {
                for (int i = 0; i < ParamStrQuery.Count(); i++)
                {
                    objIDbCommand.CommandText = ParamStrQuery[i];
                    ints.Add(objIDbCommand.ExecuteNonQuery()); 
                }

                objIdbTrn.Commit();
            }
            catch (Exception exp)
            {
                try
                {
                    objIdbTrn.Rollback();
                }
                catch (Exception exp1)
                {
                    throw new Exception(exp1.Message.ToString() + exp1.StackTrace.ToString());
                }
                throw new Exception(exp.Message.ToString() + exp.StackTrace.ToString());
            }
            finally
            {
                if (objIDbConnection.State == ConnectionState.Open)
                {
                    objIDbConnection.Close();
                }
            }

            return ints;
        }

        /// <summary>
        /// Lists the tables of the configured database, one row per table. On Oracle, tabs lists
        /// the tables owned by the connecting user; on SQL Server, INFORMATION_SCHEMA.TABLES also
        /// includes views. Only these two database types get a query text.
        /// </summary>
        public IEnumerable<DataRow> FunPubReturnDataSetTableName()
        {
            DataSet objDataSet = new DataSet();

            string strConnLocString = FunPriStaGetConnectionString();
            DatabaseType databaseType = FunPriStaGetDatabaseType();

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();

            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }

            IDbCommand objIDbCommand = ClsDataFactory.CreateCommand(databaseType);
            
            if (databaseType.Equals(DatabaseType.Oracle))
            {
                objIDbCommand.CommandText = "select table_name from tabs";
            }
            else if(databaseType.Equals(DatabaseType.SQLServer))
            {
                objIDbCommand.CommandText = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES";
            }
            else
            {
            }
            
            objIDbCommand.Connection = objIDbConnection;

            (ClsDataFactory.CreateAdapter(objIDbCommand, databaseType)).Fill(objDataSet);

            // The rows come from the first table that Fill created, and AsEnumerable exposes them
            // for LINQ queries.
            return objDataSet.Tables[0].AsEnumerable();
        }

        /// <summary>
        /// This Function is to return the Database Table Names of a provider
        /// </summary>
        /// <param name="ProviderId">Provider whose connection settings are used.</param>
        /// <returns>Table Name</returns>
        public IEnumerable<DataRow> FunPubReturnDataSetTableName(Int32 ProviderId)
        {
            // Same listing as the default-settings overload, but the provider's active flag,
            // connection string and type decide which query text runs.
            DataSet objDataSet = new DataSet();

            string[] tmpProviderDetails = FunPriStaGetProviderDetails(ProviderId);
            if (!Boolean.Parse(tmpProviderDetails[2]))
            {
                throw new Exception("Provider is In-Active");
            }
            string strConnLocString = tmpProviderDetails[0];
            DatabaseType databaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), tmpProviderDetails[1]);

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();

            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }

            IDbCommand objIDbCommand = ClsDataFactory.CreateCommand(databaseType);
            
            if (databaseType.Equals(DatabaseType.Oracle))
            {
                objIDbCommand.CommandText = "select table_name from tabs";
            }
            else if(databaseType.Equals(DatabaseType.SQLServer))
            {
                objIDbCommand.CommandText = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES";
            }
            else 
            {
            }
            
            objIDbCommand.Connection = objIDbConnection;

            (ClsDataFactory.CreateAdapter(objIDbCommand, databaseType)).Fill(objDataSet);

            return objDataSet.Tables[0].AsEnumerable();
        }

        /// <summary>
        /// Lists the column names of ParamTableName. Both sides of the comparison are upper-cased,
        /// so "orders" finds ORDERS. On Oracle, all_tab_columns covers every schema the user can
        /// see, so a table name present in two schemas returns the columns of both.
        /// </summary>
        public IEnumerable<DataRow> FunPubReturnDataSetAllColumn(string ParamTableName)
        {
            DataSet objDataSet = new DataSet();

            string strConnLocString = FunPriStaGetConnectionString();
            DatabaseType databaseType = FunPriStaGetDatabaseType();

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();

            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }

            IDbCommand objIDbCommand = ClsDataFactory.CreateCommand(databaseType);
            
            if (databaseType.Equals(DatabaseType.Oracle))
            {
                objIDbCommand.CommandText = "select column_name from all_tab_columns where upper(table_name) =upper(:TableName)";
            }
            else if(databaseType.Equals(DatabaseType.SQLServer))
            {
                objIDbCommand.CommandText = "select column_name from information_schema.columns where Upper(table_name) = Upper(@TableName)";
            }
            else
            {
            }

            // The name is sent as a bound parameter called TableName, which matches the :TableName
            // or @TableName placeholder of the chosen query text.
            IDbDataParameter objTableNameParam = objIDbCommand.CreateParameter();
            objTableNameParam.ParameterName = "TableName";
            // The cast to object lets ?? choose DBNull.Value for a null name, since a string and
            // DBNull have no common type otherwise. A DBNull value matches no table, so the result
            // then has no rows.
            objTableNameParam.Value = (object)ParamTableName ?? DBNull.Value;
            objIDbCommand.Parameters.Add(objTableNameParam);
            
            objIDbCommand.Connection = objIDbConnection;

            (ClsDataFactory.CreateAdapter(objIDbCommand, databaseType)).Fill(objDataSet);

            return objDataSet.Tables[0].AsEnumerable();
        }

        /// <summary>
        /// This Function is to return the Column Names of a table with provider Id
        /// </summary>
        /// <param name="ProviderId">Provider whose connection settings are used.</param>
        /// <param name="ParamTableName">Table Name</param>
        /// <returns>Column Name</returns>
        public IEnumerable<DataRow> FunPubReturnDataSetAllColumn(Int32 ProviderId, string ParamTableName)
        {
            DataSet objDataSet = new DataSet();

            string[] tmpProviderDetails = FunPriStaGetProviderDetails(ProviderId);
            if (!Boolean.Parse(tmpProviderDetails[2]))
            {
                throw new Exception("Provider is In-Active");
            }
            string strConnLocString = tmpProviderDetails[0];
            DatabaseType databaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), tmpProviderDetails[1]);

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();

            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }

            IDbCommand objIDbCommand = ClsDataFactory.CreateCommand(databaseType);

            if (databaseType.Equals(DatabaseType.Oracle))
            {
                objIDbCommand.CommandText = "select column_name from all_tab_columns where upper(table_name) =upper(:TableName)";
            }
            else if (databaseType.Equals(DatabaseType.SQLServer))
            {
                objIDbCommand.CommandText = "select column_name from information_schema.columns where Upper(table_name) = Upper(@TableName)";
            }
            else
            {
            }

            IDbDataParameter objTableNameParam = objIDbCommand.CreateParameter();
            objTableNameParam.ParameterName = "TableName";
            objTableNameParam.Value = (object)ParamTableName ?? DBNull.Value;
            objIDbCommand.Parameters.Add(objTableNameParam);

            objIDbCommand.Connection = objIDbConnection;

            (ClsDataFactory.CreateAdapter(objIDbCommand, databaseType)).Fill(objDataSet);

            return objDataSet.Tables[0].AsEnumerable();
        }

        /// <summary>
        /// Pairs each table with each of its columns, one row per column. The Oracle text limits
        /// tables to those of the connecting user through tabs and joins on table name alone. The
        /// SQL Server text joins sys.tables, which holds user tables, to information_schema.columns
        /// by name. Access gets no query text.
        /// </summary>
        public IEnumerable<DataRow> FunPubReturnDataSetTableDetails()
        {
            DataSet objDataSet = new DataSet();

            string strConnLocString = FunPriStaGetConnectionString();
            DatabaseType databaseType = FunPriStaGetDatabaseType();

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();

            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }

            IDbCommand objIDbCommand = ClsDataFactory.CreateCommand(databaseType);
            switch (databaseType)
            {
                case DatabaseType.Oracle:
                    objIDbCommand.CommandText = "select tabs.table_name, all_tab_columns.column_name from all_tab_columns join tabs ON tabs.table_name = all_tab_columns.table_name";
                    break;
                case DatabaseType.SQLServer:
                    objIDbCommand.CommandText = "select t.name, c.Column_Name from sys.tables t INNER JOIN information_schema.columns c ON c.Table_Name = t.Name";
                    break;
                case DatabaseType.Access:

                    break;
            }

            objIDbCommand.Connection = objIDbConnection;

            (ClsDataFactory.CreateAdapter(objIDbCommand, databaseType)).Fill(objDataSet);

            return objDataSet.Tables[0].AsEnumerable();
        }

        /// <summary>
        /// This Function is to return available Table List from Database
        /// </summary>
        /// <param name="ProviderId">Provider whose connection settings are used.</param>
        /// <returns>Table List(Table Name,Column Name)</returns>
        public IEnumerable<DataRow> FunPubReturnDataSetTableDetails(Int32 ProviderId)
        {
            // Unlike the default-settings version, this one branches on the provider type. Oracle
            // uses the same join, SQL Server reads every row of information_schema.columns,
            // including view columns, and Excel returns worksheet names with no column name.
            // Access or any other type returns an empty DataTable without opening a connection.
            DataSet objDataSet = new DataSet();

            string[] tmpProviderDetails = FunPriStaGetProviderDetails(ProviderId);
            if (!Boolean.Parse(tmpProviderDetails[2]))
            {
                throw new Exception("Provider is In-Active");
            }
            string strConnLocString = tmpProviderDetails[0];
            DatabaseType databaseType = (DatabaseType)Enum.Parse(typeof(DatabaseType), tmpProviderDetails[1]);
            switch (databaseType)
            {
                case DatabaseType.Oracle:
                    IDbConnection objIDbConnection;
                    try
                    {
                        objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                        objIDbConnection.Open();
                        objIDbConnection.Close();
                    }
                    catch (Exception)
                    {
                        // Here the inner error text is not kept; the message is just "Connection
                        // Failed".
                        throw new Exception("Connection Failed");
                    }

                    IDbCommand objIDbCommand = ClsDataFactory.CreateCommand(databaseType);
                    objIDbCommand.CommandText = "select tabs.table_name, all_tab_columns.column_name from all_tab_columns join tabs ON tabs.table_name = all_tab_columns.table_name";
                    objIDbCommand.Connection = objIDbConnection;

                    (ClsDataFactory.CreateAdapter(objIDbCommand, databaseType)).Fill(objDataSet);
                    // Each case returns directly, so the shared objDataSet is filled by at most
                    // one branch.
                    return objDataSet.Tables[0].AsEnumerable();
                case DatabaseType.SQLServer:
                    IDbConnection objSqlIDbConnection;
                    try
                    {
                        objSqlIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                        objSqlIDbConnection.Open();
                        objSqlIDbConnection.Close();

                    }
                    catch (Exception)
                    {
                        throw new Exception("Connection Failed");
                    }

                    IDbCommand objSqlIDbCommand = ClsDataFactory.CreateCommand(databaseType);
                    objSqlIDbCommand.CommandText = "SELECT TABLE_NAME,COLUMN_NAME FROM information_schema.columns";
                    objSqlIDbCommand.Connection = objSqlIDbConnection;

                    (ClsDataFactory.CreateAdapter(objSqlIDbCommand, databaseType)).Fill(objDataSet);
                    return objDataSet.Tables[0].AsEnumerable();
                case DatabaseType.Excel:
                    // The connection string is handed to OleDb to read worksheet names, and each
                    // name becomes a table_name row. A null result from GetExcelSheetNames would
                    // make ConvertStrArrToDT throw on its loop.
                    return ConvertStrArrToDT(GetExcelSheetNames(strConnLocString)).AsEnumerable();
                case DatabaseType.Access:
                default:
                    return (new DataTable()).AsEnumerable();
            }
        }

        /// <summary>
        /// Runs Sp_Query_Name as a stored procedure on a new Oracle connection and returns the
        /// integer held by the parameter named P_COUNT after the call. paramArray must therefore
        /// contain a parameter with that name that the procedure fills. The value goes through
        /// ToString and Convert.ToInt32, so "12" gives 12. A missing parameter or a non-numeric
        /// value ends in the wrapped exception.
        /// </summary>
        public Int32 FunPubIntExecuteNonQueryWithOutparameter(string Sp_Query_Name, IDbDataParameter[] paramArray, String commandType)
        {

            string RetVal=String.Empty;
            OracleConnection OraCon = new OracleConnection(FunPriStaGetConnectionString());
            int intReval=0;
            OracleCommand OraCmd = new OracleCommand();
            OraCmd.Connection = OraCon;
            try
            {
                OraCon.Open();

                OraCmd.CommandText = Sp_Query_Name;
                OraCmd.Connection = OraCon;
                OraCmd.CommandType = CommandType.StoredProcedure;
                for (int i = 0; i < paramArray.Length; i++)
                {
                    OraCmd.Parameters.Add(paramArray[i]);
                }              

                OraCmd.ExecuteNonQuery();

                intReval = Convert.ToInt32(OraCmd.Parameters["P_COUNT"].Value.ToString());


            }
            catch (Exception exp)
            {
                throw new Exception(exp.Message + exp.StackTrace);
            }
            finally
            {
                // The finally block closes the connection whether the procedure succeeds or fails.
                OraCon.Close();
            }
            return intReval;
        }


        /// <summary>
        /// This Function is to execute Non Query. It does not return any value.
        /// </summary>
        /// <param name="conObj">Connection object</param>
        /// <param name="Sp_Query_Name">Procedure Name or Query.</param>
        /// <param name="paramArray">Array Contains Parameter Array.</param>
        /// <param name="commandType">"SP" for a stored procedure, otherwise text.</param>
        public void FunPubExecuteNonQuery(IDbConnection conObj, string Sp_Query_Name, IDbDataParameter[] paramArray, String commandType)
        {
            // This method neither opens nor closes conObj, so the caller must pass an open
            // connection, such as one from FunPubOpenConnection, and release it with
            // FunPubCloseConnection. That lets several calls share one connection.
            DatabaseType databaseType = FunPriStaGetDatabaseType();

            IDbCommand command = conObj.CreateCommand();
            command = ClsDataFactory.CreateCommand(databaseType);
            command.Connection = conObj;
            for (int i = 0; i < paramArray.Length; i++)
            {
                command.Parameters.Add(paramArray[i]);
            }

            try
            {
                if (commandType == "SP")
                {
                    command.CommandType = CommandType.StoredProcedure;
                }
                else
                {
                    command.CommandType = CommandType.Text;
                }
                command.CommandText = Sp_Query_Name;
                command.ExecuteNonQuery();
            }
            catch (Exception exp)
            {                
                // Errors are rethrown with the message and stack trace joined into one message,
                // and conObj is left in whatever state it was in.
                throw new Exception(exp.Message + exp.StackTrace);
            }
        }

        /// <summary>
        /// Builds a two-column table whose table_name and column_name columns match the Oracle
        /// table-detail query, so worksheet names can be returned through the same
        /// IEnumerable&lt;DataRow&gt; path. Each input string becomes one row with no column name.
        /// An empty array gives a table with both columns and no rows.
        /// </summary>
        private DataTable ConvertStrArrToDT(string[] Str)
        {

            DataTable dt = new DataTable();
            DataColumn dtcol_TableName = new DataColumn("table_name", typeof(string));
            DataColumn dtcol_ColName = new DataColumn("column_name", typeof(string));
            dt.Columns.Add(dtcol_TableName);
            dt.Columns.Add(dtcol_ColName);

            foreach (String strRtnType in Str)
            {
                DataRow dtrow_ColListValue = dt.NewRow();
                dtrow_ColListValue["table_name"] = strRtnType;
                dtrow_ColListValue["column_name"] = null;
                dt.Rows.Add(dtrow_ColListValue);
            }
            return dt;
        }

        /// <summary>
        /// Opens the workbook through OleDb and returns the names of its schema-table entries that
        /// contain "$", which is how the Excel provider marks worksheets, as in "Sheet1$". It
        /// returns null when the provider gives no schema table.
        /// </summary>
        public string[] GetExcelSheetNames(string connString)
        {
            System.Data.OleDb.OleDbConnection objConn = null;
            System.Data.DataTable dt = null;
            try
            {
                objConn = new System.Data.OleDb.OleDbConnection(connString);
                objConn.Open();

                // Get the data table containing the schema
                dt = objConn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Tables, null);

                if (dt == null)
                {
                    return null;
                }

                // The array is sized for every schema row and filled from the front with matches
                // only, so unused slots stay null. Rows "Sheet1$", "MyRange" and "Sheet2$" give
                // ["Sheet1$", "Sheet2$", null], and the filter below trims this to two names.
                string[] excelSheets = new string[dt.Rows.Count];
                int i = 0;

                // Add the sheet name to the string array.
                foreach (System.Data.DataRow row in dt.Rows)
                {
                    if (row["TABLE_NAME"].ToString().Contains("$"))
                    {
                        excelSheets[i] = row["TABLE_NAME"].ToString();
                        i++;
                    }

                }
                List<String> ExcelSheetNameslist = new List<string>();
                foreach (string str in excelSheets)
                {
                    if (!String.IsNullOrEmpty(str))
                    {
                        ExcelSheetNameslist.Add(str);
                    }
                }

                excelSheets = ExcelSheetNameslist.ToArray();
                return excelSheets;
            }
            catch (Exception exp)
            {
                throw new Exception(exp.Message + exp.StackTrace);
            }
            finally
            {
                // Clean up.
                if (objConn != null)
                {
                    // This cleanup runs on every path, including the early null return and the
                    // rethrow.
                    objConn.Close();
                    objConn.Dispose();
                }
                if (dt != null)
                {
                    dt.Dispose();
                }
            }
        }





        /// <summary>
        /// Computes the next integer id as the largest value in ColumnName of TableName plus one,
        /// so a maximum of 41 gives 42. Both names are placed into the SQL text exactly as given,
        /// so each must be a valid identifier for the configured database.
        /// </summary>
        public Int32 FunPubGetNextId(string TableName, String ColumnName)
        {
            string strConnLocString = FunPriStaGetConnectionString();
            DatabaseType databaseType = FunPriStaGetDatabaseType();

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();
            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }

            IDbCommand cmd = ClsDataFactory.CreateCommand(databaseType);
            // For ColumnName "ID" and TableName "ORDERS" the text reads select max(ID) AS Id FROM
            // ORDERS.
            cmd.CommandText = "select max(" + ColumnName + ")" + " AS Id FROM " + TableName;
            cmd.Connection = objIDbConnection;
            if (objIDbConnection.State == ConnectionState.Closed && objIDbConnection != null)
            {
                objIDbConnection.Open();
            }
            // On an empty table MAX returns a database null, which is read as 0 so the first id
            // is 1.
            object objMax = cmd.ExecuteScalar();
            // Convert.ToInt32 accepts the numeric type the provider returns for MAX. A maximum
            // beyond the Int32 range throws OverflowException.
            int intRetVal = Convert.IsDBNull(objMax) ? 0 : Convert.ToInt32(objMax);

            if (objIDbConnection.State == ConnectionState.Open)
            {
                objIDbConnection.Close();
            }

            return intRetVal + 1;

        }

       /// <summary>
       /// This Function executes Non Queries only when the condition query
       /// returns no rows.
       /// </summary>
       /// <param name="ObjStrLocCondQuery">Condition Query to be executed</param>
       /// <param name="ObjLstStrLocQuery">Queries to be executed</param>
       /// <returns>Dictionary{int,List{int}} returns status 
       /// -1 represents Condition query returned rows, nothing executed
       /// 1 Represent Queries executed and No of rows effected
       /// </returns>
        public Dictionary<int, List<int>> FunPubConditionalExecuteNonQuery(string ObjStrLocCondQuery, List<string> ObjLstStrLocQuery)
        {
            // The returned dictionary holds exactly one key. It is -1 with a null list when the
            // condition query found rows, or 1 with one affected-row count per query in list
            // order. For example, two updates touching two and five rows give {1: [2, 5]}.
            Dictionary<int, List<int>> dreturn = new Dictionary<int,List<int>>();
            string strConnLocString = FunPriStaGetConnectionString();
            DatabaseType databaseType = FunPriStaGetDatabaseType();

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();
            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }
            IDbCommand objIDbCommand = ClsDataFactory.CreateCommand(databaseType);
            objIDbCommand.CommandText = ObjStrLocCondQuery;
            objIDbCommand.Connection = objIDbConnection;
            // The connection is opened before Fill, so the adapter leaves it open afterwards and
            // the ExecuteNonQuery calls below reuse it.
            if (objIDbConnection.State == ConnectionState.Closed && objIDbConnection != null)
            {
                objIDbConnection.Open();
            }
            DataSet dst = new DataSet();
            (ClsDataFactory.CreateAdapter(objIDbCommand, databaseType)).Fill(dst);
            // Only the row count of the first result table decides. A single returned row,
            // whatever its values, stops every query in the list from running.
            if (dst.Tables[0].Rows.Count > 0)
            {
                dreturn.Add(-1, null);

                return dreturn;
            }
            List<int> intreturnLst = new List<int>();
            // The queries run one at a time with no transaction. If one throws, those already run
            // keep their effect and no dictionary is returned.
            foreach (var item in ObjLstStrLocQuery)
            {
                objIDbCommand.CommandText = item;
                if (objIDbConnection.State == ConnectionState.Closed && objIDbConnection != null)
                {
                    objIDbConnection.Open();
                }
                intreturnLst.Add( objIDbCommand.ExecuteNonQuery());
            }
            dreturn.Add(1, intreturnLst);

            if (objIDbConnection.State == ConnectionState.Open)
            {
                objIDbConnection.Close();
            }
            return dreturn;
        }

        /// <summary>
        /// Runs each item's update queries only when its condition query finds no rows. The flag
        /// decides whether this happens item by item or as one all-or-nothing pass at the end. An
        /// item whose condition query finds rows is reported with status -1 and a null row list.
        /// </summary>
        public List<ClsConditionalReturn> FunPubConditionalExecuteNonQuery(List<ClsConditionalQuery> ObjDicStrStrLocQueries,bool ObjBoolInsertSatisfiedQueries)
        {
            // The first pass adds one entry per item, in input order. Each entry holds the item's
            // id, a status and a row-count list.
            List<ClsConditionalReturn> dreturn = new List<ClsConditionalReturn>();
            string strConnLocString = FunPriStaGetConnectionString();
            DatabaseType databaseType = FunPriStaGetDatabaseType();

            IDbConnection objIDbConnection;
            try
            {
                objIDbConnection = ClsDataFactory.CreateConnection(strConnLocString, databaseType);
                objIDbConnection.Open();
                objIDbConnection.Close();
            }
            catch (Exception exp)
            {
                throw new Exception("Connection Failed (" + exp.Message.ToString() + ")");
            }
            
            // One command object serves every condition query and update query, and its
            // CommandText is replaced before each execution.
            IDbCommand objIDbCommand = ClsDataFactory.CreateCommand(databaseType);

            foreach (var Item in ObjDicStrStrLocQueries)
            {
                objIDbCommand.Connection = objIDbConnection;
                bool condRowsFound = false;
                // An item whose condition query finds rows is reported with -1 here. Otherwise it
                // goes on like an item with no condition query.
                if (Item.PropPubStrCondQuery != null)
                {
                    objIDbCommand.CommandText = Item.PropPubStrCondQuery;
                    if (objIDbConnection.State == ConnectionState.Closed && objIDbConnection != null)
                    {
                        objIDbConnection.Open();
                    }
                    DataSet dst = new DataSet();
                    (ClsDataFactory.CreateAdapter(objIDbCommand, databaseType)).Fill(dst);
                    // Any row in the first result table counts as found, and the item's updates
                    // are then skipped whatever the flag says.
                    if (dst.Tables[0].Rows.Count > 0)
                    {
                        condRowsFound = true;
                        dreturn.Add(new ClsConditionalReturn() 
                                    {
                                        PropPubStrQueryId= Item.PropPubStrQueryId,
                                        PropPubIntQueryStatus = -1, 
                                        PropPubIntNoOfRowsAffected=null
                                    });
                    }
                }
                if (!condRowsFound)
                {
                    List<int> Lstint = new List<int>();
                    // When the flag is true, the item's updates run at once, and it is reported
                    // with status 1 and its row counts.
                    if (ObjBoolInsertSatisfiedQueries)
                    {
                        foreach (var ExecQuery in Item.PropPubStrExeQuery)
                        {
                            objIDbCommand.CommandText = ExecQuery;
                            if (objIDbConnection.State == ConnectionState.Closed && objIDbConnection != null)
                            {
                                objIDbConnection.Open();
                            }
                            Lstint.Add(objIDbCommand.ExecuteNonQuery());
                        }
                        dreturn.Add(new ClsConditionalReturn() { PropPubStrQueryId = Item.PropPubStrQueryId, PropPubIntQueryStatus = 1, PropPubIntNoOfRowsAffected = Lstint });
                    }
                    else
                    {
                        // Status 0 marks an item whose updates wait for the final
                        // pass. Its row list stays empty because nothing has run yet.
                        dreturn.Add(new ClsConditionalReturn()
                        {
                            PropPubStrQueryId = Item.PropPubStrQueryId,
                            PropPubIntQueryStatus =0 ,
                            PropPubIntNoOfRowsAffected = Lstint
                        });
                    }
                }
            }
            if (!ObjBoolInsertSatisfiedQueries)
            {
                List<ClsConditionalReturn> Result1return = new List<ClsConditionalReturn>();
                // Every entry has status 0 exactly when no condition query found rows. For three
                // clear items the list is [0, 0, 0], and all updates run here to give three
                // entries with status 1. With [0, -1, 0] nothing runs, and that list is returned
                // unchanged. An empty input list also passes this test and yields an empty result.
                if (dreturn.Where(dr => dr.PropPubIntQueryStatus == 0).Count() == dreturn.Count)
                {
                    // The final pass walks the input list again, not the status list, and runs
                    // every item's updates in order. No transaction is used, so a throw midway
                    // leaves earlier updates applied.
                    foreach (var Item in ObjDicStrStrLocQueries)
                    {
                        List<int> Lstint = new List<int>();
                        foreach (var ExecQuery in Item.PropPubStrExeQuery)
                        {
                            objIDbCommand.CommandText = ExecQuery;
                            if (objIDbConnection.State == ConnectionState.Closed && objIDbConnection != null)
                            {
                                objIDbConnection.Open();
                            }
                            Lstint.Add(objIDbCommand.ExecuteNonQuery());
                        }
                        Result1return.Add(new ClsConditionalReturn()
                        {
                            PropPubStrQueryId = Item.PropPubStrQueryId,
                            PropPubIntQueryStatus = 1,
                            PropPubIntNoOfRowsAffected = Lstint
                        });

                    }
                    if (objIDbConnection.State == ConnectionState.Open)
                    {
                        objIDbConnection.Close();
                    }
                    // This list is built fresh, so the status-0 entries from the first pass are
                    // not part of the result.
                    return Result1return;
                }

            }
            
            // Reached when the flag is true, or when some condition query found rows. The returned
            // list then holds the entries gathered above.
            if (objIDbConnection.State == ConnectionState.Open)
            {
                objIDbConnection.Close();
            }
            return dreturn;
        }
    }
}
