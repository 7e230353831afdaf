// What ProcedureStatement calls beside its own file, each from its calls:
// ConnectionMetadata, the metadata a statement normalizes and binds against: the connection's columns, tables,
// views and procedure parameters, its catalog and schema (as 088's MetadataProvider gives them) (087's MetadataProvider, its readable twin, passes the same requests to its
// connection); IDataMetadata.GetProcedureParameterMetadata (the later interface's member) asks it of a
// ConnectionMetadata, other metadata give none;
// ODataConnection2.GetStoredProcedures: the procedures of a name as a collection (the existence check of a
// procedure; the flag the check passes is not read); Size of a procedure collection (as of a parameter collection);
// ColumnInfoList.GetItemList: the items (the overload choice walks them);
// SqlValueExpression.IsAnonymousParameter (a "?" marker: the arguments are then positional) and Clone(name)
// (a parameter expression under another name, with the value it holds);
// ExpressionChecker.ReadTable (a table name read from tokens, as P), ReadIdentifiers (the dotted names read as
// they stand, UseStoredProcedureIdentifiers) and ToTable (the last name the procedure, the one before it its schema,
// what precedes that its catalog).
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider {
    internal class ConnectionMetadata : IDataMetadata {
        private readonly ODataConnection2 connection;

        public ConnectionMetadata(ODataConnection2 connection) {
            this.connection = connection;
        }

        public ColumnInfo[] GetColumnMetadata(string catalog, string schema, string table) {
            return connection.GetColumns(catalog, schema, table);
        }

        public TableInfo[] GetTableMetadata(string catalog, string schema, string table) {
            return connection.GetTables(catalog, schema, table);
        }

        public TableInfo[] GetViewMetadata(string catalog, string schema, string view) {
            return connection.GetViews(catalog, schema, view);
        }

        public SpParameterInfo[] GetProcedureParameterMetadata(string catalog, string schema, string procedure) {
            return connection.GetProcedureParameters(catalog, schema, procedure);
        }

        public string GetDefaultCatalog() {
            return connection.GetCatalogName();
        }

        public string GetDefaultSchema() {
            return connection.GetSchemaName();
        }
    }

    internal static class ProcedureMetadataExtensions {
        public static SpParameterInfo[] GetProcedureParameterMetadata(this IDataMetadata metadata, string catalog, string schema, string procedure) {
            ConnectionMetadata connectionMetadata = metadata as ConnectionMetadata;
            return connectionMetadata == null ? new SpParameterInfo[0] : connectionMetadata.GetProcedureParameterMetadata(catalog, schema, procedure);
        }

        public static int Size(this StoredProcedureCollection procedures) { return procedures.t(); }

        public static bool IsAnonymousParameter(this SqlValueExpression expression) {
            return expression.IsParameter() && expression.GetParameterName() == "?";
        }

        public static SqlValueExpression Clone(this SqlValueExpression expression, string name) {
            SqlValueExpression copy = SqlValueExpression.CreateParameter(name);
            copy.SetValue(expression.GetValue());
            return copy;
        }
    }

    partial class ODataConnection2 {
        public StoredProcedureCollection GetStoredProcedures(string catalog, string schema, string procedure, bool check) {
            return new StoredProcedureCollection(GetProcedures(catalog, schema, procedure));
        }
    }

    internal abstract partial class ColumnInfoList<T> {
        public ItemList2<T> GetItemList() { return O; }
    }

    internal static partial class ExpressionChecker {
        public static SqlTable ReadTable(SqlTokenizer tokenizer) { return P(tokenizer); }

        public static List<string> ReadIdentifiers(SqlTokenizer tokenizer) {
            List<string> names = new List<string>();
            names.Add(tokenizer.ReadIdentifier().Value);
            while (tokenizer.PeekToken().Equals(".")) {
                tokenizer.ReadToken();
                names.Add(tokenizer.ReadIdentifier().Value);
            }
            return names;
        }

        public static SqlTable ToTable(List<string> names) {
            int n = names.Count;
            string name = names[n - 1];
            string schema = n > 1 ? names[n - 2] : null;
            string catalog = n > 2 ? string.Join(".", names.GetRange(0, n - 2)) : null;
            return SqlTable.CreateBuilder(catalog, schema, name).Build();
        }
    }
}
