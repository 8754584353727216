/*
 * One database connection with the command that runs on it next: GenericOperations sets Sql, adds
 * parameters and runs it.
 */
using System;
using System.Data;

namespace DataAccessLayer.DBOperations
{
  public interface IDataLayer
  {
    Boolean Connected { get; }
    String ConnectionString { get; set; }
    String Sql { get; set; }

    /// <summary>
    /// Hata veren isteklerin hata metni bu event ile döner.
    /// </summary>
    event EventHandler<DatabaseErrorEventArgs> DatabaseError;

    void Open();

    /// <summary>
    /// Parametre bir sonraki komutta @name ile bağlanır.
    /// </summary>
    void AddParameter(String name, Object value);

    /// <summary>
    /// Null on error.
    /// </summary>
    DataTable ExecuteDataTable();

    Int32 ExecuteNonQuery();

    /// <summary>
    /// result gets the affected row count, or the error text; -1 on error.
    /// </summary>
    Int32 ExecuteNonQuery(ref String result);
  }
}
