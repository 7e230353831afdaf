/*
 * Runs one SQL statement per request and hands its result to a subclass. Execute binds the
 * connection, parsed query and parameters taken from the request context, lets a subclass
 * initialise, checks each table the statement names, then executes the query and passes the result
 * to ProcessResult. ReadRows and ReadRowsAffected are the two handlers subclasses choose from,
 * writing rows or a count back into the context. Failures are rethrown as ProviderException tagged
 * "Core", and the result and statement are closed in every case.
 */
using System;
using EvdeFen.Sql;

namespace DataAccess {
 internal abstract class DataStatementBase : CacheHandlerBase {
  protected internal CacheContext context;
  protected internal ProviderConnection connection;
  protected internal SqlParser parser;
  protected internal QueryParameterCollection parameters;
  protected internal IDataAccess dataAccess;
  protected internal RelationalDataAccess metadataHelper;

  protected internal abstract void ProcessResult(IResultSet result);

  public string GetOverrideText()
  {
   return null;
  }

  public void Execute(CacheContext requestContext)
  {
   // LoadTableMetadata reads parser, dataAccess and metadataHelper, which Bind sets, so it must
   // run after Bind.
   Bind(requestContext);
   OnInitialize();
   LoadTableMetadata();
   IDataStatement statement = null;
   IResultSet result = null;
   try
   {
    SQLQuery query = new SQLQuery(parser, 1);
    statement = dataAccess.CreateStatement(query);
    result = dataAccess.ExecuteQuery(statement, parameters, 0);
    ProcessResult(result);
   }
   catch (Exception ex)
   {
    throw new ProviderException("Core", StringUtil.sw(ex), ex);
   }
   finally
   {
    CloseQuietly(result, statement);
   }
  }

  protected internal virtual void OnInitialize()
  {
  }

  protected internal void Bind(CacheContext requestContext)
  {
   context = requestContext;
   // A value of the wrong type under any of these keys throws InvalidCastException here, outside
   // the try below.
   connection = (ProviderConnection)requestContext.dH("connection");
   parser = (SqlParser)requestContext.dH("query");
   parameters = (QueryParameterCollection)requestContext.dH("parameters");
   metadataHelper = new RelationalDataAccess(connection, null);
   try
   {
    dataAccess = connection.CreateSession(false);
   }
   catch (Exception ex)
   {
    throw new ProviderException("Core", StringUtil.sw(ex), ex);
   }
  }

  protected internal void LoadTableMetadata()
  {
   SqlStatement statement = parser.GetStatement();
   // A SELECT may name several tables, so each is checked; any other statement is checked against
   // its single target table.
   if (statement is SqlSelectStatement select)
   {
    foreach (SqlTable table in select.GetTables())
    {
     EnsureTable(table);
    }
   }
   else
   {
    EnsureTable(statement.GetTable());
   }
  }

  protected internal void ReadRows(IResultSet result)
  {
   // A null result or null column metadata returns before anything is written to the context.
   if (result == null)
   {
    return;
   }
   ColumnInfo[] columns = result.GetMetadata();
   if (columns == null)
   {
    return;
   }
   ColumnIndex index = new ColumnIndex();
   for (int i = 0; i < columns.Length; i++)
   {
    // Aliases are lowercased before going into the index, so an alias OrderId is stored as orderid
    // with its column position.
    string alias = columns[i].GetColumnAlias().ToLower();
    index.Y(alias, i);
   }
   ConnectionProperties2 output = context.Pr();
   output.dm(true);
   while (result.Next())
   {
    ObjectList row = new ObjectList(index.b());
    row.D(index.b());
    output.dF(index);
    for (int i = 0; i < columns.Length; i++)
    {
     // Each value is read with the argument 16 and cast to string; context.Pu then runs once per
     // row, after the row is added.
     string value = (string)result.GetValue(i, 16);
     row.S(i, value);
    }
    output.dA(row);
    context.Pu();
   }
  }

  protected internal void ReadRowsAffected(IResultSet result)
  {
   if (result == null)
   {
    return;
   }
   int rowsAffected = result.GetRowsAffected();
   // The count is stored as text, so 3 becomes "3", under the @affectedrows key.
   context.WA("@affectedrows", string.Concat(rowsAffected));
   context.Pu();
  }

  private void EnsureTable(SqlTable table)
  {
   // When ColumnDefinitionFactory.U returns true for the table nothing is run; otherwise its
   // columns are read from the connection's current catalog and schema and a create-table
   // statement built from them is executed on the session.
   if (ColumnDefinitionFactory.U(dataAccess, table))
   {
    return;
   }
   IDataStatement statement = null;
   IResultSet result = null;
   try
   {
    ColumnInfo[] columns = metadataHelper.GetColumns(connection.GetCatalogName(), connection.GetSchemaName(), table.GetName(), null);
    SqlParser createParser = SqlParser.Parse(BuildCreateTableSql(table, columns));
    statement = dataAccess.CreateStatement(new SQLQuery(createParser, 1));
    result = dataAccess.ExecuteQuery(statement, null, 0);
   }
   catch (Exception ex)
   {
    throw new ProviderException("Core", StringUtil.sw(ex), ex);
   }
   finally
   {
    CloseQuietly(result, statement);
   }
  }

  /// <summary>
  /// Closes the result before its statement and swallows errors from either, so a failing Close
  /// inside a finally block cannot replace the exception already being thrown.
  /// </summary>
  private static void CloseQuietly(IResultSet result, IDataStatement statement)
  {
   if (result != null)
   {
    try
    {
     result.Close();
    }
    catch (Exception)
    {
    }
   }
   if (statement != null)
   {
    try
    {
     statement.Close();
    }
    catch (Exception)
    {
    }
   }
  }

  private static string BuildCreateTableSql(SqlTable table, ColumnInfo[] columns)
  {
   SqlBuilder builder = SqlBuilder.CreateBuilder();
   builder.SetCreateStatement(new SqlCreateTableStatement((Dialect)null));
   builder.SetTable(table);
   SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
   foreach (ColumnInfo column in columns)
   {
    SqlColumnDefinition definition = new SqlColumnDefinition();
    definition.ColumnName = column.GetColumnName();
    // Size and scale become text through string.Concat, so a size of 50 is written as "50".
    definition.ColumnSize = string.Concat(column.GetColumnSize());
    definition.Scale = string.Concat(column.GetScale());
    definition.DataType = SqlUtilities.GetSqlType(column.GetDataType());
    definition.IsKey = column.GetIsKey();
    definition.IsNullable = column.GetIsNullable();
    definitions.Add(definition);
   }
   builder.SetCreateColumns(definitions);
   return builder.Build();
  }
 }

}
