namespace DataAccessLayer.ExcelOperations
{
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
        public bool _isFileLinked { get; set; }
        public bool _isRatioKept { get; set; }
        public string _cell1 { get; set; }
        public string _cell2 { get; set; }
        public int _rowIndex { get; set; }
        public int _rowCount { get; set; }
        public int _columnIndex { get; set; }
        public int _columnCount { get; set; }
        public object _data { get; set; }
        public object[,] _dataArray { get; set; }
        public CellDataType _dataType { get; set; }
    }
}
