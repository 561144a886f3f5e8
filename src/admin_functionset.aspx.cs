/*
 * Shows and saves one corporation's settings from the CO_Config table. A plain request runs Init,
 * which reads the rows with Type 2 and subs 'SYS' and fills the form controls by Name. District
 * and town ID lists are turned into names with a second database connection. A request with
 * act=save runs Save instead. Save writes back each posted field that is listed in AllowedNames,
 * inserting or updating its row, and then drops that setting from the corporation cache.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using QUALARA.Components.Database;
using DorraTor.FrameWork.Utility;

public partial class admin_functionset : DorraTor.WebAdmin.BasePage, System.Web.SessionState.IRequiresSessionState
{
    #region 页面通用控件

    protected HtmlInputHidden SYS_ServiceDistrictID;
    protected HtmlInputText SYS_ServiceDistrictName;
    protected HtmlInputHidden SYS_ServiceTownID;
    protected HtmlInputText SYS_ServiceTownName;
    protected HtmlTextArea GD_ReVisitOpeningWords;
    protected HtmlInputCheckBox CW_DirectlyReceive;
    protected HtmlInputText BJ_OutPriceFomula;
    protected HtmlInputText BJ_OutPriceFomula2;
    protected HtmlInputText BJ_OutPriceFomula3;
    protected HtmlInputText BJ_SubOutPriceFomula;
    protected HtmlInputCheckBox CW_XXYQuantitativeAssessment;
    protected HtmlInputText GD_BaoWaiSmallProfitVal;

    /// <summary>
    /// Save writes only posted keys found in this list and skips every other key. Each entry is
    /// both a control ID and a CO_Config Name that Init reads.
    /// </summary>
    private static readonly string[] AllowedNames = new string[] { "SYS_ServiceDistrictID", "SYS_ServiceTownID", "GD_ReVisitOpeningWords", "CW_DirectlyReceive", "BJ_OutPriceFomula", "BJ_OutPriceFomula2", "BJ_OutPriceFomula3", "BJ_SubOutPriceFomula", "CW_XXYQuantitativeAssessment", "GD_BaoWaiSmallProfitVal" };

    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        string act = Request.QueryString["act"];
        // Any act other than "save", including a missing one, renders the form through Init.
        switch (act)
        {
            case "save"://保存
                Save();
                break;
            default:
                Init();
                break;
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        // Save inserts rows with these same Type and subs values, so saved settings are read back
        // here.
        DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.DataSqlConnStr,
        string.Format("SELECT Name,Value FROM CO_Config WHERE Type=2 AND CorpID={0} AND subs='SYS'", this.CorpID));

        // Rows.Find needs a primary key, so Name is made the key to look up each setting by name.
        dt.PrimaryKey = new DataColumn[] { dt.Columns[0] };

        DataRow dr = null;
        DbOperator eACommonAccess = DbBridge.GetDbOperator(Common.EACommonConnStr);
        dr = dt.Rows.Find("SYS_ServiceDistrictID");
        if (dr != null)
        {
            SYS_ServiceDistrictID.Value = dr["Value"].ToString();
            // The stored value is a comma-separated ID list. It is cut down to digits and commas
            // before it goes into IN(...).
            SYS_ServiceDistrictName.Value = eACommonAccess.GetDataList(string.Format("SELECT DistrictName FROM COD_District WHERE DistrictID IN({0})", SafeIdList(dr["Value"].ToString())));
        }
        else
        {
            // With no stored district, the corporation's own county is used from the ZZ_Unit row
            // whose ID is CorpID.
            DataRow _dr = eACommonAccess.ExecSqlForDataRow(string.Format("SELECT County AS DistrictID,(SELECT DistrictName FROM COD_District WHERE DistrictID=T.County) AS DistrictName FROM ZZ_Unit T WHERE ID={0}", CorpID));
            SYS_ServiceDistrictID.Value = _dr["DistrictID"].ToString();
            SYS_ServiceDistrictName.Value = _dr["DistrictName"].ToString();
        }

        // Town has no fallback, so without a row both town fields keep their markup values.
        dr = dt.Rows.Find("SYS_ServiceTownID");
        if (dr != null)
        {
            SYS_ServiceTownID.Value = dr["Value"].ToString();
            SYS_ServiceTownName.Value = eACommonAccess.GetDataList(string.Format("SELECT TownName FROM COD_Town WHERE TownID IN({0})", SafeIdList(dr["Value"].ToString())));
        }

        //环境参数配置
        dr = dt.Rows.Find("GD_ReVisitOpeningWords");
        if (dr != null)
        {
            GD_ReVisitOpeningWords.Value = dr["Value"].ToString();
        }

        dr = dt.Rows.Find("CW_DirectlyReceive");
        if (dr != null)
        {
            // A checked box is stored as "1", and any other stored value leaves the box unchecked.
            CW_DirectlyReceive.Checked = dr["Value"].ToString() == "1";
        }
        //报价计算公式
        dr = dt.Rows.Find("BJ_OutPriceFomula");

        if (dr != null)
        {
            BJ_OutPriceFomula.Value = dr["Value"].ToString();
        }

        dr = dt.Rows.Find("BJ_OutPriceFomula2");

        if (dr != null)
        {
            BJ_OutPriceFomula2.Value = dr["Value"].ToString();
        }

        dr = dt.Rows.Find("BJ_OutPriceFomula3");

        if (dr != null)
        {
            BJ_OutPriceFomula3.Value = dr["Value"].ToString();
        }

        dr = dt.Rows.Find("BJ_SubOutPriceFomula");

        if (dr != null)
        {
            BJ_SubOutPriceFomula.Value = dr["Value"].ToString();
        }


        dr = dt.Rows.Find("CW_XXYQuantitativeAssessment");

        if (dr != null)
        {
            CW_XXYQuantitativeAssessment.Checked = dr["Value"].ToString() == "1";
        }

        dr = dt.Rows.Find("GD_BaoWaiSmallProfitVal");

        if (dr != null)
        {
            GD_BaoWaiSmallProfitVal.Value = dr["Value"].ToString();
        }

        // The lookup operator is released only after every lookup above has run.
        eACommonAccess.Dispose();
    }

    /// <summary>
    /// 保存
    /// </summary>
    private void Save()
    {
        DbOperator dbOperator;
        using (dbOperator = DbBridge.GetDbOperator(Common.DataSqlConnStr))
        {
            foreach (string key in Request.Form.AllKeys)
            {
                // Form keys not in AllowedNames, such as ASP.NET hidden fields, are ignored.
                if (Array.IndexOf(AllowedNames, key) < 0)
                {
                    continue;
                }
                string safeKey = SqlEscape(key);
                string safeValue = SqlEscape(Request.Form[key]);
                // Checking for the row first keeps one row per Name and CorpID with Type 2.
                if (dbOperator.CheckExistRecord("CO_Config", string.Format("Type=2 AND Name='{0}' AND CorpID={1}", safeKey, this.CorpID)))
                {
                    dbOperator.ExecSqlCommand(string.Format("UPDATE CO_Config SET Value='{2}' WHERE Type=2 AND Name='{0}' AND CorpID={1}", safeKey, this.CorpID, safeValue));
                }
                else
                {
                    dbOperator.ExecSqlCommand(string.Format("INSERT INTO CO_Config(Name,Value,CorpID,Type,subs)VALUES('{0}','{1}',{2},2,'SYS')", safeKey, safeValue, this.CorpID));
                }
                // Clears the cached copy of this setting so later reads load the new value.
                CorpCache.Get(this.CorpID).RemoveConfig(key);
            }
        }
        // Response.End stops page processing, so the reply to a save is an empty body and no
        // markup.
        Response.Write("");
        Response.End();
    }

    private static string SqlEscape(string value)
    {
        // Doubling each quote keeps the value inside one SQL string literal, for example it's
        // becomes it''s. Null passes through unchanged.
        return value == null ? null : value.Replace("'", "''");
    }

    private static string SafeIdList(string value)
    {
        if (value == null) return null;
        // Every character except digits and commas is removed, then commas are trimmed from the
        // ends. For example, ",12, 34;x" becomes "12,34". An empty result becomes "NULL", so
        // IN(NULL) stays valid SQL and matches no row.
        string ids = Regex.Replace(value, "[^0-9,]", "").Trim(',');
        return ids.Length == 0 ? "NULL" : ids;
    }
}
