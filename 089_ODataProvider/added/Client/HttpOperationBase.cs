// The base of HttpGetOperation and HttpPostCommand (ConnectionPropertyMapper's SAP logon runs them): htw the context
// of the running request, zk runs its ExecuteCore (the request each one builds and sends).
namespace ODataProvider {
    internal abstract partial class HttpOperationBase {
        protected IStreamContext htw;

        protected void zk(IStreamContext context) { ExecuteCore(context); }

        protected abstract void ExecuteCore(IStreamContext context);
    }
}
