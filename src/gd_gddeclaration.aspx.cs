/*
 * Renders a work order's details with its declaration location and service sub-unit, and handles
 * the AJAX calls and the submit behind that form. Page_Load dispatches on the "act" query value:
 * the "gettown", "getvillage" and "getSubID" calls return option lists for cascading selects,
 * "submit" saves the declaration, and any other value renders the form through init. init sets the
 * hidden IsOldUser field to tell submit whether the user's 报单 location is already stored. submit
 * runs its updates in one transaction and returns an empty string on success or the error text
 * otherwise.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Data.SqlClient;
using QUALARA.Components.Database;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin;

public partial class gd_gddeclaration : BasePage, IRequiresSessionState
{
    /// <summary>
    /// Filled by init with the 电器品牌 value of the order's appliance; the same value filters the
    /// sub-unit list in init.
    /// </summary>
    protected HtmlInputHidden brand;

    protected HtmlInputText 工单号;
    protected HtmlInputText 工单类别;
    protected HtmlInputText 保修类型;
    protected HtmlInputText 服务类别;
    protected HtmlInputText 服务方式;
    protected HtmlInputText 接单时间;
    protected HtmlInputText 用户姓名;
    protected HtmlInputText 用户电话;
    protected HtmlInputText 用户地址;
    protected HtmlInputText 电器名称;
    protected HtmlInputText 电器型号;
    protected HtmlInputText 工程师;
    protected HtmlInputHidden 工程师编号;
    protected HtmlInputText 反映情况;
    protected HtmlInputText 派单时间;
    protected HtmlInputText 收费金额;

    protected HtmlInputText 措施类别;

    protected HtmlInputText 录单人;
    protected HtmlInputText 录单时间;
    protected HtmlInputText 回访时间;
    protected HtmlInputText 备注;
    protected HtmlInputHidden 用户;

    /// <summary>
    /// "1" when the user already has a 报单区县 stored and "0" otherwise; submit reads the posted value
    /// to decide whether to write the location fields.
    /// </summary>
    protected HtmlInputHidden IsOldUser;

    protected HtmlSelect 区县;
    protected HtmlSelect 乡镇;
    protected HtmlSelect 村;
    protected HtmlInputText 交通距离;

    protected HtmlSelect SubID;

    protected Literal ltPartUsed;

    /// <summary>
    /// Each AJAX branch writes its text and ends the response, so no page markup is rendered for
    /// it; a missing or unknown act falls to init.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string act = Request.QueryString["act"];
        switch (act)
        {
            case "submit":

                Response.Write(submit());
                // Response.End stops processing so the page's HTML is not appended after the
                // returned text.
                Response.End();
                break;
            case "gettown":

                Response.Write(gettown());
                Response.End();
                break;
            case "getvillage":

                Response.Write(getvillage());
                Response.End();
                break;
            //获取子公司
            case "getSubID":
                Response.Write(getSubID());
                Response.End();
                break;
            default:
                init();
                break;
        }

    }

    private void init()
    {
        DbOperator op = DbBridge.GetDbOperator(Common.DataSqlConnStr);
        string gid =Request.QueryString["gid"];
        // The subqueries turn stored IDs into display text through lookup tables on LS_EAF; the
        // "2"-suffixed columns hold that text while the unsuffixed ones keep the raw IDs. The
        // phone column joins 电话1 to 电话4 with commas, with ISNULL turning missing phones 2 to 4
        // into empty text, so only 电话1 = 123 gives "123,,,".
        DataRow dr = op.ExecSqlForDataRow(string.Format(@"SELECT 工单类别,保修类型,服务类别,服务方式
,(SELECT 工单类别 FROM LS_EAF.shfw_eaf.dbo.SBI_工单类别 WHERE ID=TW.工单类别) AS 工单类别2
,(SELECT 保修类型 FROM LS_EAF.shfw_eaf.dbo.SBI_保修类型 WHERE ID=TW.保修类型) AS 保修类型2
,(SELECT 服务类别 FROM LS_EAF.shfw_eaf.dbo.SBI_服务类别 WHERE ID=TW.服务类别) AS 服务类别2
,(SELECT 服务方式 FROM LS_EAF.shfw_eaf.dbo.SBI_服务方式 WHERE ID=TW.服务方式) AS 服务方式2
,(SELECT 姓名 FROM SBI_用户信息 WHERE ID=TW.用户) AS 用户姓名
,(SELECT (电话1+','+ISNULL(电话2,'')+','+ISNULL(电话3,'')+','+ISNULL(电话4,'')) FROM SBI_用户信息 WHERE ID=TW.用户) AS 用户电话
,(SELECT ((SELECT DistrictName FROM LS_EAF.shfw_eaf.dbo.COD_District WHERE DistrictID=T.区县)+ISNULL((SELECT TownName FROM LS_EAF.shfw_eaf.dbo.COD_Town WHERE TownID=T.乡镇),'')+ISNULL((SELECT VillageName FROM LS_EAF.shfw_eaf.dbo.COD_Village WHERE VillageID=T.村),'')+ISNULL(住址,'')) FROM SBI_用户信息 T WHERE ID= TW.用户) AS 用户地址
,(SELECT ((SELECT 电器品牌 FROM LS_EAF.shfw_eaf.dbo.SBI_电器品牌 WHERE ID=T.电器品牌)+(SELECT 电器名称 FROM LS_EAF.shfw_eaf.dbo.SBI_电器名称 WHERE ID=T.电器名称)) FROM SBI_用户电器信息 T WHERE ID =TW.用户机器) AS 电器名称
,(SELECT (SELECT 电器型号 FROM LS_EAF.shfw_eaf.dbo.SBI_电器型号 WHERE ID=T.电器型号) FROM SBI_用户电器信息 T WHERE ID =TW.用户机器) AS 电器型号 
,用户,用户机器,反映情况,工程师编号,工程师,接单人,接单时间,派单时间
,(SELECT 措施类别 FROM LS_EAF.shfw_eaf.dbo.SBI_措施类别 WHERE ID=TW.措施类别) AS 措施类别
,收费金额,完成时间,录单人,录单时间,备注,回访时间 FROM SGD_工单信息 TW WHERE 工单号='{0}'",SqlText(gid)));
        // The order number shown is the gid from the query string, not a column of the row.
        工单号.Value = gid;
        工单类别.Value = dr["工单类别2"].ToString();
        保修类型.Value = dr["保修类型2"].ToString();
        服务类别.Value = dr["服务类别2"].ToString();
        服务方式.Value = dr["服务方式2"].ToString();
        用户姓名.Value = dr["用户姓名"].ToString();
        用户电话.Value = dr["用户电话"].ToString();
        用户地址.Value = dr["用户地址"].ToString();
        电器名称.Value = dr["电器名称"].ToString();
        电器型号.Value = dr["电器型号"].ToString();
        收费金额.Value = dr["收费金额"].ToString();
        接单时间.Value = dr["接单时间"].ToString();
        派单时间.Value = dr["派单时间"].ToString();
        工程师编号.Value = dr["工程师编号"].ToString();
        工程师.Value = dr["工程师"].ToString();
        录单人.Value = dr["录单人"].ToString();
        措施类别.Value = dr["措施类别"].ToString();
        回访时间.Value = dr["回访时间"].ToString();
        录单时间.Value = dr["录单时间"].ToString();
        反映情况.Value = dr["反映情况"].ToString();
        备注.Value = dr["备注"].ToString();
        用户.Value = dr["用户"].ToString();
        
        // The brand is read from the appliance record named by the order's 用户机器.
        string _brand = op.ExecuteScalarForNotNull(string.Format("SELECT 电器品牌 FROM SBI_用户电器信息 WHERE ID={0}",dr["用户机器"]));
        brand.Value =_brand;
        // A second operator on the common database serves the district, town and village lookups.
        DbOperator opCommon = DbBridge.GetDbOperator(Common.EACommonConnStr);
        // 获取区县或者用户登录企业对应的详细县名
        DataRow drUser = op.ExecSqlForDataRow(string.Format(@"SELECT 区县,乡镇,村,报单区县,报单乡镇,报单村,报单距离 FROM SBI_用户信息 WHERE ID={0}",dr["用户"]));
        // An empty 报单区县 means no declaration location is stored yet, so editable selects are built
        // from the user's address; otherwise the stored location is shown locked.
        if (string.IsNullOrEmpty(drUser["报单区县"].ToString()))
        {
            DataRow drge = opCommon.ExecSqlForDataRow(string.Format(@"SELECT Province,City,County AS DistrictID,(SELECT DistrictName FROM COD_District WHERE DistrictID=T.County) AS DistrictName FROM ZZ_Unit T WHERE ID={0}", CorpID));
            // When SYS_ServiceDistrictID is empty, only the corporation's own county from ZZ_Unit
            // is offered. Otherwise the value is used inside IN(...): "101,102" binds two
            // districts, and a blank "请选择" option is put first.
            string serviceDistrictID = CorpCache.Get(CorpID).GetConfig("SYS_ServiceDistrictID");
            if (string.IsNullOrEmpty(serviceDistrictID))
            {
                区县.Items.Insert(0, new ListItem(drge["DistrictName"].ToString(), drge["DistrictID"].ToString()));
            }
            else
            {
                DataTable dtb = opCommon.ExecSqlForTable(string.Format("SELECT DistrictID AS ID,DistrictName AS Name FROM COD_District WHERE DistrictID IN({0}) ORDER BY Sort", serviceDistrictID));
                区县.DataTextField = "Name";
                区县.DataValueField = "ID";
                区县.DataSource = dtb;
                区县.DataBind();
                区县.Items.Insert(0, new ListItem("请选择", ""));
            }
            // Value is set after binding so it picks the user's district among the bound options.
            区县.Value = drUser["区县"].ToString();
            // Towns are always loaded for the user's district; villages are loaded only when a
            // town is selected.
            DataTable dtt = opCommon.ExecSqlForTable(string.Format("SELECT TownID AS ID,TownName AS Name FROM COD_Town WHERE DistrictID={0} ORDER BY Sort", drUser["区县"].ToString()));
            乡镇.DataTextField = "Name";
            乡镇.DataValueField = "ID";
            乡镇.DataSource = dtt;
            乡镇.DataBind();
            乡镇.Items.Insert(0, new ListItem("请选择", ""));
            乡镇.Value = drUser["乡镇"].ToString();
            if (!string.IsNullOrEmpty(乡镇.Value))
            {
                DataTable dtv = opCommon.ExecSqlForTable(string.Format("SELECT VillageID AS ID,VillageName AS Name FROM COD_Village WHERE TownID={0} ORDER BY Sort", 乡镇.Value));
                村.DataTextField = "Name";
                村.DataValueField = "ID";
                村.DataSource = dtv;
                村.DataBind();
                村.Items.Insert(0, new ListItem("请选择", ""));
                村.Value = drUser["村"].ToString();
            }
            // Marks the user as new so submit writes the location chosen on the form.
            IsOldUser.Value = "0";
        }
        else
        {
            // Each select gets only the single stored item and is then disabled; disabled inputs
            // are not included in a form post, so submit relies on IsOldUser to skip rewriting
            // them.
            DataRow drd = opCommon.ExecSqlForDataRow(string.Format("SELECT DistrictID AS ID,DistrictName AS Name FROM COD_District WHERE DistrictID={0} ", drUser["报单区县"]));
            区县.Items.Insert(0, new ListItem(drd["Name"].ToString(), drd["ID"].ToString()));
            区县.Value = drUser["报单区县"].ToString();
            if (!string.IsNullOrEmpty(drUser["报单乡镇"].ToString()))
            {
                DataRow drt = opCommon.ExecSqlForDataRow(string.Format("SELECT TownID AS ID,TownName AS Name FROM COD_Town WHERE TownID={0} ", drUser["报单乡镇"]));
                乡镇.Items.Insert(0, new ListItem(drt["Name"].ToString(), drt["ID"].ToString()));
                乡镇.Value = drUser["报单乡镇"].ToString();
                if (!string.IsNullOrEmpty(drUser["报单村"].ToString()))
                {
                    DataRow drv = opCommon.ExecSqlForDataRow(string.Format("SELECT VillageID AS ID,VillageName AS Name FROM COD_Village WHERE VillageID={0}", drUser["报单村"]));
                    村.Items.Insert(0, new ListItem(drv["Name"].ToString(), drv["ID"].ToString()));
                    村.Value = drUser["报单村"].ToString();
                }
            }
            交通距离.Value = drUser["报单距离"].ToString();
            区县.Disabled = true;
            乡镇.Disabled = true;
            村.Disabled = true;
            交通距离.Disabled = true;
            IsOldUser.Value = "1";
        }
        // The common-database operator is no longer needed; op stays open for the sub-unit
        // queries.
        opCommon.Dispose();

        //加载服务商
        string subID = op.ExecuteScalarForNotNull(string.Format("SELECT T.子公司 FROM SGD_工单配件使用 T LEFT JOIN SCK_备件库存状况 T1 ON T.备件=T1.备件 AND T.备件批次=T1.备件批次 WHERE CorpID={0} AND 工单号='{1}'",CorpID,SqlText(gid)));
        if (!string.IsNullOrEmpty(subID))
        {
            DataTable dt = op.ExecSqlForTable(string.Format("SELECT ID,名称 AS Name FROM ZZ_SubUnit WHERE ID={0}",subID));
            if (dt != null && dt.Rows.Count > 0)
            {
                SubID.DataTextField = "Name";
                SubID.DataValueField = "ID";
                SubID.DataSource = dt;
                SubID.DataBind();
                SubID.Disabled = true;
            }
        }
        else
        {
            // Matches brand within the comma-separated 品牌 list as the whole value, the first, the
            // last or a middle entry: brand 5 matches "5", "5,8", "3,5" and "3,5,8". 服务区域 must
            // contain ",d" plus the district or ",t" plus the town with commas on both sides, such
            // as ",d12,".
            DataTable dt = op.ExecSqlForTable(string.Format("SELECT ID,名称 AS Name FROM ZZ_SubUnit WHERE CorpID={0} AND (品牌='{1}' OR 品牌 LIKE '{1},%' OR 品牌 LIKE '%,{1}' OR CHARINDEX(',{1},',品牌)>0) AND (CHARINDEX(',d{2},',服务区域)>0 OR CHARINDEX(',t{3},',服务区域)>0)", CorpID, _brand, 区县.Value, 乡镇.Value));
            if (dt != null && dt.Rows.Count > 0)
            {
                SubID.DataTextField = "Name";
                SubID.DataValueField = "ID";
                SubID.DataSource = dt;
                SubID.DataBind();
                SubID.Items.Insert(0, new ListItem("请选择", ""));
            }
        }

        // Embeds the parts-used grid for this order in a fixed-height iframe.
        ltPartUsed.Text = string.Format("<iframe src=\"/hdgrid/hdqrid.aspx?fc=GD_PartUsedQuery&bb=0&gid={0}\" allowTransparency=\"true\" marginwidth=\"0\" marginheight=\"0\" frameborder=\"0\" style=\"height:120px;width:100%;overflow:hidden;\" scrolling=\"auto\"></iframe>", gid);

        op.Dispose();
    }

    //获取子公司
    private string getSubID()
    {
        string connStr = Common.DataSqlConnStr;
        string sql = "SELECT ID,名称 FROM ZZ_SubUnit WHERE CorpID={0} AND (品牌='{1}' OR 品牌 LIKE '{1},%' OR 品牌 LIKE '%,{1}' OR CHARINDEX(',{1},',品牌)>0) AND (CHARINDEX(',d{2},',服务区域)>0 OR CHARINDEX(',t{3},',服务区域)>0)";
        object[] sqlParams = { CorpID, SqlText(Request.QueryString["brand"]),SqlText(Request.QueryString["district"]),SqlText(Request.QueryString["town"]) };
        return StaticSqlDbOperator.GetDataList(connStr, string.Format(sql,sqlParams));
    }

    // 获取城镇
    private string gettown()
    {
        // Returns towns of the given county with their 交通距离, in Sort order.
        return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format("SELECT TownID,TownName,交通距离 FROM COD_Town WHERE DistrictID='{0}' ORDER BY Sort", SqlText(Request.QueryString["countyid"])));
    }

    // 获取村
    private string getvillage()
    {
        // Returns villages of the given town with their 交通距离, in Sort order.
        return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format("SELECT VillageID,VillageName,交通距离 FROM COD_Village WHERE TownID='{0}' ORDER BY Sort", SqlText(Request.QueryString["townid"])));
    }

    private string submit()
    {
        bool isSuccess = true;
        string msg="";
        string sql="";
        DbOperator op = DbBridge.GetDbOperator(Common.DataSqlConnStr);

        try
        {

            // Both updates share this transaction, so the location update is rolled back if the
            // order update fails.
            op.BeginTrans();

            // The loop body runs at most once; break jumps straight to the commit or rollback
            // decision.
            while (isSuccess)
            {
                //根据是否是新客户进行操作
                if(Request.Form["IsOldUser"]!="1")
                {
                    sql="UPDATE SBI_用户信息 SET 报单区县=@报单区县,报单乡镇=@报单乡镇,报单村=@报单村,报单距离=@报单距离 WHERE ID=@用户";
                    SqlParameter[] p=
                    {
                        new SqlParameter("@报单区县",Request.Form["报单区县"]),
                        new SqlParameter("@报单乡镇",Request.Form["报单乡镇"]),
                        new SqlParameter("@报单村",Request.Form["报单村"]),
                        new SqlParameter("@报单距离",Request.Form["报单距离"]),
                        new SqlParameter("@用户",Request.Form["用户"])
                    };
                    // Zero affected rows, such as an unknown 用户 ID, counts as failure and leads to
                    // rollback.
                    isSuccess = (op.ExecSqlCommandForAffectRow(sql,p)>0);
                    if(!isSuccess){break;}
                }
                //更新工单报单状态
                sql ="UPDATE SGD_工单信息 SET 是否报单=1,SubID=@SubID WHERE 工单号=@工单号";
                SqlParameter[] orderParams=
                {
                    new SqlParameter("@工单号",(object)Request.Form["工单号"] ?? ""),
                    new SqlParameter("@SubID",string.IsNullOrEmpty(Request.Form["SubID"])?(object)DBNull.Value:Request.Form["SubID"])
                };
                isSuccess = (op.ExecSqlCommandForAffectRow(sql,orderParams)>0);
                if(isSuccess){break;}

                break;
            }
            if (isSuccess)
            {
                op.CommitTrans();
            }
            else
            {
                // The message comes from the operator's last error, and the transaction is undone.
                msg = op.GetLastErrorMsg();
                op.RollTrans();
            }
        }
        catch(Exception e)
        {
            // The full exception text, stack included, becomes the returned message.
            msg = e.ToString();
            op.RollTrans();
            isSuccess = false;
        }
        op.Dispose(); 
        // An empty string tells the caller the save succeeded; any other text is the error.
        if (isSuccess)
        {
            return "";
        }
        else
        {
            return msg;
        }
    }

    // 转义SQL字符串中的单引号
    private static string SqlText(string value)
    {
        // Doubles each single quote so the value stays inside a quoted SQL literal: a'b becomes
        // a''b. null is returned as null, which string.Format writes as empty text.
        return value == null ? null : value.Replace("'", "''");
    }
}
