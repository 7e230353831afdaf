/*
 * Lets code that writes ETL callbacks write to a programmation callback stream, by wrapping each
 * CallBackResponseETL in a CallBackResponseProgrammation.
 */
using TelbeZa.RPC;
using Grpc.Core;


namespace MyServer.RPC.ServiceProgrammation
{
    public sealed class ETLCallBackToProgrammationProxy : IServerStreamWriter<CallBackResponseETL>
    {
        private readonly IServerStreamWriter<CallBackResponseProgrammation> _callBackToProgrammation;


        internal ETLCallBackToProgrammationProxy(IServerStreamWriter<CallBackResponseProgrammation> e)
        {
            _callBackToProgrammation = e;
        }



        public WriteOptions WriteOptions { get => _callBackToProgrammation.WriteOptions; set => _callBackToProgrammation.WriteOptions = value; }

        public System.Threading.Tasks.Task WriteAsync(CallBackResponseETL message)
        {
            // Only CallBackResponseMyETL is filled, and the returned task is the wrapped stream's
            // own write.
            return _callBackToProgrammation.WriteAsync(new CallBackResponseProgrammation { CallBackResponseMyETL = message });
        }
    }
}
