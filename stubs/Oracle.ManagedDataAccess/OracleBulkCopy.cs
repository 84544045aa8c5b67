// Stand-in for Oracle's managed client (Oracle.ManagedDataAccess): runs on Npgsql against a local PostgreSQL.
// Bulk copy of a DataTable into a table, as parameterised INSERTs.
using System.Data;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleBulkCopyOptions { Default }

    public sealed class OracleBulkCopyColumnMappingCollection
    {
        internal List<(string Source, string Destination)> Items { get; } = new();

        public void Add(string sourceColumn, string destinationColumn) => Items.Add((sourceColumn, destinationColumn));
    }

    public sealed class OracleBulkCopy : IDisposable
    {
        private readonly OracleConnection connection;

        public OracleBulkCopy(OracleConnection connection) => this.connection = connection;
        public OracleBulkCopy(OracleConnection connection, OracleBulkCopyOptions options) : this(connection) { }

        public string DestinationTableName { get; set; }
        public int BulkCopyTimeout { get; set; }
        public OracleBulkCopyColumnMappingCollection ColumnMappings { get; } = new();

        /// <summary>Inserts every row: through the column mappings (source column name → destination
        /// column), or without mappings by ordinal (source column n → the table's n-th column). Values go
        /// as for parameters; a string bound for a date/timestamp column is read day-first first. All rows
        /// in one transaction (the connection's, if one is open).</summary>
        public void WriteToServer(DataTable table)
        {
            var npg = connection.Inner;
            var ownTransaction = connection.Transaction == null ? npg.BeginTransaction() : null;
            try
            {
                var destination = new List<(string Name, bool IsDate)>();
                using (var columns = new NpgsqlCommand("SELECT column_name, data_type FROM information_schema.columns " +
                    "WHERE table_schema = current_schema() AND upper(table_name) = upper($1) ORDER BY ordinal_position", npg))
                {
                    columns.Parameters.Add(new NpgsqlParameter { Value = DestinationTableName });
                    using var reader = columns.ExecuteReader();
                    while (reader.Read())
                        destination.Add((reader.GetString(0), reader.GetString(1).StartsWith("date") || reader.GetString(1).StartsWith("timestamp")));
                }

                bool byName = ColumnMappings.Items.Count > 0;
                var sources = byName ? ColumnMappings.Items.Select(m => table.Columns[m.Source]).ToList()
                                     : table.Columns.Cast<DataColumn>().ToList();
                var isDate = byName
                    ? ColumnMappings.Items.Select(m => destination.Any(d => d.IsDate && string.Equals(d.Name, m.Destination, StringComparison.OrdinalIgnoreCase))).ToList()
                    : sources.Select((_, i) => i < destination.Count && destination[i].IsDate).ToList();
                string columnList = byName ? "(" + string.Join(", ", ColumnMappings.Items.Select(m => m.Destination)) + ")" : "";
                string values = string.Join(", ", sources.Select((_, i) => "$" + (i + 1)));

                using var insert = new NpgsqlCommand($"INSERT INTO {DestinationTableName} {columnList} VALUES ({values})", npg)
                    { CommandTimeout = BulkCopyTimeout };
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState == DataRowState.Deleted) continue;
                    insert.Parameters.Clear();
                    for (int i = 0; i < sources.Count; i++) insert.Parameters.Add(OracleParameter.ToNpgsql(row[sources[i]], isDate[i]));
                    insert.ExecuteNonQuery();
                }
                ownTransaction?.Commit();
            }
            catch (NpgsqlException e)
            {
                ownTransaction?.Rollback();
                throw new OracleException(e);
            }
            finally { ownTransaction?.Dispose(); }
        }

        public void Dispose() { }
    }
}
