/*
 * Serves a page for registering a company together with its administrator login, and also answers
 * lightweight "act" requests that return city or district lists for a chosen province or city. On
 * the first GET, init pre-fills the next company ID and binds the province, parent-unit and
 * node-server lists. It also renders role checkboxes, plus a second checkbox group when the
 * signed-in user ID is 999999. On the Button1 postback the handler rejects duplicates, registers
 * through UserAdmin.RegisterUser2 and looks the new user up by login name. It then grants the
 * ticked roles and writes the extra unit fields to ZZ_Unit.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using DorraTor.WebAdmin;
using QUALARA.Components.Database;
using DorraTor.FrameWork.Utility;

using DorraTor.FrameWork.Business;
using DorraTor.EaLogin;

public partial class admin_registeruser : DorraTor.WebAdmin.PageBase, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Gates the second checkbox group and the Belong update together with the user-ID check;
    /// nothing shown here assigns it, so it stays true.
    /// </summary>
    private bool bOnly999999 = true;

    /// <summary>
    /// Hides the base Profile with the context's profile cast to DefaultProfile.
    /// </summary>
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get {
            return (System.Web.Profile.DefaultProfile)base.Context.Profile;
        }
    }

    protected new System.Web.HttpApplication ApplicationInstance
    {
        get {
            return base.Context.ApplicationInstance;
        }
    }

    #region  Web 窗体设计器生成的代码
    protected System.Web.UI.WebControls.Literal ltRole;
    protected System.Web.UI.WebControls.Literal ltGXH;
    protected System.Web.UI.WebControls.TextBox UnitName;
    protected System.Web.UI.HtmlControls.HtmlSelect Province;
    protected System.Web.UI.HtmlControls.HtmlSelect City;
    protected System.Web.UI.HtmlControls.HtmlSelect County;
    protected System.Web.UI.WebControls.TextBox UserName;
    protected System.Web.UI.WebControls.TextBox Password;
    protected System.Web.UI.WebControls.TextBox CorpID;
    protected System.Web.UI.WebControls.DropDownList ParentUnit;
    protected System.Web.UI.WebControls.DropDownList DNServer;
    protected System.Web.UI.WebControls.CheckBox cbNoWay;
    protected System.Web.UI.HtmlControls.HtmlInputHidden hRoles;
    protected System.Web.UI.HtmlControls.HtmlInputHidden hGXHs;
    protected System.Web.UI.WebControls.Button Button1;
    protected System.Web.UI.WebControls.Button Button2;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    #endregion

    /// <summary>
    /// When "act" names a lookup, the list is written and Response.End stops the request, so init
    /// and the rest of the page never run for those calls.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string action = Request.QueryString["act"];
        switch (action)
        {
            case "getcity":
                Response.Write(getcity());
                Response.End();
                return;
            case "getdistrict":
                Response.Write(getdistrict());
                Response.End();
                return;
            default:
                break;
        }
        init();
    }

    /// <summary>
    /// Only the first GET is populated; on postback the controls keep their values from view state.
    /// </summary>
    private void init()
    {
        if (!IsPostBack)
        {
            DbOperator dbo = DbBridge.GetDbOperator(Common.EACommonConnStr);
            int pid = 0;
            int ulargestid = Convert.ToInt32(dbo.ExecuteScalar("SELECT MAX(ID) FROM ZZ_Unit"));
            // With pid fixed at 0 the proposed ID is at least 1; for example, a largest ID of 57
            // yields 58.
            int uid = Math.Max(pid, ulargestid) + 1;
            CorpID.Text = uid.ToString(); //创建帐号时的公司ID

            DataTable dt = dbo.ExecSqlForTable(string.Format("SELECT ProvinceID AS ID,ProvinceName AS Name FROM COD_Province ORDER BY Sort"));

            this.Province.DataTextField = "Name";
            this.Province.DataValueField = "ID";
            this.Province.DataSource = dt;
            this.Province.DataBind();
            // The empty-valued placeholder makes an unchosen province post an empty string, which
            // ToSqlIntOrNull turns into NULL.
            this.Province.Items.Insert(0, new ListItem("请选择省份", ""));

            //绑定所属子公司 2012-08-07
            DataTable dtp = dbo.ExecSqlForTable(string.Format("SELECT ID,Name FROM ZZ_Unit WHERE ID<>0"));
            this.ParentUnit.DataTextField = "Name";
            this.ParentUnit.DataValueField = "ID";
            this.ParentUnit.DataSource = dtp;
            this.ParentUnit.DataBind();
            this.ParentUnit.Items.Insert(0, new ListItem("无", ""));

            //绑定节点服务器
            DataTable dtds = dbo.ExecSqlForTable(string.Format("SELECT ID,Name FROM EAE_DNServer"));
            this.DNServer.DataTextField = "Name";
            this.DNServer.DataValueField = "ID";
            this.DNServer.DataSource = dtds;
            this.DNServer.DataBind();
            this.DNServer.Items.Insert(0, new ListItem("", ""));

            // Only user "999999" may edit the company ID and see cbNoWay; everyone else gets the
            // computed ID read-only.
            if (this.UserID != "999999")
            {
                CorpID.ReadOnly = true;
                cbNoWay.Visible = false;
            }
            else
            {
                CorpID.ReadOnly = false;
                cbNoWay.Visible = true;
            }

            //生成角色权限
            StringBuilder sb = new StringBuilder();
            // The same three group codes are excluded again when the roles are saved, so the
            // rendered list and the accepted list match.
            DataTable dtRoles = dbo.ExecSqlForTable("SELECT AutoCode,GroupCode,GroupName FROM EA_UserGroup T WHERE ParentCode='ADM' \r\nAND GroupCode<>'ADMSUP'  \r\nAND GroupCode<>'ADMSYA' \r\nAND GroupCode<>'ADMGSW' \r\nORDER BY sort");
            foreach (DataRow dr in dtRoles.Rows)
            {
                // A spacer div is inserted before the ADMBXS box, starting a new row in the
                // rendered group.
                if (dr["GroupCode"].ToString() == "ADMBXS") { sb.Append("<div style=\"clear:both;margin-top:10px;display:block;\">&nbsp;</div>"); }
                // Placeholder {2} pre-checks ADMWDA and ADMYJA; each box's value is the group
                // code, which the page posts back in hRoles.
                sb.AppendFormat("<span><input class=\"input_role\" id=\"cb1_{0}\" type=\"checkbox\" value=\"{0}\" {2} /><label for=\"cb1_{0}\">{1}</label></span>"
                    , dr["GroupCode"], dr["GroupName"]
                    , dr["GroupCode"].ToString() == "ADMWDA" || dr["GroupCode"].ToString() == "ADMYJA" ? "checked" : "");
                if (dr["GroupCode"].ToString() == "ADMSYA") { sb.Append("<div style=\"clear:both;\"></div>"); }
            }
            // Resetting Length lets the same builder be reused for the second block.
            this.ltRole.Text = sb.ToString(); sb.Length = 0;

            //生成个性化权限
            if (bOnly999999 && EaUser.Instance.UserID == 999999)
            {
                sb.Append("<div class=\"gxh\">");
                sb.Append("<div class=\"title\">请为你要注册的公司授权个性化功能：</div>");
                sb.Append("<div style=\"clear:both;\"></div>");

                DataTable dtco = dbo.ExecSqlForTable("SELECT Code,Name FROM CO_SpecialFunction ORDER BY sort");
                foreach (DataRow dr in dtco.Rows)
                {
                    sb.AppendFormat("<span><input class=\"input_gxh\" id=\"cb2_{0}\" type=\"checkbox\" value=\"{0}\" /><label for=\"cb2_{0}\">{1}</label></span>"
                        , dr["Code"], dr["Name"]);
                }
                sb.Append("<div style=\"clear:both;\"></div>");
                sb.Append("</div>");
                ltGXH.Text = sb.ToString();
            }

            dbo.Dispose();
        }
    }

    /// <summary>
    /// A missing or non-numeric ProvinceID leaves provinceId at 0, so the query simply runs with
    /// ProvinceID=0.
    /// </summary>
    private string getcity()
    {
        int provinceId;
        int.TryParse(Request.QueryString["ProvinceID"], out provinceId);
        string m_StrSql = string.Format("SELECT CityID AS ID,CityName AS Name FROM COD_City WHERE ProvinceID={0} ORDER BY Sort", provinceId);
        return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, m_StrSql);
    }

    /// <summary>
    /// As with getcity, an unparsable CityID falls back to 0 before the lookup.
    /// </summary>
    private string getdistrict()
    {
        int cityId;
        int.TryParse(Request.QueryString["CityID"], out cityId);
        string m_StrSql = string.Format("SELECT DistrictID AS ID,DistrictName AS Name FROM COD_District WHERE CityID={0} ORDER BY Sort", cityId);
        return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, m_StrSql);
    }

    /// <summary>
    /// Turns form text into a SQL literal: "12" gives "12", while "" or "abc" gives "NULL".
    /// </summary>
    private static string ToSqlIntOrNull(string value)
    {
        int number;
        return int.TryParse(value, out number) ? number.ToString() : "NULL";
    }

    protected void Button1_Click(object sender, EventArgs e)
    {
        DbOperator dbo = DbBridge.GetDbOperator(Common.EACommonConnStr);

        // Quotes are doubled so a login name such as O'Neil still matches as a literal.
        if (dbo.CheckExistRecord("ZZ_Person", string.Format("PersonCode='{0}'", UserName.Text.Trim().Replace("'", "''"))))
        {
            this.Page.ClientScript.RegisterStartupScript(typeof(Page), "ksjs3wedfs", "alert('管理员账号 已存在！');", true);
            dbo.Dispose();
            return;
        }
        int corpId;
        // A non-numeric company ID fails TryParse and gets the same "already exists" alert as a
        // taken ID.
        if (!int.TryParse(CorpID.Text.Trim(), out corpId) || dbo.CheckExistRecord("ZZ_Unit", string.Format("ID={0}", corpId)))
        {
            this.Page.ClientScript.RegisterStartupScript(typeof(Page), "ksjs3dsdswedfs", "alert('公司编号 已存在！');", true);
            dbo.Dispose();
            return;
        }
        try
        {
            string strUnitID = CorpID.Text.Trim();

            var result = UserAdmin.RegisterUser2(UserName.Text.Trim(), Password.Text.Trim(), strUnitID, UnitName.Text.Trim(), ParentUnit.SelectedValue, DNServer.SelectedValue, null, cbNoWay.Checked);

            // The new user's ID is not taken from RegisterUser2; it is read back by login name.
            string userid = dbo.ExecuteScalarForNotNull(string.Format("SELECT UserID FROM ZZ_Person WHERE PersonCode='{0}'", UserName.Text.Trim().Replace("'", "''")));

            if (result && !string.IsNullOrEmpty(userid))
            {
                //授权角色
                string slist = hRoles.Value;
                string sgxh = hGXHs.Value;

                string[] ss = slist.Split(',');
                if (!string.IsNullOrEmpty(userid))
                {
                    // hRoles holds comma-separated group codes; empty entries from stray commas
                    // are skipped.
                    foreach (string s in ss)
                    {
                        // Each code is re-checked against the allowed set before granting, so a
                        // posted code outside it is ignored.
                        if (!string.IsNullOrEmpty(s) && dbo.CheckExistRecord("EA_UserGroup", string.Format("ParentCode='ADM' AND GroupCode<>'ADMSUP' AND GroupCode<>'ADMSYA' AND GroupCode<>'ADMGSW' AND GroupCode='{0}'", s.Replace("'", "''"))))
                        {
                            BizUserGroupUser.AddList(s, userid, true);
                        }
                    }
                }
                if (bOnly999999 && EaUser.Instance.UserID == 999999 && !string.IsNullOrEmpty(sgxh))
                {
                    //给公司添加个性化功能
                    dbo.ExecSqlCommand(string.Format("UPDATE ZZ_Unit SET Belong='{0}' WHERE ID={1}", sgxh.Replace("'", "''"), strUnitID));
                }
                //绑定省市区
                dbo.ExecSqlCommand(string.Format("UPDATE ZZ_Unit SET {0}"
                    , string.Format("Province={0},City={1},County={2} WHERE ID={3}"
                        , ToSqlIntOrNull(this.Province.Value)
                        , ToSqlIntOrNull(Request.Form[this.City.UniqueID])
                        , ToSqlIntOrNull(Request.Form[this.County.UniqueID]), strUnitID)));

                // Assigning location.href to itself reloads the page with a GET, so the form is
                // not posted again.
                this.Page.ClientScript.RegisterStartupScript(typeof(Page), "ksjsdfs", "alert('注册成功！');location.href=location.href;", true);
            }
            else
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(Page), "ksjsdfs", "alert('注册失败');", true);
            }
        }
        catch
        {
            this.Page.ClientScript.RegisterStartupScript(typeof(Page), "ksjsdfserr", "alert('注册失败');", true);
        }
        // The early-return paths above dispose the operator themselves; this call covers the
        // success, failure and exception paths.
        dbo.Dispose();
    }

    protected void Button2_Click(object sender, EventArgs e)
    {
    }
}
