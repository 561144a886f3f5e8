using System;
using System.Data;
using System.Data.OleDb;

namespace QUALARA.Components.ClassLib
{
    /// <summary>
    /// 读取 Excel 文件（OLE DB 的 Jet/ACE 提供程序）
    /// </summary>
    public static class ExcelOperator
    {
        [ThreadStatic]
        private static string _lastErrorMsg;

        /// <summary>
        /// 最近一次读取出错的信息
        /// </summary>
        public static string GetLastErrorMsg()
        {
            return _lastErrorMsg ?? "";
        }

        /// <summary>
        /// 读取 Excel 文件中一个工作表的全部行（首行为列名）；出错时返回 null，错误信息由 GetLastErrorMsg 取得
        /// </summary>
        /// <param name="fileName">文件的物理路径</param>
        /// <param name="sheetName">工作表名，为空时取第一个工作表</param>
        public static DataSet GetDSFromExcelFile(string fileName, string sheetName)
        {
            _lastErrorMsg = null;
            string provider = fileName.ToLower().EndsWith(".xlsx")
                ? "Provider=Microsoft.ACE.OLEDB.12.0;Extended Properties=\"Excel 12.0;HDR=YES;IMEX=1\";"
                : "Provider=Microsoft.Jet.OLEDB.4.0;Extended Properties=\"Excel 8.0;HDR=YES;IMEX=1\";";
            try
            {
                using (OleDbConnection conn = new OleDbConnection(provider + "Data Source=" + fileName))
                {
                    conn.Open();
                    if (string.IsNullOrEmpty(sheetName))
                    {
                        DataTable sheets = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                        if (sheets == null || sheets.Rows.Count == 0)
                        {
                            _lastErrorMsg = "Excel 文件中没有工作表";
                            return null;
                        }
                        sheetName = sheets.Rows[0]["TABLE_NAME"].ToString();
                    }
                    else if (!sheetName.EndsWith("$"))
                    {
                        sheetName += "$";
                    }
                    DataSet ds = new DataSet();
                    using (OleDbDataAdapter da = new OleDbDataAdapter("SELECT * FROM [" + sheetName + "]", conn))
                        da.Fill(ds, sheetName.TrimEnd('$'));
                    return ds;
                }
            }
            catch (Exception e)
            {
                _lastErrorMsg = e.Message;
                return null;
            }
        }
    }
}
