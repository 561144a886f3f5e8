/*
 * Splits a DataTable, a DataRow array or a List into one page, and builds an entity of type T from
 * a DataRow by copying each column into the public property of the same name through reflection.
 * The three paging methods share one formula: they turn the 1-based page number into a row offset
 * and work out how many rows that page holds. The second FillEntity first fetches the row with
 * ExecSqlForDataRow and then maps it the same way as the first. No state is kept between calls.
 */
using System;
using System.Data;
using System.Collections.Generic;
using QUALARA.Components.Database;
using System.Reflection;

namespace InformTool.Utility
{
    /// <summary>
    /// 数据转换帮助类
    /// </summary>
    public class DataHelper
    {
        /// <summary>
        /// 获取指定页数的数据
        /// </summary>
        /// <param name="dt">数据源DataTable</param>
        /// <param name="pageSize">每页的行数</param>
        /// <param name="pageIndex">页索引号</param>
        /// <returns>指定页的数据行数组</returns>
        public static DataRow[] GetPagingDataRowArray(DataTable dt, int pageSize, int pageIndex)
        {
            // Callers count pages from 1; after this step the page starts at offset
            // pageSize*pageIndex.
            pageIndex--;//从0 开始
            int sum = 0;
            int toidx = 0;
            if (dt != null)
            {
                sum = dt.Rows.Count;
                // For example, with 23 rows, pageSize 10 and page 3, pageIndex is 2 and 30 exceeds
                // 23, so toidx is 23-20, giving 3 rows at indices 20-22; a page starting past the
                // end gives a negative toidx, and the array allocation throws.
                toidx = (pageIndex + 1) * pageSize > sum ? sum - pageSize * pageIndex : pageSize;
            }

            // A null dt leaves toidx at 0, so an empty array is returned and dt is never
            // dereferenced.
            DataRow[] dr = new DataRow[toidx];


            for (int i = 0; i < toidx; i++)
            {
                dr[i] = dt.Rows[pageSize * pageIndex + i];
            }
            return dr;

        }
        /// <summary>
        /// 获取指定页数的数据
        /// </summary>
        /// <param name="arrDr">数据数组</param>
        /// <param name="pageSize">每页的行数</param>
        /// <param name="pageIndex">页索引号</param>
        /// <returns>指定页的数据行数组</returns>
        public static DataRow[] GetPagingDataRowArray(DataRow[] arrDr, int pageSize, int pageIndex)
        {
            pageIndex--;//从0 开始
            int sum = 0;
            int toidx = 0;
            // arrDr is read without a null check; an empty array leaves toidx at 0 and returns an
            // empty page.
            if (arrDr.Length > 0)
            {
                sum = arrDr.Length;
                toidx = (pageIndex + 1) * pageSize > sum ? sum - pageSize * pageIndex : pageSize;
            }

            DataRow[] dr = new DataRow[toidx];


            for (int i = 0; i < toidx; i++)
            {
                dr[i] = arrDr[pageSize * pageIndex + i];
            }
            return dr;

        }


        /// <summary>
        /// 获取指定页数的数据
        /// </summary>
        public static T[] GetPagingListArray<T>(List<T> list, int pageSize, int pageIndex)
        {

            pageIndex--;//从0 开始
            int sum = 0;
            int toidx = 0;
            if (list.Count > 0)
            {
                sum = list.Count;

                toidx = (pageIndex + 1) * pageSize > sum ? sum - pageSize * pageIndex : pageSize;
            }


            T[] model = new T[toidx];


            // Copies toidx items starting at the page offset; an empty list copies nothing.
            list.CopyTo(pageSize * pageIndex, model, 0, toidx);

            return model;

        }


        /// <summary>
        /// 填充实体属性
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <param name="row">数据源DataRow</param>
        /// <param name="isAll">是否全部数据列匹配</param>
        /// <returns>数据转换完成的实体对象</returns>
        public static T FillEntity<T>(DataRow row, bool isAll)
        {
            // Activator.CreateInstance<T> needs a public parameterless constructor; with a null
            // row, this default instance is returned untouched.
            T model = Activator.CreateInstance<T>();
            if (row != null)
            {
                foreach (DataColumn col in row.Table.Columns)
                {
                    // GetProperty(string) matches public properties by exact, case-sensitive name;
                    // an unmatched column is ignored when isAll is false.
                    PropertyInfo p = model.GetType().GetProperty(col.ColumnName);
                    if (p != null)
                    {
                        // DBNull leaves the property at its default; other values go in as-is, and
                        // SetValue throws if the column type cannot be assigned to the property.
                        if (!(row[col] is DBNull))//免疫非空
                        {
                            p.SetValue(model, row[col], null);
                        }
                    }
                    //都不等于的情况下看看是否需要全部匹配
                    else if (isAll == true)
                    {
                        // With isAll set, an unmatched column goes into the dictionary held by the
                        // 其它属性 property, which must already be non-null; a repeated key overwrites
                        // the earlier value.
                        p = model.GetType().GetProperty("其它属性");
                        if (p != null)
                        {
                            Dictionary<string, object> dic = (Dictionary<string, object>)p.GetValue(model, null);
                            dic[col.ColumnName] = row[col];
                            p.SetValue(model, dic, null);
                        }
                        else
                        {
                            // Without a 其它属性 property, the first unmatched column aborts the fill
                            // with an exception naming that column.
                            throw new ArgumentNullException(string.Format("数据源列名“{0}”与属性名不匹配", col.ColumnName));
                        }
                    }

                }
            }
            return model;
        }

        /// <summary>
        /// 填充实体属性
        /// </summary>
        /// <typeparam name="T">实体类型</typeparam>
        /// <param name="isAll">是否全部数据列匹配</param>
        /// <param name="sql">数据库查询语句</param>
        /// <returns>数据转换完成的实体对象</returns>
        public static T FillEntity<T>(string sql, bool isAll)
        {
            // The query runs before the entity is created; a null row returns a default instance.
            DataRow row = StaticSqlDbOperator.ExecSqlForDataRow(sql);
            T model = Activator.CreateInstance<T>();
            if (row != null)
            {
                PropertyInfo p = null;
                foreach (DataColumn col in row.Table.Columns)
                {
                    // The column-to-property mapping follows exactly the same rules as the DataRow
                    // overload.
                    p = model.GetType().GetProperty(col.ColumnName);
                    if (p != null)
                    {
                        if (!(row[col] is DBNull))//免疫非空
                        {
                            p.SetValue(model, row[col], null);
                        }
                    }
                    //都不等于的情况下看看是否需要全部匹配
                    else if (isAll == true)
                    {
                        p = model.GetType().GetProperty("其它属性");
                        if (p != null)
                        {
                            Dictionary<string, object> dic = (Dictionary<string, object>)p.GetValue(model, null);
                            dic[col.ColumnName] = row[col];
                            p.SetValue(model, dic, null);
                        }
                        else throw new ArgumentNullException(string.Format("数据源列名“{0}”与属性名不匹配", col.ColumnName));
                    }

                }
            }
            return model;
        }
    }
}
