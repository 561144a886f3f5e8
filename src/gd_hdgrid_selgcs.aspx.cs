/*
 * Builds a SQL condition for choosing engineers for one work order and exposes it as SqlWhere. It
 * reads the order number from the gid query value, loads the order, its user's region and its
 * appliance, and adds one test per rule (order type, service area, warranty, relocation). The
 * tests are joined with AND. IsApplyPart becomes "1" only when t is "1" and the order has part
 * requests with status above 0.
 */
using System;
using System.Data;
using QUALARA.Components.Database;
using DorraTor.WebAdmin;



public partial class gd_hdgrid_selgcs : BasePage
{
    /// <summary>
    /// The area test is added in both branches, so after Page_Load this holds at least one
    /// condition.
    /// </summary>
    protected string SqlWhere = string.Empty;
    protected string IsApplyPart = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        DbOperator dboperator = DbBridge.GetDbOperator();
        string gidstr = Request.QueryString["gid"];       
        // Only the text before the first ';' is used, so "A1;B2" gives "A1". Single quotes are
        // doubled so the value stays inside the quoted literal.
        string gid = gidstr.Split(';')[0].Replace("'", "''");
        System.Data.DataRow r = StaticSqlDbOperator.ExecSqlForDataRow(string.Format(@"SELECT 用户,用户机器,工单类别,保修类型,服务类别,服务方式 FROM SGD_工单信息 WHERE 工单号='{0}'",gid));
        System.Data.DataRow ur = dboperator.ExecSqlForDataRow(string.Format(@"SELECT 省,市,区县,乡镇 FROM SBI_用户信息 WHERE ID={0}", r["用户"]));
        System.Data.DataRow eur = dboperator.ExecSqlForDataRow(string.Format(@"SELECT 电器类别,电器名称,电器品牌 FROM SBI_用户电器信息 WHERE ID={0}", r["用户机器"]));
        // The t check comes first, so the database is queried only when t is "1". Every lookup
        // through dboperator must run before the Dispose call below.
        if (Request.QueryString["t"] == "1" && dboperator.CheckExistRecord("SGD_工单配件申请", string.Format(@"工单号='{0}' AND 配件状态>0",gid)))
        {
                    IsApplyPart = "1";
        }
        dboperator.Dispose();

        System.Collections.Generic.List<string> lst = new System.Collections.Generic.List<string>();

        //工程师类别：1 安装（和配送）   2 维修   3.保养
        switch (r["工单类别"].ToString())
        {
            // Types 0 and 3 share engineer category 1. Any other type adds no category test.
            case "0"://安装
            case "3"://配送
                lst.Add("CHARINDEX('1',工程师类别)>0");
                break;
            case "1"://维修
                lst.Add("CHARINDEX('2',工程师类别)>0");
                break;
            case "2"://保养
                lst.Add("CHARINDEX('3',工程师类别)>0"); 
                break;
            default:
                break;
        }

        //服务区域：街道（精确到每一个街道，保证工程师只服务区域内的工单）
        if (!string.IsNullOrEmpty(ur["乡镇"].ToString()))
        {
            // The town code is written with a 't' prefix, and the district code with 'd' when the
            // town is empty. For town 123 this gives CHARINDEX('t123',服务区域)>0, a substring match.
            lst.Add(string.Format("CHARINDEX('t{0}',服务区域)>0", ur["乡镇"].ToString().Replace("'", "''")));
        }
        else
        {
            lst.Add(string.Format("CHARINDEX('d{0}',服务区域)>0", ur["区县"].ToString().Replace("'", "''")));
        }
        
        //保修内维修
        if (r["保修类型"].ToString() == "0" && r["工单类别"].ToString() == "1")
        {
            // An in-warranty repair passes if the appliance category ('l'), name ('n') or brand
            // ('p') appears in the permission text.
            lst.Add(string.Format("(CHARINDEX('l{0}',保内维修权限)>0 OR CHARINDEX('n{1}',保内维修权限)>0 OR CHARINDEX('p{2}',保内维修权限)>0)", eur["电器类别"].ToString().Replace("'", "''"), eur["电器名称"].ToString().Replace("'", "''"), eur["电器品牌"].ToString().Replace("'", "''")));
        }
        //保修外维修
        if (r["保修类型"].ToString() == "1" && r["工单类别"].ToString() == "1")
        {
            lst.Add(string.Format("CHARINDEX('n{0}',保外维修权限)>0", eur["电器名称"].ToString().Replace("'", "''")));
        }

        //保质内安装
        if (r["保修类型"].ToString() == "0" && r["工单类别"].ToString() == "0")
        {
            lst.Add(string.Format("(CHARINDEX('l{0}',新机安装权限)>0 OR CHARINDEX('n{1}',新机安装权限)>0 OR CHARINDEX('p{2}',新机安装权限)>0)", eur["电器类别"].ToString().Replace("'", "''"), eur["电器名称"].ToString().Replace("'", "''"), eur["电器品牌"].ToString().Replace("'", "''")));
        }

        //旧机移装权限
        if (r["服务类别"].ToString() == "7" && r["工单类别"].ToString() == "1")
        {
            lst.Add(string.Format("CHARINDEX('n{0}',旧机移装权限)>0", eur["电器名称"].ToString().Replace("'", "''")));
        }

        // For type 1, warranty 1, town 5 and name 9 this gives "CHARINDEX('2',工程师类别)>0 AND
        // CHARINDEX('t5',服务区域)>0 AND CHARINDEX('n9',保外维修权限)>0".
        this.SqlWhere = string.Join(" AND ", lst.ToArray());

    }
}
