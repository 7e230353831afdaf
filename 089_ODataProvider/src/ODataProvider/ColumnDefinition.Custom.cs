// A custom column of a sys_* table (the CustomizedSysTableOrViewColumns option, "Name = Source"),
// which SystemTable calls; its readable twin is 087's ColumnDescriptor: K hands it the
// table's options, A makes its column (text of 255 characters, named as the table's other columns
// are, upper-cased with UpperCaseIdentifiers), t gives the source, the extra-info name whose value
// each row shows in it (the source itself when the row has no extra info).
using EvdeFen.Sql;

namespace ODataProvider {
    internal partial class ColumnDefinition {
        private readonly string source;
        private MetadataOptions options;

        public ColumnDefinition(string name, string source) {
            Name = name;
            this.source = source;
        }

        public void K(MetadataOptions options) { this.options = options; }

        public string t() { return source; }

        public ColumnInfo A(int ordinal, string tableName) {
            bool upper = options.UpperCaseIdentifiers;
            string table = upper ? StringUtil.Nx(tableName) : tableName;
            string name = upper ? StringUtil.Nx(Name) : Name;
            return new MetaInfo(ordinal, upper ? StringUtil.Nx("EvdeFen") : "EvdeFen", upper ? StringUtil.Nx("OData") : "OData", table, table, name, name, 16, 0, 255, 255, 0, false, false, false, true, true, false, false, null, null, null);
        }
    }
}
