// Stand-in for Oracle's managed client (Oracle.ManagedDataAccess): runs on Npgsql against a local PostgreSQL.
// Reader, data adapter and ref cursor.
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Npgsql;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;

namespace Oracle.ManagedDataAccess.Client
{
    /// <summary>Reads an Npgsql result (text SQL) or fetched rows (procedures, ref cursors). Column names
    /// come back upper-case where PostgreSQL folded them to lower case, as Oracle gives them; a quoted
    /// mixed-case alias stays as written. A PostgreSQL date (DateOnly in Npgsql) reads as DateTime, like
    /// Oracle's DATE. Typed getters convert, as Oracle's NUMBER reads as any number.</summary>
    public sealed class OracleDataReader : DbDataReader
    {
        private readonly DbDataReader inner;

        internal OracleDataReader(DbDataReader inner) => this.inner = inner;

        internal static string Fix(string name) => name == name.ToLowerInvariant() ? name.ToUpperInvariant() : name;

        /// <summary>Copies a result into a DataTable with the Oracle-style column names.</summary>
        internal static DataTable Load(DbDataReader npgsqlReader)
        {
            var reader = new OracleDataReader(npgsqlReader);
            var table = new DataTable();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = Fix(reader.GetName(i)), unique = name;
                for (int n = 1; table.Columns.Contains(unique); n++) unique = name + n;
                table.Columns.Add(unique, reader.GetFieldType(i));
            }
            var values = new object[reader.FieldCount];
            while (reader.Read()) { reader.GetValues(values); table.Rows.Add(values); }
            return table;
        }

        public override string GetName(int ordinal) => Fix(inner.GetName(ordinal));

        public override int GetOrdinal(string name)
        {
            for (int i = 0; i < FieldCount; i++) if (GetName(i) == name) return i;
            for (int i = 0; i < FieldCount; i++) if (string.Equals(GetName(i), name, StringComparison.OrdinalIgnoreCase)) return i;
            throw new IndexOutOfRangeException(name);
        }

        public override DataTable GetSchemaTable()
        {
            var schema = inner.GetSchemaTable();
            if (schema != null)
                foreach (DataRow row in schema.Rows)
                {
                    row["ColumnName"] = Fix((string)row["ColumnName"]);
                    if (row["DataType"] is Type t && t == typeof(DateOnly)) row["DataType"] = typeof(DateTime);
                }
            return schema;
        }

        public override bool Read()
        {
            try { return inner.Read(); }
            catch (NpgsqlException e) { throw new OracleException(e); }
        }

        public override bool NextResult()
        {
            try { return inner.NextResult(); }
            catch (NpgsqlException e) { throw new OracleException(e); }
        }

        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override int Depth => inner.Depth;
        public override int FieldCount => inner.FieldCount;
        public override bool HasRows => inner.HasRows;
        public override bool IsClosed => inner.IsClosed;
        public override int RecordsAffected => inner.RecordsAffected;
        public override void Close() => inner.Close();
        public override IEnumerator GetEnumerator() => new DbEnumerator(this);
        public override string GetDataTypeName(int ordinal) => inner.GetDataTypeName(ordinal);
        public override Type GetFieldType(int ordinal) =>
            inner.GetFieldType(ordinal) is var t && t == typeof(DateOnly) ? typeof(DateTime) : t;
        public override object GetValue(int ordinal) =>
            inner.GetValue(ordinal) is var v && v is DateOnly d ? d.ToDateTime(TimeOnly.MinValue) : v;

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }
        public override bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override Guid GetGuid(int ordinal) => inner.GetGuid(ordinal);

        private static readonly IFormatProvider Inv = CultureInfo.InvariantCulture;
        public override bool GetBoolean(int ordinal) => Convert.ToBoolean(GetValue(ordinal), Inv);
        public override byte GetByte(int ordinal) => Convert.ToByte(GetValue(ordinal), Inv);
        public override char GetChar(int ordinal) => Convert.ToChar(GetValue(ordinal), Inv);
        public override DateTime GetDateTime(int ordinal) => Convert.ToDateTime(GetValue(ordinal), Inv);
        public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal), Inv);
        public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal), Inv);
        public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal), Inv);
        public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal), Inv);
        public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal), Inv);
        public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal), Inv);
        public override string GetString(int ordinal) => Convert.ToString(GetValue(ordinal), Inv);

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>DbDataAdapter over an OracleCommand: Fill(DataTable), Fill(DataSet), Fill(DataSet, name)
    /// as DbDataAdapter does them (opening and closing a closed connection; one table per result), and
    /// Fill(DataTable, OracleRefCursor), which loads a ref cursor's rows without running the command.</summary>
    public sealed class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter(OracleCommand selectCommand) => SelectCommand = selectCommand;

        public new OracleCommand SelectCommand
        {
            get => (OracleCommand)base.SelectCommand;
            set => base.SelectCommand = value;
        }

        public int Fill(DataTable dataTable, OracleRefCursor refCursor)
        {
            dataTable.Load(refCursor.GetDataReader());
            return dataTable.Rows.Count;
        }
    }
}

namespace Oracle.ManagedDataAccess.Types
{
    /// <summary>Value of a RefCursor output parameter after the procedure ran: its rows.</summary>
    public sealed class OracleRefCursor
    {
        private readonly DataTable rows;

        internal OracleRefCursor(DataTable rows) => this.rows = rows;

        public OracleDataReader GetDataReader() => new OracleDataReader(rows.CreateDataReader());
    }
}
