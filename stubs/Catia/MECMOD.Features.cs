// Stands in for CATIA V5's part features (MECMOD): CATIA is a CAD system that can't run here.
// An instantiated power copy is named after the power copy and holds the inputs it was given; no geometry is built.
using System.Collections.Generic;
using INFITF;

namespace MECMOD
{
    public partial class Part
    {
        internal T _add<T>(T item, string kind) where T : AnyObject => _register(_objects, this, item, kind);
    }

    internal class PowerCopyInstance : AnyObject
    {
        internal string _file;
        internal Dictionary<string, object> _inputs;
    }

    public partial class InstanceFactory
    {
        AnyObject _instantiate() =>
            ((Part)_parent)._add(new PowerCopyInstance { _file = _file, _inputs = new Dictionary<string, object>(_inputs) }, _name);
    }
}
