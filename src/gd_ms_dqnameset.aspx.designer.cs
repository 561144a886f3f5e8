using System.Web.UI.HtmlControls;

/// <summary>
/// 电器名称设置页（/gd/ms/dqnameset.aspx）的服务器控件
/// </summary>
public partial class gd_ms_dqnameset
{
    protected HtmlGenericControl TreeView;
}
