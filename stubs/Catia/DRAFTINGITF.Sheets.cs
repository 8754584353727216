// Stands in for CATIA V5's drawing sheets (DRAFTINGITF): CATIA is a CAD system that can't run here.
namespace DRAFTINGITF
{
    public partial class DrawingDocument
    {
        DrawingSheet _sheetField;

        // A new drawing holds one sheet
        internal DrawingSheet _sheet => _sheetField ?? (_sheetField = new DrawingSheet { Name = "Sheet.1", _parent = this });
    }
}
