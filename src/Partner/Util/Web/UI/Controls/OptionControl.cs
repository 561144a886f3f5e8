/*
 * Renders one HTML option element from a value, display text and selected flag, for use inside
 * this assembly only.
 */
namespace Partner.Util.Web.UI.Controls
{
    /// <summary>
    /// Partner.Util.Web.UI.Controls.OptionControl
    /// </summary>
    internal sealed class OptionControl : ViewControl
    {
        private bool _IsSelected;
        private string _Text;

        /// <summary>
        /// 构造OptionControl
        /// </summary>
        public OptionControl()
        {
            // Both constructors fix TagName to option.
            TagName = "option";
        }

        /// <summary>
        /// 构造OptionControl
        /// </summary>
        public OptionControl(string value, string text)
        {
            TagName = "option";
            Text = text;
            Value = value;
        }

        public override string ToString()
        {
            if (IsSelected)
            {
                // Value and Text are written without encoding, and the selected attribute is added
                // only when IsSelected is true. Value 3, text Red and selected give <option
                // value="3" selected="selected">Red</option> followed by CRLF.
                return string.Format("<{0} value=\"{1}\" selected=\"selected\">{2}</{0}>\r\n", TagName, Value, Text);
            }
            else
                return string.Format("<{0} value=\"{1}\">{2}</{0}>\r\n", TagName, Value, Text);
        }

        public bool IsSelected
        {
            get { return _IsSelected; }
            set { _IsSelected = value; }
        }

        public string Text
        {
            get { return _Text; }
            set { _Text = value; }
        }
    }
}
