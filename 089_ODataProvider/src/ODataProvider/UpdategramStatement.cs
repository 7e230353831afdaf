/*
 * Runs an updategram by parsing its XML into sync blocks, one after another. More than one block
 * is allowed only when EnableMultipleSyncs permits it. A block with one statement is built into
 * SQL for the connection's dialect and run at once with converted parameters. A block with several
 * statements is parsed statement by statement into a shared batch manager, which runs after the
 * block. Errors from each block are collected rather than stopping the run. All of them are thrown
 * together at the end; with no errors, the result carries the summed row count.
 */
using EvdeFen.Sql;
using System;

namespace ODataProvider
{
  internal sealed class UpdategramStatement : StatementBase
  {
    protected internal override void RecordExecutionStart()
    {
    }

    protected internal override IResultSet WrapResultSet(IResultSet resultSet) => resultSet;

    protected internal override IResultSet ExecuteStatement()
    {
      IBatchOperationMgr batchOperationMgr = (IBatchOperationMgr) null;
      DefinitionXmlParser xml = new DefinitionXmlParser(this.Parser.GetXml().GetXmlString());
      SqlStringBuilder errors = new SqlStringBuilder();
      int syncIndex = 1;
      SyncBlock[] blocks = xml.GetBlocks();
      if (blocks.Length > 1 && !this.IsMultipleSyncsEnabled())
        throw ErrorFactory.N("ExecutionException", "Multiple sync blocks were detected but EnableMultipleSyncs was set to false.");
      int rowsAffected = 0;
      // The primary access converts each parameter value to the type EdmTypeMapper.m gives for its
      // declared data type.
      ConverterEngine converter = this.ParentConnection.GetPrimaryAccess();
      foreach (SyncBlock block in blocks)
      {
        try
        {
          if (block.Count() == 1)
          {
            StatementBuilder statementBuilder = block.GetStatement(0);
            SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(this.GetConnection().GetDialect());
            string sql = statementBuilder.BuildSql(sqlBuilder);
            ItemList2<Parameter2> valueParams = statementBuilder.valueParams;
            // Parameters is emptied and refilled for each statement, so values from an earlier
            // statement never carry over.
            this.Parameters.Clear();
            ItemEnumerator<Parameter2> enumerator = valueParams.A();
            try
            {
              while (enumerator.MoveNext())
              {
                Parameter2 current = enumerator.Current;
                int dataType = EdmTypeMapper.m(current.DataType);
                object value = converter.C(current.Value, dataType, 0);
                this.Parameters.Add(new QueryParameter(current.Name, value));
              }
            }
            finally
            {
              if (enumerator != null)
                ((IDisposable) enumerator).Dispose();
            }
            IResultSet resultSet = (IResultSet) null;
            try
            {
              resultSet = this.RunQuery(sql, this.Parameters);
              // Only positive counts are added, so a negative count leaves the total unchanged.
              if (resultSet.GetRowsAffected() > 0)
                rowsAffected += resultSet.GetRowsAffected();
            }
            finally
            {
              resultSet?.Close();
            }
          }
          else
          {
            for (int index = 0; index < block.Count(); ++index)
            {
              SqlParser sqlParser = SqlParser.Parse(block.GetStatement(index).BuildCommand());
              // The batch manager is created from the first statement of the first multi-statement
              // block. It is then reused for all later blocks, because it lives outside the loop.
              if (batchOperationMgr == null)
                batchOperationMgr = (IBatchOperationMgr) this.ParentConnection.CreateBatchOperationManager(sqlParser.GetStatement());
              ItemList2<Parameter2> valueParams = block.GetStatement(index).valueParams;
              this.Parameters.Clear();
              ItemEnumerator<Parameter2> enumerator = valueParams.A();
              try
              {
                while (enumerator.MoveNext())
                {
                  Parameter2 current = enumerator.Current;
                  int dataType = EdmTypeMapper.m(current.DataType);
                  object value = converter.C(current.Value, dataType, 0);
                  this.Parameters.Add(new QueryParameter(current.Name, value));
                }
              }
              finally
              {
                if (enumerator != null)
                  ((IDisposable) enumerator).Dispose();
              }
              batchOperationMgr.AddBatch((IDataStatement) null, sqlParser, this.Parameters);
            }
          }
        }
        catch (Exception ex)
        {
          // A failing block does not stop later blocks; its message is tagged with the 1-based
          // block number, such as "Sync[2]: ...".
          if (errors.W() > 0)
            errors.OGI(Environment.NewLine);
          errors.OGI("Sync[" + (object) syncIndex + "]: " + StringUtil.CJ(ex));
        }
        // Once a batch manager exists, ExecuteBatch runs after every later block, including blocks
        // with a single statement. Each entry's count is added unless GetBatchError returns an
        // error for it, in which case that error is recorded instead.
        if (batchOperationMgr != null)
        {
          int[] counts = batchOperationMgr.ExecuteBatch();
          if (counts != null)
          {
            for (int index = 0; index < counts.Length; ++index)
            {
              Exception batchError = batchOperationMgr.GetBatchError(index);
              if (batchError == null)
              {
                rowsAffected += counts[index];
              }
              else
              {
                if (errors.W() > 0)
                  errors.OGI(Environment.NewLine);
                errors.OGI("Sync[" + (object) syncIndex + "]: " + StringUtil.CJ(batchError));
              }
            }
          }
        }
        ++syncIndex;
      }
      // For example, if block 2 of 3 fails, block 3 still runs and the final exception lists the
      // "Sync[2]" message.
      return errors.W() > 0 ? throw ErrorFactory.N("ExecutionException", "Updategrams error: {0}", (object) errors.ToString()) : new ResultFactory(this.ParentConnection, (IAsyncExecutionHandler) null).H(rowsAffected).W();
    }

    private IResultSet RunQuery(string sql, QueryParameterCollection parameters) => new QueryRunner().JV(this.ParentConnection, 1, sql).ExecuteQuery2(parameters);

    /// <summary>
    /// An unset or empty enablemultiplesyncs property means enabled. Any other value is evaluated
    /// by StringUtil.Tx with false.
    /// </summary>
    private bool IsMultipleSyncsEnabled()
    {
      string connectionProperty = (string) this.ParentConnection.GetConnectionProperty("enablemultiplesyncs");
      bool enabled = true;
      if (connectionProperty != null && connectionProperty.Length > 0)
        enabled = StringUtil.Tx(connectionProperty, false);
      return enabled;
    }
  }
}
