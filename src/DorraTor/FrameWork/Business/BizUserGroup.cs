using System.Collections.Generic;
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
    }
}
