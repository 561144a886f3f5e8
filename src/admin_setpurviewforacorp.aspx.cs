/*
 * Renders and saves the menu-role and special-function grants for one company's administrator
 * account, which is found through the numeric "id" query value. On first load the page finds the
 * person with IsAdmin=1 for that company and checks the boxes for roles the account already holds.
 * Only when the signed-in user's ID is 999999, it also lists the special functions, checking those
 * stored in the unit's comma-separated Belong column. On confirm it looks up the same
 * administrator again from the query string and writes the posted function list. It then compares
 * the posted role list with the current one, adds or removes only the differences, and clears the
 * company's cached menu.
 */
using System;
using System.Data;
using QUALARA.Components.Database;
using System.Collections.Generic;
using DorraTor.FrameWork.Business;
using System.Text;
using QUALARA.Components;
using DorraTor.EaLogin;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin;

public class admin_setpurviewforacorp : BasePage, IRequiresSessionState
{
    #region Controls
    protected Literal ltRole;
    protected Literal ltGXH;
    protected HtmlInputHidden hRoles;
    protected HtmlInputHidden hGXHs;
    protected HtmlInputHidden hUserID;
    protected Button btnConfirm;
    protected HtmlForm form1;
    #endregion

    /// <summary>
    /// Works together with the 999999 user check in both handlers; while it is true, only that user
    /// sees and saves the special-function section.
    /// </summary>
    bool bOnly999999 = true;
     
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            // A missing or non-numeric id ends the response with no output, so both literals stay
            // empty.
            string unitid = Request.QueryString["id"];
            long corpID;
            if (string.IsNullOrEmpty(unitid) || !long.TryParse(unitid, out corpID))
            {
                Response.End();
                return;
            }
            //找到此公司的系统管理员
            DbOperator db = DbBridge.GetDbOperator(Common.FrameWorkSqlConnStr);
            string strAdminUserID = db.ExecuteScalarForNotNull(string.Format("SELECT UserID FROM ZZ_Person WHERE CorpID={0} AND IsAdmin=1", corpID));

            // When the company has no administrator the page returns early, so no checkboxes are
            // rendered.
            if (string.IsNullOrEmpty(strAdminUserID))
            {
                db.Dispose();
                return;
            }
            hUserID.Value = strAdminUserID;

            //已授权的菜单ID列表
            DataTable dtGroupCodes = db.ExecSqlForTable(string.Format("SELECT GroupCode FROM EA_UserGroupUser WHERE LEN(GroupCode)>=6 AND UserID={0} ORDER BY AutoCode", strAdminUserID));
            if (dtGroupCodes == null)
            {
                db.Dispose();
                return;
            }
            List<string> hasCodes = new List<string>();
            foreach (DataRow dr in dtGroupCodes.Rows)
            {
                hasCodes.Add(dr[0].ToString());
            }

            //设置可选部分
            StringBuilder sb = new StringBuilder();

            //菜单授权角色
            DataTable dtMenus = db.ExecSqlForTable("SELECT AutoCode,GroupCode,GroupName FROM EA_UserGroup T WHERE ParentCode='ADM' AND GroupCode<>'ADMSUP' AND GroupCode<>'ADMSYA' AND GroupCode<>'ADMGSW' ORDER BY sort");
            for (int i = 0; i < dtMenus.Rows.Count; i++)
            {
                //单独换行
                if (dtMenus.Rows[i]["GroupCode"].ToString() == "ADMBXS")
                {
                    sb.Append("<div style=\"clear:both;margin-top:10px;display:block;\">&nbsp;</div>");
                }
                // Each checkbox id is cb1_ plus the group code, and its value is the code; a box
                // is checked when the administrator already holds that code.
                sb.AppendFormat("<span><input class=\"input_role\" id=\"cb1_{0}\" type=\"checkbox\" value=\"{0}\" {2} /><label for=\"cb1_{0}\">{1}</label></span>",
                    dtMenus.Rows[i]["GroupCode"],
                    dtMenus.Rows[i]["GroupName"],
                    hasCodes.Contains(dtMenus.Rows[i]["GroupCode"].ToString()) ? "checked" : "");
                if (dtMenus.Rows[i]["GroupCode"].ToString() == "ADMSYA")
                {
                    sb.Append("<div style=\"clear:both;\"></div>");
                }
            }
            ltRole.Text = sb.ToString();
            // Resets the builder so the function section starts empty; if the 999999 check fails,
            // ltGXH is left unset.
            sb.Length = 0;
            {
                //授权行业管理
                string strGXHs = db.ExecuteScalarForNotNull(string.Format("SELECT Belong FROM ZZ_Unit WHERE ID={0}", corpID));
                // Belong is stored comma-separated, e.g. "A,C" becomes ["A","C"], and a function
                // is checked when its Code matches one entry exactly.
                string[] arrGXHs = strGXHs.Split(',');
                List<string> ownGXHs = QUALARA.Components.Util.StringArrayToList(arrGXHs);
                if (bOnly999999 && EaUser.Instance.UserID == 999999)
                {
                    sb.Append("<div class=\"gxh\">");
                    sb.Append("<div class=\"title\">请为此公司授权个性化功能：</div>");
                    sb.Append("<div style=\"clear:both;\"></div>");
                    DataTable dtQuanXian = db.ExecSqlForTable("SELECT Code,Name FROM CO_SpecialFunction ORDER BY sort");
                    for (int i = 0; i < dtQuanXian.Rows.Count; i++)
                    {
                        sb.AppendFormat("<span><input class=\"input_gxh\" id=\"cb2_{0}\" type=\"checkbox\" value=\"{0}\" {2}/><label for=\"cb2_{0}\">{1}</label></span>",
                                        dtQuanXian.Rows[i]["Code"],
                                        dtQuanXian.Rows[i]["Name"],
                                        ownGXHs.Contains(dtQuanXian.Rows[i]["Code"].ToString()) ? "checked" : "");
                    }
                    sb.Append("<div style=\"clear:both;\"></div>");
                    sb.Append("</div>");
                    ltGXH.Text = sb.ToString();
                }
                db.Dispose();
            }

        }
    }
    protected void btnConfirm_Click(object sender, EventArgs e)
    {
        // This value is replaced below by a fresh lookup from the query id, so the posted hidden
        // value is not what gets used.
        string userid = hUserID.Value;
        string strCheckedRoles = hRoles.Value;
        string strGXHs = hGXHs.Value;
        string unitid = Request.QueryString["id"];

        DbOperator db = DbBridge.GetDbOperator(Common.FrameWorkSqlConnStr);
        long adminCorpID;
        if (!long.TryParse(unitid, out adminCorpID))
        {
            db.Dispose();
            return;
        }
        userid = db.ExecuteScalarForNotNull(string.Format("SELECT UserID FROM ZZ_Person WHERE CorpID={0} AND IsAdmin=1", adminCorpID));
        if (string.IsNullOrEmpty(userid))
        {
            db.Dispose();
            return;
        }
        //给公司授权行业号
        long corpID;
        // The function list is written before the change check, so it is saved even when the roles
        // turn out unchanged.
        if (bOnly999999 && EaUser.Instance.UserID == 999999 && long.TryParse(unitid, out corpID))
        {
            db.ExecSqlCommand(string.Format("UPDATE ZZ_Unit SET Belong='{0}' WHERE ID={1}", (strGXHs ?? "").Replace("'", "''"), corpID));
        }



        //变化检查
        bool isTheSame = true;
        List<string> toDelCodes = new List<string>();
        List<string> toAddCodes = new List<string>();
        string oldCodes = OrganManager.GetCheckedRoles(userid);
        string[] arrOldCodes = oldCodes.Split(',');
        string[] arrNewCodes = strCheckedRoles.Split(',');
        List<string> oldList = QUALARA.Components.Util.StringArrayToList(arrOldCodes);
        List<string> newList = QUALARA.Components.Util.StringArrayToList(arrNewCodes);
        // Unchanged means the same count and every new code found in the old list; e.g. old "A,B"
        // and new "B,A" count as the same, and the window closes without touching roles or the
        // cache.
        if (arrNewCodes.Length != arrOldCodes.Length)
        {
            isTheSame = false;
        }
        else
        {
            foreach (string c in arrNewCodes)
            {
                if (!oldList.Contains(c))
                {
                    isTheSame = false;
                }
            }
        }
        if (isTheSame)
        {
            db.Dispose();
            Page.ClientScript.RegisterStartupScript(typeof(Page), "ksjssdfs", "if(parent && parent.child) parent.child.close();else window.close();;", true);
            return;
        }

        foreach (string c in arrNewCodes)
        {
            // A code is added only if it is new and is one of the offerable groups under ADM,
            // using the same exclusions as the rendered list.
            if (!oldList.Contains(c) && db.CheckExistRecord("EA_UserGroup", string.Format("ParentCode='ADM' AND GroupCode<>'ADMSUP' AND GroupCode<>'ADMSYA' AND GroupCode<>'ADMGSW' AND GroupCode='{0}'", c.Replace("'", "''"))))
            {
                toAddCodes.Add(c);
            }
        }

        foreach (string c in arrOldCodes)
        {
            //业务系统管理员单独授权，系统管理菜单本来就是给专业用户的，无法完全屏蔽
            if (c != "ADMSUP" && c != "ADMSYA" && c != "ADMGSW" && !newList.Contains(c))
            {
                toDelCodes.Add(c);
            }
        }

        //更改授权
        foreach (string c in toAddCodes)
        {
            BizUserGroupUser.AddList(c, userid, true);
        }
        foreach (string c in toDelCodes)
        {
            BizUserGroupUser.UserGroupUserDelete(c, userid, false);
        }

        //清除缓存
        System.Web.HttpContext.Current.Cache.Remove(Const.CACHE_PURVIEW_SYSTEM_MENU + "_" + unitid);



        // Reports success, then closes the dialog through the parent's child handle when there is
        // one, otherwise closes the window itself.
        Page.ClientScript.RegisterStartupScript(typeof(Page), "ksjsdfs", "alert('操作成功！');if(parent && parent.child) parent.child.close();else window.close();;", true);
        db.Dispose();
    }
}
