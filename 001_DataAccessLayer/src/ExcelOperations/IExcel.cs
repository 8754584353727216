/*
 * Defines the data passed across the IExcel boundary. CellType describes one cell's position, kind
 * and payload, and ReturnType reports an operation's outcome with an optional message and value.
 */
using System;

namespace DataAccessLayer.ExcelOperations
{
	/// <summary>
	/// For NPOIOperations.WriteCellData, _data must match _dataType: string for text, double for
	/// number, string[] for list.
	/// </summary>
	public class CellType
	{
		public CellType() { }
		public CellType(CellDataType dataType, int rowIndex, int columnIndex, string address, object data, string sheetName)
		{
			_dataType = dataType;
			_rowIndex = rowIndex;
			_columnIndex = columnIndex;
			_address = address;
			_data = data;
			_sheetName= sheetName;
		}
		public CellType(CellDataType dataType, int rowIndex, int columnIndex, string address, object data)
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
		public CellType(int rowIndex, int columnIndex, string address)
		{
			_rowIndex = rowIndex;
			_columnIndex = columnIndex;
			_address = address;
		}
		public CellDataType _dataType;
		public int _rowIndex;
		public int _columnIndex;
		public string _address;
		public object _data;
		public string _sheetName;
	}

	public enum ReturnDataType
	{
		error,
		warning,
		success
	}

	public enum CellDataType
	{
		list,
		number,
		text,
		picture,
		foreColor,
		backgroundColor
	}

	/// <summary>
	/// Outcome of an IExcel call; the fields start as success with no message and no value.
	/// </summary>
	public class ReturnType
	{
		public ReturnType() { }

		public ReturnType(ReturnDataType returnType, string message, Object returnValue)
		{
			_return = returnType;
			_message = message;
			_returnValue = returnValue;
		}
		public string _message = null;
		/// <summary>
		/// Because a plain new ReturnType() already reports success, code signalling an error must
		/// set _return explicitly.
		/// </summary>
		public ReturnDataType _return = ReturnDataType.success;
		public Object _returnValue = null;
	}

}
