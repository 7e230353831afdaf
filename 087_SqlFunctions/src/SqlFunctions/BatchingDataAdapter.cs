/*
 * Implements the batched-update hooks of DbDataAdapter on top of a batch manager that the
 * connection's DataConnection supplies. Update takes the batch size from connection options unless
 * SetBatchSize was called, and opens a closed connection for the call. It then lets the base
 * adapter drive InitializeBatching, AddToBatch, ExecuteBatch, ClearBatch and TerminateBatching.
 * AddToBatch creates the manager from the first command's parsed statement and queues each
 * command's parsed SQL and derived parameters. ExecuteBatch runs the queue and turns the first
 * item error into a provider exception. The manager and the first-execution flag last across
 * batches until TerminateBatching resets them.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using EvdeFen.Sql;

namespace SqlFunctions
{
	public abstract class BatchingDataAdapter : System.Data.Common.DbDataAdapter
	{
		private int batchSize;
		/// <summary>
		/// Set by SetBatchSize; after that, Update stops overwriting UpdateBatchSize from the
		/// connection options.
		/// </summary>
		private bool batchSizeSet;
		/// <summary>
		/// Created by the first AddToBatch and kept until TerminateBatching; null means nothing has
		/// been queued yet.
		/// </summary>
		private IBatchOperationMgr batchManager;
		private int batchCount;
		/// <summary>
		/// Most recent command added; GetBatchedParameter reads its parameters from this command.
		/// </summary>
		private IDbCommand lastCommand;
		/// <summary>
		/// True until the first ExecuteBatch after a TerminateBatching, and only that run asks a
		/// MemoryBatchManager to use transactions.
		/// </summary>
		private bool firstExecution = true;
		protected abstract AdoConnectionBase GetConnection();
		protected abstract System.Data.Common.DbException CreateDbException(string p0, Exception p1);
		/// <summary>
		/// Finalizer path: disposes with false so ReleaseResources is skipped, and swallows any
		/// exception.
		/// </summary>
		~BatchingDataAdapter()
		{
			try
			{
				Dispose(false);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Disposes the base with the value of disposing that was passed in, and stops
		/// finalization afterwards.
		/// </summary>
		protected sealed override void Dispose(bool disposing)
		{
			try
			{
				// Derived resources are released only on an explicit Dispose, never from the
				// finalizer.
				if (disposing)
				{
					ReleaseResources();
				}
			}
			catch
			{
			}
			base.Dispose(disposing);
			GC.SuppressFinalize(this);
		}
		protected virtual void ReleaseResources()
		{
		}
		internal int GetBatchSize()
		{
			return batchSize;
		}
		internal void SetBatchSize(int size)
		{
			// Zero is accepted; only negative sizes are rejected.
			if (0 > size)
			{
				throw new ArgumentOutOfRangeException("value");
			}
			batchSizeSet = true;
			batchSize = size;
		}
		protected override void InitializeBatching()
		{
			batchCount = 0;
			lastCommand = null;
		}
		protected override int AddToBatch(IDbCommand command)
		{
			lastCommand = command;
			DbCommandBase dbCommand = (DbCommandBase)command;
			SqlParser sqlParser = dbCommand.GetSqlParser(command.CommandText);
			if (batchManager == null)
			{
				CreateBatchManager(sqlParser.GetStatement());
			}
			batchManager.AddBatch(sqlParser, dbCommand.DeriveParameters());
			// Returns the count before incrementing, so commands get 0, 1, 2 and so on. The base
			// adapter later passes these identifiers to GetBatchedParameter and
			// GetBatchedRecordsAffected.
			return batchCount++;
		}
		protected override void ClearBatch()
		{
			batchCount = 0;
			lastCommand = null;
			if (batchManager != null)
			{
				batchManager.ClearBatch();
			}
		}
		protected override int ExecuteBatch()
		{
			int totalAffected = 0;
			int index = 0;
			if (batchManager != null)
			{
				if (batchManager is MemoryBatchManager)
				{
					((MemoryBatchManager)batchManager).SetUseTransactions(firstExecution);
				}
				int[] results = batchManager.ExecuteBatch();
				firstExecution = false;
				Exception firstError = null;
				// Sums the affected counts of all items, so results {2, 0, 3} give 5, and keeps
				// only the earliest item error. Later errors are not carried into the exception.
				foreach (int affected in results)
				{
					totalAffected += affected;
					Exception batchError = batchManager.GetBatchError(index);
					index++;
					if (batchError != null && firstError == null)
					{
						firstError = batchError;
					}
				}
				if (firstError != null)
				{
					throw CreateDbException(firstError.Message, firstError);
				}
			}
			return totalAffected;
		}
		protected override void TerminateBatching()
		{
			if (batchManager != null)
			{
				batchManager.ClearBatch();
				batchManager = null;
			}
			firstExecution = true;
			batchCount = 0;
			lastCommand = null;
		}
		protected override IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex)
		{
			// The identifier is range-checked against the manager's batch count, while the
			// parameter itself is read from the last added command.
			ValidateCommandIdentifier(commandIdentifier);
			int parameterCount = 0;
			if (lastCommand != null && lastCommand.Parameters != null)
			{
				parameterCount = lastCommand.Parameters.Count;
			}
			// With no last command or no parameter collection the count stays 0, so every index is
			// rejected.
			if (parameterIndex < 0 || parameterIndex >= parameterCount)
			{
				throw new ArgumentOutOfRangeException("parameterIndex");
			}
			return (IDataParameter)lastCommand.Parameters[parameterIndex];
		}
		protected override bool GetBatchedRecordsAffected(int commandIdentifier, out int recordsAffected, out Exception error)
		{
			// Returns false with zero rows and no error when nothing was ever queued.
			if (batchManager == null)
			{
				recordsAffected = 0;
				error = null;
				return false;
			}
			recordsAffected = batchManager.GetBatchAffectedRows(commandIdentifier);
			error = batchManager.GetBatchError(commandIdentifier);
			return true;
		}
		private void ValidateCommandIdentifier(int commandIdentifier)
		{
			if (commandIdentifier < 0 || batchManager == null || commandIdentifier >= batchManager.GetBatchCount())
			{
				throw new ArgumentOutOfRangeException("commandIdentifier");
			}
		}
		protected override int Update(DataRow[] dataRows, System.Data.Common.DataTableMapping tableMapping)
		{
			AdoConnectionBase connection = GetConnection();
			// Connection options decide the size only while SetBatchSize has not been called.
			// SourceResolvesBatchSize gives 0, which DbDataAdapter treats as no limit; otherwise
			// the BatchSize option, defaulting to 0, is used.
			if (connection != null && !batchSizeSet)
			{
				if (connection.DataConnection.yl(DbOptions.SourceResolvesBatchSize, false))
				{
					UpdateBatchSize = 0;
				}
				else
				{
					UpdateBatchSize = connection.DataConnection.yq("BatchSize", 0);
				}
			}
			bool opened = false;
			try
			{
				// A closed connection is opened for this call only and closed again in finally,
				// even if the base update throws; an already open one is left open.
				if (connection.State == ConnectionState.Closed)
				{
					connection.Open();
					opened = true;
				}
				return base.Update(dataRows, tableMapping);
			}
			finally
			{
				if (opened)
				{
					connection.Close();
				}
			}
		}
		private void CreateBatchManager(SqlStatement statement)
		{
			AdoConnectionBase connection = GetConnection();
			if (connection != null)
			{
				// The connection's DataConnection builds the manager from the first statement's
				// parsed form, and later commands reuse that manager.
				batchManager = connection.DataConnection.Ca(statement);
			}
		}
	}
}
