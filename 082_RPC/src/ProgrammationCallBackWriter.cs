/*
 * Adapts a single gRPC response stream of programming callbacks so that ETL, expedition, command,
 * table-creation and programming callbacks can each be written through their own writer type.
 */
using Grpc.Core;
using GalroVik.RPC.Server.Helper;
using MyKernel.BI.Service.Interface;
using TelbeZa.RPC;

internal sealed class ProgrammationCallBackWriter : CallBackWriter<CallBackResponseProgrammation>
{
    internal readonly IServerStreamWriter<CallBackResponseETL> EtlWriter;
    internal readonly IServerStreamWriter<CallBackResponseExpedition> ExpeditionWriter;
    internal readonly IServiceCommandeCallBack CommandeWriter;
    internal readonly IServerStreamWriter<ServiceCreationTableauCallBackProto> CreationTableauWriter;
    internal readonly IServiceProgrammationCallBack ProgrammationWriter;
    internal ProgrammationCallBackWriter(IServerStreamWriter<CallBackResponseProgrammation> responseStream)
        : base(responseStream)
    {
        // All five writers wrap the same responseStream given to the base class, so every callback
        // kind reaches the one client stream.
        EtlWriter = new MyServer.RPC.ServiceProgrammation.ETLCallBackToProgrammationProxy(responseStream);
        ExpeditionWriter = new ExpeditionStreamWriter(responseStream);
        CommandeWriter = new CommandCallBackWriter(responseStream);
        CreationTableauWriter = new MyServer.RPC.ServiceProgrammation.CreationTableauCallBackToProgrammationProxy(responseStream);
        ProgrammationWriter = new ProgrammationServiceCallBackWriter(responseStream);
    }
}
