// A growing buffer of bytes (ResponseValidation.cs declares one); its members are in
// src/ODataProvider/ValueList.Bytes.cs.

namespace ODataProvider {
    internal sealed partial class ValueList {
    }
}
