/*
 * Shows and saves the profile of the unit identified by CorpID, a row in ZZ_Unit, including a
 * cascading province, city and county picker. Page_Load first checks the "act" query value:
 * "getcity" and "getdistrict" are lightweight lookups that write a list straight to the response
 * and end it, skipping the form. Any other request goes to init, which on the first visit loads
 * the unit row from the framework connection and fills the lists and fields. The save handler
 * writes every field back through the common connection inside a transaction and, on success,
 * refreshes the unit name held in the corp cache.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using System.Web.Configuration;
using System.Web.UI.HtmlControls;

using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Web
{
    public partial class Organ_Unit : PageBase
    {
        /// <summary>
        /// Typed view of the request's profile, cast from the untyped Context.Profile.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
        }
        protected System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }

        /// <summary>
        /// Response.End stops the page before init runs, so an AJAX lookup gets only the list text
        /// and no rendered form markup.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            string act = Request.QueryString["act"];
            switch (act)
            {
                case "getcity":
                    Response.Write(getcity());
                    Response.End();
                    return;
                case "getdistrict":
                    Response.Write(getdistrict());
                    Response.End();
                    return;
            }
            init();
        }

        /// <summary>
        /// The unit row is assumed to exist; a missing ZZ_Unit row for CorpID would leave dr
        /// without data and the field reads would fail.
        /// </summary>
        private void init()
        {
            if (!IsPostBack)
            {
                DbOperator db = DbBridge.GetDbOperator(Utility.Common.FrameWorkSqlConnStr);
                string strSql = string.Format("SELECT * FROM ZZ_Unit WHERE ID={0}", CorpID);
                DataRow dr = db.ExecSqlForDataRow(strSql);

                //地区
                DataTable dt = db.ExecSqlForTable(string.Format("SELECT ProvinceID AS ID,ProvinceName AS Name FROM COD_Province ORDER BY Sort"));
                this.Province.DataTextField = "Name";
                this.Province.DataValueField = "ID";
                this.Province.DataSource = dt;
                this.Province.DataBind();
                // Inserted after DataBind so the empty-valued prompt stays first; binding
                // afterwards would wipe it.
                this.Province.Items.Insert(0, new ListItem("请选择省份", ""));

                // The city list is only loaded when the unit already has a province, because
                // cities are keyed by ProvinceID; otherwise it holds just the prompt.
                if (!string.IsNullOrEmpty(dr["Province"].ToString()))
                {
                    DataTable dt_city = db.ExecSqlForTable(string.Format("SELECT CityID AS ID,CityName AS Name FROM COD_City WHERE ProvinceID={0} ORDER BY Sort", dr["Province"]));
                    this.City.DataTextField = "Name";
                    this.City.DataValueField = "ID";
                    this.City.DataSource = dt_city;
                    this.City.DataBind();
                }
                this.City.Items.Insert(0, new ListItem("请选择市", ""));

                if (!string.IsNullOrEmpty(dr["City"].ToString()))
                {
                    DataTable dt_dis = db.ExecSqlForTable(string.Format("SELECT DistrictID AS ID,DistrictName AS Name FROM COD_District WHERE CityID={0} ORDER BY Sort", dr["City"]));
                    this.County.DataTextField = "Name";
                    this.County.DataValueField = "ID";
                    this.County.DataSource = dt_dis;
                    this.County.DataBind();
                }
                this.County.Items.Insert(0, new ListItem("请选择区县", ""));

                // All queries are done here, so the connection is released before the fields are
                // copied from the already loaded row.
                db.Dispose();

                this.Name.Text = dr["Name"].ToString();
                this.Tel.Text = dr["Tel"].ToString();
                this.Fax.Text = dr["Fax"].ToString();
                // Setting Value after binding selects the stored item; the city and county lists
                // were bound from this row's own province and city, so their stored values can
                // match.
                this.Province.Value = dr["Province"].ToString();
                this.City.Value = dr["City"].ToString();
                this.County.Value = dr["County"].ToString();
                this.Addr.Text = dr["Addr"].ToString();
                this.PostCode.Text = dr["PostCode"].ToString();
                this.WebSite.Text = dr["WebSite"].ToString();
                this.Email.Text = dr["Email"].ToString();
                this.KaiHuHang.Text = dr["KaiHuHang"].ToString();
                this.KaiHuMing.Text = dr["KaiHuMing"].ToString();
                this.BankAccount.Text = dr["BankAccount"].ToString();
                this.CheckHeader.Text = dr["CheckHeader"].ToString();
                this.OrganChart.Text = dr["OrganChart"].ToString();

                // The view links point at the stored chart and logo addresses so they can be
                // opened from the form.
                hrefViewChart.HRef = OrganChart.Text;
                dOrganChart.Text = dr["OrganChart"].ToString();
                this.Intro.Text = dr["Intro"].ToString();

                hrefViewLogo.HRef = dr["Logo"].ToString();
                this.Logo.Text = dr["Logo"].ToString();
                this.LeaderID.Value = dr["LeaderID"].ToString();
                this.Leader.Text = dr["Leader"].ToString();
            }
        }

        /// <summary>
        /// A non-numeric or missing ProvinceID leaves TryParse at 0, e.g.
        /// "?act=getcity&amp;ProvinceID=abc" runs the query with ProvinceID=0.
        /// </summary>
        private string getcity()
        {
            long provinceId;
            long.TryParse(Request.QueryString["ProvinceID"], out provinceId);
            return StaticSqlDbOperator.GetDataList(Utility.Common.EACommonConnStr, string.Format("SELECT CityID AS ID,CityName AS Name FROM COD_City WHERE ProvinceID={0} ORDER BY Sort", provinceId));
        }
        /// <summary>
        /// Same pattern as getcity, keyed by CityID; an unparsable value becomes 0.
        /// </summary>
        private string getdistrict()
        {
            long cityId;
            long.TryParse(Request.QueryString["CityID"], out cityId);
            return StaticSqlDbOperator.GetDataList(Utility.Common.EACommonConnStr, string.Format("SELECT DistrictID AS ID,DistrictName AS Name FROM COD_District WHERE CityID={0} ORDER BY Sort", cityId));
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // Refreshed from the posted text before saving, so the link shows the submitted
            // address whether or not the save succeeds.
            hrefViewChart.HRef = OrganChart.Text;
            string strSql = string.Format("UPDATE ZZ_Unit SET Name=@Name,Tel=@Tel,Fax=@Fax,PostCode=@PostCode,Province=@Province,City=@City,County=@County,Addr=@Addr,WebSite=@WebSite,Email=@Email,KaiHuHang=@KaiHuHang,KaiHuMing=@KaiHuMing,BankAccount=@BankAccount,CheckHeader=@CheckHeader,OrganChart=@OrganChart,Intro=@Intro,Logo=@Logo,LeaderID=@LeaderID,Leader=@Leader WHERE ID={0}", CorpID);
            // City and County are read from the raw posted form values instead of the controls, so
            // a choice from options filled on the client by getcity/getdistrict is still stored.
            SqlParameter[] param ={
                                      new SqlParameter("@Name",this.Name.Text)
                                      ,new SqlParameter("@Tel",this.Tel.Text)
                                      ,new SqlParameter("@Fax",this.Fax.Text)
                                      ,new SqlParameter("@PostCode",this.PostCode.Text)
                                      ,new SqlParameter("@Province",this.Province.Value)
                                      ,new SqlParameter("@City",Request.Form[this.City.UniqueID])
                                      ,new SqlParameter("@County",Request.Form[this.County.UniqueID])
                                      ,new SqlParameter("@Addr",this.Addr.Text)
                                      ,new SqlParameter("@WebSite",this.WebSite.Text)
                                      ,new SqlParameter("@Email",this.Email.Text)
                                      ,new SqlParameter("@KaiHuHang",this.KaiHuHang.Text)
                                      ,new SqlParameter("@KaiHuMing",this.KaiHuMing.Text)
                                      ,new SqlParameter("@BankAccount",this.BankAccount.Text)
                                      ,new SqlParameter("@CheckHeader",this.CheckHeader.Text)
                                      ,new SqlParameter("@OrganChart",this.OrganChart.Text)
                                      ,new SqlParameter("@Intro",this.Intro.Text)
                                      ,new SqlParameter("@Logo",this.Logo.Text)
                                      ,new SqlParameter("@LeaderID",this.LeaderID.Value)
                                      ,new SqlParameter("@Leader",this.Leader.Text)
                                  };
            // Set to true before the update runs; if the update throws, the catch block rolls back
            // without showing either alert.
            bool rn = true;
            DbOperator db = DbBridge.GetDbOperator(Utility.Common.EACommonConnStr);
            try
            {
                db.BeginTrans();
                rn = db.ExecSqlCommandForAffectRow(strSql, param) > 0;
                // Success means at least one row changed; zero affected rows, e.g. no ZZ_Unit row
                // with this ID, rolls back and reports failure.
                if (rn)
                {
                    db.CommitTrans();
                    // Runs only after commit, so the cached name is only replaced once the new
                    // name is stored.
                    Utility.CorpCache.Get(Convert.ToInt32(CorpID)).Name = Name.Text;
                    // Both outcomes register under the same key, so a request carries at most one
                    // of the two alerts.
                    this.Page.ClientScript.RegisterStartupScript(typeof(Page), "wjscsfdsb", "alert('保存成功');", true);

                    hrefViewLogo.HRef = Logo.Text;
                }
                else
                {
                    db.RollTrans();
                    this.Page.ClientScript.RegisterStartupScript(typeof(Page), "wjscsfdsb", "alert('保存失败');", true);
                }
            }
            catch
            {
                db.RollTrans();
            }
            // Reached after success, failure or a caught exception, so the connection is released
            // on every path that does not throw from the catch block itself.
            db.Dispose();
        }
    }
}
