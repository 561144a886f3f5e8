using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DorraTor.FrameWork.Entity;
using System.Text;
using System.Text.RegularExpressions;
using DorraTor.EaLogin;

namespace DorraTor.FrameWork.Web.UserGroup
{
    public partial class GroupPurview : DorraTor.FrameWork.Web.PageBase
    {
        protected StringBuilder json = new StringBuilder();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!CheckPurview(DorraTor.FrameWork.Web.PurviewConst.PURVIEW_GROUP_USE_MANAGE))
            {
                SetErrorMsg("您没有访问组可使用权限管理的权限，请联系管理人员开通 *^_^*");
            }

            StringBuilder sb = new StringBuilder();
            EaUser user = EaUser.Instance;
            string limitRole = user.CorpRoleGroup;
            bool isMaster = string.IsNullOrEmpty(limitRole);

            var list = new GroupHelper().GetTheList(EnGroupGroupAdmin.EnumAdminType.UsePurview);

            json.Append("var p={};");
            foreach (var item in list)
            {
                if (isMaster)
                {
                    if (Partner.Util.TypeParse.IsNumeric(item.GroupEntry.GroupCode.Substring(0, 3))
                        || new Regex(@"\d").IsMatch(item.GroupEntry.GroupCode.Substring(0, 3)))
                    {
                        continue;
                    }
                    else if ((user.UserID != 999999 && item.GroupEntry.GroupCode=="ADMSUP"))
                    {
                        continue;
                    }
                }
                else
                {
                    if (!item.GroupEntry.GroupCode.StartsWith(limitRole))
                    {
                        continue;
                    }
                }

                var code = Tools.Encode(item.GroupEntry.GroupCode, "gum");

                if (item.IsInBranchList)
                {
                    json.AppendFormat("p._{0}={{ f:{2},t:{3} }};{1}", code, Environment.NewLine, 1, item.AdminType);
                }
                else if (item.IsBeSingleAdmin)
                {
                    json.AppendFormat("p._{0}={{ f:{2},t:{3} }};{1}", code, Environment.NewLine, 0, item.AdminType);
                }

                if (item.GroupEntry.ParentCode == "0" || item.GroupEntry.ParentCode == "") //根
                {
                    if (item.IsInBranchList || item.IsBeSingleAdmin)
                    {
                        sb.AppendFormat("var tree{1} = new _t('{0}',null,null,null,null,'{3}');tree.add(tree{1});{2}",
                            HttpUtility.JavaScriptStringEncode(item.GroupEntry.GroupName), item.GroupEntry.GroupCode, Environment.NewLine, code);
                    }
                    else
                    {
                        sb.AppendFormat("var tree{1} = new _ts('{0}',null,null,null,'color:#808080; ');tree.add(tree{1});{2}",
                            HttpUtility.JavaScriptStringEncode(item.GroupEntry.GroupName), item.GroupEntry.GroupCode, Environment.NewLine);
                    }
                }
                else
                {
                    if (item.IsInBranchList || item.IsBeSingleAdmin)
                    {
                        sb.AppendFormat("var tree{1} = new _t('{0}',null,null,null,null,'{4}');{3}.add(tree{1});{2}",
                        HttpUtility.JavaScriptStringEncode(item.GroupEntry.GroupName), item.GroupEntry.GroupCode, Environment.NewLine, "tree" + item.GroupEntry.ParentCode, code);
                    }
                    else
                    {
                        sb.AppendFormat("var tree{1} = new _ts('{0}',null,null,null,'color:#808080; ');{3}.add(tree{1});{2}",
                        HttpUtility.JavaScriptStringEncode(item.GroupEntry.GroupName), item.GroupEntry.GroupCode, Environment.NewLine, "tree" + item.GroupEntry.ParentCode);
                    }
                }
            }
            json.AppendLine("var json = p;");
            tree = sb.ToString();
        }
        protected string tree;
    }
}
