// Stands in for CATIA V5's SPATypeLib automation library (clash analysis): CATIA is a CAD system that can't run here.
// No geometry is computed: a clash holds the conflicts that its computation found.
using System.IO;
using INFITF;

namespace SPATypeLib
{
    public enum CatConflictType
    {
        catConflictTypeClash,
        catConflictTypeContact,
        catConflictTypeClearance
    }

    public enum CatClashExportType
    {
        catClashExportTypeXMLResultOnly
    }

    public partial class Conflict : AnyObject
    {
        public CatConflictType Type { get; set; }
    }

    public partial class Conflicts : Collection
    {
        public Conflict Item(int index) => (Conflict)_find(index);
    }

    public partial class Clash : AnyObject
    {
        public Conflicts Conflicts { get; } = new Conflicts();

        public void Compute() => _compute();

        public void Export(CatClashExportType type, ref string file)
        {
            File.WriteAllText(file, "<Clash Name=\"" + Name + "\" Conflicts=\"" + Conflicts.Count + "\"/>");
        }
    }
}
