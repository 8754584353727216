using System.Collections.Generic;

namespace DataAccessLayer.ExcelOperations
{
    public static class Instances
    {
        /// <summary>
        /// The same list as DataAccessLayer.Instances._excelInstances, which closes them all.
        /// </summary>
        public static List<IExcel> _excelInstances { get => DataAccessLayer.Instances._excelInstances; set => DataAccessLayer.Instances._excelInstances = value; }
    }
}
