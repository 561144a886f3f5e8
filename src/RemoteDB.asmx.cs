/*
 * Exposes the application database as an ASMX web service that runs caller-supplied SQL. Each web
 * method first compares the caller's flag with the RemoteDBFlag app setting. On a match it
 * forwards the SQL text, and any parameters, to StaticSqlDbOperator with Common.DataSqlConnStr. A
 * rejected flag returns false, -1 or null, to match each method's return type.
 */
using System.Web;
using System.Data;
using System.Web.Services;
using QUALARA.Components.Database;
using System.Data.SqlClient;
using DorraTor.FrameWork.Utility;

[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
public class RemoteDB : System.Web.Services.WebService {

    public RemoteDB () {
    }

    /// <summary>
    /// 调用须带的标志：appSettings 的 RemoteDBFlag，未设时拒绝一切调用
    /// </summary>
    private static bool IsAccessFlag(string flag)
    {
        string accessFlag = System.Configuration.ConfigurationManager.AppSettings["RemoteDBFlag"];
        // The == comparison is ordinal and case-sensitive, so the flag must match the setting
        // exactly.
        return !string.IsNullOrEmpty(accessFlag) && flag == accessFlag;
    }

    [WebMethod]
    public bool ExecSql(string sql, string flag)
    {
        if (!IsAccessFlag(flag))
        {
            return false;
        }

        // Runs the SQL text as given, with no parameters.
        return StaticSqlDbOperator.ExecSqlCommand(Common.DataSqlConnStr, sql);
    }

    [WebMethod]
    public bool ExecSqlCommand(string sql, SqlParameter[] parameters, string flag)
    {
        if (!IsAccessFlag(flag))
        {
            return false;
        }

        return StaticSqlDbOperator.ExecSqlCommand(Common.DataSqlConnStr, sql, parameters);
    }

    [WebMethod]
    public int ExecSqlCommandForAffectRow(string sql, SqlParameter[] parameters, string flag)
    {
        if (!IsAccessFlag(flag))
        {
            return -1;
        }

        return StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.DataSqlConnStr, sql, parameters);
    }

    [WebMethod]
    public int ExecSqlCommandForAffectRow2(string sql, string[] keys, string[] values, string flag)
    {
        if (!IsAccessFlag(flag))
        {
            return -1;
        }

        int length = keys.Length;
        SqlParameter[] parameters = new SqlParameter[length];
        for (int i = 0; i < length; i++)
        {
            // Every value is passed as a string, so any type conversion is left to SQL Server.
            parameters[i] = new SqlParameter("@" + keys[i], values[i]);
        }

        return StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.DataSqlConnStr, sql, parameters);
    }

    [WebMethod]
    public object ExecuteScalar(string sql, string flag)
    {
        if (!IsAccessFlag(flag))
        {
            return null;
        }

        return StaticSqlDbOperator.ExecuteScalar(Common.DataSqlConnStr, sql);
    }

    [WebMethod]
    public string ExecuteScalarForNotNull(string sql, string flag)
    {
        if (!IsAccessFlag(flag))
        {
            return null;
        }

        return StaticSqlDbOperator.ExecuteScalarForNotNull(Common.DataSqlConnStr, sql);
    }

    [WebMethod]
    public DataTable ExecSqlForTable(string sql, string flag)
    {
        if (!IsAccessFlag(flag))
        {
            return null;
        }

        DataTable table = StaticSqlDbOperator.ExecSqlForTable(Common.DataSqlConnStr, sql);
        if (table != null) table.TableName = "Table"; // 返回的 DataTable 须有表名才能序列化
        return table;
    }

    [WebMethod]
    public DataSet ExecSqlForDataSet(string sql, string flag)
    {
        if (!IsAccessFlag(flag))
        {
            return null;
        }

        return StaticSqlDbOperator.ExecSqlForDataSet(Common.DataSqlConnStr, sql);
    }
}
