using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;

namespace DRASANEX.DataService
{
    /// <summary>
    /// 数据服务宿主：在 113 的客户端所指的 tcp://localhost:6002 上发布 DataCheck，直到进程被停止
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            ChannelServices.RegisterChannel(new TcpChannel(6002), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(DataServiceRemoting), "DataCheck", WellKnownObjectMode.Singleton);
            Console.WriteLine("DataCheck listening on tcp://localhost:6002/DataCheck");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
