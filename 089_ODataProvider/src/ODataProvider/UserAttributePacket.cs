using ODataProvider;
namespace ODataProvider {
  /// <summary>
  /// Packet with type 17 that has no fields of its own.
  /// </summary>
  internal sealed class UserAttributePacket : Packet2 {
    public UserAttributePacket () {
      this.l(17);
    }
  }
}
