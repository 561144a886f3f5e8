/*
 * Maps root keys to URLs from an XML configuration of /roots/root elements carrying key, name and
 * url attributes, and rewrites menu link URLs with that map. GetXmlDict picks the source. In Mutil
 * run mode with a non-zero CorpID, it reads the default configuration and caches it for seven days
 * under one fixed key. In every other case, it reads the current user's configuration on each call
 * without caching. Key and URL lookups both go through GetXmlDict, and UrlTrans and UrlToKey build
 * on those lookups.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data.SqlClient;
using System.Data;
using DorraTor.WebAdmin.Entity;
using System.Web;
using DorraTor.ClassLib;
using DorraTor.EaLogin;
using System.Text.RegularExpressions;
using DorraTor.FrameWork.Utility;

namespace DorraTor.WebAdmin
{
    public class SystemRootConfig
    {
        #region 通过key来获取Url

        /// <summary>
        /// 通过key来获取Url
        /// </summary>
        public static EnSystemRoot GetRootConfigByKey(string key)
        {
            Dictionary<string, EnSystemRoot> dict = GetXmlDict();

            // An unknown key returns a fresh EnSystemRoot instead of null, so UrlTrans's null
            // check passes and the entity's default Url is used.
            if (dict != null && dict.ContainsKey(key))
            {
                return dict[key];
            }

            return new EnSystemRoot();
        }
        #endregion

        /// <summary>
        /// 通过Url来获取配置
        /// </summary>
        public static EnSystemRoot GetRootConfigByUrl(string url)
        {
            Dictionary<string, EnSystemRoot> dict = GetXmlDict();

            if (dict != null)
            {
                // Linear scan returning the first root whose Url equals url exactly and
                // case-sensitively; null when none matches.
                foreach (string key in dict.Keys)
                {
                    if (url == dict[key].Url)
                        return dict[key];
                }
                return null;
            }
            return null;
        }
        #region 加载配置文件

        /// <summary>
        /// 加载配置文件
        /// </summary>
        public static Dictionary<string, EnSystemRoot> GetXmlDict()
        {
            if (Const.Run == Const.RunType.Mutil)
            {
                int corpID = EaUser.Instance.CorpID;
                // Corporation 0 reads the per-user configuration on each call and never touches
                // the cache.
                if (corpID == 0)
                {
                    return GetSystemRoot(false);
                }
                else
                {
                    // The key has no corporation part, so all non-zero corporations share one
                    // cached default map.
                    string cacheKey = Const.CACHE_SYSTEM_ROOT;
                    if (System.Web.HttpContext.Current.Cache[cacheKey] == null)
                    {
                        Dictionary<string, EnSystemRoot> dict = GetSystemRoot(true);
                        System.Web.HttpContext.Current.Cache.Insert(cacheKey, dict, null, DateTime.Now.AddDays(7), TimeSpan.Zero);
                        return dict;
                    }
                    else return System.Web.HttpContext.Current.Cache[cacheKey] as Dictionary<string, EnSystemRoot>;
                }
            }
            else return GetSystemRoot(false);
        }

        /// <summary>
        /// 加载配置文件
        /// </summary>
        /// <param name="isDefault">是否读取默认配置文件</param>
        public static Dictionary<string, EnSystemRoot> GetSystemRoot(bool isDefault)
        {
            XmlDocument xmldoc = new XmlDocument();
            Dictionary<string, EnSystemRoot> dict = new Dictionary<string, EnSystemRoot>();
            // isDefault selects the shared default entry; otherwise the value is looked up for the
            // current user ID.
            xmldoc.LoadXml(isDefault ? Const.GetValue("0.0.0.0", "SystemRoot") :
                Const.GetValue2("SystemRoot", EaUser.Instance.UserID));

            XmlNodeList xmlNodeRoots = xmldoc.SelectNodes("/roots/root");

            EnSystemRoot enSystemRoot;

            foreach (XmlNode xmlNodeRoot in xmlNodeRoots)
            {
                enSystemRoot = new EnSystemRoot();

                // Every root needs key, name and url attributes; a missing one throws, and so does
                // a repeated key in Add.
                enSystemRoot.Key = xmlNodeRoot.Attributes["key"].InnerText;
                enSystemRoot.Name = xmlNodeRoot.Attributes["name"].InnerText;
                enSystemRoot.Url = xmlNodeRoot.Attributes["url"].InnerText;
                dict.Add(enSystemRoot.Key, enSystemRoot);
            }

            return dict;
        }
        #endregion

        #region URL转换方法

        /// <summary>
        /// URL转换方法
        /// </summary>
        public static string UrlTrans(string url)
        {
            if (url.IndexOf("@UID") != -1)
                url = url.Replace("@UID", EaUser.Instance.UserID.ToString());
            if (url.IndexOf("?") != -1)
            {
                // Matches each name=value pair after ?, # or &, and replaces the value with its
                // UrlEncodeUnicode form (e.g. "?n=中" becomes "?n=%u4e2d"). It then turns every "+"
                // in the whole URL back into a space, and Replace hits every occurrence of the
                // matched "=value" text.
                Regex rg = new Regex(@"(\?|#|&)[\w]+=([^&]*)");
                MatchCollection mc = rg.Matches(url);
                foreach (Match m in mc)
                {
                    string str = m.Value.Substring(m.Value.IndexOf("="));
                    url = url.Replace(str, "=" + HttpUtility.UrlEncodeUnicode(str.Substring(1))).Replace("+", " ");
                }
            }
            // Only the first <KEY> placeholder is replaced; the key is upper-cased first, so
            // "<crm>/a.aspx" looks up "CRM" and swaps "<crm>" for that root's Url.
            Regex regex = new Regex(@"\<(?<data>[^\>]+)\>");

            Match m1 = regex.Match(url);
            if (m1.Success)
            {
                string key = m1.Groups["data"].ToString().ToUpper();

                EnSystemRoot m2 = new EnSystemRoot();
                m2 = GetRootConfigByKey(key);

                if (m2 != null)
                {
                    return url.Replace(m1.Value, m2.Url);
                }
            }
            return url;

        }
        /// <summary>
        /// Reverse of GetRootConfigByKey: returns the key of the root whose Url matches exactly, or
        /// null when none does.
        /// </summary>
        public static string UrlToKey(string url)
        {
            EnSystemRoot enSystemRoot = new EnSystemRoot();
            enSystemRoot = GetRootConfigByUrl(url);

            if (enSystemRoot != null)
            {
                return enSystemRoot.Key;
            }

            return null;
        }
        #endregion

    }
}
