/*
 * Holds the fields ReadStartEvent reads; its BinlogVersion replaces the reader's own version.
 */
using MelmeTro;

#pragma warning disable 1591

namespace OAuthClient {
  internal class StartEvent : BinlogEvent {
    public int BinlogVersion;
    public string ServerVersion;
    public int CreateTimestamp;

    public StartEvent()
      : base(1) {}
  }
}
