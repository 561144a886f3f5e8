/*
 * Serves an organization user page: a request with act=getnewmsgusers gets only raw text from a
 * remote chat endpoint, while any other request fills the tree-data strings for the page markup.
 * Both paths call getNewMsgUsers, which asks that endpoint about the current user.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DorraTor.WebAdmin;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Utility;

public partial class Organ_orguser : DorraTor.WebAdmin.BasePage
{
    /// <summary>
    /// ps:这里已经默认注册类级别的用户配置文件属性，方便调用，有需要在新增。
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile { get { return (System.Web.Profile.DefaultProfile)(this.Context.Profile); } }

    /// <summary>
    /// ps:这里已经默认注册当前应用程序的实例属性，可以通过Application["xxx"]替代，以减少代码量。
    /// </summary>
    protected HttpApplication ApplicationInstance { get { return this.Context.ApplicationInstance; } }


    /// <summary>
    /// Set only on a normal load, so these stay empty when the request ends early.
    /// </summary>
    public string TreeData_Online = "";
    public string TreeData_All = "";
    protected string NewMsgUsers = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        string act = Request.QueryString["act"];
        switch (act)
        {
            case "getnewmsgusers":
                Response.Write(getNewMsgUsers());
                // Ends the response after the raw text so the page markup is not rendered after
                // it.
                Response.End();
                break;
            default:
                TreeData_Online = OrganManager.GetOrganUserTreeNodes_Online2();
                TreeData_All = OrganManager.GetOrganUserTreeNodes_All();
                NewMsgUsers = getNewMsgUsers();
                break;

        }
    }

    private string getNewMsgUsers()
    {
        try
        {
            string strResult = string.Empty;
            string url = "";
            url = Common.IMUrl;
            // An empty Common.IMUrl falls back to the URL of the root config entry keyed "EA".
            if (string.IsNullOrEmpty(url))
            {
                url = SystemRootConfig.GetRootConfigByKey("EA").Url;
            }
            System.Net.WebClient client = new System.Net.WebClient();
            strResult = client.DownloadString(string.Format("{0}/chat/checkstate.ashx?act=getallusernew&to={1}", url, EaUser.Instance.UserID));
            client.Dispose();
            return strResult;
        }
        catch
        {
            // Any failure, including a missing config entry or a network error, gives an empty
            // string instead of an exception.
            return string.Empty;
         }
    }
}
