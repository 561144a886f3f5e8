using System;
using System.Data;
using System.Data.SqlClient;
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
        private static EnSystemMenuLast Fill(DataRow dr)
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
            return en;
        }

        /// <summary>
        /// menuCode 下的全部末级菜单（menuCode 为空取全部）
        /// </summary>
        public static EntityList<EnSystemMenuLast> GetAll(string menuCode)
        {
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr, string.Format(
                "SELECT * FROM EA_SystemMenu WHERE IsLastMenu=1 AND MenuCode LIKE '{0}%' ORDER BY OrderNum,MenuCode", (menuCode ?? "").Replace("'", "''")));
            EntityList<EnSystemMenuLast> list = new EntityList<EnSystemMenuLast>();
            foreach (DataRow dr in dt.Rows) list.Add(Fill(dr));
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
            DataRow dr = StaticSqlDbOperator.ExecSqlForDataRow(Common.FrameWorkSqlConnStr,
                "SELECT * FROM EA_SystemMenu WHERE IsLastMenu=1 AND MenuCode=@MenuCode",
                new SqlParameter[] { new SqlParameter("@MenuCode", menuCode ?? "") });
            return dr == null ? null : Fill(dr);
        }

        /// <summary>
        /// 添加末级菜单：1 成功，0 失败，-1 编码已被使用，-2 与非末级菜单重复，-3 上级菜单不存在，-4 上级菜单编码不足 6 位
        /// </summary>
        public static int Add(EnSystemMenuLast en)
        {
            string parentCode = en.ParentCode ?? "";
            string menuCode = parentCode + en.MenuCode;
            if (parentCode.Length < 6) return -4;
            if (BizSystemMenu.CountMenu(menuCode, true) > 0) return -1;
            if (BizSystemMenu.CountMenu(menuCode, false) > 0) return -2;
            if (BizSystemMenu.GetEntryByMenuCode(parentCode) == null) return -3;
            int rows = StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.FrameWorkSqlConnStr,
                "INSERT INTO EA_SystemMenu(MenuCode,ParentCode,MenuName,MenuTip,LinkUrl,OrderNum,Type,IsOpen,Deving,CanAgent,CanDel,IsLoading,RelateCode,IsLastMenu) VALUES(@MenuCode,@ParentCode,@MenuName,@MenuTip,@LinkUrl,@OrderNum,@Type,@IsOpen,@Deving,@CanAgent,@CanDel,0,@RelateCode,1)",
                Parameters(en, new SqlParameter("@MenuCode", menuCode), new SqlParameter("@ParentCode", parentCode)));
            BizSystemMenu.ClearCache();
            return rows > 0 ? 1 : 0;
        }

        /// <summary>
        /// 修改末级菜单（按 AutoCode；编码不变）
        /// </summary>
        public static void Update(EnSystemMenuLast en)
        {
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                "UPDATE EA_SystemMenu SET MenuName=@MenuName,MenuTip=@MenuTip,LinkUrl=@LinkUrl,OrderNum=@OrderNum,Type=@Type,IsOpen=@IsOpen,Deving=@Deving,CanAgent=@CanAgent,CanDel=@CanDel,RelateCode=@RelateCode WHERE AutoCode=@AutoCode AND IsLastMenu=1",
                Parameters(en, new SqlParameter("@AutoCode", en.AutoCode)));
            BizSystemMenu.ClearCache();
        }

        private static SqlParameter[] Parameters(EnSystemMenuLast en, params SqlParameter[] keys)
        {
            SqlParameter[] fields = {
                new SqlParameter("@MenuName", en.MenuName), new SqlParameter("@MenuTip", en.MenuTip), new SqlParameter("@LinkUrl", en.LinkUrl),
                new SqlParameter("@OrderNum", en.OrderNum), new SqlParameter("@Type", en.Type), new SqlParameter("@IsOpen", en.IsOpen),
                new SqlParameter("@Deving", en.Deving), new SqlParameter("@CanAgent", en.CanAgent), new SqlParameter("@CanDel", en.CanDel),
                new SqlParameter("@RelateCode", en.RelateCode ?? "") };
            SqlParameter[] all = new SqlParameter[fields.Length + keys.Length];
            fields.CopyTo(all, 0);
            keys.CopyTo(all, fields.Length);
            return all;
        }

        /// <summary>
        /// 删除末级菜单：1 成功，0 失败（不可删除或其下还有功能），9 不存在
        /// </summary>
        public static int Del(string menuCode)
        {
            EnSystemMenuLast en = GetEntryByMenuCode(menuCode);
            if (en == null) return 9;
            if (en.CanDel == 0 || BizSystemFunction.GetEntryListByMenuCode(menuCode).Count > 0) return 0;
            int rows = StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.FrameWorkSqlConnStr,
                "DELETE FROM EA_SystemMenu WHERE MenuCode=@MenuCode AND IsLastMenu=1",
                new SqlParameter[] { new SqlParameter("@MenuCode", menuCode) });
            BizSystemMenu.ClearCache();
            return rows > 0 ? 1 : 9;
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
