/*
 * Defines a field-less Packet2 subclass whose constructor makes one inherited call.
 */
using ODataProvider;
namespace ODataProvider {
  internal sealed class MarkerPacket : Packet2 {
    public MarkerPacket () {
      this.l(10);
    }
  }
}
