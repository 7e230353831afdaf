// A growing buffer of bytes (ResponseValidation.cs declares one); its members, called only by files of the
// connection knot, are in src/ODataProvider/ValueList.Bytes.cs.

namespace ODataProvider {
    internal sealed partial class ValueList {
    }
}
