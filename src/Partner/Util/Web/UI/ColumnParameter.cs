/*
 * Describes one table cell of a data-bound row. It holds which data members to read, an optional
 * format string, an optional handler delegate that computes the cell text, and index values for
 * its position. It renders as a td element through the base control. Derived types supply the
 * binding logic that uses these settings.
 */
using System;

namespace Partner.Util.Web.UI
{
    /// <summary>
    /// Partner.Util.Web.UI.ColumnParameter
    /// </summary>
    public class ColumnParameter 
        : ViewControl
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public ColumnParameter()
        {
            TagName = "td";
        }


        /// <summary>
        /// 内部用于设置当前服务器控件的Attr属性
        /// </summary>
        /// <param name="styleValue">属性值</param>
        /// <param name="className">类名</param>
        protected void SetAttribute(string styleValue, string className)
        {
            // Adds the class and style attributes only for non-empty arguments, so null or empty
            // leaves the element without them.
            if (!string.IsNullOrEmpty(className))
            {
                Attributes.Add("class", className);
            }
            if (!string.IsNullOrEmpty(styleValue))
            {
                Attributes.Add("style", styleValue);
            }
        }
        /// <summary>
        /// 列格式
        /// </summary>
        public string Format
        {
            get { return _Format; }
            set { _Format = value; }
        }
        /// <summary>
        /// Empty by default; ItemColumnParameter treats an empty value as no format to apply.
        /// </summary>
        private string _Format = string.Empty;

        /// <summary>
        /// 列处理方法
        /// </summary>
        public ColumnHandler Handler
        {
            get { return _Handler; }
            set
            {
                // Stores a new delegate bound to the given handler's Invoke rather than the passed
                // instance, so reading Handler returns that wrapper.
                _Handler = new ColumnHandler(value.Invoke);
            }
        }
        private ColumnHandler _Handler;

        /// <summary>
        /// 列索引，同列顺序
        /// </summary>
        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }
        private int _Index;

        /// <summary>
        /// 是否直接行为
        /// </summary>
        public bool IsDirectBehaviour
        {
            get { return _IsDirectBehaviour; }
            set { _IsDirectBehaviour = value; }
        }
        private bool _IsDirectBehaviour;

        /// <summary>
        /// 列项索引
        /// </summary>
        public int ItemIndex
        {
            get { return _ItemIndex; }
            set { _ItemIndex = value; }
        }
        private int _ItemIndex;

        /// <summary>
        /// 成员列表
        /// </summary>
        public string[] Members
        {
            get { return _Members; }
            set { _Members = value; }
        }
        private string[] _Members;
   

        /// <summary>
        /// 列处理处理器
        /// </summary>
        /// <param name="itemDataSource">Item数据源</param>
        /// <returns>处理后的数据</returns>
        public delegate string ColumnHandler(object itemDataSource);
    }
}
