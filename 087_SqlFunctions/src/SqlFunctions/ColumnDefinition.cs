/*
 * Holds a column's name, an integer type code and an extra string as public mutable fields, with
 * no validation.
 */
namespace SqlFunctions {

#nullable disable
    internal sealed class ColumnDefinition {

        public string Name;

        public int TypeCode;

        public string Extra;

        public ColumnDefinition(string name, int typeCode) : this(name, "", typeCode) {
        }

        public ColumnDefinition(string name, string extra, int typeCode){
            this.Name = name;
            TypeCode = typeCode;
            Extra = extra;
        }
    }
}
