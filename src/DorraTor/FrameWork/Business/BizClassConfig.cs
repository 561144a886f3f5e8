using System.Data;
using System.Data.SqlClient;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 分类权限的分类（EA_ClassConfig）
    /// </summary>
    public static class BizClassConfig
    {
        /// <summary>
        /// 按类型取分类，不存在时为 null
        /// </summary>
        public static EnClassConfig GetConfigByType(string type)
        {
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr,
                "SELECT Type, Name FROM EA_ClassConfig WHERE Type=@Type", new SqlParameter[] { new SqlParameter("@Type", type ?? "") });
            if (dt.Rows.Count == 0) return null;
            EnClassConfig en = new EnClassConfig();
            en.Type = dt.Rows[0]["Type"].ToString();
            en.Name = dt.Rows[0]["Name"].ToString();
            return en;
        }
    }
}
