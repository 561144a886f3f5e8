using System;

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
    
        /// <summary>
        /// 取本单位的业务设置（CO_Config），没有时为空串
        /// </summary>
        public string GetConfig(string name)
        {
            return QUALARA.Components.Database.StaticSqlDbOperator.ExecuteScalarForNotNull(Common.HDSSqlConnStr, string.Format(
                "SELECT [Value] FROM CO_Config WHERE Name='{0}' AND CorpID={1}", (name ?? "").Replace("'", "''"), ID));
        }
    }
}
