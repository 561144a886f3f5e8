/*
 * Exposes a remote method that records a reminder time and its type in a shared cache.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;


namespace DRASANEX.DataService
{
    public class DataServiceRemoting : MarshalByRefObject
    {

        public bool AddRemindTime(string type, DateTime dt)
        {
            // Locking serializes adds from concurrent remote calls.
            lock (Cache.DateTimeCheck)
            {
                Cache.DateTimeCheck.Add(dt, type);
            }
            // True unless Add throws.
            return true;
        }

    }
}
