<%@ WebHandler Language="C#" Class="HDGrid.NetDiskUpload" %>
// 网盘上传：把表单中的文件存入 ?path= 目录（须在网盘配置 ?fc= 的根目录 RootPath 之内），同名文件加序号；只为已登录用户服务。
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.SessionState;
using DorraTor.EaLogin;

namespace HDGrid
{
    public class NetDiskUpload : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            if (!EaUser.IsLogin)
            {
                context.Response.Write("未登录");
                return;
            }
            string configFile = context.Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["HDEConfigXMLPath"] + context.Request.QueryString["fc"] + ".xml");
            if (!File.Exists(configFile))
            {
                context.Response.Write("网盘配置不存在");
                return;
            }
            DataSet config = new DataSet();
            config.ReadXml(configFile);
            string root = Path.GetFullPath(context.Server.MapPath("/" + config.Tables[0].Rows[0]["RootPath"]));
            string dir = Path.GetFullPath(context.Server.MapPath("/" + (context.Request.QueryString["path"] ?? "")));
            if (!(dir + "/").StartsWith(root + "/") || !Directory.Exists(dir) || context.Request.Files.Count == 0)
            {
                context.Response.Write("上传失败");
                return;
            }
            HttpPostedFile file = context.Request.Files[0];
            string name = Path.GetFileNameWithoutExtension(file.FileName), ext = Path.GetExtension(file.FileName);
            string target = Path.Combine(dir, name + ext);
            for (int i = 1; File.Exists(target); i++)
                target = Path.Combine(dir, name + i + ext);
            file.SaveAs(target);
            context.Response.Write("已上传：" + Path.GetFileName(target));
        }
    }
}
