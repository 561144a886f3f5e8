using System.Data;
using DorraTor.EaLogin;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace DorraTor.WebAdmin
{
    /// <summary>
    /// 人事数据（ZZ_Person）
    /// </summary>
    public static class HRDataProvider
    {
        /// <summary>
        /// 当前单位的全部在职人员：UserID、UserName、PersonCode、DeptID、Email、Mobile
        /// </summary>
        public static DataTable GetAllHRUser()
        {
            return StaticSqlDbOperator.ExecSqlForTable(Common.EACommonConnStr, string.Format(
                "SELECT UserID,PersonName AS UserName,PersonCode,DeptID,Email,Mobile FROM ZZ_Person WHERE CorpID={0} AND ISNULL(JobState,0)<2 ORDER BY PersonName",
                EaUser.Instance.CorpID));
        }

        /// <summary>
        /// 人员类型的名称（EA_User.ClassCode：NULL 视为 03 内部人员，05 不能登录）
        /// </summary>
        public static string GetPersonType(string classCode)
        {
            return classCode == "05" ? "外部人员" : "内部人员";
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
        /// 当前单位人员的姓名（没有时为空串）
        /// </summary>
        public static string GetUserName(long userID)
        {
            UserInfo info = GetUserInfoByUserID(userID);
            return info == null ? "" : info.UserName;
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
