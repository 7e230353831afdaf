// The engine's IValueComparer answers a comparison with a bool, where 089's ValueComparer (ODataProvider.Formulas.cs,
// given the word partial) answers true, false or null (unknown, a null operand): the engine takes an unknown
// comparison as not met.
namespace ODataProvider {
    internal sealed partial class ValueComparer {
        bool EvdeFen.Sql.IValueComparer.Compare(object left, object right, EvdeFen.Sql.ComparisonType comparison) {
            object result = Compare(left, right, comparison);
            return result is bool && (bool)result;
        }
    }
}
