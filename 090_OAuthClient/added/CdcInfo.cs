// ReplicationCDC's CdcInfo, used by its callers there (088's CdcReplicatorBase keeps the same values in a
// ProviderInfo's slots): a table's SQL Server change-data-capture instance, its LSN range ("0x" and hex) and its key
// and captured columns as sp_cdc_help_change_data_capture lists them.
namespace EvdeFen.Sql
{
	internal static partial class QueryType
	{
		// ReplicationCDC's kind of a stored-procedure call (087's SqlServerDataProvider passes 4; MySqlCdcResultSet's call of
		// SYS_COM_BINLOG_DUMP, 087's BinlogResultSet passes 4, is mended to it from StatementType.Function, which no part holds).
		public const int EXECUTE = 4;
	}
}

namespace OAuthClient
{
	internal sealed class CdcInfo
	{
		private bool enabled;
		private string captureInstance;
		private string minLsn;
		private string maxLsn;
		private string[] keyColumns;
		private string[] capturedColumns;

		public bool isEnabled() => enabled;
		public void setIsEnabled(bool value) => enabled = value;
		public string getCaptureInstance() => captureInstance;
		public void setCaptureInstance(string value) => captureInstance = value;
		public string getMinLsn() => minLsn;
		public void setMinLsn(string value) => minLsn = value;
		public string getMaxLsn() => maxLsn;
		public void setMaxLsn(string value) => maxLsn = value;
		public string[] getKeyColumnList() => keyColumns;
		public void setKeyColumnList(string[] value) => keyColumns = value;
		public string[] getOriginalCdcColumnList() => capturedColumns;
		public void setOriginalCdcColumnList(string[] value) => capturedColumns = value;
	}
}
