/*
 * Writes message tips into the CO_MsgTip table with parameterized INSERT statements and returns
 * the identity of the new row. InsertTip_One methods address one user by UserID, while
 * InsertTip_Some methods address persons, departments and roles passed as strings. Each family
 * comes in an integer-key form that fills IKeyValue and a string-key form, the methods ending in
 * 2, that fills SKeyValue. The shorter overloads only supply defaults and chain inward, so the
 * longest overload of each of the four groups is the one that runs ExecuteScalar.
 */
using System;
using QUALARA.Components.Database;
using System.Data.SqlClient;

namespace InformTool
{
    /// <summary>
    /// Holds no fields, so calls share no state; each insert is a separate ExecuteScalar call
    /// against DataSqlConnStr.
    /// </summary>
    public class MsgTip
    {
        /// <summary>
        /// 消息提示
        /// </summary>
        public enum TipType
        {
            /// <summary>
            /// Written as its int value to the Type column, counting 0, 1, 2 in declaration order.
            /// </summary>
            系统提示 = 0,
            待办工作,
            事件提醒
        }

        /// <summary>
        /// 消息提示功能
        /// </summary>
        public enum TipFunction
        {
            /// <summary>
            /// Written as its int value, 0 through 4, to the IFunc column; every overload that
            /// takes no tipFunc passes 系统功能, which is 0.
            /// </summary>
            系统功能 = 0,
            生日提醒,
            客户活动提醒,
            待办事项提醒,
            催款提醒
        }
        #region 插入待办消息 InsertTip_One

        /// <summary>
        /// Shortest single-user form: passes corpID 0, a null valid date so the three-month default
        /// applies, and IKeyValue 0.
        /// </summary>
        public static int InsertTip_One(TipType tipType, long userID, string title, string content, string url)
        {
            return InsertTip_One(tipType, 0, userID, title, content, url, null, 0);
        }
        /// <summary>
        /// Same defaults as the shortest form, except that the caller supplies corpID.
        /// </summary>
        public static int InsertTip_One(TipType tipType, Int32 corpID, long userID, string title, string content, string url)
        {
            return InsertTip_One(tipType, corpID, userID, title, content, url, null, 0);
        }
        /// <summary>
        /// Adds iKeyValue; the valid date is still null, so it takes the three-month default.
        /// </summary>
        public static int InsertTip_One(TipType tipType, int corpID, long userID, string title, string content, string url, int iKeyValue)
        {
            return InsertTip_One(tipType, corpID, userID, title, content, url, null, iKeyValue);

        }
        /// <summary>
        /// Fixes the function to 系统功能; a non-empty dtValidDate is parsed by Convert.ToDateTime, so
        /// it must be a date string that the current culture can read.
        /// </summary>
        public static int InsertTip_One(TipType tipType, Int32 corpID, long userID, string title, string content, string url, string dtValidDate, int iKeyValue)
        {
            return InsertTip_One(tipType,TipFunction.系统功能, corpID, userID, title, content, url, dtValidDate, iKeyValue);
        }
        /// <summary>
        /// Full single-user integer-key insert, which every InsertTip_One overload ends in.
        /// </summary>
        public static int InsertTip_One(TipType tipType, TipFunction tipFunc, Int32 corpID, long userID, string title, string content, string url, string dtValidDate, int iKeyValue)
        {
              // string.Format has no placeholders here, so the text passes through unchanged; the
              // trailing SELECT @@IDENTITY is what makes ExecuteScalar return the new row's
              // identity instead of nothing.
              string sqlCmd = string.Format(@"INSERT INTO CO_MsgTip(CorpID,UserID,Type,Title,Detail,Url,ValidDate,IKeyValue,IFunc)VALUES(@CorpID,@UserID,@Type,@Title,@Detail,@Url,@ValidDate,@IKeyValue,@IFunc);Select @@IDENTITY;");
              // A null or empty dtValidDate becomes DateTime.Now.AddMonths(3), which keeps the
              // time of day and clamps the day to the target month's length; any other string is
              // parsed and throws FormatException if unreadable.
              SqlParameter[] parmList = 
                    {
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
              // Runs the insert and the identity select as one batch, so the identity refers to
              // this insert.
              object oRes = StaticSqlDbOperator.ExecuteScalar(DorraTor.FrameWork.Utility.Common.DataSqlConnStr, sqlCmd, parmList);
              // @@IDENTITY comes back from SQL Server as a decimal, which Convert.ToInt32 narrows;
              // a null result becomes 0, and an identity beyond int range would throw
              // OverflowException.
              return oRes == null ? 0 : Convert.ToInt32(oRes);
        }

        /// <summary>
        /// String-key counterpart of the single-user insert, with function 系统功能 and a null valid
        /// date, so the three-month default applies.
        /// </summary>
        public static int InsertTip_One2(TipType tipType,Int32 corpID,long userID,string title,string content,string url, string sKeyValue)
        {
            return InsertTip_One2(tipType, TipFunction.系统功能, corpID,userID ,title ,content ,url , null,sKeyValue );
        }
        /// <summary>
        /// Full single-user string-key insert; IKeyValue is absent from the column list, so that
        /// column gets whatever the table supplies.
        /// </summary>
        public static int InsertTip_One2(TipType tipType, TipFunction tipFunc, Int32 corpID, long userID, string title, string content, string url, string dtValidDate,string sKeyValue)
        {
            // Identical to the integer-key statement except that SKeyValue replaces IKeyValue.
            string sqlCmd = string.Format(@"INSERT INTO CO_MsgTip(CorpID,UserID,Type,Title,Detail,Url,ValidDate,SKeyValue,IFunc)VALUES(@CorpID,@UserID,@Type,@Title,@Detail,@Url,@ValidDate,@SKeyValue,@IFunc);Select @@IDENTITY;");
            // Same ValidDate rule as the integer-key form: empty means three months from now,
            // otherwise the string is parsed.
            SqlParameter[] parmList = 
                    {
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
            object oRes = StaticSqlDbOperator.ExecuteScalar(DorraTor.FrameWork.Utility.Common.DataSqlConnStr, sqlCmd, parmList);
            // Same conversion as the other inserts: null gives 0, otherwise the decimal identity
            // is narrowed to int.
            return oRes == null ? 0 : Convert.ToInt32(oRes);
        }
        #endregion

        #region 插入公告消息 InsertTip_Some

        /// <summary>
        /// Broadcast form addressed to persons only: passes depts and roles as null, the function
        /// as 系统功能 and IKeyValue 0, and the ten-argument overload then supplies a null valid date.
        /// </summary>
        public static int InsertTip_Some(TipType tipType, Int32 corpID, string persons, string title, string content, string url)
        {
            return InsertTip_Some(tipType,TipFunction.系统功能, corpID, persons, null, null, title, content, url, 0);
        }
        /// <summary>
        /// Like the persons-only form, but the caller supplies depts and roles; the valid date
        /// still takes the three-month default.
        /// </summary>
        public static int InsertTip_Some(TipType tipType, Int32 corpID, string persons, string depts, string roles, string title, string content, string url)
        {
            return InsertTip_Some(tipType, TipFunction.系统功能, corpID, persons, depts, roles, title, content, url, 0);
        }
        /// <summary>
        /// Turns expireDay into a date string with DateTime.Now.AddDays(...).ToString(), which the
        /// full overload parses back with the same culture; for example, 7 gives a moment one week
        /// from now, and 0 gives now rather than the three-month default, because the string is not
        /// empty.
        /// </summary>
        public static int InsertTip_Some(TipType tipType, Int32 corpID, string persons, string depts, string roles, string title, string content, string url,int expireDay)
        {
            return InsertTip_Some(tipType, TipFunction.系统功能, corpID, persons, depts, roles, title, content, url, DateTime.Now.AddDays(Convert.ToDouble(expireDay)).ToString(), 0);
        }
        /// <summary>
        /// Same expireDay conversion as the previous overload, but it forwards the caller's
        /// iKeyValue instead of 0.
        /// </summary>
        public static int InsertTip_Some(TipType tipType, Int32 corpID, string persons, string depts, string roles, string title, string content, string url, int expireDay, int iKeyValue)
        {
            return InsertTip_Some(tipType, TipFunction.系统功能, corpID, persons, depts, roles, title, content, url, DateTime.Now.AddDays(Convert.ToDouble(expireDay)).ToString(), iKeyValue);
        }
        /// <summary>
        /// Passes a null valid date, so the full overload applies the three-month default.
        /// </summary>
        public static int InsertTip_Some(TipType tipType, TipFunction tipFunc, Int32 corpID, string persons, string depts, string roles, string title, string content, string url, int iKeyValue)
        {
            return InsertTip_Some(tipType, tipFunc, corpID, persons, depts, roles, title, content, url, null, iKeyValue);
        }
        /// <summary>
        /// Full broadcast integer-key insert; it fills no UserID and stores the three audience
        /// strings as given.
        /// </summary>
        public static int InsertTip_Some(TipType tipType,TipFunction tipFunc, Int32 corpID, string persons, string depts, string roles, string title, string content, string url,string dtValidDate  , int iKeyValue)
        {
            // Persons, Depts and Roles replace UserID in the column list; apart from that, it
            // matches the single-user statement.
            string sqlCmd = string.Format(@"INSERT INTO CO_MsgTip(CorpID,Persons,Depts,Roles,Type,Title,Detail,Url,ValidDate,IKeyValue,IFunc)VALUES(@CorpID,@Persons,@Depts,@Roles,@Type,@Title,@Detail,@Url,@ValidDate,@IKeyValue,@IFunc);Select @@IDENTITY;");
            // The ValidDate rule is shared with every insert: empty means three months from now,
            // otherwise the string is parsed.
            SqlParameter[] parmList = 
                    {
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
            object oRes = StaticSqlDbOperator.ExecuteScalar(DorraTor.FrameWork.Utility.Common.DataSqlConnStr, sqlCmd, parmList);
            // Null gives 0; otherwise the decimal identity is narrowed to int.
            return oRes == null ? 0 : Convert.ToInt32(oRes);
        }
        /// <summary>
        /// String-key broadcast to persons only, with depts and roles null, function 系统功能 and the
        /// default valid date.
        /// </summary>
        public static int InsertTip_Some2(TipType tipType, Int32 corpID, string persons, string title, string content, string url,string sKeyValue)
        {
            return InsertTip_Some2(tipType, TipFunction.系统功能, corpID, persons,null, null, title, content, url, null, sKeyValue);
        }
        /// <summary>
        /// Caller supplies all three audience strings; function and valid date stay at their
        /// defaults.
        /// </summary>
        public static int InsertTip_Some2(TipType tipType, Int32 corpID, string persons, string depts, string roles, string title, string content, string url,string sKeyValue)
        {
            return InsertTip_Some2(tipType,TipFunction.系统功能, corpID, persons, depts, roles, title, content, url,null ,sKeyValue );
        }
        /// <summary>
        /// Lets the caller choose tipFunc while keeping the null, three-month valid date.
        /// </summary>
        public static int InsertTip_Some2(TipType tipType, TipFunction tipFunc, Int32 corpID, string persons, string depts, string roles, string title, string content, string url, string sKeyValue)
        {
            return InsertTip_Some2(tipType, tipFunc, corpID, persons, depts, roles, title, content, url, null, sKeyValue);
        }
        /// <summary>
        /// Full broadcast string-key insert; IKeyValue is left out of the column list.
        /// </summary>
        public static int InsertTip_Some2(TipType tipType,TipFunction tipFunc, Int32 corpID, string persons, string depts, string roles, string title, string content, string url,string dtValidDate ,string sKeyValue)
        {
            // Same broadcast statement with SKeyValue in place of IKeyValue.
            string sqlCmd = string.Format(@"INSERT INTO CO_MsgTip(CorpID,Persons,Depts,Roles,Type,Title,Detail,Url,ValidDate,SKeyValue,IFunc)VALUES(@CorpID,@Persons,@Depts,@Roles,@Type,@Title,@Detail,@Url,@ValidDate,@SKeyValue,@IFunc);Select @@IDENTITY;");
            SqlParameter[] parmList = 
                    {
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
            object oRes = StaticSqlDbOperator.ExecuteScalar(DorraTor.FrameWork.Utility.Common.DataSqlConnStr, sqlCmd, parmList);
            // Same null-to-0 rule and int narrowing as the other inserts.
            return oRes == null ? 0 : Convert.ToInt32(oRes);
        }
        #endregion
    }
}
