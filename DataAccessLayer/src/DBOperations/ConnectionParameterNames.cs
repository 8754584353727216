/*
 * Holds five parsed connection settings (provider, server, database, user name and password) as
 * read-only values fixed by the constructor.
 */
using System;

namespace DataAccessLayer.DBOperations
{
  /// <summary>
  /// Veri tabanı bağlantı parametrelerinin ayrıştırıldığı objede kullanılan alan isimlerini kapsar.
  /// </summary>
  public sealed class ConnectionParameterNames
  {
    private String _provider;
    private String _server;
    private String _database;
    private String _userName;
    private String _userPassword;

    public String Provider
    {
      get { return _provider; }
    }

    public String Server
    {
      get { return _server; }
    }

    public String Database
    {
      get { return _database; }
    }

    public String UserName
    {
      get { return _userName; }
    }

    public String UserPassword
    {
      get { return _userPassword; }
    }

    /// <summary>
    /// True only when all five values are null or empty; a single filled value, for example just a
    /// server name, makes it false.
    /// </summary>
    public Boolean Empty
    {
      get
      {
        return ((String.IsNullOrEmpty(_provider)) && (String.IsNullOrEmpty(_server))
            && (String.IsNullOrEmpty(_database)) && (String.IsNullOrEmpty(_userName))
            && (String.IsNullOrEmpty(_userPassword)));
      }
    }

    /// <summary>
    /// Values are stored exactly as given, with no trimming or null checks, so a null argument
    /// comes back as a null property.
    /// </summary>
    public ConnectionParameterNames(String provider, String server, String database, String userName, String userPassword)
    {
      _provider = provider;
      _server = server;
      _database = database;
      _userName = userName;
      _userPassword = userPassword;
    }
  }
}
