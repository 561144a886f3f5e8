namespace DorraTor.WebAdmin.Entity
{
    /// <summary>
    /// 系统根地址：&lt;KEY&gt; 与其网址
    /// </summary>
    public class EnSystemRoot
    {
        /// <summary> 键，如 BIZ </summary>
        public string Key { get; set; }
        /// <summary> 名称 </summary>
        public string Name { get; set; }
        /// <summary> 网址 </summary>
        public string Url { get; set; }
    }
}
