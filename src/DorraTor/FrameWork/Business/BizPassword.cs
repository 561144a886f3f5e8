using DorraTor.ClassLib;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 登录密码（EA_User.Password，MD5）
    /// </summary>
    public static class BizPassword
    {
        /// <summary>
        /// 取当前密码（MD5）
        /// </summary>
        public static string GetOldPassword(long userID)
        {
            return StaticSqlDbOperator.ExecuteScalarForNotNull(Common.FrameWorkSqlConnStr,
                string.Format("SELECT Password FROM EA_User WHERE UserID={0}", userID));
        }

        /// <summary>
        /// 修改密码，成功返回 1
        /// </summary>
        public static int ModifyPassword(long userID, string pwd)
        {
            return StaticSqlDbOperator.ExecSqlCommandForAffectRow(Common.FrameWorkSqlConnStr,
                string.Format("UPDATE EA_User SET Password='{0}' WHERE UserID={1}", StrLib.Encrypt_MD5(pwd), userID)) == 1 ? 1 : 0;
        }
    }
}
