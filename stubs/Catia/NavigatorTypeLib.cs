// Stands in for CATIA V5's NavigatorTypeLib automation library (groups): CATIA is a CAD system that can't run here.
using INFITF;

namespace NavigatorTypeLib
{
    public partial class Group : AnyObject
    {
        readonly Collection _explicit = new Collection();

        public void AddExplicit(AnyObject item) => _explicit._items.Add(item);

        public int CountExplicit() => _explicit.Count;

        public AnyObject ItemExplicit(object index) => (AnyObject)_explicit._find(index);
    }
}
