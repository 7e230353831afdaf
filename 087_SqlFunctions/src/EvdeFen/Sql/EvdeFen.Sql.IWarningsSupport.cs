using System.Collections.Generic;
namespace EvdeFen.Sql
{
	/// <summary>
	/// WarningsSupport interface indicates the implementing class supports errors and warnings
	/// </summary>
	public interface IWarningsSupport
	{
		/// <summary>
		/// Get all warnings on the issuing object, e.g. IDataStatement.
		/// </summary>
		/// <returns>a List of SQLWarning</returns>
		List<SQLWarning> GetWarnings();
		/// <summary>
		/// Clear all warnings on the issuing object, e.g. IDataStatement
		/// </summary>
		void ClearWarnings();
	}
}
