using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using QUALARA.Components.Database;
using System.Data;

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
        private int? _smsRemain;

        /// <summary>
        /// 取单位的业务设置（CO_Config Type=2），没有时为空串；读过的值缓存在本对象中
        /// </summary>
        public string GetConfig(string name)
        {
            lock (_configs)
            {
                string value;
                if (_configs.TryGetValue(name, out value)) return value;
                value = StaticSqlDbOperator.ExecuteScalarForNotNull("SELECT Value FROM CO_Config WHERE Type=2 AND CorpID=@CorpID AND Name=@Name",
                    new SqlParameter[] { new SqlParameter("@CorpID", ID), new SqlParameter("@Name", name) });
                _configs[name] = value;
                return value;
            }
        }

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
        /// 剩余可发短信数（系统短信猫），首次读取时取自 SMS_短信余额
        /// </summary>
        public int SMSRemain
        {
            get
            {
                if (!_smsRemain.HasValue)
                {
                    string remain = StaticSqlDbOperator.ExecuteScalarForNotNull("SELECT 剩余条数 FROM SMS_短信余额 WHERE CorpID=@CorpID",
                        new SqlParameter[] { new SqlParameter("@CorpID", ID) });
                    _smsRemain = string.IsNullOrEmpty(remain) ? 0 : Convert.ToInt32(remain);
                }
                return _smsRemain.Value;
            }
            set { _smsRemain = value; }
        }

        /// <summary>
        /// 取剩余可发短信数
        /// </summary>
        public int GetSMSRemain()
        {
            return SMSRemain;
        }

        /// <summary>
        /// 把剩余可发短信数写入 SMS_短信余额
        /// </summary>
        public void SaveSMSRemain()
        {
            StaticSqlDbOperator.ExecSqlCommandForAffectRow("IF EXISTS(SELECT 1 FROM SMS_短信余额 WHERE CorpID=@CorpID) UPDATE SMS_短信余额 SET 剩余条数=@剩余条数 WHERE CorpID=@CorpID ELSE INSERT INTO SMS_短信余额(CorpID,剩余条数)VALUES(@CorpID,@剩余条数)",
                new SqlParameter[] { new SqlParameter("@CorpID", ID), new SqlParameter("@剩余条数", SMSRemain) });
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
