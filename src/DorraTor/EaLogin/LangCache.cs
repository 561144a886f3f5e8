/*
 * Caches localized strings per language code, loaded from the CO_Lang table, and returns the
 * display text for a key. Get looks in the in-memory table for the language. If the language is
 * loaded but lacks the key, the key is recorded in the database and a default is cached. If the
 * language is not loaded yet, GetOneLangLib loads all of its rows. The default text is the part of
 * the key after its first underscore. Every read and change of the shared dictionary made by Get,
 * Clear and Remove runs under one lock.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using DorraTor.ClassLib;
using DorraTor.FrameWork.Utility;

namespace DorraTor.EaLogin
{
    public class LangCache
    {
        /// <summary>
        /// Maps a language code to a Hashtable of key name to display text, filled one whole
        /// language at a time.
        /// </summary>
        static Dictionary<string, Hashtable> _LangLib = new Dictionary<string, Hashtable>();
        static readonly object _lock = new object();

        public static Dictionary<string, Hashtable> LangLib
        {
            get { return LangCache._LangLib; }
        }

        public static void Clear()
        {
            lock (_lock) _LangLib.Clear();
        }

        public static void Remove(string lang)
        {
            lock (_lock)
            {
                if (_LangLib.ContainsKey(lang))
                {
                    _LangLib.Remove(lang);
                }
            }
        }

        public static string Get(string key, string lang, string pageUrl, string subs)
        {
            // Keys ending in an underscore yield an empty string and never touch the cache or the
            // database.
            if (key.EndsWith("_"))
            {
                return "";
            }

            lock (_lock)
            {
                if (_LangLib.ContainsKey(lang))
                {
                    if (_LangLib[lang].ContainsKey(key))
                    {
                        return _LangLib[lang][key].ToString();
                    }
                    else
                    {
                        // The language is loaded but this key is new, so the key goes to the
                        // database unless AddOneToDB skips it, and its default text is cached so
                        // later calls are served from memory. Example: "Btn_Save" caches and
                        // returns "Save". For a key with no underscore, IndexOf gives -1, so
                        // Substring(0) returns the whole key.
                        AddOneToDB(lang, key, pageUrl, subs);
                        _LangLib[lang].Add(key, key.Substring(key.IndexOf("_") + 1));
                        return key.Substring(key.IndexOf("_") + 1);
                    }
                }
                else
                {
                    // This is the first request for this language. If the load query returns no
                    // table, the default text is returned and nothing is cached, so the next call
                    // queries again.
                    Hashtable one = GetOneLangLib(lang, key, pageUrl, subs);
                    if (one != null)
                        return one[key].ToString();
                    else
                        return key.Substring(key.IndexOf("_") + 1);
                }
            }
        }

        /// <summary>
        /// Builds or updates the Hashtable for one language and returns it, or returns null when
        /// the load query yields no table. It changes _LangLib, so callers hold _lock, as Get does.
        /// </summary>
        static Hashtable GetOneLangLib(string lang, string key, string pageUrl, string subs)
        {
            Hashtable cache = new Hashtable();
            if (_LangLib.ContainsKey(lang))
            {
                cache = _LangLib[lang];
                if (cache.ContainsKey(key))
                {
                    // The key is already cached, so only its pageurl and subs columns are
                    // refreshed in the database.
                    SqlHelper.ExecuteNonQuery(Common.EACommonConnStr, CommandType.Text, "update CO_Lang set pageurl=@pageurl,subs=@subs where keyname=@keyname",
                        Param("@pageurl", pageUrl), Param("@subs", subs), Param("@keyname", key));
                }
                else
                {
                    cache.Add(key, key.Substring(key.IndexOf("_") + 1));
                }
            }
            else
            {
                DataSet ds = SqlHelper.ExecuteDataset(Common.EACommonConnStr, CommandType.Text, "select keyname,keyvalue from CO_Lang where lang=@lang", Param("@lang", lang));
                if (ds == null || ds.Tables.Count == 0) return null;
                DataTable dt = ds.Tables[0];
                cache = new Hashtable();
                foreach (DataRow row in dt.Rows)
                {
                    // Uses the indexer rather than Add, so a repeated keyname in the result
                    // overwrites the earlier row instead of throwing.
                    cache[row["keyname"]] = row["keyvalue"];
                }
                if (cache.ContainsKey(key))
                {
                    // A stored empty value, or a DBNull whose ToString is empty, is replaced in
                    // memory by the default text; the database row stays as it is.
                    if (string.IsNullOrEmpty(cache[key].ToString()))
                        cache[key] = key.Substring(key.IndexOf("_") + 1);
                }
                else
                {
                    AddOneToDB(lang, key, pageUrl, subs);
                    cache.Add(key, key.Substring(key.IndexOf("_") + 1));
                }
                // The old entry is removed first because Dictionary.Add throws on an existing key.
                if (_LangLib.ContainsKey(lang))
                    _LangLib.Remove(lang);
                _LangLib.Add(lang, cache);

            }
            return cache;
        }

        /// <summary>
        /// Inserts a CO_Lang row for the key with flag 0 and the default text as its value. It
        /// returns false when subs is "ALL" and true when a row for this key and language already
        /// exists. Otherwise it returns whether the insert affected any rows.
        /// </summary>
        static bool AddOneToDB(string lang, string key, string pageUrl, string subs)
        {
            if (subs == "ALL")
                return false;
            if (SqlHelper.ExecuteScalar(Common.EACommonConnStr, CommandType.Text,
                "select id from CO_Lang where keyname=@keyname and lang=@lang", Param("@keyname", key), Param("@lang", lang)) == null)
            {
                // For cn or en, one statement inserts a cn row and an en row with the same values.
                // Keys starting with "Com_" store 公共 as pageurl instead of pageUrl.
                if (lang == "cn" || lang == "en")
                {
                    return SqlHelper.ExecuteNonQuery(Common.EACommonConnStr, CommandType.Text,
                        "INSERT INTO CO_Lang(pageurl,keyname,keyvalue,lang,flag,subs)"
                        + "VALUES(@pageurl,@keyname,@keyvalue,'cn',0,@subs);INSERT INTO CO_Lang(pageurl,keyname,keyvalue,lang,flag,subs)VALUES(@pageurl,@keyname,@keyvalue,'en',0,@subs)",
                         Param("@pageurl", key.StartsWith("Com_") ? "公共" : pageUrl), Param("@keyname", key), Param("@keyvalue", key.Substring(key.IndexOf("_") + 1)), Param("@subs", subs)) > 0;
                }
                else
                {
                    return SqlHelper.ExecuteNonQuery(Common.EACommonConnStr, CommandType.Text,
                        "INSERT INTO CO_Lang(pageurl,keyname,keyvalue,lang,flag,subs)"
                        + "VALUES(@pageurl,@keyname,@keyvalue,@lang,0,@subs)",
                         Param("@pageurl", key.StartsWith("Com_") ? "公共" : pageUrl), Param("@keyname", key), Param("@keyvalue", key.Substring(key.IndexOf("_") + 1)), Param("@lang", lang), Param("@subs", subs)) > 0;
                }
            }
            else
                return true;
        }

        static SqlParameter Param(string name, string value)
        {
            // A null value is sent as an empty string, so every parameter carries a value.
            return new SqlParameter(name, (object)(value ?? string.Empty));
        }
    }
}
