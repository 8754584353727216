using System.Collections.Generic;

namespace DataAccessLayer.ExcelOperations
{
    public static class Instances
    {
        public static List<IExcel> _excelInstances { get; set; }
    }
}
