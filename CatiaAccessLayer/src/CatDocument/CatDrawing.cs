using System;
using CatiaAccessLayer;
using CatiaAccessLayer.TypesOps;
using DRAFTINGITF;
using INFITF;
using MECMOD;
using ProductStructureTypeLib;
using Utilities;

namespace CatiaAccessLayer.CatDocument
{
    public static class CatDrawing
    {
        /// <summary>
        /// Açık olan drawing dökümanını geri döner. Döküman yoksa null geri döner.
        /// </summary>
        public static DrawingDocument GetActiveDrawingDocument()
        {
            DrawingDocument doc = CatDocument.GetActiveDocument() as DrawingDocument;
            if (doc != null)
            {
                Logger.LogInfo("Aktif drawing dökümanı bulundu", true);

                return doc;
            }
            Logger.LogInfo("CATIA'da aktif bir drawing dökümanı bulunamadı", true);
            return doc;
        }

        /// <summary>
        /// Açık olan drawing dökümanı üzerine viewpointlari ekler
        /// </summary>
        /// <param name="sheet">Viewin ekleneceği page</param>
        /// <param name="product">İlgili parçayı referans alacaktır</param>
        /// <param name="viewType">Creation için listelenmiş view tipi</param>
        /// <param name="referenceAxis">Özel bir eksen atanacaksa ekleneyecek</param>
        public static DrawingView AddNewDrawingView(DrawingSheet sheet, Product product, CatiaView.ViewType viewType, double x, double y, AxisSystem referenceAxis)
        {
            if (product == null || sheet == null)
            {
                Logger.LogWarning("Gönderilen Product veya Sheet nesnesi tanımlı değil. İşlem iptal ediliyor", true);
                return null;
            }

            // string altında istenilen creation mode kolayca bulunabilir
            string value = string.Empty;
            switch (viewType)
            {
                case CatiaView.ViewType.VT_ISO:
                    value = "Isometric view";
                    break;
                case CatiaView.ViewType.VT_FRONT:
                    value = "Front view";
                    break;
                default:
                    Logger.LogInfo("Gönderilen View Type nesnesi için operasyonlar henüz tanımlanmadı. ViewType:" + viewType.ToString(), true);
                    return null;
            }

            Logger.LogInfo("Yeni bir View ekleniyor. Product: " + product.Name + " Sheet: " + sheet.Name + " ViewType: " + viewType.ToString(), true);

            try
            {
                DrawingView v = sheet.Views.Add(ref value);

                DrawingViewGenerativeBehavior behaviour = v.GenerativeBehavior;
                behaviour.Document = product;

                // Renkler belli bir moda göre inherit edilmesin 
                behaviour.ColorInheritanceMode = Cat3DColorInheritanceMode.cat3DColorInheritanceModeOff;

                // Viewler için ProjectionPlane. Varsayılanı XY düzlemi: (1, 0, 0) ve (0, 1, 0)
                double h1 = 1, h2 = 0;
                double v1 = 0, v2 = 1;
                double n1 = 0, n2 = 0;

                if (viewType == CatiaView.ViewType.VT_ISO)
                {
                    //Daha öncesi ithalatı yapılmış ve x - zin negatif gidiyor.
                    // x değerleri de buna göre ters çevrilip ekleniyor
                    h1 = -0.678;
                    h2 = -0.601;
                    //vertical vector
                    v1 = 0.73;
                    v2 = -0.498;
                    //normal vector
                    n1 = -.07;
                    n2 = 0.624;

                    behaviour.SetProjectionPlane(h1, v1, n1, h2, v2, n2);
                }
                else // front view için sol sıfır noktasını göstersin diye daha öncesi izdüşüm alınmış referans plane lazım
                {
                    if (referenceAxis != null)
                    {
                        CatAxisSystem.GetProcjectionFromAxis(referenceAxis, ref h1, ref v1, ref n1, ref h2, ref v2, ref n2);
                    }
                }

                behaviour.SetProjectionPlane(h1, v1, n1, h2, v2, n2);
                behaviour.Update();

                // Başlık otomatik geliyordu silinmeli
                if (v.Texts.Count > 0)
                {
                    v.Texts.Remove(1);
                }

                // Seçilen view'un aktif yapılması gerekir
                v.Activate();
                v.Scale = 1;
                v.x = x;
                v.y = y;

                // Ekleme yapıldıktan sonra ve zoom out işlemi yapıyoruz - Bu işlemler hazır CATScript'lerden alındı
                CatiaView.ReframeActiveWindow();
                CatiaCommand.ZoomOut();

                return v;
            }
            catch (Exception ex)
            {
                Logger.LogError("Gönderilen " + product.Name + " nesnesi için view eklenirken bir hata oluştu. Hata Mesajı: " + ex.Message, true);
                return null;
            }
        }
    }
}
