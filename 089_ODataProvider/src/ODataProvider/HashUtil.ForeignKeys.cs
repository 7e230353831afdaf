// HashUtil.ey, the foreign keys that a column's reference names
// (ODataConnection2.GetForeignKeysFromColumns), whose readable twins at the same place are 088's
// ProviderHelpers.ParseForeignKeys and 090's ProviderUtilities.GetForeignKeys, with the key names of 087's
// SqlMetadataHelpers (BuildPrimaryKeyName, BuildForeignKeyNameFull; 090's TimeConstants.l/E): comma-separated
// references, each an optional "name =" and a dotted [[[catalog.]schema.]table.]column read from the right; a primary
// key "PK[_catalog][_schema]_table_column", a foreign key "FK[_catalog][_schema]_table_column_REF[_catalog][_schema]
// _table_column" (catalogs and schemas when the engine options SupportsMultipleCatalogs/SupportsMultipleSchemas say so,
// each test as the twins make it), a name of 128 characters or more made of parts cut to 27 or 12 characters with a
// hash of the full name; the key sequence counted per key name in counts.
using System.Text;
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class HashUtil {
        public static ForeignKeyInfo[] ey(ColumnInfo column, ArgumentList counts) {
            string reference = column.GetReference();
            if (StringUtil.Nm(reference)) {
                return new ForeignKeyInfo[0];
            }
            ItemList2<ForeignKeyInfo> keys = new ItemList2<ForeignKeyInfo>();
            EvdeFen.Sql.SqlTokenizer tokenizer = new EvdeFen.Sql.SqlTokenizer(reference);
            for (;;) {
                string keyName = null;
                SqlCollection<string> parts = new SqlCollection<string>(4);
                SqlToken token = tokenizer.NextIdentifier();
                SqlToken next = tokenizer.LookaheadToken2();
                if (next.Kind == TokenKind.Operator && next.Value.Equals("=")) {
                    keyName = token.Value;
                    tokenizer.NextToken();
                    token = tokenizer.NextIdentifier();
                }
                do {
                    parts.Add(token.Value);
                    token = tokenizer.LookaheadToken2();
                    if (!token.Equals(SqlToken.Dot)) {
                        break;
                    }
                    tokenizer.NextToken();
                    token = tokenizer.NextIdentifier();
                }
                while (token != null && !token.IsEmpty());
                int count = parts.Size();
                string columnName = count > 0 ? parts.Get(count - 1) : null;
                string table = count > 1 ? parts.Get(count - 2) : null;
                string schema = count > 2 ? parts.Get(count - 3) : null;
                string catalog = count > 3 ? parts.Get(count - 4) : null;
                string primaryKeyName = PrimaryKeyName(catalog, schema, table, columnName);
                if (StringUtil.Nm(keyName)) {
                    string[] names = { column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetColumnName(), catalog, schema, table, columnName };
                    string full = ForeignKeyName(names, 0);
                    keyName = full.Length < 128 ? full : ForeignKeyName(names, 12) + "_" + ShortHash(full);
                }
                short sequence = 1;
                if (counts.ContainsKey(keyName)) {
                    sequence += (short)counts.N(keyName);
                }
                counts.S(keyName, sequence);
                keys.Add(new ForeignKeyInfo(sequence, catalog, schema, table, columnName, column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetColumnName(), primaryKeyName, keyName, 7, null));
                if (token == null || !token.Value.Equals(",")) {
                    break;
                }
                tokenizer.NextToken();
            }
            return keys.ToArray();
        }

        private static bool Multiple(DbOptions option) { return AppConfig.i.GetConfigAsBoolean(option, false); }

        private static string PrimaryKeyName(string catalog, string schema, string table, string column) {
            string full = PrimaryKeyName(catalog, schema, table, column, 0);
            return full.Length < 128 ? full : PrimaryKeyName(catalog, schema, table, column, 27) + "_" + ShortHash(full);
        }

        private static string PrimaryKeyName(string catalog, string schema, string table, string column, int size) {
            StringBuilder name = new StringBuilder("PK");
            if (Multiple(DbOptions.SupportsMultipleCatalogs) && !StringUtil.Nm(catalog)) name.Append('_').Append(Cut(catalog, size));
            if (Multiple(DbOptions.SupportsMultipleCatalogs) && !StringUtil.Nm(schema)) name.Append('_').Append(Cut(schema, size));
            name.Append('_').Append(Cut(table, size));
            name.Append('_').Append(Cut(column, size));
            return name.ToString();
        }

        private static string ForeignKeyName(string[] p, int size) {
            StringBuilder name = new StringBuilder("FK");
            if (Multiple(DbOptions.SupportsMultipleCatalogs) && !StringUtil.Nm(p[0])) name.Append('_').Append(Cut(p[0], size));
            if (Multiple(DbOptions.SupportsMultipleSchemas) && !StringUtil.Nm(p[1])) name.Append('_').Append(Cut(p[1], size));
            name.Append('_').Append(Cut(p[2], size));
            name.Append('_').Append(Cut(p[3], size));
            name.Append("_REF");
            if (Multiple(DbOptions.SupportsMultipleCatalogs) && !StringUtil.Nm(p[4])) name.Append('_').Append(Cut(p[4], size));
            if (Multiple(DbOptions.SupportsMultipleCatalogs) && !StringUtil.Nm(p[5])) name.Append('_').Append(Cut(p[5], size));
            name.Append('_').Append(Cut(p[6], size));
            name.Append('_').Append(Cut(p[7], size));
            return name.ToString();
        }

        /// <summary>A name cut to the size with its original length appended ("CustomerAddresses", 12: "CustomerA_17").</summary>
        private static string Cut(string text, int size) {
            if (size == 0 || text == null || text.Length <= size) {
                return text;
            }
            string postFix = "_" + text.Length;
            return text.Substring(0, size - postFix.Length) + postFix;
        }

        /// <summary>A 16-bit hash of the name (times 31 plus each character, wrapping), as 4 hex digits.</summary>
        private static string ShortHash(string name) {
            short hash = 0;
            foreach (char c in name) {
                hash = unchecked((short)(hash * 31 + c));
            }
            return ((ushort)hash).ToString("X4");
        }
    }
}
