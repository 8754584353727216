/*
 * Holds two identifier parameter names and a shared database operations object opened on mudb.db
 * in the executable's Data folder.
 */
using System.Reflection;

namespace ZalnoTo.Variables
{
    public static class Generic
    {
        public const string _midadorIDX = "xxxxx";
        public const string _midadorIDY = "xxxxy";

        private static string dbPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Data\\mudb.db";

        public static DataAccessLayer.DBOperations.GenericOperations _dbSqlite = new DataAccessLayer.DBOperations.GenericOperations(dbPath);
    }
}
