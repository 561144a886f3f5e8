using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.Data.SqlClient;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 公告、日志、人事查询、缓存服务与维护页面
    /// </summary>
    [Collection("site")]
    public class NoticeLogMaintenanceTests
    {
        readonly Site site;

        public NoticeLogMaintenanceTests(Site site)
        {
            this.site = site;
        }

        static Dictionary<string, string> Form(params string[] pairs)
        {
            var form = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2) form[pairs[i]] = pairs[i + 1];
            return form;
        }

        const string NoticeHandler = "/Handler/NoticeManage/Handler.ashx?action=";
        const string LogHandler = "/Handler/LogManage/Handler.ashx?action=GetLogList";

        Browser Admin()
        {
            var browser = site.NewBrowser();
            Assert.StartsWith("1$", browser.Login("100001", "123456"));
            return browser;
        }

        [Fact]
        public void NoticeIsAddedEditedListedReadAndDeleted()
        {
            using (var admin = Admin())
            {
                Assert.Contains("value=\"EAF\"", admin.Get("/NoticeManage/NoticeList.aspx").Body);
                string added = admin.PostForm(NoticeHandler + "add", Form("SystemCode", "EAF", "Title", "停电通知", "Content", "<p>周六停电</p>", "NoticeCode", "")).Body;
                Assert.Matches(@"^1\$\d+\$操作成功$", added);
                string id = added.Split('$')[1];
                Assert.Equal("停电通知", site.Scalar("SELECT Title FROM EA_SystemNews WHERE CorpID=2 AND AutoCode=" + id));

                Assert.Contains("value=\"停电通知\"", admin.Get("/NoticeManage/edit.aspx?action=edit&noticeCode=" + id).Body);
                Assert.Equal("1$0$操作成功", admin.PostForm(NoticeHandler + "edit", Form("SystemCode", "EAF", "Title", "停电通知（改）", "Content", "<p>周日停电</p>", "NoticeCode", id)).Body);
                Assert.Equal("<p>周日停电</p>", site.Scalar("SELECT Content FROM EA_SystemNews WHERE AutoCode=" + id));

                Assert.Contains("edit_window('edit'," + id + ")\" >停电通知（改）</a>", admin.PostForm(NoticeHandler + "GetNoticeList", Form("CurPageIndex", "1", "SystemCode", "EAF")).Body);
                Reply view = admin.Get("/NoticeManage/NoticeView.aspx?id=" + id);
                Assert.Contains("<h2>停电通知（改）</h2>", view.Body);
                Assert.Contains("<p>周日停电</p>", view.Body);

                Assert.Equal("1$操作成功", admin.PostForm(NoticeHandler + "Del", Form("NoticeCode", id)).Body);
                Assert.Equal(0L, System.Convert.ToInt64(site.Scalar("SELECT COUNT(*) FROM EA_SystemNews WHERE AutoCode=" + id)));
                Assert.Equal("0$操作失败", admin.PostForm(NoticeHandler + "Del", Form("NoticeCode", id)).Body);
            }
        }

        [Fact]
        public void LogWrittenByAJobIsListedWithinItsDateSpan()
        {
            using (var admin = Admin())
            {
                Assert.StartsWith("1$", admin.PostForm(NoticeHandler + "add", Form("SystemCode", "EAF", "Title", "日志测试公告", "Content", "x")).Body);
                Assert.Equal(1L, System.Convert.ToInt64(site.Scalar("SELECT COUNT(*) FROM EA_Log WHERE UserID=100001 AND LogDetail LIKE '添加公告《日志测试公告》%'")));
                Assert.Contains("value=\"EAF\"", admin.Get("/LogManage/LogList.aspx").Body);

                string today = System.DateTime.Now.ToString("yyyy-MM-dd");
                string list = admin.PostForm(LogHandler, Form("CurPageIndex", "1", "SystemCode", "EAF", "BeginDate", today, "EndDate", today, "LogType", "-1", "UserID", "100001")).Body;
                Assert.Contains("添加公告《日志测试公告》", list);
                Assert.Contains("系统管理员(100001)", list);

                string tomorrow = System.DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
                Assert.DoesNotContain("日志测试公告", admin.PostForm(LogHandler, Form("CurPageIndex", "1", "SystemCode", "EAF", "BeginDate", tomorrow, "EndDate", tomorrow, "LogType", "-1")).Body);
                Assert.DoesNotContain("日志测试公告", admin.PostForm(LogHandler, Form("CurPageIndex", "1", "SystemCode", "EAF", "BeginDate", today, "EndDate", today, "LogType", "2")).Body);
                Assert.Equal("请选择完整的日志时间段", admin.PostForm(LogHandler, Form("CurPageIndex", "1", "SystemCode", "EAF", "BeginDate", today)).Body);
            }
        }

        [Fact]
        public void HRLookUpsAnswerForTheUsersUnit()
        {
            using (var admin = Admin())
            {
                Assert.Equal("综合部,2", admin.Get("/Handler/HRDataLib.ashx?action=GetDepartmentsList&deptName=ZH").Body);
                Assert.Equal("张三,100002", admin.Get("/Handler/HRDataLib.ashx?action=SearchUser&userName=zs").Body);
                Assert.Equal("cb('张三,100002')", admin.Get("/Handler/HRDataLib.ashx?action=SearchUser&userName=user1&callback=cb").Body);
                Assert.Equal("张三,100002|系统管理员,100001", admin.Get("/Handler/HRDataLib.ashx?action=GetUserListByUserIdList&userID=100001,100002,100003").Body);
                Assert.Equal("张三,100002|系统管理员,100001", admin.Get("/Handler/HRDataLib.ashx?action=GetUserListByDeptCode&DeptCode=2").Body);
                Assert.Equal("", admin.Get("/Handler/HRDataLib.ashx?action=SearchUser&userName=ls").Body);
            }
        }

        [Fact]
        public void CacheServicesDropWhatTheyName()
        {
            const string search = "/Handler/HRDataLib.ashx?action=SearchUser&userName=ww", depts = "/Handler/HRDataLib.ashx?action=GetDepartmentsList&deptName=WX";
            using (var user = site.NewBrowser())
            using (var service = site.NewBrowser())
            {
                Assert.StartsWith("1$", user.Login("100003", "123456"));
                Assert.Equal("", user.Get(search).Body);
                Assert.Equal("", user.Get(depts).Body);
                site.Execute("INSERT INTO ZZ_Person(UserID,CorpID,PersonName,DeptID,JobState) VALUES(300901,3,'王五','2',1)");
                site.Execute("INSERT INTO ZZ_Dept(id,pid,name,CorpID,enabled) VALUES(3901,0,'维修部',3,1)");
                Assert.Equal("", user.Get(search).Body);

                Assert.Equal(HttpStatusCode.OK, service.PostForm("/Ws/CacheApi.asmx/ClearUser", Form()).Status);
                Assert.Equal("王五,300901", user.Get(search).Body);
                Assert.Equal("", user.Get(depts).Body);
                Assert.Equal(HttpStatusCode.OK, service.PostForm("/Ws/CacheApi.asmx/ClearDeparments", Form()).Status);
                Assert.Equal("维修部,3901", user.Get(depts).Body);

                // 用户句柄缓存着权限：授予后要移除该用户的缓存才生效，收回也一样（清除数据页检查本页地址的权限）
                const string page = "/admin/cleardata.aspx", refused = "您没有访问该页面的权限";
                Assert.Contains(refused, user.Get(page).Body);
                site.Execute("INSERT INTO EA_UserPurview(UserID,AgentID,Code,Type) VALUES(100003,0,'EAFSYSCLR',1)");
                try
                {
                    Assert.Contains(refused, user.Get(page).Body);
                    Assert.Equal(HttpStatusCode.OK, service.PostForm("/Ws/CacheApi.asmx/RemoveUser", Form("userID", "100003")).Status);
                    Assert.Contains("<title>清除数据</title>", user.Get(page).Body);
                }
                finally
                {
                    site.Execute("DELETE FROM EA_UserPurview WHERE UserID=100003 AND Code='EAFSYSCLR'");
                }
                Assert.Equal(HttpStatusCode.OK, service.PostForm("/Ws/CacheApi.asmx/RemoveAgent", Form("userID", "100003", "agentUserID", "0")).Status);
                Assert.Contains(refused, user.Get(page).Body);
            }
        }

        [Fact]
        public void CachePageListsAndClearsTheCache()
        {
            using (var admin = Admin())
            {
                admin.Get("/Handler/HRDataLib.ashx?action=SearchUser&userName=zs");
                Assert.Contains(">EAF_CACHE_ALL_HR_USER_2<", admin.Get("/cache.aspx").Body);
                string cleared = admin.PostBack("/cache.aspx", Form("__EVENTTARGET", "btnDeleteAll")).Body;
                Assert.Contains("没有缓存项", cleared);
            }
        }

        [Fact]
        public void RemoteDBRunsSqlOnlyWithItsFlag()
        {
            using (var service = site.NewBrowser())
            {
                string sql = "UPDATE ZZ_Unit SET Fax='remote' WHERE ID=3";
                Assert.Contains(">false<", service.PostForm("/Handler/DataBase/RemoteDB.asmx/ExecSql", Form("sql", sql, "flag", "")).Body);
                Assert.Null(site.Scalar("SELECT Fax FROM ZZ_Unit WHERE ID=3 AND Fax='remote'"));
                Assert.Contains(">true<", service.PostForm("/Handler/DataBase/RemoteDB.asmx/ExecSql", Form("sql", sql, "flag", "YOUR_ACCESS_FLAG")).Body);
                Assert.Equal("remote", site.Scalar("SELECT Fax FROM ZZ_Unit WHERE ID=3"));
                Assert.Contains("<Name>示例科技有限公司</Name>", service.PostForm("/Handler/DataBase/RemoteDB.asmx/ExecSqlForTable", Form("sql", "SELECT Name FROM ZZ_Unit WHERE ID=2", "flag", "YOUR_ACCESS_FLAG")).Body);
            }
        }

        /// <summary>
        /// 把先前读出的行放回表中：清除全部单位的业务数据之后，别的测试仍有种子数据
        /// </summary>
        void PutBack(string table, DataTable rows)
        {
            using (var conn = new SqlConnection(site.ConnectionString))
            {
                conn.Open();
                new SqlCommand("DELETE FROM " + table, conn).ExecuteNonQuery();
                var cols = rows.Columns.Cast<DataColumn>().ToList();
                string sql = $"SET IDENTITY_INSERT {table} ON;INSERT INTO {table}({string.Join(",", cols.Select(c => "[" + c.ColumnName + "]"))}) "
                    + $"VALUES({string.Join(",", cols.Select(c => "@p" + c.Ordinal))});SET IDENTITY_INSERT {table} OFF";
                foreach (DataRow row in rows.Rows)
                    using (var cmd = new SqlCommand(sql, conn))
                    {
                        foreach (DataColumn c in cols) cmd.Parameters.AddWithValue("@p" + c.Ordinal, row[c]);
                        cmd.ExecuteNonQuery();
                    }
            }
        }

        long Count(string sql)
        {
            return System.Convert.ToInt64(site.Scalar(sql));
        }

        [Fact]
        public void MaintenanceAccountClearsTheBusinessDataOfEveryUnit()
        {
            // bj_cleardata 按单位清除或改值的表；其中三张只改值或只删一部分
            string bj = File.ReadAllText(Path.Combine(site.Root, "src/DorraTor/WebAdmin/bj_cleardata.aspx.cs"));
            var named = Regex.Matches(bj, @"(?:DELETE FROM|UPDATE) (?:LS_EAF\.shfw_eaf\.dbo\.)?([^{\s]\S*)").Select(m => m.Groups[1].Value).Distinct().ToList();
            var emptied = named.Except(new[] { "SBE_工程师", "CW_银行账户", "SBI_电器型号" }).ToList();
            string[] framework = { "EA_User", "EA_SystemMenu", "ZZ_Unit", "EA_UserGroupUser" };
            var saved = named.ToDictionary(t => t, t => site.Query("SELECT * FROM " + t));
            try
            {
                site.Execute("INSERT INTO SGD_工单信息(工单号,CorpID) VALUES('CLRALL2',2),('CLRALL3',3)");
                site.Execute("INSERT INTO SGD_工单回访(ID,工单号,CorpID) VALUES(3100003,'CLRALL3',3)");
                site.Execute("INSERT INTO SGD_工单回访选项值(回访,回访项目,选项答案) VALUES(3100003,1,'1')");
                site.Execute("INSERT INTO CRM_客户信息(CorpID) VALUES(3)");
                site.Execute("INSERT INTO CO_MsgTip(CorpID,UserID,Title) VALUES(2,100001,'清除测试'),(3,100003,'清除测试')");
                site.Execute("INSERT INTO CW_银行账户(CorpID,账户余额,期初余额) VALUES(2,500,100),(3,500,100)");
                site.Execute("INSERT INTO SBI_电器型号(电器型号,录入单位,状态) VALUES('CLR-3',3,0),('CLR-3A',3,1)");
                site.Execute("UPDATE SBE_工程师 SET 押金余额=100,临时额度=50");
                Assert.Equal(2L, Count("SELECT COUNT(DISTINCT CorpID) FROM SGD_工单信息"));
                var before = framework.Select(t => Count("SELECT COUNT(*) FROM " + t)).ToList();

                using (var admin = Admin())
                using (var keeper = site.NewBrowser())
                {
                    Assert.Contains("disabled=\"disabled\"", admin.Get("/admin/cleardata.aspx").Body);
                    Assert.StartsWith("1$", keeper.Login("maint", "123456"));
                    Assert.Contains("/admin/cleardata.aspx", keeper.Get("/Default.aspx").Body);
                    Assert.DoesNotContain("disabled=\"disabled\"", keeper.Get("/admin/cleardata.aspx").Body);
                    Assert.Contains("alert('操作成功')", keeper.PostBack("/admin/cleardata.aspx", Form("Button1", "清除业务数据")).Body);

                    Assert.Empty(emptied.Where(t => Count("SELECT COUNT(*) FROM " + t) > 0));
                    Assert.Equal(0L, Count("SELECT COUNT(*) FROM CW_银行账户 WHERE 账户余额<>期初余额"));
                    Assert.Equal(0L, Count("SELECT COUNT(*) FROM SBE_工程师 WHERE 押金余额<>0 OR 临时额度<>0"));
                    Assert.Equal(0L, Count("SELECT COUNT(*) FROM SBI_电器型号 WHERE 状态<>1"));
                    Assert.Equal(1L, Count("SELECT COUNT(*) FROM SBI_电器型号 WHERE 电器型号='CLR-3A'"));
                    Assert.Equal(before, framework.Select(t => Count("SELECT COUNT(*) FROM " + t)).ToList());

                    Assert.Contains("alert('操作成功')", keeper.PostBack("/admin/cleardata.aspx", Form("btnExecSql", "执行 SQL", "txtSql", "UPDATE ZZ_Unit SET PostCode='999999' WHERE ID=3")).Body);
                    Assert.Equal("999999", site.Scalar("SELECT PostCode FROM ZZ_Unit WHERE ID=3"));
                }
            }
            finally
            {
                foreach (var table in saved)
                    PutBack(table.Key, table.Value);
            }
        }

        [Fact]
        public void EmptyNoticeTitleIsRefused()
        {
            using (var admin = Admin())
            {
                Assert.Equal("0$公告标题不能为空", admin.PostForm(NoticeHandler + "add", Form("SystemCode", "EAF", "Title", "  ", "Content", "x")).Body);
                Assert.Equal(0L, System.Convert.ToInt64(site.Scalar("SELECT COUNT(*) FROM EA_SystemNews WHERE Content='x' AND ISNULL(Title,'')=''")));
            }
        }

        [Fact]
        public void UnitDataIsClearedAndOtherUnitsKept()
        {
            const string md5 = "E10ADC3949BA59ABBE56E057F20F883E";
            site.Execute("INSERT INTO ZZ_Unit(ID,PID,Name,IsOA,CorpType) VALUES(31,0,'清除测试单位',1,1)");
            site.Execute($"INSERT INTO EA_User(UserID,Password,CorpID,JobState,IsOpen) VALUES(300031,'{md5}',31,2,1)");
            foreach (int corp in new[] { 31, 2 })
            {
                site.Execute($"INSERT INTO SGD_工单信息(工单号,CorpID) VALUES('CLR{corp}',{corp})");
                site.Execute($"INSERT INTO CRM_客户信息(CorpID) VALUES({corp})");
                site.Execute($"INSERT INTO CW_银行账户(CorpID,账户余额,期初余额) VALUES({corp},500,100)");
                site.Execute($"INSERT INTO SGD_工单回访(ID,工单号,CorpID) VALUES({corp}00031,'CLR{corp}',{corp})");
                site.Execute($"INSERT INTO SGD_工单回访选项值(回访,回访项目,选项答案) VALUES({corp}00031,1,'1')");
            }
            using (var browser = site.NewBrowser())
            {
                Assert.StartsWith("1$", browser.Login("300031", "123456"));
                Assert.Equal("操作成功", browser.Get("/WebAdmin/bj_cleardata.aspx?act=submit&type=1").Body.Trim());
                Assert.Equal(0, System.Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM SGD_工单信息 WHERE CorpID=31")));
                Assert.Equal(0, System.Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM SGD_工单回访选项值 WHERE 回访=3100031")));
                Assert.Equal(1, System.Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM CRM_客户信息 WHERE CorpID=31")));   // 只清业务单据，保留客户
                Assert.Equal(100m, System.Convert.ToDecimal(site.Scalar("SELECT 账户余额 FROM CW_银行账户 WHERE CorpID=31")));

                Assert.Equal("操作成功", browser.Get("/WebAdmin/bj_cleardata.aspx?act=submit&type=0").Body.Trim());
                Assert.Equal(0, System.Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM CRM_客户信息 WHERE CorpID=31")));
            }
            Assert.Equal(1, System.Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM SGD_工单信息 WHERE 工单号='CLR2' AND CorpID=2")));
            Assert.Equal(500m, System.Convert.ToDecimal(site.Scalar("SELECT 账户余额 FROM CW_银行账户 WHERE CorpID=2")));
            Assert.Equal(1, System.Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM SGD_工单回访选项值 WHERE 回访=200031")));
        }
    }
}
