/*
 * Shows one system notice. Page_Load reads an integer id from the query string, fetches the
 * matching EA_SystemNews row, and fills the title, content and header literals along with the
 * NoticeTitle string.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DorraTor.FrameWork.Utility;
using DorraTor.FrameWork.Business;
using System.Data.OleDb;
using System.Web.SessionState;
using QUALARA.Components.Database;
using System.Data.SqlClient;

namespace DorraTor.FrameWork.Web
{
    public class NoticeManage_NoticeView : PageBase, IRequiresSessionState
    {
        protected Literal ltTitle;
        protected Literal ltTypeName;
        protected Literal ltHead;
        protected Literal ltContent;
        protected Literal ltPZ;

        /// <summary>
        /// Stays empty unless a valid id is given; then it becomes the notice title plus " - " and
        /// Const.SystemName.
        /// </summary>
        protected string NoticeTitle = "";

		protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile) this.Context.Profile; } }
		protected System.Web.HttpApplication ApplicationInstance { get { return this.Context.ApplicationInstance; } }

        #region 初始化
        protected void Page_Load(object sender, EventArgs e)
        {
            int id;
            // A missing or non-numeric id returns at once, leaving every literal and NoticeTitle
            // at its default; only the parsed int is formatted into the query below.
            if (!int.TryParse(Request.QueryString["id"], out id))
            {
                return;
            }
            DataRow dr = StaticSqlDbOperator.ExecSqlForDataRow(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr, string.Format("SELECT * FROM EA_SystemNews WHERE AutoCode={0}", id));
            this.NoticeTitle = dr["Title"].ToString() + " - " + Const.SystemName;

            ltTitle.Text = dr["Title"].ToString();
            // The stored content goes into the literal unchanged, so any markup in that column
            // renders as markup.
            ltContent.Text = dr["Content"].ToString();

            StringBuilder sbHead = new StringBuilder();

            // The publisher and the time are each added only when their column is non-empty; the
            // time is shown as yyyy-MM-dd HH:mm:ss on a 24-hour clock.
            sbHead.Append("<div class='' style='color:#393939;'>");
            if (!string.IsNullOrEmpty(dr["RealName"].ToString()))
            {
                sbHead.Append("发布人：" + dr["RealName"] + "&nbsp;&nbsp;");
            }
            if (!string.IsNullOrEmpty(dr["AddTime"].ToString()))
            {
                sbHead.Append("发布时间：<i>" + Convert.ToDateTime(dr["AddTime"]).ToString("yyyy-MM-dd HH:mm:ss") + "</i>&nbsp;&nbsp;");
            }
            sbHead.Append("</div>");
            ltHead.Text = sbHead.ToString();
        }
        #endregion

    }

}
