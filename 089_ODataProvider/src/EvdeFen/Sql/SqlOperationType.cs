/*
 * Binary operators for value expressions: concatenation, arithmetic, modulus and bitwise AND.
 */
namespace EvdeFen.Sql {
    public enum SqlOperationType
    {
        CONCAT,
        PLUS,
        MINUS,
        MULTIPLY,
        DIVIDE,
        MODULUS,
        BitwiseAND
    }
}
