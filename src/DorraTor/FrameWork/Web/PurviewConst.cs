namespace DorraTor.FrameWork.Web {
    /// <summary>
    /// 权限常量
    /// </summary>
    public class PurviewConst {
        #region 权限常量
        /// <summary>
        /// 公告
        /// </summary>
        public static readonly string AFFICHE = "EAFSYSNTC";
        /// <summary>
        /// 公告(管理)
        /// </summary>
        public static readonly string AFFICHE_MANAGE = "EAFSYSNTCADM";
        /// <summary>
        /// 日志
        /// </summary>
        public static readonly string LOG = "EAFSYSLOG";
        /// <summary>
        /// 日志(查看)
        /// </summary>
        public static readonly string LOG_SELECT = "EAFSYSLOGSEL";
        /// <summary>
        /// 系统菜单管理
        /// </summary>
        public static readonly string SYSTEM_MENU_MANAGE = "EAFSYSSMM";
        /// <summary>
        /// 系统菜单管理(管理)
        /// </summary>
        public static readonly string SYSTEM_MENU_MANAGE_MANAGE = "EAFSYSSMMADM";
        /// <summary>
        /// 组配置管理
        /// </summary>
        public static readonly string GROUP_CONFIG = "EAFSYSGUPALL"; //Group User Parameter All
        /// <summary>
        /// 组配置管理(分管)
        /// </summary>
        public static readonly string GROUP_CONFIG_PART = "EAFSYSGUPPRT"; //Group User Parameter Part


        /// <summary>
        /// 角色授权菜单
        /// </summary>
        public static readonly string PURVIEW_GROUP_GRANT_MANAGE = "EAFSYSPURGRAGGM"; //P urview Group Grant G roup M enu
        /// <summary>
        /// 角色授权菜单(管理)
        /// </summary>
        public static readonly string PURVIEW_GROUP_GRANT_MANAGE_MANAGE = "EAFSYSPURGRAGGMADM"; //P urview Group Grant G roup M enu Admin
        /// <summary>
        /// 个人授权菜单
        /// </summary>
        public static readonly string PURVIEW_USER_GRANT_MANAGE = "EAFSYSPURGRAUGM"; //P urview Group Grant U ser M enu
        /// <summary>
        /// 个人授权菜单(管理)
        /// </summary>
        public static readonly string PURVIEW_USER_GRANT_MANAGE_MANAGE = "EAFSYSPURGRAUGMADM"; //P urview Group Grant U ser M enu Admin

        /// <summary>
        /// 角色可视菜单
        /// </summary>
        public static readonly string PURVIEW_GROUP_USE_MANAGE = "EAFSYSPURUSGGUM"; //P urview G roup U se G roup M enu
        /// <summary>
        /// 角色可视菜单(管理)
        /// </summary>
        public static readonly string PURVIEW_GROUP_USE_MANAGE_MANAGE = "EAFSYSPURUSGGUMADM"; //P urview G roup U se G roup M enu Admin
        /// <summary>
        /// 个人可视菜单
        /// </summary>
        public static readonly string PURVIEW_USER_USE_MANAGE = "EAFSYSPURUSGUUM"; //P urview G roup U se U ser M enu
        /// <summary>
        /// 个人可视菜单(管理)
        /// </summary>
        public static readonly string PURVIEW_USER_USE_MANAGE_MANAGE = "EAFSYSPURUSGUUMADM"; //P urview G roup U se U ser M enu Admin


        /// <summary>
        /// 角色传递
        /// </summary>
        public static readonly string PURVIEW_TO_GROUP = "EAFSYSPURGTPTGP"; //P urview G roup T ransfer T o G roup
        /// <summary>
        /// 角色传递(管理)
        /// </summary>
        public static readonly string PURVIEW_TO_GROUP_MANAGE = "EAFSYSPURGTPTGPADM"; //P urview G roup T ransfer T o G roup Admin
        /// <summary>
        /// 个人传递
        /// </summary>
        public static readonly string PURVIEW_TO_PERSON = "EAFSYSPURGTPTSP"; //P urview G roup T ransfer T o  S ingle P erson
        /// <summary>
        /// 个人传递(管理)
        /// </summary>
        public static readonly string PURVIEW_TO_PERSON_MANAGE = "EAFSYSPURGTPTSPADM"; //P urview G roup T ransfer T o  S ingle P erson Admin

        #endregion
        /// <summary>
        /// 当用户无菜单可显示时的提示字符串
        /// </summary>
        public static readonly string TIP_WHEN_NO_MENU = "对不起,在该系统下您没有可访问的菜单。";
    }
}
