/*
 * Holds one item to place on a slide: slide index, position, size, font, background colour, data
 * and data kind. Nothing is set beyond type defaults.
 */
using System.Drawing;

namespace DataAccessLayer.PowerPointOperations
{
    public class EntryType
    {
        public int _slideIndex { get; set; }
        public Point _location { get; set; }
        public Size _size { get; set; }
        public Font _font { get; set; }
        public Color _backgroundColor { get; set; }
        public object _data { get; set; }
        public EntryDataType _dataType { get; set; }
    }
}
