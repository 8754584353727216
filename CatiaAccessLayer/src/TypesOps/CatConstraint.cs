/*
 * Adds assembly constraints under a product by resolving elements through path names and adding
 * them to the product's CATIAConstraints collection. CreateCoincidence builds two names from
 * product and element pairs, resolving the second product's instance name through
 * GetPartInstanceName. CreateConstraint takes ready-made names and chooses a one-, two- or
 * three-element constraint from how many are given. Both then update the active document's root
 * product and treat an update failure as logged but not fatal.
 */
using Utilities;

using System;
using System.Collections.Generic;

using INFITF;
using MECMOD;
using ProductStructureTypeLib;

using CatiaAccessLayerVB;

namespace CatiaAccessLayer.TypesOps
{
    public static class CatConstraint
    {
        public static bool CreateCoincidence(Product parentProduct, KeyValuePair<AnyObject, Product> firstItem,
                                             KeyValuePair<AnyObject, Product> secondItem, bool useParents)
        {
            Logger.LogInfo("Coincidence Constraint bilgisi ekleniyor");

            try
            {
                // The name is the product name, then /!, then the element name; product Part1.1
                // and element Plane.1 give Part1.1/!Plane.1.
                string pName = firstItem.Value.Name + "/!" + firstItem.Key.Name;
                string secondPName = GetPartInstanceName(parentProduct, secondItem.Value) + "/!" + secondItem.Key.Name;

                // With useParents, the product that owns the second item is prefixed: Value.Parent
                // is the Products collection, and its Parent is that product. So Part2.1/!Point.2
                // under Sub.1 becomes Sub.1/Part2.1/!Point.2. The casts throw for other parent
                // types, which ends in the catch and a false result.
                if (useParents) secondPName = ((Product)((Products)secondItem.Value.Parent).Parent).Name + "/" + secondPName;

                Reference reffromName1 = parentProduct.CreateReferenceFromName(ref pName);
                Reference reffromName2 = parentProduct.CreateReferenceFromName(ref secondPName);

                string conList = "CATIAConstraints";
                MECMOD.Constraints constraints = (MECMOD.Constraints)parentProduct.Connections(ref conList);

                // A null result only skips the success log; the method still goes on and returns
                // true.
                var coincidence = constraints.AddBiEltCst(CatConstraintType.catCstTypeOn, reffromName1, reffromName2);
                if (coincidence != null)
                {
                    Logger.LogInfo("Constraint bilgisi başarıyla eklendi");
                }
            }
            catch (Exception exc)
            {
                Logger.LogError("Constraint ekleme işlemi yapılırken bir hata oluştu. Hata Mesajı: " + exc.Message);
                return false;
            }

            //update
            try
            {
                ((ProductDocument)parentProduct.Application.ActiveDocument).Product.Update();
            }
            catch (Exception exc)
            {
                // The constraint already exists at this point. An update failure, including an
                // active document that isn't a ProductDocument, is therefore logged and true is
                // still returned.
                Logger.LogError("Constraint başarıyla eklendi. Güncelleme yapılırken bir hata oluştu. Hata Mesajı: " + exc.Message);
            }

            return true;
        }

        /// <summary>
        /// Which names are empty decides the arity: firstName alone gives a mono-element
        /// constraint, first and second a two-element one, and all three a tri-element one.
        /// thirdName is ignored when secondName is empty. Returns null if building fails, but still
        /// returns the constraint when only the update fails.
        /// </summary>
        public static MECMOD.Constraint CreateConstraint(Product parentProduct, CatConstraintType constraintType,
                                                         string firstName, string secondName = "", string thirdName = "")
        {
            MECMOD.Constraint constraint = null;

            try
            {
                Reference reffromName1 = parentProduct.CreateReferenceFromName(ref firstName);

                string conList = "CATIAConstraints";
                MECMOD.Constraints constraints = (MECMOD.Constraints)parentProduct.Connections(ref conList);

                if (!string.IsNullOrEmpty(secondName))
                {
                    Reference reffromName2 = parentProduct.CreateReferenceFromName(ref secondName);

                    if (!string.IsNullOrEmpty(thirdName))
                    {
                        Reference reffromName3 = parentProduct.CreateReferenceFromName(ref thirdName);
                        constraint = constraints.AddTriEltCst(constraintType, reffromName1, reffromName2, reffromName3);
                    }
                    else
                    {
                        constraint = constraints.AddBiEltCst(constraintType, reffromName1, reffromName2);
                    }
                }
                else
                {
                    constraint = constraints.AddMonoEltCst(constraintType, reffromName1);
                }

                if (constraint != null)
                {
                    Logger.LogInfo("Constraint bilgisi başarıyla eklendi");
                }
            }
            catch (Exception exc)
            {
                Logger.LogError("Constraing oluşturulurken bir hata oluştu. Hata Mesajı: " + exc.Message);
                return null;
            }

            //update
            try
            {
                ((ProductDocument)parentProduct.Application.ActiveDocument).Product.Update();
            }
            catch (Exception exc)
            {
                Logger.LogError("Constraint başarıyla eklendi. Güncelleme yapılırken bir hata oluştu. Hata Mesajı: " + exc.Message);
            }

            return constraint;
        }

        /// <summary>
        /// When Name equals PartNumber, the product is re-read through the active selection, which
        /// clears and replaces the user's current selection. If the selected object still has that
        /// name, Command.GetInstanceNameOfPart resolves it; otherwise the selected object's name is
        /// used.
        /// </summary>
        private static string GetPartInstanceName(Product parentPro, Product part)
        {
            if (part.Name == part.PartNumber)
            {
                var selection = part.Application.ActiveDocument.Selection;
                selection.Clear();
                selection.Add(part);
                var selectedPart = selection.Item(1).Value as Product;

                if (part.Name == selectedPart.Name)
                {
                    return Command.GetInstanceNameOfPart(parentPro, part);
                }

                return selectedPart.Name;
            }

            return part.Name;
        }
    }
}
