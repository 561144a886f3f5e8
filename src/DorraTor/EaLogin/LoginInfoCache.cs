/*
 * Keeps EaUser objects in memory under two indexes: one by a string key built from UserID and
 * AgentUserID, and one by UserID alone. Add writes both indexes and the two-argument Remove clears
 * both, each under one lock. LastUpdateDate records when Add or Remove last changed the
 * string-keyed index.
 */
using System;
using System.Collections.Generic;
using System.Web;
using DorraTor.FrameWork.Utility;
using DorraTor.ClassLib;

namespace DorraTor.EaLogin
{
    public class Cache
    {
        static Dictionary<string, EaUser> _cache = new Dictionary<string, EaUser>();
        /// <summary>
        /// Holds one entry per UserID. Adding the same user with another AgentUserID replaces that
        /// entry, so it follows the most recent Add.
        /// </summary>
        static Dictionary<long, EaUser> _cache2 = new Dictionary<long, EaUser>();
        static DateTime _LastUpdateDate = DateTime.Now;
        static readonly object _lock = new object();

        public static DateTime LastUpdateDate { get { return _LastUpdateDate; } set { _LastUpdateDate = value; } }

        /// <summary>
        /// Returns the live dictionary itself, the same instance that Add, Remove and Clear change.
        /// </summary>
        public static Dictionary<string, EaUser> Caches
        {
            get { return _cache; }
        }

        public static EaUser Get(long userID)
        {
            lock (_lock)
            {
                if (_cache2.ContainsKey(userID))
                {
                    return _cache2[userID];
                }
                return null;
            }
        }

        public static EaUser Get(long userID, long agentUserID)
        {
            // Example: user 12 with agent 0 is looked up under "user_12_0".
            return Get(string.Format("user_{0}_{1}", userID, agentUserID));
        }

        public static EaUser Get(string key)
        {
            lock (_lock)
            {
                if (_cache.ContainsKey(key))
                {
                    return _cache[key];
                }
                return null;
            }
        }

        public static Dictionary<string, EaUser> Get()
        {
            return _cache;
        }

        public static void Add(EaUser info)
        {
            string key = string.Format("user_{0}_{1}", info.UserID, info.AgentUserID);
            lock (_lock)
            {
                _cache[key] = info;
                _cache2[info.UserID] = info;
                LastUpdateDate = DateTime.Now;
            }
        }

        public static void Remove(long userID, long agentUserID)
        {
            Remove(string.Format("user_{0}_{1}", userID, agentUserID));
            // The UserID entry is removed regardless of which AgentUserID it was last added with.
            Remove2(userID);
        }

        static void Remove(string key)
        {
            lock (_lock)
            {
                if (_cache.ContainsKey(key))
                {
                    _cache.Remove(key);
                    LastUpdateDate = DateTime.Now;
                }
            }
        }

        public static void Remove2(long key)
        {
            lock (_lock)
            {
                if (_cache2.ContainsKey(key))
                {
                    _cache2.Remove(key);
                }
            }
        }

        /// <summary>
        /// Clear leaves LastUpdateDate unchanged, and so does Remove2.
        /// </summary>
        public static void Clear()
        {
            lock (_lock)
            {
                _cache.Clear();
                _cache2.Clear();
            }
        }
    }
}
