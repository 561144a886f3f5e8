using System;
using System.Data.SqlClient;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 用户的代理组（#用户编号）
    /// </summary>
    public static class BizUserGroupAgent
    {
        /// <summary>
        /// 用户的代理组；用户不存在时为 null
        /// </summary>
        public static EnUserGroupAgent Get(long userID)
        {
            SqlParameter[] prams = new SqlParameter[] { new SqlParameter("@userID", userID) };
            if (StaticSqlDbOperator.ExecuteScalar(Common.FrameWorkSqlConnStr, "SELECT UserID FROM EA_User WHERE UserID=@userID", prams) == null)
                return null;
            EnUserGroupAgent en = new EnUserGroupAgent();
            en.UserID = userID;
            en.GroupCode = "#" + userID;
            en.GroupName = HRDataProvider.GetUserName(userID) + "的代理组";
            en.AgentCount = Convert.ToInt32(StaticSqlDbOperator.ExecuteScalar(Common.FrameWorkSqlConnStr,
                "SELECT COUNT(*) FROM EA_UserGroupAgentUser WHERE UserID=@userID", new SqlParameter[] { new SqlParameter("@userID", userID) }));
            return en;
        }
    }
}
