/*
 * Keeps one static, process-wide dictionary from DateTime keys to strings; instances hold no
 * state.
 */
using System.Collections.Generic;

namespace DRASANEX.DataService {
    public class Cache {

        public Cache() { 
        }

        public static Dictionary<System.DateTime, string> DateTimeCheck = new Dictionary<System.DateTime, string>();

    }
}
