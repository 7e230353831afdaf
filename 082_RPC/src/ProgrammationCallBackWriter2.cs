using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using GalroVik.RPC.Server.Helper;
using MyKernel.BI.Service.Interface;
using TelbeZa.RPC;

/// <summary>
/// Adapts the programmation callback interface onto a gRPC server stream; each callback becomes one
/// CallBackResponseProgrammation message carrying exactly one populated event field.
/// </summary>
internal sealed class ProgrammationCallBackWriter2 : CallBackWriter<CallBackResponseProgrammation>, IServiceProgrammationCallBack
{
    public ProgrammationCallBackWriter2(IServerStreamWriter<CallBackResponseProgrammation> responseStream) : base(responseStream)
    { }

    public void CallBack_LancerProgrammation(string idProgrammation, MyKernel.BI.Classe.Jeton jetonUti, DateTime lancement, string nomProgrammation)
    {
        CallBackResponseProgrammation result = new()
            {
                CallBackLancerProgrammation = new CallBack_LancerProgrammationProto
                {
                    IdProgrammation = idProgrammation,
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jetonUti),
                    Lancement = lancement.ToTimestamp(),
                    NomProgrammation = nomProgrammation
                }
            };

        // Sending goes through the base CallBackWriter, so these methods never touch the response
        // stream directly.
        WriteCallback(value: result);
    }

    public void CallBack_ProgrammationTermined(string idProgrammation, MyKernel.BI.Classe.Jeton jetonUti)
    {
        CallBackResponseProgrammation result = new()
            {
                CallBackProgrammationTermined = new CallBack_ProgrammationTerminedProto
                {
                    IdProgrammation = idProgrammation,
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jetonUti)
                }
            };

        WriteCallback(value: result);
    }

    public void CallBack_CreerTableau(MyKernel.BI.Classe.Jeton jeton, DateTime dateLancement)
    {
        CallBackResponseProgrammation result = new()
            {
                CallBackCreerTableau = new CallBack_CreerTableauProto
                {
                    Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton),
                    Lancement = dateLancement.ToUniversalTime().ToTimestamp()
                }
            };

        WriteCallback(value: result);
    }

    public void CallBack_AnnulationCreation(MyKernel.BI.Classe.Jeton jeton)
    {
        CallBackResponseProgrammation result = new()
           {
               CallBackAnnulationCreation = new CallBack_AnnulationCreationProto
               {
                   Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton)
               }
           };

        WriteCallback(value: result);
    }

    public void CallBack_TableauTermined(MyKernel.BI.Classe.Jeton jeton)
    {
        CallBackResponseProgrammation result = new()
           {
               CallBackTableauTermined = new CallBack_TableauTerminedProto
               {
                   Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton)
               }
           };

        WriteCallback(value: result);
    }
}
