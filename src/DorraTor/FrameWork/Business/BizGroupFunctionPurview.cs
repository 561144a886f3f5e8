using System.Data.SqlClient;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 组的功能权限（EA_GroupFunctionPurview），ClassXml 为功能的分类权限
    /// </summary>
    public static class BizGroupFunctionPurview
    {
        /// <summary>
        /// 给组加上功能权限（functionList 逗号分隔；已有的不重复加），分类权限为 classXml
        /// </summary>
        public static void AddList(string groupCode, string functionList, string classXml)
        {
            foreach (string functionCode in (functionList ?? "").Split(','))
            {
                if (functionCode.Trim().Length == 0) continue;
                StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                    "IF NOT EXISTS (SELECT 1 FROM EA_GroupFunctionPurview WHERE GroupCode=@GroupCode AND FunctionCode=@FunctionCode) " +
                    "INSERT INTO EA_GroupFunctionPurview (GroupCode, FunctionCode, ClassXml) VALUES (@GroupCode, @FunctionCode, @ClassXml)",
                    new SqlParameter[] { new SqlParameter("@GroupCode", groupCode), new SqlParameter("@FunctionCode", functionCode.Trim()),
                        new SqlParameter("@ClassXml", classXml ?? "") });
            }
        }

        /// <summary>
        /// 去掉组的功能权限（functionList 逗号分隔）
        /// </summary>
        public static void DeleteList(string groupCode, string functionList)
        {
            foreach (string functionCode in (functionList ?? "").Split(','))
            {
                if (functionCode.Trim().Length == 0) continue;
                StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                    "DELETE FROM EA_GroupFunctionPurview WHERE GroupCode=@GroupCode AND FunctionCode=@FunctionCode",
                    new SqlParameter[] { new SqlParameter("@GroupCode", groupCode), new SqlParameter("@FunctionCode", functionCode.Trim()) });
            }
        }

        /// <summary>
        /// 更新组对某功能的分类权限
        /// </summary>
        public static void UpdateFunctionClassXml(string groupCode, string functionCode, string classXml)
        {
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                "UPDATE EA_GroupFunctionPurview SET ClassXml=@ClassXml WHERE GroupCode=@GroupCode AND FunctionCode=@FunctionCode",
                new SqlParameter[] { new SqlParameter("@ClassXml", classXml ?? ""), new SqlParameter("@GroupCode", groupCode),
                    new SqlParameter("@FunctionCode", functionCode) });
        }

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
