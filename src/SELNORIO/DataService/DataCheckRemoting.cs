/*
 * Stores remotely submitted reminder times in a process-wide dictionary that maps each time to its
 * type.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace SELNORIO.DataService
{
    public class DataServiceRemoting : MarshalByRefObject
    {

        public bool AddRemindTime(string type, DateTime dt)
        {
            // Locking the shared dictionary keeps concurrent calls from corrupting it.
            lock (SELNORIO.DataService.Cache.DateTimeCheck)
            {
                // Add throws on a duplicate time, so true is returned only after a successful
                // insert.
                SELNORIO.DataService.Cache.DateTimeCheck.Add(dt, type);
            }
            return true;
        }
    }
    public class Cache
    {
        public static Dictionary<DateTime, string> DateTimeCheck = new Dictionary<DateTime, string>();
    }
}
