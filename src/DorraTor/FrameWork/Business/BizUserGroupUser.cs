using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 组成员（EA_UserGroupUser）
    /// </summary>
    public static class BizUserGroupUser
    {
        /// <summary>
        /// 用户所在的组（IsInherit 为成员的继承标志），以及这些组的各级上级组（IsInherit = -1），按组编码排序
        /// </summary>
        public static List<EnUserGroupUser> GetGroupListByUserID(long userID)
        {
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT U.GroupCode, G.GroupName, ISNULL(U.IsInherit,0) AS IsInherit, ISNULL(U.UserType,0) AS UserType" +
                " FROM EA_UserGroupUser U LEFT JOIN EA_UserGroup G ON G.GroupCode=U.GroupCode WHERE U.UserID=@userID ORDER BY U.GroupCode",
                new SqlParameter[] { new SqlParameter("@userID", userID) });
            List<EnUserGroupUser> list = new List<EnUserGroupUser>();
            List<string> codes = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                EnUserGroupUser en = new EnUserGroupUser();
                en.UserID = userID;
                en.GroupCode = dr["GroupCode"].ToString();
                en.GroupName = dr["GroupName"].ToString();
                en.IsInherit = Convert.ToInt32(dr["IsInherit"]);
                en.UserType = Convert.ToInt32(dr["UserType"]);
                list.Add(en);
                codes.Add(en.GroupCode);
            }
            // 上级组
            List<string> parents = new List<string>();
            foreach (string code in codes)
                for (int len = 3; len < code.Length; len += 3)
                    if (!parents.Contains(code.Substring(0, len))) parents.Add(code.Substring(0, len));
            foreach (string code in parents)
            {
                EnUserGroup group = BizUserGroup.GetEntryByGroupCode(code);
                EnUserGroupUser en = new EnUserGroupUser();
                en.UserID = userID;
                en.GroupCode = code;
                en.GroupName = group == null ? code : group.GroupName;
                en.IsInherit = -1;
                list.Add(en);
            }
            list.Sort(delegate(EnUserGroupUser x, EnUserGroupUser y) { return string.CompareOrdinal(x.GroupCode, y.GroupCode); });
            return list;
        }
    }
}
