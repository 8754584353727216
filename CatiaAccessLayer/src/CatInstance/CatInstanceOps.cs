/*
 * Runs actions against the CATIA session cached by CatInstanceApp: toggling file alerts,
 * instantiating power copies, running macro scripts, reading the current workbench and cancelling
 * the active command. A power copy is instantiated either through the part's InstanceFactory, with
 * the user picking each input interactively, or by handing the file path to CatiaWindowHandler.
 * Script execution goes through Command.ExecuteScript, whose returned string is empty on success
 * and carries an error message otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;

using INFITF;
using MECMOD;
using ProductStructureTypeLib;

using CatiaAccessLayerVB;
using CatiaAccessLayer.CatDocument;

using Utilities;
using System.Windows.Forms;

namespace CatiaAccessLayer.CatInstance
{
    public static class CatInstanceOps
    {
        /// <summary>
        /// Has no effect until a lookup in CatInstanceApp has cached an application, so one of its
        /// Get methods must be called first.
        /// </summary>
        public static void SetDisplayFileAlerts(bool show)
        {
            if (CatInstanceApp._applicationInstance != null)
            {
                CatInstanceApp._applicationInstance.DisplayFileAlerts = show;
            }
        }

        /// <summary>
        /// Drives the factory sequence in this order: BeginInstanceFactory, BeginInstantiate, one
        /// PutInputData per entry in inputsFilters, Instantiate, then EndInstantiate and
        /// EndInstanceFactory. Inputs are filled in list order, each from the user's selection at
        /// that moment.
        /// </summary>
        public static bool RunPowerCopy(PartDocument partDocument, string filePath, string powerCopyName,
                                        List<PowerCopyType> inputsFilters)
        {
            Utilities.Logger.LogInfo("Powercopy işlemlerine başlanıyor");

            try
            {
                var selection = partDocument.Selection;

                // The factory name goes through a local because the COM call takes it by ref. If
                // the cast yields null, the next call throws and the outer catch returns false.
                string factoryType = "InstanceFactory";
                var factory = partDocument.Part.GetCustomerFactory(ref factoryType) as InstanceFactory;
                factory.BeginInstanceFactory(ref powerCopyName, ref filePath);
                factory.BeginInstantiate();
                try
                {
                    foreach (PowerCopyType pcopyInput in inputsFilters)
                    {
                        Utilities.Logger.LogInfo(pcopyInput._selectionMessage);

                        // If the user doesn't complete a selection, the method returns false
                        // before Instantiate, and the finally block still closes the factory.
                        if (!CatDocument.CatDocument.ForceSelect(partDocument, pcopyInput._selectionMessage, pcopyInput._selectFilter))
                        {
                            return false;
                        }

                        string name = pcopyInput._inputName;
                        // Selection is 1-based, and only the first selected element becomes this
                        // input, whatever else was picked.
                        factory.PutInputData(ref name, selection.Item(1).Value);
                    }

                    factory.Instantiate();
                }
                finally
                {
                    // Both End calls run on success, on cancellation and on exceptions, so the
                    // factory isn't left open for the next power copy.
                    factory.EndInstantiate();
                    factory.EndInstanceFactory();
                }

                //update
                partDocument.Part.Update();

                Utilities.Logger.LogInfo("İşlem tamamlandı");
                return true;
            }
            catch (Exception exc)
            {
                Utilities.Logger.LogError("Powercopy çalıştırılırken bir hata meydana geldi. Hata Mesajı: " + exc.Message);
                return false;
            }
        }

        /// <summary>
        /// Only checks that a part document exists; the power copy itself runs through
        /// CatiaWindowHandler using the file path alone.
        /// </summary>
        public static bool RunPowerCopy(PartDocument partDocument, string filePath)
        {
            Utilities.Logger.LogInfo("Powercopy işlemlerine başlanıyor");

            try
            {
                if (partDocument == null)
                {
                    Utilities.Logger.LogWarning("Açık bir Part dokümanı bulunamadı. İşlem iptal ediliyor");
                    return false;
                }

                if (CatiaWindowHandler.RunPowerCopy(filePath))
                {
                    Utilities.Logger.LogInfo("İşlem tamamlandı");
                    return true;
                }

                Utilities.Logger.LogInfo("PowerCopy işlemi gerçekleştirilemedi. Lütfen tekrar deneyiniz.");
                return false;
            }
            catch (Exception exc)
            {
                Logger.LogError("Powercopy çalıştırılırken bir hata meydana geldi. Hata Mesajı: " + exc.Message);
                return false;
            }
        }

        /// <summary>
        /// Refreshes the application through GetApplication first and returns false if no CATIA is
        /// found. The controller name is the enum member's text, and only DrawingImportSettingCtrl
        /// is looked up in SettingControllers. A failed lookup is caught and reported as false.
        /// </summary>
        static bool ApplySetting(CatiaSettings.Controller controller, string tab, string section, string name, object value)
        {
            if (!CatInstanceApp.GetApplication()) return false;

            try
            {
                var settingController = CatInstanceApp._applicationInstance.SettingControllers;
                string controllerName = controller.ToString();
                if (controller == CatiaSettings.Controller.DrawingImportSettingCtrl)
                {
                    settingController.Item(ref controllerName);
                }
                Logger.LogInfo("Ayarlar uygulandı. Controller: " + controllerName);

                Logger.LogInfo("Ayarlar başarıyla uygulandı");

                return true;
            }
            catch (Exception exc)
            {
                Logger.LogError("Ayarlar uygulanamadı. Hata Mesajı: " + exc.Message);
                return false;
            }
        }

        public static bool ExecuteScript(string folderName, string fileName, string functionName, object[] parameters)
        {
            var result = Command.ExecuteScript(folderName, fileName, functionName, parameters);
            // An empty or null result is the success signal; any other text is the error message
            // from the script run.
            if (string.IsNullOrEmpty(result))
            {
                Logger.LogInfo("Macro başarılı bir şekilde CATIA'ya gönderildi. İşlem tamamlandı.");
                return true;
            }

            Logger.LogWarning("Macro çalıştırılırken bir hata oluştu. Hata Mesajı: " + result);
            return false;
        }

        public static bool RunNamingScript(string scriptPath, Product product, string partNumber, string instanceName)
        {
            // Splits the path into folder and file, so scripts\Rename.catvbs becomes folder
            // scripts and file Rename.catvbs. It then calls CATMain with the product, part number
            // and instance name, in that order.
            return ExecuteScript(Path.GetDirectoryName(scriptPath), Path.GetFileName(scriptPath), "CATMain", new object[] { product, partNumber, instanceName });
        }

        /// <summary>
        /// Queried from CATIA on every read; nothing is cached.
        /// </summary>
        public static string GetWorkBenchID
        {
            get
            {
                return Command.GetWorkbench();
            }
        }

        public static bool CancelCurrentOperation()
        {
            // Cancels by sending the Escape key to the CATIA window; the result is
            // CatiaWindowHandler's report of whether that send worked.
            return CatiaWindowHandler.SendEscapeToCatia();
        }
    }
}
