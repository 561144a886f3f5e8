using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// 从 Excel 导入电器型号页（/baseinfo/inputmodeldata_fromexcel.aspx）的服务器控件
/// </summary>
public partial class Baseinfo_inputmodeldata_fromexcel
{
    protected HtmlInputFile fileUpload;
    protected HtmlInputText sheetName;
    protected Button btnSubmit;
}
