using System.Collections.Generic;

namespace DorraTor.WebAdmin.Entity
{
    /// <summary>
    /// 新建项目时默认建立的角色（ProjectDefaultAuthXMLPath 所指 XML 的 root/role）；Code 为 000 的一项是新建角色的默认权限
    /// </summary>
    public class EnPMSProjectDefaultAuth
    {
        private readonly IList<EnPMSProjectDefaultAuthItem> _auth = new List<EnPMSProjectDefaultAuthItem>();

        /// <summary> 角色编码（3 位） </summary>
        public string Code { get; set; }
        /// <summary> 角色名称 </summary>
        public string Name { get; set; }
        /// <summary> 说明 </summary>
        public string Memo { get; set; }
        /// <summary> 1 = 该角色的成员管理整个项目 </summary>
        public int Manage { get; set; }
        /// <summary> 角色的默认权限（role/auth） </summary>
        public IList<EnPMSProjectDefaultAuthItem> Auth { get { return _auth; } }
    }

    /// <summary>
    /// 角色的一项默认权限（role/auth：code、type、current）
    /// </summary>
    public class EnPMSProjectDefaultAuthItem
    {
        /// <summary>
        /// 权限类型（XML 中 type 的数值）
        /// </summary>
        public enum AuthType
        {
            /// <summary> 末级菜单 </summary>
            LastMenu = 1,
            /// <summary> 功能 </summary>
            Function = 2
        }

        /// <summary> 菜单或功能编码 </summary>
        public string Code { get; set; }
        /// <summary> 权限类型 </summary>
        public AuthType Type { get; set; }
        /// <summary> 是否只限当前项目 </summary>
        public int Current { get; set; }
    }
}
