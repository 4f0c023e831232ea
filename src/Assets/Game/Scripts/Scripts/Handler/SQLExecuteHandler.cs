/*
 * Wraps one SQLite database file under Application.persistentDataPath, where every column is
 * stored as TEXT. The constructor opens a single connection and command that every method reuses,
 * changing CommandText and clearing parameters per statement. Callers describe rows as ColData
 * sequences. CreateTable uses the names and unique flags, AddOrReplaceData writes the values,
 * GetData treats non-null values as equality filters, and GetAllData reads rows in column order.
 */
using Mono.Data.SqliteClient;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System;

public class SQLExecuteHandler
{
    private readonly Settings _settings;

    public SQLExecuteHandler(Settings settings)
    {
        _settings = settings;
        _sqlDBLocation = "URI=file:" + Application.persistentDataPath + "/" + _settings.SQL_DB_NAME + ".db";
        Debug.Log(_sqlDBLocation);
        _connection = new SqliteConnection(_sqlDBLocation);
        _command = _connection.CreateCommand();
        _connection.Open();
    }

    private string _sqlDBLocation;
    private IDbConnection _connection;
    private IDbCommand _command;
    private IDataReader _reader;
    private string _sqlString;

    /// <summary>
    /// ColName is placed into the SQL text as given, Value is bound as a parameter, and only
    /// CreateTable reads IsUnique.
    /// </summary>
    public class ColData
    {
        public string ColName;
        public string Value;
        public bool IsUnique;
    }

    [Serializable]
    public class Settings
    {
        public string SQL_DB_NAME;
    }
    
    public void CreateTable(string SQL_TABLE_NAME, IEnumerable<ColData> ColDatas)
    {
        _command.Parameters.Clear();
        _command.CommandText = "PRAGMA journal_mode = WAL;";
        _command.ExecuteNonQuery();

        _command.CommandText = "PRAGMA journal_mode";
        _reader = _command.ExecuteReader();
        if (_reader.Read())
        {
            Debug.Log("SQLiter - WAL value is: " + _reader.GetString(0));
        }
        _reader.Close();

        _command.CommandText = "PRAGMA synchronous = ON";
        _command.ExecuteNonQuery();

        _command.CommandText = "PRAGMA synchronous";
        _reader = _command.ExecuteReader();
        if (_reader.Read())
        {
            Debug.Log("SQLiter - synchronous value is: " + _reader.GetInt32(0));
        }
        _reader.Close();

        // The table is created only when sqlite_master has no match, so an existing table keeps
        // its columns even if ColDatas differ.
        _command.CommandText = "SELECT name FROM sqlite_master WHERE name=@name";
        var nameParameter = _command.CreateParameter();
        nameParameter.ParameterName = "@name";
        nameParameter.Value = SQL_TABLE_NAME;
        _command.Parameters.Add(nameParameter);
        _reader = _command.ExecuteReader();
        _command.Parameters.Clear();
        if (!_reader.Read())
        {
            Debug.Log("SQLiter - Creating new SQLite table " + SQL_TABLE_NAME);
            _command.CommandText = "DROP TABLE IF EXISTS " + SQL_TABLE_NAME;
            _command.ExecuteNonQuery();

            var sb = new StringBuilder();
            sb.Append("CREATE TABLE IF NOT EXISTS " + SQL_TABLE_NAME + " (");
            // An empty ColDatas makes Last throw. Example: id (unique) and name give "CREATE TABLE
            // IF NOT EXISTS T (id TEXT UNIQUE, name TEXT)".
            var lastColData = ColDatas.Last();
            foreach (var colData in ColDatas)
            {
                sb.Append(colData.ColName);
                sb.Append(" TEXT");
                if (colData.IsUnique)
                {
                    sb.Append(" UNIQUE");
                }
                if (lastColData == colData)
                {
                    sb.Append(")");
                }
                else
                {
                    sb.Append(", ");
                }
            }
            _command.CommandText = sb.ToString();
            _command.ExecuteNonQuery();
            Debug.Log("SQLiter - " + SQL_TABLE_NAME + "SQLite table successfully created");
        }
        else
        {
            Debug.Log("SQLiter - SQLite table " + SQL_TABLE_NAME + " was found");
        }
        _reader.Close();
    }

    public void AddOrReplaceData(string SQL_TABLE_NAME, IEnumerable<ColData> ColDatas)
    {
        var sbColName = new StringBuilder();
        var sbValue = new StringBuilder();
        var lastColData = ColDatas.Last();
        var paramIndex = 0;
        _command.Parameters.Clear();
        foreach (var colData in ColDatas)
        {
            sbColName.Append(colData.ColName);
            var paramName = "@p" + paramIndex++;
            sbValue.Append(paramName);
            var parameter = _command.CreateParameter();
            parameter.ParameterName = paramName;
            parameter.Value = colData.Value;
            _command.Parameters.Add(parameter);
            if (lastColData != colData)
            {
                sbColName.Append(",");
                sbValue.Append(",");
            }
        }
        // Example: id and score give "INSERT OR REPLACE INTO T (id,score) VALUES (@p0,@p1);". A
        // conflict on a UNIQUE column replaces the old row.
        _sqlString = "INSERT OR REPLACE INTO " + SQL_TABLE_NAME + " (" + sbColName + ") VALUES (" + sbValue + ");";

        Debug.Log(_sqlString);
        _command.CommandText = _sqlString;
        _command.ExecuteNonQuery();
        _command.Parameters.Clear();
    }

    public ColData GetData(string SQL_TABLE_NAME, IEnumerable<ColData> ColDatas, int index)
    {
        var sb = new StringBuilder();
        _sqlString = "SELECT * FROM " + SQL_TABLE_NAME + " WHERE ";
        var lastColData = ColDatas.Last();
        // Walks back to the last column with a non-null Value so that no " AND " trails the final
        // condition; if all are null, it logs and returns null. Example: id="7", name=null,
        // score="3" gives "WHERE id=@p0 AND score=@p1".
        while (lastColData.Value == null)
        {
            if (ColDatas.ToList().IndexOf(lastColData) - 1 < 0)
            {
                Debug.LogError("GetData Error: Empty Condition.");
                return null;
            }
            lastColData = ColDatas.ElementAt(ColDatas.ToList().IndexOf(lastColData) - 1);
        }
        var paramIndex = 0;
        _command.Parameters.Clear();
        foreach (var colData in ColDatas)
        {
            if (colData.Value != null)
            {
                var paramName = "@p" + paramIndex++;
                sb.Append(colData.ColName + "=");
                sb.Append(paramName);
                var parameter = _command.CreateParameter();
                parameter.ParameterName = paramName;
                parameter.Value = colData.Value;
                _command.Parameters.Add(parameter);
                if (colData != lastColData)
                {
                    sb.Append(" AND ");
                }
            }
        }
        if (sb.Length == 0)
        {
            Debug.LogError("GetData Error: Empty Condition.");
            return null;
        }

        _sqlString += sb.ToString();
        _command.CommandText = _sqlString;
        Debug.Log(_sqlString);

        _reader = _command.ExecuteReader();
        _command.Parameters.Clear();
        if (_reader.Read())
        {
            // Only the first matching row is used. index picks both the ColData entry and the
            // result column, so ColDatas must follow the table's column order; the caller's own
            // object is returned with its Value overwritten.
            var colData = ColDatas.ElementAt(index);
            var outputValue = _reader.GetString(index);
            _reader.Close();
            colData.Value = outputValue;
            return colData;
        }
        else
        {
            _reader.Close();
            Debug.Log("GetData Error: Can't find data.");
            return null;
        }
    }

    public void DeleteTable(string SQL_TABLE_NAME)
    {
        // Removes every row but keeps the table.
        _command.CommandText = "DELETE FROM " + SQL_TABLE_NAME;
        _command.ExecuteNonQuery();
    }
    
    public IEnumerable<IList<ColData>> GetAllData(string SQL_TABLE_NAME, IEnumerable<ColData> ColDatas)
    {
        // The iterator runs the query only when enumeration starts, and finally closes the reader
        // when it ends or is disposed early.
        var temp = ColDatas.ToList();
        _command.CommandText = "SELECT * FROM " + SQL_TABLE_NAME;
        _reader = _command.ExecuteReader();
        try
        {
            while (_reader.Read())
            {
                for (var i = 0; i < temp.Count; i++)
                {
                    // Overwrites Value on the caller's ColData objects each row, so each yielded
                    // list holds fresh copies.
                    temp[i].Value = _reader.GetString(i);
                }
                yield return temp.Select(n => new ColData { ColName = n.ColName, Value = n.Value, IsUnique = n.IsUnique }).ToList();
            }
        }
        finally
        {
            _reader.Close();
        }
    }
}
