Imports INFITF
Imports ProductStructureTypeLib

''' <summary>
''' CATIA'ya komut, macro ve aktivasyon gönderen yardımcılar. Hata durumunda hata mesajı döner, başarılı ise boş string
''' </summary>
Public Class Command
    Private Shared Function CATIA() As Application
        Return CType(New CATIAGetter().GetCATIA(), Application)
    End Function

    Public Shared Function RunCommand(command As String) As String
        Try
            CATIA().StartCommand(command)
            Return ""
        Catch ex As Exception
            Return ex.Message
        End Try
    End Function

    ''' <summary>
    ''' CATIA penceresini öne getirir ve seçili nesneyi aktif eder
    ''' </summary>
    Public Shared Sub UIActivate(processId As Integer, name As String)
        If String.IsNullOrEmpty(name) Then
            AppActivate(processId)
        Else
            AppActivate(name)
        End If
        CATIA().StartCommand("FrmActivate")
    End Sub

    ''' <summary>
    ''' Klasördeki macro dosyasının fonksiyonunu parametreler ile çalıştırır
    ''' </summary>
    Public Shared Function ExecuteScript(folderName As String, fileName As String, functionName As String, parameters As Object()) As String
        Try
            CATIA().SystemService.ExecuteScript(folderName, CatScriptLibraryType.catScriptLibraryTypeDirectory, fileName, functionName, parameters)
            Return ""
        Catch ex As Exception
            Return ex.Message
        End Try
    End Function

    Public Shared Function GetWorkbench() As String
        Return CATIA().GetWorkbenchId()
    End Function

    ''' <summary>
    ''' Parçanın, parent montaj altında durduğu instance adını getirir. Bulunamazsa boş string döner
    ''' </summary>
    Public Shared Function GetInstanceNameOfPart(parentProduct As Product, part As Product) As String
        For Each child As Product In parentProduct.Products
            If child.PartNumber = part.PartNumber Then Return child.Name
            Dim name As String = GetInstanceNameOfPart(child, part)
            If name <> "" Then Return name
        Next
        Return ""
    End Function
End Class
