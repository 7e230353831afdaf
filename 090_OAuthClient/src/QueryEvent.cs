/*
 * Holds a statement event as ReadQueryEvent parses it: proxy id, execution time, error code,
 * database and text.
 */
using MelmeTro;

#pragma warning disable 1591

namespace OAuthClient {
  internal class QueryEvent : BinlogEvent {
    public int SlaveProxyId;
    public int ExecutionTime;
    public int ErrorCode;
    public string Database;
    public string Query;

    public QueryEvent()
      : base(2) {}
  }
}
