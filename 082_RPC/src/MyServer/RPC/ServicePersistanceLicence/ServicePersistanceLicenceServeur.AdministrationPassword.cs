namespace MyServer.RPC.ServicePersistanceLicence
{
    #region using

    using System.Linq;
    using System.Threading.Tasks;
    using TelbeZa.RPC;
    using static TelbeZa.RPC.PersistanceLicenceService;

    #endregion

    /// <summary>
    /// Classe de service serveur web service.
    /// </summary>
    public sealed partial class ServicePersistanceLicenceServeur : PersistanceLicenceServiceBase
    {
#if DOUBLON
        /// <summary>
        /// Ajoute un compte dans la base.
        /// </summary>
        /// <param name="request"> Valeur de la requête. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Informations du compte. </returns>
        public override async Task<RetourInfoCompteDTOProto> AjouterCompteAsync(AjouterCompteAsyncRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // Every field of the request is forwarded positionally, and several are strings (Nom,
            // Description, Url, Uid, Provider, CodePays, AccessToken, Mail). Their order must
            // match the service signature, or values will land in the wrong parameters without a
            // compile error. The awaited result is wrapped in an already completed task and
            // awaited again, so the object returned is exactly the one the service produced.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.AjouterCompteAsync(request.Nom, request.Description, request.Bi, request.Url, request.Uid, request.Provider, request.CodePays, request.AccessToken, request.IndUseEmbedded, request.Mail, request.IdCompteAdmin, requete: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Get la liste des catégories persos crées dans
        ///  Synchro_licenses ou indirectements tous les groupes.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Liste des catégories persos crées. </returns>
        public override async Task<RetourListeCategorieDTOProto> GetCategoriesDuCompte(CompteIdProto request, global::Grpc.Core.ServerCallContext context)
        {
            // Only IdCompte is taken from the request. The full request is passed as well under
            // the named argument, so the service can read any other field it needs.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.GetCategoriesDuCompte(request.IdCompte, request: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Met à jours les catégories et les groupes systemes.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Si succès, True. </returns>
        public override async Task<RetourBoolProto> MettreAJourCategoriesEtGroupesSystemes(MettreAJourCategoriesEtGroupesSystemesRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // IdCompteAdmin is the only field taken out explicitly. An unset value arrives as the
            // protobuf default of zero, not null.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.MettreAJourCategoriesEtGroupesSystemesAsync(request.IdCompteAdmin, request: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Ajoute des utilisateurs dans un compte.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Informations d'ajout. </returns>
        public override async Task<AjouterUtilisateursAsyncResponse> AjouterUtilisateursAsync(ListeUserDTOProto request, global::Grpc.Core.ServerCallContext context)
        {
            // The user list and account name are forwarded together. An empty user list arrives as
            // an empty repeated field, not null.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.AjouterUtilisateursAsync(request.ListUtilisateur, request.NomCompte, request: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Supprime les utilisateurs dont les ids sont passés en paramètre.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Si Succès, True. </returns>
        public override async Task<RetourAvecErreurProto> SupprimerUtilisateursAsync(ListeIntProto request, global::Grpc.Core.ServerCallContext context)
        {
            // The repeated id field is copied to a List before the call. An empty request produces
            // an empty list, and how that is handled is left to the service.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.SupprimerUtilisateursAsync(request.NumList.ToList(), requete: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Supprime les utilisateurs inactifs du compte.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> La liste des ids utilisateurs inactifs. </returns>
        public override async Task<RetourListIntProto> SupprimerUtilisateursInactifsAsync(CompteIdProto request, global::Grpc.Core.ServerCallContext context)
        {
            // The account id is forwarded on its own. An unset IdCompte in the message arrives as
            // zero.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.SupprimerUtilisateursInactifsAsync(request.IdCompte, request: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Modifie le compte en fonction des infos données en paramètre.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Retour de la requête si Success. </returns>
        public override async Task<RetourAvecErreurProto> ModifierCompte(InfoCompteDTOProto request, global::Grpc.Core.ServerCallContext context)
        {
            // The same message is passed twice, once as the account data to apply and once as the
            // request. IdCompte and IdCompteAdmin are also taken out of it explicitly, so the
            // target account and the acting administrator both come from the caller's message.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.ModifierCompteAsync(request, request.IdCompte, request.IdCompteAdmin, request: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Ajoute un groupe dans un compte.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Retour de la requête si Success. </returns>
        public override async Task<RetourIntProto> AjouterGroupe(AjouterGroupeRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // The arguments are positional and many share a type, such as the period dates, ids
            // and booleans. Reordering the service parameters would compile but swap values.
            // IdModuleLicence is copied to a List; an empty repeated field becomes an empty list,
            // not null.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.AjouterGroupeAsync(request.NomGroupe, request.IdCompte, request.DebutPeriode, request.FinPeriode, request.Nombre, request.IsIllimite, request.IsSystem, request.RenouvellementAuto, request.VersionLicence, request.IdTypeLicence,
            request.IdModeLicence, request.IdTagGroupe, request.IdTagMachine, request.TailleGroupe, request.IsArchiver,
            request.IdModuleLicence.ToList(),
                    requete: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Retire le groupe dont l'id est passé en paramètre de son compte.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Retour de la requête si Success. </returns>
        public override async Task<RetourAvecErreurProto> RetirerGroupe(GroupeIdProto request, global::Grpc.Core.ServerCallContext context)
        {
            // The group id and account id are both passed, so the service receives the account the
            // group is removed from, not just the group.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.RetirerGroupeAsync(request.IdGroupe, request.IdCompte, requete: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Modifie la licence du groupe dont l'id est passé en paramètre.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Si succès; True. </returns>
        public override async Task<RetourAvecErreurProto> ModifierLicenceGroupe(ModifierLicenceGroupeRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // The collection expression copies the repeated module ids into a new list, so the
            // service never holds the live protobuf collection. The three trailing flags
            // (IsMajeure, IsModifierTypelicence, IsModifierModelicense) are positional booleans,
            // so their order must match the service signature exactly.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.ModifierLicenceGroupeAsync(request.IdGroupe, request.DebutPeriode, request.FinPeriode, request.Nombre, request.IsIllimite, request.RenouvellementAuto, request.VersionLicence, request.IdTypeLicence,
  request.IdModeLicence, request.IdTagGroupe, request.IdTagMachine, request.IdCompteAdmin, request.TailleGroupe, request.IsArchiver,
           [.. request.IdModuleLicence], request.IsMajeure, request.IsModifierTypelicence, request.IsModifierModelicense, request: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Modifie l'état d'utilisateur licenciés (bloqué ou non).
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Si succès, True. </returns>
        public override async Task<RetourAvecErreurProto> BloquerUtilisateur(BloquerUtilisateurRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // IndBloque carries the target state, blocked or not, so the same call both blocks and
            // unblocks.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.BloquerUtilisateurAsync(request.IdUserLicence, request.IndBloque, request.IdCompteAdmin, requete: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Modifie l'état d'actif ou non d'un utilisateur.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Si succès, True. </returns>
        public override async Task<RetourAvecErreurProto> ModifierIsActifUtilisateur(ModifierIsActifUtilisateurRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // IsActif carries the target state, so one call can both activate and deactivate a
            // user.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.ModifierIsActifUtilisateurAsync(request.IdCompte, request.IdUtilisateur, request.IsActif, request.IdCompteAdmin, requete: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Modifie le nom d'un groupe.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Si succès, True. </returns>
        public override async Task<RetourAvecErreurProto> ModifierNomGroupe(ModifierNomGroupeRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // The new name is forwarded as received. An empty string is passed through rather than
            // rejected here.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.ModifierNomGroupeAsync(request.IdGroupe, request.Nom, request.IdCompteAdmin, requete: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Supprimer compte,groupe,collaborateurs.
        /// </summary>
        /// <param name="request"> Request. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Résultat de la suppression. </returns>
        public override async Task<RetourAvecErreurProto> SupprimerCompteAsync(InfoCompteDTOProto request, global::Grpc.Core.ServerCallContext context)
        {
            // Only IdCompte is read from the account message; every other field in it is left for
            // the service to read from the request.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.SupprimerCompteAsync(request.IdCompte, requete: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Supprimer les sessions licences à une date donnée.
        /// </summary>
        /// <param name="request"> La requête. </param>
        /// <param name="context"> Le contexte du serveur. </param>
        /// <returns> Le RetourAvecErreurProto du service. </returns>
        public override async Task<RetourAvecErreurProto> SupprimerSessionLicence(SupprimerSessionLicenceRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // Unlike the other calls, this one forwards no request object, only the individual
            // fields in positional order. Every argument is positional, so adding, removing or
            // reordering a parameter in the service signature will silently misalign values of the
            // same type. For example, many of these are strings, such as Ville, Rue and
            // CodePostal, and they would swap without a compile error.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.SupprimerSessionLicence(
                                         request.DebutActivite,
                                         request.Categorie,
                                         request.CanauxClient,
                                         request.TailleEcran,
                                         request.HostId,
                                         request.KernelAdress,
                                         request.IdUser,
                                         request.PackId,
                                         request.CompteId,
                                         request.ProjetId,
                                         request.OsUtilisateur,
                                         request.Architecture,
                                         request.TypeConnexionDb,
                                         request.ServeurDb,
                                         request.NomBdDonnees,
                                         request.AccedeeDonnee,
                                         request.VersionTortavia,
                                         request.VersionBD,
                                         request.TypeFactory,
                                         request.Latitude,
                                         request.Longitude,
                                         request.PaysCarte,
                                         request.Ville,
                                         request.Rue,
                                         request.CodePostal,
                                         request.Adresse,
                                         request.Compagnie,
                                         request.Departement,
                                         request.Titre,
                                         request.NomUtilisateur,
                                         request.Prenom,
                                         request.Email,
                                         request.TelephoneFixe,
                                         request.Gsm,
                                         request.Fax,
                                         request.Nom,
                                         request.NombreTentative
                                         ));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Récupère les ids des licences actives.
        /// </summary>
        /// <param name="request"> Requête vide. </param>
        /// <param name="context"> Contexte. </param>
        /// <returns> Liste des ids des licences actives. </returns>
        public override async Task<RetourListStringProto> GetIdLicencesActives(Empty request, global::Grpc.Core.ServerCallContext context)
        {
            // The request is empty, so nothing from the client is forwarded. The result depends
            // only on server-side state.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.GetIdLicencesActivesAsync());
        }
#endif

#if DOUBLON
        /// <summary>
        /// Sync Licenses Version from Persistance to Administration.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Résultat de la synchronisation. </returns>
        public override async Task<RetourAvecErreurProto> SyncLicensesVersionAsync(SyncLicensesVersionAsyncRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // The whole request is forwarded without picking out fields, so any field added to the
            // message reaches the service with no change here.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.SyncLicensesVersionAsync(request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Active la licence embedded d'un groupe du compte.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Informations de la licence embedded. </returns>
        public override async Task<RetourEmbeddedLicenceDTOProto> ActiverEmbedded(GroupeIdProto request, global::Grpc.Core.ServerCallContext context)
        {
            // Both ids are passed, so the service receives the account the group belongs to
            // alongside the group.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.ActiverEmbeddedAsync(request.IdGroupe, request.IdCompte, requete: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Modifier le group affecté d'un licencieux.
        /// </summary>
        /// <param name="request"> Request. </param>
        /// <param name="context"> Context. </param>
        /// <returns> Résultat. </returns>
        public override async Task<RetourAvecErreurProto> ModifierAffectationGroupeEmbedded(ModifierAffectationGroupeEmbeddedRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // The licence user, target group, account and acting administrator are passed
            // positionally. Four ids of the same kind make their order significant.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.ModifierAffectationGroupeEmbeddedAsync(request.IdLicenceInternalUser, request.IdGroupe, request.IdCompte, request.IdCompteAdmin, requete: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Mettre à jour les Embedded Licence.
        /// </summary>
        /// <param name="request"> request. </param>
        /// <param name="context"> contexte. </param>
        /// <returns> Liste des licences embedded. </returns>
        public override async Task<RetourListEmbeddedLicenceDTOProto> MettreAJourLicencesEmbedded(MettreAJourLicencesEmbeddedRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // The three update values are forwarded alongside the account and acting administrator
            // ids, so the service receives both the changes and who made them.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.MettreAJourLicencesEmbeddedAsync(request.IdGroupeUpdate, request.IdLicenceUpdate, request.IsAvailableUpdate, request.IdCompte, request.IdCompteAdmin, request: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Set la date de fin d'évaluation des UserLicence embedded.
        /// </summary>
        /// <param name="request">Requête. </param>
        /// <param name="context">Context. </param>
        /// <returns>La date de fin de tous les Embedded Lilence user du compte. </returns>
        public override async Task<RetourDateTimeProto> SetDateFinEvaluationEmbedded(CompteIdProto request, global::Grpc.Core.ServerCallContext context)
        {
            // Only the account id is needed. The reply carries the end-of-evaluation date that the
            // service sets.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.SetDateFinEvaluationEmbedded(request.IdCompte, requete: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Obtenir la date d'expiration des licences embedded.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte. </param>
        /// <returns> La date de fin d'évaluation, si elle existe. </returns>
        public override async Task<RetourDateTimeNullableProto> GetDateFinEvaluationEmbedded(CompteIdProto request, global::Grpc.Core.ServerCallContext context)
        {
            // The reply type is nullable, so an account with no evaluation end date is a normal
            // outcome rather than an error.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.GetDateFinEvaluationEmbedded(request.IdCompte, requete: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Obtenir les différents licences linked du groupe.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte. </param>
        /// <returns> Le nombre de licences. </returns>
        public override async Task<RetourNombreLicenceEmbeddedProto> GetNombreLicencesEmbedded(CompteIdProto request, global::Grpc.Core.ServerCallContext context)
        {
            // Only the account id is forwarded. The count comes back in a dedicated reply message.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.GetNombreLicencesEmbedded(request.IdCompte, requete: request));
        }
#endif

        /// <summary>
        /// Get le password de la connexion administration server.
        /// </summary>
        /// <param name="request"> Requête vide. </param>
        /// <param name="context"> Contexte du serveur. </param>
        /// <returns> Le password. </returns>
        public override async Task<RetourStringProto> GetPasswordAdministrationServeur(Empty request, global::Grpc.Core.ServerCallContext context)
        {
            // No client input is forwarded. The value returned comes entirely from the service and
            // is sent back in the reply as is.
            return await Task.FromResult(MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(persistanceLicence.GetPasswordAdministrationServeur()));
        }

#if DOUBLON
        /// <summary>
        /// Obtenir les projets non informer auprès du serveur de license embedded.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte. </param>
        /// <returns>Liste des projets. </returns>
        public override async Task<RetourListProjectDTOProto> GetProjectsWithoutAccount(Empty request, global::Grpc.Core.ServerCallContext context)
        {
            // The request is empty, so the list returned depends only on what the service finds on
            // the server side.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.GetProjectsWithoutAccount());
        }
#endif

#if DOUBLON
        /// <summary>
        /// Donner un id compte embedded aux projets.
        /// </summary>
        /// <param name="request"> requête. </param>
        /// <param name="context"> context. </param>
        /// <returns> Message de retout. </returns>
        public override async Task<RetourStringProto> SetIdCompteAProjet(IdCompteProjectRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // The protobuf map is turned into a plain dictionary before the call. A protobuf map
            // field cannot hold duplicate keys, so ToDictionary cannot fail on a repeated project
            // name. An empty map gives an empty dictionary, which is still passed through.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.SetIdCompteAProjet(request.ListNomProjetAIdCompte.ToDictionary(), request: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Met à jour la configuration du proxy.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte du serveur. </param>
        /// <returns> Retourne un ErreurDto. </returns>
        public override async Task<RetourAvecErreurProto> SetConfigurationProxy(ConfigurationProxyProto request, global::Grpc.Core.ServerCallContext context)
        {
            // The proxy credentials are forwarded exactly as received. This layer applies no
            // checks, so empty strings reach the service unchanged.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.SetConfigurationProxy(
                request.IdServerEmbedded,
                request.UrlProxy,
                request.Username,
                request.Password,
                request: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Modifier source.
        /// </summary>
        /// <param name="request"> request. </param>
        /// <param name="context"> context. </param>
        /// <returns> RetourAvecErreurProto. </returns>
        public override async Task<RetourAvecErreurProto> ModifierSource(ProjectDTOProto request, global::Grpc.Core.ServerCallContext context)
        {
            // The service result is returned directly without the completed task wrapper the other
            // methods use. The reply is the same object either way.
            return (await MyServeurLogique.Instance.Session.PersistanceLicenceService.ModifierSource(request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Get la liste des utilisateurs éligibles à une licence.
        /// </summary>
        /// <param name="request"> request. </param>
        /// <param name="context"> context. </param>
        /// <returns> RetourListUserLicenceDTOProto. </returns>
        public override async Task<RetourListUserLicenceDTOProto> GetUsersCompteEligiblesAdmin(CompteIdProto request, global::Grpc.Core.ServerCallContext context)
        {
            // Here the request is passed positionally as the second argument rather than by name.
            // This only works while the service keeps it in that position.
            return (await MyServeurLogique.Instance.Session.PersistanceLicenceService.GetUsersCompteEligiblesAdmin(request.IdCompte, request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Récupère le chemin d'un projet.
        /// </summary>
        /// <param name="request"> request. </param>
        /// <param name="context"> context. </param>
        /// <returns> Le chemin du projet. </returns>
        public override async Task<RetourStringProto> GetCheminDuProjet(GetCheminDuProjetRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // The service returns a wrapper rather than a proto message, so this method builds the
            // reply itself. The wrapper's RetourErreur goes into Erreur and its Retour goes into
            // RetourSuccess. If either wrapper property is renamed or changes type, this mapping
            // has to change with it.
            var retour = await MyServeurLogique.Instance.Session.PersistanceLicenceService.GetCheminDuProjet(request.NomServeurEmbedded, request.IdCompte, request.IdProjet, request.IdCompteAdmin, request: request);
            // Both fields are copied. The client can then tell a failure (Erreur set) from a
            // successful path, and both reach it in the same RetourStringProto shape.
            var proto = new RetourStringProto()
            {
                Erreur = retour.RetourErreur,
                RetourSuccess = retour.Retour,
            };
            return proto;
        }
#endif

#if DOUBLON
        /// <summary>
        /// Get la liste des utilisateurs d'un compte.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context">Contexte serveur. </param>
        /// <returns>Utilisaturs. </returns>
        public override async Task<RetourListUserLicenceDTOProto> GetUtilisateursDuCompte(CompteIdProto request, global::Grpc.Core.ServerCallContext context)
        {
            // The account id is the only input taken out explicitly.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.GetUtilisateursDuCompte(request.IdCompte, requete: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Importer la liste des utilisateurs persistance licence dans la base.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Détails du server. </param>
        /// <returns> Nbr operation. </returns>
        public override async Task<RetourStringProto> ImporterUtilisateursPersistanceLicence(ImporterUtilisateursPersistanceLicenceRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // Only RetourSuccess is filled here, from the string the service returns. Erreur keeps
            // its protobuf default, so a caller cannot read an error from this reply unless the
            // service encodes one in the returned string.
            return new RetourStringProto() { RetourSuccess = await MyServeurLogique.Instance.Session.PersistanceLicenceService.ImporterUtilisateursPersistanceLicence(request) };
        }
#endif

#if DOUBLON
        /// <summary>
        /// Update group name.
        /// </summary>
        /// <param name="request"> requete. </param>
        /// <param name="context"> context. </param>
        /// <returns> RetourAvecErreurProto. </returns>
        public override async Task<RetourAvecErreurProto> UpdateGroupName(UpdateGroupNameRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // The group id and new name are forwarded, with the request passed positionally as the
            // third argument.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.UpdateGroupName(request.IdLicenceGroup, request.NomGroup, request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Récupérer la secret d'une account.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> La secret. </returns>
        public override async Task<RetourStringProto> GetClientSecretEmbedded(IdCompteProjectRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // The service method called here is GetClientSecretAccount, although the RPC is named
            // GetClientSecretEmbedded. Both the account id and project name are forwarded.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.GetClientSecretAccount(request.IdCompte, request.NomProjet, request: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Get les informations d'un user by Id.
        /// </summary>
        /// <param name="request">Request. </param>
        /// <param name="context">Contexte.</param>
        /// <returns>Null ou bien les information du user.</returns>
        public override async Task<UserLicenceDTOProtoResponse> GetUserById(UserIdProto request, global::Grpc.Core.ServerCallContext context)
        {
            // The documented return can be null when no user matches the id.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.GetUserById(request.Id, requete: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Récupérer nom Compte By Id.
        /// </summary>
        /// <param name="request"> Request. </param>
        /// <param name="context"> Context. </param>
        /// <returns> Retour. </returns>
        public override async Task<RetourStringProto> GetNomCompteById(CompteIdProto request, global::Grpc.Core.ServerCallContext context)
        {
            // Only the account id is forwarded. The reply carries the account name.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.GetNomCompteById(request.IdCompte, requete: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Get Users + groupes d'un compte.
        /// </summary>
        /// <param name="request"> Request. </param>
        /// <param name="context"> Context. </param>
        /// <returns> Users + Groupe Id. </returns>
        public override async Task<GetUsersEtGroupesDuCompteResponse> GetUsersEtGroupesDuCompte(CompteIdProto request, global::Grpc.Core.ServerCallContext context)
        {
            // A single account id yields both its users and its groups in one reply.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.GetUsersEtGroupesDuCompte(
                request.IdCompte,
                request: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Récupérer l'information d'un account.
        /// </summary>
        /// <param name="request"> Request. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Informations d'un account. </returns>
        public override async Task<RetourInfoAccountEmbeddedProto> GetAccountEmbedded(GetAccountEmbeddedRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // Two different ids are forwarded, IdAccount and IdCompte. They are separate fields
            // and must not be swapped.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.GetAccountEmbedded(request.IdAccount, request.IdCompte, request: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Récupérer le nombre d'accès autorisé au embedded d'un utilisateur.
        /// </summary>
        /// <param name="request"> Requête. </param>
        /// <param name="context"> Contexte. </param>
        /// <returns> Nombre d'accès. </returns>
        public override async Task<RetourNombreAccesAutorisedEmbeddedProto> GetAccesEmbeddedAutorised(AccountIdProto request, global::Grpc.Core.ServerCallContext context)
        {
            // Only IdAccount is forwarded, taken from an AccountIdProto rather than a
            // CompteIdProto.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.GetAccesEmbeddedAutorised(request.IdAccount, requete: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Récupérer les informations générales d'un projet pour les affiché ds le formulaire d'ajout d'emmbedded.
        /// </summary>
        /// <param name="request"> Request. </param>
        /// <param name="context"> Contexte serveur. </param>
        /// <returns> Informations de projets. </returns>
        public override async Task<RetourInfoProjetEmbeddedProto> GetProjetEmbedded(GetProjetEmbeddedRequest request, global::Grpc.Core.ServerCallContext context)
        {
            // The project id and account id are forwarded together with the request.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.GetProjetEmbedded(request.IdProjet, request.IdCompte,request: request));
        }
#endif

#if DOUBLON
        /// <summary>
        /// Get Id compte By project.
        /// </summary>
        /// <param name="request"> Request. </param>
        /// <param name="context"> Context. </param>
        /// <returns> Id compte. </returns>
        public override async Task<RetourInfoCompteDTOProto> GetCompteByProjet(NomProjetProto request, global::Grpc.Core.ServerCallContext context)
        {
            // The lookup is by project name rather than by id.
            return await Task.FromResult(await MyServeurLogique.Instance.Session.PersistanceLicenceService.GetCompteByProjet(request.NomProjet, requete: request));
        }
#endif
    }
}
