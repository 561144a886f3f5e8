using System.Collections.Generic;
using System.Data;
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
