/*
 * Wraps another result set and sets its column metadata from a supplied array.
 */
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
  internal sealed class StaticResultSet : ResultSetBase2
  {
    public StaticResultSet(IDataSession session, IResultSet inner, ColumnInfo[] columns)
      : base(session, inner)
    {
      base.ColumnInfos = columns;
    }
  }
}
