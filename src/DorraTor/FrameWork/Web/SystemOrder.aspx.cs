/*
 * Builds a script-style array of the user's ordered systems, each entry giving a code and a menu
 * name, and stores the user's default number of shown systems for the page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DorraTor.FrameWork.Web;
using System.Collections.Generic;
using DorraTor.FrameWork.Business;
using System.Text;
using DorraTor.FrameWork.Entity;
using DorraTor.EaLogin;

namespace DorraTor.FrameWork.Web
{
    /// <summary>
    /// 主页面个性化设置
    /// </summary>
    public partial class SystemOrder : PageBase
    {
        public SystemOrder()
        {
            // A new builder is made for each page instance, so Page_Load starts from an empty
            // buffer.
            sb = new StringBuilder();
            ea = EaUser.Instance;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            //初始化
            string msg = BizSystemMenu.GetUserOrderedSystemList(ea.UserID);
            List<EnSystemMenu> slm = Tools.GetOrderedSystemList(msg, ea.CorpID);
            sb.Append("[");

            foreach (EnSystemMenu m in slm)
            {
                // Each entry ends with a comma and then a newline.
                sb.AppendFormat("{{ code:'{0}',menu:'{1}'}},{2}", m.MenuCode, m.MenuName, Environment.NewLine);
            }
            // A length above 1 means at least one entry follows the bracket; with no entries the
            // result is just [].
            if (sb.Length > 1)
            {
                // The comma sits just before the trailing newline, so its index is Length - 1 -
                // NewLine.Length; the newline stays in place.
                sb.Remove(sb.Length - 1 - Environment.NewLine.Length, 1);//去掉最后一个,
            }
            sb.Append("]");

            int n = BizSystemMenu.GetUserDefaultShowSystemNum(ea.UserID);
            defaultNum = n;
        }
    }
}
