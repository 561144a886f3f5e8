using System.IO;
using System.Text;
using System.Web.UI;

namespace Partner.Util.Web.UI
{
    /// <summary>
    /// Partner.Util.Web.UI.ViewControl
    /// 视图控件基类：在内存中生成HTML文本，通过ToString()取得 &lt;TagName 属性&gt;Body&lt;/TagName&gt;
    /// </summary>
    public abstract class ViewControl
    {
        private readonly AttributeCollection _Attributes = new AttributeCollection(new StateBag(true));
        private readonly StringBuilder _Body = new StringBuilder();
        private object _DataSource;
        private string _TagName;
        private string _Value;

        /// <summary>
        /// 控件的HTML属性集合（输出时进行属性编码）
        /// </summary>
        public AttributeCollection Attributes
        {
            get { return _Attributes; }
        }

        /// <summary>
        /// 数据源
        /// </summary>
        public object DataSource
        {
            get { return _DataSource; }
            set { _DataSource = value; }
        }

        /// <summary>
        /// 控件内容的内存文本
        /// </summary>
        protected StringBuilder Body
        {
            get { return _Body; }
        }

        /// <summary>
        /// HTML标签名称
        /// </summary>
        protected string TagName
        {
            get { return _TagName; }
            set { _TagName = value; }
        }

        /// <summary>
        /// 控件的值
        /// </summary>
        protected string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// 清空控件内容
        /// </summary>
        protected void ClearBody()
        {
            _Body.Length = 0;
        }

        /// <summary>
        /// 构建控件：将控件的值写入内容
        /// </summary>
        protected virtual void BuildControl()
        {
            _Body.Append(_Value);
        }

        /// <summary>
        /// 数据绑定：清空内容后重新构建控件
        /// </summary>
        public virtual void DataBind()
        {
            ClearBody();
            BuildControl();
        }

        /// <summary>
        /// 输出控件的HTML文本
        /// </summary>
        /// <returns>HTML文本</returns>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(_TagName))
            {
                return _Body.ToString();
            }

            using (StringWriter stringWriter = new StringWriter())
            using (HtmlTextWriter writer = new HtmlTextWriter(stringWriter, string.Empty))
            {
                writer.WriteBeginTag(_TagName);
                _Attributes.Render(writer);
                writer.Write(HtmlTextWriter.TagRightChar);
                writer.Write(_Body.ToString());
                writer.WriteEndTag(_TagName);
                writer.Flush();
                return stringWriter.ToString();
            }
        }
    }
}
