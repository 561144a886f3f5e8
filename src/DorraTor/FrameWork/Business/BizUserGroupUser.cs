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
        /// 逗号分隔的用户号列表 → 去重的用户号（非数字的项不要）
        /// </summary>
        private static List<long> ParseUserIDs(string userList)
        {
            List<long> ids = new List<long>();
            foreach (string item in (userList ?? "").Split(','))
            {
                long id;
                if (long.TryParse(item.Trim(), out id) && !ids.Contains(id)) ids.Add(id);
            }
            return ids;
        }

        private static List<EnUserGroupUser> GetList(string sql, SqlParameter[] parameters)
        {
            List<EnUserGroupUser> list = new List<EnUserGroupUser>();
            foreach (DataRow dr in StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr, sql, parameters).Rows)
            {
                EnUserGroupUser en = new EnUserGroupUser();
                en.AutoCode = dr["AutoCode"].ToString();
                en.GroupCode = dr["GroupCode"].ToString();
                en.GroupName = dr["GroupName"].ToString();
                en.IsInherit = dr["IsInherit"] == DBNull.Value ? 0 : Convert.ToInt32(dr["IsInherit"]);
                en.UserID = Convert.ToInt64(dr["UserID"]);
                en.UserType = dr["UserType"] == DBNull.Value ? 0 : Convert.ToInt32(dr["UserType"]);
                list.Add(en);
            }
            return list;
        }

        /// <summary>
        /// 组的成员；组不存在时为 null
        /// </summary>
        public static List<EnUserGroupUser> GetEntryList(string groupCode)
        {
            if (BizUserGroup.GetEntryByGroupCode(groupCode) == null) return null;
            return GetList("SELECT U.AutoCode, U.GroupCode, G.GroupName, U.IsInherit, U.UserID, U.UserType FROM EA_UserGroupUser U " +
                "INNER JOIN EA_UserGroup G ON G.GroupCode = U.GroupCode WHERE U.GroupCode=@GroupCode ORDER BY U.AutoCode",
                new SqlParameter[] { new SqlParameter("@GroupCode", groupCode) });
        }

        /// <summary>
        /// 用户所在的组，以及这些组的上级组（上级组的 IsInherit 为 -1、UserID 为该用户）
        /// </summary>
        public static List<EnUserGroupUser> GetGroupListByUserID(long userID)
        {
            List<EnUserGroupUser> list = GetList("SELECT U.AutoCode, U.GroupCode, G.GroupName, U.IsInherit, U.UserID, U.UserType FROM EA_UserGroupUser U " +
                "INNER JOIN EA_UserGroup G ON G.GroupCode = U.GroupCode WHERE U.UserID=@UserID ORDER BY U.GroupCode",
                new SqlParameter[] { new SqlParameter("@UserID", userID) });
            List<string> codes = new List<string>();
            foreach (EnUserGroupUser en in list) codes.Add(en.GroupCode);
            List<EnUserGroupUser> parents = new List<EnUserGroupUser>();
            foreach (EnUserGroup group in BizUserGroup.GetList())
            {
                if (codes.Contains(group.GroupCode)) continue;
                foreach (string code in codes)
                {
                    if (code.StartsWith(group.GroupCode))
                    {
                        EnUserGroupUser parent = new EnUserGroupUser();
                        parent.AutoCode = "0";
                        parent.GroupCode = group.GroupCode;
                        parent.GroupName = group.GroupName;
                        parent.IsInherit = -1;
                        parent.UserID = userID;
                        parents.Add(parent);
                        break;
                    }
                }
            }
            parents.AddRange(list);
            return parents;
        }

        /// <summary>
        /// 把用户加入组（已是成员的不重复加入）
        /// </summary>
        public static void AddList(string groupCode, string userList)
        {
            AddList(groupCode, userList, true);
        }

        /// <summary>
        /// 把用户加入组（已是成员的不重复加入），isInherit 为组员的 IsInherit 标志
        /// </summary>
        public static void AddList(string groupCode, string userList, bool isInherit)
        {
            foreach (long userID in ParseUserIDs(userList))
            {
                StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                    "IF NOT EXISTS (SELECT 1 FROM EA_UserGroupUser WHERE GroupCode=@GroupCode AND UserID=@UserID) " +
                    "INSERT INTO EA_UserGroupUser (GroupCode, UserID, IsInherit, UserType, AddTime) VALUES (@GroupCode, @UserID, @IsInherit, 0, GETDATE())",
                    new SqlParameter[] { new SqlParameter("@GroupCode", groupCode), new SqlParameter("@UserID", userID), new SqlParameter("@IsInherit", isInherit ? 1 : 0) });
            }
        }

        /// <summary>
        /// 把用户移出组；containsBranch 为 true 时也移出其下级组
        /// </summary>
        public static void UserGroupUserDelete(string groupCode, string userList, bool containsBranch)
        {
            List<long> ids = ParseUserIDs(userList);
            if (ids.Count == 0) return;
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                "DELETE FROM EA_UserGroupUser WHERE " + (containsBranch ? "LEFT(GroupCode, LEN(@GroupCode))=@GroupCode" : "GroupCode=@GroupCode") +
                " AND UserID IN (" + string.Join(",", ids) + ")",
                new SqlParameter[] { new SqlParameter("@GroupCode", groupCode) });
        }

        /// <summary>
        /// 设置或取消组成员的权限继承
        /// </summary>
        public static void UserGroupUserSetInherit(string groupCode, string userList, bool isInherit)
        {
            List<long> ids = ParseUserIDs(userList);
            if (ids.Count == 0) return;
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                "UPDATE EA_UserGroupUser SET IsInherit=@IsInherit WHERE GroupCode=@GroupCode AND UserID IN (" + string.Join(",", ids) + ")",
                new SqlParameter[] { new SqlParameter("@IsInherit", isInherit ? 1 : 0), new SqlParameter("@GroupCode", groupCode) });
        }
    }
}
