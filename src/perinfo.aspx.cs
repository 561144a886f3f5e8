/*
 * Loads the current user's nickname, avatar and signature from ZZ_Person into the form on the
 * first request, and writes edited values back on save. Both paths look the row up by the page
 * base's UserID. The avatar link target always passes through AvatarHref, so only scheme-less
 * values or absolute http/https URLs reach the anchor.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;
using System.Data.SqlClient;

public class perinfo : DorraTor.FrameWork.Web.PageBase
{
    protected TextBox NickName;
    protected TextBox Avatar;
    protected HtmlAnchor hrefViewAvatar;
    protected TextBox Sign;
    protected Button btnSave;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        btnSave.Text = "保存";
        // Filling only on the first request keeps postbacks from overwriting the user's edits
        // before btnSave_Click reads them.
        if (!IsPostBack)
        {
            string sql = string.Format("SELECT 昵称,头像,个性签名 FROM ZZ_Person WHERE UserID={0}", UserID);
            DataRow dr = StaticSqlDbOperator.ExecSqlForDataRow(Common.FrameWorkSqlConnStr, sql);
            if (dr != null)
            {
                NickName.Text = dr["昵称"].ToString();
                Sign.Text = dr["个性签名"].ToString();
                hrefViewAvatar.HRef = AvatarHref(dr["头像"].ToString());
                Avatar.Text = dr["头像"].ToString();
            }
        }
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        string sql = "UPDATE ZZ_Person SET 昵称=@昵称,头像=@头像,个性签名=@个性签名 WHERE UserID=@UserID";
        SqlParameter[] parms;
        parms = new SqlParameter[]{
                new SqlParameter("@昵称", NickName.Text),
                new SqlParameter("@头像", Avatar.Text),
                new SqlParameter("@个性签名",Sign.Text),
                new SqlParameter("@UserID", UserID)};

        // Success means at least one row changed, so a UserID with no row reports failure.
        bool result = StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.FrameWorkSqlConnStr, sql, parms) > 0;
        if (result)
        {
            Page.ClientScript.RegisterStartupScript(typeof(Page), "wjscsfdsb", "alert('保存成功');", true);
            // The link is refreshed here because Page_Load skips its fill on postback.
            hrefViewAvatar.HRef = AvatarHref(Avatar.Text);
        }
        else
        {
            Page.ClientScript.RegisterStartupScript(typeof(Page), "wjscsfdsb", "alert('保存失败');", true);
        }
    }

    private static string AvatarHref(string url)
    {
        string value = (url ?? string.Empty).Trim();
        int colon = value.IndexOf(':');
        int delim = value.IndexOfAny(new char[] { '/', '?', '#' });
        // A colon after '/', '?' or '#' is part of a path, query or fragment, not a scheme
        // separator.
        if (colon < 0 || (delim >= 0 && delim < colon))
        {
            return value;
        }
        Uri uri;
        if (Uri.TryCreate(value, UriKind.Absolute, out uri)
            && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
        {
            return value;
        }
        return string.Empty;
    }
}
