/*
 * Result set that carries nothing except the affected-row count given to its constructor.
 */
namespace DataAccess
{
	using EvdeFen.Sql;

	internal sealed class AffectedRowsResult : ResultSetBase
	{
		private int rowsAffected;

		public AffectedRowsResult(int rowsAffected) : base()
		{
			this.rowsAffected = rowsAffected;
		}

		public override int GetRowsAffected()
		{
			return this.rowsAffected;
		}
	}
}
