using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 分类的选项（EA_ClassOption）
    /// </summary>
    public static class BizOption
    {
        /// <summary>
        /// 分类的选项（按编码排序，上级在前）；parentValue 不为空时只取它的下级（编码以它开头且不是它本身）
        /// </summary>
        public static List<EnOption> GetOptionList(EnClassConfig config, string parentValue)
        {
            string sql = "SELECT Value, Text, ParentValue FROM EA_ClassOption WHERE Type=@Type";
            if (!string.IsNullOrEmpty(parentValue))
                sql += " AND LEFT(Value, LEN(@ParentValue))=@ParentValue AND Value<>@ParentValue";
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr, sql + " ORDER BY Value",
                new SqlParameter[] { new SqlParameter("@Type", config.Type), new SqlParameter("@ParentValue", parentValue ?? "") });
            List<EnOption> list = new List<EnOption>();
            foreach (DataRow dr in dt.Rows)
            {
                EnOption en = new EnOption();
                en.Value = dr["Value"].ToString();
                en.Text = dr["Text"].ToString();
                en.ParentValue = dr["ParentValue"].ToString();
                if (en.ParentValue == parentValue) en.ParentValue = "";
                list.Add(en);
            }
            return list;
        }
    }
}
