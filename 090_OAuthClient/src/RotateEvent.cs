/*
 * Holds the position and file name read from type-4 events.
 */
using MelmeTro;

#pragma warning disable 1591

namespace OAuthClient {
  internal class RotateEvent : BinlogEvent {
    public long Position;
    public string FileName;
    public int TrailingInt32;

    public RotateEvent()
      : base(4) {}
  }
}
