/*
 * Pairs a parsed query with a command type, optional settings, a batch id and a query id. When no
 * query id is given, or it is null or empty, a process-wide counter shared by all instances issues
 * one under a lock.
 */
using SqlFunctions;

namespace EvdeFen.Sql {
	public partial class SQLQuery
	{
		public const string SETTINGS_DATA_METADATA = "DataMetadata";

		private static int QUERYINDEX = 0;
		private static object SyncObj = new object();
		
		private string _queryId = "";
		private SqlParser _query;
        private readonly int _commandType;
		private TypedHashtable<string, object> _settings;
		/// <summary>
		/// Stays empty unless the four-argument constructor sets it, which may also set it to null.
		/// </summary>
		private string _batchId = "";

        public SQLQuery(SqlParser query, int commandType)
        {
			_query = query;
            _commandType = commandType;
			_queryId = GenerateQueryId();
		}


        public SQLQuery(SqlParser query, int commandType, string queryId)
        {
			_query = query;
            _commandType = commandType;
            if (queryId != null && queryId.Length > 0) {
				_queryId = queryId;
			} else {
				_queryId = GenerateQueryId();
			}
		}


        public SQLQuery(SqlParser query, int commandType, string queryId, string batchId)
        {
			_query = query;
            _commandType = commandType;
            _batchId = batchId;
			if (queryId != null && queryId.Length > 0) {
				_queryId = queryId;
			} else {
				_queryId = GenerateQueryId();
			}
		}


		public SqlParser GetQuery()
		{
			return _query;
		}


		public void SetQuery(SqlParser query)
		{
			_query = query;
		}


        public int GetCommandType()
        {
			return _commandType;
		}
		

		public void SetSettings(TypedHashtable<string, object> settings)
		{
			_settings = settings;
		}

		
		public TypedHashtable<string, object> GetSettings()
		{
			return _settings;
		}


		public string GetQueryId()
		{
			return _queryId;
		}


		public string GetBatchId()
		{
			return _batchId;
		}


		private string GenerateQueryId()
		{
			lock (SyncObj) {
				int qi = QUERYINDEX;
				// Returns the value before the increment and wraps: at 32767 that id is issued,
				// then the counter resets to 0 and increments to 1, so the next id is "1".
				if (QUERYINDEX >= 32767) {
					QUERYINDEX = 0;
				}
				QUERYINDEX++;
				return "" + qi;
			}
		}
	}
}
