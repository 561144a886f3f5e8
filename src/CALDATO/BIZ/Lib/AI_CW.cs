using System;
using System.Data;
using System.Data.SqlClient;
using QUALARA.Components.Database;

namespace CALDATO.BIZ.Lib
{
    /// <summary>
    /// 财务：工单结算
    /// </summary>
    public class AI_CW
    {
        /// <summary>
        /// 在调用方的事务中结算一个工单：审核通过（工单状态 14、审核通过 1）的工单写入 SCW_工单结算表
        /// （劳务费 + 三级审核通过的工单费用为结算金额，保外工单另记收费金额），结算状态置 3（待交单、待收单），
        /// 工单状态置 16（已结算）。已结算的工单只在 again 为 true 时重新结算（先删去原结算行）；
        /// 工单不存在、未审核通过或已结算而不重算时不做任何事。
        /// </summary>
        /// <param name="gdh">工单号</param>
        /// <param name="again">是否重新结算已结算的工单</param>
        /// <param name="objDB">调用方的数据库操作（可在其事务中）</param>
        public static void WOSettle2(string gdh, bool again, DbOperator objDB)
        {
            DataRow odr = objDB.ExecSqlForDataRow(string.Format(
                "SELECT 工单状态,审核通过,工程师编号,工程师,劳务费,收费金额,保修类型,CorpID FROM SGD_工单信息 WHERE 工单号='{0}'", gdh.Replace("'", "''")));
            if (odr == null) return;
            int state = odr["工单状态"] == DBNull.Value ? 0 : Convert.ToInt32(odr["工单状态"]);
            bool settled = objDB.CheckExistRecord("SCW_工单结算表", string.Format("工单号='{0}'", gdh.Replace("'", "''")));
            if (again)
            {
                if (!settled && state != 16) return;
            }
            else
            {
                if (settled || state != 14 || Convert.ToString(odr["审核通过"]) != "1") return;
            }

            decimal labour = odr["劳务费"] == DBNull.Value ? 0 : Convert.ToDecimal(odr["劳务费"]);
            decimal expense = Convert.ToDecimal(objDB.ExecuteScalar(string.Format(
                "SELECT ISNULL(SUM(费用金额),0) FROM SGD_工单费用 WHERE 工单号='{0}' AND 状态=5", gdh.Replace("'", "''"))) ?? 0);
            //保外工单（保修类型 1）由工程师向用户收费
            decimal charge = Convert.ToString(odr["保修类型"]) == "1" && odr["收费金额"] != DBNull.Value ? Convert.ToDecimal(odr["收费金额"]) : 0;

            string cmdSql = (settled ? string.Format("DELETE FROM SCW_工单结算表 WHERE 工单号='{0}';", gdh.Replace("'", "''")) : "") +
                "INSERT INTO SCW_工单结算表(工单号,工程师编号,工程师,劳务费,费用金额,收费金额,结算金额,结算状态,是否结算工资,结算时间,CorpID)" +
                "VALUES(@工单号,@工程师编号,@工程师,@劳务费,@费用金额,@收费金额,@结算金额,3,0,GETDATE(),@CorpID);" +
                "UPDATE SGD_工单信息 SET 工单状态=16,结算状态=3,是否结算工资=0 WHERE 工单号=@工单号";
            SqlParameter[] odp = new SqlParameter[]
            {
                new SqlParameter("@工单号", gdh),
                new SqlParameter("@工程师编号", odr["工程师编号"]),
                new SqlParameter("@工程师", odr["工程师"]),
                new SqlParameter("@劳务费", labour),
                new SqlParameter("@费用金额", expense),
                new SqlParameter("@收费金额", charge),
                new SqlParameter("@结算金额", labour + expense),
                new SqlParameter("@CorpID", odr["CorpID"])
            };
            objDB.ExecSqlCommand(cmdSql, odp);
        }
    }
}
