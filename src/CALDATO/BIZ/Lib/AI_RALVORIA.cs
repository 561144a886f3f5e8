/*
 * Static hooks that run after reimbursement and stock-check records are saved or deleted. They
 * stamp a document number onto the current user's detail rows, route a self-purchased parts
 * reimbursement either to a reminder for approvers or to automatic approval, and clear the
 * reimbursement number from work-order part rows. Each method runs its SQL on the caller's
 * DbOperator and builds it with string.Format. The current corp and user come from
 * EaUser.Instance.
 */
using System;
using System.Collections.Specialized;
using QUALARA.Components.Database;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin;

namespace CALDATO.BIZ.Lib
{
    /// <summary>
    /// 工程师系统后台业务逻辑辅助类
    /// </summary>
    public class AI_RALVORIA
    {
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubling each single quote (O'Brien becomes O''Brien) keeps the value inside its
            // quoted SQL literal; null stays null and string.Format renders it as empty.
            return value == null ? null : value.Replace("'", "''");
        }

        #region  工程师库存盘点

        /// <summary>
        /// 自动回填单号
        /// </summary>
        /// <param name="objDB"></param>
        /// <param name="nv"></param>
        /// <returns></returns>
        public static bool RALVORIANewPartsStockCheck_Add(DbOperator objDB, NameValueCollection nv)
        {
            string sqlCommand = "";
            bool bOper = true;
            EaUser eu = EaUser.Instance;
            // Only rows whose number is still null and that belong to this corp and user are
            // stamped, so details entered before the header was saved pick up its number.
            sqlCommand = string.Format("UPDATE SCK_工程师库存盘点明细 SET 单号='{0}' WHERE 单号 IS NULL AND CorpID={1} AND UserID={2}", EscapeSql(nv["单号"]), eu.CorpID, eu.UserID);
            // Zero affected rows, for example a header with no pending details, makes the method
            // return false.
            bOper = objDB.ExecSqlCommandForAffectRow(sqlCommand) > 0;
            if (!bOper) return false;

            return bOper;
        }

        #endregion

        #region  旧件盘点单

        /// <summary>
        /// 自动回填单号
        /// </summary>
        /// <param name="objDB"></param>
        /// <param name="nv"></param>
        /// <returns></returns>
        public static bool RALVORIAOldPartsStockCheck_Add(DbOperator objDB, NameValueCollection nv)
        {
            string sqlCommand = "";
            bool bOper = true;
            EaUser eu = EaUser.Instance;
            // Works like the new-parts version, but on the old-parts detail table.
            sqlCommand = string.Format("UPDATE SCK_工程师旧件盘点明细 SET 单号='{0}' WHERE 单号 IS NULL AND CorpID={1} AND UserID={2}", EscapeSql(nv["单号"]), eu.CorpID, eu.UserID);
            bOper = objDB.ExecSqlCommandForAffectRow(sqlCommand) > 0;
            if (!bOper) return false;

            return bOper;
        }

        #endregion

        #region  自购件报销

        /// <summary>
        /// 自动审批 并向指定角色发送提醒
        /// </summary>
        /// <param name="objDB"></param>
        /// <param name="nv"></param>
        /// <returns></returns>
        public static bool ZGJBaoXiao_Add(DbOperator objDB, NameValueCollection nv)
        {
            bool bOper = true;
            EaUser eu = EaUser.Instance;
            // The approval settings are looked up per corp under the key "ZGJBaoXiaoApproval".
            BizPerson bp = CorpCache.Get(eu.CorpID).GetBizPerson("ZGJBaoXiaoApproval");
            if (bp.BEnabled)
            {
                // With tips off, or with no persons and no roles set, nothing is written and the
                // method returns true.
                if (bp.BTip && (!string.IsNullOrEmpty(bp.PersonsID) || !string.IsNullOrEmpty(bp.RolesID)))
                {
                    int iTipID = MsgTip.InsertTip_Some(MsgTip.TipType.PersonalOA, eu.CorpID, bp.PersonsID, null, bp.RolesID, "自购件报销审批", string.Format("报销人：{0}，报销金额：{1}", nv["收款人"], nv["报销金额"]), "<BIZ>/hdgrid/hdgrid.aspx?fc=CW_ZGJBaoXiaoApproval");
                    // A tip id of zero or less leaves the record untouched and still returns true.
                    if (iTipID > 0)
                    {
                        bOper = objDB.ExecSqlCommand(string.Format("UPDATE CW_自购件报销 SET TipID={0} WHERE 单号='{1}'", iTipID, EscapeSql(nv["单号"])));
                        if (!bOper) return false;
                    }
                }
            }
            else
            {
                // When approval is disabled, the record is marked approved by the system, with the
                // local time as the approval time.
                bOper = objDB.ExecSqlCommand(string.Format("UPDATE CW_自购件报销 SET 审批结果=1,审批意见='同意付款',审批人='自动审批',审批时间='{0}',状态=5 WHERE 单号='{1}'", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), EscapeSql(nv["单号"])));
                if (!bOper) return false;
            }

            return bOper;
        }

        /// <summary>
        /// 自动清除关联记录的报销单号
        /// </summary>
        /// <param name="objDB"></param>
        /// <param name="keyWhere"></param>
        /// <returns></returns>
        public static bool ZGJBaoXiao_Del(DbOperator objDB, string keyWhere)
        {
            // Renaming the column in the delete filter, so 单号='X' becomes 报销单号='X', matches the
            // usage rows that reference the deleted reimbursement.
            return objDB.ExecSqlCommand(string.Format("UPDATE SGD_工单配件使用 SET 报销单号=NULL WHERE {0}", keyWhere.Replace("单号", "报销单号")));
        }

        #endregion

    }
}
