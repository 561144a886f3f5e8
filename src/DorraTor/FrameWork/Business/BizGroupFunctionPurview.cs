using System.Data.SqlClient;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 组的功能权限（EA_GroupFunctionPurview）
    /// </summary>
    public static class BizGroupFunctionPurview
    {
        /// <summary>
        /// 组拥有的功能编码，以“,”分隔
        /// </summary>
        public static string GetFunctionListByGroupCode(string groupCode)
        {
            return GetFunctionListByGroupCodeAndMenuCode(groupCode, "");
        }

        /// <summary>
        /// 组在 menuCode 下拥有的功能编码，以“,”分隔（menuCode 为空取全部）
        /// </summary>
        public static string GetFunctionListByGroupCodeAndMenuCode(string groupCode, string menuCode)
        {
            return StaticSqlDbOperator.GetDataList(Common.FrameWorkSqlConnStr, string.Format(
                "SELECT FunctionCode FROM EA_GroupFunctionPurview WHERE GroupCode='{0}' AND FunctionCode LIKE '{1}%' ORDER BY FunctionCode",
                (groupCode ?? "").Replace("'", "''"), (menuCode ?? "").Replace("'", "''")));
        }

        /// <summary>
        /// 组对某功能的周边分类 XML（没有时为空串）
        /// </summary>
        public static string GetFunctionClassXml(string groupCode, string functionCode)
        {
            return System.Convert.ToString(StaticSqlDbOperator.ExecuteScalar(Common.FrameWorkSqlConnStr,
                "SELECT ClassXml FROM EA_GroupFunctionPurview WHERE GroupCode=@groupCode AND FunctionCode=@functionCode",
                new SqlParameter[] { new SqlParameter("@groupCode", groupCode ?? ""), new SqlParameter("@functionCode", functionCode ?? "") }));
        }
    }
}
