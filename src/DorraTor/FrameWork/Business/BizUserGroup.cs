using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using DorraTor.FrameWork.Entity;
using System.Data;
using DorraTor.FrameWork.Utility;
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
            private static EnUserGroup ToEntity(DataRow dr)
        {
            EnUserGroup en = new EnUserGroup();
            en.AutoCode = Convert.ToInt32(dr["AutoCode"]);
            en.GroupCode = dr["GroupCode"].ToString();
            en.GroupName = dr["GroupName"].ToString();
            en.ParentCode = dr["ParentCode"].ToString();
            en.GroupMemo = dr["GroupMemo"].ToString();
            en.GroupType = dr["GroupType"] == DBNull.Value ? 0 : Convert.ToInt32(dr["GroupType"]);
            en.IsInherit = dr["IsInherit"] == DBNull.Value ? 0 : Convert.ToInt32(dr["IsInherit"]);
            en.IsLastLevel = dr["IsLastLevel"] == DBNull.Value ? 1 : Convert.ToInt32(dr["IsLastLevel"]);
            en.UserID = dr["UserID"] == DBNull.Value ? 0 : Convert.ToInt64(dr["UserID"]);
            return en;
        }

        /// <summary>
        /// 全部的组（按编码排序，上级组在前）
        /// </summary>
        public static List<EnUserGroup> GetList()
        {
            List<EnUserGroup> list = new List<EnUserGroup>();
            foreach (DataRow dr in StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT * FROM EA_UserGroup ORDER BY GroupCode").Rows)
                list.Add(ToEntity(dr));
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
            return dt.Rows.Count > 0 ? ToEntity(dt.Rows[0]) : null;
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
    }
}
