/*
 * This WebForms page registers a customer, an appliance and a work order, then dispatches the
 * order to the signed-in user. Page_Load routes on the "act" query value. Lookup actions and the
 * two save actions write one string and end the response. Any other value runs init, which fills
 * the cascading dropdowns and, when dqid or userid is given, prefills and locks the stored
 * appliance and user fields. submit then works in one transaction: it inserts or updates the user,
 * adds model and appliance rows when needed, and creates, assigns and logs one work order per
 * unit.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using QUALARA.Components.Database;
using System.Web.SessionState;
using DorraTor.FrameWork.Utility;
using DorraTor.WebAdmin;

public class gds_reg : DorraTor.WebAdmin.BasePage, IRequiresSessionState
{
  /// <summary>
  /// Holds the customer ID loaded by init; when the posted value is empty, submit and saveuser
  /// generate a new ID and insert a user row instead of updating one.
  /// </summary>
  protected HtmlInputHidden 用户ID;
  /// <summary>
  /// Set to "1" by init only when an existing user was loaded; submit reads it to pick the update
  /// that touches just 电话2 to 电话4.
  /// </summary>
  protected HtmlInputHidden IsOldUser;
  protected HtmlInputText 姓名;
  protected HtmlInputText 电话1;
  protected HtmlInputText 电话2;
  protected HtmlInputText 电话3;
  protected HtmlInputText 电话4;
  protected HtmlInputHidden 省;
  protected HtmlInputHidden 市;
  protected HtmlSelect 区县;
  protected HtmlSelect 乡镇;
  protected HtmlSelect 村;
  protected HtmlInputText 住址;
  protected HtmlInputHidden 交通距离;
  /// <summary>
  /// Filled by init only when an existing appliance is loaded via dqid; a non-empty posted value
  /// makes submit skip creating model and appliance rows and reuse this ID for the work order.
  /// </summary>
  protected HtmlInputHidden 电器ID;
  protected HtmlInputHidden 电器类别;
  protected HtmlInputText 电器类别n;
  protected HtmlInputHidden 电器名称;
  protected HtmlInputText 电器名称n;
  protected HtmlInputHidden 电器品牌;
  protected HtmlInputText 电器品牌n;
  protected HtmlInputHidden ModelID;
  protected HtmlInputText ModelName;
  protected HtmlInputText 购买日期;
  protected HtmlSelect 购买商场;
  protected HtmlInputCheckBox 是否工程机;
  protected HtmlInputText 台数;
  protected HtmlInputText 工程审批号;
  protected HtmlSelect 工单类别;
  protected HtmlInputText 工单号;
  protected HtmlSelect 服务类别;
  protected HtmlSelect 服务方式;
  protected HtmlSelect 信息来源;

  /// <summary>
  /// Exposes the request's profile cast to DefaultProfile; the cast throws if Context.Profile is of
  /// another type.
  /// </summary>
  protected System.Web.Profile.DefaultProfile Profile
  {
    get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
  }
  protected System.Web.HttpApplication ApplicationInstance
  {
    get
    {
      return Context.ApplicationInstance;
    }
  }

  protected void Page_Load(object sender, EventArgs e)
  {
    // Each named action writes its result as the whole response body; a missing or unknown act
    // falls to the default branch and renders the full form.
    string act = Request.QueryString["act"];
    switch (act)
    {
      case "gettown":
        Response.Write(gettown());
        // Response.End stops page processing here, so no page markup follows the written string.
        Response.End();
        return;
      case "getvillage":
        Response.Write(getvillage());
        Response.End();
        return;
      case "getdqname":
        Response.Write(getdqname());
        Response.End();
        return;
      case "getdqbrand":
        Response.Write(getdqbrand());
        Response.End();
        return;
      case "getvno":
        Response.Write(getvno());
        Response.End();
        return;
      case "getservicetype":
        Response.Write(getservicetype());
        Response.End();
        return;
      case "submit":
        Response.Write(submit());
        Response.End();
        return;
      case "saveuser":
        Response.Write(saveuser());
        Response.End();
        return;
      default:
        // Only this branch binds the form controls; the AJAX actions above never call init.
        init();
        return;
    }
  }

  /// <summary>
  /// Returns the text unchanged when it parses as a long, otherwise the SQL keyword NULL. For
  /// example, "42" stays "42" and "-7" stays "-7", while null, "" or "4x" become NULL, so a clause
  /// like ID=NULL matches no row.
  /// </summary>
  static string SqlNumber(string value)
  {
    long n;
    return long.TryParse(value, out n) ? value : "NULL";
  }

  void init()
  {
    // Db reads the shared code tables and sqlDb reads this corp's business data; both are disposed
    // at the end of init.
    DbOperator Db = DbBridge.GetDbOperator(Common.EACommonConnStr);
    DbOperator sqlDb = DbBridge.GetDbOperator(Common.DataSqlConnStr);
    // The current unit's row supplies the hidden province and city values and a default district,
    // whose name comes from a subquery.
    DataRow corp = Db.ExecSqlForDataRow(string.Format("SELECT Province,City,County AS DistrictID,(SELECT DistrictName FROM COD_District WHERE DistrictID=T.County) AS DistrictName FROM ZZ_Unit T WHERE ID={0}", CorpID));
    省.Value = corp["Province"].ToString();
    市.Value = corp["City"].ToString();
    // The config value is placed directly inside IN(...), so it is expected to be a
    // comma-separated list of district IDs.
    string serv_districtid = CorpCache.Get(CorpID).GetConfig("SYS_ServiceDistrictID");
    if (string.IsNullOrEmpty(serv_districtid))
    {
      // With no configured list, the district dropdown gets only the unit's own district and no
      // empty placeholder item.
      区县.Items.Insert(0, new ListItem(corp["DistrictName"].ToString(), corp["DistrictID"].ToString()));
    }
    else
    {
      DataTable district = Db.ExecSqlForTable(string.Format(@"SELECT DistrictID AS ID,DistrictName AS Name FROM COD_District WHERE DistrictID IN({0}) ORDER BY Sort", serv_districtid));
      区县.DataTextField = "Name";
      区县.DataValueField = "ID";
      区县.DataSource = district;
      区县.DataBind();
      // Every dropdown gets an empty-valued first item so that "no choice" posts an empty string.
      区县.Items.Insert(0, new ListItem("请选择", ""));
    }
    DataTable gouwu_shangchang = sqlDb.ExecSqlForTable(string.Format(@"SELECT ID,客户名称 AS Name FROM CRM_客户信息 WHERE CorpID={0} AND 销售商场=1 ORDER BY 序号,客户名称", CorpID));
    购买商场.DataTextField = "Name";
    购买商场.DataValueField = "ID";
    购买商场.DataSource = gouwu_shangchang;
    购买商场.DataBind();
    购买商场.Items.Insert(0, new ListItem("请选择", ""));
    DataTable gongdan_type = Db.ExecSqlForTable(string.Format(@"SELECT ID,工单类别 AS Name,代码 FROM SBI_工单类别 WHERE ID IN(SELECT 工单类别 FROM SBS_工单类别设置 WHERE CorpID={0}) ORDER BY 序号", CorpID));
    工单类别.DataTextField = "Name";
    工单类别.DataValueField = "ID";
    工单类别.DataSource = gongdan_type;
    工单类别.DataBind();
    工单类别.Items.Insert(0, new ListItem("请选择", ""));
    // The service category list is filled here only when a work order type is already selected;
    // otherwise it is filled later through the getservicetype action.
    if (工单类别.Value != "")
    {
      DataTable fuwu_type = Db.ExecSqlForTable(string.Format(@"SELECT ID,服务类别 AS Name FROM SBI_服务类别 WHERE 工单类别={0} AND ID IN(SELECT 服务类别 FROM SBS_服务类别设置 WHERE CorpID={1}) ORDER BY 序号", 工单类别.Value, CorpID));
      服务类别.DataTextField = "Name";
      服务类别.DataValueField = "ID";
      服务类别.DataSource = fuwu_type;
      服务类别.DataBind();
      服务类别.Items.Insert(0, new ListItem("请选择", ""));
    }
    DataTable fuwu_form = Db.ExecSqlForTable(string.Format(@"SELECT ID,服务方式 AS Name FROM SBI_服务方式 ORDER BY 序号"));
    服务方式.DataTextField = "Name";
    服务方式.DataValueField = "ID";
    服务方式.DataSource = fuwu_form;
    服务方式.DataBind();
    服务方式.Items.Insert(0, new ListItem("请选择", ""));
    DataTable sinfo = Db.ExecSqlForTable(string.Format(@"SELECT ID,信息来源 AS Name FROM SBI_信息来源 ORDER BY 序号"));
    信息来源.DataTextField = "Name";
    信息来源.DataValueField = "ID";
    信息来源.DataSource = sinfo;
    信息来源.DataBind();
    信息来源.Items.Insert(0, new ListItem("请选择", ""));
    string userid = Request.QueryString["userid"];
    string dqid = Request.QueryString["dqid"];
    bool isolduser = false;
    bool isolduserdq = false;
    // Loading by appliance ID also replaces userid with the appliance's owner, so the user block
    // below prefills the same customer.
    if (!string.IsNullOrEmpty(dqid))
    {
      DataRow dq = sqlDb.ExecSqlForDataRow(string.Format(@"SELECT * FROM SBI_用户电器信息 WHERE ID={0}", SqlNumber(dqid)));
      userid = dq["用户"].ToString();
      电器ID.Value = dq["ID"].ToString();
      DataRow dqtype = Db.ExecSqlForDataRow(string.Format(@"SELECT ID,电器类别 AS Name FROM SBI_电器类别 WHERE ID={0}", dq["电器类别"]));
      // Each lookup is null-checked, so an appliance whose type, name or brand ID no longer exists
      // leaves that pair of fields empty.
      if (dqtype != null)
      {
        电器类别.Value = dqtype["ID"].ToString();
        电器类别n.Value = dqtype["Name"].ToString();
      }
      DataRow dqname = Db.ExecSqlForDataRow(string.Format(@"SELECT ID,电器名称 AS Name FROM SBI_电器名称 WHERE ID={0}", dq["电器名称"]));
      if (dqname != null)
      {
        电器名称.Value = dqname["ID"].ToString();
        电器名称n.Value = dqname["Name"].ToString();
      }
      DataRow dqbrand = Db.ExecSqlForDataRow(string.Format(@"SELECT ID,电器品牌 AS Name FROM SBI_电器品牌 WHERE ID={0}", dq["电器品牌"]));
      if (dqbrand != null)
      {
        电器品牌.Value = dqbrand["ID"].ToString();
        电器品牌n.Value = dqbrand["Name"].ToString();
      }
      ModelID.Value = dq["电器型号"].ToString();
      ModelName.Value = Db.ExecuteScalarForNotNull(string.Format(@"SELECT 电器型号 FROM SBI_电器型号 WHERE ID={0}", ModelID.Value));
      // A database null date becomes an empty field; any other value is shown as yyyy-MM-dd, e.g.
      // 2-Mar-2021 shows as 2021-03-02.
      购买日期.Value = dq["购买日期"] == DBNull.Value ? "" : Convert.ToDateTime(dq["购买日期"]).ToString("yyyy-MM-dd");
      购买商场.Value = dq["购买商场"].ToString();
      // The checkbox is ticked only when the stored value's text is exactly "1".
      是否工程机.Checked = dq["是否工程机"].ToString() == "1" ? true : false;
      台数.Value = dq["台数"].ToString();
      工程审批号.Value = dq["工程审批号"].ToString();

      isolduserdq = true;
    }

    if (!string.IsNullOrEmpty(userid))
    {
      sqlDb.CheckExistRecord("SGD_工单信息", string.Format("用户={0} AND 工单状态>=10", SqlNumber(userid)));
      DataRow user = sqlDb.ExecSqlForDataRow(string.Format(@"SELECT * FROM SBI_用户信息 WHERE ID={0}", SqlNumber(userid)));
      用户ID.Value = user["ID"].ToString();
      姓名.Value = user["姓名"].ToString();
      电话1.Value = user["电话1"].ToString();
      电话2.Value = user["电话2"].ToString();
      电话3.Value = user["电话3"].ToString();
      电话4.Value = user["电话4"].ToString();
      // The incoming phone fills the first empty slot among 电话1 to 电话4. For example, with 电话1 and
      // 电话2 stored it goes into 电话3; when all four are filled it is dropped.
      if (string.IsNullOrEmpty(电话1.Value))
      {
        电话1.Value = Request.QueryString["phone"];
      }
      else if (string.IsNullOrEmpty(电话2.Value))
      {
        电话2.Value = Request.QueryString["phone"];
      }
      else if (string.IsNullOrEmpty(电话3.Value))
      {
        电话3.Value = Request.QueryString["phone"];
      }
      else if (string.IsNullOrEmpty(电话4.Value))
      {
        电话4.Value = Request.QueryString["phone"];
      }
      区县.Value = user["区县"].ToString();
      // The town list is bound from the user's stored district, and the village list below only
      // when a town is stored, so both dropdowns can show the saved selection.
      DataTable townst = Db.ExecSqlForTable(string.Format(@"SELECT TownID AS ID,TownName AS Name FROM COD_Town WHERE DistrictID={0} ORDER BY Sort", user["区县"].ToString()));
      乡镇.DataTextField = "Name";
      乡镇.DataValueField = "ID";
      乡镇.DataSource = townst;
      乡镇.DataBind();
      乡镇.Items.Insert(0, new ListItem("请选择", ""));
      乡镇.Value = user["乡镇"].ToString();
      if (!string.IsNullOrEmpty(乡镇.Value))
      {
        DataTable villst = Db.ExecSqlForTable(string.Format(@"SELECT VillageID AS ID,VillageName AS Name FROM COD_Village WHERE TownID={0} ORDER BY Sort", 乡镇.Value));
        村.DataTextField = "Name";
        村.DataValueField = "ID";
        村.DataSource = villst;
        村.DataBind();
        村.Items.Insert(0, new ListItem("请选择", ""));
        村.Value = user["村"].ToString();
      }
      住址.Value = user["住址"].ToString();
      交通距离.Value = user["交通距离"].ToString();

      IsOldUser.Value = "1";
      isolduser = true;
    }
    else
    {
      // With no known user, only name and phone are prefilled from the query; the IDs stay empty
      // so submit will insert a new user.
      姓名.Value = Request.QueryString["name"];
      电话1.Value = Request.QueryString["phone"];
    }

    // Browsers do not post disabled controls, so these appliance fields are absent from the
    // submit; the hidden 电器ID is not disabled, which makes submit reuse the loaded appliance.
    if (isolduserdq)
    {
      电器类别.Disabled = true;
      电器名称.Disabled = true;
      电器品牌.Disabled = true;
      ModelName.Disabled = true;
      购买日期.Disabled = true;
      购买商场.Disabled = true;
      是否工程机.Disabled = true;
      台数.Disabled = true;
      工程审批号.Disabled = true;
    }
    // For a loaded user the locked name, first phone and address are not posted; this matches
    // submit's IsOldUser branch, which writes only 电话2 to 电话4.
    if (isolduser)
    {
      姓名.Disabled = true;
      电话1.Disabled = true;
      区县.Disabled = true;
      乡镇.Disabled = true;
      村.Disabled = true;
      住址.Disabled = true;
      交通距离.Disabled = true;
    }

    Db.Dispose();
    sqlDb.Dispose();
  }

  string gettown()
  {
    // Each town row also carries 交通距离 along with its ID and name; a non-numeric countyid yields an
    // empty result.
    return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format(@"SELECT TownID,TownName,交通距离 FROM COD_Town WHERE DistrictID={0} ORDER BY Sort", SqlNumber(Request.QueryString["countyid"])));
  }

  string getvillage()
  {
    return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format(@"SELECT VillageID,VillageName,交通距离 FROM COD_Village WHERE TownID={0} ORDER BY Sort", SqlNumber(Request.QueryString["townid"])));
  }

  string getdqname()
  {
    // Appliance names are filtered twice: by the chosen appliance type, and to the IDs enabled for
    // this corp in the settings table.
    return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format(@"SELECT ID,电器名称 AS Name FROM SBI_电器名称 WHERE 电器类别={0} AND ID IN(SELECT 电器名称 FROM SBS_电器名称设置 WHERE CorpID={1}) ORDER BY 序号", SqlNumber(Request.QueryString["dqtypeid"]), CorpID));
  }
  string getdqbrand()
  {
    // Brands come from the name-to-brand link table, joined to the brand table for display names,
    // and are limited to links enabled for this corp.
    return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format(@"SELECT T.电器品牌 AS ID,T1.电器品牌 AS Name FROM SBI_电器名称品牌 T INNER JOIN SBI_电器品牌 T1 ON T.电器品牌=T1.ID WHERE 电器名称={0} AND T.ID IN(SELECT 电器名称品牌 FROM SBS_电器名称品牌设置 WHERE CorpID={1}) ORDER BY T.序号", SqlNumber(Request.QueryString["dqnameid"]), CorpID));
  }
  /// <summary>
  /// Returns an empty string when no type ID is given. Otherwise it returns a preview number whose
  /// prefix is the type's 代码 and whose generator key is CorpID plus the last three characters of
  /// UserID. UserID shorter than three characters makes Substring throw.
  /// </summary>
  string getvno()
  {
    if (string.IsNullOrEmpty(Request.QueryString["dqtypeid"]))
    {
      return "";
    }
    DbOperator sqlDb = DbBridge.GetDbOperator(Common.DataSqlConnStr);
    string vno_seed = StaticSqlDbOperator.ExecuteScalarForNotNull(Common.EACommonConnStr, string.Format(@"SELECT 代码 FROM SBI_工单类别 WHERE ID={0}", SqlNumber(Request.QueryString["dqtypeid"])));
    string v = sqlDb.GetNewVoucher(vno_seed, "SGD_工单信息", "工单号", 3, CorpID + UserID.Substring(UserID.Length - 3), null);
    sqlDb.Dispose();
    return v;
  }

  string getservicetype()
  {
    return StaticSqlDbOperator.GetDataList(Common.EACommonConnStr, string.Format(@"SELECT ID,服务类别 AS Name FROM SBI_服务类别 WHERE 工单类别={0} AND ID IN(SELECT 服务类别 FROM SBS_服务类别设置 WHERE CorpID={1}) ORDER BY 序号", SqlNumber(Request.QueryString["wotypeid"]), CorpID));
  }

  /// <summary>
  /// Returns an empty string on success and the error text otherwise; all writes through sqlDb
  /// share one transaction that is committed only if every step succeeded.
  /// </summary>
  string submit()
  {
    string errMsg = string.Empty;
    bool bResult = true;
    string sql = string.Empty;
    DbOperator sqlDb = DbBridge.GetDbOperator(Common.DataSqlConnStr);
    sqlDb.BeginTrans();
    try
    {
      string userid = Request.Form["用户ID"];
      // Empty ID: insert a new customer with a generated ID. IsOldUser "1": update only the extra
      // phones. Otherwise: update the editable profile fields of the posted ID.
      if (string.IsNullOrEmpty(userid))
      {
        userid = sqlDb.GetNewID(CorpID + "0", "SBI_用户信息", "ID", 9, "CorpID=" + CorpID);
        sql = @"INSERT INTO SBI_用户信息(ID,姓名,用户类别,电话1,电话2,电话3,电话4,省,市,区县,乡镇,村,住址,交通距离,登记时间,登记人,UserID,CorpID)
VALUES(@ID,@姓名,1,@电话1,@电话2,@电话3,@电话4,@省,@市,@区县,@乡镇,@村,@住址,@交通距离,@登记时间,@登记人,@UserID,@CorpID)";
        SqlParameter[] parameters = new SqlParameter[]
		  {
			  new SqlParameter("@ID", userid),
			  new SqlParameter("@姓名", Request.Form["姓名"]),
			  new SqlParameter("@电话1", Request.Form["电话1"]),
			  new SqlParameter("@电话2", Request.Form["电话2"]),
			  new SqlParameter("@电话3", Request.Form["电话3"]),
			  new SqlParameter("@电话4", Request.Form["电话4"]),
			  new SqlParameter("@省", Request.Form["省"]),
			  new SqlParameter("@市", Request.Form["市"]),
			  new SqlParameter("@区县", Request.Form["区县"]),
			  new SqlParameter("@乡镇", Request.Form["乡镇"]),
			  new SqlParameter("@村", Request.Form["村"]),
			  new SqlParameter("@住址", Request.Form["住址"]),
        new SqlParameter("@交通距离", Request.Form["交通距离"]),
			  new SqlParameter("@登记时间", DateTime.Now),
			  new SqlParameter("@登记人", RealName),
			  new SqlParameter("@UserID", UserID),
			  new SqlParameter("@CorpID", CorpID)
		  };
        bResult = sqlDb.ExecSqlCommandForAffectRow(sql, parameters) > 0;
      }
      else if (Request.Form["IsOldUser"] == "1")
      {
        sql = @"UPDATE SBI_用户信息 SET 电话2=@电话2,电话3=@电话3,电话4=@电话4 WHERE ID=@ID";
        SqlParameter[] parameters = new SqlParameter[]
		  {
        new SqlParameter("@电话2", Request.Form["电话2"]),
        new SqlParameter("@电话3", Request.Form["电话3"]),
        new SqlParameter("@电话4", Request.Form["电话4"]),
        new SqlParameter("@ID", userid)
		  };
        bResult = sqlDb.ExecSqlCommandForAffectRow(sql, parameters) > 0;
      }
      else
      {
        sql = @"UPDATE SBI_用户信息 SET 姓名=@姓名,电话1=@电话1,电话2=@电话2,电话3=@电话3,电话4=@电话4,区县=@区县,乡镇=@乡镇,村=@村,住址=@住址,交通距离=@交通距离 WHERE ID=@ID";
        SqlParameter[] parameters = new SqlParameter[]
		  {
			  new SqlParameter("@姓名", Request.Form["姓名"]),
			  new SqlParameter("@电话1", Request.Form["电话1"]),
			  new SqlParameter("@电话2", Request.Form["电话2"]),
			  new SqlParameter("@电话3", Request.Form["电话3"]),
			  new SqlParameter("@电话4", Request.Form["电话4"]),
			  new SqlParameter("@区县", Request.Form["区县"]),
			  new SqlParameter("@乡镇", Request.Form["乡镇"]),
			  new SqlParameter("@村", Request.Form["村"]),
			  new SqlParameter("@住址", Request.Form["住址"]),
        new SqlParameter("@交通距离", Request.Form["交通距离"]),
        new SqlParameter("@ID", userid)
		  };
        bResult = sqlDb.ExecSqlCommandForAffectRow(sql, parameters) > 0;
      }
      if (bResult)
      {
        //保存其中台数数据，并进行拆分工单，然后，进行派单操作
        bool is_gcj = false;
        // A multi-unit order needs type ID "0", the checkbox posted as "1" and more than one unit.
        // For example, type "0", checked, 台数 "3" gives num 3. Because && short-circuits, 台数 is
        // parsed only when the first two tests pass, and then non-numeric text throws into the
        // catch.
        is_gcj = (Request.Form["工单类别"] == "0" && Request.Form["是否工程机"] == "1" && Convert.ToInt32(Request.Form["台数"]) > 1);
        int num = is_gcj ? Convert.ToInt32(Request.Form["台数"]) : 1;
        List<string> plist = new List<string>();

        string dqid = Request.Form["电器ID"];
        // New appliance rows are created only when no existing appliance ID was posted.
        if (string.IsNullOrEmpty(Request.Form["电器ID"]))
        {
          object model_id = Request.Form["ModelID"];
          // A typed model name without an ID is looked up by name and brand among rows with 状态=1;
          // quotes are doubled because the name is placed in the SQL text.
          if (string.IsNullOrEmpty(model_id as string) && !string.IsNullOrEmpty(Request.Form["ModelName"]))
            model_id = StaticSqlDbOperator.ExecuteScalarForNotNull(string.Format(@"SELECT ID FROM SBI_电器型号 WHERE 电器型号='{0}' AND 电器品牌={1} AND 状态=1", Request.Form["ModelName"].Replace("'", "''"), SqlNumber(Request.Form["电器品牌"])));
          // An unknown model is inserted with 状态 0, and Select @@IDENTITY returns its new ID. This
          // call uses its own connection, so it is not part of sqlDb's transaction.
          if (string.IsNullOrEmpty(model_id as string))
          {
            sql = @"INSERT INTO SBI_电器型号(电器类别,电器名称,电器品牌,电器型号,工单号,录入单位,录入员,录入时间,状态)
VALUES(@电器类别,@电器名称,@电器品牌,@电器型号,@工单号,@录入单位,@录入员,@录入时间,0);Select @@IDENTITY;";
            SqlParameter[] parameters = new SqlParameter[]
		      {
			      new SqlParameter("@电器类别", Request.Form["电器类别"]),
			      new SqlParameter("@电器名称", Request.Form["电器名称"]),
			      new SqlParameter("@电器品牌", Request.Form["电器品牌"]),
            new SqlParameter("@电器型号", Request.Form["ModelName"]),
			      new SqlParameter("@工单号", Request.Form["工单号"]),
			      new SqlParameter("@录入单位", CorpID),
			      new SqlParameter("@录入员", RealName),
			      new SqlParameter("@录入时间", DateTime.Now)
		      };
            object value = StaticSqlDbOperator.ExecuteScalar(Common.EACommonConnStr, sql, parameters);
            if (value == null)
            {
              bResult = false;
            }
            else
            {
              bResult = true;
              model_id = value.ToString();
            }
          }

          if (bResult)
          {
            // One appliance row is written per unit; for a multi-unit order each new ID is kept in
            // plist so work order i can point at its own appliance.
            for (int i = 0; i < num; i++)
            {
              dqid = sqlDb.GetNewID(CorpID, "SBI_用户电器信息", "ID", 9, "CorpID=" + CorpID);
              if (is_gcj)
                plist.Add(dqid);
              sql = @"INSERT INTO SBI_用户电器信息(ID,用户,电器类别,电器名称,电器品牌,电器型号,购买日期,购买商场,是否工程机,台数,工程审批号,登记时间,登记人,UserID,CorpID)
VALUES(@ID,@用户,@电器类别,@电器名称,@电器品牌,@电器型号,@购买日期,@购买商场,@是否工程机,@台数,@工程审批号,@登记时间,@登记人,@UserID,@CorpID)";
              SqlParameter[] parameters = new SqlParameter[]
		        {
			        new SqlParameter("@ID", dqid),
              new SqlParameter("@用户", userid),
			        new SqlParameter("@电器类别", Request.Form["电器类别"]),
			        new SqlParameter("@电器名称", Request.Form["电器名称"]),
			        new SqlParameter("@电器品牌", Request.Form["电器品牌"]),
			        new SqlParameter("@电器型号", model_id),
			        new SqlParameter("@购买日期", Request.Form["购买日期"]),
			        new SqlParameter("@购买商场", Request.Form["购买商场"]),
			        new SqlParameter("@是否工程机", is_gcj ? 1 : 0),
			        new SqlParameter("@台数", is_gcj ? num.ToString() : null),
			        new SqlParameter("@工程审批号", is_gcj ? Request.Form["工程审批号"] : ""),
              new SqlParameter("@登记时间", DateTime.Now),
              new SqlParameter("@登记人", RealName),
              new SqlParameter("@UserID", UserID),
              new SqlParameter("@CorpID", CorpID)
		        };
              bResult = sqlDb.ExecSqlCommandForAffectRow(sql, parameters) > 0;
              if (!bResult) break;
            }
          }
        }

        if (bResult)
        {
          // The order number prefix is the first two characters of the posted 工单号; a value shorter
          // than two characters throws and the transaction is rolled back in the catch.
          string wono = sqlDb.GetNewVoucher(Request.Form["工单号"].Substring(0, 2), "SGD_工单信息", "工单号", 3, CorpID + UserID.Substring(UserID.Length - 3), null);
          if (is_gcj)
          {
            // Multi-unit numbers get suffixes, so the base number is bumped until "{base}_1" is
            // unused. For example, "AB0012" becomes "AB13", since the digits are parsed as a
            // number and rewritten without leading zeros.
            while (sqlDb.CheckExistRecord("SGD_工单信息", string.Format("工单号='{0}_1'", wono)))
            {
              wono = wono.Substring(0, 2) + (Convert.ToInt64(wono.Substring(2)) + 1).ToString();
            }
          }
          string swono = wono;
          for (int i = 0; i < num; i++)
          {
            // Units are numbered from 1, e.g. AB13_1, AB13_2 and AB13_3 for num 3.
            if (is_gcj)
              swono = string.Format("{0}_{1}", wono, (i + 1).ToString());
            // The 0-suffixed columns and the current columns receive the same posted warranty,
            // service category and service mode values at creation.
            sql = @"INSERT INTO SGD_工单信息(工单号,用户,用户机器,工单类别,保修类型0,服务类别0,服务方式0,保修类型,服务类别,服务方式,工单性质,信息来源,系统单号,商场报单号,反映情况,要求服务时间,接单时间,接单人,接单人编号,CorpID)
VALUES(@工单号,@用户,@用户机器,@工单类别,@保修类型0,@服务类别0,@服务方式0,@保修类型0,@服务类别0,@服务方式0,1,@信息来源,@系统单号,@商场报单号,@反映情况,@要求服务时间,@接单时间,@接单人,@接单人编号,@CorpID)";
            SqlParameter[] parameters = new SqlParameter[]
		      {
			      new SqlParameter("@工单号", swono),
			      new SqlParameter("@用户", userid),
			      new SqlParameter("@用户机器", is_gcj ? plist[i] : dqid),
			      new SqlParameter("@工单类别", Request.Form["工单类别"]),
			      new SqlParameter("@保修类型0", Request.Form["保修类型"]),
			      new SqlParameter("@服务类别0", Request.Form["服务类别"]),
			      new SqlParameter("@服务方式0", Request.Form["服务方式"]),
			      new SqlParameter("@信息来源", Request.Form["信息来源"]),
			      new SqlParameter("@系统单号", Request.Form["系统单号"]),
			      new SqlParameter("@商场报单号", Request.Form["商场报单号"]),
			      new SqlParameter("@反映情况", Request.Form["反映情况"]),
			      new SqlParameter("@要求服务时间", Request.Form["要求服务时间"]),
			      new SqlParameter("@接单时间", DateTime.Now),
			      new SqlParameter("@接单人", RealName),
			      new SqlParameter("@接单人编号", UserID),
			      new SqlParameter("@CorpID", CorpID)
		      };
            bResult = sqlDb.ExecSqlCommandForAffectRow(sql, parameters) > 0;
            if (!bResult) break;

            // Right after insertion the order is set to 状态 5 and assigned to the current user as
            // both engineer and dispatcher.
            sql = string.Format(@"UPDATE SGD_工单信息 SET 工单状态=5,工程师编号=@工程师编号,工程师=@工程师,派单人编号=@派单人编号,派单人=@派单人,派单时间=@派单时间 WHERE 工单号='{0}'", swono);
            SqlParameter[] updateparas = new SqlParameter[]
		      {
            new SqlParameter("@工程师编号", UserID),
            new SqlParameter("@工程师", RealName),
			      new SqlParameter("@派单人编号", UserID),
			      new SqlParameter("@派单人", RealName),
			      new SqlParameter("@派单时间", DateTime.Now)
		      };
            bResult = sqlDb.ExecSqlCommandForAffectRow(sql, updateparas) > 0;
            if (!bResult) break;

            // Each order gets its own dispatch log row, numbered with prefix PG and keyed only by
            // CorpID.
            string gpno = sqlDb.GetNewVoucher("PG", "SGD_工单派工", "单号", 4, CorpID.ToString(), null);
            sql = @"INSERT INTO SGD_工单派工(单号,工单类别,工单号,工程师编号,工程师,是否改派,是否自动派单,派单人编号,派单人,派单时间,CorpID)VALUES(@单号,@工单类别,@工单号,@工程师编号,@工程师,0,0,@派单人编号,@派单人,@派单时间,@CorpID)";
            SqlParameter[] gpsqlparars = new SqlParameter[]
		      {
			      new SqlParameter("@单号", gpno),
			      new SqlParameter("@工单类别", Request.Form["工单类别"]),
			      new SqlParameter("@工单号", swono),
			      new SqlParameter("@工程师编号", UserID),
			      new SqlParameter("@工程师", RealName),
            new SqlParameter("@派单人编号", UserID),
			      new SqlParameter("@派单人", RealName),
			      new SqlParameter("@派单时间", DateTime.Now),
			      new SqlParameter("@CorpID", CorpID)
		      };
            bResult = sqlDb.ExecSqlCommandForAffectRow(sql, gpsqlparars) > 0;
            if (!bResult) break;
          }
        }
      }
      // A false result from any step rolls back every sqlDb write and returns the operator's last
      // error message.
      if (bResult)
        sqlDb.CommitTrans();
      else
      {
        sqlDb.RollTrans();
        errMsg = sqlDb.GetLastErrorMsg();
      }
    }
    catch (Exception ee)
    {
      // Any exception, including failed number parsing or short strings, rolls back and returns
      // the full exception text.
      sqlDb.RollTrans();
      bResult = false;
      errMsg = ee.ToString();
    }
    sqlDb.Dispose();
    return errMsg;
  }

  /// <summary>
  /// Saves only the customer, with no transaction. On a successful insert it returns the new user
  /// ID; on a successful update it returns an empty string; on failure it returns the error text.
  /// </summary>
  string saveuser()
  {
    string errMsg = string.Empty;
    bool bResult = true;
    string sql = string.Empty;
    DbOperator sqlDb = DbBridge.GetDbOperator(Common.DataSqlConnStr);
    try
    {
      string userid = Request.Form["用户ID"];
      if (string.IsNullOrEmpty(userid))
      {
        userid = sqlDb.GetNewID(CorpID + "0", "SBI_用户信息", "ID", 9, "CorpID=" + CorpID);
        sql = @"INSERT INTO SBI_用户信息(ID,姓名,用户类别,电话1,电话2,电话3,电话4,省,市,区县,乡镇,村,住址,交通距离,登记时间,登记人,UserID,CorpID)
VALUES(@ID,@姓名,1,@电话1,@电话2,@电话3,@电话4,@省,@市,@区县,@乡镇,@村,@住址,@交通距离,@登记时间,@登记人,@UserID,@CorpID)";
        SqlParameter[] parameters = new SqlParameter[]
		  {
			  new SqlParameter("@ID", userid),
			  new SqlParameter("@姓名", Request.Form["姓名"]),
			  new SqlParameter("@电话1", Request.Form["电话1"]),
			  new SqlParameter("@电话2", Request.Form["电话2"]),
			  new SqlParameter("@电话3", Request.Form["电话3"]),
			  new SqlParameter("@电话4", Request.Form["电话4"]),
			  new SqlParameter("@省", Request.Form["省"]),
			  new SqlParameter("@市", Request.Form["市"]),
			  new SqlParameter("@区县", Request.Form["区县"]),
			  new SqlParameter("@乡镇", Request.Form["乡镇"]),
			  new SqlParameter("@村", Request.Form["村"]),
			  new SqlParameter("@住址", Request.Form["住址"]),
        new SqlParameter("@交通距离", Request.Form["交通距离"]),
			  new SqlParameter("@登记时间", DateTime.Now),
			  new SqlParameter("@登记人", RealName),
			  new SqlParameter("@UserID", UserID),
			  new SqlParameter("@CorpID", CorpID)
		  };
        bResult = sqlDb.ExecSqlCommandForAffectRow(sql, parameters) > 0;
        errMsg = userid;
      }
      else
      {
        // For a posted ID only the extra phones 电话2 to 电话4 are written, whatever else was posted.
        sql = @"UPDATE SBI_用户信息 SET 电话2=@电话2,电话3=@电话3,电话4=@电话4 WHERE ID=@ID";
        SqlParameter[] parameters = new SqlParameter[]
		  {
        new SqlParameter("@电话2", Request.Form["电话2"]),
        new SqlParameter("@电话3", Request.Form["电话3"]),
        new SqlParameter("@电话4", Request.Form["电话4"]),
        new SqlParameter("@ID", userid)
		  };
        bResult = sqlDb.ExecSqlCommandForAffectRow(sql, parameters) > 0;
      }
      // A failed insert replaces the new ID with the error text, so a failure never returns the
      // ID.
      if (!bResult)
        errMsg = sqlDb.GetLastErrorMsg();
    }
    catch (Exception ee)
    {
      bResult = false;
      errMsg = ee.ToString();
    }
    sqlDb.Dispose();
    return errMsg;
  }
}
