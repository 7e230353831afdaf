// EdmTypeMapper.i(rows, connection): the columns a script's layout rows describe (ODataConnection2's API-call columns, read
// from sys_extensionColumns.rsd), whose readable twin is 087's SqlMetadataHelpers.ParseColumnInfos, at the same place
// of its ProviderConnection2: SUMMARY rows and unknown info:type values are skipped, INPUT rows are pseudo columns
// (IsPseudoColumn=true), OUTPUT and DATA rows columns; a column's type is its info:datatype ("string" when none; the
// engine's SqlTypeTable, names as written), its sizes EdmTypeMapper.W's (a key or a column with references held to the key
// size), nullable unless it is a key when info:isnullable is unset, its description its name when none, upper-cased when
// the connection says UpperCaseIdentifiers; its info:* and other:* attributes are kept as its extra information (a
// repeated attribute's values joined with commas), its table other:table ("" for none or "*"); ordinals count the rows kept.
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class EdmTypeMapper {
        public static ColumnSet i(ItemList2<DataRow2> layout, ODataConnection2 connection) {
            int ordinal = 0;
            ColumnSet inputs = new ColumnSet();
            foreach (DataRow2 entry in layout) {
                bool isPseudoColumn = false;
                string infoType = Attribute(entry, "info:type").ToUpper();
                if (infoType == "SUMMARY") {
                    continue;
                } else if (infoType == "INPUT") {
                    isPseudoColumn = true;
                } else if (infoType != "OUTPUT" && infoType != "DATA") {
                    continue;
                }
                string infoName = Attribute(entry, "info:name");
                string infoDataType = Attribute(entry, "info:datatype");
                if (infoDataType.Length == 0) infoDataType = "string";
                string infoReferences = entry.Dq("info:references");
                bool hasReferences = !StringUtil.Nm(infoReferences);
                bool infoIsKey = StringUtil.Tx(entry.Dq("info:iskey"), false);
                bool infoIsReadonly = StringUtil.Tx(entry.Dq("info:isreadonly"), false);
                bool infoIsNullable = StringUtil.Tx(entry.Dq("info:isnullable"), !infoIsKey);
                string infoDesc = entry.Dq("info:description");
                if (StringUtil.Nm(infoDesc)) infoDesc = infoName;
                int typeId = SqlTypeTable.TypeNameToCode(infoDataType, false);
                int[] sizes = W(connection, typeId, entry.Dq("info:columnsize"), entry.Dq("info:precision"), entry.Dq("info:scale"), infoIsKey || hasReferences);
                if (connection.IsUpperCaseIdentifiers()) infoName = infoName.ToUpper();
                List<string> extra = new List<string>();
                if (isPseudoColumn) {
                    extra.Add("IsPseudoColumn");
                    extra.Add("true");
                }
                foreach (string name in entry.ps()) {
                    if (!name.StartsWith("info:", System.StringComparison.Ordinal)) continue;
                    int count = entry.Dc(name);
                    string value;
                    if (count > 1) {
                        List<string> values = new List<string>();
                        for (int n = 0; n < count; n++) values.Add(entry.Lq(name, n));
                        value = string.Join(",", values);
                    } else {
                        value = Attribute(entry, name);
                    }
                    extra.Add(name);
                    extra.Add(value);
                }
                foreach (string name in entry.ps()) {
                    if (!name.StartsWith("other:", System.StringComparison.Ordinal)) continue;
                    extra.Add(name);
                    extra.Add(Attribute(entry, name));
                }
                string tableName = entry.Dq("other:table");
                if (StringUtil.Nm(tableName) || tableName == "*") tableName = "";
                int binaryType = SqlTypeTable.BinaryKind(infoDataType, false);
                bool isPrimaryKey = infoIsKey && infoIsReadonly;
                inputs.g(new ColumnInfo(ordinal++, "", "", tableName, infoName, typeId, binaryType, sizes[0], sizes[1], sizes[2], false, isPrimaryKey, false, infoIsNullable, infoIsReadonly, infoIsKey, false, infoDesc, infoReferences, extra));
            }
            return inputs;
        }

        /// <summary>An attribute's first value, "" when the row has none.</summary>
        private static string Attribute(DataRow2 entry, string name) {
            return entry.Dq(name) ?? "";
        }
    }
}
