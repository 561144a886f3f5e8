/*
 * Keeps two process-wide caches of Corp objects keyed by corp id, each guarded by its own lock and
 * filled on first lookup from a different database. Get0 resolves a domain name by joining the
 * corp config and DN server tables. Get loads ID, Name and PID from the unit table and queries
 * again whenever the cached entry has no name. ClearCache empties entries from the Get cache only.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DorraTor.ClassLib;
using InformTool.Utility;

namespace DorraTor.FrameWork.Utility
{
    public class CorpCache
    {
        /// <summary>
        /// The lock around this dictionary covers only reads and writes of the dictionary, so the
        /// database query runs outside it.
        /// </summary>
        private static Dictionary<int, Corp> _cache0 = new Dictionary<int, Corp>();
        public static Corp Get0(int corpid)
        {
            lock (_cache0)
            {
                if (_cache0.ContainsKey(corpid))
                    return _cache0[corpid];
            }
            DataSet _ds = SqlHelper.ExecuteDataset(Common.EACommonConnStr, CommandType.Text,
                string.Format("SELECT T1.dn FROM EAE_CorpConfig T INNER JOIN EAE_DNServer T1 ON  T.corpid={0} AND T.dnserver =T1.id", corpid));
            if (_ds == null || _ds.Tables.Count == 0)
                return null;
            DataTable _dt = _ds.Tables[0];
            // A corp with no matching server row gets an empty Corp that is not cached, so the
            // next call queries again.
            if (_dt.Rows.Count == 0)
                return new Corp();
            DataRow _row = _dt.Rows[0];
            Corp _m= new Corp();
            _m.domainname = _row["dn"].ToString();
            lock (_cache0)
                _cache0[corpid] = _m;
            return _m;
        }
        private static Dictionary<int, Corp> _cache = new Dictionary<int, Corp>();

        public static void ClearCache(int corpid)
        {
            lock (_cache)
                _cache.Remove(corpid);
        }
        /// <summary>
        /// Convert.ToInt32 turns a null string into 0 and throws FormatException on non-numeric
        /// text.
        /// </summary>
        public static Corp Get(string corpid)
        {
            return Get(Convert.ToInt32(corpid));
        }
        public static Corp Get(int corpid)
        {
            Corp _corp = null;
            lock (_cache)
            {
                if (_cache.ContainsKey(corpid))
                    _corp = _cache[corpid];
            }
            // A cached entry whose Name is null or empty counts as a miss and is refreshed from
            // the database.
            if (_corp != null && !string.IsNullOrEmpty(_corp.Name))
            {
                return _corp;
            }
            DataSet _ds = SqlHelper.ExecuteDataset(Common.FrameWorkSqlConnStr, CommandType.Text,
                string.Format("select ID,Name,PID from ZZ_Unit where ID={0}", corpid));
            if (_ds == null || _ds.Tables.Count == 0)
                return null;
            DataTable _dt = _ds.Tables[0];
            if (_dt.Rows.Count == 0)
                return null;
            DataRow _row = _dt.Rows[0];
            if (_corp == null)
            {
                _corp = DataHelper.FillEntity<Corp>(_row, false);
                lock (_cache)
                {
                    if (_cache.ContainsKey(corpid))
                        _cache[corpid] = _corp;
                    else
                        _cache.Add(corpid, _corp);
                }
            }
            else
            {
                // The cached object is updated in place, so every holder of this reference sees
                // the new name.
                _corp.Name = _row["Name"].ToString();
            }
            return _corp;
        }
    }
}
