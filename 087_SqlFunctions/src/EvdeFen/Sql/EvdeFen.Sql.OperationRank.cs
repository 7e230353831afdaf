/*
 * Numbers query clauses from -1 (NoTableSelectListItem) through 0 (None) up to 11 (Full).
 * IQueryEvaluationResult groups unsupported operations by these ranks.
 */
namespace EvdeFen.Sql
{
    public enum OperationRank {
        NoTableSelectListItem = -1,
        None = 0,
        Where = 1,
        Join = 2,
        Grouping = 3,
        Having = 4,
        OrderBy = 5,
        Limit = 6,
        Offset = 7,
        SubSelect = 8,
        Union = 9,
        SelectListItem = 10,
        Full = 11
    }
}
