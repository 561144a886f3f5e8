/*
 * Shows one organization unit's details on a read-only page. On the first request it reads the
 * ZZ_Unit row whose ID equals the inherited CorpID from the framework database, then copies its
 * columns into labels and a link. Postbacks skip the lookup and rely on the values the controls
 * kept from the first request.
 */
namespace DorraTor.FrameWork.Web
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Profile;
    using System.Web.SessionState;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using QUALARA.Components.Database;
    using DorraTor.FrameWork.Utility;
    using QUALARA;

    /// <summary>
    /// Implementing IRequiresSessionState gives the page read and write access to session state.
    /// </summary>
    public class Organ_UnitInfo : PageBase, IRequiresSessionState
    {
        protected Label Name;
        protected Label Tel;
        protected Label Fax;
        protected Label PostCode;
        protected Label City;
        protected Label Addr;
        protected Label WebSite;
        protected Label Email;
        protected Label KaiHuHang;
        protected Label BankAccount;
        protected Label Intro;
        protected HtmlAnchor hrefViewChart;

        /// <summary>
        /// The cast throws InvalidCastException if the configured profile is not a DefaultProfile.
        /// </summary>
        protected DefaultProfile Profile
        {
            get
            {
                return (DefaultProfile)this.Context.Profile;
            }
        }

        protected HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                DataRow dr = StaticSqlDbOperator.ExecSqlForDataRow(DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr,
                           string.Format("SELECT * FROM ZZ_Unit WHERE ID={0}", CorpID));

                // A column holding DBNull shows as empty text, because DBNull.ToString returns an
                // empty string.
                Name.Text = dr["Name"].ToString();
                Tel.Text = dr["Tel"].ToString();
                Fax.Text = dr["Fax"].ToString();
                PostCode.Text = dr["PostCode"].ToString();
                City.Text = dr["City"].ToString();
                Addr.Text = dr["Addr"].ToString();
                WebSite.Text = dr["WebSite"].ToString();
                Email.Text = dr["Email"].ToString();

                KaiHuHang.Text = dr["KaiHuHang"].ToString();
                BankAccount.Text = dr["BankAccount"].ToString();
                // The stored OrganChart value becomes the link target as it is, without any
                // changes.
                hrefViewChart.HRef = dr["OrganChart"].ToString();
                Intro.Text = dr["Intro"].ToString();
            }
        }
    }
}
