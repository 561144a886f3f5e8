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

        /// <summary>
        /// 取本单位某项业务的经办人设置（CO_Config，Type=2，Name 为业务代码，如 BaoWaiSettleAudit）。
        /// Value 形如 enabled=1;tip=1;persons=100001,100002;roles=ADM；未配置时不启用
        /// </summary>
        /// <param name="code">业务代码</param>
        public BizPerson GetBizPerson(string code)
        {
            BizPerson person = new BizPerson();
            foreach (string item in GetConfig(code).Split(';'))
            {
                int eq = item.IndexOf('=');
                if (eq <= 0) continue;
                string value = item.Substring(eq + 1).Trim();
                switch (item.Substring(0, eq).Trim().ToLowerInvariant())
                {
                    case "enabled": person.BEnabled = value == "1"; break;
                    case "tip": person.BTip = value == "1"; break;
                    case "persons": person.PersonsID = value; break;
                    case "roles": person.RolesID = value; break;
                }
            }
            return person;
        }
    }
}
