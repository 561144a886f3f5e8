using System;
using System.Data;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using Partner.Util.Generic;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 末级菜单（EA_SystemMenu 中 IsLastMenu=1 的行）
    /// </summary>
    public static class BizSystemMenuLast
    {
        /// <summary>
        /// menuCode 下的全部末级菜单（menuCode 为空取全部）
        /// </summary>
        public static EntityList<EnSystemMenuLast> GetAll(string menuCode)
        {
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr, string.Format(
                "SELECT * FROM EA_SystemMenu WHERE IsLastMenu=1 AND MenuCode LIKE '{0}%' ORDER BY OrderNum,MenuCode", (menuCode ?? "").Replace("'", "''")));
            EntityList<EnSystemMenuLast> list = new EntityList<EnSystemMenuLast>();
            foreach (DataRow dr in dt.Rows)
            {
                EnSystemMenuLast en = new EnSystemMenuLast();
                en.AutoCode = Convert.ToInt32(dr["AutoCode"]);
                en.MenuCode = dr["MenuCode"].ToString();
                en.ParentCode = dr["ParentCode"].ToString();
                en.MenuName = dr["MenuName"].ToString();
                en.MenuTip = dr["MenuTip"].ToString();
                en.LinkUrl = dr["LinkUrl"].ToString();
                en.RelateCode = dr["RelateCode"].ToString();
                en.OrderNum = dr["OrderNum"] == DBNull.Value ? 0 : Convert.ToInt32(dr["OrderNum"]);
                en.Type = dr["Type"] == DBNull.Value ? 0 : Convert.ToInt32(dr["Type"]);
                en.IsOpen = dr["IsOpen"] == DBNull.Value ? 1 : Convert.ToInt32(dr["IsOpen"]);
                en.Deving = dr["Deving"] == DBNull.Value ? 0 : Convert.ToInt32(dr["Deving"]);
                en.CanAgent = dr["CanAgent"] == DBNull.Value ? 0 : Convert.ToInt32(dr["CanAgent"]);
                en.CanDel = dr["CanDel"] == DBNull.Value ? 1 : Convert.ToInt32(dr["CanDel"]);
                list.Add(en);
            }
            return list;
        }
    
        /// <summary>
        /// 打开表格 fc 的末级菜单所属的子系统代码（菜单代码的前 6 位），没有这样的菜单时为 null
        /// </summary>
        public static string GetSubSystemCode(string fc)
        {
            if (string.IsNullOrEmpty(fc)) return null;
            string menuCode = StaticSqlDbOperator.ExecuteScalarForNotNull(Common.FrameWorkSqlConnStr, string.Format(
                "SELECT TOP 1 MenuCode FROM EA_SystemMenu WHERE IsLastMenu=1 AND LinkUrl LIKE '%fc={0}%' ORDER BY MenuCode", fc.Replace("'", "''")));
            return menuCode.Length >= 6 ? menuCode.Substring(0, 6) : null;
        }

        /// <summary>
        /// 按编码取末级菜单（不存在返回 null）
        /// </summary>
        public static EnSystemMenuLast GetEntryByMenuCode(string menuCode)
        {
            if (string.IsNullOrEmpty(menuCode)) return null;
            return GetAll(menuCode).Find(delegate(EnSystemMenuLast m) { return m.MenuCode == menuCode; });
        }

        /// <summary>
        /// 开放（未关闭）的末级菜单
        /// </summary>
        public static EntityList<EnSystemMenuLast> GetOpened()
        {
            EntityList<EnSystemMenuLast> list = new EntityList<EnSystemMenuLast>();
            list.AddRange(GetAll("").FindAll(delegate(EnSystemMenuLast m) { return m.IsOpen != 0; }));
            return list;
        }

        /// <summary>
        /// 开发中的末级菜单编码（开发单位 isDeveloper 时为空：开发中的菜单对它可见）
        /// </summary>
        public static System.Collections.Generic.List<string> GetDevingLastMenuList(bool isDeveloper)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            if (isDeveloper) return list;
            foreach (EnSystemMenuLast m in GetAll(""))
                if (m.Deving == 1) list.Add(m.MenuCode);
            return list;
        }
    }
}
