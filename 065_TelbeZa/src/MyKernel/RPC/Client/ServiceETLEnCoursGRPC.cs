/*
 * Asks a remote gRPC service whether an ETL run is in progress for a project and model, and turns
 * the reply into a result-or-error value. All calls share one generated client built from the
 * caller's channel.
 */
using System;

using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Service.Interface;
using TelbeZa.RPC;
using MyIdentity.Service.Converters;

using Grpc.Net.Client;

using static MyCore.FW.Classe.InterneException;

namespace MyKernel.RPC.Client;

public sealed class ServiceETLEnCoursGRPC : IETLEnCoursSimple
{

    private readonly ETLEnCoursService.ETLEnCoursServiceClient client;

    internal ServiceETLEnCoursGRPC(GrpcChannel channel) => client = new(channel);

    public string? GetVersion() => client.GetVersion(new Empty())?.InfoVersion;
    
    public RetourAvecErreur<bool> IsETLEnCours( string nomProjet, string idModele)
    {
        IsETLEnCoursResponse response = client.IsETLEnCours(new IsETLEnCoursRequest { NomProjet = nomProjet, IdModele = idModele });

        // The reply holds either an error or a boolean. An unset case throws an internal exception
        // rather than defaulting to false.
        return response.RetourCase switch
        {
            IsETLEnCoursResponse.RetourOneofCase.None => throw new InterneException(Erreurs.TypeRetourInconnu),
            IsETLEnCoursResponse.RetourOneofCase.Erreur => response.Erreur.ToRetour<bool>(),
            IsETLEnCoursResponse.RetourOneofCase.IsEnCours => response.IsEnCours,
            _ => throw new ArgumentOutOfRangeException()
        };
    }


    /// <summary>
    /// Closing does nothing, so the channel passed in stays open.
    /// </summary>
    void IETLEnCoursSimple.Fermer()
    {

    }
}
