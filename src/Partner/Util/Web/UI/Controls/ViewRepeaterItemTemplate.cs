namespace Partner.Util.Web.UI.Controls
{
    /// <summary>
    /// Partner.Util.Web.UI.Controls.ViewRepeaterItemTemplate
    /// </summary>
    /// <example>
    /// 示例：
    /// <![CDATA[
    ///<script type="text/javascript">
    ///    function ShowTopStaffValuationItems(){
    ///        var oObj = document.getElementById("TopStaffValuationItems");
    ///        var oImg = document.getElementById("imgTopStaffValuations");  
    ///        if(oObj.style.display == "none"){
    ///            oObj.style.display = "block"; 
    ///            
    ///            oImg.src = "images/disp.gif"; 
    ///            oImg.alt = "显示上级";      
    ///        }
    ///        else{
    ///            oObj.style.display = "none"; 
    ///            
    ///            oImg.src = "images/hide.gif"; 
    ///            oImg.alt = "隐藏上级";      
    ///        }
    ///    }
    ///</script>
    ///<table id="TopStaffValuationItems" cellspacing="0" cellpadding="2" width="100%" border="0" runat="server" style="DISPLAY: block">
    ///  <tbody>
    ///      <ptn:ViewRepeater ID="ViewRpr" runat="server" DataSourceMemberName="DataSource">
    ///          <ItemTemplate runat="server">
    ///              <tr class="tr2">     
    ///                    <td width="10">&nbsp;</td>
    ///                    <td width="15"><font title="Farm">a</font></td>
    ///                    <td></td>
    ///                    <td><a href="#"><font title="Farm">b</font></a></td>
    ///                    <td style="WORD-WRAP: break-word"><font title="Farm">c</font></td>
    ///                    <td><font title="Farm">d</font></td>
    ///              </tr>
    ///         </ItemTemplate>
    ///      </ptn:ViewRepeater>
    ///  </tbody>
    ///</table>  
    ///]]>
    ///</example>
    public class ViewRepeaterItemTemplate : ViewControl
    {
        private const string TAG_NAME = "tr";

        private int _CurrentItemIndex;

        private ItemColumnParameter[] _Members;

        /// <summary>
        /// 构造方法
        /// </summary>
        public ViewRepeaterItemTemplate()
        {
            TagName = TAG_NAME;
        }

        /// <summary>
        /// Item列表
        /// </summary>
        /// <example>
        /// 示例：
        /// <![CDATA[
        ///<Template:ItemTemplate runat="server">
        ///  <tr class="tr2">
        ///        <td width="15"><ptn:ItemColumn member="Column1" runat="server" /></td>
        ///        <td></td>
        ///        <td><a href="#"><ptn:ItemColumn member="Column2" runat="server" /></a></td>
        ///  </tr>
        ///</Template:ItemTemplate>
        ///]]>
        /// </example>
        public ItemColumnParameter[] Members
        {
            get { return _Members; }
            set { _Members = value; }
        }

        /// <summary>
        /// 当前Item索引
        /// </summary>
        public int CurrentItemIndex
        {
            get { return _CurrentItemIndex; }
            set { _CurrentItemIndex = value; }
        }

        /// <summary>
        /// 构建控件
        /// </summary>
        protected override void BuildControl()
        {
            if (DataSource != null)
            {


                for (int i = 0; i < Members.Length; i++)
                {
                    ItemColumnParameter pam = Members[i];
                    pam.DataSource = DataSource;
                    pam.DataBind();
                    string sItemColumn = pam.ToString();

                    if (i == 0)
                        Body.Append("\r\n      ");

                    //以键值对的形式生成内存文本
                    Body.Append(sItemColumn);



                    if (i < Members.Length - 1)
                        Body.Append("\r\n      ");
                    else
                        Body.Append("\r\n  ");
                }
            }
        }

        /// <summary>
        /// 数据绑定
        /// </summary>
        public override void DataBind()
        {
            BuildControl();
        }
    }
}
