/*
 * Serves a registration form that writes a customer row in SBI_用户信息, device rows in SBI_用户电器信息 and
 * order rows in SGD_工单信息, and also answers small lookup requests. Page_Load dispatches on the act
 * query value. The lookup acts and the submit and saveuser acts write one string to the response
 * and end the request. Without a known act, init fills the dropdowns and prefills the form from
 * the dqid, userid, name and phone query values. submit runs all its writes on one DbOperator
 * transaction and returns an empty string on success or the error text, and saveuser saves only
 * the customer.
 */
using DorraTor.FrameWork.Utility;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using QUALARA.Components.Database;
using System.Data.SqlClient;
using System.Data;
using DorraTor.WebAdmin;

/// <summary>
/// Session state is required by the page. CorpID, UserID and RealName are used throughout to scope
/// every query to the current unit and to stamp who registered or received each row.
/// </summary>
public class gd_reg : BasePage, IRequiresSessionState
{
    protected HtmlInputHidden 用户ID;
    /// <summary>
    /// init sets this to "1" when an existing customer is loaded. submit then updates only 电话2 to
    /// 电话4 instead of the full customer profile.
    /// </summary>
    protected HtmlInputHidden IsOldUser;
    protected HtmlInputText 姓名;
    protected HtmlInputText 电话1;
    protected HtmlInputText 电话2;
    protected HtmlInputText 电话3;
    protected HtmlInputText 电话4;
    /// <summary>
    /// 省 and 市 are filled in init from the current unit's own Province and City and are written
    /// only when submit or saveuser inserts a new customer.
    /// </summary>
    protected HtmlInputHidden 省;
    protected HtmlInputHidden 市;
    protected HtmlSelect 区县;
    protected HtmlSelect 乡镇;
    protected HtmlSelect 村;
    protected HtmlInputText 住址;
    /// <summary>
    /// Filled from the loaded customer row. gettown and getvillage also return a 交通距离 column
    /// alongside each town or village.
    /// </summary>
    protected HtmlInputHidden 交通距离;
    protected HtmlInputHidden 电器ID;
    /// <summary>
    /// init sets this to "1" only when the loaded device has exactly one order whose 工单类别 is 0 or
    /// 2, and that order's type is 2.
    /// </summary>
    protected HtmlInputHidden IsNetSend;
    protected HtmlInputHidden 电器类别;
    /// <summary>
    /// Each hidden and "n" pair is filled from the same lookup row: the hidden input holds the ID
    /// that submit posts, and the text input holds the display name.
    /// </summary>
    protected HtmlInputText 电器类别n;
    protected HtmlInputHidden 电器名称;
    protected HtmlInputText 电器名称n;
    protected HtmlInputHidden 电器品牌;
    protected HtmlInputText 电器品牌n;
    /// <summary>
    /// When ModelID is empty at submit, the posted ModelName is matched against existing models or
    /// inserted as a new one.
    /// </summary>
    protected HtmlInputHidden ModelID;
    protected HtmlInputText ModelName;
    protected HtmlInputText 购买日期;
    protected HtmlSelect 购买商场;
    protected HtmlInputText 台数;
    protected HtmlInputText 工程审批号;
    protected HtmlSelect 工单类别;
    protected HtmlInputText 工单号;
    protected HtmlSelect 服务类别;
    protected HtmlSelect 服务方式;
    protected HtmlSelect 信息来源;
    protected Label lblSubID;
    /// <summary>
    /// submit stores the posted SubID value on each order; getSubID returns the ZZ_SubUnit rows
    /// that can fill it for a brand.
    /// </summary>
    protected HtmlSelect SubID;

    protected void Page_Load(object sender, EventArgs e)
    {
        string act = Request.QueryString["act"];
        // Each known act writes one string and calls Response.End, which stops the request, so
        // init never runs for these calls. A missing or unknown act falls through to init.
        switch (act)
        {
            case "gettown": Response.Write(gettown()); Response.End(); return;
            case "getvillage": Response.Write(getvillage()); Response.End(); return;
            case "getdqname": Response.Write(getdqname()); Response.End(); return;
            case "getdqbrand": Response.Write(getdqbrand()); Response.End(); return;
            case "getvno": Response.Write(getvno()); Response.End(); return;
            case "getservicetype": Response.Write(getservicetype()); Response.End(); return;
            case "submit": Response.Write(submit()); Response.End(); return;
            case "saveuser": Response.Write(saveuser()); Response.End(); return;
            case "getSubID": Response.Write(getSubID()); Response.End(); return;
        }
        init();
    }

    //初始化
    private void init()
    {
        // dbo reads the shared code tables through EACommonConnStr and dbo2 reads this unit's
        // records through DataSqlConnStr. Both are disposed at the end of init.
        DbOperator dbo = DbBridge.GetDbOperator(Common.EACommonConnStr);
        DbOperator dbo2 = DbBridge.GetDbOperator(Common.DataSqlConnStr);
        // The unit row must exist, because its columns are read without a null check. The subquery
        // supplies the district's display name next to its ID.
        DataRow dr1 = dbo.ExecSqlForDataRow(string.Format("SELECT Province,City,County AS DistrictID,(SELECT DistrictName FROM COD_District WHERE DistrictID=T.County) AS DistrictName FROM ZZ_Unit T WHERE ID={0}", CorpID));
        省.Value = dr1["Province"].ToString();
        市.Value = dr1["City"].ToString();
        // The per-unit setting SYS_ServiceDistrictID decides which districts the 区县 select offers.
        string districtidstr = CorpCache.Get(CorpID).GetConfig("SYS_ServiceDistrictID");
        if (string.IsNullOrEmpty(districtidstr))
        {
            // Without the setting, only the unit's own district is offered, with no placeholder,
            // so it is the selected value by default.
            区县.Items.Insert(0, new ListItem(dr1["DistrictName"].ToString(), dr1["DistrictID"].ToString()));
        }
        else
        {
            // The setting's value goes straight into IN(...), so it must be a comma-separated list
            // of numeric district IDs, for example 12,15,20. The placeholder is inserted after
            // binding so it becomes the first item.
            DataTable dt0 = dbo.ExecSqlForTable(string.Format("SELECT DistrictID AS ID,DistrictName AS Name FROM COD_District WHERE DistrictID IN({0}) ORDER BY Sort", districtidstr));
            区县.DataTextField = "Name";
            区县.DataValueField = "ID";
            区县.DataSource = dt0;
            区县.DataBind();
            区县.Items.Insert(0, new ListItem("请选择", ""));
        }
        // Shops are this unit's CRM rows flagged with 销售商场=1, ordered by 序号 and then by name.
        DataTable dt = dbo2.ExecSqlForTable(string.Format("SELECT ID,客户名称 AS Name FROM CRM_客户信息 WHERE CorpID={0} AND 销售商场=1 ORDER BY 序号,客户名称", CorpID));
        购买商场.DataTextField = "Name";
        购买商场.DataValueField = "ID";
        购买商场.DataSource = dt;
        购买商场.DataBind();
        购买商场.Items.Insert(0, new ListItem("请选择", ""));

        // Only the order types enabled for this unit in SBS_工单类别设置 are listed.
        DataTable dt2 = dbo.ExecSqlForTable(string.Format("SELECT ID,工单类别 AS Name,代码 FROM SBI_工单类别 WHERE ID IN(SELECT 工单类别 FROM SBS_工单类别设置 WHERE CorpID={0}) ORDER BY 序号", CorpID));
        工单类别.DataTextField = "Name";
        工单类别.DataValueField = "ID";
        工单类别.DataSource = dt2;
        工单类别.DataBind();
        工单类别.Items.Insert(0, new ListItem("请选择", ""));
        // The service-type list is filled here only when the 工单类别 select already has a non-empty
        // value; otherwise it stays as the markup defines it, and getservicetype supplies it
        // later.
        if (工单类别.Value != "")
        {
            DataTable dt4 = dbo.ExecSqlForTable(string.Format("SELECT ID,服务类别 AS Name FROM SBI_服务类别 WHERE 工单类别={0} AND ID IN(SELECT 服务类别 FROM SBS_服务类别设置 WHERE CorpID={1}) ORDER BY 序号", 工单类别.Value, CorpID));
            服务类别.DataTextField = "Name";
            服务类别.DataValueField = "ID";
            服务类别.DataSource = dt4;
            服务类别.DataBind();
            服务类别.Items.Insert(0, new ListItem("请选择", ""));
        }

        // 服务方式 and 信息来源 are not filtered by unit; every row of those tables is listed.
        DataTable dt5 = dbo.ExecSqlForTable("SELECT ID,服务方式 AS Name FROM SBI_服务方式 ORDER BY 序号");
        服务方式.DataTextField = "Name";
        服务方式.DataValueField = "ID";
        服务方式.DataSource = dt5;
        服务方式.DataBind();
        服务方式.Items.Insert(0, new ListItem("请选择", ""));

        DataTable dt6 = dbo.ExecSqlForTable("SELECT ID,信息来源 AS Name FROM SBI_信息来源 ORDER BY 序号");
        信息来源.DataTextField = "Name";
        信息来源.DataValueField = "ID";
        信息来源.DataSource = dt6;
        信息来源.DataBind();
        信息来源.Items.Insert(0, new ListItem("请选择", ""));

        string userid = Request.QueryString["userid"];
        string dqid = Request.QueryString["dqid"];
        bool userFix = false;
        bool dqFix = false;

        // Loading a device also decides the customer: userid is replaced by the device's 用户
        // column, so dqid takes precedence over a userid in the query. The device row must exist,
        // because dr is read without a null check.
        if (!string.IsNullOrEmpty(dqid))
        {
            DataRow dr = dbo2.ExecSqlForDataRow(string.Format("SELECT * FROM SBI_用户电器信息 WHERE ID={0}", SqlId(dqid)));
            userid = dr["用户"].ToString();
            电器ID.Value = dr["ID"].ToString();
            // Category, name and brand are each looked up separately, and each is left blank when
            // its code row is missing.
            DataRow dr2 = dbo.ExecSqlForDataRow(string.Format("SELECT ID,电器类别 AS Name FROM SBI_电器类别 WHERE ID={0}", dr["电器类别"]));
            if (dr2 != null)
            {
                电器类别.Value = dr2["ID"].ToString();
                电器类别n.Value = dr2["Name"].ToString();
            }

            DataRow dr3 = dbo.ExecSqlForDataRow(string.Format("SELECT ID,电器名称 AS Name FROM SBI_电器名称 WHERE ID={0}", dr["电器名称"]));
            if (dr3 != null)
            {
                电器名称.Value = dr3["ID"].ToString();
                电器名称n.Value = dr3["Name"].ToString();
            }

            DataRow dr4 = dbo.ExecSqlForDataRow(string.Format("SELECT ID,电器品牌 AS Name FROM SBI_电器品牌 WHERE ID={0}", dr["电器品牌"]));
            if (dr4 != null)
            {
                电器品牌.Value = dr4["ID"].ToString();
                电器品牌n.Value = dr4["Name"].ToString();
            }

            ModelID.Value = dr["电器型号"].ToString();
            // ModelID is copied from the device row and then used to look up the model's display
            // name.
            ModelName.Value = dbo.ExecuteScalarForNotNull(string.Format("SELECT 电器型号 FROM SBI_电器型号 WHERE ID={0}", ModelID.Value));
            // A stored purchase date becomes yyyy-MM-dd text, and a database null becomes an empty
            // string.
            购买日期.Value = dr["购买日期"] == DBNull.Value ? "" : Convert.ToDateTime(dr["购买日期"]).ToString("yyyy-MM-dd");
            购买商场.Value = dr["购买商场"].ToString();
            台数.Value = dr["台数"].ToString();
            工程审批号.Value = dr["工程审批号"].ToString();

            // The check needs exactly one row. With two matching orders, or with one whose type is
            // 0, IsNetSend is left unchanged.
            DataTable dt7 = dbo2.ExecSqlForTable(string.Format("SELECT 工单类别 FROM SGD_工单信息 WHERE 用户机器={0} AND (工单类别=0 OR 工单类别=2)", SqlId(dqid)));
            if (dt7 != null && dt7.Rows.Count == 1 && dt7.Rows[0]["工单类别"].ToString() == "2")
            {
                IsNetSend.Value = "1";
            }

            // Marks the device fields as fixed so they are disabled further down.
            dqFix = true;
        }

        // Runs both for a userid from the query and for one taken from the device row above. The
        // customer row must exist.
        if (!string.IsNullOrEmpty(userid))
        {
            dbo2.CheckExistRecord("SGD_工单信息", string.Format("用户={0} AND 工单状态>=10", SqlId(userid)));

            DataRow dr = dbo2.ExecSqlForDataRow(string.Format("SELECT * FROM SBI_用户信息 WHERE ID={0}", SqlId(userid)));
            用户ID.Value = dr["ID"].ToString();
            姓名.Value = dr["姓名"].ToString();
            电话1.Value = dr["电话1"].ToString();
            电话2.Value = dr["电话2"].ToString();
            电话3.Value = dr["电话3"].ToString();
            电话4.Value = dr["电话4"].ToString();
            // The phone from the query goes into the first empty slot from 电话1 to 电话4. For
            // example, with 电话1 and 电话2 filled it lands in 电话3, and if all four slots are filled
            // it is dropped.
            if (string.IsNullOrEmpty(电话1.Value))
            {
                电话1.Value = this.Request.QueryString["phone"];
            }
            else if (string.IsNullOrEmpty(电话2.Value))
            {
                电话2.Value = this.Request.QueryString["phone"];
            }
            else if (string.IsNullOrEmpty(电话3.Value))
            {
                电话3.Value = this.Request.QueryString["phone"];
            }
            else if (string.IsNullOrEmpty(电话4.Value))
            {
                电话4.Value = this.Request.QueryString["phone"];
            }

            // The town list is rebuilt for the customer's stored district before the stored 乡镇
            // value is assigned, because that value can only be selected once it is an item of the
            // list.
            区县.Value = dr["区县"].ToString();
            DataTable dt1 = dbo.ExecSqlForTable(string.Format("SELECT TownID AS ID,TownName AS Name FROM COD_Town WHERE DistrictID={0} ORDER BY Sort", dr["区县"].ToString()));
            乡镇.DataTextField = "Name";
            乡镇.DataValueField = "ID";
            乡镇.DataSource = dt1;
            乡镇.DataBind();
            乡镇.Items.Insert(0, new ListItem("请选择", ""));
            乡镇.Value = dr["乡镇"].ToString();

            // Villages are listed only when the customer has a town, which mirrors the cascade
            // that getvillage serves.
            if (!string.IsNullOrEmpty(乡镇.Value))
            {
                DataTable dtVillage = dbo.ExecSqlForTable(string.Format("SELECT VillageID AS ID,VillageName AS Name FROM COD_Village WHERE TownID={0} ORDER BY Sort", 乡镇.Value));
                村.DataTextField = "Name";
                村.DataValueField = "ID";
                村.DataSource = dtVillage;
                村.DataBind();
                村.Items.Insert(0, new ListItem("请选择", ""));

                村.Value = dr["村"].ToString();
            }

            住址.Value = dr["住址"].ToString();
            交通距离.Value = dr["交通距离"].ToString();
            IsOldUser.Value = "1";
            userFix = true;
        }
        else
        {
            // A new customer gets only the name and phone from the query; every other field starts
            // blank.
            姓名.Value = this.Request.QueryString["name"];
            电话1.Value = this.Request.QueryString["phone"];
        }

        // Disabling these controls keeps the loaded device's details from being edited on the
        // form.
        if (dqFix)
        {
            电器类别.Disabled = true;
            电器名称.Disabled = true;
            电器品牌.Disabled = true;
            ModelName.Disabled = true;
            购买日期.Disabled = true;
            购买商场.Disabled = true;
            台数.Disabled = true;
            工程审批号.Disabled = true;
        }

        // The customer's identity and address are locked, while 电话2 to 电话4 stay editable, which
        // matches the phone-only update that submit performs for an old user.
        if (userFix)
        {
            姓名.Disabled = true;
            电话1.Disabled = true;
            区县.Disabled=true;
            乡镇.Disabled = true;
            村.Disabled = true;
            住址.Disabled = true;
            交通距离.Disabled = true;
        }

        dbo.Dispose();
        dbo2.Dispose();
    }

    /// <summary>
    /// SqlId turns an empty or non-numeric countyid into NULL, so the condition compares with NULL
    /// and yields no towns instead of a query error.
    /// </summary>
    private string gettown()
    {
        return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format("SELECT TownID,TownName,交通距离 FROM COD_Town WHERE DistrictID={0} ORDER BY Sort", SqlId(this.Request.QueryString["countyid"])));
    }

    /// <summary>
    /// Returns the villages of one town, with 交通距离, in Sort order. townid passes through SqlId in
    /// the same way as countyid does in gettown.
    /// </summary>
    private string getvillage()
    {
        return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format("SELECT VillageID,VillageName,交通距离 FROM COD_Village WHERE TownID={0} ORDER BY Sort", SqlId(this.Request.QueryString["townid"])));
    }

    /// <summary>
    /// Lists the device names of one category, restricted to those enabled for this unit in
    /// SBS_电器名称设置.
    /// </summary>
    private string getdqname()
    {
        return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format("SELECT ID,电器名称 AS Name FROM SBI_电器名称 WHERE 电器类别={0} AND ID IN(SELECT 电器名称 FROM SBS_电器名称设置 WHERE CorpID={1}) ORDER BY 序号", SqlId(this.Request.QueryString["dqtypeid"]), CorpID));
    }

    /// <summary>
    /// Joins the name-to-brand links to the brand table so each row gives a brand ID and name. Only
    /// the links enabled for this unit in SBS_电器名称品牌设置 are returned.
    /// </summary>
    private string getdqbrand()
    {
        return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format("SELECT T.电器品牌 AS ID,T1.电器品牌 AS Name FROM SBI_电器名称品牌 T INNER JOIN SBI_电器品牌 T1 ON T.电器品牌=T1.ID WHERE 电器名称={0} AND T.ID IN(SELECT 电器名称品牌 FROM SBS_电器名称品牌设置 WHERE CorpID={1}) ORDER BY T.序号", SqlId(this.Request.QueryString["dqnameid"]), CorpID));
    }

    /// <summary>
    /// Despite the parameter name, dqtypeid is used as an SBI_工单类别 ID. Its 代码 becomes the prefix of
    /// a new order number, and an empty value returns "".
    /// </summary>
    private string getvno()
    {
        if (string.IsNullOrEmpty(this.Request.QueryString["dqtypeid"]))
        {
            return "";
        }

        DbOperator dbo2 = DbBridge.GetDbOperator(Common.DataSqlConnStr);
        string vnocode = StaticSqlDbOperator.ExecuteScalarForNotNull(Common.EACommonConnStr, string.Format("SELECT 代码 FROM SBI_工单类别 WHERE ID={0}", SqlId(this.Request.QueryString["dqtypeid"])));
        // The voucher is scoped by CorpID followed by the last three characters of UserID, so
        // UserID must be at least three characters long or Substring throws.
        string vno = dbo2.GetNewVoucher(vnocode, "SGD_工单信息", "工单号", 3, CorpID + UserID.Substring(UserID.Length - 3), null);
        dbo2.Dispose();
        return vno;
    }

    /// <summary>
    /// Lists the service types of one order type (wotypeid), restricted to those enabled for this
    /// unit in SBS_服务类别设置.
    /// </summary>
    private string getservicetype()
    {
        return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format("SELECT ID,服务类别 AS Name FROM SBI_服务类别 WHERE 工单类别={0} AND ID IN(SELECT 服务类别 FROM SBS_服务类别设置 WHERE CorpID={1}) ORDER BY 序号", SqlId(this.Request.QueryString["wotypeid"]), CorpID));
    }

    //提交
    private string submit()
    {
        // Returns an empty string when every write succeeds. Otherwise it returns the DbOperator's
        // last error message or the exception text, after rolling back.
        string strErr = string.Empty;
        bool result = true;
        string strSql = string.Empty;
        DbOperator dbo = DbBridge.GetDbOperator(Common.DataSqlConnStr);
        // Every statement run through dbo below belongs to this transaction, so a failure at any
        // step discards the customer, device and order rows together.
        dbo.BeginTrans();
        try
        {
            string userId = Request.Form["用户ID"];
            // An empty 用户ID means a new customer. GetNewID produces the ID within this CorpID, and
            // the new row has 用户类别 fixed at 1.
            if (string.IsNullOrEmpty(userId))
            {
                userId = dbo.GetNewID(CorpID + "0", "SBI_用户信息", "ID", 9, "CorpID=" + CorpID);
                strSql = @"INSERT INTO SBI_用户信息(ID,姓名,用户类别,电话1,电话2,电话3,电话4,省,市,区县,乡镇,村,住址,交通距离,登记时间,登记人,UserID,CorpID)
VALUES(@ID,@姓名,1,@电话1,@电话2,@电话3,@电话4,@省,@市,@区县,@乡镇,@村,@住址,@交通距离,@登记时间,@登记人,@UserID,@CorpID)";
                SqlParameter[] pars0 ={
                                        new SqlParameter("@ID",userId),
                                        new SqlParameter("@姓名",Request.Form["姓名"]),
                                        new SqlParameter("@电话1",Request.Form["电话1"]),
                                        new SqlParameter("@电话2",Request.Form["电话2"]),
                                        new SqlParameter("@电话3",Request.Form["电话3"]),
                                        new SqlParameter("@电话4",Request.Form["电话4"]),
                                        new SqlParameter("@省",Request.Form["省"]),
                                        new SqlParameter("@市",Request.Form["市"]),
                                        new SqlParameter("@区县",Request.Form["区县"]),
                                        new SqlParameter("@乡镇",Request.Form["乡镇"]),
                                        new SqlParameter("@村",Request.Form["村"]),
                                        new SqlParameter("@住址",Request.Form["住址"]),
                                        new SqlParameter("@交通距离",Request.Form["交通距离"]),
                                        new SqlParameter("@登记时间",DateTime.Now),
                                        new SqlParameter("@登记人",RealName),
                                        new SqlParameter("@UserID",UserID),
                                        new SqlParameter("@CorpID",CorpID)
                                    };

                result = dbo.ExecSqlCommandForAffectRow(strSql, pars0) > 0;
            }
            else
            {
                // An old user, as flagged by init, gets only phones 2 to 4 updated. Otherwise the
                // whole profile except 省 and 市 is updated. If no row matches both ID and CorpID,
                // zero rows change and the transaction is rolled back.
                if (Request.Form["IsOldUser"] == "1")
                {
                    strSql = "UPDATE SBI_用户信息 SET 电话2=@电话2,电话3=@电话3,电话4=@电话4 WHERE ID=@ID AND CorpID=@CorpID";
                    SqlParameter[] pars11 ={
                                        new SqlParameter("@电话2",Request.Form["电话2"]),
                                        new SqlParameter("@电话3",Request.Form["电话3"]),
                                        new SqlParameter("@电话4",Request.Form["电话4"]),
                                        new SqlParameter("@ID",userId),
                                        new SqlParameter("@CorpID",CorpID)
                                    };
                    result = dbo.ExecSqlCommandForAffectRow(strSql, pars11) > 0;
                }
                else
                {
                    strSql = "UPDATE SBI_用户信息 SET 姓名=@姓名,电话1=@电话1,电话2=@电话2,电话3=@电话3,电话4=@电话4,区县=@区县,乡镇=@乡镇,村=@村,住址=@住址,交通距离=@交通距离 WHERE ID=@ID AND CorpID=@CorpID";
                    SqlParameter[] pars1 ={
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
                                        new SqlParameter("@ID",userId),
                                        new SqlParameter("@CorpID",CorpID)
                                    };
                    result = dbo.ExecSqlCommandForAffectRow(strSql, pars1) > 0;
                }
            }

            if (result)
            {
                //保存电器型号
                bool IsGangong = Request.Form["工单类别"] == "0" && Convert.ToInt32(Request.Form["台数"]) > 1;
                // Bulk mode needs order type "0" and a 台数 above 1. For example, type "0" with 台数
                // "3" gives count 3, so three device rows and three orders are written; any other
                // case gives count 1. 台数 is parsed only for type "0", and a non-numeric value
                // there throws, which rolls everything back.
                int count = IsGangong ? Convert.ToInt32(Request.Form["台数"]) : 1;
                List<string> dqIdList = new List<string>();
                string dqId = Request.Form["电器ID"];
                // A posted 电器ID reuses the existing device, so no model or device rows are written
                // and every order references that ID.
                if (string.IsNullOrEmpty(Request.Form["电器ID"]))
                {
                    string mId = Request.Form["ModelID"];
                    //如果型号ID为空，这查型号表中是否已经添加此型号
                    if (string.IsNullOrEmpty(mId) && !string.IsNullOrEmpty(Request.Form["ModelName"]))
                    {
                        // Looks for an active model (状态=1) with the same name and brand. The quote
                        // escaping in SqlText keeps a name such as O'Neil from breaking the
                        // literal.
                        mId = StaticSqlDbOperator.ExecuteScalarForNotNull(string.Format("SELECT ID FROM SBI_电器型号 WHERE 电器型号='{0}' AND 电器品牌={1} AND 状态=1", SqlText(Request.Form["ModelName"]), SqlId(Request.Form["电器品牌"])));
                    }
                    if (string.IsNullOrEmpty(mId))
                    {
                        // An unmatched model is inserted with 状态 0 through EACommonConnStr rather
                        // than through dbo. @@IDENTITY returns the new model's ID to use for the
                        // device rows.
                        strSql = @"INSERT INTO SBI_电器型号(电器类别,电器名称,电器品牌,电器型号,工单号,录入单位,录入员,录入时间,状态)
VALUES(@电器类别,@电器名称,@电器品牌,@电器型号,@工单号,@录入单位,@录入员,@录入时间,0);Select @@IDENTITY;";
                        SqlParameter[] pars8 ={
                                    new SqlParameter("@电器类别",Request.Form["电器类别"]),
                                    new SqlParameter("@电器名称",Request.Form["电器名称"]),
                                    new SqlParameter("@电器品牌",Request.Form["电器品牌"]),
                                    new SqlParameter("@电器型号",Request.Form["ModelName"]),
                                    new SqlParameter("@工单号",Request.Form["工单号"]),
                                    new SqlParameter("@录入单位",CorpID),
			                        new SqlParameter("@录入员",RealName),
			                        new SqlParameter("@录入时间",DateTime.Now)
                                };
                        object otemp = StaticSqlDbOperator.ExecuteScalar(Common.EACommonConnStr, strSql, pars8);
                        if (otemp == null)
                        {
                            result = false;
                        }
                        else
                        {
                            result = true;
                            mId = otemp.ToString();
                        }
                    }

                    if (result)
                    {
                        // In bulk mode each unit gets its own device row with 台数 and 工程审批号 filled.
                        // Their IDs are collected in dqIdList so each order can be linked to its
                        // own device.
                        for (int i = 0; i < count; i++)
                        {
                            dqId = dbo.GetNewID(CorpID, "SBI_用户电器信息", "ID", 9, "CorpID=" + CorpID);
                            if (IsGangong)
                            {
                                dqIdList.Add(dqId);
                            }
                            strSql = @"INSERT INTO SBI_用户电器信息(ID,用户,电器类别,电器名称,电器品牌,电器型号,购买日期,购买商场,是否工程机,台数,工程审批号,登记时间,登记人,UserID,CorpID)
VALUES(@ID,@用户,@电器类别,@电器名称,@电器品牌,@电器型号,@购买日期,@购买商场,@是否工程机,@台数,@工程审批号,@登记时间,@登记人,@UserID,@CorpID)";
                            SqlParameter[] pars2 ={
                                                new SqlParameter("@ID",dqId),
                                                new SqlParameter("@用户",userId),
                                                new SqlParameter("@电器类别",Request.Form["电器类别"]),
                                                new SqlParameter("@电器名称",Request.Form["电器名称"]),
                                                new SqlParameter("@电器品牌",Request.Form["电器品牌"]),
                                                new SqlParameter("@电器型号",mId),
                                                new SqlParameter("@购买日期",Request.Form["购买日期"]),
                                                new SqlParameter("@购买商场",Request.Form["购买商场"]),
                                                new SqlParameter("@是否工程机",IsGangong?1:0),
                                                new SqlParameter("@台数",IsGangong?count.ToString():null),
                                                new SqlParameter("@工程审批号",IsGangong?Request.Form["工程审批号"]:""),
                                                new SqlParameter("@登记时间",DateTime.Now),
                                                new SqlParameter("@登记人",RealName),
                                                new SqlParameter("@UserID",UserID),
                                                new SqlParameter("@CorpID",CorpID)
                                            };
                            result = dbo.ExecSqlCommandForAffectRow(strSql, pars2) > 0;
                            // Stops at the first failed insert; result stays false, so the
                            // transaction is rolled back below.
                            if (!result) break;
                        }
                    }
                }

                if (result)
                {
                    //产生工单号
                    string tmpwo = dbo.GetNewVoucher(Request.Form["工单号"].Substring(0, 2), "SGD_工单信息", "工单号", 3, CorpID + UserID.Substring(UserID.Length - 3), null);

                    // The new order number takes its two-character prefix from the posted 工单号,
                    // which must therefore be at least two characters long.
                    if (IsGangong)
                    {
                        //如果工单后面的流水过大，继续增加流水号
                        while (dbo.CheckExistRecord("SGD_工单信息", string.Format("工单号='{0}_1'", tmpwo)))
                        {
                            // Bulk orders are named tmpwo_1 to tmpwo_n, so the serial part is
                            // advanced while tmpwo_1 already exists. For example, AB1005 becomes
                            // AB1006 and is checked again.
                            tmpwo = tmpwo.Substring(0, 2) + (Convert.ToInt64(tmpwo.Substring(2)) + 1);
                        }
                    }

                    //保存工单
                    string wo = tmpwo;
                    for (int i = 0; i < count; i++)
                    {
                        // Single orders use tmpwo as it is; bulk orders get suffixes such as
                        // AB1006_1, AB1006_2 and AB1006_3.
                        if (IsGangong)
                        {
                            wo = string.Format("{0}_{1}", tmpwo, (i + 1).ToString());
                        }

                        // The posted 保修类型, 服务类别 and 服务方式 fill both the "0" columns and the plain
                        // columns. 要求服务时间 also fills 预约上门时间, and 工单性质 is always 1.
                        strSql = @"INSERT INTO SGD_工单信息(工单号,用户,用户机器,工单类别,SubID,保修类型0,服务类别0,服务方式0,保修类型,服务类别,服务方式,工单性质,信息来源,系统单号,商场报单号,反映情况,要求服务时间,预约上门时间,接单时间,接单人,接单人编号,CorpID)
VALUES(@工单号,@用户,@用户机器,@工单类别,@SubID,@保修类型0,@服务类别0,@服务方式0,@保修类型0,@服务类别0,@服务方式0,1,@信息来源,@系统单号,@商场报单号,@反映情况,@要求服务时间,@要求服务时间,@接单时间,@接单人,@接单人编号,@CorpID)";
                        // Order i in bulk mode links to the i-th new device. Otherwise it links to
                        // dqId, which is either the posted 电器ID or the single device just
                        // inserted.
                        SqlParameter[] pars3 ={
                                                new SqlParameter("@工单号",wo),
                                                new SqlParameter("@用户",userId),
                                                new SqlParameter("@用户机器",IsGangong && i < dqIdList.Count?dqIdList[i]:dqId),
                                                new SqlParameter("@工单类别",Request.Form["工单类别"]),
                                                new SqlParameter("@SubID",Request.Form["SubID"]),
                                                new SqlParameter("@保修类型0",Request.Form["保修类型"]),
                                                new SqlParameter("@服务类别0",Request.Form["服务类别"]),
                                                new SqlParameter("@服务方式0",Request.Form["服务方式"]),
                                                new SqlParameter("@信息来源",Request.Form["信息来源"]),
                                                new SqlParameter("@系统单号",Request.Form["系统单号"]),
                                                new SqlParameter("@商场报单号",Request.Form["商场报单号"]),
                                                new SqlParameter("@反映情况",Request.Form["反映情况"]),
                                                new SqlParameter("@要求服务时间",Request.Form["要求服务时间"]),
                                                new SqlParameter("@接单时间",DateTime.Now),
                                                new SqlParameter("@接单人",RealName),
                                                new SqlParameter("@接单人编号",UserID),
                                                new SqlParameter("@CorpID",CorpID)
                                            };
                        result = dbo.ExecSqlCommandForAffectRow(strSql, pars3) > 0;
                        if (!result) break;
                    }
                }
            }

            // Commit only after the customer, device and order steps all report success.
            if (result)
            {
                dbo.CommitTrans();
            }
            else
            {
                dbo.RollTrans();
                strErr = dbo.GetLastErrorMsg();
            }
        }
        catch (Exception ex)
        {
            // Any exception, such as a parse error on 台数, also rolls back, and the full exception
            // text becomes the returned error.
            dbo.RollTrans();
            result = false;
            strErr = ex.ToString();
        }

        dbo.Dispose();
        return strErr;
    }

    /// <summary>
    /// Saves only the customer, without a transaction. A new customer's ID is returned on success,
    /// an update returns an empty string on success, and either failure returns the error text
    /// instead.
    /// </summary>
    private string saveuser()
    {
        string strErr = string.Empty;
        bool result = true;
        string strSql = string.Empty;
        DbOperator dbo = DbBridge.GetDbOperator(Common.DataSqlConnStr);
        try
        {
            string userId = Request.Form["用户ID"];
            if (string.IsNullOrEmpty(userId))
            {
                userId = dbo.GetNewID(CorpID + "0", "SBI_用户信息", "ID", 9, "CorpID=" + CorpID);
                strSql = @"INSERT INTO SBI_用户信息(ID,姓名,用户类别,电话1,电话2,电话3,电话4,省,市,区县,乡镇,村,住址,交通距离,登记时间,登记人,UserID,CorpID)
VALUES(@ID,@姓名,1,@电话1,@电话2,@电话3,@电话4,@省,@市,@区县,@乡镇,@村,@住址,@交通距离,@登记时间,@登记人,@UserID,@CorpID)";
                SqlParameter[] pars0 ={
                                        new SqlParameter("@ID",userId),
                                        new SqlParameter("@姓名",Request.Form["姓名"]),
                                        new SqlParameter("@电话1",Request.Form["电话1"]),
                                        new SqlParameter("@电话2",Request.Form["电话2"]),
                                        new SqlParameter("@电话3",Request.Form["电话3"]),
                                        new SqlParameter("@电话4",Request.Form["电话4"]),
                                        new SqlParameter("@省",Request.Form["省"]),
                                        new SqlParameter("@市",Request.Form["市"]),
                                        new SqlParameter("@区县",Request.Form["区县"]),
                                        new SqlParameter("@乡镇",Request.Form["乡镇"]),
                                        new SqlParameter("@村",Request.Form["村"]),
                                        new SqlParameter("@住址",Request.Form["住址"]),
                                        new SqlParameter("@交通距离",Request.Form["交通距离"]),
                                        new SqlParameter("@登记时间",DateTime.Now),
                                        new SqlParameter("@登记人",RealName),
                                        new SqlParameter("@UserID",UserID),
                                        new SqlParameter("@CorpID",CorpID)
                                    };

                result = dbo.ExecSqlCommandForAffectRow(strSql, pars0) > 0;
                // Returning the new ID lets the caller fill 用户ID, so a later submit updates this
                // customer instead of inserting another one.
                strErr = userId;
            }
            else
            {
                // Unlike submit, this update matches on ID alone and changes only 电话2 to 电话4.
                strSql = "UPDATE SBI_用户信息 SET 电话2=@电话2,电话3=@电话3,电话4=@电话4 WHERE ID=@ID";
                SqlParameter[] pars11 ={
                                        new SqlParameter("@电话2",Request.Form["电话2"]),
                                        new SqlParameter("@电话3",Request.Form["电话3"]),
                                        new SqlParameter("@电话4",Request.Form["电话4"]),
                                        new SqlParameter("@ID",userId)
                                    };
                result = dbo.ExecSqlCommandForAffectRow(strSql, pars11) > 0;
            }
            // On failure the error message replaces any new ID that was stored in strErr.
            if (!result)
            {
                strErr = dbo.GetLastErrorMsg();
            }
        }
        catch(Exception ex)
        {
            result = false;
            strErr = ex.ToString();
        }

        dbo.Dispose();
        return strErr;
    }

    private string getSubID()
    {
        // Matches a brand inside the comma-separated 品牌 column: the whole value, at the start, at
        // the end, or in the middle. For 品牌 "3,7,12", brand 7 matches through ',7,', 3 through
        // '3,%' and 12 through '%,12', while 1 matches nothing.
        return StaticSqlDbOperator.GetDataList(Common.DataSqlConnStr, string.Format("SELECT ID,名称 FROM ZZ_SubUnit WHERE CorpID={0} AND (品牌='{1}' OR 品牌 LIKE '{1},%' OR 品牌 LIKE '%,{1}' OR CHARINDEX(',{1},',品牌)>0)", CorpID, SqlText(this.Request.QueryString["brand"])));
    }

    //数字ID，非数字时返回NULL
    private static string SqlId(string value)
    {
        // Returns the text unchanged only when every character is a digit 0 to 9. For example,
        // "123" stays "123", while "", null, "-5" and "12a" all become NULL.
        if (string.IsNullOrEmpty(value))
        {
            return "NULL";
        }
        // A minus sign, a space or a decimal point fails this digit check, so negative and decimal
        // values also become NULL.
        foreach (char ch in value)
        {
            if (ch < '0' || ch > '9')
            {
                return "NULL";
            }
        }
        return value;
    }

    //SQL字符串转义
    private static string SqlText(string value)
    {
        // Doubles each single quote for use inside a '...' literal, so O'Neil becomes O''Neil, and
        // null becomes an empty string.
        return value == null ? "" : value.Replace("'", "''");
    }
}
