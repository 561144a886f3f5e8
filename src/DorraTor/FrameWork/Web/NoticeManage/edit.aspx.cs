/*
 * Builds the notice edit page: every load fills the subsystem dropdown with the subsystems the
 * current user may manage notices for. Only when Action is "edit" does it then fill the form from
 * the notice named in the query string. Binding runs first, so the disabling and the save button's
 * click handler apply to both new and edited notices.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Entity;
using Partner.Util.Generic;

namespace DorraTor.FrameWork.Web.NoticeManage
{
    public class Edit : PageBase, IRequiresSessionState
    {
        protected HtmlInputHidden NoticeCode;
        protected HtmlSelect SystemCode;
        protected HtmlInputText Title;
        protected HtmlTextArea Content;
        protected HtmlInputButton btnSave;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            bindSelect();
            switch (Action)
            {
                case "edit":
                    InitPage();
                    break;
            }
        }

        #region 初始化页面
        private void InitPage()
        {
            //获取要修改的实体信息
            int autoCode = PTNRequest.GetQueryInt32("noticeCode", 0);

            // A missing or non-numeric noticeCode reads as 0, and Response.End stops the request
            // here, so the lookup below never gets a non-positive code.
            if (autoCode <= 0)
            {
                Response.Write("参数非法");
                Response.End();
            }

            EnSystemNews ens = BizNoticeAdmin.Get(autoCode);

            NoticeCode.Value = ens.AutoCode.ToString();
            Title.Value = ens.Title;
            Content.Value = ens.Content;
        }
        #endregion

        #region 绑定下拉菜单
        private void bindSelect()
        {
            IList<string> codeList = UserHandle.GetPurviewClassCode(PurviewConst.AFFICHE_MANAGE, "SubSystems");
            EntityList<EnSystemMenu> enSystemList = BizSystemMenu.GetSystemList(codeList);
            // With no permitted subsystems the dropdown, title and save button are disabled, but
            // the empty list is still bound below.
            if (enSystemList.Count == 0)
            {
                SystemCode.Disabled = true;
                Title.Disabled = true;
                btnSave.Disabled = true;
            }
            // Action is JavaScript-encoded so it stays a safe quoted argument to the client-side
            // edit function.
            btnSave.Attributes.Add("onclick", "edit('" + HttpUtility.JavaScriptStringEncode(Action) + "')");
            SystemCode.DataSource = enSystemList;
            SystemCode.DataValueField = "MenuCode";
            SystemCode.DataTextField = "MenuName";
            SystemCode.DataBind();
        }
        #endregion

    }
}
