using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace DorraTor.WebAdmin
{
    /// <summary>
    /// 项目管理的角色组（EA_UserGroup 的一支：系统组 → 项目组 → 角色组），供 PMSProvider 使用；带 SqlTransaction 的方法在该事务中执行
    /// </summary>
    public static class GroupProvider
    {
        /// <summary>
        /// 组对组的管理类型（EA_GroupGroupAdmin.AdminType）
        /// </summary>
        public enum AdminType
        {
            /// <summary> 所有 </summary>
            All = 0
        }

        private static int Exec(SqlTransaction trans, string sql, params SqlParameter[] parameters)
        {
            using (SqlCommand cmd = new SqlCommand(sql, trans.Connection, trans))
            {
                cmd.Parameters.AddRange(parameters);
                return cmd.ExecuteNonQuery();
            }
        }

        private static IList<EnUserGroup> GetGroups(string where, params SqlParameter[] parameters)
        {
            IList<EnUserGroup> list = new List<EnUserGroup>();
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT G.GroupCode FROM EA_UserGroup G WHERE G.ParentCode=@ParentCode" + where + " ORDER BY G.GroupCode", parameters);
            foreach (DataRow dr in dt.Rows)
                list.Add(BizUserGroup.GetEntryByGroupCode(dr[0].ToString()));
            return list;
        }

        /// <summary>
        /// parentCode 的下级组
        /// </summary>
        public static IList<EnUserGroup> GetGroupByParent(string parentCode)
        {
            return GetGroups("", new SqlParameter("@ParentCode", parentCode));
        }

        /// <summary>
        /// parentCode 的下级组中，userID 是该组或其下级组成员的
        /// </summary>
        public static IList<EnUserGroup> GetGroupByParentAndUser(string parentCode, long userID)
        {
            return GetGroups(" AND EXISTS (SELECT 1 FROM EA_UserGroupUser U WHERE U.UserID=@UserID AND LEFT(U.GroupCode, LEN(G.GroupCode))=G.GroupCode)",
                new SqlParameter("@ParentCode", parentCode), new SqlParameter("@UserID", userID));
        }

        /// <summary>
        /// parentCode 的下级组中，userID 所在的组可以管理的
        /// </summary>
        public static IList<EnUserGroup> GetGroupByParentAndUserPurview(string parentCode, long userID)
        {
            return GetGroups(" AND EXISTS (SELECT 1 FROM EA_GroupGroupAdmin A INNER JOIN EA_UserGroupUser U ON U.GroupCode = A.GroupCode WHERE U.UserID=@UserID" +
                " AND (A.BeAdminGroupCode = G.GroupCode OR (A.IsContainsBranch = 1 AND LEFT(G.GroupCode, LEN(A.BeAdminGroupCode)) = A.BeAdminGroupCode)))",
                new SqlParameter("@ParentCode", parentCode), new SqlParameter("@UserID", userID));
        }

        /// <summary>
        /// 按组编码取组
        /// </summary>
        public static EnUserGroup GetGroupEntityByGroupCode(string groupCode)
        {
            return BizUserGroup.GetEntryByGroupCode(groupCode);
        }

        /// <summary>
        /// parentCode 下级组中最大的本级编码（末 3 位）；没有下级组时为 000
        /// </summary>
        public static string GetMaxGroupCodeByParent(string parentCode)
        {
            object max = StaticSqlDbOperator.ExecuteScalar(Common.FrameWorkSqlConnStr,
                "SELECT MAX(RIGHT(GroupCode, 3)) FROM EA_UserGroup WHERE ParentCode=@ParentCode", new SqlParameter[] { new SqlParameter("@ParentCode", parentCode) });
            return max == null || max == DBNull.Value ? "000" : max.ToString();
        }

        /// <summary>
        /// 组的成员数
        /// </summary>
        public static int GetUserGroupMemberCount(string groupCode)
        {
            return GetUserGroupUserByGroupCode(groupCode).Count;
        }

        /// <summary>
        /// 组的成员
        /// </summary>
        public static IList<long> GetUserGroupUserByGroupCode(string groupCode)
        {
            IList<long> list = new List<long>();
            foreach (DataRow dr in StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT UserID FROM EA_UserGroupUser WHERE GroupCode=@GroupCode ORDER BY AutoCode", new SqlParameter[] { new SqlParameter("@GroupCode", groupCode) }).Rows)
                list.Add(Convert.ToInt64(dr[0]));
            return list;
        }

        /// <summary>
        /// 在事务中建组：完整编码为 ParentCode + GroupCode；返回 1 成功，-1 编码已被使用
        /// </summary>
        public static int CreateUserGroup(SqlTransaction trans, EnUserGroup group)
        {
            string groupCode = group.ParentCode + group.GroupCode;
            SqlParameter code = new SqlParameter("@GroupCode", groupCode);
            using (SqlCommand cmd = new SqlCommand("SELECT COUNT(*) FROM EA_UserGroup WHERE GroupCode=@GroupCode", trans.Connection, trans))
            {
                cmd.Parameters.Add(code);
                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0) return -1;
            }
            Exec(trans, "INSERT INTO EA_UserGroup (GroupCode, GroupName, ParentCode, GroupMemo, GroupType, IsInherit, IsLastLevel, UserID, sort) " +
                "VALUES (@GroupCode, @GroupName, @ParentCode, @GroupMemo, @GroupType, @IsInherit, 1, @UserID, 0) " +
                "UPDATE EA_UserGroup SET IsLastLevel=0 WHERE GroupCode=@ParentCode",
                new SqlParameter("@GroupCode", groupCode), new SqlParameter("@GroupName", group.GroupName ?? ""),
                new SqlParameter("@ParentCode", group.ParentCode), new SqlParameter("@GroupMemo", group.GroupMemo ?? ""),
                new SqlParameter("@GroupType", group.GroupType), new SqlParameter("@IsInherit", group.IsInherit), new SqlParameter("@UserID", group.UserID));
            return 1;
        }

        /// <summary>
        /// 修改组（按完整编码）的名称与说明；返回改动的行数
        /// </summary>
        public static int UpdateUserGroup(EnUserGroup group)
        {
            return StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.FrameWorkSqlConnStr,
                "UPDATE EA_UserGroup SET GroupName=@GroupName, GroupMemo=@GroupMemo WHERE GroupCode=@GroupCode",
                new SqlParameter[] { new SqlParameter("@GroupName", group.GroupName ?? ""), new SqlParameter("@GroupMemo", group.GroupMemo ?? ""),
                    new SqlParameter("@GroupCode", group.GroupCode) });
        }

        /// <summary>
        /// 删除组及其全部下级组，连同成员、组对组管理关系与组的权限；返回删除的组数
        /// </summary>
        public static int DeleteUserGroup(string groupCode)
        {
            const string branch = "LEFT({0}, LEN(@GroupCode))=@GroupCode";
            return StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.FrameWorkSqlConnStr,
                "DELETE FROM EA_UserGroupUser WHERE " + string.Format(branch, "GroupCode") +
                " DELETE FROM EA_GroupGroupAdmin WHERE " + string.Format(branch, "GroupCode") + " OR " + string.Format(branch, "BeAdminGroupCode") +
                " DELETE FROM EA_GroupMenuPurview WHERE " + string.Format(branch, "GroupCode") +
                " DELETE FROM EA_GroupFunctionPurview WHERE " + string.Format(branch, "GroupCode") +
                " DELETE FROM EA_UserGroup WHERE " + string.Format(branch, "GroupCode"),
                new SqlParameter[] { new SqlParameter("@GroupCode", groupCode ?? "") }) > 0 ? 1 : 0;
        }

        /// <summary>
        /// 在事务中把用户加入组；已是成员也算成功，返回 1
        /// </summary>
        public static int AddUserGroupMember(SqlTransaction trans, string groupCode, long userID)
        {
            Exec(trans, "IF NOT EXISTS (SELECT 1 FROM EA_UserGroupUser WHERE GroupCode=@GroupCode AND UserID=@UserID) " +
                "INSERT INTO EA_UserGroupUser (GroupCode, UserID, IsInherit, UserType, AddTime) VALUES (@GroupCode, @UserID, 1, 0, GETDATE())",
                new SqlParameter("@GroupCode", groupCode), new SqlParameter("@UserID", userID));
            return 1;
        }

        /// <summary>
        /// 在事务中把用户移出组；返回 1，用户不在组中时 0
        /// </summary>
        public static int DeleteUserGroupUser(SqlTransaction trans, string groupCode, long userID)
        {
            return Exec(trans, "DELETE FROM EA_UserGroupUser WHERE GroupCode=@GroupCode AND UserID=@UserID",
                new SqlParameter("@GroupCode", groupCode), new SqlParameter("@UserID", userID)) > 0 ? 1 : 0;
        }

        /// <summary>
        /// 在事务中给组加一个菜单权限，返回 1
        /// </summary>
        public static int InsertGroupMenuPurview(SqlTransaction trans, string groupCode, string menuCode)
        {
            Exec(trans, "IF NOT EXISTS (SELECT 1 FROM EA_GroupMenuPurview WHERE GroupCode=@GroupCode AND MenuCode=@MenuCode) " +
                "INSERT INTO EA_GroupMenuPurview (GroupCode, MenuCode) VALUES (@GroupCode, @MenuCode)",
                new SqlParameter("@GroupCode", groupCode), new SqlParameter("@MenuCode", menuCode));
            return 1;
        }

        /// <summary>
        /// 在事务中给组加一个功能权限（带分类权限 classXml），返回 1
        /// </summary>
        public static int InsertGroupFunctionPurview(SqlTransaction trans, string groupCode, string functionCode, string classXml)
        {
            Exec(trans, "IF NOT EXISTS (SELECT 1 FROM EA_GroupFunctionPurview WHERE GroupCode=@GroupCode AND FunctionCode=@FunctionCode) " +
                "INSERT INTO EA_GroupFunctionPurview (GroupCode, FunctionCode, ClassXml) VALUES (@GroupCode, @FunctionCode, @ClassXml)",
                new SqlParameter("@GroupCode", groupCode), new SqlParameter("@FunctionCode", functionCode), new SqlParameter("@ClassXml", classXml ?? ""));
            return 1;
        }

        /// <summary>
        /// 在事务中设置 groupCode 组可管理 beAdminGroupCode 组，返回 1
        /// </summary>
        public static int SetGroupGroupAdmin(SqlTransaction trans, string groupCode, string beAdminGroupCode, bool isContainsBranch, AdminType adminType)
        {
            Exec(trans, "IF EXISTS (SELECT 1 FROM EA_GroupGroupAdmin WHERE GroupCode=@GroupCode AND BeAdminGroupCode=@BeAdminGroupCode AND AdminType=@AdminType) " +
                "UPDATE EA_GroupGroupAdmin SET IsContainsBranch=@IsContainsBranch WHERE GroupCode=@GroupCode AND BeAdminGroupCode=@BeAdminGroupCode AND AdminType=@AdminType " +
                "ELSE INSERT INTO EA_GroupGroupAdmin (GroupCode, BeAdminGroupCode, AdminType, IsContainsBranch) VALUES (@GroupCode, @BeAdminGroupCode, @AdminType, @IsContainsBranch)",
                new SqlParameter("@GroupCode", groupCode), new SqlParameter("@BeAdminGroupCode", beAdminGroupCode),
                new SqlParameter("@AdminType", (int)adminType), new SqlParameter("@IsContainsBranch", isContainsBranch ? 1 : 0));
            return 1;
        }
    }
}
