using System;
using System.Data;
using System.Data.SqlClient;
using DorraTor.ClassLib;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using Partner.Util.Generic;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 代理（EA_UserGroupAgentUser：UserID 被代理人，AgentUserID 代理人）。
    /// 各方法的 userID 为被代理人，entity.UserID 为代理人（Validate 相反：userID 为被代理人，entity.UserID 为登录的代理人）
    /// </summary>
    public static class BizUserGroupAgentUser
    {
        private static readonly DateTime NoBegin = new DateTime(1900, 1, 1);
        private static readonly DateTime NoEnd = new DateTime(9999, 12, 31);

        private static SqlParameter[] Key(long userID, long agentUserID)
        {
            return new SqlParameter[] { new SqlParameter("@userID", userID), new SqlParameter("@agentUserID", agentUserID) };
        }

        private static bool Exists(long userID, long agentUserID)
        {
            return StaticSqlDbOperator.ExecuteScalar(Common.FrameWorkSqlConnStr,
                "SELECT TOP 1 AutoCode FROM EA_UserGroupAgentUser WHERE UserID=@userID AND AgentUserID=@agentUserID", Key(userID, agentUserID)) != null;
        }

        /// <summary>
        /// 一行代理 → 实体；otherColumn 为放进 UserID 的列（代理人或被代理人）
        /// </summary>
        private static EntityList<EnUserGroupAgentUser> ToList(DataTable dt, string otherColumn)
        {
            EntityList<EnUserGroupAgentUser> list = new EntityList<EnUserGroupAgentUser>();
            foreach (DataRow dr in dt.Rows)
            {
                EnUserGroupAgentUser en = new EnUserGroupAgentUser();
                en.UserID = Convert.ToInt64(dr[otherColumn]);
                en.GroupCode = dr["GroupCode"].ToString();
                en.BeginTime = dr["BeginTime"] == DBNull.Value ? NoBegin : Convert.ToDateTime(dr["BeginTime"]);
                en.EndTime = dr["EndTime"] == DBNull.Value ? NoEnd : Convert.ToDateTime(dr["EndTime"]);
                en.IsInherit = dr["IsInherit"] == DBNull.Value ? 0 : Convert.ToInt32(dr["IsInherit"]);
                en.Memo = dr["Memo"].ToString();
                en.AddTime = dr["AddTime"] == DBNull.Value ? NoBegin : Convert.ToDateTime(dr["AddTime"]);
                list.Add(en);
            }
            return list;
        }

        /// <summary>
        /// 添加代理人（禁用、不限时间）。返回 1 成功，9 已存在，0 失败（代理人是自己或不是系统用户，或代理期为空）
        /// </summary>
        public static int Add(long userID, EnUserGroupAgentUser entity)
        {
            if (userID == 0 || entity.UserID == userID || entity.EndTime <= entity.BeginTime
                || StaticSqlDbOperator.ExecuteScalar(Common.FrameWorkSqlConnStr, "SELECT UserID FROM EA_User WHERE UserID=@agentUserID",
                       new SqlParameter[] { new SqlParameter("@agentUserID", entity.UserID) }) == null)
                return 0;
            if (Exists(userID, entity.UserID)) return 9;
            return StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.FrameWorkSqlConnStr,
                "INSERT INTO EA_UserGroupAgentUser(UserID,AgentUserID,GroupCode,BeginTime,EndTime,IsInherit,Memo,AddTime)" +
                " VALUES(@userID,@agentUserID,@groupCode,@beginTime,@endTime,@isInherit,@memo,GETDATE())",
                new SqlParameter[] { new SqlParameter("@userID", userID), new SqlParameter("@agentUserID", entity.UserID),
                                     new SqlParameter("@groupCode", "#" + userID), new SqlParameter("@beginTime", entity.BeginTime),
                                     new SqlParameter("@endTime", entity.EndTime), new SqlParameter("@isInherit", entity.IsInherit),
                                     new SqlParameter("@memo", entity.Memo ?? "") }) > 0 ? 1 : 0;
        }

        /// <summary>
        /// 启用（1）或禁用（0）代理人。返回 1 成功，9 不存在，0 失败
        /// </summary>
        public static int SetInherit(long userID, EnUserGroupAgentUser entity)
        {
            if (entity.IsInherit != 0 && entity.IsInherit != 1) return 0;
            if (!Exists(userID, entity.UserID)) return 9;
            SqlParameter[] prams = Key(userID, entity.UserID);
            Array.Resize(ref prams, 3);
            prams[2] = new SqlParameter("@isInherit", entity.IsInherit);
            return StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.FrameWorkSqlConnStr,
                "UPDATE EA_UserGroupAgentUser SET IsInherit=@isInherit WHERE UserID=@userID AND AgentUserID=@agentUserID", prams) > 0 ? 1 : 0;
        }

        /// <summary>
        /// 修改代理人的状态、代理期与说明。返回 1 成功，9 不存在，0 失败（代理期为空：结束不晚于开始）
        /// </summary>
        public static int Update(long userID, EnUserGroupAgentUser entity)
        {
            if ((entity.IsInherit != 0 && entity.IsInherit != 1) || entity.EndTime <= entity.BeginTime) return 0;
            if (!Exists(userID, entity.UserID)) return 9;
            return StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.FrameWorkSqlConnStr,
                "UPDATE EA_UserGroupAgentUser SET IsInherit=@isInherit, BeginTime=@beginTime, EndTime=@endTime, Memo=@memo" +
                " WHERE UserID=@userID AND AgentUserID=@agentUserID",
                new SqlParameter[] { new SqlParameter("@userID", userID), new SqlParameter("@agentUserID", entity.UserID),
                                     new SqlParameter("@isInherit", entity.IsInherit), new SqlParameter("@beginTime", entity.BeginTime),
                                     new SqlParameter("@endTime", entity.EndTime), new SqlParameter("@memo", entity.Memo ?? "") }) > 0 ? 1 : 0;
        }

        /// <summary>
        /// 删除代理人，连同授予他的代理权限。返回 1 成功，9 不存在，0 失败
        /// </summary>
        public static int Delete(long userID, EnUserGroupAgentUser entity)
        {
            if (!Exists(userID, entity.UserID)) return 9;
            int rows = StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.FrameWorkSqlConnStr,
                "DELETE FROM EA_UserGroupAgentUser WHERE UserID=@userID AND AgentUserID=@agentUserID", Key(userID, entity.UserID));
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                "DELETE FROM EA_UserPurview WHERE UserID=@userID AND AgentID=@agentUserID", Key(userID, entity.UserID));
            return rows > 0 ? 1 : 0;
        }

        /// <summary>
        /// 用户的代理人（UserID 为代理人）
        /// </summary>
        public static EntityList<EnUserGroupAgentUser> GetList(long userID)
        {
            DataSet ds = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr, CommandType.StoredProcedure, "EA_spUserGroupAgentUserGetList",
                new SqlParameter("@userID", userID));
            return ToList(ds.Tables[0], "AgentUserID");
        }

        /// <summary>
        /// 用户作为代理人可代理的人（UserID 为被代理人）
        /// </summary>
        public static EntityList<EnUserGroupAgentUser> GetAgentList(long agentUserID)
        {
            return ToList(StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT UserID, AgentUserID, GroupCode, BeginTime, EndTime, IsInherit, Memo, AddTime FROM EA_UserGroupAgentUser" +
                " WHERE AgentUserID=@agentUserID ORDER BY AutoCode",
                new SqlParameter[] { new SqlParameter("@agentUserID", agentUserID) }), "UserID");
        }

        /// <summary>
        /// entity.UserID 此刻能否代理 userID：代理已启用且在代理期内。返回 1 可以，0 不可以
        /// </summary>
        public static int Validate(long userID, EnUserGroupAgentUser entity)
        {
            DateTime now = DateTime.Now;
            foreach (EnUserGroupAgentUser en in GetAgentList(entity.UserID))
            {
                if (en.UserID == userID && en.IsInherit == 1 && en.BeginTime <= now && en.EndTime >= now)
                    return 1;
            }
            return 0;
        }
    }
}
