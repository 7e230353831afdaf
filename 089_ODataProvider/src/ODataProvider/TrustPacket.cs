using ODataProvider;
namespace ODataProvider {
  /// <summary>
  /// Value packet with type 12 and value type 4.
  /// </summary>
  internal sealed class TrustPacket : ValuePacket {
    public TrustPacket () {
      this.SetValueType(12, 4);
    }
  }
}
