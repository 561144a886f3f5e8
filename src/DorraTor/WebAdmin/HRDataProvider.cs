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
        /// 当前单位的全部在职人员：UserID、UserName、PersonCode、DeptID、Email、Mobile、Account（帐户，即人员编号）、UserNamePY（姓名拼音首字母）
        /// </summary>
        public static DataTable GetAllHRUser()
        {
            DataTable dt = StaticSqlDbOperator.ExecSqlForTable(Common.EACommonConnStr, string.Format(
                "SELECT UserID,PersonName AS UserName,PersonCode,DeptID,Email,Mobile,PersonCode AS Account FROM ZZ_Person WHERE CorpID={0} AND ISNULL(JobState,0)<2 ORDER BY PersonName",
                EaUser.Instance.CorpID));
            dt.Columns.Add("UserNamePY", typeof(string));
            foreach (DataRow dr in dt.Rows)
                dr["UserNamePY"] = SpellInitials(dr["UserName"].ToString());
            return dt;
        }

        /// <summary>
        /// 汉字的拼音首字母（GB2312 一级汉字按区位码分段；其他字符原样，字母转小写）
        /// </summary>
        public static string SpellInitials(string text)
        {
            int[] starts = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8,
                0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1, 0xD7FA };
            string letters = "abcdefghjklmnopqrstwxyz";
            System.Text.Encoding gb = System.Text.Encoding.GetEncoding("GB2312");
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char c in text ?? "")
            {
                byte[] b = gb.GetBytes(c.ToString());
                if (b.Length < 2)
                {
                    sb.Append(char.ToLower(c));
                    continue;
                }
                int code = b[0] * 256 + b[1];
                int i = starts.Length - 2;
                while (i >= 0 && code < starts[i]) i--;
                sb.Append(i >= 0 && code < starts[starts.Length - 1] ? letters[i] : c);
            }
            return sb.ToString();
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
    }
}
