/*
 * Static helpers for the grid admin pages: one reads a grouped, paged type-name table and adjusts
 * its columns, and the others remove entries from the ASP.NET cache. A key can be removed locally
 * only, or also passed to the clear-cache handler of the site configured under "BIZ".
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUALARA.Components.Database;
using DorraTor.ClassLib;
using System.Web;
using DorraTor.WebAdmin;
using DorraTor.EaLogin;

namespace HDGrid_dll
{
    public class AjaxInvoke_EA
    {
        /// <summary>
        /// 获取类型名DataTable
        /// </summary>
        public static System.Data.DataTable GetTypeName2DT(object sqlWhere, object orderBy, object pageSize, object pageIndex)
        {
            DbOperator dbOperator = DbBridge.GetDbOperator();

            int iFoundRecords = 0;

            string sql = "SELECT t,f,t AS t2,f AS f2 FROM CO_TypeName2 GROUP BY t,f";

            // pageSize and pageIndex are converted with Convert.ToInt32, and the total match count
            // comes back through iFoundRecords.
            DataTable dt = dbOperator.GetPagingDataTable(sql, "*", "f", Convert.ToInt32(pageSize), Convert.ToInt32(pageIndex), sqlWhere.ToString(), orderBy.ToString(), ref iFoundRecords);
            foreach (DataRow dr in dt.Rows)
            {
                // Keeps the text after the first underscore, so "A_B_C" gives "B_C"; with no
                // underscore, IndexOf returns -1, +1 gives 0 and the whole value is kept.
                dr["t2"] = dr["t"].ToString().Substring(dr["t"].ToString().IndexOf("_") + 1);
                dr["f2"] = dr["f"];
            }
            
            // Hands the total record count to the caller as the name of an extra empty string
            // column.
            dt.Columns.Add(new DataColumn(iFoundRecords.ToString(), Type.GetType("System.String")));

            dbOperator.Dispose();

            return dt;
        }

        /// <summary>
        /// 清除类型名缓存
        /// </summary>
        public static void ClearTypeNameCache(string fn)
        {
            HttpContext context = HttpContext.Current;

            foreach (System.Collections.DictionaryEntry deCache in context.Cache)
            {
                // Substring match: removes every entry whose key contains fn anywhere.
                if (deCache.Key.ToString().IndexOf(fn) != -1)
                    context.Cache.Remove(deCache.Key.ToString());
            }
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        public static void ClearCache(string cacheKey, bool fromEAF)
        {
            HttpContext.Current.Cache.Remove(cacheKey);

            if (fromEAF)
            {
                System.Uri requestURI = new Uri(string.Format("{0}/hdgrid/handler/clearcache.ashx?act=clearkey&key={1}", DorraTor.WebAdmin.SystemRootConfig.GetRootConfigByKey("BIZ").Url, cacheKey));
                System.Net.WebClient webClient;

                try
                {
                    webClient = new System.Net.WebClient();
                    webClient.DownloadString(requestURI);
                    webClient.Dispose();
                }
                catch
                {
                    // If the synchronous request throws, the same request is sent again
                    // asynchronously and its result is never checked.
                    webClient = new System.Net.WebClient();
                    webClient.DownloadDataAsync(requestURI);
                }
            }
        }
    }
}
