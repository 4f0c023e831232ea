// Stand-in for Mono.Data.SqliteClient (the old Mono SQLite client): the command, over Microsoft.Data.Sqlite.
// As the old client lets SQLExecuteHandler do, CommandText may change and the command may run again while a reader
// it returned is still open: each reader is read to its end at once (its statement finished, so no statement stays
// pending to hold the write transaction or lock a DROP TABLE) and then hands out the buffered rows.
using System.Data;
using MS = Microsoft.Data.Sqlite;

namespace Mono.Data.SqliteClient
{
    public class SqliteCommand : IDbCommand
    {
        readonly MS.SqliteCommand _inner;
        SqliteConnection _connection;

        public SqliteCommand(SqliteConnection connection) { _connection = connection; _inner = connection.Inner.CreateCommand(); }

        public string CommandText { get => _inner.CommandText; set => _inner.CommandText = value; }
        public int CommandTimeout { get => _inner.CommandTimeout; set => _inner.CommandTimeout = value; }
        public CommandType CommandType { get => _inner.CommandType; set => _inner.CommandType = value; }
        public IDbConnection Connection
        {
            get => _connection;
            set { _connection = (SqliteConnection)value; _inner.Connection = _connection?.Inner; }
        }
        public IDataParameterCollection Parameters => _inner.Parameters;
        public IDbTransaction Transaction { get => _inner.Transaction; set => _inner.Transaction = (MS.SqliteTransaction)value; }
        public UpdateRowSource UpdatedRowSource { get => _inner.UpdatedRowSource; set => _inner.UpdatedRowSource = value; }
        public IDbDataParameter CreateParameter() => _inner.CreateParameter();
        public void Cancel() => _inner.Cancel();
        public void Prepare() => _inner.Prepare();
        public int ExecuteNonQuery() => _inner.ExecuteNonQuery();
        public object ExecuteScalar() => _inner.ExecuteScalar();
        public IDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);
        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            using (var r = _inner.ExecuteReader(behavior & ~CommandBehavior.CloseConnection)) return new SqliteDataReader(r);
        }
        public void Dispose() => _inner.Dispose();
    }
}
