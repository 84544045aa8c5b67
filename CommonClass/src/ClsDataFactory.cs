/*
 * Builds ADO.NET provider objects for a DatabaseType: Oracle and SQLServer get their own client
 * classes, and every other value gets OleDb. Callers choose the provider once and receive it
 * through the shared IDbConnection, IDbCommand and DbDataAdapter types. A command and its adapter
 * must come from the same DatabaseType, because CreateAdapter casts the command to that provider's
 * concrete class.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using Oracle.ManagedDataAccess.Client;

namespace CommonClass
{
    /// <summary>
    /// Creates the connection, command and adapter of the client that serves each DatabaseType.
    /// </summary>
    public static class ClsDataFactory
    {
        public static IDbConnection CreateConnection(string connectionString, DatabaseType databaseType)
        {
            switch (databaseType)
            {
                case DatabaseType.Oracle:
                    return new OracleConnection(connectionString);
                case DatabaseType.SQLServer:
                    return new SqlConnection(connectionString);
                // Any value other than Oracle or SQLServer, including an undefined enum value,
                // opens an OleDb connection.
                default:
                    return new OleDbConnection(connectionString);
            }
        }

        public static IDbCommand CreateCommand(DatabaseType databaseType)
        {
            switch (databaseType)
            {
                case DatabaseType.Oracle:
                    return new OracleCommand();
                case DatabaseType.SQLServer:
                    return new SqlCommand();
                default:
                    return new OleDbCommand();
            }
        }

        /// <summary>
        /// The command must be the one CreateCommand returned for this same databaseType.
        /// </summary>
        public static DbDataAdapter CreateAdapter(IDbCommand command, DatabaseType databaseType)
        {
            switch (databaseType)
            {
                case DatabaseType.Oracle:
                    // An explicit cast of a command from another provider throws
                    // InvalidCastException, and so does the same cast in the branches below.
                    return new OracleDataAdapter((OracleCommand)command);
                case DatabaseType.SQLServer:
                    return new SqlDataAdapter((SqlCommand)command);
                default:
                    return new OleDbDataAdapter((OleDbCommand)command);
            }
        }
    }
}
