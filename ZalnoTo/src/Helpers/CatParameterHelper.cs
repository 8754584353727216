/*
 * Reads the part and product parameter definitions from the local SQLite table "parametre" and
 * compares them with the parameters stored on a CATIA part or product. SyncParameters creates each
 * listed part parameter that is missing, with an empty value, and reports progress through the
 * logger. CheckParameterStatus picks the part or product list by document type and collects the
 * current values, and it reports missing or empty parameters through a ref string. The remaining
 * helpers add a hidden identifier parameter and build a product identifier from three parameter
 * values. Every read of PartParams or ProductParams runs a new database query.
 */
#region Using Directives
using CatiaAccessLayer;
using CatiaAccessLayer.CatDocument;
using static CatiaAccessLayer.CatiaParameter;

using ZalnoTo.Variables;

using System.Collections.Generic;
using System.Linq;

using MECMOD;

using ProductStructureTypeLib;

using INFITF;
using ZalnoTo.Types;
#endregion

namespace ZalnoTo.Helpers
{
    public static class CatParameterHelper
    {
        public static class ParcaMontaj
        {
            /// <summary>
            /// Adds each "Part" definition the part lacks, with an empty value, and leaves existing
            /// parameters and their values untouched. The percentage follows itemNo, so with 4
            /// definitions it shows 25, 50, 75 and 100.
            /// </summary>
            public static void SyncParameters(Part part)
            {

                Utilities.Logger.LogInfo("Parametreler veritabanı ile eşitleniyor");
                Utilities.Logger.UpdatePercentage(0);
                Utilities.Logger.SetStatusVisibility(true);

               KnowledgewareTypeLib.Parameters mainParameters =  CatiaParameter.GetParametersObject(part);              

                // PartParams queries the database on every read, so the list is taken once here
                // and used for both the loop and the Count in the percentage.
                List<ParameterType> parameterTypes = PartParams;
                int itemNo = 0;
                foreach (var paramType in parameterTypes)
                {
                    var parameter = CatiaParameter.HasParameter(mainParameters, paramType.ParamName);
                    // A parameter counts as missing only when the lookup returns null, and only
                    // then is it created.
                    if (parameter == null)
                    {
                        CatiaParameter.AddParameterWithCheck(part, paramType.ParamName, string.Empty);
                    }

                    itemNo += 1;
                    Utilities.Logger.UpdatePercentage(itemNo * 100 / parameterTypes.Count);
                }
                Utilities.Logger.SetStatusVisibility(false);
                Utilities.Logger.LogInfo("Parametreler veritabanı ile eşitlendi");
            }
        }

        #region Dökümantasyon Helper

        /// <summary>
        /// Builds a new list from the database on each access, so later changes to the table are
        /// picked up.
        /// </summary>
        public static List<ParameterType> ProductParams => GetDBParameters("Product");

        public static List<ParameterType> PartParams => GetDBParameters("Part");

        /// <summary>
        /// Turns each row whose ParametreTipi equals type into a ParameterType with an empty value.
        /// Doluluk and IsRequiredForControl count as true only when their text is exactly "1". If
        /// the table has no IsRequiredForControl column, the short-circuit makes the flag false
        /// without reading the row. No matching rows give an empty list.
        /// </summary>
        private static List<ParameterType> GetDBParameters(string type)
        {
            System.Data.DataTable dtParameters = Generic._dbSqlite.GetTableWithQuery("SELECT * FROM parametre WHERE ParametreTipi='" + type + "'");

            List<ParameterType> parameters = new List<ParameterType>();
            foreach (System.Data.DataRow dr in dtParameters.Rows)
            {
                ParameterType parameter = new ParameterType()
                {
                    ParamName = dr["Parametre"].ToString(),
                    ParamValue = string.Empty,
                    IsFillRequired = dr["Doluluk"].ToString() == "1",
                    IsRequiredForControl = dtParameters.Columns.Contains("IsRequiredForControl") && dr["IsRequiredForControl"].ToString() == "1"
                };
                parameters.Add(parameter);
            }

            return parameters;
        }

        #endregion

        #region Stoper Helper
        /// <summary>
        /// Adds the identifier parameter to target with an empty value and then hides it, so the
        /// order matters: it must exist before it can be hidden. The name defaults to
        /// Generic._midadorIDX.
        /// </summary>
        public static void SetMidadorIdentifier(AnyObject target, string identifier = Generic._midadorIDX)
        {
            CatiaAccessLayer.CatiaParameter.AddParameterWithCheck(target, identifier, string.Empty, false);
            CatiaAccessLayer.CatiaParameter.SetParameterVisible(target, identifier, false);
        }

        #endregion

        /// <summary>
        /// Uses the part definitions when pro belongs to a part document and the product
        /// definitions otherwise, then runs the shared check.
        /// </summary>
        public static List<ParameterType> CheckParameterStatus(ProductStructureTypeLib.Product pro, bool isFilledCheck, bool isRequiredCheckOnly, ref string problem)
        {
            List<ParameterType> controlledParameters = null;
            if (CatiaAccessLayer.CatDocument.CatDocument.IsPartDocument(pro))
            {
                controlledParameters = PartParams;
            }
            else
            {
                controlledParameters = ProductParams;
            }

            return CheckParameterStatus(pro, controlledParameters, isFilledCheck, isRequiredCheckOnly, ref problem);
        }

        /// <summary>
        /// The result is all or nothing. It is the name/value pairs of the checked parameters, or
        /// an empty list with problem set once any check fails. "Adet" is never checked. With
        /// isRequiredCheckOnly, only definitions flagged IsRequiredForControl are checked. An empty
        /// value is an error only when isFilledCheck and IsFillRequired are both true.
        /// </summary>
        private static List<ParameterType> CheckParameterStatus(ProductStructureTypeLib.Product pro, List<ParameterType> parameterTypes, bool isFilledCheck, bool isRequiredCheckOnly, ref string problem)
        {
            // Cleared first so that callers can read empty text as success.
            problem = string.Empty;
            KnowledgewareTypeLib.Parameters parameters = CatiaAccessLayer.CatiaParameter.GetParametersObject(pro);
            // Without a usable collection no name could be found, so the method stops before
            // checking any definition.
            if (parameters == null || parameters.Count == 0)
            {
                problem = "CATIA'dan Parameters nesnesi alınamadı";
                return new List<ParameterType>();
            }

            List<string> errors = new List<string>();
            List<ParameterType> parameterList = new List<ParameterType>();
            foreach (ParameterType parameterType in parameterTypes)
            {
                // Item takes its key as a ref object, so the name is held in an object variable
                // and passed by reference.
                object paramName = parameterType.ParamName;
                if (paramName.ToString() == "Adet")
                {
                    continue;
                }
                if (isRequiredCheckOnly && !parameterType.IsRequiredForControl)
                {
                    continue;
                }

                try
                {
                    if (parameters.Item(ref paramName) == null)
                    {
                        errors.Add(paramName.ToString() + " parametresi bulunamadı");
                    }
                    else
                    {
                        string paramValue = parameters.Item(ref paramName).ValueAsString();
                        if (isFilledCheck && parameterType.IsFillRequired && paramValue.Length == 0)
                        {
                            errors.Add(paramName.ToString() + " parametresi boş");
                        }
                        else
                        {
                            parameterList.Add(new ParameterType(parameterType.ParamName, paramValue));
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Utilities.Logger.LogError(pro.PartNumber + " parça/montajında " + paramName + " parametresi aranırken bir hata oluştu. Hata Mesajı: " + ex.Message);
                    errors.Add(paramName.ToString() + " parametresi bulunamadı");
                }
            }
            if (errors.Any())
            {
                // For example, "A parametresi bulunamadı, B parametresi boş".
                problem = string.Join(", ", errors.ToArray());
                return new List<ParameterType>();
            }

            return parameterList;
        }


        /// <summary>
        /// Joins ProductNo, ProductTipNo and ProductAdi with underscores. For example, "12", "3"
        /// and "Kapak" give "12_3_Kapak".
        /// </summary>
        public static string GetProductIdentifier(Product product)
        {
            var productName = CatiaParameter.GetParameterValue(product, "ProductAdi");
            var productNo = CatiaParameter.GetParameterValue(product, "ProductNo");
            var productTypeNo = CatiaParameter.GetParameterValue(product, "ProductTipNo");

            return $"{productNo}_{productTypeNo}_{productName}";
        }
    }
}
