// HashUtil.g, the binding of a parsed statement's parameters, and eB, a digest of bytes, whose
// readable twin is 088's ProviderHelpers (BindParameters, ComputeHash): each
// parameter that the statement names takes the value of the collection's parameter of that name, in
// the source's date formats, and a name the collection does not hold stops the binding (those bound
// before keep their values); the digest is the driver's ComputeHash, by the algorithm's name as the
// caller gives it (MD5, SHA-1, SHA-256, ...).
using System;
using EvdeFen.Sql;

namespace ODataProvider {
    internal static partial class HashUtil {
        public static void g(SqlParser parser, QueryParameterCollection parameters, SourceDataTimeFormats formats) {
            if (parser == null || parser.GetStatement() == null) return;
            SqlCollection<SqlValueExpression> list = parser.GetStatement().GetParameterList();
            if (list == null) return;
            foreach (SqlValueExpression expression in list) {
                if (!expression.IsParameter()) continue;
                QueryParameter parameter = N(parameters, expression.GetParameterName());
                if (parameter == null) {
                    throw new ConnectorException("EvdeFenStatement", ErrorFactory.m("Unable to bind the parameter: {0}.", expression.GetParameterName()));
                }
                expression.UpdateValue(new SqlValue(parameter.GetDataType(), parameter.GetOriginalValue(), formats));
            }
        }

        public static byte[] eB(string algorithm, byte[] data) { return ComputeHash(algorithm, data); }
    }
}
