/*
 * Sends reminder times to a DataServiceRemoting object over .NET Remoting at a fixed TCP endpoint,
 * and reports any failure as false.
 */
using System;

namespace SELNORIO.DataService
{
    public class DataServiceHandle
    {
        static string tcpChannel = "tcp://localhost:6052/DataCheck";
        static readonly string errorMsg = string.Format("Remoting远程服务器（{0}）连接异常！！！", tcpChannel);

        private static DataServiceRemoting objRemote
        {
            get
            {
                // An empty or null channel switches to a local in-process instance.
                if (string.IsNullOrEmpty(tcpChannel))
                    return new DataServiceRemoting();
                else
                {
                    // GetObject only builds a proxy without contacting the server, so connection
                    // errors appear at the first remote call.
                    DataServiceRemoting tmpObject = (DataServiceRemoting)Activator.GetObject(typeof(DataServiceRemoting), tcpChannel);
                    return tmpObject;
                }
            }
            set { }
        }

        public static bool AddRemindTime(string type, DateTime dt)
        {
            try
            {
                return objRemote.AddRemindTime(type, dt);
            }
            catch
            {
                // Any exception, including a connection error, becomes false, the same result as a
                // refused request.
                return false;
            }
        }
    }
}
