// Stand-in for Oracle's managed client (Oracle.ManagedDataAccess): runs on Npgsql against a local PostgreSQL.
// Commands: text SQL with :name parameters, and stored procedures as PostgreSQL functions.
using System.Data;
using System.Data.Common;
using System.Text;
using Npgsql;
using Oracle.ManagedDataAccess.Types;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleCommand : DbCommand
    {
        private readonly OracleParameterCollection parameters = new();

        public OracleCommand() { }
        public OracleCommand(string commandText) => CommandText = commandText;
        public OracleCommand(string commandText, OracleConnection connection) { CommandText = commandText; Connection = connection; }

        public override string CommandText { get; set; } = "";
        public override int CommandTimeout { get; set; }              // 0: no limit, as in Oracle
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new OracleConnection Connection { get; set; }
        public new OracleParameterCollection Parameters => parameters;

        protected override DbConnection DbConnection { get => Connection; set => Connection = (OracleConnection)value; }
        protected override DbParameterCollection DbParameterCollection => parameters;
        // Kept for callers that set it; the connection's open transaction is used in any case.
        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => new OracleParameter();

        public new OracleDataReader ExecuteReader() => (OracleDataReader)ExecuteDbDataReader(CommandBehavior.Default);

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            if (CommandType == CommandType.StoredProcedure)
                return new OracleDataReader(new DataTableReader(RunProcedure().ToArray()));
            try { return new OracleDataReader(TextCommand().ExecuteReader(behavior)); }
            catch (NpgsqlException e) { throw new OracleException(e); }
        }

        public override int ExecuteNonQuery()
        {
            if (CommandType == CommandType.StoredProcedure) { RunProcedure(); return -1; }
            try { return TextCommand().ExecuteNonQuery(); }
            catch (NpgsqlException e) { throw new OracleException(e); }
        }

        public override object ExecuteScalar()
        {
            if (CommandType == CommandType.StoredProcedure)
            {
                var first = RunProcedure()[0];
                return first.Rows.Count > 0 && first.Columns.Count > 0 ? first.Rows[0][0] : null;
            }
            try { return TextCommand().ExecuteScalar(); }
            catch (NpgsqlException e) { throw new OracleException(e); }
        }

        private NpgsqlCommand Pg(string sql) =>
            new NpgsqlCommand(sql, Connection.Inner) { CommandTimeout = CommandTimeout };

        /// <summary>Text SQL: each :name becomes a positional $n. Oracle binds by position by default: when
        /// the SQL has as many placeholders as there are input parameters, the n-th placeholder takes the
        /// n-th parameter (so ":d AND :d" with two parameters takes both, as in Oracle); otherwise each
        /// placeholder takes the parameter of its name (case-insensitive, leading ':' ignored).</summary>
        private NpgsqlCommand TextCommand()
        {
            var names = new List<string>();
            var command = Pg(Translate(CommandText, names));
            var inputs = parameters.Items.Where(p => p.IsInput).ToList();
            for (int i = 0; i < names.Count; i++)
            {
                var p = names.Count == inputs.Count ? inputs[i]
                    : inputs.FirstOrDefault(x => string.Equals(x.Name, names[i], StringComparison.OrdinalIgnoreCase))
                      ?? throw new OracleException("not all variables bound: no parameter for :" + names[i]);
                command.Parameters.Add(p.ToNpgsql());
            }
            return command;
        }

        /// <summary>Replaces :name (outside '…' literals, "…" names and comments; not '::' or ':=') by $1, $2, …
        /// and collects the names in order of appearance.</summary>
        internal static string Translate(string sql, List<string> names)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                int end = c switch
                {
                    '\'' or '"' => sql.IndexOf(c, i + 1),
                    '-' when At(sql, i, "--") => sql.IndexOf('\n', i),
                    '/' when At(sql, i, "/*") => sql.IndexOf("*/", i + 2, StringComparison.Ordinal) + 1,
                    _ => -2
                };
                if (end != -2)
                {
                    end = end <= 0 ? sql.Length - 1 : end;
                    sb.Append(sql, i, end - i + 1);
                    i = end;
                }
                else if (c == ':' && i + 1 < sql.Length && IsNameChar(sql[i + 1]) && (i == 0 || sql[i - 1] != ':'))
                {
                    int j = i + 1;
                    while (j < sql.Length && (IsNameChar(sql[j]) || sql[j] == '$' || sql[j] == '#')) j++;
                    names.Add(sql.Substring(i + 1, j - i - 1));
                    sb.Append('$').Append(names.Count);
                    i = j - 1;
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        private static bool At(string s, int i, string token) => string.CompareOrdinal(s, i, token, 0, token.Length) == 0;
        private static bool IsNameChar(char c) => char.IsLetterOrDigit(c) || c == '_';

        /// <summary>Stored procedure: SELECT * FROM name($1, …) with the input parameters in the order added.
        /// If the function returns refcursors (SETOF refcursor, one per RefCursor parameter), each is
        /// fetched, inside a transaction, as one result; otherwise its rows (RETURNS TABLE) are the one
        /// result. The RefCursor parameters get the results in order; any other output parameter takes
        /// the first row's column of its name (DBNull without a row), and that column is left out of the
        /// rows the cursor gives.</summary>
        private List<DataTable> RunProcedure()
        {
            var inputs = parameters.Items.Where(p => p.IsInput).ToList();
            var command = Pg($"SELECT * FROM {CommandText}({string.Join(", ", inputs.Select((_, i) => "$" + (i + 1)))})");
            foreach (var p in inputs) command.Parameters.Add(p.ToNpgsql());

            var results = new List<DataTable>();
            bool cursors;
            var ownTransaction = Connection.Transaction == null ? Connection.Inner.BeginTransaction() : null;
            try
            {
                var cursorNames = new List<string>();
                using (var reader = command.ExecuteReader())
                {
                    cursors = reader.FieldCount == 1 && reader.GetDataTypeName(0) == "refcursor";
                    if (cursors) while (reader.Read()) cursorNames.Add(reader.GetString(0));
                    else results.Add(OracleDataReader.Load(reader));
                }
                foreach (string name in cursorNames)
                    using (var reader = Pg($"FETCH ALL FROM \"{name.Replace("\"", "\"\"")}\"").ExecuteReader())
                        results.Add(OracleDataReader.Load(reader));
                ownTransaction?.Commit();
            }
            catch (NpgsqlException e)
            {
                ownTransaction?.Rollback();
                throw new OracleException(e);
            }
            finally { ownTransaction?.Dispose(); }

            foreach (var p in parameters.Items.Where(p => p.OracleDbType != OracleDbType.RefCursor && p.Direction != ParameterDirection.Input))
            {
                var table = results.FirstOrDefault(t => t.Columns.Contains(p.Name));
                p.SetOutput(table != null && table.Rows.Count > 0 ? table.Rows[0][p.Name] : DBNull.Value);
                if (table != null && !cursors) table.Columns.Remove(p.Name);
            }
            var refCursors = parameters.Items.Where(p => p.OracleDbType == OracleDbType.RefCursor).ToList();
            for (int i = 0; i < refCursors.Count; i++)
                refCursors[i].Value = new OracleRefCursor(i < results.Count ? results[i] : new DataTable());
            if (results.Count == 0) results.Add(new DataTable());
            return results;
        }
    }
}
