/*
 * Defines the data passed across the IExcel boundary. CellType describes one cell's position, kind
 * and payload, and ReturnType reports an operation's outcome with an optional message and value.
 */
using System.Data;
using System.Drawing;

namespace DataAccessLayer.ExcelOperations
{
    public interface IExcel
    {

        /// <summary>
        /// Exits the excel operation
        /// </summary>
        /// <returns>Returns whether the exit operation is done or not</returns>
        ReturnType Exit();

        /// <summary>
        /// Creates an instance with the given file path
        /// </summary>
        /// <param name="filePath">file path</param>
        /// <returns>Returns whether the file is created or not</returns>
        ReturnType CreateInstance(string filePath);

        /// <summary>
        /// Creates a new instance with the given file path
        /// </summary>
        /// <param name="filePath">file path</param>
        /// <returns>Returns whether the file is created or not</returns>
        ReturnType CreateNewInstance(string filePath);

        /// <summary>
        /// Saves as given arguments
        /// </summary>
        /// <returns>Returns whether the file is saved or not</returns>
        ReturnType SaveAs(string filePath);

        /// <summary>
        /// Reads in Excel sheet with the given index/name
        /// </summary>
        /// <param name="sheetIndex">sheet index/name</param>
        /// <returns>Returns a DataTable containing the content of the sheet</returns>
        DataTable ReadSheet(object sheetIndex);

        /// <summary>
        /// Reads in the first Excel sheet
        /// </summary>
        /// <returns>Returns a DataTable containing the content of the sheet</returns>
        DataTable ReadFirstSheet();

        /// <summary>
        /// Reads in all Excel sheets
        /// </summary>
        /// <returns>Returns a DataTable object list containing the content of the sheets</returns>
        System.Collections.Generic.List<DataTable> ReadAllSheets();

        /// <summary>
        /// Reads in the first N number of Excel sheets
        /// </summary>
        /// <param name="endIndex">number of sheets to read</param>
        /// <returns>Returns a DataTable object list containing the content of the sheets</returns>
        System.Collections.Generic.List<DataTable> ReadFirstNSheets(int endIndex);

        /// <summary>
        /// Reads in a range of Excel sheets
        /// </summary>
        /// <param name="startIndex">start sheet number</param>
        /// <param name="endIndex">end sheet number</param>
        /// <returns>Returns a DataTable object list containing the content of the sheets</returns>
        System.Collections.Generic.List<DataTable> ReadRangeOfSheets(int startIndex, int endIndex);

        /// <summary>
        /// Reads in a range of entries in a column of a sheet
        /// </summary>
        /// <param name="sheetName">sheet name</param>
        /// <param name="columnIndex">column index</param>
        /// <param name="firstRowIndex">start row index</param>
        /// <param name="lastRowIndex">end row index</param>
        /// <returns>Returns a string object list containing the entries</returns>
        System.Collections.Generic.List<string> ReadColumnRange(string sheetName, int columnIndex, int firstRowIndex, int lastRowIndex);

        /// <summary>
        /// Reads in a whole row in a sheet
        /// </summary>
        /// <param name="sheetName">sheet name</param>
        /// <param name="rowIndex">row index</param>
        /// <returns>Returns a CellType object list containing the cells of the row</returns>
        System.Collections.Generic.List<CellType> ReadRow(string sheetName, int rowIndex);

        /// <summary>
        /// Reads in a cell from the given coordinates
        /// </summary>
        /// <param name="sheetName">sheet name</param>
        /// <param name="rowIndex">row index</param>
        /// <param name="columnIndex">column index</param>
        /// <returns>Returns an object containing the value of the requested cell</returns>
        object GetCellValue(string sheetName, int rowIndex, int columnIndex);

        /// <summary>
        /// Sets visibility of the sheet
        /// </summary>
        /// <param name="isVisible">if true, makes the sheet visible, hides it otherwise</param>
        /// <returns>Returns whether the visibility is changd or not</returns>
        ReturnType ChangeVisibility(bool isVisible);

        /// <summary>
        /// Writes CellType data to multiple sheets
        /// </summary>
        /// <param name="data">the cell data to write and the sheet name the data is to be written in</param>
        /// <returns>Returns whether the data is written or not</returns>
        ReturnType WriteMultipleSheetsData(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<CellType>> data);

        /// <summary>
        /// Writes DataTable data to multiple sheets
        /// </summary>
        /// <param name="data">the DataTable data to write and the sheet name the data is to be written in</param>
        /// <returns>Returns whether the data is written or not</returns>
        ReturnType WriteMultipleSheetsData(System.Collections.Generic.Dictionary<string, DataTable> data);

        /// <summary>
        /// Writes CellType data to a specified sheet
        /// </summary>
        /// <param name="sheetName">sheet name</param>
        /// <param name="data">the cell data to write</param>
        /// <returns>Returns whether the data is written or not</returns>
        ReturnType WriteSheetData(string sheetName, System.Collections.Generic.List<CellType> data);

        /// <summary>
        /// Writes DataTable data to a specified sheet
        /// </summary>
        /// <param name="sheetName">sheet name</param>
        /// <param name="data">the DataTable data to write</param>
        /// <returns>Returns whether the data is written or not</returns>
        ReturnType WriteSheetData(string sheetName, DataTable data);

        /// <summary>
        /// Writes CellType data to a specified coordinates
        /// </summary>
        /// <param name="sheetName">sheet name</param>
        /// <param name="data">the cell data to be written</param>
        /// <returns>Returns whether the data is written or not</returns>
        ReturnType WriteCellData(string sheetName, CellType data);

        ReturnType CreateSheet(string sheetName, DataTable data);

        int GetRowHeight(string sheetName, int rowIndex);

        void SetRowHeight(string sheetName, int row, int height);

        void SetCellColor(string sheetName, int row, int column, Color c);

        void SetCellAlignment(string sheetName, int row, int column, int hAlign, int vAlign);

        void AddMergedRegion(string sheetName, int firstRow, int lastRow, int firstColumn, int lastColumn);

        void CloneRowStyleFrom(string sheetName, int fromRow, int toRow);

        /// <summary>
        /// Adds an image to the sheet at specified position
        /// </summary>
        /// <param name="sheetName">Sheet name</param>
        /// <param name="imagePath">full path of the image file</param>
        /// <param name="row">row index</param>
        /// <param name="column">column index</param>
        /// <param name="rowSize">row count to size the image</param>
        /// <param name="columnSize">column count to size the image</param>
        /// <returns></returns>
        object AddImage(string sheetName, string imagePath, int row, int column, int rowSize, int columnSize);

        /// <summary>
        /// Adds a hyperlink to the specified cell
        /// </summary>
        /// <param name="sheetName">Sheet name</param>
        /// <param name="url">Destination URL</param>
        /// <param name="row">row index</param>
        /// <param name="column">column index</param>
        /// <returns></returns>
        object AddHyperlink(string sheetName, string url, int row, int column);
        
        /// <summary>
        /// Adds a hyperlink to a shape represented as an object
        /// </summary>
        /// <param name="sheetName">Sheet name</param>
        /// <param name="url">Destination URL</param>
        /// <param name="shape">Shape to add the hyperlink to</param>
        /// <returns></returns>
        object AddHyperlink(string sheetName, string url, object shape);

        void AutoResizeColumn(string sheetName, int column);

        CellType FindInSheet(string sheetName, string value);

        int GetBaseMappingRow(string sheetName, string[] filters);

        ReturnType RenameSheet(int index, string newName);

        CellType GetUsedRangeInfo(string sheetName);
    }

    public enum ReturnDataType
    {
        success = 0,
        error = 1,
        warning
    }

    /// <summary>
    /// list comes first: it is the default that CellType(int, int, string) leaves in _dataType.
    /// </summary>
    public enum CellDataType
    {
        list,
        text,
        multipleText,
        number,
        picture,
        backgroundColor,
        foreColor,
        mergeCells,
        fontSize,
        fontWeight,
        rowHeight,
        columnWidth
    }
}
