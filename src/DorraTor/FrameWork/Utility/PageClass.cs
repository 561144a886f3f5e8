/*
 * Counts and pages rows of a SQL Server table or view, either through the Com_spPaging stored
 * procedure or through a TOP / NOT IN text query built here. Overloads without a connection string
 * use Common.FrameWorkSqlConnStr. Overloads without a field list pass "*". The paging overloads
 * end in one of three workers: the boolean-flag procedure call, the OrderType procedure call, or
 * the sort-string text query. The two procedure workers differ in how they send the page index.
 */
using System.Data;
using System.Data.SqlClient;
using DorraTor.ClassLib;

namespace DorraTor.FrameWork.Utility
{
	/// <summary>
	/// 类名 PageClass 的摘要说明。
	/// </summary>
	public class PageClass
	{
        public static int GetItemCount(string dataTableCode, string searchCondition)
        {
            return GetItemCount(Common.FrameWorkSqlConnStr, dataTableCode, searchCondition);
        }
        public static int GetItemCount(string connString ,string dataTableCode, string searchCondition)
        {
            int _int = 0;

            // The condition text goes after WHERE as written. An empty string counts every row,
            // and a null one throws on the Length check.
            string _strSql = "SELECT COUNT(1) FROM " + dataTableCode;

            if (searchCondition.Length > 0)
            {
                _strSql += " WHERE " + searchCondition;
            }
            _int = int.Parse(SqlHelper.ExecuteScalar(connString, CommandType.Text,_strSql).ToString());

            return _int;
        }
        /// <summary>
        /// The procedure receives descFlag as a boolean and pageIndex unchanged, unlike the
        /// OrderType worker, which subtracts one.
        /// </summary>
        public static System.Data.DataSet GetDataSetByPage(int pageIndex, int pageSize, string dataTableCode, string dataKeyCode, bool descFlag, string searchCondition)
        {
            return GetDataSetByPage(Common.FrameWorkSqlConnStr, pageIndex, pageSize, dataTableCode, dataKeyCode, descFlag, searchCondition);
        }
        public static System.Data.DataSet GetDataSetByPage(string connString, int pageIndex, int pageSize, string dataTableCode, string dataKeyCode, bool descFlag, string searchCondition)
        {
            DataSet _ds = null;

            string _strSql = "Com_spPaging";

            SqlParameter[] _paramArr = new SqlParameter[]{
		       new SqlParameter("@PageSize",pageSize) , 
		       new SqlParameter("@CurrentPageIndex",pageIndex) , 
		       new SqlParameter("@DataTableCode",dataTableCode) , 
		       new SqlParameter("@DataKeyCode",dataKeyCode) , 
		       new SqlParameter("@DESCFlag",descFlag) , 
		       new SqlParameter("@SearchCondition",searchCondition) }; 

            _ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, _strSql, _paramArr);
            return _ds;
        }
        /// <summary>
        /// The sort-string overloads without a field list select every column and run the text
        /// query rather than the stored procedure.
        /// </summary>
        public static System.Data.DataSet GetDataSetByPage(int pageIndex, int pageSize, string dataTableCode, string dataKeyCode, string searchCondition, string sortString)
        {
            return GetDataSetByPage(Common.FrameWorkSqlConnStr, pageIndex, pageSize, dataTableCode, "*", dataKeyCode, searchCondition, sortString);
        }
        public static System.Data.DataSet GetDataSetByPage(string connString,int pageIndex, int pageSize, string dataTableCode, string dataKeyCode, string searchCondition, string sortString)
        {
            return GetDataSetByPage(connString, pageIndex, pageSize, dataTableCode, "*", dataKeyCode, searchCondition, sortString);
        }
        /// <param name="pageIndex">当前页索引，索引从1开始</param>
        public static System.Data.DataSet GetDataSetByPage(int pageIndex, int pageSize, string dataTableCode, string dataKeyCode, string searchCondition, OrderType orderType)
        {
            // The OrderType overloads without a field list select every column through the stored
            // procedure.
            return GetDataSetByPage(Common.FrameWorkSqlConnStr, pageIndex, pageSize, dataTableCode, "*", dataKeyCode, searchCondition, orderType);
        }
        public static System.Data.DataSet GetDataSetByPage(string connString, int pageIndex, int pageSize, string dataTableCode, string dataKeyCode, string searchCondition, OrderType orderType)
        {
            return GetDataSetByPage(connString, pageIndex, pageSize, dataTableCode, "*", dataKeyCode, searchCondition, orderType);
        }
        /// <param name="pageIndex">当前页索引，索引从1开始</param>
        public static System.Data.DataSet GetDataSetByPage(int pageIndex, int pageSize, string dataTableCode, string fields, string dataKeyCode, string searchCondition, OrderType orderType)
        {
            return GetDataSetByPage(Common.FrameWorkSqlConnStr, pageIndex, pageSize, dataTableCode,fields, dataKeyCode, searchCondition, orderType);
        }
        public static System.Data.DataSet GetDataSetByPage(int pageIndex, int pageSize, string dataTableCode, string fields, string dataKeyCode, string searchCondition, string sortString)
        {
            return GetDataSetByPage(Common.FrameWorkSqlConnStr, pageIndex, pageSize, dataTableCode, fields, dataKeyCode, searchCondition, sortString);
        }
        public static System.Data.DataSet GetDataSetByPage(string connString,int pageIndex, int pageSize, string dataTableCode, string fields, string dataKeyCode, string searchCondition, string sortString)
        {
            DataSet _ds = null;
            // A null or empty condition leaves the query unfiltered, so no WHERE keyword is
            // emitted.
            string _strWhere = (searchCondition!=null && searchCondition.Length>0)? "where "+searchCondition:"";
            string _select = "select top " + pageSize + " " + fields + " from " + dataTableCode+" "+_strWhere;
            // The keys in this inner query are skipped. For example, pageIndex 3 with pageSize 10
            // takes the first 20 keys, and the outer TOP 10 keeps rows 21–30. For page 1 the inner
            // query is TOP 0, which excludes nothing.
            string _innerSelect = "select top " + (pageIndex-1) * pageSize + " " + dataKeyCode + " from " + dataTableCode + " " + _strWhere;
            // When pageIndex is 0 or less, the inner query, with its negative TOP, is never
            // attached, and the first pageSize rows come back.
            if (pageIndex > 0)
            {
                // The same sort is applied to the inner and outer queries, so the skipped keys are
                // the ones that come before the page in that order. The sort text is appended
                // as-is, so it has to include its own ORDER BY words or be empty.
                _innerSelect += " " + sortString;
                // Uses AND when a WHERE already exists and starts one otherwise.
                _select += (_strWhere.Length > 0 ? "  and " : "  where ") + dataKeyCode + " not in(" + _innerSelect + ") ";

            }
            _select = _select + " " + sortString;
            _ds = SqlHelper.ExecuteDataset(connString, CommandType.Text, _select);
            return _ds;
        }
        public static System.Data.DataSet GetDataSetByPage(string connString, int pageIndex, int pageSize, string dataTableCode, string fields, string dataKeyCode, string searchCondition, OrderType orderType)
        {
            DataSet _ds = null;

            string _strSql = "Com_spPaging";

            SqlParameter[] _paramArr = new SqlParameter[]{
		       new SqlParameter("@PageSize",pageSize) , 
		       new SqlParameter("@CurrentPageIndex",pageIndex-1) , 
		       new SqlParameter("@DataTableCode",dataTableCode) , 
		       new SqlParameter("@DataKeyCode",dataKeyCode) , 
		       new SqlParameter("@DESCFlag",orderType) , 
		       new SqlParameter("@SearchCondition",searchCondition),
               new SqlParameter("@GetFields",fields) }; 

            _ds = SqlHelper.ExecuteDataset(connString, CommandType.StoredProcedure, _strSql, _paramArr);
            return _ds;
        }
        public enum OrderType
        {
            Asc=0,
            Desc=1
        }
	}
}
