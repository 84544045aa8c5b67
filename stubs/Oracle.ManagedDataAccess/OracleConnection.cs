// Stand-in for Oracle's managed client (Oracle.ManagedDataAccess): runs on Npgsql against a local PostgreSQL.
// Connection, transaction and exception.
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    /// <summary>The connection string is an Npgsql one (Host=127.0.0.1;…), used as is except that
    /// pg_catalog is put last in the search path, so the Oracle-compatible functions of
    /// oracle_compat.sql (public.to_date) come before PostgreSQL's own of the same name.</summary>
    public sealed class OracleConnection : DbConnection
    {
        private string connectionString;
        internal NpgsqlConnection Inner { get; private set; }
        internal OracleTransaction Transaction { get; set; }

        public OracleConnection(string connectionString) => ConnectionString = connectionString;

        public override string ConnectionString
        {
            get => connectionString;
            set
            {
                connectionString = value;
                var b = new NpgsqlConnectionStringBuilder(value);
                if (b.SearchPath == null || !b.SearchPath.Contains("pg_catalog"))
                    b.SearchPath = (string.IsNullOrEmpty(b.SearchPath) ? "\"$user\", public" : b.SearchPath) + ", pg_catalog";
                Inner = new NpgsqlConnection(b.ConnectionString);
            }
        }

        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;

        public override void Open()
        {
            try { Inner.Open(); }
            catch (NpgsqlException e) { throw new OracleException(e); }
        }

        public override void Close()
        {
            Transaction = null;
            Inner.Close();
        }

        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);

        public new OracleTransaction BeginTransaction() => (OracleTransaction)BeginDbTransaction(IsolationLevel.Unspecified);

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            try { return Transaction = new OracleTransaction(this, Inner.BeginTransaction(isolationLevel)); }
            catch (NpgsqlException e) { throw new OracleException(e); }
        }

        public new OracleCommand CreateCommand() => new OracleCommand { Connection = this };
        protected override DbCommand CreateDbCommand() => CreateCommand();

        protected override void Dispose(bool disposing)
        {
            if (disposing) { Transaction = null; Inner.Dispose(); }
            base.Dispose(disposing);
        }
    }

    /// <summary>Wraps an NpgsqlTransaction. While it is open, every command on its connection runs in it
    /// (as Oracle enlists them implicitly; Npgsql does the same per connection).</summary>
    public sealed class OracleTransaction : DbTransaction
    {
        private readonly OracleConnection connection;
        private readonly NpgsqlTransaction inner;

        internal OracleTransaction(OracleConnection connection, NpgsqlTransaction inner)
        {
            this.connection = connection;
            this.inner = inner;
        }

        protected override DbConnection DbConnection => connection;
        public override IsolationLevel IsolationLevel => inner.IsolationLevel;

        public override void Commit() => End(inner.Commit);
        public override void Rollback() => End(inner.Rollback);

        private void End(Action action)
        {
            try { action(); }
            catch (NpgsqlException e) { throw new OracleException(e); }
            finally { if (connection.Transaction == this) connection.Transaction = null; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (connection.Transaction == this) connection.Transaction = null;
                inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>Every Npgsql/PostgreSQL error reaches the caller as an OracleException with
    /// PostgreSQL's message.</summary>
    public sealed class OracleException : DbException
    {
        internal OracleException(NpgsqlException inner)
            : base(inner is PostgresException pg ? $"{pg.SqlState}: {pg.MessageText}" : inner.Message, inner) { }
        internal OracleException(string message) : base(message) { }
    }
}
