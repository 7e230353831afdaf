/*
 * Holds what BinlogReader reads from type-15 events; EventTypeLengths gives post-header lengths
 * indexed by event type.
 */
using MelmeTro;

#pragma warning disable 1591

namespace OAuthClient {
  internal class FormatDescriptionEvent : BinlogEvent {
    public int BinlogVersion;
    public string ServerVersion;
    public int CreateTimestamp;
    public int HeaderLength;
    public byte[] EventTypeLengths;

    public FormatDescriptionEvent()
      : base(15) {}
  }
}
