using System.Collections.Generic;
using System.Data;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Entity;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 用户可访问（可授权）的菜单
    /// </summary>
    public static class BizMenuGrant
    {
        /// <summary>
        /// 用户可访问的系统、菜单与末级菜单
        /// </summary>
        public static List<EnSystemGrantTreeItem> GetTree(long userID)
        {
            List<EnSystemGrantTreeItem> list = new List<EnSystemGrantTreeItem>();
            long agentUserID = EaUser.Instance.AgentUserID;
            foreach (DorraTor.FrameWork.Entity.EnSystemMenu system in BizSystemMenu.GetList("", true))
            {
                DataTable dt = DorraTor.WebAdmin.Purview.Instance.GetUserPurviewMenuAndLastByMenuCode(userID, agentUserID, system.MenuCode);
                if (dt == null || dt.Rows.Count == 0) continue;
                list.Add(new EnSystemGrantTreeItem { MenuCode = system.MenuCode, MenuName = system.MenuName, Type = 1 });
                foreach (DataRow dr in dt.Select("", "MenuCode"))
                {
                    list.Add(new EnSystemGrantTreeItem
                    {
                        MenuCode = dr["MenuCode"].ToString(),
                        MenuName = dr["MenuName"].ToString(),
                        Type = dr["IsLastMenu"].ToString() == "1" ? 2 : 1
                    });
                }
            }
            return list;
        }
    }
}
