/*
 * Builds the URL of the mail-compose page, passing a table, a field and a filter as query values.
 */
using QUALARA.Components.Database;
namespace DRASANEX.JXC.Lib
{
    public class Util
    {

        /// <summary>
        /// 获取写邮件页面的URL路径
        /// 调用数据库表的一个字段生成各自单据的邮件通知。
        /// </summary>
        /// <param name="tableName">生成邮件的表名</param>
        /// <param name="fieldName">生成邮件的字段</param>
        /// <param name="where">过滤条件</param>
        public static string GetSendEmailUrl(string tableName, string fieldName, string where)
        {
            // Each argument is URL-encoded, so characters such as & or = in the filter cannot
            // split the query string. The <BIZ> placeholder is handed to UrlTrans.
            return DorraTor.WebAdmin.SystemRootConfig.UrlTrans(string.Format("<BIZ>/oa/email/write.aspx?out=1&form=1&t={0}&f={1}&w={2}&kh=1", System.Web.HttpUtility.UrlEncode(tableName), System.Web.HttpUtility.UrlEncode(fieldName), System.Web.HttpUtility.UrlEncode(where)));
        }
    }
}
