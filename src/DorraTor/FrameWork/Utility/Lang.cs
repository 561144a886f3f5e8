using System;
using System.Web;
using DorraTor.EaLogin;

namespace DorraTor.FrameWork.Utility
{
    /// <summary>
    /// 多语言文字：按当前语言从语言字典（CO_Lang，经 DorraTor.EaLogin.LangCache 缓存）取键的文字，
    /// 字典中没有的键由 LangCache 记入字典并返回键中“_”后面的部分
    /// </summary>
    public static class Lang
    {
        /// <summary> 默认语言 </summary>
        private const string DefaultLang = "cn";

        /// <summary>
        /// 当前语言：浏览器首选语言的主标记（中文为 cn，其他如 en），没有请求或没有首选语言时为 cn
        /// </summary>
        public static string CurrentLangType
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context == null || context.Request.UserLanguages == null || context.Request.UserLanguages.Length == 0)
                    return DefaultLang;
                string first = context.Request.UserLanguages[0].Split(';')[0].Trim().ToLowerInvariant();
                int dash = first.IndexOf('-');
                if (dash != -1) first = first.Substring(0, dash);
                if (first.Length == 0 || first == "*" || first == "zh") return DefaultLang;
                return first;
            }
        }

        /// <summary>
        /// 取当前语言中键的文字；键记入字典时带上当前页面地址与其所属模块（地址的第一级目录）
        /// </summary>
        /// <param name="key">键，如 Com_保存失败（前缀_文字）</param>
        public static string Get(string key)
        {
            string pageUrl = "";
            string subs = "";
            HttpContext context = HttpContext.Current;
            if (context != null)
            {
                pageUrl = context.Request.Path;
                string[] parts = pageUrl.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 1) subs = parts[0].ToUpperInvariant();
            }
            return LangCache.Get(key, CurrentLangType, pageUrl, subs);
        }
    }
}
