using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DorraTor.ClassLib;

namespace DorraTor.FrameWork.Utility
{
    /// <summary>
    /// 单位（ZZ_Unit），由 CorpCache 缓存
    /// </summary>
    public class Corp
    {
        /// <summary> 单位编号 </summary>
        public int ID { get; set; }
        /// <summary> 单位名称 </summary>
        public string Name { get; set; }
        /// <summary> 上级单位 </summary>
        public int PID { get; set; }
        /// <summary> 单位所在的域名服务器 </summary>
        public string domainname { get; set; }

        /// <summary>
        /// 取单位名称
        /// </summary>
        public static string GetCorpName(int corpID)
        {
            Corp corp = CorpCache.Get(corpID);
            return corp == null ? "" : corp.Name;
        }
        public static string GetCorpName(string corpID)
        {
            return GetCorpName(Convert.ToInt32(corpID));
        }

        /// <summary> 单位配置（CO_Config）的缓存值 </summary>
        private readonly Dictionary<string, string> _configs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 设置单位配置的缓存值（数据库由调用方保存）
        /// </summary>
        public void SetConfig(string name, int value)
        {
            lock (_configs) _configs[name] = value.ToString();
        }

        /// <summary>
        /// 清除单位配置的缓存值（配置在数据库中改过）
        /// </summary>
        public void RemoveConfig(string name)
        {
            lock (_configs) _configs.Remove(name);
        }

        /// <summary>
        /// 取单位剩余可发送的短信数（CO_SMSRemain，未充值为 0）
        /// </summary>
        public int GetSMSRemain()
        {
            object remain = SqlHelper.ExecuteScalar(Common.FrameWorkSqlConnStr, CommandType.Text,
                "SELECT Remain FROM CO_SMSRemain WHERE CorpID=@CorpID", new SqlParameter("@CorpID", ID));
            return remain == null || remain == DBNull.Value ? 0 : Convert.ToInt32(remain);
        }
    }
}
