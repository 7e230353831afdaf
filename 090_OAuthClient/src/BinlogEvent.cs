/*
 * Event base: a fixed type code, plus timestamp and server id that BinlogReader fills.
 */
using MelmeTro;

#pragma warning disable 1591

namespace OAuthClient {
  internal class BinlogEvent {

    public readonly int EventType;
    public int Timestamp;
    public int ServerId;

    public BinlogEvent(int eventType) {
      this.EventType = eventType;
    }
  }
}
