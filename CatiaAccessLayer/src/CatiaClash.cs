/*
 * Static helpers that drive CATIA's clash analysis: they fill explicit groups with products, place
 * or shift every product in a group, run a clash and collect its conflicts, export results as XML,
 * delete all interference or group objects from a product document, and read clashes or groups
 * from the active document's selection. Each method catches COM exceptions, logs the message and
 * reports failure through its return value (false, an empty list or null) instead of throwing. The
 * methods share no state and need no call order among themselves, since each works only through
 * the CATIA object passed in or the active document.
 */
using System;
using System.Collections.Generic;
using SPATypeLib;
using ProductStructureTypeLib;
using NavigatorTypeLib;
using INFITF;
using MECMOD;
using Utilities;

namespace CatiaAccessLayer
{
    public static class CatiaClash
    {

        /// <summary>
        /// Adds the product as an explicit member of the group. If CATIA rejects it, the error is
        /// logged and false is returned.
        /// </summary>
        public static bool AddProductToGroup(Product product, Group group)
        {
            try
            {
                group.AddExplicit(product);
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.Message, true);
            }

            return false;
        }

        /// <summary>
        /// Moves each explicit member of the group to an absolute origin and keeps its orientation.
        /// The twelve position components are read, and only the last three, the origin, are
        /// replaced. For example x=100, y=0, z=0 puts every member's origin at (100, 0, 0), so all
        /// members share one origin. The loop stops at the first failing member, leaving earlier
        /// members moved, and returns false.
        /// </summary>
        public static bool SetGroupPosition(Group group, double x, double y, double z)
        {
            try
            {
                object[] array = new object[12];
                for (int i = 0; i < group.CountExplicit(); i++)
                {
                    // Group items are 1-based, hence i + 1. A member that is not a Product becomes
                    // null here, so the next line throws and the loop ends in the catch.
                    Product product = group.ItemExplicit(i + 1) as Product;
                    product.Position.GetComponents(array);
                    array[9] = x;
                    array[10] = y;
                    array[11] = z;
                    product.Position.SetComponents(array);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LogWarning(e.Message, true);
            }
            return false;
        }
        /// <summary>
        /// Shifts each explicit member relative to where it already is. Apply takes an identity
        /// rotation (the first nine values) plus the translation (x, y, z), so x=10 moves every
        /// member 10 units along x without turning it. Calling it twice moves members twice;
        /// SetGroupPosition sets an absolute place instead.
        /// </summary>
        public static bool MoveGroupPosition(Group group, double x, double y, double z)
        {
            try
            {
                object[] array = { 1.0, 0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0 };
                for (int i = 0; i < group.CountExplicit(); i++)
                {
                    Product product = group.ItemExplicit(i + 1) as Product;
                    array[9] = x;
                    array[10] = y;
                    array[11] = z;
                    product.Position.Apply(array);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LogWarning(e.Message, true);
            }
            return false;
        }
        /// <summary>
        /// Runs the clash computation, then copies the resulting conflicts into a new list in
        /// CATIA's 1-based order. If Compute or a lookup fails, the error is logged and the
        /// conflicts copied so far are returned. The result may be an empty list but is never null.
        /// </summary>
        public static List<Conflict> ComputeAndReturnConflicts(Clash clash)
        {
            var listConflicts = new List<Conflict>();

            try
            {
                clash.Compute();

                for (int i = 0; i < clash.Conflicts.Count; i++)
                {
                    var conflict = clash.Conflicts.Item(i + 1);
                    listConflicts.Add(conflict);
                }
            }
            catch (Exception e)
            {
                Logger.LogWarning(e.Message, true);
            }

            return listConflicts;
        }
        /// <summary>
        /// Exports only the XML results of the clash to a path built from the folder and the clash
        /// name. For example, folder "out" and clash "Clash.1" give "out\Clash.1". The path is
        /// passed by ref because the COM signature takes it that way.
        /// </summary>
        public static bool ExportClash(Clash clash, string folderPath)
        {
            try
            {
                folderPath = folderPath + "\\" + clash.Name;

                clash.Export(CatClashExportType.catClashExportTypeXMLResultOnly, ref folderPath);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogError(e.Message, true);
            }
            return false;
        }
        /// <summary>
        /// Selects every object of type Interference in the whole document with a search query,
        /// then deletes that selection. An empty result is not an error and still returns true.
        /// </summary>
        public static bool ClearAllClashes(ProductDocument proDoc)
        {
            try
            {
                var selection = proDoc.Selection;
                var selstr = "Type=Interference,all";
                selection.Search(ref selstr);
                // Delete is skipped when the search found nothing.
                if (selection.Count > 0)
                {
                    selection.Delete();
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LogError(e.Message, true);
            }

            return false;
        }
        /// <summary>
        /// Uses the same search-and-delete steps as ClearAllClashes, but for Group objects.
        /// Failures are logged as warnings.
        /// </summary>
        public static bool ClearAllGroups(ProductDocument proDoc)
        {
            try
            {
                var selection = proDoc.Selection;
                var selstr = "Type=Group,all";
                selection.Search(ref selstr);
                if (selection.Count > 0)
                {
                    selection.Delete();
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.LogWarning(e.Message, true);
            }

            return false;
        }

        /// <summary>
        /// Returns the first selected object of the active document as a Clash, for part and
        /// product documents alike. It returns null when nothing is selected, when the first
        /// selected object is not a Clash, or when the active document is neither kind.
        /// </summary>
        public static Clash GetFirstSelectedClash()
        {
            var activeDoc = CatDocument.CatDocument.GetActiveDocument();

            if (activeDoc as PartDocument != null)
            {
                var pDoc = (activeDoc as PartDocument);
                if (pDoc.Selection.Count > 0)
                {
                    return pDoc.Selection.Item(1).Value as Clash;
                }
            }
            else if (activeDoc as ProductDocument != null)
            {
                var pDoc = (activeDoc as ProductDocument);
                if (pDoc.Selection.Count > 0)
                {
                    return pDoc.Selection.Item(1).Value as Clash;
                }
            }

            return null;
        }
        /// <summary>
        /// Collects every selected object whose selection type is "Group" from the active product
        /// document. The list is created only when a group is found, so the result is null, not
        /// empty, for a part document, a missing product document or a selection without groups.
        /// Callers must check for null.
        /// </summary>
        public static List<Group> GetSelectedGroups()
        {
            List<Group> groupList = null;

            var activeDoc = CatDocument.CatDocument.GetActiveDocument();
            if (activeDoc as PartDocument != null)
            {
                return groupList;
            }

            var pDoc = (activeDoc as ProductDocument);
            if (pDoc == null)
            {
                return groupList;
            }
            var selection = pDoc.Selection;
            if (pDoc != null && selection.Count > 0)
            {
                // Selection items are 1-based, so the loop runs from 1 to Count inclusive.
                for (int i = 1; i <= selection.Count; i++)
                {
                    var selelementItem = selection.Item(i);
                    if (selelementItem.Type != "Group")
                        continue;

                    var group = selelementItem.Value as Group;
                    if (group == null)
                        continue;
                    if (groupList == null)
                        groupList = new List<Group>();
                    groupList.Add(group);
                }
            }


            return groupList;
        }
        /// <summary>
        /// Maps a conflict type to its display word. Any other value yields an empty string.
        /// </summary>
        public static string GetConflictTypeString(CatConflictType type)
        {
            switch (type)
            {
                case CatConflictType.catConflictTypeClash:
                    return "Clash";
                case CatConflictType.catConflictTypeClearance:
                    return "Clearance";
                case CatConflictType.catConflictTypeContact:
                    return "Contact";
                default:
                    return "";
            }
        }
    }
}
