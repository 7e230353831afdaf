namespace DataAccess
{
	internal abstract partial class BaseResultSet
	{
		// DataAccess.DataAccessBase hands the result set the "ignoretypeerrors" property, which PagedResultSetBase's constructor reads with ParseIgnoredColumns.
		public void C(string value) => ParseIgnoredColumns(value);
	}
}
