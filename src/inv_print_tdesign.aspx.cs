/// <summary>
/// Backs a print-template designer page. A normal request loads one template row from CO_表单模板 into
/// the page's controls and builds a dropdown of placeholder fields. A request with act=save writes
/// the posted template and returns a plain-text result. Page_Load dispatches on act. init works out
/// which template id to show: the one passed in, or, for receipt types 23 and 24, one chosen
/// through the warehouse row named by sid. It then calls setModuleInfo_inv and loads the row. save
/// either inserts a company-owned template inside a transaction or updates an existing one, and can
/// link the template to a warehouse row.
/// </summary>
public class inv_print_tdesign : HDGrid.BasePage, System.Web.SessionState.IRequiresSessionState
{

    /// <summary>
    /// templateid 控件。
    /// </summary>
    /// <remarks>
    /// 自动生成的字段。
    /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
    /// </remarks>
    protected System.Web.UI.HtmlControls.HtmlInputHidden templateid;
    
    /// <summary>
    /// templatename 控件。
    /// </summary>
    /// <remarks>
    /// 自动生成的字段。
    /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
    /// </remarks>
    protected System.Web.UI.HtmlControls.HtmlInputText templatename;
    
    /// <summary>
    /// ltFieldName 控件。
    /// </summary>
    /// <remarks>
    /// 自动生成的字段。
    /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
    /// </remarks>
    protected System.Web.UI.WebControls.Literal ltFieldName;
    
    /// <summary>
    /// upwidth 控件。
    /// </summary>
    /// <remarks>
    /// 自动生成的字段。
    /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
    /// </remarks>
    protected System.Web.UI.HtmlControls.HtmlInputText upwidth;
    
    /// <summary>
    /// leftwidth 控件。
    /// </summary>
    /// <remarks>
    /// 自动生成的字段。
    /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
    /// </remarks>
    protected System.Web.UI.HtmlControls.HtmlInputText leftwidth;
    
    /// <summary>
    /// lt 控件。
    /// </summary>
    /// <remarks>
    /// 自动生成的字段。
    /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
    /// </remarks>
    protected System.Web.UI.WebControls.Literal lt;

    //初始化
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Only the value "save" takes the save path; a missing or any other act value renders the
        // designer.
        var type = Request.QueryString["act"];

        switch (type)
        {
            case "save":
                // The string from save becomes the whole response body. Response.End stops page
                // processing so no page markup follows it, and in normal flow the break after it
                // is never reached.
                Response.Write(save());
                Response.End();
                break;
            default:
                init();
                break;
        }
    }

    //转换为SQL整数值，非数字时返回NULL
    private static string ToSqlInt(string value)
    {
        // Integer style allows surrounding whitespace and a sign, so " 42 " gives "42" and "-7"
        // gives "-7". Null, empty, "abc" or a number too large for a long all give the literal
        // NULL. Spliced into a WHERE clause such as Item=NULL, that comparison matches no row in
        // SQL.
        long number;
        if (long.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out number))
            return number.ToString(System.Globalization.CultureInfo.InvariantCulture);
        return "NULL";
    }

    private void init()
    {
        // t is the template type and p chooses paged content when it is "1"; id may be empty, in
        // which case the receipt lookup below can supply it.
        string id = Request.QueryString["id"],
                type = Request.QueryString["t"],
                way = Request.QueryString["f"],
                pager = Request.QueryString["p"];

        System.Data.DataRow row = null;
        var sql = "";

        //按小票样式选择模板
        var db = QUALARA.Components.Database.DbBridge.GetDbOperator();
        // The receipt lookup runs only when no explicit id was given and a pos value is present;
        // otherwise id stays as passed in the query string.
        if (string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(Request.QueryString["pos"]))
        {
            if (type == "23")
            {
                // sid picks the warehouse row, and its 小票模板 column holds that warehouse's assigned
                // template number. An empty result falls through to the company lookup below.
                id = db.ExecuteScalarForNotNull(string.Format("SELECT 小票模板 FROM JXCI_仓库信息 WHERE Item={0}", ToSqlInt(Request.QueryString["sid"])));
                if (!string.IsNullOrEmpty(id))
                {
                    // Confirms that the stored number still names a type-23 template. If it does
                    // not, the id comes back empty and the company fallback is tried.
                    id = db.ExecuteScalarForNotNull(string.Format("SELECT 编号 FROM CO_表单模板 WHERE 模板类型=23 AND 编号={0}", ToSqlInt(id)));
                }
                if (string.IsNullOrEmpty(id))
                {
                    // The fallback finds a template of this type with f=1 belonging to the current
                    // CorpID.
                    id = db.ExecuteScalarForNotNull(string.Format("SELECT 编号 FROM CO_表单模板 WHERE 模板类型=23 AND f=1 AND CorpID={0}", this.CorpID)); //当前公司的自定义模板
                }
                if (!string.IsNullOrEmpty(id))
                {
                    // The hidden templateid is set only for a warehouse-assigned or company
                    // template. The built-in default below is loaded with templateid left unset.
                    templateid.Value = id;
                }
                else
                {
                    // The built-in default is a row with f=0 and CorpID=0 whose Lang matches the
                    // current language type or is null.
                    id = db.ExecuteScalarForNotNull(string.Format("SELECT 编号 FROM CO_表单模板 WHERE 模板类型=23 AND f=0 AND CorpID=0 AND (Lang='{0}' OR Lang IS NULL)", DorraTor.FrameWork.Utility.Lang.CurrentLangType)); //内置默认模板
                }
            }
            else if (type == "24")
            {
                // Same three-step lookup as type 23, but it uses the warehouse's 退货小票模板 column and
                // template type 24.
                id = db.ExecuteScalarForNotNull(string.Format("SELECT 退货小票模板 FROM JXCI_仓库信息 WHERE Item={0}", ToSqlInt(Request.QueryString["sid"])));
                if (!string.IsNullOrEmpty(id))
                {
                    id = db.ExecuteScalarForNotNull(string.Format("SELECT 编号 FROM CO_表单模板 WHERE 模板类型=24 AND 编号={0}", ToSqlInt(id)));
                }
                if (string.IsNullOrEmpty(id))
                {
                    id = db.ExecuteScalarForNotNull(string.Format("SELECT 编号 FROM CO_表单模板 WHERE 模板类型=24 AND f=1 AND CorpID={0}", this.CorpID)); //当前公司的自定义模板
                }
                if (!string.IsNullOrEmpty(id))
                {
                    templateid.Value = id;
                }
                else
                {
                    id = db.ExecuteScalarForNotNull(string.Format("SELECT 编号 FROM CO_表单模板 WHERE 模板类型=24 AND f=0 AND CorpID=0 AND (Lang='{0}' OR Lang IS NULL)", DorraTor.FrameWork.Utility.Lang.CurrentLangType)); //内置默认模板
                }
            }
        }

        // The field list is built on every render, even when no template row is found later.
        setModuleInfo_inv(type);

        if (!string.IsNullOrEmpty(id))
        {
            // 末页模板内容 is aliased to 模板内容 so the non-paged branch below reads it under that name.
            sql = string.Format("SELECT 编号,模板名称,模板设置,分页模板内容,末页模板内容 AS 模板内容 FROM CO_表单模板 WHERE 编号={0}", ToSqlInt(id));
            row = (System.Data.DataRow)db.ExecSqlForDataRow(sql);
        }
        // The connection is disposed before the row is read; the DataRow is used afterwards
        // without the connection.
        db.Dispose();

        // With no id or no matching row, the name, content and width controls keep their markup
        // defaults, while ltFieldName is already filled.
        if (row == null)
            return;

        this.templatename.Value = row["模板名称"].ToString();
        // p="1" shows the paged content and any other value shows the last-page content; save
        // chooses which column to write by the same "1" test on its pager field.
        if (pager == "1")
            this.lt.Text = row["分页模板内容"].ToString();
        else
            this.lt.Text = row["模板内容"].ToString();

        // 模板设置 holds a JSON object. Its "us" key fills upwidth and its "ls" key fills leftwidth; a
        // missing key leaves that control unchanged.
        var json = row["模板设置"].ToString();

        QUALARA.AjaxPro.JavaScriptObject scriptObject = null;

        if (!string.IsNullOrEmpty(json))
        {
            scriptObject = (QUALARA.AjaxPro.JavaScriptObject)QUALARA.AjaxPro.JavaScriptDeserializer.DeserializeFromJson(json, typeof(QUALARA.AjaxPro.JavaScriptObject));

            if (scriptObject.Contains("us"))
            {
                this.upwidth.Value = scriptObject["us"].ToString();
            }

            if (scriptObject.Contains("ls"))
            {
                this.leftwidth.Value = scriptObject["ls"].ToString();
            }
        }
    }

    //设置字段信息
    private void setModuleInfo_inv(string mtype)
    {
        // Builds option markup for ltFieldName. Each option value is either an HTML snippet or a
        // bracketed placeholder token, and each label comes from Lang.Get in the current language.
        // The first two options sit outside any optgroup.
        var str_html = new System.Text.StringBuilder();

        str_html.AppendFormat("<option value=\"<div>New Div&nbsp;</div>\">{0}(Div)</option>", DorraTor.FrameWork.Utility.Lang.Get("Print_新图层"));
        str_html.AppendFormat("<option value=\"<span>New Label&nbsp;</span>\">{0}(Label)</option>", DorraTor.FrameWork.Utility.Lang.Get("Print_新文本"));

        //公司信息
        str_html.AppendFormat("<optgroup label=\"{0}\">", DorraTor.FrameWork.Utility.Lang.Get("Print_公司信息"));
        str_html.AppendFormat("<option value=\"[Co_Name]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("Com_公司名称"));
        str_html.AppendFormat("<option value=\"[Co_Logo]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("Com_LOGO"));
        str_html.AppendFormat("<option value=\"[Co_Address]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("Com_地址"));
        str_html.AppendFormat("<option value=\"[Co_Zip]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("Com_邮编"));
        str_html.AppendFormat("<option value=\"[Co_Phone]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("Com_电话"));
        str_html.AppendFormat("<option value=\"[Co_Fax]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("Com_传真"));
        str_html.AppendFormat("<option value=\"[Co_Email]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("Com_电子邮件"));
        str_html.AppendFormat("<option value=\"[Co_WebSite]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("Com_网址"));
        str_html.AppendFormat("<option value=\"[Co_Country]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("Print_国家"));
        str_html.AppendFormat("<option value=\"[Co_City]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("Com_城市"));
        str_html.AppendFormat("<option value=\"[Co_HouseNumber]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("Com_大牌/门牌"));
        str_html.AppendFormat("<option value=\"[Co_StreetName]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("Com_街道名称"));
        str_html.AppendFormat("<option value=\"[Co_BuildingName]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("Com_大厦名称"));
        str_html.AppendFormat("<option value=\"[Co_UnitNumber]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("Com_单元号码"));
        str_html.Append("</optgroup>");

        //客户信息
        str_html.AppendFormat("<optgroup label=\"{0}\">", DorraTor.FrameWork.Utility.Lang.Get("Print_客户信息"));
        str_html.AppendFormat("<option value=\"[Cu_ID]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_客户编号"));
        str_html.AppendFormat("<option value=\"[Cu_CoName]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_客户名称"));
        str_html.AppendFormat("<option value=\"[Cu_Address]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_地址"));
        str_html.AppendFormat("<option value=\"[Cu_City]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_城市"));
        str_html.AppendFormat("<option value=\"[Cu_ZIP]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_邮编"));
        str_html.AppendFormat("<option value=\"[Cu_Phone]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_电话"));
        str_html.AppendFormat("<option value=\"[Cu_Fax]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_传真"));
        str_html.AppendFormat("<option value=\"[Cu_Email]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_电子邮件"));
        str_html.Append("</optgroup>");

        //联系人信息
        str_html.AppendFormat("<optgroup label=\"{0}\">", DorraTor.FrameWork.Utility.Lang.Get("Print_联系人信息"));
        str_html.AppendFormat("<option value=\"[CC_Name]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_姓名"));
        str_html.AppendFormat("<option value=\"[CC_Phone]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_电话"));
        str_html.AppendFormat("<option value=\"[CC_Mobile]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_手机"));
        str_html.Append("</optgroup>");

        //单据信息
        str_html.AppendFormat("<optgroup label=\"{0}\">", DorraTor.FrameWork.Utility.Lang.Get("Print_单据字段"));
        str_html.AppendFormat("<option value=\"[VoucherNO]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_流水号"));
        str_html.AppendFormat("<option value=\"[InvoiceNO]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_票据单号"));
        // Reads t straight from the query string instead of mtype; init passes that same t as
        // mtype, so the two tests agree.
        if (Request.QueryString["t"] == "24")
            str_html.AppendFormat("<option value=\"[ReturnNO]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_退款单号"));
        // [Cu_CoName] also appears in the customer group, and [Taxable] appears in both the
        // voucher and detail groups. The same token can therefore be picked from two places.
        str_html.AppendFormat("<option value=\"[Cu_CoName]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_客户名称"));
        str_html.AppendFormat("<option value=\"[Contact]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_联系人"));
        str_html.AppendFormat("<option value=\"[Handler]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_经手人"));
        str_html.AppendFormat("<option value=\"[Summary]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_摘要"));
        str_html.AppendFormat("<option value=\"[Additional]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_附加说明"));
        //单据日期
        str_html.AppendFormat("<option value=\"[VoucherDate]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_单据日期"));
        // Adds the date placeholder that belongs to the document type. Type 23 also adds
        // [ShopName], and types without a case, such as 26, add nothing here.
        switch (mtype)
        {
            case "21"://销售订单
                str_html.AppendFormat("<option value=\"[DeliveryDate]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_交货日期"));
                break;
            case "22"://销售报价
                str_html.AppendFormat("<option value=\"[ExpireDate]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_到期日期"));
                break;
            case "23":
                str_html.AppendFormat("<option value=\"[ReceiptDate]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_收款日期"));
                str_html.AppendFormat("<option value=\"[ShopName]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_商店名称"));
                break;
            case "24"://销售退货
                str_html.AppendFormat("<option value=\"[RefundDate]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_退款日期"));
                break;
            case "25"://采购入库
                str_html.AppendFormat("<option value=\"[PaymentDate]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_付款日期"));
                break;
            case "27"://采购预购
                str_html.AppendFormat("<option value=\"[ArrivalDate]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_到货日期"));
                break;
            default:
                break;
        }
        //汇总金额
        str_html.AppendFormat("<option value=\"[TotalNum]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_总数"));
        str_html.AppendFormat("<option value=\"[Subtotal]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_小计"));
        str_html.AppendFormat("<option value=\"[DisRate]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_整单折扣"));
        str_html.AppendFormat("<option value=\"[DisTotal]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_折扣金额"));
        str_html.AppendFormat("<option value=\"[Taxable]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_缴税金额"));
        str_html.AppendFormat("<option value=\"[TaxRate]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_税率"));
        str_html.AppendFormat("<option value=\"[Tax]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_应缴税款"));
        str_html.AppendFormat("<option value=\"[SH]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_运费"));
        str_html.AppendFormat("<option value=\"[Other]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_其它金额"));
        str_html.AppendFormat("<option value=\"[Total]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_单据金额"));
        str_html.AppendFormat("<option value=\"[Remark]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_备注"));
        // Closes the voucher group opened before [VoucherNO], after the type-specific dates and
        // the totals.
        str_html.Append("</optgroup>");

        //明细信息
        str_html.AppendFormat("<optgroup label=\"{0}\">", DorraTor.FrameWork.Utility.Lang.Get("Print_明细字段"));
        str_html.AppendFormat("<option value=\"[NO]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_序号"));
        str_html.AppendFormat("<option value=\"[ItemNO]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_商品编号"));
        str_html.AppendFormat("<option value=\"[ItemName]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_商品名称"));
        str_html.AppendFormat("<option value=\"[Spec]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_规格"));
        str_html.AppendFormat("<option value=\"[Color]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_颜色"));
        str_html.AppendFormat("<option value=\"[Unit]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_单位"));
        str_html.AppendFormat("<option value=\"[Quantity]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_数量"));
        str_html.AppendFormat("<option value=\"[UnitPrice]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_单价"));
        str_html.AppendFormat("<option value=\"[LineTotal]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_金额"));
        str_html.AppendFormat("<option value=\"[Taxed]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_是否征税"));
        str_html.AppendFormat("<option value=\"[Taxable]\">{0}</option>", DorraTor.FrameWork.Utility.Lang.Get("DG_缴税金额"));
        str_html.Append("</optgroup>");

        // The markup goes into a Literal, so it is emitted into the page as built.
        ltFieldName.Text = str_html.ToString();
    }

    private string save()
    {
        // tid is the template number: empty means insert, anything else means update. type is the
        // template type and pager chooses the content column.
        var id = Request.Form["tid"];
        var way = Request.Form["from"];
        var pager = Request.Form["pager"];
        var mtype = Request.Form["type"];

        var sql = "";
        var result = "";
        var flag = false;

        var bill_name = "CO_表单模板";
        // Only one content column is written per save, so saving paged content leaves the
        // last-page content as it was, and the other way round.
        var content_name = pager == "1" ? "分页模板内容" : "末页模板内容";

        var db = QUALARA.Components.Database.DbBridge.GetDbOperator();
        // The insert path runs in a transaction so that the new template and its optional
        // warehouse link are committed together or not at all.
        if (string.IsNullOrEmpty(id))
        {
            //开启事务
            db.BeginTrans();

            // New rows get the current CorpID and f=1, which is the combination init's company
            // lookup searches for.
            sql = string.Format(
                    "INSERT INTO {0}(模板类型,模板名称,模板设置,{1},CorpID,f)VALUES(@模板类型,@模板名称,@模板设置,@模板内容,{2},1)",
                    bill_name, content_name, this.CorpID
            );
            // SCOPE_IDENTITY in the same batch returns the identity just created, so tid becomes
            // the new row's 编号.
            sql += ";select SCOPE_IDENTITY()";

            ///添加对象
            System.Data.SqlClient.SqlParameter[] parameters ={
                new System.Data.SqlClient.SqlParameter("@模板类型", Request.Form["type"]),
                new System.Data.SqlClient.SqlParameter("@模板名称", Request.Form["name"]),
                new System.Data.SqlClient.SqlParameter("@模板设置", Request.Form["config"]),
                new System.Data.SqlClient.SqlParameter("@模板内容", Request.Form["content"])
            };

            // Name, settings, content and type are sent as parameters; only the table, the content
            // column and CorpID are formatted into the text.
            var tid = db.ExecuteScalar(sql, parameters);

            // A null scalar means no identity came back; flag stays false and the transaction is
            // rolled back below.
            if (tid == null)
                flag = false;
            else
            {
                flag = true;
                result = tid.ToString();

                //判断是否配置小票样式
                if (!string.IsNullOrEmpty(Request.Form["pos"]))
                {
                    // When pos is posted, the warehouse row named by sid is pointed at the new
                    // template. flag is replaced by that update's result, so a failed link also
                    // rolls back the insert.
                    if (mtype == "23")
                        flag = db.ExecSqlCommand(string.Format("UPDATE JXCI_仓库信息 SET 小票模板={0} WHERE Item={1}", tid, ToSqlInt(Request.Form["sid"])));
                    else if (mtype == "24")
                        flag = db.ExecSqlCommand(string.Format("UPDATE JXCI_仓库信息 SET 退货小票模板={0} WHERE Item={1}", tid, ToSqlInt(Request.Form["sid"])));
                }
            }

            // Commit happens only when both the insert and any requested link succeeded.
            if (flag)
                db.CommitTrans();
            else
                db.RollTrans();
        }
        else
        {
            ///更新表单模板
            sql = string.Format("UPDATE {0} SET 模板名称=@模板名称,模板设置=@模板设置,{1}=@模板内容 WHERE 编号={2} AND CorpID={3}", bill_name, content_name, ToSqlInt(id), this.CorpID);

            ///添加对象
            System.Data.SqlClient.SqlParameter[] parameters ={
                new System.Data.SqlClient.SqlParameter("@模板名称", Request.Form["name"]),
                new System.Data.SqlClient.SqlParameter("@模板设置", Request.Form["config"]),
                new System.Data.SqlClient.SqlParameter("@模板内容", Request.Form["content"])
            };

            // The update is limited to the current CorpID. An id belonging to another company, or
            // to a built-in row with CorpID 0, affects zero rows, and the save reports failure.
            flag = db.ExecSqlCommandForAffectRow(sql, parameters) > 0;

            //判断是否配置小票样式
            if (flag && !string.IsNullOrEmpty(Request.Form["pos"]))
            {
                // This link runs only after a successful update and outside any transaction. Its
                // result is not checked, so flag still reflects only the template update.
                if (mtype == "23")
                    db.ExecSqlCommand(string.Format("UPDATE JXCI_仓库信息 SET 小票模板={0} WHERE Item={1}", ToSqlInt(id), ToSqlInt(Request.Form["sid"])));
                else if (mtype == "24")
                    db.ExecSqlCommand(string.Format("UPDATE JXCI_仓库信息 SET 退货小票模板={0} WHERE Item={1}", ToSqlInt(id), ToSqlInt(Request.Form["sid"])));
            }
        }
        // The connection is disposed on both paths before the response text is chosen.
        db.Dispose();

        // A successful insert returns the new template number and a successful update returns an
        // empty string. Any failure returns the localized Com_保存失败 message.
        if (flag)
            return result;

        return DorraTor.FrameWork.Utility.Lang.Get("Com_保存失败");
    }
}
