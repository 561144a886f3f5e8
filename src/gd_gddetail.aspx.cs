/*
 * Fills a work-order detail page from the database. The order id comes from the query string, and
 * the matching SGD_工单信息 row is read first; its 用户 and 用户机器 values then lead to the customer row
 * and the device row. Stored codes on those rows are turned into display names through lookups on
 * a second connection, and a few raw codes are also kept in hidden inputs. Page_Load calls init,
 * which does all reading and assigning in one pass and then disposes both connections, with the
 * charge totals and labour fee computed at the end.
 */
using System;
using System.Data;
using QUALARA.Components.Database;
using QUALARA.Components.Utility;


using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.Profile;
using DorraTor.WebAdmin;
using DorraTor.FrameWork.Utility;

/// <summary>
/// IRequiresSessionState gives the page read-write session access; CorpID, used in the labour-fee
/// query, is not declared in this class.
/// </summary>
public class gd_gddetail : BasePage, IRequiresSessionState
{
    /// <summary>
    /// Holds the raw 工单状态 code, while the 进程状态 label shows the looked-up status text.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden 工单状态;
    protected System.Web.UI.WebControls.Label 进程状态;
    /// <summary>
    /// Echoes the order id as it came from the query string, not the 工单号 read from the row.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden gid;
    protected System.Web.UI.HtmlControls.HtmlInputHidden revisitid;
    protected System.Web.UI.HtmlControls.HtmlInputText 姓名;
    protected System.Web.UI.HtmlControls.HtmlInputText 电话1;
    protected System.Web.UI.HtmlControls.HtmlInputText 电话2;
    protected System.Web.UI.HtmlControls.HtmlInputText 电话3;
    protected System.Web.UI.HtmlControls.HtmlInputText 电话4;
    protected System.Web.UI.HtmlControls.HtmlInputText 住址;
    protected System.Web.UI.HtmlControls.HtmlInputText 交通距离;
    protected System.Web.UI.HtmlControls.HtmlInputCheckBox 是否黑名单;
    protected System.Web.UI.HtmlControls.HtmlInputHidden 电器ID;
    protected System.Web.UI.HtmlControls.HtmlInputHidden IsOldDQ;
    protected System.Web.UI.HtmlControls.HtmlInputText 电器类别;
    protected System.Web.UI.HtmlControls.HtmlInputText 电器名称;
    protected System.Web.UI.HtmlControls.HtmlInputText 电器品牌;
    protected System.Web.UI.HtmlControls.HtmlInputText ModelName;
    protected System.Web.UI.HtmlControls.HtmlInputText 购买日期;
    protected System.Web.UI.HtmlControls.HtmlInputText 购买商场;
    protected System.Web.UI.HtmlControls.HtmlInputText 购买价格;
    protected System.Web.UI.HtmlControls.HtmlInputText 发票号码;
    protected System.Web.UI.HtmlControls.HtmlInputText 房间号码;
    protected System.Web.UI.HtmlControls.HtmlInputText 机器号;
    /// <summary>
    /// Hidden because it only steers the 机器号 split; it stays empty when the device has no 电器名称 or
    /// the SBI_电器名称 lookup finds no row.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden 分机数;
    protected System.Web.UI.HtmlControls.HtmlInputText 室外机号;
    protected System.Web.UI.HtmlControls.HtmlInputCheckBox 是否工程机;
    protected System.Web.UI.HtmlControls.HtmlInputText 台数;
    protected System.Web.UI.HtmlControls.HtmlInputText 工程审批号;
    protected System.Web.UI.WebControls.Label 子公司;
    protected System.Web.UI.HtmlControls.HtmlInputText 工单号;
    protected System.Web.UI.HtmlControls.HtmlInputText 工单类别;
    /// <summary>
    /// wotype carries the raw 工单类别 id, while the visible 工单类别 box shows its name.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden wotype;
    protected System.Web.UI.HtmlControls.HtmlInputText 信息来源;
    protected System.Web.UI.HtmlControls.HtmlInputText 系统单号;
    protected System.Web.UI.HtmlControls.HtmlInputText 商场报单号;
    protected System.Web.UI.HtmlControls.HtmlInputText 反映情况;
    protected System.Web.UI.HtmlControls.HtmlInputText 要求服务时间;
    protected System.Web.UI.HtmlControls.HtmlInputText 服务单号;
    /// <summary>
    /// Same pattern: 保修类型 keeps the stored id and 保修类型2 shows the name.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlInputHidden 保修类型;
    protected System.Web.UI.HtmlControls.HtmlInputText 保修类型2;
    protected System.Web.UI.HtmlControls.HtmlInputText 服务方式;
    protected System.Web.UI.HtmlControls.HtmlInputText 服务类别;
    protected System.Web.UI.HtmlControls.HtmlInputText 工程师;
    protected System.Web.UI.HtmlControls.HtmlInputText 故障现象;
    protected System.Web.UI.HtmlControls.HtmlInputText 现象描述;
    protected System.Web.UI.HtmlControls.HtmlInputText 故障原因;
    protected System.Web.UI.HtmlControls.HtmlInputText 原因描述;
    protected System.Web.UI.HtmlControls.HtmlInputText 措施类别;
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
    protected System.Web.UI.HtmlControls.HtmlInputText 收单状态;
    protected System.Web.UI.HtmlControls.HtmlInputText 交单人;
    protected System.Web.UI.HtmlControls.HtmlInputText 交单时间;
    protected System.Web.UI.HtmlControls.HtmlInputText 收单人;
    protected System.Web.UI.HtmlControls.HtmlInputText 收单时间;
    protected System.Web.UI.HtmlControls.HtmlInputText 录单人;
    protected System.Web.UI.HtmlControls.HtmlInputText 录单时间;
    protected System.Web.UI.HtmlControls.HtmlInputText 回访人;
    protected System.Web.UI.HtmlControls.HtmlInputText 回访时间;
    protected System.Web.UI.HtmlControls.HtmlInputText 审核人;
    protected System.Web.UI.HtmlControls.HtmlInputText 审核时间;
    /// <summary>
    /// With no IsPostBack check, the form is refilled on every request, postbacks included.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string act = Request.QueryString["act"];
        init();
    }
    void init()
    {
        // edb answers the code-table name lookups such as districts, categories, brands and status
        // texts; db holds the order, customer, device, mall and charge rows.
        DbOperator edb = DbBridge.GetDbOperator(Common.EACommonConnStr);
        DbOperator db = DbBridge.GetDbOperator(Common.DataSqlConnStr);
        // gid wins over id; if both are missing, oid is null and the order query runs with an
        // empty 工单号.
        string oid = Request.QueryString["gid"] ?? Request.QueryString["id"];
        // Doubling single quotes lets the id sit inside the quoted SQL literals used here and in
        // the two SUM queries at the end; the gid hidden field gets oid as received.
        string safeOid = (oid ?? "").Replace("'", "''");
        DataRow R_O = db.ExecSqlForDataRow(string.Format("SELECT * FROM SGD_工单信息 WHERE 工单号='{0}'", safeOid));

        // Every later lookup hangs off this row: 用户 and 用户机器 are the keys for the customer and
        // device rows and go straight into ID= clauses.
        string cusid = R_O["用户"].ToString(), deviceid = R_O["用户机器"].ToString();

        gid.Value = oid;
        revisitid.Value = R_O["回访"].ToString();
        //客户
        DataRow R_C = db.ExecSqlForDataRow(string.Format("SELECT * FROM SBI_用户信息 WHERE ID={0}", cusid));
        姓名.Value = R_C["姓名"].ToString();
        电话1.Value = R_C["电话1"].ToString();
        电话2.Value = R_C["电话2"].ToString();
        电话3.Value = R_C["电话3"].ToString();
        电话4.Value = R_C["电话4"].ToString();
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        // The address is built piece by piece, each piece followed by a space: district if set,
        // then town, the village only when a town is set, and 住址 always last. District A, town B,
        // no village and 住址 C give "A B C " with a trailing space.
        if (!string.IsNullOrEmpty(R_C["区县"].ToString()))
            sb.AppendFormat("{0} ", edb.ExecuteScalarForNotNull(string.Format("SELECT DistrictName FROM COD_District WHERE DistrictID={0} ", R_C["区县"])));
        if (!string.IsNullOrEmpty(R_C["乡镇"].ToString()))
        {
            sb.AppendFormat("{0} ", edb.ExecuteScalarForNotNull(string.Format("SELECT TownName FROM COD_Town WHERE TownID={0} ", R_C["乡镇"])));
            if (!string.IsNullOrEmpty(R_C["村"].ToString()))
                sb.AppendFormat("{0} ", edb.ExecuteScalarForNotNull(string.Format("SELECT VillageName FROM COD_Village WHERE VillageID={0}", R_C["村"])));
        }
        sb.AppendFormat("{0} ", R_C["住址"].ToString());
        住址.Value = sb.ToString(); sb.Length = 0;
        交通距离.Value = R_C["交通距离"].ToString();
        // Only the exact string "1" counts as blacklisted; disabling the checkbox makes it
        // display-only, and a disabled input is not posted back with the form.
        是否黑名单.Checked = R_C["是否黑名单"].ToString() == "1";
        是否黑名单.Disabled = true;

        //机器
        DataRow R_Device = db.ExecSqlForDataRow(string.Format("SELECT * FROM SBI_用户电器信息 WHERE ID={0}", deviceid));
        电器ID.Value = deviceid;
        // Type, brand and model names are looked up by the ids stored on the device row.
        电器类别.Value = edb.ExecuteScalarForNotNull(string.Format("SELECT 电器类别 FROM SBI_电器类别 WHERE ID ={0}", R_Device["电器类别"]));
        if (!string.IsNullOrEmpty(R_Device["电器名称"].ToString()))
        {
            // Name and 分机数 come from the same row; 分机数 is read below to decide whether 机器号 holds
            // two numbers.
            DataRow RE = edb.ExecSqlForDataRow(string.Format("SELECT ID,电器名称 AS Name,分机数 FROM SBI_电器名称 WHERE ID={0}", R_Device["电器名称"]));
            if (RE != null)
            {
                电器名称.Value = RE["Name"].ToString();
                分机数.Value = RE["分机数"].ToString();
            }
        }
        电器品牌.Value = edb.ExecuteScalarForNotNull(string.Format("SELECT 电器品牌 FROM SBI_电器品牌 WHERE ID={0}", R_Device["电器品牌"]));
        ModelName.Value = edb.ExecuteScalarForNotNull(string.Format("SELECT 电器型号 FROM SBI_电器型号 WHERE ID={0}", R_Device["电器型号"]));
        // A null purchase date gives an empty box; any other value is shown as yyyy-MM-dd.
        购买日期.Value = R_Device["购买日期"] == DBNull.Value ? "" : Convert.ToDateTime(R_Device["购买日期"]).ToString("yyyy-MM-dd");
        购买商场.Value = db.ExecuteScalarForNotNull(string.Format("SELECT 客户名称 FROM CRM_客户信息 WHERE ID={0}", R_Device["购买商场"]));
        购买价格.Value = R_Device["购买价格"].ToString();
        发票号码.Value = R_Device["发票号码"].ToString();
        房间号码.Value = R_Device["房间号码"].ToString();

        //机器
        if (R_O["工单类别"].ToString() == "0" && 分机数.Value == "2")
        {
            // Reached when 工单类别 is "0" and 分机数 is "2": the stored 机器号 is split on commas, the
            // first part going to 机器号 and the second, if present, to 室外机号. "A,B" fills both boxes,
            // "A" leaves 室外机号 empty, and any third part is ignored.
            string[] tmp = R_O["机器号"].ToString().Split(',');
            机器号.Value = tmp[0];
            if (tmp.Length > 1)
                室外机号.Value = tmp[1];
        }
        else if (R_O["工单类别"].ToString() == "1" && 分机数.Value == "2")
        {
            // Same split for 工单类别 "1"; for other categories or 分机数 values the whole 机器号 string
            // goes into one box.
            string[] tmp = R_O["机器号"].ToString().Split(',');
            机器号.Value = tmp[0];
            if (tmp.Length > 1)
                室外机号.Value = tmp[1];
        }
        else
            机器号.Value = R_O["机器号"].ToString();

        是否工程机.Checked = R_Device["是否工程机"].ToString() == "1" ? true : false;
        是否工程机.Disabled = true;
        台数.Value = R_Device["台数"].ToString();
        工程审批号.Value = R_Device["工程审批号"].ToString();
        //工单
        工单号.Value = R_O["工单号"].ToString();
        wotype.Value = R_O["工单类别"].ToString();
        工单类别.Value = edb.ExecuteScalarForNotNull(string.Format("SELECT 工单类别 FROM SBI_工单类别 WHERE ID ={0}", R_O["工单类别"]));
        信息来源.Value = edb.ExecuteScalarForNotNull(string.Format("SELECT 信息来源 FROM SBI_信息来源 WHERE ID ={0}", R_O["信息来源"]));
        系统单号.Value = R_O["系统单号"].ToString();
        商场报单号.Value = R_O["商场报单号"].ToString();
        // When an appointment time exists it is appended right after 反映情况 with the label 预约上门时间
        // and no separator, giving "<反映情况>预约上门时间<yyyy-MM-dd HH:mm>".
        反映情况.Value = string.Format("{0}{1}", R_O["反映情况"], R_O["预约上门时间"] == DBNull.Value ? "" : "预约上门时间" + Convert.ToDateTime(R_O["预约上门时间"]).ToString("yyyy-MM-dd HH:mm"));
        要求服务时间.Value = R_O["要求服务时间"] == DBNull.Value ? "" : Convert.ToDateTime(R_O["要求服务时间"]).ToString("yyyy-MM-dd HH:mm");
        // 子公司 is set only when SubID is present; otherwise the label keeps its markup text.
        if (!string.IsNullOrEmpty(R_O["SubID"].ToString()))
            子公司.Text = "子公司:" + edb.ExecuteScalarForNotNull(string.Format("SELECT Name FROM ZZ_SubUnit WHERE ID={0}", R_O["SubID"]));
        服务单号.Value = R_O["服务单号"].ToString();
        保修类型.Value = R_O["保修类型"].ToString();
        保修类型2.Value = edb.ExecuteScalarForNotNull(string.Format("SELECT 保修类型 FROM SBI_保修类型 WHERE ID ={0}", R_O["保修类型"]));
        服务方式.Value = edb.ExecuteScalarForNotNull(string.Format("SELECT 服务方式 FROM SBI_服务方式 WHERE ID ={0}", R_O["服务方式"]));
        服务类别.Value = edb.ExecuteScalarForNotNull(string.Format("SELECT 服务类别 FROM SBI_服务类别 WHERE ID ={0}", R_O["服务类别"]));
        工程师.Value = R_O["工程师"].ToString();
        if (!string.IsNullOrEmpty(R_O["措施类别"].ToString()))
            措施类别.Value = edb.ExecuteScalarForNotNull(string.Format("SELECT 措施类别 FROM SBI_措施类别 WHERE ID ={0}", R_O["措施类别"]));
        故障现象.Value = R_O["故障现象"].ToString();
        故障原因.Value = R_O["故障原因"].ToString();
        现象描述.Value = R_O["现象描述"].ToString();
        原因描述.Value = R_O["原因描述"].ToString();
        措施描述.Value = R_O["措施描述"].ToString();
        // The labour fee is filled only when the numeric 工单状态 is above 9 and a 措施类别, a device
        // model and an 工程师编号 are all present; otherwise SFee keeps its markup value.
        // Convert.ToInt32 throws if 工单状态 is null.
        if (Convert.ToInt32(R_O["工单状态"]) > 9 && !string.IsNullOrEmpty(R_O["措施类别"].ToString())
            && !string.IsNullOrEmpty(R_Device["电器型号"].ToString()) && !string.IsNullOrEmpty(R_O["工程师编号"].ToString()))
        {
            // A stored 劳务费 takes precedence. Otherwise the rate comes from SBI_措施类别金额 for the
            // measure, CorpID (placeholder {3}) and the engineer's 定额结算类别, matching either the
            // model's 电器尺寸 or rows with no size. Sorting 型号尺寸 descending puts size-specific rows
            // ahead of NULL-size rows in SQL Server, so a size-specific rate comes first.
            if (!string.IsNullOrEmpty(R_O["劳务费"].ToString()))
                SFee.Value = CommonAPI.TrimEnd0(R_O["劳务费"].ToString());
            else
                SFee.Value = CommonAPI.TrimEnd0(edb.ExecuteScalarForNotNull(string.Format("SELECT 结算金额 FROM SBI_措施类别金额 WHERE 措施类别={0} AND CorpID={3} AND (型号尺寸=(SELECT 电器尺寸 FROM SBI_电器型号 WHERE ID={1}) OR 型号尺寸 IS NULL) AND 结算类别=(SELECT 定额结算类别 FROM SBE_工程师 WHERE UserID={2}) ORDER BY 型号尺寸 DESC"
                , R_O["措施类别"].ToString(), R_Device["电器型号"].ToString(), R_O["工程师编号"].ToString(), CorpID)));
        }
        收费金额.Value = R_O["收费金额"].ToString();
        保修部位.Value = R_O["保修部位"].ToString();
        保修元件.Value = R_O["保修元件"].ToString();
        元件位号.Value = R_O["元件位号"].ToString();
        保外结算单位.Value = R_O["保外结算单位"].ToString();
        其他收费金额.Value = R_O["其他收费金额"].ToString();
        其他收费说明.Value = R_O["其他收费说明"].ToString();
        备注.Value = R_O["备注"].ToString();
        接单人.Value = R_O["接单人"].ToString();
        接单时间.Value = R_O["接单时间"] == DBNull.Value ? "" : Convert.ToDateTime(R_O["接单时间"]).ToString("yyyy-MM-dd HH:mm");
        派单人.Value = R_O["派单人"].ToString();
        派单时间.Value = R_O["派单时间"] == DBNull.Value ? "" : Convert.ToDateTime(R_O["派单时间"]).ToString("yyyy-MM-dd HH:mm");
        // CO_TypeName maps a table name, field name and stored code to display text; the same
        // table supplies the 工单状态 text below.
        收单状态.Value = edb.ExecuteScalarForNotNull(string.Format("SELECT v FROM CO_TypeName WHERE t='{0}' AND f='{1}' AND s={2}", "SGD_工单信息", "收单状态", R_O["收单状态"]));
        交单人.Value = R_O["交单人"].ToString();
        交单时间.Value = R_O["交单时间"] == DBNull.Value ? "" : Convert.ToDateTime(R_O["交单时间"]).ToString("yyyy-MM-dd HH:mm");
        收单人.Value = R_O["收单人"].ToString();
        收单时间.Value = R_O["收单时间"] == DBNull.Value ? "" : Convert.ToDateTime(R_O["收单时间"]).ToString("yyyy-MM-dd HH:mm");
        录单人.Value = R_O["录单人"].ToString();
        录单时间.Value = R_O["录单时间"] == DBNull.Value ? "" : Convert.ToDateTime(R_O["录单时间"]).ToString("yyyy-MM-dd HH:mm");
        回访人.Value = R_O["回访人"].ToString();
        回访时间.Value = R_O["回访时间"] == DBNull.Value ? "" : Convert.ToDateTime(R_O["回访时间"]).ToString("yyyy-MM-dd HH:mm");
        审核人.Value = R_O["审核人"].ToString();
        审核时间.Value = R_O["审核时间"] == DBNull.Value ? "" : Convert.ToDateTime(R_O["审核时间"]).ToString("yyyy-MM-dd HH:mm");

        string CurState = edb.ExecuteScalarForNotNull(string.Format("SELECT v FROM CO_TypeName WHERE t='{0}' AND f='{1}' AND s={2}", "SGD_工单信息", "工单状态", R_O["工单状态"]));
        string CurProcess = "";
        // 状态原因 wins over 进程状态: with a reason the query yields the process name followed by the
        // reason in brackets, ISNULL turning a missing reason text into "()"; without one, just
        // the 进程状态 name; with neither, CurProcess stays empty. State A, process B and reason C
        // give "当前状态：A B(C)".
        if (!string.IsNullOrEmpty(R_O["状态原因"].ToString()))
        {
            CurProcess = edb.ExecuteScalarForNotNull(string.Format("SELECT ((SELECT 进程状态 FROM SBI_进程状态 WHERE ID=T.进程状态)+'('+ISNULL(状态原因,'')+')') AS Name FROM SBI_进程状态原因 T WHERE ID={0}", R_O["状态原因"]));
        }
        else if (!string.IsNullOrEmpty(R_O["进程状态"].ToString()))
        {
            CurProcess = edb.ExecuteScalarForNotNull(string.Format("SELECT 进程状态 FROM SBI_进程状态 WHERE ID={0}", R_O["进程状态"]));
        }
        进程状态.Text = string.Format("当前状态：{0} {1}", CurState, CurProcess);
        工单状态.Value = R_O["工单状态"].ToString();
        其他收费金额.Value = R_O["其他收费金额"].ToString();
        其他收费说明.Value = R_O["其他收费说明"].ToString();
        // A null 电器名称 becomes 0, which matches no case, so 加管收费金额 is left unset; Convert.ToInt16
        // throws on non-numeric text or values outside the Int16 range.
        int MachineName = Convert.ToInt16(R_Device["电器名称"] == DBNull.Value ? "0" : R_Device["电器名称"]);
        switch (MachineName)
        {
            // Only for these 电器名称 ids is the 加管 total shown; it sums 加管金额 over every SGD_空调加管登记
            // row for the order, and SQL SUM over no rows returns NULL.
            case 5:
            case 16:
            case 42:
            case 43:
                加管收费金额.Value = CommonAPI.TrimEnd0(db.ExecuteScalarForNotNull(string.Format("SELECT SUM(加管金额) FROM SGD_空调加管登记 WHERE 工单号='{0}'", safeOid)));
                break;
        }
        // Counts only rows whose 状态 is not 1 and whose 费用金额 is positive; rows with a NULL 状态 drop
        // out too, since NULL <> 1 is not true in SQL.
        工单费用金额.Value = CommonAPI.TrimEnd0(db.ExecuteScalarForNotNull(string.Format("SELECT SUM(费用金额) FROM SGD_工单费用 WHERE 工单号='{0}' AND 状态<>1 AND 费用金额>0", safeOid)));

        // Both connections are released only here, after every query has run.
        edb.Dispose();
        db.Dispose();
    }
}
