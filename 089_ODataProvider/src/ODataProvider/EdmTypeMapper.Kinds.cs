// EdmTypeMapper.g and X, the two numeric kinds of the engine's data types (DbType codes) that InsertCommand's
// check of a literal's type reads together (088's TypeNames.b and J at the same check of InsertCommand2): a number
// goes only into a column of one of them. g: the integer types (Byte 2, Int16 10, Int32 11, Int64 12, SByte 14,
// UInt16 18, UInt32 19, UInt64 20); X: the others that hold a number (Currency 4, Decimal 7, Double 8, Single 15,
// VarNumeric 21).
namespace ODataProvider {
    internal static partial class EdmTypeMapper {
        public static bool g(int dataType) {
            return dataType == 2 || dataType == 10 || dataType == 11 || dataType == 12 || dataType == 14 || dataType == 18 || dataType == 19 || dataType == 20;
        }

        public static bool X(int dataType) {
            return dataType == 4 || dataType == 7 || dataType == 8 || dataType == 15 || dataType == 21;
        }
    }
}
