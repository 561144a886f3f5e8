/*
 * Prepares the settings guide page on each load. It builds a JavaScript snippet that declares a
 * purviews object of permission flags, binds notices for the current user's corporation to the
 * list repeater, and looks up a URL prefix from the system root configuration. The snippet and the
 * prefix are kept in the protected json and urlPrefix fields for the page to read.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DorraTor.EaLogin;
using DorraTor.WebAdmin;

namespace DorraTor.FrameWork.Web
{
    public class SettingsGuide : PageBase
    {
        protected System.Web.UI.WebControls.Repeater list;

        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
        }

        protected System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {

            #region 权限处理
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("var purviews={};\n");

            // bool.ToString() gives "True" or "False", and ToLower turns that into a JavaScript
            // literal, for example purviews.MenuAdmin=false;
            sb.AppendFormat("purviews.MenuAdmin={0};\n", CheckPurview(PurviewConst.SYSTEM_MENU_MANAGE).ToString().ToLower());
            // These two flags are written as the literal true, with no CheckPurview call.
            sb.AppendFormat("purviews.GroupAdmin={0};\n", "true");
            sb.AppendFormat("purviews.GroupMemberAdmin={0};\n", "true");
            sb.AppendFormat("purviews.PurviewGrantGroupAdmin={0};\n", CheckPurview(PurviewConst.PURVIEW_GROUP_GRANT_MANAGE).ToString().ToLower());
            sb.AppendFormat("purviews.PurviewUseGroupAdmin={0};\n", CheckPurview(PurviewConst.PURVIEW_GROUP_USE_MANAGE).ToString().ToLower());
            sb.AppendFormat("purviews.PurviewGrantUserAdmin={0};\n", CheckPurview(PurviewConst.PURVIEW_USER_GRANT_MANAGE).ToString().ToLower());
            sb.AppendFormat("purviews.PurviewUseUserAdmin={0};\n", CheckPurview(PurviewConst.PURVIEW_USER_USE_MANAGE).ToString().ToLower());

            json = sb.ToString();
            #endregion

            #region 公告
            int totalCount = 0;

            // Notices are filtered by the current EaUser's CorpID, and the count comes back
            // through totalCount.
            Partner.Util.Generic.EntityList<DorraTor.FrameWork.Entity.EnSystemNews> list1 = DorraTor.FrameWork.Business.BizNoticeAdmin.GetListWithContent("", 1, 10
                                                                           , out totalCount
                                                                            , EaUser.Instance.CorpID
                                                                            );
            this.list.DataSource = list1;
            this.list.DataBind();
            #endregion

            // If the lookup throws, the exception is swallowed and urlPrefix stays null, so page
            // load still finishes.
            try
            {
                urlPrefix = DorraTor.WebAdmin.SystemRootConfig.GetSystemRoot(false)["EA"].Url;
            }
            catch
            {
            }
        }

        protected string json;
        protected string urlPrefix;
    }
}
