/*
 * Sends reminder times for a given type to a DataServiceRemoting object over .NET Remoting at a
 * fixed local TCP address, and turns any failure into false.
 */
using System;

namespace DRASANEX.DataService
{
    /// <summary>
    /// 系统客户端调用服务处埋类
    /// 仅实现服务器定义系统所需功能
    /// </summary>
    public class DataServiceHandle
    {
        private static string tcpChannel = "tcp://localhost:6002/DataCheck";
        private static readonly string errorMsg = string.Format("Remoting远程服务器（{0}）连接异常！！！", tcpChannel);
        private static DataServiceRemoting objRemote
        {
            get
            {
                // An empty address falls back to a local, in-process instance.
                if (string.IsNullOrEmpty(tcpChannel))
                {
                    return new DataServiceRemoting();
                }
                // A new proxy is built on each read; no connection is made until a method is
                // called on it.
                DataServiceRemoting objRemote = (DataServiceRemoting)Activator.GetObject(typeof(DataServiceRemoting), DataServiceHandle.tcpChannel);
                return objRemote;
            }
            set
            {
            }
        }

        public static bool AddRemindTime(string type, DateTime dt)
        {
            try
            {
                return objRemote.AddRemindTime(type, dt);
            }
            catch
            {
                // Any exception, such as an unreachable server, returns false, the same value as a
                // remote refusal.
                return false;
            }
        }


    }
}
