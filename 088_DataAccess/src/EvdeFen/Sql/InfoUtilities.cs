/*
 * Stores extra metadata as one flat string list that alternates name and value, so names sit at
 * even indexes. CreateExtraInfo merges a Hashtable into such a list, and GetExtraInfo,
 * ListExtraInfoNames and CloneExtraInfo read or copy it. Name searches here go through IndexOf,
 * which ignores case. The remaining methods turn ColumnInfo values into MetaInfo and pack column
 * booleans into one byte.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DataAccess;

namespace EvdeFen.Sql
{
    public class InfoUtilities
    {
        /// <summary>
        /// Prefix that GetExtraInfo adds for a second search when the plain name is not found.
        /// </summary>
        private const string PREFIX_OTHER = "OTHER:" ;

        /// <summary>
        /// Changes extraInfo in place and returns it; a new list is made only when it is null and
        /// properties has entries. Keys and values must be strings, since both are cast. A key
        /// equal to a stored name ignoring case replaces that value and keeps the stored spelling:
        /// Owner,a merged with OWNER=b gives Owner,b.
        /// </summary>
        public static IList<string> CreateExtraInfo(
            IList<string> extraInfo,
            Hashtable properties)
        {
            // Read before any list is created, so a fresh list skips the duplicate search;
            // Hashtable keys are already unique.
            bool hasExtraInfo = extraInfo != null && extraInfo.Count > 0;
            if (properties != null && properties.Count > 0) {
                if (extraInfo == null) {
                    extraInfo = new ItemList2<string>(properties.Count * 2);
                }
                string name;
                string val;
                // Instead of simple Adds, overwrite duplicates.
                IList list = new ArrayList(properties.Keys);
                for (int i = 0; i < list.Count; ++i) {
                    name = (string)list[i];
                    val = (string)properties[name];
                    if (hasExtraInfo) {
                        int index = IndexOf(extraInfo, name, false);
                        if (index > -1) {
                            extraInfo[index + 1] = val;
                            continue;
                        }
                    }
                    extraInfo.Add(name);
                    extraInfo.Add(val);
                }
            }
            return extraInfo;
        }

        /// <summary>
        /// If the plain name is not found and lacks the prefix, the search repeats with the prefix.
        /// For list OTHER:Color,red, asking for color returns red. No match gives null.
        /// </summary>
        public static string GetExtraInfo(IList<string> extraInfo, string infoName)
        {
            if (extraInfo == null) {
                return null;
            }
            int index = IndexOf(extraInfo, infoName, true);
            if (index > -1) {
                return extraInfo[index + 1];
            }
            return null;
        }

        public static IList<string> GetExtraInfo(ColumnInfo info) {
            if (info == null) {
                return null;
            }
            return info.GetExtraInfo();
        }

        /// <summary>
        /// One shared zero-length array, returned for every null list.
        /// </summary>
        private static string[] EMPTY = new string[0];

        /// <summary>
        /// For A,1,B,2 the result is A,B. An odd count fails on the last name, whose slot i/2
        /// equals the array length.
        /// </summary>
        public static string[] ListExtraInfoNames(IList<string> extraInfo)
        {
            string[] names = null;
            if (extraInfo != null) {
                names = new string[extraInfo.Count / 2];
                for (int i = 0; i < extraInfo.Count; i += 2) {
                    names[i / 2] = extraInfo[i];
                }
            }
            return names != null ? names : EMPTY;
        }

        /// <summary>
        /// Builds a new list from name lookups, so names that are equal ignoring case all receive
        /// the first one's value. info must not be null.
        /// </summary>
        public static IList<string> CloneExtraInfo(IExtraInfo info)
        {
            var names = info.ListExtraInfoNames();
            var list = new List<string>(names.Length * 2);
            foreach (var name in names) {
                list.Add(name);
                list.Add(info.GetExtraInfo(name));
            }
            return list;
        }

        /// <summary>
        /// Bit values are hidden 1, nullable 2, readonly 4, key 8, auto-increment 16,
        /// database-generated 32 and owned by database 64, so a nullable key column gives 10.
        /// </summary>
        public static byte BuildColumnFlags(
            bool isDbGenerated,
            bool isOwnedByDB,
            bool isHidden,
            bool isNullable,
            bool isReadonly,
            bool isKey,
            bool isAutoIncrement)
        {
            byte flags = 0;
            if (isHidden) {
                flags |= 1;
            }
            if (isNullable) {
                flags |= 2;
            }
            if (isReadonly) {
                flags |= 4;
            }
            if (isKey) {
                flags |= 8;
            }
            if (isAutoIncrement) {
                flags |= 16;
            }
            if (isDbGenerated) {
                flags |= 32;
            }
            if (isOwnedByDB) {
                flags |= 64;
            }
            return flags;
        }

        /// <summary>
        /// Null gives an empty array. MetaInfo elements are reused as the same objects, and other
        /// elements are wrapped with their table and column names doubling as aliases. Elements
        /// must not be null.
        /// </summary>
        public static MetaInfo[] ConvertToMetaInfos(ColumnInfo[] infos)
        {
            if (infos == null) {
                return new MetaInfo[0];
            }
            MetaInfo[] result = new MetaInfo[infos.Length];
            for (int i = 0; i < infos.Length; ++i) {
                result[i] = infos[i] is MetaInfo
                        ? (MetaInfo)infos[i]
                        : MetaInfo.CreateFrom(
                            infos[i].GetOrdinal(),
                            infos[i].GetTableName(),
                            infos[i].GetTableName(),
                            infos[i].GetColumnName(),
                            infos[i].GetColumnName(),
                            infos[i]);
            }
            return result;
        }

        /// <summary>
        /// Unlike the array version, a null argument gives null rather than an empty result.
        /// </summary>
        public static MetaInfo ConvertToMetaInfo(ColumnInfo info)
        {
            return info == null ? null : info is MetaInfo
                    ? (MetaInfo)info
                    : MetaInfo.CreateFrom(
                        info.GetOrdinal(),
                        info.GetTableName(),
                        info.GetTableName(),
                        info.GetColumnName(),
                        info.GetColumnName(),
                        info);
        }

        /// <summary>
        /// Returns the even index of the first name matching ignoring case, or -1. The prefixed
        /// retry passes false, so it happens at most once per call.
        /// </summary>
        private static int IndexOf(
            IList<string> extraInfo,
            string infoName,
            bool searchInOther)
        {
            if (extraInfo != null && infoName != null) {
                for (int i = extraInfo.Count, j = 0; i > j; j += 2) {
                    string k = (string)extraInfo[j];
                    if (infoName.Equals(k, StringComparison.OrdinalIgnoreCase)) {
                        return j;
                    }
                }
                // Search with 'OTHER' prefix.
                if (searchInOther && !HasPrefix(infoName, PREFIX_OTHER)) {
                    return IndexOf(extraInfo, PREFIX_OTHER + infoName, false);
                }
            }
            return -1;
        }

        private static bool HasPrefix(string str, string prefix)
        {
            if (str == null || prefix == null) {
                return false;
            }
            if (str.Length <= prefix.Length) {
                return false;
            }
            if (str.IndexOf(":") == -1) {
                return false;
            }
            return str.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }
    }
}
