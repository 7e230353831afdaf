/*
 * Classifies the forms a table reference takes in a query, plus ascending or descending sort
 * order.
 */
using SqlFunctions;
namespace EvdeFen.Sql
{
    public enum TablePartType {
        NestedJoin,
        NestedQuery,
        SimpleTable,
        JoinPart,
        CrossApply,
        Pivot,
        TVF
    }

    public enum SortOrder {
        Asc, 
        Desc
    }
}
