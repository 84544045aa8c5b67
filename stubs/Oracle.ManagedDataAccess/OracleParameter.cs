// Stand-in for Oracle's managed client (Oracle.ManagedDataAccess): runs on Npgsql against a local PostgreSQL.
// Parameters, their collection, and how their values are sent to PostgreSQL.
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Npgsql;
using NpgsqlTypes;

namespace Oracle.ManagedDataAccess.Client
{
    /// <summary>
    /// Only these nine members of Oracle's OracleDbType are present here.
    /// </summary>
    public enum OracleDbType { Boolean, Date, Decimal, Double, Int16, Int32, NVarchar2, RefCursor, Varchar2 }

    public sealed class OracleParameter : DbParameter
    {
        public OracleParameter() { }
        public OracleParameter(string parameterName, OracleDbType type) { ParameterName = parameterName; OracleDbType = type; }
        public OracleParameter(string parameterName, object value) { ParameterName = parameterName; Value = value; }

        public OracleDbType OracleDbType { get; set; } = OracleDbType.Varchar2;
        /// <summary>
        /// DbType and OracleDbType are kept apart here, so setting one leaves the other as it was.
        /// In Oracle's client, setting either one also sets the other.
        /// </summary>
        public override DbType DbType { get; set; } = DbType.String;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; } = "";
        /// <summary>
        /// Size is stored but never read when the value is sent or an output is set. Oracle's
        /// client uses it to size string and output bindings.
        /// </summary>
        public override int Size { get; set; }
        public override string SourceColumn { get; set; } = "";
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() => DbType = DbType.String;

        /// <summary>Name without Oracle's optional leading ':'.</summary>
        internal string Name => ParameterName.TrimStart(':');
        internal bool IsInput => OracleDbType != OracleDbType.RefCursor
            && (Direction == ParameterDirection.Input || Direction == ParameterDirection.InputOutput);

        internal NpgsqlParameter ToNpgsql() => ToNpgsql(Value, OracleDbType == OracleDbType.Date);

        /// <summary>Oracle converts values implicitly, PostgreSQL does not. So every value goes as text of
        /// type 'unknown', and PostgreSQL reads it as whatever the place it is used in needs (numeric
        /// column, date column, function argument…). Oracle's '' is NULL. Dates go in ISO form; a string
        /// bound to a date (Date parameter, date column) is read day-first first (dd/MM/yyyy, dd-MMM-yyyy).</summary>
        internal static NpgsqlParameter ToNpgsql(object value, bool isDate)
        {
            object text = value switch
            {
                null or DBNull => DBNull.Value,
                string s when s.Length == 0 => DBNull.Value,
                string s when isDate && ParseDate(s) is DateTime d => Iso(d),
                string s => s,
                DateTime d => Iso(d),
                bool b => b ? "1" : "0",
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString()
            };
            return new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = text };
        }

        private static readonly string[] DayFirst =
            { "dd/MM/yyyy", "dd/MM/yyyy HH:mm:ss", "dd-MM-yyyy", "dd-MM-yyyy HH:mm:ss", "dd-MMM-yyyy", "dd-MMM-yy", "dd-MMM-yyyy HH:mm:ss" };

        private static DateTime? ParseDate(string s) =>
            DateTime.TryParseExact(s.Trim(), DayFirst, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
            || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : null;

        private static string Iso(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture);

        /// <summary>An output value read from a result row, turned into the .NET type of the declared OracleDbType.</summary>
        internal void SetOutput(object value)
        {
            Type type = OracleDbType switch
            {
                OracleDbType.Boolean => typeof(bool),
                OracleDbType.Date => typeof(DateTime),
                OracleDbType.Decimal => typeof(decimal),
                OracleDbType.Double => typeof(double),
                OracleDbType.Int16 => typeof(short),
                OracleDbType.Int32 => typeof(int),
                _ => typeof(string)
            };
            Value = value is DBNull ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    public sealed class OracleParameterCollection : DbParameterCollection
    {
        private readonly List<OracleParameter> items = new();

        internal IReadOnlyList<OracleParameter> Items => items;

        public OracleParameter Add(OracleParameter parameter) { items.Add(parameter); return parameter; }
        public OracleParameter Add(string name, OracleDbType type) => Add(new OracleParameter(name, type));
        public OracleParameter Add(string name, OracleDbType type, ParameterDirection direction) =>
            Add(new OracleParameter(name, type) { Direction = direction });
        public OracleParameter Add(string name, object value) => Add(new OracleParameter(name, value));

        public new OracleParameter this[int index] { get => items[index]; set => items[index] = value; }
        public new OracleParameter this[string name] { get => items[IndexOf(name)]; set => items[IndexOf(name)] = value; }

        public override int Count => items.Count;
        public override object SyncRoot => items;
        public override int Add(object value) { items.Add((OracleParameter)value); return items.Count - 1; }
        public override void AddRange(Array values) { foreach (object v in values) Add(v); }
        public override void Clear() => items.Clear();
        public override bool Contains(object value) => items.Contains(value as OracleParameter);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => items.GetEnumerator();
        public override int IndexOf(object value) => items.IndexOf(value as OracleParameter);
        public override int IndexOf(string parameterName) =>
            items.FindIndex(p => string.Equals(p.Name, parameterName.TrimStart(':'), StringComparison.OrdinalIgnoreCase));
        public override void Insert(int index, object value) => items.Insert(index, (OracleParameter)value);
        public override void Remove(object value) => items.Remove(value as OracleParameter);
        public override void RemoveAt(int index) => items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => items.RemoveAt(IndexOf(parameterName));
        protected override DbParameter GetParameter(int index) => items[index];
        protected override DbParameter GetParameter(string parameterName) => this[parameterName];
        protected override void SetParameter(int index, DbParameter value) => items[index] = (OracleParameter)value;
        protected override void SetParameter(string parameterName, DbParameter value) => this[parameterName] = (OracleParameter)value;
    }
}
