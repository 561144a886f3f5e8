/*
 * Builds a page that explains how a leader bonus is earned, from per-corporation config values and
 * the rule table ZXT_导师奖金分配规则. Page_Load reads the values from the ZXT_AverageMonthlySales,
 * ZXT_AverageMonthlyDevelop and ZXT_TiChenProportion keys. It renders the rule table and then
 * three worked scenarios, each with a deeper team. Each scenario computes team sales, gets a ratio
 * for that amount from ZXTManager.GetSalesmenBonusPercent, and shows your own commission plus a
 * leader bonus. Scenarios 2 and 3 subtract the direct subordinates' bonus using the previous
 * scenario's ratio, so the steps must run in order and share one reused StringBuilder.
 */
#pragma warning disable 1591

namespace ASP {
    using System.Web;
    using System.Web.Caching;
    using System.Web.Configuration;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Web.Services;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    
    
    /// <summary>
    /// IRequiresSessionState makes ASP.NET give this page read/write access to session state.
    /// </summary>
    public class zxtd_leaderbonusrule : DorraTor.WebAdmin.BasePage, System.Web.SessionState.IRequiresSessionState {
        
        protected global::System.Web.UI.WebControls.Label lblTichenProportion;
        
        protected global::System.Web.UI.WebControls.Label lblLeaderBonusLowest;
        
        protected global::System.Web.UI.WebControls.Label lblLeaderBonusHighest;
        
        protected global::System.Web.UI.WebControls.Label lblPriceType;
        
        protected global::System.Web.UI.WebControls.Literal ltBonusRule;
        
        protected global::System.Web.UI.WebControls.Literal ltSS1;
        
        protected global::System.Web.UI.WebControls.Literal ltIncome1;
        
        protected global::System.Web.UI.WebControls.Literal ltTS2;
        
        protected global::System.Web.UI.WebControls.Literal ltSS2;
        
        protected global::System.Web.UI.WebControls.Literal ltIncome2;
        
        protected global::System.Web.UI.WebControls.Label lblTeamMember;
        
        protected global::System.Web.UI.WebControls.Literal ltTS3;
        
        protected global::System.Web.UI.WebControls.Literal ltSS3;
        
        protected global::System.Web.UI.WebControls.Literal ltIncome3;
        
        /// <summary>
        /// Sn, Dn and TP hold the config values as decimals. Dn is used both as a multiplier in
        /// every formula and as the number of lettered rows drawn at each team level.
        /// </summary>
        protected decimal Sn;
        
        protected decimal Dn;
        
        protected decimal TP;
        
        /// <summary>
        /// Filled from the first and last rule rows and shown as percentages.
        /// </summary>
        protected decimal BTP_min;
        
        protected decimal BTP_max;
        
        /// <summary>
        /// Casts the context profile to DefaultProfile, so a profile of another type throws
        /// InvalidCastException.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::System.Web.HttpApplication ApplicationInstance {
            get {
                return this.Context.ApplicationInstance;
            }
        }
        
        #line hidden
        /// <summary>
        /// Hold the first Dn letters in upper and lower case; for example, Dn=3 gives "ABC" and
        /// "abc". They are built in Page_Load before any text that embeds them.
        /// </summary>
        protected string SubMember_U = "";
        
        protected string SubMember_L = "";
        
        /// <summary>
        /// Holds the letters A to Z; index i labels the i-th subordinate row.
        /// </summary>
        private string[] Arabic = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };
        
        protected void Page_Load(object sender, System.EventArgs e) {
            //读取企业级别的销售提成比例、月均销售额和月均发展会员数
            string TiChenProportion = DorraTor.FrameWork.Utility.CorpCache.Get(this.CorpID).GetConfig("ZXT_TiChenProportion");
            string AverageMonthlySales = DorraTor.FrameWork.Utility.CorpCache.Get(this.CorpID).GetConfig("ZXT_AverageMonthlySales");
            string AverageMonthlyDevelop = DorraTor.FrameWork.Utility.CorpCache.Get(this.CorpID).GetConfig("ZXT_AverageMonthlyDevelop");
            // Returns before any control is set, so the labels keep their markup content. Only TP
            // may be empty, and it falls back to 0. Non-numeric values make Convert.ToDecimal
            // throw FormatException.
            if (string.IsNullOrEmpty(AverageMonthlySales) || string.IsNullOrEmpty(AverageMonthlyDevelop)) { return; }
            this.TP = string.IsNullOrEmpty(TiChenProportion) ? 0m : Convert.ToDecimal(TiChenProportion);
            this.Sn = Convert.ToDecimal(AverageMonthlySales);
            this.Dn = Convert.ToDecimal(AverageMonthlyDevelop);
            StringBuilder ltStr = new StringBuilder();
            //获取奖金分配规则表
            DataTable dtLeaderBonusRule = QUALARA.Components.Database.StaticSqlDbOperator.ExecSqlForTable(string.Format("SELECT * FROM ZXT_导师奖金分配规则 WHERE CorpID={0} AND 下级销售额<>0 ORDER BY 编号", this.CorpID));
            // Also stops when no rule has a nonzero 下级销售额, because BTP_min and BTP_max index into
            // the rows.
            if (dtLeaderBonusRule == null || dtLeaderBonusRule.Rows.Count == 0) { return; }
            // The bound is a decimal, so a fractional Dn rounds the letter count up; for example,
            // Dn=2.5 runs i=0,1,2.
            for (int i = 0; i < this.Dn; i++)
            {
                this.SubMember_U += this.Arabic[i];
                this.SubMember_L += this.Arabic[i].ToLower();
            }
            //显示奖金分配规则
            foreach (DataRow dr in dtLeaderBonusRule.Rows)
            {
                // The ratio column is stored as a fraction and is multiplied by 100 only for
                // display.
                ltStr.AppendFormat("<tr><td>{0}</td><td>{1}%</td><td>{2}</td><td style='text-align:left;'>{3}</td></tr>", dr["下级销售额"], QUALARA.Components.Utility.CommonAPI.TrimEnd0((Convert.ToDecimal(dr["上级奖金比例"]) * 100)), dr["领导奖金"], dr["备注"]);
            }
            // Takes the first and last rows in 编号 order, so these are the lowest and highest
            // ratios only when the ratios rise with 编号.
            this.BTP_min = Convert.ToDecimal(dtLeaderBonusRule.Rows[0]["上级奖金比例"]);
            this.BTP_max = Convert.ToDecimal(dtLeaderBonusRule.Rows[dtLeaderBonusRule.Rows.Count - 1]["上级奖金比例"]);
            this.lblTichenProportion.Text = QUALARA.Components.Utility.CommonAPI.TrimEnd0(Convert.ToDecimal(this.TP) * 100) + "%";
            this.lblLeaderBonusLowest.Text = QUALARA.Components.Utility.CommonAPI.TrimEnd0(Convert.ToDecimal(this.BTP_min) * 100) + "%";
            this.lblLeaderBonusHighest.Text = QUALARA.Components.Utility.CommonAPI.TrimEnd0(Convert.ToDecimal(this.BTP_max) * 100) + "%";
            this.ltBonusRule.Text = ltStr.ToString();
            // Clears the builder so the next literal does not carry the rule rows.
            ltStr.Length = 0;
            //显示1的讲解
            this.ltSS1.Text = string.Format("{0}*{1}={2}元", this.Dn, this.Sn, this.Dn * this.Sn);
            // Scenario 1 has Dn members each selling Sn. With Sn=1000 and Dn=3, team sales are
            // 3000 and the income is Sn*TP + 3000*ratio1. The parts are shown rounded but the
            // total is shown unrounded.
            decimal SalesmenBonusPercent1 = DRASANEX.JXC.Lib.ZXTManager.GetSalesmenBonusPercent(dtLeaderBonusRule, this.Dn * this.Sn);
            this.ltIncome1.Text = string.Format("你自己销售提成+你的团队领导奖金={0}*{1}%+{2}*{3}%={4}+{5}={6}元", this.Sn, QUALARA.Components.Utility.CommonAPI.TrimEnd0(this.TP * 100), this.Dn * this.Sn, QUALARA.Components.Utility.CommonAPI.TrimEnd0(SalesmenBonusPercent1 * 100), Math.Round(this.Sn * this.TP), Math.Round(this.Dn * this.Sn * SalesmenBonusPercent1), QUALARA.Components.Utility.CommonAPI.TrimEnd0(this.Sn * this.TP + this.Dn * this.Sn * SalesmenBonusPercent1));
            // A rowspan of Dn lets the self cell and the plus sign span all subordinate rows.
            ltStr.AppendFormat("<table align=\"left\" style=\"display:block;\"><tr><td rowspan=\"{0}\">你的团队销售={1}（自己）</td><td rowspan=\"{0}\" style='padding:0 10px;'>+</td>", this.Dn, this.Sn);
            for (int i = 0; i < this.Dn; i++)
            {
                // The first subordinate cell closes the row opened above, and later ones open
                // their own row.
                if (i == 0) { ltStr.AppendFormat("<td>-----{0}{1}+{2}（{3}）</td></tr>", this.Arabic[i], this.Sn, this.Dn * this.Sn, this.SubMember_L); } else { ltStr.AppendFormat("<tr><td>-----{0}{1}+{2}（{3}）</td></tr>", this.Arabic[i], this.Sn, this.Dn * this.Sn, this.SubMember_L); }
            }
            ltStr.Append("</table>");
            this.ltTS2.Text = ltStr.ToString();
            ltStr.Length = 0;
            // Scenario 2 gives each subordinate Sn of their own plus a scenario-1 team:
            // 3*(1000+3000)=12000.
            this.ltSS2.Text = string.Format("{0}*({1}+{2})={3}元", this.Dn, this.Sn, this.Dn * this.Sn, this.Dn * (this.Sn + this.Dn * this.Sn));
            decimal SalesmenBonusPercent2 = DRASANEX.JXC.Lib.ZXTManager.GetSalesmenBonusPercent(dtLeaderBonusRule, this.Dn * (this.Sn + this.Dn * this.Sn));
            // Subtracts Dn times one subordinate's scenario-1 bonus: Dn*Dn*Sn*ratio1 = 9000*ratio1
            // in the example. Placeholder 11 is SubMember_U. The final total adds the rounded
            // commission to the rounded difference.
            this.ltIncome2.Text = string.Format("你自己销售提成+(你的整个团队领导奖金-你的直接下级{11}领导奖金)<div style='padding-left:48px;'>={0}*{1}%+({2}*{3}%-{4}*{5})={6}+({7}-{8})={6}+{9}={10}元</div>", this.Sn, QUALARA.Components.Utility.CommonAPI.TrimEnd0(this.TP * 100), this.Dn * (this.Sn + this.Dn * this.Sn), QUALARA.Components.Utility.CommonAPI.TrimEnd0(SalesmenBonusPercent2 * 100), this.Dn, Math.Round(this.Dn * this.Sn * SalesmenBonusPercent1), Math.Round(this.Sn * this.TP), Math.Round(this.Dn * (this.Sn + this.Dn * this.Sn) * SalesmenBonusPercent2), Math.Round(this.Dn * this.Dn * this.Sn * SalesmenBonusPercent1), Math.Round(this.Dn * (this.Sn + this.Dn * this.Sn) * SalesmenBonusPercent2 - this.Dn * this.Dn * this.Sn * SalesmenBonusPercent1), Math.Round(this.Sn * this.TP) + Math.Round(this.Dn * (this.Sn + this.Dn * this.Sn) * SalesmenBonusPercent2 - this.Dn * this.Dn * this.Sn * SalesmenBonusPercent1), this.SubMember_U);
            for (int i = 0; i < this.Dn; i++)
            {
                // Lists each letter with the lowercase group under it; for example, Dn=3 gives
                // "A(abc)B(abc)C(abc)".
                ltStr.AppendFormat("{0}({1})", this.Arabic[i], this.SubMember_L);
            }
            this.lblTeamMember.Text = ltStr.ToString();
            ltStr.Length = 0;
            // Uses the same layout as ltTS2, but each subordinate's team member now sells
            // Sn+Dn*Sn.
            ltStr.AppendFormat("<table align=\"left\" style=\"display:block;\"><tr><td rowspan=\"{0}\">你的团队销售={1}（自己）</td><td rowspan=\"{0}\" style='padding:0 10px;'>+</td>", this.Dn, this.Sn);
            for (int i = 0; i < this.Dn; i++)
            {
                if (i == 0) { ltStr.AppendFormat("<td>-----{0}{1}+{2}（{3}各{4}）</td></tr>", this.Arabic[i], this.Sn, this.Dn * (this.Sn + this.Dn * this.Sn), this.SubMember_L, this.Sn + this.Dn * this.Sn); } else { ltStr.AppendFormat("<tr><td>-----{0}{1}+{2}（{3}各{4}）</td></tr>", this.Arabic[i], this.Sn, this.Dn * (this.Sn + this.Dn * this.Sn), this.SubMember_L, this.Sn + this.Dn * this.Sn); }
            }
            ltStr.Append("</table>");
            this.ltTS3.Text = ltStr.ToString();
            ltStr.Length = 0;
            //显示3的讲解
            this.ltSS3.Text = string.Format("{0}*({1}+{2})={3}元", this.Dn, this.Sn, this.Dn * (this.Sn + this.Dn * this.Sn), this.Dn * (this.Sn + this.Dn * (this.Sn + this.Dn * this.Sn)));
            decimal SalesmenBonusPercent3 = DRASANEX.JXC.Lib.ZXTManager.GetSalesmenBonusPercent(dtLeaderBonusRule, this.Dn * (this.Sn + this.Dn * (this.Sn + this.Dn * this.Sn)));
            // Subtracts Dn times a subordinate's scenario-2 bonus, Dn*Dn*(Sn+Dn*Sn)*ratio2 =
            // 36000*ratio2 in the example. This is why SalesmenBonusPercent2 must already be
            // computed.
            this.ltIncome3.Text = string.Format("你自己销售提成+(你的整个团队领导奖金-你的直接下级{11}领导奖金)<div style='padding-left:48px;'>={0}*{1}%+({2}*{3}%-{4}*{5})={6}+({7}-{8})={6}+{9}={10}元</div>", this.Sn, QUALARA.Components.Utility.CommonAPI.TrimEnd0(this.TP * 100), this.Dn * (this.Sn + this.Dn * (this.Sn + this.Dn * this.Sn)), QUALARA.Components.Utility.CommonAPI.TrimEnd0(SalesmenBonusPercent3 * 100), this.Dn, Math.Round(this.Dn * (this.Sn + this.Dn * this.Sn) * SalesmenBonusPercent2), Math.Round(this.Sn * this.TP), Math.Round(this.Dn * (this.Sn + this.Dn * (this.Sn + this.Dn * this.Sn)) * SalesmenBonusPercent3), Math.Round(this.Dn * this.Dn * (this.Sn + this.Dn * this.Sn) * SalesmenBonusPercent2), Math.Round(this.Dn * (this.Sn + this.Dn * (this.Sn + this.Dn * this.Sn)) * SalesmenBonusPercent3 - this.Dn * this.Dn * (this.Sn + this.Dn * this.Sn) * SalesmenBonusPercent2), Math.Round(this.Sn * this.TP) + Math.Round(this.Dn * (this.Sn + this.Dn * (this.Sn + this.Dn * this.Sn)) * SalesmenBonusPercent3 - this.Dn * this.Dn * (this.Sn + this.Dn * this.Sn) * SalesmenBonusPercent2), this.SubMember_U);
        }
    }
}
#pragma warning restore 1591
