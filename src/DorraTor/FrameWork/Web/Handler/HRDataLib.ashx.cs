/*
 * Answers HR directory lookups over HTTP as plain text. ProcessRequest picks one of four lookup
 * methods by Action. Each method loads a whole table from HRDataProvider, filters it in memory
 * with DataTable.Select and turns the matching rows into a string. Line breaks are then stripped,
 * and the text is written either raw or wrapped as a call to the caller-supplied callback. An
 * unmatched Action or an empty result writes nothing.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Security.Cryptography;
using System.Text;
using Partner.Util;
using DorraTor.WebAdmin;
using System.Text.RegularExpressions;
using DorraTor.ClassLib;

namespace DorraTor.FrameWork.Web.Handler
{
	/// <summary>
	/// 人力资源库管理服务
	/// </summary>
	public class HRDataLib : WebHandlerBase, IHttpHandler
	{
		public void ProcessRequest(HttpContext context)
		{
			context.Response.ContentType = "text/plain";

            string cb = PTNRequest.GetQueryString("callback");
            // A callback is kept only if it is a dotted identifier chain such as "app.onData".
            // Anything else is cleared, so the reply falls back to raw text.
            if (!string.IsNullOrEmpty(cb) && !Regex.IsMatch(cb, @"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*$"))
            {
                cb = string.Empty;
            }
			string returnInfo = string.Empty;

			switch (Action)
			{
				case "GetDepartmentsList":   //获取部门下所有人员
					returnInfo = GetDepartmentsList();
					break;
                case "SearchUser":   //搜索用户
					returnInfo = SearchUser();
					break;
                case "GetUserListByUserIdList":   //搜索用户
					returnInfo = GetUserListByUserIdList();
					break;
                case "GetUserListByDeptCode": 
                    returnInfo = GetUserListByDeptCode();
                    break;
			}
            // 表重复换行符替换掉
            returnInfo = Regex.Replace(returnInfo, "\\r|\\n", "");

    		// An empty result leaves the response body empty, even when a callback was given.
    		if (!string.IsNullOrEmpty(returnInfo))
            {
                if (string.IsNullOrEmpty(cb))
                {
                    context.Response.Write(returnInfo);
                    return;
                }
                // For example, cb "show" and returnInfo "HR,01" produce show('HR,01').
                context.Response.Write(string.Format("{0}('{1}')", cb, returnInfo));
            }
		}

		/// <summary>
		/// 判断请求是否可用
		/// </summary>
		public bool IsReusable
		{
			get
			{
				// Returning false makes ASP.NET create a new handler instance for each request.
				return false;
			}
		}

		public string GetDepartmentsList()
		{
			string deptName = PTNRequest.GetString("deptName");
			// Doubling single quotes keeps the name literal inside the quoted Select pattern, so
			// O'Neil becomes O''Neil.
			deptName = (deptName ?? string.Empty).Replace("'", "''");
			DataTable dt = HRDataProvider.GetDepartments();
			if (dt != null)
			{
				StringBuilder sb = new StringBuilder();
                // Rows match when the department name or its DeptNamePY column starts with the
                // input. An empty input matches every department.
                DataRow[] rows = dt.Select("DeptName like '" + deptName + "%' or DeptNamePY like '" + deptName + "%'");
				foreach (DataRow row in rows)
				{
					sb.Append(row["DeptName"].ToString() + "," + row["DeptCode"].ToString() + "|");
				}
				if (sb.Length > 0)
				{
					// The output has the form "Name,Code|Name,Code", with the trailing separator
					// removed.
					return sb.ToString().TrimEnd(new char[] { '|' });
				}
			}
			return "";
		}
        public string SearchUser()
        {
            string userName = PTNRequest.GetString("userName");
            string isFilter = PTNRequest.GetString("isFilter");
            userName = (userName ?? string.Empty).Replace("'", "''");

            // The "1=1 " base lets the AND clause be appended without a special case.
            string where = "1=1 ";

            where = where + "AND (UserID like '" + userName + "%' or UserNamePY like '%" + userName + "%' or UserName like '%" + userName + "%' or Account like '%" + userName + "%' or UserNameDescript='" + userName + "')";
            DataTable dt = HRDataProvider.GetAllHRUser(); 

            if (dt != null)
            {
                return Tools.ProcGetUserList(dt.Select(where));
            }
            return "";
        }
        public string GetUserListByUserIdList()
        {
            string userID = PTNRequest.GetString("userID");
            DataTable dt = HRDataProvider.GetAllHRUser();
            if (dt != null)
            {
                // dt is only checked for null here; the rows themselves come from
                // Tools.GetUserListByUserIdList.
                return Tools.ProcGetUserList(Tools.GetUserListByUserIdList(userID));
            }
            return "";
        }

        /// <summary>
        /// 根据部门编号获取人员信息
        /// </summary>
        /// <returns></returns>
        public string GetUserListByDeptCode()
        {
            string deptCode = PTNRequest.GetString("DeptCode");

            // An empty DeptCode returns before the user table is loaded.
            if (string.IsNullOrEmpty(deptCode))
            {
                return "";
            }
            DataTable dt = HRDataProvider.GetAllHRUser();
            if (dt != null)
            {
                return Tools.ProcGetUserList(dt.Select("DeptCode = " + deptCode + ""));
            }
            return "";
        }
	}
}
