using System;
using System.Data;
using System.Text;
using System.Web;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace DorraTor.WebAdmin
{
    /// <summary>
    /// 人事数据（ZZ_Person、ZZ_Dept）
    /// </summary>
    public static class HRDataProvider
    {
        /// <summary>
        /// 当前单位的全部在职人员：UserID（文本，供 DataTable.Select 的 like 使用）、UserName、PersonCode、DeptID、Email、Mobile，
        /// 以及 Account（登录名）、UserNamePY（姓名拼音首字母）、UserNameDescript（姓名(登录名)）、DeptCode（所属的第一个部门）。
        /// 按单位缓存在 Const.CACHE_ALL_HR_USER + "_" + 单位 下
        /// </summary>
        public static DataTable GetAllHRUser()
        {
            int corpID = EaUser.Instance.CorpID;
            return Cached(Const.CACHE_ALL_HR_USER, corpID, delegate
            {
                DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.EACommonConnStr, string.Format(
                    "SELECT CONVERT(varchar(20),P.UserID) AS UserID,P.PersonName AS UserName,P.PersonCode,P.DeptID,P.Email,P.Mobile,E.username AS Account FROM ZZ_Person P LEFT JOIN EAE_User E ON E.userid=P.UserID WHERE P.CorpID={0} AND ISNULL(P.JobState,0)<2 ORDER BY P.PersonName",
                    corpID));
                dt.Columns.Add("UserNamePY", typeof(string));
                dt.Columns.Add("UserNameDescript", typeof(string));
                dt.Columns.Add("DeptCode", typeof(int));
                foreach (DataRow dr in dt.Rows)
                {
                    string name = dr["UserName"].ToString();
                    dr["UserNamePY"] = GetSpell(name);
                    dr["UserNameDescript"] = name + "(" + dr["Account"] + ")";
                    int deptCode;
                    if (int.TryParse(dr["DeptID"].ToString().Split(',')[0], out deptCode))
                        dr["DeptCode"] = deptCode;
                }
                return dt;
            });
        }

        /// <summary>
        /// 当前单位启用的部门：DeptCode、DeptName、DeptNamePY（部门名称拼音首字母）。
        /// 按单位缓存在 Const.CACHE_ALL_DEPARMENTS + "_" + 单位 下
        /// </summary>
        public static DataTable GetDepartments()
        {
            int corpID = EaUser.Instance.CorpID;
            return Cached(Const.CACHE_ALL_DEPARMENTS, corpID, delegate
            {
                DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.FrameWorkSqlConnStr, string.Format(
                    "SELECT id AS DeptCode,name AS DeptName FROM ZZ_Dept WHERE CorpID={0} AND ISNULL(enabled,1)=1 ORDER BY sort,id", corpID));
                dt.Columns.Add("DeptNamePY", typeof(string));
                foreach (DataRow dr in dt.Rows)
                    dr["DeptNamePY"] = GetSpell(dr["DeptName"].ToString());
                return dt;
            });
        }

        /// <summary>
        /// 用户的姓名（没有人员记录时为空）
        /// </summary>
        public static string GetUserName(long userID)
        {
            return StaticSqlDbOperator.ExecuteScalarForNotNull(Common.EACommonConnStr,
                string.Format("SELECT PersonName FROM ZZ_Person WHERE UserID={0}", userID));
        }

        /// <summary>
        /// 人员类型的名称（EA_User.ClassCode：NULL 视为 03 内部人员，05 不能登录）
        /// </summary>
        public static string GetPersonType(string classCode)
        {
            return classCode == "05" ? "外部人员" : "内部人员";
        }

        /// <summary>
        /// 取单位的缓存表（key_单位），没有时载入；各单位的缓存都依赖 key 本身，移除 key 即清空所有单位的缓存
        /// </summary>
        private static DataTable Cached(string key, int corpID, Func<DataTable> load)
        {
            System.Web.Caching.Cache cache = HttpRuntime.Cache;
            string corpKey = key + "_" + corpID;
            DataTable dt = cache[corpKey] as DataTable;
            if (dt == null)
            {
                dt = load();
                if (cache[key] == null)
                    cache.Insert(key, DateTime.Now);
                cache.Insert(corpKey, dt, new System.Web.Caching.CacheDependency(null, new string[] { key }), DateTime.Now.AddMinutes(30), System.Web.Caching.Cache.NoSlidingExpiration);
            }
            return dt;
        }

        /// <summary>
        /// 汉字的拼音首字母（按 GB2312 一级汉字的区位；其它字符原样保留）
        /// </summary>
        private static string GetSpell(string text)
        {
            int[] bounds = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
            const string letters = "ABCDEFGHJKLMNOPQRSTWXYZ";
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                byte[] b = gb2312.GetBytes(c.ToString());
                int code = b.Length == 2 ? b[0] * 256 + b[1] : 0;
                int i = Array.FindIndex(bounds, delegate(int bound) { return code < bound; }) - 1;
                sb.Append(i >= 0 && i < letters.Length ? letters[i] : c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 人员信息
        /// </summary>
        public class UserInfo
        {
            /// <summary> 用户编号 </summary>
            public long UserID { get; set; }
            /// <summary> 姓名 </summary>
            public string UserName { get; set; }
            /// <summary> 单位 </summary>
            public int CorpID { get; set; }
            /// <summary> 部门 </summary>
            public string DeptID { get; set; }
        }

        /// <summary>
        /// 当前单位的人员信息（不是本单位的人员返回 null）
        /// </summary>
        public static UserInfo GetUserInfoByUserID(long userID)
        {
            DataRow dr = StaticSqlDbOperator.ExecSqlForDataRow(Common.EACommonConnStr, string.Format(
                "SELECT UserID,PersonName,CorpID,DeptID FROM ZZ_Person WHERE UserID={0} AND CorpID={1}", userID, EaUser.Instance.CorpID));
            if (dr == null) return null;
            UserInfo info = new UserInfo();
            info.UserID = System.Convert.ToInt64(dr["UserID"]);
            info.UserName = dr["PersonName"].ToString();
            info.CorpID = System.Convert.ToInt32(dr["CorpID"]);
            info.DeptID = dr["DeptID"].ToString();
            return info;
        }

        /// <summary>
        /// 人员的显示名：姓名，withID 时带编号 “姓名(编号)”；不是本单位的人员为空串
        /// </summary>
        public static string UserNameDescript(long userID, bool withID)
        {
            string name = GetUserName(userID);
            if (name == "") return "";
            return withID ? string.Format("{0}({1})", name, userID) : name;
        }
    }
}
