using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;
using MyException.FW.Classe;
using MyException.FW.Extension;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.Service;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;

namespace MyServer.RPC.ServicePersistanceLicence;

/// <summary>
/// Implémentation serveur gRPC du service de persistance des licences.
/// </summary>
public sealed partial class ServicePersistanceLicenceServeur : PersistanceLicenceService.PersistanceLicenceServiceBase
{
    #region Méthodes Publiques

    /// <inheritdoc cref="PersistanceLicenceService.PersistanceLicenceServiceBase.AjouterUtilisateursAsync"/>
    public override async Task<AjouterUtilisateursAsyncResponse> AjouterUtilisateursAsync(ListeUserDTOProto request, ServerCallContext context)
    {
        try
        {
            // The incoming list is converted to DTOs in one call, and each returned user is
            // converted back in order. An empty result gives an empty list with no error.
            var retour        = await persistanceLicence.AjouterUtilisateursAsync(MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToDto(request.Liste));
            var retourRequete = new AjouterUtilisateursAsyncResponse();
            foreach (var item in retour)
            {
                retourRequete.Liste.Add(item.ToUserLicenceDTOProto());
            }
            return retourRequete;
        }
        catch (Exception e)
        {
            // Every handler logs the exception before converting it, so server-side failures are
            // recorded even though the client only sees the error inside the reply.
            Journal.EcrireException(e);
            // Failures do not surface as gRPC status codes. The caller gets a normal reply whose
            // list holds a single entry carrying only the error, so clients must check Erreur on
            // each item rather than rely on an exception.
            return new AjouterUtilisateursAsyncResponse { Liste = { new UserLicenceDTOProtoResponse { Erreur = e.ToProto() } } };
        }
    }

    /// <inheritdoc cref="PersistanceLicenceService.PersistanceLicenceServiceBase.GetCompteByNom"/>
    public override async Task<RetourInfoCompteDTOProto> GetCompteByNom(NomCompteProto request, ServerCallContext context)
    {
        // Task.FromResult wraps a synchronous persistence call. The work runs on the request
        // thread, and any exception is thrown before the await, so it still reaches the catch.
        try { return await Task.FromResult(MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToRetourCompteDTOProto(persistanceLicence.GetCompteByNom(MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToDto(request)))); }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourInfoCompteDTOProto { Erreur = e.ToProto() };
        }
    }
    
    /// <inheritdoc cref="PersistanceLicenceService.PersistanceLicenceServiceBase.GetUserBySid"/>
    public override async Task<UserLicenceDTOProtoResponse> GetUserBySid(GetUserBySidRequest request, ServerCallContext context)
    {
        try { return await Task.FromResult(persistanceLicence.GetUserBySid(request.Sid).ToUserLicenceDTOProto()); }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new UserLicenceDTOProtoResponse { Erreur = e.ToProto() };
        }
    }

    /// <inheritdoc cref="PersistanceLicenceService.PersistanceLicenceServiceBase.GetIdLicencesActives"/>
    public override async Task<RetourListStringProto> GetIdLicencesActives(Empty request, ServerCallContext context)
    {
        try { return (await persistanceLicence.GetIdLicencesActives()).ToProto(); }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourListStringProto { Erreur = e.ToProto() };
        }
    }

    /// <inheritdoc cref="PersistanceLicenceService.PersistanceLicenceServiceBase.GetClientSecretEmbedded"/>
    public override async Task<RetourStringProto> GetClientSecretEmbedded(IdCompteProjectRequest request, ServerCallContext context)
    {
        try { return await Task.FromResult(persistanceLicence.GetClientSecretEmbedded(MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToDto(request.CompteId), MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToDto(request.NomProjet)).ToProto()); }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourStringProto { Erreur = e.ToProto() };
        }
    }

#if DOUBLON
    /// <inheritdoc cref="PersistanceLicenceService.PersistanceLicenceServiceBase.GetIsNFR"/>
    public override async Task<RetourBoolProto> GetIsNFR(VideProto request, ServerCallContext context)
    {
        try { return await Task.FromResult(persistanceLicence.GetIsNFR().ToProto()); }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourBoolProto { Erreur = e.ToProto() };
        }
    }
#endif

    /// <inheritdoc cref="PersistanceLicenceService.PersistanceLicenceServiceBase.GetUsersCompteEligiblesAdmin"/>
    public override async Task<RetourListUserLicenceDTOProto> GetUsersCompteEligiblesAdmin(CompteIdProto request, ServerCallContext context)
    {
        try { return await Task.FromResult(persistanceLicence.GetUsersCompteEligiblesAdmin(MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToDto(request)).ToRetourUserLicenceDTOProto()); }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourListUserLicenceDTOProto { Erreur = e.ToProto() };
        }
    }

    /// <inheritdoc cref="PersistanceLicenceService.PersistanceLicenceServiceBase.SetPublicationManuelleEnAttente"/>
    public override async Task<RetourAvecErreurProto> SetPublicationManuelleEnAttente(SetPublicationManuelleEnAttenteRequest request, ServerCallContext context)
    {
        try { return await Task.FromResult(persistanceLicence.SetPublicationManuelleEnAttente(MyIdentity.RPC.Server.Converters.ConverterPersistanceLicence.ToDto(request.NomCompte), request.CleActivation).ToProto()); }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            // The reply type itself carries the error here, so the converted exception is returned
            // directly instead of being wrapped in a field.
            return e.ToProto();
        }
    }

    /// <inheritdoc cref="PersistanceLicenceService.PersistanceLicenceServiceBase.ModifierExtensions"/>
    public override async Task<RetourAvecErreurProto> ModifierExtensions(ListExtensionDTOProto request, ServerCallContext context)
    {
        // The cast assumes that ToObjet on the extension list yields objects that are all
        // ExtensionDTO instances. Any other element type throws InvalidCastException, which is
        // caught and returned as an error reply.
        try { return await Task.FromResult(persistanceLicence.ModifierExtensions((IEnumerable<ExtensionDTO>)request.Extension.ToObjet()).ToProto()); }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return e.ToProto();
        }
    }
    
    /// <inheritdoc cref="PersistanceLicenceService.PersistanceLicenceServiceBase.AjouterSessionLicenceAsync"/>
    public override async Task<RetourBoolProto> AjouterSessionLicenceAsync(AjouterSessionLicenceAsyncRequest request, ServerCallContext context)
    {
        // The session is keyed on the inner Id of UserId. If the request has no UserId set,
        // reading Id throws, and the error is returned as an error reply.
        try { return (await persistanceLicence.AjouterSessionLicenceAsync(request.UserId.Id, request.Machine, request.NetBios, request.Session, request.IsTSE)).ToProto(); }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return new RetourBoolProto { Erreur = e.ToProto() };
        }
    }

#if DOUBLON
    /// <inheritdoc/>
    public override async Task<RetourAvecErreurProto> SyncLicensesVersionAsync(SyncLicensesVersionAsyncRequest request, ServerCallContext context)
    {
        try
        {
            // Each module index is flattened into an anonymous object so that null text fields
            // become empty strings, which keeps the persistence call free of nulls for these
            // fields.
            var modulesIndexes = 
                MyBuilder.Engine.Stockage.StockageModules.Instance.ObtenirModulesIndexes()
                    .Select(m => new
                    {
                        nuget         = m.Nuget         ?? string.Empty,
                        version       = m.Version       ?? string.Empty,
                        produitEngine = m.ProduitEngine ?? string.Empty,
                        datePublish   = m.DatePublish == DateTime.MinValue ? null : m.DatePublish.ToString("yyyy-MM-ddTHH:mm:ss"),
                        description   = m.Description   ?? string.Empty
                    }).ToList();

            // The index list is materialised with ToList before the call, so the module store is
            // read once, before any persistence work starts.
            return (await persistanceLicence.SyncLicensesVersionAsync(request.NomCompte, modulesIndexes)).ToProto();
        }
        catch (Exception e)
        {
            Journal.EcrireException(e);
            return e.ToProto();
        }
    }
#endif
    #endregion
}
