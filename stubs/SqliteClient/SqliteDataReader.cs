// Stand-in for Mono.Data.SqliteClient (the old Mono SQLite client): the data reader. Holds the rows of the first
// result set, read to the end when the command ran, so the command and connection stay free while it is open.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace Mono.Data.SqliteClient
{
    public class SqliteDataReader : IDataReader
    {
        readonly string[] _names;
        readonly Type[] _types;
        readonly string[] _typeNames;
        readonly List<object[]> _rows = new List<object[]>();
        int _pos = -1;

        internal SqliteDataReader(DbDataReader r)
        {
            var n = r.FieldCount;
            _names = new string[n]; _types = new Type[n]; _typeNames = new string[n];
            for (var i = 0; i < n; i++) { _names[i] = r.GetName(i); _types[i] = r.GetFieldType(i); _typeNames[i] = r.GetDataTypeName(i); }
            while (r.Read()) { var row = new object[n]; r.GetValues(row); _rows.Add(row); }
            RecordsAffected = r.RecordsAffected;
        }

        object Value(int i)
        {
            if (IsClosed) throw new InvalidOperationException("The reader is closed.");
            if (_pos < 0 || _pos >= _rows.Count) throw new InvalidOperationException("No current row.");
            return _rows[_pos][i];
        }
        T As<T>(int i)
        {
            var v = Value(i);
            if (v is DBNull) throw new InvalidCastException("Column " + i + " is NULL.");
            return v is T t ? t : (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
        }

        public bool Read() => !IsClosed && ++_pos < _rows.Count;
        public bool NextResult() => false;
        public void Close() => IsClosed = true;
        public void Dispose() => Close();
        public bool IsClosed { get; private set; }
        public int Depth => 0;
        public int RecordsAffected { get; }
        public int FieldCount => _names.Length;
        /// <summary>
        /// Throws in this stub, whereas the Mono client's reader returns a table describing the
        /// columns.
        /// </summary>
        public DataTable GetSchemaTable() => throw new NotSupportedException();
        public object this[int i] => GetValue(i);
        public object this[string name] => GetValue(GetOrdinal(name));
        public string GetName(int i) => _names[i];
        public int GetOrdinal(string name)
        {
            var i = Array.FindIndex(_names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            return i >= 0 ? i : throw new IndexOutOfRangeException(name);
        }
        public Type GetFieldType(int i) => _types[i];
        public string GetDataTypeName(int i) => _typeNames[i];
        public object GetValue(int i) => Value(i);
        public int GetValues(object[] values)
        {
            var n = Math.Min(values.Length, FieldCount);
            for (var i = 0; i < n; i++) values[i] = Value(i);
            return n;
        }
        public bool IsDBNull(int i) => Value(i) is DBNull;
        public string GetString(int i) => As<string>(i);
        public bool GetBoolean(int i) => As<bool>(i);
        public byte GetByte(int i) => As<byte>(i);
        public char GetChar(int i) => As<char>(i);
        public short GetInt16(int i) => As<short>(i);
        public int GetInt32(int i) => As<int>(i);
        public long GetInt64(int i) => As<long>(i);
        public float GetFloat(int i) => As<float>(i);
        public double GetDouble(int i) => As<double>(i);
        public decimal GetDecimal(int i) => As<decimal>(i);
        public DateTime GetDateTime(int i) => As<DateTime>(i);
        public Guid GetGuid(int i) { var v = Value(i); return v is Guid g ? g : v is byte[] b ? new Guid(b) : Guid.Parse(As<string>(i)); }
        public IDataReader GetData(int i) => throw new NotSupportedException();
        public long GetBytes(int i, long offset, byte[] buffer, int bufferOffset, int length) => Copy((byte[])Value(i), offset, buffer, bufferOffset, length);
        public long GetChars(int i, long offset, char[] buffer, int bufferOffset, int length) => Copy(GetString(i).ToCharArray(), offset, buffer, bufferOffset, length);
        static long Copy<T>(T[] src, long offset, T[] dst, int dstOffset, int length)
        {
            if (dst == null) return src.Length;
            var n = (int)Math.Max(0, Math.Min(length, src.Length - offset));
            Array.Copy(src, offset, dst, dstOffset, n);
            return n;
        }
    }
}
