/*
 * A ValuePacket subclass whose constructor only calls SetValueType with 19 and 4.
 */
using ODataProvider;
namespace ODataProvider {
  internal sealed class ModificationDetectionPacket : ValuePacket {
    public ModificationDetectionPacket () {
      this.SetValueType(19, 4);
    }
  }
}
