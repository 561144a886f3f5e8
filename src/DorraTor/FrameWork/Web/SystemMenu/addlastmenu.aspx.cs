/*
 * Sets up the page for adding a bottom-level menu under a parent menu given in the query string.
 * Page_Load checks permission and rejects parent codes that are shorter than six characters or not
 * found. It then reads the type of the menu named by the first six characters and presets the type
 * radio buttons to match. Finally it shows the parent code and encodes the ParentCode field in
 * place.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Partner.Util;
using DorraTor.FrameWork.Entity;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Utility;

namespace DorraTor.FrameWork.Web.SystemMenu
{
	/// <summary>
	/// <changelog>
	/// <remark>
	/// 添加末级菜单
	/// </remark>
	/// </changelog>
	/// </summary>
	public class AddLastMenu : PageBase
	{
		#region Attribute Declare
        protected System.Web.UI.WebControls.Literal LiParentCode;
        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile) );
            }
        }
        protected System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }
        /// <summary>
        /// Page_Load ties each button to a menu type: type0 to master, type1 to relation and type9
        /// to hidden.
        /// </summary>
        protected HtmlInputRadioButton type0;
        protected HtmlInputRadioButton type1;
        protected HtmlInputRadioButton type9;
        /// <summary>
        /// Holds the raw query-string code until the end of Page_Load, then holds its encoded form.
        /// </summary>
        protected string ParentCode;
		#endregion 

		protected void Page_Load(object sender, System.EventArgs e)
		{
            // 检查用户有否有操作模块
            if( ! CheckPurview(PurviewConst.SYSTEM_MENU_MANAGE_MANAGE) )
            {
                SetErrorMsg("您没有增加末级菜单的权限，请联系管理人员开通 *^_^*");
            }
            ParentCode = PTNRequest.GetQueryString("ParentCode");
            EnSystemMenu enMneu = BizSystemMenu.GetEntryByMenuCode( ParentCode );
            if(ParentCode.Length < 6 || enMneu == null )
            {
                SetErrorMsg("系统和子系统不能创建末级菜单"); 
                return ;
            }
            // The first six characters name the subsystem, so "ABCDEFGH" looks up "ABCDEF"; the
            // length check above keeps Substring in range.
            string subSysCode = ParentCode.Substring(0, 6);
            enMneu = BizSystemMenu.GetEntryByMenuCode(subSysCode);
            // A type that matches no case leaves every radio button unchecked and enabled.
            switch( enMneu.Type )
            {
                case Const.Mode_MasterMenu:
                    type0.Checked = true;
                    type1.Disabled = true;
                    break;
                case Const.Mode_RelationMenu:
                    type1.Checked = true;
                    type0.Disabled = true;
                    break;
                // A hidden subsystem forces the hidden type and locks the other two buttons.
                case Const.Mode_HideMenu:
                    type9.Attributes.Add("title", "父系菜单设置为隐藏类型，这里也必须是隐藏类型");
                    type9.Checked = true;
                    type1.Disabled = type0.Disabled = true;
                    break;
            }
            // Runs before the encoding below, so the literal gets the processed code rather than
            // the encoded one.
            LiParentCode.Text = StringUtil.Process(ParentCode);
			// 编码菜单编码参数
            Tools.EncodeOrDecode(true, "+ml", ref ParentCode);
		}
	}
}
