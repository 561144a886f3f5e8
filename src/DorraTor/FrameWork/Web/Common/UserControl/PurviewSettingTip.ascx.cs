/*
 * ASP.NET user control that carries one string, set by its host through Text and stored in a
 * protected field.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace DorraTor.FrameWork.Web.Common.UserControl
{
    public partial class PurviewSettingTip : System.Web.UI.UserControl
    {
        #region 属性
        /// <summary>
        /// Starts empty, so Text reads as an empty string rather than null until it is set.
        /// </summary>
        protected string _text = "";
        public string Text
        {
            get { return _text; }
            set
            {
                // Stores the assigned value unchanged, null included.
                _text = value;
            }
        }
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
