using System.Data.SqlClient;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using Partner.Util.Generic;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 组可授权的菜单（EA_GroupMenuGrant）的查询
    /// </summary>
    public static class BizGroupMenuGrant
    {
        /// <summary>
        /// 用户从所在组继承的可授权菜单
        /// </summary>
        public static EntityList<EnGroupMenuGrant> GetUserInheritGrantPurview(long userID)
        {
            return new EntityList<EnGroupMenuGrant>(StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT DISTINCT G.GroupCode, G.MenuCode FROM EA_GroupMenuGrant G INNER JOIN EA_UserGroupUser U ON U.GroupCode=G.GroupCode WHERE U.UserID=@userID",
                new SqlParameter[] { new SqlParameter("@userID", userID) }));
        }
    }
}
