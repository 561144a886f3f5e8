/*
 * Renders the members of the user group named by the GroupCode query string, and uses the group's
 * configured type to decide whether members can be managed here. Page_Load checks access, sets the
 * isForSuperAdmin flag and binds the members to the repeater. It also builds two strings for the
 * page markup: a comma-separated ID list and a JavaScript object literal that maps each ID to a
 * display name. GetCheckboxAttr turns the isForAdmin and isForSuperAdmin flags into checkbox
 * attributes for each member.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.Profile;
using System.Collections.Generic;
using DorraTor.EaLogin;
using DorraTor.FrameWork;

namespace DorraTor.FrameWork.Web.UserGroup
{

    public class MemberList : PageBase, IRequiresSessionState
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl LiTabForGroupMembers;
        protected System.Web.UI.WebControls.Repeater list;
        protected System.Web.UI.HtmlControls.HtmlTableRow trForAdmin;

        /// <summary>
        /// 操作人的ID
        /// </summary>
        protected long operatingUserIDLong = EaUser.Instance.UserID;
        /// <summary>
        /// 分组的编码 
        /// </summary>
        protected new string GroupCode;
        /// <summary>
        /// 分组里的UserID，多个用 , 分开
        /// </summary>
        protected string UseridList;
        /// <summary>
        /// 分组里的用户ID和用户名，程序中组成字符串
        /// </summary>
        protected string UserNameList;
        /// <summary>
        /// Number of group members loaded; stays 0 when no member list comes back.
        /// </summary>
        protected int count;

        /// <summary>
        /// 是否是可以设置组
        /// </summary>
        protected bool isForAdmin = false;
        /// <summary>
        /// 是否是可以设置超级管理员组
        /// </summary>
        protected bool isForSuperAdmin = false;

        protected new DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
        protected new HttpApplication ApplicationInstance { get { return Context.ApplicationInstance; } }

        protected void Page_Load(object sender, EventArgs e)
        {
            GroupCode = PTNRequest.GetQueryString("GroupCode");
            if (string.IsNullOrEmpty(GroupCode))
            {
                // With no group code nothing is loaded or bound, and every field keeps its
                // default.
                return;
            }
            if (!Tools.IsCanDoGroupMember(GroupCode))
            {
                SetErrorMsg("您没有访问组成员的权限，请联系管理人员开通 *^_^*");
            }
            long userId = EaUser.Instance.UserID;
            LiTabForGroupMembers.Visible = false;
            // Stays true when the group is not found, so a missing group still takes the
            // full-access branch below after its error message is set.
            bool isCanAccess = true;
            FrameWork.Entity.EnUserGroup entry = FrameWork.Business.BizUserGroup.GetEntryByGroupCode(GroupCode);
            if (entry != null)
            {
                // Full access requires the SuperAdminOnly flag; a group with only the All flag
                // raises no error but falls into the read-only branch.
                isCanAccess = Tools.CheckGroupType(entry.GroupType, GroupAdminFlag.SuperAdminOnly);
                if (!isCanAccess && !Tools.CheckGroupType(entry.GroupType, GroupAdminFlag.All))
                {
                    SetErrorMsg("组配置里不允许在这里查看组的成员信息!");
                }
            }
            else
            {
                SetErrorMsg("不存在的组!");
            }
            if (isCanAccess)
            {
                isForSuperAdmin = true;
                LiTabForGroupMembers.Visible = true;
            }
            else
            {
                trForAdmin.Visible = true;
                trForAdmin.Cells[0].InnerHtml = "该组的配置不允许在此进行成员操作！";
            }


            EaUser user = EaUser.Instance;
            string corpRoleGroup = user.CorpRoleGroup;

            List<FrameWork.Entity.EnUserGroupUser> groupUserList = DorraTor.FrameWork.Business.BizUserGroupUser.GetEntryList(GroupCode);
            List<FrameWork.Entity.EnUserGroupUser> displayGroupUserList = new List<FrameWork.Entity.EnUserGroupUser>();
            if (groupUserList != null)
            {
                System.Text.StringBuilder idlistSb = new System.Text.StringBuilder();
                foreach (FrameWork.Entity.EnUserGroupUser item in groupUserList)
                {
                    displayGroupUserList.Add(item);
                    // Each ID gets a trailing comma, which is trimmed after the loop; for example,
                    // IDs 5 and 7 give "5,7".
                    idlistSb.AppendFormat("{0},", item.UserID);
                }
                count = displayGroupUserList.Count;
                if (idlistSb.Length > 0)
                {
                    // With no members, UseridList stays null and is passed on as null.
                    UseridList = idlistSb.ToString().TrimEnd(',');
                }
                idlistSb.Remove(0, idlistSb.Length);
                System.Data.DataRow[] drlist = Tools.GetUserListByUserIdList(UseridList);

                // Starts the JavaScript object literal with an opening brace.
                idlistSb.AppendFormat("{{", Environment.NewLine);
                if (drlist != null)
                {
  
                    foreach (System.Data.DataRow dr in drlist)
                    {
                        // Keys are prefixed with u_, and both key and value are
                        // JavaScript-string-encoded, with the user ID standing in for an empty
                        // name. For example, user 5 "Li" and user 7 with no name give 'u_5':'Li'
                        // and 'u_7':'7', each on its own line.
                        idlistSb.AppendFormat(" {2}\t'u_{0}':'{1}',", HttpUtility.JavaScriptStringEncode(dr["userid"].ToString()),
                            HttpUtility.JavaScriptStringEncode(string.IsNullOrEmpty(dr["username"].ToString()) ? dr["userid"].ToString() : dr["username"].ToString())
                            , Environment.NewLine);
                    }
                    // Drops the last entry's trailing comma so the literal stays valid; when no
                    // rows come back, the result is just the braces around a newline.
                    if (drlist.Length > 0)
                        idlistSb.Remove(idlistSb.Length - 1, 1);
                    idlistSb.AppendFormat("{0}}}", Environment.NewLine);
                    UserNameList = idlistSb.ToString();
                }
                else
                {
                    UserNameList = "{}";
                }

                list.DataSource = displayGroupUserList;
                list.DataBind();
            }

        }

        /// <summary>
        /// Returns extra HTML attributes for a member's checkbox: hidden for user type 9, disabled
        /// on the operating user's own row, disabled for type 1 while isForAdmin is set, and hidden
        /// when both flags are equal; otherwise it returns an empty string and the box stays
        /// usable.
        /// </summary>
        protected string GetCheckboxAttr(FrameWork.Entity.EnUserGroupUser entry)
        {
            int userType = entry.UserType;
            if (userType == 9)
            {
                return " style=\"display:none;\"";
            }
            if (entry.UserID == operatingUserIDLong)
            {
                return " disabled=\"true\" title=\"您不能管理自己\"";
            }
            if (userType == 1
                || userType == 9)
            {
                if (isForAdmin)
                {
                    return " disabled=\"true\" title=\"您没有权限管理\"";
                }
            }
            // For example, a SuperAdminOnly group gets isForSuperAdmin true and isForAdmin false
            // from Page_Load, so its rows reach the empty string.
            if (isForAdmin == isForSuperAdmin)
            {
                return " style=\"display:none;\"";
            }

            return "";
        }
    }
}
