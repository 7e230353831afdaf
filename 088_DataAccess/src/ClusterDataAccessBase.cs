/*
 * Forwards every IDataAccess call to the next layer in a chain, held in `next`. When a
 * `dispatcher` is set, most methods bind a delegate to the matching method on `next`, pack their
 * arguments into an object array in parameter order, and hand both to dispatcher.Invoke. They then
 * cast the returned object back to the interface's return type. Without a dispatcher they call
 * `next` directly. Disconnect and GetNext never go through the dispatcher, and subclasses supply
 * Initialize.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess
{
  internal abstract partial class ClusterDataAccessBase : IDataAccess
  {
    /// <summary>
    /// The layer every call is forwarded to. Each method dereferences it without a null check, so
    /// it must be set before any forwarding call.
    /// </summary>
    protected internal IDataAccess next;
    protected internal IDataConnection connection;
    /// <summary>
    /// Optional interceptor. When non-null, forwarded calls reach `next` only through its Invoke,
    /// which receives the bound method and the argument array instead of the call being made
    /// directly.
    /// </summary>
    protected InvocationHandlerBase dispatcher;

    /// <summary>
    /// Abstract and left to subclasses; nothing in this class calls it.
    /// </summary>
    public abstract void Initialize();

    public IDataAccess GetNext()
    {
      return this.next;
    }

    public int GetIsolationLevel()
    {
      if (this.dispatcher != null)
      {
        // The delegate is bound to `next` at the moment of the call, so a change to `next` takes
        // effect on the following call.
        ClusterDataAccessBase.IsolationLevelCall callback = new ClusterDataAccessBase.IsolationLevelCall(this.next.GetIsolationLevel);
        // Invoke returns object, so the int comes back boxed and is unboxed here. A null result
        // throws NullReferenceException, and a result of another type throws InvalidCastException.
        return (int) this.dispatcher.Invoke(callback, null);
      }
      return this.next.GetIsolationLevel();
    }

    public bool GetAutoCommit()
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.AutoCommitCall callback = new ClusterDataAccessBase.AutoCommitCall(this.next.GetAutoCommit);
        // Same unboxing as GetIsolationLevel: the object returned by Invoke must be a boxed bool.
        return (bool) this.dispatcher.Invoke(callback, null);
      }
      return this.next.GetAutoCommit();
    }

    public CatalogInfo[] GetCatalogs()
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.CatalogsCall callback = new ClusterDataAccessBase.CatalogsCall(this.next.GetCatalogs);
        // Array results are reference casts, so a null from Invoke passes through as null rather
        // than throwing.
        return (CatalogInfo[]) this.dispatcher.Invoke(callback, null);
      }
      return this.next.GetCatalogs();
    }

    public SchemaInfo[] GetSchemas(string catalog)
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.SchemasCall callback = new ClusterDataAccessBase.SchemasCall(this.next.GetSchemas);
        // The single argument goes in a one-element array matching the SchemasCall parameter list.
        return (SchemaInfo[]) this.dispatcher.Invoke(callback, new object[1]
        {
          catalog
        });
      }
      return this.next.GetSchemas(catalog);
    }

    public TableInfo[] GetTables(string catalog, string schema, string table, string[] tableTypes)
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.TablesCall callback = new ClusterDataAccessBase.TablesCall(this.next.GetTables);
        // Four elements in the delegate's parameter order. tableTypes is stored as one element
        // holding the whole array, not spread into separate entries.
        return (TableInfo[]) this.dispatcher.Invoke(callback, new object[4]
        {
          catalog,
          schema,
          table,
          tableTypes
        });
      }
      return this.next.GetTables(catalog, schema, table, tableTypes);
    }

    public ColumnInfo[] GetColumns(string catalog, string schema, string table, string column)
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.ColumnsCall callback = new ClusterDataAccessBase.ColumnsCall(this.next.GetColumns);
        // The order catalog, schema, table, column must match ColumnsCall, since Invoke receives
        // positions rather than names.
        return (ColumnInfo[]) this.dispatcher.Invoke(callback, new object[4]
        {
          catalog,
          schema,
          table,
          column
        });
      }
      return this.next.GetColumns(catalog, schema, table, column);
    }

    public PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string table)
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.PrimaryKeysCall callback = new ClusterDataAccessBase.PrimaryKeysCall(this.next.GetPrimaryKeys);
        return (PrimaryKeyInfo[]) this.dispatcher.Invoke(callback, new object[3]
        {
          catalog,
          schema,
          table
        });
      }
      return this.next.GetPrimaryKeys(catalog, schema, table);
    }

    public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table, int keyType)
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.ForeignKeysCall callback = new ClusterDataAccessBase.ForeignKeysCall(this.next.GetForeignKeys);
        // keyType is boxed as an int in the argument array.
        return (ForeignKeyInfo[]) this.dispatcher.Invoke(callback, new object[4]
        {
          catalog,
          schema,
          table,
          keyType
        });
      }
      return this.next.GetForeignKeys(catalog, schema, table, keyType);
    }

    public IndexInfo[] GetIndexes(string catalog, string schema, string table)
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.IndexesCall callback = new ClusterDataAccessBase.IndexesCall(this.next.GetIndexes);
        return (IndexInfo[]) this.dispatcher.Invoke(callback, new object[3]
        {
          catalog,
          schema,
          table
        });
      }
      return this.next.GetIndexes(catalog, schema, table);
    }

    public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.ProcedureParametersCall callback = new ClusterDataAccessBase.ProcedureParametersCall(this.next.GetProcedureParameters);
        // The procedure name fills the third slot, matching ProcedureParametersCall.
        return (SpParameterInfo[]) this.dispatcher.Invoke(callback, new object[3]
        {
          catalog,
          schema,
          procedure
        });
      }
      return this.next.GetProcedureParameters(catalog, schema, procedure);
    }

    public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.ProceduresCall callback = new ClusterDataAccessBase.ProceduresCall(this.next.GetProcedures);
        return (SpInfo[]) this.dispatcher.Invoke(callback, new object[3]
        {
          catalog,
          schema,
          procedure
        });
      }
      return this.next.GetProcedures(catalog, schema, procedure);
    }

    public IDataStatement CreateStatement(SQLQuery query)
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.CreateStatementCall callback = new ClusterDataAccessBase.CreateStatementCall(this.next.CreateStatement);
        // The statement returned by the next layer is passed back as IDataStatement; the same
        // object is what PrepareQuery, ExecuteQuery and CancelQuery later take.
        return (IDataStatement) this.dispatcher.Invoke(callback, new object[1]
        {
          query
        });
      }
      return this.next.CreateStatement(query);
    }

    public PreparedResult PrepareQuery(IDataStatement statement)
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.PrepareQueryCall callback = new ClusterDataAccessBase.PrepareQueryCall(this.next.PrepareQuery);
        return (PreparedResult) this.dispatcher.Invoke(callback, new object[1]
        {
          statement
        });
      }
      return this.next.PrepareQuery(statement);
    }

    public IResultSet ExecuteQuery(IDataStatement statement, QueryParameterCollection parameters, int maxRows)
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.ExecuteQueryCall callback = new ClusterDataAccessBase.ExecuteQueryCall(this.next.ExecuteQuery);
        // maxRows is boxed as an int alongside the statement and parameter collection, in that
        // order.
        return (IResultSet) this.dispatcher.Invoke(callback, new object[3]
        {
          statement,
          parameters,
          maxRows
        });
      }
      return this.next.ExecuteQuery(statement, parameters, maxRows);
    }

    public virtual void TestConnection()
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.TestConnectionCall callback = new ClusterDataAccessBase.TestConnectionCall(this.next.TestConnection);
        // For void methods whatever Invoke returns is discarded.
        this.dispatcher.Invoke(callback, null);
      }
      else
        this.next.TestConnection();
    }

    public virtual void Connect()
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.ConnectCall callback = new ClusterDataAccessBase.ConnectCall(this.next.Connect);
        this.dispatcher.Invoke(callback, null);
      }
      else
        this.next.Connect();
    }

    /// <summary>
    /// Unlike the other forwarding methods, Disconnect calls `next` directly even when a dispatcher
    /// is set.
    /// </summary>
    public virtual void Disconnect()
    {
      this.next.Disconnect();
    }

    public virtual void Reset()
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.ResetCall callback = new ClusterDataAccessBase.ResetCall(this.next.Reset);
        this.dispatcher.Invoke(callback, null);
      }
      else
        this.next.Reset();
    }

    public void SetAutoCommit(bool autoCommit)
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.SetAutoCommitCall callback = new ClusterDataAccessBase.SetAutoCommitCall(this.next.SetAutoCommit);
        // autoCommit is boxed into the argument array.
        this.dispatcher.Invoke(callback, new object[1]
        {
          autoCommit
        });
      }
      else
        this.next.SetAutoCommit(autoCommit);
    }

    public virtual void BeginTransaction()
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.BeginTransactionCall callback = new ClusterDataAccessBase.BeginTransactionCall(this.next.BeginTransaction);
        this.dispatcher.Invoke(callback, null);
      }
      else
        this.next.BeginTransaction();
    }

    public virtual void CommitTransaction()
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.CommitTransactionCall callback = new ClusterDataAccessBase.CommitTransactionCall(this.next.CommitTransaction);
        this.dispatcher.Invoke(callback, null);
      }
      else
        this.next.CommitTransaction();
    }

    public virtual void RollbackTransaction()
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.RollbackTransactionCall callback = new ClusterDataAccessBase.RollbackTransactionCall(this.next.RollbackTransaction);
        this.dispatcher.Invoke(callback, null);
      }
      else
        this.next.RollbackTransaction();
    }

    public void SetIsolationLevel(int level)
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.SetIsolationLevelCall callback = new ClusterDataAccessBase.SetIsolationLevelCall(this.next.SetIsolationLevel);
        // level is boxed as an int, matching SetIsolationLevelCall.
        this.dispatcher.Invoke(callback, new object[1]
        {
          level
        });
      }
      else
        this.next.SetIsolationLevel(level);
    }

    public void CancelQuery(IDataStatement statement)
    {
      if (this.dispatcher != null)
      {
        ClusterDataAccessBase.CancelQueryCall callback = new ClusterDataAccessBase.CancelQueryCall(this.next.CancelQuery);
        // The statement to cancel is the only argument and goes in a one-element array.
        this.dispatcher.Invoke(callback, new object[1]
        {
          statement
        });
      }
      else
        this.next.CancelQuery(statement);
    }

    /// <summary>
    /// Each private delegate mirrors the signature of one IDataAccess method. This lets a method
    /// group on `next` convert to it, giving Invoke a typed target.
    /// </summary>
    private delegate void ResetCall();

    private delegate IndexInfo[] IndexesCall(string catalog, string schema, string table);

    private delegate TableInfo[] TablesCall(string catalog, string schema, string table, string[] tableTypes);

    private delegate ColumnInfo[] ColumnsCall(string catalog, string schema, string table, string column);

    private delegate IResultSet ExecuteQueryCall(IDataStatement statement, QueryParameterCollection parameters, int maxRows);

    private delegate SpInfo[] ProceduresCall(string catalog, string schema, string procedure);

    private delegate void SetIsolationLevelCall(int level);

    private delegate int IsolationLevelCall();

    private delegate ForeignKeyInfo[] ForeignKeysCall(string catalog, string schema, string table, int keyType);

    private delegate SchemaInfo[] SchemasCall(string catalog);

    private delegate void BeginTransactionCall();

    private delegate void TestConnectionCall();

    private delegate PreparedResult PrepareQueryCall(IDataStatement statement);

    private delegate IDataStatement CreateStatementCall(SQLQuery query);

    private delegate bool AutoCommitCall();

    private delegate void SetAutoCommitCall(bool autoCommit);

    private delegate void RollbackTransactionCall();

    private delegate PrimaryKeyInfo[] PrimaryKeysCall(string catalog, string schema, string table);

    private delegate CatalogInfo[] CatalogsCall();

    private delegate SpParameterInfo[] ProcedureParametersCall(string catalog, string schema, string procedure);

    private delegate void ConnectCall();

    private delegate void CommitTransactionCall();

    private delegate void CancelQueryCall(IDataStatement statement);
  }

  /// <summary>
  /// Receives a delegate bound to the next layer plus its arguments as an object array, or null for
  /// parameterless methods. It returns the method's result as object, which ClusterDataAccessBase
  /// casts back to the expected type.
  /// </summary>
  internal abstract class InvocationHandlerBase
  {
    public abstract object Invoke(Delegate callback, object[] arguments);
  }
}
