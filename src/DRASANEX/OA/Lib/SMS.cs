/*
 * Builds text lists for an SMS recipient picker, with the same sources, sortID rules and
 * "value,name;…" output as the Email lookups, but using mobile-number columns. Staff are filtered
 * by department, address-book entries by group, and CRM records by type. This class has no
 * type-list methods, so the group and type IDs passed in must come from Email's
 * GetAddressBook_Type_* methods.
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
    public class SMS
    {
        //选择人手机号码数据源
        public static string GetSelectUserList_Mobile(string sortID)
        {
            EaUser eaUser = EaUser.Instance;
            string strCorpID = eaUser.CorpID.ToString();
            DataTable dt = null;
            string sqlAttr;
            // Only people with a Mobile value are read, ordered by PersonName.
            sqlAttr = string.Format("SELECT UserID,PersonName,Mobile,DeptID FROM ZZ_Person WHERE CorpID={0} AND Mobile IS NOT NULL ORDER BY PersonName", strCorpID);
            dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr, sqlAttr);
            if (dt == null)
                return string.Empty;
            DataRow[] drs = null;
            // "1" returns everyone; any other value filters by the department IDs returned for it.
            if (sortID != "1")
            {
                string strDeptIDs = OrganManager.GetAllDeptZJSubClassIDs(null, sortID);
                string[] sortIDs = strDeptIDs.Split(',');
                List<DataRow> list = new List<DataRow>();
                foreach (DataRow o in dt.Rows)
                {
                    string deptID = o["DeptID"].ToString();
                    // A person whose DeptID lists several departments is tested on each part
                    // through SomeIn.
                    if (QUALARA.Components.Util.SomeIn(deptID.Split(','), sortIDs))
                        list.Add(o);
                }
                drs = list.ToArray();
            }
            else//1标识为所有人员
                drs = dt.Select();

            List<string> reList = new List<string>();
            // The output is "Mobile,PersonName" pairs joined by ";"; a null table returns an empty
            // string.
            foreach (DataRow dr in drs)
                reList.Add(string.Format("{0},{1}", dr["Mobile"], dr["PersonName"]));
            return string.Join(";", reList.ToArray());
        }

        //个人联系人手机号码数据源
        public static string GetAddressBook_Mobile_GR(string sortID)
        {
            // An empty sortID selects the user's private entries with a NULL category; a null
            // sortID is not handled, because Replace runs on it.
            string strWhere = string.Format("SELECT 姓名,手机 FROM OA_通讯簿 WHERE 是否公共=0 AND 类别 {0} AND UserID={1} AND 手机 IS NOT NULL ORDER BY 姓名", (sortID == "") ? "IS NULL" : "='" + sortID.Replace("'", "''") + "'", EaUser.Instance.UserID);
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.HDSSqlConnStr, strWhere);
            List<string> reList = new List<string>();
            foreach (DataRow dr in dt.Rows)
                reList.Add(string.Format("{0},{1}", dr["手机"], dr["姓名"]));
            return string.Join(";", reList.ToArray());
        }

        //公共联系人手机号码数据源
        public static string GetAddressBook_Mobile_GG(string sortID)
        {
            // Public entries are limited to the current CorpID, with the same empty-means-NULL
            // category rule.
            string strWhere = string.Format("SELECT 姓名,手机 FROM OA_通讯簿 WHERE 是否公共=1 AND CorpID={0} AND 类别 {1} AND 手机 IS NOT NULL ORDER BY 姓名", EaUser.Instance.CorpID, (sortID == "") ? "IS NULL" : "='" + sortID.Replace("'", "''") + "'", EaUser.Instance.UserID);
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.HDSSqlConnStr, strWhere);
            List<string> reList = new List<string>();
            foreach (DataRow dr in dt.Rows)
                reList.Add(string.Format("{0},{1}", dr["手机"], dr["姓名"]));
            return string.Join(";", reList.ToArray());
        }

        //CRM_客户手机号码数据源
        public static string GetAddressBook_Mobile_KH(string sortID)
        {
            EaUser eaUser = EaUser.Instance;
            string strSql = "";
            // "" covers the whole company, "0" covers only the current user's records, and any
            // other value is matched against both contact type and customer grade.
            if (sortID == "")
            {
                strSql = string.Format("SELECT * FROM (SELECT 姓名,手机 FROM KF_客户联系人 WHERE CorpID={0} AND 手机 IS NOT NULL", eaUser.CorpID);
                // The UNION merges contact and type-2 customer phones and removes duplicate
                // name/phone pairs before sorting by name.
                strSql += string.Format(" UNION SELECT 客户名称 AS 姓名,手机 FROM KF_客户信息 WHERE CorpID={0} AND 客户类别=2 AND 手机 IS NOT NULL) T ORDER BY 姓名", eaUser.CorpID);
            }
            else if (sortID == "0")
            {
                strSql = string.Format("SELECT * FROM (SELECT 姓名,手机 FROM KF_客户联系人 WHERE UserID={0} AND 手机 IS NOT NULL", eaUser.UserID);
                strSql += string.Format(" UNION SELECT 客户名称 AS 姓名,手机 FROM KF_客户信息 WHERE UserID={0} AND 客户类别=2 AND 手机 IS NOT NULL) T ORDER BY 姓名", eaUser.UserID);
            }
            else
            {
                string safeSortID = sortID == null ? null : sortID.Replace("'", "''");
                strSql = string.Format("SELECT * FROM (SELECT 姓名,手机 FROM KF_客户联系人 WHERE UserID={0} AND 联系人类型='{1}' AND 手机 IS NOT NULL", eaUser.UserID, safeSortID);
                strSql += string.Format(" UNION SELECT 客户名称 AS 姓名,手机 FROM KF_客户信息 WHERE UserID={0} AND 客户等级='{1}' AND 客户类别=2 AND 手机 IS NOT NULL) T ORDER BY 姓名", eaUser.UserID, safeSortID);
            }
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.HDSSqlConnStr, strSql);
            List<string> reList = new List<string>();
            // Each row becomes "手机,姓名"; no rows give an empty string.
            foreach (DataRow dr in dt.Rows)
                reList.Add(string.Format("{0},{1}", dr["手机"], dr["姓名"]));
            return string.Join(";", reList.ToArray());
        }
    }
}
