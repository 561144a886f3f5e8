/*
 * Builds a typed list by copying rows from a DataTable, a DataRow array or an open IDataReader
 * into new T instances through reflection. Each constructor hands its source to one shared fill
 * routine. That routine creates a T per row, matches each column to a public property of the same
 * name, and sets it. Null cells and columns without a matching property are skipped, so those
 * properties keep their default values. T needs a public parameterless constructor for
 * Activator.CreateInstance to succeed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace Partner.Util.Generic
{
    /// <summary>
    /// Partner.Util.Generic.EntityList
    /// </summary>
    /// <typeparam name="T">泛型参数</typeparam>
    public class EntityList<T> : List<T>
    {
        /// <summary>
        /// 空构造方法
        /// </summary>
        public EntityList()
        { }

        /// <summary>
        /// 使用DataTable构造EntityList
        /// </summary>
        /// <param name="dataSource">数据源</param>
        public EntityList(DataTable dataSource)
        {
            FillCollection(dataSource);
        }

        /// <summary>
        /// 使用IDataReader构造EntityList
        /// </summary>
        /// <param name="reader">数据读取器</param>
        public EntityList(IDataReader reader)
        {
            FillCollection(reader);
        }

        /// <summary>
        /// 使用DataRow数组构造EntityList
        /// </summary>
        /// <param name="dataSource">数据源</param>
        public EntityList(DataRow[] dataSource)
        {
            FillCollection(dataSource);
        }

        /// <summary>
        /// 使用数据源填充集合
        /// </summary>
        /// <param name="dataSource">数据源</param>
        private void FillCollection(object dataSource)
        {
            // Dispatches on the runtime type of the source: a null source throws
            // ArgumentNullException, and a type outside the handled ones throws FormatException.
            if (dataSource == null)
            {
                throw new ArgumentNullException("数据源不能为空");
            }
            else if (dataSource is DataTable)
            {
                DataTable dt = (DataTable)dataSource;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // A fresh instance is created per row, so rows never share an object.
                    T temp = Activator.CreateInstance<T>();
                    foreach (DataColumn curColumn in dt.Columns)
                    {
                        if (dt.Rows[i][curColumn] is DBNull)
                            continue;
                        // Type.GetProperty(string) matches case-sensitively, so a column named
                        // userid will not fill a property named UserId.
                        PropertyInfo p = temp.GetType().GetProperty(curColumn.ColumnName);
                        if (p == null)
                        {
                            continue;
                        }
                        else
                        {
                            // The cell value is assigned as is, with no conversion, so the
                            // column's CLR type must be assignable to the property type or
                            // SetValue throws ArgumentException.
                            p.SetValue(temp, dt.Rows[i][curColumn], null);
                        }
                    }
                    Add(temp);
                }
            }
            else if (dataSource is DataRow[] || dataSource is DataRowCollection)
            {
                DataRow[] rows = (DataRow[])dataSource;
                for (int i = 0; i < rows.Length; i++)
                {
                    T temp = Activator.CreateInstance<T>();
                    // Columns are taken from each row's own table, so the set of mapped names
                    // follows that table's schema.
                    foreach (DataColumn curColumn in rows[i].Table.Columns)
                    {
                        if (rows[i][curColumn] is DBNull)
                            continue;
                        PropertyInfo p = temp.GetType().GetProperty(curColumn.ColumnName);
                        if (p == null)
                        {
                            continue;
                        }
                        else
                        {
                            p.SetValue(temp, rows[i][curColumn], null);
                        }
                    }
                    Add(temp);
                }
            }
            else if (dataSource is IDataReader)
            {
                IDataReader reader = (IDataReader)dataSource;
                if (reader != null)
                {
                    // Reads until the reader is exhausted; an empty result leaves the list empty.
                    while (reader.Read())
                    {
                        T temp = Activator.CreateInstance<T>();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            if (reader[i] == DBNull.Value)
                                continue;

                            PropertyInfo propertyInfo = temp.GetType().GetProperty(reader.GetName(i));
                            if (propertyInfo == null)
                            {
                                continue;
                            }
                            else
                            {
                                propertyInfo.SetValue(temp, reader[i], null);
                            }
                        }
                        Add(temp);
                    }
                }
                // The list takes ownership of the reader: it is closed and disposed here, so the
                // caller cannot read from it after construction.
                reader.Close();
                reader.Dispose();
            }
            else
            {
                throw new FormatException("不支持的数据源格式");
            }
        }
    }
}
