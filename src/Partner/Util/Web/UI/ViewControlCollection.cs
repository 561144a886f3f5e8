namespace Partner.Util.Web.UI
{
    /// <summary>
    /// Partner.Util.Web.UI.ViewControlCollection
    /// </summary>
    public class ViewControlCollection : ViewControlCollectionBase
    {
        /// <summary>
        /// 构造ViewControlCollection
        /// </summary>
        public ViewControlCollection()
        {
        }
   
    }
}
