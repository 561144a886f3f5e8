/*
 * Holds one email template record with a numeric id, function code, subject, content template and
 * two integer flags. Each Chinese-named property reads and writes its private field directly.
 */
namespace InformTool.Entity
{
    /// <summary>
    /// 邮件功能模版
    /// </summary>
    public class EmailFunction
    {
        /// <summary>
        /// 编号
        /// </summary>
        private int id;
        public int 编号
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// 功能代码
        /// </summary>
        private string fCode;
        public string 功能代码
        {
            get { return fCode; }
            set { fCode = value; }
        }
        /// <summary>
        /// 邮件标题
        /// </summary>
        private string mTitle;
        public string 邮件标题
        {
            get { return mTitle; }
            set { mTitle = value; }
        }
        /// <summary>
        /// 内容模板
        /// </summary>
        private string mContent;
        /// <summary>
        /// The template text is returned exactly as stored; no placeholder substitution happens in
        /// this class.
        /// </summary>
        public string 内容模板
        {
            get { return mContent; }
            set { mContent = value; }
        }
        /// <summary>
        /// 是否来自网页
        /// </summary>
        private int isWeb;
        /// <summary>
        /// Stored as int rather than bool, so any integer is kept as given; nothing here limits it
        /// to 0 or 1.
        /// </summary>
        public int 是否来自网页
        {
            get { return isWeb; }
            set { isWeb = value; }
        }
        /// <summary>
        /// 是否启用
        /// </summary>
        private int isStart;
        public int 是否启用
        {
            get { return isStart; }
            set { isStart = value; }
        }
    }
}
