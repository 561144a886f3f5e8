using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using Partner.Util.Generic;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 授予代理人的权限
    /// </summary>
    public static class BizUserGrantToAgent
    {
        /// <summary>
        /// 用户可以授予其代理人的系统、菜单、末级菜单（Type 1/2）与功能（Type 3）：用户本人拥有的
        /// </summary>
        public static List<EnTreeItem> GetAgentGrantTree(long userID)
        {
            List<EnTreeItem> list = new List<EnTreeItem>();
            foreach (EnSystemGrantTreeItem item in BizMenuGrant.GetTree(userID, 0))
            {
                EnTreeItem en = new EnTreeItem();
                en.Code = item.MenuCode;
                en.Name = item.MenuName;
                en.Type = item.Type;
                en.TypeSelectionZone = item.TypeSelectionZone;
                list.Add(en);
            }
            return list;
        }

        /// <summary>
        /// 代理人 agentID 代理 userID 时的权限：沿用被代理人所在组的（只有代理人可用 CanAgent=1 的菜单及其功能，与代理组 #userID 中的；
        /// 1 组的菜单，8 组的功能，GroupCode 为来源组），及授予该代理人的（GroupCode 为空；2/16 授予，4/32 收回）
        /// </summary>
        public static EntityList<EnPurviewItem> GetUserAgentPurviewList(long userID, long agentID)
        {
            EntityList<EnPurviewItem> list = new EntityList<EnPurviewItem>();
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT L.MenuCode AS Code, G.GroupCode, 1 AS PurviewType FROM EA_SystemMenu L INNER JOIN EA_UserGroupUser G ON G.UserID=@userID" +
                " WHERE L.IsLastMenu=1 AND (L.CanAgent=1 OR EXISTS(SELECT 1 FROM EA_GroupMenuPurview A WHERE A.GroupCode=@agentGroup AND A.MenuCode=L.MenuCode))" +
                " AND (G.GroupCode='ADM' OR EXISTS(SELECT 1 FROM EA_GroupMenuPurview P WHERE P.GroupCode=G.GroupCode AND P.MenuCode=L.MenuCode))" +
                " UNION ALL SELECT F.FunctionCode, G.GroupCode, 8 FROM EA_SystemFunction F INNER JOIN EA_SystemMenu L ON L.MenuCode=F.MenuCode INNER JOIN EA_UserGroupUser G ON G.UserID=@userID" +
                " WHERE (L.CanAgent=1 OR EXISTS(SELECT 1 FROM EA_GroupFunctionPurview A WHERE A.GroupCode=@agentGroup AND A.FunctionCode=F.FunctionCode))" +
                " AND (G.GroupCode='ADM' OR EXISTS(SELECT 1 FROM EA_GroupFunctionPurview P WHERE P.GroupCode=G.GroupCode AND P.FunctionCode=F.FunctionCode))" +
                " UNION ALL SELECT Code, '', CASE WHEN ISNULL(IsMenu,1)=1 THEN CASE WHEN ISNULL(Type,1)=1 THEN 2 ELSE 4 END ELSE CASE WHEN ISNULL(Type,1)=1 THEN 16 ELSE 32 END END" +
                " FROM EA_UserPurview WHERE UserID=@userID AND AgentID=@agentID AND @agentID<>0",
                new SqlParameter[] { new SqlParameter("@userID", userID), new SqlParameter("@agentID", agentID), new SqlParameter("@agentGroup", "#" + userID) });
            foreach (DataRow dr in dt.Rows)
            {
                EnPurviewItem en = new EnPurviewItem();
                en.MenuCodeOrFunctionCode = dr["Code"].ToString();
                en.GroupCode = dr["GroupCode"].ToString();
                en.PurviewType = Convert.ToInt32(dr["PurviewType"]);
                list.Add(en);
            }
            return list;
        }
    }
}
