/*
 * Reads, creates, updates, hides, counts and removes CATIA knowledge parameters on a Part or
 * Product, and reorders list entries. All of this goes through a Parameters collection from
 * GetParametersObject. With asProperty that collection is the product's user-defined properties;
 * otherwise it is the root parameter set's direct parameters. The one-argument overload returns
 * the whole Parameters collection. Lookups go by name or by 1-based index, and missing names raise
 * COM errors that the methods catch and turn into null, empty strings, zero or false. The "with
 * check" methods look a parameter up first, then either change its value from a string or create
 * it typed after the .NET value.
 */
using Utilities;
using INFITF;
using MECMOD;
using ProductStructureTypeLib;
using KnowledgewareTypeLib;
using CatiaAccessLayer.CatDocument;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Data;

namespace CatiaAccessLayer
{
    public static class CatiaParameter
    {
        public enum ParameterEnum { Numeric, Text, Boolean }

        /// <summary>
        /// Describes one parameter for a form: its name, type, unit, default and current value as
        /// text, whether it is hidden or required, the control it appears in and any allowed
        /// values. AddParametersWithCheck reads only ParamName and ParamValue.
        /// </summary>
        public class ParameterType
        {
            public ParameterType()
            {

            }
            public ParameterType(string paramName, string value)
            {
                ParamName = paramName;
                ParamValue = value;
            }

            public string ParamName { get; set; }
            public ParameterEnum ParamType { get; set; }
            public string ParamUnit { get; set; }
            public object DefaultValue { get; set; }
            public string ParamValue { get; set; }
            public bool IsHidden { get; set; }
            public Control MappedControl { get; set; }
            public object[] ValueList { get; set; }
            public bool IsFillRequired { get; set; }
            public bool IsRequiredForControl { get; set; }

        }

        /// <summary>
        /// With asProperty, a Part's properties come from the product of the PartDocument that owns
        /// it. A Part whose parent is not a PartDocument, or a failing lookup, yields null. Without
        /// asProperty, the root parameter set's direct parameters are tried first, and the full
        /// Parameters collection is used if that throws. Targets that are neither Part nor Product
        /// also yield null.
        /// </summary>
        public static Parameters GetParametersObject(AnyObject target, bool asProperty)
        {
            if (target == null)
            {
                Logger.LogWarning("Gönderilen nesne NULL", true);
                return null;
            }

            Logger.LogInfo(target.Name + " nesnesi parametreleri alınıyor.", true);
            Part partTarget = target as Part;
            Product productTarget = target as Product;
            Parameters parameters = null;
            if (partTarget != null)
            {
                if (asProperty)
                {
                    PartDocument partDoc = partTarget.Parent as PartDocument;
                    if (partDoc != null)
                    {
                        try
                        {
                            parameters = partDoc.Product.UserRefProperties;
                        }
                        catch { }
                    }
                }
                else
                {
                    try
                    {
                        parameters = partTarget.Parameters.RootParameterSet.DirectParameters;
                    }
                    catch
                    {
                        parameters = partTarget.Parameters;
                    }
                }
            }
            else if (productTarget != null)
            {
                if (asProperty)
                {
                    try
                    {
                        parameters = productTarget.UserRefProperties;
                    }
                    catch
                    {

                    }
                }
                else
                {
                    try
                    {
                        parameters = productTarget.Parameters.RootParameterSet.DirectParameters;
                    }
                    catch
                    {
                        parameters = productTarget.Parameters;
                    }
                }
            }
            return parameters;
        }
        /// <summary>
        /// Always returns the full Parameters collection of a Part or Product, with no root-set or
        /// property choice. Other targets yield null.
        /// </summary>
        public static Parameters GetParametersObject(AnyObject target)
        {
            Logger.LogInfo("Parametre listesi object olarak CATIA'dan alınıyor", true);

            if (target == null)
            {
                Logger.LogInfo("Parametre listesi alınacak nesne NULL'dır. İşlem iptal ediliyor", true);
                return null;
            }

            Part partTarget = target as Part;
            Product productTarget = target as Product;
            Parameters parameters = null;
            if (partTarget != null)
            {
                Logger.LogInfo("Target nesnesi bir 'Part'. Adı: " + target.Name, true);
                parameters = partTarget.Parameters;
            }
            else if (productTarget != null)
            {
                Logger.LogInfo("Target nesnesi bir 'Product'. Adı: " + target.Name, true);
                parameters = productTarget.Parameters;
            }

            if (parameters == null)
            {
                Logger.LogWarning(target.Name + " nesnesinden parametre bilgileri alınamadı. NULL döndürülüyor", true);
            }
            else
            {
                Logger.LogInfo(target.Name + " nesnesinden parametre bilgileri alındı. Parametre nesnesi döndürlüyor", true);
            }

            return parameters;
        }

        /// <summary>
        /// Creates a parameter whose CATIA type follows the exact runtime type of value: int
        /// becomes an integer, float and double become reals, bool a boolean and string a string.
        /// Any other type, such as a long or decimal, is logged and refused with false, as are an
        /// empty name or a null value or collection. Errors thrown by CATIA during creation are
        /// logged and return false.
        /// </summary>
        private static bool AddParameter(Parameters parameters, string parameterName, Object value, bool asProperty)
        {
            if (string.IsNullOrEmpty(parameterName) || value == null || parameters == null)
            {
                return false;
            }

            Type t = value.GetType();

            try
            {
                if (t == typeof(int))
                {
                    parameters.CreateInteger(parameterName, (int)value);
                }
                else if (t == typeof(float))
                {
                    parameters.CreateReal(parameterName, (float)value);
                }
                else if (t == typeof(Double))
                {
                    parameters.CreateReal(parameterName, (Double)value);
                }
                else if (t == typeof(bool))
                {
                    parameters.CreateBoolean(parameterName, (bool)value);
                }
                else if (t == typeof(string))
                {
                    parameters.CreateString(parameterName, (string)value);

                }
                else
                {
                    Logger.LogInfo("Parametre tipi desteklenmiyor. Parametre Adı: " + parameterName + " Parametre Tipi: " + t, true);
                    return false;

                }

                return true;
            }
            catch (Exception e)
            {
                Logger.LogError("Parametre eklenriken bir hata oluştu. Parametre Adı: " + parameterName + " Hata Mesajı: " + e.Message, true);
            }

            return false;
        }

        /// <summary>
        /// Updates the parameter if it already exists by passing value.ToString() to
        /// ValuateFromString, so 2.5 becomes the text "2.5". Otherwise it creates the parameter
        /// typed after value. Returns false when no parameter collection could be found for the
        /// target.
        /// </summary>
        public static bool AddParameterWithCheck(AnyObject target, string parameterName, Object value, bool asProperty = false)
        {
            Logger.LogInfo("Parametrenin varlığı kontrol ediliyor. Parametre Adı: " + parameterName, true);
            Parameter hasParam = null;
            Parameters parameters = null;

            // Fills both hasParam and parameters. parameters stays null for an empty name or an
            // unsupported target.
            HasParameter(target, parameterName, asProperty, ref hasParam, ref parameters);
            if (parameters == null)
            {
                return false;
            }

            if (hasParam != null)
            {
                Logger.LogInfo("Parametre mevcut. Sadece değer değiştiriliyor. Parametre Adı: " + parameterName, true);

                return SetParameterValue(parameters, parameterName, value.ToString(), asProperty);
            }

            Logger.LogInfo("Parametre bulunamadı. Yeni bir parametre eklenecek. Parametre Adı: " + parameterName, true);
            return AddParameter(parameters, parameterName, value, asProperty);
        }

        /// <summary>
        /// Item throws for an unknown name, so a missing parameter is logged as an error and
        /// reported as null. An empty name or a null collection returns null without any lookup.
        /// </summary>
        public static Parameter HasParameter(Parameters parameters, string parameterName)
        {
            Logger.LogInfo("Parametrenin varlığı kontrol ediliyor. Parametre Adı: " + parameterName, true);
            if (parameterName.Length == 0 || parameters == null)
            {
                return null;
            }

            try
            {
                return parameters.Item(parameterName);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.Message, true);
            }
            return null;
        }
        /// <summary>
        /// Lookup variant that also hands back the collection it searched, so the caller can reuse
        /// it. An empty name returns early and leaves both refs as passed in. A missing parameter
        /// leaves param unchanged, with nothing logged.
        /// </summary>
        private static void HasParameter(AnyObject target, string parameterName, bool asProperty, ref Parameter param, ref Parameters parameters)
        {
            Logger.LogInfo("Parametrenin varlığı kontrol ediliyor. Parametre Adı: " + parameterName, true);
            if (parameterName.Length == 0)
            {
                return;
            }

            parameters = GetParametersObject(target, asProperty);
            if (parameters == null)
            {
                return;
            }

            try
            {
                param = parameters.Item(parameterName);
            }
            catch { }
        }

        /// <summary>
        /// Applies a list of name/value pairs to the target's full Parameters collection, each by
        /// update-or-create with the value as a string, so new entries are created as string
        /// parameters. Progress goes to Logger as an integer percent; with 3 entries it shows 33,
        /// 66 and 100. It stops at the first failure unless isContinueOnFail is set, and hides the
        /// status display on both exits. An empty list runs no iteration and returns true.
        /// </summary>
        public static bool AddParametersWithCheck(AnyObject target, List<ParameterType> parameterTypes, bool isContinueOnFail = false)
        {
            Logger.LogInfo(target.Name + " parça/montajına parametreler atanıyor", true);
            var parameters = CatiaParameter.GetParametersObject(target);
            if (parameters == null)
                return false;

            Logger.SetStatusVisibility(true);

            Logger.UpdatePercentage(0);

            int counter = 1;
            foreach (CatiaParameter.ParameterType parameterType in parameterTypes)
            {
                Logger.LogInfo(parameterType.ParamName + " parametresi atanıyor. Index: " + counter + "/" + parameterTypes.Count, true);

                // Update the percentage
                Logger.UpdatePercentage((counter * 100) / parameterTypes.Count);

                if (AddParameterWithCheck(parameters, parameterType.ParamName, parameterType.ParamValue, false))
                {
                    Logger.LogInfo(parameterType.ParamName + " parametresi başarıyla atandı. Index: " + counter + "/" + parameterTypes.Count, true);
                }
                else
                {
                    Logger.LogWarning(parameterType.ParamName + " parametresi atanırken bir hata oluştu. IsContinueOnFail: " + isContinueOnFail.ToString(), true);
                    if (!isContinueOnFail)
                    {
                        Logger.SetStatusVisibility(false);
                        return false;
                    }
                }
                counter++;
            }

            Logger.SetStatusVisibility(false);
            return true;
        }

        /// <summary>
        /// Uses the same update-or-create rule as the public overload, but on a collection already
        /// obtained, so the target is not looked up again.
        /// </summary>
        private static bool AddParameterWithCheck(Parameters parameters, string parameterName, Object value, bool asProperty)
        {
            if (parameters == null)
            {
                return false;
            }

            var hasParam = HasParameter(parameters, parameterName);
            if (hasParam != null)
            {
                Logger.LogInfo("Parametre bulundu. Sadece değer değiştiriliyor. Parametre Adı: " + parameterName, true);

                return SetParameterValue(parameters, parameterName, value.ToString(), asProperty);
            }

            Logger.LogInfo("Parametre bulunamadı. Yeni bir parametre eklenecek. Parametre Adı: " + parameterName, true);
            return AddParameter(parameters, parameterName, value, asProperty);
        }

        /// <summary>
        /// Keeps the text after the last backslash, so "Part1\Length" gives "Length". A name
        /// without a backslash is returned whole.
        /// </summary>
        public static string GetParameterNameFromReferenceName(string refName)
        {
            string[] split = refName.Split('\\');
            return split[split.Length - 1];
        }

        /// <summary>
        /// Removes by name from the collection chosen by asProperty. An empty name, no collection
        /// or a failing removal returns false without logging.
        /// </summary>
        public static bool RemoveParameter(AnyObject target, string parameterName, bool asProperty)
        {
            if (parameterName.Length == 0)
            {
                return false;
            }

            var parameters = GetParametersObject(target, asProperty);
            if (parameters == null)
            {
                return false;
            }

            object pname = parameterName;
            try
            {
                parameters.Remove(pname);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Writes only when the current text differs from the new one, so equal values cause no
        /// update in CATIA. The value goes through ValuateFromString and must be text CATIA can
        /// parse for that parameter's type. A missing name or rejected text is logged and returns
        /// false.
        /// </summary>
        private static bool SetParameterValue(Parameters parameters, string parameterName, string strValue, bool asProperty)
        {
            if (string.IsNullOrEmpty(parameterName) || parameters == null)
            {
                return false;
            }

            try
            {
                if (parameters.Item(parameterName).ValueAsString() != strValue)
                {
                    parameters.Item(parameterName).ValuateFromString(strValue);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LogError("Parametre atanmaya çalışılırken bir hata oluştu. Parametre Adı: '" + parameterName + "' Hata Mesajı: " + e.Message, true);
            }
            return false;
        }
        /// <summary>
        /// Returns the parameter's value as text. An empty name, a target with no parameters or an
        /// unknown name gives an empty string.
        /// </summary>
        public static string GetParameterValue(AnyObject target, string parameterName, bool asProperty = false)
        {
            if (parameterName.Length == 0)
            {
                return "";
            }

            var parameters = GetParametersObject(target, asProperty);
            if (parameters == null)
            {
                return "";
            }

            object pname = parameterName;
            try
            {
                Parameter param = parameters.Item(pname);
                if (param != null)
                {
                    return param.ValueAsString();
                }
            }
            catch { }
            return string.Empty;
        }
        /// <summary>
        /// Performs the same lookup on a collection already at hand. An empty name or a null
        /// collection gives an empty string.
        /// </summary>
        public static string GetParameterValue(Parameters parameters, string parameterName)
        {
            if (parameterName.Length == 0 || parameters == null)
            {
                return "";
            }

            object pname = parameterName;
            try
            {
                Parameter param = parameters.Item(pname);
                if (param != null)
                {
                    return param.ValueAsString();
                }
            }
            catch { }
            return string.Empty;
        }
        /// <summary>
        /// Always works on the non-property collection, so user properties are not reached through
        /// this method. visible=false sets Hidden to true, and failures are ignored.
        /// </summary>
        public static void SetParameterVisible(AnyObject target, string parameterName, bool visible)
        {
            if (parameterName.Length == 0)
            {
                return;
            }

            var parameters = GetParametersObject(target, false);
            if (parameters == null)
            {
                return;
            }

            object pname = parameterName;
            try
            {
                Parameter param = parameters.Item(pname);
                if (param != null)
                {
                    param.Hidden = !visible;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns values in collection order, in an array sized by GetParameterCount, which
        /// fetches the collection again. Null is returned when there is no collection or no
        /// parameter. If reading fails midway, the remaining slots stay null and the partial array
        /// is returned.
        /// </summary>
        public static string[] GetParameterValues(AnyObject target, bool asProperty)
        {
            var parameters = GetParametersObject(target, asProperty);
            if (parameters == null)
            {
                return null;
            }
            var paramCount = GetParameterCount(target, asProperty);
            if (paramCount == 0)
            {
                return null;
            }
            var strs = new string[paramCount];

            int i = 0;
            try
            {
                for (int j = 1; j <= parameters.Count; j++)
                {
                    object obj1 = j;
                    Parameter item = parameters.Item(obj1);
                    var paramName = CatiaParameter.GetParameterNameFromReferenceName(item.Name);
                    strs[i++] = item.ValueAsString();
                }
            }
            catch (Exception exc1)
            {
                Logger.LogError("Parametre değerleri okunurken bir hata oluştu. Hata Mesajı: " + exc1.Message, true);
            }

            return strs;
        }
        /// <summary>
        /// Collects every parameter in the full collection whose name contains parameterName as a
        /// substring, keyed by full name; "Length" matches both "Length" and "Length.1". An empty
        /// name gives null. If reading fails midway, the entries gathered so far are returned.
        /// </summary>
        public static Dictionary<string, string> GetAllParameterValues(AnyObject target, string parameterName)
        {
            if (parameterName.Length == 0)
            {
                return null;
            }

            var parameters = GetParametersObject(target);
            if (parameters == null)
            {
                return null;
            }

            var strs = new Dictionary<string, string>();
            try
            {
                for (int j = 1; j <= parameters.Count; j++)
                {
                    object obj1 = j;
                    Parameter item = parameters.Item(obj1);
                    string paramName = item.Name;
                    if (paramName.Contains(parameterName))
                    {
                        strs[paramName] = item.ValueAsString();
                    }
                }
            }
            catch (Exception exc1)
            {
                Logger.LogError("Parametre değerleri okunurken bir hata oluştu. Hata Mesajı: " + exc1.Message, true);
            }

            return strs;
        }
        /// <summary>
        /// Counts by walking indices 1 to Count and reading each name. The result is the number
        /// read before the first failure, or 0 when there is no collection.
        /// </summary>
        public static int GetParameterCount(AnyObject target, bool asProperty)
        {
            var parameters = GetParametersObject(target, asProperty);
            if (parameters == null)
            {
                return 0;
            }

            int i = 0;
            try
            {
                for (int j = 1; j <= parameters.Count; j++)
                {
                    object obj1 = j;
                    var paramItemName = parameters.Item(obj1).Name;
                    var paramName = CatiaParameter.GetParameterNameFromReferenceName(paramItemName);
                    i++;
                }
            }
            catch (Exception exc1)
            {

            }

            return i;
        }

        /// <summary>
        /// Expects a table with exactly one row; a null table or any other row count returns 0.
        /// Each column name is taken as a parameter name and the cell's text as its new value, so a
        /// row with columns Length and Width sets up to two parameters. The return value is how
        /// many were set; missing names are simply not counted. A DBNull cell becomes an empty
        /// string.
        /// </summary>
        public static int ChangeParameterValues(AnyObject target, DataTable dt, bool asProperty)
        {
            if (dt == null || dt.Rows == null || dt.Rows.Count != 1)
            {
                return 0;
            }
            var parameters = GetParametersObject(target, asProperty);
            if (parameters == null)
            {
                return 0;
            }

            int count = 0;
            foreach (DataRow row in dt.Rows)
            {
                foreach (DataColumn column in dt.Columns)
                {
                    string paramName = column.ColumnName;
                    string paramValue = row[column].ToString();

                    if (SetParameterValue(parameters, paramName, paramValue, asProperty))
                    {
                        count++;
                    }
                }
            }

            return count;
        }


        /// <summary>
        /// Works only when the collection is a List, moving the item at oldRank to newRank; any
        /// other collection returns false. The ranks are boxed because the COM method takes them by
        /// reference. Failures are logged and return false.
        /// </summary>
        public static bool Reorder(Collection collection, int oldRank, int newRank)
        {
            try
            {
                List list = collection as List;

                if (list == null)
                    return false;

                object objOldRank = oldRank;
                object objNewRank = newRank;
                list.Reorder(ref objOldRank, ref objNewRank);

                Logger.LogInfo("Sıralama işlemi başarıyla gerçekleştirildi", true);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogError("Sıralama yapılırken bir hata oluştu. Hata Mesajı: " + e.Message, true);
            }

            return false;
        }
    }
}
