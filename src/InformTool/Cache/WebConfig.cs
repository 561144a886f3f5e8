namespace InformTool.Cache
{
    /// <summary>
    /// 站点配置（连接串与域名编号，取自 DorraTor.FrameWork.Utility.Common 读出的 appSettings）
    /// </summary>
    public static class WebConfig
    {
        /// <summary> 域名编号 </summary>
        public static string DN { get { return DorraTor.FrameWork.Utility.Common.DN; } }
        /// <summary> 框架库 </summary>
        public static string FrameWorkSqlConnStr { get { return DorraTor.FrameWork.Utility.Common.FrameWorkSqlConnStr; } }
        /// <summary> 公共库（HR_Person、COS_Config ...） </summary>
        public static string EACommonConnStr { get { return DorraTor.FrameWork.Utility.Common.EACommonConnStr; } }
        /// <summary> 业务数据库 </summary>
        public static string DataSqlConnStr { get { return DorraTor.FrameWork.Utility.Common.DataSqlConnStr; } }
    }
}
