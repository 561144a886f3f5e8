using System;
using System.Data;
using System.Data.SqlClient;
using DorraTor.ClassLib;
using DorraTor.FrameWork.Utility;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 组成员（EA_UserGroupUser）
    /// </summary>
    public static class BizUserGroupUser
    {
        /// <summary>
        /// 把用户加入组；已是组员的不重复加入
        /// </summary>
        /// <param name="groupCode">组编码</param>
        /// <param name="userIDs">用户号，多个用逗号分隔</param>
        /// <param name="isInherit">组员的 IsInherit 标志</param>
        public static void AddList(string groupCode, string userIDs, bool isInherit)
        {
            if (string.IsNullOrEmpty(groupCode)) return;
            foreach (long userID in ParseUserIDs(userIDs))
            {
                SqlHelper.ExecuteNonQuery(Common.FrameWorkSqlConnStr, CommandType.Text,
                    "IF NOT EXISTS(SELECT 1 FROM EA_UserGroupUser WHERE GroupCode=@GroupCode AND UserID=@UserID) INSERT INTO EA_UserGroupUser(GroupCode,UserID,IsInherit) VALUES(@GroupCode,@UserID,@IsInherit)",
                    new SqlParameter("@GroupCode", groupCode), new SqlParameter("@UserID", userID), new SqlParameter("@IsInherit", isInherit ? 1 : 0));
            }
        }

        /// <summary>
        /// 把用户移出组
        /// </summary>
        /// <param name="groupCode">组编码</param>
        /// <param name="userIDs">用户号，多个用逗号分隔</param>
        /// <param name="includeSubGroups">true 时同时移出该组的下级组</param>
        public static void UserGroupUserDelete(string groupCode, string userIDs, bool includeSubGroups)
        {
            string where = includeSubGroups ? "GroupCode LIKE @GroupCode + '%'" : "GroupCode=@GroupCode";
            foreach (long userID in ParseUserIDs(userIDs))
            {
                SqlHelper.ExecuteNonQuery(Common.FrameWorkSqlConnStr, CommandType.Text,
                    "DELETE FROM EA_UserGroupUser WHERE " + where + " AND UserID=@UserID",
                    new SqlParameter("@GroupCode", groupCode), new SqlParameter("@UserID", userID));
            }
        }

        private static long[] ParseUserIDs(string userIDs)
        {
            System.Collections.Generic.List<long> list = new System.Collections.Generic.List<long>();
            foreach (string s in (userIDs ?? "").Split(','))
            {
                long userID;
                if (long.TryParse(s.Trim(), out userID) && !list.Contains(userID)) list.Add(userID);
            }
            return list.ToArray();
        }
    }
}
