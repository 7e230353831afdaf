/*
 * Fetches licensed-user information from a remote service over a caller-supplied gRPC channel:
 * either one user by licence id or all users of an account. Each method wraps the integer id in an
 * IdRequest, branches on the reply's oneof case and hands the payload to a converter. An error
 * reply becomes an error result. Any exception, including those thrown for an empty or unknown
 * case, is logged and returned as an error result. Fermer only reports success.
 */
using Grpc.Core;
using Grpc.Net.Client;
using TelbeZa.RPC;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Service.Interface;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client.Converters;
using MyTranslation.FW;

namespace MyKernel.RPC.Client;

public sealed class ServiceUtilisateurLicenceGRPC : IUtilisateurLicenceSimple
{
    /// <summary>
    /// Built once in the constructor on the channel given by the caller, which this class never
    /// closes.
    /// </summary>
    private readonly UtilisateurLicenceService.UtilisateurLicenceServiceClient _serviceClient;

    public ServiceUtilisateurLicenceGRPC(GrpcChannel channel)
    {
        _serviceClient = new UtilisateurLicenceService.UtilisateurLicenceServiceClient(channel);
    }
    /// <summary>
    /// Returns an error result when the call throws or the reply has no case set, after logging the exception.
    /// </summary>
    public RetourAvecErreur<UserLicenceDTO?> GetInformationUtilisateurFromLicence(int idUtilisateurLicence)
    {
        try
        {
            UserLicenceDTOProtoResponse wsUserLicenceDTOProtoReponse =
                _serviceClient.GetInformationUtilisateurFromLicence(new IdRequest() { Id = idUtilisateurLicence });
            switch (wsUserLicenceDTOProtoReponse.RetourCase)
            {
                case UserLicenceDTOProtoResponse.RetourOneofCase.None:
                    // This exception is caught below, so callers see an error result rather than
                    // the exception.
                    throw new InterneException(Resources.GetRandomId());
                case UserLicenceDTOProtoResponse.RetourOneofCase.Erreur:
                    return wsUserLicenceDTOProtoReponse.Erreur.ToRetour<UserLicenceDTO?>();
                case UserLicenceDTOProtoResponse.RetourOneofCase.User:
                    // The converter's return value is handed back directly as the method's result.
                    return wsUserLicenceDTOProtoReponse.User.ToUserLicenceDTOProtoResponse();
                default:
                    // Only a case value unknown to this switch lands here, and the catch below
                    // turns it into an error result.
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return new RetourAvecErreur<UserLicenceDTO?>(ex, true);
        }
    }

    /// <summary>
    /// A failed call and an error reply both come back as an error result.
    /// </summary>
    public RetourAvecErreur<List<UserLicenceDTO>?> GetUsersLicenseByAccount(int idAccount)
    {
        try
        {
            RetourListUserLicenceDTOProto wsRetourListUserLicenceDTOProto =
                _serviceClient.GetUsersLicenseByAccount(new IdRequest() {Id = idAccount});
            switch (wsRetourListUserLicenceDTOProto.RetourCase)
            {
                case RetourListUserLicenceDTOProto.RetourOneofCase.None:
                    throw new InterneException(Resources.GetRandomId());
                case RetourListUserLicenceDTOProto.RetourOneofCase.Erreur:
                    return wsRetourListUserLicenceDTOProto.Erreur.ToRetour<List<UserLicenceDTO>?>();
                case RetourListUserLicenceDTOProto.RetourOneofCase.ListeUsers:
                    // Only the Users list inside ListeUsers is converted; an empty list goes to
                    // the converter like any other.
                    return wsRetourListUserLicenceDTOProto.ListeUsers.Users.ToListUserLicenceDTO();
                default:
                    throw new ArgumentOutOfRangeException();

            }
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return new RetourAvecErreur<List<UserLicenceDTO>?>(ex, true);
        }
    }

    public RetourAvecErreur Fermer()
    {
        try
        {
            // No resource is held, so closing always reports success.
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }
}
