// The columns of the DataSourceInformation collection (AdoConnection.GetDataSourceInformation).
// Seventeen of them are ADO.NET's standard columns, known by their type and value (the separator
// pattern "\.", the product name, GroupByBehavior, IdentifierCase, SupportedJoinOperators, the
// marker and literal patterns, ...), in ADO.NET's order, and take DbMetaDataColumnNames' names. The
// driver's own columns (the quote characters, the flags after the join operators, the product
// name and version again at the end) are named in the first commit only by their short names, and
// keep them: no caller reads them by another name.

namespace ODataProvider {
    internal static class SchemaColumnNames {
        public const string I = "CompositeIdentifierSeparatorPattern";
        public const string p = "DataSourceProductName";
        public const string c = "DataSourceProductVersion";
        public const string X = "DataSourceProductVersionNormalized";
        public const string q = "GroupByBehavior";
        public const string a = "IdentifierPattern";
        public const string E = "IdentifierCase";
        public const string r = "OrderByColumnsInSelect";
        public const string b = "ParameterMarkerFormat";
        public const string W = "ParameterMarkerPattern";
        public const string t = "ParameterNameMaxLength";
        public const string m = "ParameterNamePattern";
        public const string Y = "QuotedIdentifierPattern";
        public const string g = "QuotedIdentifierCase";
        public const string h = "StatementSeparatorPattern";
        public const string v = "StringLiteralPattern";
        public const string n = "SupportedJoinOperators";

        public const string o = "o";
        public const string f = "f";
        public const string L = "L";
        public const string d = "d";
        public const string s = "s";
        public const string J = "J";
        public const string U = "U";
        public const string k = "k";
        public const string z = "z";
        public const string pI = "pI";
        public const string pp = "pp";
        public const string pc = "pc";
        public const string pX = "pX";
        public const string pq = "pq";
        public const string pa = "pa";
        public const string pE = "pE";
        public const string pr = "pr";
        public const string pb = "pb";
        public const string pW = "pW";
    }
}
