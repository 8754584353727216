/*
 * Locates a running CATIA session and caches its COM Application object in the shared
 * _applicationInstance field, which other classes read directly. GetApplicationUsingROT walks the
 * Windows Running Object Table and keeps the first entry that casts to Application. When ole32
 * can't be loaded, it falls back to GetApplicationUsingMarshal, which tries the CATIA.Application
 * ProgID and then CATIAGetter. GetApplication and GetApplicationObject both re-run the ROT search
 * on every call, so the cached object is refreshed before use.
 */
using Utilities;

using System;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;

using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

using INFITF;
using MECMOD;
using ProductStructureTypeLib;

using CatiaAccessLayerVB;

namespace CatiaAccessLayer.CatInstance
{
    public static class CatInstanceApp
    {
        /// <summary>
        /// Set by the lookup methods and read directly by other classes; null until a search
        /// succeeds, and it may be overwritten by any later search.
        /// </summary>
        internal static Application _applicationInstance = null;

        [DllImport("ole32.dll")]
        private static extern void CreateBindCtx(int reserved, out IBindCtx ppbc);

        [DllImport("ole32.dll")]
        private static extern int GetRunningObjectTable(int reserved, out IRunningObjectTable prot);

        /// <summary>
        /// Lists processes named CNEXT. It returns null, not an empty list, both when none are
        /// running and when the query throws, so callers must check for null.
        /// </summary>
        internal static List<Process> GetCatiaInstances()
        {
            try
            {
                Logger.LogInfo("Windows'tan CATIA uygulamaları bilgisi alınıyor");

                var processes = Process.GetProcessesByName("CNEXT").ToList();
                if (processes.Count == 0)
                {
                    Logger.LogWarning("Windows'tan CATIA bilgileri alınamadı. Açık bir CATIA olmayabilir");
                    return null;
                }

                return processes;
            }
            catch (Exception exc)
            {
                Logger.LogError("Windows'tan CATIA bilgisi alınırken bir hata oluştu. Hata Mesajı: " + exc.Message);
                return null;
            }
        }

        public static Application GetApplicationObject()
        {
            // A failed search gives null here rather than whatever the field held before.
            if (!GetApplicationUsingROT()) return null;
            return _applicationInstance;
        }

        public static bool GetApplication()
        {
            return GetApplicationUsingROT();
        }

        public static bool GetApplicationUsingMarshal()
        {
            Logger.LogInfo("İlk CATIA aranıyor");

            // Cleared first so that a failed search leaves the field null rather than holding an
            // earlier object.
            _applicationInstance = null;

            try
            {
                _applicationInstance = Marshal.GetActiveObject("CATIA.Application") as Application;
            }
            catch { }

            if (_applicationInstance == null)
            {
                try
                {
                    // Second attempt when the ProgID lookup throws or yields something that isn't
                    // an Application; its errors are swallowed too.
                    _applicationInstance = new CATIAGetter().GetCATIA() as Application;
                }
                catch  { }
            }

            if (_applicationInstance != null)
            {
                Logger.LogInfo("Çalışan bir CATIA uygulaması bulundu");
            }
            else
            {
                Logger.LogWarning("Çalışan bir CATIA uygulaması bulunamadı");
            }

            return _applicationInstance != null;
        }

        public static bool GetApplicationUsingROT()
        {
            Logger.LogInfo("CATIA aranıyor");

            IRunningObjectTable rot;
            int result;
            // Only the missing-library case switches to the ProgID path; any other exception from
            // this call reaches the caller.
            try
            {
                result = GetRunningObjectTable(0, out rot);
            }
            catch (DllNotFoundException) // ole32 yok (Windows dışı): CATIA ProgId ile aranıyor
            {
                return GetApplicationUsingMarshal();
            }

            // A non-zero HRESULT means no table was obtained, and the method returns false without
            // touching the cached field.
            if (result == 0)
            {
                IEnumMoniker monikerEnumerator;
                rot.EnumRunning(out monikerEnumerator);

                IntPtr pNumFetched = IntPtr.Zero;
                IMoniker[] monikers = new IMoniker[1];
                IBindCtx bindCtx;
                CreateBindCtx(0, out bindCtx);

                // Next returns 0 (S_OK) while it fetched one moniker; a zero pointer for the
                // fetched count is allowed when asking for a single element.
                while (monikerEnumerator.Next(1, monikers, pNumFetched) == 0)
                {
                    string displayName;
                    monikers[0].GetDisplayName(bindCtx, null, out displayName);

                    try
                    {
                        object objectReference;
                        rot.GetObject(monikers[0], out objectReference);

                        if (objectReference == null) continue;
                        // Each entry is bound inside the try, so one that can't be fetched is
                        // skipped. The cast writes null into the cached field for non-CATIA
                        // objects, so after a full miss the field is null unless the table was
                        // empty.
                        _applicationInstance = objectReference as Application;
                        if (_applicationInstance != null)
                        {
                            Logger.LogInfo("Aktif CATIA bulundu.");
                            // The first match in enumeration order wins; with several CATIA
                            // sessions open, which one is picked depends on that order.
                            return true;
                        }
                    }
                    catch { }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// One power copy input: the name passed to PutInputData, plus the filter and prompt used when
    /// forcing the user's selection.
    /// </summary>
    public class PowerCopyType
    {
        public PowerCopyType(string inputName, object[] selectFilter, string selectionMessage)
        {
            this._inputName = inputName;
            this._selectFilter = selectFilter;
            this._selectionMessage = selectionMessage;
        }

        public string _inputName { get; set; }
        public object[] _selectFilter { get; set; }
        public string _selectionMessage { get; set; }
    }

    /// <summary>
    /// Each pair holds a Turkish display label as Key and an English identifier as Value.
    /// </summary>
    public static class DieType
    {
        public static readonly KeyValuePair<string, string> _none = new KeyValuePair<string, string>("Hayır", "None");
        public static readonly KeyValuePair<string, string> _upperDie = new KeyValuePair<string, string>("Üst Kalıp", "UpperDie");
        public static readonly KeyValuePair<string, string> _lowerDie = new KeyValuePair<string, string>("Alt Kalıp", "LowerDie");
    }
}
