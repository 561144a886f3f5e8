using System;
using System.Collections.Generic;
using System.Web;
using DorraTor.WebAdmin.Entity;

namespace InformTool.Cache
{
    /// <summary>
    /// 缓存的字典变量
    /// </summary>
    public static class DictionaryVar
    {
        /// <summary>
        /// 全局系统根地址（键 → 根），取自 SystemRoot 配置，缓存 10 分钟
        /// </summary>
        public static Dictionary<string, EnSystemRoot> SystemRootXmlDict
        {
            get
            {
                const string cacheKey = "InformTool.SystemRootXmlDict";
                Dictionary<string, EnSystemRoot> dict = HttpRuntime.Cache[cacheKey] as Dictionary<string, EnSystemRoot>;
                if (dict == null)
                {
                    dict = DBConfig.GetSystemRoot();
                    HttpRuntime.Cache.Insert(cacheKey, dict, null, DateTime.Now.AddMinutes(10), System.Web.Caching.Cache.NoSlidingExpiration);
                }
                return dict;
            }
        }
    }
}
