// Added for the OData driver (089) from its callers: the clause of a query that a column rule or a
// query modifier works on.
namespace EvdeFen.Sql
{
	public enum CLAUSE_TYPE
	{
		COLUMNS,
		CRITERIA,
		GROUPBY,
		HAVING,
		ORDERBY
	}
}
