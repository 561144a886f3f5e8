using System.Web;
using DorraTor.EaLogin;

namespace DorraTor.FrameWork.Utility
{
    /// <summary>
    /// 界面文字的语言字典（CO_Lang，经 LangCache 缓存；没有的键按需登记，显示“_”后的文字）
    /// </summary>
    public static class Lang
    {
        /// <summary>
        /// 按键取当前语言的文字；站点界面为中文（cn），与写入 CO_SMS 等表的 Lang 一致
        /// </summary>
        public static string Get(string key)
        {
            HttpContext context = HttpContext.Current;
            string pageUrl = context == null ? "" : context.Request.Path;
            return LangCache.Get(key, "cn", pageUrl, "");
        }
    }
}
