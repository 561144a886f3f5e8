using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 周边分类（权限范围）的配置（EA_ClassConfig）
    /// </summary>
    public static class BizClassConfig
    {
        /// <summary>
        /// 按分类类型取配置（不存在返回 null）
        /// </summary>
        public static EnClassConfig GetConfigByType(string type)
        {
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT Type, Name, SelectUrl, Memo FROM EA_ClassConfig WHERE Type=@type",
                new SqlParameter[] { new SqlParameter("@type", type ?? "") });
            if (dt.Rows.Count == 0) return null;
            EnClassConfig en = new EnClassConfig();
            en.Type = dt.Rows[0]["Type"].ToString();
            en.Name = dt.Rows[0]["Name"].ToString();
            en.SelectUrl = dt.Rows[0]["SelectUrl"].ToString();
            en.Memo = dt.Rows[0]["Memo"].ToString();
            return en;
        }

        /// 全部分类的名称与类型
        /// </summary>
        public static List<EnClassConfig> GetAllNameTypeList()
        {
            List<EnClassConfig> list = new List<EnClassConfig>();
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr, "SELECT Name,Type FROM EA_ClassConfig ORDER BY AutoCode");
            foreach (DataRow dr in dt.Rows)
                list.Add(new EnClassConfig { Name = dr["Name"].ToString(), Type = dr["Type"].ToString() });
            return list;
        }
    }
}
