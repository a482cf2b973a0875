/*
 * Runs SQL against one SqlConnection built from AppSettings.ConnectionString. Each public method
 * opens the connection if needed, runs a command or fills a DataSet through a SqlDataAdapter, then
 * closes it before returning, so one instance can be reused for several calls. Callers get an
 * affected row count, every result set of a query with optional parameters, or a COUNT scalar.
 */
using Microsoft.Data.SqlClient;
using System.Data;
using System.Data.Common;

namespace RENNERIX
{
    public class dbConnection
    {
        /// <summary>
        /// Shared by every method of the instance; it is created by the constructor but opened only
        /// inside each call.
        /// </summary>
        SqlConnection cn;
        public dbConnection()
        {
            cn = new SqlConnection(AppSettings.ConnectionString);
        }
        private void OpenConnection()
        {
            // Opening a connection that is already open would throw, so it is opened only when not
            // open.
            if (cn.State != System.Data.ConnectionState.Open)
            {
                cn.Open();
            }
        }
        public int ExecuteQuery(string strQuery)
        {
            OpenConnection();
            SqlCommand cmd = new SqlCommand(strQuery, cn);
            int affectedRows = cmd.ExecuteNonQuery();
            CloseConnection();
            return affectedRows;
        }
        public DataSet ExecuteSelectQuery(string strQuery)
        {
            OpenConnection();
            SqlDataAdapter da = new SqlDataAdapter(strQuery, cn);
            DataSet ds = new DataSet();
            da.Fill(ds);
            CloseConnection();
            return ds;
        }
        public DataSet ExecuteSelectQuery(string strQuery, params SqlParameter[] parameters)
        {
            OpenConnection();
            SqlDataAdapter da = new SqlDataAdapter(strQuery, cn);
            // An explicit null array skips adding parameters; passing none gives an empty array.
            if (parameters != null)
            {
                da.SelectCommand.Parameters.AddRange(parameters);
            }
            DataSet ds = new DataSet();
            da.Fill(ds);
            CloseConnection();
            return ds;
        }
        public int GetCount(string tblName, string Field, string Condition = "")
        {
            try
            {
                // The caller writes the WHERE keyword inside Condition;
                // GetCount("tblSales","InvID","WHERE UserID=1") builds SELECT COUNT(InvID) FROM
                // tblSales WHERE UserID=1, and the empty default counts the whole table.
                string strQuery = "SELECT COUNT(" + Field + ") FROM " + tblName + " " + Condition;
                OpenConnection();
                SqlCommand cmd = new SqlCommand(strQuery, cn);
                int count;
                object result = cmd.ExecuteScalar();
                CloseConnection();
                // A database NULL result is reported as 0.
                if (System.DBNull.Value.Equals(result))
                {
                    count = 0;
                }
                else
                {
                    count = Convert.ToInt32(result);
                }
                return count;
            }
            catch
            {
                // Any failure also returns 0, indistinguishable from an empty table.
                return 0;
            }
        }
        private void CloseConnection()
        {
            cn.Close();
        }
    }
}
