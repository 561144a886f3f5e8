/*
 * Builds the data for an admin page when it loads. Root entries from GetXmlDict and
 * GetSystemRoot(true) are merged by key into nvc. The GetSystemRoot entries are also turned into a
 * text template and into script-style default assignments, both kept in protected fields, and are
 * bound to the repeater.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DorraTor.WebAdmin;
using DorraTor;
using DorraTor.WebAdmin.Entity;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;

namespace DorraTor.FrameWork.Web
{
    public class SystemRootConfig : PageBase, System.Web.SessionState.IRequiresSessionState
    {
        protected Repeater rpList;

        protected string template;

        protected string defaultConfig;

        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
        }


        protected HttpApplication ApplicationInstance
        {
            get { return Context.ApplicationInstance; }
        }



        protected void Page_Load(object sender, EventArgs e)
        {

            Dictionary<string, EnSystemRoot> dict = DorraTor.WebAdmin.SystemRootConfig.GetXmlDict();
            foreach (var item in dict)
            {
                nvc.Add(item.Key, item.Value.Url);
            }


            StringBuilder sb = new StringBuilder();


            StringBuilder sbDefaultConfig = new StringBuilder();
            {
                #region 动态xml

                Dictionary<string, EnSystemRoot> list = DorraTor.WebAdmin.SystemRootConfig.GetSystemRoot(true);
                foreach (var roots in list)
                {
                    // Keys already loaded from GetXmlDict keep their URL, and only missing keys
                    // are added. Without this check, Add would append a second value under the
                    // same key.
                    if ( nvc[roots.Key] == null )
                    {
                        nvc.Add(roots.Key, roots.Value.Url);
                    }

                    // The url attribute holds a [key] placeholder instead of the URL. The doubled
                    // backslashes write a literal \t, a literal \n and a trailing backslash before
                    // each newline. For example, key a with name A gives \t<root key="a" name="A"
                    // url="[a]" />\n\ .
                    sb.AppendFormat("\\t<root key=\"{0}\" name=\"{1}\" url=\"[{0}]\" />\\n\\{2}", roots.Value.Key, roots.Value.Name, Environment.NewLine);
                    sbDefaultConfig.AppendFormat("defaultConfig[\"{0}\"]=\"{1}\";{2}", roots.Value.Key, roots.Value.Url, Environment.NewLine);
                }

                template = sb.ToString();

                this.defaultConfig = sbDefaultConfig.ToString();
                this.rpList.DataSource = list.Values;
                this.rpList.DataBind();
                #endregion
            }
        }




        /// <summary>
        /// The collection is created with the page instance, so it is empty until Page_Load fills
        /// it.
        /// </summary>
        protected NameValueCollection nvc = new NameValueCollection();



    }
}
