/*
 * Abstract base whose subclasses supply CountReferences and BuildNode for an SqlTable. The
 * constructor gives each instance its own Options with name "PERIOD", separator ".", useAlias
 * false and a null cache.
 */
using EvdeFen.Sql;

namespace DataAccess
{
  internal abstract class QueryBuilderBase
  {
    private QueryBuilderBase.Options options;

    protected internal abstract int CountReferences(SqlTable table);

    protected internal abstract ResultNode BuildNode(SqlTable table, int depth);

    public QueryBuilderBase()
    {
      this.options = new QueryBuilderBase.Options();
    }

    private sealed class Options
    {
      public string name;
      public string separator;
      public bool useAlias;
      public KeyValueMap<string, int> cache;

      public Options()
      {
        this.name = "PERIOD";
        this.separator = ".";
        this.useAlias = false;
        this.cache = null;
      }
    }
  }
}
