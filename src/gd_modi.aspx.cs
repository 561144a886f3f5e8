/*
 * Serves a work-order edit page and the small requests its form makes. Page_Load picks a branch
 * from the "act" query value. The lookup branches and "submit" write text and end the response,
 * and any other value, or none, renders the form through init. init fills the form from two
 * databases and locks the customer or appliance fields when that record already has a work order
 * with status 10 or higher. submit writes the customer, the appliance (adding a model row if
 * needed) and the work order inside one transaction, and returns an error text or an empty string.
 * ParseId turns posted or queried ids into numbers for the SQL text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using QUALARA.Components.Database;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin;

/// <summary>
/// 工单修改页面
/// </summary>
public partial class gd_modi: BasePage
{
    #region 初始化...
    #region protected void Page_Load(object sender, EventArgs e)
    /// <summary>
    /// Each named act answers a client request with plain text. Response.End stops the request
    /// there, so none of the page markup follows the written text and the break after it is not
    /// reached.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string act=Request.QueryString["act"];
        switch(act)
        {
            case "gettown":
                this.Response.Write(this.gettown());
                this.Response.End();
            break;
            case "getvillage":
                this.Response.Write(this.getvillage());
                this.Response.End();
            break;
            case "getdqname":
                this.Response.Write(this.getdqname());
                this.Response.End();
            break;
            case "getdqbrand":
                this.Response.Write(this.getdqbrand());
                this.Response.End();
            break;
            case "getvno":
                this.Response.Write(this.getvno());
                this.Response.End();
            break;
            case "getservicetype":
                this.Response.Write(this.getservicetype());
                this.Response.End();
            break;
            case "submit":
                this.Response.Write(this.submit());
                this.Response.End();
            break;
            // A missing or unknown act, including null, falls here and builds the full edit form.
            default:
            this.init();
                break;
        }
    }
    #endregion

    #region 初始化
    /// <summary>
    /// Builds the form for the work order named by the "id" query value. That order, its customer
    /// row and its appliance row must all exist, because rw, rwuser and rwdq are indexed without a
    /// null check. Each drop-down is bound before its stored value is assigned, so that assigning
    /// Value can select an existing item.
    /// </summary>
    private void init()
    {
        // dboperator reads the shared code tables on EACommonConnStr. dboperator2 reads orders,
        // customers, appliances and shopping malls on DataSqlConnStr.
        DbOperator dboperator=DbBridge.GetDbOperator(Common.EACommonConnStr);
        DbOperator dboperator2=DbBridge.GetDbOperator(Common.DataSqlConnStr);
        DataRow rowpq = dboperator.ExecSqlForDataRow(string.Format("SELECT Province,City,County AS DistrictID,(SELECT DistrictName FROM COD_District WHERE DistrictID=T.County) AS DistrictName FROM ZZ_Unit T WHERE ID={0}", CorpID));
        this.省.Value = rowpq["Province"].ToString();
        this.市.Value = rowpq["City"].ToString();
        //绑定区县
        string countyidstr = CorpCache.Get(CorpID).GetConfig("SYS_ServiceDistrictID");
        // With no SYS_ServiceDistrictID setting, the county list holds only the company's own
        // county, with no "请选择" entry. Otherwise the setting is placed inside IN(...), so it must
        // be a comma-separated list of district ids.
        if (string.IsNullOrEmpty(countyidstr))
        {
            区县.Items.Insert(0, new System.Web.UI.WebControls.ListItem(rowpq["DistrictName"].ToString(), rowpq["DistrictID"].ToString()));
        }
        else
        {
            DataTable dt = dboperator.ExecSqlForTable(string.Format("SELECT DistrictID AS ID,DistrictName AS Name FROM COD_District WHERE DistrictID IN({0}) ORDER BY Sort", countyidstr));
            this.区县.DataTextField = "Name";
            this.区县.DataValueField = "ID";
            this.区县.DataSource = dt;
            this.区县.DataBind();
            this.区县.Items.Insert(0, new System.Web.UI.WebControls.ListItem("请选择", ""));
        }
        //绑定电器类别
        DataTable dtdqtype = dboperator.ExecSqlForTable(string.Format("SELECT ID,电器类别 AS Name FROM SBI_电器类别 WHERE ID IN(SELECT 电器类别 FROM SBS_电器类别设置 WHERE CorpID={0}) ORDER BY 序号", CorpID));
        this.电器类别.DataTextField = "Name";
        this.电器类别.DataValueField = "ID";
        this.电器类别.DataSource = dtdqtype;
        this.电器类别.DataBind();
        // The empty-valued "请选择" item is inserted after DataBind so it stays first. The same
        // pattern follows for every list below.
        this.电器类别.Items.Insert(0, new System.Web.UI.WebControls.ListItem("请选择", ""));
        //绑定购买商场
        DataTable dtmall = dboperator2.ExecSqlForTable(string.Format("SELECT ID,客户名称 AS Name FROM CRM_客户信息 WHERE CorpID={0} AND 销售商场=1 ORDER BY 序号,客户名称", CorpID));
        this.购买商场.DataTextField = "Name";
        this.购买商场.DataValueField = "ID";
        this.购买商场.DataSource = dtmall;
        this.购买商场.DataBind();
        this.购买商场.Items.Insert(0, new System.Web.UI.WebControls.ListItem("请选择", ""));
        //绑定工单类别
        DataTable dtworktype = dboperator.ExecSqlForTable(string.Format("SELECT ID,工单类别 AS Name,代码 FROM SBI_工单类别 WHERE ID IN(SELECT 工单类别 FROM SBS_工单类别设置 WHERE CorpID={0}) ORDER BY 序号", CorpID));
        this.工单类别.DataTextField = "Name";
        this.工单类别.DataValueField = "ID";
        this.工单类别.DataSource = dtworktype;
        this.工单类别.DataBind();
        this.工单类别.Items.Insert(0, new System.Web.UI.WebControls.ListItem("请选择", ""));
        //绑定服务方式
        DataTable dtservicefs = dboperator.ExecSqlForTable(string.Format("SELECT ID,服务方式 AS Name FROM SBI_服务方式 ORDER BY 序号"));
        this.服务方式.DataTextField = "Name";
        this.服务方式.DataValueField = "ID";
        this.服务方式.DataSource = dtservicefs;
        this.服务方式.DataBind();
        this.服务方式.Items.Insert(0, new System.Web.UI.WebControls.ListItem("请选择", ""));

        //绑定信息来源
        DataTable dtinfstable = dboperator.ExecSqlForTable(string.Format("SELECT ID,信息来源 AS Name FROM SBI_信息来源 ORDER BY 序号"));
        this.信息来源.DataTextField = "Name";
        this.信息来源.DataValueField = "ID";
        this.信息来源.DataSource = dtinfstable;
        this.信息来源.DataBind();
        this.信息来源.Items.Insert(0, new System.Web.UI.WebControls.ListItem("请选择", ""));
        string varid = Request.QueryString["id"];
        // 工单号 is compared as a quoted string, so single quotes are doubled. A missing id becomes
        // an empty string.
        DataRow rw = dboperator2.ExecSqlForDataRow(string.Format("SELECT * FROM SGD_工单信息 WHERE 工单号='{0}'", (varid ?? "").Replace("'", "''")));
        string userid = rw["用户"].ToString();
        string machinid = rw["用户机器"].ToString();
        // The hidden gid keeps the order number as loaded. submit finds the row by it because the
        // visible 工单号 field may be changed.
        this.gid.Value = varid; 
        //绑定客户信息
        DataRow rwuser = dboperator2.ExecSqlForDataRow(string.Format("SELECT * FROM SBI_用户信息 WHERE ID={0}",userid));
        // A customer counts as old when any order for them has 工单状态 of 10 or higher, and this
        // order counts too.
        bool isolduser = dboperator2.CheckExistRecord("SGD_工单信息", string.Format("用户={0} AND 工单状态>=10", userid));
        this.姓名.Value = rwuser["姓名"].ToString();
        this.电话1.Value = rwuser["电话1"].ToString();
        this.电话2.Value = rwuser["电话2"].ToString();
        this.电话3.Value = rwuser["电话3"].ToString();
        this.电话4.Value = rwuser["电话4"].ToString();
        this.区县.Value = rwuser["区县"].ToString();
        this.住址.Value = rwuser["住址"].ToString();
        this.交通距离.Value = rwuser["交通距离"].ToString();
        this.用户ID.Value = rwuser["ID"].ToString();
        // For an editable customer, the town list comes from the customer's county and the village
        // list from the chosen town. Villages are loaded only when a town is stored.
        if (isolduser == false)
        {
            DataTable dtw = dboperator.ExecSqlForTable(string.Format("SELECT TownID AS ID,TownName AS Name FROM COD_Town WHERE DistrictID={0} ORDER BY Sort", rwuser["区县"].ToString()));
            this.乡镇.DataTextField = "Name";
            this.乡镇.DataValueField = "ID";
            this.乡镇.DataSource = dtw;
            this.乡镇.DataBind();
            this.乡镇.Items.Insert(0, new System.Web.UI.WebControls.ListItem("请选择", ""));
            this.乡镇.Value = rwuser["乡镇"].ToString();
            if (!string.IsNullOrEmpty(this.乡镇.Value))
            {
                DataTable dtv = dboperator.ExecSqlForTable(string.Format("SELECT VillageID AS ID,VillageName AS Name FROM COD_Village WHERE TownID={0} ORDER BY Sort", 乡镇.Value));
                this.村.DataTextField = "Name";
                this.村.DataValueField = "ID";
                this.村.DataSource = dtv;
                this.村.DataBind();
                this.村.Items.Insert(0, new System.Web.UI.WebControls.ListItem("请选择", ""));
                this.村.Value = rwuser["村"].ToString();
            }
        }
        else
        {
            // Browsers do not post disabled inputs. IsOldUser tells submit to update only 电话2, 电话3
            // and 电话4 for this customer.
            this.IsOldUser.Value = "1";
            if (!string.IsNullOrEmpty(rwuser["乡镇"].ToString()))
            {
                // The town and village lists are disabled here, so each gets only the stored entry
                // as a single item, and only when the lookup finds it. The village is looked up
                // only when a town is stored.
                DataRow rwowt=dboperator.ExecSqlForDataRow(string.Format("SELECT TownID AS ID,TownName AS Name FROM COD_Town WHERE TownID={0} ", rwuser["乡镇"]));
                if (rwowt != null)
                    this.乡镇.Items.Insert(0, new System.Web.UI.WebControls.ListItem(rwowt["Name"].ToString(), rwowt["ID"].ToString()));
                DataRow rw1 = dboperator.ExecSqlForDataRow(string.Format("SELECT VillageID AS ID,VillageName AS Name FROM COD_Village WHERE VillageID={0}", rwuser["村"]));
                if (rw1 != null)
                    this.村.Items.Insert(0, new System.Web.UI.WebControls.ListItem(rw1["Name"].ToString(), rw1["ID"].ToString()));
            }
            this.姓名.Disabled = true;
            this.电话1.Disabled = true;
            this.区县.Disabled = true;
            this.乡镇.Disabled = true;
            this.村.Disabled = true;
            this.住址.Disabled = true;
            this.交通距离.Disabled = true;
        }
        //绑定电器信息
        DataRow rwdq = dboperator2.ExecSqlForDataRow(string.Format("SELECT * FROM SBI_用户电器信息 WHERE ID={0}", machinid));
        // Uses the same status 10 rule as the customer check, but applied to orders that name this
        // appliance.
        bool isolddq =dboperator2.CheckExistRecord("SGD_工单信息", string.Format("用户机器={0} AND 工单状态>=10", machinid));
        
        if (isolddq == false)
        {
            // Only this branch fills 电器ID. submit updates the appliance only when 电器ID is posted
            // non-empty.
            this.电器ID.Value = rwdq["ID"].ToString();
            this.电器类别.Value = rwdq["电器类别"].ToString();
            //绑定电器名称
            DataTable dttypename = dboperator.ExecSqlForTable(string.Format("SELECT ID,电器名称 AS Name FROM SBI_电器名称 WHERE 电器类别={0} AND ID IN(SELECT 电器名称 FROM SBS_电器名称设置 WHERE CorpID={1}) ORDER BY 序号", rwdq["电器类别"].ToString(), this.CorpID));
            this.电器名称.DataTextField = "Name";
            this.电器名称.DataValueField = "ID";
            this.电器名称.DataSource = dttypename;
            this.电器名称.DataBind();
            this.电器名称.Items.Insert(0, new System.Web.UI.WebControls.ListItem("请选择", ""));
            this.电器名称.Value = rwdq["电器名称"].ToString();
            //绑定电器品牌 电器品牌过滤SBI_电器名称品牌
            DataTable dtdqbrand = dboperator.ExecSqlForTable(string.Format("SELECT T.电器品牌 AS ID,T1.电器品牌 AS Name FROM SBI_电器名称品牌 T INNER JOIN SBI_电器品牌 T1 ON T.电器品牌=T1.ID WHERE 电器名称={0} AND T.ID IN(SELECT 电器名称品牌 FROM SBS_电器名称品牌设置 WHERE CorpID={1}) ORDER BY T.序号", rwdq["电器名称"].ToString(), CorpID));
            this.电器品牌.DataTextField = "Name";
            this.电器品牌.DataValueField = "ID";
            this.电器品牌.DataSource = dtdqbrand;
            this.电器品牌.DataBind();
            this.电器品牌.Items.Insert(0, new System.Web.UI.WebControls.ListItem("请选择", ""));
            this.电器品牌.Value = rwdq["电器品牌"].ToString();

            ModelID.Value = rwdq["电器型号"].ToString();
            // The visible ModelName shows the model text for the stored id. ModelID carries the id
            // itself back to submit.
            ModelName.Value = dboperator.ExecuteScalarForNotNull(string.Format("SELECT 电器型号 FROM SBI_电器型号 WHERE ID={0}", ModelID.Value));
            // A stored date is shown as yyyy-MM-dd, and a NULL date becomes an empty field.
            this.购买日期.Value = rwdq["购买日期"] == DBNull.Value ? "" : Convert.ToDateTime(rwdq["购买日期"]).ToString("yyyy-MM-dd");
            this.购买商场.Value = rwdq["购买商场"].ToString();
            // The box is ticked only when the stored value's text is exactly "1".
            this.是否工程机.Checked = rwdq["是否工程机"].ToString() == "1" ? true : false;
            this.台数.Value = rwdq["台数"].ToString();
            this.工程审批号.Value = rwdq["工程审批号"].ToString();
        }
        else
        {
            this.电器类别.Value = rwdq["电器类别"].ToString();
            // For a locked appliance, the name and brand lists each get only the stored entry. rw1
            // and rw2 are used without a null check, so the referenced name and brand rows must
            // exist.
            DataRow rw1=dboperator.ExecSqlForDataRow(string.Format("SELECT ID,电器名称 AS Name FROM SBI_电器名称 WHERE ID={0}", rwdq["电器名称"]));
             this.电器名称.Items.Insert(0, new System.Web.UI.WebControls.ListItem(rw1["Name"].ToString(), rw1["ID"].ToString()));
             DataRow rw2 = dboperator.ExecSqlForDataRow(string.Format("SELECT ID,电器品牌 AS Name FROM SBI_电器品牌 WHERE ID={0}", rwdq["电器品牌"]));
            this.电器品牌.Items.Insert(0, new System.Web.UI.WebControls.ListItem(rw2["Name"].ToString(), rw2["ID"].ToString()));
            
            ModelID.Value = rwdq["电器型号"].ToString();
            ModelName.Value = dboperator.ExecuteScalarForNotNull(string.Format("SELECT 电器型号 FROM SBI_电器型号 WHERE ID={0}", ModelID.Value));
            this.购买日期.Value = rwdq["购买日期"] == DBNull.Value ? "" : Convert.ToDateTime(rwdq["购买日期"]).ToString("yyyy-MM-dd");
            this.购买商场.Value = rwdq["购买商场"].ToString();
            this.是否工程机.Checked = rwdq["是否工程机"].ToString() == "1" ? true : false;
            this.台数.Value = rwdq["台数"].ToString();
            this.工程审批号.Value = rwdq["工程审批号"].ToString();
            this.电器类别.Disabled = true;
            this.电器名称.Disabled = true;
            this.电器品牌.Disabled = true;
            this.ModelName.Disabled = true;
            this.购买日期.Disabled = true;
            this.购买商场.Disabled = true;
            this.是否工程机.Disabled = true;
            this.台数.Disabled = true;
            this.工程审批号.Disabled = true;
        }
        this.工单号.Value = rw["工单号"].ToString();
        this.工单类别.Value = rw["工单类别"].ToString();
        //绑定服务类别
        DataTable dtservicetype = dboperator.ExecSqlForTable(string.Format("SELECT ID,服务类别 AS Name FROM SBI_服务类别 WHERE 工单类别={0} AND ID IN(SELECT 服务类别 FROM SBS_服务类别设置 WHERE CorpID={1}) ORDER BY 序号", rw["工单类别"].ToString(), this.CorpID));
        this.服务类别.DataTextField = "Name";
        this.服务类别.DataValueField = "ID";
        this.服务类别.DataSource = dtservicetype;
        this.服务类别.DataBind();
        this.服务类别.Items.Insert(0, new System.Web.UI.WebControls.ListItem("请选择", ""));

        //绑定服务类别

        this.服务类别.Value = rw["服务类别"].ToString();
        this.服务方式.Value = rw["服务方式"].ToString();
        this.要求服务时间.Value = rw["要求服务时间"].ToString();
        this.反映情况.Value = rw["反映情况"].ToString();
        this.信息来源.Value = rw["信息来源"].ToString();
        this.保修类型.Value = rw["保修类型"].ToString();
        this.系统单号.Value = rw["系统单号"].ToString();
        this.商场报单号.Value = rw["商场报单号"].ToString();
        dboperator.Dispose();
        dboperator2.Dispose();
    } 
    #endregion
    #endregion

    #region 乡镇绑定
    private string gettown()
    {
        
        // A missing or non-numeric countyid becomes 0 through ParseId. The text returned is
        // whatever GetDataList builds from TownID, TownName and 交通距离.
        return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format("SELECT TownID,TownName,交通距离 FROM COD_Town WHERE DistrictID={0} ORDER BY Sort", ParseId(Request.QueryString["countyid"])));
    }
    #endregion

    #region 村绑定
    private string getvillage()
    {

        // Same as gettown, one level down: the villages of the posted townid, each with its 交通距离.
        return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format("SELECT VillageID,VillageName,交通距离 FROM COD_Village WHERE TownID={0} ORDER BY Sort", ParseId(Request.QueryString["townid"])));
    }
    #endregion

    #region 根据类型获取电器名称
    private string getdqname()
    { 
       // Lists the appliance names of one category that the current company has enabled in
       // SBS_电器名称设置. The list matches the one init binds for an editable appliance.
       return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format("SELECT ID,电器名称 AS Name FROM SBI_电器名称 WHERE 电器类别={0} AND ID IN(SELECT 电器名称 FROM SBS_电器名称设置 WHERE CorpID={1}) ORDER BY 序号", ParseId(Request.QueryString["dqtypeid"]), CorpID));
    }
    #endregion

    #region 根据电器名称 获取电器品牌 电器品牌过滤SBI_电器名称品牌
    private string getdqbrand()
    {
        // Lists the brands allowed for one appliance name and company, using the same query init
        // uses. The value of each entry is the brand id, not the SBI_电器名称品牌 row id.
        return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format("SELECT T.电器品牌 AS ID,T1.电器品牌 AS Name FROM SBI_电器名称品牌 T INNER JOIN SBI_电器品牌 T1 ON T.电器品牌=T1.ID WHERE 电器名称={0} AND T.ID IN(SELECT 电器名称品牌 FROM SBS_电器名称品牌设置 WHERE CorpID={1}) ORDER BY T.序号", ParseId(Request.QueryString["dqnameid"]), CorpID));
    }
    #endregion

    #region 根据工单类别生工单单号
    private string getvno()
    {
        // An empty or missing dqtypeid returns an empty string, with no database access.
        if (string.IsNullOrEmpty(Request.QueryString["dqtypeid"]))
        { 
        return "";
        }
        DbOperator operate = DbBridge.GetDbOperator(Common.DataSqlConnStr);
        // dqtypeid is used as a SBI_工单类别 id here. The category's 代码 is passed to GetNewVoucher
        // together with the SGD_工单信息 table and its 工单号 column.
        string sqlc = StaticSqlDbOperator.ExecuteScalarForNotNull(Common.EACommonConnStr, string.Format("SELECT 代码 FROM SBI_工单类别 WHERE ID={0}", ParseId(Request.QueryString["dqtypeid"])));
        // The last argument joins CorpID with the last three characters of UserID. For example,
        // CorpID 12 and UserID "u00123" give "12123". UserID must therefore be at least three
        // characters long. Nothing is saved here; the number is only returned.
        string vno = operate.GetNewVoucher(sqlc, "SGD_工单信息", "工单号", 3, CorpID + (UserID.Substring(UserID.Length - 3)), null);
        operate.Dispose();
        return vno;
    }
    #endregion

    #region 根据工单类别绑定服务类型
    private string getservicetype()
    { 
        return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format("SELECT ID,服务类别 AS Name FROM SBI_服务类别 WHERE 工单类别={0} AND ID IN(SELECT 服务类别 FROM SBS_服务类别设置 WHERE CorpID={1}) ORDER BY 序号", ParseId(Request.QueryString["wotypeid"]), CorpID));
    } 
    #endregion

    #region 提交修改的客户信息、电器信息和工单信息
    /// <summary>
    /// Runs three updates in a fixed order on one transaction: customer, appliance, then work
    /// order. Each later step runs only while isok is still true. Any false result or exception
    /// rolls everything back, and a successful commit returns an empty string.
    /// </summary>
    private string submit()
    { 
        string msg=string.Empty;
        bool isok=true;
        string sql=string.Empty;
        DbOperator dboperator = DbBridge.GetDbOperator(Common.DataSqlConnStr);
        dboperator.BeginTrans(); 
        try
        {
            string uid = Request.Form["用户ID"];
            // Each customer and appliance update also requires the row to be linked to the order
            // with this original number and CorpID. This keeps the changes limited to the order
            // being edited.
            string ownGid = (Request.Form["gid"] ?? "").Replace("'", "''");//只改本单位这张工单的用户与电器
            // An empty 用户ID skips the customer update and leaves isok true.
            if (!string.IsNullOrEmpty(uid))
            {     //如果老用户，只能改电话2，电话3 电话4
                if (Request.Form["IsOldUser"] == "1")
                 {
                     sql = string.Format("UPDATE SBI_用户信息 SET 电话2=@电话2,电话3=@电话3,电话4=@电话4 WHERE ID={0} AND ID IN(SELECT 用户 FROM SGD_工单信息 WHERE 工单号='{1}' AND CorpID={2})", ParseId(uid), ownGid, CorpID);
                     SqlParameter[] parameters1 = { 
                        new SqlParameter("@电话2",Request.Form["电话2"]),
                        new SqlParameter("@电话3",Request.Form["电话3"]), 
                        new SqlParameter("@电话4",Request.Form["电话4"]) };
                     isok = dboperator.ExecSqlCommand(sql, parameters1);
                 }
                 else
                 {
                     sql = string.Format("UPDATE SBI_用户信息 SET 姓名=@姓名,电话1=@电话1,电话2=@电话2,电话3=@电话3,电话4=@电话4,区县=@区县,乡镇=@乡镇,村=@村,住址=@住址,交通距离=@交通距离 WHERE ID={0} AND ID IN(SELECT 用户 FROM SGD_工单信息 WHERE 工单号='{1}' AND CorpID={2})", ParseId(uid), ownGid, CorpID);
                     SqlParameter[] parameters = { new SqlParameter("@姓名",Request.Form["姓名"]),
                        new SqlParameter("@电话1",Request.Form["电话1"]),
                        new SqlParameter("@电话2",Request.Form["电话2"]),
                        new SqlParameter("@电话3",Request.Form["电话3"]),
                        new SqlParameter("@电话4",Request.Form["电话4"]),
                        new SqlParameter("@区县",Request.Form["区县"]),
                        new SqlParameter("@乡镇",Request.Form["乡镇"]),
                        new SqlParameter("@村",Request.Form["村"]),
                        new SqlParameter("@住址",Request.Form["住址"]),   
                        new SqlParameter("@交通距离",Request.Form["交通距离"])};
                     isok = dboperator.ExecSqlCommand(sql, parameters);
                 }
            }  
            string dqid = Request.Form["电器ID"];
            // Runs only after a successful customer step and when init supplied 电器ID, which it
            // does only for an editable appliance.
            if (isok && !string.IsNullOrEmpty(Request.Form["电器ID"]))
            {
                string modeid = Request.Form["ModelID"]; 
                // If no model id is posted but a model name is typed, it looks up an active (状态=1)
                // model of that name under the posted brand. For example, ModelName "A-100" with
                // brand "7" searches 电器型号='A-100' AND 电器品牌=7 AND 状态=1.
                if (string.IsNullOrEmpty(modeid)&&!string.IsNullOrEmpty(Request.Form["ModelName"]))
                    modeid=StaticSqlDbOperator.ExecuteScalarForNotNull(string.Format("SELECT ID FROM SBI_电器型号 WHERE 电器型号='{0}' AND 电器品牌={1} AND 状态=1",Request.Form["ModelName"].Replace("'", "''"),ParseId(Request.Form["电器品牌"])));
                // If no model is found, a row is inserted with 状态 0 and SELECT @@IDENTITY returns
                // its id. This insert runs through StaticSqlDbOperator on EACommonConnStr, not
                // through dboperator.
                if (string.IsNullOrEmpty(modeid))//插入新的型号
                {
                    sql = "INSERT INTO SBI_电器型号(电器类别,电器名称,电器品牌,电器型号,工单号,录入单位,录入员,录入时间,状态)\r\n"
                          + "VALUES(@电器类别,@电器名称,@电器品牌,@电器型号,@工单号,@录入单位,@录入员,@录入时间,0);Select @@IDENTITY;";
                    SqlParameter[] parameters2 ={ new SqlParameter("@电器类别",Request.Form["电器类别"]),
                                          new SqlParameter("@电器名称",Request.Form["电器名称"]),
                                          new SqlParameter("@电器品牌",Request.Form["电器品牌"]),
                                          new SqlParameter("@电器型号",Request.Form["ModelName"]),
                                          new SqlParameter("@工单号",Request.Form["工单号"]),
                                          new SqlParameter("@录入单位",CorpID),
                                          new SqlParameter("@录入员",RealName),
                                          new SqlParameter("@录入时间",DateTime.Now)};
                    object objid = StaticSqlDbOperator.ExecuteScalar(Common.EACommonConnStr, sql, parameters2);
                    // A null identity marks the step as failed. The appliance and order updates
                    // are then skipped, and the transaction is rolled back.
                    if (objid == null)
                    {
                        isok = false; 
                    }
                    else
                    {
                        isok = true;
                        modeid = objid.ToString();
                    }
                   
                }
                if (isok)
                {
                 sql = string.Format("UPDATE SBI_用户电器信息 SET 电器类别=@电器类别,电器名称=@电器名称,电器品牌=@电器品牌,电器型号=@电器型号,购买日期=@购买日期,购买商场=@购买商场,是否工程机=@是否工程机,台数=@台数,工程审批号=@工程审批号 WHERE ID={0} AND ID IN(SELECT 用户机器 FROM SGD_工单信息 WHERE 工单号='{1}' AND CorpID={2})", ParseId(dqid), ownGid, CorpID);
                 SqlParameter[] parameters1 = { new SqlParameter("@电器类别",Request.Form["电器类别"]),
                                              new SqlParameter("@电器名称",Request.Form["电器名称"]),
                                              new SqlParameter("@电器品牌",Request.Form["电器品牌"]),
                                              new SqlParameter("@电器型号",modeid),
                                              new SqlParameter("@购买日期",Request.Form["购买日期"]),
                                              new SqlParameter("@购买商场",Request.Form["购买商场"]),
                                              new SqlParameter("@是否工程机",Request.Form["是否工程机"]??"0"),
                                              new SqlParameter("@台数",Request.Form["台数"]),
                                              new SqlParameter("@工程审批号",Request.Form["工程审批号"])}; 
                    isok = dboperator.ExecSqlCommand(sql, parameters1);
                }
            }
            if (isok)
            {
            // gid is the order number loaded into the hidden field, and 工单号 is the value the user
            // may have edited. Matching on the old number while setting the new one lets the order
            // be renumbered.
            string gid = Request.Form["gid"];
            string newgid = Request.Form["工单号"];
            //更新工单信息
            sql = "UPDATE SGD_工单信息 SET 工单号=@工单号,工单类别=@工单类别,保修类型0=@保修类型0,服务类别0=@服务类别0,服务方式0=@服务方式0,保修类型=@保修类型0,服务类别=@服务类别0,服务方式=@服务方式0,信息来源=@信息来源,系统单号=@系统单号,商场报单号=@商场报单号,反映情况=@反映情况,要求服务时间=@要求服务时间 WHERE 工单号=@原工单号 AND CorpID=" + CorpID;
            SqlParameter[] parameters = { new SqlParameter("@工单号",newgid),
                                        new SqlParameter("@工单类别",Request.Form["工单类别"]),
                                        new SqlParameter("@保修类型0",Request.Form["保修类型"]),
                                        new SqlParameter("@服务类别0",Request.Form["服务类别"]), 
                                        new SqlParameter("@服务方式0",Request.Form["服务方式"]),
                                        new SqlParameter("@信息来源",Request.Form["信息来源"]),
                                        new SqlParameter("@系统单号",Request.Form["系统单号"]),
                                        new SqlParameter("@商场报单号",Request.Form["商场报单号"]),
                                        new SqlParameter("@反映情况",Request.Form["反映情况"]),
                                        new SqlParameter("@要求服务时间",Request.Form["要求服务时间"]),
                                        new SqlParameter("@原工单号",gid ?? string.Empty)
                                        };
            isok = dboperator.ExecSqlCommand(sql, parameters);
            }
            if (isok)
            {
                dboperator.CommitTrans();
            }
            else
            {
                // When a step returns false, the message comes from GetLastErrorMsg on the same
                // operator.
                dboperator.RollTrans();
                msg = dboperator.GetLastErrorMsg();
            }
        }
        catch (Exception ex)
        {
            // Any exception rolls back and returns the full exception text as the message.
            dboperator.RollTrans();
            isok = false;
            msg = ex.ToString();
        }
        dboperator.Dispose();
        return msg; 
    } 
    #endregion

    #region 编号转换
    /// <summary>
    /// Returns the parsed number, or 0 when parsing fails, because TryParse sets its out value to 0
    /// on failure. For example, "12" gives 12, while null or "abc" gives 0, so the query then
    /// matches ID 0.
    /// </summary>
    private static long ParseId(string value)
    {
        long id;
        long.TryParse(value, out id);
        return id;
    }
    #endregion
}
