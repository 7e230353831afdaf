/*
 * Base wrapper that records one usage through the VersionChecker for each row Next advances to,
 * unless the host's DisableTelemetry setting is true. That setting is read once, at construction.
 * Close drops the host and checker references after closing the inner set, so later calls record
 * nothing. Byte reads go to the inner set.
 */
using EvdeFen.Sql;
using System.Text;

namespace DataAccess
{
	internal class TelemetryResultSet : ResultSetBase, IByteReader
	{
		protected internal IConnectionHost settings;

		protected internal VersionChecker telemetry;

		protected internal bool telemetryDisabled;

		protected internal TelemetryResultSet(IConnectionHost host, IResultSet inner, VersionChecker checker) : base(inner)
		{
			this.settings = host;
			telemetry = checker;
			telemetryDisabled = host.GetBoolSetting("DisableTelemetry", false);
		}

		public override bool Next()
		{
			if (base.Next())
			{
				if (telemetry != null && !telemetryDisabled)
				{
					telemetry.RecordUsage(this.settings, 3, 1);
				}
				return true;
			}
			return false;
		}

		public override void Close()
		{
			base.Close();
			this.settings = null;
			telemetry = null;
		}

		public bool CanRead(int column, int length)
		{
			return _innerRS is IByteReader && ((IByteReader)_innerRS).CanRead(column, length);
		}

		public bool ReadBytes(int column, out byte[] buffer, out int offset, out int length, out Encoding encoding)
		{
			// Check CanRead first: unlike it, this cast throws when the inner set is not an
			// IByteReader.
			return ((IByteReader)_innerRS).ReadBytes(column, out buffer, out offset, out length, out encoding);
		}
	}
}
