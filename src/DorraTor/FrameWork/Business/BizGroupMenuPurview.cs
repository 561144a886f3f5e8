using System.Data.SqlClient;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 组的菜单权限（EA_GroupMenuPurview）
    /// </summary>
    public static class BizGroupMenuPurview
    {
        /// <summary>
        /// 给组加上菜单权限（menuList 逗号分隔；已有的不重复加）
        /// </summary>
        public static void AddList(string groupCode, string menuList)
        {
            foreach (string menuCode in (menuList ?? "").Split(','))
            {
                if (menuCode.Trim().Length == 0) continue;
                StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                    "IF NOT EXISTS (SELECT 1 FROM EA_GroupMenuPurview WHERE GroupCode=@GroupCode AND MenuCode=@MenuCode) " +
                    "INSERT INTO EA_GroupMenuPurview (GroupCode, MenuCode) VALUES (@GroupCode, @MenuCode)",
                    new SqlParameter[] { new SqlParameter("@GroupCode", groupCode), new SqlParameter("@MenuCode", menuCode.Trim()) });
            }
        }

        /// <summary>
        /// 去掉组的菜单权限（menuList 逗号分隔）
        /// </summary>
        public static void DeleteList(string groupCode, string menuList)
        {
            foreach (string menuCode in (menuList ?? "").Split(','))
            {
                if (menuCode.Trim().Length == 0) continue;
                StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                    "DELETE FROM EA_GroupMenuPurview WHERE GroupCode=@GroupCode AND MenuCode=@MenuCode",
                    new SqlParameter[] { new SqlParameter("@GroupCode", groupCode), new SqlParameter("@MenuCode", menuCode.Trim()) });
            }
        }

        /// 组拥有的末级菜单编码，以“,”分隔
        /// </summary>
        public static string GetMenuListByGroupCode(string groupCode)
        {
            return GetMenuListByGroupCodeAndPMenuCode(groupCode, "");
        }

        /// <summary>
        /// 组在 pMenuCode 下拥有的末级菜单编码，以“,”分隔（pMenuCode 为空取全部）
        /// </summary>
        public static string GetMenuListByGroupCodeAndPMenuCode(string groupCode, string pMenuCode)
        {
            return StaticSqlDbOperator.GetDataList(Common.FrameWorkSqlConnStr, string.Format(
                "SELECT MenuCode FROM EA_GroupMenuPurview WHERE GroupCode='{0}' AND MenuCode LIKE '{1}%' ORDER BY MenuCode",
                (groupCode ?? "").Replace("'", "''"), (pMenuCode ?? "").Replace("'", "''")));
        }
    }
}
