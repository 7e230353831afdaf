/*
 * Relays command-scheduling events to a client over a gRPC server stream. Each callback converts
 * its token with ConverterIdentityHelper and builds the matching proto message. It then writes the
 * message through the base WriteCallback, inside the CallBackResponseProgrammation field that
 * names the event.
 */
using Grpc.Core;
using TelbeZa.RPC;
using MyKernel.BI.Classe;
using GalroVik.RPC.Server.Helper;
using MyKernel.RPC.Client.Converters;
using Google.Protobuf.WellKnownTypes;
using MyKernel.BI.Moteur.MyEnum;

/// <summary>
/// Callback utilisé pour la programmation de commande.
/// </summary>
internal sealed class CommandCallBackWriter : CallBackWriter<CallBackResponseProgrammation>, MyKernel.BI.Service.Interface.IServiceCommandeCallBack
{
    /// <summary>
    /// The stream is owned and written by the base writer; this class only builds messages.
    /// </summary>
    internal CommandCallBackWriter(IServerStreamWriter<CallBackResponseProgrammation> responseStream) : base(responseStream)
    {
    }
    #region Methods

    /// <inheritdoc cref="MyKernel.BI.Service.Interface.IServiceCommandeCallBack.CallBack_LancerCommande"/>
    public void CallBack_LancerCommande(string programId, string idProgrammation, Jeton jeton, DateTime lancement, string NomCommande)
    {
        // The launch time is converted to UTC first, because Timestamp.FromDateTime rejects
        // DateTime values whose Kind is not Utc.
        CallBack_LancerCommandeProto callBack = new CallBack_LancerCommandeProto()
        {
            ProgramId = programId,
            IdProgrammation = idProgrammation,
            Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton),
            Lancement = Timestamp.FromDateTime(lancement.ToUniversalTime()),
            NomCommande = NomCommande
        };

        this.WriteCallback(new CallBackResponseProgrammation() { CallBackLancerCommande = callBack });
    }

    /// <inheritdoc cref="MyKernel.BI.Service.Interface.IServiceCommandeCallBack.CallBack_CommandeTermined"/>
    public void CallBack_CommandeTermined(string programId, EnumEtatProgression etat, string idProgrammation, Jeton jeton)
    {
        // The progression state is mapped to its proto enum by OperationEnCoursHelper.ToProto.
        CallBack_CommandeTerminedProto callBack = new TelbeZa.RPC.CallBack_CommandeTerminedProto()
        {
            ProgramId = programId,
            Etat = OperationEnCoursHelper.ToProto(etat),
            IdProgrammation = idProgrammation,
            Jeton = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(jeton)
        };

        this.WriteCallback(new TelbeZa.RPC.CallBackResponseProgrammation() { CallBackCommandeTermined = callBack });
    }
    #endregion
}
