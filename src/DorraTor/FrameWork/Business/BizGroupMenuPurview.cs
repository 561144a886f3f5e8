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
    }
}
