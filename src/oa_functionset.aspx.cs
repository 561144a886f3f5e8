/*
 * Loads and stores a company's SMS settings, kept as Name/Value rows in CO_Config with Type 2 and
 * subs 'OA'. Page_Load runs save when the query string act is "save" and init otherwise. init
 * fills the form controls from the stored rows and shows the remaining SMS count from CorpCache.
 * save writes each allowed posted field back as an update or insert, then calls RemoveConfig on
 * the company's cache for that name.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Profile;
using System.Web.UI.HtmlControls;
using QUALARA.Components.Database;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin;

public partial class oa_functionset : BasePage, System.Web.SessionState.IRequiresSessionState
{
    protected HtmlInputCheckBox SMS_Enabled;
    protected HtmlInputHidden hSMS_CatFrom;
    protected HtmlSelect SMS_PortNO;
    protected HtmlInputText txtSMSRemain;
    protected HtmlInputText txtNexmoKey;
    protected HtmlInputText txtNexmoSecret;
    protected HtmlInputText SMS_MaximumWordsOfOne;

    /// <summary>
    /// save writes only posted fields whose names appear here and skips every other form key.
    /// </summary>
    private static readonly string[] AllowedNames = new string[] { "SMS_Enabled", "SMS_CatFrom", "SMS_PortNO", "SMS_NexmoKey", "SMS_MaximumWordsOfOne" };

    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }

    protected HttpApplication ApplicationInstance
    {
        get { return Context.ApplicationInstance; }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        string act = Request.QueryString["act"];
        switch (act)
        {
            case "save":
                save();
                break;
            default:
                init();
                break;
        }
    }
    private void init()
    {
        DataTable dt = StaticSqlDbOperator.ExecSqlForTable(string.Format("SELECT Name,Value FROM CO_Config WHERE Type=2 AND CorpID={0} AND subs='OA'", CorpID));
        // Making Name the primary key lets Rows.Find look up each setting by name; a missing row
        // returns null and leaves its control unchanged.
        dt.PrimaryKey = new System.Data.DataColumn[] { dt.Columns[0] };
        DataRow dr;
        string nexmo_info;

        string[] key_info;

        //启用短信//
        dr = null;
        dr = dt.Rows.Find("SMS_Enabled");
        if (dr != null)
        {
            this.SMS_Enabled.Checked = (dr["Value"].ToString() == "1" ? true : false);
        }
        dr = dt.Rows.Find("SMS_CatFrom");
        if (dr != null)
        {
            this.hSMS_CatFrom.Value = dr["Value"].ToString();
        }
        //短信猫端口//
        dr = dt.Rows.Find("SMS_PortNO");
        if (dr != null)
        {
            this.SMS_PortNO.Value = dr["Value"].ToString();
        }
        dr = dt.Rows.Find("SMS_NexmoKey");
        if (dr != null)
        {
            nexmo_info = dr["Value"].ToString();
            if (!(nexmo_info.Trim() == ""))
            {
                // Key and secret are stored together, joined by '&', so "abc&xyz" gives key "abc"
                // and secret "xyz"; with no '&' the secret is empty.
                key_info = nexmo_info.Split('&');
                txtNexmoKey.Value = key_info[0];
                txtNexmoSecret.Value = key_info.Length > 1 ? key_info[1] : "";
            }
        }
        dr = dt.Rows.Find("SMS_MaximumWordsOfOne");
        if (dr != null)
        {
            this.SMS_MaximumWordsOfOne.Value = dr["Value"].ToString();
        }
        this.txtSMSRemain.Value = CorpCache.Get(Convert.ToInt32(CorpID)).GetSMSRemain().ToString();
    }
    private void save()
    {
        DbOperator bridge = DbBridge.GetDbOperator();
        foreach (string name in Request.Form.AllKeys)
        {
            if (Array.IndexOf(AllowedNames, name) < 0)
            {
                continue;
            }
            string safeName = SqlEscape(name);
            string safeValue = SqlEscape(Request.Form[name]);
            // An existing row for this name and company is updated; otherwise a new row is
            // inserted.
            if (bridge.CheckExistRecord("CO_Config", string.Format("Type=2 AND Name='{0}' AND CorpID={1}", safeName, CorpID)))
            {
                bridge.ExecSqlCommand(string.Format("UPDATE CO_Config SET Value='{2}' WHERE Type=2 AND Name='{0}' AND CorpID={1}", safeName, CorpID, safeValue));
            }
            else
            {
                bridge.ExecSqlCommand(string.Format("INSERT INTO CO_Config(Name,Value,CorpID,Type,subs)VALUES('{0}','{1}',{2},2,'OA')", safeName, safeValue, CorpID));
            }
            CorpCache.Get(CorpID).RemoveConfig(name);
        }
        bridge.Dispose();
        // The save request returns an empty body, and Response.End stops the rest of the page from
        // rendering.
        Response.Write("");
        Response.End();
    }
    /// <summary>
    /// Doubling single quotes keeps a value inside the quoted SQL literals, so O'Hara becomes
    /// O''Hara; null becomes an empty string.
    /// </summary>
    private static string SqlEscape(string value)
    {
        if (value == null)
        {
            return string.Empty;
        }
        return value.Replace("'", "''");
    }
}
