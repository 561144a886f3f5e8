namespace DorraTor.FrameWork.Web.UserGroup
{
    public partial class MyGroupList
    {
        /// <summary> 组列表 </summary>
        protected global::System.Web.UI.WebControls.Repeater list;
    }
}
