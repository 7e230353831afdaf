/*
 * Exposes the licence persistence contract over gRPC. Most methods wrap their arguments into
 * protobuf request or id messages through the converter helpers, make one blocking call on the
 * generated client, and pass the reply to a converter that yields a RetourAvecErreur result. The
 * only state is the client, built once from the caller's channel, and calls need no particular
 * order. Methods returning Task run their call synchronously and wrap the finished result with
 * Task.FromResult, so the task is already complete on return. Two methods read a oneof reply
 * directly, and two others answer success locally with no call at all.
 */
using System;
using System.Threading.Tasks;
using Grpc.Net.Client;
using MyException.FW.Classe;
using MyIdentity.BI;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;
using MyIdentity.BI.Service.Proxy;
using MyIdentity.RPC.Server.Converters;
using MyIdentity.Service.Converters;
using MyIdentity.Server.ServicePersistanceLicence;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Service.Converters;
using MyKernel.RPC.Client;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using MyCore.FW.Helper;
using System.Collections.Generic;
using MyCore.FW.Classe;

namespace MyIdentity.RPC.Server
{
    /// <summary>
    /// The client is the only state this class holds. Concurrent use therefore depends only on the
    /// gRPC channel and generated client, which the gRPC library allows to be shared across
    /// threads.
    /// </summary>
    public sealed class ServicePersistanceLicenceGRPC : IPersistanceLicenceSimple, IDisposable
    {
        /// <summary>
        /// This generated stub is bound to the constructor's channel, and every remote method in
        /// the class goes through it.
        /// </summary>
        private readonly PersistanceLicenceService.PersistanceLicenceServiceClient client;

        /// <summary>
        /// The caller creates the channel and keeps it alive. This class never disposes it, so the
        /// channel must outlive every use of the instance.
        /// </summary>
        public ServicePersistanceLicenceGRPC(GrpcChannel channel)
        {
            client = new PersistanceLicenceService.PersistanceLicenceServiceClient(channel);
        }

        public RetourAvecErreur<UserLicenceDTO> GetUserByCompteLogin(string compte, string login)
        {
            // Both strings are copied into a request message. Generated protobuf string setters
            // throw ArgumentNullException on null, so a null compte or login fails here before any
            // call is made.
            return ConvertersMyUtilisateurLicenceHelper.ToRetourUserLicenceDTO(client.GetUserByCompteLogin(new GetUserByCompteLoginRequest()
            {
                Compte = compte,
                Login = login
            }));
        }

        public Task<RetourAvecErreur> ModifierUtilisateurAsync(int idUser, UserDTO user)
        {
            // Despite the async name, the unary stub runs to completion on the calling thread, and
            // Task.FromResult then wraps the converted reply, so awaiting it never yields. The int
            // id goes through ToUserIdProto, the same wrapping used wherever a user id is sent.
            return Task.FromResult(ConverterIdentityHelper.ToRetour(client.ModifierUtilisateurAsync(new ModifierUtilisateurAsyncRequest()
            {
                UserId = ConverterPersistanceLicence.ToUserIdProto(idUser),
                User = ConverterPersistanceLicence.ToProto(user)
            })));
        }

        public RetourAvecErreur<UserLicenceDTO> AjouterUtilisateur(UserDTO user)
        {
            // The DTO converts straight into the request message with no extra wrapper. The reply
            // is read by the same helper as the lookups that return one user.
            return ConvertersMyUtilisateurLicenceHelper.ToRetourUserLicenceDTO(client.AjouterUtilisateur(ConverterPersistanceLicence.ToProto(user)));
        }

        public RetourAvecErreur<List<GroupeLicenceDTO>> GetGroupsADByAccountId(int accountId)
        {
            // The account id travels in its own message built by ToAccountIdProto. That type is
            // separate from the compte, user and groupe id messages, so each kind of id has to go
            // through its matching converter to compile.
            return ConverterPersistanceLicence.ToRetourListGroupeLicenceDTO(client.GetGroupsADByAccountId(ConverterPersistanceLicence.ToAccountIdProto(accountId)));
        }

        public RetourAvecErreur<List<GroupeLicenceDTO>> GetGroupsByUserId(int userId)
        {
            // This call has the same shape as GetGroupsADByAccountId, but the id is wrapped as a
            // user id and a different stub is called. The same list converter reads both replies.
            return ConverterPersistanceLicence.ToRetourListGroupeLicenceDTO(client.GetGroupsByUserId(ConverterPersistanceLicence.ToUserIdProto(userId)));
        }

        public RetourAvecErreur AjouterRetirerGroupeUtilisateur(int idUser, int idGroupe, bool valeur)
        {
            // Both wrapped ids and the flag go in one request, so this membership change takes a
            // single call. The flag is copied unchanged into Valeur.
            return ConverterIdentityHelper.ToRetour(client.AjouterRetirerGroupeUtilisateur(new AjouterRetirerGroupeUtilisateurRequest()
            {
                UserId = ConverterPersistanceLicence.ToUserIdProto(idUser),
                GroupeId = ConverterPersistanceLicence.ToGroupeIdProto(idGroupe),
                Valeur = valeur
            }));
        }

        public RetourAvecErreur<UserLicenceDTO> GetUserAndGroupById(int idUser)
        {
            // Returns a single user through the same converter as GetUserById and
            // GetUserByCompteLogin; only the stub called differs.
            return ConvertersMyUtilisateurLicenceHelper.ToRetourUserLicenceDTO(client.GetUserAndGroupById(ConverterPersistanceLicence.ToUserIdProto(idUser)));
        }

        public RetourAvecErreur<string> GetKeyAccount(int idAccount)
        {
            // Scalar replies such as this string go through ConverterKernelHelper.ToRetour. The
            // overload is chosen by the reply type, and the bool and int replies elsewhere use the
            // same name.
            return ConverterKernelHelper.ToRetour(client.GetKeyAccount(ConverterPersistanceLicence.ToAccountIdProto(idAccount)));
        }

        public RetourAvecErreur<bool> GetIsNFR()
        {
            // Calls with no argument send a new Empty message each time, because the generated
            // stub needs a request object.
            return ConverterKernelHelper.ToRetour(client.GetIsNFR(new Empty()));
        }

        public RetourAvecErreur<List<AuthLicenceDTO>> GetLicencesByIdUser(int id)
        {
            // The licence list is read by the authentication helper, the same family that converts
            // a licence in ModifierLicence.
            return ConverterAuthentificationHelper.ToRetourListAuthLicenceDTO(client.GetLicencesByIdUser(ConverterPersistanceLicence.ToUserIdProto(id)));
        }

        public RetourAvecErreur<List<LicenceProErreurDTO>> GetLicencesByIds(List<string> ids)
        {
            // The collection initializer adds every element of ids to the repeated field. A
            // protobuf repeated field rejects a null list, or a null string inside it, with
            // ArgumentNullException.
            return ConverterPersistanceLicence.ToRetourListLicenceProErreurDTO(client.GetLicencesByIds(new ListeStringProto() { Liste = { ids } }));
        }

        public RetourAvecErreur<bool> HasGroupUser(int userId)
        {
            // The boolean result comes back through the kernel ToRetour overload for bool replies.
            return ConverterKernelHelper.ToRetour(client.HasGroupUser(ConverterPersistanceLicence.ToUserIdProto(userId)));
        }

        public Task<RetourAvecErreur<bool>> AjouterSessionLicenceAsync(int userId, string machine, string netBios, string session, bool isTSE)
        {
            // Five values go into one request: the user id is wrapped and the other four are
            // copied as they are. As with the other Task methods, the call has finished before the
            // task exists, so an RPC failure is thrown from this method rather than stored in the
            // task.
            return Task.FromResult(ConverterKernelHelper.ToRetour(client.AjouterSessionLicenceAsync(new AjouterSessionLicenceAsyncRequest()
            {
                UserId = ConverterPersistanceLicence.ToUserIdProto(userId),
                Machine = machine,
                NetBios = netBios,
                Session = session,
                IsTSE = isTSE
            })));
        }

        public Task<RetourAvecErreur<Version>> GetVersionServeur()
        {
            // The version is read by a dedicated converter, ToRetourVersion, instead of the
            // generic ToRetour overloads.
            return Task.FromResult(ConverterIdentityHelper.ToRetourVersion(client.GetVersionServeur(new Empty())));
        }

        public Task<RetourAvecErreur> ModifierLicence(AuthLicenceDTO licence)
        {
            // The licence DTO converts with the authentication helper's ToProto before the
            // blocking call, and the result is then wrapped as a completed task.
            return Task.FromResult(ConverterIdentityHelper.ToRetour(client.ModifierLicence(ConverterAuthentificationHelper.ToProto(licence))));
        }

        public RetourAvecErreur<DateTime?> SetEndEvaluationDateUser(int userId)
        {
            // The reply is read as a nullable date, so a successful result can still carry no
            // date.
            return ConverterIdentityHelper.ToRetourDateTimeNullable(client.SetEndEvaluationDateUser(ConverterPersistanceLicence.ToUserIdProto(userId)));
        }

        public RetourAvecErreur<List<ProjectDTO>> GetProjectsByAccount(int idAccount)
        {
            // This method, GetProjectsWithoutAccount and GetProjects all read their project lists
            // through ToRetourListProjectDTO.
            return ConverterKernelHelper.ToRetourListProjectDTO(client.GetProjectsByAccount(ConverterPersistanceLicence.ToAccountIdProto(idAccount)));
        }

        public RetourAvecErreur<CompteDTO> GetCompteByNom(string nomCompte)
        {
            // The name is wrapped by ToNomCompteProto. GetCompteByLogin, GetCompteLightById and
            // AjouterCompteAsync reuse the same ToRetourCompteDTO converter.
            return ConverterPersistanceLicence.ToRetourCompteDTO(client.GetCompteByNom(ConverterPersistanceLicence.ToNomCompteProto(nomCompte)));
        }

        public RetourAvecErreur<List<ExtensionDTO>> GetExtensions(string nomProjet)
        {
            // The project name is wrapped by ToNomProjetProto, and the extension list is read by
            // the serial proto helper.
            return ConverterSerialProtoHelper.ToRetourListExtensionDTO(client.GetExtensions(ConverterPersistanceLicence.ToNomProjetProto(nomProjet)));
        }

        public RetourAvecErreur<List<ExtensionDTO>> GetExtensionsInsideActifByClientId(string clientId)
        {
            // Unlike GetExtensions, this method puts a client id into a dedicated request message
            // as a plain string, and it shares the same list converter.
            return ConverterSerialProtoHelper.ToRetourListExtensionDTO(client.GetExtensionsInsideActifByClientId(new GetExtensionsInsideActifByClientIdRequest()
            {
                ClientId = clientId
            }));
        }

        public RetourAvecErreur<bool> HasExtensionActive(int idCompte)
        {
            // The compte id is wrapped with ToCompteIdProto, which is separate from the account id
            // message used by GetKeyAccount.
            return ConverterKernelHelper.ToRetour(client.HasExtensionActive(ConverterPersistanceLicence.ToCompteIdProto(idCompte)));
        }

        public RetourAvecErreur<string> GetNomCompte()
        {
            // This call sends an empty request and reads a single string reply.
            return ConverterKernelHelper.ToRetour(client.GetNomCompte(new Empty()));
        }

        public RetourAvecErreur<List<CompteDTO>> GetComptes()
        {
            // The whole account list comes back in one reply and is converted by
            // ToRetourListCompteDTO.
            return ConverterPersistanceLicence.ToRetourListCompteDTO(client.GetComptes(new Empty()));
        }

        public RetourAvecErreur ModifierMotDePasse(int idCompte, string login, string password)
        {
            // Login and password are copied into the request unchanged; this class does no hashing
            // or encoding on them.
            return ConverterIdentityHelper.ToRetour(client.ModifierMotDePasse(new ModifierMotDePasseRequest()
            {
                CompteId = ConverterPersistanceLicence.ToCompteIdProto(idCompte),
                Login = login,
                Password = password
            }));
        }

        public RetourAvecErreur<ConfigurationProxy> GetConfigurationProxy()
        {
            // The proxy configuration is read by its own converter and returned as a
            // ConfigurationProxy result.
            return ConverterPersistanceLicence.ToRetourConfigurationProxy(client.GetConfigurationProxy(new Empty()));
        }

        public RetourAvecErreur<List<UserLicenceDTO>> GetUsersToReleaseByAccountLicenseType(int idCompte, EnumLicence typeLicence)
        {
            // Because the result is a list, this call resolves to the ToRetourUserLicenceDTO
            // overload for the list reply type, not the single-user one. Both enum and id are
            // converted before the call.
            return ConvertersMyUtilisateurLicenceHelper.ToRetourUserLicenceDTO(client.GetUsersToReleaseByAccountLicenseType(new GetUsersToReleaseByAccountLicenseTypeRequest()
            {
                CompteId = ConverterPersistanceLicence.ToCompteIdProto(idCompte),
                Type = ConverterLicenceHelper.ToProto(typeLicence)
            }));
        }

        public RetourAvecErreur<string> GenererEtGetClientIdEmbedded(int idCompte, string nomProjet)
        {
            // This method shares IdCompteProjectRequest with SetIdCompteAProjet and
            // GetClientSecretEmbedded; only the stub called and the meaning of the reply differ.
            return ConverterKernelHelper.ToRetour(client.GenererEtGetClientIdEmbedded(new IdCompteProjectRequest()
            {
                CompteId = ConverterPersistanceLicence.ToCompteIdProto(idCompte),
                NomProjet = ConverterPersistanceLicence.ToNomProjetProto(nomProjet)
            }));
        }

        public RetourAvecErreur<string> GenererEtGetClientSecretEmbedded(int idCompte, string nomProjet, bool isReinitialiser)
        {
            // The extra IsReinitialiser flag is the reason this call has its own request type
            // instead of using IdCompteProjectRequest.
            return ConverterKernelHelper.ToRetour(client.GenererEtGetClientSecretEmbedded(new GenererEtGetClientSecretEmbeddedRequest()
            {
                CompteId = ConverterPersistanceLicence.ToCompteIdProto(idCompte),
                NomProjet = ConverterPersistanceLicence.ToNomProjetProto(nomProjet),
                IsReinitialiser = isReinitialiser
            }));
        }

        public RetourAvecErreur<bool> GetIsAutoriserIframeCenter()
        {
            return ConverterKernelHelper.ToRetour(client.GetIsAutoriserIframeCenter(new Empty()));
        }

        public RetourAvecErreur SetIsAutoriserIframeCenter(bool value)
        {
            // The getter above sends Empty, while the setter wraps its bool in a dedicated request
            // message.
            return ConverterIdentityHelper.ToRetour(client.SetIsAutoriserIframeCenter(new SetIsAutoriserIframeCenterRequest()
            {
                Value = value
            }));
        }

        public RetourAvecErreur<CompteDTO> GetCompteByLogin(string nomCompte, string login)
        {
            // The account name is wrapped while the login stays a plain string field, and the same
            // single-compte converter reads the reply.
            return ConverterPersistanceLicence.ToRetourCompteDTO(client.GetCompteByLogin(new GetCompteByLoginRequest()
            {
                NomCompte = ConverterPersistanceLicence.ToNomCompteProto(nomCompte),
                Login = login
            }));
        }

        public RetourAvecErreur<ExtensionDTO> AjouterExtension(string cleProduit, string cleLicence, string commentaire, string nomProjet, string nomServeur, string version)
        {
            // The six strings are copied field by field, and only nomProjet is wrapped. The
            // parameter order differs from the field order, so each value is matched to its field
            // by name, not by position.
            return ConverterSerialProtoHelper.ToRetour(client.AjouterExtension(new AjouterExtensionPersistanceLicenceRequest()
            {
                CleProduit = cleProduit,
                CleLicence = cleLicence,
                NomProjet = ConverterPersistanceLicence.ToNomProjetProto(nomProjet),
                NomServeur = nomServeur,
                Commentaire = commentaire,
                Version = version
            }));
        }

        public RetourAvecErreur ModifierExtensions(IEnumerable<ExtensionDTO> extensions)
        {
            // ModifierExtensions and SupprimerExtensions build the same list message and differ
            // only in the stub they call. ToProto converts the whole sequence, which the
            // initializer then adds to Extension.
            return ConverterIdentityHelper.ToRetour(client.ModifierExtensions(new ListExtensionDTOProto()
            {
                Extension = { ConverterSerialProtoHelper.ToProto(extensions) }
            }));
        }

        public RetourAvecErreur SupprimerExtensions(List<ExtensionDTO> extensions)
        {
            return ConverterIdentityHelper.ToRetour(client.SupprimerExtensions(new ListExtensionDTOProto()
            {
                Extension = { ConverterSerialProtoHelper.ToProto(extensions) }
            }));
        }

        public RetourAvecErreur<bool> TestSerialServer(string numeroServeurLocal)
        {
            // The local server number is sent as a plain string, and the bool reply is read by the
            // kernel converter.
            return ConverterKernelHelper.ToRetour(client.TestSerialServer(new TestSerialServerRequest()
            {
                NumeroServeurLocal = numeroServeurLocal
            }));
        }

        public RetourAvecErreur SetPublicationManuelleEnAttente(string nomCompte, string cleActivation)
        {
            // This setter pairs with the GetIs, GetCle and Unset calls below, all keyed by the
            // wrapped account name.
            return ConverterIdentityHelper.ToRetour(client.SetPublicationManuelleEnAttente(new SetPublicationManuelleEnAttenteRequest()
            {
                NomCompte = ConverterPersistanceLicence.ToNomCompteProto(nomCompte),
                CleActivation = cleActivation
            }));
        }

        public RetourAvecErreur<bool> GetIsPublicationManuelleEnAttente(string nomCompte)
        {
            return ConverterKernelHelper.ToRetour(client.GetIsPublicationManuelleEnAttente(ConverterPersistanceLicence.ToNomCompteProto(nomCompte)));
        }

        public RetourAvecErreur<string> GetClePublicationManuelleEnAttente(string nomCompte)
        {
            return ConverterKernelHelper.ToRetour(client.GetClePublicationManuelleEnAttente(ConverterPersistanceLicence.ToNomCompteProto(nomCompte)));
        }

        public RetourAvecErreur UnsetPublicationManuelleEnAttente(string nomCompte)
        {
            return ConverterIdentityHelper.ToRetour(client.UnsetPublicationManuelleEnAttente(ConverterPersistanceLicence.ToNomCompteProto(nomCompte)));
        }

        public RetourAvecErreur<CompteSystemeDTO> GetCompteSystemeById(int idCompte)
        {
            // The compte system DTO has its own converter, separate from the CompteDTO ones used
            // by the other account lookups.
            return ConverterPersistanceLicence.ToRetourCompteSystemeDTO(client.GetCompteSystemeById(ConverterPersistanceLicence.ToCompteIdProto(idCompte)));
        }

        public RetourAvecErreur<CompteDTO> GetCompteLightById(int idCompte)
        {
            // The reply is read by the same ToRetourCompteDTO as GetCompteByNom.
            return ConverterPersistanceLicence.ToRetourCompteDTO(client.GetCompteLightById(ConverterPersistanceLicence.ToCompteIdProto(idCompte)));
        }

        public Task<RetourAvecErreur<CompteDTO>> AjouterCompteAsync(string cleLicence, string nomCompte, EnumEditionProduit edition, IConfigurationIdentityProvider configurationIdentityProvider, bool isSynchroAuto)
        {
            // Three helper families convert the inputs: the persistence helper wraps the name, the
            // identity helper maps the edition, and the identity-provider helper converts the
            // configuration object. All conversions run before the blocking call.
            return Task.FromResult(ConverterPersistanceLicence.ToRetourCompteDTO(client.AjouterCompteAsync(new AjouterCompteAsyncRequest()
            {
                CleLicence = cleLicence,
                NomCompte = ConverterPersistanceLicence.ToNomCompteProto(nomCompte),
                Edition = ConverterIdentityHelper.ToProto(edition),
                ConfigurationIdentityProvider = ConverterIdentityProviderHelper.ToProto(configurationIdentityProvider),
                IsSynchroAuto = isSynchroAuto
            })));
        }

        public RetourAvecErreur<List<CategorieDTO>> GetCategoriesDuCompte(int idCompte)
        {
            // The category list is read by ToRetourListCategorieDTO for the wrapped compte id.
            return ConverterPersistanceLicence.ToRetourListCategorieDTO(client.GetCategoriesDuCompte(ConverterPersistanceLicence.ToCompteIdProto(idCompte)));
        }

        public RetourAvecErreur<bool> MettreAJourCategoriesEtGroupesSystemes(int idCompte, List<CategorieDTO> categories)
        {
            // The categories travel inside a nested ListeCategorieDTOProto assigned to Categories,
            // and the bool reply uses the kernel ToRetour.
            return ConverterKernelHelper.ToRetour(client.MettreAJourCategoriesEtGroupesSystemes(new MettreAJourCategoriesEtGroupesSystemesRequest()
            {
                CompteId = ConverterPersistanceLicence.ToCompteIdProto(idCompte),
                Categories = new ListeCategorieDTOProto() { Liste = { ConverterPersistanceLicence.ToProto(categories) } }
            }));
        }

        public Task<List<RetourAvecErreur<UserLicenceDTO>>> AjouterUtilisateursAsync(IEnumerable<UserDTO> users)
        {
            // This collects one result per reply item, so callers match outcomes user by user. No
            // RetourAvecErreur wraps the list as a whole.
            List<RetourAvecErreur<UserLicenceDTO>> lst = new List<RetourAvecErreur<UserLicenceDTO>>();

            // The whole batch of users is sent in one RPC, and the reply's Liste is walked with
            // EnumerableHelper.ForEach.
            EnumerableHelper.ForEach(client.AjouterUtilisateursAsync(new ListeUserDTOProto()
            {
                Liste = { ConverterPersistanceLicence.ToProto(users) }
            }).Liste,
            item =>
            {
                lst.Add(ConvertersMyUtilisateurLicenceHelper.ToRetourUserLicenceDTO(item));
            });

            // The list is complete at this point, so the returned task is already finished.
            return Task.FromResult(lst);
        }

        public Task<RetourAvecErreur> SupprimerUtilisateursAsync(IEnumerable<int> idUserToDelete)
        {
            // The ids are added to the repeated int field directly, because ints need no
            // conversion.
            return Task.FromResult(ConverterIdentityHelper.ToRetour(client.SupprimerUtilisateursAsync(new ListeIntProto()
            {
                Liste = { idUserToDelete }
            })));
        }

        public Task<RetourAvecErreur<List<int>>> SupprimerUtilisateursInactifsAsync(int idCompte)
        {
            // The reply is a list of ints, read by ToRetourListInt.
            return Task.FromResult(ConverterKernelHelper.ToRetourListInt(client.SupprimerUtilisateursInactifsAsync(ConverterPersistanceLicence.ToCompteIdProto(idCompte))));
        }

        public Task<RetourAvecErreur> ModifierCompte(CompteDTO compte)
        {
            // The compte DTO is converted by the persistence ToProto overload chosen for
            // CompteDTO.
            return Task.FromResult(ConverterIdentityHelper.ToRetour(client.ModifierCompte(ConverterPersistanceLicence.ToProto(compte))));
        }

        public RetourAvecErreur<int> AjouterGroupe(string nomGroupe, string sid, int idCompte)
        {
            // The new group's int comes back through the kernel ToRetour overload for int replies.
            return ConverterKernelHelper.ToRetour(client.AjouterGroupe(new AjouterGroupeRequest()
            {
                NomGroupe = nomGroupe,
                CompteId = ConverterPersistanceLicence.ToCompteIdProto(idCompte),
                Sid = sid
            }));
        }

        public RetourAvecErreur RetirerGroupe(int idGroupe)
        {
            // Only the wrapped group id is sent.
            return ConverterIdentityHelper.ToRetour(client.RetirerGroupe(ConverterPersistanceLicence.ToGroupeIdProto(idGroupe)));
        }

        public RetourAvecErreur ModifierLicenceGroupe(int idCompte, int idGroupe, EnumLicence type, bool isLocatif, bool isAjout, EnumInside inside, string cleEditeurInside)
        {
            // Seven values go into the request. Both enums map through
            // ConverterLicenceHelper.ToProto, with the overload chosen by enum type, and the two
            // ids use their own wrappers.
            return ConverterIdentityHelper.ToRetour(client.ModifierLicenceGroupe(new ModifierLicenceGroupeRequest()
            {
                CleEditeurInside = cleEditeurInside,
                CompteId = ConverterPersistanceLicence.ToCompteIdProto(idCompte),
                GroupeId = ConverterPersistanceLicence.ToGroupeIdProto(idGroupe),
                Inside = ConverterLicenceHelper.ToProto(inside),
                IsLocatif = isLocatif,
                IsAjout = isAjout,
                Type = ConverterLicenceHelper.ToProto(type)
            }));
        }

        public RetourAvecErreur BloquerUtilisateur(int idUser, bool valeur)
        {
            // The flag is copied into Valeur next to the wrapped user id.
            return ConverterIdentityHelper.ToRetour(client.BloquerUtilisateur(new BloquerUtilisateurRequest()
            {
                UserId = ConverterPersistanceLicence.ToUserIdProto(idUser),
                Valeur = valeur
            }));
        }

        public RetourAvecErreur ModifierIsActifUtilisateur(int idUser, bool isActif)
        {
            // This request has the same shape as the blocking one above, with IsActif as the
            // boolean field.
            return ConverterIdentityHelper.ToRetour(client.ModifierIsActifUtilisateur(new ModifierIsActifUtilisateurRequest()
            {
                UserId = ConverterPersistanceLicence.ToUserIdProto(idUser),
                IsActif = isActif
            }));
        }

        public RetourAvecErreur ModifierNomGroupe(int idGroupe, string nom)
        {
            return ConverterIdentityHelper.ToRetour(client.ModifierNomGroupe(new ModifierNomGroupeRequest()
            {
                GroupeId = ConverterPersistanceLicence.ToGroupeIdProto(idGroupe),
                Nom = nom
            }));
        }

        public Task<RetourAvecErreur> SupprimerCompteAsync(CompteDTO compte)
        {
            // The compte DTO converts through the same ToProto as ModifierCompte and is sent
            // whole.
            return Task.FromResult(ConverterIdentityHelper.ToRetour(client.SupprimerCompteAsync(ConverterPersistanceLicence.ToProto(compte))));
        }

        public Task<RetourAvecErreur> SupprimerSessionLicence(int userId, string machine, string session, bool isTSE)
        {
            // Unlike AjouterSessionLicenceAsync, this request has no NetBios value; the other four
            // fields are filled the same way.
            return Task.FromResult(ConverterIdentityHelper.ToRetour(client.SupprimerSessionLicence(new SupprimerSessionLicenceRequest()
            {
                UserId = ConverterPersistanceLicence.ToUserIdProto(userId),
                Machine = machine,
                Session = session,
                IsTSE = isTSE
            })));
        }

        public Task<RetourAvecErreur<List<string>>> GetIdLicencesActives()
        {
            // The reply is a list of strings, read by ToRetourListeString.
            return Task.FromResult(ConverterKernelHelper.ToRetourListeString(client.GetIdLicencesActives(new Empty())));
        }

        public Task<RetourAvecErreur> SyncLicensesVersionAsync(string versionComplete)
        {
            // The version string is copied as is into its request message.
            return Task.FromResult(ConverterIdentityHelper.ToRetour(client.SyncLicensesVersionAsync(new SyncLicensesVersionAsyncRequest()
            {
                VersionComplete = versionComplete
            })));
        }

        public RetourAvecErreur<EmbeddedLicenceDTO> ActiverEmbedded(int idGroupe)
        {
            // The wrapped group id is the only input, and ToRetourAvecErreurCompteDTO turns the
            // reply into an EmbeddedLicenceDTO result.
            return ConverterPersistanceLicence.ToRetourAvecErreurCompteDTO(client.ActiverEmbedded(ConverterPersistanceLicence.ToGroupeIdProto(idGroupe)));
        }

        /// <summary>
        /// The ids are set inside a new nested list message through a collection initializer.
        /// </summary>
        public RetourAvecErreur ModifierAffectationGroupeEmbedded(List<int> idsEmbeddeds, int idGroupe, bool isAjouter)
        {
            // The group id and flag sit beside the nested id list in one request, so the whole set
            // of ids is handled in a single call.
            return ConverterIdentityHelper.ToRetour(client.ModifierAffectationGroupeEmbedded(new ModifierAffectationGroupeEmbeddedRequest()
            {
                GroupeId = ConverterPersistanceLicence.ToGroupeIdProto(idGroupe),
                IsAjouter = isAjouter,
                IdsEmbeddeds = new ListeIntProto() { Liste = { idsEmbeddeds } }
            }));
        }

        public RetourAvecErreur<List<EmbeddedLicenceDTO>> MettreAJourLicencesEmbedded(SortieTraitementLicence sortie, int idCompte)
        {
            // The SortieTraitementLicence object converts through the persistence ToProto overload
            // for that type, and the embedded licence list is read back.
            return ConverterPersistanceLicence.ToRetourListEmbeddedLicenceDTO(client.MettreAJourLicencesEmbedded(new MettreAJourLicencesEmbeddedRequest()
            {
                Sortie = ConverterPersistanceLicence.ToProto(sortie),
                CompteId = ConverterPersistanceLicence.ToCompteIdProto(idCompte)
            }));
        }

        public RetourAvecErreur<DateTime> SetDateFinEvaluationEmbedded(int idCompte)
        {
            // This setter returns a non-nullable date through ToRetourDateTime.
            return ConverterKernelHelper.ToRetourDateTime(client.SetDateFinEvaluationEmbedded(ConverterPersistanceLicence.ToCompteIdProto(idCompte)));
        }

        public RetourAvecErreur<DateTime?> GetDateFinEvaluationEmbedded(int idCompte)
        {
            // This getter returns a nullable date, while the setter above returns a non-nullable
            // one.
            return ConverterIdentityHelper.ToRetourDateTimeNullable(client.GetDateFinEvaluationEmbedded(ConverterPersistanceLicence.ToCompteIdProto(idCompte)));
        }

        public RetourAvecErreur<NombreLicenceEmbedded> GetNombreLicencesEmbedded(int idCompte)
        {
            // The embedded licence counts are read by their own converter.
            return ConverterPersistanceLicence.ToRetourNombreLicenceEmbedded(client.GetNombreLicencesEmbedded(ConverterPersistanceLicence.ToCompteIdProto(idCompte)));
        }

        public RetourAvecErreur<string> GetPasswordAdministrationServeur()
        {
            // The string is returned as the server sends it; nothing here decrypts it.
            return ConverterKernelHelper.ToRetour(client.GetPasswordAdministrationServeur(new Empty()));
        }

        public RetourAvecErreur<List<ProjectDTO>> GetProjectsWithoutAccount()
        {
            // This call has the same conversion path as GetProjects, but calls a different stub.
            return ConverterKernelHelper.ToRetourListProjectDTO(client.GetProjectsWithoutAccount(new Empty()));
        }

        public RetourAvecErreur<string> SetIdCompteAProjet(int idCompte, string nomProjet)
        {
            // It uses the same request as GenererEtGetClientIdEmbedded, but the string reply comes
            // from SetIdCompteAProjet.
            return ConverterKernelHelper.ToRetour(client.SetIdCompteAProjet(new IdCompteProjectRequest()
            {
                CompteId = ConverterPersistanceLicence.ToCompteIdProto(idCompte),
                NomProjet = ConverterPersistanceLicence.ToNomProjetProto(nomProjet)
            }));
        }

        public RetourAvecErreur SetConfigurationProxy(ConfigurationProxy configurationProxy)
        {
            // The proxy configuration converts through the persistence ToProto, which mirrors
            // GetConfigurationProxy.
            return ConverterIdentityHelper.ToRetour(client.SetConfigurationProxy(ConverterPersistanceLicence.ToProto(configurationProxy)));
        }

        public RetourAvecErreur ModifierSource(ProjectDTO projet)
        {
            // The project converts with the kernel ToProto, as in EnregistrerSource, but only a
            // status is returned.
            return ConverterIdentityHelper.ToRetour(client.ModifierSource(ConverterKernelHelper.ToProto(projet)));
        }

        public RetourAvecErreur<List<UserLicenceDTO>> GetUsersCompteEligiblesAdmin(int idCompte)
        {
            // The list overload of the user-licence converter reads the reply, as in
            // GetUtilisateursDuCompte.
            return ConvertersMyUtilisateurLicenceHelper.ToRetourUserLicenceDTO(client.GetUsersCompteEligiblesAdmin(ConverterPersistanceLicence.ToCompteIdProto(idCompte)));
        }

        public RetourAvecErreur<string> GetCheminDuProjet(string nomProjet)
        {
            // The project name is wrapped inside a dedicated request message, not sent as a bare
            // NomProjetProto.
            return ConverterKernelHelper.ToRetour(client.GetCheminDuProjet(new GetCheminDuProjetRequest()
            {
                NomProjet = ConverterPersistanceLicence.ToNomProjetProto(nomProjet)
            }));
        }

        public RetourAvecErreur<List<UserLicenceDTO>> GetUtilisateursDuCompte(int idCompte)
        {
            // This is the same conversion path as GetUsersCompteEligiblesAdmin, with a different
            // stub.
            return ConvertersMyUtilisateurLicenceHelper.ToRetourUserLicenceDTO(client.GetUtilisateursDuCompte(ConverterPersistanceLicence.ToCompteIdProto(idCompte)));
        }

        public Task<RetourAvecErreur<string>> ImporterUtilisateurs(List<UserDTO> users, bool isMettreAJourExistants)
        {
            // The stub called is ImporterUtilisateursPersistanceLicence, and the users travel
            // inside a nested ListeUserDTOProto next to the update flag.
            return Task.FromResult(ConverterKernelHelper.ToRetour(client.ImporterUtilisateursPersistanceLicence(new ImporterUtilisateursPersistanceLicenceRequest()
            {
                Liste = new ListeUserDTOProto() { Liste = { ConverterPersistanceLicence.ToProto(users) } },
                IsMettreAJourExistants = isMettreAJourExistants
            })));
        }

        public RetourAvecErreur UpdateGroupName(string idGroup, string newName)
        {
            // Unlike ModifierNomGroupe, this method copies the group id as a string instead of
            // wrapping an int with ToGroupeIdProto.
            return ConverterIdentityHelper.ToRetour(client.UpdateGroupName(new UpdateGroupNameRequest()
            {
                GroupeId = idGroup,
                NouveauNom = newName
            }));
        }

        public RetourAvecErreur<string> GetClientSecretEmbedded(int idCompte, string nomProjet)
        {
            // This call uses the same request as GenererEtGetClientSecretEmbedded, but without the
            // reinitialise flag.
            return ConverterKernelHelper.ToRetour(client.GetClientSecretEmbedded(new IdCompteProjectRequest()
            {
                CompteId = ConverterPersistanceLicence.ToCompteIdProto(idCompte),
                NomProjet = ConverterPersistanceLicence.ToNomProjetProto(nomProjet)
            }));
        }

        public RetourAvecErreur<UserLicenceDTO> GetUserById(int idUser)
        {
            // A single user comes back through the single-user converter overload.
            return ConvertersMyUtilisateurLicenceHelper.ToRetourUserLicenceDTO(client.GetUserById(ConverterPersistanceLicence.ToUserIdProto(idUser)));
        }

        public RetourAvecErreur<string> GetNomCompteById(int idCompte)
        {
            // The account name comes back as a string through the kernel ToRetour.
            return ConverterKernelHelper.ToRetour(client.GetNomCompteById(ConverterPersistanceLicence.ToCompteIdProto(idCompte)));
        }

        public RetourAvecErreur<(List<UserLicenceDTO> usersLicence, List<GroupeLicenceDTO> groupsLicence)> GetUsersEtGroupesDuCompte(int idCompte)
        {
            // The reply is a oneof, and this method reads it directly instead of passing it to a
            // converter.
            GetUsersEtGroupesDuCompteResponse response12 = client.GetUsersEtGroupesDuCompte(ConverterPersistanceLicence.ToCompteIdProto(idCompte));

            // The local is declared without element names. Tuple names are not part of type
            // identity, so it still returns as the named tuple.
            RetourAvecErreur<(List<UserLicenceDTO>, List<GroupeLicenceDTO>)> retour; 
            // RetourCase tells which field the server set: the error or the tuple of users and
            // groups.
            switch (response12.RetourCase)
            {
                case GetUsersEtGroupesDuCompteResponse.RetourOneofCase.Erreur:
                    // The error branch builds a failed result through the generic ToRetour, typed
                    // to the tuple.
                    retour = ConverterIdentityHelper.ToRetour<(List<UserLicenceDTO>, List<GroupeLicenceDTO>)>(response12.Erreur);
                    break;
                case GetUsersEtGroupesDuCompteResponse.RetourOneofCase.TupleUserGroupLicence:
                    // ToDto converts the tuple message into both lists at once.
                    retour = ConverterPersistanceLicence.ToDto(response12.TupleUserGroupLicence);
                    break;
                default:
                    // This is reached for the None case, when the server set neither field, and it
                    // throws InterneException instead of returning.
                    throw new InterneException(c.da(1030442702));
            }

            return retour;
        }

        public RetourAvecErreur<InfoAccountEmbedded> GetAccountEmbedded(string clientId)
        {
            // The client id goes into its own request message as a plain string.
            return ConverterPersistanceLicence.ToRetourInfoAccountEmbedded(client.GetAccountEmbedded(new GetAccountEmbeddedRequest() { ClientId = clientId }));
        }

        public RetourAvecErreur<NombreAccesAutorisedEmbedded> GetAccesEmbeddedAutorised(int idAccount)
        {
            // The account id is wrapped by ToAccountIdProto, and the allowed access count is read
            // by its own converter.
            return ConverterPersistanceLicence.ToRetourNombreAccesAutorisedEmbedded(client.GetAccesEmbeddedAutorised(ConverterPersistanceLicence.ToAccountIdProto(idAccount)));
        }

        public RetourAvecErreur<InfoProjetEmbedded> GetProjetEmbedded(string clientId)
        {
            // Same shape as GetAccountEmbedded, but the reply holds project information.
            return ConverterPersistanceLicence.ToRetourInfoProjetEmbedded(client.GetProjetEmbedded(new GetProjetEmbeddedRequest() { ClientId = clientId }));
        }

        public RetourAvecErreur<InfoCompteDTO> GetCompteByProjet(string nomProjet)
        {
            // The reply is read through the serial proto helper, unlike the other account lookups.
            return ConverterSerialProtoHelper.ToRetourInfoCompteDTOProto(client.GetCompteByProjet(ConverterPersistanceLicence.ToNomProjetProto(nomProjet)));
        }

        public RetourAvecErreur<List<ProjectDTO>> GetProjects()
        {
            // This call sends an empty request and uses the same list converter as
            // GetProjectsByAccount.
            return ConverterKernelHelper.ToRetourListProjectDTO(client.GetProjects(new Empty()));
        }

        public RetourAvecErreur<ProjectDTO> EnregistrerSource(ProjectDTO projet)
        {
            // The saved project comes back as a ProjectDTO through ToRetourProjectDTO, while
            // ModifierSource returns only a status.
            return ConverterKernelHelper.ToRetourProjectDTO(client.EnregistrerSource(ConverterKernelHelper.ToProto(projet)));
        }

        public RetourAvecErreur SupprimerSource(string nom)
        {
            // The source name goes in as a plain string, not a wrapped project name.
            return ConverterIdentityHelper.ToRetour(client.SupprimerSource(new SupprimerSourceRequest() { Nom = nom }));
        }

        public RetourAvecErreur AjouterProjets(List<ProjectDTO> projects)
        {
            // The converted projects are added to the repeated Projects field, so they all go in
            // one request.
            return ConverterIdentityHelper.ToRetour(client.AjouterProjets(new AjouterProjetsRequest() { Projects = { ConverterKernelHelper.ToProto(projects) } }));
        }

        public RetourAvecErreur<(List<UtilisateurLicenceMigration> userLicences, bool isNFR)> GetUtilisateurLicenceMigration(int idCompte)
        {
            GetUtilisateurLicenceMigrationResponse response = client.GetUtilisateurLicenceMigration(ConverterPersistanceLicence.ToCompteIdProto(idCompte));

            RetourAvecErreur<(List<UtilisateurLicenceMigration>, bool)> retour;
            // This uses the same oneof pattern as GetUsersEtGroupesDuCompte. The success case
            // carries the migration list and the NFR flag together.
            switch (response.RetourCase)
            {
                case GetUtilisateurLicenceMigrationResponse.RetourOneofCase.Erreur:
                    retour = ConverterIdentityHelper.ToRetour<(List<UtilisateurLicenceMigration>, bool)>(response.Erreur);
                    break;
                case GetUtilisateurLicenceMigrationResponse.RetourOneofCase.UtilisateurLicenceMigration:
                    retour = ConverterPersistanceLicence.ToDto(response.UtilisateurLicenceMigration);
                    break;
                default:
                    // This is reached when neither field of the oneof is set.
                    throw new InterneException(c.da(1030442702));
            }
            return retour;
        }

        public RetourAvecErreur EnregistrerUtilisateurLicenceMigred(IEnumerable<UtilisateurLicenceMigration> usersLicence)
        {
            // The sequence converts as a whole and is added to Liste.
            return ConverterIdentityHelper.ToRetour(client.EnregistrerUtilisateurLicenceMigred(new ListUtilisateurLicenceMigrationProto()
            {
                Liste = { ConverterPersistanceLicence.ToProto(usersLicence) }
            }));
        }

        public RetourAvecErreur<List<UserLicenceDTO>> GetUserAndGroupLicenceByAccountId(int idAccount)
        {
            // The reply is read by the list overload of the user-licence converter for the wrapped
            // account id.
            return ConvertersMyUtilisateurLicenceHelper.ToRetourUserLicenceDTO(client.GetUserAndGroupLicenceByAccountId(ConverterPersistanceLicence.ToAccountIdProto(idAccount)));
        }

        public RetourAvecErreur<string> GetSerialServer()
        {
            return ConverterKernelHelper.ToRetour(client.GetSerialServer(new Empty()));
        }

        public RetourAvecErreur<List<UserLicenceDTO>> GetUsersActif()
        {
            return ConvertersMyUtilisateurLicenceHelper.ToRetourUserLicenceDTO(client.GetUsersActif(new Empty()));
        }

        public RetourAvecErreur SynchroniserLicences(string cleLicence, List<string> idsLicenceToDelete, List<SortieAttributionLicence> affectation)
        {
            // IdsLicenceToDelete is assigned a message built by the kernel ToProto, while
            // Affectation is a repeated field filled by the initializer.
            return ConverterIdentityHelper.ToRetour(client.SynchroniserLicences(new SynchroniserLicencesRequest()
            {
                CleLicence = cleLicence,
                IdsLicenceToDelete = ConverterKernelHelper.ToProto(idsLicenceToDelete),
                Affectation = { ConverterPersistanceLicence.ToProto(affectation) }
            }));
        }

        public RetourAvecErreur<int> GetCountUsersActif()
        {
            return ConverterKernelHelper.ToRetour(client.GetCountUsersActif(new Empty()));
        }

        public RetourAvecErreur SetPasswordAdministrationServeur(string passwordCrypted)
        {
            // The value is sent as given, and this class does no encryption.
            return ConverterIdentityHelper.ToRetour(client.SetPasswordAdministrationServeur(new SetPasswordAdministrationServeurRequest()
            {
                PasswordCrypted = passwordCrypted
            }));
        }

        public RetourAvecErreur SetIsNFR(bool value)
        {
            // The setter wraps its bool in a request message, while GetIsNFR sends Empty.
            return ConverterIdentityHelper.ToRetour(client.SetIsNFR(new SetIsNFRRequest()
            {
                Value = value
            }));
        }

        public RetourAvecErreur InitialiserBase()
        {
            // This call sends an empty request and reads only a status.
            return ConverterIdentityHelper.ToRetour(client.InitialiserBase(new Empty()));
        }

        public RetourAvecErreur VerifierEtatBase()
        {
            // This overload is the one that contacts the server.
            return ConverterIdentityHelper.ToRetour(client.VerifierEtatBase(new Empty()));
        }

        public RetourAvecErreur VerifierEtatBase(string path)
        {
            // This overload answers success locally without contacting the server.
            return RetourAvecErreur.OperationReussie;
        }

        public RetourAvecErreur FermerConnexion()
        {
            // No connection state lives in this class, so success is returned directly, and the
            // channel stays with the caller.
            return RetourAvecErreur.OperationReussie;
        }

        public Task<RetourAvecErreur> ViderCacheProjetAsync(string nomProjet)
        {
            // This calls the async stub and blocks on ResponseAsync.Result until the reply
            // arrives. A failed call surfaces from Result as an AggregateException, and the
            // NomProjetProto is built inline with Nom instead of through ToNomProjetProto.
            return Task.FromResult(ConverterIdentityHelper.ToRetour(client.ViderCacheProjetAsync(new NomProjetProto() { Nom = nomProjet }).ResponseAsync.Result));
        }

        public RetourAvecErreur<MyOpenId> GetOpenId()
        {
            // The OpenId settings are read by their own converter.
            return ConverterPersistanceLicence.ToRetourOpenId(client.GetOpenId(new Empty()));
        }

        public RetourAvecErreur<UserLicenceDTO> GetUserBySid(string sid)
        {
            // The SID goes in as a plain string inside a dedicated request message.
            return ConvertersMyUtilisateurLicenceHelper.ToRetourUserLicenceDTO(client.GetUserBySid(new GetUserBySidRequest() { Sid = sid }));
        }

        public RetourAvecErreur PurgerAccountProjectNull()
        {
            // This sends an empty request and returns only a status, like the purge below it.
            return ConverterIdentityHelper.ToRetour(client.PurgerAccountProjectNull(new Empty()));
        }

        public RetourAvecErreur PurgerUserGroupInvalides()
        {
            return ConverterIdentityHelper.ToRetour(client.PurgerUserGroupInvalides(new Empty()));
        }

        public RetourAvecErreur Ping()
        {
            // An unreachable server shows up as an exception thrown by the stub, not as a returned
            // error.
            return ConverterIdentityHelper.ToRetour(client.Ping(new Empty()));
        }

        /// <summary>
        /// Releases nothing, because the generated client is not disposable and the channel belongs
        /// to the caller.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
