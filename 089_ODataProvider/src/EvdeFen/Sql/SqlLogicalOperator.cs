/*
 * Operator joining two conditions; Unknown is zero, so it is the default value.
 */
namespace EvdeFen.Sql {
    public enum SqlLogicalOperator
    {
        Unknown,
        And,
        Or
    }
}
