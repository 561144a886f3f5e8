using System;
using System.IO;
using System.Web;
using System.Web.UI.HtmlControls;

namespace QUALARA.Components.ClassLib
{
    /// <summary>
    /// 文件处理帮助类：取扩展名、检查文件类型、保存上传的附件
    /// </summary>
    public static class FileHelper
    {
        private static readonly Random m_Random = new Random();

        /// <summary>
        /// 取文件扩展名（不含“.”），没有扩展名时返回空串
        /// </summary>
        /// <param name="fileName">文件名或路径</param>
        public static string getExeName(string fileName)
        {
            string ext = Path.GetExtension(fileName ?? "");
            return ext.Length > 1 ? ext.Substring(1) : string.Empty;
        }

        /// <summary>
        /// 检查扩展名是否在允许的类型中（不区分大小写），不在时抛出异常
        /// </summary>
        /// <param name="extName">扩展名（不含“.”）</param>
        /// <param name="typeName">文件类别名称，如“图片”</param>
        /// <param name="allowedExtNames">允许的扩展名</param>
        public static void Postfix(string extName, string typeName, string[] allowedExtNames)
        {
            foreach (string allowed in allowedExtNames)
            {
                if (string.Equals(allowed, extName, StringComparison.OrdinalIgnoreCase)) return;
            }
            throw new ArgumentException(string.Format("文件类型“{0}”不是允许的{1}格式，只允许：{2}", extName, typeName, string.Join(",", allowedExtNames)), "extName");
        }

        /// <summary>
        /// 保存上传的附件：以“时间+随机数.原扩展名”为新文件名存入目录，目录不存在时创建；没有文件或文件过大时抛出异常
        /// </summary>
        /// <param name="inputFile">表单文件输入字段</param>
        /// <param name="uploadDirectory">保存目录（物理路径，或相对于网站的虚拟路径，带“/”）</param>
        /// <param name="maxSize">文件大小上限（字节，文件须小于此值）</param>
        /// <param name="fileName">保存后的文件名（不含目录）</param>
        public static void SaveAccessory(HtmlInputFile inputFile, string uploadDirectory, int maxSize, out string fileName)
        {
            HttpPostedFile posted = inputFile == null ? null : inputFile.PostedFile;
            if (posted == null || posted.ContentLength == 0 || string.IsNullOrEmpty(posted.FileName))
                throw new ArgumentException("没有选择要上传的文件！", "inputFile");
            if (posted.ContentLength >= maxSize)
                throw new ArgumentException(string.Format("上传的文件大小（{0} 字节）超过了限制（{1} 字节）！", posted.ContentLength, maxSize - 1), "inputFile");

            string directory = uploadDirectory;
            bool physical = Path.IsPathRooted(directory) && !directory.StartsWith("~")
                && (!directory.StartsWith("/") || Directory.Exists(directory) || directory.StartsWith(HttpRuntime.AppDomainAppPath ?? "~"));
            if (!physical && HttpContext.Current != null)
                directory = HttpContext.Current.Server.MapPath(directory);
            if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);

            int random;
            lock (m_Random) random = m_Random.Next(1000, 10000);
            string ext = getExeName(posted.FileName);
            fileName = DateTime.Now.ToString("yyyyMMddHHmmssfff") + random + (ext == "" ? "" : "." + ext);
            posted.SaveAs(Path.Combine(directory, fileName));
        }
    }
}
