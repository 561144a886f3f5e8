/*
 * Fills the role-group edit form from the group named by the GroupCode query string. Page_Load
 * checks that the caller may change that group, loads its entry and requires its type to match the
 * role type, calling SetErrorMsg when a check fails. It then copies the code suffix, name, memo,
 * inheritance flag and parent code into the page controls. The group's AutoCode goes into the
 * hidden id field after passing through Tools.EncodeOrDecode.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Business;

namespace DorraTor.FrameWork.Web.UserGroup
{
    public class ModiGroup : PageBase, System.Web.SessionState.IRequiresSessionState
    {
        protected HtmlInputHidden id;
        protected Literal LiParentCode;
        protected HtmlInputText GroupCode;
        protected HtmlInputText GroupName;
        protected HtmlInputText GroupMemo;
        protected HtmlInputRadioButton IsInherit1;
        protected HtmlInputRadioButton IsInherit0;
        protected HtmlInputRadioButton IsLastLevel1;
        protected HtmlInputRadioButton IsLastLevel0;
        protected string ParentCode;

        /// <summary>
        /// The cast throws InvalidCastException if the context profile is not a DefaultProfile.
        /// </summary>
        protected new System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile)this.Context.Profile;
            }
        }

        protected new System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            string groupCode = PTNRequest.GetQueryString("GroupCode");
            if (!Tools.IsCanCreateModiDelGroup(groupCode))
            {
                SetErrorMsg("您没有修改角色组的权限，请联系管理人员开通 *^_^*");
            }
            EnUserGroup curGrp = BizUserGroup.GetEntryByGroupCode(groupCode);
            if (curGrp == null)
            {
                SetErrorMsg();
            }
            if (!Tools.CheckGroupType(curGrp.GroupType, (int)GROUTP.ROLE))
            {
                SetErrorMsg("组的设置不允许在此修改角色组");
            }
            ParentCode = curGrp.ParentCode;
            // Only the last three characters are shown, so a code of 001002 displays as 002, and a
            // code shorter than three characters makes Substring throw.
            GroupCode.Value = curGrp.GroupCode.Substring(curGrp.GroupCode.Length - 3);
            GroupName.Value = curGrp.GroupName;
            GroupMemo.Value = curGrp.GroupMemo;
            id.Value = (curGrp.AutoCode).ToString();
            // A stored 0 checks IsInherit0, and any other value checks IsInherit1.
            if (curGrp.IsInherit == 0)
            {
                IsInherit0.Checked = true;
            }
            else
            {
                IsInherit1.Checked = true;
            }

            // Appending an empty string turns a null ParentCode into an empty one before it is
            // processed.
            LiParentCode.Text = StringUtil.Process(ParentCode+"");
            // The ref call rewrites encryptstr in place, and its result replaces the plain
            // AutoCode written to id above.
            string encryptstr=curGrp.AutoCode.ToString();
            Tools.EncodeOrDecode(true, "*g",ref encryptstr);
            id.Value = encryptstr;
            return;     
 
        }
    }
}
