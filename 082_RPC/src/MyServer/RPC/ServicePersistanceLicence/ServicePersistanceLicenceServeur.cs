#nullable enable

using System.Linq;
using System.Threading.Tasks;
using MyIdentity.RPC.Server.Converters;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client.Converters;

namespace MyServer.RPC.ServicePersistanceLicence
{
    /// <summary>
    /// gRPC service for licence persistence. Every override unpacks its request message and passes
    /// the fields in order to the shared persistence object, then returns that object's reply
    /// unchanged. No checks or conversions happen here, so any validation, error mapping or null
    /// handling belongs to the persistence layer. The ServerCallContext is never read, which means
    /// deadlines, cancellation and caller metadata are not passed down.
    /// </summary>
    public sealed partial class ServicePersistanceLicenceServeur : TelbeZa.RPC.PersistanceLicenceService.PersistanceLicenceServiceBase
    {
        /// <summary>
        /// One persistence instance per service instance. Its lifetime is therefore tied to however
        /// the gRPC host creates this class, whether per call or as a singleton.
        /// </summary>
        private readonly MyIdentity.Server.ServicePersistanceLicence.PersistanceLicence persistanceLicence;

        /// <summary>
        /// The gRPC host calls this parameterless constructor. The persistence object is built
        /// directly here rather than injected, so it cannot be swapped without editing this
        /// constructor.
        /// </summary>
        public ServicePersistanceLicenceServeur()
        {
            persistanceLicence = new MyIdentity.Server.ServicePersistanceLicence.PersistanceLicence();
        }

#if DOUBLON
        public override async  Task<TelbeZa.RPC.UserLicenceDTOProtoResponse> GetUserByCompteLogin(TelbeZa.RPC.GetUserByCompteLoginRequest request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.GetUserByCompteLogin(request.AccountId, request.LoginUser, request.IsUserAD);
        }
#endif
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourAvecErreurProto> ModifierUtilisateurAsync(TelbeZa.RPC.ModifierUtilisateurAsyncRequest request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.ModifierUtilisateurAsync(request.Id, request.LoginUser, request.Provider, request.AccountId, request.NomCompteGestion);
        }
#endif
        public override async Task<TelbeZa.RPC.UserLicenceDTOProtoResponse> AjouterUtilisateur(TelbeZa.RPC.UserDTOProto request, Grpc.Core.ServerCallContext context)
        {
            return await Task.FromResult(persistanceLicence.AjouterUtilisateur(request.ToDto()).ToUserLicenceDTOProto());
        }
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourListGroupsLicenceProto> GetGroupsADByAccountId(TelbeZa.RPC.AccountIdProto request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.GetGroupsADByAccountId(request.AccountId);
        }
#endif
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourListGroupsLicenceProto> GetGroupsByUserId(TelbeZa.RPC.UserIdProto request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.GetGroupsByUserId(request.IdUser);
        }
#endif
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourAvecErreurProto> AjouterRetirerGroupeUtilisateur(TelbeZa.RPC.AjouterRetirerGroupeUtilisateurRequest request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.AjouterRetirerGroupeUtilisateur(request.IdUser, request.IdGroups, request.AbsentGroupeUtilisateurIds);
        }
#endif
#if DOUBLON
        public override async Task<TelbeZa.RPC.UserLicenceDTOProtoResponse> GetUserAndGroupById(TelbeZa.RPC.UserIdProto request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.GetUserAndGroupById(request.IdUser);
        }
#endif
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourStringProto> GetKeyAccount(TelbeZa.RPC.AccountIdProto request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.GetKeyAccount(request.AccountId);
        }
#endif
        public override async Task<TelbeZa.RPC.RetourBoolProto> GetIsNFR(TelbeZa.RPC.Empty request, Grpc.Core.ServerCallContext context)
        {
            return await Task.FromResult(persistanceLicence.GetIsNFR().ToProto());
        }
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourListAuthLicenceDTOProto> GetLicencesByIdUser(TelbeZa.RPC.UserIdProto request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.GetLicencesByIdUser(request.IdUser);
        }
#endif
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourListLicenceProErreurDTOProto> GetLicencesByIds(TelbeZa.RPC.ListeStringProto request, Grpc.Core.ServerCallContext context)
        {
            // Repeated protobuf fields are copied into a List before the call, which gives the
            // persistence layer a list type it can own. An empty repeated field becomes an empty
            // list, never null.
            return await persistanceLicence.GetLicencesByIds(request.Values.ToList());
        }
#endif
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourBoolProto> HasGroupUser(TelbeZa.RPC.UserIdProto request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.HasGroupUser(request.IdUser);
        }
#endif
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourBoolProto> AjouterSessionLicenceAsync(TelbeZa.RPC.AjouterSessionLicenceAsyncRequest request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.AjouterSessionLicenceAsync(request.CultureInfo, request.AccessKey);
        }
#endif
        public override async Task<TelbeZa.RPC.RetourVersionProto> GetVersionServeur(TelbeZa.RPC.Empty request, Grpc.Core.ServerCallContext context)
        {
            return (await persistanceLicence.GetVersionServeur()).ToRetourVersionProto();
        }
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourAvecErreurProto> ModifierLicence(TelbeZa.RPC.AuthLicenceDTOProto request, Grpc.Core.ServerCallContext context)
        {
            // Nine fields are passed by position. If AuthLicenceDTOProto or the persistence
            // signature is reordered, the two must change together, because neighbouring
            // parameters of the same type would still compile.
            return await persistanceLicence.ModifierLicence(request.Id, request.UserId, request.AccountId, request.LicenceType, request.DataAccessType, request.FinValidite, request.IsSansLimitationDate, request.ExportLimit, request.CenterLimit);
        }
#endif
        public override async Task<TelbeZa.RPC.RetourDateTimeNullableProto> SetEndEvaluationDateUser(TelbeZa.RPC.UserIdProto request, Grpc.Core.ServerCallContext context)
        {
            return await Task.FromResult(persistanceLicence.SetEndEvaluationDateUser(request.ToDto()).ToRetourDateTimeNullableProto());
        }
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourListProjectDTOProto> GetProjectsByAccount(TelbeZa.RPC.AccountIdProto request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.GetProjectsByAccount(request.AccountId);
        }
#endif
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourInfoCompteDTOProto> GetCompteByNom(TelbeZa.RPC.NomCompteProto request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.GetCompteByNom(request.NomCompte);
        }
#endif
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourListExtensionDTOProto> GetExtensions(TelbeZa.RPC.NomProjetProto request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.GetExtensions(request.NomProjet);
        }
#endif
        public override async Task<TelbeZa.RPC.RetourListExtensionDTOProto> GetExtensionsInsideActifByClientId(TelbeZa.RPC.GetExtensionsInsideActifByClientIdRequest request, Grpc.Core.ServerCallContext context)
        {
            // The client id and secret are passed to the persistence layer as received. Any lookup
            // of the active extensions depends on that layer matching them.
            return await Task.FromResult(persistanceLicence.GetExtensionsInsideActifByClientId(request.ClientId).ToRetourListExtensionDTOProto());
        }
        public override async Task<TelbeZa.RPC.RetourStringProto> GetNomCompte(TelbeZa.RPC.Empty request, Grpc.Core.ServerCallContext context)
        {
            return await Task.FromResult(persistanceLicence.GetNomCompte().ToProto());
        }
        public override async Task<TelbeZa.RPC.RetourListeCompteDTOProto> GetComptes(TelbeZa.RPC.Empty request, Grpc.Core.ServerCallContext context)
        {
            return await Task.FromResult(persistanceLicence.GetComptes().ToRetourListCompteDTOProto());
        }
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourAvecErreurProto> ModifierMotDePasse(TelbeZa.RPC.ModifierMotDePasseRequest request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.ModifierMotDePasse(request.Id, request.MotDePasse);
        }
#endif
        public override async Task<TelbeZa.RPC.RetourConfigurationProxyProto> GetConfigurationProxy(TelbeZa.RPC.Empty request, Grpc.Core.ServerCallContext context)
        {
            return await Task.FromResult(persistanceLicence.GetConfigurationProxy().ToRetourConfigurationProxyProto());
        }
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourListUserLicenceDTOProto> GetUsersToReleaseByAccountLicenseType(TelbeZa.RPC.GetUsersToReleaseByAccountLicenseTypeRequest request, Grpc.Core.ServerCallContext context)
        {
            // ExtensionInsteadOfCenterLicense is forwarded next to LicenseType. The caller's flag,
            // not this method, decides which kind of licence the release query targets.
            return await persistanceLicence.GetUsersToReleaseByAccountLicenseType(request.LicenseType, request.AccountId, request.CurrentUserUpdateId, request.ExtensionInsteadOfCenterLicense);
        }
#endif
        /// <summary>
        /// The client id is generated by the persistence call and returned in the reply. Calling
        /// this again may produce a new id, so callers should keep the first result.
        /// </summary>
        public override async Task<TelbeZa.RPC.RetourStringProto> GenererEtGetClientIdEmbedded(TelbeZa.RPC.IdCompteProjectRequest request, Grpc.Core.ServerCallContext context)
        {
            return await Task.FromResult(persistanceLicence.GenererEtGetClientIdEmbedded(request.CompteId.ToDto(), request.NomProjet.ToDto()).ToProto());
        }
#if DOUBLON
        /// <summary>
        /// A secret is generated for an existing ClientId. That id normally comes from
        /// GenererEtGetClientIdEmbedded for the same account and project.
        /// </summary>
        public override async Task<TelbeZa.RPC.RetourStringProto> GenererEtGetClientSecretEmbedded(TelbeZa.RPC.GenererEtGetClientSecretEmbeddedRequest request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.GenererEtGetClientSecretEmbedded(request.IdAccount, request.IdProject, request.ClientId);
        }
#endif
        public override async Task<TelbeZa.RPC.RetourBoolProto> GetIsAutoriserIframeCenter(TelbeZa.RPC.Empty request, Grpc.Core.ServerCallContext context)
        {
            return await Task.FromResult(persistanceLicence.GetIsAutoriserIframeCenter().ToProto());
        }
        public override async Task<TelbeZa.RPC.RetourAvecErreurProto> SetIsAutoriserIframeCenter(TelbeZa.RPC.SetIsAutoriserIframeCenterRequest request, Grpc.Core.ServerCallContext context)
        {
            return await Task.FromResult(persistanceLicence.SetIsAutoriserIframeCenter(request.Value).ToProto());
        }
        public override async Task<TelbeZa.RPC.RetourInfoCompteDTOProto> GetCompteByLogin(TelbeZa.RPC.GetCompteByLoginRequest request, Grpc.Core.ServerCallContext context)
        {
            return await Task.FromResult(persistanceLicence.GetCompteByLogin(request.NomCompte.ToDto(), request.Login).ToRetourCompteDTOProto());
        }
        public override async Task<TelbeZa.RPC.RetourExtensionDTOProto> AjouterExtension(TelbeZa.RPC.AjouterExtensionPersistanceLicenceRequest request, Grpc.Core.ServerCallContext context)
        {
            // Eleven positional arguments, including the API key and its validity window. Keep
            // this order identical to the persistence signature, because several of them share a
            // type.
            return await Task.FromResult(persistanceLicence.AjouterExtension(request.CleProduit, request.CleLicence, request.Commentaire, request.NomProjet.ToDto(), request.NomServeur, request.Version).ToProto());
        }
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourAvecErreurProto> ModifierExtensions(TelbeZa.RPC.ListExtensionDTOProto request, Grpc.Core.ServerCallContext context)
        {
            // Like GetLicencesByIds, the repeated DTOs are copied into a List. Whether an empty
            // list does nothing or is an error is decided by the persistence layer.
            return await persistanceLicence.ModifierExtensions(request.Values.ToList());
        }
#endif
        public override async Task<TelbeZa.RPC.RetourAvecErreurProto> SupprimerExtensions(TelbeZa.RPC.ListExtensionDTOProto request, Grpc.Core.ServerCallContext context)
        {
            return await Task.FromResult(persistanceLicence.SupprimerExtensions(((System.Collections.Generic.IEnumerable<MyIdentity.BI.DTO.ExtensionDTO>)request.Extension.ToObjet()).ToList()).ToProto());
        }
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourBoolProto> HasExtensionActive(TelbeZa.RPC.CompteIdProto request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.HasExtensionActive(request.IdCompte);
        }
#endif
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourBoolProto> TestSerialServer(TelbeZa.RPC.TestSerialServerRequest request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.TestSerialServer(request.AccountId, request.AccessKey);
        }
#endif
#if DOUBLON
        /// <summary>
        /// Sets or clears the pending manual publication flag together with its key for one account
        /// name. GetIsPublicationManuelleEnAttente, GetClePublicationManuelleEnAttente and
        /// UnsetPublicationManuelleEnAttente read or reset the same state.
        /// </summary>
        public override async Task<TelbeZa.RPC.RetourAvecErreurProto> SetPublicationManuelleEnAttente(TelbeZa.RPC.SetPublicationManuelleEnAttenteRequest request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.SetPublicationManuelleEnAttente(request.NomCompte, request.IsEnAttente, request.Cle);
        }
#endif
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourBoolProto> GetIsPublicationManuelleEnAttente(TelbeZa.RPC.NomCompteProto request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.GetIsPublicationManuelleEnAttente(request.NomCompte);
        }
#endif
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourStringProto> GetClePublicationManuelleEnAttente(TelbeZa.RPC.NomCompteProto request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.GetClePublicationManuelleEnAttente(request.NomCompte);
        }
#endif
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourAvecErreurProto> UnsetPublicationManuelleEnAttente(TelbeZa.RPC.NomCompteProto request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.UnsetPublicationManuelleEnAttente(request.NomCompte);
        }
#endif
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourCompteSystemeDTOProto> GetCompteSystemeById(TelbeZa.RPC.CompteIdProto request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.GetCompteSystemeById(request.IdCompte);
        }
#endif
#if DOUBLON
        /// <summary>
        /// The parameter is named empty rather than request, unlike the other methods. It carries
        /// no data and only satisfies the generated base signature.
        /// </summary>
        public override async Task<TelbeZa.RPC.RetourAvecErreurProto> PurgerUserGroupInvalides(TelbeZa.RPC.Empty empty, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.PurgerUserGroupInvalides();
        }
#endif
#if DOUBLON
        public override async Task<TelbeZa.RPC.RetourInfoCompteDTOProto> GetCompteLightById(TelbeZa.RPC.CompteIdProto request, Grpc.Core.ServerCallContext context)
        {
            return await persistanceLicence.GetCompteLightById(request.IdCompte);
        }
#endif
    }
}
