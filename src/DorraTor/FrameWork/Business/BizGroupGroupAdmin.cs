using System;
using System.Collections.Generic;
using System.Data;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 组对组的管理关系（EA_GroupGroupAdmin）
    /// </summary>
    public static class BizGroupGroupAdmin
    {
        /// <summary>
        /// 用户所在的组可以管理的组
        /// </summary>
        public static List<EnGroupGroupAdmin> GetAdministrableGroups(long userID)
        {
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr, string.Format(
                "SELECT * FROM EA_GroupGroupAdmin WHERE GroupCode IN (SELECT GroupCode FROM EA_UserGroupUser WHERE UserID={0})", userID));
            List<EnGroupGroupAdmin> list = new List<EnGroupGroupAdmin>();
            foreach (DataRow dr in dt.Rows)
            {
                EnGroupGroupAdmin en = new EnGroupGroupAdmin();
                en.GroupCode = dr["GroupCode"].ToString();
                en.BeAdminGroupCode = dr["BeAdminGroupCode"].ToString();
                en.AdminType = Convert.ToInt32(dr["AdminType"]);
                en.IsContainsBranch = Convert.ToInt32(dr["IsContainsBranch"]);
                list.Add(en);
            }
            return list;
        }
    
        /// <summary>
        /// 用户所在的组可以管理的组中，管理类型含 adminType 的（AdminType 为 0 表示所有；adminType 为 所有 时不筛选）
        /// </summary>
        public static List<EnGroupGroupAdmin> GetAdministrableGroups(long userID, EnGroupGroupAdmin.EnumAdminType adminType)
        {
            int type = (int)adminType;
            return GetAdministrableGroups(userID).FindAll(delegate(EnGroupGroupAdmin en)
            {
                return type <= 0 || en.AdminType == 0 || (en.AdminType & type) == type;
            });
        }
    }
}
