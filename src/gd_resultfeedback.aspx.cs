/*
 * A server-side form page for a single service ticket: it loads one SGD_工单信息 row with its user and
 * appliance, and posts back edits to them. A plain GET runs init, which fills every dropdown and
 * input from two databases, one for lookup tables and one for business rows. Requests carrying act
 * are answered with bare text instead: cascading lists, a new ticket number, a settlement amount,
 * a check result, or the outcome of saving. save writes the user, appliance and ticket inside one
 * transaction, and on submit it also books service-form and spare-part stock. The browser is
 * expected to call validate before submitting.
 */
using System;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.Caching;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Data.SqlClient;
using DorraTor.WebAdmin;
using DorraTor.FrameWork.Utility;
using QUALARA.Components;
using QUALARA.Components.Database;
using QUALARA.Components.Utility;

public class gd_resultfeedback : DorraTor.WebAdmin.BasePage, System.Web.SessionState.IRequiresSessionState {
    
    /// <summary>
    /// init writes the 措施备件码 of the settlement row that also supplies SFee here; this class only
    /// writes this field and never reads it.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden CSBJM;
    
    /// <summary>
    /// Holds the 工单号 from the query string and posts it back, so save can find the row by its old
    /// number even when the visible 工单号 input has been changed.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden gid;
    
    /// <summary>
    /// save uses the posted value as the ID of the SBI_用户信息 row to update; an empty value skips the
    /// user section entirely.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden 用户ID;
    
    /// <summary>
    /// init sets this to "1", and save then updates only phones 2 to 4 and the blacklist flag,
    /// which are the inputs init leaves enabled.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden IsOldUser;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 姓名;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 电话1;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 电话2;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 电话3;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 电话4;
    
    protected System.Web.UI.HtmlControls.HtmlSelect 区县;
    
    protected System.Web.UI.HtmlControls.HtmlSelect 乡镇;
    
    protected System.Web.UI.HtmlControls.HtmlSelect 村;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 住址;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 交通距离;
    
    protected System.Web.UI.HtmlControls.HtmlInputCheckBox 是否黑名单;
    
    /// <summary>
    /// ID of the SBI_用户电器信息 row; save reads its category, name and brand from the database by this
    /// ID rather than from the posted dropdowns.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden 电器ID;
    
    /// <summary>
    /// "1" when any ticket for this appliance has reached 工单状态 15 or higher; save then leaves the
    /// appliance row and its combined-machine rows untouched.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden IsOldDQ;
    
    protected System.Web.UI.HtmlControls.HtmlSelect 电器类别;
    
    /// <summary>
    /// Posted copy of the ticket's 工单类别; save branches on its value ("0" or "1") for machine
    /// numbers and for the parts status update.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden wotype;
    
    protected System.Web.UI.HtmlControls.HtmlSelect 电器名称;
    
    protected System.Web.UI.HtmlControls.HtmlSelect 电器品牌;
    
    /// <summary>
    /// When this arrives empty, save looks up the model by ModelName and brand, and inserts a new
    /// model row if that lookup also finds nothing.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden ModelID;
    
    protected System.Web.UI.HtmlControls.HtmlInputText ModelName;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 购买日期;
    
    protected System.Web.UI.HtmlControls.HtmlSelect 购买商场;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 购买价格;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 发票号码;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 房间号码;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 机器号;
    
    /// <summary>
    /// Unit count read from SBI_电器名称 by init. A value of "2" makes 机器号 a comma-joined pair of
    /// indoor and outdoor numbers, and a value above 2 makes save rebuild it from SBI_组合机信息.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden 分机数;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 室外机号;
    
    protected System.Web.UI.HtmlControls.HtmlInputCheckBox 是否工程机;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 台数;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 工程审批号;
    
    /// <summary>
    /// Shows "子公司:" followed by the SubUnit name, and only when the ticket has a SubID.
    /// </summary>
    protected System.Web.UI.WebControls.Label 子公司;
    
    protected System.Web.UI.HtmlControls.HtmlInputHidden SubID;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 工单号;
    
    protected System.Web.UI.HtmlControls.HtmlSelect 工单类别;
    
    protected System.Web.UI.HtmlControls.HtmlSelect 信息来源;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 系统单号;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 商场报单号;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 反映情况;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 服务单号;
    
    protected System.Web.UI.HtmlControls.HtmlSelect 保修类型;
    
    protected System.Web.UI.HtmlControls.HtmlSelect 服务方式;
    
    protected System.Web.UI.HtmlControls.HtmlSelect 服务类别;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 工程师;
    
    protected System.Web.UI.HtmlControls.HtmlInputHidden 工程师编号;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 故障现象;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 现象描述;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 故障原因;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 原因描述;
    
    /// <summary>
    /// Measure ID posted to save as 措施类别; 措施类别n beside it only displays the name looked up from
    /// this ID.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden 措施类别;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 措施类别n;
    
    /// <summary>
    /// Settlement amount for the chosen measure; save stores it in the 劳务费 column.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputText SFee;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 措施描述;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 保修部位;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 保修元件;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 元件位号;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 收费金额;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 保外结算单位;
    
    protected System.Web.UI.HtmlControls.HtmlInputHidden 保外结算单位ID;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 安装材料金额;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 维修配件金额;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 加管收费金额;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 工单费用金额;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 销售增值金额;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 其他收费金额;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 其他收费说明;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 备注;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 接单人;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 接单时间;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 派单人;
    
    protected System.Web.UI.HtmlControls.HtmlInputText 派单时间;
    
    /// <summary>
    /// Shows the CO_TypeName text for the ticket's stored 收单状态 code, not the code itself.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputText 收单状态;

    /// <summary>
    /// Casts the request's profile to DefaultProfile and hides the base member, so page code gets
    /// the typed properties.
    /// </summary>
    protected new DefaultProfile Profile {
        get {
            return ((DefaultProfile)(this.Context.Profile));
        }
    }

    protected HttpApplication ApplicationInstance {
        get {
            return this.Context.ApplicationInstance;
        }
    }

    /// <summary>
    /// Each known act value writes one text reply and ends the response, so init runs only for a
    /// request with no act or an unknown one. save and submit share one method; the flag tells save
    /// whether to change 工单状态 and book stock.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e) {
        string strAct = Request.QueryString["act"];
        switch (strAct)
        {
            case "gettown": Response.Write(gettown()); Response.End(); return;
            case "getvillage": Response.Write(getvillage()); Response.End(); return;
            case "getdqname": Response.Write(getdqname()); Response.End(); return;
            case "getdqbrand": Response.Write(getdqbrand()); Response.End(); return;
            case "getvno": Response.Write(getvno()); Response.End(); return;
            case "getservicetype": Response.Write(getservicetype()); Response.End(); return;
            case "getmalcause": Response.Write(getmalcause()); Response.End(); return;
            case "getmeasuretype": Response.Write(getmeasuretype()); Response.End(); return;
            case "getSFee": Response.Write(getSFee()); Response.End(); return;
            case "save": Response.Write(save(false)); Response.End(); return;
            case "submit": Response.Write(save(true)); Response.End(); return;
            case "validate": Response.Write(validate()); Response.End(); return;
            case "validate_csm": Response.Write(validate_csm()); Response.End(); return;
        }

        init();
    }

    #region SQL值处理
    /// <summary>
    /// Doubles each single quote so the value can be placed between quotes in a SQL literal; for
    /// example O'Neil becomes O''Neil. null passes through as null.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Returns the text unchanged when it is null, empty or a plain decimal with an optional sign
    /// and point in the invariant culture, and returns the literal NULL otherwise. Thousands
    /// separators and exponents are not allowed, so "-12.5" stays "-12.5" but "1,000" becomes NULL.
    /// When NULL lands in "col=NULL", the comparison matches no rows under standard SQL null rules.
    /// </summary>
    private static string SqlNumber(string value)
    {
        decimal number;
        if (string.IsNullOrEmpty(value)
            || decimal.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
            return value;
        return "NULL";
    }
    #endregion

    #region 初始化页面
    /// <summary>
    /// Runs once per plain page request and fills every control from the ticket named by gid. Both
    /// operators are disposed at the end of the method.
    /// </summary>
    private void init()
    {
        // db reads the shared lookup tables (COD_, SBI_ and ZZ_ prefixes) and dbdata reads the
        // ticket, user and appliance rows, so each query must use the operator for its connection.
        DbOperator db = DbBridge.GetDbOperator(Common.EACommonConnStr);
        DbOperator dbdata = DbBridge.GetDbOperator(Common.DataSqlConnStr);
        
        #region 绑定区县
        // Reads the company's own county, which becomes the only choice in the county list when no
        // service districts are configured.
        DataRow cshdq = db.ExecSqlForDataRow(
            string.Format("SELECT Province,City,County AS DistrictID,(SELECT DistrictName FROM COD_District WHERE DistrictID=T.County) AS DistrictName FROM ZZ_Unit T WHERE ID={0}", CorpID));
        // The setting is put unquoted inside IN(...), so it must be a comma list of numeric
        // district IDs. When it is set, the list is sorted by Sort and starts with a blank "请选择"
        // entry; when it is empty, the list has the single own-county entry and no blank entry.
        string sShowDQ = CorpCache.Get(CorpID).GetConfig("SYS_ServiceDistrictID");
        if (string.IsNullOrEmpty(sShowDQ))
        {
            区县.Items.Insert(0, new ListItem(cshdq["DistrictName"].ToString(), cshdq["DistrictID"].ToString()));
        }
        else
        {
            DataTable dt = db.ExecSqlForTable(
                string.Format("SELECT DistrictID AS ID,DistrictName AS Name FROM COD_District WHERE DistrictID IN({0}) ORDER BY Sort", sShowDQ));
            区县.DataTextField = "Name";
            区县.DataValueField = "ID";
            区县.DataSource = dt;
            区县.DataBind();
            // The placeholder is inserted after DataBind so that it sits at index 0 with an empty
            // value, and a user who picks nothing posts an empty string.
            区县.Items.Insert(0, new ListItem("请选择", ""));
        }
        #endregion

        #region 绑定家电类别
        // Only the appliance categories enabled for this company in SBS_电器类别设置 are listed, ordered
        // by 序号. The category ID later read from the appliance row must be among them for the
        // selection to show.
        DataTable dtdqtype = db.ExecSqlForTable(
            string.Format("SELECT ID,电器类别 AS Name FROM SBI_电器类别 WHERE ID IN(SELECT 电器类别 FROM SBS_电器类别设置 WHERE CorpID={0}) ORDER BY 序号", CorpID));
        电器类别.DataTextField = "Name";
        电器类别.DataValueField = "ID";
        电器类别.DataSource = dtdqtype;
        电器类别.DataBind();

        电器类别.Items.Insert(0, new ListItem("请选择", ""));
        #endregion
        
        #region 绑定购买商场
        // Only customer rows flagged 销售商场=1 for this company are offered as stores, ordered by 序号
        // and then by name.
        DataTable dtdqmall = dbdata.ExecSqlForTable(
            string.Format("SELECT ID,客户名称 AS Name FROM CRM_客户信息 WHERE CorpID={0} AND 销售商场=1 ORDER BY 序号,客户名称", CorpID));
        购买商场.DataTextField = "Name";
        购买商场.DataValueField = "ID";
        购买商场.DataSource = dtdqmall;
        购买商场.DataBind();
        购买商场.Items.Insert(0, new ListItem("请选择", ""));
        #endregion

        #region 绑定工单类别
        DataTable dtwotype = db.ExecSqlForTable(
            string.Format("SELECT ID,工单类别 AS Name,代码 FROM SBI_工单类别 WHERE ID IN(SELECT 工单类别 FROM SBS_工单类别设置 WHERE CorpID={0}) ORDER BY 序号", CorpID));
        工单类别.DataTextField = "Name";
        工单类别.DataValueField = "ID";
        工单类别.DataSource = dtwotype;
        工单类别.DataBind();
        工单类别.Items.Insert(0, new ListItem("请选择", ""));
        #endregion

        #region 绑定信息来源
        // 信息来源, 保修类型 and 服务方式 come from global tables with no company filter, unlike the
        // company-filtered lists above.
        DataTable dtinfosrc = db.ExecSqlForTable("SELECT ID,信息来源 AS Name FROM SBI_信息来源 ORDER BY 序号");
        信息来源.DataTextField = "Name";
        信息来源.DataValueField = "ID";
        信息来源.DataSource = dtinfosrc;
        信息来源.DataBind();
        信息来源.Items.Insert(0, new ListItem("请选择", ""));
        #endregion

        #region 绑定保修类型
        DataTable dtinsuretype = db.ExecSqlForTable("SELECT ID,保修类型 AS Name FROM SBI_保修类型 ORDER BY 序号");
        保修类型.DataTextField = "Name";
        保修类型.DataValueField = "ID";
        保修类型.DataSource = dtinsuretype;
        保修类型.DataBind();
        保修类型.Items.Insert(0, new ListItem("请选择", ""));
        #endregion

        #region 绑定服务方式
        DataTable dtservicemode = db.ExecSqlForTable("SELECT ID,服务方式 AS Name FROM SBI_服务方式 ORDER BY 序号");
        服务方式.DataTextField = "Name";
        服务方式.DataValueField = "ID";
        服务方式.DataSource = dtservicemode;
        服务方式.DataBind();
        服务方式.Items.Insert(0, new ListItem("请选择", ""));
        #endregion

        #region 处理数据
        string gid = Request.QueryString["gid"];

        // The ticket row drives the rest of the method; its 用户 and 用户机器 columns give the IDs of
        // the user and appliance rows loaded next.
        DataRow drgd = dbdata.ExecSqlForDataRow(string.Format(@"SELECT * FROM SGD_工单信息 WHERE 工单号='{0}'", SqlText(gid)));
        string user = drgd["用户"].ToString();
        string dqent = drgd["用户机器"].ToString();

        this.gid.Value = gid;

        #region 用户信息
        // The user ID is placed into the SQL unquoted, so it must be numeric.
        DataRow druser = dbdata.ExecSqlForDataRow(string.Format("SELECT * FROM SBI_用户信息 WHERE ID={0}", user));

        bool bOldUser = true;
        用户ID.Value = user;
        姓名.Value = druser["姓名"].ToString();
        电话1.Value = druser["电话1"].ToString();
        电话2.Value = druser["电话2"].ToString();
        电话3.Value = druser["电话3"].ToString();
        电话4.Value = druser["电话4"].ToString();
        区县.Value = druser["区县"].ToString();
        住址.Value = druser["住址"].ToString();
        交通距离.Value = druser["交通距离"].ToString();
        是否黑名单.Checked = (druser["是否黑名单"].ToString() == "1");

        if (!bOldUser)
        {
            //绑定乡镇
            DataTable dttown = db.ExecSqlForTable(
                string.Format("SELECT TownID AS ID,TownName AS Name FROM COD_Town WHERE DistrictID={0} ORDER BY Sort", druser["区县"].ToString()));
            乡镇.DataTextField = "Name";
            乡镇.DataValueField = "ID";
            乡镇.DataSource = dttown;
            乡镇.DataBind();
            乡镇.Items.Insert(0, new ListItem("请选择", ""));

            乡镇.Value = druser["乡镇"].ToString();

            if (!string.IsNullOrEmpty(乡镇.Value))
            {
                //绑定村庄
                DataTable dtvillage = db.ExecSqlForTable(
                    string.Format("SELECT VillageID AS ID,VillageName AS Name FROM COD_Village WHERE TownID={0} ORDER BY Sort", 乡镇.Value));
                村.DataTextField = "Name";
                村.DataValueField = "ID";
                村.DataSource = dtvillage;
                村.DataBind();
                村.Items.Insert(0, new ListItem("请选择", ""));

                村.Value = druser["村"].ToString();
            }
        }
        else
        {
            // Town and village get one item each, the saved one, instead of a full list; further
            // choices are loaded by gettown and getvillage. Browsers do not post disabled inputs,
            // so 姓名, 电话1, 区县, 乡镇, 村 and 交通距离 are absent from the save request, and save's old-user
            // branch does not write those columns.
            IsOldUser.Value = "1";
            // The village lookup runs only when the town lookup found a row; a saved village
            // without a matching town is not shown.
            if (!string.IsNullOrEmpty(druser["乡镇"].ToString()))
            {
                DataRow drtown = db.ExecSqlForDataRow(
                    string.Format("SELECT TownID AS ID,TownName AS Name FROM COD_Town WHERE TownID={0} ", druser["乡镇"]));
                if (drtown != null)
                {
                    乡镇.Items.Insert(0, new ListItem(drtown["Name"].ToString(), drtown["ID"].ToString()));
                    if (!string.IsNullOrEmpty(druser["村"].ToString()))
                    {
                        DataRow drvillage = db.ExecSqlForDataRow(
                            string.Format("SELECT VillageID AS ID,VillageName AS Name FROM COD_Village WHERE VillageID={0}", druser["村"]));
                        if (drvillage != null)
                        {
                            村.Items.Insert(0, new ListItem(drvillage["Name"].ToString(), drvillage["ID"].ToString()));
                        }
                    }
                }
            }

            姓名.Disabled = true;
            电话1.Disabled = true;
            区县.Disabled = true;
            乡镇.Disabled = true;
            村.Disabled = true;
            交通距离.Disabled = true;
        }
        #endregion

        #region 家电信息
        // 用户机器 from the ticket is the appliance ID, and it also keys the "has an earlier ticket
        // reached status 15" check that follows.
        DataRow drdq = dbdata.ExecSqlForDataRow(string.Format("SELECT * FROM SBI_用户电器信息 WHERE ID={0}", dqent));

        // True when any ticket for this appliance, including this one, has 工单状态 of 15 or more. It
        // decides whether the appliance inputs are locked and whether save may rewrite the
        // appliance.
        bool bOldDQ = dbdata.CheckExistRecord("SGD_工单信息", string.Format("用户机器={0} AND 工单状态>=15", dqent));

        电器ID.Value = dqent;

        //绑定家电类别
        电器类别.Value = drdq["电器类别"].ToString();

        //绑定家电名称
        DataRow drdqname = db.ExecSqlForDataRow(
            string.Format("SELECT ID,电器名称 AS Name,分机数 FROM SBI_电器名称 WHERE ID={0}", drdq["电器名称"]));
        // A missing name row leaves the dropdown empty and 分机数 blank; save treats a blank 分机数 as a
        // single unit.
        if (drdqname != null)
        {
            电器名称.Items.Insert(0, new ListItem(drdqname["Name"].ToString(), drdqname["ID"].ToString()));
            分机数.Value = drdqname["分机数"].ToString();
        }

        //绑定家电品牌
        DataRow drdqbrand = db.ExecSqlForDataRow(
            string.Format("SELECT ID,电器品牌 AS Name FROM SBI_电器品牌 WHERE ID={0}", drdq["电器品牌"]));
        if (drdqbrand != null)
        {
            电器品牌.Items.Insert(0, new ListItem(drdqbrand["Name"].ToString(), drdqbrand["ID"].ToString()));
        }

        //绑定家电型号
        ModelID.Value = drdq["电器型号"].ToString();
        // The model name is looked up by ID. When that ID is empty the unquoted WHERE clause is
        // incomplete, so ModelName shows whatever the helper returns for a failed query.
        ModelName.Value = db.ExecuteScalarForNotNull(
            string.Format("SELECT 电器型号 FROM SBI_电器型号 WHERE ID={0}", ModelID.Value));

        // DBNull gives an empty input, and any other value is shown as yyyy-MM-dd to match the
        // date input.
        购买日期.Value = drdq["购买日期"] == System.DBNull.Value ? "" : Convert.ToDateTime(drdq["购买日期"]).ToString("yyyy-MM-dd");
        购买商场.Value = drdq["购买商场"].ToString();
        购买价格.Value = drdq["购买价格"].ToString();
        发票号码.Value = drdq["发票号码"].ToString();
        房间号码.Value = drdq["房间号码"].ToString();
        // 机器号 is stored as one number or as two numbers joined by a comma. The first part fills
        // 机器号 and the second, if present, fills 室外机号, so "A123,B456" shows A123 and B456, and
        // "A123" leaves 室外机号 unchanged.
        string[] dqnos;
        if (drgd["工单类别"].ToString() == "0" && 分机数.Value == "2")
        {
            string nos = drgd["机器号"].ToString();
            dqnos = nos.Split(',');
            机器号.Value = dqnos[0];
            if (dqnos.Length > 1)
                室外机号.Value = dqnos[1];
        }
        else if (drgd["工单类别"].ToString() == "1" && 分机数.Value == "2" && !bOldDQ)
        {
            string nos = drgd["机器号"].ToString();
            dqnos = nos.Split(',');
            机器号.Value = dqnos[0];
            if (dqnos.Length > 1)
                室外机号.Value = dqnos[1];
        }
        else
        {
            string nos = drgd["机器号"].ToString();
            dqnos = nos.Split(',');
            机器号.Value = dqnos[0];
            if (dqnos.Length > 1)
                室外机号.Value = dqnos[1];
        }

        // Only a stored value of exactly "1" checks the box; NULL or any other value leaves it
        // cleared.
        是否工程机.Checked = ((drdq["是否工程机"].ToString() == "1" ? 1 : 0) != 0);
        台数.Value = drdq["台数"].ToString();
        工程审批号.Value = drdq["工程审批号"].ToString();

        // Disabled inputs are not posted, and IsOldDQ makes save skip its whole appliance section,
        // so the locked values cannot change through this page.
        if (bOldDQ)
        {
            IsOldDQ.Value = "1";

            电器类别.Disabled = true;
            电器名称.Disabled = true;
            电器品牌.Disabled = true;
            ModelName.Disabled = true;
            购买日期.Disabled = true;
            购买商场.Disabled = true;
            购买价格.Disabled = true;
            发票号码.Disabled = true;
            房间号码.Disabled = true;
            是否工程机.Disabled = true;
            台数.Disabled = true;
            工程审批号.Disabled = true;
        }
        #endregion

        #region 工单信息
        工单号.Value = drgd["工单号"].ToString();
        工单类别.Value = drgd["工单类别"].ToString();
        // wotype keeps the ticket's category in a hidden input, and save branches on this posted
        // copy.
        wotype.Value = 工单类别.Value;
        信息来源.Value = drgd["信息来源"].ToString();
        系统单号.Value = drgd["系统单号"].ToString();
        商场报单号.Value = drgd["商场报单号"].ToString();
        // The appointment time is appended directly after the complaint text with no separator,
        // formatted yyyy-MM-dd HH:mm; when it is NULL, only the complaint text is shown.
        反映情况.Value = drgd["反映情况"] + (drgd["预约上门时间"] == DBNull.Value
            ? "" : "预约上门时间" + Convert.ToDateTime(drgd["预约上门时间"]).ToString("yyyy-MM-dd HH:mm"));
        if (!string.IsNullOrEmpty(drgd["SubID"].ToString()))
        {
            SubID.Value = drgd["SubID"].ToString();
            子公司.Text = "子公司:" + db.ExecuteScalarForNotNull(string.Format("SELECT Name FROM ZZ_SubUnit WHERE ID={0}", drgd["SubID"]));
        }

        服务单号.Value = drgd["服务单号"].ToString();
        保修类型.Value = drgd["保修类型"].ToString();
        服务方式.Value = drgd["服务方式"].ToString();

        //绑定服务类别
        DataTable dtwork = db.ExecSqlForTable(string.Format(
            "SELECT ID,服务类别 AS Name FROM SBI_服务类别 WHERE 工单类别={0} AND ID IN(SELECT 服务类别 FROM SBS_服务类别设置 WHERE CorpID={1}) ORDER BY 序号",
            drgd["工单类别"].ToString(), CorpID));
        服务类别.DataTextField = "Name";
        服务类别.DataValueField = "ID";
        服务类别.DataSource = dtwork;
        服务类别.DataBind();
        服务类别.Items.Insert(0, new ListItem("请选择", ""));
        服务类别.Value = drgd["服务类别"].ToString();

        工程师.Value = drgd["工程师"].ToString();
        工程师编号.Value = drgd["工程师编号"].ToString();
        故障现象.Value = drgd["故障现象"].ToString();
        现象描述.Value = drgd["现象描述"].ToString();
        故障原因.Value = drgd["故障原因"].ToString();
        原因描述.Value = drgd["原因描述"].ToString();
        措施类别.Value = drgd["措施类别"].ToString();
        // The name lookup runs only for a non-NULL measure; otherwise 措施类别n stays empty while 措施类别
        // holds an empty string.
        if (drgd["措施类别"] != DBNull.Value)
            措施类别n.Value = db.ExecuteScalarForNotNull(string.Format("SELECT 措施类别 FROM SBI_措施类别 WHERE ID={0}", drgd["措施类别"]));
        措施描述.Value = drgd["措施描述"].ToString();
        // A settlement amount is looked up only for 工单类别 "0" or "1", and only when the measure,
        // the appliance model and the engineer are all known.
        if (工单类别.Value == "0" || 工单类别.Value == "1")
        {
            if (!string.IsNullOrEmpty(drgd["措施类别"].ToString())
                && !string.IsNullOrEmpty(drdq["电器型号"].ToString())
                && !string.IsNullOrEmpty(drgd["工程师编号"].ToString()))
            {
                // Candidate rows match the measure and the engineer's 定额结算类别, and either have the
                // model's 电器尺寸 or have no size. SQL Server sorts NULL lowest, so the DESC ordering
                // puts a size-specific row ahead of the generic one. getSFee runs the same query
                // when the user changes the measure.
                DataRow dr = db.ExecSqlForDataRow(string.Format(@"SELECT 结算金额,措施备件码 FROM SBI_措施类别金额 
WHERE 措施类别={0} AND (型号尺寸=(SELECT 电器尺寸 FROM SBI_电器型号 WHERE ID={1}) OR 型号尺寸 IS NULL)
AND 结算类别=(SELECT 定额结算类别 FROM SBE_工程师 WHERE UserID={2}) ORDER BY 型号尺寸 DESC",
drgd["措施类别"].ToString(), drdq["电器型号"].ToString(), drgd["工程师编号"].ToString()));
                if (dr != null)
                {
                    SFee.Value = CommonAPI.TrimEnd0(dr["结算金额"].ToString());
                    CSBJM.Value = dr["措施备件码"].ToString();
                }
            }
        }

        收费金额.Value = drgd["收费金额"].ToString();
        保修部位.Value = drgd["保修部位"].ToString();
        保修元件.Value = drgd["保修元件"].ToString();
        元件位号.Value = drgd["元件位号"].ToString();
        保外结算单位.Value = drgd["保外结算单位"].ToString();
        保外结算单位ID.Value = drgd["保外结算单位ID"].ToString();
        备注.Value = drgd["备注"].ToString();

        接单人.Value = drgd["接单人"].ToString();
        接单时间.Value = drgd["接单时间"] == DBNull.Value ? "" : Convert.ToDateTime(drgd["接单时间"]).ToString("yyyy-MM-dd HH:mm");
        派单人.Value = drgd["派单人"].ToString();
        派单时间.Value = drgd["派单时间"] == DBNull.Value ? "" : Convert.ToDateTime(drgd["派单时间"]).ToString("yyyy-MM-dd HH:mm");
        // CO_TypeName maps a stored code to display text, keyed by table name, field name and
        // value. Here that means SGD_工单信息, 收单状态 and the ticket's code.
        收单状态.Value = db.ExecuteScalarForNotNull(string.Format(
            "SELECT v FROM CO_TypeName WHERE t='{0}' AND f='{1}' AND s={2}", "SGD_工单信息", "收单状态", drgd["收单状态"].ToString()));

        其他收费金额.Value = drgd["其他收费金额"].ToString();
        其他收费说明.Value = drgd["其他收费说明"].ToString();
        #endregion
        // The 加管 total is loaded only for the appliance-name IDs listed in the cases. A NULL name
        // becomes 0 and falls to default, which leaves that input empty.
        switch (Convert.ToInt16(drdq["电器名称"] == System.DBNull.Value ? "0" : drdq["电器名称"]))
        {
            case 5:
            case 16:
            case 42:
            case 43:
                加管收费金额.Value = CommonAPI.TrimEnd0(dbdata.ExecuteScalarForNotNull(
                    string.Format("SELECT SUM(加管金额) FROM SGD_空调加管登记 WHERE CorpID={0} AND 工单号='{1}'", CorpID, SqlText(gid))));
                break;
            default:
                break;
        }
        // Sums every 费用金额 row for this ticket and company; with no rows, SUM yields NULL and the
        // helper's result is passed to TrimEnd0.
        工单费用金额.Value = CommonAPI.TrimEnd0(dbdata.ExecuteScalarForNotNull(
            string.Format("SELECT SUM(费用金额) FROM SGD_工单费用 WHERE CorpID={0} AND 工单号='{1}'", CorpID, SqlText(gid))));
        #endregion

        db.Dispose();
        dbdata.Dispose();
    }
    #endregion

    #region 获取乡镇
    /// <summary>
    /// Returns the towns of one county for the cascading dropdown, including each town's 交通距离. A
    /// non-numeric countyid becomes NULL and yields no towns.
    /// </summary>
    private string gettown()
    {
        return StaticSqlDbOperator.GetDataList(
            Common.EACommonConnStr, string.Format("SELECT TownID,TownName,交通距离 FROM COD_Town WHERE DistrictID={0} ORDER BY Sort", SqlNumber(Request.QueryString["countyid"])));
    }
    #endregion

    #region 获取村庄
    /// <summary>
    /// The village counterpart of gettown, keyed by the townid query value.
    /// </summary>
    private string getvillage()
    {
        return StaticSqlDbOperator.GetDataList(
            Common.EACommonConnStr, string.Format("SELECT VillageID,VillageName,交通距离 FROM COD_Village WHERE TownID={0} ORDER BY Sort", SqlNumber(Request.QueryString["townid"])));
    }
    #endregion
    
    #region 获取电器名称
    /// <summary>
    /// Lists the appliance names of one category that are enabled for this company, with Num as the
    /// third column.
    /// </summary>
    private string getdqname()
    {
        return StaticSqlDbOperator.GetDataList(
            Common.EACommonConnStr, string.Format("SELECT ID,电器名称 AS Name,Num FROM SBI_电器名称 WHERE 电器类别={0} AND ID IN(SELECT 电器名称 FROM SBS_电器名称设置 WHERE CorpID={1}) ORDER BY 序号", SqlNumber(Request.QueryString["dqtypeid"]), CorpID));
    }
    #endregion
    
    #region 获取电器品牌
    /// <summary>
    /// Joins the name-brand links to the brand table, keeping only brands linked to the given
    /// appliance name and enabled for this company in SBS_电器名称品牌设置.
    /// </summary>
    private string getdqbrand()
    {
        return StaticSqlDbOperator.GetDataList(
            Common.EACommonConnStr, string.Format("SELECT T.电器品牌 AS ID,T1.电器品牌 AS Name FROM SBI_电器名称品牌 T INNER JOIN SBI_电器品牌 T1 ON T.电器品牌=T1.ID WHERE 电器名称={0} AND T.ID IN(SELECT 电器名称品牌 FROM SBS_电器名称品牌设置 WHERE CorpID={1}) ORDER BY T.序号", SqlNumber(Request.QueryString["dqnameid"]), CorpID));
    }
    #endregion

    #region 获取工单号
    /// <summary>
    /// Returns an empty string when no category is given. Otherwise the 代码 of the SBI_工单类别 row with
    /// ID dqtypeid becomes the prefix for a new number in SGD_工单信息.工单号.
    /// </summary>
    private string getvno()
    {
        if (string.IsNullOrEmpty(Request.QueryString["dqtypeid"]))
            return "";

        DbOperator db = DbBridge.GetDbOperator(Common.DataSqlConnStr);
        string vnoheader = StaticSqlDbOperator.ExecuteScalarForNotNull(
            Common.EACommonConnStr, string.Format("SELECT 代码 FROM SBI_工单类别 WHERE ID={0}", SqlNumber(Request.QueryString["dqtypeid"])));
        // The last argument joins CorpID with the last three characters of UserID, so CorpID 12
        // and UserID "10045" give "12045". UserID must have at least three characters, or
        // Substring throws.
        string vno = db.GetNewVoucher(vnoheader, "SGD_工单信息", "工单号", 3, CorpID + UserID.Substring(UserID.Length - 3), null);
        db.Dispose();
        return vno;
    }
    #endregion

    #region 获取服务类别
    /// <summary>
    /// Reloads the service categories when the ticket category changes, using the same filter as
    /// init so both lists agree.
    /// </summary>
    private string getservicetype()
    {
        return StaticSqlDbOperator.GetDataList(
            Common.EACommonConnStr, 
            string.Format("SELECT ID,服务类别 AS Name FROM SBI_服务类别 WHERE 工单类别={0} AND ID IN(SELECT 服务类别 FROM SBS_服务类别设置 WHERE CorpID={1}) ORDER BY 序号", 
            SqlNumber(Request.QueryString["wotypeid"]), CorpID)
            );
    }
    #endregion
    
    #region 获取故障原因
    /// <summary>
    /// Lists the fault causes that belong to one fault symptom, passed as malcase.
    /// </summary>
    private string getmalcause()
    {
        return StaticSqlDbOperator.GetDataList(
            Common.EACommonConnStr, string.Format("SELECT ID,故障原因 AS Name FROM SBI_故障原因 WHERE 故障现象={0} ORDER BY 序号", SqlNumber(Request.QueryString["malcase"])));
    }
    #endregion

    #region 获取措施类别(根据故障原因和品牌查询,原因有连带关系改为根品牌关联)
    /// <summary>
    /// Measures defined for the given brand take priority. Only when that list is empty does the
    /// method fall back to the generic measures whose 电器品牌 is NULL, so the two sets are never
    /// mixed.
    /// </summary>
    private string getmeasuretype()
    {
        string items = StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format("SELECT ID,措施类别 AS Name FROM SBI_措施类别 WHERE 故障原因={0} AND 电器品牌={1} ORDER BY 序号", SqlNumber(Request.QueryString["malcause"]), SqlNumber(Request.QueryString["brand"])));
        if (string.IsNullOrEmpty(items))
        {
            return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format("SELECT ID,措施类别 AS Name FROM SBI_措施类别 WHERE 故障原因={0} AND 电器品牌 IS NULL ORDER BY 序号", SqlNumber(Request.QueryString["malcause"])));
        }
        else
            return items;
    }
    #endregion

    #region 获取措施类别结算金额和备件码
    /// <summary>
    /// Runs init's settlement query with the measure (maltype), model and engineer (ralvoria) taken
    /// from the query string. It returns "金额$备件码", for example "50$X1", or an empty string when no
    /// row matches.
    /// </summary>
    private string getSFee()
    {
        DataRow drSFee = StaticSqlDbOperator.ExecSqlForDataRow(
            Common.EACommonConnStr,
            string.Format(@"SELECT 结算金额,措施备件码 FROM SBI_措施类别金额 WHERE 措施类别={0} AND 
(型号尺寸=(SELECT 电器尺寸 FROM SBI_电器型号 WHERE ID={1}) OR 型号尺寸 IS NULL) AND 结算类别=(SELECT 定额结算类别 FROM SBE_工程师 WHERE UserID={2}) ORDER BY 型号尺寸 DESC", SqlNumber(Request.QueryString["maltype"]), SqlNumber(Request.QueryString["model"]), SqlNumber(Request.QueryString["ralvoria"])));
        if (drSFee == null)
            return string.Empty;
        else
            return string.Format("{0}${1}", drSFee["结算金额"].ToString(), drSFee["措施备件码"].ToString());
    }
    #endregion

    #region 保存工单
    /// <summary>
    /// bSubmit is false for a plain save and true for submit. It returns an empty string on
    /// success, and on failure either a message set here, the operator's last error text, or the
    /// full text of a caught exception. The user, appliance and ticket steps run in order, and the
    /// first failure jumps to EXIT, where the dbdata transaction is rolled back.
    /// </summary>
    private string save(bool bSubmit)
    {
        string result = string.Empty;
        bool b = true;
        string sns = string.Empty;

        DbOperator db = DbBridge.GetDbOperator(Common.EACommonConnStr);
        DbOperator dbdata = DbBridge.GetDbOperator(Common.DataSqlConnStr);

        // The transaction is begun only on dbdata; statements sent through db go out on that other
        // operator.
        dbdata.BeginTrans();
        try
        {
            #region 保存用户信息
            string user = Request.Form["用户ID"];
            if (!string.IsNullOrEmpty(user))   //旧用户
            {
                // This matches init: for a user chosen from existing records, the disabled name,
                // phone 1, area and distance inputs are not posted, so only the remaining fields
                // are written. A missing blacklist checkbox posts nothing and is stored as "0".
                if (Request.Form["IsOldUser"] == "1")   //如果是已选择的用户内容就只保存以下字段，否则全保存
                {
                    sns = string.Format("UPDATE SBI_用户信息 SET 电话2=@电话2,电话3=@电话3,电话4=@电话4,是否黑名单=@是否黑名单 WHERE ID={0}", SqlNumber(user));
                    SqlParameter[] parr = { 
                        new SqlParameter("@电话2",Request.Form["电话2"]),
                        new SqlParameter("@电话3",Request.Form["电话3"]),
                        new SqlParameter("@电话4",Request.Form["电话4"]), 
                        new SqlParameter("@是否黑名单",Request.Form["是否黑名单"]??"0")
                    };
                    b = dbdata.ExecSqlCommand(sns, parr);
                }
                else
                {
                    sns = string.Format("UPDATE SBI_用户信息 SET 姓名=@姓名,电话1=@电话1,电话2=@电话2,电话3=@电话3,电话4=@电话4,区县=@区县,乡镇=@乡镇,村=@村,住址=@住址,交通距离=@交通距离,是否黑名单=@是否黑名单 WHERE ID={0}", SqlNumber(user));
                    SqlParameter[] parr = { 
                        new SqlParameter("@姓名",Request.Form["姓名"]), 
                        new SqlParameter("@电话1",Request.Form["电话1"]),
                        new SqlParameter("@电话2",Request.Form["电话2"]),
                        new SqlParameter("@电话3",Request.Form["电话3"]),
                        new SqlParameter("@电话4",Request.Form["电话4"]),
                        new SqlParameter("@区县",Request.Form["区县"]),
                        new SqlParameter("@乡镇",Request.Form["乡镇"]),
                        new SqlParameter("@村",Request.Form["村"]),
                        new SqlParameter("@住址",Request.Form["住址"]),
                        new SqlParameter("@交通距离",Request.Form["交通距离"]), 
                        new SqlParameter("@是否黑名单",Request.Form["是否黑名单"]??"0")
                    };
                    // The full update must change at least one row; an ID with no matching row
                    // counts as a failure and rolls everything back.
                    b = dbdata.ExecSqlCommandForAffectRow(sns, parr) > 0;
                }
                if (!b)
                    goto EXIT;
            }
            #endregion

            #region 保存家电
            string entno = Request.Form["电器ID"];
            // Category, name and brand are taken from the stored appliance row, not from the form,
            // since those dropdowns may be disabled. The row is needed for a new model, for the
            // service-form stock update and for brand filters.
            DataRow drentno = dbdata.ExecSqlForDataRow(
                string.Format("SELECT 电器类别,电器名称,电器品牌 FROM SBI_用户电器信息 WHERE ID={0}", SqlNumber(entno)));

            string modelno = Request.Form["ModelID"];
            // A typed model name without an ID is matched against active models (状态=1) of the
            // posted brand. When nothing is found, a model row is inserted below with 状态 0, and
            // the new identity becomes the model ID.
            if (string.IsNullOrEmpty(modelno) && !string.IsNullOrEmpty(Request.Form["ModelName"]))
            {
                modelno = StaticSqlDbOperator.ExecuteScalarForNotNull(
                    string.Format("SELECT ID FROM SBI_电器型号 WHERE 电器型号='{0}' AND 电器品牌={1} AND 状态=1", SqlText(Request.Form["ModelName"]), SqlNumber(Request.Form["电器品牌"])));
            }
            if (string.IsNullOrEmpty(modelno))
            {
                sns = @"INSERT INTO SBI_电器型号(电器类别,电器名称,电器品牌,电器型号,工单号,录入单位,录入员,录入时间,状态)
VALUES(@电器类别,@电器名称,@电器品牌,@电器型号,@工单号,@录入单位,@录入员,@录入时间,0);Select @@IDENTITY;";
                SqlParameter[] parr = { 
                    new SqlParameter("@电器类别",drentno["电器类别"]),
                    new SqlParameter("@电器名称",drentno["电器名称"]),
                    new SqlParameter("@电器品牌",drentno["电器品牌"]),
                    new SqlParameter("@电器型号",Request.Form["ModelName"].Trim()),
                    new SqlParameter("@工单号",Request.Form["工单号"]), 
                    new SqlParameter("@录入单位",CorpID),
                    new SqlParameter("@录入员",RealName), 
                    new SqlParameter("@录入时间",DateTime.Now) 
                };
                object newentmodelid = db.ExecuteScalar(sns, parr);
                if (newentmodelid == null)
                {
                    b = false;
                    goto EXIT;
                }
                else
                {
                    b = true;
                    modelno = newentmodelid.ToString();
                }
            }

            // machno is what goes into the ticket's 机器号, while dqmachno goes into the appliance
            // row. The combined-machine branches below set both to "indoor,outdoor".
            string machno = Request.Form["机器号"];
            if (Request.Form["IsOldDQ"] != "1")   //未选择已有家电时保存全部家电信息
            {
                string dqmachno = Request.Form["机器号"];
                // For installation tickets (wotype "0"), any other appliance of this company whose
                // 机器号 contains the entered number blocks the save. Because of LIKE '%...%',
                // entering "A12" also matches a stored "A123,B4".
                if (Request.Form["wotype"] == "0" && !string.IsNullOrEmpty(dqmachno)
                    && dbdata.CheckExistRecord("SBI_用户电器信息", string.Format("ID<>{0} AND CorpID={1} AND 机器号 LIKE '%{2}%'", SqlNumber(entno), CorpID, SqlText(dqmachno))))
                {
                    result = "机器号在其它工单安装过！";
                    b = false;
                }
                else if (Request.Form["wotype"] == "0" && Request.Form["分机数"] == "2")
                {
                    // For a two-unit installation, both numbers are joined as "indoor,outdoor". On
                    // submit, one SBI_组合机信息 row is inserted per unit, with 机器类型 0 for indoor and 1
                    // for outdoor.
                    machno = dqmachno = string.Format("{0},{1}", Request.Form["机器号"].Trim(), Request.Form["室外机号"].Trim());
                    if (bSubmit)
                    {
                        sns = string.Format("INSERT INTO SBI_组合机信息(用户电器,机器类型,机器号,CorpID)VALUES({0},{1},'{2}',{3});INSERT INTO SBI_组合机信息(用户电器,机器类型,机器号,CorpID)VALUES({0},{4},'{5}',{3})",
                            SqlNumber(entno), 0, SqlText(Request.Form["机器号"]), CorpID, 1, SqlText(Request.Form["室外机号"].Trim()));
                        b = dbdata.ExecSqlCommand(sns);
                    }
                }
                else if (Request.Form["wotype"] == "1" && Request.Form["分机数"] == "2")
                {
                    machno = dqmachno = string.Format("{0},{1}", Request.Form["机器号"].Trim(), Request.Form["室外机号"].Trim());
                    if (bSubmit)
                    {
                        // For wotype "1", each unit row is inserted when missing. An existing row
                        // is updated only while its 机器号 is an empty string, so a number already
                        // recorded is kept.
                        sns = string.Format(@"IF NOT EXISTS(SELECT 1 FROM SBI_组合机信息 WHERE 用户电器={0} AND 机器类型=0) INSERT INTO SBI_组合机信息(用户电器,机器类型,机器号,CorpID)VALUES({0},{1},'{2}',{3}) ELSE UPDATE SBI_组合机信息 SET 机器号='{2}' WHERE 用户电器={0} AND 机器类型=0 AND 机器号='';
IF NOT EXISTS(SELECT 1 FROM SBI_组合机信息 WHERE 用户电器={0} AND 机器类型=1) INSERT INTO SBI_组合机信息(用户电器,机器类型,机器号,CorpID)VALUES({0},{4},'{5}',{3}) ELSE UPDATE SBI_组合机信息 SET 机器号='{5}' WHERE 用户电器={0} AND 机器类型=1 AND 机器号=''",
                            SqlNumber(entno), 0, SqlText(Request.Form["机器号"]), CorpID, 1, SqlText(Request.Form["室外机号"].Trim()));
                        b = dbdata.ExecSqlCommand(sns);
                    }
                }
                else if (!string.IsNullOrEmpty(Request.Form["分机数"]) && Convert.ToInt32(Request.Form["分机数"]) > 2)
                {
                    dqmachno = dbdata.GetDataList(string.Format("SELECT 机器号 FROM SBI_组合机信息 WHERE 用户电器={0} ORDER BY 机器类型", SqlNumber(entno)));
                }

                // The appliance row is rewritten only when every earlier step in this section
                // succeeded. The duplicate-number case reaches EXIT with its own message kept in
                // result.
                if (b)
                {
                    sns = @"UPDATE SBI_用户电器信息 SET
电器型号=@电器型号,购买日期=@购买日期,购买商场=@购买商场,购买价格=@购买价格,发票号码=@发票号码,房间号码=@房间号码,是否组合机=@是否组合机,机器号=@机器号,
是否工程机=@是否工程机,台数=@台数,工程审批号=@工程审批号 WHERE ID=" + SqlNumber(entno);
                    SqlParameter[] parr = {
                        new SqlParameter("@电器型号",modelno),
                        new SqlParameter("@购买日期",Request.Form["购买日期"]), 
                        new SqlParameter("@购买商场",Request.Form["购买商场"]), 
                        new SqlParameter("@购买价格",Request.Form["购买价格"]),
                        new SqlParameter("@发票号码",Request.Form["发票号码"]),
                        new SqlParameter("@房间号码",Request.Form["房间号码"]), 
                        new SqlParameter("@是否组合机",!string.IsNullOrEmpty(Request.Form["分机数"]) && Convert.ToInt32(Request.Form["分机数"]) > 1 ? "1" : "0"),
                        new SqlParameter("@机器号",dqmachno),
                        new SqlParameter("@是否工程机",Request.Form["是否工程机"]??"0"),
                        new SqlParameter("@台数",Request.Form["台数"]),
                        new SqlParameter("@工程审批号",Request.Form["工程审批号"])
                    };
                    b = dbdata.ExecSqlCommand(sns, parr);
                }
                if (!b)
                    goto EXIT;
            }
            #endregion

            #region 工单
            // The WHERE clause uses the old number from the hidden gid, while SET writes the
            // posted 工单号, so an edited number renames the ticket. The tip and parts steps then
            // address the ticket by gnextid, the number after this update; gnextid falls back to
            // gid when no 工单号 is posted.
            string gid = Request.Form["gid"];  //原工单号
            string gnextid = Request.Form["工单号"] ?? gid;  //工单号
            string vno = gnextid;
            bool bMultiGD = false;
            int vnocount = 1;
            string[] mnos = new string[0];
            if (bMultiGD)
            {
                if (bSubmit && !string.IsNullOrEmpty(Request.Form["分机数"]) && Convert.ToInt32(Request.Form["分机数"]) > 1 && Request.Form["服务类别"] == "1")
                {
                    bMultiGD = db.ExecuteScalarForNotNull(
                        string.Format("SELECT 是否分机结算 FROM SBI_电器名称品牌 WHERE 电器名称={0} AND 电器品牌={1}", 
                        drentno["电器名称"], drentno["电器品牌"])) == "1";
                    if (bMultiGD)
                    {
                        mnos = machno.Split(',');
                        vnocount = mnos.Length;
                        if (vnocount == 1)
                        {
                            bMultiGD = false;
                        }
                    }
                }
            }

            string sys_fields = "";
            if (bMultiGD)
            {
                sys_fields = dbdata.GetTableFieldList("SGD_工单信息");
            }

            for (int i = 0; i < vnocount; i++)
            {
                if (bMultiGD && i > 0)
                {
                    vno = string.Format("{0}-{1}", gnextid, i + 1);
                }
                if (i == 0)
                {
                    BizPerson settleAudit = CorpCache.Get(CurUser.CorpID).GetBizPerson("BaoWaiSettleAudit");
                    // The status placeholder becomes 9 on submit when settlement audit is enabled
                    // and a 保外结算单位ID is posted, and 10 on any other submit. On a plain save it
                    // becomes the column name itself, so "工单状态=工单状态" keeps the stored status.
                    sns = string.Format(@"UPDATE SGD_工单信息 SET 工单号=@工单号,商场报单号=@商场报单号,机器号=@机器号,服务单号=@服务单号,保修类型=@保修类型,服务类别=@服务类别,服务方式=@服务方式,
故障现象=@故障现象,现象描述=@现象描述,故障原因=@故障原因,原因描述=@原因描述,措施类别=@措施类别,劳务费=@劳务费,措施描述=@措施描述,保修部位=@保修部位,保修元件=@保修元件,元件位号=@元件位号,备注=@备注,
收费金额=@收费金额,保外结算单位ID=@保外结算单位ID,保外结算单位=@保外结算单位,其他收费金额=@其他收费金额,其他收费说明=@其他收费说明,
录单人编号=@录单人编号,录单人=@录单人,录单时间=@录单时间,工单状态={1} WHERE 工单号='{0}'",
                        SqlText(gid),
                        bSubmit ? (settleAudit.BEnabled && !string.IsNullOrEmpty(Request.Form["保外结算单位ID"]) ? "9" : "10") : "工单状态");

                    SqlParameter[] parr = {
                    new SqlParameter("@工单号",vno), 
                    new SqlParameter("@商场报单号",Request.Form["商场报单号"]),
                    new SqlParameter("@机器号",machno),
                    new SqlParameter("@服务单号",Request.Form["服务单号"]),
                    new SqlParameter("@保修类型",Request.Form["保修类型"]),
                    new SqlParameter("@服务类别",Request.Form["服务类别"]),
                    new SqlParameter("@服务方式",Request.Form["服务方式"]), 
                    new SqlParameter("@故障现象",Request.Form["故障现象"]),
                    new SqlParameter("@现象描述",Request.Form["现象描述"]),
                    new SqlParameter("@故障原因",Request.Form["故障原因"]), 
                    new SqlParameter("@原因描述",Request.Form["原因描述"]),
                    new SqlParameter("@措施类别",Request.Form["措施类别"]), 
                    new SqlParameter("@劳务费",Request.Form["SFee"]),
                    new SqlParameter("@措施描述",Request.Form["措施描述"]), 
                    new SqlParameter("@保修部位",Request.Form["保修部位"]),
                    new SqlParameter("@保修元件",Request.Form["保修元件"]),
                    new SqlParameter("@元件位号",Request.Form["元件位号"]),
                    new SqlParameter("@备注",Request.Form["备注"]), 
                    new SqlParameter("@收费金额",Request.Form["收费金额"]),
                    new SqlParameter("@保外结算单位ID",Request.Form["保外结算单位ID"]),
                    new SqlParameter("@保外结算单位",Request.Form["保外结算单位"]),
                    new SqlParameter("@其他收费金额",Request.Form["其他收费金额"]),
                    new SqlParameter("@其他收费说明",Request.Form["其他收费说明"]),
                    new SqlParameter("@录单人编号",bSubmit ? UserID : null), 
                    new SqlParameter("@录单人",bSubmit ? RealName : null), 
                    new SqlParameter("@录单时间",bSubmit ? DateTime.Now.ToString() : null) 
                };
                    b = dbdata.ExecSqlCommand(sns, parr);
                    if (!b)
                        break;

                    //保外单位结算需审核时发送提醒
                    if (bSubmit && settleAudit.BEnabled && !string.IsNullOrEmpty(Request.Form["保外结算单位ID"]) && settleAudit.BTip
                        && (!string.IsNullOrEmpty(settleAudit.PersonsID) || !string.IsNullOrEmpty(settleAudit.RolesID)))
                    {
                        int tipid = MsgTip.InsertTip_Some2(MsgTip.TipType.Audit, MsgTip.TipFunction.Default, CurUser.CorpID, settleAudit.PersonsID, null, settleAudit.RolesID,
                            "保外单位结算工单审核", Request.Form["保外结算单位"], "<BIZ>/hdgrid/hdgrid.aspx?fc=GD_WOBaoWaiSettleAudit", null, gnextid);
                        if (tipid > 0)
                        {
                            // A tip ID of 0 or below leaves TipID unchanged and does not fail the
                            // save.
                            b = dbdata.ExecSqlCommand(string.Format("UPDATE SGD_工单信息 SET TipID={0} WHERE 工单号='{1}'", tipid, SqlText(gnextid)));
                            if (!b)
                                break;
                        }
                    }
                }
                else    //第二台同编号的同参工单用INSERT INTO SELECT
                {
                    sns = string.Format("INSERT INTO SGD_工单信息 SELECT {0} FROM SGD_工单信息 WHERE 工单号='{1}'",
                        sys_fields.Replace("AI,", "").Replace("工单号", string.Format("'{0}'", SqlText(vno))).Replace("工单状态", "10"), string.Format("{0}-0", SqlText(gnextid)));
                    b = dbdata.ExecSqlCommandForAffectRow(sns) > 0;
                    if (!b)
                        break;
                }
            }
            //更新服务单已用情况
            if (b && bSubmit)
            {
                // On a successful submit, the engineer's stock of the matching service-form type
                // drops by one. 单据类别 is 0 when 保修类型 is "0" and 1 otherwise, and a form with the
                // ticket's brand or no brand is used.
                sns = string.Format(@"UPDATE SCK_服务单工程师库存 SET 库存数量=库存数量-1 WHERE 工程师编号={0} AND 服务单 IN(SELECT TOP 1 ID FROM SBI_服务单信息 WHERE CorpID={1} AND 单据类别={2} AND (电器品牌={3} OR 电器品牌 IS NULL))",
                    SqlNumber(Request.Form["工程师编号"]), CorpID, Request.Form["保修类型"] == "0" ? 0 : 1, drentno["电器品牌"]);
                // The used 服务单号 is appended as ",number" to the issue row whose range contains it.
                // The range test compares strings, so for numbers of equal width, "0150" falls
                // inside the range "0100" to "0199".
                sns += string.Format(@";UPDATE SBJ_服务单领用 SET 已使用=ISNULL(已使用,'')+',{4}' WHERE 工程师编号={0} AND 起始编号<='{4}' AND 结尾编号>='{4}' AND 服务单 IN(SELECT TOP 1 ID FROM SBI_服务单信息 WHERE CorpID={1} AND 单据类别={2} AND (电器品牌={3} OR 电器品牌 IS NULL))",
                    SqlNumber(Request.Form["工程师编号"]), CorpID, Request.Form["保修类型"] == "0" ? 0 : 1, drentno["电器品牌"], SqlText(Request.Form["服务单号"]));
                dbdata.ExecSqlCommand(sns);
            }
            //更新备件使用状态
            if (b && bSubmit)
            {
                // Only parts rows still at 状态 0 are processed, and the final update moves them to
                // 1. A second submit therefore finds none and does not deduct stock again. Source
                // 3 is left for the self-bought part step further down.
                DataTable dtparts = dbdata.ExecSqlForTable(string.Format("SELECT * FROM SGD_工单配件使用 WHERE 工单号='{0}' AND 状态=0 AND 配件来源<>3", SqlText(gnextid)));
                if (dtparts.Rows.Count > 0)
                {
                    List<string> listsns = new List<string>();
                    List<string> listsns2 = new List<string>();
                    DataRow drgdold = null;
                    foreach (DataRow drparts in dtparts.Rows)
                    {
                        //从工程师库存中扣除备件使用数量
                        listsns.Add(string.Format(@"UPDATE SCK_工程师新件库存 SET 库存数量=库存数量-{3} WHERE 工程师编号={0} AND 备件={1} AND 备件批次='{2}'",
                        drparts["工程师编号"], drparts["备件"], drparts["备件批次"], drparts["数量"]));
                        //更新申请表的使用情况
                        if (drparts["配件来源"].ToString() == "1")
                        {
                            listsns.Add(string.Format(@"UPDATE SGD_工单配件申请 SET 使用情况=1,保内保外={3} WHERE 工单号='{0}' AND 备件={1} AND 入库单号='{2}' AND 配件状态>4 AND 使用情况=0",
                                drparts["工单号"], drparts["备件"], drparts["备件批次"], SqlNumber(Request.Form["保修类型"])));
                        }
                        //保修情况下写旧件资料
                        if (!string.IsNullOrEmpty(drparts["旧件登记"].ToString()))
                        {
                            drgdold = dbdata.ExecSqlForDataRow(string.Format("SELECT 旧件,数量,旧件去向,是否返厂 FROM SGD_维修旧件登记 WHERE ID={0}", drparts["旧件登记"]));
                            if (Request.Form["保修类型"] == "0")    //保修情况下所有旧件数据要返回
                            {
                                DataRow drcost = null;
                                // Under warranty (保修类型 "0"), the purchase price comes from the
                                // engineer's stock when the batch starts with "1" and from 备件库存状况
                                // otherwise. When no cost row exists, the loop stops and the whole
                                // save rolls back.
                                if (drparts["备件批次"].ToString().StartsWith("1"))
                                {
                                    drcost = dbdata.ExecSqlForDataRow(string.Format("SELECT 进货单价,子公司 FROM SCK_工程师新件库存 WHERE 备件={0} AND 备件批次='{1}'", drparts["备件"], drparts["备件批次"]));
                                }
                                else
                                {
                                    drcost = dbdata.ExecSqlForDataRow(string.Format("SELECT 进货单价,子公司 FROM SCK_备件库存状况 WHERE 备件={0} AND 备件批次='{1}'", drparts["备件"], drparts["备件批次"]));
                                }
                                if (drcost == null)
                                {
                                    b = false;
                                    break;
                                }
                                listsns.Add(string.Format("UPDATE SGD_工单信息 SET 旧件返还=0 WHERE 工单号='{0}';", SqlText(gnextid)));
                                // The old-part stock row is keyed by engineer, old part and
                                // ticket: it is inserted the first time and its quantity is
                                // increased on later passes. A NULL new part or price is written
                                // as SQL NULL.
                                listsns.Add(string.Format(@"IF NOT EXISTS(SELECT 1 FROM SCK_工程师旧件库存 WHERE 工程师编号={0} AND 旧件={3} AND 工单号='{4}')
INSERT INTO SCK_工程师旧件库存(工程师编号,工程师,新件,旧件,工单号,新件单价,进货单价,库存数量,CorpID,子公司)VALUES({0},'{1}',{2},{3},'{4}',{5},{6},{7},{8},{9})
ELSE UPDATE SCK_工程师旧件库存 SET 库存数量=库存数量+{7} WHERE 工程师编号={0} AND 旧件={3} AND 工单号='{4}'",
                                    drparts["工程师编号"], drparts["工程师"], drparts["备件"] == DBNull.Value ? "NULL" : drparts["备件"], drgdold["旧件"], SqlText(gnextid),
                                    drparts["单价"] == DBNull.Value ? "NULL" : drparts["单价"], drcost["进货单价"], drgdold["数量"], CorpID, string.IsNullOrEmpty(drcost["子公司"].ToString()) ? "NULL" : drcost["子公司"].ToString()));
                                listsns.Add(string.Format("UPDATE SGD_维修旧件登记 SET 是否返厂=1 WHERE ID={0}", drparts["旧件登记"]));
                            }
                            else
                            {
                                listsns.Add(string.Format("UPDATE SGD_维修旧件登记 SET 是否返厂=0 WHERE ID={0}", drparts["旧件登记"]));
                                // Outside warranty, the old part is marked as not returned, and
                                // the engineer's deposit drops by 数量 times 单价; for example, 2 at
                                // 35 takes off 70. These deposit statements run through db.
                                listsns2.Add(string.Format("UPDATE SBE_工程师 SET 押金余额=押金余额-({0}*{1}) WHERE UserID={2}", drparts["数量"], drparts["单价"], drparts["工程师编号"]));
                            }
                        }
                        else if (Request.Form["保修类型"] == "1")    //保外工单无旧件情况下新件价值计入押金
                        {
                            // An out-of-warranty part with no old-part record also costs the
                            // engineer 数量 times 单价 from the deposit.
                            listsns2.Add(string.Format("UPDATE SBE_工程师 SET 押金余额=押金余额-({0}*{1}) WHERE UserID={2}", drparts["数量"], drparts["单价"], drparts["工程师编号"]));
                        }
                    }

                    if (!b)
                        goto EXIT;

                    // Tickets of wotype "1" also record 是否返厂 on the parts rows: "1" under warranty
                    // and "0" otherwise. Other types leave that column as it is.
                    if (Request.Form["wotype"] == "1")
                    {
                        listsns.Add(string.Format("UPDATE SGD_工单配件使用 SET 状态=1, 保内保外={1},工单类别={2},是否返厂={3} WHERE 工单号='{0}' AND 状态=0",
                            SqlText(gnextid), SqlNumber(Request.Form["保修类型"]), SqlNumber(Request.Form["wotype"]), Request.Form["保修类型"] == "0" ? "1" : "0"));
                    }
                    else
                    {
                        listsns.Add(string.Format("UPDATE SGD_工单配件使用 SET 状态=1, 保内保外={1},工单类别={2} WHERE 工单号='{0}' AND 状态=0",
                            SqlText(gnextid), SqlNumber(Request.Form["保修类型"]), SqlNumber(Request.Form["wotype"])));
                    }
                    // All statements for this ticket's parts run as one batch joined by
                    // semicolons, so a failure anywhere in the batch fails the whole step.
                    b = dbdata.ExecSqlCommand(string.Join(";", listsns.ToArray()));

                    if (!b)
                        goto EXIT;
                    if (listsns2.Count > 0)
                    {
                        b = db.ExecSqlCommand(string.Join(";", listsns2.ToArray()));
                        if (!b)
                            goto EXIT;
                    }
                }
                // Self-bought parts (source 3) raise 已使用数量 on SBI_自购件, where the 备件 column holds
                // the 自购件 ID, and they move to 状态 3 rather than 1. This step runs on every
                // successful submit, even when the previous one found no parts.
                dtparts = dbdata.ExecSqlForTable(string.Format("SELECT * FROM SGD_工单配件使用 WHERE 工单号='{0}' AND 状态=0 AND 配件来源=3", SqlText(gnextid)));
                if (dtparts.Rows.Count > 0)
                {
                    List<string> listsns = new List<string>();
                    foreach (DataRow drparts in dtparts.Rows)
                    {
                        listsns.Add(string.Format("UPDATE SBI_自购件 SET 已使用数量=ISNULL(已使用数量,0)+{0} WHERE ID={1}", drparts["数量"], drparts["备件"]));
                    }

                    listsns.Add(string.Format("UPDATE SGD_工单配件使用 SET 状态=3, 保内保外={1},工单类别={2} WHERE 工单号='{0}' AND 状态=0", SqlText(gnextid), SqlNumber(Request.Form["保修类型"]), SqlNumber(Request.Form["wotype"])));

                    b = dbdata.ExecSqlCommand(string.Join(";", listsns.ToArray()));
                }
            }
            #endregion
        // Every path, including each goto, ends here. A message set earlier, such as the duplicate
        // machine number, is kept; otherwise the operator's last error text is returned.
        EXIT:
            if (b)
            {
                dbdata.CommitTrans();
            }
            else
            {
                dbdata.RollTrans();
                if (string.IsNullOrEmpty(result))
                    result = dbdata.GetLastErrorMsg();
            }
        }
        catch (Exception e)
        {
            // Any exception undoes the dbdata transaction and returns the full exception text as
            // the result.
            dbdata.RollTrans();
            b = false;
            result = e.ToString();
        }
        db.Dispose();
        dbdata.Dispose();

        return result;
    }
    #endregion

    #region 工单验证
    /// <summary>
    /// An empty string means the checks passed. Otherwise the reply is "code$message": 0 for a
    /// wrong machine-number length, 1 for a missing required attachment, and 2 for a measure that
    /// fits none of the used parts. The first failing check wins.
    /// </summary>
    private string validate()
    {
        string result = string.Empty;
        DbOperator db = DbBridge.GetDbOperator(Common.EACommonConnStr);
        DbOperator dbdata = DbBridge.GetDbOperator(Common.DataSqlConnStr);

        #region
        if (!string.IsNullOrEmpty(Request.QueryString["机器号"]))
        {
            // The required digit count comes from the name-brand link. When it is empty, no length
            // check is made.
            string str = db.ExecuteScalarForNotNull(
                string.Format("SELECT 机器编码位数 FROM SBI_电器名称品牌 WHERE 电器名称={0} AND 电器品牌={1}", SqlNumber(Request.QueryString["电器名称"]), SqlNumber(Request.QueryString["电器品牌"])));
            // For a combined machine, every comma-separated part must have the required length.
            // With 10 digits, "1234567890,123456789" fails on the second part. This path only
            // breaks out of the loop, and the non-empty result then skips the later checks.
            if (!string.IsNullOrEmpty(str) && Request.QueryString["是否组合机"] == "1")
            {
                string[] machnos = Request.QueryString["机器号"].Split(',');
                foreach (string machno in machnos)
                {
                    if (machno.Length != Convert.ToInt32(str))
                    {
                        result = "0$机器编号位数有误！";
                        break;
                    }
                }
            }
            else if (!string.IsNullOrEmpty(str) && Request.QueryString["机器号"].Length != Convert.ToInt32(str))
            {
                result = "0$机器编号位数有误！";
                goto EXIT;
            }
        }

        if (string.IsNullOrEmpty(result))
        {
            // The attachment rule applies unless 保修类型 is "1", and only when the measure lists
            // attachment types in 上传附件.
            if (Request.QueryString["保修类型"] != "1" && !string.IsNullOrEmpty(Request.QueryString["措施类别"]))    //保修情况下检查附件
            {
                DataRow dr = db.ExecSqlForDataRow(string.Format("SELECT 上传附件,上传附件n FROM SBI_措施类别 WHERE ID={0}", SqlNumber(Request.QueryString["措施类别"])));
                if (!string.IsNullOrEmpty(dr["上传附件"].ToString()))
                {
                    string attchs = dbdata.GetDataList(string.Format("SELECT 附件类型 FROM SGD_工单附件 WHERE 工单号='{0}'", SqlText(Request.QueryString["工单号"])));

                    // Every type listed in 上传附件 must appear among the ticket's uploaded attachment
                    // types. With required "2,5" and uploaded "5", type 2 is missing and the
                    // message names the types from 上传附件n.
                    string[] arr1 = dr["上传附件"].ToString().Split(',');
                    string[] arr2 = attchs.Split(',');
                    List<string> ns = new List<string>();
                    foreach (string n in arr2)
                        ns.Add(n);
                    foreach (string str in arr1)
                    {
                        if (!ns.Contains(str))
                        {
                            result = string.Format("1$该措施类别要求上传的附件：{0}！", dr["上传附件n"]);
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(result))
                        goto EXIT;
                }
            }

            // Outside 保修类型 "1", a posted 措施码 list must share at least one code with the parts
            // still at 状态 0 on this ticket. A ticket with no such parts always fails, and a
            // missing 措施码 skips the check.
            string csm = Request.QueryString["措施码"];
            if (!string.IsNullOrEmpty(csm) && Request.QueryString["保修类型"] != "1")     //保修情况下检查措施类型对应的工单旧件
            {
                bool bfind = false;
                string gdsjcsm = dbdata.GetDataList(string.Format("SELECT T1.措施码 FROM SGD_工单配件使用 T INNER JOIN SBI_备件信息 T1 ON T1.CorpID={1} AND T.备件=T1.ID WHERE T.状态=0 AND 工单号='{0}'", SqlText(Request.QueryString["工单号"]), CorpID));
                if (string.IsNullOrEmpty(gdsjcsm))
                {
                    result = "2$措施类别与使用配件不相符！";
                }
                else
                {
                    string[] csms = csm.Split(','); //提交的备件码
                    string[] gdsjcsms = gdsjcsm.Split(','); //工单已使用的备件码
                    List<string> arrcsm = new List<string>()
                        ;
                    foreach (string v in csms)  //将提交的采取措施放置到新序列中
                        arrcsm.Add(v);
                    foreach (string v in gdsjcsms)  //已使用的配件中有一个与提交的措施码相符即可
                    {
                        if (arrcsm.Contains(v))
                        {
                            bfind = true;     //满足一个关系即返回
                            break;
                        }
                    }
                    if (!bfind)
                    {
                        result = "2$措施类别与使用配件不相符！";
                    }
                }
            }
        }
        #endregion
    EXIT:
        dbdata.Dispose();
        db.Dispose();
        return result;
    }
    #endregion

    #region 验证措施类型和备件
    /// <summary>
    /// Runs the same parts-versus-measure check as the last step of validate, for the posted csm,
    /// but returns the bare message with no code prefix, or an empty string on a match. It uses the
    /// operator from GetDbOperator called without a connection string.
    /// </summary>
    private string validate_csm()
    {
        string csm = Request.QueryString["csm"];
        DbOperator dbdata = DbBridge.GetDbOperator();

        string gdsjcsm = dbdata.GetDataList(string.Format("SELECT T1.措施码 FROM SGD_工单配件使用 T INNER JOIN SBI_备件信息 T1 ON T1.CorpID={1} AND T.备件=T1.ID WHERE T.状态=0 AND 工单号='{0}'", SqlText(Request.QueryString["工单号"]), CorpID));
        dbdata.Dispose();
        if (string.IsNullOrEmpty(gdsjcsm))
        {
            return "措施类别与使用配件不相符！";
        }
        else
        {
            string[] csms = csm.Split(',');     //提交的备件码
            string[] gdsjcsms = gdsjcsm.Split(',');     //工单已使用的备件码
            List<string> arrcsm = new List<string>();
            foreach (string v in csms)  //将提交的采取措施放置到新序列中
                arrcsm.Add(v);
            // One match is enough: with csm "A,B" and used codes "C,B", the check passes on B.
            foreach (string v in gdsjcsms)  //已使用的配件中有一个与提交的措施码相符即可
            {
                if (arrcsm.Contains(v))
                {
                    return string.Empty;
                }
            }
            return "措施类别与使用配件不相符！";
        }
    }
    #endregion
}
