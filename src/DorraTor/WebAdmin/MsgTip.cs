/*
 * Adds reminder rows to the CO_MsgTip table and returns the identity of each new row. Each chain
 * of overloads ends in one of four full methods. These are split by recipient shape (a single
 * UserID, or Persons/Depts/Roles lists) and by key kind (integer IKeyValue or string SKeyValue).
 * The shorter overloads only fill defaults before delegating: the company from
 * EaUser.Instance.CorpID where no corpID is passed, the function 系统功能, a null validity date and a
 * key of 0. Every full method sends one parameterized INSERT plus SELECT @@IDENTITY through
 * SqlHelper.ExecuteScalar on Common.DataSqlConnStr.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Web;
using DorraTor.ClassLib;
using DorraTor.FrameWork.Utility;
using DorraTor.EaLogin;

namespace DorraTor.WebAdmin
{
    /// <summary>
    /// MsgTip CO_MsgTip
    /// </summary>
    public class MsgTip
    {
        #region 所有提示声明定义

        /// <summary>
        /// Stored in the IFunc column as its integer value via Convert.ToInt32, so existing numbers
        /// must not change once rows use them.
        /// </summary>
        public enum TipFunction
        {
            系统功能 = 0,
            生日提醒 = 1,
            客户活动提醒 = 2,
            待办事项提醒 = 3,
            催款提醒 = 4,
            /// <summary>
            /// Default is an alias, not a new value: it equals 系统功能 and is stored as 0.
            /// </summary>
            Default = 系统功能
        }

        // 为了方便对提示功能幕后的动作，需要增加一些可识别标志
        public enum TipType
        {
            /// <summary>
            /// Saved to the Type column as the integer shown, so renumbering a member changes the
            /// meaning of rows already stored.
            /// </summary>
            系统提示 = 0,
            待办工作 = 1,
            事件提醒 = 2,
            消息 = 3,
            待办事项 = 4,
            系统内部短信 = 5,
            OANewEmail = 6,
            TodoTip = 7,
            PersonalOA = 9,
            Message = 10,
            List = 11,
            /// <summary>
            /// Audit shares the value 1 with 待办工作, so the two names cannot be told apart once
            /// stored.
            /// </summary>
            Audit = 待办工作

        }

        #endregion

        #region 增加提示_单个人
        /// <summary>
        /// 增加提示_单个人
        /// </summary>
        /// <param name="tipType">类型</param>
        /// <param name="userID">用户ID</param>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        /// <param name="url">链接</param>
        /// <returns>增加的ID值</returns>
        public static int InsertTip_One(TipType tipType, long userID, string title, string content, string url)
        {
            // Uses the corporation of the current EaUser instance; passing a null date and key 0
            // makes the row valid for three months from now.
            return InsertTip_One(tipType, EaUser.Instance.CorpID, userID, title, content, url, null, 0);
        }

        /// <summary>
        /// Same defaults as above, but with the corporation given by the caller.
        /// </summary>
        public static int InsertTip_One(TipType tipType, int corpID, long userID, string title, string content, string url)
        {
            return InsertTip_One(tipType, corpID, userID, title, content, url, null, 0);
        }

        /// <summary>
        /// Keeps the three-month default validity while recording an integer key for the tip.
        /// </summary>
        public static int InsertTip_One(TipType tipType, int corpID, long userID, string title, string content, string url, int iKeyValue)
        {
            return InsertTip_One(tipType, corpID, userID, title, content, url, null, iKeyValue);
        }

        /// <summary>
        /// Fixes the function to 系统功能, which is stored as 0.
        /// </summary>
        public static int InsertTip_One(TipType tipType, int corpID, long userID, string title, string content, string url, string dtValidDate, int iKeyValue)
        {
            return InsertTip_One(tipType, TipFunction.系统功能, corpID, userID, title, content, url, dtValidDate, iKeyValue);
        }

        /// <summary>
        /// Full single-recipient form that every InsertTip_One overload reaches; it fills UserID
        /// and IKeyValue and leaves Persons, Depts, Roles and SKeyValue out of the insert.
        /// </summary>
        public static int InsertTip_One(TipType tipType, TipFunction tipFunc, int corpID, long userID, string title, string content, string url, string dtValidDate, int iKeyValue)
        {
        
            // string.Format has no arguments here, so the text is used unchanged. The trailing
            // SELECT @@IDENTITY makes the batch yield the identity value last generated in this
            // session, which is what ExecuteScalar reads.
            string sqlString = string.Format("INSERT INTO CO_MsgTip(CorpID,UserID,Type,Title,Detail,Url,ValidDate,IKeyValue,IFunc)VALUES(@CorpID,@UserID,@Type,@Title,@Detail,@Url,@ValidDate,@IKeyValue,@IFunc);Select @@IDENTITY;");
            // For ValidDate, a null or empty string becomes DateTime.Now.AddMonths(3). Any other
            // string is parsed with Convert.ToDateTime under the current culture and throws if it
            // cannot be read as a date.
            SqlParameter[] pRes = new SqlParameter[] { 
                new SqlParameter("@CorpID",corpID),
                new SqlParameter("@UserID",userID),
                new SqlParameter("@Type",Convert.ToInt32(tipType)),
                new SqlParameter("@Title",title),
                new SqlParameter("@Detail",content),
                new SqlParameter("@Url",url),
                new SqlParameter("@ValidDate",string.IsNullOrEmpty(dtValidDate)?DateTime.Now.AddMonths(3):Convert.ToDateTime(dtValidDate)),
                new SqlParameter("@IKeyValue",iKeyValue),
                new SqlParameter("@IFunc",Convert.ToInt32(tipFunc))
            };
            // ExecuteScalar returns the first column of the first row. A null result gives 0;
            // otherwise @@IDENTITY's numeric value is narrowed to int, which throws if it exceeds
            // int.MaxValue.
            object o = SqlHelper.ExecuteScalar(Common.DataSqlConnStr, CommandType.Text, sqlString, pRes);
            if (o == null) return 0;
            return Convert.ToInt32(o);
        }

        #endregion

        #region 增加提示_单个人_字符
        /// <summary>
        /// 增加提示_单个人
        /// </summary>
        /// <param name="tipType">类型</param>
        /// <param name="userID">用户ID</param>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        /// <param name="url">链接</param>
        /// <returns>增加的ID值</returns>
        public static int InsertTip_One2(TipType tipType, int corpID, long userID, string title, string content, string url, string sKeyValue)
        {
            // String-key variant: it fixes the function to 系统功能 and leaves the validity date null,
            // so the default is three months.
            return InsertTip_One2(tipType, TipFunction.系统功能, corpID, userID, title, content, url, null, sKeyValue);
        }

        /// <summary>
        /// Full single-recipient form for text keys; it matches the integer version except that it
        /// writes SKeyValue instead of IKeyValue.
        /// </summary>
        public static int InsertTip_One2(TipType tipType, TipFunction tipFunc, int corpID, long userID, string title, string content, string url, string dtValidDate, string sKeyValue)
        {
            // IKeyValue is absent from the column list, so whatever the table defines for it
            // applies to these rows.
            string sqlString = string.Format("INSERT INTO CO_MsgTip(CorpID,UserID,Type,Title,Detail,Url,ValidDate,SKeyValue,IFunc)VALUES(@CorpID,@UserID,@Type,@Title,@Detail,@Url,@ValidDate,@SKeyValue,@IFunc);Select @@IDENTITY;");
            SqlParameter[] pRes = new SqlParameter[] { 
                new SqlParameter("@CorpID",corpID),
                new SqlParameter("@UserID",userID),
                new SqlParameter("@Type",Convert.ToInt32(tipType)),
                new SqlParameter("@Title",title),
                new SqlParameter("@Detail",content),
                new SqlParameter("@Url",url),
                new SqlParameter("@ValidDate",string.IsNullOrEmpty(dtValidDate)?DateTime.Now.AddMonths(3):Convert.ToDateTime(dtValidDate)),
                new SqlParameter("@SKeyValue",sKeyValue),
                new SqlParameter("@IFunc",Convert.ToInt32(tipFunc))
            };
            // Same result handling as the integer form: null maps to 0, otherwise the identity is
            // converted to int.
            object o = SqlHelper.ExecuteScalar(Common.DataSqlConnStr, CommandType.Text, sqlString, pRes);
            if (o == null) return 0;
            return Convert.ToInt32(o);
        }
        #endregion

        /// <summary>
        /// 增加提示_多个
        /// </summary>
        /// <param name="tipType">类型</param>
        /// <param name="persons">人员</param>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        /// <param name="url">链接</param>
        /// <returns>增加的ID值</returns>
        public static int InsertTip_Some(TipType tipType, string persons, string title, string content, string url)
        {
            // Only persons is supplied; depts and roles go through as null, and the corporation
            // comes from EaUser via the tipFunc overload.
            return InsertTip_Some(tipType, TipFunction.系统功能, persons, null, null, title, content, url, 0);
        }
        /// <summary>
        /// 增加提示_多个
        /// </summary>
        /// <param name="tipType">类型</param>
        /// <param name="persons">人员</param>
        /// <param name="depts">部门</param>
        /// <param name="roles">角色</param>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        /// <param name="url">链接</param>
        /// <returns>增加的ID值</returns>
        public static int InsertTip_Some(TipType tipType, string persons, string depts, string roles, string title, string content, string url)
        {
            // Adds departments and roles, with key 0 and the function 系统功能.
            return InsertTip_Some(tipType, TipFunction.系统功能, persons, depts, roles, title, content, url, 0);
        }

        /// <summary>
        /// Same as the previous overload, but the corporation comes from the caller instead of the
        /// current EaUser.
        /// </summary>
        public static int InsertTip_Some(TipType tipType, int corpID, string persons, string depts, string roles, string title, string content, string url)
        {
            return InsertTip_Some(tipType, TipFunction.系统功能, corpID, persons, depts, roles, title, content, url, null, 0);
        }

        /// <summary>
        /// 增加提示_多个
        /// </summary>
        /// <param name="tipType">类型</param>
        /// <param name="persons">人员</param>
        /// <param name="depts">部门</param>
        /// <param name="roles">角色</param>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        /// <param name="url">链接</param>
        /// <param name="iKeyValue">关键ID</param>
        /// <returns>增加的ID值</returns>
        public static int InsertTip_Some(TipType tipType, TipFunction tipFunc, string persons, string depts, string roles, string title, string content, string url, int iKeyValue)
        {
            // Takes the corporation from EaUser.Instance and passes a null date, so the row is
            // valid for three months.
            return InsertTip_Some(tipType, tipFunc, EaUser.Instance.CorpID, persons, depts, roles, title, content, url, null, iKeyValue);
        }

        public static int InsertTip_Some(TipType tipType, string persons, string depts, string roles, string title, string content, string url, int expireDay)
        {
            // expireDay becomes an absolute date, now plus that many days, formatted with
            // ToString() and parsed back in the full overload. For example, 7 means valid until
            // seven days from now, and 0 means valid until now.
            return InsertTip_Some(tipType, TipFunction.系统功能, EaUser.Instance.CorpID, persons, depts, roles, title, content, url, DateTime.Now.AddDays(Convert.ToDouble(expireDay)).ToString(), 0);
        }

        public static int InsertTip_Some(TipType tipType, string persons, string depts, string roles, string title, string content, string url, int expireDay, int iKeyValue)
        {
            // Same as the expireDay overload above, but it also records the caller's integer key.
            return InsertTip_Some(tipType, TipFunction.系统功能, EaUser.Instance.CorpID, persons, depts, roles, title, content, url, DateTime.Now.AddDays(Convert.ToDouble(expireDay)).ToString(), iKeyValue);
        }

        /// <summary>
        /// Full multi-recipient form; it stores the Persons, Depts and Roles strings as given and
        /// sets no UserID.
        /// </summary>
        public static int InsertTip_Some(TipType tipType, TipFunction tipFunc, int corpID, string persons, string depts, string roles, string title, string content, string url, string dtValidDate, int iKeyValue)
        {
            // The recipient lists are written verbatim as single parameters, so any separator
            // format inside them is up to the callers and readers.
            string sqlString = string.Format("INSERT INTO CO_MsgTip(CorpID,Persons,Depts,Roles,Type,Title,Detail,Url,ValidDate,IKeyValue,IFunc)VALUES(@CorpID,@Persons,@Depts,@Roles,@Type,@Title,@Detail,@Url,@ValidDate,@IKeyValue,@IFunc);Select @@IDENTITY;");
            SqlParameter[] pRes = new SqlParameter[] { 
                new SqlParameter("@CorpID",corpID),
                new SqlParameter("@Persons",persons),
                new SqlParameter("@Depts",depts),
                new SqlParameter("@Roles",roles),
                new SqlParameter("@Type",Convert.ToInt32(tipType)),
                new SqlParameter("@Title",title),
                new SqlParameter("@Detail",content),
                new SqlParameter("@Url",url),
                new SqlParameter("@ValidDate",string.IsNullOrEmpty(dtValidDate)?DateTime.Now.AddMonths(3):Convert.ToDateTime(dtValidDate)),
                new SqlParameter("@IKeyValue",iKeyValue),
                new SqlParameter("@IFunc",Convert.ToInt32(tipFunc))
            };
            // The return value is the new row's identity, or 0 when the scalar comes back null.
            object o = SqlHelper.ExecuteScalar(Common.DataSqlConnStr, CommandType.Text, sqlString, pRes);
            if (o == null) return 0;
            return Convert.ToInt32(o);
        }

        #region 增加提示_多个_字符
        /// <summary>
        /// 增加提示_多个
        /// </summary>
        /// <param name="tipType">类型</param>
        /// <param name="persons">人员</param>
        /// <param name="depts">部门</param>
        /// <param name="roles">角色</param>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        /// <param name="url">链接</param>
        /// <returns>增加的ID值</returns>
        public static int InsertTip_Some2(TipType tipType, string persons, string depts, string roles, string title, string content, string url, string sKeyValue)
        {
            // Text-key group insert for the current user's corporation, with the function 系统功能 and
            // a default validity of three months.
            return InsertTip_Some2(tipType, TipFunction.系统功能, EaUser.Instance.CorpID, persons, depts, roles, title, content, url, null, sKeyValue);
        }

        public static int InsertTip_Some2(TipType tipType, TipFunction tipFunc, string persons, string depts, string roles, string title, string content, string url, string sKeyValue)
        {
            // Like the previous overload, but the function is chosen by the caller.
            return InsertTip_Some2(tipType, tipFunc, EaUser.Instance.CorpID, persons, depts, roles, title, content, url, null, sKeyValue);
        }

        /// <summary>
        /// Full multi-recipient form for text keys; it writes SKeyValue where InsertTip_Some writes
        /// IKeyValue.
        /// </summary>
        public static int InsertTip_Some2(TipType tipType, TipFunction tipFunc, int corpID, string persons, string depts, string roles, string title, string content, string url, string dtValidDate, string sKeyValue)
        {
            string sqlString = string.Format("INSERT INTO CO_MsgTip(CorpID,Persons,Depts,Roles,Type,Title,Detail,Url,ValidDate,SKeyValue,IFunc)VALUES(@CorpID,@Persons,@Depts,@Roles,@Type,@Title,@Detail,@Url,@ValidDate,@SKeyValue,@IFunc);Select @@IDENTITY;");
            SqlParameter[] pRes = new SqlParameter[] { 
                new SqlParameter("@CorpID",corpID),
                new SqlParameter("@Persons",persons),
                new SqlParameter("@Depts",depts),
                new SqlParameter("@Roles",roles),
                new SqlParameter("@Type",Convert.ToInt32(tipType)),
                new SqlParameter("@Title",title),
                new SqlParameter("@Detail",content),
                new SqlParameter("@Url",url),
                new SqlParameter("@ValidDate",string.IsNullOrEmpty(dtValidDate)?DateTime.Now.AddMonths(3):Convert.ToDateTime(dtValidDate)),
                new SqlParameter("@SKeyValue",sKeyValue),
                new SqlParameter("@IFunc",Convert.ToInt32(tipFunc))
            };
            // Result handling matches the other full overloads: a null scalar gives 0, otherwise
            // the identity is converted to int.
            object o = SqlHelper.ExecuteScalar(Common.DataSqlConnStr, CommandType.Text, sqlString, pRes);
            if (o == null) return 0;
            return Convert.ToInt32(o);
        }
        #endregion
    }
}
