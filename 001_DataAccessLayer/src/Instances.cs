/*
 * Process-wide registry of IExcel objects opened so far, plus a slot for a workbook-close
 * callback.
 */
using DataAccessLayer.ExcelOperations;
using System;
using System.Collections.Generic;

namespace DataAccessLayer
{
	public static class Instances
	{
		public static List<IExcel> _excelInstances=null;
		public static Action _workBookCloseAction=null;

		/// <summary>
		/// Calls Exit on each registered instance in list order but leaves the list unchanged, so
		/// the objects stay registered. An exception from one Exit stops the loop before the rest
		/// are reached.
		/// </summary>
		public static void WorkbookCloseVoidLoadApi()
		{
			if (_excelInstances == null) return;

			for (int i = 0; i < _excelInstances.Count; i++)
			{
				_excelInstances[i].Exit();
			}
		}
	}
}
