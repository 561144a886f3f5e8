using System;
using System.Data.SqlClient;
using DorraTor.ClassLib;
using DorraTor.FrameWork.Utility;
using QUALARA.Components.Database;

namespace DorraTor.FrameWork.Business
{
    /// <summary>
    /// 单位与其管理员账号的注册
    /// </summary>
    public static class UserAdmin
    {
        /// <summary>
        /// 注册一个新单位（ZZ_Unit）及其管理员账号（EA_User、EAE_User、ZZ_Person），在一个事务中完成。
        /// 新单位的购买开通标志（IsOA）取表的默认值，不在这里开通。
        /// </summary>
        /// <param name="userName">管理员账号（登录名）</param>
        /// <param name="password">登录密码（明文，存 MD5）</param>
        /// <param name="unitID">单位编号</param>
        /// <param name="unitName">单位名称</param>
        /// <param name="parentUnit">上级单位编号，空为无</param>
        /// <param name="dnServer">节点服务器编号（EAE_DNServer.id），空为不指定</param>
        /// <param name="deptID">管理员所在部门，空为不指定</param>
        /// <param name="noWay">true 时账号暂不开通（EA_User.IsOpen=0，不能登录）</param>
        /// <returns>是否注册成功</returns>
        public static bool RegisterUser2(string userName, string password, string unitID, string unitName, string parentUnit, string dnServer, string deptID, bool noWay)
        {
            int corpID, pid = 0, dn = 0;
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password) || string.IsNullOrEmpty(unitName)
                || !int.TryParse(unitID, out corpID)
                || (!string.IsNullOrEmpty(parentUnit) && !int.TryParse(parentUnit, out pid))
                || (!string.IsNullOrEmpty(dnServer) && !int.TryParse(dnServer, out dn)))
                return false;

            DbOperator db = DbBridge.GetDbOperator(Common.EACommonConnStr);
            try
            {
                if (!db.BeginTrans()) return false;
                long userID = Math.Max(Convert.ToInt64(db.ExecuteScalarForNotNull("SELECT ISNULL(MAX(UserID),0) FROM EA_User")) + 1, 100001);
                string pwd = StrLib.Encrypt_MD5(password);
                bool ok = db.ExecSqlCommand("INSERT INTO ZZ_Unit(ID,PID,Name,AdminID) VALUES(@ID,@PID,@Name,@AdminID)",
                        new SqlParameter("@ID", corpID), new SqlParameter("@PID", pid), new SqlParameter("@Name", unitName), new SqlParameter("@AdminID", userID))
                    && (dn == 0 || db.ExecSqlCommand("INSERT INTO EAE_CorpConfig(corpid,dnserver) VALUES(@corpid,@dnserver)",
                        new SqlParameter("@corpid", corpID), new SqlParameter("@dnserver", dn)))
                    && db.ExecSqlCommand("INSERT INTO EA_User(UserID,Password,CorpID,ClassCode,JobState,IsOpen,DefaultSystemCode) VALUES(@UserID,@Password,@CorpID,'01',2,@IsOpen,@SystemCode)",
                        new SqlParameter("@UserID", userID), new SqlParameter("@Password", pwd), new SqlParameter("@CorpID", corpID),
                        new SqlParameter("@IsOpen", noWay ? 0 : 1), new SqlParameter("@SystemCode", Const.SystemCode))
                    && db.ExecSqlCommand("INSERT INTO EAE_User(userid,corpid,username,pwd) VALUES(@userid,@corpid,@username,@pwd)",
                        new SqlParameter("@userid", userID), new SqlParameter("@corpid", corpID), new SqlParameter("@username", userName), new SqlParameter("@pwd", pwd))
                    && db.ExecSqlCommand("INSERT INTO ZZ_Person(UserID,CorpID,PersonName,PersonCode,DeptID,JobState,IsAdmin) VALUES(@UserID,@CorpID,@PersonCode,@PersonCode,@DeptID,1,1)",
                        new SqlParameter("@UserID", userID), new SqlParameter("@CorpID", corpID), new SqlParameter("@PersonCode", userName), new SqlParameter("@DeptID", deptID ?? ""));
                if (ok) ok = db.CommitTrans();
                else db.RollTrans();
                if (ok) CorpCache.ClearCache(corpID);
                return ok;
            }
            finally
            {
                db.Dispose();
            }
        }
    }
}
