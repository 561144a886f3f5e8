using System.Data;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Microsoft.Data.SqlClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Enterprise.Tests
{
    /// <summary>
    /// 所有测试类共用的夹具：[Collection("site")]
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }

    /// <summary>
    /// 每次测试运行启动一次程序：与 start.sh 完全相同（就是运行 start.sh），
    /// 端口取空闲端口，RUN_DIR 为新的临时目录（数据库由 db/ 新建）；Dispose 时停止整个进程组。
    /// </summary>
    public class Site : IDisposable
    {
        const int SIGTERM = 15, SIGKILL = 9;

        [DllImport("libc", SetLastError = true)]
        static extern int kill(int pid, int sig);

        readonly Process process;

        public string Root { get; }
        public string RunDir { get; }
        public int WebPort { get; }
        public int SqlPort { get; }
        public int FastCgiPort { get; }
        public int SmtpPort { get; }
        public int SmsPort { get; }
        public string BaseUrl { get; }
        /// <summary>aiosmtpd 打印收到的邮件的文件</summary>
        public string SmtpLog { get; }
        /// <summary>短信网关替身记下收到的每条短信的文件（每行一个 JSON）</summary>
        public string SmsLog { get; }
        public string ConnectionString { get; }

        public Site()
        {
            Root = FindRoot();
            RunDir = Path.Combine(Path.GetTempPath(), "enterprise-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(RunDir);
            WebPort = FreePort();
            SqlPort = FreePort();
            FastCgiPort = FreePort();
            SmtpPort = FreePort();
            SmsPort = FreePort();
            BaseUrl = "http://127.0.0.1:" + WebPort;
            SmtpLog = Path.Combine(RunDir, "smtp.log");
            SmsLog = Path.Combine(RunDir, "sms.log");
            ConnectionString = "Data Source=127.0.0.1," + SqlPort + ";Initial Catalog=EAF;User ID=sa;Password=sa;Encrypt=false;TrustServerCertificate=true";

            // setsid：start.sh 自成一个进程组（组号即其 pid），Dispose 时整组停止
            var psi = new ProcessStartInfo("setsid") { WorkingDirectory = Root, UseShellExecute = false };
            psi.ArgumentList.Add("bash");
            psi.ArgumentList.Add("-c");
            psi.ArgumentList.Add("exec bash \"$0\" > \"$RUN_DIR/start.log\" 2>&1 < /dev/null");
            psi.ArgumentList.Add(Path.Combine(Root, "start.sh"));
            psi.Environment["SKIP_BUILD"] = "1";
            psi.Environment["WEB_PORT"] = WebPort.ToString();
            psi.Environment["SQL_PORT"] = SqlPort.ToString();
            psi.Environment["FASTCGI_PORT"] = FastCgiPort.ToString();
            psi.Environment["SMTP_PORT"] = SmtpPort.ToString();
            psi.Environment["SMS_PORT"] = SmsPort.ToString();
            psi.Environment["RUN_DIR"] = RunDir;
            psi.Environment["DB_FILE"] = Path.Combine(RunDir, "enterprise.db");
            process = Process.Start(psi);

            string last = "no answer";
            var deadline = DateTime.UtcNow.AddMinutes(3);
            using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromMinutes(3) })
            {
                while (DateTime.UtcNow < deadline && !process.HasExited)
                {
                    try
                    {
                        using (var resp = http.GetAsync(BaseUrl + "/Login.aspx").GetAwaiter().GetResult())
                        {
                            if (resp.StatusCode == HttpStatusCode.OK)
                                return;
                            string body = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                            last = (int)resp.StatusCode + " " + (body.Length > 2000 ? body.Substring(0, 2000) : body);
                        }
                    }
                    catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
                    {
                        last = e.Message;
                    }
                    Thread.Sleep(1000);
                }
            }
            string why = process.HasExited ? "start.sh exited with code " + process.ExitCode : "GET /Login.aspx did not answer 200 within 3 minutes";
            Stop();
            throw new Exception("The program did not start: " + why + "\nRUN_DIR: " + RunDir + "\nLast answer: " + last + "\n" + LogTails());
        }

        /// <summary>
        /// 在替身数据库上执行查询，返回第一个结果集
        /// </summary>
        public DataTable Query(string sql)
        {
            using (var conn = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                var table = new DataTable();
                using (var reader = cmd.ExecuteReader())
                    table.Load(reader);
                return table;
            }
        }

        /// <summary>
        /// 返回第一行第一列（没有行或为 NULL 时返回 null）
        /// </summary>
        public object Scalar(string sql)
        {
            using (var conn = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                object value = cmd.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }

        /// <summary>
        /// 执行语句，返回受影响的行数（测试准备数据用）
        /// </summary>
        public int Execute(string sql)
        {
            using (var conn = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// SMTP 替身至今收到的全部内容
        /// </summary>
        public string SmtpText()
        {
            return File.Exists(SmtpLog) ? File.ReadAllText(SmtpLog) : "";
        }

        /// <summary>
        /// 短信网关替身至今记下的全部短信
        /// </summary>
        public string SmsText()
        {
            return File.Exists(SmsLog) ? File.ReadAllText(SmsLog) : "";
        }

        public Browser NewBrowser(bool followRedirects = false)
        {
            return new Browser(BaseUrl, followRedirects);
        }

        public void Dispose()
        {
            Stop();
            if (Environment.GetEnvironmentVariable("KEEP_RUN_DIR") != "1")
                Directory.Delete(RunDir, true);
        }

        /// <summary>
        /// 向整个进程组发 TERM（start.sh 捕获后停止它启动的程序），等它退出；仍有残留则 KILL
        /// </summary>
        void Stop()
        {
            SqlConnection.ClearAllPools();
            kill(-process.Id, SIGTERM);
            process.WaitForExit(30000);
            for (int i = 0; i < 50 && kill(-process.Id, 0) == 0; i++)
                Thread.Sleep(200);
            if (kill(-process.Id, 0) == 0)
                kill(-process.Id, SIGKILL);
        }

        string LogTails()
        {
            var text = new System.Text.StringBuilder();
            foreach (string file in Directory.GetFiles(RunDir, "*.log").OrderBy(f => f))
            {
                string[] lines = File.ReadAllLines(file);
                text.Append("==> ").Append(Path.GetFileName(file)).Append(" <==\n");
                foreach (string line in lines.Skip(Math.Max(0, lines.Length - 40)))
                    text.Append(line).Append('\n');
            }
            return text.ToString();
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Enterprise.sln")))
                dir = dir.Parent;
            if (dir == null)
                throw new Exception("Enterprise.sln not found above " + AppContext.BaseDirectory);
            return dir.FullName;
        }
    }
}
