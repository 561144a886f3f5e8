/*
 * Serves network-disk actions to browser script through methods marked AjaxMethod. The static
 * constructor works out basePath from the request path and fills in a default dataPath.
 * GetConfigInfo reads, or creates from a template, an XML settings file named by the caller and
 * writes a serialized object into its Info column. Most other methods pass their arguments
 * straight to ClassLib.NetDisk and return its result; GetDirNodeInfo also appends a search-results
 * node, and CheckPurview grants any code.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using QUALARA.AjaxPro;
using System.Web;
using System.IO;
using QUALARA.Components;
using QUALARA.Components.Utility;

namespace QUALARA.Components.Ajax
{
    public class AjaxInvoke_NetDisk
    {
        /// <summary>
        /// Set once by the static constructor from the path of the request that first touches the
        /// type.
        /// </summary>
        private static string basePath = string.Empty;                          //应用根路径
        /// <summary>
        /// Public and writable; filled from the HDEConfigXMLPath app setting, or derived from
        /// basePath when that setting is empty.
        /// </summary>
        public static string dataPath = ConfigurationSettings.AppSettings["HDEConfigXMLPath"];			//数据文件路径
        /// <summary>
        /// Relative to basePath; the folder holding config_model.xml.
        /// </summary>
        private static string configPath = "HDExplorer/Data/";                  //配置文件路径

        public AjaxInvoke_NetDisk()
        {

        }

        /// <summary>
        /// Runs once per application domain and reads HttpContext.Current, so the type must first
        /// be used during a request. "hdexplorer" wins over "hdgrid". Example:
        /// "/app/HDGrid/page.aspx" gives "/app/", and a path with neither gives "/".
        /// </summary>
        static AjaxInvoke_NetDisk()
        {
            if(HttpContext.Current.Request.Path.ToLower().IndexOf("hdgrid") != -1)
                basePath = HttpContext.Current.Request.Path.Substring(0, HttpContext.Current.Request.Path.ToLower().IndexOf("hdgrid"));

            if (HttpContext.Current.Request.Path.ToLower().IndexOf("hdexplorer") != -1)
                basePath = HttpContext.Current.Request.Path.Substring(0, HttpContext.Current.Request.Path.ToLower().IndexOf("hdexplorer"));
            else if (HttpContext.Current.Request.Path.ToLower().IndexOf("hdgrid") == -1)
                basePath = "/";

            if (string.IsNullOrEmpty(dataPath))
                dataPath = basePath + "HDExplorer/Data/";
        }

        /// <summary>
        /// 获取配置参数文件
        /// </summary>
        [AjaxMethod()]
        public static DataTable GetConfigInfo(String fc)
        {
            // Names that contain "..", '/' or '\' are rejected, so fc can only name a file
            // directly inside dataPath.
            if (fc == null || fc.IndexOf("..") != -1 || fc.IndexOfAny(new char[] { '/', '\\' }) != -1)
                return null;
            string dFilePath = HttpContext.Current.Server.MapPath(dataPath + fc + ".xml");
            DataSet dsFileInfo = null;

            if (File.Exists(dFilePath))
            {
                dsFileInfo = new DataSet();
                dsFileInfo.ReadXml(dFilePath);
            }
            else
            {
                // A new file is created only when CreateOpen is exactly "true"; otherwise an
                // unknown name returns null.
                if (ConfigurationSettings.AppSettings["CreateOpen"] == "true")
                {
                    dsFileInfo = new DataSet();

                    string path = HttpContext.Current.Server.MapPath(basePath + configPath + "config_model.xml");

                    // Copies the template's first row, stamps it with this name and the current
                    // time, and saves it with its schema.
                    dsFileInfo.ReadXml(path);
                    dsFileInfo.Tables[0].Rows[0]["FC"] = fc;
                    dsFileInfo.Tables[0].Rows[0]["CreatedTime"] = DateTime.Now;

                    dsFileInfo.WriteXml(dFilePath, XmlWriteMode.WriteSchema);
                }
                else
                    return null;
            }

            // Expects the first table to have at least one row and an Info column.
            DataRow dr = dsFileInfo.Tables[0].Rows[0];

            JavaScriptObject jsObj = new JavaScriptObject();

            jsObj.Add("ApplicationPath", new JavaScriptString(CommonAPI.GetAppPath()));		//应用根路径
            jsObj.Add("DesignOpen", new JavaScriptString(ConfigurationSettings.AppSettings["DesignOpen"]));
            jsObj.Add("CurrentUser", new JavaScriptString(HttpContext.Current.User.Identity.Name));			//当前用户
            // Every permission flag is the constant true.
            jsObj.Add("accessRight", new JavaScriptBoolean(true));
            jsObj.Add("editRight", new JavaScriptBoolean(true));
            jsObj.Add("browserRight", new JavaScriptBoolean(true));
            jsObj.Add("uploadRight", new JavaScriptBoolean(true));
            jsObj.Add("nameSearchRight", new JavaScriptBoolean(true));
            jsObj.Add("detailSearchRight", new JavaScriptBoolean(true));
            jsObj.Add("downloadRight", new JavaScriptBoolean(true));
            // Info is set after any WriteXml, so it exists only in the returned table and is never
            // saved to the file.
            dr["Info"] = JavaScriptSerializer.Serialize(jsObj);

            return dsFileInfo.Tables[0];
        }

        /// <summary>
        /// 网盘树目录节点
        /// </summary>
        /// <param name="path">目录节点路径</param>
        /// <param name="name">节点名称</param>
        /// <param name="index">第几个节点</param>
        /// <param name="parentId">父节点ID</param>
        /// <param name="bOnlyDir">是否只获取目录</param>
        [AjaxMethod]
        public string GetDirNodeInfo(string path, string name, string parentId, int index, bool bVirDir, bool bNetDisk, bool bOnlyDir)
        {

            StringBuilder strResult = new StringBuilder();

            // index is passed by reference, but the updated value does not reach the script
            // caller.
            strResult.Append(ClassLib.NetDisk.GetDirNodeInfo(path, name, parentId, ref index, bVirDir, bNetDisk, bOnlyDir, false));
            if (bNetDisk)
            {
                // Adds a fixed node '1_2' whose text means search results. It uses double quotes
                // and name=value pairs with nt=1, hcn=0 and a search icon, and modtime is the time
                // of this call.
                strResult.Append("this.nodes['1_2']=\"");
                strResult.Append("text=搜索结果;");
                strResult.Append("modtime=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ";");
                strResult.Append("virpath=无;");
                strResult.Append("nt=1;");
                strResult.Append("hcn=0;");
                strResult.Append("ext=search;");
                strResult.Append("icon=search;");
                strResult.Append("\";");
            }

            return strResult.ToString();

        }

        /// <summary>
        /// 网盘树的子节点(目录和文件)
        /// </summary>
        /// <param name="path">目录节点路径</param>
        /// <param name="parentNodeID">父节点id值</param>
        /// <param name="index">从第几个子节点开始</param>
        /// <param name="bVirDir">是否显示虚拟盘</param>
        /// <param name="bNetDisk">显示什么内容的树</param>
        /// <param name="bOnlyDir">是否只获取目录内子目录</param>
        /// <returns></returns>
        [QUALARA.AjaxPro.AjaxMethod()]
        public string GetSubDirNodeInfo(string path, string parentId, int index, bool bVirDir, bool bNetDisk, bool bOnlyDir)
        {
            // Pass-through; the advanced index is again dropped.
            return ClassLib.NetDisk.GetSubDirInfo(path, parentId, ref index, bVirDir, bNetDisk, bOnlyDir, false);
        }

        /// <summary>
        /// 重命名文件或目录
        /// </summary>
        /// <param name="newText">新文件名</param>
        /// <param name="path">原文件服务器绝对路径</param>
        /// <returns></returns>
        [QUALARA.AjaxPro.AjaxMethod()]
        public bool RenameFile(string newText, string path)
        {
            // Pass-through; the bool result comes from NetDisk.
            return ClassLib.NetDisk.RenameFile(newText, path);
        }

        /// <summary>
        /// 删除指定路径的文件或目录
        /// </summary>
        /// <param name="path">文件或目录的路径</param>
        /// <returns></returns>
        [QUALARA.AjaxPro.AjaxMethod()]
        public bool DeletePath(string path)
        {
            return ClassLib.NetDisk.DeletePath(path);
        }

        /// <summary>
        /// 复制文件逐级复制目录,删除重复文件
        /// </summary>
        /// <param name="srcPath">源文件绝对路径</param>
        /// <param name="desDir">目的目录绝对路径</param>
        /// <returns></returns>
        [QUALARA.AjaxPro.AjaxMethod()]
        public string CopyFile(string srcPath, string desDir)
        {
            return ClassLib.NetDisk.CopyFile(srcPath, desDir);
        }

        /// <summary>
        /// 移动文件逐级复制目录,删除重复文件
        /// </summary>
        /// <param name="srcPath">源文件绝对路径</param>
        /// <param name="desDir">目的目录绝对路径</param>
        /// <returns></returns>
        [QUALARA.AjaxPro.AjaxMethod()]
        public string MoveFile(string srcPath, string desDir)
        {
            return ClassLib.NetDisk.MoveFile(srcPath, desDir);
        }

        /// <summary>
        /// 添加目录
        /// </summary>
        /// <param name="text">目录名称</param>
        /// <param name="parentDir">目的目录绝对路径</param>
        /// <returns></returns>
        [QUALARA.AjaxPro.AjaxMethod()]
        public string AddPath(string text, string parentDir)
        {
            return ClassLib.NetDisk.AddPath(text, parentDir);
        }

        /// <summary>
        /// 获取搜索结果
        /// </summary>
        /// <param name="index">从第几个开始</param>
        /// <param name="fileName">文件名</param>
        /// <param name="fileWord">文件内容</param>
        /// <param name="searchPath">搜索路径</param>
        /// <param name="dateType">修改日期 0不限1最近一周2最近一月3最近一年4自定义</param>
        /// <param name="dateFrom">修改日期开始值</param>
        /// <param name="dateTo">修改日期结束值</param>
        /// <param name="fileType">文件类型</param>
        /// <param name="fileSize">文件大小用空格分隔</param>
        /// <param name="subFolder">递归搜索子目录</param>
        /// <param name="wordCase">区分大小写</param>
        /// <param name="virtualDir">包含虚拟盘</param>
        /// <returns></returns>
        [QUALARA.AjaxPro.AjaxMethod()]
        public string GetSearchResult(int index, string fileName, string fileWord, string searchPath, int dateType, string dateFrom, string dateTo, string fileType, string fileSize, bool subFolder, bool wordCase, bool virtualDir)
        {
            // index is advanced by NetDisk but not returned, so paging depends on the caller
            // passing its own next index.
            return ClassLib.NetDisk.GetSearchResult(ref index, fileName, fileWord, searchPath, dateType, dateFrom, dateTo, fileType, fileSize, subFolder, wordCase, virtualDir);
        }

        /// <summary>
        /// 停止搜索
        /// </summary>
        [QUALARA.AjaxPro.AjaxMethod()]
        public void StopSearch()
        {
            // Pass-through with no arguments, so it acts on whatever search state NetDisk holds.
            ClassLib.NetDisk.StopSearch();
        }

        #region 权限部分

        /// <summary>
        /// 权限
        /// </summary>
        /// <param name="purviewCode">权限名称</param>
        /// <returns></returns>
        [QUALARA.AjaxPro.AjaxMethod]
        public static bool CheckPurview(string purviewCode)
        {
            // Returns true for any purviewCode, including null.
            return true;
        }
        #endregion

    }
}
