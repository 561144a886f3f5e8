using System.Web.UI.HtmlControls;

/// <summary>
/// 工单修改页（/gd/modi.aspx）的服务器控件
/// </summary>
public partial class gd_modi
{
    protected HtmlInputHidden 省;
    protected HtmlInputHidden 市;
    protected HtmlInputHidden gid;
    protected HtmlInputHidden 用户ID;
    protected HtmlInputHidden IsOldUser;
    protected HtmlInputHidden 电器ID;
    protected HtmlInputHidden ModelID;
    protected HtmlSelect 区县;
    protected HtmlSelect 乡镇;
    protected HtmlSelect 村;
    protected HtmlSelect 电器类别;
    protected HtmlSelect 电器名称;
    protected HtmlSelect 电器品牌;
    protected HtmlSelect 购买商场;
    protected HtmlSelect 工单类别;
    protected HtmlSelect 服务类别;
    protected HtmlSelect 服务方式;
    protected HtmlSelect 信息来源;
    protected HtmlSelect 保修类型;
    protected HtmlInputText 姓名;
    protected HtmlInputText 电话1;
    protected HtmlInputText 电话2;
    protected HtmlInputText 电话3;
    protected HtmlInputText 电话4;
    protected HtmlInputText 住址;
    protected HtmlInputText 交通距离;
    protected HtmlInputText ModelName;
    protected HtmlInputText 购买日期;
    protected HtmlInputText 台数;
    protected HtmlInputText 工程审批号;
    protected HtmlInputText 工单号;
    protected HtmlInputText 要求服务时间;
    protected HtmlInputText 反映情况;
    protected HtmlInputText 系统单号;
    protected HtmlInputText 商场报单号;
    protected HtmlInputCheckBox 是否工程机;
}
