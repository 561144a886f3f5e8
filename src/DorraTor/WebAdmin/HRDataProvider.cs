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
    }
}
