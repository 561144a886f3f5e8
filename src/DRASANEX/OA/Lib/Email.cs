/*
 * Builds text lists for an email recipient picker from three sources: company staff filtered by
 * department, personal or public address-book entries filtered by group, and CRM customer records
 * filtered by type. Each result is a set of "value,name" pairs joined by ";". The type-list
 * methods produce the sortID values that the matching email lookups accept. Their extra empty and
 * "0" entries select the lookups' special cases.
 */
using System;
using System.Data;
using System.Collections.Generic; 
using DorraTor.FrameWork.Utility;
using DorraTor.EaLogin;
using DorraTor.WebAdmin;
using QUALARA.Components.Database;

namespace DRASANEX.OA.Lib
{
    public class Email
    {
        //选择人电子邮箱数据源
        public static string GetSelectUserList_Email(string sortID)
        {
            EaUser eaUser = EaUser.Instance;
            string strCorpID = eaUser.CorpID.ToString();
            DataTable dt = null;
            string sqlAttr;
            // Only people with a non-null Email are read, already sorted by PersonName, so both
            // branches below keep that order.
            sqlAttr = string.Format("SELECT UserID,PersonName,Email,DeptID FROM ZZ_Person WHERE CorpID={0} AND Email IS NOT NULL ORDER BY PersonName", strCorpID);
            dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr, sqlAttr);
            // Only this method checks for a null table; it returns an empty string in that case.
            if (dt == null)
                return string.Empty;
            DataRow[] drs = null;
            // Any sortID other than "1" is used as a department: the comma-separated IDs returned
            // for it by GetAllDeptZJSubClassIDs become the filter set.
            if (sortID != "1")
            {
                string strDeptIDs = OrganManager.GetAllDeptZJSubClassIDs(null, sortID);
                string[] sortIDs = strDeptIDs.Split(',');
                List<DataRow> list = new List<DataRow>();
                foreach (DataRow o in dt.Rows)
                {
                    string deptID = o["DeptID"].ToString();
                    // DeptID may hold several comma-separated IDs, so it is split before SomeIn
                    // compares it with the filter set.
                    if (QUALARA.Components.Util.SomeIn(deptID.Split(','), sortIDs))
                        list.Add(o);
                }
                drs = list.ToArray();
            }
            else//1标识为所有人员
                drs = dt.Select();

            // Each person becomes "Email,PersonName", e.g. two people give "E1,N1;E2,N2"; no rows
            // give an empty string.
            List<string> reList = new List<string>();
            foreach (DataRow dr in drs)
                reList.Add(string.Format("{0},{1}", dr["Email"], dr["PersonName"]));
            return string.Join(";", reList.ToArray());
        }

        //个人联系人电子邮箱数据源
        public static string GetAddressBook_Email_GR(string sortID)
        {
            // An empty sortID matches entries whose category is NULL, which is what the "默认" item
            // of GetAddressBook_Type_GR selects. Other values are quoted with single quotes
            // doubled. A null sortID is not handled, since Replace is called on it.
            string strWhere = string.Format("SELECT 姓名,电子邮件 FROM OA_通讯簿 WHERE 是否公共=0 AND 类别 {0} AND UserID={1} AND 电子邮件 IS NOT NULL ORDER BY 姓名", (sortID == "") ? "IS NULL" : "='" + sortID.Replace("'", "''") + "'", EaUser.Instance.UserID);
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.HDSSqlConnStr, strWhere);
            List<string> reList = new List<string>();
            foreach (DataRow dr in dt.Rows)
                reList.Add(string.Format("{0},{1}", dr["电子邮件"], dr["姓名"]));
            return string.Join(";", reList.ToArray());
        }
        /// <summary>
        /// Lists the current user's personal groups as "ID,Name" pairs ordered by column s.
        /// </summary>
        public static string GetAddressBook_Type_GR()
        {
            string strWhere = string.Format(@"SELECT i AS [ID],v AS [Name] FROM CO_TypeName3 WHERE t='{0}' AND f='{1}' AND u={2} ORDER BY s",
                "OA_通讯簿", "分组", EaUser.Instance.UserID);
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.HDSSqlConnStr, strWhere);
            List<string> reList = new List<string>();
            
            // This first pair has an empty ID, which sends GetAddressBook_Email_GR to its
            // NULL-category case.
            reList.Add(string.Format("{0},{1}", "", "默认"));
            foreach (DataRow dr in dt.Rows)
                reList.Add(string.Format("{0},{1}", dr["ID"], dr["Name"]));
            return string.Join(";", reList.ToArray());
        }

        //公共联系人电子邮箱数据源
        public static string GetAddressBook_Email_GG(string sortID)
        {
            // Same shape as the personal lookup, but it reads public entries for the current
            // CorpID instead of the user's own.
            string strWhere = string.Format("SELECT 姓名,电子邮件 FROM OA_通讯簿 WHERE 是否公共=1 AND CorpID={0} AND 类别 {1} AND 电子邮件 IS NOT NULL ORDER BY 姓名", EaUser.Instance.CorpID, (sortID == "") ? "IS NULL" : "='" + sortID.Replace("'", "''") + "'", EaUser.Instance.UserID);
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.HDSSqlConnStr, strWhere);
            List<string> reList = new List<string>();
            foreach (DataRow dr in dt.Rows)
                reList.Add(string.Format("{0},{1}", dr["电子邮件"], dr["姓名"]));
            return string.Join(";", reList.ToArray());
        }
        public static string GetAddressBook_Type_GG()
        {
            // Public groups come from a different table than personal groups and are matched on
            // CorpID rather than UserID.
            string strWhere = string.Format(@"SELECT i AS [ID],v AS [Name] FROM CO_TypeName2 WHERE t='{0}' AND f='{1}' AND d={2} ORDER BY s",
                "OA_通讯簿", "分组", EaUser.Instance.CorpID);
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.HDSSqlConnStr, strWhere);
            List<string> reList = new List<string>();
            
            reList.Add(string.Format("{0},{1}", "", "默认"));
            foreach (DataRow dr in dt.Rows)
                reList.Add(string.Format("{0},{1}", dr["ID"], dr["Name"]));
            return string.Join(";", reList.ToArray());
        }

        //CRM_客户类型数据源
        public static string GetAddressBook_Type_KH()
        {
            // Customer contact types are read through EACommonConnStr with no user or company
            // filter.
            string strWhere = string.Format(@"SELECT s AS [ID],v AS [Name] FROM CO_TypeName WHERE t='{0}' AND f='{1}' ORDER BY o",
                "KF_客户联系人", "联系人类型");
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.EACommonConnStr, strWhere);
            List<string> reList = new List<string>();
            foreach (DataRow dr in dt.Rows)
                reList.Add(string.Format("{0},{1}", dr["ID"], dr["Name"]));
            // These two pairs are appended after the real types: "0" makes GetAddressBook_Email_KH
            // return the user's own customers, and "" returns every customer of the company.
            reList.Add(string.Format("{0},{1}", "0", "我的所有客户"));
            reList.Add(string.Format("{0},{1}", "", "公司所有客户"));
            return string.Join(";", reList.ToArray());
        }
        //CRM_客户电子邮箱数据源
        public static string GetAddressBook_Email_KH(string sortID)
        {
            EaUser eaUser = EaUser.Instance;
            string strSql = "";
            if (sortID == "")
            {
                // Each branch unions contact rows with customer rows whose 客户类别 is 2, renaming the
                // customer name to 姓名. UNION drops duplicate name/email pairs, and the outer query
                // sorts the merged set by name.
                strSql = string.Format("SELECT * FROM (SELECT 姓名,电子邮件 FROM KF_客户联系人 WHERE CorpID={0} AND 电子邮件 IS NOT NULL", eaUser.CorpID);
                strSql += string.Format(" UNION SELECT 客户名称 AS 姓名,电子邮件 FROM KF_客户信息 WHERE CorpID={0} AND 客户类别=2 AND 电子邮件 IS NOT NULL) T ORDER BY 姓名", eaUser.CorpID);
            }
            else if (sortID == "0")
            {
                // For "0", the same two sources are restricted to records owned by the current
                // UserID.
                strSql = string.Format("SELECT * FROM (SELECT 姓名,电子邮件 FROM KF_客户联系人 WHERE UserID={0} AND 电子邮件 IS NOT NULL", eaUser.UserID);
                strSql += string.Format(" UNION SELECT 客户名称 AS 姓名,电子邮件 FROM KF_客户信息 WHERE UserID={0} AND 客户类别=2 AND 电子邮件 IS NOT NULL) T ORDER BY 姓名", eaUser.UserID);
            }
            else
            {
                // One value filters contacts by contact type and customers by customer grade at
                // the same time.
                string safeSortID = sortID == null ? null : sortID.Replace("'", "''");
                strSql = string.Format("SELECT * FROM (SELECT 姓名,电子邮件 FROM KF_客户联系人 WHERE UserID={0} AND 联系人类型='{1}' AND 电子邮件 IS NOT NULL", eaUser.UserID, safeSortID);
                strSql += string.Format(" UNION SELECT 客户名称 AS 姓名,电子邮件 FROM KF_客户信息 WHERE UserID={0} AND 客户等级='{1}' AND 客户类别=2 AND 电子邮件 IS NOT NULL) T ORDER BY 姓名", eaUser.UserID, safeSortID);
            }
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.HDSSqlConnStr, strSql);
            List<string> reList = new List<string>();
            foreach (DataRow dr in dt.Rows)
                reList.Add(string.Format("{0},{1}", dr["电子邮件"], dr["姓名"]));
            return string.Join(";", reList.ToArray());
        }
    }
}
