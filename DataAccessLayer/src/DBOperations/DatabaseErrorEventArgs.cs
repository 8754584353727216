/*
 * Event data that carries a single database error text, set once in the constructor and read
 * through ErrorText.
 */
using System;

namespace DataAccessLayer.DBOperations
{
  /// <summary>
  /// Veri tabanı motorları sorgu sırasında istediğimiz sonucu almayabibirler. Veri tabanı motoruna bir istek
  /// yaparsanız ve tüm servislerinde gösterdiği hatayı ele alıp onu kullanıcı dostu hale getiremiyorsanız, 
  /// aşağıdaki event size bu hatayı geri döndürecektir.
  /// </summary>
  public class DatabaseErrorEventArgs : EventArgs
  {
    private String _errorText;

    /// <summary>
    /// SELECT istekleri sonucu ortaya çıkan ve istek parçalaması veya filtre hatasından kaynaklanmayan
    /// hatalar bu özellik üzerinden elde edilebilir.
    /// </summary>
    public String ErrorText
    {
      get { return _errorText; }
    }

    /// <summary>
    /// The text is stored unchanged; null is accepted and ErrorText then returns null.
    /// </summary>
    public DatabaseErrorEventArgs(String errorText)
    {
      _errorText = errorText;
    }
  }
}
