/*
 * Literal value categories; UNKNOWN is zero, so it is the default.
 */
namespace EvdeFen.Sql {
    public enum SqlValueType
    {
        UNKNOWN,
        NULL,
        STRING,
        BOOLEAN,
        NUMBER,
        DATETIME,
        BINARY
    }
}
