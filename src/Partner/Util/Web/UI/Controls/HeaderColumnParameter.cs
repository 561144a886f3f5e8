namespace Partner.Util.Web.UI.Controls
{
    /// <summary>
    /// Repeater表头列参数配置
    /// </summary>
    public class HeaderColumnParameter : ColumnParameter
    {
        private const string TAG_NAME = "th";

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="text">表头文本</param>
        /// <param name="styleValue">样式值</param>
        public HeaderColumnParameter(string text, string styleValue)
            : this(text, styleValue, string.Empty)
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="text">表头文本</param>
        /// <param name="styleValue">样式值</param>
        /// <param name="className">类名</param>
        public HeaderColumnParameter(string text, string styleValue, string className)
        {
            TagName = TAG_NAME;
            Value = text;
            SetAttribute(styleValue, className);
        }
    }
}
