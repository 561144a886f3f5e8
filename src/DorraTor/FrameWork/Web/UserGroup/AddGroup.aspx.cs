/*
 * Handles the page for adding a child user group. On load it reads ParentCode from the query
 * string and checks through Tools that the user may create groups under it. When a parent code is
 * given, it loads that group and checks that the group's type allows children. It then shows the
 * code in a literal and transforms ParentCode in place.
 */
#region Using directives

using System;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Business;
using System.Web;


#endregion Using directives

namespace DorraTor.FrameWork.Web.UserGroup
{
	public class AddGroup : PageBase, System.Web.SessionState.IRequiresSessionState
	{
        protected System.Web.UI.WebControls.Literal LiParentCode;

        protected string ParentCode;

        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile)this.Context.Profile;
            }
        }

        //application对象
        protected HttpApplication ApplicationInstance
        {
            get { return this.Context.ApplicationInstance; }
        }

		protected void Page_Load(object sender, EventArgs e)
		{
            ParentCode = PTNRequest.GetQueryString("ParentCode");
            if (!Tools.IsCanCreateModiDelGroup(ParentCode))
            {
                SetErrorMsg("您没有增加子角色组的权限，请联系管理人员开通 *^_^*");
            }
            // An empty or missing ParentCode skips the parent lookup and the group type check
            // entirely.
            if (!string.IsNullOrEmpty(ParentCode))
            {
                EnUserGroup enPar = BizUserGroup.GetEntryByGroupCode(ParentCode);
                if (enPar == null)
                {
                    SetErrorMsg();
                }
                if (!Tools.CheckGroupType(enPar.GroupType, 2)) //判断父角色组
                {
                    SetErrorMsg("组的设置不允许在此增加子角色组");
                }
            }
            // This runs before the in-place transform below, so the literal shows the processed
            // query value rather than the transformed one.
            LiParentCode.Text = StringUtil.Process(ParentCode);

            //加密/解密
            Tools.EncodeOrDecode(true, "+g", ref ParentCode);
		}
	}
}
