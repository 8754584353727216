using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace DataAccessLayer.DBOperations
{
    /// <summary>
    /// Warning: Strings that are being read from db are not trimmed by default
    /// </summary>
    public class GenericOperations
    {
        private IDataLayer _dataLayer;
        public string DatabasePath { get; set; }

        /// <summary>
        /// For Connecting SQL Lite Databases
        /// </summary>
        /// <param name="databasePath">Paht of the database or name of the database</param>
        public GenericOperations(string databasePath)
        {
            if (_dataLayer == null)
            {
                _dataLayer = DataLayer.GetInstance(DatabaseTypes.SQLite, false);
            }
            if (!_dataLayer.Connected)
            {
                _dataLayer.ConnectionString = "Data Source=" + databasePath + ";Version=3;";
                _dataLayer.Open();
            }
            DatabasePath = databasePath;
        }

        /// <summary>
        /// For Connecting MS SQL Server using windows login information
        /// </summary>
        /// <param name="dataSource">Server and instance name</param>
        /// <param name="initialCatalog">Name of the database</param>
        public GenericOperations(string dataSource, string initialCatalog)
        {
            string connectionString = string.Format("Data Source = {0}; Initial Catalog = {1}; Integrated Security = True;", dataSource, initialCatalog);
            if (_dataLayer == null)
            {
                _dataLayer = DataLayer.GetInstance(DatabaseTypes.MSSql, true);
            }
            if (!_dataLayer.Connected)
            {
                _dataLayer.ConnectionString = connectionString;
                _dataLayer.Open();
            }
        }

        /// <summary>
        /// For Connecting MS SQL Server using custom username and password
        /// </summary>
        /// <param name="dataSource">Server and instance name</param>
        /// <param name="initialCatalog">Name of the database</param>
        /// <param name="userID">Username</param>
        /// <param name="password">Password</param>
        public GenericOperations(string dataSource, string initialCatalog, string userID, string password)
        {
            string connectionString = string.Format("Data Source = {0}; Initial Catalog = {1}; User ID = {2}; Password = {3}", dataSource, initialCatalog, userID, password);
            if (_dataLayer == null)
            {
                _dataLayer = DataLayer.GetInstance(DatabaseTypes.MSSql, true);
            }
            if (!_dataLayer.Connected)
            {
                _dataLayer.ConnectionString = connectionString;
                _dataLayer.Open();
            }
        }

        /// <summary>
        /// Runs function with connected database
        /// </summary>
        /// <param name="query">Complete query Ecample : 'Select * From Users'</param>
        /// <returns>Datatable or Null</returns>
        public DataTable GetTableWithQuery(string query)
        {
            _dataLayer.Sql = query;
            return _dataLayer.ExecuteDataTable();
        }

        /// <summary>
        /// Returns all rows and columns from connected database
        /// </summary>
        /// <param name="tableName">Examle : Users</param>
        /// <returns></returns>
        public DataTable GetTable(string tableName)
        {
            string query = "Select * From [" + tableName + "]";
            return GetTableWithQuery(query);
        }

        /// <summary>
        /// Returns selected table rows as datatable
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnNames"></param>
        /// <param name="condition"></param>
        /// <param name="sort"></param>
        /// <returns></returns>
        public DataTable GetTable(string tableName, string[] columnNames, string[] condition, string[] sort)
        {
            string query = GenerateQuery(tableName, columnNames, condition, sort);
            return GetTableWithQuery(query);
        }

        /// <summary>
        /// Returns distinct table coloumn as datatable
        /// Example query -> SELECT DISTINCT COLOUM_1 from [USERS]
        /// </summary>
        /// <param name="tableName">Table to get column</param>
        /// <param name="condition">Example :"User = 1"</param>
        /// <param name="distinctValue">Distinct Column Value</param>
        /// <param name="sort">Example : Column_1</param>
        /// <returns>Datatable or Null</returns>
        public DataTable GetTableDistinct(string tableName, string distinctValue, string[] condition, string[] sort)
        {
            string query = "Select DISTINCT " + distinctValue + " From [" + tableName + "]";
            string separator = " WHERE ";
            if (condition != null)
                foreach (var item in condition)
                {
                    query = query + separator + item;
                    separator = " AND ";
                }
            separator = "";
            if (sort != null)
            {
                if (sort.Length > 0)
                    query += " ORDER BY ";
                foreach (var item in sort)
                {
                    query = query + separator + item;
                    separator = ",";
                }
            }
            return GetTableWithQuery(query);
        }

        /// <summary>
        ///  Returns selected table column as datatable
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public DataTable GetColumnAsTable(string tableName, string columnName)
        {
            _dataLayer.Sql = "SELECT [" + columnName + "] FROM " + tableName;
            DataTable tempDataTable = _dataLayer.ExecuteDataTable();
            if (tempDataTable != null && tempDataTable.Rows != null && tempDataTable.Rows.Count > 0)
            {
                try
                {
                    DataTable dt = tempDataTable.Clone();
                    tempDataTable.Rows.Cast<DataRow>().ToList()
                                .ForEach(item => dt.ImportRow(item));
                    return dt;
                }
                catch
                {
                    return null;
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Returns selected table column as datatable
        /// </summary>
        /// <param name="tableName">Table to get column</param>
        /// <param name="columnName">Selected column</param>
        /// <param name="where">Selected Condition Example :string[] condition = { "C1 > 10", "C2 = 'OK'" } This are like where usses "C1 > 10" AND C2 = 'OK'</param>
        /// <param name="sort">Example o order by arguments working with that logic string[] sort = {"C1","C2"} -------> ORDER BY C1,C2</param>
        /// <returns></returns>
        public DataTable GetColumnAsTable(string tableName, string columnName, string[] @where, string[] sort)
        {
            string query = GenerateQuery(tableName, new string[] { columnName }, @where, sort);
            DataTable Result = GetTableWithQuery(query);
            if (Result != null && Result.Rows != null && Result.Rows.Count > 0)
            {
                try
                {
                    DataTable dt = Result.Clone();
                    Result.Rows.Cast<DataRow>().ToList()
                                .ForEach(item => dt.ImportRow(item));
                    return dt;
                }
                catch
                {
                    return null;
                }
            }
            else
                return null;
        }

        /// <summary>
        /// Creates a sql query
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnNames"></param>
        /// <param name="condition">Selected Condition Example :string[] condition = { "C1 > 10", "C2 = 'OK'" } This are like where usses "C1 > 10" AND C2 = 'OK'</param>
        /// <param name="sort">Example o order by arguments working with that logic string[] sort = {"C1","C2"} -------> ORDER BY C1,C2</param>
        /// <returns>Sql Query</returns>
        private string GenerateQuery(string tableName, string[] columnNames, string[] condition, string[] sort)
        {
            string query = "SELECT ";
            string separator = "";
            string allColumns = "*";
            foreach (var item in columnNames)
            {
                query = query + separator + "[" + item + "]";
                allColumns = string.Empty;
                separator = ",";
            }
            query = query + allColumns + " FROM " + tableName;
            separator = " WHERE ";
            foreach (var item in condition ?? new string[] { })
            {
                query = query + separator + item;
                separator = " AND ";
            }
            if (sort != null && sort.Length > 0)
                query += " ORDER BY ";
            separator = "";
            foreach (var item in sort ?? new string[] { })
            {
                query = query + separator + "[" + item + "]";
                separator = ",";
            }
            return query;
        }

        /// <summary>
        /// Drops selected table
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public bool DropTable(string tableName)
        {
            _dataLayer.Sql = "DROP TABLE " + tableName;
            // SQL Server counts -1 for a table statement too; only an error puts other text than the count in result
            string result = string.Empty;
            return _dataLayer.ExecuteNonQuery(ref result).ToString() == result;
        }

        /// <summary>
        /// Writes a given datatable to selected connected SQL server table
        /// </summary>
        /// <param name="targetTableName">Table to write</param>
        /// <param name="sourceData">Data to write</param>
        /// <returns>True or False</returns>
        public bool BulkCopy(string targetTableName, DataTable sourceData)
        {
            try
            {
                using (SqlBulkCopy bulkCopy = new SqlBulkCopy(_dataLayer.ConnectionString))
                {
                    bulkCopy.DestinationTableName = targetTableName;
                    bulkCopy.WriteToServer(sourceData);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates a new row
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnNames">Selected table's column names</param>
        /// <param name="values">Folow the order of array as column names's order</param>
        /// <returns></returns>
        public bool AddRow(string tableName, string[] columnNames, object[] values)
        {
            string result = string.Empty;
            return AddRow(tableName, columnNames, values, ref result, null);
        }

        /// <summary>
        /// Creates a new row
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnNames">Selected table's column names</param>
        /// <param name="values">Folow the order of array as column names's order</param>
        /// <param name="result">Last check default is 0</param>
        /// <param name="parameters">Parse a values as parameters , first parameter(Key) it's column name second parameter(Value) it's container</param>
        /// <returns></returns>
        public bool AddRow(string tableName, string[] columnNames, object[] values, ref string result, Dictionary<string, object> parameters)
        {
            if (columnNames.Length == 0 || values.Length == 0 || columnNames.Length != values.Length)
            {
                return false;
            }
            string query = "INSERT INTO " + tableName + " (";
            string separator = "";
            foreach (var item in columnNames)
            {
                query = query + separator + "[" + item + "]";
                separator = ",";
            }
            query = query + ") VALUES (";
            separator = "";
            int index = 0;
            foreach (var item in values)
            {
                if (item == null || string.IsNullOrEmpty(item.ToString()))
                {
                    query = query + separator + "'" + string.Empty + "'";
                }
                else if (parameters != null && parameters.Keys.Any(key => "@" + key.TrimStart('@') == item.ToString()))
                {
                    query = query + separator + item.ToString();
                }
                else
                {
                    query = query + separator + "@_value" + index;
                    _dataLayer.AddParameter("_value" + index, item.ToString());
                }
                separator = ",";
                index++;
            }
            query = query + ")";
            _dataLayer.Sql = query;
            if (parameters == null)
                parameters = new Dictionary<string, object>();
            foreach (var item in parameters)
            {
                _dataLayer.AddParameter(item.Key, item.Value);
            }
            return _dataLayer.ExecuteNonQuery(ref result) > 0;
        }

        /// <summary>
        /// Creates a new table with given name and given column names
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnNames">Column names of hte new table</param>
        /// <returns></returns>
        public bool CreateTable(string tableName, string[] columnNames)
        {
            if (columnNames.Length == 0)
            {
                return false;
            }
            string query = "CREATE TABLE " + tableName + " (";
            string separator = " ";
            foreach (var item in columnNames)
            {
                query = query + separator + "'" + item + "' TEXT";
                separator = ",";
            }
            query = query + ")";
            _dataLayer.Sql = query;
            string result = string.Empty;
            return _dataLayer.ExecuteNonQuery(ref result).ToString() == result;
        }

        /// <summary>
        /// This operation runs all queries for entire database it is optional for limiting query to only one table
        /// </summary>
        /// <param name="query">(!Careful!)(Drop , Delete) arguments can also run</param>
        public void RunExecute(string query)
        {
            _dataLayer.Sql = query;
            _dataLayer.ExecuteNonQuery();
        }
        /// <summary>
        /// Returns a String List Contains All Column Names
        /// </summary>
        /// <param name="tableName">Database Table</param>
        /// <returns>Column Names As List</returns>
        public List<string> GetTableColumns(string tableName)
        {
            return GetTable(tableName).Columns.Cast<DataColumn>().Select(item => item.ColumnName).ToList();
        }

        /// <summary>
        /// Returns selected table column as string list
        /// </summary>
        /// <param name="tableName">Table to get column</param>
        /// <param name="columnName">Selected column</param>
        /// <param name="where">Selected Condition Example :string[] condition = { "C1 > 10", "C2 = 'OK'" } This are like where usses "C1 > 10" AND C2 = 'OK'</param>
        /// <returns></returns>
        public string[] GetColumnAsArrayList(string tableName, string columnName, string[] @where)
        {
            _dataLayer.Sql = GenerateQuery(tableName, new string[] { columnName }, @where, new string[] { });
            DataTable tempDataTable = _dataLayer.ExecuteDataTable();
            if (tempDataTable != null && tempDataTable.Rows != null && tempDataTable.Rows.Count > 0)
            {
                return tempDataTable.Rows.Cast<DataRow>().ToList().Select(item => item[0].ToString()).ToArray();
            }
            else
                return new string[] { };
        }

        /// <summary>
        /// Convert a quering result to string array
        /// </summary>
        /// <param name="query">Query to process</param>
        /// <returns></returns>
        public string[] GetTableWithQueryAsArray(string query)
        {
            DataTable tempDataTable = GetTableWithQuery(query);
            if (tempDataTable != null && tempDataTable.Rows != null && tempDataTable.Rows.Count > 0)
            {
                return tempDataTable.Rows.Cast<DataRow>().ToList().Select(item => item[0].ToString()).ToArray();
            }
            else
                return new string[] { };
        }

        public string[] GetFirstColumnAsArrayList(string tableName)
        {
            _dataLayer.Sql = "select * from "+tableName;
            DataTable tempDataTable = _dataLayer.ExecuteDataTable();
            if (tempDataTable != null && tempDataTable.Rows != null && tempDataTable.Rows.Count > 0)
            {
                return tempDataTable.Rows.Cast<DataRow>().ToList().Select(item => item[0].ToString()).ToArray();
            }
            else
                return new string[] { };
        }
    }

    [Flags]
    public enum DatabaseTypes
    {
        None = 0,
        SQLite = 1,
        MSSql = 2
    }
}
