/*
 * Telemetry-tracking wrapper that exposes the inner set's stored-procedure output parameters,
 * output values and return values. Value reads record usage when telemetry is present and enabled.
 * Without an inner ISPResultSet it answers with an empty parameter array or null.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal sealed class StoredProcResultSet : TelemetryResultSet, ISPResultSet
	{
		protected internal StoredProcResultSet(IConnectionHost host, IResultSet inner, VersionChecker checker) : base(host, inner, checker)
		{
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
