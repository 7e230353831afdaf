/*
 * Wraps a result set that may hold several results and stored-procedure output. Calls go to the
 * inner set when it implements the matching interface; otherwise the answer is false, an empty
 * parameter array or null. Usage is recorded through telemetry with arguments (settings, 3, 1),
 * when telemetry is present and not disabled, on each move to a stored-procedure result and on
 * each output or return value read.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class StoredProcMultipleResultSet : TelemetryResultSet, IMultipleResultSet, ISPResultSet
	{
		protected internal StoredProcMultipleResultSet(IConnectionHost host, IResultSet inner, VersionChecker checker) : base(host, inner, checker)
		{
		}

		public bool NextResult()
		{
			if (_innerRS is IMultipleResultSet && ((IMultipleResultSet)_innerRS).NextResult())
			{
				if (((IMultipleResultSet)_innerRS).IsSPResult() && telemetry != null && !telemetryDisabled)
				{
					telemetry.RecordUsage(this.settings, 3, 1);
				}
				return true;
			}
			return false;
		}

		public bool IsSPResult()
		{
			return _innerRS is IMultipleResultSet && ((IMultipleResultSet)_innerRS).IsSPResult();
		}

		public SpParameterInfo[] GetOutputParameters()
		{
			if (_innerRS is ISPResultSet)
			{
				return ((ISPResultSet)_innerRS).GetOutputParameters();
			}
			return new SpParameterInfo[0];
		}

		public object GetOutputValue(string name, int index)
		{
			if (_innerRS is ISPResultSet)
			{
				if (telemetry != null && !telemetryDisabled)
				{
					telemetry.RecordUsage(this.settings, 3, 1);
				}
				return ((ISPResultSet)_innerRS).GetOutputValue(name, index);
			}
			return null;
		}

		public object GetReturnValue(int index)
		{
			if (_innerRS is ISPResultSet)
			{
				if (telemetry != null && !telemetryDisabled)
				{
					telemetry.RecordUsage(this.settings, 3, 1);
				}
				return ((ISPResultSet)_innerRS).GetReturnValue(index);
			}
			return null;
		}
	}
}
