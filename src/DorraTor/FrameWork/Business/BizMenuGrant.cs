using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using Partner.Util.Generic;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 用户可访问（可授权）的菜单
    /// </summary>
    public static class BizMenuGrant
    {
        /// <summary>
        /// 用户可访问的系统、菜单与末级菜单，及有权限的功能（Type 3）
        /// </summary>
        public static List<EnSystemGrantTreeItem> GetTree(long userID)
        {
            return GetTree(userID, EaUser.Instance.AgentUserID);
        }

        /// <summary>
        /// 同上；agentUserID 为 0 时是用户本人的
        /// </summary>
        public static List<EnSystemGrantTreeItem> GetTree(long userID, long agentUserID)
        {
            List<EnSystemGrantTreeItem> list = new List<EnSystemGrantTreeItem>();
            foreach (DorraTor.FrameWork.Entity.EnSystemMenu system in BizSystemMenu.GetList("", true))
            {
                DataTable dt = DorraTor.WebAdmin.Purview.Instance.GetUserPurviewMenuAndLastByMenuCode(userID, agentUserID, system.MenuCode);
                if (dt == null || dt.Rows.Count == 0) continue;
                list.Add(new EnSystemGrantTreeItem { MenuCode = system.MenuCode, MenuName = system.MenuName, Type = 1 });
                foreach (DataRow dr in dt.Select("", "MenuCode"))
                {
                    list.Add(new EnSystemGrantTreeItem
                    {
                        MenuCode = dr["MenuCode"].ToString(),
                        MenuName = dr["MenuName"].ToString(),
                        Type = dr["IsLastMenu"].ToString() == "1" ? 2 : 1
                    });
                }
                foreach (DataRow dr in DorraTor.WebAdmin.Purview.Instance.GetUserPurviewFunctionByMenu(userID, agentUserID, system.MenuCode).Rows)
                {
                    list.Add(new EnSystemGrantTreeItem
                    {
                        MenuCode = dr["FunctionCode"].ToString(),
                        MenuName = dr["FunctionName"].ToString(),
                        Type = 3,
                        TypeSelectionZone = dr["TypeSelectionZone"].ToString()
                    });
                }
            }
            return list;
        }
    
        /// <summary>
        /// 用户的自定义可授权菜单（EA_UserMenuGrant：Type 1 可授权，0 拒绝继承）
        /// </summary>
        public static EntityList<EnMenuGrant> GetUserCustomGrantPurview(long userID)
        {
            return new EntityList<EnMenuGrant>(StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT UserID, MenuCode, Type FROM EA_UserMenuGrant WHERE UserID=@userID",
                new SqlParameter[] { new SqlParameter("@userID", userID) }));
        }

        /// <summary>
        /// 变更用户对某系统/菜单的可授权：已有自定义时删除它（opType 9，回到继承）；
        /// 否则从组继承了的加一条拒绝（opType 0），没有继承的加一条可授权（opType 1）。
        /// 返回 1 已处理，0 参数错误（用户或菜单不存在）；opResult 1 成功，0 失败
        /// </summary>
        public static int ChangeUserGrant(long userID, string menuCode, ref int opType, ref int opResult)
        {
            opResult = 0;
            if (userID <= 0 || string.IsNullOrEmpty(menuCode) || BizSystemMenu.GetEntryByMenuCode(menuCode) == null)
                return 0;
            if (StaticSqlDbOperator.ExecuteScalar(Common.FrameWorkSqlConnStr, "SELECT UserID FROM EA_User WHERE UserID=@userID",
                new SqlParameter[] { new SqlParameter("@userID", userID) }) == null)
                return 0;

            bool isCustom = GetUserCustomGrantPurview(userID).Exists(delegate(EnMenuGrant g) { return g.MenuCode == menuCode; });
            bool isInherit = BizGroupMenuGrant.GetUserInheritGrantPurview(userID).Exists(delegate(EnGroupMenuGrant g) { return g.MenuCode == menuCode; });
            string sql;
            if (isCustom)
            {
                opType = 9;
                sql = "DELETE FROM EA_UserMenuGrant WHERE UserID=@userID AND MenuCode=@menuCode";
            }
            else
            {
                opType = isInherit ? 0 : 1;
                sql = "INSERT INTO EA_UserMenuGrant(UserID,MenuCode,Type) VALUES(@userID,@menuCode,@type)";
            }
            int rows = StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.FrameWorkSqlConnStr, sql,
                new SqlParameter[] { new SqlParameter("@userID", userID), new SqlParameter("@menuCode", menuCode), new SqlParameter("@type", opType) });
            opResult = rows > 0 ? 1 : 0;
            return 1;
        }
    }
}
