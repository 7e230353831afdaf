/*
 * Handles RESET. Depending on the parsed form it commits or rolls back the connection's metadata
 * cache manager, and for the CREDENTIALS option it walks the chain of data access objects,
 * resetting credentials on each RetryingDataAccess2. It keeps the base validation and wrapping,
 * and returns a result built with a limit of 0. SqlStatementExecutor.ResetSchemaCache runs it
 * internally with the text RESET SCHEMA CACHE.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Statement object which handles RESET commands
	/// </summary>
	internal sealed class ResetStatement : SqlStatementExecutor
	{
		protected internal override IResultSet ExecuteCore()
		{
			// refresh the discovered schema caches
			SqlResetStatement reset = Parser.GetReset();
			// The cast throws if Host is not a ProviderConnection2; a null manager skips the cache
			// step, but credentials can still be reset.
			ISchemaSink gt = ((ProviderConnection2)Host).GetMetadataCacheManager();
			if (gt != null)
			{
				// The schema-cache form wins, so after Commit the connection-cache form is not
				// checked.
				if (reset.GetResetSchemaCache())
				{
					gt.Commit();
				}
				else if (reset.GetResetConnSchemaCache())
				{
					gt.Rollback();
				}
			}

			// refresh credentials (OAuth mainly)
			if (StringUtil2.EqualsIgnoreCase(reset.GetResetOption(), "CREDENTIALS"))
			{
				IDataAccess mystrm = GetDataAccess();
				while (mystrm != null)
				{
					if (mystrm is RetryingDataAccess2)
					{
						// reset oauth values
						try
						{
							((RetryingDataAccess2)mystrm).ResetCredentials();

							// After a credential reset, an in-memory metadata store is also rolled
							// back.
							if (gt != null && gt is MemoryMetadataStorage)
							{
								gt.Rollback();
							}
						}
						catch (System.Exception ex)
						{
							// A failed reset is only logged, and the walk continues with the next
							// data access.
							Connection.LogMessage(LocalizedMessages2.Format("Parameter: {0}", "ResetOAuth failed. Error:" + StringUtil2.ExceptionMessage(ex)), 2, "EXEC", "Orignl");
						}
					}
					mystrm = mystrm.GetNext();
				}
			}
			return new ResultSetBuilder(Connection, null).ApplyLimit(0).GetResultSet();
		}
	}
}
