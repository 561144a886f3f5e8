using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;

namespace QUALARA.Components.ClassLib
{
    /// <summary>
    /// 站点虚拟目录。IIS 在元数据库中登记虚拟目录；本站由 Mono 承载，虚拟目录登记在 appSettings 的
    /// VirtualDirectories（格式：虚拟路径=物理路径;...），Connect 取某一路径下一级的虚拟目录。
    /// </summary>
    public class IISManager
    {
        private VirtualDirectories _virDirs;

        /// <summary>
        /// 所连接路径下的虚拟目录，没有时为 null
        /// </summary>
        public VirtualDirectories VirDirs
        {
            get { return _virDirs; }
        }

        /// <summary>
        /// 连接到站点中的一个路径，读出它下一级的虚拟目录
        /// </summary>
        public void Connect(string path)
        {
            _virDirs = null;
            string setting = ConfigurationManager.AppSettings["VirtualDirectories"];
            if (string.IsNullOrEmpty(setting)) return;
            string parent = "/" + (path ?? "").Trim('/');
            if (parent != "/") parent += "/";
            foreach (string item in setting.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = item.IndexOf('=');
                if (eq <= 0) continue;
                string virtualPath = "/" + item.Substring(0, eq).Trim().Trim('/');
                if (!virtualPath.StartsWith(parent, StringComparison.OrdinalIgnoreCase)) continue;
                string name = virtualPath.Substring(parent.Length);
                if (name.Length == 0 || name.IndexOf('/') >= 0) continue;
                if (_virDirs == null) _virDirs = new VirtualDirectories();
                _virDirs.Add(new VirtualDirectory(name, item.Substring(eq + 1).Trim()));
            }
        }
    }

    /// <summary>
    /// 按名称索引的虚拟目录集合
    /// </summary>
    public class VirtualDirectories
    {
        private readonly Dictionary<string, VirtualDirectory> _dirs = new Dictionary<string, VirtualDirectory>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> _keys = new List<string>();

        public List<string> Keys
        {
            get { return _keys; }
        }

        public VirtualDirectory this[string name]
        {
            get
            {
                VirtualDirectory vd;
                return _dirs.TryGetValue(name, out vd) ? vd : null;
            }
        }

        public void Add(VirtualDirectory vd)
        {
            if (!_dirs.ContainsKey(vd.Name)) _keys.Add(vd.Name);
            _dirs[vd.Name] = vd;
        }
    }

    /// <summary>
    /// 一个虚拟目录：名称与物理路径
    /// </summary>
    public class VirtualDirectory
    {
        private readonly string _name;
        private readonly string _path;

        public VirtualDirectory(string name, string path)
        {
            _name = name;
            _path = path;
        }

        public string Name { get { return _name; } }
        public string Path { get { return _path; } }
    }
}
