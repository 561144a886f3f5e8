using System.Collections.Generic;
using System.Data.SqlClient;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 组可授权的菜单（EA_GroupMenuGrant）：组的成员可以把这些系统/菜单下的权限授予别人
    /// </summary>
    public static class BizUserGroupGrant
    {
        /// <summary>
        /// 增加（isAdd）或删除组可授权的菜单
        /// </summary>
        public static void Update(string groupCode, string[] menuList, bool isAdd)
        {
            List<string> sql = new List<string>();
            foreach (string menuCode in menuList)
            {
                if (string.IsNullOrEmpty(menuCode)) continue;
                string g = groupCode.Replace("'", "''"), m = menuCode.Replace("'", "''");
                sql.Add(isAdd
                    ? string.Format("IF NOT EXISTS(SELECT 1 FROM EA_GroupMenuGrant WHERE GroupCode='{0}' AND MenuCode='{1}') INSERT INTO EA_GroupMenuGrant(GroupCode,MenuCode) VALUES('{0}','{1}')", g, m)
                    : string.Format("DELETE FROM EA_GroupMenuGrant WHERE GroupCode='{0}' AND MenuCode='{1}'", g, m));
            }
            if (sql.Count > 0)
                StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr, string.Join("\n", sql.ToArray()));
        }
    }
}
