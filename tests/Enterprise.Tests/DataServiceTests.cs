using System.Diagnostics;
using System.IO;
using Xunit;

namespace Enterprise.Tests
{
    [Collection("site")]
    public class DataServiceTests
    {
        readonly Site site;

        public DataServiceTests(Site site)
        {
            this.site = site;
        }

        /// <summary>
        /// 在 Mono 下运行一段调用站点程序集的 C#（数据服务的客户端是 .NET Remoting，只在 Mono 的站点程序集里）
        /// </summary>
        internal static string RunOnMono(Site site, string code)
        {
            var start = new ProcessStartInfo("csharp")
            {
                WorkingDirectory = Path.Combine(site.Root, "web", "bin"),
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            foreach (string arg in new[] { "-r:Enterprise.Web.dll", "-r:System.Runtime.Remoting", "-e", code }) start.ArgumentList.Add(arg);
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        [Fact]
        public void ReminderReachesTheHostsCache()
        {
            long second = System.Random.Shared.NextInt64(1, 100000000);
            string add = "print(DRASANEX.DataService.DataServiceHandle.AddRemindTime(\"todo\", new DateTime(2031,1,1).AddSeconds(" + second + ")));";
            Assert.Equal("True", RunOnMono(site, add));
            // 宿主的缓存已有这一时刻：再加同一时刻被拒绝
            Assert.Equal("False", RunOnMono(site, add));
        }

        [Fact]
        public void ClientAnswersFalseWhenTheHostIsDown()
        {
            string code = "typeof(DRASANEX.DataService.DataServiceHandle).GetField(\"tcpChannel\", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, \"tcp://localhost:1/DataCheck\");"
                + "print(DRASANEX.DataService.DataServiceHandle.AddRemindTime(\"todo\", new DateTime(2031,5,6)));";
            Assert.Equal("False", RunOnMono(site, code));
        }
    }
}
