using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Grpc.Core;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyIdentity.RPC.Server.Converters;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;

namespace MyServer.RPC.ServicePersistanceLicence;

public sealed partial class ServicePersistanceLicenceServeur : PersistanceLicenceService.PersistanceLicenceServiceBase
{
    /// <summary>
    /// gRPC service whose every method catches any exception, logs it and returns it inside the
    /// reply's error field, so callers never see an RpcException status from these methods and must
    /// check the error field instead.
    /// </summary>
    public override async Task<RetourAvecErreurProto> FermerConnexion(VoidProto request, ServerCallContext context)
    {
        try
        {
            // The persistence call completes before the await, so closing the connection blocks
            // this gRPC thread until it returns.
            IRetourAvecErreur retour = await Task.FromResult<IRetourAvecErreur>(persistanceLicence.FermerConnexion());
            return retour.ToProto();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex, null);
            return ex.ToProto();
        }
    }

    public override async Task<RetourListIntProto> SupprimerUtilisateursInactifsAsync(CompteIdProto request, ServerCallContext context)
    {
        try
        {
            var compteId = request.ToDto();
            // Unlike most methods here, this one awaits a truly asynchronous persistence call.
            RetourAvecErreur<List<int>> retour = await persistanceLicence.SupprimerUtilisateursInactifsAsync(compteId);
            return retour.ToProto();
        }
        catch (Exception ex)
        {
            // The error travels inside the list reply, so a failed call carries no list, which the
            // caller should not read as zero users purged.
            Journal.EcrireException(ex, null);
            return new RetourListIntProto { Erreur = ex.ToProto() };
        }
    }

    public override async Task<RetourListEmbeddedLicenceDTOProto> MettreAJourLicencesEmbedded(MettreAJourLicencesEmbeddedRequest request, ServerCallContext context)
    {
        try
        {
            // Both the licence list and the account id are read from request sub-messages; an
            // unset sub-message reaches ToDto as null, and any resulting exception is returned as
            // an error result.
            var embeddedLicences = request.Sortie.ToDto();
            var compteId = request.CompteId.ToDto();

            // Task.FromResult runs the synchronous call on the request thread before awaiting, so
            // the await never yields here; any exception is thrown synchronously and still lands
            // in the catch below.
            var retour = await Task.FromResult(persistanceLicence.MettreAJourLicencesEmbedded(embeddedLicences, compteId));
            return retour.ToRetourListEmbeddedLicenceDTOProto();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex, null);
            return new RetourListEmbeddedLicenceDTOProto { Erreur = ex.ToProto() };
        }
    }

#if HORS_BUILD
    public override async Task<RetourDateTimeProto> GetDateReferenceUtilisateursInactifs(CompteIdProto request, ServerCallContext context)
    {
        try
        {
            var compteId = request.ToDto();
            var retour = await persistanceLicence.GetDateReferenceUtilisateursInactifsAsync(compteId);
            return retour.ToProto();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex, null);
            // The generic ToProto builds a date reply carrying only the error, so the caller gets
            // no reference date on failure.
            return ex.ToProto<RetourDateTimeProto>();
        }
    }
#endif

#if DOUBLON
    public override async Task<RetourListeCompteDTOProto> GetComptes(VoidProto request, ServerCallContext context)
    {
        try
        {
            var retour = await Task.FromResult(persistanceLicence.GetComptes());
            return retour.ToRetourListCompteDTOProto();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex, null);
            return new RetourListeCompteDTOProto { Erreur = ex.ToProto() };
        }
    }
#endif

    public override async Task<RetourAvecErreurProto> ModifierMotDePasse(ModifierMotDePasseRequest request, ServerCallContext context)
    {
        try
        {
            var compteId = request.CompteId.ToDto();
            // Login and password are passed on as received; protobuf strings are never null, so an
            // absent field arrives as an empty string.
            var login = request.Login;
            var password = request.Password;

            var retour = await Task.FromResult(persistanceLicence.ModifierMotDePasse(compteId, login, password));
            return retour.ToProto();
        }
        catch (Exception ex)
        {
            // The exception is logged with no request context, so the login and password are not
            // written to the log.
            Journal.EcrireException(ex, null);
            return ex.ToProto();
        }
    }

    public override async Task<RetourListProjectDTOProto> GetProjectsByAccount(AccountIdProto request, ServerCallContext context)
    {
        try
        {
            var compteId = request.ToDto();
            var retour = await Task.FromResult(persistanceLicence.GetProjectsByAccount(compteId));
            return retour.ToRetourListProjectDTOProto();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex, null);
            return new RetourListProjectDTOProto { Erreur = ex.ToProto() };
        }
    }

    public override async Task<RetourListUserLicenceDTOProto> GetUtilisateursDuCompte(CompteIdProto request, ServerCallContext context)
    {
        try
        {
            var compteId = request.ToDto();
            var retour = await Task.FromResult(persistanceLicence.GetUtilisateursDuCompte(compteId));
            return retour.ToRetourUserLicenceDTOProto();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex, null);
            return new RetourListUserLicenceDTOProto { Erreur = ex.ToProto() };
        }
    }

    public override async Task<RetourListLicenceProErreurDTOProto> GetLicencesByIds(ListeStringProto request, ServerCallContext context)
    {
        try
        {
            // An empty id list is passed through unchanged; what it returns is decided by the
            // persistence layer.
            var ids = request.ToListString();
            var retour = await Task.FromResult(persistanceLicence.GetLicencesByIds(ids));
            return retour.ToRetourLicenceProErreurDTOProto();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex, null);
            return new RetourListLicenceProErreurDTOProto { Erreur = ex.ToProto() };
        }
    }

    public override async Task<RetourAvecErreurProto> RetirerGroupe(GroupeIdProto request, ServerCallContext context)
    {
        try
        {
            var groupeId = request.ToDto();
            var retour = await Task.FromResult(persistanceLicence.RetirerGroupe(groupeId));
            return retour.ToProto();
        }
        catch (Exception ex)
        {
            // Removing a group reports success or failure only through the returned error result,
            // never by throwing.
            Journal.EcrireException(ex, null);
            return ex.ToProto();
        }
    }

    public override async Task<RetourEmbeddedLicenceDTOProto> ActiverEmbedded(GroupeIdProto request, ServerCallContext context)
    {
        try
        {
            var groupeId = request.ToDto();
            var retour = await Task.FromResult(persistanceLicence.ActiverEmbedded(groupeId));
            return retour.ToRetourEmbeddedLicenceDTOProto();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex, null);
            return new RetourEmbeddedLicenceDTOProto { Erreur = ex.ToProto() };
        }
    }
}
