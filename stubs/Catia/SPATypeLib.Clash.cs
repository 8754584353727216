// Stands in for CATIA V5's clash computation (SPATypeLib): CATIA is a CAD system that can't run here.
// No geometry is compared: two parts of the document that stand at the same place clash.
using System;
using System.Collections.Generic;
using System.Linq;
using INFITF;
using MECMOD;
using ProductStructureTypeLib;

namespace SPATypeLib
{
    public partial class Clash
    {
        internal override string _type => "Interference";

        // Every part instance under the product, with its position in the document (after those of the products above it)
        static IEnumerable<Tuple<Product, double[]>> _parts(Product product, double[] place)
        {
            foreach (Product child in product.Products)
            {
                var position = new Position { _components = child.Position._components };
                position.Apply(place.Cast<object>().ToArray());
                if (child.ReferenceProduct.Parent is PartDocument) yield return Tuple.Create(child, position._components);
                foreach (var part in _parts(child, position._components)) yield return part;
            }
        }

        void _compute()
        {
            Conflicts._items.Clear();
            var parts = _parts(((Document)_parent)._product, new Position()._components).ToList();
            for (int i = 0; i < parts.Count; i++)
                for (int j = i + 1; j < parts.Count; j++)
                    if (Enumerable.Range(9, 3).All(k => Math.Abs(parts[i].Item2[k] - parts[j].Item2[k]) < 1e-6))
                        Conflicts._items.Add(new Conflict
                        {
                            Type = CatConflictType.catConflictTypeClash,
                            Name = parts[i].Item1.Name + " - " + parts[j].Item1.Name,
                            _parent = Conflicts
                        });
        }
    }
}
