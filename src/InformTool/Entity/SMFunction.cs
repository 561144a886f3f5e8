/*
 * Holds one SMS template record with a numeric id, function code, sender, content template and an
 * integer enable flag. Every property passes values straight to and from its private field without
 * checks.
 */
namespace InformTool.Entity
{
    /// <summary>
    /// 短信功能模版
    /// </summary>
    public class SMFunction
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
        /// 发送者
        /// </summary>
        private string fromNumber;
        /// <summary>
        /// Held as a plain string, so any text, empty or null, is accepted.
        /// </summary>
        public string 发送者
        {
            get { return fromNumber; }
            set { fromNumber = value; }
        }
        /// <summary>
        /// 内容模板
        /// </summary>
        private string mContent;
        public string 内容模板
        {
            get { return mContent; }
            set { mContent = value; }
        }
        /// <summary>
        /// 是否启用
        /// </summary>
        private int isStart;
        /// <summary>
        /// Kept as int, so values other than 0 or 1 are stored unchanged.
        /// </summary>
        public int 是否启用
        {
            get { return isStart; }
            set { isStart = value; }
        }
    }
}
