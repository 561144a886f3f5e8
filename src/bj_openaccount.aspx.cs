/*
 * A page with two buttons that switch the current corporation's "IsAccountOpen" setting on or off.
 * Each handler writes the value ("1" or "0") to the CO_Config row for the page's CorpID. It then
 * mirrors the value into CorpCache and shows a confirmation alert in the browser.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using System.Web.SessionState;
using DorraTor.FrameWork.Utility;

public class bj_openaccount : DorraTor.WebAdmin.BasePage, System.Web.SessionState.IRequiresSessionState
{
    protected Button OpenAcc;
    protected Button CloseAcc;
    protected HtmlForm form1;

    #region Page Property
    /// <summary>
    /// Gives typed access to the request's profile by casting Context.Profile to DefaultProfile.
    /// </summary>
    protected DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)Context.Profile;
        }
    }
    protected HttpApplication ApplicationInstance
    {
        get
        {
            return Context.ApplicationInstance;
        }
    }
    #endregion

    #region Page Event

    protected void Page_Load(object sender, EventArgs e)
    {

    }
    protected void OpenAcc_Click(object sender, EventArgs e)
    {
        // Opens a database operator on the shared connection string; it is disposed once both the
        // write and the cache update have finished.
        QUALARA.Components.Database.DbOperator db = QUALARA.Components.Database.DbBridge.GetDbOperator(DorraTor.FrameWork.Utility.Common.DataSqlConnStr);
        // Updates the row if one exists, otherwise inserts it with Type 2 and subs 'SYS', so the
        // flag is written whether or not the corporation has been configured before.
        if (db.CheckExistRecord("CO_Config", string.Format("Name='IsAccountOpen' AND CorpID={0}", CorpID)))
        {
            db.ExecSqlCommand(string.Format("UPDATE CO_Config SET Value='1' WHERE Name='IsAccountOpen' AND CorpID={0}", CorpID));
        }
        else
        {
            db.ExecSqlCommand(string.Format("INSERT INTO CO_Config(Name,Value,CorpID,Type,subs)VALUES('IsAccountOpen','1',{0},2,'SYS')", CorpID));
        }
        // Updating the cache after the database write lets later reads of the cached config see
        // the new value.
        CorpCache.Get(CorpID).SetConfig("IsAccountOpen", 1);
        db.Dispose();
        // Both handlers use the script key "skdf"; only one handler runs per postback, so the
        // alerts never collide.
        Page.ClientScript.RegisterStartupScript(typeof(Page), "skdf", string.Format("alert('{0}')", "系统期初建账完毕，可以开始进行业务录入了！"), true);
    }
    /// <summary>
    /// Mirrors OpenAcc_Click but writes "0" to the database and the cache, returning the
    /// corporation to its opening-balance state.
    /// </summary>
    protected void CloseAcc_Click(object sender, EventArgs e)
    {
        QUALARA.Components.Database.DbOperator db = QUALARA.Components.Database.DbBridge.GetDbOperator(DorraTor.FrameWork.Utility.Common.DataSqlConnStr);
        if (db.CheckExistRecord("CO_Config", string.Format("Name='IsAccountOpen' AND CorpID={0}", CorpID)))
        {
            db.ExecSqlCommand(string.Format("UPDATE CO_Config SET Value='0' WHERE Name='IsAccountOpen' AND CorpID={0}", CorpID));
        }
        else
        {
            db.ExecSqlCommand(string.Format("INSERT INTO CO_Config(Name,Value,CorpID,Type,subs)VALUES('IsAccountOpen','0',{0},2,'SYS')", CorpID));
        }
        CorpCache.Get(CorpID).SetConfig("IsAccountOpen", 0);
        db.Dispose();
        Page.ClientScript.RegisterStartupScript(typeof(Page), "skdf", string.Format("alert('{0}')", "系统回复到期初状态，可以继续修改期初！"), true);
    }
    #endregion
}
