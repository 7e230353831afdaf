using System;
using System.Threading.Tasks;
using GalroVik.FW.Helper;
using MyIdentity.RPC.Server.Converters;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;

namespace MyServer.RPC.ServicePersistanceLicence;

/// <summary>
///     Service RPC pour la gestion des projets, licences, clients, embeddeds et groupes d'embeddeds et extensions
/// </summary>
public sealed partial class ServicePersistanceLicenceServeur : PersistanceLicenceService.PersistanceLicenceServiceBase
{
    /// <inheritdoc />
    public override async Task<RetourAvecErreurProto> SyncLicensesVersionAsync(SyncLicensesVersionAsyncRequest request, Grpc.Core.ServerCallContext context)
    {
        try
        {
            // This and GetVersionServeur are the only calls here that await real asynchronous
            // persistence work; the other endpoints wrap synchronous results.
            var retAvecErreur =
                await persistanceLicence.SyncLicensesVersionAsync(request.VersionComplete);

            return retAvecErreur.ToProto();
        }
        catch (Exception ex)
        {
            // The exception is logged before it is converted, so the server keeps the full detail
            // whatever the proto conversion keeps.
            Journal.EcrireException(ex);
            // Failures go back in the reply's error field instead of as a gRPC status, so callers
            // must check that field even when the call itself succeeds.
            return ex.ToProto();
        }
    }

    /// <inheritdoc />
    public override async Task<RetourAvecErreurProto> ModifierAffectationGroupeEmbedded(
        ModifierAffectationGroupeEmbeddedRequest request, Grpc.Core.ServerCallContext context)
    {
        try
        {
            // The persistence call is synchronous and runs before Task.FromResult wraps it, so it
            // blocks this thread; the await completes at once and only keeps the signature async.
            var retAvecErreur = await Task.FromResult(

                  persistanceLicence.ModifierAffectationGroupeEmbedded(request.IdsEmbeddeds.ToListInt(), request.GroupeId.ToDto(),
                      request.IsAjouter)

              .ToProto());
            return retAvecErreur;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return ex.ToProto();
        }
    }

    /// <inheritdoc />
    public override async Task<RetourAvecErreurProto> SetConfigurationProxy(ConfigurationProxyProto request, Grpc.Core.ServerCallContext context)
    {
        try
        {
            var retAvecErreur = await Task.FromResult(
              persistanceLicence.SetConfigurationProxy(request.ToDto())
                  .ToProto());
            return retAvecErreur;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return ex.ToProto();
        }
    }

    /// <inheritdoc />
    public override async Task<RetourListProjectDTOProto> GetProjectsWithoutAccount(TelbeZa.RPC.Empty request, Grpc.Core.ServerCallContext context)
    {
        try
        {
            // Request conversions such as ToDto and ToListInt run inside the try, so a malformed
            // request is also returned as an error reply rather than thrown.
            return await Task.FromResult(
                persistanceLicence.GetProjectsWithoutAccount().ToRetourListProjectDTOProto());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            // For typed replies, the error goes in Erreur and the payload fields stay at their
            // protobuf defaults, so a client cannot tell an empty list from a failure without
            // reading Erreur.
            return new RetourListProjectDTOProto { Erreur = ex.ToProto() };
        }
    }

#if DOUBLON
    /// <inheritdoc />
    public override async Task<RetourVersionProto> GetVersionServeur()
    {
        try
        {
            var retour = await persistanceLicence.GetVersionServeur();

            return retour.ToRetourVersionProto();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourVersionProto { Erreur = ex.ToProto() };
        }
    }
#endif

#if DOUBLON
    /// <inheritdoc />
    public override async Task<RetourStringProto> GetNomCompte()
    {
        try
        {
            return await Task.FromResult(persistanceLicence.GetNomCompte().ToProto());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourStringProto { Erreur = ex.ToProto() };
        }
    }
#endif

#if DOUBLON
    /// <inheritdoc />
    public override async Task<RetourStringProto> GenererEtGetClientIdEmbedded(IdCompteProjectRequest request)
    {
        // Client id generation and project linking take the same request type, account id plus
        // project name, and differ only in the persistence call.
        try
        {
            return await Task.FromResult(
                persistanceLicence.GenererEtGetClientIdEmbedded(request.CompteId.ToDto(), request.NomProjet.ToDto()).ToProto());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourStringProto { Erreur = ex.ToProto() };
        }
    }
#endif

    /// <inheritdoc />
    public override async Task<RetourStringProto> SetIdCompteAProjet(IdCompteProjectRequest request, Grpc.Core.ServerCallContext context)
    {
        try
        {
            return await Task.FromResult(
                persistanceLicence.SetIdCompteAProjet(request.CompteId.ToDto(), request.NomProjet.ToDto()).ToProto());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourStringProto { Erreur = ex.ToProto() };
        }
    }

#if HORS_BUILD
    /// <inheritdoc />
    public override async Task<RetourListExtensionDTOProto> GetListeExtension(NomProjetProto nomProjetProto, Grpc.Core.ServerCallContext context)
    {
        try
        {
            return await Task.FromResult(
                persistanceLicence.GetListeExtension(nomProjetProto.ToDto()).ToRetourListExtensionDTOProto());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourListExtensionDTOProto { Erreur = ex.ToProto() };
        }
    }
#endif

    /// <inheritdoc />
    public override async Task<RetourAvecErreurProto> ModifierNomGroupe(ModifierNomGroupeRequest request, Grpc.Core.ServerCallContext context)
    {
        try
        {
            // The new name is passed as received; any validation of an empty or duplicate name is
            // left to the persistence layer.
            return await Task.FromResult(
             persistanceLicence.ModifierNomGroupe(request.GroupeId.ToDto(), request.Nom).ToProto());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return ex.ToProto();
        }
    }

#if DOUBLON
    /// <inheritdoc />
    public override async Task<RetourConfigurationProxyProto> GetConfigurationProxy()
    {
        try
        {
            return await Task.FromResult(
                persistanceLicence.GetConfigurationProxy().ToRetourConfigurationProxyProto());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourConfigurationProxyProto { Erreur = ex.ToProto() };
        }
    }
#endif

#if DOUBLON
    /// <inheritdoc />
    public override async Task<RetourExtensionDTOProto> AjouterExtension(
        AjouterExtensionPersistanceLicenceRequest request)
    {
        try
        {
            // The keys, comment, server name and version are passed as the raw proto strings
            // without conversion; only the project name goes through ToDto.
            return await Task.FromResult(
                persistanceLicence.AjouterExtension(request.CleProduit, request.CleLicence, request.Commentaire,
                    request.NomProjet.ToDto(),
                    request.NomServeur, request.Version).ToRetourExtensionDTOProto());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourExtensionDTOProto { Erreur = ex.ToProto() };
        }
    }
#endif
}
