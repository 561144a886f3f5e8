/*
 * Imports an Excel sheet of appliance models into the SBI_电器型号 table for the current unit. The
 * submit handler checks the upload's size and extension, saves it under a per-unit folder, and
 * passes the saved path and the chosen sheet name to DealExcelFile. DealExcelFile checks the
 * header layout and turns the category, name and brand text into IDs using lookups loaded from
 * three base tables. It then runs one conditional insert per row and clears model caches. Its
 * summary text goes back to the browser through ReturnResult.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;

public partial class Baseinfo_inputmodeldata_fromexcel : DorraTor.WebAdmin.BasePage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        
    }

    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        // The limit is compared as fileSize * 1000, so 10000 allows up to 10,000,000 bytes; a
        // value of zero or less turns the size check off.
        int fileSize = 10000;//10M
        string fileTypeLimit = "xls,xlsx";

        string strUploadPath = string.Format("/upload/{0}/fromexcel/model", this.CorpID);


        // An empty post, or a file name under three characters, returns silently and no script is
        // registered.
        if (fileUpload.PostedFile == null || fileUpload.PostedFile.ContentLength == 0 || fileUpload.PostedFile.FileName.Length < 3)
            return;

        if (fileSize > 0 && fileUpload.PostedFile.ContentLength > fileSize * 1000)
        {
            Page.ClientScript.RegisterStartupScript(typeof(Page), "_FileSize", "ErrorTip('文件大小不能超过" + fileSize + "KB！');", true);
            return;
        }

        string ext = System.IO.Path.GetExtension(fileUpload.PostedFile.FileName).Replace(".", "").ToLower();
        // This is a substring test on the comma list, not a match on whole entries; a "*" anywhere
        // in the list lets any extension through.
        if (fileTypeLimit.ToLower().IndexOf("*") == -1 && fileTypeLimit.ToLower().IndexOf(ext) == -1)
        {
            Page.ClientScript.RegisterStartupScript(typeof(Page), "_FileType", "ErrorTip('上传文件类型不符');", true);
            return;
        }


        //保存目录
        string user_upload_path = strUploadPath;
        string absPath = Server.MapPath(user_upload_path);

        if (!System.IO.Directory.Exists(absPath))
            System.IO.Directory.CreateDirectory(absPath);

        // A trailing backslash is added so the bare file name can be appended directly below.
        if (!absPath.EndsWith("\\"))
            absPath += "\\";

        //文件名
        string fileName = fileUpload.PostedFile.FileName;
        // Only the text after the last backslash or slash is kept, so a full client path becomes a
        // bare name inside the upload folder; a file with the same name replaces the earlier one.
        if (fileName.IndexOf("\\") != -1)
            fileName = fileName.Substring(fileName.LastIndexOf("\\") + 1);
        if (fileName.IndexOf("/") != -1)
            fileName = fileName.Substring(fileName.LastIndexOf("/") + 1);

        try
        {
            fileUpload.PostedFile.SaveAs(absPath + fileName);
        }
        catch
        {
            Page.ClientScript.RegisterStartupScript(typeof(Page), "_FileType", "ErrorTip('文件上传失败');", true);
            return;
        }
        string strPath = strUploadPath;
        if (!strPath.EndsWith("/"))
            strPath += "/";

        // DealExcelFile returns text on success as well as on failure, so the encoded branch below
        // also carries the success counts; only an empty result takes the first branch.
        string errorDetailed = DealExcelFile(absPath + fileName,sheetName.Value);

        if (String.IsNullOrEmpty(errorDetailed))
        {
            //执行成功
            Page.ClientScript.RegisterStartupScript(typeof(Page), "ksjfs", "ReturnResult('');", true);
        }
        else
        {
            //执行错误
            Page.ClientScript.RegisterStartupScript(typeof(Page), "ksjfs", string.Format("ReturnResult('{0}');", System.Web.HttpUtility.JavaScriptStringEncode(errorDetailed)), true);
        }
    }

    /// <summary>
    /// Returns the reader's last error, a format message, or a summary of imported, skipped and
    /// failed rows. At most six failures are gathered before the row loop stops.
    /// </summary>
    private string DealExcelFile(string fileName,string sheetName)
    {
        System.Data.DataSet dataResult = QUALARA.Components.ClassLib.ExcelOperator.GetDSFromExcelFile(fileName, sheetName);
        if (null == dataResult || 0 == dataResult.Tables.Count)
        {
            return QUALARA.Components.ClassLib.ExcelOperator.GetLastErrorMsg();
        }
        System.Data.DataTable dt = dataResult.Tables[0];
        int columnsNum = dt.Columns.Count;
        // The sheet needs at least five columns, with the expected headers at positions 1, 3 and
        // 4; the code reads category from position 0 and brand from position 2 without checking
        // their headers.
        if (columnsNum < 5 ||
            dt.Columns[1].ColumnName != "电器名称" ||
            dt.Columns[3].ColumnName != "电器型号" ||
            dt.Columns[4].ColumnName != "电器尺寸"
            )
        {
            return "数据格式有误！";
        }


        bool flagSuccess = true;
        int iExecResult = 0;
        List<string> lstFailedMsg = new List<string>();
        // The column at position 3, the model, is named in database-error messages.
        int offset = 3;
        int iCountSuccess = 0;
        int iCountIgnore = 0;
        DorraTor.EaLogin.EaUser user = DorraTor.EaLogin.EaUser.Instance;

        List<string> lstColumns = new List<string>();
        List<string> lstValues = new List<string>();
        List<string> lstParams = new List<string>();

        

        #region 获取类别、名称、品牌关键value

        
        // Keys 0, 1 and 2 match sheet column positions; each map turns category, name or brand
        // text into its ID in the base table, and a column found here is stored as an ID rather
        // than as text.
        Dictionary<int, Dictionary<string, string>> dictKV = new Dictionary<int, Dictionary<string, string>>();
        Dictionary<string, string> dict0 = new Dictionary<string, string>();
        Dictionary<string, string> dict1 = new Dictionary<string, string>();
        Dictionary<string, string> dict2 = new Dictionary<string, string>();
        dictKV.Add(0, dict0);
        dictKV.Add(1, dict1);
        dictKV.Add(2, dict2);
        #endregion

        lstColumns.Add("电器类别");
        lstColumns.Add("电器名称");
        lstColumns.Add("电器品牌");
        lstColumns.Add("电器型号");
        lstColumns.Add("电器尺寸");
        // A sixth sheet column is imported as 型号编码; any columns after it are ignored.
        if (columnsNum > 5)
        {
            lstColumns.Add("型号编码");
        }
        for (int i = 0, i_max = lstColumns.Count; i < i_max; i++)
        {
            lstParams.Add("@a" + i);
            // Size (4) and code (5) are inserted but left out of the existence check, so a row
            // matching an existing category, name, brand and model is skipped whatever its size.
            if (i != 4 && i != 5)
            {
                lstValues.Add(string.Format("{0}={1}", lstColumns[i], lstParams[i]));
            }
        }

        // With six columns this becomes WHERE 电器类别=@a0 AND 电器名称=@a1 AND 电器品牌=@a2 AND 电器型号=@a3,
        // with @a0 to @a5 followed by @corpID, @userName and status 1 in VALUES.
        string strCommand = "IF NOT EXISTS(SELECT 1 FROM SBI_电器型号 WHERE {0}) INSERT INTO SBI_电器型号({1},录入单位,录入员,状态)" +
            "VALUES({2},@corpID,@userName,1)";
        string SQL_INPUT = string.Format(strCommand, 
            string.Join(" AND ", lstValues.ToArray()),
            string.Join(",", lstColumns.ToArray()),
            string.Join(",", lstParams.ToArray()));
        QUALARA.Components.Database.DbOperator dbOperator = QUALARA.Components.Database.DbBridge.GetDbOperator();
        try
        {
            //查询原有数据的ID 
            System.Data.DataTable dtTemp;
            dtTemp = dbOperator.ExecSqlForTable("SELECT ID,电器类别 AS Name FROM SBI_电器类别");
            foreach (System.Data.DataRow data in dtTemp.Rows)
            {
                // Only the first ID is kept for a duplicate name.
                if(!dict0.ContainsKey(data["Name"].ToString()))
                    dict0.Add(data["Name"].ToString(), data["ID"].ToString());
            }
            dtTemp = dbOperator.ExecSqlForTable("SELECT ID,电器名称 AS Name FROM SBI_电器名称");
            foreach (System.Data.DataRow data in dtTemp.Rows)
            {
                if (!dict1.ContainsKey(data["Name"].ToString()))
                    dict1.Add(data["Name"].ToString(), data["ID"].ToString());
            }
            dtTemp = dbOperator.ExecSqlForTable("SELECT ID,电器品牌 AS Name FROM SBI_电器品牌");
            foreach (System.Data.DataRow data in dtTemp.Rows)
            {
                if (!dict2.ContainsKey(data["Name"].ToString()))
                    dict2.Add(data["Name"].ToString(), data["ID"].ToString());
            }


            #region 插入数据

            System.Data.DataRow dr = null;
            string command = "";
            string tempVal = ""; 
            for (int i = 0, i_max = dt.Rows.Count; i < i_max; i++)
            {
                dr = dt.Rows[i];
                //拼接命令
                command = SQL_INPUT;

                // The two extra slots hold @corpID and @userName after the column parameters.
                System.Data.SqlClient.SqlParameter[] sqlParams = new System.Data.SqlClient.SqlParameter[lstParams.Count + 2];
                bool rowMissing = false;
                for (int j = 0,j_max = lstColumns.Count; j < j_max; j++)
                {
                    if (dictKV.ContainsKey(j))
                    {
                        tempVal = dr[j].ToString().Trim();
                        string keyVal = null;
                        // Empty text is allowed and becomes NULL; non-empty text missing from the
                        // lookup marks the row failed and stops reading its columns.
                        if (!String.IsNullOrEmpty(tempVal) && !dictKV[j].TryGetValue(tempVal, out keyVal))
                        {
                            rowMissing = true;
                            lstFailedMsg.Add(string.Format("第{0}条记录【{1}为{2}】导入失败（原因：{3}）", (i + 1), dt.Columns[j].ColumnName, tempVal, "基础数据不存在"));
                            break;
                        }
                        sqlParams[j] = new System.Data.SqlClient.SqlParameter(lstParams[j], String.IsNullOrEmpty(tempVal) ? (object)DBNull.Value : keyVal);
                        if (String.IsNullOrEmpty(tempVal))
                        {
                            // Empty values change "=@aN" into " IS NULL" in this row's copy of the
                            // command, since "= NULL" never matches in SQL; the VALUES list uses
                            // commas, so only the WHERE clause changes.
                            command = command.Replace("=" + lstParams[j], " IS NULL");
                        }
                    }
                    else
                    {
                        tempVal = dr[j].ToString().Trim();
                        sqlParams[j] = new System.Data.SqlClient.SqlParameter(lstParams[j], dr[j].ToString().Trim());
                        if (String.IsNullOrEmpty(tempVal))
                        {
                            command = command.Replace("=" + lstParams[j], " IS NULL");
                        }
                    }
                }
                if (rowMissing)
                {
                    flagSuccess = false;
                    // A failure message is recorded, and the loop stops once more than five
                    // messages have built up.
                    if (lstFailedMsg.Count > 5)
                        break;
                    else
                        continue;
                }
                sqlParams[lstParams.Count] = new System.Data.SqlClient.SqlParameter("@corpID", (object)user.CorpID ?? DBNull.Value);
                sqlParams[lstParams.Count + 1] = new System.Data.SqlClient.SqlParameter("@userName", user.UserName ?? "");
                iExecResult = dbOperator.ExecSqlCommandForAffectRow2(command, sqlParams);
                // A negative result counts as failure, zero as a row skipped by IF NOT EXISTS, and
                // a positive count as an insert.
                if (iExecResult < 0)
                {
                    flagSuccess = false;
                    lstFailedMsg.Add(string.Format("第{0}条记录【{1}为{2}】导入失败（原因：{3}）", (i + 1) ,dt.Columns[offset].ColumnName, dr[offset].ToString(), dbOperator.GetLastErrorMsg()));
                    if (lstFailedMsg.Count > 5)
                        break;
                    else
                        continue;
                }
                else if (0 == iExecResult)
                {
                    iCountIgnore++;
                }
                else
                {
                    iCountSuccess++;
                }
            }
            #endregion
        }
        catch (Exception eError)
        {
            // An exception stops the remaining rows; the full exception text is added to the
            // returned message.
            lstFailedMsg.Add(eError.ToString());
            flagSuccess = false;
        }
        finally
        {
            dbOperator.Dispose();
        }
        // Runs even after failures, clearing one cache key for every pair of loaded name ID and
        // brand ID, for example CACHE_MODEL_12_7.
        foreach (string eaIDExists in dict1.Values)
        {
            foreach (string typeIDExists in dict2.Values)
            {
                HDGrid_dll.AjaxInvoke_EA.ClearCache(
                    string.Format("CACHE_MODEL_{0}_{1}",
                        eaIDExists,
                        typeIDExists
                    )
                   , true);
            }
        }

        if (flagSuccess && lstFailedMsg.Count == 0)
        {
            return string.Format("成功导入{0}条记录！忽略已存在{1}记录！",iCountSuccess,iCountIgnore);
        }
        else
        {
            return string.Format("成功导入{0}条记录！忽略已存在{1}条记录！\r\n{2}", iCountSuccess, iCountIgnore, string.Join("\r\n", lstFailedMsg.ToArray()));
        }
    }

    #region 其他扩展计算方法
    /// <summary>
    /// Blank or whitespace-only input gives the literal NULL; anything else is wrapped in single
    /// quotes as given.
    /// </summary>
    public static string GetStringDBValue(string str)
    {
        if (str == null || str.Trim() == "")
            return "NULL";
        return "'" + str + "'";
    }

    /// <summary>
    /// Returns a comparison fragment: "IS NULL" for null or empty input, otherwise ="value" with
    /// single quotes; whitespace alone is not treated as empty here.
    /// </summary>
    public static string GetStringDBValue2(string str)
    {
        if (str == null || str == "")
            return "IS NULL";
        return "='" + str + "'";
    }

    /// <summary>
    /// Null or empty input gives null, "true" and "false" in any case give "1" and "0", and any
    /// other text gives an empty string.
    /// </summary>
    public static string GetBoolValue(string str)
    {
        if (str == null || str == "")
            return null;
        if (str.ToLower() == "true")
            return "1";
        if (str.ToLower() == "false")
            return "0";
        return string.Empty;
    }

    #endregion
}
