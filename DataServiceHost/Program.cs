using System;
using System.Configuration;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;

namespace DRASANEX.DataService
{
    /// <summary>
    /// 数据服务宿主：在 TCP 端口（设置 DataServicePort 或环境变量 DATASERVICE_PORT，默认 6002）上发布 DataCheck，直到进程被停止
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            string port = Environment.GetEnvironmentVariable("DATASERVICE_PORT") ?? ConfigurationManager.AppSettings["DataServicePort"] ?? "6002";
            ChannelServices.RegisterChannel(new TcpChannel(Convert.ToInt32(port)), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(DataServiceRemoting), "DataCheck", WellKnownObjectMode.Singleton);
            Console.WriteLine("DataCheck listening on tcp://localhost:" + port + "/DataCheck");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
