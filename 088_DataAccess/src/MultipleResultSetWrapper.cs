/*
 * Telemetry-tracking result set that forwards NextResult and IsSPResult to the wrapped set, and
 * answers false when that set has no multiple-result support.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class MultipleResultSetWrapper : TelemetryResultSet, IMultipleResultSet
	{
		protected internal MultipleResultSetWrapper(IConnectionHost host, IResultSet inner, VersionChecker checker) : base(host, inner, checker)
		{
		}

		public bool NextResult()
		{
			return _innerRS is IMultipleResultSet && ((IMultipleResultSet)_innerRS).NextResult();
		}

		public bool IsSPResult()
		{
			return _innerRS is IMultipleResultSet && ((IMultipleResultSet)_innerRS).IsSPResult();
		}
	}
}
