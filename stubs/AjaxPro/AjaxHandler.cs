// 替身：QUALARA.AjaxPro 的 HTTP 处理程序（见 JavaScriptValues.cs 顶部说明）。
// 浏览器脚本 POST /ajaxpro/<类型全名[,程序集]>.ashx?method=<方法名>，正文为以参数名为键的 JSON 对象；
// 只运行标有 [AjaxMethod] 的公开方法，回答 {"value":...} 或 {"error":{"Message","Type"}}。
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.SessionState;

namespace QUALARA.AjaxPro
{
    public class AjaxHandler : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable { get { return true; } }

        private sealed class RequestProcessor : IMethodProcessor
        {
            public RequestProcessor(HttpContext context, Type type) : base(context, type) { }
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "application/json";
            context.Response.ContentEncoding = Encoding.UTF8;
            object result;
            try
            {
                result = Run(context);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                result = e;
            }
            string key = result is Exception ? "error" : "value";
            context.Response.Write("{\"" + key + "\":" + JavaScriptSerializer.Serialize(result) + "}");
        }

        private static object Run(HttpContext context)
        {
            string typeName = HttpUtility.UrlDecode(Path.GetFileNameWithoutExtension(context.Request.FilePath));
            string methodName = context.Request.QueryString["method"] ?? context.Request.Headers["X-AjaxPro-Method"];
            Type type = FindType(typeName);
            if (type == null)
                return new TypeLoadException("找不到类型：" + typeName);

            RequestProcessor processor = new RequestProcessor(context, type);
            processor.MethodName = methodName;
            if (processor.Method == null || !IMethodProcessor.IsAjaxMethod(processor.Method))
                return new MissingMethodException(type.FullName, methodName);

            string json;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                json = reader.ReadToEnd();
            processor.Parameters = processor.RetreiveParameters(json.Trim());
            return new ProcessorHelper(processor).Invoke();
        }

        private static Type FindType(string name)
        {
            Type t = Type.GetType(name, false, true);
            if (t != null) return t;
            string shortName = name.Split(',')[0].Trim();
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                t = a.GetType(shortName, false, true);
                if (t != null) return t;
            }
            return null;
        }
    }
}
