using System.Collections.ObjectModel;
using System.Text;

namespace Partner.Util.Web.UI
{
    /// <summary>
    /// Partner.Util.Web.UI.ViewControlCollectionBase
    /// 视图控件集合基类
    /// </summary>
    public class ViewControlCollectionBase : Collection<ViewControl>
    {
        /// <summary>
        /// 依次输出集合中每个控件的HTML文本，控件之间以换行缩进分隔
        /// </summary>
        /// <returns>HTML文本</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (ViewControl control in this)
            {
                sb.Append("\r\n  ");
                sb.Append(control.ToString());
            }
            return sb.ToString();
        }
    }
}
