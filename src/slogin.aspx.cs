/*
 * Answers a login posted by the client. When the query string's act is "login", it reads the form
 * fields, resolves the entered name to a numeric user ID, has UserHandle.LoginCheck verify the
 * password, and writes a short "code$message" string before ending the response. Any other act
 * runs only the empty init step.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using DorraTor.FrameWork.Utility;
using DorraTor.EaLogin;
using QUALARA.Components.Database;
public partial class slogin : System.Web.UI.Page
{
    /// <summary>
    /// 页面装载事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {

        string act = Request.QueryString["act"];
        switch (act)
        {
            case "login":
                Response.Write(userLogin());
                // Ending the response here keeps the page markup from being appended, so the
                // caller receives only the result string.
                Response.End();
                break;
            default:
                init();
                break;
        }

    }
    //初始化
    private void init()
    {
    }
    //用户登录
    private string userLogin()
    {
        string strUserName = Request.Form["userName"];
        string strPassword = Request.Form["pwd"];
        string strCheckCode = Request.Form["CheckCode"];
        string strNowTime = Request.Form["NowTime"];
        //设置登录超期时间，如果指定了false，就使用默认有效期(0)
        bool isUsingLogExpireTime = true;
        // With the flag fixed to true, LoginCheck always receives 30; 0 would select the default
        // expiry.
        int logExpireTime = isUsingLogExpireTime ? 30 : 0;
        DateTime nowTime = DateTime.Now;//服务器时间;
        string fuhao = string.Empty; //符号
        int isdenglu;
        long tempID = 0;
        string t = "";
        // Empty fields stop before any lookup: a missing name yields code 1, a missing password
        // code 2.
        if (string.IsNullOrEmpty(strUserName))
        {
            t = "1$请输入用户名！";
        }
        else if (string.IsNullOrEmpty(strPassword))
        {
            t = "2$请输入密码！";
        }
        else
        {
            // Input made only of digits, such as "1024", is taken directly as a user ID, so such a
            // value is never looked up as a username.
            if (new Regex(@"^(\d+)$").IsMatch(strUserName))//输入ID登录
            {

                tempID = Convert.ToInt64(strUserName);
                isdenglu = UserHandle.LoginCheck(tempID, strPassword, nowTime, logExpireTime, ref fuhao);
            }
            else
            {
                #region 用户名登录
                string SQLString = "SELECT userid,corpid FROM EAE_User WHERE username=@username";
                SqlParameter[] parameter = new SqlParameter[] 
                { 
                    new SqlParameter("@username", strUserName)
                };

                DataRow row = StaticSqlDbOperator.ExecSqlForDataRow(Common.EACommonConnStr, SQLString, parameter);
                if (row == null)
                {
                    // An unknown username gets result 2, so it shares the "user does not exist"
                    // reply below.
                    isdenglu = 2;
                }
                else
                {
                    tempID = Convert.ToInt64(row["userid"]);
                    isdenglu = UserHandle.LoginCheck(tempID, strPassword, nowTime, logExpireTime, ref fuhao);
                }
                #endregion
            }


            // Result 1 maps to a bare "0" for success, 0 to code 2, 2 to code 1, 9 to code 9, and
            // anything else to code 44.
            switch (isdenglu)
            {
                case 0:

                    t = string.Format("2${0}", "密码输入错误，请重新输入");
                    break;


                case 1:
                    t = string.Format("0");
                    break;
                case 2:
                    t = string.Format("1${0}", "用户名不存在，请重新输入");
                    break;
                case 9:
                    t = string.Format("9${0}", "数据库连接异常，请联系管理员");
                    break;
                default:
                    t = string.Format("44${0}", "登录失败，请联系管理员");
                    break;


            }
        }
        return t;
    }
}
