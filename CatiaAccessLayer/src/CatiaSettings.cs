/*
 * Holds an enum of CATIA setting controller names with fixed numeric values; the class has no
 * state or behavior of its own.
 */
using Utilities;
using INFITF;

namespace CatiaAccessLayer
{
    public class CatiaSettings
    {
        public CatiaSettings()
        {
        }

        public enum Controller
        {
            CATDrwDraftingSettingCtrl = 0,
            CATLieKnowledgeSheetSettingCtrl = 1,
            CATMmuPartInfrastructureSettingCtrl = 2,
            DrawingImportSettingCtrl = 3
        }
    }
}
