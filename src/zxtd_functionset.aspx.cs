/*
 * Loads and saves one company's six Type=2, subs 'ZXT' rows of CO_Config. Without act=save,
 * Page_Load calls init, which fills the form controls from the stored rows. With act=save, save
 * writes the posted values back, using only form keys listed in ConfigNames: it updates an
 * existing row or inserts a new one, then drops that name from the company's cache. A save request
 * ends with an empty response body.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin;
using QUALARA.Components.Database;

public class zxtd_functionset : BasePage, System.Web.SessionState.IRequiresSessionState
{
    protected HtmlInputCheckBox ZXT_EnableTichen;
    protected HtmlInputCheckBox ZXT_NonGoodsSale;
    protected HtmlSelect ZXT_TiChenPriceType;
    protected HtmlInputText ZXT_TiChenProportion;
    protected HtmlInputText ZXT_AverageMonthlySales;
    protected HtmlInputText ZXT_AverageMonthlyDevelop;

    protected new DefaultProfile Profile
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
        string act = Request.QueryString["act"];

        switch (act)
        {
            case "save":
                save();
                return;
            default:
                init();
                return;
        }
    }

    void init()
    {
        DataTable dt = StaticSqlDbOperator.ExecSqlForTable(string.Format(@"SELECT Name,Value FROM CO_Config WHERE Type=2 AND CorpID={0} AND subs='ZXT'", this.CorpID));
        // Making Name the primary key lets Rows.Find look rows up by name; duplicate Name values
        // would make this assignment throw.
        dt.PrimaryKey = new DataColumn[] { dt.Columns[0] };
        DataRow dr = null;
        dr = dt.Rows.Find("ZXT_EnableTichen");
        if (dr != null)
        {
            // The box is checked only when the stored value is exactly "1"; a missing row leaves
            // the control at its markup default.
            this.ZXT_EnableTichen.Checked = dr["Value"].ToString() == "1";
        }
        dr = dt.Rows.Find("ZXT_NonGoodsSale");
        if (dr != null)
        {
            this.ZXT_NonGoodsSale.Checked = dr["Value"].ToString() == "1";
        }
        dr = dt.Rows.Find("ZXT_TiChenPriceType");
        if (dr != null)
        {
            this.ZXT_TiChenPriceType.Value = dr["Value"].ToString();
        }
        dr = dt.Rows.Find("ZXT_TiChenProportion");
        if (dr != null)
        {
            this.ZXT_TiChenProportion.Value = dr["Value"].ToString();
        }
        dr = dt.Rows.Find("ZXT_AverageMonthlySales");
        if (dr != null)
        {
            this.ZXT_AverageMonthlySales.Value = dr["Value"].ToString();
        }
        dr = dt.Rows.Find("ZXT_AverageMonthlyDevelop");
        if (dr != null)
        {
            this.ZXT_AverageMonthlyDevelop.Value = dr["Value"].ToString();
        }
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, for example O'Neil
    /// becomes O''Neil; null stays null.
    /// </summary>
    static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Only these posted keys are written; they match the names init reads.
    /// </summary>
    static readonly string[] ConfigNames = new string[]
    {
        "ZXT_EnableTichen",
        "ZXT_NonGoodsSale",
        "ZXT_TiChenPriceType",
        "ZXT_TiChenProportion",
        "ZXT_AverageMonthlySales",
        "ZXT_AverageMonthlyDevelop"
    };

    void save()
    {
        DbOperator dbo = DbBridge.GetDbOperator();
        // Only posted keys are written, so a setting absent from the form keeps its stored value.
        foreach (string name in this.Request.Form.AllKeys)
        {
            if (name == null || Array.IndexOf(ConfigNames, name) < 0)
            {
                continue;
            }
            string safeName = SqlText(name);
            string safeValue = SqlText(this.Request.Form[name]);
            if (dbo.CheckExistRecord("CO_Config", string.Format("Type=2 AND Name='{0}' AND CorpID={1}", safeName, this.CorpID)))
            {
                dbo.ExecSqlCommand(string.Format("UPDATE CO_Config SET Value='{2}' WHERE Type=2 AND Name='{0}' AND CorpID={1}", safeName, this.CorpID, safeValue));
            }
            else
            {
                // The insert sets subs to 'ZXT' so that init's query finds the new row.
                dbo.ExecSqlCommand(string.Format("INSERT INTO CO_Config(Name,Value,CorpID,Type,subs)VALUES('{0}','{1}',{2},2,'ZXT')", safeName, safeValue, this.CorpID));
            }
            CorpCache.Get(this.CorpID).RemoveConfig(name);
        }
        // Dispose is called once, after all names are written.
        dbo.Dispose();
        Response.Write("");
        // Response.End stops page processing, so nothing else is rendered after the empty body.
        Response.End();
    }
}
