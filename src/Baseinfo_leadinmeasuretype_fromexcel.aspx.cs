public class Baseinfo_leadinmeasuretype_fromexcel : DorraTor.WebAdmin.BasePage, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlInputFile fileUpload;
    protected System.Web.UI.HtmlControls.HtmlInputText sheetName;
    protected System.Web.UI.WebControls.Button btnSubmit;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    protected System.Web.HttpApplication ApplicationInstance
    {
        get {
            return this.Context.ApplicationInstance;
        }
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
    }

    protected void btnSubmit_Click(object sender, System.EventArgs e)
    {
        int intMaxSize = 10000;
        string strAllowFileType = "xls,xlsx";
        string fileSavePath = string.Format("/upload/{0}/fromexcel/measuretype", CorpID);
        if (((fileUpload.PostedFile == null) 
                    || (fileUpload.PostedFile.ContentLength == 0)) 
                    || (fileUpload.PostedFile.FileName.Length < 3))
        {
            return;
        }
        if (((intMaxSize > 0) 
                    && (fileUpload.PostedFile.ContentLength > (intMaxSize * 1000))))
        {
            this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "_FileSize", ("ErrorTip(\'文件大小不能超过" 
                            + (intMaxSize + "KB！\');")), true);
            return;
        }
        string fileType = System.IO.Path.GetExtension(fileUpload.PostedFile.FileName).Replace(".", "").ToLower();
        if (((strAllowFileType.ToLower().IndexOf("*") == -1) 
                    && (strAllowFileType.ToLower().IndexOf(fileType) == -1)))
        {
            this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "_FileType", "ErrorTip(\'上传文件类型不符\');", true);
            return;
        }
        string fileSavePhysalPath = base.Server.MapPath(fileSavePath);
        if ((System.IO.Directory.Exists(fileSavePhysalPath) == false))
        {
            System.IO.Directory.CreateDirectory(fileSavePhysalPath);
        }
        if ((fileSavePhysalPath.EndsWith("\\") == false))
        {
            fileSavePhysalPath = (fileSavePhysalPath + "\\");
        }
        string fileName = fileUpload.PostedFile.FileName;
        if ((fileName.IndexOfAny(new char[] { '\\', '/' }) != -1))
        {
            fileName = fileName.Substring((fileName.LastIndexOfAny(new char[] { '\\', '/' }) + 1));
        }
        try
        {
            fileUpload.PostedFile.SaveAs((fileSavePhysalPath + fileName));
        }
        catch
        {
            this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "_FileType", "ErrorTip(\'文件上传失败\');", true);
            return;
        }
        string fileRelativePath = fileSavePath;
        if ((fileRelativePath.EndsWith("/") == false))
        {
            fileRelativePath = (fileRelativePath + "/");
        }
        string result = this.DealExcelFile((fileSavePhysalPath + fileName), this.sheetName.Value);
        if (string.IsNullOrEmpty(result))
        {
            this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "ksjfs", "ReturnResult(\'\');", true);
        }
        else
        {
            this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "ksjfs", string.Format("ReturnResult(\'{0}\');", result), true);
        }
    }

    private string DealExcelFile(string fileName, string sheetName)
    {
        System.Data.DataSet ds = QUALARA.Components.ClassLib.ExcelOperator.GetDSFromExcelFile(fileName, sheetName);
        if ((ds == null) 
                    || (ds.Tables.Count == 0))
        {
            return System.Web.HttpUtility.JavaScriptStringEncode(QUALARA.Components.ClassLib.ExcelOperator.GetLastErrorMsg());
        }
        System.Data.DataTable dt = ds.Tables[0];
        int colCount = dt.Columns.Count;
        if (((colCount < 15) 
                    || ((dt.Columns[3].ColumnName != "电器品牌") 
                    || (dt.Columns[8].ColumnName != "网点措施类别"))))
        {
            return "数据格式有误！";
        }
        bool executeResult = true;
        int affectedRows = 0;
        System.Collections.Generic.List<string> failMessages = new System.Collections.Generic.List<string>();
        int invalidIndex = 7;
        int successNum = 0;
        int ignoreNum = 0;
        DorraTor.EaLogin.EaUser loginUser = DorraTor.EaLogin.EaUser.Instance;
        string autoIDPropertyName = "ID";
        bool useAutoID = (autoIDPropertyName != "");
        bool updateWhenExits = false;
        string flagValue = (base.Request.QueryString["f"] ?? "0");
        System.Collections.Generic.List<string> propertyNameList = new System.Collections.Generic.List<string>();
        System.Collections.Generic.List<string> namedParamsList = new System.Collections.Generic.List<string>();
        System.Collections.Generic.List<string> whereConditionList = new System.Collections.Generic.List<string>();
        System.Collections.Generic.List<string> updateExpList = new System.Collections.Generic.List<string>();
        System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, string>> toDBValueDict = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<string, string>>();
        System.Collections.Generic.Dictionary<string, string> workOrderTypeDict = new System.Collections.Generic.Dictionary<string, string>();
        System.Collections.Generic.Dictionary<string, string> electricTypeDict = new System.Collections.Generic.Dictionary<string, string>();
        System.Collections.Generic.Dictionary<string, string> electricNameDict = new System.Collections.Generic.Dictionary<string, string>();
        System.Collections.Generic.Dictionary<string, string> electricBrandDict = new System.Collections.Generic.Dictionary<string, string>();
        System.Collections.Generic.Dictionary<string, string> serviceTypeDict = new System.Collections.Generic.Dictionary<string, string>();
        System.Collections.Generic.Dictionary<string, string> netMeasureTypeDict = new System.Collections.Generic.Dictionary<string, string>();
        System.Collections.Generic.Dictionary<string, string> factoryMeasureTypeDict = new System.Collections.Generic.Dictionary<string, string>();
        System.Collections.Generic.Dictionary<string, string> needHomewareStatusDict = new System.Collections.Generic.Dictionary<string, string>();
        System.Collections.Generic.Dictionary<string, string> applyTypeDict = new System.Collections.Generic.Dictionary<string, string>();
        toDBValueDict.Add(0, workOrderTypeDict);
        toDBValueDict.Add(1, electricTypeDict);
        toDBValueDict.Add(2, electricNameDict);
        toDBValueDict.Add(3, electricBrandDict);
        toDBValueDict.Add(4, serviceTypeDict);
        toDBValueDict.Add(8, netMeasureTypeDict);
        toDBValueDict.Add(9, factoryMeasureTypeDict);
        toDBValueDict.Add(10, needHomewareStatusDict);
        toDBValueDict.Add(14, applyTypeDict);
        // 批量添加属性
        propertyNameList.Add("工单类别");
        propertyNameList.Add("电器类别");
        propertyNameList.Add("电器名称");
        propertyNameList.Add("电器品牌");
        propertyNameList.Add("服务类别");
        propertyNameList.Add("故障现象");
        propertyNameList.Add("故障原因");
        propertyNameList.Add("措施类别");
        propertyNameList.Add("措施等级");
        propertyNameList.Add("工厂措施等级");
        propertyNameList.Add("需换配件");
        propertyNameList.Add("上传附件");
        propertyNameList.Add("启用日期");
        propertyNameList.Add("失效日期");
        propertyNameList.Add("适用类型");
        for (int iParams = 0; (iParams < propertyNameList.Count); iParams++)
        {
            namedParamsList.Add(("@a" + iParams));
            if ((iParams > invalidIndex))
            {
                updateExpList.Add(string.Format("{0}= {1}", propertyNameList[iParams], namedParamsList[iParams]));
            }
            else
            {
                whereConditionList.Add(string.Format("{0}={1}", propertyNameList[iParams], namedParamsList[iParams]));
            }
        }
        string exeSql = "";
        if (updateWhenExits)
        {
            exeSql = string.Format("IF NOT EXISTS(SELECT 1 FROM SBI_措施类别 WHERE {0}) INSERT INTO SBI_措施类别({4}{1},CorpID,f)VALUES({5}{2},{3},{6}) ELSE UPDATE SBI_措施类别 SET {7} WHERE {0}", new object[] {
                            string.Join(" AND ", whereConditionList.ToArray()),
                            string.Join(",", propertyNameList.ToArray()),
                            string.Join(",", namedParamsList.ToArray()),
                            loginUser.CorpID,
                            (useAutoID ? (autoIDPropertyName + ",") : ""),
                            (useAutoID ? ("@" + (autoIDPropertyName + ",")) : ""),
                            "@f",
                            string.Join(",", updateExpList.ToArray())});
        }
        else
        {
            exeSql = string.Format("IF NOT EXISTS(SELECT 1 FROM SBI_措施类别 WHERE {0}) INSERT INTO SBI_措施类别({4}{1},CorpID,f)VALUES({5}{2},{3},{6})", new object[] {
                            string.Join(" AND ", whereConditionList.ToArray()),
                            string.Join(",", propertyNameList.ToArray()),
                            string.Join(",", namedParamsList.ToArray()),
                            loginUser.CorpID,
                            (useAutoID ? (autoIDPropertyName + ",") : ""),
                            (useAutoID ? ("@" + (autoIDPropertyName + ",")) : ""),
                            "@f"});
        }
        QUALARA.Components.Database.DbOperator GetDbOp = QUALARA.Components.Database.DbBridge.GetDbOperator();
        try
        {
            // 载入键值对数据
            System.Data.DataTable tblWorkOrderType = GetDbOp.ExecSqlForTable("SELECT ID,工单类别 AS Name FROM SBI_工单类别");
            foreach (System.Data.DataRow commaRow in tblWorkOrderType.Rows)
            {
                if ((workOrderTypeDict.ContainsKey(commaRow["Name"].ToString()) == false))
                {
                    workOrderTypeDict.Add(commaRow["Name"].ToString(), commaRow["ID"].ToString());
                }
            }
            System.Data.DataTable tblElectricType = GetDbOp.ExecSqlForTable("SELECT ID,电器类别 AS Name FROM SBI_电器类别");
            foreach (System.Data.DataRow commaRow in tblElectricType.Rows)
            {
                if ((electricTypeDict.ContainsKey(commaRow["Name"].ToString()) == false))
                {
                    electricTypeDict.Add(commaRow["Name"].ToString(), commaRow["ID"].ToString());
                }
            }
            System.Data.DataTable tblElectricName = GetDbOp.ExecSqlForTable("SELECT ID,电器名称 AS Name FROM SBI_电器名称");
            foreach (System.Data.DataRow commaRow in tblElectricName.Rows)
            {
                if ((electricNameDict.ContainsKey(commaRow["Name"].ToString()) == false))
                {
                    electricNameDict.Add(commaRow["Name"].ToString(), commaRow["ID"].ToString());
                }
            }
            System.Data.DataTable tblElectricBrand = GetDbOp.ExecSqlForTable("SELECT ID,电器品牌 AS Name FROM SBI_电器品牌");
            foreach (System.Data.DataRow commaRow in tblElectricBrand.Rows)
            {
                if ((electricBrandDict.ContainsKey(commaRow["Name"].ToString()) == false))
                {
                    electricBrandDict.Add(commaRow["Name"].ToString(), commaRow["ID"].ToString());
                }
            }
            System.Data.DataTable tblServiceType = GetDbOp.ExecSqlForTable("SELECT ID,服务类别 AS Name FROM SBI_服务类别");
            foreach (System.Data.DataRow commaRow in tblServiceType.Rows)
            {
                if ((serviceTypeDict.ContainsKey(commaRow["Name"].ToString()) == false))
                {
                    serviceTypeDict.Add(commaRow["Name"].ToString(), commaRow["ID"].ToString());
                }
            }
            System.Data.DataTable tblMeasureType = GetDbOp.ExecSqlForTable("SELECT s AS [ID],v AS [Name] FROM CO_TypeName WHERE t=\'SBI_措施类别\' AND f=\'网点措施类别\'");
            foreach (System.Data.DataRow commaRow in tblMeasureType.Rows)
            {
                if ((netMeasureTypeDict.ContainsKey(commaRow["Name"].ToString()) == false))
                {
                    netMeasureTypeDict.Add(commaRow["Name"].ToString(), commaRow["ID"].ToString());
                }
            }
            System.Data.DataTable tblMeasureLevel = GetDbOp.ExecSqlForTable("SELECT s AS [ID],v AS [Name] FROM CO_TypeName WHERE t=\'SBI_措施类别\' AND f=\'工厂措施类别\'");
            foreach (System.Data.DataRow commaRow in tblMeasureLevel.Rows)
            {
                if ((factoryMeasureTypeDict.ContainsKey(commaRow["Name"].ToString()) == false))
                {
                    factoryMeasureTypeDict.Add(commaRow["Name"].ToString(), commaRow["ID"].ToString());
                }
            }
            needHomewareStatusDict.Add("是", "1");
            needHomewareStatusDict.Add("否", "0");
            System.Data.DataTable tblApplyType = GetDbOp.ExecSqlForTable("SELECT s AS [ID],v AS [Name] FROM CO_TypeName WHERE t=\'SBI_措施类别\' AND f=\'适用类型\'");
            foreach (System.Data.DataRow commaRow in tblApplyType.Rows)
            {
                if ((applyTypeDict.ContainsKey(commaRow["Name"].ToString()) == false))
                {
                    applyTypeDict.Add(commaRow["Name"].ToString(), commaRow["ID"].ToString());
                }
            }
            System.Data.DataRow currentDataRow = null;
            string rowSql = "";
            string convertedValue = "";
            for (int iPropValue = 0; (iPropValue < dt.Rows.Count); iPropValue++)
            {
                currentDataRow = dt.Rows[iPropValue];
                rowSql = exeSql;
                System.Data.SqlClient.SqlParameter[] rowParams = new System.Data.SqlClient.SqlParameter[(namedParamsList.Count + (useAutoID ? 1 : 0) + 1)];
                for (int jCellValue = 0; (jCellValue < propertyNameList.Count); jCellValue++)
                {
                    if (toDBValueDict.ContainsKey(jCellValue))
                    {
                        // 需要转换值
                        convertedValue = ((string.IsNullOrEmpty(currentDataRow[jCellValue].ToString().Trim()) || !toDBValueDict[jCellValue].ContainsKey(currentDataRow[jCellValue].ToString().Trim())) 
                                    ? null : toDBValueDict[jCellValue][currentDataRow[jCellValue].ToString().Trim()]);
                        rowParams[jCellValue] = new System.Data.SqlClient.SqlParameter(namedParamsList[jCellValue], convertedValue);
                        if (string.IsNullOrEmpty(convertedValue))
                        {
                            // 替换SQL，使用IS NULL
                            rowSql = rowSql.Replace(("=" + namedParamsList[jCellValue]), " IS NULL");
                        }
                    }
                    else
                    {
                        convertedValue = currentDataRow[jCellValue].ToString().Trim();
                        rowParams[jCellValue] = new System.Data.SqlClient.SqlParameter(namedParamsList[jCellValue], (string.IsNullOrEmpty(convertedValue) ? (object)System.DBNull.Value : convertedValue));
                        if (string.IsNullOrEmpty(convertedValue))
                        {
                            // 替换SQL，使用IS NULL
                            rowSql = rowSql.Replace(("=" + namedParamsList[jCellValue]), " IS NULL");
                        }
                    }
                }
                if (useAutoID)
                {
                    rowParams[namedParamsList.Count] = new System.Data.SqlClient.SqlParameter(("@" + autoIDPropertyName), GetDbOp.GetNewID(loginUser.CorpID.ToString(), "SBI_措施类别", "ID", 9, ("CorpID=" + loginUser.CorpID)));
                }
                rowParams[(rowParams.Length - 1)] = new System.Data.SqlClient.SqlParameter("@f", flagValue);
                affectedRows = GetDbOp.ExecSqlCommandForAffectRow2(rowSql, rowParams);
                if ((affectedRows < 0))
                {
                    executeResult = false;
                    failMessages.Add(string.Format("第{0}条记录【{1}为{2}】导入失败（原因：{3}）", new object[] {
                                        (iPropValue + 1),
                                        System.Web.HttpUtility.JavaScriptStringEncode(dt.Columns[invalidIndex].ColumnName),
                                        System.Web.HttpUtility.JavaScriptStringEncode(currentDataRow[invalidIndex].ToString()),
                                        System.Web.HttpUtility.JavaScriptStringEncode(GetDbOp.GetLastErrorMsg())}));
                    if ((failMessages.Count > 5))
                    {
                        break;
                    }
                }
                else
                {
                    if ((affectedRows == 0))
                    {
                        ignoreNum = (ignoreNum + 1);
                    }
                    else
                    {
                        successNum = (successNum + 1);
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            failMessages.Add("导入过程出现异常");
            executeResult = false;
        }
        finally
        {
            GetDbOp.Dispose();
        }
        if (((executeResult == true) 
                    && (failMessages.Count == 0)))
        {
            if ((updateWhenExits == true))
            {
                return string.Format("成功导入或更新{0}条记录！", successNum);
            }
            else
            {
                return string.Format("成功导入{0}条记录！忽略已存在{1}记录！", successNum, ignoreNum);
            }
        }
        else
        {
            if ((updateWhenExits == true))
            {
                return string.Format("成功导入或更新{0}条记录！\\r\\n{1}", successNum, string.Join("\\r\\n", failMessages.ToArray()));
            }
            else
            {
                return string.Format("成功导入{0}条记录！忽略已存在{1}条记录！\\r\\n{2}", successNum, ignoreNum, string.Join("\\r\\n", failMessages.ToArray()));
            }
        }
    }
    public static string GetStringDBValue(string str)
    {
        if (((str == null) 
                    || (str.Trim() == "")))
        {
            return "NULL";
        }
        else
        {
            return ("\'" 
                        + (str + "\'"));
        }
    }

    public static string GetStringDBValue2(string str)
    {
        if (((str == null) 
                    || (str == "")))
        {
            return "IS NULL";
        }
        else
        {
            return ("=\'" 
                        + (str + "\'"));
        }
    }

    public static string GetBoolValue(string str)
    {
        if (((str == null) 
                    || (str == "")))
        {
            return null;
        }
        else
        {
            if ((str.ToLower() == "true"))
            {
                return "1";
            }
            else
            {
                if ((str.ToLower() == "false"))
                {
                    return "0";
                }
                else
                {
                    return string.Empty;
                }
            }
        }
    }
}
