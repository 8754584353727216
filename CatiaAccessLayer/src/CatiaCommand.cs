/*
 * Sends named CATIA commands to the running application and first prepares the document selection
 * that several of those commands act on. RunCommand is the single sending path: it tries a VB
 * helper first and, if that returns error text, falls back to the application's StartCommand. The
 * public wrappers clear the selection and add the target object (or, for contextual links, the
 * parent assembly and a part-number search), then run the command. Two of them then call a window
 * helper, and only if the command was sent.
 */
using System;
using System.Diagnostics;
using INFITF;
using Utilities;
using CatiaAccessLayer.CatDocument;
using CatiaAccessLayer.CatInstance;


namespace CatiaAccessLayer
{
    public static class CatiaCommand
    {
        // Command Resource
        private const string _openInNewWindow = "Open in New Window";
        /// <summary>
        /// These are command names as CATIA lists them, passed unchanged to RunCommand.
        /// </summary>
        private const string _ToggleCompass = "Compass";
        private const string _BalloonGeneration = "Balloon Generation";
        private const string _UIActivate = "FrmActivate";
        private const string _DefineContextualLinks = "Define Contextual Links";
        private const string _ZoomOut = "Zoom Out";
        private const string _ZoomIn = "Zoom In";
        private const string _DefineInWorkObject = "Define In Work Object";

        /// <summary>
        /// These are internal so that CatiaView can hide and show the compass around screenshots
        /// and center the graph on a search result.
        /// </summary>
        internal const string _ShowCompass = "CompassDisplayOn";
        internal const string _HideCompass = "CompassDisplayOff";
        internal const string _CenterGraph = "Center Graph";
        internal const string _InstantiateFromDocument = "Instantiate From Document";


        /// <summary>
        /// Returns false when no application instance is attached, without trying to send. A null
        /// or empty result from the VB helper means success. Any other text is treated as an error
        /// message: it is logged and the command is retried through StartCommand. Both paths return
        /// true; false comes only from an exception thrown while sending.
        /// </summary>
        internal static bool RunCommand(string command)
        {
            var catInstance = CatInstanceApp._applicationInstance;
            if (catInstance == null)
            {
                Logger.LogWarning("Açık bir CATIA bulunamadı. Komut gönderilemedi", true);
                return false;
            }

            Logger.LogInfo("Command çalıştırılıyor. Command: '" + command + "'", true);

            try
            {
                var result = CatiaAccessLayerVB.Command.RunCommand(command);
                if (!string.IsNullOrEmpty(result))
                {
                    Logger.LogError("CATIA'ya VB ile komut gönderilirken bir hata oluştu. C# deneniyor. Komut: '" + command + "'. Hata Mesajı: " + result, true);
                    Logger.LogError("CATIA'ya komut gönderilirken bir hata oluştu", true);
                    catInstance.StartCommand(command);
                    Logger.LogInfo("Komut başarılı bir şekilde çalıştı. Komut: '" + command + "'", true);
                    return true;
                }

                Logger.LogInfo("Komut başarılı bir şekilde çalıştı. Komut: '" + command + "'", true);
                return true;
            }
            catch (Exception exc)
            {
                Logger.LogError("CATIA'ya komut gönderilirken bir hata oluştu. Komut: '" + command + "'. Hata Mesajı: " + exc.Message, true);
            }

            return false;
        }

        public static void ToggleCompassVisibility()
        {
            RunCommand(_ToggleCompass);
        }
        /// <summary>
        /// Commands act on the current selection, so the selection is reduced to the item before
        /// the command runs.
        /// </summary>
        public static void OpenInNewWindow(AnyObject item)
        {
            var sel = CatDocument.CatDocument.GetActiveDocument().Selection;
            sel.Clear();
            sel.Add(item);

            RunCommand(_openInNewWindow);
        }
        public static bool GenerateBalloons()
        {
            return RunCommand(_BalloonGeneration);
        }
        /// <summary>
        /// Accepts only a Part or Product; any other object returns false with a warning. After
        /// selecting the item, it finds processes named CNEXT and passes the first one's id to the
        /// VB helper. With several such processes the first listed one is used; with none, it
        /// returns false without activating.
        /// </summary>
        public static bool UIActivateItem(AnyObject item)
        {
            var sel = item.Application.ActiveDocument.Selection;

            if (!(item is ProductStructureTypeLib.Product) && !(item is MECMOD.Part))
            {
                Logger.LogWarning("UI Activate için gönderilen nesne bir Part veya Product değil. İşlem yapılmayacak", true);
                return false;
            }

            sel.Clear();
            sel.Add(item);

            var procList = Process.GetProcessesByName("CNEXT");

            if (procList.Length == 0) return false;
            CatiaAccessLayerVB.Command.UIActivate(procList[0].Id, "");
            return true;
        }
        public static bool DefineContextualLinks(ProductStructureTypeLib.Product product)
        {
            var sel = product.Application.ActiveDocument.Selection;

            sel.Clear();
            // Product.Parent is the Products collection, whose Parent is the owning product. When
            // this chain yields null, only the product itself is selected.
            var parentProduct = (product.Parent as ProductStructureTypeLib.Products)?.Parent as ProductStructureTypeLib.Product;
            // parent product varsa her ikisini de seç
            if (parentProduct != null)
            {
                sel.Add(parentProduct);
                // The query matches this product's part number, and the ";sel" suffix sets the
                // search scope to the current selection.
                var partNumber = "'Assembly Design'.Part.'PART NUMBER'=" + product.PartNumber + ";sel";
                sel.Search(partNumber);
            }
            // parent yoksa sadece product'ı seç
            else
            {
                sel.Add(product);
            }

            // The && short-circuits, so the window helper runs only when the command was sent.
            return RunCommand(_DefineContextualLinks) && CatiaWindowHandler.DefineContextualLinks();
        }
        /// <summary>
        /// Selects only the given object, then sends the command. If it was sent, the same window
        /// helper as in DefineContextualLinks runs.
        /// </summary>
        public static bool DefineInWorkObject(AnyObject itemToBeDefined)
        {
            var sel = itemToBeDefined.Application.ActiveDocument.Selection;
            sel.Clear();
            sel.Add(itemToBeDefined);

            return RunCommand(_DefineInWorkObject) && CatiaWindowHandler.DefineContextualLinks();
        }
        public static void ZoomOut()
        {
            RunCommand(_ZoomOut);
        }
        public static void ZoomIn()
        {
            RunCommand(_ZoomIn);
        }

    }
}
