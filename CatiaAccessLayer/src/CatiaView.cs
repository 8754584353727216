/*
 * Changes the active CATIA window's view: reframing, background color, standard camera views, tree
 * visibility, centering the graph on a named instance and capturing the viewer to an image file.
 * Each method looks up the active window or document afresh and does nothing, or returns false,
 * when none exists. TakeScreenshot ties the others together: it changes the tree, compass, framing
 * and background for the capture, then restores the tree, compass and background afterwards.
 */
using INFITF;

namespace CatiaAccessLayer
{
    public static class CatiaView
    {
        public static Window GetActiveWindow()
        {
            var catInstance = CatInstance.CatInstanceApp.GetApplicationObject();
            if (catInstance == null)
            {
                return null;
            }

            return catInstance.ActiveWindow;
        }

        public static void ReframeActiveWindow()
        {
            var wind = GetActiveWindow();
            if (wind != null)
            {
                wind.ActiveViewer.Reframe();
            }
        }
        /// <summary>
        /// The viewer receives r, g and b in the 0–1 range that CatiaColor holds.
        /// </summary>
        public static void SetBackgroundColor(CatiaColor c)
        {
            var wind = GetActiveWindow();
            if (wind != null)
            {
                object[] array = new object[] { c._r, c._g, c._b };
                wind.ActiveViewer.PutBackgroundColor(array);
            }
        }
        public static void ResetBackgroundColor()
        {
            SetBackgroundColor(CatiaColor.defaultColor);
        }

        public enum ViewType
        {
            VT_ISO,
            VT_FRONT,
            VT_BACK,
            VT_LEFT,
            VT_RIGHT,
            VT_TOP,
            VT_BOTTOM,
            VT_NONE
        }

        /// <summary>
        /// Picks the document camera at the enum's ordinal plus one, because the collection is
        /// 1-based: VT_ISO gives camera 1 and VT_BOTTOM gives camera 7. The code relies on the
        /// camera collection listing views in the enum's order. Any failure in the lookup or
        /// assignment is ignored.
        /// </summary>
        public static void SetCameraView(ViewType type)
        {
            var doc = CatDocument.CatDocument.GetActiveDocument();
            if (doc == null)
            {
                return;
            }
            var window = GetActiveWindow();
            if (window == null)
            {
                return;
            }

            try
            {
                object index = (int)type + 1;
                Camera3D camera3D = doc.Cameras.Item(index) as Camera3D;
                (window.ActiveViewer as Viewer3D).Viewpoint3D = camera3D.Viewpoint3D;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Returns true only when the capture call succeeds. The finally block restores the compass
        /// and tree whatever happens, and it always sets the background to CatiaColor.defaultColor.
        /// Reframing is not undone.
        /// </summary>
        public static bool TakeScreenshot(string file, bool fitAll, bool hideTree, bool hideCompass, CatiaColor backColor, CatCaptureFormat format)
        {
            var doc = CatDocument.CatDocument.GetActiveDocument();
            if (doc == null)
            {
                return false;
            }

            // With hideTree false, this explicitly shows the tree.
            SetTreeVisibility(!hideTree);
            if (hideCompass)
            {
                CatiaCommand.RunCommand(CatiaCommand._HideCompass);
            }
            if (fitAll)
            {
                ReframeActiveWindow();
            }
            SetBackgroundColor(backColor);

            bool res = false;
            try
            {
                GetActiveWindow().ActiveViewer.CaptureToFile(format, file);
                res = true;
            }
            catch (System.Exception)
            {
            }
            finally
            {
                if (hideCompass)
                {
                    CatiaCommand.RunCommand(CatiaCommand._ShowCompass);
                }
                if (hideTree)
                {
                    SetTreeVisibility(true);
                }
                ResetBackgroundColor();
            }

            return res;
        }

        /// <summary>
        /// Only a specs-and-geometry window has a tree layout; other window types are left
        /// unchanged.
        /// </summary>
        public static void SetTreeVisibility(bool visible)
        {
            var specWind = GetActiveWindow() as SpecsAndGeomWindow;
            if (specWind != null)
            {
                specWind.Layout = visible ? CatSpecsAndGeomWindowLayout.catWindowSpecsAndGeom : CatSpecsAndGeomWindowLayout.catWindowGeomOnly;
            }
        }

        /// <summary>
        /// JPEG is the default format.
        /// </summary>
        public static bool TakeScreenshot(string file, bool fitAll, bool hideTree, bool hideCompass, CatiaColor backColor)
        {
            return TakeScreenshot(file, fitAll, hideTree, hideCompass, backColor, CatCaptureFormat.catCaptureFormatJPEG);
        }

        /// <summary>
        /// Searches the whole document for objects named instanceName, placed inside single quotes
        /// in the query, then runs the Center Graph command on that selection.
        /// </summary>
        public static void CenterGraph(string instanceName)
        {
            var doc = CatDocument.CatDocument.GetActiveDocument();
            if (doc == null)
            {
                return;
            }
            string filter = "Name='" + instanceName + "', all";
            doc.Selection.Search(filter);
            CatiaCommand.RunCommand(CatiaCommand._CenterGraph);
        }
    }
}
