/*
 * Serves a page that lists the current user's email templates, plus two actions chosen by the
 * "act" query value: "del" deletes a template and "GetContent" returns a template's body. Both
 * actions write plain text and end the response, and any other or missing value renders the list
 * into ltList. Every shown query filters by UserID.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using QUALARA.Components.Database;
using DorraTor.WebAdmin;
using System.Text;

public class Email_mytemplate : BasePage, IRequiresSessionState
{
    protected Literal ltList;

    protected new System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }
    protected new  System.Web.HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        string strAction = Request.QueryString["act"];
        switch (strAction)
        {
            case "del":
                Response.Write(del());
                // Ending here keeps the page markup out of the response, so the caller receives
                // only the written text.
                Response.End();
                break;
            case "GetContent":
                Response.Write(GetContent());
                Response.End();
                break;
            default:
                InitControl();
                break;
        }
    }

    private void InitControl()
    {
        //初始化表单列表
        string strSql = string.Format("SELECT 编号,模板名称 FROM OA_EmailTemplate WHERE UserID={0} ORDER BY 排序", UserID);

        DataTable dt = StaticSqlDbOperator.ExecSqlForTable(strSql);
        StringBuilder sbBody = new StringBuilder();

        foreach (DataRow row in dt.Rows)
        {
            // Each row's id goes into both the double-click handler and the delete link, and the
            // confirmation text is passed as the third argument.
            sbBody.AppendFormat("<div class=\"box2\" ondblclick=\"select_item({0},this)\"><span class=\"name\">{1}</span><span class=\"del\"><a href=\"javascript:void(0);\" onclick=\"del_item({0},this,'{2}')\">删除</a></span></div>"
                , row["编号"], row["模板名称"], "确定要删除此模板吗？");
        }
        ltList.Text = sbBody.ToString();
    }

    /// <summary>
    /// 删除
    /// </summary>
    private string del()
    {
        long id;
        // A missing or non-numeric id returns the failure text without querying the database.
        if (!long.TryParse(Request.QueryString["id"], out id))
        {
            return "删除失败";
        }
        if (StaticSqlDbOperator.ExecSqlCommandForAffectRow(string.Format("DELETE FROM  OA_EmailTemplate WHERE 编号={0} AND UserID={1}", id, UserID)) > 0)
        {
            // An empty string means success. Zero affected rows, such as an id owned by another
            // user, falls through to the failure text.
            return "";
        }
        return "删除失败";
    }
   private string GetContent()
    {
       long id;
       if (!long.TryParse(Request.QueryString["id"], out id))
       {
           // An unparsable id yields empty content, the same as an empty template body.
           return "";
       }
       string strSql=string.Format("SELECT 模板内容 FROM  OA_EmailTemplate WHERE 编号={0} AND UserID={1}", id, UserID);
       return StaticSqlDbOperator.ExecuteScalarForNotNull(strSql);
    }
}
