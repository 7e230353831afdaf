namespace EvdeFen.Sql
{
	/// <summary>How much of a metadata level (catalogs, schemas, tables, columns) a cache holds.</summary>
	public enum CacheScope
	{
		None,
		Partial,
		Complete,
		Full
	}
}
