/*
 * Implements IExcel on top of NPOI and keeps at most one workbook in memory. It holds an HSSF
 * workbook for .xls paths or an XSSF workbook for .xlsx paths, picked by extension in
 * CreateInstance (which reads an existing file) or CreateNewInstance (which starts empty). Both
 * calls add the object to the shared Instances list, so a later close-all call reaches Exit. Each
 * cell, style, merge and link method branches on whichever workbook field is non-null, finds the
 * sheet by name, creates the row and cell when missing, and edits them in memory. Nothing reaches
 * disk until SaveAs, and WriteCellData routes typed CellType values to the private setters and
 * turns exceptions into error results.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace DataAccessLayer.ExcelOperations
{
	public class NPOIOperations : IExcel
	{
		/// <summary>
		/// Path passed to the last CreateInstance or CreateNewInstance call; only its extension is
		/// used, and SaveAs takes its own path instead.
		/// </summary>
		private string _filePath;
		/// <summary>
		/// Read stream opened by CreateInstance; it stays open after the workbook is built and is
		/// closed only in Exit.
		/// </summary>
		private FileStream _readStream;
		/// <summary>
		/// Workbook for .xls paths; null when the path has any other extension.
		/// </summary>
		private HSSFWorkbook _workbook;
		/// <summary>
		/// Workbook for .xlsx paths. Every method below tests both fields in turn, and the open
		/// calls set only one of them.
		/// </summary>
		private XSSFWorkbook _workbookX;
		/// <summary>
		/// Whichever of the two workbooks is open, or null.
		/// </summary>
		private IWorkbook _openWorkbook => _workbook != null ? (IWorkbook)_workbook : _workbookX;
		/// <summary>
		/// Opens an existing file read-only and parses it into the workbook that matches its
		/// extension, ignoring case. With any other extension both workbooks stay null, the call
		/// still succeeds and registers this instance, and later edits do nothing. A missing file
		/// or unreadable content throws, and the call returns an error holding the exception
		/// message plus a fixed message; in that case the instance is not added to the shared list.
		/// </summary>
		public ReturnType CreateInstance(string filePath)
		{
			_filePath = filePath;

			String fileExtension = Path.GetExtension(_filePath);

			try
			{
				// The stream is kept in a field rather than disposed here, because Exit is where
				// it gets closed.
				_readStream = new FileStream(@_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

				if (fileExtension.Equals(".xls", StringComparison.OrdinalIgnoreCase))
				{
					_workbook = new HSSFWorkbook(_readStream, true);
				}
				else if (fileExtension.Equals(".xlsx", StringComparison.OrdinalIgnoreCase))
				{
					_workbookX = new XSSFWorkbook(_readStream);
				}

				// Creates the shared list on first use; each successful open appends this object,
				// so opening the same object twice adds it twice.
				if (Instances._excelInstances == null) Instances._excelInstances = new List<IExcel>();

				Instances._excelInstances.Add(this);

			}
			catch (Exception ex)
			{
				if (_readStream != null) _readStream.Close();
				string msg = "Exception: " + ex.Message + Environment.NewLine + "Özel mesaj: Kitaplık açılamadı. Lütfen tekrar deneyiniz";
				return new ReturnType() { _message = msg, _return = ReturnDataType.error };
			}

			return new ReturnType() { _return = ReturnDataType.success };
		}

		/// <summary>
		/// Starts an empty workbook without touching the disk; the file appears only when SaveAs
		/// runs. A new workbook has no sheets, so CreateSheet must run before any cell method;
		/// otherwise the name lookup yields null and the cell methods throw.
		/// </summary>
		public ReturnType CreateNewInstance(string filePath)
		{
			_filePath = filePath;

			String fileExtension = Path.GetExtension(_filePath);

			try
			{
				if (fileExtension.Equals(".xls", StringComparison.OrdinalIgnoreCase))
				{
					_workbook = new HSSFWorkbook();
				}
				else if (fileExtension.Equals(".xlsx", StringComparison.OrdinalIgnoreCase))
				{
					_workbookX = new XSSFWorkbook();
				}

				if (Instances._excelInstances == null) Instances._excelInstances = new List<IExcel>();

				Instances._excelInstances.Add(this);

			}
			catch (Exception ex)
			{
				string msg = "Exception: " + ex.Message + Environment.NewLine + "Özel mesaj: Kitaplık açılamadı. Lütfen tekrar deneyiniz";
				return new ReturnType() { _message = msg, _return = ReturnDataType.error };
			}

			return new ReturnType() { _return = ReturnDataType.success };
		}

		/// <summary>
		/// Gives the cell's value as a double, string or bool (a formula gives its cached result),
		/// or null when the sheet, row or cell is missing or the cell is blank.
		/// </summary>
		public object GetCellValue(string sheetName, int rowIndex, int columnIndex)
		{
			IWorkbook workbook = _openWorkbook;
			ICell cell = workbook?.GetSheet(sheetName)?.GetRow(rowIndex)?.GetCell(columnIndex);
			if (cell == null) return null;

			switch (cell.CellType == NPOI.SS.UserModel.CellType.Formula ? cell.CachedFormulaResultType : cell.CellType)
			{
				case NPOI.SS.UserModel.CellType.Numeric: return cell.NumericCellValue;
				case NPOI.SS.UserModel.CellType.String: return cell.StringCellValue;
				case NPOI.SS.UserModel.CellType.Boolean: return cell.BooleanCellValue;
				default: return null;
			}
		}

		public ReturnType ChangeVisibility(bool isVisible)
		{
			return new ReturnType() { _return = ReturnDataType.error, _message = "The method is not defined" };
		}

		/// <summary>
		/// Closes whichever workbook exists and then the read stream. The fields are not cleared
		/// and the object stays in Instances, so a later close-all call reaches it again.
		/// </summary>
		public ReturnType Exit()
		{
			if (_workbook != null) _workbook.Close();
			if (_workbookX != null) _workbookX.Close();

			if (_readStream != null) _readStream.Close();

			return new ReturnType() { _return = ReturnDataType.success };
		}

		/// <summary>
		/// Reads sheet 0, or returns null when there is no workbook or it has no sheets.
		/// </summary>
		public System.Data.DataTable ReadFirstSheet()
		{
			IWorkbook workbook = _openWorkbook;
			if (workbook == null || workbook.NumberOfSheets == 0) return null;

			return ReadSheet(0);
		}

		/// <summary>
		/// Takes the sheet by zero-based int index or by name. The first row of the used area gives
		/// the column names and each later row a DataRow of strings, "" for an empty cell. An empty
		/// header cell makes the result null.
		/// </summary>
		public System.Data.DataTable ReadSheet(object sheetIndex)
		{
			IWorkbook workbook = _openWorkbook;
			string sheetName = sheetIndex is int index ? workbook.GetSheetName(index) : sheetIndex.ToString();
			CellType used = GetUsedRangeInfo(sheetName);

			System.Data.DataTable dt = new System.Data.DataTable();
			for (int j = used._columnIndex; j < used._columnIndex + used._columnCount; j++)
			{
				object value = GetCellValue(sheetName, used._rowIndex, j);
				if (value == null) return null;
				dt.Columns.Add(value.ToString());
			}

			for (int i = used._rowIndex + 1; i < used._rowIndex + used._rowCount; i++)
			{
				System.Data.DataRow drNew = dt.NewRow();
				for (int j = 0; j < used._columnCount; j++)
				{
					object value = GetCellValue(sheetName, i, used._columnIndex + j);
					drNew[j] = value != null ? value.ToString() : string.Empty;
				}
				dt.Rows.Add(drNew);
			}

			return dt;
		}

		/// <summary>
		/// Reads every sheet; if any sheet gives null, the list comes back empty.
		/// </summary>
		public List<System.Data.DataTable> ReadAllSheets()
		{
			IWorkbook workbook = _openWorkbook;
			return ReadRangeOfSheets(0, workbook.NumberOfSheets);
		}

		public List<System.Data.DataTable> ReadFirstNSheets(int number)
		{
			return ReadRangeOfSheets(0, number);
		}

		/// <summary>
		/// Reads the sheets from zero-based startingIndex up to, but not including, lastIndex, so
		/// that ReadFirstNSheets(n) gives n sheets; sheets past the last are skipped. If any sheet
		/// gives null, the list comes back empty.
		/// </summary>
		public List<System.Data.DataTable> ReadRangeOfSheets(int startingIndex, int lastIndex)
		{
			IWorkbook workbook = _openWorkbook;
			List<System.Data.DataTable> tables = new List<System.Data.DataTable>();
			for (int i = startingIndex; i < lastIndex && i < workbook.NumberOfSheets; i++)
			{
				System.Data.DataTable data = ReadSheet(i);
				if (data == null) return new List<System.Data.DataTable>();
				tables.Add(data);
			}

			return tables;
		}

		/// <summary>
		/// Gives the column's text from firstRowIndex to lastRowIndex inclusive, "" for an empty cell.
		/// </summary>
		public List<string> ReadColumnRange(string sheetName, int columnIndex, int firstRowIndex, int lastRowIndex)
		{
			List<string> list = new List<string>();
			for (int i = firstRowIndex; i <= lastRowIndex; i++)
			{
				object value = GetCellValue(sheetName, i, columnIndex);
				list.Add(value != null ? value.ToString() : "");
			}

			return list;
		}

		/// <summary>
		/// Gives one text CellType for each column of the sheet's used area, holding the cell's
		/// value or "" when it is empty. An unknown sheet gives an empty list.
		/// </summary>
		public List<CellType> ReadRow(string sheetName, int rowIndex)
		{
			CellType used = GetUsedRangeInfo(sheetName);
			if (used == null) return new List<CellType>();

			List<CellType> cells = new List<CellType>();
			for (int j = used._columnIndex; j < used._columnIndex + used._columnCount; j++)
			{
				cells.Add(new CellType(CellDataType.text, rowIndex, j, null, GetCellValue(sheetName, rowIndex, j) ?? string.Empty));
			}

			return cells;
		}

		/// <summary>
		/// Writes each sheet's cells through WriteSheetData and stops at the first error.
		/// </summary>
		public ReturnType WriteMultipleSheetsData(Dictionary<string, List<CellType>> data)
		{
			foreach (var sheet in data)
			{
				ReturnType rt = WriteSheetData(sheet.Key, sheet.Value);
				if (rt._return == ReturnDataType.error) return rt;
			}

			return new ReturnType() { _return = ReturnDataType.success };
		}

		/// <summary>
		/// Writes each sheet's table through WriteSheetData and stops at the first error.
		/// </summary>
		public ReturnType WriteMultipleSheetsData(Dictionary<string, System.Data.DataTable> data)
		{
			foreach (var sheet in data)
			{
				ReturnType rt = WriteSheetData(sheet.Key, sheet.Value);
				if (rt._return == ReturnDataType.error) return rt;
			}

			return new ReturnType() { _return = ReturnDataType.success };
		}

		/// <summary>
		/// Writes each cell through WriteCellData and returns the first error; cells after it are
		/// not written.
		/// </summary>
		public ReturnType WriteSheetData(string sheetName, List<CellType> data)
		{
			foreach (CellType cell in data)
			{
				ReturnType returnType = WriteCellData(sheetName, cell);
				if (returnType._return == ReturnDataType.error) return returnType;
			}

			return new ReturnType() { _return = ReturnDataType.success };
		}

		/// <summary>
		/// Writes the column names into row 0 and each DataRow below them, every value as text.
		/// </summary>
		public ReturnType WriteSheetData(string sheetName, System.Data.DataTable data)
		{
			List<CellType> cells = new List<CellType>();
			for (int column = 0; column < data.Columns.Count; column++)
			{
				cells.Add(new CellType(CellDataType.text, 0, column, null, data.Columns[column].ColumnName));
				for (int row = 0; row < data.Rows.Count; row++)
				{
					cells.Add(new CellType(CellDataType.text, row + 1, column, null, data.Rows[row][column].ToString()));
				}
			}

			return WriteSheetData(sheetName, cells);
		}

		/// <summary>
		/// Writes text into a cell. The row and then the cell are created first, because NPOI
		/// returns null for rows and cells that were never written. The sheet must exist: an
		/// unknown name gives a null sheet and a NullReferenceException, which WriteCellData
		/// catches.
		/// </summary>
		private void SetCellValue(string sheetName, int row, int column, string value)
		{
			if (_workbook != null)
			{
				HSSFSheet sheet = (HSSFSheet)_workbook.GetSheet(sheetName);

				if (sheet.GetRow(row) == null) sheet.CreateRow(row);
				if (sheet.GetRow(row).GetCell(column) == null) sheet.GetRow(row).CreateCell(column);
				sheet.GetRow(row).GetCell(column).SetCellValue(value);

			}
			if (_workbookX != null)
			{
				XSSFSheet sheet = (XSSFSheet)_workbookX.GetSheet(sheetName);

				if (sheet.GetRow(row) == null) sheet.CreateRow(row);
				if (sheet.GetRow(row).GetCell(column) == null) sheet.GetRow(row).CreateCell(column);
				sheet.GetRow(row).GetCell(column).SetCellValue(value);
			}
		}

		/// <summary>
		/// Same lookup-and-create path as the text overload; the value is stored as a numeric cell.
		/// </summary>
		private void SetCellValue(string sheetName, int row, int column, double value)
		{
			if (_workbook != null)
			{
				HSSFSheet sheet = (HSSFSheet)_workbook.GetSheet(sheetName);

				if (sheet.GetRow(row) == null) sheet.CreateRow(row);
				if (sheet.GetRow(row).GetCell(column) == null) sheet.GetRow(row).CreateCell(column);
				sheet.GetRow(row).GetCell(column).SetCellValue(value);

			}
			if (_workbookX != null)
			{
				XSSFSheet sheet = (XSSFSheet)_workbookX.GetSheet(sheetName);

				if (sheet.GetRow(row) == null) sheet.CreateRow(row);
				if (sheet.GetRow(row).GetCell(column) == null) sheet.GetRow(row).CreateCell(column);
				sheet.GetRow(row).GetCell(column).SetCellValue(value);
			}
		}

		/// <summary>
		/// Attaches a one-cell dropdown validation holding the given items, writes the first item
		/// into the cell as its shown value, and centres it. A null array throws before anything
		/// changes. An empty array throws at list[0] after the validation has already been added to
		/// the sheet.
		/// </summary>
		private void AddComboList(string sheetName, int row, int column, string[] list)
		{
			if (_workbook != null)
			{
				HSSFSheet sheet = (HSSFSheet)_workbook.GetSheet(sheetName);
				if (sheet.GetRow(row) == null) sheet.CreateRow(row);

				ICell cell = sheet.GetRow(row).GetCell(column);
				if (cell == null) cell = sheet.GetRow(row).CreateCell(column);

				// First and last row match, and so do first and last column, so the rule covers
				// exactly one cell; for example row 3, column 2 (zero-based) is cell C4.
				CellRangeAddressList addressList = new CellRangeAddressList(row, row, column, column);
				DVConstraint dvConstraint = DVConstraint.CreateExplicitListConstraint(list);
				HSSFDataValidation dataValidation = new HSSFDataValidation(addressList, dvConstraint);
				dataValidation.SuppressDropDownArrow = false;
				sheet.AddValidationData(dataValidation);

				//hücreye ilkini set edecek
				cell.SetCellValue(list[0]);

				HSSFCellStyle style = (HSSFCellStyle)_workbook.CreateCellStyle();
				style.CloneStyleFrom(cell.CellStyle);
				style.Alignment = HorizontalAlignment.Center;
				style.VerticalAlignment = VerticalAlignment.Center;

				cell.CellStyle = style;
			}
			if (_workbookX != null)
			{
				XSSFSheet sheet = (XSSFSheet)_workbookX.GetSheet(sheetName);
				if (sheet.GetRow(row) == null) sheet.CreateRow(row);

				ICell cell = sheet.GetRow(row).GetCell(column);
				if (cell == null) cell = sheet.GetRow(row).CreateCell(column);

				// For .xlsx the constraint and validation are built through a helper bound to the
				// sheet, instead of the DVConstraint and HSSFDataValidation classes used above.
				XSSFDataValidationHelper dvHelper = new XSSFDataValidationHelper(sheet);
				CellRangeAddressList addressList = new CellRangeAddressList(row, row, column, column);
				XSSFDataValidationConstraint dvConstraint = (XSSFDataValidationConstraint)dvHelper.CreateExplicitListConstraint(list);
				XSSFDataValidation dataValidation = (XSSFDataValidation)dvHelper.CreateValidation(dvConstraint, addressList);
				dataValidation.SuppressDropDownArrow = true;
				sheet.AddValidationData(dataValidation);

				//hücreye ilkini set edecek
				cell.SetCellValue(list[0]);

				XSSFCellStyle style = (XSSFCellStyle)_workbookX.CreateCellStyle();
				style.CloneStyleFrom(cell.CellStyle);
				style.Alignment = HorizontalAlignment.Center;
				style.VerticalAlignment = VerticalAlignment.Center;

				cell.CellStyle = style;

			}
		}

		/// <summary>
		/// Dispatches on _dataType and casts _data to the type each setter expects: string for
		/// text, double for number, string[] for list. The sheet comes from the sheetName argument,
		/// not from data._sheetName. A mismatched payload fails the cast, for example an int boxed
		/// under number; that failure and any setter exception are caught. The returned error then
		/// names the sheet and the zero-based [row,column].
		/// </summary>
		public ReturnType WriteCellData(string sheetName, CellType data)
		{
			try
			{
				switch (data._dataType)
				{
					case CellDataType.text:
						{
							SetCellValue(sheetName, data._rowIndex, data._columnIndex, (string)data._data);
							break;
						}
					case CellDataType.number:
						{
							SetCellValue(sheetName, data._rowIndex, data._columnIndex, (double)data._data);
							break;
						}
					case CellDataType.list:
						{
							AddComboList(sheetName, data._rowIndex, data._columnIndex, (string[])data._data);
							break;
						}
					case CellDataType.picture:
						{
							break;
						}
					case CellDataType.backgroundColor:
						{
							break;
						}
					case CellDataType.foreColor:
						{
							break;
						}
				}

				return new ReturnType() { _return = ReturnDataType.success };
			}
			catch (Exception ex)
			{
				string msg = "Exception: " + ex.Message + Environment.NewLine + "Özel mesaj: Hücre verisi yazılamadı." + Environment.NewLine + "Sayfa:" + sheetName + " Hücre: [" + data._rowIndex + "," + data._columnIndex + "]";
				return new ReturnType() { _message = msg, _return = ReturnDataType.error };
			}
		}

		/// <summary>
		/// Adds the named sheet only if no sheet has that name, so repeated calls with one name
		/// leave a single sheet. It then passes the table to WriteSheetData and returns that call's
		/// result.
		/// </summary>
		public ReturnType CreateSheet(string sheetName, System.Data.DataTable data)
		{
			if (_workbook != null)
			{
				HSSFSheet sheet = (HSSFSheet)_workbook.GetSheet(sheetName);

				if (sheet == null) _workbook.CreateSheet(sheetName);
			}
			if (_workbookX != null)
			{
				XSSFSheet sheet = (XSSFSheet)_workbookX.GetSheet(sheetName);

				if (sheet == null) _workbookX.CreateSheet(sheetName);
			}

			return WriteSheetData(sheetName, data);
		}

		/// <summary>
		/// Writes the in-memory workbook to filePath, creating or overwriting the file; the path
		/// may differ from the one that was opened. Each output stream is disposed by its using
		/// block even when Write throws, and the exception comes back as an error. The stream from
		/// CreateInstance shares reading and writing, so that same path can be written while it is
		/// open.
		/// </summary>
		public ReturnType SaveAs(string filePath)
		{
			try
			{
				if (_workbook != null)
				{
					using (FileStream outputStream = new FileStream(@filePath, FileMode.Create, FileAccess.Write))
					{
						_workbook.Write(outputStream);
					}
				}
				if (_workbookX != null)
				{
					using (FileStream outputStream = new FileStream(@filePath, FileMode.Create, FileAccess.Write))
					{
						_workbookX.Write(outputStream);
					}
				}

			}
			catch (Exception ex)
			{
				string msg = "Exception: " + ex.Message + Environment.NewLine + "Özel mesaj: Kaydetme hatası!";
				return new ReturnType() { _message = msg, _return = ReturnDataType.error };
			}

			return new ReturnType() { _return = ReturnDataType.success };
		}

		/// <summary>
		/// Returns the row height in twips (1/20 point), for example 300 for a 15-point row. A row
		/// that was never created returns 0 rather than the sheet's default height.
		/// </summary>
		public int GetRowHeight(string sheetName, int rowIndex)
		{
			if (_workbook != null)
			{
				HSSFSheet sheet = (HSSFSheet)_workbook.GetSheet(sheetName);
				IRow dr = sheet.GetRow(rowIndex);
				if (dr == null) return 0;

				return dr.Height;
			}
			if (_workbookX != null)
			{
				XSSFSheet sheet = (XSSFSheet)_workbookX.GetSheet(sheetName);
				IRow dr = sheet.GetRow(rowIndex);
				if (dr == null) return 0;

				return dr.Height;
			}
			return 0;
		}

		/// <summary>
		/// Resizes only rows that already exist; a missing row makes the method return at once. The
		/// height is in twips like GetRowHeight and is cast to short without a check, so values
		/// above 32767 wrap to negative numbers.
		/// </summary>
		public void SetRowHeight(string sheetName, int row, int height)
		{
			if (_workbook != null)
			{
				HSSFSheet sheet = (HSSFSheet)_workbook.GetSheet(sheetName);
				IRow dr = sheet.GetRow(row);
				if (dr == null) return;
				dr.Height = (short)height;

			}
			if (_workbookX != null)
			{
				XSSFSheet sheet = (XSSFSheet)_workbookX.GetSheet(sheetName);
				IRow dr = sheet.GetRow(row);
				if (dr == null) return;
				dr.Height = (short)height;

			}
		}

		/// <summary>
		/// Gives the cell a new style with a solid fill and centred alignment, replacing its
		/// earlier style, so a previous SetCellAlignment is lost; each call adds one more style to
		/// the workbook. For .xls only five System.Drawing colours are mapped, and any other colour
		/// keeps the new style's default fill colour. Colours are matched by their ARGB value, so
		/// Color.FromArgb(255, 0, 0) matches Color.Red. For .xlsx the colour's RGB value is used
		/// directly.
		/// </summary>
		public void SetCellColor(string sheetName, int row, int column, System.Drawing.Color c)
		{
			if (_workbook != null)
			{
				HSSFSheet sheet = (HSSFSheet)_workbook.GetSheet(sheetName);
				if (sheet.GetRow(row) == null) sheet.CreateRow(row);
				if (sheet.GetRow(row).GetCell(column) == null) sheet.GetRow(row).CreateCell(column);

				HSSFCellStyle cellStyle = (HSSFCellStyle)_workbook.CreateCellStyle();

				if (c.ToArgb() == System.Drawing.Color.Red.ToArgb()) cellStyle.FillForegroundColor = IndexedColors.Red.Index;
				if (c.ToArgb() == System.Drawing.Color.Green.ToArgb()) cellStyle.FillForegroundColor = IndexedColors.Green.Index;
				if (c.ToArgb() == System.Drawing.Color.Yellow.ToArgb()) cellStyle.FillForegroundColor = IndexedColors.Yellow.Index;
				if (c.ToArgb() == System.Drawing.Color.Gray.ToArgb()) cellStyle.FillForegroundColor = IndexedColors.Grey50Percent.Index;
				if (c.ToArgb() == System.Drawing.Color.LightGray.ToArgb()) cellStyle.FillForegroundColor = IndexedColors.Grey25Percent.Index;

				cellStyle.FillPattern = FillPattern.SolidForeground;
				cellStyle.Alignment = HorizontalAlignment.Center;
				cellStyle.VerticalAlignment = VerticalAlignment.Center;

				sheet.GetRow(row).GetCell(column).CellStyle = cellStyle;
			}
			if (_workbookX != null)
			{
				XSSFSheet sheet = (XSSFSheet)_workbookX.GetSheet(sheetName);
				if (sheet.GetRow(row) == null) sheet.CreateRow(row);
				if (sheet.GetRow(row).GetCell(column) == null) sheet.GetRow(row).CreateCell(column);

				XSSFColor color = new XSSFColor(c);

				XSSFCellStyle cellStyle = (XSSFCellStyle)_workbookX.CreateCellStyle();

				cellStyle.SetFillForegroundColor(color);
				cellStyle.FillPattern = FillPattern.SolidForeground;
				cellStyle.Alignment = HorizontalAlignment.Center;
				cellStyle.VerticalAlignment = VerticalAlignment.Center;

				sheet.GetRow(row).GetCell(column).CellStyle = cellStyle;

			}
		}

		/// <summary>
		/// hAlign and vAlign are cast straight to NPOI's HorizontalAlignment and VerticalAlignment
		/// enums, so callers pass those enums' integer values, and no range check is made. A fresh
		/// style replaces the cell's previous one, dropping any fill from SetCellColor; of the two
		/// style methods, whichever runs last decides the cell's look.
		/// </summary>
		public void SetCellAlignment(string sheetName, int row, int column, int hAlign, int vAlign)
		{
			if (_workbook != null)
			{
				HSSFSheet sheet = (HSSFSheet)_workbook.GetSheet(sheetName);
				if (sheet.GetRow(row) == null) sheet.CreateRow(row);
				if (sheet.GetRow(row).GetCell(column) == null) sheet.GetRow(row).CreateCell(column);

				HSSFCellStyle cellStyle = (HSSFCellStyle)_workbook.CreateCellStyle();

				cellStyle.Alignment = (HorizontalAlignment)hAlign;
				cellStyle.VerticalAlignment = (VerticalAlignment)vAlign;

				sheet.GetRow(row).GetCell(column).CellStyle = cellStyle;
			}
			if (_workbookX != null)
			{
				XSSFSheet sheet = (XSSFSheet)_workbookX.GetSheet(sheetName);
				if (sheet.GetRow(row) == null) sheet.CreateRow(row);
				if (sheet.GetRow(row).GetCell(column) == null) sheet.GetRow(row).CreateCell(column);

				XSSFCellStyle cellStyle = (XSSFCellStyle)_workbookX.CreateCellStyle();

				cellStyle.Alignment = (HorizontalAlignment)hAlign;
				cellStyle.VerticalAlignment = (VerticalAlignment)vAlign;

				sheet.GetRow(row).GetCell(column).CellStyle = cellStyle;

			}
		}

		/// <summary>
		/// Bounds are zero-based and inclusive: firstRow 0, lastRow 1, firstColumn 0, lastColumn 2
		/// merges A1:C2. The single range object is shared by both branches.
		/// </summary>
		public void AddMergedRegion(string sheetName, int firstRow, int lastRow, int firstColumn, int lastColumn)
		{
			CellRangeAddress regions = new CellRangeAddress(firstRow, lastRow, firstColumn, lastColumn);
			if (_workbook != null)
			{
				HSSFSheet sheet = (HSSFSheet)_workbook.GetSheet(sheetName);
				sheet.AddMergedRegion(regions);
			}

			if (_workbookX != null)
			{
				XSSFSheet sheet = (XSSFSheet)_workbookX.GetSheet(sheetName);
				sheet.AddMergedRegion(regions);
			}
		}

		/// <summary>
		/// Points each target cell at the same style object as the matching source cell, creating
		/// the target row and cells as needed; cell values are not copied. A missing source row
		/// makes the method return at once.
		/// </summary>
		public void CloneRowStyleFrom(string sheetName, int fromRow, int toRow)
		{
			if (_workbook != null)
			{
				HSSFSheet sheet = (HSSFSheet)_workbook.GetSheet(sheetName);
				IRow from = sheet.GetRow(fromRow);
				if (from == null) return; 
				IRow to = sheet.GetRow(toRow);
				if (to == null) to = sheet.CreateRow(toRow);

				for (int i = 0; i < from.LastCellNum; i++)
				{
					ICell cell = from.GetCell(i);

					if (cell != null)
					{
						ICell newCell = to.GetCell(i);
						if(newCell==null) newCell = to.CreateCell(i);
						newCell.CellStyle = cell.CellStyle;
					}
				}
			}

			if (_workbookX != null)
			{
				XSSFSheet sheet = (XSSFSheet)_workbookX.GetSheet(sheetName);
				IRow from = sheet.GetRow(fromRow);
				if (from == null) return;
				IRow to = sheet.GetRow(toRow);
				if (to == null) to = sheet.CreateRow(toRow);

				for (int i = 0; i < from.LastCellNum; i++)
				{
					ICell cell = from.GetCell(i);

					if (cell != null)
					{
						ICell newCell = to.GetCell(i);
						if (newCell == null) newCell = to.CreateCell(i);
						newCell.CellStyle = cell.CellStyle;
					}
				}

			}
		}

		/// <summary>
		/// Scales the picture to fit rowSize x columnSize cells, keeping its aspect ratio, and
		/// anchors it at row, column. Returns the picture, or null when there is no workbook.
		/// </summary>
		public object AddImage(string sheetName, string imagePath, int row, int column, int rowSize, int columnSize)
		{
			IWorkbook workbook = _openWorkbook;
			if (workbook == null) return null;

			ISheet sheet = workbook.GetSheet(sheetName);
			int width = 0;
			int height = 0;
			for (int i = column; i < column + columnSize; i++)
				width += (int)sheet.GetColumnWidthInPixels(i);
			for (int i = row; i < row + rowSize; i++)
			{
				IRow dr = sheet.GetRow(i);
				height += (int)((dr != null ? dr.HeightInPoints : sheet.DefaultRowHeightInPoints) * 96 / 72);
			}

			byte[] bytes;
			using (System.Drawing.Image image = System.Drawing.Image.FromFile(imagePath))
			using (System.Drawing.Image resized = ResizeImage(image, new Size(width, height)))
			using (MemoryStream stream = new MemoryStream())
			{
				resized.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				bytes = stream.ToArray();
			}

			int pictureIndex = workbook.AddPicture(bytes, PictureType.PNG);
			IDrawing drawing = sheet.CreateDrawingPatriarch();
			IClientAnchor anchor = workbook.GetCreationHelper().CreateClientAnchor();
			anchor.Row1 = row;
			anchor.Col1 = column;
			IPicture picture = drawing.CreatePicture(anchor, pictureIndex);
			picture.Resize();
			return picture;
		}

		private static System.Drawing.Image ResizeImage(System.Drawing.Image imgToResize, Size size)
		{
			int sourceWidth = imgToResize.Width;
			int sourceHeight = imgToResize.Height;

			float nPercent = 0;
			float nPercentW = 0;
			float nPercentH = 0;

			nPercentW = ((float)size.Width / (float)sourceWidth);
			nPercentH = ((float)size.Height / (float)sourceHeight);

			if (nPercentH < nPercentW)
				nPercent = nPercentH;
			else
				nPercent = nPercentW;

			int destWidth = (int)(sourceWidth * nPercent);
			int destHeight = (int)(sourceHeight * nPercent);

			Bitmap b = new Bitmap(destWidth, destHeight);
			Graphics g = Graphics.FromImage(b);
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

			g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
			g.Dispose();

			return b;
		}

		/// <summary>
		/// Turns backslashes into forward slashes, then stores Uri.EscapeDataString of that
		/// result as the address of a file-type link. The cell is created if needed, but its value
		/// is left as it was. The method returns null for both formats.
		/// </summary>
		public object AddHyperlink(string sheetName, string url, int row, int column)
		{
			url = url.Replace("\\", "/");

			if (_workbook != null)
			{
				HSSFSheet sheet = (HSSFSheet)_workbook.GetSheet(sheetName);
				if (sheet.GetRow(row) == null) sheet.CreateRow(row);
				HSSFCell cell = (HSSFCell)sheet.GetRow(row).GetCell(column);
				if (cell == null) cell = (HSSFCell)sheet.GetRow(row).CreateCell(column);

				IHyperlink link = _workbook.GetCreationHelper().CreateHyperlink(HyperlinkType.File);
				link.Address = Uri.EscapeDataString(url);
				cell.Hyperlink = link;
			}

			if (_workbookX != null)
			{
				XSSFSheet sheet = (XSSFSheet)_workbookX.GetSheet(sheetName);
				if (sheet.GetRow(row) == null) sheet.CreateRow(row);
				XSSFCell cell = (XSSFCell)sheet.GetRow(row).GetCell(column);
				if (cell == null) cell = (XSSFCell)sheet.GetRow(row).CreateCell(column);

				IHyperlink link = _workbookX.GetCreationHelper().CreateHyperlink(HyperlinkType.File);
				link.Address = Uri.EscapeDataString(url);
				cell.Hyperlink = link;

			}

			return null;
		}

		/// <summary>
		/// The shape is the picture that AddImage returns. NPOI pictures hold no links, so the link
		/// goes through the cell overload onto the cell under the picture's top left corner, and
		/// that cell's link is returned.
		/// </summary>
		public object AddHyperlink(string sheetName, string url, object shape)
		{
			IPicture picture = (IPicture)shape;
			AddHyperlink(sheetName, url, picture.ClientAnchor.Row1, picture.ClientAnchor.Col1);
			return picture.Sheet.GetRow(picture.ClientAnchor.Row1).GetCell(picture.ClientAnchor.Col1).Hyperlink;
		}

		/// <summary>
		/// Sizes the column to fit its content. Any exception, including the one from an unknown
		/// sheet name, is swallowed, so the caller gets no sign of failure.
		/// </summary>
		public void AutoResizeColumn(string sheetName, int columnIndex)
		{
			try
			{
				if (_workbook != null)
				{
					HSSFSheet sheet = (HSSFSheet)_workbook.GetSheet(sheetName);
					sheet.AutoSizeColumn(columnIndex);
				}
				if (_workbookX != null)
				{
					XSSFSheet sheet = (XSSFSheet)_workbookX.GetSheet(sheetName);
					sheet.AutoSizeColumn(columnIndex);
				}
			}
			catch { }
		}

		/// <summary>
		/// Searches the used area row by row, as Excel's Find does, for the first cell whose text
		/// contains the value, ignoring case. Returns its position, or null when no cell matches or
		/// the sheet is unknown.
		/// </summary>
		public CellType FindInSheet(string sheetName, string value)
		{
			CellType used = GetUsedRangeInfo(sheetName);
			if (used == null) return null;

			for (int i = used._rowIndex; i < used._rowIndex + used._rowCount; i++)
			{
				for (int j = used._columnIndex; j < used._columnIndex + used._columnCount; j++)
				{
					object cell = GetCellValue(sheetName, i, j);
					if (cell != null && cell.ToString().IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						return new CellType(CellDataType.text, i, j, null, string.Empty);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Gives the zero-based sheet at index the new name. A bad index or a name that is taken
		/// comes back as an error.
		/// </summary>
		public ReturnType RenameSheet(int index, string newName)
		{
			try
			{
				if (_workbook != null) _workbook.SetSheetName(index, newName);
				if (_workbookX != null) _workbookX.SetSheetName(index, newName);
			}
			catch (Exception ex)
			{
				string msg = "Exception: " + ex.Message + Environment.NewLine + "Özel mesaj: Sayfa ismi değiştirilirken bir hata oluştu.";
				return new ReturnType() { _message = msg, _return = ReturnDataType.error };
			}

			return new ReturnType() { _return = ReturnDataType.success };
		}

		/// <summary>
		/// Gives the smallest row among the filters that FindInSheet finds, or -1 when none is
		/// found, since row 0 is a real row here.
		/// </summary>
		public int GetBaseMappingRow(string sheetName, string[] filters)
		{
			int mappingRow = -1;
			foreach (string filter in filters)
			{
				CellType cell = FindInSheet(sheetName, filter);
				if (cell != null && (mappingRow < 0 || cell._rowIndex < mappingRow)) mappingRow = cell._rowIndex;
			}

			return mappingRow;
		}

		/// <summary>
		/// Gives the first row and column of the area that holds rows and cells, with its row and
		/// column counts; an empty sheet gives row 0, column 0 and counts of 1, as Excel's A1. An
		/// unknown sheet gives null.
		/// </summary>
		public CellType GetUsedRangeInfo(string sheetName)
		{
			IWorkbook workbook = _openWorkbook;
			ISheet sheet = workbook?.GetSheet(sheetName);
			if (sheet == null) return null;

			int firstColumn = -1;
			int lastColumn = -1;
			for (int i = sheet.FirstRowNum; i <= sheet.LastRowNum; i++)
			{
				IRow row = sheet.GetRow(i);
				if (row == null || row.FirstCellNum < 0) continue;
				if (firstColumn < 0 || row.FirstCellNum < firstColumn) firstColumn = row.FirstCellNum;
				if (row.LastCellNum - 1 > lastColumn) lastColumn = row.LastCellNum - 1;
			}

			return new CellType()
			{
				_rowIndex = sheet.FirstRowNum,
				_rowCount = sheet.LastRowNum - sheet.FirstRowNum + 1,
				_columnIndex = Math.Max(firstColumn, 0),
				_columnCount = Math.Max(lastColumn - firstColumn + 1, 1)
			};
		}
	}
}
