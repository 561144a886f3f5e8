namespace InformTool.Entity
{
    /// <summary>
    /// 发送邮箱（SMTP 帐户）
    /// </summary>
    public class EmailSet
    {
        /// <summary> 编号 </summary>
        public int 编号 { get; set; }
        /// <summary> 代码（系统邮箱按代码取，如 smtp_jqea） </summary>
        public string 代码 { get; set; }
        /// <summary> 发件人邮件地址 </summary>
        public string 邮件地址 { get; set; }
        /// <summary> 显示名 </summary>
        public string 显示名 { get; set; }
        /// <summary> 帐户 </summary>
        public string 帐户 { get; set; }
        /// <summary> 密码 </summary>
        public string 密码 { get; set; }
        /// <summary> 发送服务器 </summary>
        public string 发送服务器 { get; set; }
        /// <summary> 发送端口 </summary>
        public int 发送端口 { get; set; }
    }
}
