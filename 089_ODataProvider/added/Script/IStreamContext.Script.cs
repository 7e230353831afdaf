// The members of the operation context (IStreamContext, added/Runtime/Operations.cs) that only the files out of the
// build call, with the script host that implements them (SourceHost): LU puts an object in the context by name (a
// string or any object: RSS.COREOPS.PacketProvider gives itself, ODataRequestBuilder its CSRF flag), Da runs an
// operation in this context (EntityProvider.SendErrorResponse).
namespace ODataProvider {
    internal partial interface IStreamContext {
        void LU(string name, object value);

        void Da(CommandBase operation);
    }
}
