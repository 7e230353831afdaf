/*
 * Runs a query taken from the input item and writes the results to the execution output. Exec
 * takes the query either from the input's query attribute, parsed and bound to context parameters,
 * or from a pre-parsed query in the context. For the second source it copies the input attributes
 * into settings and restores a next-page token. It then executes through the data access,
 * registers itself as a page watcher and hands the result set to WriteRows. OnPageEnd stores the
 * page token, which WriteRows puts in an extra trailing column. timeFormat, resumingPage and
 * nextPageToken are per-instance state set during Exec.
 */
using System;

using MelmeTro;

using EvdeFen.Sql;

namespace OAuthClient
{
  internal sealed class QueryOperation : MIRORELOperation, INextPageWatcher
  {
    public string Info()
    {
      return "";
    }

    public void Exec(MIRORELContext context)
    {
      // input item query text contains original (already push-backed) statement

      MIRORELItem input = context.GetInputItem();

      // Handle original query

      // since we already push-backed final statement
      string queryText = input.GetAttr("query");

      // Returns null for blank text; that null selects the parameterized path below.
      SqlParser parser = ParseQuery(context, queryText);

      SQLQuery query;// prepare for push-back

      string nextPage = context.GetInput("rows@next");

      // ensure timezone information
      if (context.GetObject("connection") is IConnection)
      {
        // When the context holds no IConnection, timeFormat keeps its initial SessionSettings.ity
        // value.
        timeFormat = ((IConnection)context.GetObject("connection")).GetTimeFormat();
      }

      QueryParameterCollection parameters = new QueryParameterCollection();

      // Parser, parameters and query id all come from context objects instead of the query text.
      if (parser == null)
      {
        // parameterized
        parser = (SqlParser)context.GetObject("query");

        parameters = (QueryParameterCollection)context.GetObject("parameters");
        string queryId = (string)context.GetObject("queryid");

        query = new SQLQuery(parser, parser.GetStatement() == null ? 4 : 1, queryId);

        SqlFunctions.TypedHashtable<string, object> settings = new SqlFunctions.TypedHashtable<string, object>();
        query.SetSettings(settings);
        foreach (string name in input.ListAttrs())
        {
          int count = input.GetAttrCount(name);

          // multi-valued attributes are passed on as string arrays
          object value;
          // Example: an attribute with three values becomes a string[3] in settings, while a
          // single-valued attribute is stored as a plain string.
          if (count > 1)
          {
            string[] values = new string[count];
            for (int index = 0; index < count; index++)
            {
              values[index] = input.GetAttr(name, index);
            }

            value = values;
          }
          else
          {
            value = input.GetAttr(name);
          }

          settings.S(name, value);
        }

        // Setting resumingPage makes WriteRows skip the schema items, since only more rows follow.
        if (nextPage != null && nextPage.Length > 0)
        {
          // parameterized restore next paging information
          settings.S("rows@next", new PageInfo(nextPage));
          resumingPage = true;
        }
      }
      else
      {
        // serialized
        query = new SQLQuery(parser, parser.GetStatement() == null ? 4 : 1);
      }

      // Reached when the context had no query object either; Exec then returns without any output.
      if (parser == null)
      {
        return;
      }

      // connection
      IDataAccess dataAccess = (IDataAccess)context.GetObject("dataaccess");

      IDataStatement statement = null;
      IResultSet resultSet = null;

      try
      {
        // A non-null next access takes over both statement creation and execution.
        IDataAccess next = dataAccess.GetNext();

        if (next != null)
        {
          statement = next.CreateStatement(query);
          resultSet = next.ExecuteQuery(statement, parameters, /* starts with */0);
        }
        else
        {
          statement = dataAccess.CreateStatement(query);
          resultSet = dataAccess.ExecuteQuery(statement, parameters, /* starts with */0);
        }
        // The watcher is attached after execution starts, so tokens reach nextPageToken only
        // through OnPageEnd calls made while rows are read.
        resultSet.AddNextPageWatcher(this);// add next watcher

        WriteRows(context, resultSet);
      }
      catch (System.Exception ex)
      {
        // Every failure, including one from WriteRows, is rethrown as a MIRORELException with the
        // original as inner exception.
        throw new MIRORELException("ExecOperation", StringUtil2.wZ(ex), ex);
      }
      finally
      {
        // The result set is closed before its statement, and failures while closing are swallowed
        // so they cannot replace an exception already thrown.
        if (resultSet != null)
        {
          try
          {
            resultSet.Close();
          }
          catch (System.Exception)
          {
            // doesn't matter
          }
        }
        if (statement != null)
        {
          try
          {
            statement.Close();
          }
          catch (System.Exception)
          {
            // doesn't matter
          }
        }
      }
    }

    /// <summary>
    /// Builds a name-to-ordinal map from the result metadata, writes one schema item per column
    /// unless resuming, and emits one item per row. Null metadata returns before anything is
    /// written.
    /// </summary>
    public void WriteRows(MIRORELContext context, IResultSet resultSet)
    {
      // analyze column
      HeaderCollection ordinals = new HeaderCollection();

      ColumnInfo[] columns = resultSet.GetMetadata();
      if (columns == null)
      {
        return;
      }

      for (int ordinal = 0; ordinal < columns.Length; ordinal++)
      {
        ColumnInfo column = columns[ordinal];
        // Keys are the lower-cased alias, or the column name when there is no alias.
        string name = column.GetColumnAlias() != null ? column.GetColumnAlias() : column.GetColumnName();

        ordinals.t(name.ToLower(), ordinal);
      }
      // The token gets the slot after the last column; with three columns it lives at index 3.
      ordinals.t("rows@next", columns.Length);

      if (!resumingPage)
      {
        // schema output
        for (int index = 0; index < columns.Length; index++)
        {
          ColumnInfo column = columns[index];

          context.SetOutput("Ordinal", "" + index);
          context.SetOutput("@isschema", "true");
          context.SetOutput("IsKey", column.GetIsKey() ? "true" : "false");
          context.SetOutput("NumericScale", "" + column.GetScale());
          context.SetOutput("NumericPrecision", "" + column.GetPrecision());
          context.SetOutput("ColumnSize", "" + column.GetColumnSize());
          context.SetOutput("DataTypeName", TimeConstants.nbR(column.GetDataType()));
          context.SetOutput("Description", column.GetDescription());
          context.SetOutput("IsAutoIncrement", column.GetIsAutoIncrement() ? "true" : "false");
          context.SetOutput("BaseCatalogName", column.GetCatalogName());
          context.SetOutput("BaseSchemaName", column.GetSchemaName());
          context.SetOutput("BaseTableName", column.GetTableName());
          context.SetOutput("TableName", column.GetTableAlias());
          context.SetOutput("BaseColumnName", column.GetColumnName());
          context.SetOutput("ColumnName", column.GetColumnAlias());

          // Each schema item carries @isschema=true and its column's ordinal, type and base names.
          context.PushItem();// push schema item
        }
      }

      // focus output service
      ExecutionContext2 execution = ((ScriptContext)context).GetExecution();

      ItemList2 values = null; // "rows@next"
      bool tokenWritten = false; // "rows@next" disposable, prepare to actively clear it in the first row

      while (resultSet.Next())
      {
        values = new ItemList2(ordinals.c());
        values.H(ordinals.c());// assign value initial length

        for (int index = 0; index < columns.Length; index++)
        {
          object value = resultSet.GetValue(index, 16);
          // Non-string values are turned into text with the session formats captured in Exec.
          if (!(value is string))
          {
            // non-string values are formatted with the session settings
            values.S(index, timeFormat.Dy(value));
          }
          else
          {
            values.S(index, (string)value);
          }
        }

        // The token goes only into the first row emitted after it becomes known.
        if (tokenWritten == false && nextPageToken != null)
        {
          values.S((int)ordinals.k("rows@next"), nextPageToken);// set value to the tail
          tokenWritten = true;
        }

        AttributeBag bag = new AttributeBag(false, ordinals, values, (ItemList2)null);
        Item item = new Item((string)null, bag);

        execution.EM(item);// focus output has already been cloned by execution context
      }

      // Covers a token that arrives only after the last row was read; it is stored in that row's
      // values after the row was emitted.
      if (tokenWritten == false && nextPageToken != null && values != null)
      {
        values.S((int)ordinals.k("rows@next"), nextPageToken);// set value to the tail
      }
    }

    private string nextPageToken;
    private bool resumingPage;

    private SessionSettings timeFormat = SessionSettings.ity;

    /// <summary>
    /// Throws when parsing produced no statement and reported an exception. Otherwise the context
    /// parameters are bound with the default date-time formats, and binding failures are wrapped in
    /// a MIRORELException.
    /// </summary>
    private static SqlParser ParseQuery(MIRORELContext context, string text)
    {
      if (StringUtil2.Tk(text))
      {
        return null;
      }

      // Parse query
      SqlParser parser = SqlParser.Parse(text);
      if (parser.GetStatement() == null && parser.GetFailedParseException() != null)
      {
        throw new MIRORELException("", StringUtil2.wZ(parser.GetFailedParseException()));
      }

      try
      {
        // merge parameters
        QueryParameterCollection parameters = (QueryParameterCollection)context.GetObject("parameters");
        ProviderUtilities.BindParameters(parser, parameters, SqlValue.DEFAULTDATETIMEFORMATS);
      }
      catch (Exception ex)
      {
        throw new MIRORELException("ExecOperation", StringUtil2.wZ(ex), ex);
      }

      return parser;
    }

    public void OnNextPage(object page)
    {
    }
    public void OnPageEnd(PageInfo page)
    {
      // Keeps only the latest token; WriteRows reads it as the rows are written.
      nextPageToken = page.GetPageToken();
    }
  }
}
