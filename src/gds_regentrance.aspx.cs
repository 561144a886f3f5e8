/*
 * Handles requests with act=getuser by looking up user IDs that match a phone or name and writing
 * the GetDataList result straight to the response before ending it.
 */
using System;
using DorraTor.WebAdmin;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

public partial class gds_regentrance : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string URL = Request.QueryString["act"];
        // Any other act value, or none, writes nothing.
        switch (URL)
        {
            case "getuser":
                Response.Write(getuser());
                Response.End();
                break;
        }
    }

    private string getuser()
    {
        string phone = Request.QueryString["phone"];
        string name = Request.QueryString["name"];
        string sql = string.Empty;
        // Phone takes precedence when both are given; with neither, sql stays empty.
        if (!string.IsNullOrEmpty(phone))
        {
            sql = string.Format(@"SELECT ID FROM SBI_用户信息 WHERE 电话1='{0}' OR 电话2='{0}' OR 电话3='{0}' OR 电话4='{0}'", EscapeSql(phone));
        }
        else if (!string.IsNullOrEmpty(name))
        {
            sql = string.Format(@"SELECT ID FROM SBI_用户信息 WHERE 姓名='{0}'", EscapeSql(name));
        }
        string jsonData = StaticSqlDbOperator.GetDataList(Common.DataSqlConnStr, sql);
        return jsonData;
    }

    private static string EscapeSql(string value)
    {
        // Doubles each single quote so the value stays inside its quoted literal, e.g. O'Neil
        // becomes O''Neil.
        return value.Replace("'", "''");
    }
}
