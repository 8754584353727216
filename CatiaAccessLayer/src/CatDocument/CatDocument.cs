using System;
using System.Collections.Generic;
using System.IO;
using CatiaAccessLayer.CatInstance;
using DRAFTINGITF;
using INFITF;
using MECMOD;
using ProductStructureTypeLib;
using Utilities;

namespace CatiaAccessLayer.CatDocument
{

    public static partial class CatDocument
    {
        #region GET

        /// <summary>
        /// Geçerli Aktif Dökümanı Getirir. Açık döküman yoksa NULL döner
        /// </summary>
        /// <returns>Aktif Dökümanı getirir</returns>
        public static Document GetActiveDocument()
        {
            Application app = CatInstanceApp.GetApplicationObject();

            if (app == null)
            {
                return null;
            }

            if (app.Documents.Count == 0)
            {
                Logger.LogWarning("CATIA'da açık bir döküman bulunamadı", true);
                return null;
            }

            Logger.LogInfo("CATIA dökümanı bulundu", true);
            return app.ActiveDocument;
        }

        /// <summary>
        /// Geçerli Aktif Dökümanı getirir. Aktif döküman part değilse NULL döner
        /// </summary>
        /// <returns>Aktif Dökümanı getirir. Dönen tipi Part'dır. Part değilse NULL döner</returns>
        public static PartDocument GetActivePartDocument()
        {
            PartDocument document = GetActiveDocument() as PartDocument;

            if (document != null)
            {
                Logger.LogInfo("Aktif part dökümanı bulundu", true);
                return document;
            }

            Logger.LogWarning("CATIA'da aktif bir part dökümanı bulunamadı", true);
            return null;
        }

        /// <summary>
        /// Geçerli Aktif Dökümanı getirir. Aktif döküman product değilse NULL döner
        /// </summary>
        /// <returns>Aktif Dökümanı getirir. Dönen tipi Product'dır. Product değilse NULL döner</returns>
        public static ProductDocument GetActiveProductDocument()
        {
            ProductDocument document = GetActiveDocument() as ProductDocument;

            if (document != null)
            {
                Logger.LogInfo("Aktif product dökümanı bulundu", true);
            }

            return document;
        }

        // Seçili elemanın LeafProduct'ına bakarak önce Product, ardından da döküman için arıyoruz
        private static Document GetDocumentFromSelectedValue(SelectedElement se)
        {
            ProductStructureTypeLib.Product product;

            try
            {

                // Eğer bir Product ile seçilmiş ise
                if ((product = se.LeafProduct as ProductStructureTypeLib.Product) != null)
                {
                    //Parçanın ne dökümanından oluştuğu aranıyor
                    Document document = product.ReferenceProduct.Parent as Document;
                    if (document == null)
                    {
                        Logger.LogWarning("Seçilen döküman bilgisi alınamadı", true);
                    }
                    return document;
                }
            }
            catch (Exception ex)
            {
                // ReferenceProduct bulunamayan parçalar için Try-Catch içerisinde gidiyoruz.
                // Ana parçalar için yukarıda Exception fırlatıyordu. Onlar için bu Exception'dan dönen değeri döndürüyoruz
                if (se.Document == null)
                {
                    Logger.LogError("Seçilen döküman bilgisi alınamadı. ErrorMessage: " + ex.Message, true);
                }

                return se.Document;
            }
            Logger.LogWarning("Seçilen döküman bilgisi alınamadı", true);
            return null;
        }

        /// <summary>
        /// Aktif Dökümandaki ilk seçili dökümanı getirir. Eğer görünen döküman bir Part ise referans alınan dökümanı getirir. Eğer görünen döküman bir Product ise o döküman getirilir. Eğer bu dökümanlardan hiçbirisi değil ise NULL döner
        /// </summary>
        /// <returns>Part dökümanı seçili ise o parçanın stucture'da baktığı döküman. Product dökümanı seçili ise o döküman. Bunların dışında NULL döner.</returns>
        public static Document GetFirstSelectedDocument()
        {
            Document document = GetActiveDocument();

            if (document != null && document.Selection.Count > 0)
            {
                PartDocument partDocument = document as PartDocument;
                ProductDocument productDocument = document as ProductDocument;

                if (partDocument != null || productDocument != null) // Part first
                {
                    return GetDocumentFromSelectedValue(document.Selection.Item(1));
                }
                Logger.LogWarning("Açık bir Part veya Product dökümanı bulunamadı", true);
                return null;
            }
            Logger.LogWarning("Açık bir Part veya Product dökümanı bulunamadı", true);
            return null;
        }

        /// <summary>
        /// Parçalar için GetFirstSelectedDocument() methodundan dönen datayı Part olarak döner
        /// </summary>
        /// <returns>PartDocument</returns>
        public static PartDocument GetFirstSelectedPartDocument()
        {
            PartDocument document = GetFirstSelectedDocument() as PartDocument;

            if (document == null)
            {
                Logger.LogWarning("Seçili elemandan aktif bir part dökümanı alınamadı", true);
            }

            return document;
        }

        /// <summary>
        /// Montajlar için GetFirstSelectedDocument() methodundan dönen datayı Product olarak döner
        /// </summary>
        /// <returns>ProductDocument</returns>
        public static ProductDocument GetFirstSelectedProductDocument()
        {
            return GetFirstSelectedDocument() as ProductDocument;
        }

        /// <summary>
        /// Part veya Product Dökümanı içerisinde seçili olan ilk Product nesnesini getirir
        /// </summary>
        /// <returns>Product. Eğer döküman tipi Part veya Product değil ise veya seçim yapılmamış ise NULL döner.</returns>
        public static Product GetFirstSelectedProduct()
        {
            Document document = GetActiveDocument();
            PartDocument partDocument;
            ProductDocument productDocument;

            if ((partDocument = document as PartDocument) != null && partDocument.Selection.Count > 0)
            {
                return partDocument.Selection.Item(1).Value as Product;
            }

            if ((productDocument = document as ProductDocument) != null && productDocument.Selection.Count > 0)
            {
                return productDocument.Selection.Item(1).Value as Product;
            }

            return null;
        }

        /// <summary>
        /// Geçerli Aktif Dökümanında seçili olan dökümanları getirir. Eğer birden fazla seçili ise dökümanları liste olarak getirir. Eğer tek seçim varsa yine liste olarak (tek elemanlı) getirir
        /// </summary>
        /// <returns>ProductDocument listesi</returns>
        public static List<ProductDocument> GetSelectedProductDocuments()
        {
            List<ProductDocument> documents = null;

            Document document = GetActiveDocument();
            if (document is PartDocument)
            {
                return documents;
            }

            ProductDocument productDocument = document as ProductDocument;
            if (productDocument != null && productDocument.Selection.Count > 0)
            {
                for (int i = 1; i <= productDocument.Selection.Count; i++)
                {
                    ProductDocument doc = GetDocumentFromSelectedValue(productDocument.Selection.Item(i)) as ProductDocument;
                    if (doc != null)
                    {
                        if (documents == null)
                        {
                            documents = new List<ProductDocument>();
                        }
                        documents.Add(doc);
                    }
                }
            }
            return documents;
        }

        /// <summary>
        /// CATIA'da açık olan dökümanlardan hangisinin seçili olduğunu belirlemek için kullanıcıdan seçim ister. Seçim yapıldığı anda seçilen döküman return edilir.
        /// </summary>
        /// <returns>Seçilen döküman</returns>
        public static Document SelectDocument(DocumentSelectionType selectionType, string message = "")
        {
            if (string.IsNullOrEmpty(message))
            {
                if (selectionType == DocumentSelectionType.PRODUCT)
                {
                    message = "Lütfen CATIA'da bir Product seçiniz!";
                }
                else if (selectionType == DocumentSelectionType.PART)
                {
                    message = "Lütfen CATIA'da bir Part seçiniz!";
                }
            }

            Document activeDocument = GetActiveDocument();
            if (activeDocument == null)
            {
                return null;
            }

            Selection selection = activeDocument.Selection;
            selection.Clear();

            Logger.LogInfo(message, true);

            // ELemanı seçerken istediğimiz tipin harici seçim yapılmasını engelliyoruz
            object[] obj = new object[0];
            if (selectionType == DocumentSelectionType.PRODUCT)
            {
                obj = new object[] { "Product" };
            }
            else if (selectionType == DocumentSelectionType.PART)
            {
                obj = new object[] { "Part" };
            }

            // Seçim yapılmasını sağlıyoruz
            try
            {
                if ("Normal" == selection.SelectElement2(obj, ref message, false))
                {
                    return GetDocumentFromSelectedValue(selection.Item(1));
                }

                Logger.LogWarning("Seçilen döküman bilgisi alınamadı", true);
                return null;
            }
            catch // Selection ESC'lenerek iptal edildiyse hata geliyor
            {
                Logger.LogError("Seçim yapılırken bir hata oluştu", true);
                return null;
            }
        }

        public static AnyObject MakeSelect(object[] selectionTypes, string message)
        {
            var document = GetActiveDocument();
            if (document == null)
            {
                return null;
            }

            Selection selection = document.Selection;
            selection.Clear();

            Logger.LogInfo(message, true);

            // Seçim yapılmasını sağlıyoruz
            try
            {
                if ("Normal" == selection.SelectElement2(selectionTypes, ref message, false))
                {
                    return selection.Item2(1).Value as AnyObject;
                }

                Logger.LogWarning("Seçilen döküman bilgisi alınamadı", true);
                return null;
            }
            catch // Selection ESC'lenerek iptal edildiyse hata geliyor
            {
                Logger.LogError("Seçim yapılırken bir hata oluştu", true);
                return null;
            }
        }

        
        #endregion GET

        #region ADD

        /// <summary>
        /// Yeni bir Part dökümanı oluşturur
        /// </summary>
        /// <returns>Yeni oluşturulan PartDocument</returns>
        public static PartDocument AddNewPartDocument()
        {
            Application app = CatInstanceApp.GetApplicationObject();

            if (app == null)
            {
                return null;
            }

            try
            {
                string documentType = "Part";
                return app.Documents.Add(ref documentType) as PartDocument;
            }
            catch (Exception ex)
            {
                Logger.LogError("Yeni part dökümanı oluşturulurken bir hata oluştu. Hata Mesajı: " + ex.Message, true);
            }

            return null;
        }

        /// <summary>
        /// Yeni bir Product dökümanı oluşturur
        /// </summary>
        /// <returns>Yeni oluşturulan ProductDocument</returns>
        public static ProductDocument AddNewProductDocument()
        {
            Application app = CatInstanceApp.GetApplicationObject();
            if (app == null)
            {
                return null;
            }

            try
            {
                string documentType = "Product";
                return app.Documents.Add(ref documentType) as ProductDocument;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// CATIA'da mevcut olan bir parçanın içinde yeni parça oluşturur ve oluşturulan parçayı geri döner. Bu işlem sadece gelen target bir montaj ise yapılabilir
        /// </summary>
        /// <param name="target">Seçili olan montajı dosyaya ekler. Eğer görünen seçim bir montaj değilse hata atılır</param>
        /// <param name="partNumber">Eklenecek dökümanın ismi</param>
        /// <returns>Yeni oluşturulan Part nesnesi geri döner</returns>
        public static Product AddNewPartDocumentTo(Product target, string partNumber)
        {
            try
            {
                string partTypeStr = "Part";
                Product newProduct = target.Products.AddNewComponent(ref partTypeStr, ref partNumber);

                if (!(newProduct.ReferenceProduct.Parent is PartDocument))
                {
                    Logger.LogWarning("Parent Product'a parça eklenirken bir hata oluştu. PartNumber: " + partNumber, true);
                    return null;
                }

                return newProduct;
            }
            catch (Exception ex)
            {
                Logger.LogError("Parent Product'a parça eklenirken bir hata oluştu. PartNumber: " + partNumber + " Hata Mesajı: " + ex.Message, true);
                return null;
            }

        }

        /// <summary>
        /// Aktif bir Product dökümanının içine yeni bir Product dökümanı ekler
        /// </summary>
        /// <param name="target">Yeni oluşturulan dosyanın parenti. Bu method sadece parent Product dökümanlarında çalışır</param>
        /// <param name="partNumber">Oluşturulacak olan Product'ın Part Numberı</param>
        /// <returns>Yeni Product dökümanı. Eğer bunu oluşturamazsa NULL döner</returns>
        public static ProductDocument AddNewProductDocumentTo(ProductDocument target, string partNumber)
        {
            try
            {
                string prodTypeStr = "Product";
                return target.Product.Products.AddNewComponent(ref prodTypeStr, ref partNumber).ReferenceProduct.Parent as ProductDocument;
            }
            catch (Exception ex)
            {
                Logger.LogError("Parent Product'a montaj eklenirken bir hata oluştu. PartNumber: " + partNumber + " Hata Mesajı: " + ex.Message, true);
            }
            return null;
        }


        #endregion ADD

        #region OPENER

        /// <summary>
        /// Dosyadaki tüm elemanları olduğu gibi CATIA'ya aktaran method
        /// </summary>
        /// <param name="filePath">Açılacak dosyanın yolu</param>
        /// <param name="keepLink">Linkler taşınsın mı</param>
        public static Document OpenNewDocument(string filePath, bool keepLink = true)
        {
            Application app = CatInstanceApp.GetApplicationObject();
            if (app == null)
            {
                return null;
            }

            try
            {
                Logger.LogInfo("Döküman açılıyor", true);

                Document document = keepLink ? app.Documents.Open(ref filePath) : app.Documents.NewFrom(ref filePath);

                if (document == null)
                {
                    Logger.LogWarning("Döküman açılamadı", true);
                    return null;
                }

                Logger.LogInfo("Döküman başarıyla açıldı.", true);
                return document;
            }
            catch (Exception ex)
            {
                Logger.LogError("Döküman açılamadı. Hata mesajı: " + ex.Message, true);
                return null;
            }
        }

        /// <summary>
        /// Dosyadaki tüm elemanları olduğu gibi CATIA'ya aktaran method
        /// </summary>
        /// <param name="product">Dökümanı refer alıp</param>
        /// <param name="keepLink">Linkler taşınsın mı</param>
        public static bool OpenNewDocument(Product product, bool keepLink)
        {
            if (!CatInstanceApp.GetApplication())
            {
                return false;
            }

            string path = Path.GetDirectoryName(product.Application.ActiveDocument.FullName);
            string fileName = product.PartNumber;
            string extension = CatDocument.IsPartDocument(product) ? ".CATPart" : ".CATProduct";
            fileName = Path.Combine(path, fileName + extension);

            return OpenNewDocument(fileName, keepLink) != null;
        }

        /// <summary>
        /// Bir ProductDocument içine başka bir dökümanın elemanlarını linkler ile birlikte ekler
        /// </summary>
        /// <param name="target">Kaynağın kopyalanacağı hedef döküman</param>
        /// <param name="file">Kaynak döküman</param>
        /// <returns>True-False</returns>
        public static bool OpenNewDocumentTo(ProductDocument target, string file)
        {
            Logger.LogInfo("Dosya CATIA'ya ekleniyor. Dosya Adı: " + Path.GetFileName(file), true);

            try
            {
                var files = new object[] { file };
                var options = "All";
                target.Product.Products.AddComponentsFromFiles(files, ref options);
                Logger.LogInfo("Döküman başarıyla eklendi. Dosya Adı: " + Path.GetFileName(file), true);
                return true;

            }
            catch (Exception ex)
            {
                Logger.LogError("Döküman açılamadı. Hata Mesajı: " + ex.Message, true);
                return false;
            }
        }

        #endregion OPENER

        #region PRODUCT UI

        // Döküman input olarak alınıyor
        /// <summary>
        /// Bir dökümanı, Product içerisine ekler
        /// </summary>
        /// <param name="target">Hedef döküman</param>
        /// <param name="source">Eklenecek döküman</param>
        /// <param name="closeSourceDocument">Eklenen dökümanı kapat</param>
        public static bool AddDocumentComponent(ProductDocument target, Document source, bool closeSourceDocument)
        {
            bool result = true;

            Products products = target.Product.Products;

            try
            {
                PartDocument sourcePart;
                ProductDocument sourceProduct;

                if ((sourcePart = source as PartDocument) != null)
                {
                    products.AddComponent(sourcePart.Product);
                }
                else if ((sourceProduct = source as ProductDocument) != null)
                {
                    products.AddComponent(sourceProduct.Product);
                }
                else
                {
                    result = false;
                }

                if (closeSourceDocument)
                {
                    source.Close();
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        #endregion PRODUCT UI

        #region FILE

        // Performansın artması için type'lar string olarak gönderilmli
        /// <summary>
        /// Aktif dökümanı istenilen dosya formatında export eder
        /// </summary>
        /// <param name="fileName">Eklenecek dosya yolu</param>
        /// <param name="format">Format type. Market as string</param>
        /// <returns>True-False</returns>
        public static bool ExportActiveDocument(string fileName, string format)
        {
            Document document = GetActiveDocument();
            if (document == null)
            {
                return false;
            }

            try
            {
                document.ExportData(ref fileName, ref format);
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError("Döküman export edilemedi. Dosya Adı: " + fileName + " Hata Mesajı: " + ex.Message, true);
            }
            return false;
        }

        /// <summary>
        /// Gelen Product/Part dökümanı için, ProductDocument olup olmadığını kontrol eder. Eğer ProductDocument değilse TRUE, product ise ve montaj ise FALSE döner
        /// </summary>
        /// <param name="pro">Product/Part nesnesi tanımlanır</param>
        /// <returns>True/False</returns>
        public static bool IsPartDocument(Product pro)
        {
            try
            {
                Document document = pro.ReferenceProduct.Parent as Document;
                return document is PartDocument;
            }
            catch (Exception ex)
            {
                Logger.LogError("Gönderilen parça/montaj'ın tipi öğrenilirken bir hata oluştu. Gönderilen nesne: " + pro.Name + ". Hata mesajı: " + ex.Message, true);
                return true; // Montaj olmayan product'lar da düşsün
            }
        }

        /// <summary>
        /// Dökümanı, Send To servisi ile bağlı dosyalarıyla birlikte hedef klasöre gönderir
        /// </summary>
        /// <param name="doc">Gönderilecek döküman</param>
        /// <param name="newFolder">Dosyaların gönderileceği hedef klasör</param>
        /// <param name="renameList">Eski dosya adı - yeni dosya adı listesi. NULL ise isimler değiştirilmez</param>
        /// <returns>True-False</returns>
        public static bool SendDocumentTo(Document doc, string newFolder, Dictionary<string, string> renameList)
        {
            SendToService sendTo = CatInstanceApp.GetApplicationObject().CreateSendTo();
            string initialFile = doc.FullName;
            sendTo.SetInitialFile(ref initialFile);
            sendTo.SetDirectoryFile(ref newFolder);

            if (renameList != null)
            {
                foreach (KeyValuePair<string, string> item in renameList)
                {
                    string oldName = item.Key;
                    string newName = item.Value;
                    sendTo.SetRenameFile(ref oldName, ref newName);
                }
            }

            try
            {
                sendTo.Run();
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError("Döküman hedef klasöre gönderilemedi. Klasör: " + newFolder + " Hata Mesajı: " + ex.Message, true);
            }
            return false;
        }

        /// <summary>
        /// CTRL+S aracılığıyla, daha önce altında save edilmemiş olan nesneleri isimleri ile save eder
        /// </summary>
        /// <param name="pro">Sadece montajlar için geçerli. Part'lar için order ile isimlendirme yapılmayacağı varsayılmıştır</param>
        /// <param name="newFolder">Kaydedilecek olan dosyanın kaydedileceği hedef</param>
        /// <param name="keepFileNames">True ise isimleri aynı olan parçaların adı değiştirilmez</param>
        /// <returns>Altı save olan tüm elemanlar için işlem yapılıyor mu yapılıyor</returns>
        public static bool SaveDocumentAsItsName(Product pro, string newFolder, bool keepFileNames)
        {
            // Alt elemanlar path'lerini update edemiyor CATIA'da şimdilik. Manuel update edilmeli
            return _SaveDocumentAsItsName(ref pro, newFolder, keepFileNames);
        }

        // Recursive method. SaveDocumentAsItsName içerisinden çağrılır.
        // newFolder ile gelen path, File objesi üzerinde tanımlanacak ve nesne buna göre path'i değiştirecektir.
        // Eğer newFolder geçerli bir klasör değilse, dökümanlar mevcut path'lerinde save edilecektir.

        /// <summary>
        /// CTRL+S aracılığıyla, daha önce altında save edilmemiş olan nesneleri isimleri ile save eder
        /// </summary>
        /// <param name="cpro">Sadece montajlar için geçerli. Part'lar için order ile isimlendirme yapılmayacağı varsayılmıştır</param>
        /// <param name="newFolder">Kaydedilecek olan dosyanın kaydedileceği hedef</param>
        /// <param name="keepFileNames">True ise isimleri aynı olan parçaların adı değiştirilmez</param>
        /// <returns>Altı save olan tüm elemanlar için işlem yapılıyor mu yapılıyor</returns>
        private static bool _SaveDocumentAsItsName(ref Product cpro, string newFolder, bool keepFileNames)
        {
            // Eğer part document değil ise girer
            // seçilen dökümanlara uğrayan montajlar da buna giriyor
            // montajın dökümanı dökümandığı döküman olduğu çin Rpoduct olarak gözükmüyor
            Document currentDocument = cpro.ReferenceProduct.Parent as Document;
            PartDocument partDoc = currentDocument as PartDocument;
            ProductDocument productDoc = currentDocument as ProductDocument;

            string filepath = "";

            // New file path'i oluşturuluyor
            if (Directory.Exists(newFolder))
            {
                // Part Number uzantısı x -- FileName uzantısı x
                if (keepFileNames)
                {
                    string fileName = Path.GetFileName(currentDocument.FullName);
                    filepath = Path.Combine(newFolder, fileName);
                }
                else
                {
                    // Part Number uzantısı o -- FileName uzantısı x
                    string partNumber = partDoc != null ? partDoc.Product.PartNumber : productDoc.Product.PartNumber;
                    string fileExtension = Path.GetExtension(currentDocument.FullName);
                    filepath = Path.Combine(newFolder, partNumber + fileExtension);
                }
            }
            else
            {
                // Folder path'i geçersiz ise kendi üzerini refer alıyor
                filepath = currentDocument.FullName;
            }

            // Save işlemi yapılıyor
            if (partDoc != null)
            {
                try
                {
                    currentDocument.SaveAs(ref filepath);
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex.Message, true);
                    return false;
                }
            }

            // Montaj ise tüm altı save ediliyor. Sonrasında kendisi save ediliyor
            bool result = true;
            Products products = null;
            try
            {
                products = cpro.ReferenceProduct.Products;
            }
            catch { }

            if (products != null)
            {
                for (int i = 1; i <= products.Count; i++)
                {
                    object index = i;
                    Product item = products.Item(ref index);
                    try
                    {
                        var parent = item.ReferenceProduct.Parent;
                    }
                    catch
                    {
                        // Eğer hata dönerse montaj'ı temsil ediyordur
                        continue;
                    }
                    result &= _SaveDocumentAsItsName(ref item, newFolder, keepFileNames); // recursive
                }
            }

            // Alt elemanlar save edildikten sonra kendisi save ediliyor
            try
            {
                currentDocument.SaveAs(ref filepath);
                return result;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.Message, true);
                return false;
            }
        }

        /// <summary>
        /// CATIA'da açık olan tüm dökümanları sondan başa doğru save eder.
        /// </summary>
        /// <returns>Save edilemeyen döküman sayısı</returns>
        public static int SaveAllDocuments()
        {
            int errorCounter = 0;
            Application app = CatInstanceApp.GetApplicationObject();
            int count = app.Documents.Count;
            for (int i = 1; i <= count; i++)
            {
                object index = count - i + 1;
                Document doc = app.Documents.Item(ref index);
                if (doc != null)
                {
                    try
                    {
                        doc.Save();
                    }
                    catch
                    {
                        errorCounter++;
                    }
                }
            }
            return errorCounter;
        }

        #endregion FILE

        #region SELECTION FUNCTIONS


        /// <summary>
        /// Instance nesnesinin active state bilgisini getirir
        /// </summary>
        /// <param name="product">CATIA'da Tree yapısı üzerinde görünen Instance nesnesi</param>
        /// <returns>True: Aktif - False: Pasif</returns>
        public static bool GetActiveState(Product product)
        {
            string instanceName, modelName, paramName;

            try
            {
                instanceName = product.Name;
                modelName = ((Product)((Products)product.Parent).Parent).PartNumber;
                paramName = "Component Activation State";

                // Legacy'den gelen additional parameter'lı hali
                string paramPath = modelName + @"\" + instanceName + @"\" + paramName;
                object indexer = paramPath;

                // Eğer Part değil ise View referans alınıyordur.
                // View referansından Additional Param değeri bulamadığı için, ana model üzerinden değer bulunanılıyor
                if (product.Parameters != null)
                {
                    // Parça olmasızın diye hata gider. Hatanın şartları araştırılmalı
                    return product.Parameters.Item(ref indexer).ValueAsString() == "true";
                }
            }
            catch
            {

            }
            return true; // Default true
        }

        #region "Select With Instance Name" Regions

        /// <summary>
        /// Montaj ağacında parçayı bul ve seç
        /// </summary>
        private static Product FindNode(Product parent, string instanceName)
        {
            if (parent.Name == instanceName)
            {
                return parent;
            }

            // Eleman bu seviyede degilse alt kirilimlara bak
            for (int i = 1; i <= parent.Products.Count; i++)
            {
                object indexer = i;
                Product child = parent.Products.Item(ref indexer);
                if (child.Name == instanceName)
                {
                    return child;
                }
                child = FindNode(child, instanceName);
                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }

        private static Product GetProductFromInstanceName(string instanceName)
        {
            ProductDocument doc = GetActiveProductDocument();
            if (doc == null)
            {
                return null;
            }

            // Model ismi kullanılarak mevcutta parçanın altında kullanılacak olan bu isimdeki dokuman fnd'ler
            return FindNode(doc.Product, instanceName);
        }

        public static bool SelectProductWithInstanceName(string instanceName)
        {
            Product product = GetProductFromInstanceName(instanceName);
            if (product == null)
            {
                return false;
            }

            Selection selection = GetActiveDocument().Selection;
            selection.Clear();
            selection.Add(product);

            return true;
        }

        #endregion

        #region EXTERNAL

        public static Product AddExternalPartToProduct(ProductDocument productDocument, PartDocument partDocument)
        {
            Logger.LogInfo(partDocument.Name + " parçası " + productDocument.Name + " montajına ekleniyor", true);
            try
            {
                Product addedProduct = productDocument.Product.Products.AddExternalComponent(partDocument);
                // Modele ekleme işlemi bu noktada yapılmadı. Henüz user onayı alınmadı
                if (addedProduct == null)
                {
                    Logger.LogWarning("Parça, montaja eklenirken bir sorun oluştu. Tekrar deneyiniz", true);
                }
                else
                {
                    Logger.LogInfo("Parça, başarıyla montaja eklendi", true);
                }
                return addedProduct;
            }
            catch
            {
                Logger.LogError("Parça, montaja eklenirken bir sorun oluştu. Bu durum genellikle daha önce yarıda kalmış bir işlem olursa gerçekleşir. Lütfen CATIA'yı yeniden açıp tekrar deneyiniz.", true);
                return null;
            }
        }


        #endregion



        #region NAMING

        public static bool SetupLevelOrderNaming(string prefix)
        {
            // aktif document ismini override ediyoruz
            ProductDocument document = GetActiveProductDocument();
            if (document == null)
            {
                return false;
            }
            RenameNode(document.Product.ReferenceProduct, prefix, 1, 1);
            return true;
        }

        /// <summary>
        /// Product'ın Part Number'ını prefix, seviye ve sıra ile verir. Alt elemanlar bir alt seviyede, sıralarıyla isimlendirilir
        /// </summary>
        private static void RenameNode(Product product, string prefix, int level, int order)
        {
            product.PartNumber = prefix + "_" + level + "_" + order;
            for (int i = 1; i <= product.Products.Count; i++)
            {
                object indexer = i;
                RenameNode(product.Products.Item(ref indexer), prefix, level + 1, i);
            }
        }

        /// <summary>
        /// Part veya Product dökümanının Part Number'ını değiştirir
        /// </summary>
        public static bool SetDocumentPartNumber(Document document, string partNumber)
        {
            Product product = document is PartDocument ? ((PartDocument)document).Product : (document as ProductDocument)?.Product;
            if (product == null)
            {
                Logger.LogWarning("Part Number atanacak Part veya Product dökümanı bulunamadı", true);
                return false;
            }

            try
            {
                product.PartNumber = partNumber;
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError("Part Number atanırken bir hata oluştu. Hata Mesajı: " + ex.Message, true);
                return false;
            }
        }

        #endregion

        #region GEOMETRIC


        /// <summary>
        /// Gönderilen filtreye uygun CATIA'da seçim yapmayı zorlar. Elemanı seçene kadar döngüden çıkmaz. Esc yolu ile çıkılır. Buna göre return eder
        /// </summary>
        /// <param name="document">Seçimin yapılacağı uygulamaya ait döküman</param>
        /// <param name="message">Kullanıcıya gösterilecek mesaj</param>
        /// <param name="filters">Seçim filtreleri</param>
        /// <returns>True-False</returns>
        public static bool ForceSelect(Document document, string message, object[] filters)
        {
            Selection selection = document.Application.ActiveDocument.Selection;
            selection.Clear();

            try
            {
                if ("Normal" == selection.SelectElement2(filters, ref message, false))
                {
                    Logger.LogInfo("Seçim başarılı", true);
                    return true;
                }

                Logger.LogWarning("Seçim yapılırken bir hata oluştu", true);
                return false;
            }
            catch // Selection ESC'lenerek iptal edildiyse hata geliyor
            {
                Logger.LogError("Seçim yapılırken bir hata oluştu", true);
                return false;
            }
        }

        public static void SetItemHideShow(AnyObject anyObject, bool isHide)
        {
            try
            {
                Selection selection = anyObject.Application.ActiveDocument.Selection;
                selection.Clear();
                selection.Add(anyObject);
                if (isHide)
                {
                    selection.VisProperties.SetShow(CatVisPropertyShow.catVisPropertyNoShowAttr);
                }
                else
                {
                    selection.VisProperties.SetShow(CatVisPropertyShow.catVisPropertyShowAttr);
                }
            }
            catch
            {

            }
        }

        #endregion

        #region COPY - PASTE

        /// <summary>
        /// Bir nesneyi, bir nesnenin içine kopyalayıp yapıştırır
        /// </summary>
        /// <param name="target">Product - Kopyalanacak nesnelerin yapıştırılacağı hedef nesne</param>
        /// <param name="source">Kopyalanacak nesne. Product/Part olarak kullanılır</param>
        /// <param name="sourceParent">Verilirse kopyalanacak nesne bu Product altında isim ile aranır</param>
        /// <returns>Yapıştırılan nesneyi geri döner</returns>
        public static AnyObject CopyObject(AnyObject target, AnyObject source, Product sourceParent = null)
        {
            Logger.LogInfo("Kopyalama işlemi yapılıyor", true);

            if (target == null || source == null)
            {
                Logger.LogWarning("Gönderilen parametreler NULL. İşlem iptal ediliyor", true);
                return null;
            }

            Selection selection = target.Application.ActiveDocument.Selection;

            try
            {
                selection.Clear();

                if (sourceParent != null)
                {
                    string searchStr = "'Product Structure'.'Product'.Name='" + sourceParent.Name + "';all";
                    selection.Search(ref searchStr);
                    if (selection.Count2 == 0)
                    {
                        Logger.LogWarning("Search işlemi ile hiç sonuç bulunamadı. Search: " + searchStr, true);
                        return null;
                    }

                    searchStr = "Name='" + source.Name + "';sel";
                    selection.Search(ref searchStr);
                    if (selection.Count2 == 0)
                    {
                        Logger.LogWarning("Search işlemi ile hiç sonuç bulunamadı. Search: " + searchStr, true);
                        return null;
                    }
                }
                else
                {
                    selection.Add(source);
                }

                selection.Copy();

                selection.Clear();
                selection.Add(target);

                selection.Paste();

                return selection.Item(1).Value as AnyObject;
            }
            catch (Exception ex)
            {
                Logger.LogError("Kopyalama yapılırken bir hata oluştu. Lütfen tekrar deneyiniz. Hata Mesajı: " + ex.Message, true);
                return null;
            }
        }


        /// <summary>
        /// Bir nesneyi, bir nesnenin içine special olarak kopyalayıp yapıştırır
        /// </summary>
        /// <param name="target">Product/Part. Kopyalanacak nesnelerin yapıştırılacağı hedef nesne</param>
        /// <param name="itemToBeCopied">Product/Part. Kopyalanacak nesne</param>
        /// <param name="isWithoutLink">Kopyalanacak nesne ile arasına link konsun mu</param>
        /// <param name="isCopyDone">Kopyalama işlemi harici olarak atlanacak ise</param>
        /// <returns>Yapıştırılan nesneyi geri döner</returns>
        public static Product CopySpecial(AnyObject target, AnyObject itemToBeCopied, bool isWithoutLink, bool isCopyDone)
        {
            Logger.LogInfo("Kopyalama işlemi yapılıyor", true);

            if (target == null || itemToBeCopied == null)
            {
                Logger.LogWarning("Gönderilen parametreler NULL. İşlem iptal ediliyor", true);
                return null;
            }

            try
            {
                Selection selection = target.Application.ActiveDocument.Selection;

                if (!isCopyDone)
                {
                    selection.Clear();
                    selection.Add(itemToBeCopied);
                    selection.Copy();
                }

                selection.Clear();
                selection.Add(target);

                string specificationName = "";

                // Copy With link ve Without Link seçme durumu
                if (target is Product)
                {
                    specificationName = isWithoutLink ? "CATSpecBreakLink" : "CATProdCont";
                }
                else if (target is Part)
                {
                    specificationName = isWithoutLink ? "CATPrtResultWithOutLink" : "CATPrtResult";
                }

                if (specificationName == string.Empty)
                {
                    return null;
                }

                selection.PasteSpecial(ref specificationName);

                return selection.Item2(1).Value as Product;
            }
            catch (Exception ex)
            {
                Logger.LogError("Kopyalama yapılırken bir hata oluştu. Lütfen tekrar deneyiniz. Hata Mesajı: " + ex.Message, true);
                return null;
            }
        }

        #endregion COPY - PASTE

        #region Misc

        /// <summary>
        /// Part Number'dan parenti getirir
        /// </summary>
        /// <param name="product">Montaj</param>
        /// <param name="partNumber">Target</param>
        public static Product GetParentWithPartNumber(Product product, string partNumber)
        {
            if (product == null)
            {
                Logger.LogWarning("Parent'ının bulunması için gönderilen product null. InstanceName: " + partNumber, true);
                return null;
            }

            try
            {
                foreach (Product p in product.Products)
                {
                    // Instance Name en alt seviyede olmalı ki bir üst elemanı getirebilelim
                    if (p.Products.Count == 0)
                    {
                        if (p.PartNumber == partNumber)
                        {
                            Logger.LogInfo("Parent Product bulundu. PartNumber: " + partNumber + " Parent: " + product.PartNumber, true);
                            return product;
                        }
                    }

                    // Eğer alt parça ise derinlemesine ilerliyoruz
                    if (p.Products.Count > 0)
                    {
                        Product temp = GetParentWithPartNumber(p, partNumber); // recursive
                        if (temp != null)
                        {
                            return temp; // sonuç buldu, root'a gönderiliyor
                        }
                        // sonuç bulamadıysa döngü devam edecek
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Instance name aranırken bir hata oluştu. Hata Mesajı: " + ex.Message, true);
            }
            return null;
        }

        #endregion

        #endregion

        #region Enums

        public enum DocumentSelectionType
        {
            PART,
            PRODUCT
        }

        #endregion
    }
}
