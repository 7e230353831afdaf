// The members that src/ODataProvider/ODataFormatter.cs (ODataQueryBuilder and the metadata parser call it) calls
// under short names on existing 089 types; 088's ProviderHelpers holds their readable twins.
using System.Globalization;

namespace ODataProvider {
    internal static partial class HashUtil {
        /// <summary>The one table of the name (views too when asked), as 088's ProviderHelpers.ListTableInfo; includeHidden
        /// is not read there either for a connection's own GetTables/GetViews.</summary>
        public static EvdeFen.Sql.TableInfo K(EvdeFen.Sql.IDataConnection connection, string catalog, string schema, string table, bool includeViews, bool includeHidden) {
            TableInfoList tables;
            TableInfoList views;
            try {
                tables = new TableInfoList(connection.GetTables(catalog, schema, table));
                views = includeViews ? new TableInfoList(connection.GetViews(catalog, schema, table)) : new TableInfoList();
            } catch (System.Exception ex) {
                throw new ConnectorException("ListTables", ExceptionFormatter.N(ex), ex);
            }
            EvdeFen.Sql.TableInfo found = Find(tables, table);
            EvdeFen.Sql.TableInfo view = Find(views, table);
            if (found == null && view == null) {
                throw LocalizedMessages.CreateError("ListTables", "A table could not be found that matches {0}.", new object[] { table });
            }
            if (found != null && view != null) {
                throw LocalizedMessages.CreateError("ListTables", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { table });
            }
            return found ?? view;
        }

        /// <summary>088's GetTableInfo: the table by its name alone.</summary>
        public static EvdeFen.Sql.TableInfo K(EvdeFen.Sql.IDataConnection connection, string table, bool includeViews) {
            return K(connection, null, null, table, includeViews, false);
        }

        private static EvdeFen.Sql.TableInfo Find(TableInfoList list, string table) {
            foreach (EvdeFen.Sql.TableInfo info in list.N()) {
                if (StringUtil.TL(info.GetTableName(), table)) {
                    return info;
                }
            }
            return null;
        }
    }

    public static partial class StringUtil {
        /// <summary>The names of the map, in its order (BuildXmlEntryCore walks them as its other branch walks v()).</summary>
        internal static string[] TP<V>(KeyValueMap<string, V> map) {
            string[] names = new string[map.Count];
            map.Keys.CopyTo(names, 0);
            return names;
        }

        /// <summary>The names sorted (ordinal, as ODataRequestBuilder sorts its key parts).</summary>
        public static string[] GA(string[] names) {
            string[] sorted = (string[])names.Clone();
            System.Array.Sort(sorted, System.StringComparer.Ordinal);
            return sorted;
        }

        /// <summary>A JSON value: a JSON string when quoted, else bare (FormatJsonValue passes its type rule's IsValidValue, false for a number, and false for a boolean).</summary>
        public static string Nk(string value, bool quoted) {
            return quoted ? rC(value) : value;
        }

        /// <summary>The text of an OData literal whose quotes ParseLiteral took off: its doubled quotes made single
        /// (FormatLiteralCore doubles them: O'Neil becomes 'O''Neil').</summary>
        public static string NH(string value) {
            return value == null ? null : value.Replace("''", "'");
        }
    }

    public partial class DateTimeParts {
        /// <summary>The time (in UTC when utc is set) in the culture, in the regional pattern when one is given, else in
        /// the format (FormatDateValue: "a description, when present, is used as a regional pattern instead").</summary>
        public string C(string format, bool utc, CultureInfo culture, string regional) {
            return (utc ? value.ToUniversalTime() : value).ToString(string.IsNullOrEmpty(regional) ? format : regional, culture ?? CultureInfo.InvariantCulture);
        }
    }
}
