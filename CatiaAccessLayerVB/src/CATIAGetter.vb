''' <summary>
''' CATIA'ya erişim: çalışan CATIA, yoksa ProgId ile başlatılan yeni bir CATIA
''' </summary>
Public Class CATIAGetter
    Public Function GetCATIA() As Object
        Try
            Return GetObject(, "CATIA.Application")
        Catch
            Return CreateObject("CATIA.Application")
        End Try
    End Function
End Class
