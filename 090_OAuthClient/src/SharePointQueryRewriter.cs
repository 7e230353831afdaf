using MelmeTro;
using EvdeFen.Sql;

namespace OAuthClient
{
  /// <summary>
  /// Splits SELECTs with long key lists into several queries, each with a subset of the keys.
  /// </summary>
  internal abstract partial class SharePointQueryRewriter : QueryRewriterBase
  {
    protected internal IDataConnection Connection;
    protected internal string TableName;

    public SQLQuery[] RewriteQuery(IConnection connection, SQLQuery query)
    {
      // Returns null, meaning no rewrite, when connection.ge() is true.
      if (connection.ge() == true)
      {
        return null;
      }

      Connection = connection;

      SqlParser originalQuery = query.GetQuery();

      SQLQuery[] queries = null;

      if (originalQuery.GetStatementType() == StatementType.SELECT)
      {
        this.TableName = originalQuery.GetStatement().GetTableName().ToLower();

        // First, evaluate the where clause to begin collecting the potential subquery IDs and keys
        this.ApplyModifiers((SqlParser)originalQuery.Clone());

        this.ApplyRewrites();

        // Initialize the existing query with the appropriate criteria
        this.BuildSplitQueries(query);

        if (splitQueries.yC() > 0)
        {
          queries = (SQLQuery[])splitQueries.l(typeof(SQLQuery));
          splitQueries.Clear();
        }

        // Per-query state is cleared so the next rewrite on this instance starts empty.
        ColumnValues.Clear();
        TableModifiers.Clear();
      }

      return queries;
    }

    public abstract void ApplyRewrites();

    private void BuildSplitQueries(SQLQuery query)
    {
      var newQuery = query.GetQuery();

      //if this tablename is one that has keys we need to replace, construct the sqlstatement.
      if (HasColumnValues(TableName))
      {
        SqlConditionNode c = newQuery.GetSelect().GetCriteria();

        if (c != null)
        {
          foreach (string targetEntity in ColumnValues.N(TableName))
          {
            // We're going to go through each mandatory column one at a time and break things up that way
            ItemList<string> results = new ItemList<string>();

            // A positive threshold splits the IN values into batches of that size; -1 collects
            // them without batching.
            if (SplitThreshold > 0)
            {
              ProviderUtilities.CollectInValueBatches(c, results, targetEntity, SplitThreshold);
            }
            else
            {
              ProviderUtilities.CollectInValues(c, results, targetEntity);
            }

            if (results.yC() > 0)
            {
              using (var x = results.a())
              {
                while (x.MoveNext())
                {
                  string keysString = x.Current;
                  try
                  {
                    // Right here we need to change the query to construct a proper criteria based on the keys
                    CriteriaRewriter executionModifier = new CriteriaRewriter(targetEntity, keysString, SplitThreshold);
                    SqlParser q2 = newQuery.CloneInternal();
                    executionModifier.Modify(q2);
                    // Each split query gets a copy of the original SELECT, restricted to one key
                    // batch.
                    splitQueries.Add(new SQLQuery(q2, 1));
                  }
                  catch (System.Exception e)
                  {
                    throw new MIRORELException("", StringUtil2.wZ(e));
                  }
                }
              }
              // Only the first column that produces values is used for splitting.
              break;  //stop checking columns right here !
            }
          }
        }
      }
    }

    protected internal virtual bool HasColumnValues(string a)
    {
      return ColumnValues.ContainsKey(a);
    }

    private void ApplyModifiers(SqlParser query)
    {
      CriteriaRewriter executionModifier;

      executionModifier = new CriteriaRewriter(TableModifiers);

      try
      {
        executionModifier.Modify(query);
      }
      catch (System.Exception e)
      {
        throw new MIRORELException("", StringUtil2.wZ(e));
      }
    }

    protected internal VariableDictionary<string, string[]> ColumnValues = new VariableDictionary<string, string[]>();
    protected internal VariableDictionary<string, ColumnCriteria> TableModifiers = new VariableDictionary<string, ColumnCriteria>();
    protected internal int SplitThreshold = -1;

    private ItemList<SQLQuery> splitQueries = new ItemList<SQLQuery>();
  }
}
