/*
 * Relays table-creation events to a client over a gRPC server stream. Each callback fills exactly
 * one field of a ServiceCreationTableauCallBackProto. Progress is converted by
 * ConverterCreationTableauHelper, and a cancellation is sent as the token converted by
 * ConverterIdentityHelper. The message then goes to the base WriteCallback, so the client tells
 * the events apart by which field is set.
 */
using Grpc.Core;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.Service;
using MyBuilder.RPC.Client.Converters;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using MyIdentity.BI.util;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.Engine.Moteur.Classe;
using MyMessenger.BI.Service.Classe;
using MyMessenger.Engine.Moteur;
using MyMessenger.RPC.Client;
using TelbeZa.RPC;
using MyServer.RPC.ServiceExpedition;
using MyServer.Service;
using System.Collections.Concurrent;

/// <summary>
/// Callback utilisé pour la création de tableau.
/// </summary>
internal sealed class CreationTableauCallBackWriter : CallBackWriter<ServiceCreationTableauCallBackProto>, IServiceCreationTableauCallBack
{
    #region Méthodes

    /// <summary>
    /// Constructeur de la classe <see cref="CreationTableauCallBackWriter"/>
    /// </summary>
    /// <param name="responseStream">Callback du mssage transmis au client.</param>
    public CreationTableauCallBackWriter(IServerStreamWriter<ServiceCreationTableauCallBackProto> responseStream) : base(responseStream)
    {
    }

    /// <inheritdoc cref="IServiceCreationTableauCallBack.CallBack_CreerTableau(ProgressionExecution)" />
    public void CallBack_CreerTableau(ProgressionExecution progressionExecution)
    {
        // The whole execution progress object is converted into the CreerTableau field.
        ServiceCreationTableauCallBackProto message = new ServiceCreationTableauCallBackProto()
        {
            CreerTableau = ConverterCreationTableauHelper.ToProto(progressionExecution)
        };

        this.WriteCallback(message);
    }

    /// <inheritdoc cref="IServiceCreationTableauCallBack.CallBack_AnnulationCreation(Jeton)" />
    public void CallBack_AnnulationCreation(Jeton jeton)
    {
        // A cancellation carries only the token of the session whose creation was cancelled.
        ServiceCreationTableauCallBackProto message = new ServiceCreationTableauCallBackProto()
        {
            AnnulationCreation = ConverterIdentityHelper.ToProto(jeton)
        };
        this.WriteCallback(message);
    }
    #endregion
}
