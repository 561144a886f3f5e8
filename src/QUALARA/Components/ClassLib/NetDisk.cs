/*
 * Builds script-style node statements that describe the folder tree under a web application's
 * root, and performs file and folder operations and searches there. Listing and search methods map
 * an app-relative path through the current request's ApplicationPath and Server.MapPath, then walk
 * the folder with System.IO. For each entry they append one "this.nodes['id']=\"key=value;...\";"
 * statement. A caller-owned ref index counter is incremented before each entry and passed through
 * every recursive call, so node numbers keep rising across one build. On request, entries that
 * IISManager reports for the same path are added after the physical ones. Searches share one
 * static flag: each call sets it at entry, and StopSearch clears it to end their loops early.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.IO;
using System.Text.RegularExpressions;

namespace QUALARA.Components.ClassLib
{
	/// <summary>
	/// Has only static members. The one piece of state is the static BSearching flag, which the
	/// search methods use.
	/// </summary>
	public class NetDisk
	{
		#region NetDisk
		/// <summary>
		/// Convenience overload that forwards bOnlyDir and bLoadAtOnce as false. The result is the
		/// root node plus its immediate files and folders, one level deep.
		/// </summary>
		public static string GetDirNodeInfo(string nodePath,string nodeName,string parendId,ref int index,bool bVirtualDir,bool bNetDisk)
		{
            return GetDirNodeInfo(nodePath, nodeName, parendId, ref index, bVirtualDir,bNetDisk,false);
		}
        /// <summary>
        /// Forwards bLoadAtOnce as false, so only the root and its immediate children are emitted.
        /// </summary>
        public static string GetDirNodeInfo(string nodePath, string nodeName, string parendId, ref int index, bool bVirtualDir, bool bNetDisk,bool bOnlyDir)
        {
            return GetDirNodeInfo(nodePath, nodeName, parendId, ref index, bVirtualDir, bNetDisk, bOnlyDir, false);
        }
		/// <summary>
		/// Emits the root node, then appends its children from GetSubDirInfo. The root id is
		/// parendId + "_" + index after the increment, but the children get the bare index as their
		/// parent id. For example, parendId "0" with index 0 gives a root of "0_1", and its first
		/// child is "1_2".
		/// </summary>
		public static string GetDirNodeInfo(string nodePath,string nodeName,string parendId,ref int index,bool bVirtualDir,bool bNetDisk,bool bOnlyDir,bool bLoadAtOnce)
		{
			//如果以“/”结尾，去除。
			if(nodePath.EndsWith("/"))nodePath = nodePath.TrimEnd(new char[]{'/'});
			// Holds the root statement first, so the child statements follow it in the output.
			StringBuilder sb = new StringBuilder();
			index++;
			// An empty name falls back to a fixed label. Any name is written as-is into the text=
			// pair, with no escaping.
			if(nodeName == "")nodeName = "网络硬盘";
			// At the site root ApplicationPath is "/". Otherwise it has no trailing slash, so one
			// is added: "/app" becomes "/app/", and nodePath "disk" then maps "/app/disk".
			string path = HttpContext.Current.Request.ApplicationPath;
			if(path!="/")path+="/";
            DirectoryInfo dirInfo = new DirectoryInfo(HttpContext.Current.Server.MapPath(path + nodePath));
            // A missing root folder is created rather than reported, so a root always exists on
            // disk after this call. GetSubDirInfo instead returns null for a missing folder.
            if (!dirInfo.Exists)
            {
                dirInfo = Directory.CreateDirectory(HttpContext.Current.Server.MapPath(path + nodePath));
            }
			sb.Append("this.nodes['"+ parendId + "_" + index.ToString() +"']=\"");
			//结点属性
            sb.Append("text=" + nodeName + ";");
			sb.Append("virpath=" + nodePath + ";");
			sb.Append("nt=1;");
			// For the root, hcn looks at subfolders only. A root that holds only files gets hcn=0.
			if(dirInfo.GetDirectories().Length>0)
				sb.Append("hcn=1;");
			else
				sb.Append("hcn=0;");
			sb.Append("ext=folder;");
		    // The root's modtime is written only in bNetDisk mode. Without it the root carries
		    // only text, virpath, nt, hcn and ext.
		    if(bNetDisk)
		    {
                sb.Append("modtime=" + dirInfo.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");
		    }
			sb.Append("\";");

			string nodeInfo;
			// Both branches end in the seven-argument overload with the same bLoadAtOnce value.
			// The split changes nothing else.
			if(bLoadAtOnce)
			{
				nodeInfo = GetSubDirInfo(nodePath,index.ToString(),ref index,bVirtualDir,bNetDisk,bOnlyDir,bLoadAtOnce);
				sb.Append(nodeInfo);
			}
			else
			{
				nodeInfo = GetSubDirInfo(nodePath,index.ToString(),ref index,bVirtualDir,bNetDisk,bOnlyDir);
				sb.Append(nodeInfo);
			}
			return sb.ToString();
		}

        /// <summary>
        /// Forwards bLoadAtOnce as false, so subfolders are listed but not descended into.
        /// </summary>
        public static string GetSubDirInfo(string dir, string parentId, ref int index, bool bVirtualDir, bool bNetDisk, bool bOnlyDir)
        {
            return GetSubDirInfo(dir, parentId, ref index, bVirtualDir, bNetDisk, bOnlyDir, false);
        }
		/// <summary>
		/// Lists the entries of dir, relative to the app root, as statements with id parentId + "_"
		/// + index. Returns null, not an empty string, when dir doesn't exist; StringBuilder.Append
		/// of a null string adds nothing, so the recursive appends below are unaffected. Recursion
		/// under bLoadAtOnce happens only in bNetDisk mode. Each recursed folder passes its own
		/// bare index as its children's parent id.
		/// </summary>
		public static string GetSubDirInfo(string dir,string parentId,ref int index,bool bVirtualDir,bool bNetDisk,bool bOnlyDir,bool bLoadAtOnce)
		{
			string path;
			path = HttpContext.Current.Request.ApplicationPath;
			if(path!="/")path+="/";
            DirectoryInfo currentDirInfo = new DirectoryInfo(HttpContext.Current.Server.MapPath(path + dir));
		    if(!currentDirInfo.Exists)return null;

			StringBuilder sb = new StringBuilder();
			string pathRemained="";
			// The slash is added only for a non-empty dir. Child virpaths become "a/b" under dir
			// "a", and just "b" at the root, with no leading slash.
			if(dir!="")dir += "/";
		    // Folder-only mode emits subfolders with no timestamps. It never recurses, whatever
		    // bNetDisk or bLoadAtOnce say.
		    if(bOnlyDir)
		    {
                DirectoryInfo[] dirInfo=currentDirInfo.GetDirectories();
                foreach (DirectoryInfo info in dirInfo)
                {
                    // Hidden folders are skipped before index is incremented, so they use up no
                    // node number.
                    DirectoryInfo di = info;
                    //任何含有 Hidden 属性的文件。
                    if ((di.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                    {
                        continue;
                    }
                    // pathRemained is the child's app-relative path, written as its virpath.
                    pathRemained = dir + di.Name;
                    index++;
                    sb.Append("this.nodes['" + parentId + "_" + index + "']=\"");
                    //结点属性
                    sb.Append("text=" + di.Name + ";");
                    sb.Append("virpath=" + pathRemained + ";");
                    sb.Append("nt=1;");
                    sb.Append("ext=folder;");
                    // In folder-only mode hcn counts subfolders only.
                    if (di.GetDirectories().Length > 0)
                        sb.Append("hcn=1;");
                    else
                        sb.Append("hcn=0;");
                    sb.Append("\";");
                }
		    }
		    else
		    {
                // Files and folders come back together in one array. Nothing sorts them, so the
                // output keeps the array's order.
                FileSystemInfo[] fsinfos = currentDirInfo.GetFileSystemInfos();
                foreach (FileSystemInfo fi in fsinfos)
                {
                    //任何含有 Hidden 属性的文件。
                    if ((fi.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                    {
                        continue;
                    }
                    // Files get nt=0; the folder branch below gives nt=1.
                    if (fi is FileInfo)
                    {
                        FileInfo file = fi as FileInfo;
                        //FIlter file with special extension
                        if (ExcludeFile(file.Extension))
                        {
                            continue;
                        }
                        index++;

                        sb.Append("this.nodes['" + parentId + "_" + index + "']=\"");
                        pathRemained = dir + file.Name;
                        //结点属性
                        sb.Append("text=" + file.Name + ";");
                        sb.Append("virpath=" + pathRemained + ";");
                        sb.Append("nt=0;");
                        // Extension includes its leading dot, which Substring(1) removes. "a.txt"
                        // gives ext=txt, and a name with no extension gives an empty ext value.
                        sb.Append("ext=" + (file.Extension.Length > 0 ? file.Extension.Substring(1) : "") + ";");
                        if (bNetDisk)
                        {
                            // The three timestamps share the fixed "yyyy-MM-dd HH:mm:ss" pattern,
                            // and size is the byte count from FileInfo.Length.
                            sb.Append("createtime=" + file.CreationTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");
                            sb.Append("accesstime=" + file.LastAccessTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");
                            sb.Append("modtime=" + fi.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");

                            sb.Append("size=" + file.Length + ";");
                        }
                        sb.Append("\";");
                    }
                    else//目录
                    {
                        // Anything that isn't a FileInfo here is handled as a DirectoryInfo.
                        DirectoryInfo di = fi as DirectoryInfo;
                        pathRemained = dir + di.Name;
                        index++;

                        sb.Append("this.nodes['" + parentId + "_" + index + "']=\"");
                        //结点属性
                        sb.Append("text=" + di.Name + ";");
                        sb.Append("virpath=" + pathRemained + ";");
                        sb.Append("nt=1;");
                        sb.Append("ext=folder;");
                        // In bNetDisk mode a folder's hcn counts only subfolders. In the other
                        // branch it counts files as well.
                        if (bNetDisk)
                        {
                            sb.Append("modtime=" + di.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");
                            if (di.GetDirectories().Length > 0)
                            {
                                sb.Append("hcn=1;");
                            }
                            else
                            {
                                sb.Append("hcn=0;");
                            }
                            // The statement is closed before recursing, so the children follow as
                            // separate statements.
                            sb.Append("\";");


                            // index keeps rising through the whole recursed subtree. A sibling
                            // listed after a deep subtree therefore gets a much larger number than
                            // the one before it.
                            if (bLoadAtOnce)
                            {
                                sb.Append(GetSubDirInfo(pathRemained, index.ToString(), ref index, bVirtualDir, bNetDisk, bOnlyDir,bLoadAtOnce));
                            }
                        }
                        else
                        {
                            // Outside bNetDisk mode, any file or folder inside gives hcn=1, and
                            // there is no recursion even when bLoadAtOnce is set.
                            if (di.GetFileSystemInfos().Length > 0)
                                sb.Append("hcn=1;");
                            else
                                sb.Append("hcn=0;");
                            sb.Append("\";");
                        }
                    }
                }
		    }

		    //如果有虚拟目录
		    VirtualDirectories virDirs;
            string str;
		    // Virtual directories are appended after all physical entries of this folder.
		    if(bVirtualDir)
		    {
                IISManager im= new IISManager();
                if(dir!="")dir = dir.Substring(0,dir.Length-1);
                else path = path.Remove(path.Length-1,1);
                im.Connect(path + dir);
                // VirDirs may be null, and that case is checked before any iteration.
                virDirs = im.VirDirs;
		        if(virDirs!=null)
		        {
                    VirtualDirectory vd;
					foreach(string key in virDirs.Keys)
					{
						vd = (VirtualDirectory)virDirs[key];
                        //物理目录
                        currentDirInfo = new DirectoryInfo(vd.Path);
						index++;
                        str = "this.nodes['" + parentId + "_" + index + "']=\"";
						sb.Append(str);
						//结点属性
						sb.Append("text=" + vd.Name + ";");
                        // virpath is dir + '/' + name. At the root, where dir is empty, this gives
                        // a leading slash, for example "/vd". Physical entries have no leading
                        // slash.
                        sb.Append("virpath=" + dir + '/' + vd.Name + ";");
						sb.Append("nt=1;");
						sb.Append("ext=folder;");
						if(bNetDisk)
						{
                            sb.Append("modtime=" + currentDirInfo.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");
                            if (currentDirInfo.GetDirectories().Length > 0)
                            {
							    sb.Append("hcn=1;");
                            }
                            else
                            {
							    sb.Append("hcn=0;");
                            }
							sb.Append("\";");

							if(bLoadAtOnce)
							{
								// The recursion is given the virtual path, which GetSubDirInfo
								// maps again through Server.MapPath.
								sb.Append(GetSubDirInfo(dir + '/' + vd.Name,index.ToString(),ref index,bVirtualDir,bNetDisk,bOnlyDir,bLoadAtOnce));
							}
						}
						else
						{
                            if (currentDirInfo.GetFileSystemInfos().Length > 0)
                                sb.Append("hcn=1;");
                            else
                                sb.Append("hcn=0;");
                            sb.Append("\";");
						}
					}
		        }
		    }
			// When dir exists but nothing qualifies, the result is an empty string.
			return sb.ToString();
		}

		/// <summary>
		/// Passes parentDir to Connect exactly as given, with no ApplicationPath prefix. Returns
		/// null rather than an empty array when no virtual directories are found.
		/// </summary>
		public static DirectoryInfo[] GetVirtualDir(string parentDir)
		{
			ArrayList dirInfos = new ArrayList();
			IISManager im= new IISManager();
            im.Connect(parentDir);
            VirtualDirectories virDirs = im.VirDirs;
            if (virDirs != null)
            {
                VirtualDirectory vd;
                foreach (string key in virDirs.Keys)
                {
                    vd = (VirtualDirectory)virDirs[key];
                    // Wraps vd.Path in a DirectoryInfo without checking that the folder exists.
                    dirInfos.Add(new DirectoryInfo(vd.Path));
                }
            }
			if(dirInfos.Count>0)
				return (DirectoryInfo[])dirInfos.ToArray(typeof(DirectoryInfo));
			else
				return null;
		}

		/// <summary>
		/// Returns the names of physical subfolders, hidden ones included since nothing checks
		/// attributes here, followed by virtual directory names when bVirtualDir is set. Returns
		/// null when dir is missing.
		/// </summary>
		public static string[] GetSubDirStr(string dir,bool bVirtualDir)
		{
			string path;
            path = HttpContext.Current.Request.ApplicationPath;
            if (path != "/") path += "/";
            DirectoryInfo currentDirInfo = new DirectoryInfo(HttpContext.Current.Server.MapPath(path + dir));
            if (!currentDirInfo.Exists) return null;

			ArrayList strs = new ArrayList();
            DirectoryInfo[] dirInfos = currentDirInfo.GetDirectories();
            foreach (DirectoryInfo info in dirInfos)
            {
                strs.Add(info.Name);
            }

			if(bVirtualDir)
			{
                IISManager im = new IISManager();
			    // At the root, path's trailing slash is removed. Otherwise dir is appended right
			    // after that slash: "/app/" + "a" gives "/app/a".
			    if(dir=="")path = path.Remove(path.Length-1,1);
                im.Connect(path + dir);
                VirtualDirectories virDirs = im.VirDirs;
                if (virDirs != null)
                {
                    VirtualDirectory vd;
                    foreach (string key in virDirs.Keys)
                    {
                        vd = (VirtualDirectory)virDirs[key];
                        strs.Add(vd.Name);
                    }
                }
			}
			// Physical names come before virtual ones, in enumeration order.
			return (string[])strs.ToArray(typeof(string));

		}
		//得到文件夹大小
		public static long GetDirectoryInfoSize(DirectoryInfo di)
		{
			long total = 0;
			FileInfo[] fis = di.GetFiles();
			foreach(FileInfo fi in fis)
			{
				total += fi.Length;
			}
			DirectoryInfo[] dis = di.GetDirectories();
			foreach(DirectoryInfo d in dis)
			{
				total += GetDirectoryInfoSize(d);
			}
			return total;
		}

		//格式化显示文件大小
		public static string GetFormatFileLengthString(long size)
		{
			if(size >= 1024 * 1024)
			{
				return Math.Round(size / 1024.0f / 1024.0f,2) + " MB";
			}
			else if(size >= 1024)
			{
				return Math.Round(size / 1024.0f,2) + " KB";
			}
			else
				return size + " Bytes";
		}
		#region PathImp
        //过滤不要显示的文件
        public static bool ExcludeFile(string ext)
        {
            return false;
        }
		/// <summary>
		/// 重命名文件或文件夹
		/// </summary>
		/// <param name="newText">新名称</param>
		/// <param name="path">文件全路径</param>
		public static bool RenameFile(string newText,string path)
		{
			try 
			{
				string aPath = HttpContext.Current.Request.ApplicationPath;
				if(aPath!="/")aPath+="/";
                newText = Path.GetFileName(newText);
                // If the mapped path is not an existing folder, it is treated as a file. If no
                // such file exists, MoveTo throws, and the catch turns that into false.
                if (!Directory.Exists(HttpContext.Current.Server.MapPath(aPath + path)))
                {
                    FileInfo f = new FileInfo(HttpContext.Current.Server.MapPath(aPath + path));
                    if (f.Name != newText)
                    {
                        // The new name stays in the same parent folder, so this is a rename, not a
                        // move.
                        string newPath = Path.Combine(f.Directory.FullName, newText);
                        f.MoveTo(newPath);
                    }
                }
                else
                {
                    DirectoryInfo d = new DirectoryInfo(HttpContext.Current.Server.MapPath(aPath + path));
                    if (d.Name != newText)
                    {
                        // Joins the parent and the new name with a literal backslash rather than
                        // Path.Combine.
                        string newPath = d.Parent.FullName + "\\" + newText;
                        d.MoveTo(newPath);
                    }
                }
			}
			catch
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// 新增文件(夹)
		/// </summary>
		/// <param name="text">名称</param>
		/// <param name="parentDir">父文件夹路径</param>
		/// <returns></returns>
		public static string AddPath(string text,string parentDir)
		{
			try 
			{
				string aPath = HttpContext.Current.Request.ApplicationPath;
				if(aPath!="/")aPath+="/";
                string path;
                // Only the last segment of text is kept, so the new entry lands directly in
                // parentDir.
                text = Path.GetFileName(text);
                path = HttpContext.Current.Server.MapPath(aPath + parentDir) + "\\" + text;
                // The decision rests only on whether the name contains an extension. A folder name
                // with a dot is created as a file.
                if (Path.HasExtension(path))
                {
                    string path1 = HttpContext.Current.Server.MapPath(aPath + parentDir) + "\\";
                    // Splits at the last dot, so "a.b.txt" keeps "a.b" as the base and ".txt" as
                    // the extension.
                    string name = text.Substring(0, text.LastIndexOf("."));
                    string ext = text.Substring(text.LastIndexOf("."));
                    int i = 0;
                    path = path1 + name + ext;
                    // The counter starts at 1 and rises until no file with that name exists.
                    while (File.Exists(path))
                    {
                        i++;
                        path = path1 + name + i.ToString() + ext;
                    }
                    // FileMode.Create plus an empty write leaves a zero-content file under the
                    // chosen name.
                    FileStream fs = File.Open(path, FileMode.Create, FileAccess.Write);
                    StreamWriter sw = new StreamWriter(fs, Encoding.Default);
                    sw.Write("");
                    sw.Flush();
                    sw.Close();
                    fs.Close();
                    // i == 0 means the first candidate was free, so the requested name is returned
                    // unchanged.
                    if (i == 0) return text;
                    else
                        return name + i.ToString() + ext;
                }
                else
                {
                    string path1 = path;
                    int i = 0;
                    // The counter is appended to the full original path, "...\\New" →
                    // "...\\New(1)" → "...\\New(2)".
                    while (Directory.Exists(path))
                    {
                        i++;
                        path = path1 + "(" + i + ")";
                    }
                    Directory.CreateDirectory(path);
                    if (i == 0) return text;
                    else
                        return text + "(" + i + ")";
                }
			}
			catch
			{
				return null;
			}
		}
		/// <summary>
		/// 删除文件或目录(全路径)
		/// </summary>
		/// <param name="path"></param>
		public static bool DeletePath(string path)
		{
			try 
			{
				string aPath = HttpContext.Current.Request.ApplicationPath;
				if(aPath!="/")aPath+="/";
                path = HttpContext.Current.Server.MapPath(aPath + path);
                // Folders are checked first, so a folder and a file can't both match one path.
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
                else if (File.Exists(path))
                {
                    File.Delete(path);

                }
                else return false;
			}
			catch
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// 移动文件或文件夹
		/// </summary>
		/// <param name="srcPath">源文件(夹)路径</param>
		/// <param name="desDir">目标文件夹</param>
		/// <returns></returns>
		public static string MoveFile(string srcPath,string desDir)
		{
			try 
			{
				string aPath = HttpContext.Current.Request.ApplicationPath;
				if(aPath!="/")aPath+="/";
                string file;
				if(Path.HasExtension(srcPath))
				{
                    file = HttpContext.Current.Server.MapPath(aPath + srcPath);
                    // The target is desDir plus the source file name, combined before MapPath. An
                    // existing target returns a message instead of being overwritten.
                    string dest = HttpContext.Current.Server.MapPath(Path.Combine(aPath + desDir, Path.GetFileName(srcPath)));
					if(File.Exists(dest))
						return "目标文件夹存在相同文件！";
                    FileInfo fi = new FileInfo(file);
                    fi.MoveTo(dest);
				}
				else
				{
                    // For a folder, the target is desDir plus the last "/"-segment of srcPath, so
                    // the folder keeps its name.
                    file = HttpContext.Current.Server.MapPath(aPath + srcPath);
					string dest = 
						HttpContext.Current.Server.MapPath(Path.Combine(aPath + desDir,srcPath.Substring(srcPath.LastIndexOf("/") + 1)));
					// Compares the mapped strings with string.Equals, which is ordinal and
					// case-sensitive.
					if((file.Equals(dest)))
						return "源文件和目标文件夹相同！";
					// Rejects any target whose path contains the source path, such as source
					// "D:\\site\\a" and target "D:\\site\\a\\b\\a".
					if(dest.IndexOf(file) != -1)
						return "目标文件夹是源文件夹的子文件夹！";
					DirectoryInfo d = new DirectoryInfo(file);
					d.MoveTo(dest);
				}
				return "";
			}
			catch(Exception e)
			{
				// The exception is turned into text instead of being thrown to the caller.
				return e.ToString();
			}
		}
		/// <summary>
		/// 复制文件夹或文件到指定文件夹
		/// </summary>
		/// <param name="srcPath">要复制的文件夹或文件路径</param>
		/// <param name="desDir">目标文件夹</param>
		/// <returns></returns>
		public static string CopyFile(string srcPath,string desDir)
		{
			try 
			{
				string aPath = HttpContext.Current.Request.ApplicationPath;
				if(aPath!="/")aPath+="/";
                string sour;
				if(Path.HasExtension(srcPath))
				{
                    sour = HttpContext.Current.Server.MapPath(aPath + srcPath);
					string dest = 
						HttpContext.Current.Server.MapPath(Path.Combine(aPath + desDir,Path.GetFileName(srcPath)));
					if(File.Exists(dest))
						return "目标文件夹已存在相同文件！";
					FileInfo fi = new FileInfo(sour);
					fi.CopyTo(dest,true);
				}
				else
				{
                    sour = HttpContext.Current.Server.MapPath(aPath + srcPath);
                    string dest = HttpContext.Current.Server.MapPath(aPath + desDir);
					// Here dest is the destination folder itself, not desDir plus the source name
					// as in MoveFile.
					if(sour.Equals(dest))
						return "源文件和目标文件夹相同！";
					// For example, source "a" with desDir "a/c" maps to a target inside the source
					// and is rejected.
					if(dest.IndexOf(sour) != -1)
						return "目标文件夹是源文件夹的子文件夹！";
					CopyTo(sour,dest);
				}
				return "";
			}
			catch(Exception e)
			{
				return e.ToString();
			}
		}
		/// <summary>
		/// 递归复制文件夹
		/// </summary>
		/// <param name="srcPath">被复制的</param>
		/// <param name="desDir"></param>
        public static void CopyTo(string srcPath, string desDir)
        {
            string dir = Path.Combine(desDir, Path.GetFileName(srcPath));
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            DirectoryInfo sourDi = new DirectoryInfo(srcPath);
            FileSystemInfo[] fsinfos = sourDi.GetFileSystemInfos();
            foreach (FileSystemInfo fi in fsinfos)
            {
                // Files are copied flat into dir. Folders recurse, so the whole structure is
                // rebuilt below dir.
                if (fi is FileInfo)
                    ((FileInfo)fi).CopyTo(Path.Combine(dir, Path.GetFileName(fi.FullName)), true);
                else
                    CopyTo(fi.FullName, dir);
            }
        }
		#endregion
		#region Search

        /// <summary>
        /// Forwards bVirtualDir as false, so IISManager is not consulted.
        /// </summary>
        public static string GetSearchResult(ref int index, string fileName, string fileWord, string searchPath, int dateType, string dateFrom, string dateTo, string fileType, string fileSize, bool subFolder, bool wordCase)
        {
            return GetSearchResult(ref index, fileName, fileWord, searchPath, dateType, dateFrom, dateTo, fileType, fileSize, subFolder, wordCase,false);
        }
        /// <summary>
        /// Shared cancellation flag. It is static, so one value serves the whole process:
        /// StopSearch from any caller affects every running search, and every call, recursive ones
        /// included, sets it to true at entry.
        /// </summary>
        private static bool BSearching = false;
        /// <summary>
        /// Returns statements for matches under searchPath, relative to the app root; all ids share
        /// the prefix "2_". fileType picks the mode: "" means files and folders, "folder" or
        /// "drive" means folders only, and anything else means files, with "file" taking any
        /// extension. Returns null when searchPath is missing. All filters must pass together.
        /// </summary>
        public static string GetSearchResult(ref int index, string fileName, string fileWord, string searchPath, int dateType, string dateFrom, string dateTo, string fileType, string fileSize, bool subFolder, bool wordCase, bool bVirtualDir)
        {
            BSearching = true;
            string appPath = HttpContext.Current.Request.ApplicationPath;
            if (appPath != "/") appPath += "/";
            DirectoryInfo dirInfo = new DirectoryInfo(HttpContext.Current.Server.MapPath(appPath + searchPath));
            if (!dirInfo.Exists) return null;

            StringBuilder sb = new StringBuilder();
            // Both patterns are regular expressions, not literal text. When wordCase is false,
            // pattern and subject are both lowercased. Both are built even when empty, and an
            // empty pattern matches everything. An invalid pattern throws here, before any
            // directory is read.
            Regex fileRegex = new Regex(wordCase ? fileName : fileName.ToLower());
            Regex wordRegex = new Regex(wordCase ? fileWord : fileWord.ToLower());

            if (fileType == "")
            {
                // Files-and-folders mode walks one combined array. Unlike GetSubDirInfo, it never
                // checks the Hidden attribute.
                FileSystemInfo[] fsinfos = dirInfo.GetFileSystemInfos();
                foreach (FileSystemInfo fi in fsinfos)
                {
                    if(!BSearching)break;
                    if (fi is FileInfo)
                    {
                        FileInfo fileInfo = fi as FileInfo;
                        if (fileName != "")
                        {
                            // With wordCase false, the pattern "rep" matches "Report.doc", because
                            // both sides are lowercased.
                            if (!fileRegex.IsMatch(wordCase ? fileInfo.Name : fileInfo.Name.ToLower()))
                            {
                                continue;
                            }
                        }
                        // Content is tested only when FileManager.IsTextFile accepts the
                        // extension. Other files skip this test and stay in the results even when
                        // fileWord is set.
                        if (fileWord != "" && FileManager.IsTextFile(fi.Extension))
                        {

                            // The whole file is read into memory with the system default encoding
                            // before matching.
                            StreamReader rd = new StreamReader(fi.FullName, Encoding.Default);
                            string content = rd.ReadToEnd();
                            rd.Close();
                            if (!wordRegex.IsMatch(wordCase ? content : content.ToLower()))
                            {
                                continue;
                            }
                        }
                        // fileSize is '>' or '<' followed by a number. The file's byte length
                        // times 1000 is compared with that number, so ">5000" keeps a 5-byte file
                        // (5*1000 is not below 5000) and drops a 4-byte one. Any other prefix
                        // applies no size test. A non-numeric rest makes Convert.ToInt64 throw.
                        if (fileSize != "")
                        {
                            if (fileSize.StartsWith(">"))
                            {
                                if (fileInfo.Length * 1000 < Convert.ToInt64(fileSize.Substring(1)))
                                {
                                    continue;
                                }
                            }
                            else if (fileSize.StartsWith("<"))
                            {
                                if (fileInfo.Length * 1000 > Convert.ToInt64(fileSize.Substring(1)))
                                {
                                    continue;
                                }
                            }
                        }
                        // dateType picks the timestamp: 1 is last write, 2 is creation, 3 is last
                        // access. Any other non-zero value applies no date test.
                        if (dateType != 0)
                        {
                            switch (dateType)
                            {
                                case 1:
                                    // dateFrom "<" switches to relative mode, where dateTo is a
                                    // number of days back from now. With "7", anything older than
                                    // now minus 7 days is dropped.
                                    if (dateFrom == "<")
                                    {
                                        if (fileInfo.LastWriteTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0)
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // In absolute mode the range is inclusive at both ends.
                                        // Both strings are parsed with Convert.ToDateTime, and an
                                        // unparsable value throws uncaught.
                                        if ((fileInfo.LastWriteTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (fileInfo.LastWriteTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                        {
                                            continue;
                                        }
                                    }
                                    break;
                                case 2:
                                    if (dateFrom == "<")
                                    {
                                        if (fileInfo.CreationTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0)
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        if ((fileInfo.CreationTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (fileInfo.CreationTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                        {
                                            continue;
                                        }
                                    }
                                    break;
                                case 3:
                                    if (dateFrom == "<")
                                    {
                                        if (fileInfo.LastAccessTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0)
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        if ((fileInfo.LastAccessTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (fileInfo.LastAccessTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                        {
                                            continue;
                                        }
                                    }
                                    break;
                            }
                        }
                        index++;

                        // Search ids always use the fixed parent "2" rather than a caller-supplied
                        // parent.
                        sb.Append("this.nodes['2_" + index + "']=\"");
                        sb.Append("text=" + fileInfo.Name + ";");

                        sb.Append("modtime=" + fileInfo.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");
                        sb.Append("createtime=" + fileInfo.CreationTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");
                        sb.Append("accesstime=" + fileInfo.LastAccessTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");
                        // virpath reuses searchPath as passed in, so it keeps the caller's
                        // app-relative form.
                        sb.Append("virpath=" + searchPath + "/" + fileInfo.Name + ";");

                        sb.Append("size=" + fileInfo.Length + ";");
                        sb.Append("nt=0;");
                        sb.Append("ext=" + (fileInfo.Extension.Length > 0 ? fileInfo.Extension.Substring(1) : "") + ";");
                        sb.Append("\";");
                    }
                    else
                    {
                        DirectoryInfo di = fi as DirectoryInfo;
                        // The empty if-body means a folder whose name fails the pattern is left
                        // out of the list but is still searched below when subFolder is set.
                        // Folders get no content or size test.
                        if (fileName != "" && !fileRegex.IsMatch(wordCase ? di.Name : di.Name.ToLower()))
                        {
                        }
                        else
                        {
                            // Folders use a matched flag instead of continue, so that the
                            // subFolder recursion below still runs for excluded folders.
                            bool matched = true;
                            if (dateType != 0)
                            {
                                switch (dateType)
                                {
                                    case 1:
                                        if (dateFrom == "<")
                                        {
                                            if (di.LastWriteTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0) matched = false;
                                        }
                                        else
                                        {
                                            if ((di.LastWriteTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (di.LastWriteTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                                matched = false;
                                        }
                                        break;
                                    case 2:
                                        if (dateFrom == "<")
                                        {
                                            if (di.CreationTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0) matched = false;
                                        }
                                        else
                                        {
                                            if ((di.CreationTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (di.CreationTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                                matched = false;
                                        }
                                        break;
                                    case 3:
                                        if (dateFrom == "<")
                                        {
                                            if (di.LastAccessTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0) matched = false;
                                        }
                                        else
                                        {
                                            if ((di.LastAccessTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (di.LastAccessTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                                matched = false;
                                        }
                                        break;
                                }
                            }
                            if (matched)
                            {
                                index++;

                                sb.Append("this.nodes['2_" + index + "']=\"");
                                sb.Append("text=" + di.Name + ";");
                                sb.Append("modtime=" + di.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");
                                sb.Append("virpath=" + searchPath + "/" + di.Name + ";");

                                sb.Append("nt=1;");
                                sb.Append("ext=folder;");
                                sb.Append("\";");
                            }
                        }
                        // Recursion covers every physical subfolder, matched or not. Results that
                        // come back null or empty are skipped.
                        if (subFolder)
                        {
                            string nodeRes = GetSearchResult(ref index, fileName, fileWord, searchPath + "/" + fi.Name, dateType, dateFrom, dateTo, fileType, fileSize, true, wordCase, bVirtualDir);
                            if (nodeRes != null && nodeRes != "")
                                sb.Append(nodeRes);
                        }
                    }
                }
                // Virtual directories are tested by vd.Name against the name pattern, with dates
                // taken from their physical folder. They are recursed into through the virtual
                // path.
                if (bVirtualDir)
                {
                    IISManager im = new IISManager();
                    // appPath already ends in a slash, so "/app/" + "disk" connects to
                    // "/app/disk".
                    im.Connect(appPath + searchPath);
                    VirtualDirectories virDirs = im.VirDirs;
                    if (virDirs != null)
                    {
                        VirtualDirectory vd;
                        foreach (string key in virDirs.Keys)
                        {
                            if (!BSearching) break;
                            vd = (VirtualDirectory)virDirs[key];
                            //物理目录
                            DirectoryInfo di = new DirectoryInfo(vd.Path);
                            // As with physical folders, a failed name match only skips the
                            // listing, not the recursion.
                            if (fileName != "" && !fileRegex.IsMatch(wordCase ? vd.Name : vd.Name.ToLower()))
                            {
                            }
                            else
                            {
                                bool matched = true;
                                if (dateType != 0)
                                {
                                    switch (dateType)
                                    {
                                        case 1:
                                            if (dateFrom == "<")
                                            {
                                                if (di.LastWriteTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0) matched = false;
                                            }
                                            else
                                            {
                                                if ((di.LastWriteTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (di.LastWriteTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                                    matched = false;
                                            }
                                            break;
                                        case 2:
                                            if (dateFrom == "<")
                                            {
                                                if (di.CreationTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0) matched = false;
                                            }
                                            else
                                            {
                                                if ((di.CreationTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (di.CreationTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                                    matched = false;
                                            }
                                            break;
                                        case 3:
                                            if (dateFrom == "<")
                                            {
                                                if (di.LastAccessTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0) matched = false;
                                            }
                                            else
                                            {
                                                if ((di.LastAccessTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (di.LastAccessTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                                    matched = false;
                                            }
                                            break;
                                    }
                                }
                                if (matched)
                                {
                                    index++;

                                    sb.Append("this.nodes['2_" + index + "']=\"");
                                    sb.Append("text=" + vd.Name + ";");
                                    sb.Append("modtime=" + di.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");
                                    sb.Append("virpath=" + searchPath + "/" + vd.Name + ";");

                                    sb.Append("nt=1;");
                                    sb.Append("ext=folder;");
                                    sb.Append("\";");
                                }
                            }
                            if (subFolder)
                            {
                                string nodeRes = GetSearchResult(ref index, fileName, fileWord, searchPath + "/" + vd.Name, dateType, dateFrom, dateTo, fileType, fileSize, true, wordCase, bVirtualDir);
                                if (nodeRes != null && nodeRes != "")
                                    sb.Append(nodeRes);
                            }
                        }
                    }
                }
            }
            else if (fileType == "folder" || fileType == "drive")
            {
                // "folder" and "drive" behave identically, and only subfolders are examined.
                foreach (DirectoryInfo di in dirInfo.GetDirectories())
                {
                    if(!BSearching)break;
                    bool matched = true;
                    // With an empty fileName the continue skips both the listing and the recursion
                    // for that folder. Only the virtual directory section below can then add
                    // entries.
                    if (fileName != "")
                    {
                        if (!fileRegex.IsMatch(wordCase ? di.Name : di.Name.ToLower()))
                        {
                            matched = false;
                        }
                    }
                    else
                    {
                        continue;
                    }
                    // The date test runs only when the name already matched.
                    if (matched && dateType != 0)
                    {
                        switch (dateType)
                        {
                            case 1:
                                if (dateFrom == "<")
                                {
                                    if (di.LastWriteTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0) matched = false;
                                }
                                else
                                {
                                    if ((di.LastWriteTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (di.LastWriteTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                        matched = false;
                                }
                                break;
                            case 2:
                                if (dateFrom == "<")
                                {
                                    if (di.CreationTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0) matched = false;
                                }
                                else
                                {
                                    if ((di.CreationTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (di.CreationTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                        matched = false;
                                }
                                break;
                            case 3:
                                if (dateFrom == "<")
                                {
                                    if (di.LastAccessTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0) matched = false;
                                }
                                else
                                {
                                    if ((di.LastAccessTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (di.LastAccessTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                        matched = false;
                                }
                                break;
                        }
                    }
                    if (matched)
                    {
                        index++;

                        sb.Append("this.nodes['2_" + index + "']=\"");
                        sb.Append("text=" + di.Name + ";");
                        sb.Append("modtime=" + di.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");
                        sb.Append("virpath=" + searchPath + "/" + di.Name + ";");

                        sb.Append("nt=1;");
                        sb.Append("ext=folder;");
                        sb.Append("\";");
                    }

                    // Recursion runs for every folder that reached this point, whether it matched
                    // or not.
                    if (subFolder)
                    {
                        string nodeRes = GetSearchResult(ref index, fileName, fileWord, searchPath + "/" + di.Name, dateType, dateFrom, dateTo, fileType, fileSize, true, wordCase,bVirtualDir);
                        if (nodeRes != null && nodeRes != "")
                            sb.Append(nodeRes);
                    }
                }
                if (bVirtualDir)
                {
                    IISManager im = new IISManager();
                    im.Connect(appPath + searchPath);
                    VirtualDirectories virDirs = im.VirDirs;
                    if (virDirs != null)
                    {
                        VirtualDirectory vd;
                        foreach (string key in virDirs.Keys)
                        {
                            if (!BSearching) break;
                            vd = (VirtualDirectory)virDirs[key];
                            //物理目录
                            DirectoryInfo di = new DirectoryInfo(vd.Path);
                            // Virtual directories here have no empty-name continue, so they are
                            // listed and recursed even when fileName is empty.
                            if (fileName != "" && !fileRegex.IsMatch(wordCase ? vd.Name : vd.Name.ToLower()))
                            {
                            }
                            else
                            {
                                bool matched = true;
                                if (dateType != 0)
                                {
                                    switch (dateType)
                                    {
                                        case 1:
                                            if (dateFrom == "<")
                                            {
                                                if (di.LastWriteTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0) matched = false;
                                            }
                                            else
                                            {
                                                if ((di.LastWriteTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (di.LastWriteTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                                    matched = false;
                                            }
                                            break;
                                        case 2:
                                            if (dateFrom == "<")
                                            {
                                                if (di.CreationTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0) matched = false;
                                            }
                                            else
                                            {
                                                if ((di.CreationTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (di.CreationTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                                    matched = false;
                                            }
                                            break;
                                        case 3:
                                            if (dateFrom == "<")
                                            {
                                                if (di.LastAccessTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0) matched = false;
                                            }
                                            else
                                            {
                                                if ((di.LastAccessTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (di.LastAccessTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                                    matched = false;
                                            }
                                            break;
                                    }
                                }
                                if (matched)
                                {
                                    index++;

                                    sb.Append("this.nodes['2_" + index + "']=\"");
                                    sb.Append("text=" + vd.Name + ";");
                                    sb.Append("modtime=" + di.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");
                                    sb.Append("virpath=" + searchPath + "/" + vd.Name + ";");

                                    sb.Append("nt=1;");
                                    sb.Append("ext=folder;");
                                    sb.Append("\";");
                                }
                            }
                            if (subFolder)
                            {
                                string nodeRes = GetSearchResult(ref index, fileName, fileWord, searchPath + "/" + vd.Name, dateType, dateFrom, dateTo, fileType, fileSize, true, wordCase,bVirtualDir);
                                if (nodeRes != null && nodeRes != "")
                                    sb.Append(nodeRes);
                            }
                        }
                    }
                }
            }
            else
            {
                // The count is taken once, but the array is fetched again on every pass and
                // indexed by i.
                int fileCount = dirInfo.GetFiles().Length;
                for (int i = 0; i < fileCount; i++)
                {
                    FileInfo f = dirInfo.GetFiles()[i];
                    if(!BSearching)break;
                    // "file" accepts any extension. Any other value is compared case-insensitively
                    // with "." + fileType, so "TXT" matches "a.txt".
                    if (fileType != "file")
                    {
                        if (f.Extension.ToLower() != "." + fileType.ToLower())
                        {
                            continue;
                        }
                    }
                    if (fileName != "")
                    {

                        if (!fileRegex.IsMatch(wordCase ? f.Name : f.Name.ToLower()))
                        {
                            continue;
                        }
                    }
                    // The same content rule as the mixed mode: only extensions IsTextFile accepts
                    // are read and tested.
                    if (fileWord != "" && FileManager.IsTextFile(f.Extension))
                    {

                        StreamReader rd = new StreamReader(f.FullName, Encoding.Default);
                        string content = rd.ReadToEnd();
                        rd.Close();
                        if (!wordRegex.IsMatch(wordCase ? content : content.ToLower()))
                        {
                            continue;
                        }
                    }
                    if (fileSize != "")
                    {
                        if (fileSize.StartsWith(">"))
                        {
                            if (f.Length * 1000 < Convert.ToInt64(fileSize.Substring(1)))
                            {
                                continue;
                            }
                        }
                        else if (fileSize.StartsWith("<"))
                        {
                            if (f.Length * 1000 > Convert.ToInt64(fileSize.Substring(1)))
                            {
                                continue;
                            }
                        }
                    }

                    if (dateType != 0)
                    {
                        switch (dateType)
                        {
                            case 1:
                                if (dateFrom == "<")
                                {
                                    if (f.LastWriteTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0)
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    if ((f.LastWriteTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (f.LastWriteTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                    {
                                        continue;
                                    }
                                }
                                break;
                            case 2:
                                if (dateFrom == "<")
                                {
                                    if (f.CreationTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0)
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    if ((f.CreationTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (f.CreationTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                    {
                                        continue;
                                    }
                                }
                                break;
                            case 3:
                                if (dateFrom == "<")
                                {
                                    if (f.LastAccessTime.CompareTo(DateTime.Now.AddDays(-Convert.ToDouble(dateTo))) < 0)
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    if ((f.LastAccessTime.CompareTo(Convert.ToDateTime(dateFrom)) < 0) || (f.LastAccessTime.CompareTo(Convert.ToDateTime(dateTo)) > 0))
                                    {
                                        continue;
                                    }
                                }
                                break;
                        }
                    }
                    // index is incremented only once every filter has passed, so rejected files
                    // use up no number.
                    index++;

                    sb.Append("this.nodes['2_" + index + "']=\"");
                    sb.Append("text=" + f.Name + ";");

                    sb.Append("modtime=" + f.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");
                    sb.Append("createtime=" + f.CreationTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");
                    sb.Append("accesstime=" + f.LastAccessTime.ToString("yyyy-MM-dd HH:mm:ss") + ";");
                    sb.Append("virpath=" + searchPath + "/" + f.Name + ";");

                    sb.Append("size=" + f.Length + ";");
                    sb.Append("nt=0;");
                    sb.Append("ext=" + (f.Extension.Length > 0 ? f.Extension.Substring(1) : "") + ";");
                    sb.Append("\";");
                }
                // All files of this folder are emitted before any subfolder's results.
                if (subFolder)
                {
                    foreach (DirectoryInfo di in dirInfo.GetDirectories())
                    {
                        if(!BSearching)break;
                        string nodeRes = GetSearchResult(ref index, fileName, fileWord, searchPath + "/" + di.Name, dateType, dateFrom, dateTo, fileType, fileSize, true, wordCase,bVirtualDir);
                        if (nodeRes != null && nodeRes != "")
                            sb.Append(nodeRes);
                    }
                    // In file mode, virtual directories are only searched into, never listed
                    // themselves, and only when subFolder is also set.
                    if (bVirtualDir)
                    {
                        IISManager im = new IISManager();
                        im.Connect(appPath + searchPath);
                        VirtualDirectories virDirs = im.VirDirs;
                        if (virDirs != null)
                        {
                            VirtualDirectory vd;
                            foreach (string key in virDirs.Keys)
                            {
                                if(!BSearching)break;
                                vd = (VirtualDirectory)virDirs[key];
                                //物理目录
                                DirectoryInfo di = new DirectoryInfo(vd.Path);
                                // The recursion uses the virtual path, which the nested call maps
                                // again through Server.MapPath.
                                string nodeRes = GetSearchResult(ref index, fileName, fileWord, searchPath + "/" + vd.Name, dateType, dateFrom, dateTo, fileType, fileSize, true, wordCase, bVirtualDir);
                                if (nodeRes != null && nodeRes != "")
                                    sb.Append(nodeRes);
                            }
                        }
                    }
                }
            }
            // When nothing matched, the result is an empty string rather than null.
            return sb.ToString();
        }
        /// <summary>
        /// Clears the shared flag. Running searches stop at their next check and return whatever
        /// they have gathered so far. A search started afterwards sets the flag back to true.
        /// </summary>
        public static void StopSearch()
        {
            BSearching = false;
        }
        #endregion
		#endregion
	}
}
