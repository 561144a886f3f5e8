using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Xml;
using DorraTor.ClassLib;

namespace DorraTor.FrameWork.Utility
{
    /// <summary>
    /// 框架常量与配置（取自 web.config 的 appSettings 与 EA_Config 表）
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// 运行模式
        /// </summary>
        public enum RunType { NormalWeb, DebugWeb, Local, Remote, BD1, BD6, Mutil, DevelopersMode }

        /// <summary>
        /// 末级菜单的类型（EA_SystemMenu.Type，与页面的 type0/type1/type9 对应）：主菜单 0、关联菜单 1、隐藏菜单 9
        /// </summary>
        public const int Mode_MasterMenu = 0;
        public const int Mode_RelationMenu = 1;
        public const int Mode_HideMenu = 9;

        public const string CACHE_ALL_DEPARMENTS = "EAF_CACHE_ALL_DEPARMENTS";
        public const string CACHE_ALL_HR_USER = "EAF_CACHE_ALL_HR_USER";
        public const string CACHE_ALL_TREE_USER = "EAF_CACHE_ALL_TREE_USER";
        public const string CACHE_CANTGRANTTOSELFUNCSORMENUS = "EAF_CACHE_CANTGRANTTOSELFUNCSORMENUS";
        public const string CACHE_DEFAULT_FUNCTION = "EAF_CACHE_DEFAULT_FUNCTION";
        public const string CACHE_DEPT_TABLE = "EAF_CACHE_DEPT_TABLE";
        public const string CACHE_DEPT_TREE = "EAF_CACHE_DEPT_TREE";
        public const string CACHE_ORIGINAL_DEPARMENTS = "EAF_CACHE_ORIGINAL_DEPARMENTS";
        public const string CACHE_PURVIEW_SYSTEM_MENU = "EAF_CACHE_PURVIEW_SYSTEM_MENU";
        public const string CACHE_ROLE_TREE = "EAF_CACHE_ROLE_TREE";
        public const string CACHE_SYSTEM_MENU = "EAF_CACHE_SYSTEM_MENU";
        public const string CACHE_SYSTEM_MENU_LAST = "EAF_CACHE_SYSTEM_MENU_LAST";
        public const string CACHE_SYSTEM_ROOT = "EAF_CACHE_SYSTEM_ROOT";
        public const string CACHE_USER_GRANT_CONFIG = "EAF_CACHE_USER_GRANT_CONFIG";

        private static string Setting(string key, string defaultValue)
        {
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }

        /// <summary>
        /// 运行模式（appSettings 的 RunType）
        /// </summary>
        public static RunType Run
        {
            get { return (RunType)Enum.Parse(typeof(RunType), Setting("RunType", "Mutil"), true); }
        }
        /// <summary>
        /// 登录服务的 Remoting 地址；为空时在本进程内登录
        /// </summary>
        public static string TcpChannel { get { return Setting("TcpChannel", ""); } }
        public static string CookieName { get { return Setting("CookieName", "EAWebAdmin"); } }
        public static string DomainName { get { return Setting("DomainName", "DEFAULT"); } }
        public static string LoginKeyCauda { get { return Setting("LoginKeyCauda", ""); } }
        public static string SystemCode { get { return Setting("SystemCode", "EAF"); } }
        public static string SystemName { get { return Setting("SystemName", "企业应用平台"); } }
        public static string SiteName { get { return Setting("SiteName", SystemName); } }
        public static string FrameWorkRoot { get { return Setting("FrameWorkRoot", "/"); } }
        public static string FrameWorkUrl { get { return Setting("FrameWorkUrl", "/Default.aspx"); } }
        public static string LoginUrl { get { return Setting("LoginUrl", "/Login.aspx"); } }
        public static string LibUrl { get { return Setting("LibUrl", "/Lib/"); } }
        public static string HttpModuleXmlPath { get { return Setting("HttpModuleXmlPath", ""); } }
        public static string LoginDirectPath { get { return Setting("LoginDirectPath", ""); } }

        /// <summary>
        /// 客户端 IP
        /// </summary>
        public static string ClientIP
        {
            get
            {
                if (HttpContext.Current == null) return "0.0.0.0";
                HttpRequest request = HttpContext.Current.Request;
                return request.ServerVariables["HTTP_X_FORWARDED_FOR"] ?? request.UserHostAddress;
            }
        }

        /// <summary>
        /// 读取全局配置（IP 为 0.0.0.0 的 EA_Config）
        /// </summary>
        public static string GetValue(string key)
        {
            return GetValue("0.0.0.0", key);
        }
        /// <summary>
        /// 按 IP 读取配置（EA_spSystemConfigGet2）
        /// </summary>
        public static string GetValue(string ip, string key)
        {
            return InformTool.Cache.DBConfig.GetValue(ip, key);
        }
        /// <summary>
        /// 读取用户个人配置（EA_Config.Ip 存用户号）
        /// </summary>
        public static string GetValue2(string key, long userID)
        {
            return GetValue(userID.ToString(), key);
        }
        /// <summary>
        /// 保存用户个人配置
        /// </summary>
        public static void SetValue2(string key, string value, long userID)
        {
            SqlHelper.ExecuteNonQuery(Common.FrameWorkSqlConnStr, CommandType.Text,
                "IF EXISTS(SELECT 1 FROM EA_Config WHERE Ip=@ip AND [Key]=@key AND DN=@dn) UPDATE EA_Config SET Value=@value WHERE Ip=@ip AND [Key]=@key AND DN=@dn ELSE INSERT INTO EA_Config(Ip,[Key],Value,DN) VALUES(@ip,@key,@value,@dn)",
                new SqlParameter("@ip", userID.ToString()), new SqlParameter("@key", key), new SqlParameter("@value", value), new SqlParameter("@dn", Common.DN));
        }
        /// <summary>
        /// 删除用户个人配置
        /// </summary>
        public static void DeleteValue2(string key, long userID)
        {
            SqlHelper.ExecuteNonQuery(Common.FrameWorkSqlConnStr, CommandType.Text,
                "DELETE FROM EA_Config WHERE Ip=@ip AND [Key]=@key AND DN=@dn",
                new SqlParameter("@ip", userID.ToString()), new SqlParameter("@key", key), new SqlParameter("@dn", Common.DN));
        }

        /// <summary>
        /// 系统根地址 → 键（由全局 SystemRoot 配置生成）
        /// </summary>
        public static Dictionary<string, string> SystemRoot_UrlToKey
        {
            get
            {
                Dictionary<string, string> dict = HttpRuntime.Cache["EAF_SystemRoot_UrlToKey"] as Dictionary<string, string>;
                if (dict == null)
                {
                    dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string xml = GetValue("SystemRoot");
                    if (!string.IsNullOrEmpty(xml))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(xml);
                        foreach (XmlNode node in doc.SelectNodes("/roots/root"))
                        {
                            string url = node.Attributes["url"].InnerText;
                            if (!dict.ContainsKey(url)) dict.Add(url, node.Attributes["key"].InnerText);
                        }
                    }
                    HttpRuntime.Cache.Insert("EAF_SystemRoot_UrlToKey", dict, null, DateTime.Now.AddMinutes(10), System.Web.Caching.Cache.NoSlidingExpiration);
                }
                return dict;
            }
        }
    }
}
