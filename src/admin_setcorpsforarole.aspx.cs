/*
 * Admin page that links a role to a set of units. Without an act parameter, init finds which units
 * already hold the role. With act=save, the page compares the posted old and new unit lists, adds
 * or deletes each changed unit's AdminID user in the role's group, and drops that unit's cached
 * system menu. It writes an empty string on success, "err" or "error" otherwise, and ends the
 * response.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

using QUALARA.Components;
using DorraTor.FrameWork.Business;
using DorraTor.FrameWork.Utility;

//功能：角色提取自一个单位，则返回该单位ID

public partial class admin_setcorpsforarole : DorraTor.WebAdmin.BasePage
{
    /// <summary>
    /// Semicolon-separated unit IDs filled by init; it stays empty on the save path.
    /// </summary>
    protected string selectedCorpIDs = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        string action = Request.QueryString["act"];

        switch (action)
        {
            case "save":
                this.save();
                break;
            default:
                this.init();
                break;
        }
    }

    #region private void init()
    private void init()
    {
        string sqlwhere = "ID IN(SELECT CorpID FROM ZZ_Person WHERE UserID IN(SELECT UserID FROM EA_UserGroupUser WHERE GroupCode='{0}'))";
        // Single quotes in the rc query value are doubled so the code stays inside the quoted SQL
        // literal; a missing rc becomes an empty code.
        sqlwhere = string.Format(sqlwhere, (Request.QueryString["rc"] ?? "").Replace("'", "''"));

        // A unit counts as selected when any person in it has a user in the role's group; the
        // returned list has its commas switched to semicolons to match the format save receives.
        selectedCorpIDs = QUALARA.Components.Database.StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, "SELECT ID FROM ZZ_Unit WHERE " + sqlwhere).Replace(",", ";");
    }
    #endregion

    private void save()
    {
        string result = "";
        try
        {
            string rolecode = Request.Form["rc"];   //角色代码
            string oldCorpids = Request.Form["oldCorpids"]; //老数据 1;2;3;
            string newCorpids = Request.Form["newCorpids"]; //新数据 2;3

            // A missing oldCorpids or newCorpids throws here and lands in the catch; a trailing
            // semicolon, as in 1;2;3;, yields an empty last entry.
            string[] str_old_corpids = oldCorpids.Split(';');
            string[] str_new_corpids = newCorpids.Split(';');

            // Loaded once so each unit ID can be mapped to its AdminID without another query per
            // unit.
            DataTable dtAll = QUALARA.Components.Database.StaticSqlDbOperator.ExecSqlForTable(Common.EACommonConnStr, string.Format("SELECT ID,AdminID FROM ZZ_Unit"));
            if (dtAll == null)
            {
                result = "err";
            }
            else
            {
                bool isEqualCorps = true;
                List<string> insertCorps = new List<string>();    //要增加拥有该角色的单位
                List<string> deleteCorps = new List<string>();    //要删除拥有该角色的单位
                List<string> list_old_corpids = Util.StringArrayToList(str_old_corpids);
                List<string> list_new_corpids = Util.StringArrayToList(str_new_corpids);

                //验证当前和以前的单位数量是否相同，不同则肯定有修改
                if (str_new_corpids.Length != str_old_corpids.Length)
                    isEqualCorps = false;
                else
                {
                    // Same count and every new ID found among the old ones means nothing changed;
                    // with duplicates, e.g. old 1;2 and new 1;1, the lists also count as equal.
                    foreach (string corpid in str_new_corpids)
                    {
                        if (!list_old_corpids.Contains(corpid))
                        {
                            //任意一个新的，但又没有在老的里面找到，就说明该单位不同
                            isEqualCorps = false;
                        }
                    }
                }

                //说明有修改过
                if (!isEqualCorps)
                {
                    //得到要增加拥有该角色的单位，取出当前选定单位比以前旧单位多出来的单位
                    foreach (string corpids in str_new_corpids)
                    {
                        // Skips the empty entries that trailing or doubled semicolons produce.
                        if (string.IsNullOrEmpty(corpids))
                            continue;

                        if (!list_old_corpids.Contains(corpids))
                        {
                            insertCorps.Add(corpids);
                        }
                    }
                    //得到要删除掉的单位，比如上次修改的单位有 1,2,3，再修改，新的单位有 2,3 ,则去掉 1
                    foreach (string corpids in str_old_corpids)
                    {
                        if (string.IsNullOrEmpty(corpids))
                            continue;

                        if (!list_new_corpids.Contains(corpids))
                        {
                            // Example: old 1;2;3; and new 2;3; differ in length (4 vs 3), give no
                            // inserts and delete only 1.
                            deleteCorps.Add(corpids);
                        }
                    }

                    //循环增加数据
                    foreach (string corpids in insertCorps)
                    {
                        // An ID with no ZZ_Unit row makes [0] throw, jumping to the catch and
                        // leaving the remaining IDs in both loops unprocessed.
                        BizUserGroupUser.AddList(rolecode, dtAll.Select(string.Format("ID={0}", corpids))[0]["AdminID"].ToString(),true);
                        // Drops the cached system menu keyed by this unit ID.
                        HttpContext.Current.Cache.Remove(Const.CACHE_PURVIEW_SYSTEM_MENU + "_" + corpids);
                    }

                    //循环删除数据
                    foreach (string corpids in deleteCorps)
                    {
                        BizUserGroupUser.UserGroupUserDelete(rolecode, dtAll.Select(string.Format("ID={0}", corpids))[0]["AdminID"].ToString(), false);
                        HttpContext.Current.Cache.Remove(Const.CACHE_PURVIEW_SYSTEM_MENU + "_" + corpids);
                    }
                }
            }
        }
        catch
        {
            // Changes made by earlier iterations are not reverted here.
            result = "error";
        }
        // An empty result means success, including when the lists were judged equal and nothing
        // was written.
        Response.Write(result);
        Response.End();
    }
}
