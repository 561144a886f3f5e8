using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Collections.Generic;
using DorraTor.FrameWork.Entity;
using Partner.Util;
using DorraTor.EaLogin;

namespace DorraTor.FrameWork.Web.UserGroup
{
    public class ListMyGroups : PageBase
    {
        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
        }
        protected System.Web.HttpApplication ApplicationInstance { get { return Context.ApplicationInstance; } }
        protected string tree;
        protected StringBuilder json = new StringBuilder();    // 用于 属性 json 生成
        protected void Page_Load(object sender, EventArgs e)
        {
            #region  用户是否有权限设置
            if (!CheckPurview(PurviewConst.GROUP_CONFIG_PART))
            {
                SetErrorMsg("您没有设置组对组管理的权限，请联系管理人员开通 *^_^*");
            }
            #endregion

            #region 验证是否需要进行菜单过滤
            string menuCode=PTNRequest.GetQueryString("MenuCode");
            if (menuCode!="" && menuCode.Length !=3) 
            {
                // makesure menucode is legal if not legal unpass
                return;
            }
            #endregion
            StringBuilder sbJson = new StringBuilder();
            
            // 获取登录用户 EaUser
            EaUser user = EaUser.Instance;

            // 获取登录用户组角色代码
            string role_GroupCode = user.CorpRoleGroup;
            bool role_bGroup = (string.IsNullOrEmpty(role_GroupCode));//标记是否角色为空
            IList<GroupHelperEntry> grouplist = new GroupHelper().GetTheList(EnGroupGroupAdmin.EnumAdminType.NONE);

            ////////系统组过滤
            json.Append("var p={};");

            foreach (GroupHelperEntry entry in grouplist)
            {
                #region 如果登录用户不是 systemadmin
                if (role_bGroup)
                {
                    if (TypeParse.IsNumeric(entry.GroupEntry.GroupCode.Substring(0, 3)) ||
                        new System.Text.RegularExpressions.Regex(@"\d").IsMatch(entry.GroupEntry.GroupCode.Substring(0, 3)))
                    {

                        continue;
                    }
                    if (user.UserID != 999999 && entry.GroupEntry.GroupCode == "ADMSUP")
                    {
                        // 系统组不可配置权限（树）
                        // 只有最高管理员可以看到 系统组
                        continue;
                    }
                }
                else if (!entry.GroupEntry.GroupCode.StartsWith(role_GroupCode))   // 含当前角色
                {
                    continue;
                }
                #endregion

                if (entry.IsInBranchList)
                {
                    json.AppendFormat("p._{0}={{ f:{2},t:{3} }};{1}", entry.GroupEntry.GroupCode, Environment.NewLine, 1, entry.AdminType);
                }
                else if (entry.IsBeSingleAdmin)
                {
                    json.AppendFormat("p._{0}={{ f:{2},t:{3} }};{1}", entry.GroupEntry.GroupCode, Environment.NewLine, 0, entry.AdminType);
                }

                string groupName = HttpUtility.JavaScriptStringEncode(entry.GroupEntry.GroupName);
                if (entry.GroupEntry.ParentCode == "0" || entry.GroupEntry.ParentCode == "")// 在树的最顶级
                {
                    if (entry.IsInBranchList||entry.IsBeSingleAdmin)
                    {
                        sbJson.AppendFormat("var tree{1} = new _t('{0}',null,null,'','','{1}-{3}-{4}');tree.add(tree{1});{2}"
                        , groupName, entry.GroupEntry.GroupCode, Environment.NewLine, entry.GroupEntry.IsLastLevel,entry.GroupEntry.GroupType);
                    }
                    else
                    {
                        sbJson.AppendFormat("var tree{1} = new _ts('{0}',null,null,null,'color:#808080; ');tree.add(tree{1});{2}"
                            , groupName, entry.GroupEntry.GroupCode, Environment.NewLine);
                    }
                }
                else
                {
                    if (entry.IsInBranchList||entry.IsBeSingleAdmin)
                    {
                        sbJson.AppendFormat("var tree{1} = new _t('{0}',null,null,'','','{1}-{4}-{5}');{3}.add(tree{1});{2}"
                            , groupName, entry.GroupEntry.GroupCode, Environment.NewLine, "tree" + entry.GroupEntry.ParentCode, entry.GroupEntry.IsLastLevel,entry.GroupEntry.GroupType);
                    }
                    else
                    {
                        sbJson.AppendFormat("var tree{1} = new _ts('{0}',null,null,null,'color:#808080; ');{3}.add(tree{1});{2}"
                            , groupName, entry.GroupEntry.GroupCode, Environment.NewLine, "tree" + entry.GroupEntry.ParentCode);
                    }
                }
            }
            tree = sbJson.ToString();
        }
    }
}
