/*
 * Reads data from CATIA axis systems and builds selection strings that address their planes and
 * axis lines. GetProcjectionFromAxis reads two values from each of the X, Y and Z axes and sets
 * their sign from each axis's type. GetAxisList collects the axis systems currently selected in
 * the active document, each paired with its containing product. The two Get...Selection methods
 * combine an axis system's name with AxisSystemPlane numbers, so the numbering of that enum feeds
 * directly into the generated text.
 */
using Utilities;

using System;
using System.Collections.Generic;

using INFITF;
using MECMOD;
using ProductStructureTypeLib;

using CatiaAccessLayer.CatDocument;

namespace CatiaAccessLayer.TypesOps
{
    public static class CatAxisSystem
    {
        /// <summary>
        /// Returns false without touching the outputs when referenceAxis is null. Outputs are
        /// written axis by axis, so if a later read throws, the earlier pairs are already set when
        /// false comes back.
        /// </summary>
        public static bool GetProcjectionFromAxis(AxisSystem referenceAxis, ref double x1, ref double y1, ref double z1, ref double x2, ref double y2, ref double z2)
        {
            if (referenceAxis == null)
            {
                Utilities.Logger.LogError("Eksen takımı NULL olamaz. İşlem iptal ediliyor");
                return false;
            }

            try
            {
                Array xAxisArray = new Object[2];
                referenceAxis.GetXAxis(xAxisArray);
                x1 = Convert.ToDouble(xAxisArray.GetValue(0));
                x2 = Convert.ToDouble(xAxisArray.GetValue(1));

                // The sign rule is the same for all three axes: an opposite-direction axis has
                // both values negated, and any other type makes both non-negative. For example,
                // read values -0.5 and 0.7 become 0.5 and -0.7 when opposite, and 0.5 and 0.7
                // otherwise.
                if (referenceAxis.XAxisType == CATAxisSystemAxisType.catAxisSystemAxisOppositeDirection)
                {
                    x1 *= -1;
                    x2 *= -1;
                }
                else
                {
                    x1 = Math.Abs(x1);
                    x2 = Math.Abs(x2);
                }

                Array yAxisArray = new Object[2];
                referenceAxis.GetYAxis(yAxisArray);
                y1 = Convert.ToDouble(yAxisArray.GetValue(0));
                y2 = Convert.ToDouble(yAxisArray.GetValue(1));

                if (referenceAxis.YAxisType == CATAxisSystemAxisType.catAxisSystemAxisOppositeDirection)
                {
                    y1 *= -1;
                    y2 *= -1;
                }
                else
                {
                    y1 = Math.Abs(y1);
                    y2 = Math.Abs(y2);
                }

                Array zAxisArray = new Object[2];
                referenceAxis.GetZAxis(zAxisArray);
                z1 = Convert.ToDouble(zAxisArray.GetValue(0));
                z2 = Convert.ToDouble(zAxisArray.GetValue(1));

                if (referenceAxis.ZAxisType == CATAxisSystemAxisType.catAxisSystemAxisOppositeDirection)
                {
                    z1 *= -1;
                    z2 *= -1;
                }
                else
                {
                    z1 = Math.Abs(z1);
                    z2 = Math.Abs(z2);
                }

                return true;
            }
            catch (Exception exc)
            {
                Logger.LogError("Eksen takımından bilgi alınırken hata oluştu. Eksen Adı: " + referenceAxis.Name + "; Hata Mesajı: " + exc.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns null only when there is no active document; otherwise it returns a dictionary,
        /// which is empty when nothing usable is selected.
        /// </summary>
        public static Dictionary<AxisSystem, Product> GetAxisList()
        {
            Logger.LogInfo("Eksen bilgileri CATIA'dan alınıyor");

            Document activeDoc = CatDocument.CatDocument.GetActiveDocument();
            if (activeDoc == null) return null;

            INFITF.Selection selection = activeDoc.Selection;
            Dictionary<AxisSystem, Product> axisProductList = new Dictionary<AxisSystem, Product>();
            // Selection items are 1-based, so the loop runs from 1 to Count inclusive.
            for (int i = 1; i <= selection.Count; i++)
            {
                try
                {
                    SelectedElement sElm = selection.Item(i);
                    Product parentEntity = sElm.LeafProduct as Product;
                    AxisSystem selectedAxis = sElm.Value as AxisSystem;
                    // Direct case: the selected element is itself an axis system with a leaf
                    // product. A duplicate key makes Add throw into the outer catch, which drops
                    // every entry collected so far.
                    if (selectedAxis != null && parentEntity != null)
                    {
                        axisProductList.Add(selectedAxis, parentEntity);
                        continue;
                    }

                    try
                    {
                        // Fallback for a pick of a sub-element: the parent of its reference is
                        // tried as the axis system. The product may be null here, and any error,
                        // including a duplicate key, is ignored for this item only.
                        selectedAxis = sElm.Reference.Parent as AxisSystem;
                        if (selectedAxis != null)
                        {
                            axisProductList.Add(selectedAxis, parentEntity);
                        }
                    }
                    catch { }
                }
                catch (System.Exception exc)
                {
                    Logger.LogError("Eksen takımları alınırken bir hata oluştu. Hata Mesajı: " + exc.Message);
                    // An error in the direct path discards the partial result and stops the loop,
                    // so the caller gets an empty dictionary rather than a partial one.
                    axisProductList = new Dictionary<AxisSystem, Product>();
                    break;
                }
            }

            if (axisProductList.Count > 0)
            {
                Logger.LogInfo(axisProductList.Count + " adet seçili eksen bilgisi alındı");
                return axisProductList;
            }

            Logger.LogWarning("Seçili eksenler bulunamadı");

            return new Dictionary<AxisSystem, Product>();
        }

        /// <summary>
        /// Embeds the axis system's name and the plane's enum number; for an axis named Axis1 and
        /// YZ_Plane, the face part reads Brp:(Axis1;2).
        /// </summary>
        public static string GetAxisSystemPlaneSelection(AxisSystem axisSystem, AxisSystemPlane axisSystemPlane)
        {
            string axisSystemName = axisSystem.Name;

            return "Selection_RSur:(Face:(Brp:(" + axisSystemName + ";" + (int)axisSystemPlane + 
                   ");None:();Cf11:());" + axisSystemName + ";InSameTool;Z0;G3423)";
        }

        public static string GetAxisSystemLineSelection(AxisSystem axisSystem, AxisSystemLine axisSystemLine)
        {
            string axisSystemName = axisSystem.Name;

            string selectionStr = string.Empty;
            // Each line is addressed as the edge shared by two planes: X from XZ and XY, Y from XY
            // and YZ, and Z from XZ and YZ. A value outside the enum returns an empty string.
            switch (axisSystemLine)
            {
                case AxisSystemLine.X_Line:
                    selectionStr = "Selection_REdge:(Edge:(Face:(Brp:(" + axisSystemName + ";" + (int)AxisSystemPlane.XZ_Plane +
                                   ");None:();Cf11:());Face:(Brp:(" + axisSystemName + ";" + (int)AxisSystemPlane.XY_Plane +
                                   ");None:();Cf11:());None:(Limits1:();Limits2:());Cf11:());" + axisSystemName + ";InSameTool;Z0;G3423)";
                    break;
                case AxisSystemLine.Y_Line:
                    selectionStr = "Selection_REdge:(Edge:(Face:(Brp:(" + axisSystemName + ";" + (int)AxisSystemPlane.XY_Plane +
                                   ");None:();Cf11:());Face:(Brp:(" + axisSystemName + ";" + (int)AxisSystemPlane.YZ_Plane +
                                   ");None:();Cf11:());None:(Limits1:();Limits2:());Cf11:());" + axisSystemName + ";InSameTool;Z0;G3423)";
                    break;
                case AxisSystemLine.Z_Line:
                    selectionStr = "Selection_REdge:(Edge:(Face:(Brp:(" + axisSystemName + ";" + (int)AxisSystemPlane.XZ_Plane +
                                   ");None:();Cf11:());Face:(Brp:(" + axisSystemName + ";" + (int)AxisSystemPlane.YZ_Plane +
                                   ");None:();Cf11:());None:(Limits1:();Limits2:());Cf11:());" + axisSystemName + ";InSameTool;Z0;G3423)";
                    break;
            }
            return selectionStr;
        }
    }

    /// <summary>
    /// These numbers only pick a case in GetAxisSystemLineSelection; they aren't written into the
    /// text.
    /// </summary>
    public enum AxisSystemLine
    {
        X_Line = 1,
        Y_Line = 2,
        Z_Line = 3
    }

    /// <summary>
    /// These numbers are written into the selection strings, so changing them changes which plane
    /// those strings address.
    /// </summary>
    public enum AxisSystemPlane
    {
        XY_Plane = 1,
        YZ_Plane = 2,
        XZ_Plane = 3
    }
}
