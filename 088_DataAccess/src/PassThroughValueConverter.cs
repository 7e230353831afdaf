using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// Conversion implementation class
	/// This class actually does not performed conversion.
	/// </summary>
	internal sealed class PassThroughValueConverter : IValueMapper
	{
		/// <summary>
		/// Conversion processing.
		/// </summary>
		/// <param name="value">Data before conversion</param>
		/// <param name="ocd">Connection setting.</param>
		/// <returns>Conversion data</returns>
		public object MapValue(object value, ConnectionSettings ocd)
		{
			// Returns the value unchanged; SchemaOverrideResultSet compares against the shared
			// instance to detect this.
			return value;
		}
	}
}
