/*
 * Answers gRPC queries about users and their licences by delegating to a UtilisateurLicenceSimple
 * created when the service is constructed. Each handler converts the IdRequest, calls the business
 * object and uses TryGetErreurProto to choose between an error response and the converted payload.
 * Any exception is logged and returned as Erreur instead of surfacing as an RPC fault. Fermer
 * returns success without doing anything.
 */
using Grpc.Core;

using Google.Protobuf;

using MyIdentity.Server;
using MyIdentity.Service.Converters;

using MyKernel.RPC.Client.Converters;

using TelbeZa.RPC;

namespace MyServer.RPC;

public sealed class ServiceUtilisateurLicenceServeur : UtilisateurLicenceService.UtilisateurLicenceServiceBase
{
    readonly MyIdentity.BI.Service.Interface.IUtilisateurLicenceSimple enr;

    public ServiceUtilisateurLicenceServeur()
    {
        enr = new UtilisateurLicenceSimple();
    }

    public override async Task<UserLicenceDTOProtoResponse> GetInformationUtilisateurFromLicence(IdRequest request, ServerCallContext context)
    {
        UserLicenceDTOProtoResponse reponse;

        try
        {
            var retourInfo = enr.GetInformationUtilisateurFromLicence(request.ToIdRequest());

            // When no error is reported, Retour is taken as non-null, hence the null-forgiving
            // operator on the line after.
            if (retourInfo.TryGetErreurProto(out var erreur))
            {
                reponse = new() { Erreur = erreur };
            }
            else
            {
                reponse = new() { User = retourInfo.Retour!.ToProto() };
            }

            // The call above is synchronous, so Task.FromResult only wraps the ready response.
            return await Task.FromResult(reponse);
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);

            reponse = new() { Erreur = ex.ToProto() };
        }

        return reponse;
    }

    public override async Task<RetourListUserLicenceDTOProto> GetUsersLicenseByAccount(IdRequest request, ServerCallContext context)
    {
        RetourListUserLicenceDTOProto retour;

        try
        {
            var retourDTO = enr.GetUsersLicenseByAccount(request.ToIdRequest());

            if (retourDTO.TryGetErreurProto(out var erreur))
            {
                retour = new() { Erreur = erreur! };
            }
            else
            {
                // Unlike the single-user call, the whole result object is converted here rather
                // than only its Retour value.
                retour = retourDTO.ToRetourUserLicenceDTOProto();
            }

            return await Task.FromResult(retour);
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);

            retour = new() { Erreur = ex.ToProto() };
        }

        return retour;
    }

    public override async Task<RetourAvecErreurProto> Fermer(Empty request, ServerCallContext context)
    {
        // Nothing is released here. The handler only returns the shared success value in proto
        // form.
        return await Task.FromResult(MyException.FW.Classe.RetourAvecErreur.OperationReussie.ToProto());
    }
}
