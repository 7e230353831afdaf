/*
 * Procedure statement variant for parsed EXEC syntax. When the parser holds an EXEC node, the
 * procedure table comes from that node. Parameter metadata is then loaded without overload
 * selection and fills only the full collection and the type 1, 2 or 4 collection. Otherwise the
 * cached collection is cleared and the base class loads everything. Parameter values are always
 * bound straight from the parser, without the base class's name mapping or validation.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    internal sealed class ExecProcedureStatement : ProcedureStatement {
        protected internal override SqlTable GetProcedureTable() {
            if (Parser.GetExec() == null) {
                return base.GetProcedureTable();
            }
            return Parser.GetExec().GetTable();
        }
        protected internal override void BindParameters() {
            BindParameterValues(Parser, base.Parameters, ParentConnection.GetTimeFormats());
        }
        protected internal override void EnsureParameters() {
            if (Parser.GetExec() == null) {
                // Clearing makes the base method reload parameters rather than reuse any already
                // loaded.
                AllParameters = null;
                base.EnsureParameters();
                return;
            }
            // Validation comes first, so a missing procedure is reported before metadata is
            // requested.
            ValidateProcedureExists();
            if (AllParameters == null) {
                SqlTable table = GetProcedureTable();
                try {
                    string catalog = table.GetCatalog();
                    string schema = table.GetSchema();
                    string name = table.GetName();
                    AllParameters = new StoredProcedureParameterCollection(base.GetMetadata().GetProcedureParameterMetadata(catalog, schema, name));
                    OutputParameters = new StoredProcedureParameterCollection();
                    foreach (SpParameterInfo info in AllParameters.GetAllParameters()) {
                        if (info.GetParamType() == 1 || info.GetParamType() == 4 || info.GetParamType() == 2) {
                            OutputParameters.AddParameter(info);
                        }
                    }
                } catch (System.Exception ex) {
                    throw new ConnectorException("StoredProcedureStatement", ExceptionFormatter.Format(ex), ex);
                }
            }
        }
    }
}
