/*
 * Serves a department admin page. A recognised "action" query value gets an OrganManager result
 * written straight to the response, and the request then ends; otherwise department tree nodes
 * load into TreeData for page rendering. Edit and save also clear department-related cache.
 */
using System;
using System.Web;
using DorraTor.WebAdmin;

namespace DorraTor.FrameWork.Web
{
    public class Organ_DeptAdmin : PageBase, System.Web.SessionState.IRequiresSessionState
    {
        #region 定义全局变量
        protected new System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)base.Context.Profile; }
        }
  
        protected  System.Web.HttpApplication ApplicationInstance
        {
            get { return base.Context.ApplicationInstance; }
        } 
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {            
            string action = Request.QueryString["action"];
            // A missing or unmatched action falls to default, so only a plain page request reaches
            // the tree load below.
            switch (action)
            {
                case "EditTreeViewAction":
                    Response.Write(OrganManager.EditTreeViewAction());
                    // Cache is cleared after the edit is written, so later reads rebuild from the
                    // changed data.
                    OrganManager.ClearCache_DeptRelated();
                    // Response.End aborts the request, so the break and the tree load never run
                    // for these actions.
                    Response.End();
                    break;
                case "GetDeptInfo":
                    Response.Write(OrganManager.GetDeptInfo(Request.QueryString["classid"]));
                    Response.End();
                    break;
                case "SaveDeptInfo":
                    Response.Write(OrganManager.SaveDeptInfo(Request.QueryString["classid"]));
                    OrganManager.ClearCache_DeptRelated();
                    Response.End();
                    break;
                default:
                    break;
            }
            TreeData = OrganManager.GetDeptTreeNodes();
        }

        /// <summary>
        /// Stays empty until Page_Load finishes.
        /// </summary>
        public string TreeData = "";
    }
}
