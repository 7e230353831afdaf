// Column helpers of the OData driver: ChangeCaptureAccess.GetTypeName
// (the .NET type name of one of ColumnInfo's data types, the SystemDataType attribute of a
// column), ConstantColumnChecker (the rule that tells constant select columns; OVw: whether a
// constant stands for a parameter) and the byte and text helpers of the protocol code
// (StringHelper, Buffers, RandomBytes).
namespace ODataProvider {
    internal partial class ChangeCaptureAccess {
        public static string GetTypeName(int dataType) {
            switch (dataType) {
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_BINARY: return "System.Byte[]";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_TINYINT: return "System.Byte";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_BOOLEAN: return "System.Boolean";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_DATE:
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_TIMESTAMP: return "System.DateTime";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_DECIMAL:
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_NUMERIC: return "System.Decimal";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_DOUBLE: return "System.Double";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_FLOAT: return "System.Single";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_SMALLINT: return "System.Int16";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_INTEGER: return "System.Int32";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_BIGINT: return "System.Int64";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_TIME: return "System.TimeSpan";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_UUID: return "System.Guid";
                case EvdeFen.Sql.ColumnInfo.DATA_TYPE_OBJECT: return "System.Object";
                default: return "System.String";
            }
        }
    }

    internal sealed partial class ConstantColumnChecker : ColumnRule {
        /// <summary>Whether the column is a constant that stands for a parameter marker.</summary>
        public bool OVw(EvdeFen.Sql.SqlColumn column) {
            EvdeFen.Sql.SqlValueExpression value = column.GetExpr() as EvdeFen.Sql.SqlValueExpression;
            return column is EvdeFen.Sql.SqlConstantColumn && value != null && value.GetParameterName() != null;
        }
    }

    internal static partial class StringHelper {
        public static bool ia(string s) { return string.IsNullOrEmpty(s); }

        /// <summary>The text as bytes (UTF-8).</summary>
        public static byte[] WM(string s) { return System.Text.Encoding.UTF8.GetBytes(s); }
        public static byte[] EncodeUtf8(string s) { return WM(s); }

        /// <summary>count bytes of data from offset read as text (UTF-8, of which ASCII is part).</summary>
        public static string Mh(byte[] data, int offset, int count) { return System.Text.Encoding.UTF8.GetString(data, offset, count); }

        /// <summary>Bytes read as text (UTF-8, of which ASCII is part).</summary>
        public static string Wj(byte[] data) { return System.Text.Encoding.UTF8.GetString(data); }

        /// <summary>
        /// The bytes put through one of the driver's byte encodings, chosen by number: 7 the SHA-1
        /// hash, 1 base64 text, 8 lowercase hexadecimal text, 14 base64url text without padding (the kinds that the
        /// callers in the build and XEP-0078's digest, hex of SHA-1, show).
        /// </summary>
        public static byte[] d(int kind, byte[] data) {
            switch (kind) {
                case 7: return System.Security.Cryptography.SHA1.HashData(data);
                case 1: return System.Text.Encoding.ASCII.GetBytes(System.Convert.ToBase64String(data));
                case 8: return System.Text.Encoding.ASCII.GetBytes(System.Convert.ToHexString(data).ToLowerInvariant());
                case 14: return System.Text.Encoding.ASCII.GetBytes(System.Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_'));
                default: throw new System.ArgumentOutOfRangeException("kind", kind, "Unknown byte encoding.");
            }
        }

        /// <summary>Whether two texts are equal ignoring case.</summary>
        public static bool SQ(string a, string b) { return string.Equals(a, b, System.StringComparison.OrdinalIgnoreCase); }

        /// <summary>A copy of count bytes of data from offset.</summary>
        public static byte[] FD(byte[] data, int offset, int count) {
            byte[] part = new byte[count];
            System.Array.Copy(data, offset, part, 0, count);
            return part;
        }

        /// <summary>The whole number held in count bytes of data from offset, most significant byte first.</summary>
        public static long MG(byte[] data, int offset, int count) {
            long value = 0;
            for (int i = 0; i < count; i++) value = (value << 8) | data[offset + i];
            return value;
        }
    }

    /// <summary>Shared byte arrays of the driver's buffers (Empty2: no bytes; hdn: the carriage return that ends an OFTP command).</summary>
    internal partial class Buffers {
        public static readonly byte[] Empty2 = new byte[0];
        public static readonly byte[] hdn = new byte[] { 0x0D };
    }

    /// <summary>The driver's source of random bytes (S: a new cryptographic generator).</summary>
    internal static partial class RandomBytes {
        public static System.Security.Cryptography.RandomNumberGenerator S() { return System.Security.Cryptography.RandomNumberGenerator.Create(); }
    }
}

namespace ODataProvider {
    /// <summary>
    /// The base of the driver's expression matchers (TableQualifier, the table resolvers, ...) that
    /// ExpressionRewriter.H applies: Matches says whether an expression (under its parent, null at the
    /// top) is one to replace, Rewrite gives its replacement. Each matcher maps the pair to its own two
    /// methods; by default nothing matches.
    /// </summary>
    internal abstract class ExpressionMatcherBase {
        public virtual bool Matches(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return false; }

        public virtual EvdeFen.Sql.SqlExpression Rewrite(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent) { return expression; }
    }

    /// <summary>
    /// Builds a column reference from a column (l: its name and table), with the table it belongs to (P(table)) and an
    /// alias (t, or K(alias, keepName)); P() gives the column.
    /// </summary>
    internal sealed class ColumnRefBuilder {
        private string name;
        private EvdeFen.Sql.SqlTable table;
        private string alias;

        public ColumnRefBuilder l(EvdeFen.Sql.SqlExpression column) {
            name = column is EvdeFen.Sql.SqlColumn ? ((EvdeFen.Sql.SqlColumn)column).GetColumnName() : System.Convert.ToString(column);
            table = column is EvdeFen.Sql.SqlColumn ? ((EvdeFen.Sql.SqlColumn)column).GetTable() : null;
            return this;
        }

        public ColumnRefBuilder P(EvdeFen.Sql.SqlTable table) {
            this.table = table;
            return this;
        }

        /// <summary>The alias, written only when keep is set (an ORDER BY or GROUP BY key keeps none).</summary>
        public ColumnRefBuilder K(string alias, bool keep) {
            this.alias = keep ? alias : null;
            return this;
        }

        public ColumnRefBuilder t(string alias) {
            this.alias = alias;
            return this;
        }

        public EvdeFen.Sql.SqlColumn P() { return new EvdeFen.Sql.SqlGeneralColumn(table, name, alias); }
    }
}
