/*
 * Edits one existing SGD_工单信息 row together with its SBI_用户信息 and SBI_用户电器信息 rows. Page_Load reads
 * the act query value. With no recognised act it calls init, which reads the row named by gid and
 * fills the form. The other acts return a plain-text list or value for the page's cascading
 * selects, or run save and return its message. Two DbOperator instances are used throughout: db on
 * DataSqlConnStr for order, user and stock data, and dbEA on EACommonConnStr for shared lookup
 * tables. save runs its db writes in one transaction and runs deferred deposit statements on dbEA
 * only after that commit.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Web;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;

/// <summary>
/// Implements IRequiresSessionState so session state is loaded for every request, including the act
/// calls that end early in Page_Load.
/// </summary>
public class gd_gdmoidfy : DorraTor.WebAdmin.BasePage, System.Web.SessionState.IRequiresSessionState {
    
    /// <summary>
    /// Filled by init with "当前状态：", the 工单状态 text from CO_TypeName and the 进程状态 text, joined by a
    /// space.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label 进程状态;
    
    /// <summary>
    /// Receives 措施备件码 from the SBI_措施类别金额 row that init matches for the current 措施类别, model and
    /// engineer.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden CSBJM;
    
    /// <summary>
    /// Carries the raw numeric 工单状态 to the client; save parses the posted value with
    /// Convert.ToInt32 to choose the 组合机 upserts, the 系统单号 copy and the parts processing.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden 工单状态;
    
    /// <summary>
    /// Holds the order number the page was opened with; save uses it in the WHERE clause, so a
    /// changed 工单号 field renames the row that gid still finds.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden gid;
    
    /// <summary>
    /// Copied from the ai query value; save uses it to set 审核状态=3 on the matching SGD_工单信息修改 row as
    /// its last step.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden xgai;
    
    /// <summary>
    /// Filled from the order's 回访 column.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden revisitid;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden 用户ID;
    
    /// <summary>
    /// Set to "1" by init when the user already has an order with 工单状态&gt;=15; save then updates
    /// only the phone, address and blacklist columns.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden IsOldUser;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 姓名;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 电话1;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 电话2;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 电话3;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 电话4;
    
    protected global::System.Web.UI.HtmlControls.HtmlSelect 区县;
    
    protected global::System.Web.UI.HtmlControls.HtmlSelect 乡镇;
    
    protected global::System.Web.UI.HtmlControls.HtmlSelect 村;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 住址;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 交通距离;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox 是否黑名单;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden 电器ID;
    
    /// <summary>
    /// Set to "1" by init when the appliance already has an order with 工单状态&gt;=15; save then skips
    /// the whole SBI_用户电器信息 update.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden IsOldDQ;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden 电器类别;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 电器类别n;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden 电器名称;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 电器名称n;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden 电器品牌;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 电器品牌n;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden ModelID;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText ModelName;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 购买日期;
    
    protected global::System.Web.UI.HtmlControls.HtmlSelect 购买商场;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 购买价格;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 发票号码;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 房间号码;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 机器号;
    
    /// <summary>
    /// Comes from SBI_电器名称.分机数; the value "2" makes init split the stored 机器号 at the comma and
    /// makes save join 机器号 and 室外机号 again.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden 分机数;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 室外机号;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox 是否工程机;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 台数;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 工程审批号;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 工单号;
    
    protected global::System.Web.UI.HtmlControls.HtmlSelect 工单类别;
    
    protected global::System.Web.UI.HtmlControls.HtmlSelect 信息来源;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 系统单号;
    
    /// <summary>
    /// Keeps 系统单号 as loaded; save compares it with the posted 系统单号 to decide whether SGD_工单审核 must
    /// receive the new value.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden OldFacNO;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 商场报单号;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 反映情况;
    
    protected global::System.Web.UI.WebControls.Label lblSubID;
    
    protected global::System.Web.UI.HtmlControls.HtmlSelect SubID;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 服务单号;
    
    protected global::System.Web.UI.HtmlControls.HtmlSelect 保修类型;
    
    protected global::System.Web.UI.HtmlControls.HtmlSelect 服务方式;
    
    protected global::System.Web.UI.HtmlControls.HtmlSelect 服务类别;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 工程师;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden 工程师编号;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 故障现象;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 现象描述;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 故障原因;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 原因描述;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden 措施类别;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 措施类别n;
    
    /// <summary>
    /// Shows 结算金额 after TrimEnd0; save writes the posted value to the 劳务费 column.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText SFee;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 措施描述;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 保修部位;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 保修元件;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 元件位号;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 收费金额;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 保外结算单位;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden 保外结算单位ID;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 安装材料金额;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 维修配件金额;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 加管收费金额;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 工单费用金额;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 销售增值金额;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 其他收费金额;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 其他收费说明;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 备注;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 接单人;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 接单时间;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 派单人;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 派单时间;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 收单状态;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 录单人;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 录单时间;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 回访人;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 回访时间;
    
    protected global::System.Web.UI.HtmlControls.HtmlInputText 审核人;
    
    /// <summary>
    /// Hides the base member and casts Context.Profile to DefaultProfile; the cast throws if the
    /// configured profile is of another type.
    /// </summary>
    protected new global::System.Web.Profile.DefaultProfile Profile {
        get {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    /// <summary>
    /// Returns the HttpApplication that is handling the current request context.
    /// </summary>
    protected global::System.Web.HttpApplication ApplicationInstance {
        get {
            return this.Context.ApplicationInstance;
        }
    }
    
    /// <summary>
    /// Each named act writes its result and calls Response.End, which in ASP.NET aborts the
    /// request, so the break after it is not reached. "save" and "submit" differ only in the flag:
    /// submit also sets 工单状态 to 10. A missing or unknown act falls to init and renders the full
    /// form.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e) {
        
        string act = Request.QueryString["act"];
        switch (act)
        {
            case "gettown":
                Response.Write(gettown()); Response.End();
                break;
            case "getvillage":
                Response.Write(getvillage()); Response.End();
                break;
            case "getdqname":
                Response.Write(getdqname()); Response.End();
                break;
            case "getdqbrand":
                Response.Write(getdqbrand()); Response.End();
                break;
            case "getvno":
                Response.Write(getvno()); Response.End();
                break;
            case "getservicetype":
                Response.Write(getservicetype()); Response.End();
                break;
            case "getmalcause":
                Response.Write(getmalcause()); Response.End();
                break;
            case "getmeasuretype":
                Response.Write(getmeasuretype()); Response.End();
                break;
            case "getSFee":
                Response.Write(getSFee()); Response.End();
                break;
            case "save":
                Response.Write(save(false)); Response.End();
                break;
            case "submit":
                Response.Write(save(true)); Response.End();
                break;
            default:
                init();
                break;
        }
    }
    
    /// <summary>
    /// Binds every select's item list before assigning its Value, so the stored ID has a bound item
    /// to select. The order row is loaded first, because the user, appliance and most lookups are
    /// keyed by its columns.
    /// </summary>
    private void init()
    {
        QUALARA.Components.Database.DbOperator db = QUALARA.Components.Database.DbBridge.GetDbOperator(DorraTor.FrameWork.Utility.Common.DataSqlConnStr);
        string gid = Request.QueryString["gid"];
        // gid sits inside quotes in the SQL, so SqlStr doubles any single quote, e.g. A'1 becomes
        // A''1.
        DataRow drOrder = db.ExecSqlForDataRow(string.Format("SELECT * FROM SGD_工单信息 WHERE 工单号='{0}'", SqlStr(gid)));
        // On an unknown order number only db has been opened, so only db is disposed before the
        // message is written and the response ends.
        if (drOrder == null)
        {
            db.Dispose();
            Response.Write("工单号不存在！");
            Response.End();
            return;
        }

        // Second operator for the shared lookup tables; it is disposed together with db at the end
        // of init.
        QUALARA.Components.Database.DbOperator dbEA = QUALARA.Components.Database.DbBridge.GetDbOperator(DorraTor.FrameWork.Utility.Common.EACommonConnStr);
        //客户服务区域
        DataRow drServiceArea = dbEA.ExecSqlForDataRow(string.Format(@"SELECT Province,City,County AS DistrictID,(SELECT DistrictName FROM COD_District WHERE DistrictID=T.County) AS DistrictName FROM ZZ_Unit T WHERE ID={0}", CorpID));
        // SYS_ServiceDistrictID is placed inside IN(...), so it must be a comma-separated list of
        // district IDs; "12,15" yields DistrictID IN(12,15).
        string countyids = DorraTor.FrameWork.Utility.CorpCache.Get(CorpID).GetConfig("SYS_ServiceDistrictID");
        if (string.IsNullOrEmpty(countyids))
        {
            // A single item with no "请选择" placeholder, so the corp's own county is the selected
            // choice.
            区县.Items.Insert(0, new ListItem(drServiceArea["DistrictName"].ToString(), drServiceArea["DistrictID"].ToString()));
        }
        else
        {
            DataTable dtCounty = dbEA.ExecSqlForTable(string.Format("SELECT DistrictID AS ID,DistrictName AS Name FROM COD_District WHERE DistrictID IN({0}) ORDER BY Sort", countyids));
            区县.DataTextField = "Name";
            区县.DataValueField = "ID";
            区县.DataSource = dtCounty;
            区县.DataBind();
            // The placeholder is inserted after DataBind at index 0 so it stays first; its empty
            // value stands for no choice.
            区县.Items.Insert(0, new ListItem("请选择", ""));
        }

        // Only CRM_客户信息 rows of this corp with 销售商场=1, ordered by 序号 and then name.
        DataTable dtMarket = db.ExecSqlForTable(string.Format("SELECT ID,客户名称 AS Name FROM CRM_客户信息 WHERE CorpID={0} AND 销售商场=1 ORDER BY 序号,客户名称", CorpID));
        购买商场.DataTextField = "Name";
        购买商场.DataValueField = "ID";
        购买商场.DataSource = dtMarket;
        购买商场.DataBind();
        购买商场.Items.Insert(0, new ListItem("请选择", ""));

        // Limits categories to those enabled for the corp in SBS_工单类别设置; 代码 is selected but only
        // Name and ID are bound.
        DataTable dtworkorder = dbEA.ExecSqlForTable(string.Format("SELECT ID,工单类别 AS Name,代码 FROM SBI_工单类别 WHERE ID IN(SELECT 工单类别 FROM SBS_工单类别设置 WHERE CorpID={0}) ORDER BY 序号", CorpID));
        工单类别.DataTextField = "Name";
        工单类别.DataValueField = "ID";
        工单类别.DataSource = dtworkorder;
        工单类别.DataBind();
        工单类别.Items.Insert(0, new ListItem("请选择", ""));

        DataTable dtInfoSource = dbEA.ExecSqlForTable("SELECT ID,信息来源 AS Name FROM SBI_信息来源 ORDER BY 序号");
        信息来源.DataTextField = "Name";
        信息来源.DataValueField = "ID";
        信息来源.DataSource = dtInfoSource;
        信息来源.DataBind();
        信息来源.Items.Insert(0, new ListItem("请选择", ""));

        DataTable dtGuarantee = dbEA.ExecSqlForTable("SELECT ID,保修类型 AS Name FROM SBI_保修类型 ORDER BY 序号");
        保修类型.DataTextField = "Name";
        保修类型.DataValueField = "ID";
        保修类型.DataSource = dtGuarantee;
        保修类型.DataBind();
        保修类型.Items.Insert(0, new ListItem("请选择", ""));

        DataTable dtService = dbEA.ExecSqlForTable("SELECT ID,服务方式 AS Name FROM SBI_服务方式 ORDER BY 序号");
        服务方式.DataTextField = "Name";
        服务方式.DataValueField = "ID";
        服务方式.DataSource = dtService;
        服务方式.DataBind();
        服务方式.Items.Insert(0, new ListItem("请选择", ""));

        // When the corp has no ZZ_SubUnit rows, the select and its label are hidden instead of
        // showing an empty list.
        DataTable dtSubunit = dbEA.ExecSqlForTable(string.Format("SELECT ID,Name FROM ZZ_SubUnit WHERE CorpID={0} ORDER BY Sort", CorpID));
        if (dtSubunit != null && dtSubunit.Rows.Count > 0)
        {
            SubID.DataTextField = "Name";
            SubID.DataValueField = "ID";
            SubID.DataSource = dtSubunit;
            SubID.DataBind();
            // A blank first item lets the select show no subunit.
            SubID.Items.Insert(0, new ListItem("", ""));
        }
        else
        {
            SubID.Visible = false;
            lblSubID.Visible = false;
        }

        xgai.Value = Request.QueryString["ai"];

        // Both IDs come from the order row and are placed unquoted in later queries as numeric
        // keys.
        string userid = drOrder["用户"].ToString();
        string dqid = drOrder["用户机器"].ToString();
        this.gid.Value = gid;
        revisitid.Value = drOrder["回访"].ToString();

        DataRow drUser = db.ExecSqlForDataRow(string.Format("SELECT * FROM SBI_用户信息 WHERE ID={0}", userid));
        // A user counts as old when any of their orders has 工单状态>=15; the same threshold is used
        // for the appliance below.
        bool isOldUser = db.CheckExistRecord("SGD_工单信息", string.Format("用户={0} AND 工单状态>=15", userid));
        用户ID.Value = userid;
        姓名.Value = drUser["姓名"].ToString();
        电话1.Value = drUser["电话1"].ToString();
        电话2.Value = drUser["电话2"].ToString();
        电话3.Value = drUser["电话3"].ToString();
        电话4.Value = drUser["电话4"].ToString();
        // Set after the county list is bound; the town and village lists below depend on this
        // county.
        区县.Value = drUser["区县"].ToString();
        住址.Value = drUser["住址"].ToString();
        交通距离.Value = drUser["交通距离"].ToString();
        是否黑名单.Checked = drUser["是否黑名单"].ToString() == "1";
        // New users get the full town list of their county and, if a town is stored, the full
        // village list of that town, so they can edit the address.
        if (!isOldUser)
        {
            DataTable dtTown = dbEA.ExecSqlForTable(string.Format("SELECT TownID AS ID,TownName AS Name FROM COD_Town WHERE DistrictID={0} ORDER BY Sort", drUser["区县"].ToString()));
            乡镇.DataTextField = "Name";
            乡镇.DataValueField = "ID";
            乡镇.DataSource = dtTown;
            乡镇.DataBind();
            乡镇.Items.Insert(0, new ListItem("请选择", ""));
            乡镇.Value = drUser["乡镇"].ToString();
            // The village list is bound only when a town is stored; otherwise 村 stays empty.
            if (!string.IsNullOrEmpty(乡镇.Value))
            {
                DataTable dtVillage = dbEA.ExecSqlForTable(string.Format("SELECT VillageID AS ID,VillageName AS Name FROM COD_Village WHERE TownID={0} ORDER BY Sort", 乡镇.Value));
                村.DataTextField = "Name";
                村.DataValueField = "ID";
                村.DataSource = dtVillage;
                村.DataBind();
                村.Items.Insert(0, new ListItem("请选择", ""));
                村.Value = drUser["村"].ToString();
            }
        }
        else
        {
            IsOldUser.Value = "1";
            if (!string.IsNullOrEmpty(drUser["乡镇"].ToString()))
            {
                DataRow drTown = dbEA.ExecSqlForDataRow(string.Format("SELECT TownID AS ID,TownName AS Name FROM COD_Town WHERE TownID={0} ", drUser["乡镇"]));
                if (drTown != null)
                {
                    乡镇.Items.Insert(0, new ListItem(drTown["Name"].ToString(), drTown["ID"].ToString()));
                }
                // The village is looked up only inside the town check, so a village is shown only
                // together with its town.
                DataRow drVillage = dbEA.ExecSqlForDataRow(string.Format("SELECT VillageID AS ID,VillageName AS Name FROM COD_Village WHERE VillageID={0}", drUser["村"]));
                if (drVillage != null)
                {
                    村.Items.Insert(0, new ListItem(drVillage["Name"].ToString(), drVillage["ID"].ToString()));
                }
            }
            姓名.Disabled = true;
            电话1.Disabled = true;
            区县.Disabled = true;
            乡镇.Disabled = true;
            村.Disabled = true;
            交通距离.Disabled = true;
        }

        // The appliance row is keyed by the order's 用户机器 value; its ID columns are resolved to
        // names in the EA database below.
        DataRow drUserEC = db.ExecSqlForDataRow(string.Format("SELECT * FROM SBI_用户电器信息 WHERE ID={0}", dqid));
        bool isOldDQ = db.CheckExistRecord("SGD_工单信息", string.Format("用户机器={0} AND 工单状态>=15", dqid));
        电器ID.Value = dqid;
        电器类别.Value = drUserEC["电器类别"].ToString();
        // Each hidden field keeps the ID and its n twin shows the name; when the lookup row is
        // missing, the name field stays empty.
        DataRow drDqtype = dbEA.ExecSqlForDataRow(string.Format("SELECT ID,电器类别 AS Name FROM SBI_电器类别 WHERE ID={0}", drUserEC["电器类别"]));
        if (drDqtype != null)
        {
            电器类别n.Value = drDqtype["Name"].ToString();
        }
        电器名称.Value = drUserEC["电器名称"].ToString();
        DataRow drDqname = dbEA.ExecSqlForDataRow(string.Format("SELECT ID,电器名称 AS Name,分机数 FROM SBI_电器名称 WHERE ID={0}", drUserEC["电器名称"]));
        if (drDqname != null)
        {
            电器名称n.Value = drDqname["Name"].ToString();
            分机数.Value = drDqname["分机数"].ToString();
        }
        电器品牌.Value = drUserEC["电器品牌"].ToString();
        DataRow drDqBrand = dbEA.ExecSqlForDataRow(string.Format("SELECT ID,电器品牌 AS Name FROM SBI_电器品牌 WHERE ID={0}", drUserEC["电器品牌"]));
        if (drDqBrand != null)
        {
            电器品牌n.Value = drDqBrand["Name"].ToString();
        }
        ModelID.Value = drUserEC["电器型号"].ToString();
        ModelName.Value = dbEA.ExecuteScalarForNotNull(string.Format("SELECT 电器型号 FROM SBI_电器型号 WHERE ID={0}", ModelID.Value));
        // An empty date gives an empty field; otherwise the value is shown as yyyy-MM-dd.
        购买日期.Value = drUserEC["购买日期"] == DBNull.Value ? "" : Convert.ToDateTime(drUserEC["购买日期"]).ToString("yyyy-MM-dd");
        购买商场.Value = drUserEC["购买商场"].ToString();
        购买价格.Value = drUserEC["购买价格"].ToString();
        发票号码.Value = drUserEC["发票号码"].ToString();
        房间号码.Value = drUserEC["房间号码"].ToString();
        // Splits the stored 机器号 when 工单类别 is "0" and 分机数 is "2", or when 工单类别 is "1", 分机数 is "2"
        // and the appliance is not old. "A1,B2" gives 机器号 A1 and 室外机号 B2; a value without a comma
        // leaves 室外机号 empty. In every other case the whole string goes to 机器号.
        if (drOrder["工单类别"].ToString() == "0" && 分机数.Value == "2")
        {
            string[] macs = drOrder["机器号"].ToString().Split(',');
            机器号.Value = macs[0];
            if (macs.Length > 1)
            {
                室外机号.Value = macs[1];
            }
        }
        else if (drOrder["工单类别"].ToString() == "1" && 分机数.Value == "2" && !isOldDQ)
        {
            string[] macs = drOrder["机器号"].ToString().Split(',');
            机器号.Value = macs[0];
            if (macs.Length > 1)
            {
                室外机号.Value = macs[1];
            }
        }
        else
        {
            机器号.Value = drOrder["机器号"].ToString();
        }
        // The ternary reduces to a plain comparison of the column with "1".
        是否工程机.Checked = (drUserEC["是否工程机"].ToString() == "1" ? 1 : 0) == 1;
        台数.Value = drUserEC["台数"].ToString();
        工程审批号.Value = drUserEC["工程审批号"].ToString();
        // Locks the appliance fields. IsOldDQ itself is a hidden input that is not disabled, so it
        // is still posted and tells save to skip the appliance update.
        if (isOldDQ)
        {
            IsOldDQ.Value = "1";
            电器类别n.Disabled = true;
            电器名称n.Disabled = true;
            电器品牌n.Disabled = true;
            ModelName.Disabled = true;
            购买日期.Disabled = true;
            购买商场.Disabled = true;
            购买价格.Disabled = true;
            发票号码.Disabled = true;
            房间号码.Disabled = true;
            机器号.Disabled = true;
            室外机号.Disabled = true;
            是否工程机.Disabled = true;
            台数.Disabled = true;
            工程审批号.Disabled = true;
        }

        工单号.Value = drOrder["工单号"].ToString();
        工单类别.Value = drOrder["工单类别"].ToString();
        信息来源.Value = drOrder["信息来源"].ToString();
        系统单号.Value = drOrder["系统单号"].ToString();
        OldFacNO.Value = drOrder["系统单号"].ToString();
        商场报单号.Value = drOrder["商场报单号"].ToString();
        // 预约上门时间 is appended directly after the 反映情况 text, with no separator, as the label
        // followed by yyyy-MM-dd HH:mm; a null time adds nothing.
        反映情况.Value = string.Format("{0}{1}", drOrder["反映情况"], drOrder["预约上门时间"] == DBNull.Value ? "" : "预约上门时间" + Convert.ToDateTime(drOrder["预约上门时间"]).ToString("yyyy-MM-dd HH:mm"));

        服务单号.Value = drOrder["服务单号"].ToString();
        保修类型.Value = drOrder["保修类型"].ToString();
        服务方式.Value = drOrder["服务方式"].ToString();
        // The same query as getservicetype, so the list shown on load matches what the page gets
        // when it reloads the list after a category change.
        DataTable dtType = dbEA.ExecSqlForTable(string.Format("SELECT ID,服务类别 AS Name FROM SBI_服务类别 WHERE 工单类别={0} AND ID IN(SELECT 服务类别 FROM SBS_服务类别设置 WHERE CorpID={1}) ORDER BY 序号", drOrder["工单类别"].ToString(), CorpID));
        服务类别.DataTextField = "Name";
        服务类别.DataValueField = "ID";
        服务类别.DataSource = dtType;
        服务类别.DataBind();
        服务类别.Items.Insert(0, new ListItem("请选择", ""));
        服务类别.Value = drOrder["服务类别"].ToString();

        工程师.Value = drOrder["工程师"].ToString();
        工程师编号.Value = drOrder["工程师编号"].ToString();

        故障现象.Value = drOrder["故障现象"].ToString();

        现象描述.Value = drOrder["现象描述"].ToString();

        故障原因.Value = drOrder["故障原因"].ToString();
        原因描述.Value = drOrder["原因描述"].ToString();

        措施类别.Value = drOrder["措施类别"].ToString();
        // The name is looked up only when 措施类别 is not null; otherwise 措施类别n stays empty.
        if (drOrder["措施类别"] != DBNull.Value)
        {
            措施类别n.Value = dbEA.ExecuteScalarForNotNull(string.Format("SELECT 措施类别 FROM SBI_措施类别 WHERE ID={0}", drOrder["措施类别"]));
        }

        措施描述.Value = drOrder["措施描述"].ToString();

        // The fee is looked up only when 措施类别, the model and 工程师编号 are all present; the query
        // matches getSFee. ORDER BY 型号尺寸 DESC puts a row for the model's own size ahead of the
        // size-less fallback row, because SQL Server sorts NULL last in descending order.
        if (!string.IsNullOrEmpty(drOrder["措施类别"].ToString())
            && !string.IsNullOrEmpty(drUserEC["电器型号"].ToString())
            && !string.IsNullOrEmpty(drOrder["工程师编号"].ToString()))
        {
            DataRow drMFee = dbEA.ExecSqlForDataRow(string.Format("SELECT 结算金额,措施备件码 FROM SBI_措施类别金额 WHERE 措施类别={0} AND (型号尺寸=(SELECT 电器尺寸 FROM SBI_电器型号 WHERE ID={1}) OR 型号尺寸 IS NULL) AND 结算类别=(SELECT 定额结算类别 FROM SBE_工程师 WHERE UserID={2}) ORDER BY 型号尺寸 DESC", drOrder["措施类别"].ToString(), drUserEC["电器型号"].ToString(), drOrder["工程师编号"].ToString()));
            if (drMFee != null)
            {
                SFee.Value = QUALARA.Components.Utility.CommonAPI.TrimEnd0(drMFee["结算金额"].ToString());
                CSBJM.Value = drMFee["措施备件码"].ToString();
            }
        }

        收费金额.Value = drOrder["收费金额"].ToString();
        保修部位.Value = drOrder["保修部位"].ToString();
        保修元件.Value = drOrder["保修元件"].ToString();
        元件位号.Value = drOrder["元件位号"].ToString();
        保外结算单位.Value = drOrder["保外结算单位"].ToString();
        保外结算单位ID.Value = drOrder["保外结算单位ID"].ToString();
        备注.Value = drOrder["备注"].ToString();

        接单人.Value = drOrder["接单人"].ToString();
        接单时间.Value = drOrder["接单时间"] == DBNull.Value ? "" : Convert.ToDateTime(drOrder["接单时间"]).ToString("yyyy-MM-dd HH:mm");
        派单人.Value = drOrder["派单人"].ToString();
        派单时间.Value = drOrder["派单时间"] == DBNull.Value ? "" : Convert.ToDateTime(drOrder["派单时间"]).ToString("yyyy-MM-dd HH:mm");
        // CO_TypeName maps a table name (t), field name (f) and stored number (s) to display text
        // (v); the same lookup gives 工单状态 text below.
        收单状态.Value = dbEA.ExecuteScalarForNotNull(string.Format("SELECT v FROM CO_TypeName WHERE t='{0}' AND f='{1}' AND s={2}", "SGD_工单信息", "收单状态", drOrder["收单状态"].ToString()));
        录单人.Value = drOrder["录单人"].ToString();
        录单时间.Value = drOrder["录单时间"] == DBNull.Value ? "" : Convert.ToDateTime(drOrder["录单时间"]).ToString("yyyy-MM-dd HH:mm");
        回访人.Value = drOrder["回访人"].ToString();
        回访时间.Value = drOrder["回访时间"] == DBNull.Value ? "" : Convert.ToDateTime(drOrder["回访时间"]).ToString("yyyy-MM-dd HH:mm");
        审核人.Value = drOrder["审核人"].ToString();

        // When 状态原因 is set, ststr becomes "进程状态(状态原因)" read through the reason row's own 进程状态.
        // Otherwise it is the bare 进程状态 name, or empty when neither column is set.
        string st = dbEA.ExecuteScalarForNotNull(string.Format("SELECT v FROM CO_TypeName WHERE t='{0}' AND f='{1}' AND s={2}", "SGD_工单信息", "工单状态", drOrder["工单状态"]));
        string ststr = "";
        if (!string.IsNullOrEmpty(drOrder["状态原因"].ToString()))
        {
            ststr = dbEA.ExecuteScalarForNotNull(string.Format("SELECT ((SELECT 进程状态 FROM SBI_进程状态 WHERE ID=T.进程状态)+'('+ISNULL(状态原因,'')+')') AS Name FROM SBI_进程状态原因 T WHERE ID={0}", drOrder["状态原因"]));
        }
        else if (!string.IsNullOrEmpty(drOrder["进程状态"].ToString()))
        {
            ststr = dbEA.ExecuteScalarForNotNull(string.Format("SELECT 进程状态 FROM SBI_进程状态 WHERE ID={0}", drOrder["进程状态"]));
        }
        进程状态.Text = string.Format("当前状态：{0} {1}", st, ststr);
        工单状态.Value = drOrder["工单状态"].ToString();

        其他收费金额.Value = drOrder["其他收费金额"].ToString();
        其他收费说明.Value = drOrder["其他收费说明"].ToString();

        // A null 电器名称 is treated as "0", which matches no case, so the 加管 sum is loaded only for
        // 电器名称 IDs 5, 16, 42 and 43.
        switch ((drUserEC["电器名称"] == DBNull.Value ? "0" : drUserEC["电器名称"]).ToString())
        {
            case "5": case "16": case "42": case "43":
                加管收费金额.Value = QUALARA.Components.Utility.CommonAPI.TrimEnd0(db.ExecuteScalarForNotNull(string.Format("SELECT SUM(加管金额) FROM SGD_空调加管登记 WHERE CorpID={0} AND 工单号='{1}'", CorpID, SqlStr(gid))));
                break;
        }
        // The fee total is summed from SGD_工单费用 for this corp and order and shown with TrimEnd0.
        工单费用金额.Value = QUALARA.Components.Utility.CommonAPI.TrimEnd0(db.ExecuteScalarForNotNull(string.Format("SELECT SUM(费用金额) FROM SGD_工单费用 WHERE CorpID={0} AND 工单号='{1}'", CorpID, SqlStr(gid))));
        // Both operators are disposed only on this normal path through init.
        dbEA.Dispose();
        db.Dispose();

    }

    #region 异步调用
    /// <summary>
    /// Returns the towns of countyid for the cascading select, including each town's 交通距离. A
    /// non-numeric countyid becomes NULL, and DistrictID=NULL matches no row.
    /// </summary>
    private string gettown()
    {
        return QUALARA.Components.Database.StaticSqlDbOperator.GetDataList(DorraTor.FrameWork.Utility.Common.EACommonConnStr, string.Format("SELECT TownID,TownName,交通距离 FROM COD_Town WHERE DistrictID={0} ORDER BY Sort", SqlNum(Request.QueryString["countyid"])));
    }

    /// <summary>
    /// Returns the villages of townid with each village's 交通距离, in the same way as gettown.
    /// </summary>
    private string getvillage()
    {
        return QUALARA.Components.Database.StaticSqlDbOperator.GetDataList(DorraTor.FrameWork.Utility.Common.EACommonConnStr, string.Format("SELECT VillageID,VillageName,交通距离 FROM COD_Village WHERE TownID={0} ORDER BY Sort", SqlNum(Request.QueryString["townid"])));
    }

    /// <summary>
    /// Lists the 电器名称 entries of one 电器类别 that are enabled for this corp in SBS_电器名称设置.
    /// </summary>
    private string getdqname()
    {
        return QUALARA.Components.Database.StaticSqlDbOperator.GetDataList(DorraTor.FrameWork.Utility.Common.EACommonConnStr, string.Format("SELECT ID,电器名称 AS Name FROM SBI_电器名称 WHERE 电器类别={0} AND ID IN(SELECT 电器名称 FROM SBS_电器名称设置 WHERE CorpID={1}) ORDER BY 序号", SqlNum(Request.QueryString["dqtypeid"]), CorpID));
    }

    /// <summary>
    /// The join turns each SBI_电器名称品牌 link into its brand ID and name. The corp filter applies to
    /// the link row's own ID, not to the brand ID.
    /// </summary>
    private string getdqbrand()
    {
        return QUALARA.Components.Database.StaticSqlDbOperator.GetDataList(DorraTor.FrameWork.Utility.Common.EACommonConnStr, string.Format("SELECT T.电器品牌 AS ID,T1.电器品牌 AS Name FROM SBI_电器名称品牌 T INNER JOIN SBI_电器品牌 T1 ON T.电器品牌=T1.ID WHERE 电器名称={0} AND T.ID IN(SELECT 电器名称品牌 FROM SBS_电器名称品牌设置 WHERE CorpID={1}) ORDER BY T.序号", SqlNum(Request.QueryString["dqnameid"]), CorpID));
    }

    /// <summary>
    /// Returns an empty string when dqtypeid is missing. dqtypeid is looked up as an SBI_工单类别 ID,
    /// and its 代码 is passed as the first argument of GetNewVoucher together with the 工单号 column of
    /// SGD_工单信息. The last argument is CorpID followed by the last three characters of UserID, so
    /// corp 12 and user "u00457" give "12457".
    /// </summary>
    private string getvno()
    {
        if (string.IsNullOrEmpty(Request.QueryString["dqtypeid"])) return string.Empty;

        QUALARA.Components.Database.DbOperator db = QUALARA.Components.Database.DbBridge.GetDbOperator(DorraTor.FrameWork.Utility.Common.DataSqlConnStr);
        string typecode = QUALARA.Components.Database.StaticSqlDbOperator.ExecuteScalarForNotNull(DorraTor.FrameWork.Utility.Common.EACommonConnStr, string.Format("SELECT 代码 FROM SBI_工单类别 WHERE ID={0}", SqlNum(Request.QueryString["dqtypeid"])));
        string strReturn = db.GetNewVoucher(typecode, "SGD_工单信息", "工单号", 3, CorpID + UserID.Substring(UserID.Length - 3));
        db.Dispose();
        return strReturn;
    }

    /// <summary>
    /// Same list as init binds to 服务类别, filtered by wotypeid instead of the order's 工单类别.
    /// </summary>
    private string getservicetype()
    {
        return QUALARA.Components.Database.StaticSqlDbOperator.GetDataList(DorraTor.FrameWork.Utility.Common.EACommonConnStr, string.Format("SELECT ID,服务类别 AS Name FROM SBI_服务类别 WHERE 工单类别={0} AND ID IN(SELECT 服务类别 FROM SBS_服务类别设置 WHERE CorpID={1}) ORDER BY 序号", SqlNum(Request.QueryString["wotypeid"]), CorpID));
    }

    /// <summary>
    /// Lists the 故障原因 entries of the 故障现象 given in the malcase query value.
    /// </summary>
    private string getmalcause()
    {
        return QUALARA.Components.Database.StaticSqlDbOperator.GetDataList(DorraTor.FrameWork.Utility.Common.EACommonConnStr, string.Format("SELECT ID,故障原因 AS Name FROM SBI_故障原因 WHERE 故障现象={0} ORDER BY 序号", SqlNum(Request.QueryString["malcase"])));
    }

    /// <summary>
    /// Brand-specific measures win outright: only when that list is empty does the method return
    /// the rows with no brand (电器品牌 IS NULL) for the same 故障原因.
    /// </summary>
    private string getmeasuretype()
    {
        string strReturn = QUALARA.Components.Database.StaticSqlDbOperator.GetDataList(DorraTor.FrameWork.Utility.Common.EACommonConnStr, string.Format("SELECT ID,措施类别 AS Name FROM SBI_措施类别 WHERE 故障原因={0} AND 电器品牌={1} ORDER BY 序号", SqlNum(Request.QueryString["malcause"]), SqlNum(Request.QueryString["brand"])));
        if (string.IsNullOrEmpty(strReturn))
        {
            return QUALARA.Components.Database.StaticSqlDbOperator.GetDataList(DorraTor.FrameWork.Utility.Common.EACommonConnStr, string.Format("SELECT ID,措施类别 AS Name FROM SBI_措施类别 WHERE 故障原因={0} AND 电器品牌 IS NULL ORDER BY 序号", SqlNum(Request.QueryString["malcause"])));
        }
        else
        {
            return strReturn;
        }
    }

    /// <summary>
    /// 获取工时费
    /// </summary>
    private string getSFee()
    {
        // 按工程师的结算类别、电器型号、措施类别确定工时费
        DataRow drMFee = QUALARA.Components.Database.StaticSqlDbOperator.ExecSqlForDataRow(DorraTor.FrameWork.Utility.Common.EACommonConnStr, string.Format("SELECT 结算金额,措施备件码 FROM SBI_措施类别金额 WHERE 措施类别={0} AND (型号尺寸=(SELECT 电器尺寸 FROM SBI_电器型号 WHERE ID={1}) OR 型号尺寸 IS NULL) AND 结算类别=(SELECT 定额结算类别 FROM SBE_工程师 WHERE UserID={2}) ORDER BY 型号尺寸 DESC", SqlNum(Request.QueryString["maltype"]), SqlNum(Request.QueryString["model"]), SqlNum(Request.QueryString["ralvoria"])));
        // maltype is the 措施类别, model the 电器型号 ID and ralvoria the engineer's UserID. With no
        // matching row the result is empty; otherwise it is 结算金额 and 措施备件码 joined by "$", e.g.
        // "35.00$X1".
        if (drMFee == null)
        {
            return string.Empty;
        }
        else
        {
            return string.Format("{0}${1}", drMFee["结算金额"].ToString(), drMFee["措施备件码"].ToString());
        }
    }

    /// <summary>
    /// Returns null or empty input unchanged. Text that parses as a decimal under the invariant
    /// culture comes back as that decimal's invariant text, so "1,250" gives "1250" and " 7 " gives
    /// "7", while the scale is kept ("3.50" stays "3.50"). Any other text gives the SQL literal
    /// NULL.
    /// </summary>
    private static string SqlNum(string value)
    {
        if (string.IsNullOrEmpty(value)) return value;
        decimal number;
        if (decimal.TryParse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out number))
        {
            return number.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        return "NULL";
    }

    /// <summary>
    /// Doubles single quotes for values placed between quotes in SQL text, so O'Neil becomes
    /// O''Neil; null stays null.
    /// </summary>
    private static string SqlStr(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Returns an empty string on success, otherwise an error message. Every step sets ok and jumps
    /// to End on failure, so End is the single place where the db transaction is committed or
    /// rolled back. The model insert and the deposit statements run on dbEA, outside that
    /// transaction.
    /// </summary>
    private string save(bool bBubmit)
    {
        string message = string.Empty;
        bool ok = true;
        string strSqlExec = string.Empty;
        string depositSQL = string.Empty;

        QUALARA.Components.Database.DbOperator dbEA = QUALARA.Components.Database.DbBridge.GetDbOperator(DorraTor.FrameWork.Utility.Common.EACommonConnStr);
        QUALARA.Components.Database.DbOperator db = QUALARA.Components.Database.DbBridge.GetDbOperator(DorraTor.FrameWork.Utility.Common.DataSqlConnStr);
        // The transaction starts before the try, so the catch can always roll it back.
        db.BeginTrans();
        try
        {
            // An empty 用户ID skips the user update and goes on to the appliance.
            string userid = Request.Form["用户ID"];
            if (!string.IsNullOrEmpty(userid))
            {
                // The old-user branch accepts any successful command; the new-user branch needs at
                // least one affected row, so a 用户ID with no row fails the save.
                if (Request.Form["IsOldUser"] == "1")
                {
                    strSqlExec = string.Format("UPDATE SBI_用户信息 SET 电话2=@电话2,电话3=@电话3,电话4=@电话4,住址=@住址,是否黑名单=@是否黑名单 WHERE ID={0}", SqlNum(userid));
                    // Browsers omit unchecked checkboxes from the post, so a missing 是否黑名单 is
                    // stored as "0".
                    SqlParameter[] _param ={
                                      new SqlParameter("@电话2",Request.Form["电话2"]),
                                      new SqlParameter("@电话3",Request.Form["电话3"]),
                                      new SqlParameter("@电话4",Request.Form["电话4"]),
							          new SqlParameter("@住址",Request.Form["住址"]),
							          new SqlParameter("@是否黑名单",Request.Form["是否黑名单"]??"0")};
                    ok = db.ExecSqlCommand(strSqlExec, _param);
                }
                else
                {
                    strSqlExec = string.Format("UPDATE SBI_用户信息 SET 姓名=@姓名,电话1=@电话1,电话2=@电话2,电话3=@电话3,电话4=@电话4,区县=@区县,乡镇=@乡镇,村=@村,住址=@住址,交通距离=@交通距离,是否黑名单=@是否黑名单 WHERE ID={0}", SqlNum(userid));
                    SqlParameter[] _param ={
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
							          new SqlParameter("@是否黑名单",Request.Form["是否黑名单"]??"0")};
                    ok = db.ExecSqlCommandForAffectRow(strSqlExec, _param) > 0;
                }
                if (!ok) goto End;
            }
            string dqid = Request.Form["电器ID"];

            // The stored appliance's category, name and brand are used only when a new model row
            // must be inserted below.
            DataRow drOldEC = db.ExecSqlForDataRow(string.Format("SELECT 电器类别,电器名称,电器品牌 FROM SBI_用户电器信息 WHERE ID={0}", SqlNum(dqid)));

            string modelid = Request.Form["ModelID"];

            // When no model ID was posted but a name was typed, the code looks for an active
            // (状态=1) model with that exact name and the posted brand.
            if (string.IsNullOrEmpty(modelid) && !string.IsNullOrEmpty(Request.Form["ModelName"]))
            {
                modelid = QUALARA.Components.Database.StaticSqlDbOperator.ExecuteScalarForNotNull(string.Format("SELECT ID FROM SBI_电器型号 WHERE 电器型号='{0}' AND 电器品牌={1} AND 状态=1", SqlStr(Request.Form["ModelName"]), SqlNum(Request.Form["电器品牌"])));
            }
            // If no model was found, a new row is inserted with 状态=0 and its identity is read back
            // with SELECT @@IDENTITY. A null result fails the save. This insert runs on dbEA,
            // outside the db transaction, so a later rollback does not remove it.
            if (string.IsNullOrEmpty(modelid))
            {
                strSqlExec = @"INSERT INTO SBI_电器型号(电器类别,电器名称,电器品牌,电器型号,工单号,录入单位,录入员,录入时间,状态)
VALUES(@电器类别,@电器名称,@电器品牌,@电器型号,@工单号,@录入单位,@录入员,@录入时间,0);Select @@IDENTITY;";

                SqlParameter[] _param ={
							      new SqlParameter("@电器类别",drOldEC["电器类别"]),
							      new SqlParameter("@电器名称",drOldEC["电器名称"]),
							      new SqlParameter("@电器品牌",drOldEC["电器品牌"]),
							      new SqlParameter("@电器型号",Request.Form["ModelName"]),
							      new SqlParameter("@工单号",Request.Form["工单号"]),
							      new SqlParameter("@录入单位",CorpID),
							      new SqlParameter("@录入员",RealName),
							      new SqlParameter("@录入时间",DateTime.Now)};
                object objModelID = dbEA.ExecuteScalar(strSqlExec, _param);
                if (objModelID == null)
                {
                    ok = false;
                    goto End;
                }
                ok = true;
                modelid = objModelID.ToString();
            }

            // A null defmac leaves the order's 机器号 unchanged, because the SET clause for it is
            // then omitted below.
            string defmac = null;
            if (Request.Form["IsOldDQ"] != "1") //编辑电器信息
            {
                //组合机器号
                defmac = Request.Form["机器号"].Trim();
                string ecmac = Request.Form["机器号"];
                // Convert.ToInt32 turns a missing 工单状态 into 0, which skips the 组合机 upserts.
                if (Request.Form["工单类别"] == "0"
                    && Request.Form["分机数"] == "2")
                {
                    defmac = ecmac = string.Format("{0},{1}", Request.Form["机器号"].Trim(), Request.Form["室外机号"].Trim());
                     
                    if (Convert.ToInt32(Request.Form["工单状态"])>=10)
                    {
                        // Upserts one SBI_组合机信息 row per 机器类型 (0 for 机器号, 1 for 室外机号). The
                        // placeholders are {0} the appliance ID, {1} 0, {2} the untrimmed 机器号, {3}
                        // CorpID, {4} 1 and {5} the trimmed 室外机号.
                        strSqlExec = @"IF NOT EXISTS(SELECT 1 FROM SBI_组合机信息 WHERE 用户电器={0} AND 机器类型=0) INSERT INTO SBI_组合机信息(用户电器,机器类型,机器号,CorpID)VALUES({0},{1},'{2}',{3}) ELSE UPDATE SBI_组合机信息 SET 机器号='{2}' WHERE 用户电器={0} AND 机器类型=0;
                                              IF NOT EXISTS(SELECT 1 FROM SBI_组合机信息 WHERE 用户电器={0} AND 机器类型=1) INSERT INTO SBI_组合机信息(用户电器,机器类型,机器号,CorpID)VALUES({0},{4},'{5}',{3}) ELSE UPDATE SBI_组合机信息 SET 机器号='{5}' WHERE 用户电器={0} AND 机器类型=1";
                        strSqlExec = string.Format(strSqlExec, SqlNum(dqid), 0, SqlStr(Request.Form["机器号"]), CorpID, 1, SqlStr(Request.Form["室外机号"].Trim()));
                        ok = db.ExecSqlCommand(strSqlExec);
                        if (!ok) goto End;
                    }
                }
                else if (Request.Form["工单类别"] == "1"
                    && Request.Form["分机数"] == "2")
                {
                    defmac = ecmac = string.Format("{0},{1}", Request.Form["机器号"].Trim(), Request.Form["室外机号"].Trim());
                    if (Convert.ToInt32(Request.Form["工单状态"]) >= 10)
                    {
                        strSqlExec = @"IF NOT EXISTS(SELECT 1 FROM SBI_组合机信息 WHERE 用户电器={0} AND 机器类型=0) INSERT INTO SBI_组合机信息(用户电器,机器类型,机器号,CorpID)VALUES({0},{1},'{2}',{3}) ELSE UPDATE SBI_组合机信息 SET 机器号='{2}' WHERE 用户电器={0} AND 机器类型=0 AND 机器号='';
                                              IF NOT EXISTS(SELECT 1 FROM SBI_组合机信息 WHERE 用户电器={0} AND 机器类型=1) INSERT INTO SBI_组合机信息(用户电器,机器类型,机器号,CorpID)VALUES({0},{4},'{5}',{3}) ELSE UPDATE SBI_组合机信息 SET 机器号='{5}' WHERE 用户电器={0} AND 机器类型=1 AND 机器号=''";
                        strSqlExec = string.Format(strSqlExec, SqlNum(dqid), 0, SqlStr(Request.Form["机器号"]), CorpID, 1, SqlStr(Request.Form["室外机号"].Trim()));
                        ok = db.ExecSqlCommand(strSqlExec);
                        if (!ok) goto End;
                    }
                }
                else if (!string.IsNullOrEmpty(Request.Form["分机数"]) && Convert.ToInt32(Request.Form["分机数"]) > 2)
                {
                    ecmac = db.GetDataList(string.Format("SELECT 机器号 FROM SBI_组合机信息 WHERE 用户电器={0} ORDER BY 机器类型", SqlNum(dqid)));
                }

                // 是否组合机 is "1" whenever 分机数 is greater than 1, including the two-unit cases above.
                strSqlExec = string.Format(@"UPDATE SBI_用户电器信息 SET 电器类别=@电器类别,电器名称=@电器名称,电器品牌=@电器品牌,电器型号=@电器型号,购买日期=@购买日期,购买商场=@购买商场,购买价格=@购买价格,发票号码=@发票号码,房间号码=@房间号码,是否组合机=@是否组合机,机器号=@机器号,是否工程机=@是否工程机,台数=@台数,工程审批号=@工程审批号 WHERE ID={0}", SqlNum(dqid));
                SqlParameter[] _param2 ={
							               new SqlParameter("@电器类别",Request.Form["电器类别"]),
							               new SqlParameter("@电器名称",Request.Form["电器名称"]),
							               new SqlParameter("@电器品牌",Request.Form["电器品牌"]),
							               new SqlParameter("@电器型号",modelid),
							               new SqlParameter("@购买日期",Request.Form["购买日期"]),
							               new SqlParameter("@购买商场",Request.Form["购买商场"]),
							               new SqlParameter("@购买价格",Request.Form["购买价格"]),
							               new SqlParameter("@发票号码",Request.Form["发票号码"]),
							               new SqlParameter("@房间号码",Request.Form["房间号码"]),
							               new SqlParameter("@是否组合机",!string.IsNullOrEmpty(Request.Form["分机数"]) && Convert.ToInt32(Request.Form["分机数"])>1 ? "1" : "0"),
							               new SqlParameter("@机器号",ecmac),
							               new SqlParameter("@是否工程机",Request.Form["是否工程机"]??"0"),
							               new SqlParameter("@台数",Request.Form["台数"]),
							               new SqlParameter("@工程审批号",Request.Form["工程审批号"])};
                ok = db.ExecSqlCommand(strSqlExec, _param2);
                if (!ok) goto End;
            }
            // When 工单号 is not posted, the order keeps gid. Every parts query after the rename uses
            // newWorkOrderID, because the row now carries the new number.
            string gid = Request.Form["gid"];
            string newWorkOrderID = Request.Form["工单号"] ?? gid;

            // {0} is gid in the WHERE clause. {1} is "10" on submit; otherwise it is the column
            // name, which keeps the current status. {2} adds ",机器号=@机器号" only when defmac is not
            // empty.
            strSqlExec = string.Format(@"UPDATE SGD_工单信息 SET 工单号=@工单号,信息来源=@信息来源,系统单号=@系统单号,商场报单号=@商场报单号{2},工单类别=@工单类别,服务单号=@服务单号,保修类型=@保修类型,服务类别=@服务类别,服务方式=@服务方式,
故障现象=@故障现象,现象描述=@现象描述,故障原因=@故障原因,原因描述=@原因描述,措施类别=@措施类别,劳务费=@劳务费,措施描述=@措施描述,保修部位=@保修部位,保修元件=@保修元件,元件位号=@元件位号,备注=@备注,
收费金额=@收费金额,保外结算单位ID=@保外结算单位ID,保外结算单位=@保外结算单位,其他收费金额=@其他收费金额,其他收费说明=@其他收费说明,工单状态={1} WHERE 工单号='{0}'", SqlStr(gid), bBubmit ? "10" : "工单状态", string.IsNullOrEmpty(defmac) ? "" : ",机器号=@机器号");
            SqlParameter[] _param3 ={
                                    new SqlParameter("@工单号", newWorkOrderID),
                                    new SqlParameter("@信息来源", Request.Form["信息来源"]),
                                    new SqlParameter("@系统单号", Request.Form["系统单号"]),
                                    new SqlParameter("@商场报单号", Request.Form["商场报单号"]),
                                    new SqlParameter("@机器号", defmac),
                                    new SqlParameter("@工单类别", Request.Form["工单类别"]),
                                    new SqlParameter("@服务单号", Request.Form["服务单号"]),
                                    new SqlParameter("@保修类型", Request.Form["保修类型"]),
                                    new SqlParameter("@服务类别", Request.Form["服务类别"]),
                                    new SqlParameter("@服务方式", Request.Form["服务方式"]),
                                    new SqlParameter("@故障现象", Request.Form["故障现象"]),
                                    new SqlParameter("@现象描述", Request.Form["现象描述"]),
                                    new SqlParameter("@故障原因", Request.Form["故障原因"]),
                                    new SqlParameter("@原因描述", Request.Form["原因描述"]),
                                    new SqlParameter("@措施类别", Request.Form["措施类别"]),
                                    new SqlParameter("@劳务费", Request.Form["SFee"]),
                                    new SqlParameter("@措施描述", Request.Form["措施描述"]),
                                    new SqlParameter("@保修部位", Request.Form["保修部位"]),
                                    new SqlParameter("@保修元件", Request.Form["保修元件"]),
                                    new SqlParameter("@元件位号", Request.Form["元件位号"]),
                                    new SqlParameter("@备注", Request.Form["备注"]),
                                    new SqlParameter("@收费金额", Request.Form["收费金额"]),
                                    new SqlParameter("@保外结算单位ID", Request.Form["保外结算单位ID"]),
                                    new SqlParameter("@保外结算单位", Request.Form["保外结算单位"]),
                                    new SqlParameter("@其他收费金额", Request.Form["其他收费金额"]),
                                    new SqlParameter("@其他收费说明", Request.Form["其他收费说明"])
                                };
            ok = db.ExecSqlCommand(strSqlExec, _param3);
            if (!ok) goto End;

            // The plain string comparison catches any edit of 系统单号; SGD_工单审核 is updated only for
            // orders at 工单状态 14 or higher.
            if (Request.Form["OldFacNO"] != Request.Form["系统单号"]
                && Convert.ToInt32(Request.Form["工单状态"]) >= 14)
            {
                ok = db.ExecSqlCommand(string.Format("UPDATE SGD_工单审核 SET 系统单号='{0}' WHERE 工单号='{1}'", SqlStr(Request.Form["系统单号"]), SqlStr(gid)));
                if(!ok) goto End;
            }

            // A missing 工单状态 is treated as 10, so parts are processed; posted statuses of 9 or
            // lower skip all parts handling.
            if (Convert.ToInt32(Request.Form["工单状态"] ?? "10") > 9)
            {
                // Unsettled (状态=0) part-usage rows of this order, except those with 配件来源 3, which
                // the second block handles.
                DataTable partTable = db.ExecSqlForTable(string.Format("SELECT * FROM SGD_工单配件使用 WHERE 工单号='{0}' AND 状态=0 AND 配件来源<>3", SqlStr(newWorkOrderID)));
                if (partTable.Rows.Count > 0)
                {
                    System.Collections.Generic.List<string> lstSQL = new System.Collections.Generic.List<string>();
                    System.Collections.Generic.List<string> otherSQL = new System.Collections.Generic.List<string>();
                    DataRow drOldPart = null;
                    foreach (DataRow drPart in partTable.Rows)
                    { // 扣减工程师新件库存
                        // Each row takes its 数量 off the engineer's stock for the same 备件 and 备件批次.
                        lstSQL.Add(string.Format("UPDATE SCK_工程师新件库存 SET 库存数量=库存数量-{3} WHERE 工程师编号={0} AND 备件={1} AND 备件批次='{2}'", drPart["工程师编号"], drPart["备件"], drPart["备件批次"], drPart["数量"]));
                        // For 配件来源 "1", the matching request rows (入库单号 equal to the batch,
                        // 配件状态>4, not yet used) are marked used with the posted 保修类型.
                        if (drPart["配件来源"].ToString() == "1")
                        { // 领用的配件
                            lstSQL.Add(string.Format("UPDATE SGD_工单配件申请 SET 使用情况=1,保内保外={3} WHERE 工单号='{0}' AND 备件={1} AND 入库单号='{2}' AND 配件状态>4 AND 使用情况=0", drPart["工单号"], drPart["备件"], drPart["备件批次"], SqlNum(Request.Form["保修类型"])));
                        }
                        // When a 旧件登记 is linked, its registration row is read for the 旧件 and 数量
                        // used below.
                        if (!string.IsNullOrEmpty(drPart["旧件登记"].ToString()))
                        { // 使用了旧件,保内旧件需归还备件库
                            drOldPart = db.ExecSqlForDataRow(string.Format("SELECT 旧件,数量,旧件去向,是否返厂 FROM SGD_维修旧件登记 WHERE ID={0}", drPart["旧件登记"]));
                            // For 保修类型 "0", the purchase price and 子公司 come from SCK_工程师新件库存 when
                            // the batch starts with "1", and from SCK_备件库存状况 otherwise. A missing
                            // price row fails the whole save.
                            if (Request.Form["保修类型"] == "0")
                            {// 保内,工程师旧件库存增加
                                DataRow drPartBat = null;
                                if (drPart["备件批次"].ToString().StartsWith("1"))
                                {
                                    drPartBat = db.ExecSqlForDataRow(string.Format("SELECT 进货单价,子公司 FROM SCK_工程师新件库存 WHERE 备件={0} AND 备件批次='{1}'", drPart["备件"], drPart["备件批次"]));
                                }
                                else
                                {
                                    drPartBat = db.ExecSqlForDataRow(string.Format("SELECT 进货单价,子公司 FROM SCK_备件库存状况 WHERE 备件={0} AND 备件批次='{1}'", drPart["备件"], drPart["备件批次"]));
                                }
                                if (drPartBat == null)
                                {
                                    ok = false;
                                    goto End;
                                }
                                lstSQL.Add(string.Format("UPDATE SGD_工单信息 SET 旧件返还=0 WHERE 工单号='{0}';", SqlStr(newWorkOrderID)));
                                // Adds the 旧件登记 数量 to the engineer's SCK_工程师旧件库存 row for this 旧件
                                // and order, or inserts that row. Empty 备件, 单价 or 子公司 values are
                                // written as the SQL literal NULL.
                                lstSQL.Add(string.Format(@"IF NOT EXISTS(SELECT 1 FROM SCK_工程师旧件库存 WHERE 工程师编号={0} AND 旧件={3} AND 工单号='{4}')
INSERT INTO SCK_工程师旧件库存(工程师编号,工程师,新件,旧件,工单号,新件单价,进货单价,库存数量,CorpID,子公司)VALUES({0},'{1}',{2},{3},'{4}',{5},{6},{7},{8},{9})
ELSE UPDATE SCK_工程师旧件库存 SET 库存数量=库存数量+{7} WHERE 工程师编号={0} AND 旧件={3} AND 工单号='{4}'"
                                , drPart["工程师编号"], drPart["工程师"], drPart["备件"] == DBNull.Value ? "NULL" : drPart["备件"], drOldPart["旧件"], SqlStr(newWorkOrderID), drPart["单价"] == DBNull.Value ? "NULL" : drPart["单价"], drPartBat["进货单价"], drOldPart["数量"], CorpID, string.IsNullOrEmpty(drPartBat["子公司"].ToString()) ? "NULL" : drPartBat["子公司"].ToString()));
                                lstSQL.Add(string.Format("UPDATE SGD_维修旧件登记 SET 是否返厂=1 WHERE ID={0}", drPart["旧件登记"]));
                            }
                            else
                            {
                                // For 保修类型 other than "0", the registration is marked 是否返厂=0 and
                                // 数量×单价 is queued for deduction from the engineer's 押金余额.
                                lstSQL.Add(string.Format("UPDATE SGD_维修旧件登记 SET 是否返厂=0 WHERE ID={0}", drPart["旧件登记"]));
                                otherSQL.Add(string.Format("UPDATE SBE_工程师 SET 押金余额=押金余额-({0}*{1}) WHERE UserID={2}", drPart["数量"], drPart["单价"], drPart["工程师编号"]));
                            }
                        }
                        else
                        { // 保外备件的旧件押金扣除
                            // Without a 旧件登记, only 保修类型 "1" queues a deposit deduction, here
                            // through a four-part table name.
                            if (Request.Form["保修类型"] == "1")
                            {
                                otherSQL.Add(string.Format("UPDATE LS_EAF.shfw_eaf.dbo.SBE_工程师 SET 押金余额=押金余额-({0}*{1}) WHERE UserID={2}", drPart["数量"], drPart["单价"], drPart["工程师编号"]));
                            }
                        }
                    }
                    if (!ok)
                    {
                        goto End;
                    }
                    // Settles every 状态=0 row of the order as 状态=1. For 工单类别 "1" it also sets 是否返厂
                    // to 1 under 保修类型 "0" and to 0 otherwise.
                    if (Request.Form["工单类别"] == "1")
                    {
                        lstSQL.Add(string.Format("UPDATE SGD_工单配件使用 SET 状态=1, 保内保外={1},工单类别={2},是否返厂={3} WHERE 工单号='{0}' AND 状态=0", SqlStr(newWorkOrderID), SqlNum(Request.Form["保修类型"]), SqlNum(Request.Form["工单类别"]), Request.Form["保修类型"] == "0" ? "1" : "0"));
                    }
                    else
                    {
                        lstSQL.Add(string.Format("UPDATE SGD_工单配件使用 SET 状态=1, 保内保外={1},工单类别={2} WHERE 工单号='{0}' AND 状态=0", SqlStr(newWorkOrderID), SqlNum(Request.Form["保修类型"]), SqlNum(Request.Form["工单类别"])));
                    }
                    // All statements of this block run as one batch, joined by ";", inside the db
                    // transaction.
                    ok = db.ExecSqlCommand(string.Join(";", lstSQL.ToArray()));
                    if (!ok)
                    {
                        goto End;
                    }
                    if (otherSQL.Count > 0)
                    {
                        // Deposit statements are kept aside and run on dbEA only after the db
                        // commit at End.
                        depositSQL = string.Join(";", otherSQL.ToArray());
                    }
                }

                // Reads the 配件来源=3 rows still at 状态=0. The settle statement of the first block
                // matches every 状态=0 row of the order, so such rows remain here only when the
                // first query found no rows.
                partTable = db.ExecSqlForTable(string.Format("SELECT * FROM SGD_工单配件使用 WHERE 工单号='{0}' AND 状态=0 AND 配件来源=3", SqlStr(newWorkOrderID)));
                if (partTable.Rows.Count > 0)
                {
                    System.Collections.Generic.List<string> lstSQL = new System.Collections.Generic.List<string>();
                    foreach (DataRow drPart in partTable.Rows)
                    {
                        // Each row adds its 数量 to 已使用数量 of the SBI_自购件 row whose ID is the row's
                        // 备件.
                        lstSQL.Add(string.Format("UPDATE SBI_自购件 SET 已使用数量=已使用数量+{0} WHERE ID={1}", drPart["数量"], drPart["备件"]));
                    }
                    lstSQL.Add(string.Format("UPDATE SGD_工单配件使用 SET 状态=3, 保内保外={1},工单类别={2} WHERE 工单号='{0}' AND 状态=0", SqlStr(newWorkOrderID), SqlNum(Request.Form["保修类型"]), SqlNum(Request.Form["工单类别"])));
                    ok = db.ExecSqlCommand(string.Join(";", lstSQL.ToArray()));
                    if (!ok)
                    {
                        goto End;
                    }
                }
                
            }
            // The last step marks the SGD_工单信息修改 row named by xgai with 审核状态=3; its result decides
            // commit or rollback.
            ok= db.ExecSqlCommand(string.Format("UPDATE SGD_工单信息修改 SET 审核状态=3 WHERE AI={0}", SqlNum(Request.Form["xgai"])));
            // Reached both by falling through and by every goto. The deposit batch runs only after
            // a successful commit, so its failure sets the message while the order changes stay
            // committed.
            End:
            if (ok)
            {
                db.CommitTrans();
                if (!string.IsNullOrEmpty(depositSQL) && !dbEA.ExecSqlCommand(depositSQL))
                {
                    message = dbEA.GetLastErrorMsg();
                }
            }
            else
            {
                db.RollTrans();
                message = db.GetLastErrorMsg();
            }
        }
        catch (Exception err)
        {
            // Any exception rolls back the db transaction, and the full exception text becomes the
            // message.
            db.RollTrans();
            ok = false;
            message = err.ToString();
        }
        // Both operators are disposed on every path that reaches here; an empty message tells the
        // caller the save succeeded.
        dbEA.Dispose();
        db.Dispose();
        return message;
    }

    #endregion
}
