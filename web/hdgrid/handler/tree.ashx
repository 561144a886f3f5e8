<%@ WebHandler Language="C#" Class="HDGrid.TreeHandler" %>
// 表格配置（?fc=）中 TreeTable 指定的分类树：action=nodes 取节点串，action=info&id= 取一个节点，
// action=edit&subaction=add|rename|delete|moveto|moveup|movedown 编辑节点（HDGrid.CommonTree），编辑后清除树缓存。
// 只为能打开该表格（/hdgrid/hdgrid.aspx?fc=...）的已登录用户服务。
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using DorraTor.EaLogin;

namespace HDGrid
{
    public class TreeHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            string fc = context.Request.QueryString["fc"];
            string gridUrl = "http://" + context.Request.Url.Authority + "/hdgrid/hdgrid.aspx?fc=" + fc;
            if (!EaUser.IsLogin || string.IsNullOrEmpty(fc) || !EaUser.CheckUrlPurview(gridUrl))
            {
                context.Response.Write("您没有访问该页面的权限，请联系管理人员开通 *^_^*");
                return;
            }
            DataSet ds = QUALARA.AjaxInvoke.GridDesign.GetCacheConfigDataSet(fc);
            if (ds == null || !ds.Tables[0].Columns.Contains("TreeTable") || ds.Tables[0].Rows[0]["TreeTable"].ToString() == "")
            {
                context.Response.Write("表格配置不存在或没有分类树：" + fc);
                return;
            }
            CommonTree tree = new CommonTree();
            tree.TableName = ds.Tables[0].Rows[0]["TreeTable"].ToString();
            tree.RootName = ds.Tables[0].Columns.Contains("TreeRoot") ? ds.Tables[0].Rows[0]["TreeRoot"].ToString() : null;
            switch ((context.Request.QueryString["action"] ?? "").ToLower())
            {
                case "nodes":
                    context.Response.Write(tree.GetTreeNodes());
                    break;
                case "info":
                    context.Response.Write(tree.GetInfo(context.Request.QueryString["id"]));
                    break;
                case "edit":
                    string result = tree.EditTreeViewAction();
                    tree.ClearCache_Related();
                    context.Response.Write(result);
                    break;
            }
        }
    }
}
