// NumericValue (MaxValueResultSet: the value of a DATE tracking column, type 5) is the engine's DateValue, as its
// twins 087 MaxKeyResultSet and 088's tracking result compare a DATE column's values as DateValue: Q is 088's
// DateValue.FromDateTime, o its CompareTo.
global using NumericValue = global::SqlFunctions.DateValue;

namespace ODataProvider {
    internal static class NumericValueNames {
        extension(global::SqlFunctions.DateValue) {
            public static global::SqlFunctions.DateValue Q(System.DateTime value) { return new global::SqlFunctions.DateValue(value); }
        }

        public static int o(this global::SqlFunctions.DateValue value, global::SqlFunctions.DateValue other) { return value.CompareTo(other); }
    }
}
