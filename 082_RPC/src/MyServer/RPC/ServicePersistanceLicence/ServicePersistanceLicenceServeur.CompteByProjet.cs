/*
 * Serves two gRPC calls by converting the request proto to a DTO, calling the shared
 * persistanceLicence object and converting its result back to a proto. Exceptions are logged and
 * returned to the client as an error proto rather than as a failed RPC.
 */
using Grpc.Core;
using GalroVik.FW.Helper;
using MyIdentity.RPC.Server.Converters;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;

namespace MyServer.RPC.ServicePersistanceLicence;

public sealed partial class ServicePersistanceLicenceServeur : PersistanceLicenceService.PersistanceLicenceServiceBase
{
    public async override Task<RetourInfoCompteDTOProto> GetCompteByProjet(NomProjetProto request, ServerCallContext context)
    {
        RetourInfoCompteDTOProto retourNom;
        try
        {
            // Task.FromResult wraps an already computed value, so the persistence call runs
            // synchronously and the await completes at once.
            retourNom = (await Task.FromResult(ConverterSerialProtoHelper.ToRetourInfoCompteDTOProtoProto(persistanceLicence.GetCompteByProjet(ConverterPersistanceLicence.ToDto(request)))));
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            // The failure travels in the Erreur field of an otherwise empty reply.
            retourNom = new() { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(ex) };
        }
        return retourNom;
    }

    public async override Task<RetourAvecErreurProto> ModifierIsActifUtilisateur(ModifierIsActifUtilisateurRequest request, ServerCallContext context)
    {
        try
        {
            return (await Task.FromResult(MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(persistanceLicence.ModifierIsActifUtilisateur(ConverterPersistanceLicence.ToDto(request.UserId), request.IsActif))));
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            // Here the whole reply is the proto built from the exception.
            return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(ex);
        }
    }
}
