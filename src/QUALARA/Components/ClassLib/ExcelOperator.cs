using System;
using System.Data;
using System.IO;
using ExcelDataReader;

namespace QUALARA.Components.ClassLib
{
    /// <summary>
    /// Excel 文件读取（.xls / .xlsx，经 ExcelDataReader）
    /// </summary>
    public static class ExcelOperator
    {
        [ThreadStatic]
        private static string m_LastErrorMsg;

        /// <summary>
        /// 最近一次读取失败的原因
        /// </summary>
        public static string GetLastErrorMsg()
        {
            return m_LastErrorMsg ?? "";
        }

        /// <summary>
        /// 读取 Excel 文件的一个工作表：首行为列名，其余各行为数据（全空的行略去）。
        /// 返回的 DataSet 只含该表，表名为工作表名；sheetName 为空时取第一个工作表。
        /// 文件打不开或没有该工作表时返回 null，原因见 GetLastErrorMsg
        /// </summary>
        /// <param name="fileName">文件的物理路径</param>
        /// <param name="sheetName">工作表名（可为空）</param>
        public static DataSet GetDSFromExcelFile(string fileName, string sheetName)
        {
            m_LastErrorMsg = null;
            try
            {
                using (FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
                {
                    do
                    {
                        if (string.IsNullOrEmpty(sheetName) || string.Equals(reader.Name, sheetName.Trim(), StringComparison.OrdinalIgnoreCase))
                        {
                            DataSet ds = new DataSet();
                            ds.Tables.Add(ReadSheet(reader));
                            return ds;
                        }
                    } while (reader.NextResult());
                }
                m_LastErrorMsg = "Excel 文件中没有工作表“" + sheetName + "”！";
            }
            catch (Exception ex)
            {
                m_LastErrorMsg = "读取 Excel 文件出错：" + ex.Message;
            }
            return null;
        }

        /// <summary>
        /// 当前工作表转为 DataTable：首行各格为列名（空或重复时以“列n”代替）
        /// </summary>
        private static DataTable ReadSheet(IExcelDataReader reader)
        {
            DataTable dt = new DataTable(reader.Name);
            if (!reader.Read()) return dt;
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = Convert.ToString(reader.GetValue(i)).Trim();
                if (name.Length == 0 || dt.Columns.Contains(name)) name = "列" + (i + 1);
                dt.Columns.Add(name, typeof(object));
            }
            while (reader.Read())
            {
                object[] values = new object[dt.Columns.Count];
                bool empty = true;
                for (int i = 0; i < values.Length && i < reader.FieldCount; i++)
                {
                    object v = reader.GetValue(i);
                    values[i] = v ?? DBNull.Value;
                    if (v != null && Convert.ToString(v).Trim().Length > 0) empty = false;
                }
                if (!empty) dt.Rows.Add(values);
            }
            return dt;
        }
    }
}
