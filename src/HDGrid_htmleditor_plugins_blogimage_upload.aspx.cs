/*
 * Handles image uploads for an HTML editor and batch deletion of the uploaded images. On the
 * button postback it checks the first posted file's extension and size against app settings and
 * saves it under year/month folders with a time-based random name. It then registers a script that
 * passes the file's URL to onFileUploaded. A request with action=DeletePics deletes the
 * comma-separated paths posted in "fns" and ends the response. Both paths use the same base
 * folder: UploadFolder, then EaUser.Instance.CorpID, then "/editor/".
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;
using DorraTor.EaLogin;

/// <summary>
/// 上传文件页面
/// </summary>
public class HDGrid_htmleditor_plugins_blogimage_upload : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlInputFile uploadedFile;
    protected System.Web.UI.WebControls.Button btnAdd;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)(object)Context.Profile;
        }
    }

    protected System.Web.HttpApplication ApplicationInstance
    {
        get
        {
            return Context.ApplicationInstance;
        }
    }

    /// <summary>
    /// 页面加载
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        btnAdd.Text = "添加";

        string action = Request.QueryString["action"];
        switch (action)
        {
            case "DeletePics":
                // Response.End stops page processing, so the client receives only the written
                // result ("True") and none of the page markup.
                Response.Write(DeletePics());
                Response.End();
                break;
        }
    }

    public HttpFileCollection FileList
    {
        get { return HttpContext.Current.Request.Files; }
    }

    /// <summary>
    /// 生成随机文件名
    /// </summary>
    /// <returns></returns>
    private string CreateRandomFileName()
    {
        System.Random ran = new System.Random();
        // The name is a 12-digit minute stamp followed by Next(8999), which returns 0 to 8998, so
        // uploads in the same minute differ only by that number.
        string result = System.DateTime.Now.ToString("yyyyMMddHHmm") + ran.Next(8999).ToString();
        return result;
    }

    /// <summary>
    /// 单个上传
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        // Only the first posted file is handled; any others are ignored.
        if (FileList.Count > 0)
        {

            if (FileList[0] == null || FileList[0].ContentLength == 0)
            {
                Response.Write("<script>alert('请先选择上传文件');</script>");
                return;
            }
            string extendNames = ConfigurationManager.AppSettings["UploadFileExtendName"] ?? "";
            // If UploadMaxFileLength is missing the limit is 0, so every non-empty file fails the
            // size check.
            int maxLength = Convert.ToInt32(ConfigurationManager.AppSettings["UploadMaxFileLength"] ?? "0");
            string savePath = ConfigurationManager.AppSettings["UploadFolder"] ?? "";
            savePath = savePath + EaUser.Instance.CorpID + "/editor/";
            // 验证文件格式
            int dotIndex = FileList[0].FileName.LastIndexOf('.');
            if (dotIndex == -1)
            {
                Response.Write("<script>alert('上传的文件格式不符');</script>");
                return;
            }
            // The extension keeps its dot and is lowercased, so "Photo.JPG" gives ".jpg". It
            // passes if that text appears anywhere in the UploadFileExtendName string.
            string extendName = FileList[0].FileName.Substring(dotIndex).ToLower();
            if (extendNames.IndexOf(extendName) == -1)
            {
                Response.Write("<script>alert('上传的文件格式不符');</script>");
                return;
            }
            if (FileList[0].ContentLength > maxLength)
            {
                // The limit is shown in KB using integer division, so 512000 bytes displays as
                // 500KB.
                Response.Write("<script>alert('文件大小不能超过" + (maxLength / 1024) + "KB');</script>");
                return;
            }

            string strDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            string year = strDate.Substring(0, 4);
            // The date is formatted as yyyy-MM-dd, so Substring(0,4) gives the year and
            // Substring(5,2) gives the two-digit month.
            string month = strDate.Substring(5, 2);

            // 年
            if (!System.IO.Directory.Exists(Server.MapPath(savePath + year)))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath(savePath + year));
            }
            // 月
            if (!System.IO.Directory.Exists(Server.MapPath(savePath + year + "/" + month)))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath(savePath + year + "/" + month));
            }

            // 保存
            string fileName = this.CreateRandomFileName() + extendName;
            string fileSaveName = year + "/" + month + "/" + fileName;    // 保存名字
            string url = savePath + "/" + fileSaveName;               // 显示地址
            // savePath already ends in "/", so the join produces "editor//yyyy". Replace collapses
            // that to a single slash before the path is mapped and returned.
            url = url.Replace("//", "/");
            try
            {
                FileList[0].SaveAs(Server.MapPath(url));
            }
            catch
            {
                // Any exception from SaveAs is reported as an alert, and no callback script is
                // registered.
                Response.Write("<script>alert('文件上传失败');</script>");
                return;
            }

            this.Page.RegisterStartupScript("ksjfs", "<script>onFileUploaded('" + url + "');</script>");
        }
    }

    /// <summary>
    /// 批量删除
    /// </summary>
    /// <returns></returns>
    private bool DeletePics()
    {
        string fns = Request.Form["fns"];
        if (String.IsNullOrEmpty(fns))
            return true;

        string savePath = ConfigurationManager.AppSettings["UploadFolder"] ?? "";
        savePath = savePath + EaUser.Instance.CorpID + "/editor/";
        // The base path is trimmed and then given exactly one trailing separator, so the prefix
        // check accepts files inside the folder but not a sibling such as "editor2".
        string baseDir = Path.GetFullPath(Server.MapPath(savePath)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

        string[] fps = fns.Split(',');
        foreach (string path in fps)
        {
            string fullPath = Path.GetFullPath(Server.MapPath(path));
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                continue;
            System.IO.File.Delete(fullPath);
        }
        // The method returns true even when nothing is deleted, including when "fns" is empty.
        return true;
    }
}
