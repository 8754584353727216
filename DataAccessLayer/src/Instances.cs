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
		/// Calls Exit on each registered instance in list order. The loop runs over a copy, so an
		/// Exit that unregisters its own instance skips none of the rest. An exception from one
		/// Exit stops the loop before the rest are reached.
		/// </summary>
		public static void WorkbookCloseVoidLoadApi()
		{
			if (_excelInstances == null) return;

			IExcel[] instances = _excelInstances.ToArray();
			for (int i = 0; i < instances.Length; i++)
			{
				instances[i].Exit();
			}
		}
	}
}
