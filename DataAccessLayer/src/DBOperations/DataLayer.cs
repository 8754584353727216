/*
 * IDataLayer over ADO.NET: SQLite through Mono.Data.Sqlite, MS SQL Server through SqlClient.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Mono.Data.Sqlite;
using Utilities;

namespace DataAccessLayer.DBOperations
{
  public class DataLayer : IDataLayer
  {
    private static readonly Dictionary<DatabaseTypes, DataLayer> _instances = new Dictionary<DatabaseTypes, DataLayer>();
    private readonly DatabaseTypes _databaseType;
    private readonly Dictionary<String, Object> _parameters = new Dictionary<String, Object>();
    private DbConnection _connection;

    public event EventHandler<DatabaseErrorEventArgs> DatabaseError;

    private DataLayer(DatabaseTypes databaseType)
    {
      _databaseType = databaseType;
    }

    /// <summary>
    /// With singleton, every caller of one database type shares one connection.
    /// </summary>
    public static IDataLayer GetInstance(DatabaseTypes databaseType, Boolean singleton)
    {
      if (!singleton)
        return new DataLayer(databaseType);
      lock (_instances)
      {
        if (!_instances.ContainsKey(databaseType))
          _instances[databaseType] = new DataLayer(databaseType);
        return _instances[databaseType];
      }
    }

    public Boolean Connected
    {
      get { return _connection != null && _connection.State == ConnectionState.Open; }
    }

    public String ConnectionString { get; set; }

    public String Sql { get; set; }

    public void Open()
    {
      if (_databaseType == DatabaseTypes.SQLite)
        _connection = new SqliteConnection(ConnectionString);
      else
        _connection = new SqlConnection(ConnectionString);
      try
      {
        _connection.Open();
      }
      catch (Exception ex)
      {
        OnError("Veri tabanına bağlanılamadı: " + ex.Message);
      }
    }

    public void AddParameter(String name, Object value)
    {
      _parameters[name.TrimStart('@')] = value ?? DBNull.Value;
    }

    public DataTable ExecuteDataTable()
    {
      try
      {
        using (DbCommand command = CreateCommand())
        using (DbDataReader reader = command.ExecuteReader())
        {
          DataTable table = new DataTable();
          table.Load(reader);
          return table;
        }
      }
      catch (Exception ex)
      {
        OnError(ex.Message);
        return null;
      }
    }

    public Int32 ExecuteNonQuery()
    {
      String result = String.Empty;
      return ExecuteNonQuery(ref result);
    }

    public Int32 ExecuteNonQuery(ref String result)
    {
      try
      {
        using (DbCommand command = CreateCommand())
        {
          Int32 count = command.ExecuteNonQuery();
          result = count.ToString();
          return count;
        }
      }
      catch (Exception ex)
      {
        result = ex.Message;
        OnError(ex.Message);
        return -1;
      }
    }

    private DbCommand CreateCommand()
    {
      if (!Connected)
        Open();
      DbCommand command = _connection.CreateCommand();
      command.CommandText = Sql;
      foreach (var item in _parameters)
      {
        DbParameter parameter = command.CreateParameter();
        parameter.ParameterName = "@" + item.Key;
        parameter.Value = item.Value;
        command.Parameters.Add(parameter);
      }
      _parameters.Clear();
      return command;
    }

    private void OnError(String errorText)
    {
      Logger.LogError("Veri tabanı hatası: " + errorText + " (" + Sql + ")");
      DatabaseError?.Invoke(this, new DatabaseErrorEventArgs(errorText));
    }
  }
}
