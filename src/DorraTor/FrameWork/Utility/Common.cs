/*
 * Resolves connection strings and a few app settings from AppSettings once, in the static
 * constructor. A value that lacks the text "data source" in any letter case is taken as ciphertext
 * and passed to CryptoHelper.DES_Decrypt with the fixed key, while other values are used
 * unchanged. Missing secondary settings fall back to earlier-assigned strings, so the assignment
 * order matters.
 */
using System.Configuration;
using DorraTor.ClassLib;

namespace DorraTor.FrameWork.Utility
{
    /// <summary>
    /// 公共属性类
    /// </summary>
    public class Common
    {
        private static string _HRDataLinkHead;
        /// <summary>
        /// Always false as written, so the !_isEncrypted term in each test below holds.
        /// </summary>
        private static bool _isEncrypted = false;
        private static string  _cryptkey = "CRYPTKEY";
        public static string HRDataLinkHead
        {
            get
            {
                // A null or empty result from Const.GetValue is not kept, so the lookup repeats on
                // the next read.
                if (string.IsNullOrEmpty(_HRDataLinkHead))
                {
                    _HRDataLinkHead =Const.GetValue("HRDataLinkHead");
                }
                return _HRDataLinkHead;
            }
        }
        /// <summary>
        /// 当前域名
        /// </summary>
        public readonly static string DN;
        /// <summary>
        /// 消息中心
        /// </summary>
        public readonly static string IMUrl;
        /// <summary>
        /// Eap后台数据库连接字符串
        /// </summary>
        public readonly static string FrameWorkSqlConnStr;
        /// <summary>
        /// EA公共数据库
        /// </summary>
        public readonly static string EACommonConnStr;
        /// <summary>
        /// 业务数据库；留存多年
        /// </summary>
        public readonly static string DataSqlConnStr;
        /// <summary>
        /// 近期落地数据库
        /// </summary>
        public readonly static string HDSSqlConnStr;
        /// <summary>
        /// 日志库
        /// </summary>
        public readonly static string LogSqlConnStr;
        static Common()
        {
            // A missing DN becomes "0" and a missing Domain_IM an empty string, never null.
            DN = ConfigurationSettings.AppSettings["DN"] ?? "0";
            IMUrl = ConfigurationSettings.AppSettings["Domain_IM"] ?? "";

            FrameWorkSqlConnStr = (!_isEncrypted && ConfigurationSettings.AppSettings["FrameSqlConnStr"] != null
                && ConfigurationSettings.AppSettings["FrameSqlConnStr"].ToLower().IndexOf("data source")==-1) ? CryptoHelper.DES_Decrypt(ConfigurationSettings.AppSettings["FrameSqlConnStr"],_cryptkey) : ConfigurationSettings.AppSettings["FrameSqlConnStr"];
            // The ?? binds tighter than ?:, so FrameWorkSqlConnStr is used only when
            // CommonSqlConnStr is absent, which is why it must be assigned first.
            EACommonConnStr = (!_isEncrypted && ConfigurationSettings.AppSettings["CommonSqlConnStr"] != null
                && ConfigurationSettings.AppSettings["CommonSqlConnStr"].ToLower().IndexOf("data source")==-1) ? CryptoHelper.DES_Decrypt(ConfigurationSettings.AppSettings["CommonSqlConnStr"], _cryptkey) : ConfigurationSettings.AppSettings["CommonSqlConnStr"] ?? FrameWorkSqlConnStr;
            // There is no fallback here, so a missing DataSqlConnStr stays null and carries into
            // HDSSqlConnStr and LogSqlConnStr below.
            DataSqlConnStr = (!_isEncrypted && ConfigurationSettings.AppSettings["DataSqlConnStr"] != null
                 && ConfigurationSettings.AppSettings["DataSqlConnStr"].ToLower().IndexOf("data source")==-1) ? CryptoHelper.DES_Decrypt(ConfigurationSettings.AppSettings["DataSqlConnStr"], _cryptkey) : ConfigurationSettings.AppSettings["DataSqlConnStr"] ;
            HDSSqlConnStr = (!_isEncrypted && ConfigurationSettings.AppSettings["HDSSqlConnStr"] != null
                  && ConfigurationSettings.AppSettings["HDSSqlConnStr"].ToLower().IndexOf("data source")==-1) ? CryptoHelper.DES_Decrypt(ConfigurationSettings.AppSettings["HDSSqlConnStr"], _cryptkey) :  ConfigurationSettings.AppSettings["HDSSqlConnStr"] ?? DataSqlConnStr;
            // Unlike the others, this setting is never decrypted.
            LogSqlConnStr = ConfigurationSettings.AppSettings["LogSqlConnStr"] ?? DataSqlConnStr;
            // HRMSqlConnStr is a writable static field, so callers can replace this initial copy
            // of EACommonConnStr later.
            HRMSqlConnStr = EACommonConnStr;
        }
        public static string GetDecryptConnStr(string connstr)
        {
           // A null connstr throws NullReferenceException at ToLower; "Data Source=db1;..." is
           // returned as is, and any text without that phrase is decrypted.
           return connstr.ToLower().IndexOf("data source")==-1 ? CryptoHelper.DES_Decrypt(connstr, _cryptkey) : connstr;
        }
        /// <summary>
        /// 人人通内部数据访问连接字符串
        /// </summary>
        public static string HRMSqlConnStr;
    }
}
