using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using Partner.Util.Generic;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 系统菜单（EA_SystemMenu 中的系统与各级菜单，不含末级菜单）及个人的系统设置
    /// </summary>
    public static class BizSystemMenu
    {
        /// <summary>
        /// 所有非末级菜单（缓存；同一编码总是同一个实体；上级在下级之前）
        /// </summary>
        private static List<EnSystemMenu> AllMenus
        {
            get
            {
                List<EnSystemMenu> list = HttpRuntime.Cache[Const.CACHE_SYSTEM_MENU] as List<EnSystemMenu>;
                if (list == null)
                {
                    list = new List<EnSystemMenu>();
                    DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                        "SELECT * FROM EA_SystemMenu WHERE ISNULL(IsLastMenu,0)=0 ORDER BY LEN(MenuCode),OrderNum,MenuCode");
                    foreach (DataRow dr in dt.Rows) list.Add(Fill(dr));
                    HttpRuntime.Cache.Insert(Const.CACHE_SYSTEM_MENU, list, null, DateTime.Now.AddMinutes(30), System.Web.Caching.Cache.NoSlidingExpiration);
                }
                return list;
            }
        }

        private static EnSystemMenu Fill(DataRow dr)
        {
            EnSystemMenu en = new EnSystemMenu();
            en.AutoCode = Convert.ToInt32(dr["AutoCode"]);
            en.MenuCode = dr["MenuCode"].ToString();
            en.ParentCode = dr["ParentCode"].ToString();
            en.MenuName = dr["MenuName"].ToString();
            en.MenuTip = dr["MenuTip"].ToString();
            en.LinkUrl = dr["LinkUrl"].ToString();
            en.OrderNum = dr["OrderNum"] == DBNull.Value ? 0 : Convert.ToInt32(dr["OrderNum"]);
            en.Type = dr["Type"] == DBNull.Value ? 0 : Convert.ToInt32(dr["Type"]);
            en.CanDel = dr["CanDel"] == DBNull.Value ? 1 : Convert.ToInt32(dr["CanDel"]);
            en.Deving = dr["Deving"] == DBNull.Value ? 0 : Convert.ToInt32(dr["Deving"]);
            en.IsLoading = dr["IsLoading"] == DBNull.Value ? 0 : Convert.ToInt32(dr["IsLoading"]);
            return en;
        }

        /// <summary>
        /// 按编码取菜单
        /// </summary>
        public static EnSystemMenu GetEntryByMenuCode(string menuCode)
        {
            return AllMenus.Find(delegate(EnSystemMenu m) { return m.MenuCode == menuCode; });
        }

        /// <summary>
        /// 取菜单列表：onlySystem 时只取系统（3 位编码），否则取 menuCode 下的全部非末级菜单（上级在前）
        /// </summary>
        public static EntityList<EnSystemMenu> GetList(string menuCode, bool onlySystem)
        {
            EntityList<EnSystemMenu> list = new EntityList<EnSystemMenu>();
            foreach (EnSystemMenu m in AllMenus)
            {
                if (onlySystem ? m.MenuCode.Length == 3 : m.MenuCode.StartsWith(menuCode ?? ""))
                    list.Add(m);
            }
            if (!onlySystem)
            {
                // 上级在前（按层级，同层按排序号）：页面按顺序生成树节点，子节点要加到已生成的上级上
                List<EnSystemMenu> sorted = new List<EnSystemMenu>(list);
                sorted.Sort(delegate(EnSystemMenu x, EnSystemMenu y)
                {
                    int c = x.MenuCode.Length.CompareTo(y.MenuCode.Length);
                    if (c == 0) c = x.OrderNum.CompareTo(y.OrderNum);
                    return c != 0 ? c : string.CompareOrdinal(x.MenuCode, y.MenuCode);
                });
                list.Clear();
                list.AddRange(sorted);
            }
            return list;
        }

        /// <summary>
        /// 当前登录用户有权限的系统，各系统后跟其下有权限的一级菜单（6 位编码）
        /// </summary>
        public static EntityList<EnSystemMenu> GetFirstMenuList()
        {
            EaUser ea = EaUser.Instance;
            EntityList<EnSystemMenu> list = new EntityList<EnSystemMenu>();
            foreach (EnSystemMenu m in GetList("", true))
            {
                DataTable sub = DorraTor.WebAdmin.Purview.Instance.GetUserPurviewSubMenuByMenuCode(ea.UserID, ea.AgentUserID, m.MenuCode);
                if (sub == null || sub.Rows.Count == 0) continue;
                list.Add(m);
                foreach (DataRow dr in sub.Rows)
                {
                    EnSystemMenu first = GetEntryByMenuCode(dr["MenuCode"].ToString());
                    if (first != null) list.Add(first);
                }
            }
            return list;
        }

        /// <summary>
        /// 用户的系统及其最后点击的菜单（LastMenuCode = 常用菜单/管理菜单）
        /// </summary>
        public static List<EnSystemMenu> GetUserList(long userID)
        {
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                string.Format("SELECT SystemCode,MenuCode FROM EA_UserLastMenu WHERE UserID={0}", userID));
            List<EnSystemMenu> list = new List<EnSystemMenu>();
            foreach (EnSystemMenu m in GetFirstMenuList())
            {
                if (m.MenuCode.Length != 3) continue;
                DataRow[] rows = dt.Select(string.Format("SystemCode='{0}'", m.MenuCode));
                EnSystemMenu en = new EnSystemMenu();
                en.MenuCode = m.MenuCode;
                en.MenuName = m.MenuName;
                en.LastMenuCode = rows.Length > 0 ? rows[0]["MenuCode"].ToString() : "";
                list.Add(en);
            }
            return list;
        }

        /// <summary>
        /// 单位可用的系统（开放的系统）
        /// </summary>
        public static List<string> GetUserPurviewSystemList(int corpID)
        {
            List<string> list = new List<string>();
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT MenuCode FROM EA_SystemMenu WHERE LEN(MenuCode)=3 AND ISNULL(IsOpen,1)=1");
            foreach (DataRow dr in dt.Rows) list.Add(dr["MenuCode"].ToString());
            return list;
        }

        /// <summary>
        /// 用户的系统排序（逗号分隔的系统编码）
        /// </summary>
        public static string GetUserOrderedSystemList(long userID)
        {
            return StaticSqlDbOperator.GetDataList(Common.FrameWorkSqlConnStr,
                string.Format("SELECT SystemCode FROM EA_UserSystemOrder WHERE UserID={0} ORDER BY OrderNum", userID));
        }

        /// <summary>
        /// 保存用户的系统排序
        /// </summary>
        public static void SaveUserOrderedSystemList(long userID, string orderedList)
        {
            List<string> sql = new List<string>();
            sql.Add(string.Format("DELETE FROM EA_UserSystemOrder WHERE UserID={0}", userID));
            int i = 0;
            foreach (string code in orderedList.Split(','))
            {
                if (code.Length == 3)
                    sql.Add(string.Format("INSERT INTO EA_UserSystemOrder(UserID,SystemCode,OrderNum) VALUES({0},'{1}',{2})", userID, code.Replace("'", "''"), i++));
            }
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr, string.Join(";", sql.ToArray()));
        }

        /// <summary>
        /// 工作台首页显示的系统数（默认 8）
        /// </summary>
        public static int GetUserDefaultShowSystemNum(long userID)
        {
            string num = StaticSqlDbOperator.ExecuteScalarForNotNull(Common.FrameWorkSqlConnStr,
                string.Format("SELECT ShowSystemNum FROM EA_UserSystemConfig WHERE UserID={0}", userID));
            return num == "" ? 8 : Convert.ToInt32(num);
        }

        /// <summary>
        /// 保存工作台首页显示的系统数
        /// </summary>
        public static void SaveShowSystemNum(long userID, int num)
        {
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr, string.Format(
                "IF EXISTS(SELECT 1 FROM EA_UserSystemConfig WHERE UserID={0}) UPDATE EA_UserSystemConfig SET ShowSystemNum={1} WHERE UserID={0} ELSE INSERT INTO EA_UserSystemConfig(UserID,ShowSystemNum) VALUES({0},{1})",
                userID, num));
        }

        /// <summary>
        /// 保存用户在某系统最后点击的菜单
        /// </summary>
        public static void SaveUserSystemLastMenus(long userID, string systemCode, string menuCode)
        {
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr, string.Format(
                "IF EXISTS(SELECT 1 FROM EA_UserLastMenu WHERE UserID={0} AND SystemCode='{1}') UPDATE EA_UserLastMenu SET MenuCode='{2}' WHERE UserID={0} AND SystemCode='{1}' ELSE INSERT INTO EA_UserLastMenu(UserID,SystemCode,MenuCode) VALUES({0},'{1}','{2}')",
                userID, systemCode.Replace("'", "''"), menuCode.Replace("'", "''")));
        }

        /// <summary>
        /// 权限分类中的系统（"*" 为全部系统；codeList 为空时没有系统）
        /// </summary>
        public static EntityList<EnSystemMenu> GetSystemList(IList<string> codeList)
        {
            EntityList<EnSystemMenu> list = new EntityList<EnSystemMenu>();
            if (codeList == null) return list;
            foreach (EnSystemMenu m in GetList("", true))
            {
                if (codeList.Contains("*") || codeList.Contains(m.MenuCode))
                    list.Add(m);
            }
            return list;
        }
        /// <summary>
        /// 开发中的菜单编码（开发单位 isDeveloper 时为空：开发中的菜单对它可见）
        /// </summary>
        public static List<string> GetDevingMenuList(bool isDeveloper)
        {
            List<string> list = new List<string>();
            if (isDeveloper) return list;
            foreach (EnSystemMenu m in AllMenus)
                if (m.Deving == 1) list.Add(m.MenuCode);
            return list;
        }

        /// <summary>
        /// 组可授权的菜单（EA_GroupMenuGrant）
        /// </summary>
        public static List<EnSystemMenu> GetMenuListFromGroup(string groupCode)
        {
            List<string> codes = new List<string>();
            foreach (DataRow dr in StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT MenuCode FROM EA_GroupMenuGrant WHERE GroupCode=@groupCode",
                new SqlParameter[] { new SqlParameter("@groupCode", groupCode ?? "") }).Rows)
                codes.Add(dr["MenuCode"].ToString());
            return AllMenus.FindAll(delegate(EnSystemMenu m) { return codes.Contains(m.MenuCode); });
        }

        /// <summary>
        /// 清除系统菜单缓存（调用 ClearSystemMenu.asmx 服务的 ClearMenuCache）
        /// </summary>
        internal static void ClearCache()
        {
            new global::ClearSystemMenu().ClearMenuCache();
        }

        /// <summary>
        /// 编码为 menuCode 的菜单行数（lastMenu：末级菜单，否则非末级菜单）
        /// </summary>
        internal static int CountMenu(string menuCode, bool lastMenu)
        {
            return Convert.ToInt32(StaticSqlDbOperator.ExecuteScalar(Common.FrameWorkSqlConnStr,
                "SELECT COUNT(*) FROM EA_SystemMenu WHERE MenuCode=@MenuCode AND ISNULL(IsLastMenu,0)=@IsLastMenu",
                new SqlParameter[] { new SqlParameter("@MenuCode", menuCode), new SqlParameter("@IsLastMenu", lastMenu ? 1 : 0) }));
        }

        /// <summary>
        /// 添加菜单（ParentCode 为空时添加系统）：1 成功，0 失败（上级菜单不存在），-1 编码已被使用，-2 与末级菜单重复
        /// </summary>
        public static int Add(EnSystemMenu en)
        {
            string parentCode = en.ParentCode ?? "";
            string menuCode = parentCode + en.MenuCode;
            if (CountMenu(menuCode, false) > 0) return -1;
            if (CountMenu(menuCode, true) > 0) return -2;
            if (parentCode != "" && GetEntryByMenuCode(parentCode) == null) return 0;
            int rows = StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.FrameWorkSqlConnStr,
                "INSERT INTO EA_SystemMenu(MenuCode,ParentCode,MenuName,MenuTip,LinkUrl,OrderNum,Type,IsOpen,Deving,CanAgent,CanDel,IsLoading,IsLastMenu) VALUES(@MenuCode,@ParentCode,@MenuName,@MenuTip,@LinkUrl,@OrderNum,@Type,1,@Deving,0,@CanDel,0,0)",
                new SqlParameter[] {
                    new SqlParameter("@MenuCode", menuCode), new SqlParameter("@ParentCode", parentCode == "" ? "0" : parentCode),
                    new SqlParameter("@MenuName", en.MenuName), new SqlParameter("@MenuTip", en.MenuTip), new SqlParameter("@LinkUrl", en.LinkUrl),
                    new SqlParameter("@OrderNum", en.OrderNum), new SqlParameter("@Type", en.Type), new SqlParameter("@Deving", en.Deving), new SqlParameter("@CanDel", en.CanDel) });
            ClearCache();
            return rows > 0 ? 1 : 0;
        }

        /// <summary>
        /// 修改菜单（按 AutoCode；编码不变）
        /// </summary>
        public static void Update(EnSystemMenu en)
        {
            StaticSqlDbOperator.ExecSqlCommand(Common.FrameWorkSqlConnStr,
                "UPDATE EA_SystemMenu SET MenuName=@MenuName,MenuTip=@MenuTip,LinkUrl=@LinkUrl,OrderNum=@OrderNum,Type=@Type,CanDel=@CanDel,Deving=@Deving WHERE AutoCode=@AutoCode AND ISNULL(IsLastMenu,0)=0",
                new SqlParameter[] {
                    new SqlParameter("@MenuName", en.MenuName), new SqlParameter("@MenuTip", en.MenuTip), new SqlParameter("@LinkUrl", en.LinkUrl),
                    new SqlParameter("@OrderNum", en.OrderNum), new SqlParameter("@Type", en.Type), new SqlParameter("@CanDel", en.CanDel),
                    new SqlParameter("@Deving", en.Deving), new SqlParameter("@AutoCode", en.AutoCode) });
            ClearCache();
        }

        /// <summary>
        /// menuCode 下是否还有菜单或末级菜单
        /// </summary>
        internal static bool HasChildren(string menuCode)
        {
            return Convert.ToInt32(StaticSqlDbOperator.ExecuteScalar(Common.FrameWorkSqlConnStr,
                "SELECT COUNT(*) FROM EA_SystemMenu WHERE LEFT(MenuCode,LEN(@MenuCode))=@MenuCode AND LEN(MenuCode)>LEN(@MenuCode)",
                new SqlParameter[] { new SqlParameter("@MenuCode", menuCode) })) > 0;
        }

        /// <summary>
        /// 删除菜单：1 成功，0 失败（不可删除或其下还有菜单），9 不存在
        /// </summary>
        public static int Del(string menuCode)
        {
            EnSystemMenu en = string.IsNullOrEmpty(menuCode) ? null : GetEntryByMenuCode(menuCode);
            if (en == null) return 9;
            if (en.CanDel == 0 || HasChildren(menuCode)) return 0;
            int rows = StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.FrameWorkSqlConnStr,
                "DELETE FROM EA_SystemMenu WHERE MenuCode=@MenuCode AND ISNULL(IsLastMenu,0)=0",
                new SqlParameter[] { new SqlParameter("@MenuCode", menuCode) });
            ClearCache();
            return rows > 0 ? 1 : 9;
        }
    }
}
