using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using DorraTor.WebAdmin.Entity;
using InformTool.Entity;
using QUALARA.Components.Database;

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
        /// <summary>
        /// 系统发送邮箱（代码 → 邮箱），取自 COS_EmailSet，缓存 10 分钟
        /// </summary>
        public static Dictionary<string, EmailSet> EmailSet
        {
            get
            {
                return Cached("InformTool.EmailSet", delegate
                {
                    Dictionary<string, EmailSet> dict = new Dictionary<string, EmailSet>(StringComparer.OrdinalIgnoreCase);
                    foreach (DataRow row in StaticSqlDbOperator.ExecSqlForTable(DorraTor.FrameWork.Utility.Common.EACommonConnStr, "SELECT 编号,代码,邮件地址,显示名,帐户,密码,发送服务器,发送端口 FROM COS_EmailSet").Rows)
                        dict[row["代码"].ToString()] = ToEmailSet(row);
                    return dict;
                });
            }
        }

        /// <summary>
        /// 邮件功能模板（功能代码 → 模板），取自 COS_EmailFunction，缓存 10 分钟
        /// </summary>
        public static Dictionary<string, EmailFunction> EmailFunction
        {
            get
            {
                return Cached("InformTool.EmailFunction", delegate
                {
                    Dictionary<string, EmailFunction> dict = new Dictionary<string, EmailFunction>(StringComparer.OrdinalIgnoreCase);
                    foreach (DataRow row in StaticSqlDbOperator.ExecSqlForTable(DorraTor.FrameWork.Utility.Common.EACommonConnStr, "SELECT 编号,功能代码,邮件标题,内容模板,是否来自网页,是否启用 FROM COS_EmailFunction").Rows)
                    {
                        EmailFunction ef = new EmailFunction();
                        ef.编号 = Convert.ToInt32(row["编号"]);
                        ef.功能代码 = row["功能代码"].ToString();
                        ef.邮件标题 = row["邮件标题"].ToString();
                        ef.内容模板 = row["内容模板"].ToString();
                        ef.是否来自网页 = ToInt(row["是否来自网页"]);
                        ef.是否启用 = ToInt(row["是否启用"]);
                        dict[ef.功能代码] = ef;
                    }
                    return dict;
                });
            }
        }

        /// <summary>
        /// 短信功能模板（功能代码 → 模板），取自 COS_SMFunction，缓存 10 分钟
        /// </summary>
        public static Dictionary<string, SMFunction> SMFunction
        {
            get
            {
                return Cached("InformTool.SMFunction", delegate
                {
                    Dictionary<string, SMFunction> dict = new Dictionary<string, SMFunction>(StringComparer.OrdinalIgnoreCase);
                    foreach (DataRow row in StaticSqlDbOperator.ExecSqlForTable(DorraTor.FrameWork.Utility.Common.EACommonConnStr, "SELECT 编号,功能代码,发送者,内容模板,是否启用 FROM COS_SMFunction").Rows)
                    {
                        SMFunction sf = new SMFunction();
                        sf.编号 = Convert.ToInt32(row["编号"]);
                        sf.功能代码 = row["功能代码"].ToString();
                        sf.发送者 = row["发送者"].ToString();
                        sf.内容模板 = row["内容模板"].ToString();
                        sf.是否启用 = ToInt(row["是否启用"]);
                        dict[sf.功能代码] = sf;
                    }
                    return dict;
                });
            }
        }

        /// <summary>
        /// 按编号取发送邮箱（OA_EmailSMTPSet，个人或单位的），不存在时返回 null
        /// </summary>
        public static EmailSet GetEmailSet(string smtpID)
        {
            long id;
            if (!long.TryParse(smtpID, out id)) return null;
            DataRow row = StaticSqlDbOperator.ExecSqlForDataRow(DorraTor.FrameWork.Utility.Common.DataSqlConnStr, "SELECT 编号,邮件地址,显示名,帐户,密码,发送服务器,发送端口 FROM OA_EmailSMTPSet WHERE 编号=@编号", new SqlParameter[] { new SqlParameter("@编号", id) });
            return row == null ? null : ToEmailSet(row);
        }

        /// <summary>
        /// 取单位的发送邮箱（OA_EmailSMTPSet 类型=1），未设置时返回 null
        /// </summary>
        public static EmailSet GetEmailSetByCorp(int corpID)
        {
            DataRow row = StaticSqlDbOperator.ExecSqlForDataRow(DorraTor.FrameWork.Utility.Common.DataSqlConnStr, "SELECT 编号,邮件地址,显示名,帐户,密码,发送服务器,发送端口 FROM OA_EmailSMTPSet WHERE 类型=1 AND CorpID=@CorpID", new SqlParameter[] { new SqlParameter("@CorpID", corpID) });
            return row == null ? null : ToEmailSet(row);
        }

        private static EmailSet ToEmailSet(DataRow row)
        {
            EmailSet es = new EmailSet();
            es.编号 = Convert.ToInt32(row["编号"]);
            if (row.Table.Columns.Contains("代码")) es.代码 = row["代码"].ToString();
            es.邮件地址 = row["邮件地址"].ToString();
            es.显示名 = row["显示名"].ToString();
            es.帐户 = row["帐户"].ToString();
            es.密码 = row["密码"].ToString();
            es.发送服务器 = row["发送服务器"].ToString();
            es.发送端口 = ToInt(row["发送端口"]);
            if (es.发送端口 == 0) es.发送端口 = 25;
            return es;
        }

        private static int ToInt(object value)
        {
            int i;
            return int.TryParse(Convert.ToString(value), out i) ? i : 0;
        }

        private static T Cached<T>(string cacheKey, Func<T> load) where T : class
        {
            T value = HttpRuntime.Cache[cacheKey] as T;
            if (value == null)
            {
                value = load();
                HttpRuntime.Cache.Insert(cacheKey, value, null, DateTime.Now.AddMinutes(10), System.Web.Caching.Cache.NoSlidingExpiration);
            }
            return value;
        }
    }
}
