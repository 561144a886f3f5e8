/*
 * Handles act=getuser requests by looking up IDs by phone, or else by name, and writing the
 * returned string directly to the response.
 */
using QUALARA.Components.Database;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin;
using System;

public partial class gd_regentrance : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        string act = Request.QueryString["act"];
        switch (act)
        {
            case "getuser":
                Response.Write(getuser());
                Response.End();
                break;
            default: return;
        }

    }

    private string getuser()
    {
        string phone = Request.QueryString["phone"];
        string name = Request.QueryString["name"];
        var sql = string.Empty;
        // Phone wins over name; with neither, sql stays empty but still goes to GetDataList.
        if (!string.IsNullOrEmpty(phone))
        {
            // One phone value is checked against four columns; quotes are doubled, so a'b becomes
            // a''b.
            sql = string.Format(@"SELECT ID FROM SBI_用户信息 WHERE 电话1='{0}' OR 电话2='{0}' OR 电话3='{0}' OR 电话4='{0}'", phone.Replace("'", "''"));
        }
        else if (!string.IsNullOrEmpty(name))
        {
            sql = string.Format(@"SELECT ID FROM SBI_用户信息 WHERE 姓名='{0}'", name.Replace("'", "''"));
        }

        var jsonStr = StaticSqlDbOperator.GetDataList(Common.DataSqlConnStr, sql);
        return jsonStr;
    }
}
