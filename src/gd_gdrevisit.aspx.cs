/*
 * Renders and saves a customer follow-up visit for one service work order. A normal request runs
 * init, which loads the order named by the gid query value and fills the read-only inputs. It also
 * finds other status-10 orders of the same user and appliance that can be visited together, totals
 * the charges and builds the visit question markup. With act=submit, submit inserts the visit and
 * its answers, updates every covered order, may split multi-machine orders and may record an
 * incentive with a task notice, all in one transaction. The hidden gdids value set by init is
 * posted back and widens that update.
 */
#region using ...
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using QUALARA.AjaxPro;
using System.Text;
using System.Data.SqlClient;
using QUALARA.Components.Database;
using QUALARA.Components.Utility;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin;
#endregion

public partial class gd_gdrevisit : BasePage
{
    #region 属性
    /// <summary>
    /// Typed view of the request profile, cast from Context.Profile to DefaultProfile.
    /// </summary>
    protected global::System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    /// <summary>
    /// Exposes the HttpApplication that is handling the current request.
    /// </summary>
    protected global::System.Web.HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }
    /// <summary>
    /// 工单列表
    /// </summary>
    protected global::System.Web.UI.WebControls.Literal ltWOList;
    /// <summary>
    /// 多工单dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden dqids;
    /// <summary>
    /// 多工单id
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden gdids;
    /// <summary>
    /// 工单号dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 工单号;
    /// <summary>
    /// 用户姓名dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 用户姓名;
    /// <summary>
    /// 用户电话dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 用户电话;
    /// <summary>
    /// 用户地址dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 用户地址;
    /// <summary>
    /// 工单类别dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 工单类别;
    /// <summary>
    /// 保修类型dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 保修类型;
    /// <summary>
    /// 服务类别dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 服务类别;
    /// <summary>
    /// 服务方式dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 服务方式;
    /// <summary>
    /// 电器名称dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 电器名称;
    /// <summary>
    /// 电器型号dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 电器型号;
    /// <summary>
    /// 接单时间dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 接单时间;
    /// <summary>
    /// 派单时间dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 派单时间;
    /// <summary>
    /// 安装材料金额dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 安装材料金额;
    /// <summary>
    /// 加管收费金额dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 加管收费金额;
    /// <summary>
    /// 维修收费金额dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 维修收费金额;
    /// <summary>
    /// 其他收费金额dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 其他收费金额;
    /// <summary>
    /// 总收费金额dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 总收费金额;
    /// <summary>
    /// 工程师dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 工程师;
    /// <summary>
    /// 工程师编号dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden 工程师编号;
    /// <summary>
    /// 措施类别dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 措施类别;
    /// <summary>
    /// 结单时间dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlInputText 结单时间;
    /// <summary>
    /// 回访开场白
    /// </summary>
    protected global::System.Web.UI.WebControls.Literal ltOpeningWords;
    /// <summary>
    /// 回访项目
    /// </summary>
    protected global::System.Web.UI.WebControls.Literal ltReVisitItems;
    /// <summary>
    /// 回访结果dom
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlSelect 回访结果;
    #endregion

    #region Page_Load
    //页面加载事件
    protected void Page_Load(object sender, EventArgs e)
    {
        // The act query value picks the mode: submit answers with plain text, and any other value
        // (including none) renders the page.
        string act = Request.QueryString["act"];
        switch (act)
        {
            case "submit":
                // The response body is only the string from submit: the new ID on success, or an
                // error message.
                Response.Write(submit());
                // Ends the response here so no page markup is added after the submit result.
                Response.End();
                break;
            default:
                // Page render path: fills the form from the database.
                init();
                break;
        }
    }
    private void init()
    {
        // Two connections are used: dbc on EACommonConnStr (configuration, parts, results) and
        // ldbc on DataSqlConnStr (orders, users, appliances); queries below are sent to whichever
        // holds their tables.
        DbOperator dbc = DbBridge.GetDbOperator(Common.EACommonConnStr), ldbc = DbBridge.GetDbOperator(Common.DataSqlConnStr);
        // gid is the order number being visited; it is quoted into SQL through SqlStr.
        string gid = Request.QueryString["gid"];
        //初始化输入框
        DataRow dr = ldbc.ExecSqlForDataRow(string.Format(@"SELECT 工单类别,保修类型,服务类别,服务方式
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
,收费金额,其他收费金额,完成时间,录单人,录单时间,备注 FROM SGD_工单信息 TW WHERE 工单号='{0}'", SqlStr(gid)));
        // Display fields come from the name columns (the "2" suffixes), while the raw ID columns
        // are kept in dr for the lookups further down.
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
        接单时间.Value = dr["接单时间"].ToString();
        派单时间.Value = dr["派单时间"].ToString();
        工程师编号.Value = dr["工程师编号"].ToString();
        工程师.Value = dr["工程师"].ToString();
        // The close-time box is filled from the 录单时间 column.
        结单时间.Value = dr["录单时间"].ToString();
        措施类别.Value = dr["措施类别"].ToString();
        //初始化多工单选择
        string 用户机器 = dr["用户机器"].ToString();
        // Loads the category, name and brand IDs of this order's appliance; they drive the
        // related-order search and the visit item lookup.
        DataRow EqDr = ldbc.ExecSqlForDataRow(string.Format("SELECT 电器类别,电器名称,电器品牌 FROM SBI_用户电器信息 WHERE ID={0}", 用户机器));
        // Collects the numbers of other orders in status 10 for the same user and warranty type,
        // excluding gid, whose appliance is one of this user's with the same name and brand; the
        // result is used as a comma-separated list.
        string ids = ldbc.GetDataList(string.Format("SELECT 工单号 FROM SGD_工单信息 WHERE 工单状态=10 AND 用户={1} AND 保修类型={2} AND 工单号<>'{0}' AND 用户机器 IN(SELECT ID FROM SBI_用户电器信息 WHERE 用户={1} AND 电器名称={3} AND 电器品牌={4})", SqlStr(gid), dr["用户"], dr["保修类型"], EqDr["电器名称"], EqDr["电器品牌"]));
        // Only when related orders exist is the grid shown and their numbers stored for submit to
        // update as well.
        if (!string.IsNullOrEmpty(ids))
        {
            // The grid gets a quoted list of this order plus the related ones, URL-encoded; e.g.
            // gid G1 and ids "G2,G3" give 'G1','G2','G3'.
            ltWOList.Text = string.Format(@"<iframe src=""/hdgrid/hdgrid.aspx?fc=GD_WOReVisit_Same&gid={0}&gdids={1}"" allowTransparency=""true"" marginwidth=""0"" marginheight=""0"" frameborder=""0"" style=""height:120px;width:100%;overflow:hidden;"" scrolling=""auto""></iframe>", gid, HttpUtility.UrlEncode(string.Format(@"'{0}','{1}'", gid, ids.Replace(",", "','"))));
            gdids.Value = ids;
        }
        #region 初始化金额
        // A single order uses its own amounts; with related orders every amount is summed over the
        // whole set.
        if (string.IsNullOrEmpty(ids))
        {
            // Installation material is the sum of quantity times retail price over this order's
            // parts whose 备件类别 is 2, limited to the current company.
            安装材料金额.Value = dbc.ExecuteScalarForNotNull(string.Format("SELECT SUM(T.数量*T.零售单价) FROM SGD_工单配件使用 T INNER JOIN SBI_备件信息 T1 ON T1.CorpID={0} AND T.备件=T1.ID WHERE T.工单号='{1}' AND T1.备件类别=2", CorpID, SqlStr(gid))).TrimEnd0();
            加管收费金额.Value = dbc.ExecuteScalarForNotNull(string.Format("SELECT SUM(加管金额) FROM SGD_空调加管登记 WHERE CorpID={0} AND 工单号='{1}'", CorpID, SqlStr(gid))).TrimEnd0();
            // Repair and other charges come straight from the order row read earlier.
            维修收费金额.Value = dr["收费金额"].ToString().TrimEnd0();
            其他收费金额.Value = dr["其他收费金额"].ToString().TrimEnd0();
        }
        else
        {
            // Builds the IN list body: gid and ids "G2,G3" give 'G1','G2','G3'.
            string whr = string.Format(@"'{0}','{1}'", SqlStr(gid), ids.Replace(",", "','"));
            安装材料金额.Value = dbc.ExecuteScalarForNotNull(string.Format("SELECT SUM(T.数量*T.零售单价) FROM SGD_工单配件使用 T INNER JOIN SBI_备件信息 T1 ON T1.CorpID={0} AND T.备件=T1.ID WHERE T.工单号 IN({1}) AND T1.备件类别=2", CorpID, whr)).TrimEnd0();
            加管收费金额.Value = dbc.ExecuteScalarForNotNull(string.Format("SELECT SUM(加管金额) FROM SGD_空调加管登记 WHERE 工单号 IN({0})", whr)).TrimEnd0();
            // ISNULL makes an order with no charge count as zero instead of dropping out of the
            // sum.
            维修收费金额.Value = ldbc.ExecuteScalarForNotNull(string.Format("SELECT SUM(ISNULL(收费金额,0)) FROM SGD_工单信息 WHERE 工单号 IN({0})", whr)).TrimEnd0();
            其他收费金额.Value = ldbc.ExecuteScalarForNotNull(string.Format("SELECT SUM(ISNULL(其他收费金额,0)) FROM SGD_工单信息 WHERE 工单号 IN({0})", whr)).TrimEnd0();
        }
        // Empty amounts count as 0 and the total is rounded to 2 places; e.g. 10.5, empty, 20 and
        // 3 give 33.5.
        总收费金额.Value = Math.Round(
            Convert.ToDouble(string.IsNullOrEmpty(安装材料金额.Value) ? "0" : 安装材料金额.Value) +
            Convert.ToDouble(string.IsNullOrEmpty(加管收费金额.Value) ? "0" : 加管收费金额.Value) +
            Convert.ToDouble(string.IsNullOrEmpty(维修收费金额.Value) ? "0" : 维修收费金额.Value) +
            Convert.ToDouble(string.IsNullOrEmpty(其他收费金额.Value) ? "0" : 其他收费金额.Value)
            , 2).ToString();
        #endregion
        //开场白
        ltOpeningWords.Text = CorpCache.Get(CorpID).GetConfig("GD_ReVisitOpeningWords");
        //初始化项目
        string ctgid;//类别组合ID
        // Finds the visit item combination for this company matching warranty and service type; a
        // NULL appliance category, name or brand acts as a wildcard, and because SQL Server sorts
        // NULLs last in DESC order, combinations naming a specific category, then name, then brand
        // are taken first.
        ctgid = dbc.ExecuteScalarForNotNull(string.Format("SELECT ID FROM SBI_工单回访类别组合 WHERE f=1 AND CorpID={5} AND 保修类型={0} AND 服务类别={1} AND (电器类别 IS NULL OR 电器类别={2}) AND (电器名称 IS NULL OR 电器名称={3}) AND (电器品牌 IS NULL OR 电器品牌={4}) ORDER BY 电器类别 DESC,电器名称 DESC,电器品牌 DESC", dr["保修类型"], dr["服务类别"], EqDr["电器类别"], EqDr["电器名称"], EqDr["电器品牌"], CorpID));
        // When the company has no combination of its own, the same match is tried on the f=0 rows,
        // which are not filtered by company.
        if (string.IsNullOrEmpty(ctgid))
        {
            ctgid = dbc.ExecuteScalarForNotNull(string.Format("SELECT ID FROM SBI_工单回访类别组合 WHERE f=0 AND 保修类型={0} AND 服务类别={1} AND (电器类别 IS NULL OR 电器类别={2}) AND (电器名称 IS NULL OR 电器名称={3}) AND (电器品牌 IS NULL OR 电器品牌={4}) ORDER BY 电器类别 DESC,电器名称 DESC,电器品牌 DESC", dr["保修类型"], dr["服务类别"], EqDr["电器类别"], EqDr["电器名称"], EqDr["电器品牌"]));
        }
        // Without a matching combination no visit items are rendered.
        if (!string.IsNullOrEmpty(ctgid))
        {
            StringBuilder sry = new StringBuilder();
            DataRow[] drYh = null;
            // Enabled items of the combination in their configured order, with label, control type
            // and optional width.
            DataTable dt = dbc.ExecSqlForTable(string.Format("SELECT 回访项目,T1.项目名称,T1.控件类型,T1.控件宽度 FROM SBI_工单回访项目设置 T INNER JOIN SBI_回访项目 T1 ON T.回访项目=T1.ID WHERE 类别组合={0} AND T1.禁用=0 ORDER BY T.序号", ctgid));//项目
            // All options for every item of the combination, loaded once and then filtered in
            // memory per item with DataTable.Select.
            DataTable dee = dbc.ExecSqlForTable(string.Format("SELECT 回访项目,ID,选项值,选中隐藏项目,序号 FROM SBI_回访项目选项值 WHERE 回访项目 IN(SELECT 回访项目 FROM SBI_工单回访项目设置 WHERE 类别组合={0}) ORDER BY 序号", ctgid));//项目选项
            foreach (DataRow drx in dt.Rows)
            {
                // Control type 1 is a text box, 2 a drop-down, 3 a radio group and 4 a yes/no
                // pair; any other value renders nothing for that item.
                switch (drx["控件类型"].ToString())
                {
                    case "1"://文本框
                        // Each item wrapper carries the item ID in id, item and ct attributes; the
                        // width style is written only when 控件宽度 is not null.
                        sry.AppendFormat("<div id='item_{0}' class='item' item='{0}' ct='{1}'>{2}<input class='item_input' type='text' style='{3}' /></div>", drx["回访项目"], drx["控件类型"], drx["项目名称"], drx["控件宽度"] == DBNull.Value ? "" : "width:" + drx["控件宽度"] + "px");
                        break;
                    case "2"://下拉列表
                        sry.AppendFormat("<div id='item_{0}' class='item' item='{0}' ct='{1}'>{2}<select class='item_select'>", drx["回访项目"], drx["控件类型"], drx["项目名称"]);
                        drYh = dee.Select(string.Format("回访项目={0}", drx["回访项目"]));
                        // A blank first option keeps the drop-down unanswered until a choice is
                        // made.
                        sry.Append("<option value=''></option>");
                        foreach (DataRow yh in drYh)
                        {
                            sry.AppendFormat("<option value='{0}' onclick=\"hideOtherItem('{2}')\">{1}</option>", yh["ID"], yh["选项值"], drYh[0]["选中隐藏项目"]);
                        }
                        sry.Append("</select></div>");
                        break;
                    case "3"://单选
                        // Radio ids combine item ID and option ID (item 5, option 12 gives rd512),
                        // and sharing name rd{item} makes the options mutually exclusive.
                        sry.AppendFormat("<div id='item_{0}' class='item' item='{0}' ct='{1}'>{2}", drx["回访项目"], drx["控件类型"], drx["项目名称"]);
                        drYh = dee.Select(string.Format("回访项目={0}", drx["回访项目"]));
                        foreach (DataRow yh in drYh)
                        {
                            sry.AppendFormat("<input class='item_radio' type='radio' value='{1}' id='rd{0}{1}' name='rd{0}' onclick=\"hideOtherItem('{3}')\" /><label for='rd{0}{1}'>{2}</label>", drx["回访项目"], yh["ID"], yh["选项值"], yh["选中隐藏项目"]);
                        }
                        sry.Append("</div>");
                        break;
                    case "4"://是/否
                        // A yes/no item takes its hide lists from its first two configured
                        // options: the first belongs to yes and the second to no.
                        drYh = dee.Select(string.Format("回访项目={0}", drx["回访项目"]));
                        sry.AppendFormat("<div id='item_{0}' class='item' item='{0}' ct='{1}'>{2}", drx["回访项目"], drx["控件类型"], drx["项目名称"]);
                        // Choosing yes hides the first option's items and shows the second's; a
                        // missing option yields an empty list.
                        sry.AppendFormat("<input class='item_radio' type='radio' value='1' id='rd{0}1' name='rd{0}' onclick=\"hideOtherItem('{1}');showOtherItem('{2}')\" /><label for='rd{0}1'>是</label>", drx["回访项目"], drYh.Length > 0 ? drYh[0]["选中隐藏项目"] : "", drYh.Length > 1 ? drYh[1]["选中隐藏项目"] : "");
                        // Choosing no does the reverse, hiding the second option's items and
                        // showing the first's.
                        sry.AppendFormat("<input class='item_radio' type='radio' value='0' id='rd{0}0' name='rd{0}' onclick=\"hideOtherItem('{1}');showOtherItem('{2}')\" /><label for='rd{0}0'>否</label>", drx["回访项目"], drYh.Length > 1 ? drYh[1]["选中隐藏项目"] : "", drYh.Length > 0 ? drYh[0]["选中隐藏项目"] : "");
                        sry.Append("</div>");
                        break;
                }
            }
            // The generated markup is written into the page without encoding, so item names and
            // option values appear as stored.
            ltReVisitItems.Text = sry.ToString();
        }
        {
            //初始化下拉
            DataTable tbl = dbc.ExecSqlForTable(string.Format("SELECT ID,回访结果 AS Name FROM SBI_回访结果 WHERE 适用保内保外=2 OR 适用保内保外={0} ORDER BY 序号", dr["保修类型"]));
            回访结果.DataTextField = "Name";
            回访结果.DataValueField = "ID";
            回访结果.DataSource = tbl;
            回访结果.DataBind();
            // The blank entry is inserted after binding so it becomes the first item and nothing
            // is selected by default.
            回访结果.Items.Insert(0, new ListItem("", ""));
            //释放连接
            dbc.Dispose();
            // Both connections are released only at the end of init; an exception before this
            // point skips these calls.
            ldbc.Dispose();
        }
    }
    #endregion

    #region submit
    /// <summary>
    /// 提交保存
    /// </summary>
    private string submit()
    {
        // issucc tracks every write; any false result ends the block and leads to rollback.
        bool issucc = true;
        string msg = "", sql = "", newID = "";
        // ldbc stays null and is opened only if a machine split needs the brand setting.
        DbOperator dbc = DbBridge.GetDbOperator(Common.DataSqlConnStr), ldbc = null;
        try
        {
            dbc.BeginTrans();
            // The do/while(false) block exists so each failed step can break straight to the
            // commit-or-rollback decision.
            do
            {
                // BCharge stays true unless the visit answer for item 10 differs from the posted
                // closing charge.
                bool BCharge = true;
                newID = dbc.GetNewID(CorpID, "SGD_工单回访", "ID", 9, "CorpID=" + CorpID);
                // The visit row stores who visited and when, taken from the current user and the
                // server clock.
                sql = "INSERT INTO SGD_工单回访(ID,工单号,用户意见,回访结果,回访人编号,回访人,回访时间,CorpID)VALUES(@ID,@工单号,@用户意见,@回访结果,@回访人编号,@回访人,@回访时间,@CorpID)";
                issucc = dbc.ExecSqlCommandForAffectRow(sql, new SqlParameter("@ID", newID)
                    , new SqlParameter("@工单号", Request.Form["工单号"])
                    , new SqlParameter("@用户意见", Request.Form["用户意见"])
                    , new SqlParameter("@回访结果", Request.Form["回访结果"])
                    , new SqlParameter("@回访人编号", UserID)
                    , new SqlParameter("@回访人", RealName)
                    , new SqlParameter("@回访时间", DateTime.Now)
                    , new SqlParameter("@CorpID", CorpID)
                ) > 0;
                // The answers and order updates depend on this visit row, so nothing else runs if
                // its insert fails.
                if (!issucc) break;
                // The list form field holds a JSON array of objects with keys 回访项目 and 选项答案; a
                // missing or null key is stored as a null parameter.
                JavaScriptArray projList = (JavaScriptArray)JavaScriptDeserializer.DeserializeFromJson(Request.Form["list"], typeof(JavaScriptArray));
                foreach (JavaScriptObject jso in projList)
                {
                    sql = string.Format("INSERT INTO SGD_工单回访选项值(回访,回访项目,选项答案)VALUES(@回访,@回访项目,@选项答案)");
                    issucc = dbc.ExecSqlCommandForAffectRow(sql, new SqlParameter("@回访", newID)
                    , new SqlParameter("@回访项目", jso.Contains("回访项目") && jso["回访项目"] != null ? jso["回访项目"].ToString() : null)
                    , new SqlParameter("@选项答案", jso.Contains("选项答案") && jso["选项答案"] != null ? jso["选项答案"].ToString() : null)
                    ) > 0;
                    // This break leaves only the foreach; the check after the loop then leaves the
                    // do block.
                    if (!issucc) break;
                    // Item 10 is compared with the posted 结单收费金额; an empty answer counts as 0, so
                    // a posted 50 against answer 45 sets BCharge false.
                    if (jso.Contains("回访项目") && jso["回访项目"] != null && jso["回访项目"].ToString() == "10")
                    {
                        if (Convert.ToSingle(Request.Form["结单收费金额"]) != Convert.ToSingle(jso.Contains("选项答案") && jso["选项答案"] != null && jso["选项答案"].ToString() != "" ? jso["选项答案"].ToString() : "0"))
                        {
                            BCharge = false;
                        }
                    }
                }
                if (!issucc) break;
                {
                    // The visited order plus the related numbers posted back in gdids, e.g.
                    // "G1,G2,G3".
                    string ids = Request.Form["工单号"];
                    if (!string.IsNullOrEmpty(Request.Form["gdids"]))
                    {
                        ids += "," + Request.Form["gdids"];
                    }
                    // After quoting, "G1,G2,G3" becomes IN('G1','G2','G3'); result 1 sets 工单状态 to
                    // 12, otherwise the column is assigned to itself and unchanged, and 收费异常 is 1
                    // when BCharge is false.
                    sql = string.Format("UPDATE SGD_工单信息 SET 回访=@回访,回访结果=@回访结果,回访人编号=@回访人编号,回访人=@回访人,回访时间=@回访时间,工单状态={1},收费异常={2} WHERE 工单号 IN('{0}')", SqlStr(ids).Replace(",", "','"), Request.Form["回访结果"] == "1" ? "12" : "工单状态", BCharge ? "0" : "1");
                    issucc = dbc.ExecSqlCommandForAffectRow(sql, new SqlParameter("@回访", newID)
                        , new SqlParameter("@回访结果", Request.Form["回访结果"])
                        , new SqlParameter("@回访人编号", UserID)
                        , new SqlParameter("@回访人", RealName)
                        , new SqlParameter("@回访时间", DateTime.Now)
                        ) > 0;
                    // Zero affected rows counts as failure and rolls back the visit and its
                    // answers.
                    if (!issucc) break;
                    // Only result 1 can split orders into per-machine copies.
                    if (Request.Form["回访结果"] == "1")
                    {
                        string[] gdList = ids.Split(',');
                        foreach (string gd in gdList)
                        {
                            bool makemore = true;
                            int moreid = 1;
                            string[] machineno = new string[0];
                            // Reads each covered order's category, appliance and comma-separated
                            // machine numbers inside the same transaction.
                            DataRow wo = dbc.ExecSqlForDataRow(string.Format("SELECT 工单类别,用户机器,机器号 FROM SGD_工单信息 WHERE 工单号='{0}'", SqlStr(gd)));
                            DataRow equip = dbc.ExecSqlForDataRow(string.Format("SELECT 电器类别,电器名称,电器品牌 FROM SBI_用户电器信息 WHERE ID={0}", wo["用户机器"]));
                            if (makemore)
                            {
                                //要分机
                                if (wo["机器号"].ToString().Split(',').Length > 1 && wo["工单类别"].ToString() == "0")
                                {
                                    if (ldbc == null)
                                    {
                                        ldbc = DbBridge.GetDbOperator(Common.EACommonConnStr);
                                    }
                                    //检测品牌型号+是否分机结算
                                    makemore = ldbc.ExecuteScalarForNotNull(string.Format("SELECT 是否分机结算 FROM SBI_电器名称品牌 WHERE 电器名称={0} AND 电器品牌={1}", equip["电器名称"], equip["电器品牌"])) == "1";
                                    if (makemore)
                                    {
                                        machineno = wo["机器号"].ToString().Split(',');
                                        // moreid is the machine count; e.g. "M1,M2,M3" gives 3.
                                        moreid = machineno.Length;
                                        if (moreid == 1) { makemore = false; }
                                    }
                                }
                            }
                            if (makemore)
                            {
                                // TName is this table's column list, used to copy an order row
                                // within SQL.
                                string newgd = "", TName = dbc.GetTableFieldList("SGD_工单信息");
                                // Copies start at suffix 1 because the original order stands for
                                // the first machine; 3 machines create G1-1 and G1-2.
                                for (int i = 1; i < moreid; i++)
                                {
                                    newgd = string.Format("{0}-{1}", gd, i);
                                    // The column list drops "AI," and replaces the order-number
                                    // and status columns with the new number and status 12, so
                                    // each copy is the original row under a new number.
                                    sql = string.Format("INSERT INTO SGD_工单信息 SELECT {0} FROM SGD_工单信息 WHERE 工单号='{1}'", TName.Replace("AI,", "").Replace("工单号", string.Format("'{0}'", SqlStr(newgd))).Replace("工单状态", "12"), SqlStr(gd));
                                    issucc = dbc.ExecSqlCommandForAffectRow(sql) > 0;
                                    if (!issucc) break;
                                }
                                // A failed copy leaves the order loop; the check after it leaves
                                // the do block.
                                if (!issucc) break;
                            }
                        }
                        if (!issucc) break;
                    }
                    // Reads the chosen result's label, incentive amount and flags; a null
                    // incentive amount counts as 0.
                    DataRow GZDr = dbc.ExecSqlForDataRow(string.Format("SELECT 回访结果,激励金额,是否可以申诉,是否发送短信 FROM LS_EAF.shfw_eaf.dbo.SBI_回访结果 WHERE ID='{0}'", SqlStr(Request.Form["回访结果"])));
                    float JLJE = Convert.ToSingle(GZDr["激励金额"] == DBNull.Value ? 0 : GZDr["激励金额"]);
                    // With no incentive the block ends with issucc still true, so the visit is
                    // committed without an incentive row.
                    if (JLJE == 0)
                    {
                        break;
                    }
                    sql = string.Format("INSERT INTO SGD_正负激励(ID,工单号,激励对象编号,激励对象,激励类型,激励原因,激励金额,激励说明,提交人编号,提交人,提交时间,处理状态,CorpID)VALUES(@ID,@工单号,@激励对象编号,@激励对象,@激励类型,@激励原因,@激励金额,@激励说明,@提交人编号,@提交人,@提交时间,0,@CorpID)");
                    // The incentive takes a new ID; newID is reused, so on this path the ID
                    // returned to the caller is the incentive ID, not the visit ID.
                    newID = dbc.GetNewID(CorpID, "SGD_正负激励", "ID", 9, "CorpID=" + CorpID);
                    issucc = dbc.ExecSqlCommandForAffectRow(sql, new SqlParameter("@ID", newID)
                        , new SqlParameter("@工单号", Request.Form["工单号"])
                        , new SqlParameter("@激励对象编号", Request.Form["工程师编号"])
                        , new SqlParameter("@激励对象", Request.Form["工程师"])
                        , new SqlParameter("@激励类型", JLJE < 0 ? -1 : 1)
                        , new SqlParameter("@激励原因", 1)
                        , new SqlParameter("@激励金额", JLJE)
                        , new SqlParameter("@激励说明", GZDr["回访结果"])
                        , new SqlParameter("@提交人编号", UserID)
                        , new SqlParameter("@提交人", RealName)
                        , new SqlParameter("@提交时间", DateTime.Now)
                        , new SqlParameter("@CorpID", CorpID)
                    ) > 0;
                    if (!issucc) break;
                    BizPerson DelPerson = CorpCache.Get(CorpID).GetBizPerson("ZFIncentiveAudit");
                    // A task notice is sent only when the company's incentive-audit setting is
                    // enabled, has tips switched on, and names at least one person or role.
                    if (!(!DelPerson.BEnabled || !DelPerson.BTip || (string.IsNullOrEmpty(DelPerson.PersonsID) && string.IsNullOrEmpty(DelPerson.RolesID))))
                    {
                        // 消息提醒
                        int tipId = MsgTip.InsertTip_Some(MsgTip.TipType.TodoTip, ICorpID, DelPerson.PersonsID, null, DelPerson.RolesID, "正负激励审核", "工单回访-" + GZDr["回访结果"], "<BIZ>/hdgrid/hdgrid.aspx?fc=GD_ZFIncentiveAudit");
                        // 更新tipID
                        if (tipId > 0)
                        {
                            // Links the incentive to the created notice; a notice ID of 0 or less
                            // leaves TipID unset.
                            issucc = dbc.ExecSqlCommand(string.Format("UPDATE SGD_正负激励 SET TipID={0} WHERE ID={1}", tipId, newID));
                            if (!issucc) break;
                        }
                    }
                }
            } while (false);
            // Commits every write from the block together, or rolls all of them back and returns
            // the connection's last error message.
            if (issucc)
            {
                dbc.CommitTrans();
            }
            else
            {
                msg = dbc.GetLastErrorMsg();
                dbc.RollTrans();
            }
        }
        catch (Exception ex)
        {
            // On an exception the full exception text is returned to the page and every write is
            // rolled back.
            msg = ex.ToString();
            dbc.RollTrans();
            issucc = false;
        }
        dbc.Dispose();
        // The page receives the last generated ID on success, otherwise the error text.
        return issucc ? newID : msg;
    }
    #endregion

    #region SqlStr
    /// <summary>
    /// 转义SQL字符串中的单引号
    /// </summary>
    private static string SqlStr(string value)
    {
        // A null value stays null; otherwise each single quote is doubled, so O'Neil becomes
        // O''Neil inside a quoted SQL literal.
        return value == null ? null : value.Replace("'", "''");
    }
    #endregion
}
