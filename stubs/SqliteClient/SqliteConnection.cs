// Stand-in for Mono.Data.SqliteClient (the old Mono SQLite client): the connection, over Microsoft.Data.Sqlite.
// Takes the old connection string "URI=file:PATH[,key=value...]" and opens PATH.
using System;
using System.Data;
using System.Text.RegularExpressions;
using MS = Microsoft.Data.Sqlite;

namespace Mono.Data.SqliteClient
{
    public class SqliteConnection : IDbConnection
    {
        internal readonly MS.SqliteConnection Inner;
        string _connectionString;

        public SqliteConnection(string connectionString)
        {
            Inner = new MS.SqliteConnection();
            ConnectionString = connectionString;
        }

        public string ConnectionString
        {
            get => _connectionString;
            set { _connectionString = value; Inner.ConnectionString = Translate(value); }
        }

        // "URI=file:/a/b.db,version=3" -> "Data Source=/a/b.db"; a Microsoft-style string passes through.
        static string Translate(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            // Any ",key=value" options after the path are dropped, so settings such as version,
            // which the Mono client reads, have no effect here.
            var m = Regex.Match(s, @"^\s*URI\s*=\s*(?:file:(?://)?)?(.*?)(?:,\s*\w+\s*=.*)?$", RegexOptions.IgnoreCase);
            if (!m.Success) return s;
            return new MS.SqliteConnectionStringBuilder { DataSource = m.Groups[1].Value }.ToString();
        }

        public int ConnectionTimeout => Inner.ConnectionTimeout;
        public string Database => Inner.Database;
        public ConnectionState State => Inner.State;
        public void Open() => Inner.Open();
        public void Close() => Inner.Close();
        public void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        public IDbTransaction BeginTransaction() => Inner.BeginTransaction();
        public IDbTransaction BeginTransaction(IsolationLevel il) => Inner.BeginTransaction(il);
        public IDbCommand CreateCommand() => new SqliteCommand(this);
        public void Dispose() => Inner.Dispose();
    }
}
