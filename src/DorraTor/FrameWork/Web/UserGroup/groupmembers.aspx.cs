/*
 * Handles page load for a group's member list: it reads GroupCode from the query string, checks
 * member access and the group's type with flag 64, and reports problems through SetErrorMsg. It
 * then joins the group's member user IDs into UseridList.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;

namespace DorraTor.FrameWork.Web.UserGroup
{
    public partial class GroupMembers : PageBase
    {
        /// <summary>
        /// 是否有授权角色功能
        /// </summary>
        protected int IsHaveAdminPurview = 1;

        protected string GroupCode = null;
        /// <summary>
        /// Stays null when the member list is null or empty.
        /// </summary>
        protected string UseridList = null;
        protected string GroupCode_True;

        protected string boolStr = "false";

        #region page event

        protected void Page_Load(object sender, EventArgs e)
        {
            GroupCode = this.PTNRequest.GetQueryString("GroupCode");
            this.GroupCode_True = GroupCode;
            // Without a group code, the method returns here and every field keeps its initial
            // value.
            if (string.IsNullOrEmpty(GroupCode)) return;

            #region 权限判断
            if (!Tools.IsCanDoGroupMember(GroupCode))
            {
                this.SetErrorMsg("您没有访问组成员的权限，请联系管理人员开通 *^_^*");
            }

            EnUserGroup en = BizUserGroup.GetEntryByGroupCode(GroupCode);
            if (en != null)
            {
                // The group's type is tested against flag 64 by Tools.CheckGroupType.
                if (!Tools.CheckGroupType(en.GroupType, 64))
                {
                    this.SetErrorMsg("该组设置不允许在此对成员进行操作!");
                }
            }
            else
            {
                this.SetErrorMsg("不存在的组!");
            }
            #endregion

            boolStr = "false";

            #region 取组成员
            List<EnUserGroupUser> ls = BizUserGroupUser.GetEntryList(GroupCode);
            if (ls != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (EnUserGroupUser en1 in ls)
                {
                    sb.AppendFormat("{0},", en1.UserID);
                }
                // The trailing comma is trimmed, so members 3 and 7 yield "3,7".
                if (sb.Length > 0)
                    this.UseridList = sb.ToString().TrimEnd(',');
            }
            #endregion

            this.GroupCode = this.PTNRequest.GetQueryString("GroupCode");
        }

        #endregion
    }
}
