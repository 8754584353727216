/*
 * Collects helpers that drive a running CATIA session: getting and checking the active or
 * user-selected product document, building a bill-of-materials DataTable by walking a product
 * tree, and copying, parameterising, renaming and saving part and product files. BOM keeps its
 * working table, index map and ignore list in static fields, so GetDataFromCATIA must run first,
 * and each call resets them before its private helpers fill rows during a recursive walk. PartOps
 * and ProductOps each find a data file under a fixed subfolder of a source path, copy it into an
 * application-data folder, and return the new path or an empty string on failure.
 */
using DataAccessLayer.IO;
using INFITF;
using ZalnoTo.Variables;
using ZalnoTo.Types;
using KnowledgewareTypeLib;
using MECMOD;
using ProductStructureTypeLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Utilities;
using CatiaAccessLayer;
using CatiaAccessLayer.CatDocument;
using CatiaAccessLayer.CatInstance;
using DataAccessLayer.DBOperations;
using System.Reflection;
using ParameterType = CatiaAccessLayer.CatiaParameter.ParameterType;

namespace ZalnoTo.Helpers
{
    public static class CatDocumentHelper
    {
        /// <summary>
        /// Part numbers matched by IsIgnored. Entries longer than four characters also match as
        /// substrings, so "PRES" is the only entry that must match exactly.
        /// </summary>
        private static string[] IgnoreInDocumentation =
                    {"REF_PRODUCT" , "REFERANS", "PRES", "METOT",
                     "AKTARMA" , "REFERANS_MONTAJ", "REFERANS_PART","REFERANSPART","REFERENCE_PART"};

        /// <summary>
        /// Returns the active product document, or null when there is no CATIA application or no
        /// active product. When isOpenNew is true, it asks the user whether to create a new
        /// product. A created product gets the standard product parameters, and its two identifier
        /// parameters are hidden. When isOpenNew is false, it only logs a warning and returns null.
        /// </summary>
        private static ProductDocument GetCheckedDocument(bool isOpenNew)
        {
            if (!CatInstanceApp.GetApplication()) return null;
            var cDoc = CatDocument.GetActiveProductDocument();
            if (cDoc == null)
            {
                if (isOpenNew)
                {
                    var answer = MessageBox.Show("Açık döküman yok, yeni bir Product açılsın mı?", "UYARI", MessageBoxButtons.YesNo);
                    if (answer == DialogResult.Yes)
                    {
                        cDoc = CatDocument.AddNewProductDocument();
                        if (cDoc == null)
                        {
                            Logger.LogWarning("Yeni Product açılamadı, yeni bir Product açıp tekrar deneyin");
                            return null;
                        }
                        CatiaParameter.AddParametersWithCheck(cDoc.Product, CatParameterHelper.ProductParams);
                        CatiaParameter.SetParameterVisible(cDoc.Product, Variables.Generic._midadorIDX, false);
                        CatiaParameter.SetParameterVisible(cDoc.Product, Variables.Generic._midadorIDY, false);
                        return cDoc;
                    }
                    else if (answer == DialogResult.No) return null;
                }
                else
                {
                    Logger.LogWarning("Açık bir döküman bulunamadı. İşlem iptal ediliyor");
                    return null;
                }
            }
            return cDoc;
        }

        /// <summary>
        /// Needs an active document first, because the selection is cleared on it and the pick
        /// prompt then starts from an empty selection. The product the user picks is accepted only
        /// if CheckParameterStatus leaves problemMessage empty; otherwise that text is logged and
        /// null is returned.
        /// </summary>
        public static ProductDocument GetSelectedDocument(bool isOpenNew, string message)
        {
            Document cDoc = GetCheckedDocument(isOpenNew);
            if (cDoc == null) return null;
            cDoc.Selection.Clear();
            var selectedDocument = CatDocument.SelectDocument(CatDocument.DocumentSelectionType.PRODUCT, message) as ProductDocument;
            if (selectedDocument == null)
            {
                Logger.LogWarning("CATIA'dan döküman okunamadı");
                return null;
            }
            string problemMessage = string.Empty;
            CatParameterHelper.CheckParameterStatus(selectedDocument.Product, false, false, ref problemMessage);
            if (!string.IsNullOrEmpty(problemMessage))
            {
                Logger.LogWarning("Lütfen bir MIDADOR Product'ı seçiniz. Product'ta " + problemMessage);
                return null;
            }
            return selectedDocument;
        }

        /// <summary>
        /// Returns true on an exact match with any entry, or on a substring match with an entry
        /// longer than four characters. For example, "A_REFERANS_2" is ignored through "REFERANS",
        /// while "PRESS_1" is not ignored, because "PRES" is only compared whole.
        /// </summary>
        public static bool IsIgnored(string partNumber)
        {
            foreach (var item in IgnoreInDocumentation)
            {
                if (partNumber == item || (item.Length > 4 && partNumber.Contains(item))) return true;
            }
            return false;
        }

        /// <summary>
        /// Decides whether a product takes part in the BOM. Ignored or inactive products return
        /// false and leave problem untouched. Reading PartNumber is wrapped in try because that
        /// read can throw. An assembly that is not a part and has no children is rejected.
        /// Otherwise the parameter check fills parameterValues, and any text it writes to problem
        /// means rejection.
        /// </summary>
        public static bool IsPassedFilter(ProductStructureTypeLib.Product product, bool isRequiredCheckOnly, ref List<ParameterType> parameterValues, ref string problem)
        {
            try
            {
                if (IsIgnored(product.PartNumber) || !CatDocument.GetActiveState(product))
                    return false;
            }
            catch
            {
                problem = "Part Number bilgisi alınamadı";
                return false;
            }
            if (!CatDocument.IsPartDocument(product) && product.Products.Count == 0)
            {
                problem = "Boş montaj";
                return false;
            }
            parameterValues = CatParameterHelper.CheckParameterStatus(product, false, isRequiredCheckOnly, ref problem);
            if (!string.IsNullOrEmpty(problem)) return false;
            return true;
        }


        /// <summary>
        /// Builds one row per distinct ParcaNo from the leaf products of the active product tree
        /// and counts repeats in the "Adet" column.
        /// </summary>
        public static class BOM
        {
            /// <summary>
            /// Working table; it is replaced by a sorted copy at the end of GetDataFromCATIA.
            /// </summary>
            private static DataTable _dtCatiaData { get; set; }

            /// <summary>
            /// Maps ParcaNo to its row index in _dtCatiaData. It is only valid during the scan,
            /// before the table is sorted.
            /// </summary>
            private static Dictionary<string, int> _partIndices { get; set; }

            /// <summary>
            /// Columns that AssignRowValues leaves unset. This is the caller's list, with "Dup_"
            /// columns appended to it.
            /// </summary>
            private static List<string> _columnsToIgnore { get; set; }

            /// <summary>
            /// Chooses which material check CheckMaterialFilter applies; the value is also written
            /// to the log.
            /// </summary>
            public enum OperationType
            {
                CM,
                CD
            }

            /// <summary>
            /// Starts from the empty table layout that DataHelper builds for the assembly, then
            /// walks the active product. It returns null if the walk leaves no rows. The rows are
            /// sorted by the first column through DefaultView.ToTable, which builds a new table.
            /// Only after that are the "Dup_" columns filled, because AssignRowValues skipped them.
            /// </summary>
            public static DataTable GetDataFromCATIA(Assembly assembly, bool isRequiredCheckOnly, List<string> columnsToIgnore, OperationType operationType = OperationType.CD)
            {
                _dtCatiaData = DataHelper.BOM.GetBOMTable(assembly);
                if (_dtCatiaData == null) return _dtCatiaData;
                ProductDocument selectedDocument = CatDocument.GetActiveProductDocument();
                if (selectedDocument == null) return _dtCatiaData;

                Logger.LogInfo("CATIA'dan " + operationType.ToString() + " part bilgileri alınıyor.");
                _columnsToIgnore = columnsToIgnore;

                // "Dup_" columns are added to the ignore list, so rows are created with them
                // empty; AddDuplicates fills them afterwards.
                foreach (DataColumn column in _dtCatiaData.Columns)
                {
                    if (column.ColumnName.StartsWith("Dup_"))
                        _columnsToIgnore.Add(column.ColumnName);
                }
                // A fresh map for each call, so counts from an earlier scan do not carry over.
                _partIndices = new Dictionary<string, int>();

                GetPartsInProduct(selectedDocument.Product, operationType, isRequiredCheckOnly);
                if (_dtCatiaData == null || _dtCatiaData.Rows == null)
                {
                    Logger.LogError("CATIA taranırken bir hata oluştu. İşlem iptal ediliyor.");
                    return null;
                }
                if (_dtCatiaData.Rows.Count == 0)
                {
                    Logger.LogWarning("CATIA'dan hiç malzeme bilgisi alınamadı. Lütfen parametrelerin uyumluluğunu kontrol ediniz. İşlem iptal ediliyor.");
                    return null;
                }
                var dv = _dtCatiaData.DefaultView;
                dv.Sort = _dtCatiaData.Columns[0].ColumnName;
                _dtCatiaData = dv.ToTable();
                AddDuplicates();
                return _dtCatiaData;
            }

            /// <summary>
            /// Copies each "Dup_X" column from column "X" in every row. For example, "Dup_Parca_No"
            /// receives the "Parca_No" value.
            /// </summary>
            private static void AddDuplicates()
            {
                foreach (DataColumn column in _dtCatiaData.Columns)
                {
                    if (column.ColumnName.StartsWith("Dup_"))
                    {
                        var fatherColumn = column.ColumnName.Replace("Dup_", "");
                        foreach (DataRow row in _dtCatiaData.Rows)
                        {
                            row[column] = row[fatherColumn];
                        }
                    }
                }
            }

            /// <summary>
            /// Recursive depth-first walk. A product that fails IsPassedFilter is skipped together
            /// with its whole subtree. Products with children are descended into and get no row of
            /// their own. A leaf whose ParcaNo is already mapped only raises that row's count. A
            /// new leaf becomes a row only if it passes the material filter.
            /// </summary>
            private static void GetPartsInProduct(Product parentProduct, OperationType operationType, bool isRequiredCheckOnly)
            {
                foreach (Product subProduct in parentProduct.Products)
                {
                    string instanceName = subProduct.Name;
                    Logger.LogInfo(instanceName + " kontrol ediliyor");
                    string problem = String.Empty;
                    List<ParameterType> parameterValues = new List<ParameterType>();
                    if (!IsPassedFilter(subProduct, isRequiredCheckOnly, ref parameterValues, ref problem))
                    {
                        Logger.LogInfo(instanceName + " filtrelere uygun olmadığı için geçiliyor");
                        continue;
                    }
                    if (subProduct.Products.Count > 0) GetPartsInProduct(subProduct, operationType, isRequiredCheckOnly);
                    else
                    {
                        // Counting happens before the material filter. If the first leaf with a
                        // ParcaNo failed the filter, it was never mapped, so later leaves with the
                        // same ParcaNo are checked again.
                        var parcaNo = GetParcaNo(subProduct);
                        if (!AddExistsingItem(parcaNo))
                        {
                            Parameters subPars = CatiaParameter.GetParametersObject(subProduct);
                            if (CheckMaterialFilter(subPars, operationType))
                            {
                                Logger.LogInfo(instanceName + " listeye ekleniyor");
                                AssignRowValues(subPars, parameterValues, parcaNo);
                                // The row was just appended by AssignRowValues, so its index is
                                // Rows.Count - 1.
                                _partIndices.Add(parcaNo, _dtCatiaData.Rows.Count - 1);
                            }
                            else
                                Logger.LogInfo(instanceName + " malzeme sınıfları uygun olmadığı için geçiliyor");
                        }

                    }
                }
            }

            /// <summary>
            /// If parcaNo is already mapped, it adds 1 to that row's "Adet" value and returns true;
            /// otherwise it changes nothing and returns false.
            /// </summary>
            private static bool AddExistsingItem(string parcaNo)
            {
                if (_partIndices.ContainsKey(parcaNo))
                {
                    DataRow exitsingRow = _dtCatiaData.Rows[_partIndices[parcaNo]];
                    string adet = "Adet";
                    exitsingRow[adet] = Convert.ToInt32(exitsingRow[adet]) + 1;
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Keeps the first two '_' separated fields of PartNumber. For example, "A1_B2_C3"
            /// gives "A1_B2". A part number with no '_' is returned whole, with a warning.
            /// </summary>
            private static string GetParcaNo(Product product)
            {
                string pn = product.PartNumber;
                string[] separated = pn.Split('_');
                if (separated.Length < 2)
                {
                    Logger.LogWarning(pn + " için PartNumber'dan ParçaNo bilgisi üretilemedi. ParcaNo yerine PartNumber kullanılacak");
                    return pn;
                }
                return separated[0] + "_" + separated[1];
            }

            /// <summary>
            /// For CD, the "Malzeme_Sinifi" parameter must equal one of the listed MaterialTypes
            /// values. For CM, it must equal _dokum, or the "cmcm" parameter must be "EVET".
            /// </summary>
            private static bool CheckMaterialFilter(Parameters parameters, OperationType operationType)
            {
                string materialClass = CatiaParameter.GetParameterValue(parameters, "Malzeme_Sinifi");
                if (operationType == OperationType.CD)
                    return materialClass == MaterialTypes._digerleri || materialClass == MaterialTypes._dokum || materialClass == MaterialTypes._elektrik || materialClass == MaterialTypes._gazli_yay || materialClass == MaterialTypes._hadde_grubu || materialClass == MaterialTypes._kam || materialClass == MaterialTypes._pnomatik || materialClass == MaterialTypes._siparis_yok || materialClass == MaterialTypes._stoper || materialClass == MaterialTypes._zimba;
                else if (operationType == OperationType.CM)
                    return materialClass == MaterialTypes._dokum || CatiaParameter.GetParameterValue(parameters, "cmcm") == "EVET";
                return false;
            }

            /// <summary>
            /// Fills each column that is not ignored. "Adet" starts at 1. "Parca_No" takes parcaNo.
            /// "Product_No" takes its first '_' field, so "A1_B2" gives "A1". Every other column
            /// prefers a same-named entry from parameterValues and falls back to reading the CATIA
            /// parameter directly.
            /// </summary>
            private static void AssignRowValues(Parameters parameters, List<ParameterType> parameterValues, string parcaNo)
            {
                var row = _dtCatiaData.NewRow();
                foreach (DataColumn column in row.Table.Columns)
                {
                    if (!_columnsToIgnore.Contains(column.ColumnName))
                    {
                        if (column.ColumnName == "Adet") row[column.ColumnName] = 1;
                        else if (column.ColumnName == "Parca_No") row[column.ColumnName] = parcaNo;
                        else if (column.ColumnName == "Product_No") row[column.ColumnName] = parcaNo.Split('_')[0];
                        else
                        {
                            var param = parameterValues.Where(item => item.ParamName == column.ColumnName).FirstOrDefault();
                            row[column.ColumnName] = param == null ? CatiaParameter.GetParameterValue(parameters, column.ColumnName) : param.ParamValue;
                        }
                    }
                }
                _dtCatiaData.Rows.Add(row);
            }


        }

        /// <summary>
        /// File operations for single standard parts kept under a "StdData" subfolder.
        /// </summary>
        public static class PartOps
        {
            private const string _partsDataFolderName = "StdData";

            /// <summary>
            /// Finds the part file in the source StdData folder. It then deletes the whole StdData
            /// folder under appDataFolderPath and recreates it, so only the newly copied part
            /// remains there. It returns the copied file's path, or an empty string if any step
            /// fails.
            /// </summary>
            public static string CopyPartToAppData(string selectedPart, string appDataFolderPath, string assemblySourcePath)
            {
                string partName = DataHelper.GetPartName(selectedPart);

                string partFilePath = string.Empty;
                if (!DataExists(partName, assemblySourcePath, ref partFilePath)) return string.Empty;

                string destinationFolder = Path.Combine(new string[] { appDataFolderPath, _partsDataFolderName });
                if (Directory.Exists(destinationFolder))
                {
                    try
                    {
                        Directory.Delete(destinationFolder, true);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("Dosya kopyalanırken bir hata oluştu. Hata Mesajı: " + ex.Message);
                        return string.Empty;
                    }
                }
                try
                {
                    Directory.CreateDirectory(destinationFolder);
                }
                catch (Exception ex)
                {
                    Logger.LogError("Dosya kopyalanırken bir hata oluştu. Hata Mesajı: " + ex.Message);
                    return string.Empty;
                }

                try
                {
                    string destinationFile = Path.Combine(new string[] { destinationFolder, Path.GetFileName(partFilePath) });
                    // The destination folder was just recreated empty, so copying without
                    // overwrite does not meet an existing file.
                    File.Copy(partFilePath, destinationFile);
                    return destinationFile;
                }
                catch (Exception ex)
                {
                    Logger.LogError("Dosya kopyalanırken bir hata oluştu. Hata Mesajı: " + ex.Message);
                    return string.Empty;
                }
            }

            /// <summary>
            /// Looks in assemblySourcePath\StdData for a file with a ".catpart" extension, matched
            /// in any case, whose name without extension equals partName exactly. On success the
            /// full path is written to filePath.
            /// </summary>
            private static bool DataExists(string partName, string assemblySourcePath, ref string filePath)
            {
                Logger.LogInfo("CATIA datası aranıyor");
                string sourceFolder = Path.Combine(new string[] { assemblySourcePath, _partsDataFolderName });
                var dataFiles = Directory.GetFiles(sourceFolder);
                var extension = ".CatPart".ToLower();
                filePath = dataFiles.Where(item => Path.GetExtension(item).ToLower() == extension && Path.GetFileNameWithoutExtension(item) == partName).FirstOrDefault();
                if (string.IsNullOrEmpty(filePath))
                {
                    Logger.LogWarning("Data bulunamadı. Lütfen datanın uygulama klasöründe olduğundan emin olunuz");
                    return false;
                }
                Logger.LogInfo("CATIA dosyası bulundu. FilePath: " + filePath);
                return true;
            }

            /// <summary>
            /// Saves partDoc in the folder of the parent product's file, named after the part plus
            /// the part document's current extension. For example, part "P1" with ".CATPart" next
            /// to "dies\A.CATProduct" becomes "dies\P1.CATPart". File alerts are turned off for the
            /// save and turned back on before every return.
            /// </summary>
            public static bool SavePart(ProductDocument parentProDoc, PartDocument partDoc)
            {
                parentProDoc.Application.DisplayFileAlerts = false;

                if (string.IsNullOrEmpty(parentProDoc.FullName))
                {
                    Logger.LogWarning("Seçilen döküman dosya sisteminde bulunamadığı için parçayı kayıt etme işlemi yapılamayacak");
                    parentProDoc.Application.DisplayFileAlerts = true;
                    return false;
                }

                string folderPath = Path.GetDirectoryName(parentProDoc.FullName);
                string name = partDoc.Part.Name;
                string extension = Path.GetExtension(partDoc.FullName);
                string partPath = Path.Combine(folderPath, name + extension);
                try
                {
                    partDoc.SaveAs(partPath);
                }
                catch (Exception ex)
                {
                    Logger.LogError("Parça kaydedilmeye çalışılırken bir hata oluştu. Hata Mesajı: " + ex.Message);
                    parentProDoc.Application.DisplayFileAlerts = true;
                    return false;
                }

                parentProDoc.Application.DisplayFileAlerts = true;
                return true;
            }

            /// <summary>
            /// Succeeds only if the revision table has exactly one row. It then appends two
            /// parameters: the name of the first column with the first cell's value, and the name
            /// of the second column with the second cell's value.
            /// </summary>
            private static bool AssignRevisionInfo(string standard, ref List<ParameterType> parametersAndValues)
            {
                Logger.LogInfo("Parçaya ait revizon bilgileri atanıyor");
                try
                {
                    var dtPartRevision = DataHelper.GetPartRevisionInfo(standard);
                    if (dtPartRevision != null && dtPartRevision.Rows != null && dtPartRevision.Rows.Count == 1)
                    {
                        parametersAndValues.Add(new ParameterType() { ParamName = dtPartRevision.Columns[0].ColumnName, ParamValue = dtPartRevision.Rows[0][0].ToString() });
                        parametersAndValues.Add(new ParameterType() { ParamName = dtPartRevision.Columns[1].ColumnName, ParamValue = dtPartRevision.Rows[0][1].ToString() });
                        Logger.LogInfo("Parçaya ait revizon bilgileri başarıyla atandı");
                        return true;
                    }
                    Logger.LogWarning("Parçaya ait revizon bilgileri alınamadı");
                    return false;
                }
                catch (Exception ex)
                {
                    Logger.LogError("Parçaya revizyon bilgileri atılırken bir hata oluştu. Hata Mesajı : " + ex.Message);
                    return false;
                }
            }

            /// <summary>
            /// Builds a parameter list from the stored part data. Names equal to "Tip",
            /// "Revizyon_Tarihi" or "Revizyon_Numarasi", and names starting with "FOTO" or the
            /// company name, are skipped. Revision parameters then come from AssignRevisionInfo.
            /// The identifier parameter is set on the part, and finally the whole list is added to
            /// the part. Returns false if the part data is empty or any step fails.
            /// </summary>
            public static bool SetPartParameters(string standard, PartDocument partDocument)
            {

                string partNo = DataHelper.GetPartName(standard);
                string companyName = DataHelper.ParcaMontaj.GetCompanyName(standard);
                var partData = DataHelper.ParcaMontaj.GetPartData(partNo, companyName);

                if (partData == null || partData.Count == 0) return false;
                List<ParameterType> parametersAndValues = new List<ParameterType>();
                Logger.LogInfo("Parça parametreleri atanıyor");
                Logger.SetStatusVisibility(true);
                Logger.UpdatePercentage(0);
                try
                {
                    int index = 0;
                    foreach (var param in partData)
                    {
                        // Integer progress. With 3 entries it reports 33, 66, then 100.
                        Logger.UpdatePercentage(++index * 100 / partData.Count);
                        Logger.LogInfo("Parça parametreleri için liste oluşturuluyor. Parametre Adı: " + param.ParamName + " Index: " + index + "/" + partData.Count);
                        string paramName = param.ParamName;
                        if (paramName == "Tip" || paramName.StartsWith("FOTO") || paramName.StartsWith(companyName)
                            || paramName == "Revizyon_Tarihi" || paramName == "Revizyon_Numarasi")
                            Logger.LogInfo("Parametre eklenmesi es geçildi. Parametre adı: " + param.ParamName);
                        else
                        {
                            // Value and unit are joined as text, for example "12" and "mm" give
                            // "12mm". A "firma" entry, matched in any case, takes the company name
                            // instead.
                            var newValue = param.ParamValue + param.ParamUnit;
                            if (param.ParamName.ToLowerInvariant() == "firma") newValue = companyName;
                            parametersAndValues.Add(new ParameterType() { ParamName = param.ParamName, ParamValue = newValue });
                        }
                    }
                    if (!AssignRevisionInfo(standard, ref parametersAndValues))
                    {
                        Logger.SetStatusVisibility(false);
                        return false;
                    }

                    Logger.LogInfo("Parçaya Midador Tanımlayıcı parametresi atanıyor");
                    CatParameterHelper.SetMidadorIdentifier(partDocument.Part);

                    Logger.SetStatusVisibility(false);

                    Logger.LogInfo("Parametre listesi başarılı bir şekilde oluşturuldu.");
                    Logger.LogInfo("Parametre listesi parçaya atanıyor");
                    if (CatiaParameter.AddParametersWithCheck(partDocument.Part, parametersAndValues, false))
                    {
                        Logger.LogInfo("Tüm parametreler başarıyla atandı");
                        return true;
                    }
                    Logger.LogWarning("Parametreler atanırken bir hata oluştu. İşlemin geri kalanı iptal edilecek");
                    return false;
                }
                catch (Exception ex)
                {
                    Logger.LogError("Parametreler atanırken bir hata oluştu. Hata mesajı: " + ex.Message);
                    Logger.SetStatusVisibility(false);
                    return false;
                }
            }
        }

        /// <summary>
        /// File operations for product folders kept under a "PrdData" subfolder.
        /// </summary>
        public static class ProductOps
        {
            private const string _productsDataFolder = "PrdData";

            /// <summary>
            /// The product file must be sourceFolder\PrdData\selectedItem\selectedItem plus a
            /// ".catproduct" extension. Its whole folder is copied to appDataFolder\selectedItem
            /// after any old copy there is deleted. For "K1" the result is
            /// appDataFolder\K1\K1.CATProduct.
            /// </summary>
            public static string CopyProductToAppData(string selectedItem, string appDataFolder, string sourceFolder)
            {
                Logger.LogInfo("Montaj dosyaları kopyalanıyor");
                string relativePathForSelectedItem = Path.Combine(_productsDataFolder, selectedItem);
                string productFilePath = string.Empty;
                if (!DataExists(relativePathForSelectedItem, sourceFolder, ref productFilePath)) return string.Empty;

                string destinationFolder = Path.Combine(appDataFolder, selectedItem);
                if (Directory.Exists(destinationFolder))
                {
                    try
                    {
                        Directory.Delete(destinationFolder, true);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("Montaj dosyaları kopyalanırken bir hata oluştu. Hata Mesajı: " + ex.Message);
                        return string.Empty;
                    }
                }
                if (DirectoryOps.CopyDirectory(Path.GetDirectoryName(productFilePath), destinationFolder))
                {
                    Logger.LogInfo("Montaj dosyaları başarıyla kopyalandı");
                    return Path.Combine(destinationFolder, Path.GetFileName(productFilePath));
                }
                Logger.LogWarning("Montaj dosyaları kopyalanırken bir hata oluştu.");
                return string.Empty;
            }

            /// <summary>
            /// The name to match is the last segment of relativeItemFolder. The extension is
            /// compared in any case; the file name is compared exactly.
            /// </summary>
            private static bool DataExists(string relativeItemFolder, string sourceFolderPath, ref string filePath)
            {
                Logger.LogInfo("CATIA datası aranıyor");
                string sourceFolder = Path.Combine(new string[] { sourceFolderPath, relativeItemFolder });
                string itemFolderName = Path.GetFileName(relativeItemFolder);
                var productFiles = Directory.GetFiles(sourceFolder);
                var extension = ".CatProduct".ToLower();

                filePath = productFiles.Where(item => Path.GetExtension(item).ToLower() == extension && Path.GetFileNameWithoutExtension(item) == itemFolderName).FirstOrDefault();
                if (string.IsNullOrEmpty(filePath))
                {
                    Logger.LogWarning("Data bulunamadı. Lütfen datanın uygulama klasöründe olduğundan emin olunuz");
                    return false;
                }
                Logger.LogInfo("CATIA dosyası bulundu. FilePath: " + filePath);
                return true;
            }

            /// <summary>
            /// Opens the product file, sets both identifier parameters and a random "Index"
            /// parameter, renames the tree, and saves it to fileSaveFolder. The saved path is read
            /// before Close, because the document object is not used after closing. The folder of
            /// the opened file is then deleted, ignoring errors, and the saved copy is reopened and
            /// returned.
            /// </summary>
            public static Document ProcessProduct(string productFilePath, string fileSaveFolder, string namingScriptPath)
            {
                Document newDoc = CatDocument.OpenNewDocument(productFilePath);
                if (newDoc == null)
                {
                    Logger.LogWarning("Döküman açılamadı");
                    return null;
                }
                Product newPro = (newDoc as ProductDocument).Product;

                CatParameterHelper.SetMidadorIdentifier(newPro);
                CatParameterHelper.SetMidadorIdentifier(newPro, Variables.Generic._midadorIDY);

                var random = Numeric.GetRandomNumber(4d);
                CatiaParameter.AddParameterWithCheck(newPro, "Index", random);
                RenameParentAndChildren(newDoc, newPro, random,namingScriptPath);
                // SaveDocument closes newDoc itself when saving fails, so no Close is needed here.
                if (!SaveDocument(newDoc, fileSaveFolder)) return null;
                string newFilePath = newDoc.FullName;
                newDoc.Close();

                var newFileFolder = Path.GetDirectoryName(productFilePath);
                if (Directory.Exists(newFileFolder))
                {
                    try
                    {
                        Directory.Delete(newFileFolder, true);
                    }
                    catch { }
                }
                newDoc = CatDocument.OpenNewDocument(newFilePath);
                if (newDoc == null) Logger.LogWarning("Döküman açılamadı");
                return newDoc;
            }

            /// <summary>
            /// Shows a notice, then asks the user for a ".CatProduct" path and keeps only its
            /// directory. Returns false if the user gives no path.
            /// </summary>
            public static bool GetFolderFromUser(ref string fileSaveFolder)
            {
                Logger.LogInfo("Seçilen CATIA dökümanı kayıt edilmediğinden açılacak olan dosyalar için bir kayıt yeri seçilmesi gerekmektedir");
                MessageBox.Show("Seçilen CATIA dökümanı kayıt edilmediğinden açılacak olan dosyalar için bir kayıt yeri seçilmesi gerekmektedir", "", MessageBoxButtons.OK);
                fileSaveFolder = FileOps.GetFilePathByUser(new List<string>() { ".CatProduct" });
                if (string.IsNullOrEmpty(fileSaveFolder)) return false;
                fileSaveFolder = Path.GetDirectoryName(fileSaveFolder);
                return true;
            }

            /// <summary>
            /// The top product's part number becomes its name plus "_" plus random. Each child then
            /// gets prefix_random_oldPN and the instance name PN + ".1", where the prefix is the
            /// ProductNo parameter value. For example, "P100", 7 and "X" give "P100_7_X" and
            /// "P100_7_X.1". Only two levels are renamed.
            /// </summary>
            private static void RenameParentAndChildren(Document newDoc, Product newPro, object random, string namingScriptPath)
            {
                var newParentPN = newPro.Name + "_" + random;
                Logger.LogInfo("Montaj isimlendirme yapılıyor. Yeni Part Number: " + newParentPN);
                if (!CatiaAccessLayer.CatDocument.CatDocument.SetDocumentPartNumber(newDoc, newParentPN))
                    Logger.LogWarning("Montaj isimlendirme yapılamadı");

                var newParentPNRandomRemoved = CatiaParameter.GetParameterValue(newPro, "ProductNo");

                // The CATIA Products collection is indexed from 1.
                for (int i = 1; i <= newPro.Products.Count; i++)
                {
                    Product subProduct = newPro.Products.Item(i);
                    var newSubPN = newParentPNRandomRemoved + "_" + Numeric.GetRandomNumber(4d) + "_" + subProduct.PartNumber;
                    var newInstancePN = newSubPN + ".1";
                    CatInstanceOps.RunNamingScript(namingScriptPath, subProduct, newSubPN, newInstancePN);
                    if (subProduct.Products.Count > 0)
                    {
                        // The grandchildren are renamed inside the sub-assembly's own document,
                        // opened in a new window, and that document is saved and closed before
                        // moving on.
                        CatiaAccessLayer.CatiaCommand.OpenInNewWindow(subProduct);
                        Document subInstanceDoc = subProduct.Application.ActiveDocument;
                        foreach (Product item in ((ProductDocument)subInstanceDoc).Product.Products)
                        {
                            var newPN = newParentPNRandomRemoved + "_" + Numeric.GetRandomNumber(4d) + "_" + item.PartNumber;
                            CatInstanceOps.RunNamingScript(namingScriptPath, item, newPN, newPN + ".1");
                        }
                        subInstanceDoc.Save();
                        subInstanceDoc.Close();
                    }
                    Logger.LogInfo("Alt parça isimlendirme yapıldı. Index: " + i + "/" + newPro.Products.Count);
                }
            }

            /// <summary>
            /// Saves the product and its documents into newFolder under their own names, with file
            /// alerts off. On failure it closes newDoc, turns alerts back on and returns false.
            /// </summary>
            private static bool SaveDocument(Document newDoc, string newFolder)
            {
                var productDocument = (ProductDocument)newDoc;
                CatInstanceOps.SetDisplayFileAlerts(false);
                Logger.LogInfo("Açılan montaj dökümanı kalıp klasörüne kaydediliyor.");

                if (!CatDocument.SaveDocumentAsItsName(productDocument.Product, newFolder, false))
                {
                    Logger.LogWarning("Açılan dökümanları farklı kaydetme başarısız. İşlem iptal ediliyor");
                    newDoc.Close();
                    CatInstanceOps.SetDisplayFileAlerts(true);
                    return false;
                }
                CatInstanceOps.SetDisplayFileAlerts(true);
                return true;
            }
        }
    }
}
