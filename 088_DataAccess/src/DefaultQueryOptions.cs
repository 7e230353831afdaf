/*
 * Concrete options type that keeps the constructor defaults; QueryOptionsBase.Default is an
 * instance of it.
 */
namespace DataAccess
{
	using EvdeFen.Sql;

	internal sealed class DefaultQueryOptions : QueryOptionsBase
	{
		/// <summary>
		/// Returns fresh defaults, not a copy of this instance's fields.
		/// </summary>
		public override QueryOptionsBase Clone()
		{
			return new DefaultQueryOptions();
		}
	}
}
