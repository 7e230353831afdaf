// HashUtil.X(type), the name of a statement's type in the message of a statement that no executor runs
// (088's twin statement puts the StatementType itself in the same message).
namespace ODataProvider {
    internal static partial class HashUtil {
        public static string X(EvdeFen.Sql.StatementType type) {
            return type.ToString();
        }
    }
}
