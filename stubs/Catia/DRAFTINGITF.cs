// Stands in for CATIA V5's DRAFTINGITF automation library (drawings): CATIA is a CAD system that can't run here.
// Views keep what they were given and come with their title; nothing is projected.
using INFITF;

namespace DRAFTINGITF
{
    public partial class DrawingDocument : Document
    {
        internal override string _extension => ".CATDrawing";
    }

    public partial class DrawingSheet : AnyObject
    {
        public DrawingViews Views { get; } = new DrawingViews();
    }

    public partial class DrawingViews : Collection
    {
        public DrawingView Add(ref string name)
        {
            var view = new DrawingView { Name = name, _parent = this };
            view.Texts._items.Add(new AnyObject { Name = name, _parent = view.Texts }); // a new view comes with its title
            _items.Add(view);
            return view;
        }
    }

    public partial class DrawingTexts : Collection
    {
        public void Remove(int index) => _items.Remove(_find(index));
    }

    public enum Cat3DColorInheritanceMode
    {
        cat3DColorInheritanceModeOn,
        cat3DColorInheritanceModeOff
    }

    public partial class DrawingViewGenerativeBehavior : AnyObject
    {
        internal double[] _projectionPlane;
        internal int _updates;

        public AnyObject Document { get; set; }
        public Cat3DColorInheritanceMode ColorInheritanceMode { get; set; }

        public void SetProjectionPlane(double h1, double v1, double n1, double h2, double v2, double n2) =>
            _projectionPlane = new[] { h1, v1, n1, h2, v2, n2 };

        public void Update() => _updates++;
    }

    public partial class DrawingView : AnyObject
    {
        internal bool _active;

        public DrawingViewGenerativeBehavior GenerativeBehavior { get; } = new DrawingViewGenerativeBehavior();
        public DrawingTexts Texts { get; } = new DrawingTexts();
        public double Scale { get; set; }
        public double x { get; set; }
        public double y { get; set; }

        public void Activate() => _active = true;
    }
}
