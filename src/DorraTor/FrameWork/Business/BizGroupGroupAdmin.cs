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
    /// 组对组的管理关系（EA_GroupGroupAdmin）
    /// </summary>
    public static class BizGroupGroupAdmin
    {
        /// <summary>
        /// 用户所在的组可以管理的组
        /// </summary>
        public static List<EnGroupGroupAdmin> GetAdministrableGroups(long userID)
        {
            return GetAdministrableGroups(userID, EnGroupGroupAdmin.EnumAdminType.NONE);
        }

        private static List<EnGroupGroupAdmin> GetList(string where, SqlParameter[] parameters)
        {
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT * FROM EA_GroupGroupAdmin WHERE " + where + " ORDER BY BeAdminGroupCode", parameters);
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
        /// 用户所在的组可以管理的组；adminType 为 NONE 时不筛选，否则只取管理类型为“所有”或包含 adminType 的
        /// </summary>
        public static List<EnGroupGroupAdmin> GetAdministrableGroups(long userID, EnGroupGroupAdmin.EnumAdminType adminType)
        {
            string where = "GroupCode IN (SELECT GroupCode FROM EA_UserGroupUser WHERE UserID=@UserID)";
            if (adminType != EnGroupGroupAdmin.EnumAdminType.NONE && adminType != EnGroupGroupAdmin.EnumAdminType.所有)
                where += " AND (AdminType=0 OR (AdminType & @AdminType)=@AdminType)";
            return GetList(where, new SqlParameter[] { new SqlParameter("@UserID", userID), new SqlParameter("@AdminType", (int)adminType) });
        }

        /// <summary>
        /// groupCode 组可以管理的组
        /// </summary>
        public static List<EnGroupGroupAdmin> GetBeAdminGroups(string groupCode)
        {
            return GetList("GroupCode=@GroupCode", new SqlParameter[] { new SqlParameter("@GroupCode", groupCode) });
        }

        /// <summary>
        /// groupCode 组以 adminType 这种管理类型可以管理的组
        /// </summary>
        public static List<EnGroupGroupAdmin> GetBeAdminGroups(string groupCode, EnGroupGroupAdmin.EnumAdminType adminType)
        {
            return GetList("GroupCode=@GroupCode AND AdminType=@AdminType",
                new SqlParameter[] { new SqlParameter("@GroupCode", groupCode), new SqlParameter("@AdminType", (int)adminType) });
        }

        private static SqlParameter[] KeyParameters(EnGroupGroupAdmin en)
        {
            return new SqlParameter[] {
                new SqlParameter("@GroupCode", en.GroupCode),
                new SqlParameter("@BeAdminGroupCode", en.BeAdminGroupCode),
                new SqlParameter("@AdminType", en.AdminType),
                new SqlParameter("@IsContainsBranch", en.IsContainsBranch) };
        }

        /// <summary>
        /// 设置 GroupCode 组可以管理 BeAdminGroupCode 组（同一管理类型已有时改为新的是否包含下级组）
        /// </summary>
        public static void Add(EnGroupGroupAdmin en)
        {
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                "IF EXISTS (SELECT 1 FROM EA_GroupGroupAdmin WHERE GroupCode=@GroupCode AND BeAdminGroupCode=@BeAdminGroupCode AND AdminType=@AdminType) " +
                "UPDATE EA_GroupGroupAdmin SET IsContainsBranch=@IsContainsBranch WHERE GroupCode=@GroupCode AND BeAdminGroupCode=@BeAdminGroupCode AND AdminType=@AdminType " +
                "ELSE INSERT INTO EA_GroupGroupAdmin (GroupCode, BeAdminGroupCode, AdminType, IsContainsBranch) VALUES (@GroupCode, @BeAdminGroupCode, @AdminType, @IsContainsBranch)",
                KeyParameters(en));
        }

        /// <summary>
        /// 取消 GroupCode 组以该管理类型对 BeAdminGroupCode 组的管理
        /// </summary>
        public static void Delete(EnGroupGroupAdmin en)
        {
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                "DELETE FROM EA_GroupGroupAdmin WHERE GroupCode=@GroupCode AND BeAdminGroupCode=@BeAdminGroupCode AND AdminType=@AdminType",
                KeyParameters(en));
        }
    }
}
