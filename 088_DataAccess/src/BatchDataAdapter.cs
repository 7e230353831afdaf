using System;
using System.Collections;
using System.Data;
using System.Data.Common;

using EvdeFen.Sql;

namespace DataAccess
{
  /// <summary>
  /// Represents the base data adapter.
  /// </summary>
  public abstract class BatchDataAdapter : DbDataAdapter
  {
    #region Fields

    /// <summary>
    /// The update batch size.
    /// </summary>
    private int batchSize;

    /// <summary>
    /// Determines whether the next batch execution is the first one.
    /// </summary>
    private bool firstBatch = true;

    /// <summary>
    /// Determines whether the update batch size changed.
    /// </summary>
    private bool batchSizeSet;

    /// <summary>
    /// The batch operation manager.
    /// </summary>
    private IBatchOperationMgr batchManager;

    /// <summary>
    /// The number of commands available in batch.
    /// </summary>
    private int commandCount;

    /// <summary>
    /// Contains the batched command.
    /// </summary>
    private IDbCommand batchCommand;

    #endregion

    #region Destructors

    /// <summary>
    /// Finalizes the data adapter.
    /// </summary>
    ~BatchDataAdapter()
    {
      try
      {
        // Exceptions are swallowed because a throw from a finalizer would end the process.
        this.Dispose(false);
      }
      catch
      {
      }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Disposes of all resources used by this instance.
    /// </summary>
    /// <param name="disposing">True if called from Dispose; false if called from the finalizer.</param>
    protected sealed override void Dispose(bool disposing)
    {
      try
      {
        // Cleanup errors are swallowed so that base disposal and finalizer suppression still run.
        if (disposing)
        {
          this.ReleaseResources();
        }
      }
      catch
      {
      }

      // The base class gets the same value of disposing that was passed in.
      base.Dispose(disposing);
      GC.SuppressFinalize(this);
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// Performs inherited cleanup.
    /// </summary>
    protected virtual void ReleaseResources()
    {
    }

    /// <summary>
    /// Retrieves the update batch size.
    /// </summary>
    /// <returns>The update batch size.</returns>
    internal int GetUpdateBatchSize()
    {
      return this.batchSize;
    }

    /// <summary>
    /// Sets the update batch size.
    /// </summary>
    /// <param name="size">The update batch size.</param>
    internal void SetUpdateBatchSize(int size)
    {
      // Zero is accepted, and a negative size throws without changing the stored size.
      if (0 > size)
      {
        throw new ArgumentOutOfRangeException("value");
      }

      // Once this flag is set, Update stops taking the batch size from connection options.
      this.batchSizeSet = true;
      this.batchSize = size;
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Initializes batching for the DataAdapter.
    /// </summary>
    protected override void InitializeBatching()
    {
      this.commandCount = 0;
      this.batchCommand = null;
    }

    /// <summary>
    /// Adds the specified command to the batch.
    /// </summary>
    /// <param name="command">The command to add to the batch.</param>
    /// <returns>The underlying provider command identifier.</returns>
    protected override int AddToBatch(IDbCommand command)
    {
      // Only the most recent command is kept, and GetBatchedParameter reads its parameters.
      this.batchCommand = command;

      // The cast throws InvalidCastException when the command is not a CommandWrapper.
      CommandWrapper wrapper = (CommandWrapper)command;

      SqlParser parser = wrapper.GetSqlParser(command.CommandText);
      // The manager is created from the first batched statement and then reused until
      // TerminateBatching clears it.
      if (this.batchManager == null)
      {
        this.Initialize(parser.GetStatement());
      }

      Hashtable contextVariables = wrapper.GetContextVariables();
      // Context variables are copied to the manager before each add, so later values overwrite
      // earlier ones under the same key.
      foreach (string key in contextVariables.Keys)
      {
        string value = (string)contextVariables[key];
        this.batchManager.SetContextVariable(key, value);
      }

      IDataStatement statement = null;
      if (null != wrapper.GetEvdeFenStatement())
      {
        statement = wrapper.GetEvdeFenStatement().Y;
      }

      this.batchManager.AddBatch(statement, parser, wrapper.DeriveParameters());
      // The returned identifier is the position before the increment, so the first command gets 0.
      return this.commandCount++;
    }

    /// <summary>
    /// Removes all commands from the batch.
    /// </summary>
    protected override void ClearBatch()
    {
      this.commandCount = 0;
      this.batchCommand = null;
      if (this.batchManager != null)
      {
        this.batchManager.ClearBatch();
      }
    }

    /// <summary>
    /// Executes the batch.
    /// </summary>
    /// <returns>The records affected by the batch.</returns>
    protected override int ExecuteBatch()
    {
      int total = 0;
      int index = 0;

      if (this.batchManager != null)
      {
        // Only a BatchControl is told whether this is the first execution since batching began.
        if (this.batchManager is BatchControl)
        {
          ((BatchControl)this.batchManager).Y(this.firstBatch);
        }

        int[] result = this.batchManager.ExecuteBatch();
        // This is cleared only after ExecuteBatch returns, so a throwing first run is still
        // treated as the first run next time.
        this.firstBatch = false;

        Exception exception = null;
        // Counts from every command are summed even when some of them failed.
        foreach (int count in result)
        {
          total += count;

          Exception error = this.batchManager.GetBatchError(index);
          index++;

          // Only the first error is kept, and the later ones are dropped.
          if (null != error && null == exception)
          {
            exception = error;
          }
        }

        if (null != exception)
        {
          DataConnectionBase connection = this.GetConnection();
          if (null != connection)
          {
            connection.DataConnection.yt("Executing batch failed. Error: " + StringUtil.sw(exception), 1);
          }

          // The total is never returned once any command has failed.
          throw this.CreateDbException(exception.Message, exception);
        }
      }

      return total;
    }

    /// <summary>
    /// Terminates batching for the DataAdapter.
    /// </summary>
    protected override void TerminateBatching()
    {
      if (null != this.batchManager)
      {
        this.batchManager.ClearBatch();
        this.batchManager = null;
      }

      // The first-batch flag is reset so that the next Update session starts fresh.
      this.firstBatch = true;
      this.commandCount = 0;
      this.batchCommand = null;
    }

    /// <summary>
    /// Retrieves the command from batched operations.
    /// </summary>
    /// <param name="commandIdentifier">The underlying provider command identifier.</param>
    /// <param name="parameterIndex">The index of the parameter.</param>
    /// <returns>The batched command.</returns>
    protected override IDataParameter GetBatchedParameter(int commandIdentifier, int parameterIndex)
    {
      this.CheckCommand(commandIdentifier);

      // A missing command or a missing parameter list counts as zero parameters, so every index
      // throws.
      int count = null == this.batchCommand || null == this.batchCommand.Parameters ? 0 : this.batchCommand.Parameters.Count;
      if (0 > parameterIndex || count <= parameterIndex)
      {
        throw new ArgumentOutOfRangeException("parameterIndex");
      }

      return (IDataParameter)this.batchCommand.Parameters[parameterIndex];
    }

    /// <summary>
    /// Returns the rows affected for a command in a batch.
    /// </summary>
    /// <param name="recordsAffected">The records affected for the command.</param>
    /// <param name="error">The error encountered, if any.</param>
    /// <param name="commandIdentifier">The internal command identifier.</param>
    /// <returns>True if batch results are available.</returns>
    protected override bool GetBatchedRecordsAffected(int commandIdentifier, out int recordsAffected, out Exception error)
    {
      // Returning false tells DbDataAdapter that no per-command results exist.
      if (null == this.batchManager)
      {
        recordsAffected = 0;
        error = null;
        return false;
      }

      recordsAffected = this.batchManager.GetBatchAffectedRows(commandIdentifier);
      error = this.batchManager.GetBatchError(commandIdentifier);
      return true;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Checks the command.
    /// </summary>
    /// <param name="commandIdentifier">The command to check.</param>
    private void CheckCommand(int commandIdentifier)
    {
      // An identifier is valid only in the range 0 to GetBatchCount() minus 1, and only while a
      // manager exists.
      if (0 > commandIdentifier || null == this.batchManager || commandIdentifier >= this.batchManager.GetBatchCount())
      {
        throw new ArgumentOutOfRangeException("commandIdentifier");
      }
    }

    /// <summary>
    /// Creates the batch operation manager for the given statement.
    /// </summary>
    /// <param name="update">The update statement to set in the batch.</param>
    private void Initialize(SqlStatement update)
    {
      DataConnectionBase connection = this.GetConnection();
      if (null != connection)
      {
        // When there is no connection the manager stays null, and AddToBatch then fails on its
        // next use of the manager.
        this.batchManager = connection.DataConnection.SS(update);
      }
    }

    /// <summary>
    /// Updates the dataset.
    /// </summary>
    /// <param name="dataRows">The rows to update.</param>
    /// <param name="dataTableMapping">The table mapping to use.</param>
    /// <returns>The number of rows affected.</returns>
    protected override int Update(DataRow[] dataRows, DataTableMapping dataTableMapping)
    {
      bool closeConnection = false;

      DataConnectionBase connection = this.GetConnection();
      // The batch size comes from connection options only when SetUpdateBatchSize was never
      // called; 0 is the value used when the source resolves the size itself.
      if (null != connection && !this.batchSizeSet)
      {
        if (connection.DataConnection.yN(DbOptions.SourceResolvesBatchSize, false))
        {
          this.UpdateBatchSize = 0;
        }
        else
        {
          this.UpdateBatchSize = connection.DataConnection.NZ("BatchSize", 0);
        }
      }

      // The connection is dereferenced here even when GetConnection returned null.
      try
      {
        if (ConnectionState.Closed == connection.State)
        {
          // A connection that was opened here is closed again in the finally block, while one that
          // was already open is left open.
          connection.Open();
          closeConnection = true;
        }

        return base.Update(dataRows, dataTableMapping);
      }
      finally
      {
        if (closeConnection)
        {
          connection.Close();
        }
      }
    }

    #endregion

    /// <summary>
    /// Returns the connection.
    /// </summary>
    /// <returns>The connection.</returns>
    protected abstract DataConnectionBase GetConnection();

    /// <summary>
    /// Creates a DbException derived type with the specified values.
    /// </summary>
    /// <param name="message">The error message.</param>
    /// <param name="innerException">The inner exception.</param>
    /// <returns>The created exception.</returns>
    protected abstract DbException CreateDbException(string message, Exception innerException);
  }
}
