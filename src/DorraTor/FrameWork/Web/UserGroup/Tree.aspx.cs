/*
 * Builds, for a posted request, JavaScript source for a checkbox tree of options plus a lookup
 * object. Page_Load reads form fields, finds a class config by Type, loads that config's options
 * under ParentValue, and emits one tree item per option. Each item is added to the root tree or to
 * the item variable named after its parent, and the results stay in protected string fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.Profile;
using System.Web.SessionState;

using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;


namespace DorraTor.FrameWork.Web.UserGroup
{
    public class Tree : PageBase, IRequiresSessionState
    {
        protected string tree;
        protected string name;
        protected string id;
        protected string Disabled;
        protected string CallBackFunctionName;
        protected string Type;
        protected StringBuilder dict;
        protected new DefaultProfile Profile
        {
            get
            {
                return (DefaultProfile)this.Context.Profile;
            }
        }
        protected new HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }
        protected void Page_Load(Object sender, EventArgs e)
        {
            id = Request.Form["id"];
            // Concatenating with "" turns a missing field into an empty string, so an absent Type
            // falls back to "1".
            Type = "" + Request.Form["Type"];
            if (string.IsNullOrEmpty(Type))
            {
                Type = "1";
            }
            // Any value other than exactly "true", including null, yields "false".
            Disabled = (Request.Form["Disabled"] == "true" ? "true" : "false");
            CallBackFunctionName = Request.Form["CallBackFunctionName"];
            string ParentValue = "" + Request.Form["ParentValue"];
            EnClassConfig config = BizClassConfig.GetConfigByType(Type);
            if (config == null)
            {
                // With no config, tree, name and dict stay null.
                return;
            }
            name = config.Name;
            StringBuilder s_tree = new StringBuilder();
            dict = new StringBuilder();
            dict.Append("var _dict={};");
            List<EnOption> l_option = BizOption.GetOptionList(config, ParentValue);
            // Incremented before use, so the first option maps to 4, the second to 5.
            int i = 3;
            foreach (EnOption i_option in l_option)
            {
                ++i;
                // Items with an empty or "0" parent go on the root tree. Others call add on ti
                // plus the parent value, so a parent must come before its children in the list.
                if (i_option.ParentValue == "" || i_option.ParentValue == "0")
                {
                    s_tree.AppendFormat("var ti{1} = new WebFXCheckBoxTreeItem('{0}','','','','','','{1}',lockImg);tree.add(ti{1});{2}",
                        HttpUtility.JavaScriptStringEncode(i_option.Text), i_option.Value, Environment.NewLine, 0);
                }
                else
                {
                    s_tree.AppendFormat("var ti{1} = new WebFXCheckBoxTreeItem('{0}','','','','','','{1}',lockImg);{3}.add(ti{1});{2}",
                        HttpUtility.JavaScriptStringEncode(i_option.Text), i_option.Value, Environment.NewLine, "ti" + i_option.ParentValue, 0);
                }
                dict.AppendFormat("_dict['{0}']={1};", i_option.Value, i);
            }
            tree = s_tree.ToString();
        }
    }
}
