/*
 * Holds one cell write request: its position, spans, data and data kind, with an optional address
 * and sheet name. Every constructor sets both spans to 1, _isFileLinked to true, _isRatioKept to
 * false and both cell strings to empty. The address overloads get these values by chaining to the
 * parameterless constructor.
 */
namespace DataAccessLayer.ExcelOperations
{
    /// <summary>
    /// For NPOIOperations.WriteCellData, _data must match _dataType: string for text, double for
    /// number, string[] for list.
    /// </summary>
    public class CellType
    {
        public CellType()
        {
            _rowCount = 1;
            _columnCount = 1;
            _isFileLinked = true;
            _isRatioKept = false;
            _cell1 = string.Empty;
            _cell2 = string.Empty;
        }
        /// <summary>
        /// Unlike the address overloads, this one takes the column index before the row index. It
        /// sets the defaults itself instead of chaining, and _address and _sheetName stay null.
        /// </summary>
        public CellType(CellDataType dataType, int columnIndex, int rowIndex, object data)
        {
            _dataType = dataType;
            _columnIndex = columnIndex;
            _rowIndex = rowIndex;
            _data = data;
            _rowCount = 1;
            _columnCount = 1;
            _isFileLinked = true;
            _isRatioKept = false;
            _cell1 = string.Empty;
            _cell2 = string.Empty;
        }
		/// <summary>
		/// Chaining to the parameterless constructor puts the defaults in place before the given
		/// values are stored.
		/// </summary>
		public CellType(CellDataType dataType, int rowIndex, int columnIndex, string address, object data, string sheetName) : this()
		{
			_dataType = dataType;
			_rowIndex = rowIndex;
			_columnIndex = columnIndex;
			_address = address;
			_data = data;
			_sheetName= sheetName;
		}
		public CellType(CellDataType dataType, int rowIndex, int columnIndex, string address, object data) : this()
		{
			_dataType = dataType;
			_rowIndex = rowIndex;
			_columnIndex = columnIndex;
			_address = address;
			_data = data;
		}
		/// <summary>
		/// This constructor leaves _dataType at its default value, list, and leaves _data and
		/// _sheetName null.
		/// </summary>
		public CellType(int rowIndex, int columnIndex, string address) : this()
		{
			_rowIndex = rowIndex;
			_columnIndex = columnIndex;
			_address = address;
		}
        public bool _isFileLinked { get; set; }
        public bool _isRatioKept { get; set; }
        public string _cell1 { get; set; }
        public string _cell2 { get; set; }
        public int _rowIndex { get; set; }
        public int _rowCount { get; set; }
        public int _columnIndex { get; set; }
        public int _columnCount { get; set; }
        public object _data { get; set; }
        /// <summary>
        /// No constructor sets this, so it stays null unless assigned directly.
        /// </summary>
        public object[,] _dataArray { get; set; }
        public CellDataType _dataType { get; set; }
		public string _address { get; set; }
		public string _sheetName { get; set; }
    }
}
