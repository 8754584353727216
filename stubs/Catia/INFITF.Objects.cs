// Stands in for CATIA V5's objects kept in a document or a part (groups, clashes, axis systems, power copy instances):
// CATIA is a CAD system that can't run here.
using System.Collections.Generic;
using System.Linq;

namespace INFITF
{
    public partial class AnyObject
    {
        // Registers a new object in the list, named by its kind and the first free number, as CATIA names new objects
        internal static T _register<T>(List<AnyObject> list, object parent, T item, string kind) where T : AnyObject
        {
            int n = 1;
            while (list.Any(o => o.Name == kind + "." + n)) n++;
            item.Name = kind + "." + n;
            item._parent = parent;
            list.Add(item);
            return item;
        }
    }

    public partial class Document
    {
        internal T _add<T>(T item, string kind) where T : AnyObject => _register(_objects, this, item, kind);
    }
}
