using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using DorraTor.ClassLib;

namespace QUALARA.Components.Database
{
    /// <summary>
    /// 数据库操作基类：SqlDbOperator、OleDbOperator、OracleDbOperator 的公共接口，
    /// 并在各数据库的执行接口之上实现记录检查、记录增删改、编号生成等通用功能
    /// </summary>
    public abstract class DbOperator : IDisposable
    {
        #region  成员变量
        /// <summary>
        /// 连接字串的 DES 密钥（与 DorraTor.FrameWork.Utility.Common 解密连接字串所用的密钥相同）
        /// </summary>
        private const string CryptKey = "CRYPTKEY";

        /// <summary>
        /// 生成编号时前缀已占满总长度时所用的流水号位数
        /// </summary>
        private const int DefaultSerialLength = 4;

        private static string m_DbType = "SQL";                        //数据库类型
        private static readonly Random m_Random = new Random();          //随机数
        private static readonly object m_LongIDLock = new object();      //时间编号锁
        private static DateTime m_LastLongIDTime = DateTime.MinValue;    //上一个时间编号的时间

        private string m_LastErrorMsg = string.Empty;                    //最后一次操作的提示信息

        /// <summary>
        /// 是否处于事务中
        /// </summary>
        protected bool m_InTransaction = false;
        #endregion

        #region  静态属性
        /// <summary>
        /// 默认数据库连接字串（DbBridge.ConnectionString，加密时先解密）
        /// </summary>
        public static string ConnectionString
        {
            get { return GetDecryptConnStr(DbBridge.ConnectionString); }
        }

        /// <summary>
        /// 数据库类型：SQL、ACCESS、ORACLE（由 DbBridge 按配置设置，默认 SQL）
        /// </summary>
        public static string DbType
        {
            get { return m_DbType; }
            set { m_DbType = string.IsNullOrEmpty(value) ? "SQL" : value; }
        }

        private static bool IsAccess
        {
            get { return DbType.ToUpper() == "ACCESS"; }
        }

        private static bool IsOracle
        {
            get { return DbType.ToUpper() == "ORACLE"; }
        }
        #endregion

        #region  提示信息
        /// <summary>
        /// 记录最后一次操作的提示信息
        /// </summary>
        /// <param name="msg">提示信息</param>
        protected void SetLastErrorMsg(string msg)
        {
            m_LastErrorMsg = msg;
        }

        /// <summary>
        /// 取最后一次操作的提示信息（出错时为异常信息）
        /// </summary>
        public string GetLastErrorMsg()
        {
            return m_LastErrorMsg;
        }
        #endregion

        #region  释放资源
        /// <summary>
        /// 释放数据库操作相关资源，未提交的事务先回滚
        /// </summary>
        public void Dispose()
        {
            if (m_InTransaction) RollTrans();
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放数据库连接
        /// </summary>
        /// <param name="disposing">是否释放托管资源</param>
        public abstract void Dispose(bool disposing);
        #endregion

        #region  事务
        /// <summary>
        /// 启动事务
        /// </summary>
        public abstract bool BeginTrans();

        /// <summary>
        /// 提交事务
        /// </summary>
        public abstract bool CommitTrans();

        /// <summary>
        /// 回滚事务
        /// </summary>
        public abstract bool RollTrans();

        /// <summary>
        /// useTrans 为真且尚未处于事务中时，在自己的事务中执行 work，成功提交、失败回滚
        /// </summary>
        private bool RunInTrans(bool useTrans, Func<bool> work)
        {
            bool ownTrans = useTrans && !m_InTransaction && BeginTrans();
            bool ok = work();
            if (!ownTrans) return ok;
            if (ok) return CommitTrans();

            string msg = GetLastErrorMsg();
            RollTrans();
            SetLastErrorMsg(msg);
            return false;
        }
        #endregion

        #region  SQL命令串执行接口
        /// <summary>
        /// 执行 SQL，返回首行首列，出错返回 null
        /// </summary>
        public abstract object ExecuteScalar(string sql);

        /// <summary>
        /// 执行 SQL，返回首行首列的字符串，为空或出错返回空串
        /// </summary>
        public abstract string ExecuteScalarForNotNull(string sql);

        /// <summary>
        /// 执行 SQL 命令，返回是否成功
        /// </summary>
        public abstract bool ExecSqlCommand(string sql);

        /// <summary>
        /// 执行 SQL 命令，返回受影响的行数，出错返回负数
        /// </summary>
        public abstract int ExecSqlCommandForAffectRow(string sql);

        /// <summary>
        /// 执行 SQL 查询，返回 DataSet，出错返回 null
        /// </summary>
        public abstract DataSet ExecSqlForDataSet(string sql);

        /// <summary>
        /// 执行 SQL 查询，返回 DataTable，出错返回 null
        /// </summary>
        public abstract DataTable ExecSqlForTable(string sql);

        /// <summary>
        /// 执行 SQL 查询，返回第一行，无数据或出错返回 null
        /// </summary>
        public abstract DataRow ExecSqlForDataRow(string sql);

        /// <summary>
        /// 执行 SQL 语句，返回受影响的行数
        /// </summary>
        public abstract int ExecCmd(string commandText);

        /// <summary>
        /// 取记录集到 DS 的 TBName 表，Keys 为主键（多个以“;”分隔），返回行数
        /// </summary>
        public abstract int GetDS(string TBName, string Keys, string commandText, bool Clear, DataSet DS);

        /// <summary>
        /// 执行带参数的 SQL，返回首行首列（各数据库类可以自己的参数对象覆盖；此处把参数值代入命令串）
        /// </summary>
        /// <param name="sql">SQL 命令串，参数以 @名称 或 :名称 出现</param>
        /// <param name="parameters">IDataParameter 参数</param>
        public virtual object ExecuteScalar(string sql, params object[] parameters)
        {
            return ExecuteScalar(BindParameters(sql, parameters));
        }

        /// <summary>
        /// 执行带参数的 SQL 命令，返回是否成功（参数值代入命令串）
        /// </summary>
        public virtual bool ExecSqlCommand(string sql, params object[] parameters)
        {
            return ExecSqlCommand(BindParameters(sql, parameters));
        }

        /// <summary>
        /// 执行带参数的 SQL 命令，返回受影响的行数（参数值代入命令串）
        /// </summary>
        public virtual int ExecSqlCommandForAffectRow(string sql, params object[] parameters)
        {
            return ExecSqlCommandForAffectRow(BindParameters(sql, parameters));
        }

        /// <summary>
        /// 执行带参数的 SQL 命令，返回受影响的行数，出错返回 -1
        /// </summary>
        public virtual int ExecSqlCommandForAffectRow2(string sql, params object[] parameters)
        {
            int rows = ExecSqlCommandForAffectRow(sql, parameters);
            return rows < 0 ? -1 : rows;
        }

        /// <summary>
        /// 把参数值以 SQL 字面量代入命令串；空值与空串作 NULL，输出参数不代入
        /// </summary>
        protected string BindParameters(string sql, object[] parameters)
        {
            if (parameters == null || string.IsNullOrEmpty(sql)) return sql;

            List<IDataParameter> list = new List<IDataParameter>();
            foreach (object par in parameters)
            {
                IDataParameter p = par as IDataParameter;
                if (p != null && !string.IsNullOrEmpty(p.ParameterName) && p.Direction != ParameterDirection.Output && p.Direction != ParameterDirection.ReturnValue)
                    list.Add(p);
            }
            //长名在前，避免 @ID 替换到 @IDs 中
            list.Sort((a, b) => b.ParameterName.Length.CompareTo(a.ParameterName.Length));

            foreach (IDataParameter p in list)
            {
                string literal = (p.Value == null || (p.Value is string && (string)p.Value == "")) ? "NULL" : ToSqlLiteral(p.Value);
                string name = Regex.Escape(p.ParameterName.TrimStart('@', ':'));
                sql = Regex.Replace(sql, "[@:]" + name + @"(?!\w)", m => literal);
            }
            return sql;
        }
        #endregion

        #region  数据库命令串生成
        /// <summary>
        /// 生成二进制字段的参数，返回参数占位符
        /// </summary>
        public abstract string GetBinaryCmd(string FieldName, object FieldValue);

        /// <summary>
        /// 生成数据行的插入命令
        /// </summary>
        public abstract string GetInsertCmd(DataRow Row);

        /// <summary>
        /// 生成数据行的更新命令
        /// </summary>
        public abstract string GetUpdateCmd(DataRow Row);

        /// <summary>
        /// 生成数据行的删除命令
        /// </summary>
        public abstract string GetDeleteCmd(string TBName, DataRow Row);

        /// <summary>
        /// 取数据行某列在 SQL 命令中的写法：二进制列生成参数，其余为字面量
        /// </summary>
        protected string GetFieldValueCmd(DataRow Row, DataColumn Col)
        {
            object value = Row[Col];
            if (Col.DataType == typeof(byte[]) && value != DBNull.Value)
                return GetBinaryCmd(Col.ColumnName, value);

            return ToSqlLiteral(value);
        }

        /// <summary>
        /// 取数据行的定位条件：按表的主键（没有主键时按全部非二进制列），取行的原始值
        /// </summary>
        protected string GetKeyWhere(DataRow Row)
        {
            List<DataColumn> keys = new List<DataColumn>(Row.Table.PrimaryKey);
            if (keys.Count == 0)
            {
                foreach (DataColumn dc in Row.Table.Columns)
                {
                    if (dc.DataType != typeof(byte[])) keys.Add(dc);
                }
            }

            DataRowVersion version = Row.HasVersion(DataRowVersion.Original) ? DataRowVersion.Original : DataRowVersion.Default;
            List<string> conditions = new List<string>();
            foreach (DataColumn dc in keys)
            {
                object value = Row[dc, version];
                conditions.Add(dc.ColumnName + (value == DBNull.Value ? " IS NULL" : " = " + ToSqlLiteral(value)));
            }
            return string.Join(" AND ", conditions);
        }

        /// <summary>
        /// 按表主键字段名（多个以“;”或“,”分隔）设置数据表的主键，字段名为空时不设置
        /// </summary>
        public static void FillKeys(string Keys, DataTable Table)
        {
            if (string.IsNullOrEmpty(Keys) || Table == null) return;

            List<DataColumn> columns = new List<DataColumn>();
            foreach (string key in Keys.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string name = key.Trim();
                if (Table.Columns.Contains(name)) columns.Add(Table.Columns[name]);
            }
            if (columns.Count > 0) Table.PrimaryKey = columns.ToArray();
        }

        /// <summary>
        /// 把值写成当前数据库的 SQL 字面量（字符串加引号并转义，日期按数据库格式，空值为 NULL）
        /// </summary>
        protected static string ToSqlLiteral(object value)
        {
            if (value == null || value == DBNull.Value) return "NULL";
            if (value is bool) return (bool)value ? "1" : "0";
            if (value is DateTime)
            {
                string text = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                if (IsAccess) return "#" + text + "#";
                if (IsOracle) return "TO_DATE('" + text + "','YYYY-MM-DD HH24:MI:SS')";
                return "'" + text + "'";
            }
            if (value is byte[]) return "0x" + BitConverter.ToString((byte[])value).Replace("-", "");
            if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal)
                return Convert.ToString(value, CultureInfo.InvariantCulture);

            return StringLiteral(value.ToString());
        }

        /// <summary>
        /// 字符串字面量：单引号转义，Access 以外加 N 前缀以保留中文
        /// </summary>
        private static string StringLiteral(string text)
        {
            return (IsAccess ? "'" : "N'") + text.Replace("'", "''") + "'";
        }

        /// <summary>
        /// 字段名加界定符（Oracle 不加，以免区分大小写）
        /// </summary>
        private static string QuoteName(string name)
        {
            return IsOracle ? name : "[" + name.Replace("]", "]]") + "]";
        }
        #endregion

        #region  数据库更新接口
        /// <summary>
        /// 以二进制流更新表字段
        /// </summary>
        public abstract bool UpdateBinanyField(byte[] Image, string TableName, string FieldName, string SqlWhere);

        /// <summary>
        /// 以大字段参数更新表字段
        /// </summary>
        public abstract bool UpdateLongField(string TableName, string FieldName, string FieldValue, string SqlWhere);

        /// <summary>
        /// 执行含大字段参数的插入语句
        /// </summary>
        public abstract bool ExecInsertSqlByLongFiled(string sql, string FieldName, string FieldValue);
        #endregion

        #region  分页与记录数
        /// <summary>
        /// 返回分页后的数据表，totalCount 返回记录总数
        /// </summary>
        public abstract DataTable GetPagingDataTable(string tableName, string selectedFields, string keyField, int pageSize, int pageIndex, string sqlWhere, string orderBy, ref int totalCount);

        /// <summary>
        /// 取记录数；tableName 可以是查询语句，含 {0} 时条件代入 {0}；出错返回 -1
        /// </summary>
        public virtual int GetRecordCount(string tableName, string sqlWhere)
        {
            string source = tableName.IndexOf("select", StringComparison.OrdinalIgnoreCase) >= 0
                ? "(" + tableName.Replace("\r\n", " ") + ") TBN" : tableName;
            string where = string.IsNullOrEmpty(sqlWhere) ? "" : " WHERE " + sqlWhere;
            if (source.Contains("{0}"))
            {
                source = source.Replace("{0}", string.IsNullOrEmpty(sqlWhere) ? "1=1" : sqlWhere);
                where = "";
            }

            object count = ExecuteScalar("SELECT COUNT(1) FROM " + source + where);
            return (count == null || count == DBNull.Value) ? -1 : Convert.ToInt32(count);
        }
        #endregion

        #region  连接与绑定
        /// <summary>
        /// 数据库连接是否可用（执行一条最简单的查询来检查）
        /// </summary>
        public virtual bool DBActive()
        {
            return ExecuteScalar(IsOracle ? "SELECT 1 FROM DUAL" : "SELECT 1") != null;
        }

        /// <summary>
        /// 从表中取 valueField、nameField 两列绑定到下拉列表框
        /// </summary>
        /// <param name="objDropDownList">下拉列表框</param>
        /// <param name="tableName">表名</param>
        /// <param name="valueField">选项值字段</param>
        /// <param name="nameField">选项文本字段</param>
        /// <param name="sqlWhere">查询条件，可为空</param>
        /// <param name="nullText">第一个选项（值为空）的文本，为 null 或 "NULL" 时不加</param>
        /// <param name="selectedValue">默认选中的值</param>
        public virtual bool BindDropDownListFromDB(DropDownList objDropDownList, string tableName, string valueField, string nameField, string sqlWhere, string nullText, string selectedValue)
        {
            DataTable table = ExecSqlForTable(string.Format("SELECT {0},{1} FROM {2}{3}", valueField, nameField, tableName,
                string.IsNullOrEmpty(sqlWhere) ? "" : " WHERE " + sqlWhere));
            if (table == null) return false;

            objDropDownList.Items.Clear();
            if (nullText != null && nullText.ToUpper() != "NULL")
                objDropDownList.Items.Add(new ListItem(nullText, ""));
            foreach (DataRow dr in table.Rows)
                objDropDownList.Items.Add(new ListItem(dr[1].ToString(), dr[0].ToString()));

            if (selectedValue != null && objDropDownList.Items.FindByValue(selectedValue) != null)
                objDropDownList.SelectedValue = selectedValue;
            return true;
        }
        #endregion

        #region  表结构与记录检查
        /// <summary>
        /// 取表结构（不取数据）
        /// </summary>
        private DataTable GetTableSchema(string tableName)
        {
            return ExecSqlForTable("SELECT * FROM " + tableName + " WHERE 1=0");
        }

        /// <summary>
        /// 表中是否有该字段（不区分大小写）
        /// </summary>
        /// <param name="fieldName">字段名</param>
        /// <param name="tableName">表名</param>
        public bool CheckExistField(string fieldName, string tableName)
        {
            DataTable schema = GetTableSchema(tableName);
            return schema != null && !string.IsNullOrEmpty(fieldName) && schema.Columns.Contains(fieldName);
        }

        /// <summary>
        /// 表中是否有符合条件的记录
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="sqlWhere">条件（不含 WHERE）</param>
        public bool CheckExistRecord(string tableName, string sqlWhere)
        {
            return GetRecordCount(tableName, sqlWhere) > 0;
        }

        /// <summary>
        /// 表的全部字段名，按建表顺序以“,”连接
        /// </summary>
        public string GetTableFieldList(string tableName)
        {
            DataTable schema = GetTableSchema(tableName);
            if (schema == null) return string.Empty;

            List<string> names = new List<string>();
            foreach (DataColumn dc in schema.Columns) names.Add(dc.ColumnName);
            return string.Join(",", names);
        }

        /// <summary>
        /// 查询结果转为字符串：只有一列时各行的值以“,”连接；多列时每行各列以“,”连接，行与行以“;”连接
        /// </summary>
        public string GetDataList(string sql)
        {
            DataTable table = ExecSqlForTable(sql);
            if (table == null) return string.Empty;

            List<string> rows = new List<string>();
            foreach (DataRow dr in table.Rows)
                rows.Add(string.Join(",", Array.ConvertAll(dr.ItemArray, Convert.ToString)));
            return string.Join(table.Columns.Count > 1 ? ";" : ",", rows);
        }
        #endregion

        #region  字段包增删改
        /// <summary>
        /// 按表结构解析字段包：只取表中有的字段，字符串值按列类型转换后写成字面量
        /// </summary>
        /// <returns>表不存在、没有可用字段或字段值格式不正确时返回 false</returns>
        private bool ResolveFields(string tableName, CFieldsPack fieldsPack, List<SField> fields, List<string> literals)
        {
            DataTable schema = GetTableSchema(tableName);
            if (schema == null) return false;

            for (int i = 0; i < fieldsPack.GetFieldNum(); i++)
            {
                SField field = fieldsPack[i];
                if (string.IsNullOrEmpty(field.FieldName) || !schema.Columns.Contains(field.FieldName)) continue;

                DataColumn dc = schema.Columns[field.FieldName];
                string text = field.FieldValue as string;
                object value = field.FieldValue;
                try
                {
                    if (text != null) value = GetFieldValue(dc.DataType.Name, text);
                }
                catch (FormatException ex)
                {
                    SetLastErrorMsg("字段 " + dc.ColumnName + " 的值格式不正确！【异常代码】" + ex.ToString());
                    return false;
                }
                catch (OverflowException ex)
                {
                    SetLastErrorMsg("字段 " + dc.ColumnName + " 的值格式不正确！【异常代码】" + ex.ToString());
                    return false;
                }
                catch (InvalidCastException ex)
                {
                    SetLastErrorMsg("字段 " + dc.ColumnName + " 的值格式不正确！【异常代码】" + ex.ToString());
                    return false;
                }
                field.FieldName = dc.ColumnName;
                fields.Add(field);
                literals.Add(ToSqlLiteral(value));
            }
            if (fields.Count > 0) return true;

            SetLastErrorMsg("字段包中没有表 " + tableName + " 的字段！");
            return false;
        }

        /// <summary>
        /// 由字段包生成插入语句，失败返回 null
        /// </summary>
        private string BuildInsertSql(string tableName, CFieldsPack fieldsPack)
        {
            List<SField> fields = new List<SField>();
            List<string> literals = new List<string>();
            if (!ResolveFields(tableName, fieldsPack, fields, literals)) return null;

            List<string> names = fields.ConvertAll(f => QuoteName(f.FieldName));
            return string.Format("INSERT INTO {0} ({1}) VALUES ({2})", tableName, string.Join(",", names), string.Join(",", literals));
        }

        /// <summary>
        /// 插入一条记录
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="fieldsPack">字段包（表中没有的字段忽略）</param>
        /// <param name="useTrans">是否在自己的事务中执行（已处于事务中时沿用当前事务）</param>
        public bool InsertRecord(string tableName, CFieldsPack fieldsPack, bool useTrans)
        {
            string sql = BuildInsertSql(tableName, fieldsPack);
            if (sql == null) return false;
            return RunInTrans(useTrans, () => ExecSqlCommand(sql));
        }

        /// <summary>
        /// 插入一条记录并返回自增标识，失败返回 -1
        /// </summary>
        /// <param name="tableName">表名（须有自增标识列）</param>
        /// <param name="fieldsPack">字段包</param>
        /// <param name="useTrans">是否在自己的事务中执行</param>
        public int InsertRecordReturnID(string tableName, CFieldsPack fieldsPack, bool useTrans)
        {
            if (IsOracle)
            {
                SetLastErrorMsg("Oracle 数据库没有自增标识列，不能返回新记录的标识！");
                return -1;
            }
            string sql = BuildInsertSql(tableName, fieldsPack);
            if (sql == null) return -1;

            int newID = -1;
            bool ok = RunInTrans(useTrans, () =>
            {
                object id = IsAccess
                    ? (ExecSqlCommand(sql) ? ExecuteScalar("SELECT @@IDENTITY") : null)
                    : ExecuteScalar(sql + ";SELECT SCOPE_IDENTITY()");
                if (id == null) return false;
                if (id == DBNull.Value)
                {
                    SetLastErrorMsg("表 " + tableName + " 没有自增标识列！");
                    return false;
                }
                newID = Convert.ToInt32(id);
                return true;
            });
            return ok ? newID : -1;
        }

        /// <summary>
        /// 修改记录；主键字段（FieldKey）不修改，条件为空时由主键字段生成
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="fieldsPack">字段包</param>
        /// <param name="sqlWhere">条件（不含 WHERE）</param>
        /// <param name="useTrans">是否在自己的事务中执行</param>
        public bool ModifyRecord(string tableName, CFieldsPack fieldsPack, string sqlWhere, bool useTrans)
        {
            List<SField> fields = new List<SField>();
            List<string> literals = new List<string>();
            if (!ResolveFields(tableName, fieldsPack, fields, literals)) return false;

            List<string> sets = new List<string>();
            List<string> keys = new List<string>();
            for (int i = 0; i < fields.Count; i++)
            {
                string name = QuoteName(fields[i].FieldName);
                if (fields[i].FieldKey)
                    keys.Add(name + (literals[i] == "NULL" ? " IS NULL" : " = " + literals[i]));
                else
                    sets.Add(name + " = " + literals[i]);
            }
            if (string.IsNullOrEmpty(sqlWhere)) sqlWhere = string.Join(" AND ", keys);
            if (sets.Count == 0 || sqlWhere.Trim() == "")
            {
                SetLastErrorMsg("修改记录须有要修改的字段和条件！");
                return false;
            }

            string sql = string.Format("UPDATE {0} SET {1} WHERE {2}", tableName, string.Join(",", sets), sqlWhere);
            return RunInTrans(useTrans, () => ExecSqlCommand(sql));
        }

        /// <summary>
        /// 删除符合条件的记录；条件不能为空
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="sqlWhere">条件（不含 WHERE）</param>
        public bool DeleteRecord(string tableName, string sqlWhere)
        {
            if (string.IsNullOrEmpty(sqlWhere) || sqlWhere.Trim() == "")
            {
                SetLastErrorMsg("删除记录须指定条件！");
                return false;
            }
            return ExecSqlCommand("DELETE FROM " + tableName + " WHERE " + sqlWhere);
        }
        #endregion

        #region  编号生成
        /// <summary>
        /// 生成新编号：无前缀，总长度 len
        /// </summary>
        public string GetNewID(string tableName, string fieldName, int len)
        {
            return GetNewID("", tableName, fieldName, len, "");
        }

        /// <summary>
        /// 生成新编号：无前缀，总长度 len，只在符合条件的记录中取最大值
        /// </summary>
        public string GetNewID(string tableName, string fieldName, int len, string sqlWhere)
        {
            return GetNewID("", tableName, fieldName, len, sqlWhere);
        }

        /// <summary>
        /// 生成新编号：前缀 + 补零的流水号，总长度为 len（如前缀“12”、长度 9 得 120000001）；
        /// 流水号为符合条件且前缀相同、长度相同的编号中最大者加一；出错或流水号用完时返回空串
        /// </summary>
        /// <param name="pre">前缀（通常为单位编号）</param>
        /// <param name="tableName">表名</param>
        /// <param name="fieldName">编号字段</param>
        /// <param name="len">编号总长度</param>
        /// <param name="sqlWhere">取最大值的条件（不含 WHERE），可为空</param>
        public string GetNewID(string pre, string tableName, string fieldName, int len, string sqlWhere)
        {
            pre = pre ?? "";
            int serialLength = len > pre.Length ? len - pre.Length : DefaultSerialLength;
            return NextSerial(pre, "", serialLength, tableName, fieldName, sqlWhere);
        }

        /// <summary>
        /// 生成系统编号：前缀中的 yyyy、yy、MM、dd、HH、mm、ss 换成当前时间后同 GetNewID（如“yyyyMMdd”、长度 12 得 202501170001）
        /// </summary>
        public string GetNewSysID(string pre, string tableName, string fieldName, int len)
        {
            return GetNewSysID(pre, tableName, fieldName, len, "");
        }

        /// <summary>
        /// 生成系统编号：前缀中的日期时间格式换成当前时间后同 GetNewID，只在符合条件的记录中取最大值
        /// </summary>
        public string GetNewSysID(string pre, string tableName, string fieldName, int len, string sqlWhere)
        {
            DateTime now = DateTime.Now;
            string prefix = Regex.Replace(pre ?? "", "yyyy|yy|MM|dd|HH|mm|ss", m => now.ToString(m.Value, CultureInfo.InvariantCulture));
            return GetNewID(prefix, tableName, fieldName, len, sqlWhere);
        }

        /// <summary>
        /// 生成单据号：前缀 + 当天日期(yyyyMMdd) + len 位流水号
        /// </summary>
        public string GetNewVoucher(string pre, string tableName, string fieldName, int len)
        {
            return GetNewVoucher(pre, tableName, fieldName, len, "", "");
        }

        /// <summary>
        /// 生成单据号：前缀 + 当天日期(yyyyMMdd) + len 位流水号 + 后缀
        /// </summary>
        public string GetNewVoucher(string pre, string tableName, string fieldName, int len, string suf)
        {
            return GetNewVoucher(pre, tableName, fieldName, len, suf, "");
        }

        /// <summary>
        /// 生成单据号：前缀 + 当天日期(yyyyMMdd) + len 位流水号 + 后缀（如 SQGD + 20250117 + 001 + 单位与用户编号）；
        /// 流水号按前缀、日期、后缀相同的单据号逐日重新编排
        /// </summary>
        /// <param name="pre">单据前缀</param>
        /// <param name="tableName">表名</param>
        /// <param name="fieldName">单据号字段</param>
        /// <param name="len">流水号位数</param>
        /// <param name="suf">后缀（通常为单位编号加用户编号末三位）</param>
        /// <param name="sqlWhere">取最大值的条件（不含 WHERE），可为空</param>
        public string GetNewVoucher(string pre, string tableName, string fieldName, int len, string suf, string sqlWhere)
        {
            string prefix = (pre ?? "") + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            return NextSerial(prefix, suf ?? "", len > 0 ? len : DefaultSerialLength, tableName, fieldName, sqlWhere);
        }

        /// <summary>
        /// 按“表名&amp;字段&amp;总长度&amp;条件”生成新编号（参数次序同 GetNewID(tableName, fieldName, len, sqlWhere)）
        /// </summary>
        public string GetNewIDs(string args)
        {
            string[] a = SplitArgs(args, 4);
            return GetNewID(a[0], a[1], ToLength(a[2]), a[3]);
        }

        /// <summary>
        /// 按“前缀&amp;表名&amp;字段&amp;总长度&amp;条件”生成系统编号（参数次序同 GetNewSysID）
        /// </summary>
        public string GetNewSysIDs(string args)
        {
            string[] a = SplitArgs(args, 5);
            return GetNewSysID(a[0], a[1], a[2], ToLength(a[3]), a[4]);
        }

        /// <summary>
        /// 按“前缀&amp;表名&amp;字段&amp;流水号位数&amp;后缀&amp;条件”生成单据号（参数次序同 GetNewVoucher）
        /// </summary>
        public string GetNewVouchers(string args)
        {
            string[] a = SplitArgs(args, 6);
            return GetNewVoucher(a[0], a[1], a[2], ToLength(a[3]), a[4], a[5]);
        }

        /// <summary>
        /// 取字段最大值加一（如显示序号）；表有 CorpID 字段时只在该单位的记录中取
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="fieldName">字段名</param>
        /// <param name="sqlWhere">条件（不含 WHERE），可为空</param>
        /// <param name="corpID">单位编号</param>
        public string GetMaxPlusOne(string tableName, string fieldName, string sqlWhere, int corpID)
        {
            List<string> conditions = new List<string>();
            if (CheckExistField("CorpID", tableName)) conditions.Add("CorpID=" + corpID);
            if (!string.IsNullOrEmpty(sqlWhere)) conditions.Add("(" + sqlWhere + ")");

            object max = ExecuteScalar(string.Format("SELECT MAX({0}) FROM {1}{2}", fieldName, tableName,
                conditions.Count > 0 ? " WHERE " + string.Join(" AND ", conditions) : ""));
            if (max == null) return string.Empty;

            decimal last;
            if (max == DBNull.Value || !decimal.TryParse(max.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out last))
                last = 0;
            return (Math.Floor(last) + 1).ToString("0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 取下一个流水号：前缀 + 补零流水号 + 后缀；整数字段且无后缀时按数值区间取最大值，否则按定长 LIKE 取
        /// </summary>
        private string NextSerial(string prefix, string suffix, int serialLength, string tableName, string fieldName, string sqlWhere)
        {
            DataTable schema = ExecSqlForTable(string.Format("SELECT {0} FROM {1} WHERE 1=0", fieldName, tableName));
            if (schema == null || schema.Columns.Count == 0) return string.Empty;

            Type type = schema.Columns[0].DataType;
            bool numeric = suffix == "" && Regex.IsMatch(prefix, @"^\d*$") && prefix.Length + serialLength <= 18
                && (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(decimal));

            long scale = 1, baseValue = 0;
            string condition;
            if (numeric)
            {
                for (int i = 0; i < serialLength; i++) scale *= 10;
                baseValue = (prefix == "" ? 0 : long.Parse(prefix)) * scale;
                condition = string.Format("{0} >= {1} AND {0} < {2}", fieldName, baseValue, baseValue + scale);
            }
            else
            {
                condition = LikeCondition(fieldName, prefix, serialLength, suffix);
            }
            if (!string.IsNullOrEmpty(sqlWhere)) condition += " AND (" + sqlWhere + ")";

            object max = ExecuteScalar(string.Format("SELECT MAX({0}) FROM {1} WHERE {2}", fieldName, tableName, condition));
            if (max == null) return string.Empty;

            long last = 0;
            if (max != DBNull.Value)
            {
                if (numeric)
                    last = Convert.ToInt64(max) - baseValue;
                else
                    long.TryParse(max.ToString().Substring(prefix.Length, serialLength), out last);
            }

            string serial = (last + 1).ToString().PadLeft(serialLength, '0');
            if (serial.Length > serialLength)
            {
                SetLastErrorMsg(string.Format("表 {0} 字段 {1} 前缀为 {2} 的 {3} 位流水号已用完！", tableName, fieldName, prefix, serialLength));
                return string.Empty;
            }
            return prefix + serial + suffix;
        }

        /// <summary>
        /// 定长匹配条件：前缀 + count 个单字符通配 + 后缀（前后缀中的通配符转义）
        /// </summary>
        private static string LikeCondition(string fieldName, string prefix, int count, string suffix)
        {
            string special = IsOracle ? @"[\\%_]" : @"[\[%_]";
            string replacement = IsOracle ? @"\$0" : "[$0]";
            string pattern = Regex.Replace(prefix, special, replacement) + new string('_', count) + Regex.Replace(suffix, special, replacement);
            return fieldName + " LIKE " + StringLiteral(pattern) + (IsOracle ? @" ESCAPE '\'" : "");
        }

        /// <summary>
        /// 以“&amp;”拆分参数串，不足 count 个时补空串，最后一个参数保留其余全部内容
        /// </summary>
        private static string[] SplitArgs(string args, int count)
        {
            string[] parts = (args ?? "").Split(new char[] { '&' }, count);
            string[] result = new string[count];
            for (int i = 0; i < count; i++) result[i] = i < parts.Length ? parts[i] : "";
            return result;
        }

        private static int ToLength(string text)
        {
            int len;
            return int.TryParse(text, out len) ? len : 0;
        }

        /// <summary>
        /// 生成随机编号：len 位小写十六进制字符（len 不大于 0 时为 32 位）
        /// </summary>
        public static string NewGuid(int len)
        {
            StringBuilder sb = new StringBuilder();
            do
            {
                sb.Append(Guid.NewGuid().ToString("N"));
            } while (sb.Length < len);
            return len > 0 ? sb.ToString(0, len) : sb.ToString();
        }

        /// <summary>
        /// 根据服务器时间生成长编号：前缀 + yyMMddHHmmssfff（同一进程内严格递增）+ randomLen 位随机数字
        /// </summary>
        /// <param name="pre">前缀（通常为单位编号）</param>
        /// <param name="randomLen">末尾随机数字的位数</param>
        public static string GetNewLongID(string pre, int randomLen)
        {
            DateTime stamp;
            StringBuilder sb = new StringBuilder(pre ?? "");
            lock (m_LongIDLock)
            {
                DateTime now = DateTime.Now;
                stamp = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerMillisecond);
                if (stamp <= m_LastLongIDTime) stamp = m_LastLongIDTime.AddMilliseconds(1);
                m_LastLongIDTime = stamp;

                sb.Append(stamp.ToString("yyMMddHHmmssfff", CultureInfo.InvariantCulture));
                for (int i = 0; i < randomLen; i++) sb.Append((char)('0' + m_Random.Next(10)));
            }
            return sb.ToString();
        }
        #endregion

        #region  类型与连接辅助
        /// <summary>
        /// 把字符串转为数据列类型（typeName 为 DataColumn.DataType.Name）的值；非字符串类型的空串为 DBNull
        /// </summary>
        /// <param name="typeName">类型名，如 String、Int32、Boolean、DateTime、Decimal</param>
        /// <param name="value">字符串值</param>
        public static object GetFieldValue(string typeName, string value)
        {
            if (typeName == "String" || typeName == "Object") return value;
            if (string.IsNullOrEmpty(value)) return DBNull.Value;

            switch (typeName)
            {
                case "Boolean":
                    string flag = value.Trim().ToLower();
                    return flag == "1" || flag == "-1" || flag == "true" || flag == "on" || flag == "yes";
                case "Char":
                    return value[0];
                case "Byte[]":
                    return Convert.FromBase64String(value);
                case "Guid":
                    return new Guid(value);
                case "DateTime":
                    return DateTime.Parse(value, CultureInfo.CurrentCulture);
                case "TimeSpan":
                    return TimeSpan.Parse(value, CultureInfo.InvariantCulture);
            }

            Type type = Type.GetType("System." + typeName);
            if (type == null) return value;
            if (type.IsPrimitive && type != typeof(double) && type != typeof(float))
                return Convert.ChangeType(decimal.Parse(value, NumberStyles.Any, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 取连接的数据库类型：SQL、ACCESS 或 ORACLE；connStr 可以是连接字串或配置中的连接名，为空时取默认连接
        /// </summary>
        public static string GetDBType(string connStr)
        {
            string conn = string.IsNullOrEmpty(connStr) ? DbBridge.ConnectionString : connStr;
            if (!string.IsNullOrEmpty(conn) && ConfigurationManager.ConnectionStrings[conn] != null)
                conn = ConfigurationManager.ConnectionStrings[conn].ConnectionString;
            else if (!string.IsNullOrEmpty(conn) && ConfigurationManager.AppSettings[conn] != null)
                conn = ConfigurationManager.AppSettings[conn];
            conn = GetDecryptConnStr(conn) ?? "";

            Match provider = Regex.Match(conn, @"Provider\s*=\s*([^;]+)", RegexOptions.IgnoreCase);
            if (provider.Success)
            {
                string name = provider.Groups[1].Value.ToUpper();
                if (name.Contains("JET") || name.Contains("ACE")) return "ACCESS";
                if (name.Contains("ORA")) return "ORACLE";
                if (name.Contains("SQL")) return "SQL";
            }
            return DbBridge.DbType.ToUpper();
        }

        /// <summary>
        /// 取明文连接字串：含“Data Source=”或“Server=”的原样返回，否则按 DES 密文解密（密钥同 Common）；不能解密时原样返回
        /// </summary>
        public static string GetDecryptConnStr(string connStr)
        {
            if (string.IsNullOrEmpty(connStr) || Regex.IsMatch(connStr, @"(Data Source|Server)\s*=", RegexOptions.IgnoreCase))
                return connStr;
            try
            {
                return CryptoHelper.DES_Decrypt(connStr, CryptKey);
            }
            catch (FormatException)
            {
                return connStr;
            }
            catch (CryptographicException)
            {
                return connStr;
            }
        }
        #endregion
    }
}
