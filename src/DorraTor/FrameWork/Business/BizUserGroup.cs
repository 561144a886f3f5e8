using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using DorraTor.FrameWork.Entity;
using System.Data;
using DorraTor.FrameWork.Utility;
using Partner.Util.Generic;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 用户组（EA_UserGroup、EA_UserGroupUser）
    /// </summary>
    public static class BizUserGroup
    {
        private static List<string> GetCodes(string sql)
        {
            List<string> list = new List<string>();
            foreach (DataRow dr in StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr, sql).Rows)
                list.Add(dr[0].ToString());
            return list;
        }

        /// <summary>
        /// 本人创建（管理）的组
        /// </summary>
        public static List<string> GetAdminGroupsOfUser(long userID)
        {
            return GetCodes(string.Format("SELECT GroupCode FROM EA_UserGroup WHERE UserID={0}", userID));
        }

        /// <summary>
        /// 本人所在的组
        /// </summary>
        public static List<string> GetGroupsOfUser(long userID)
        {
            return GetCodes(string.Format("SELECT GroupCode FROM EA_UserGroupUser WHERE UserID={0}", userID));
        }
        private static EnUserGroup Fill(DataRow dr)
        {
            EnUserGroup en = new EnUserGroup();
            en.AutoCode = System.Convert.ToInt32(dr["AutoCode"]);
            en.GroupCode = dr["GroupCode"].ToString();
            en.GroupName = dr["GroupName"].ToString();
            en.ParentCode = dr["ParentCode"].ToString();
            en.GroupMemo = dr["GroupMemo"].ToString();
            en.GroupType = dr["GroupType"] == System.DBNull.Value ? 0 : System.Convert.ToInt32(dr["GroupType"]);
            en.IsInherit = dr["IsInherit"] == System.DBNull.Value ? 0 : System.Convert.ToInt32(dr["IsInherit"]);
            en.IsLastLevel = dr["IsLastLevel"] == System.DBNull.Value ? 1 : System.Convert.ToInt32(dr["IsLastLevel"]);
            en.UserType = dr["UserType"] == System.DBNull.Value ? 0 : System.Convert.ToInt32(dr["UserType"]);
            en.UserID = dr["UserID"] == System.DBNull.Value ? 0 : System.Convert.ToInt64(dr["UserID"]);
            en.Sort = dr["sort"] == System.DBNull.Value ? 0 : System.Convert.ToInt32(dr["sort"]);
            return en;
        }

        /// <summary>
        /// 全部用户组（按编码，上级在前）
        /// </summary>
        public static EntityList<EnUserGroup> GetList()
        {
            EntityList<EnUserGroup> list = new EntityList<EnUserGroup>();
            foreach (DataRow dr in StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT * FROM EA_UserGroup ORDER BY GroupCode,sort").Rows)
                list.Add(Fill(dr));
            return list;
        }

        /// <summary>
        /// 按组编码取组，不存在时为 null
        /// </summary>
        public static EnUserGroup GetEntryByGroupCode(string groupCode)
        {
            if (string.IsNullOrEmpty(groupCode)) return null;
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT * FROM EA_UserGroup WHERE GroupCode=@GroupCode", new SqlParameter[] { new SqlParameter("@GroupCode", groupCode) });
            return dt.Rows.Count > 0 ? Fill(dt.Rows[0]) : null;
        }

        /// <summary>
        /// 添加组：en.GroupCode 为本级 3 位编码，完整编码为 ParentCode + GroupCode
        /// 返回 1 成功，-1 编码已被使用，-2 父组已是最深一级（编码超过 60 位）
        /// </summary>
        public static int Add(EnUserGroup en)
        {
            string parentCode = (en.ParentCode == "0" || en.ParentCode == null) ? "" : en.ParentCode;
            string groupCode = parentCode + en.GroupCode;
            if (groupCode.Length > 60) return -2;
            if (GetEntryByGroupCode(groupCode) != null) return -1;
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                "INSERT INTO EA_UserGroup (GroupCode, GroupName, ParentCode, GroupMemo, GroupType, IsInherit, IsLastLevel, UserID, sort) " +
                "VALUES (@GroupCode, @GroupName, @ParentCode, @GroupMemo, @GroupType, @IsInherit, 1, @UserID, 0)",
                new SqlParameter[] {
                    new SqlParameter("@GroupCode", groupCode),
                    new SqlParameter("@GroupName", en.GroupName),
                    new SqlParameter("@ParentCode", parentCode == "" ? "0" : parentCode),
                    new SqlParameter("@GroupMemo", en.GroupMemo ?? ""),
                    new SqlParameter("@GroupType", en.GroupType),
                    new SqlParameter("@IsInherit", en.IsInherit),
                    new SqlParameter("@UserID", en.UserID) });
            if (parentCode != "")
                StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                    "UPDATE EA_UserGroup SET IsLastLevel=0 WHERE GroupCode=@ParentCode", new SqlParameter[] { new SqlParameter("@ParentCode", parentCode) });
            return 1;
        }

        /// <summary>
        /// 修改组的名称与说明（按 AutoCode，且须是 ParentCode + GroupCode 这个组）
        /// </summary>
        public static void Update(EnUserGroup en)
        {
            string parentCode = en.ParentCode == "0" ? "" : en.ParentCode;
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                "UPDATE EA_UserGroup SET GroupName=@GroupName, GroupMemo=@GroupMemo WHERE AutoCode=@AutoCode AND GroupCode=@GroupCode",
                new SqlParameter[] {
                    new SqlParameter("@GroupName", en.GroupName),
                    new SqlParameter("@GroupMemo", en.GroupMemo ?? ""),
                    new SqlParameter("@AutoCode", en.AutoCode),
                    new SqlParameter("@GroupCode", parentCode + en.GroupCode) });
        }

        /// <summary>
        /// 删除组及其成员、组对组管理关系与组的权限；有下级组时不删。
        /// 返回 1 成功，0 失败（有下级组），9 不存在
        /// </summary>
        public static int Del(string groupCode)
        {
            EnUserGroup en = GetEntryByGroupCode(groupCode);
            if (en == null) return 9;
            SqlParameter[] ps = new SqlParameter[] { new SqlParameter("@GroupCode", groupCode) };
            if (Convert.ToInt32(StaticSqlDbOperator.ExecuteScalar(Common.FrameWorkSqlConnStr,
                "SELECT COUNT(*) FROM EA_UserGroup WHERE ParentCode=@GroupCode", ps)) > 0)
                return 0;
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                "DELETE FROM EA_UserGroupUser WHERE GroupCode=@GroupCode " +
                "DELETE FROM EA_GroupGroupAdmin WHERE GroupCode=@GroupCode OR BeAdminGroupCode=@GroupCode " +
                "DELETE FROM EA_GroupMenuPurview WHERE GroupCode=@GroupCode " +
                "DELETE FROM EA_GroupFunctionPurview WHERE GroupCode=@GroupCode " +
                "DELETE FROM EA_UserGroup WHERE GroupCode=@GroupCode", new SqlParameter[] { new SqlParameter("@GroupCode", groupCode) });
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                "UPDATE EA_UserGroup SET IsLastLevel=1 WHERE GroupCode=@ParentCode AND NOT EXISTS (SELECT 1 FROM EA_UserGroup WHERE ParentCode=@ParentCode)",
                new SqlParameter[] { new SqlParameter("@ParentCode", en.ParentCode) });
            return 1;
        }

        /// <summary>
        /// 组是否已有菜单或功能权限
        /// </summary>
        public static bool CheckUserGroupIfHasPurview(string groupCode)
        {
            return Convert.ToInt32(StaticSqlDbOperator.ExecuteScalar(Common.FrameWorkSqlConnStr,
                "SELECT (SELECT COUNT(*) FROM EA_GroupMenuPurview WHERE GroupCode=@GroupCode) + (SELECT COUNT(*) FROM EA_GroupFunctionPurview WHERE GroupCode=@GroupCode)",
                new SqlParameter[] { new SqlParameter("@GroupCode", groupCode) })) > 0;
        }

        /// <summary>
        /// 拥有某菜单或功能权限的组（超级管理员组 ADM 拥有全部）
        /// </summary>
        public static List<string> GetGroupListByPurviewCode(string code)
        {
            List<string> list = GetCodes(string.Format(
                "SELECT GroupCode FROM EA_GroupMenuPurview WHERE MenuCode='{0}' UNION SELECT GroupCode FROM EA_GroupFunctionPurview WHERE FunctionCode='{0}'",
                (code ?? "").Replace("'", "''")));
            if (!list.Contains("ADM")) list.Add("ADM");
            return list;
        }

        /// <summary>
        /// 组的本单位成员（UserID、IsInherit、个人对该权限的自定义：1 授予，0 收回，空为无）
        /// </summary>
        private static DataTable GetMembersWithPurview(string groupCode, string code)
        {
            return StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT G.UserID, ISNULL(G.IsInherit,0) AS IsInherit," +
                " ISNULL((SELECT TOP 1 CONVERT(varchar(10),P.Type) FROM EA_UserPurview P WHERE P.UserID=G.UserID AND ISNULL(P.AgentID,0)=0 AND P.Code=@code),'') AS UserDefined" +
                " FROM EA_UserGroupUser G INNER JOIN EA_User U ON U.UserID=G.UserID" +
                " WHERE G.GroupCode=@groupCode AND U.CorpID=@corpID ORDER BY G.UserID",
                new SqlParameter[] { new SqlParameter("@groupCode", groupCode ?? ""), new SqlParameter("@code", code ?? ""),
                                     new SqlParameter("@corpID", DorraTor.EaLogin.EaUser.Instance.CorpID) });
        }

        /// <summary>
        /// 组的成员数（本单位）；code、isMenu 为查看的权限，成员数与之无关
        /// </summary>
        public static int GetUserCount(string groupCode, string code, bool isMenu)
        {
            return GetMembersWithPurview(groupCode, code).Rows.Count;
        }

        /// <summary>
        /// 组成员的一页：每项为 “用户编号|是否继承|个人自定义（1 授予，0 收回，空为无）”
        /// </summary>
        public static List<string> GetUserIDListPageData(string groupCode, int pageIndex, int pageSize, string code)
        {
            List<string> list = new List<string>();
            DataTable dt = GetMembersWithPurview(groupCode, code);
            if (pageIndex < 1) pageIndex = 1;
            for (int i = (pageIndex - 1) * pageSize; i < dt.Rows.Count && i < pageIndex * pageSize; i++)
                list.Add(string.Format("{0}|{1}|{2}", dt.Rows[i]["UserID"], dt.Rows[i]["IsInherit"], dt.Rows[i]["UserDefined"]));
            return list;
        }
    }
}
