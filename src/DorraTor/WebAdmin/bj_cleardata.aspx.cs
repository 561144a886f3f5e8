/*
 * Wipes or resets one company's business data from an admin page and reports the outcome as plain
 * text. Page_Load sends requests with act=submit to submit, which builds SQL for the current
 * company, runs it through StaticSqlDbOperator and writes a success or failure message. Any other
 * request only loads the IsAccountOpen setting. getBizClearData supplies the shared batch of
 * transactional deletes that both clear modes include.
 */
namespace DorraTor.WebAdmin
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using DorraTor.FrameWork.Utility;
    using DorraTor.EaLogin;

    public class bj_cleardata :BasePage
    {
        /// <summary>
        /// Starts empty and is filled only on a normal page load, never on submit. It is protected
        /// so the page markup can read it.
        /// </summary>
        protected string IsAccountOpen = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            string actType = Request.QueryString["act"];
            // A missing act value is null, which falls to the default branch and renders the page
            // normally.
            switch (actType)
            {
                case "submit":
                    // The result string is the whole response body. Response.End stops the rest of
                    // the page from rendering, and in ASP.NET it ends the request by throwing, so
                    // the break after it is not reached in practice.
                    Response.Write(submit());
                    Response.End();
                    break;
                default:
                    init();
                    break;
            }
        }

        private void init()
        {
            // Reads the setting through the company ID held by the base page, not through EaUser
            // as submit does.
            IsAccountOpen = CorpCache.Get(base.CorpID).GetConfig("IsAccountOpen");
        }

        private string submit()
        {
            // Stays false for any type other than "0" or "1", including a missing type, so those
            // requests get the failure message without touching the database.
            bool result = false;
            string type = Request.QueryString["type"];
            // Every statement is scoped to this company ID. It is an int, so the formatted SQL
            // holds only digits, for example CorpID=42.
            int corpid = EaUser.Instance.CorpID;

            // Type "1" clears transactional data but keeps master rows: SBI_备件信息 parts survive
            // with 库存 and 已使用数量 set to 0.
            if (type == "1")
            {
                List<string> sql = new List<string>();

                sql.Add(getBizClearData());
                // Runs after the batch from getBizClearData, because the list order becomes the
                // statement order once joined.
                sql.Add(string.Format("UPDATE {0} SET 库存=0,已使用数量=0 WHERE CorpID={1}", "SBI_备件信息", corpid));  //获取该公司的ID，别的公司不能扣减
                // The list holds two items: the already joined batch and the update. Joining them
                // with ";" again gives one command string that goes to the database in a single
                // call.
                result = QUALARA.Components.Database.StaticSqlDbOperator.ExecSqlCommand(string.Join(";", sql.ToArray()));
            }
            else if (type == "0")
            {
                // Type "0" deletes the company's master data first (customers, parts, warehouses,
                // locations, users and appliances), then appends the same transactional batch that
                // type "1" uses.
                List<string> sql = new List<string>();
                sql.Add(string.Format("DELETE FROM CRM_客户联系人 WHERE CorpID={0}", corpid));
                sql.Add(string.Format("DELETE FROM CRM_客户信息 WHERE CorpID={0}", corpid));
                sql.Add(string.Format("DELETE FROM SBI_备件信息 WHERE CorpID={0}", corpid));
                sql.Add(string.Format("DELETE FROM SBI_仓库信息 WHERE CorpID={0}", corpid));
                sql.Add(string.Format("DELETE FROM SBI_服务单信息 WHERE CorpID={0}", corpid));
                sql.Add(string.Format("DELETE FROM SBI_库位信息 WHERE CorpID={0}", corpid));
                sql.Add(string.Format("DELETE FROM SBI_套件明细 WHERE CorpID={0}", corpid));
                sql.Add(string.Format("DELETE FROM SBI_用户电器信息 WHERE CorpID={0}", corpid));
                sql.Add(string.Format("DELETE FROM SBI_用户信息 WHERE CorpID={0}", corpid));
                sql.Add(string.Format("DELETE FROM SBI_组合机信息 WHERE CorpID={0}", corpid));
                // Placed last, so the master-data deletes above run before the transactional ones.
                sql.Add(getBizClearData());
                result = QUALARA.Components.Database.StaticSqlDbOperator.ExecSqlCommand(string.Join(";", sql.ToArray()));
            }
            // The outcome depends only on the boolean from ExecSqlCommand. No row counts or error
            // details reach the caller.
            if (result)
            {
                return "操作成功";
            }
            else
            {
                return "操作失败";
            }
        }


        /// <summary>
        /// 业务数据清分
        /// </summary>
        /// <returns></returns>
        private string getBizClearData()
        {
            // Reads the company ID again, so it matches the one submit used only if
            // EaUser.Instance still returns the same user.
            int corpid = EaUser.Instance.CorpID;
            List<string> sqll = new List<string>();
            // Must run before CO_MsgTip is deleted, because the subquery finds its IDs through
            // CO_MsgTip rows. If the order were reversed, the read records would match nothing and
            // stay behind.
            sqll.Add(string.Format("DELETE FROM CO_MsgTipRead WHERE ID IN(SELECT ID FROM CO_MsgTip WHERE CorpID={0})", corpid));
            sqll.Add(string.Format("DELETE FROM CO_MsgTip WHERE CorpID={0}", corpid));
            // The four-part name reaches another SQL Server database through a linked server.
            // Engineer rows are kept and only their balances are zeroed.
            sqll.Add(string.Format("UPDATE LS_EAF.shfw_eaf.dbo.SBE_工程师 SET 押金余额=0,临时额度=0 WHERE CorpID={0}", corpid));
            // Matches on 录入单位 rather than CorpID, and keeps model rows whose 状态 is 1.
            sqll.Add(string.Format("DELETE FROM LS_EAF.shfw_eaf.dbo.SBI_电器型号 WHERE 录入单位={0} AND 状态<>1", corpid));
            sqll.Add(string.Format("DELETE FROM SBI_用户电器信息 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SBI_用户信息 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SBI_组合机信息 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_对冲应付账款 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_对冲应收账款 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_付款单 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_工程师领用配件押金 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_工程师押金期初余额 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_公司员工期初余额 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_供货商押金 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_供货商押金期初余额 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_借款管理 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_其它收入 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_其它收入明细 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_收款单 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_往来单位期初余额 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_押金管理 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_一般费用 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_一般费用明细 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_银行现金存取 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM CW_银行账户间转账 WHERE CorpID={0}", corpid));
            // Resets balances to their opening value instead of zero. With the transfer and
            // deposit records deleted above, each account returns to where it started.
            sqll.Add(string.Format("UPDATE CW_银行账户 SET 账户余额=期初余额 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SBJ_备件订购单 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SBJ_备件订购单明细 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SBJ_备件领用临时额度申请 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SBJ_补库配件申请 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SBJ_出库单 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SBJ_出库单明细 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SBJ_服务单领用 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SBJ_服务单入库 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SBJ_旧件返库申请 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SBJ_入库单 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SBJ_入库单明细 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SBJ_新件退料申请 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCK_备件库存状况 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCK_服务单工程师库存 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCK_工程师调拨单 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCK_工程师旧件库存 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCK_工程师旧件盘点单 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCK_工程师旧件盘点明细 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCK_工程师库存盘点单 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCK_工程师库存盘点明细 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCK_工程师新件库存 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCK_旧件库存状况 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCK_旧件盘点单 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCK_旧件盘点明细 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCK_库存盘点单 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCK_库存盘点明细 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_备件模糊申请 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_工单费用 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_工单附件 WHERE CorpID={0}", corpid));
            // Like the message reads above, this must come before the SGD_工单回访 delete, since its
            // rows are found only through visit IDs that still exist.
            sqll.Add(string.Format("DELETE FROM SGD_工单回访选项值 WHERE 回访 IN(SELECT ID FROM SGD_工单回访 WHERE CorpID={0})", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_工单回访 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_工单交单 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_工单派工 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_工单配件申请 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_工单配件使用 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_工单审核 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_工单收单 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_工单收单明细 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_工单信息 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_工单信息修改 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_进程反馈 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_特殊申请 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_维修旧件登记 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_用户投诉 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SGD_正负激励 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM STAT_工程师出库配件明细对账 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM STAT_工程师押金对账 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM STAT_供货商往来配件明细对账 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM STAT_供货商押金对账 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCW_工厂结算导入表 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCW_工单结算表 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCW_工程师月度收入统计 WHERE CorpID={0}", corpid));
            sqll.Add(string.Format("DELETE FROM SCW_信息员月度收入统计 WHERE CorpID={0}", corpid));
            // Returns one semicolon-separated string. For corpid 42 it begins "DELETE FROM
            // CO_MsgTipRead WHERE ID IN(SELECT ID FROM CO_MsgTip WHERE CorpID=42);DELETE FROM
            // CO_MsgTip WHERE CorpID=42".
            return string.Join(";", sqll.ToArray());
        }
    }
}
