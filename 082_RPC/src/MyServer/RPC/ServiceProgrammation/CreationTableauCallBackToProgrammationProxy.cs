/*
 * Lets code that writes dashboard-creation callbacks write to a programmation callback stream, by
 * wrapping each message in a CallBackResponseProgrammation.
 */
using Grpc.Core;
using TelbeZa.RPC;


namespace MyServer.RPC.ServiceProgrammation
{
    public sealed class CreationTableauCallBackToProgrammationProxy : IServerStreamWriter<ServiceCreationTableauCallBackProto>
    {
        private readonly IServerStreamWriter<CallBackResponseProgrammation> _callBackToProgrammation;

        internal CreationTableauCallBackToProgrammationProxy(IServerStreamWriter<CallBackResponseProgrammation> e)
        {

            _callBackToProgrammation = e;
        }

        /// <summary>
        /// Options are read from and written to the wrapped stream, so the proxy keeps none of its
        /// own.
        /// </summary>
        public WriteOptions WriteOptions { get => _callBackToProgrammation.WriteOptions; set => _callBackToProgrammation.WriteOptions = value; }

        public System.Threading.Tasks.Task WriteAsync(ServiceCreationTableauCallBackProto message)
        {
            // Only CallBackResponceCreationTableau is filled in the wrapper.
            return _callBackToProgrammation.WriteAsync(new CallBackResponseProgrammation { CallBackResponceCreationTableau = message });
        }
    }
}
