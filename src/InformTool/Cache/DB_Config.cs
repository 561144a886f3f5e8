/*
 * Resolves URL templates against system roots that are stored as XML in a configuration table.
 * UrlTrans URL-encodes query values and swaps the first angle-bracketed tag for the matching
 * root's Url from DictionaryVar.SystemRootXmlDict. GetSystemRoot builds a key-to-root dictionary
 * by parsing the XML that GetValue reads through a stored procedure.
 */
using System;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Web;
using QUALARA.Components.ClassLib;
using QUALARA.Components.Database;
using InformTool.Entity;
using DorraTor.WebAdmin.Entity;

namespace InformTool.Cache
{
    public class DBConfig
    {
        /// <summary>
        /// 根据传入的地址格式化网址
        /// </summary> 
        public static string UrlTrans(string url)
        {
            if (url.IndexOf("?") != -1)
            {
                // Matches a name=value pair that starts with ?, # or &, where the value runs up to
                // the next &; for "a.aspx?q=x y&p=1" it yields "?q=x y" and "&p=1".
                System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("(\\?|#|&)[\\w]+=([^&]*)");
                System.Text.RegularExpressions.MatchCollection urlParas = reg.Matches(url);
                foreach (System.Text.RegularExpressions.Match m in urlParas)
                {
                    // Keeps the "=" together with the raw value so that the replacement below can
                    // find it.
                    string tempStrs = m.Value.Substring(m.Value.IndexOf("="));
                    // Replace acts on every occurrence of "=value" anywhere in the url, and then
                    // turns every plus sign in the result into a space.
                    url = url.Replace(tempStrs, "=" + HttpUtility.UrlEncodeUnicode(tempStrs.Substring(1))).Replace("+", " ");
                }
            }

            System.Text.RegularExpressions.Regex reg1 = new System.Text.RegularExpressions.Regex("\\<(?<data>[^\\>]+)\\>");
            System.Text.RegularExpressions.Match m1 = reg1.Match(url);
            if (m1.Success)
            {
                // The tag is upper-cased before the lookup, so dictionary keys must be upper case
                // to match.
                string tag = m1.Groups["data"].ToString().ToUpper();
                EnSystemRoot model = new EnSystemRoot();
                Dictionary<string, EnSystemRoot> systemRootDict = DictionaryVar.SystemRootXmlDict;
                if (systemRootDict != null && systemRootDict.ContainsKey(tag))
                {
                    model = systemRootDict[tag];
                }
                if (model != null)
                {
                    return url.Replace("<" + tag + ">", model.Url);
                }
            }
            return url;
        }

        public static Dictionary<string, EnSystemRoot> GetSystemRoot()
        {
            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, external DTDs and entities in the stored XML are not fetched.
            xmldoc.XmlResolver = null;
            Dictionary<string, EnSystemRoot> systemRootDict = new Dictionary<string, EnSystemRoot>();
            // LoadXml throws on the empty string that GetValue returns when the lookup finds
            // nothing or fails.
            xmldoc.LoadXml(GetValue("0.0.0.0", "SystemRoot"));
            XmlNodeList xnlist = xmldoc.SelectNodes("/roots/root");
            foreach (XmlNode node in xnlist)
            {
                EnSystemRoot model = new EnSystemRoot();
                // Each root element needs key, name and url attributes, or the attribute access
                // fails.
                model.Key = node.Attributes["key"].InnerText;
                model.Name = node.Attributes["name"].InnerText;
                model.Url = node.Attributes["url"].InnerText;
                // Add throws on a duplicate key.
                systemRootDict.Add(model.Key, model);
            }
            return systemRootDict;
        }
        public static string GetValue(string ip, string key)
        {
            string cmdText = "[EA_spSystemConfigGet2]";
            SqlParameter[] paras =
            {
                 new SqlParameter("@ip",ip),              
                 new SqlParameter("@key",key),
                 new SqlParameter("@dn",DorraTor.FrameWork.Utility.Common.DN)
             };
            SqlDataReader reader;
            try
            {
                reader = DorraTor.ClassLib.SqlHelper.ExecuteReader(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, System.Data.CommandType.StoredProcedure, cmdText, paras);
                using (reader)
                {
                    if (reader.Read())
                    {
                        // Only the value column of the first row is read.
                        return reader["value"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so any failure ends in the empty-string return
                // below.
                string str = ex.ToString();
            }
            return string.Empty;
        }
    }
}
