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
    }
}
