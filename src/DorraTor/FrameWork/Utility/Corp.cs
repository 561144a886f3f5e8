using System;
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

        /// <summary>
        /// 取本单位的业务配置（CO_Config，Type=2）；未配置时返回空串
        /// </summary>
        /// <param name="name">配置名，如 SYS_ServiceDistrictID</param>
        public string GetConfig(string name)
        {
            object value = SqlHelper.ExecuteScalar(Common.DataSqlConnStr, CommandType.Text,
                "SELECT TOP 1 Value FROM CO_Config WHERE CorpID=@CorpID AND Type=2 AND Name=@Name ORDER BY ID",
                new SqlParameter("@CorpID", ID), new SqlParameter("@Name", name));
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }
    }
}
