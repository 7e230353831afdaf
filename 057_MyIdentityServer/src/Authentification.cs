/*
 * Authenticates a login against an account's licence store and, when the account is tied to an
 * identity provider, against that provider, then returns the user's licences for the requesting
 * product. Authentifier drives the flow: it loads the account, checks the project limit, resolves
 * or creates the licence user through GetUtilisateurLicence, checks the password, syncs AD groups
 * and runs licence attribution with the licence key server, then filters licences, opens a session
 * and compares server versions. The result lands in the Jeton, InfoCompte and Licence properties,
 * which GetProjets and GetProjetsAsync read later, so those need a prior successful Authentifier.
 * Rented licences and extensions share one renewal routine that marks them expired, near expiry or
 * offline. Two static hooks, set once through the static Initialiser, log activity and decide
 * whether a licence is free, for every instance at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using MyIdentity.BI;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;
using MyIdentity.BI.Service.Proxy;
using MyIdentity.Server.MyEnum;
using MyIdentity.Server.ServicePersistanceLicence;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Abstraction.MyEnum;
using MyIdentityProvider.Service.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using ServiceSerialisation;

namespace MyIdentity.Server
{
    /// <summary>
    /// Each instance holds one sign-in's state, filled by Authentifier; the instance Initialiser()
    /// must run first so that _licenceKeyClient exists before licence attribution needs it.
    /// </summary>
    public sealed class Authentification : AuthentificationSimple, IAuthentificationSimple
    {
        #region Variables d'instances
        /// <summary>
        /// Shared by all instances; it stays null until the static Initialiser runs, and until then
        /// JournaliserActivite silently does nothing.
        /// </summary>
        private static Action<EnumTypeActivite, Jeton, string>? _journaliserActivite;
        /// <summary>
        /// Shared by all instances; while null, IsLicenceLibre treats every licence as free.
        /// </summary>
        private static Func<AuthUserDTO, Jeton, bool>? _isLicenceLibre;

        /// <summary>
        /// Created by Initialiser(); Authentifier uses it to read account info from the key server
        /// and to process licences, so Initialiser() has to run before Authentifier.
        /// </summary>
        private IAccountService _licenceKeyClient;
        /// <summary>
        /// Set only by Authentifier once the user's licences are resolved; GetProjets reads it
        /// together with Jeton and InfoCompte.
        /// </summary>
        private AuthUserDTO _licence;
        /// <summary>
        /// Set near the start of Authentifier, before most checks, so it keeps this attempt's value
        /// even when sign-in fails later.
        /// </summary>
        private Jeton _jeton;
        /// <summary>
        /// Set together with Jeton from the account lookup; VerifierMotDePasse relies on it for the
        /// account name.
        /// </summary>
        private InfoCompteDTO _infoCompte;
        #endregion

        public Authentification()
        {
        }

        /// <summary>
        /// Installs both hooks process-wide; a later call replaces them for every instance.
        /// </summary>
        public static void Initialiser(Action<EnumTypeActivite, Jeton, string> journaliserActivite, Func<AuthUserDTO, Jeton, bool> isLicenceLibre)
        {
            _journaliserActivite = journaliserActivite;
            _isLicenceLibre = isLicenceLibre;
        }

        private static void JournaliserActivite(EnumTypeActivite typeActivite, Jeton jeton, string detail)
        {
            _journaliserActivite?.Invoke(typeActivite, jeton, detail);
        }

        private static bool IsLicenceLibre(AuthUserDTO licence, Jeton jeton)
        {
            // With no hook installed the check passes, so Authentifier never reports
            // LicenceDejaUtilised in that case.
            if (_isLicenceLibre == null)
            {
                return true;
            }
            return _isLicenceLibre(licence, jeton);
        }
        #region Propriétés

        public AuthUserDTO Licence
        {
            get { return _licence; }
            private set { _licence = value; }
        }

        public Jeton Jeton
        {
            get { return _jeton; }
            private set { _jeton = value; }
        }

        public InfoCompteDTO InfoCompte
        {
            get { return _infoCompte; }
            private set { _infoCompte = value; }
        }
        #endregion

        #region Interface

        /// <summary>
        /// The base setup runs first; the licence key client is created only when it succeeded,
        /// otherwise the base result is returned and _licenceKeyClient stays unset.
        /// </summary>
        public override RetourAvecErreur Initialiser()
        {
            RetourAvecErreur retour = base.Initialiser();
            if (!retour.IsOperationReussie)
            {
                return retour;
            }
            _licenceKeyClient = LicenceKeyClientFactory.Create();
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// The token is not passed on; this overload does exactly what Initialiser() does.
        /// </summary>
        public RetourAvecErreur Initialiser(CancellationToken cancelToken)
        {
            return Initialiser();
        }

        /// <summary>
        /// Finds the licence user for a login in an account, refreshing it from the identity
        /// provider when needed. The tuple carries the user, an isCorrect flag that is true only
        /// when the user was built from provider data and is not yet stored, the licence error code
        /// and the provider's data. Failed results still carry the tuple with the error code, which
        /// Authentifier reads from Retour.
        /// </summary>
        private static RetourAvecErreur<(UserLicenceDTO? userLicenceDTO, bool isCorrect, EnumErreurLicence erreurLicence, InfoUtilisateurIdentityProvider? infoUtilisateurIdentityProvider)> GetUtilisateurLicence(InfoCompteDTO compte, string login, Jeton jeton, ServiceIdentityProviderClient clientService, IPersistanceLicenceSimple persistance)
        {
            // Elapsed time is written to the Authentification diagnostic journal under the cbi-
            // prefix in the finally block, on every exit path.
            Stopwatch chrono = new Stopwatch();
            chrono.Start();
            try
            {
                // The lookup is by account name and login; a failed lookup is not treated as an
                // error here but leads to the provider-based creation path further down.
                RetourAvecErreur<UserLicenceDTO> userResponse = persistance.GetUserByCompteLogin(compte.Nom, login);
                InfoUtilisateurIdentityProvider? infoUserIdentifyProvider = null;

                if (userResponse.TryGetRetour(out UserLicenceDTO userLicenceDTO))
                {
                    // The provider refresh happens only when the account has a provider, the user
                    // is flagged AD and the provider answers for the user's SID; otherwise the
                    // stored values are used unchanged.
                    if (compte.ConfigurationIdentityProvider.Type != EnumIdentityProviderType.Aucun && userLicenceDTO.IsAD
                        && clientService.GetInfoUtilisateurBySid(userLicenceDTO.Sid, false, true, true).TryGetRetour(out infoUserIdentifyProvider))
                    {
                        // Each `?.Equals(...) == false` test is true only for a non-null provider
                        // value that differs, so a null Nom, Prenom or Email on the provider side
                        // never counts as a change; Login is compared directly and IsActif by
                        // value.
                        if (infoUserIdentifyProvider.Nom?.Equals(userLicenceDTO.Nom, StringComparison.Ordinal) == false ||
                            infoUserIdentifyProvider.Prenom?.Equals(userLicenceDTO.Prenom, StringComparison.Ordinal) == false ||
                            infoUserIdentifyProvider.Login.Equals(userLicenceDTO.Login, StringComparison.Ordinal) == false ||
                            infoUserIdentifyProvider.Email?.Equals(userLicenceDTO.Email, StringComparison.Ordinal) == false ||
                            infoUserIdentifyProvider.IsActif != userLicenceDTO.IsActive)
                        {
                            // The DTO is overwritten in memory whatever the sync setting, so the
                            // lock and active checks below already see the provider's active state
                            // even when nothing is saved.
                            userLicenceDTO.Nom = infoUserIdentifyProvider.Nom;
                            userLicenceDTO.Prenom = infoUserIdentifyProvider.Prenom;
                            userLicenceDTO.Login = infoUserIdentifyProvider.Login;
                            userLicenceDTO.Email = infoUserIdentifyProvider.Email;
                            userLicenceDTO.IsActive = infoUserIdentifyProvider.IsActif;

                            // Only accounts with automatic sync write the refreshed values back to
                            // the store; a failed write ends the lookup with
                            // ErreurSynchronisation.
                            if (compte.IsSynchroAuto)
                            {
                                UserDTO userModifier = new UserDTO
                                {
                                    Prenom = userLicenceDTO.Prenom,
                                    Nom = userLicenceDTO.Nom,
                                    Email = userLicenceDTO.Email,
                                    Login = userLicenceDTO.Login,
                                    IsAD = userLicenceDTO.IsAD,
                                    Sid = userLicenceDTO.Sid,
                                    IsProjectCreator = userLicenceDTO.IsProjectCreator,
                                    IsActif = userLicenceDTO.IsActive,
                                };

                                // The async store update is run to completion synchronously
                                // through AsyncHelper.CallAndWait.
                                RetourAvecErreur retourUpdateUtilisateur = AsyncHelper.CallAndWait(() => persistance.ModifierUtilisateurAsync(userLicenceDTO.Id, userModifier));
                                if (!retourUpdateUtilisateur.IsOperationReussie)
                                {
                                    return retourUpdateUtilisateur.ToRetour<(UserLicenceDTO? userLicenceDTO, bool isCorrect, EnumErreurLicence erreurLicence, InfoUtilisateurIdentityProvider? infoUtilisateurIdentityProvider)>((null, false, EnumErreurLicence.ErreurSynchronisation, null));
                                }
                            }
                        }
                    }

                    // Locked is tested before inactive, so a user who is both gets LicenceBloqued.
                    if (userLicenceDTO.IsLocked)
                    {
                        JournaliserActivite(EnumTypeActivite.LicenceConnexionErreurLicenceBloqued, jeton, string.Empty);
                        return new RetourAvecErreur<(UserLicenceDTO?, bool, EnumErreurLicence, InfoUtilisateurIdentityProvider?)>((null, false, EnumErreurLicence.LicenceBloqued, null), false, null, null, false, null);
                    }
                    if (!userLicenceDTO.IsActive)
                    {
                        JournaliserActivite(EnumTypeActivite.LicenceConnexionErreurLicenceInactive, jeton, string.Empty);
                        return new RetourAvecErreur<(UserLicenceDTO?, bool, EnumErreurLicence, InfoUtilisateurIdentityProvider?)>((null, false, EnumErreurLicence.LicenceInactive, infoUserIdentifyProvider), false, null, null, false, null);
                    }

                    // An existing stored user succeeds with isCorrect false, which tells
                    // Authentifier not to add it to the store again.
                    return new RetourAvecErreur<(UserLicenceDTO?, bool, EnumErreurLicence, InfoUtilisateurIdentityProvider?)>((userResponse.Retour, false, EnumErreurLicence.Reussie, infoUserIdentifyProvider), true, null, null, false, null);
                }

                // No stored user: without a provider or without automatic sync the login cannot be
                // created on the fly, so the account is reported as incorrect.
                if (compte.ConfigurationIdentityProvider.Type == EnumIdentityProviderType.Aucun || !compte.IsSynchroAuto)
                {
                    return new RetourAvecErreur<(UserLicenceDTO?, bool, EnumErreurLicence, InfoUtilisateurIdentityProvider?)>((null, false, EnumErreurLicence.CompteIncorrect, null), false, null, null, false, null);
                }

                // The provider must know the login and return a non-empty SID; a missing SID
                // counts as an unknown login.
                if (!clientService.GetInfoUtilisateurByLogin(login, true, true).TryGetRetour(out infoUserIdentifyProvider) || string.IsNullOrEmpty(infoUserIdentifyProvider.Sid))
                {
                    return new RetourAvecErreur<(UserLicenceDTO?, bool, EnumErreurLicence, InfoUtilisateurIdentityProvider?)>((null, false, EnumErreurLicence.LoginInconnu, infoUserIdentifyProvider), false, null, null, false, null);
                }
                else if (!infoUserIdentifyProvider.IsActif)
                {
                    return new RetourAvecErreur<(UserLicenceDTO?, bool, EnumErreurLicence, InfoUtilisateurIdentityProvider?)>((null, false, EnumErreurLicence.LicenceInactive, infoUserIdentifyProvider), false, null, null, false, null);
                }

                // Builds a licence user from provider data that is not yet stored: AD, unlocked,
                // not a project creator. It gets its store Id only when Authentifier adds it.
                UserLicenceDTO licence = new UserLicenceDTO();
                licence.Nom = infoUserIdentifyProvider.Nom;
                licence.Prenom = infoUserIdentifyProvider.Prenom;
                licence.IsProjectCreator = false;
                licence.IsAD = true;
                licence.Sid = infoUserIdentifyProvider.Sid;
                licence.Login = infoUserIdentifyProvider.Login;
                licence.Email = infoUserIdentifyProvider.Email;
                licence.IsActive = infoUserIdentifyProvider.IsActif;
                licence.IsLocked = false;

                //utilisateur actif dans l'AD et n'a pas déjà une license
                return new RetourAvecErreur<(UserLicenceDTO?, bool, EnumErreurLicence, InfoUtilisateurIdentityProvider?)>((licence, true, EnumErreurLicence.Reussie, infoUserIdentifyProvider), true, null, null, false, null);
            }
            finally
            {
                chrono.Stop();
                EnumLogHelper.Ecrire(EnumJournalDiagnostic.Authentification, () => $"cbi-{chrono.ElapsedMilliseconds}ms");
            }
        }

        /// <summary>
        /// Full sign-in for one login. The password arrives encrypted: on the local path both it
        /// and the stored password are decrypted with the login as key before comparison. When
        /// isTestPassword is false the password is not checked, isVerifierSession adds a
        /// session-slot check, and isAuthorizedForViewer lets through users whose licences are all
        /// locked. The result carries the licence error code, with the AuthUserDTO only on success.
        /// </summary>
        public RetourAvecErreur<Tuple<EnumErreurLicence, AuthUserDTO?>> Authentifier(string compte, string login, string motDePasseCrypted, bool isDroitProduitCreation, Jeton jeton, bool isTestPassword, bool isVerifierDroitProjet, bool isVerifierSession, bool isAuthorizedForViewer)
        {
            Stopwatch chrono = new Stopwatch();
            chrono.Start();
            try
            {
                // An unknown account maps to CompteIncorrect with no further detail.
                RetourAvecErreur<InfoCompteDTO> retour = GetCompteByName(compte);
                if (!retour.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(EnumErreurLicence.CompteIncorrect, null));
                }
                // Jeton and InfoCompte are set before the remaining checks, so they hold this
                // attempt's values even if it fails.
                Jeton = jeton;
                InfoCompte = retour.Retour;

                // For editions with a limited project count, more than one project blocks sign-in:
                // an account with 2 projects gets LimiteProjetsDepassee, one with 1 passes. A
                // failed count gives Exception.
                if (!EnumEditionProduitHelper.IsNombreProjetsIllimited(InfoCompte.Edition))
                {
                    RetourAvecErreur<int> retourCountProject = GetNombreProjets(InfoCompte, _LicenceAuthentification);
                    if (!retourCountProject.IsOperationReussie)
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(EnumErreurLicence.Exception, null));
                    }
                    else if (retourCountProject.Retour > 1)
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(EnumErreurLicence.LimiteProjetsDepassee, null));//A déjà trop de projet
                    }
                }

                // Failing to get the provider client stops sign-in even for accounts whose
                // provider type is Aucun, and that error is returned with its own details.
                RetourAvecErreur<ServiceIdentityProviderClient> resultGetService = GetServiceIdentityProviderClient(InfoCompte.Nom);

                if (!resultGetService.TryGetRetour(out ServiceIdentityProviderClient clientService))
                {
                    return resultGetService.ToRetour<Tuple<EnumErreurLicence, AuthUserDTO?>>();
                }

                var resultGetUser = GetUtilisateurLicence(InfoCompte, login, Jeton, clientService, _LicenceAuthentification);

                if (!resultGetUser.IsOperationReussie)
                {
                    // The error code comes from the tuple carried by the failed result.
                    return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(resultGetUser.Retour.erreurLicence, null));
                }

                UserLicenceDTO userLicence = resultGetUser.Retour.userLicenceDTO;
                InfoUtilisateurIdentityProvider? infoUserIdentifyProvider = resultGetUser.Retour.infoUtilisateurIdentityProvider;

                // Password check, timed under the mdp- prefix.
                if (isTestPassword)
                {
                    Stopwatch chronoMotDePasse = new Stopwatch();
                    chronoMotDePasse.Start();
                    try
                    {
                        RetourAvecErreurIdentityProvider<bool> verificationMotDePasse = VerifierMotDePasse(userLicence, motDePasseCrypted, InfoCompte, userLicence.Login);

                        // A failed call and a false answer are both refusals; the accessibility
                        // flag then decides between IdpNonAccessible and LoginMdpIncorrect.
                        if (!verificationMotDePasse.TryGetRetour(out bool retourMotdePasse) || !retourMotdePasse)
                        {
                            if (!verificationMotDePasse.IsIdentityProviderAccessible)
                            {
                                JournaliserActivite(EnumTypeActivite.LicenceConnexionErreurAccesDomaine, Jeton, string.Empty);
                                return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(EnumErreurLicence.IdpNonAccessible, null));
                            }

                            JournaliserActivite(EnumTypeActivite.LicenceConnexionErreurMauvaisMotDePasse, Jeton, string.Empty);
                            return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(EnumErreurLicence.LoginMdpIncorrect, null));
                        }
                    }
                    finally
                    {
                        chronoMotDePasse.Stop();
                        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Authentification, () => $"mdp-{chronoMotDePasse.ElapsedMilliseconds}ms");
                    }
                }

                // isCorrect is true only for a user built from provider data and not yet stored,
                // so this block adds that user to the account in the store and takes the new Id.
                if (resultGetUser.Retour.isCorrect)
                {
                    Stopwatch chronoAjoutUtilisateur = new Stopwatch();
                    chronoAjoutUtilisateur.Start();
                    try
                    {
                        UserDTO userAjouter = new UserDTO
                        {
                            Email = userLicence.Email,
                            IdCompte = InfoCompte.Id,
                            IsAD = true,
                            Nom = userLicence.Nom,
                            Prenom = userLicence.Prenom,
                            Login = userLicence.Login,
                            Sid = userLicence.Sid,
                            IsActif = userLicence.IsActive,
                        };
                        // A failed insert is reported as PasDeCleLicence.
                        RetourAvecErreur<UserLicenceDTO> userLicenceResponse = _LicenceAuthentification.AjouterUtilisateur(userAjouter);
                        if (!userLicenceResponse.IsOperationReussie)
                        {
                            return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(EnumErreurLicence.PasDeCleLicence, null));
                        }

                        userLicence.Id = userLicenceResponse.Retour.Id;

                        // The provider data is fetched again by SID, with the first flag now true,
                        // replacing what GetUtilisateurLicence returned; a failure here gives
                        // IdpNonAccessible.
                        if (!clientService.GetInfoUtilisateurBySid(userLicence.Sid, true, true, true).TryGetRetour(out infoUserIdentifyProvider))
                        {
                            return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(EnumErreurLicence.IdpNonAccessible, null));
                        }
                    }
                    finally
                    {
                        chronoAjoutUtilisateur.Stop();
                        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Authentification, () => $"cu-{chronoAjoutUtilisateur.ElapsedMilliseconds}ms");
                    }
                }
                // Group sync and licence attribution run only for AD users of accounts with a
                // provider and automatic sync; all other users go straight to the licence lookup.
                if (InfoCompte.ConfigurationIdentityProvider.Type != EnumIdentityProviderType.Aucun && InfoCompte.IsSynchroAuto && userLicence.IsAD)
                {
                    #region Synchro Groupes
                    // Both the account's AD groups and the user's current groups must load, or
                    // sign-in stops with Exception.
                    var retourGetGroupesAd = _LicenceAuthentification.GetGroupsADByAccountId(InfoCompte.Id);
                    if (!retourGetGroupesAd.IsOperationReussie)
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(EnumErreurLicence.Exception, null));
                    }

                    var retourGetGroupesUser = _LicenceAuthentification.GetGroupsByUserId(userLicence.Id);
                    if (!retourGetGroupesUser.IsOperationReussie)
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(EnumErreurLicence.Exception, null));
                    }

                    // For each AD group of the account: when the provider lists its SID among the
                    // user's groups and the user is not yet a member, the user is added; when the
                    // provider does not list it, the user is removed, whether a member or not.
                    foreach (GroupeLicenceDTO groupe in retourGetGroupesAd.Retour)
                    {
                        if (infoUserIdentifyProvider.SidGroupes.ToList().Contains(groupe.Sid))
                        {
                            if (!retourGetGroupesUser.Retour.Any() || !retourGetGroupesUser.Retour.Select(p => p.Id).Contains(groupe.Id))
                            {
                                _LicenceAuthentification.AjouterRetirerGroupeUtilisateur(userLicence.Id, groupe.Id, true);
                            }
                        }
                        else
                        {
                            _LicenceAuthentification.AjouterRetirerGroupeUtilisateur(userLicence.Id, groupe.Id, false);
                        }
                    }
                    #endregion

                    // Rebuilds the user with the groups as stored after the sync above, so
                    // attributions follow the new membership.
                    var retourGetUsers = _LicenceAuthentification.GetUserAndGroupById(userLicence.Id);
                    UtilisateurSysteme utilisateurSysteme = new UtilisateurSysteme();
                    utilisateurSysteme.InitialiserFromDTO(retourGetUsers.Retour);

                    foreach (var g in retourGetUsers.Retour.Groupes)
                    {
                        GroupeSysteme groupeSysteme = new GroupeSysteme();
                        groupeSysteme.InitialiserFromDTO(g);
                        utilisateurSysteme.Groupes.Add(groupeSysteme);
                    }

                    // The account's key goes into the processing input and is also the key sent to
                    // the licence key server for account info.
                    var retourGetCle = _LicenceAuthentification.GetKeyAccount(InfoCompte.Id);
                    EntreeTraitementLicenceDTO entreeTraitementLicenceDTO = new EntreeTraitementLicenceDTO { CleLicence = retourGetCle.Retour };

                    var retourGetCategoriesCompte = _LicenceAuthentification.GetCategoriesDuCompte(InfoCompte.Id);

                    if (!retourGetCategoriesCompte.IsOperationReussie)
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(EnumErreurLicence.Exception, null));
                    }

                    var listeCategorie = retourGetCategoriesCompte.Retour.Select(p => new CategorieSysteme(p)).ToList();

                    // Attributions the user's groups call for, given the account's categories;
                    // with none, nothing is processed and the lookup below uses the licences
                    // already stored.
                    List<EntreeAttributionLicenceDTO> attributionsAccount = utilisateurSysteme.GetAttributions(listeCategorie).ToList();

                    if (attributionsAccount.Any())
                    {
                        List<AuthLicenceDTO> authLicences = new List<AuthLicenceDTO>();
                        foreach (var attribution in attributionsAccount)
                        {
                            // Placeholder licences carrying only an attribution type, built so
                            // that EditionLicenceFiltre can tell which types fit the requesting
                            // product.
                            authLicences.Add(new AuthLicenceDTO(0, null, null, false, null, null, null, attribution.Type, default, null, null));
                        }

                        List<AuthLicenceDTO> licencesCorrectes = EditionLicenceFiltre(authLicences, Jeton.Produit);

                        if (licencesCorrectes.Any())
                        {
                            // Only attributions whose type passed the product filter are
                            // processed; for example attributions of types A, B, A where only A
                            // fits give two A entries.
                            List<EnumLicence> typesRessources = licencesCorrectes.Select(p => p.Type).Distinct().ToList();
                            entreeTraitementLicenceDTO.Attributions.AddRange(attributionsAccount.Where(p => typesRessources.Contains(p.Type)));

                            // The key server must answer, otherwise sign-in stops with
                            // ServeurLicenceInaccessible.
                            var retourGetLicenceData = _licenceKeyClient.GetAccountInfo(retourGetCle.Retour);

                            if (!retourGetLicenceData.IsOperationReussie)
                            {
                                return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(EnumErreurLicence.ServeurLicenceInaccessible, null));
                            }

                            var retourGetIsNFR = _LicenceAuthentification.GetIsNFR();

                            // Releases are sought only when the NFR lookup also succeeded and the
                            // first attribution's type has no free seat, as when Total and Used
                            // are both 10.
                            if (retourGetLicenceData.IsOperationReussie && retourGetIsNFR.IsOperationReussie)
                            {
                                EntreeAttributionLicenceDTO attributionNeedNomLicence = entreeTraitementLicenceDTO.Attributions.First();
                                LicenceInfo typeNeed = retourGetLicenceData.Retour.Licences.FirstOrDefault(p => p.Type == attributionNeedNomLicence.Type);
                                if (typeNeed.Total == typeNeed.Used)
                                {
                                    // May add releases of other users' licences of that type,
                                    // syncing the account's groups with the provider when none are
                                    // found at first.
                                    entreeTraitementLicenceDTO = GetLiberationsAvecSynchro(entreeTraitementLicenceDTO, InfoCompte.Id, attributionNeedNomLicence, _LicenceAuthentification, InfoCompte.ConfigurationIdentityProvider);
                                }
                            }

                            // The key server processes the attributions and releases; a failure is
                            // returned with its own details.
                            var retourLancerTraitement = _licenceKeyClient.ProcessLicence(entreeTraitementLicenceDTO);
                            if (!retourLancerTraitement.IsOperationReussie)
                            {
                                return retourLancerTraitement.ToRetour<Tuple<EnumErreurLicence, AuthUserDTO?>>();
                            }

                            //recharge les données modifiés par le traitement
                            var retourLicencesUser = _LicenceAuthentification.GetLicencesByIdUser(userLicence.Id);
                            // The user's licences are reloaded after processing and copied into
                            // userLicence.Categories; a failed reload is passed over without
                            // error.
                            if (retourLicencesUser.IsOperationReussie)
                            {
                                foreach (var licence in retourLicencesUser.Retour)
                                {
                                    userLicence.Categories.Add(new CategorieUserLicenceDTO { Type = licence.Type, Inside = licence.Inside, IsLocatif = licence.IsLocatif, CleEditeurInside = licence.CleEditeurInside, NomEditeurInside = licence.NomEditeurInside, IdLicence = licence.IdLicence });
                                }

                                // With a Creation licence, every project of the account gets its
                                // manager updated in parallel, and this thread waits for all of
                                // them.
                                if (retourLicencesUser.Retour.Any(p => p.Type == EnumLicence.Creation))
                                {
                                    var retourGetProjectsByAccount = _LicenceAuthentification.GetProjectsByAccount(InfoCompte.Id);
                                    IEnumerable<Task<RetourAvecErreur>> tasksModifierGerantProjet = retourGetProjectsByAccount.Retour.Select(p => ModifierGerantProjetAsync(p.Nom, p.Path, Licence.Login, p.Edition));
                                    AsyncHelper.CallAndWait(() => Task.WhenAll(tasksModifierGerantProjet));
                                }
                            }
                        }
                    }
                }

                // Licence lookup and lock checks, timed under the li- prefix.
                Stopwatch chronoLicences = new Stopwatch();
                chronoLicences.Start();
                try
                {
                    var retourGetCategorieLicence = GetLicencesUtilisateur(userLicence, isAuthorizedForViewer, Jeton);
                    if (!retourGetCategorieLicence.IsOperationReussie)
                    {
                        // Keeps the error code from GetLicencesUtilisateur along with its message
                        // and detail.
                        return new RetourAvecErreur<Tuple<EnumErreurLicence, AuthUserDTO?>>(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(retourGetCategorieLicence.Retour.Item1, null), false, retourGetCategorieLicence.MessageErreur, retourGetCategorieLicence.DetailErreur, false, null);
                    }

                    // A successful lookup without a list is still a refusal, under the code it
                    // returned.
                    if (retourGetCategorieLicence.Retour.Item2 is null)
                    {
                        return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(retourGetCategorieLicence.Retour.Item1, null));
                    }

                    // Licence is set before the lock and free checks, so it stays set even when
                    // they refuse sign-in. The lock check is repeated after attribution because
                    // the stored user may have changed; an inactive user also reports
                    // LicenceBloqued.
                    Licence = new AuthUserDTO(userLicence.Id, userLicence.Prenom, userLicence.Nom, userLicence.IsAD, userLicence.IdCompte, userLicence.Login, userLicence.Email, userLicence.Sid, retourGetCategorieLicence.Retour.Item2);

                    //L'utilisateur a été verrouillé par quelqu'un
                    if (userLicence.IsLocked || !userLicence.IsActive)
                    {
                        JournaliserActivite(EnumTypeActivite.LicenceConnexionErreurLicenceBloqued, Jeton, string.Empty);
                        return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(EnumErreurLicence.LicenceBloqued, null));
                    }
                    // Delegates to the static hook; with none installed this always passes.
                    if (!IsLicenceLibre(Licence, Jeton))
                    {
                        JournaliserActivite(EnumTypeActivite.LicenceConnexionErreurLicenceDejaUtilised, Jeton, string.Empty);
                        return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(EnumErreurLicence.LicenceDejaUtilised, null));
                    }
                }
                finally
                {
                    chronoLicences.Stop();
                    EnumLogHelper.Ecrire(EnumJournalDiagnostic.Authentification, () => $"li-{chronoLicences.ElapsedMilliseconds}ms");
                }

                if (isVerifierSession)
                {
                    Stopwatch chronoSession = new Stopwatch();
                    chronoSession.Start();
                    try
                    {
                        // Local async function so that AsyncHelper.CallAndWait can run the session
                        // registration synchronously; the store answers false when the user has no
                        // free session, which gives TouteSessionOccupe.
                        async Task<RetourAvecErreur<bool>> AjouterViewerSessionLicenceAsync()
                        {
                            //Vérifier que l'utilisateur ne dépasse pas le nombre de connexion
                            RetourAvecErreur<bool> retourSession = await _LicenceAuthentification.AjouterSessionLicenceAsync(userLicence.Id, Jeton.Machine, Jeton.NetBios, Jeton.Session, Jeton.IsTSE);
                            return retourSession;
                        }

                        RetourAvecErreur<bool> retourViewer = AsyncHelper.CallAndWait(AjouterViewerSessionLicenceAsync);
                        if (!retourViewer.IsOperationReussie)
                        {
                            return retourViewer.ToRetour<Tuple<EnumErreurLicence, AuthUserDTO?>>();
                        }
                        else if (!retourViewer.Retour)
                        {
                            JournaliserActivite(EnumTypeActivite.LicenceConnexionErreurTouteSessionsOccuped, Jeton, string.Empty);
                            return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(EnumErreurLicence.TouteSessionOccupe, null));
                        }
                    }
                    finally
                    {
                        chronoSession.Stop();
                        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Authentification, () => $"vi-{chronoSession.ElapsedMilliseconds}ms");
                    }
                }

                {
                    // Version check, timed under the cv- prefix. Only major versions are compared,
                    // as strings: server 7.2 with client 7.5 passes, server 8.0 with client 7.5
                    // fails with ErreurVersionServeur.
                    Stopwatch chronoVersion = new Stopwatch();
                    chronoVersion.Start();
                    try
                    {
                        RetourAvecErreur<Version> retourVersion = AsyncHelper.CallAndWait(() => _LicenceAuthentification.GetVersionServeur());
                        if (!retourVersion.IsOperationReussie)
                        {
                            return retourVersion.ToRetour<Tuple<EnumErreurLicence, AuthUserDTO?>>();
                        }
                        string serverMajorVersion = retourVersion.Retour.Major.ToString();
                        string majorVersion = Editeur.Version.Major.ToString();
                        if (!string.Equals(serverMajorVersion, majorVersion, StringComparison.OrdinalIgnoreCase))
                        {
                            JournaliserActivite(EnumTypeActivite.LicenceConnexionErreurProblemeVersionServeur, Jeton, string.Empty);
                            return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(EnumErreurLicence.ErreurVersionServeur, null));
                        }

                        // Runs only after the version check passed; it may renew rented licences
                        // and persist the changes.
                        VerifierLicenceLocatives(Licence.Licences, userLicence.Id);
                    }
                    finally
                    {
                        chronoVersion.Stop();
                        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Authentification, () => $"cv-{chronoVersion.ElapsedMilliseconds}ms");
                    }
                    // Success is logged only once every check above has passed.
                    JournaliserActivite(EnumTypeActivite.LicenceConnexionOk, Jeton, string.Empty);
                    return RetourAvecErreurHelper.Create(Tuple.Create<EnumErreurLicence, AuthUserDTO?>(EnumErreurLicence.Reussie, Licence));
                }
            }
            finally
            {
                // Total time for the whole call, written on every exit path under the a- prefix;
                // the outer chrono is read while still running.
                EnumLogHelper.Ecrire(EnumJournalDiagnostic.Authentification, () => $"a-{chrono.ElapsedMilliseconds}ms");
            }
        }

        /// <summary>
        /// Save callback for rented licences: writes the item back through ModifierExtensions as a
        /// one-element list.
        /// </summary>
        private void VerifierLicence(ILocatif userLicenceLocative)
        {
            _LicenceAuthentification.ModifierExtensions(new List<ExtensionDTO> { (ExtensionDTO)userLicenceLocative });
        }

        /// <summary>
        /// Rented licences go through the renewal check. For every licence, rented or not,
        /// SetEndEvaluationDateUser is called for the user, and when it returns a date and the
        /// licence has no activation date, that date becomes the licence's DateDebutOffline.
        /// </summary>
        public void VerifierLicenceLocatives(List<AuthLicenceDTO> licences, int useId)
        {
            foreach (AuthLicenceDTO l in licences)
            {
                if (l.IsLocatif)
                {
                    VerifierLicence(l, VerifierLicence);
                }

                var retourSetEndRentDate = _LicenceAuthentification.SetEndEvaluationDateUser(useId);
                if (retourSetEndRentDate.IsOperationReussie && retourSetEndRentDate.Retour.HasValue)
                {
                    if (l.DateActivation == null)
                    {
                        l.DateDebutOffline = retourSetEndRentDate.Retour.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Save callback for extensions, doing the same write as the licence callback.
        /// </summary>
        private void VerifierLicenceExtension(ILocatif extensionFinProductionInitiale)
        {
            _LicenceAuthentification.ModifierExtensions(new List<ExtensionDTO> { (ExtensionDTO)extensionFinProductionInitiale });
        }

        /// <summary>
        /// Only rented extensions are checked; the others are left as loaded.
        /// </summary>
        private void VerifierLocatifExtension(List<ExtensionDTO> extensions)
        {
            foreach (ExtensionDTO extension in extensions.Where(p => p.IsLocatif))
            {
                VerifierLicence(extension, VerifierLicenceExtension);
            }
        }

        /// <summary>
        /// Sets EtatLicence and ErreurLicence on a rented item. Renewal is tried unless the last
        /// good renewal was today. Without an offline start date, the state follows the days left
        /// on the lease: below zero gives LocationExpire, under 7 gives LocationMoins7Jours. With
        /// an offline start date, it follows the days spent offline against a 10-day limit. Changed
        /// dates are saved through sauvegarde.
        /// </summary>
        private void VerifierLicence(ILocatif locatif, Action<ILocatif> sauvegarde)
        {
            string messageErreur = string.Empty;

            // The difference is zero only when DateDerniereConnexionOK is today; any other date,
            // or none, triggers a renewal attempt.
            TimeSpan? depuisDerniereConnexion = locatif.DateDerniereConnexionOK.HasValue ? locatif.DateDerniereConnexionOK.Value - DateTime.Today : null;
            bool isRenouvellementTente = !depuisDerniereConnexion.HasValue || depuisDerniereConnexion.Value != TimeSpan.Zero;
            if (isRenouvellementTente)
            {
                messageErreur = RenouvelerLocation(locatif);
            }

            // Online case: no offline start date, possibly because the renewal just above cleared
            // it.
            if (!locatif.DateDebutOffline.HasValue)
            {
                TimeSpan? resteLocation = locatif.DateFinLocation.HasValue ? locatif.DateFinLocation.Value - DateTime.Today : null;

                // If the lease has run out but renewal was skipped because it already succeeded
                // today, one more renewal is tried and the days left recomputed; the message of
                // this second try is not kept.
                if (resteLocation < TimeSpan.Zero && !isRenouvellementTente)
                {
                    RenouvelerLocation(locatif);
                    resteLocation = locatif.DateFinLocation.HasValue ? locatif.DateFinLocation.Value - DateTime.Today : null;
                }

                // With no end date the remainder is null; comparisons with a null TimeSpan? are
                // false, so neither branch runs and the state is left unchanged.
                if (resteLocation < TimeSpan.Zero)
                {
                    locatif.EtatLicence = EnumErreurLicenceLocatives.LocationExpire;
                }
                else if (resteLocation < TimeSpan.FromDays(7))
                {
                    // Example: an end date 5 days from today gives 5 days left, so the state is
                    // LocationMoins7Jours and the message reports 5.
                    locatif.EtatLicence = EnumErreurLicenceLocatives.LocationMoins7Jours;
                    locatif.ErreurLicence = string.Format(Traduction.rs_LocatifExpireNJours, resteLocation!.Value.Days);
                }
            }
            else
            {
                // Offline case, counted in days since going offline. Example: offline since 3 days
                // ago gives OfflineMoins10Jours with 10 - 3 = 7 days in the message; 12 days gives
                // OfflinePlus10Jours. Exactly 10 days is still under the limit, since the test is
                // strictly greater.
                TimeSpan? resteOfflineInitiale = DateTime.Today - locatif.DateDebutOffline;
                if (resteOfflineInitiale > TimeSpan.FromDays(10))
                {
                    locatif.EtatLicence = EnumErreurLicenceLocatives.OfflinePlus10Jours;
                    // Past the limit only the renewal message is kept, which is empty unless the
                    // returned date could not be parsed.
                    locatif.ErreurLicence = messageErreur;
                }
                else
                {
                    locatif.EtatLicence = EnumErreurLicenceLocatives.OfflineMoins10Jours;
                    string testErreur = string.Format(
                        Traduction.rs_OfflineLocatifEnCours,
                        Editeur.GetNomProduit(EnumProduit.Creoview, true, EnumGamme.Affiche),
                        10 - resteOfflineInitiale!.Value.Days);
                    locatif.ErreurLicence = testErreur + Environment.NewLine + messageErreur;
                }
            }

            // Asks the licence server for the lease end. On an answer it records today as the last
            // good connection; a parsable date clears the offline start, sets the new end,
            // replaces the options and saves. An unparsable date or no answer starts the offline
            // period today when none is running, and saves. A message is returned only for an
            // unparsable date.
            string RenouvelerLocation(ILocatif locatifARenouveler)
            {
                RetourAvecErreur<SortieGetEndRentDate> getEndRentDate;
                string message = string.Empty;

                getEndRentDate = GetEndRentDate(locatifARenouveler.ProLicenseId, _LicenceAuthentification);
                if (getEndRentDate.IsOperationReussie)
                {
                    locatifARenouveler.DateDerniereConnexionOK = DateTime.Today;
                    if (DateTime.TryParse(getEndRentDate.Retour.Date, out DateTime nouvelleDateFinLocation))
                    {
                        locatifARenouveler.DateDebutOffline = null;
                        locatifARenouveler.DateFinLocation = nouvelleDateFinLocation;
                        locatifARenouveler.Options = new List<EnumOptionExtension>();
                        // Server option values are cast to EnumOptionExtension one by one; a null
                        // list leaves the options empty.
                        getEndRentDate.Retour.ExtensionOptions?.ForEach(p => locatifARenouveler.Options.Add((EnumOptionExtension)p));
                        sauvegarde(locatifARenouveler);
                    }
                    else
                    {
                        message = Traduction.rs_DateFinLocationInvalide;
                        if (locatifARenouveler.DateDebutOffline == null)
                        {
                            locatifARenouveler.DateDebutOffline = DateTime.Today;
                            sauvegarde(locatifARenouveler);
                        }
                    }
                }
                else
                {
                    if (!locatifARenouveler.DateDebutOffline.HasValue)
                    {
                        locatifARenouveler.DateDebutOffline = DateTime.Today;
                        sauvegarde(locatifARenouveler);
                    }
                }

                return message;
            }
        }

        /// <summary>
        /// Resolves the licences a user may use for the product in jeton; a null jeton turns
        /// product filtering off. A user with no fitting licence falls back on fitting group
        /// categories while the evaluation period runs. A user with fitting licences must also
        /// belong to some group.
        /// </summary>
        private RetourAvecErreur<Tuple<EnumErreurLicence, List<AuthLicenceDTO>?>> GetLicencesUtilisateur(UserLicenceDTO user, bool isAuthorizedForViewer, Jeton jeton)
        {
            RetourAvecErreur<List<AuthLicenceDTO>> retourGetLicences = _LicenceAuthentification.GetLicencesByIdUser(user.Id);
            if (!retourGetLicences.TryGetRetour(out var lstLicences))
            {
                return retourGetLicences.ToRetour<Tuple<EnumErreurLicence, List<AuthLicenceDTO>?>>();
            }

            List<AuthLicenceDTO> filtrageLicences = jeton == null ? lstLicences : EditionLicenceFiltre(lstLicences, jeton.Produit);

            if (!filtrageLicences.Any())
            {
                // The evaluation counts as over only when an end date is set and is not after now;
                // a user with no end date goes on to the group lookup.
                if (user.EndEvaluationDate.HasValue && !(user.EndEvaluationDate > DateTime.Now))
                {
                    JournaliserActivite(EnumTypeActivite.LicenceConnexionErreurPasDeCleLicence, jeton, string.Empty);
                    return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, List<AuthLicenceDTO>?>(EnumErreurLicence.PasDeCleLicence, null));
                }

                RetourAvecErreur<List<GroupeLicenceDTO>> retourGetGroupes = _LicenceAuthentification.GetGroupsByUserId(user.Id);
                if (!retourGetGroupes.TryGetRetour(out var lstGroupes))
                {
                    return retourGetGroupes.ToRetour<Tuple<EnumErreurLicence, List<AuthLicenceDTO>?>>();
                }

                List<GroupeLicenceDTO> filtrageGroupes = jeton == null ? lstGroupes : EditionGroupeFiltre(lstGroupes, jeton.Produit);

                if (!filtrageGroupes.Any())
                {
                    JournaliserActivite(EnumTypeActivite.LicenceConnexionErreurPasDeCleLicence, jeton, string.Empty);
                    return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, List<AuthLicenceDTO>?>(EnumErreurLicence.PasDeCleLicence, null));
                }

                // One temporary licence per fitting group category, with Id -1, the current time
                // and the user's evaluation end date; a user in two groups with one category each
                // gets two entries.
                List<AuthLicenceDTO> liste = new List<AuthLicenceDTO>();
                foreach (var c in filtrageGroupes.SelectMany(p => p.Categories))
                {
                    liste.Add(new AuthLicenceDTO(-1, null, null, false, null, DateTime.Now, user.EndEvaluationDate, c.Type, c.Inside, c.CleEditeurInside, c.NomEditeurInside));
                }

                return RetourAvecErreurHelper.Create(Tuple.Create<EnumErreurLicence, List<AuthLicenceDTO>?>(EnumErreurLicence.Reussie, liste));
            }

            // Unless viewer access is allowed, a user whose fitting licences are all locked by
            // quote state is refused with LicenceBloqued, while the logged activity names
            // PasDeCleLicence.
            if (!isAuthorizedForViewer && filtrageLicences.All(p => p.EtatDevis == EnumEtatDevis.Verrouille))
            {
                JournaliserActivite(EnumTypeActivite.LicenceConnexionErreurPasDeCleLicence, jeton, string.Empty);
                return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, List<AuthLicenceDTO>?>(EnumErreurLicence.LicenceBloqued, null));
            }

            {
                // Even with licences, a user in no group is refused with PasDeCleLicence.
                RetourAvecErreur<bool> retourAvecErreur = _LicenceAuthentification.HasGroupUser(user.Id);
                if (!retourAvecErreur.IsOperationReussie)
                {
                    return retourAvecErreur.ToRetour<Tuple<EnumErreurLicence, List<AuthLicenceDTO>?>>();
                }
                if (!retourAvecErreur.Retour)
                {
                    JournaliserActivite(EnumTypeActivite.LicenceConnexionErreurPasDeCleLicence, jeton, string.Empty);
                    return RetourAvecErreurHelper.CreateAvecErreur(Tuple.Create<EnumErreurLicence, List<AuthLicenceDTO>?>(EnumErreurLicence.PasDeCleLicence, null));
                }

                return RetourAvecErreurHelper.Create(Tuple.Create<EnumErreurLicence, List<AuthLicenceDTO>?>(EnumErreurLicence.Reussie, filtrageLicences));
            }
        }

        /// <summary>
        /// Loads the user by Id, then applies GetLicencesUtilisateur; jeton defaults to null, which
        /// turns product filtering off.
        /// </summary>
        public RetourAvecErreur<Tuple<EnumErreurLicence, List<AuthLicenceDTO>?>> GetLicencesUtilisateurByIdUser(int idUser, bool isAuthorizedForViewer, Jeton jeton = null)
        {
            RetourAvecErreur<UserLicenceDTO> retourGetUser = GetUserById(idUser);
            if (!retourGetUser.TryGetRetour(out var user))
            {
                return retourGetUser.ToRetour<Tuple<EnumErreurLicence, List<AuthLicenceDTO>?>>();
            }

            return GetLicencesUtilisateur(user, isAuthorizedForViewer, jeton);
        }

        /// <summary>
        /// Keeps the licences that fit the product. Creation, DesignerExpress and DesignerDeveloper
        /// each use their own EnumLicenceHelper test, DesignerPlatform keeps licences without the
        /// reports-inside flag, and any other product keeps designer licences.
        /// </summary>
        static private List<AuthLicenceDTO> EditionLicenceFiltre(IReadOnlyCollection<AuthLicenceDTO> licences, EnumProduit produit)
        {
            if (produit == EnumProduit.Creation)
            {
                return licences.Where(p => EnumLicenceHelper.CorrectCreationEdition(p.Type)).ToList();
            }
            if (produit == EnumProduit.DesignerExpress)
            {
                return licences.Where(p => EnumLicenceHelper.IsLicenceDesigner(p.Type)).ToList();
            }
            if (produit == EnumProduit.DesignerDeveloper)
            {
                return licences.Where(p => EnumLicenceHelper.CorrectDesignerDeveloper(p.Type)).ToList();
            }
            if (produit == EnumProduit.DesignerPlatform)
            {
                List<AuthLicenceDTO> resultat = licences.Where(p => !p.IsRapportsInside).ToList();
                if (!resultat.Any())
                {
                    resultat = licences.Where(p => !p.IsRapportsInside && EnumLicenceHelper.IsLicenceDesigner(p.Type)).ToList();
                }
                return resultat;
            }
            return licences.Where(p => EnumLicenceHelper.IsLicenceDesigner(p.Type)).ToList();
        }

        /// <summary>
        /// Same rule for groups: a group is kept when at least one of its categories fits.
        /// DesignerDeveloper has no branch here, so it takes the default designer test.
        /// </summary>
        static private List<GroupeLicenceDTO> EditionGroupeFiltre(List<GroupeLicenceDTO> groupes, EnumProduit produit)
        {
            if (produit == EnumProduit.Creation)
            {
                return groupes.Where(p => p.Categories.Any(c => EnumLicenceHelper.CorrectCreationEdition(c.Type))).ToList();
            }
            if (produit == EnumProduit.DesignerExpress)
            {
                return groupes.Where(p => p.Categories.Any(c => EnumLicenceHelper.IsLicenceDesigner(c.Type))).ToList();
            }
            if (produit == EnumProduit.DesignerPlatform)
            {
                List<GroupeLicenceDTO> resultat = groupes.Where(p => p.Categories.Any(c => !c.IsRapportsInside)).ToList();
                if (!resultat.Any())
                {
                    resultat = groupes.Where(p => p.Categories.Any(c => !c.IsRapportsInside && EnumLicenceHelper.IsLicenceDesigner(c.Type))).ToList();
                }
                return resultat;
            }
            return groupes.Where(p => p.Categories.Any(c => EnumLicenceHelper.IsLicenceDesigner(c.Type))).ToList();
        }


        public RetourAvecErreur<InfosCenterDTO> GetInfosCenter()
        {
            return null;
        }

        /// <summary>
        /// Passes straight to the licence store, as do the two client secret methods below.
        /// </summary>
        public RetourAvecErreur<string> GenererEtGetClientIdEmbedded(int idCompte, string nomProjet)
        {
            return _LicenceAuthentification.GenererEtGetClientIdEmbedded(idCompte, nomProjet);
        }

        public RetourAvecErreur<string> GenererEtGetClientSecretEmbedded(int idCompte, string nomProjet, bool isReinitialiser)
        {
            return _LicenceAuthentification.GenererEtGetClientSecretEmbedded(idCompte, nomProjet, isReinitialiser);
        }

        public RetourAvecErreur<string> GetClientSecretEmbedded(int idCompte, string nomProjet)
        {
            return _LicenceAuthentification.GetClientSecretEmbedded(idCompte, nomProjet);
        }

        /// <summary>
        /// Runs GetProjets on a pool thread with the state left by Authentifier; Jeton and Licence
        /// must already be set.
        /// </summary>
        public async Task<RetourAvecErreur<List<ProjetDTO>>> GetProjetsAsync()
        {
            return await Task.Run(() => GetProjets(InfoCompte, Jeton.Produit, Licence.Id, Licence.Login, Licence.SidUser));
        }

        /// <summary>
        /// Makes the signed-in Creation licence the manager of the project in the licence store.
        /// </summary>
        private static Task<RetourAvecErreur> ModifierGerantProjetAsync(string nom, string path, string login, EnumEditionProduit edition)
            => Task.Run(() => SQLiteLicenceHelper.ModifierGerantProjet(nom, path, login, edition));

        /// <summary>
        /// Needs a prior successful Authentifier, since it reads InfoCompte, Jeton and Licence.
        /// </summary>
        public RetourAvecErreur<List<ProjetDTO>> GetProjets()
        {
            return GetProjets(InfoCompte, Jeton.Produit, Licence.Id, Licence.Login, Licence.SidUser);
        }

        /// <summary>
        /// Counts the account's projects; on failure the count is 0 with a failed flag, which
        /// Authentifier checks before reading the count.
        /// </summary>
        static private RetourAvecErreur<int> GetNombreProjets(InfoCompteDTO infoCompte, IPersistanceLicenceSimple persistance)
        {
            RetourAvecErreur<List<ProjectDTO>> retourGetProjects = persistance.GetProjectsByAccount(infoCompte.Id);
            return retourGetProjects.IsOperationReussie
                ? new RetourAvecErreur<int>(retourGetProjects.Retour.Count, true, null, null, false, null)
                : new RetourAvecErreur<int>(0, false, null, null, false, null);
        }

        /// <summary>
        /// Reads a user's product options from a project's user management: an admin gets every
        /// option, others get each option they are allowed. Synchronisation is on when either
        /// CreoNote option is allowed.
        /// </summary>
        static private (bool isBiDirection, bool isSynchronisation, bool isControleUAC, bool isLicenceNetwork, bool isNomProduit, bool isProfilUtil, bool isLiveDB, bool isActivePeriodExtension) GetOptionsUtilisateur(GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur)
        {
            if (gestionUtilisateurs.IsUtilisateurAdmin(utilisateur))
            {
                return (true, true, true, true, true, true, true, true);
            }

            bool biDirection = false;
            bool isSynchronisation = false;
            bool controleUac = false;
            bool licenceNetwork = false;
            bool nomProduit = false;
            bool profilUtil = false;
            bool isLiveDB = false;
            bool activePeriodExtension = false;

            if (gestionUtilisateurs.CanUtilisateurUtiliserProduitOption(EnumProduitsOptions.OptionControleUAC, utilisateur))
            {
                controleUac = true;
            }
            if (gestionUtilisateurs.CanUtilisateurUtiliserProduitOption(EnumProduitsOptions.OptionLicenceNetwork, utilisateur))
            {
                licenceNetwork = true;
            }
            bool creoNote = gestionUtilisateurs.CanUtilisateurUtiliserProduitOption(EnumProduitsOptions.OptionCreoNote, utilisateur);
            bool creoNoteEnvoiMail = gestionUtilisateurs.CanUtilisateurUtiliserProduitOption(EnumProduitsOptions.OptionCreoNoteEnvoiMail, utilisateur);
            if (creoNote | creoNoteEnvoiMail)
            {
                isSynchronisation = true;
            }
            if (gestionUtilisateurs.CanUtilisateurUtiliserProduitOption(EnumProduitsOptions.OptionNomProduit, utilisateur))
            {
                nomProduit = true;
            }
            if (gestionUtilisateurs.CanUtilisateurUtiliserProduitOption(EnumProduitsOptions.OptionProfilUtilisateur, utilisateur))
            {
                profilUtil = true;
            }
            if (gestionUtilisateurs.CanUtilisateurUtiliserProduitOption(EnumProduitsOptions.BiDirection, utilisateur))
            {
                biDirection = true;
            }
            if (gestionUtilisateurs.CanUtilisateurUtiliserProduitOption(EnumProduitsOptions.OptionLiveDB, utilisateur))
            {
                isLiveDB = true;
            }
            if (gestionUtilisateurs.CanUtilisateurUtiliserProduitOption(EnumProduitsOptions.ActivePeriodExtension, utilisateur))
            {
                activePeriodExtension = true;
            }
            return (biDirection, isSynchronisation, controleUac, licenceNetwork, nomProduit, profilUtil, isLiveDB, activePeriodExtension);
        }

        public RetourAvecErreur CreerProjetDistant(string nom, int idCompte)
        {
            return RetourAvecErreur.OperationReussie;
        }

        public RetourAvecErreur CreerProjetDistantNew(string nom, int idCompte, InfoUserLicenceDTO infoCreateur)
        {
            return RetourAvecErreur.OperationReussie;
        }

        public RetourAvecErreurEtWarning ValiderCompatibiliteVersion(Jeton jeton, string nomServeur)
        {
            return RetourAvecErreurEtWarning.OperationReussie;
        }

        public RetourAvecErreurEtWarning ValiderCompatibiliteVersion(Jeton jeton, string nomServeur, CancellationToken cancelToken)
        {
            return RetourAvecErreurEtWarning.OperationReussie;
        }

        /// <summary>
        /// Always answers with a warning built from the requesting and reference product names, the
        /// server name and this server's full version; no credentials are checked. Any exception is
        /// wrapped into the result.
        /// </summary>
        public RetourAvecErreurEtWarning AuthentifierLegacy(string login, string motDePassCrypted, Jeton jeton, string nomServeur, bool isPourConnexion)
        {
            try
            {
                string productName = Editeur.GetNomProduit(EnumProduit.Creoview, true, EnumGamme.Affiche);
                string productNameCurrent = Editeur.GetNomProduit(jeton.Produit, true, EnumGamme.Affiche);

                return new RetourAvecErreurEtWarning(EnumRetour.Warning, string.Format(Traduction.rs_ClientTropAncien, productNameCurrent, productName, nomServeur, Editeur.VersionComplete), string.Empty);
            }
            catch (Exception ex)
            {
                return new RetourAvecErreurEtWarning(new RetourAvecErreur(ex));
            }
        }

        /// <summary>
        /// Full version string of this server, the same one AuthentifierLegacy reports.
        /// </summary>
        public string GetVersion()
        {
            return Editeur.VersionComplete;
        }

        public RetourAvecErreur<InfoCompteDTO> GetInfoCompte(string nomCompte, string login)
        {
            return GetInfoCompteStatic(nomCompte, login, _LicenceAuthentification);
        }

        /// <summary>
        /// Logs the sign-out only when Authentifier has set a Jeton, then disposes this instance.
        /// </summary>
        public void Deconnecter()
        {
            if (Jeton != null)
            {
                JournaliserActivite(EnumTypeActivite.LicenceDeconnexion, Jeton, string.Empty);
            }

            Dispose();
        }

        public RetourAvecErreur ModifierMotDePasse(int idCompte, string loginUser, string nouveauMotDePasse)
        {
            return _LicenceAuthentification.ModifierMotDePasse(idCompte, loginUser, nouveauMotDePasse);
        }
        public RetourAvecErreur<bool> GetIsNFR()
        {
            return _LicenceAuthentification.GetIsNFR();
        }
        #endregion

        #region privé

        /// <summary>
        /// Provider users are checked by the provider through a client for InfoCompte's account
        /// name, which Authentifier sets before calling this. For local users the stored password
        /// and the entered one are both decrypted with MyDES keyed by the login and compared
        /// ordinally, so the entered value must arrive encrypted the same way.
        /// </summary>
        private RetourAvecErreurIdentityProvider<bool> VerifierMotDePasse(UserLicenceDTO user, string clearPassword, InfoCompteDTO compte, string login)
        {
            if (compte.ConfigurationIdentityProvider.Type != EnumIdentityProviderType.Aucun && user.IsAD)
            {
                if (!GetServiceIdentityProviderClient(InfoCompte.Nom).TryGetRetour(out ServiceIdentityProviderClient clientService))
                {
                    return new RetourAvecErreurIdentityProvider<bool>(false, true, true, null, null);
                }

                return clientService.VerifierMotDePasse(user.Login, clearPassword, login);
            }

            string motDePasseUser = MyDES.DeCrypter(user.MotDePasseCrypted, user.Login);
            string motDePasseSaisi = MyDES.DeCrypter(clearPassword, user.Login);
            if (!motDePasseUser.Equals(motDePasseSaisi, StringComparison.Ordinal))
            {
                return new RetourAvecErreurIdentityProvider<bool>(false, true, false, Traduction.rs_LoginMdpIncorrect, null);
            }

            return new RetourAvecErreurIdentityProvider<bool>(true, true, true, null, null);
        }

        /// <summary>
        /// Asks the remote licence service for a rented licence's end date. The request is JSON
        /// encrypted with MyRijndael, sent with this server's version through a proxy built from
        /// the store's proxy configuration, or from none when that lookup fails; the answer is
        /// decrypted and parsed from JSON.
        /// </summary>
        private static RetourAvecErreur<SortieGetEndRentDate> GetEndRentDate(string idLicence, IPersistanceLicenceSimple persistance)
        {
            try
            {
                string crypteId = MyRijndael.Crypter(JsonHelper.EcrireJSon(new EntreeGetEndRentDate { IdLicence = idLicence, IsLocatif = true }));
                var configurationProxy = persistance.GetConfigurationProxy();
                ConfigurationProxy? configuration = !configurationProxy.IsOperationReussie ? default : configurationProxy.Retour;
                string resultatCrypte = ServiceProxyFactory.GetNew(configuration).GetLocativeEndRentDate(new GetLocativeEndRentDateRequest(crypteId, Editeur.Version.ToString())).@return;
                string resultat = MyRijndael.DeCrypter(resultatCrypte);
                return RetourAvecErreurHelper.Create(JsonHelper.LireJSon<SortieGetEndRentDate>(resultat));
            }
            catch (EndpointNotFoundException ex)
            {
                // An unreachable endpoint gets its own message; RenouvelerLocation treats any
                // failure as going offline.
                Journal.EcrireException(ex);
                return new RetourAvecErreur<SortieGetEndRentDate>(ex, true, Traduction.rs_LeServeurLicenceNa);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<SortieGetEndRentDate>(ex, true, null);
            }
        }

        /// <summary>
        /// Lists the account's projects the user can see: each project is opened in parallel, only
        /// those that load are kept, and each is marked as managed by the user when GerantLicence
        /// equals the login, case-sensitive.
        /// </summary>
        public RetourAvecErreur<List<ProjetDTO>> GetProjets(InfoCompteDTO infoCompte, EnumProduit produit, int idUserLicence, string login, string sid)
        {
            RetourAvecErreur<List<ProjectDTO>> getProjetDtos = _LicenceAuthentification.GetProjectsByAccount(infoCompte.Id);
            if (!getProjetDtos.TryGetRetour(out List<ProjectDTO> dtos))
            {
                return new RetourAvecErreur<List<ProjetDTO>>(getProjetDtos);
            }

            // When TelbeZaShadowGlobalHelper.IsModeShadow is set, the DTOs are replaced by their
            // ToShadow form before anything is opened.
            if (TelbeZaShadowGlobalHelper.IsModeShadow)
            {
                dtos = dtos.ToShadow();
            }

            List<PersistanceProjetServeur> persistances = new List<PersistanceProjetServeur>();
            // Runs on PLINQ worker threads, so the shared list is locked while each new
            // persistence is recorded for cleanup.
            Func<ProjectDTO, PersistanceProjetServeur> creerPersistance = p =>
            {
                PersistanceProjetServeur persistance = FabriquePersistanceProjet.Creer(produit, new ConfigurationMySystemLocal(p.Path, p.Nom, EnumProduit.Creoview), p.Nom, infoCompte.ToCompte());
                lock (persistances)
                {
                    persistances.Add(persistance);
                }
                return persistance;
            };
            // A project counts as visible when it loads as a Creation project.
            Func<PersistanceProjetServeur, bool> isProjetCharge = p => p.GetPersistance().ChargerProjet(new Projet(EnumProduit.Creation)).IsOperationReussie;
            Func<(ProjectDTO, PersistanceProjetServeur), ProjetDTO> convertirProjet = p => new ProjetDTO(p.Item1.Nom, login, idUserLicence, sid, p.Item1.Edition, p.Item1.IdSain, p.Item1.Path, string.Equals(p.Item1.GerantLicence, login, StringComparison.Ordinal), produit);

            try
            {
                return dtos.AsParallel().Select(p => (p, creerPersistance(p)))
                    .Where(p => isProjetCharge(p.Item2))
                    .Select(p => convertirProjet(p))
                    .ToList();
            }
            finally
            {
                // Every persistence created, including those whose project did not load, is
                // disconnected when its server connection was initialised, even if the query
                // throws.
                persistances.Where(p => p.IsConnexionServeurInitialised()).ForEach(p => p.Deconnecter(false));
            }
        }

        /// <summary>
        /// Maps the account found by name and login to an InfoCompteDTO, using the store passed in
        /// rather than this instance's.
        /// </summary>
        public RetourAvecErreur<InfoCompteDTO> GetInfoCompteStatic(string nomCompte, string login, IPersistanceLicenceSimple licenceAuthentification)
        {
            RetourAvecErreur<CompteDTO> retourGetCompte = licenceAuthentification.GetCompteByLogin(nomCompte, login);
            if (!retourGetCompte.IsOperationReussie)
            {
                return retourGetCompte.ToRetour<InfoCompteDTO>();
            }
            return new RetourAvecErreur<InfoCompteDTO>(new InfoCompteDTO(retourGetCompte.Retour.NomCompte, retourGetCompte.Retour.Id, retourGetCompte.Retour.CleLicence, retourGetCompte.Retour.Edition, retourGetCompte.Retour.ConfigurationIdentityProvider, retourGetCompte.Retour.IsSynchroAuto));
        }

        /// <summary>
        /// Rewraps the store's name lookup; a failure is passed on unchanged.
        /// </summary>
        public RetourAvecErreur<string> GetNomCompteById(int idCompte)
        {
            RetourAvecErreur<string> retourGetCompte = _LicenceAuthentification.GetNomCompteById(idCompte);
            if (!retourGetCompte.IsOperationReussie)
            {
                return retourGetCompte.ToRetour<string>();
            }
            return new RetourAvecErreur<string>(retourGetCompte.Retour);
        }

        /// <summary>
        /// Loads the project's extensions, then runs the renewal check on the rented ones, which
        /// updates the same objects in the returned list and may save them. Exceptions are logged
        /// and returned as an error result.
        /// </summary>
        public RetourAvecErreur<List<ExtensionDTO>> GetExtensions(string nomProjet)
        {
            try
            {
                RetourAvecErreur<List<ExtensionDTO>> retourGetExtension = _LicenceAuthentification.GetExtensions(nomProjet);
                if (!retourGetExtension.IsOperationReussie)
                {
                    return retourGetExtension.ToRetour<List<ExtensionDTO>>();
                }

                VerifierLocatifExtension(retourGetExtension.Retour);
                return retourGetExtension;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<ExtensionDTO>>(ex);
            }
        }

        public RetourAvecErreur<SortieVerifCleProduitExtensions> VerifierCleProduit(string cleProduit)
        {
            return ExtensionKeyService.VerifierCleProduit(cleProduit);
        }

        public RetourAvecErreur<SortieCheckExtensionExport> ExporterInfosExtension(EntreeCheckExtensionExport export)
        {
            return ExtensionKeyService.ExporterInfosExtension(export);
        }

        /// <summary>
        /// Collects releases for the attribution's type; only when none are found does it sync the
        /// account's groups with the provider for that type and look once more. The second pass
        /// runs whatever the sync returns.
        /// </summary>
        private static EntreeTraitementLicenceDTO GetLiberationsAvecSynchro(EntreeTraitementLicenceDTO entree, int idCompte, EntreeAttributionLicenceDTO attribution, IPersistanceLicenceSimple persistance, IConfigurationIdentityProvider configurationIdentityProvider)
        {
            entree = GetLiberations(entree, idCompte, attribution, persistance);
            if (!entree.Liberations.Any())
            {
                RetourAvecErreur<(List<UserLicenceDTO>, List<GroupeLicenceDTO>)> retourGetUsers = persistance.GetUsersEtGroupesDuCompte(idCompte);
                if (retourGetUsers.TryGetRetour(out var retourGetUsersEtGroups))
                {
                    AsyncHelper.CallAndWait(() => SynchroniserGroupesAsync(retourGetUsersEtGroups.Item2, retourGetUsersEtGroups.Item1, persistance, configurationIdentityProvider, attribution.Type));
                }

                entree = GetLiberations(entree, idCompte, attribution, persistance);
            }
            return entree;
        }

        /// <summary>
        /// For each group holding a modifiable category of the given type: reads the group's
        /// members from the provider, renames the group to match, removes AD users the provider no
        /// longer lists, then refreshes listed users the group knows by SID and sets their
        /// membership. A failed member read ends the whole sync, leaving later groups untouched.
        /// </summary>
        async private static Task<RetourAvecErreur> SynchroniserGroupesAsync(IEnumerable<GroupeLicenceDTO> groupes, IReadOnlyCollection<UserLicenceDTO> users, IPersistanceLicenceSimple persistance, IConfigurationIdentityProvider configurationIdentityProvider, EnumLicence typeLicence)
        {
            try
            {
                using ServiceIdentityProviderClient clientService = new ServiceIdentityProviderClient(ApplicationServeurDedieIdentity.GetConfiguration(), configurationIdentityProvider, new ServiceIdentityProviderCallBackBouchon(), null);

                foreach (GroupeLicenceDTO groupeLicenceDTO in groupes.Where(p => p.Categories.Any(q => q.Type == typeLicence && EnumLicenceHelper.IsLicenceModifiable(q.Type))))
                {
                    //Liste des utilisateurs qui ne sont plus dans l'AD mais qui restent dans le groupe
                    RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> retourGetUsersGroups = clientService.GetUtilisateursDuGroupe(groupeLicenceDTO.Sid, false);
                    if (!retourGetUsersGroups.TryGetRetour(out var infoUsers))
                    {
                        return retourGetUsersGroups.ToRetourAvecErreur();
                    }

                    //synchro nom
                    if (clientService.GetInfoGroupeBySid(groupeLicenceDTO.Sid).TryGetRetour(out InfoGroupeIdentityProvider infoGroupe))
                    {
                        persistance.ModifierNomGroupe(groupeLicenceDTO.Id, infoGroupe.Nom);
                    }

                    // Removals use the users list passed in, while the updates below use the
                    // group's own Users.
                    foreach (UserLicenceDTO user in users.Where(p => p.IsAD))
                    {
                        //pas de controle ici si l'utilisateur est IsVerrouillage
                        if (user.Groupes.Any(p => p.Id == groupeLicenceDTO.Id) && infoUsers.All(p => !p.Sid.Equals(user.Sid, StringComparison.Ordinal)))
                        {
                            //Retire à l'utilisateur qui n'est plus rattaché dans l'active directory
                            persistance.AjouterRetirerGroupeUtilisateur(user.Id, groupeLicenceDTO.Id, false);
                        }
                    }

                    foreach (InfoUtilisateurIdentityProvider userIdentifyProvider in infoUsers)
                    {
                        UserLicenceDTO? userLicenceDTO = groupeLicenceDTO.Users.FirstOrDefault(p => string.Equals(p.Sid, userIdentifyProvider.Sid, StringComparison.Ordinal));
                        if (userLicenceDTO is not null)//Synchroniser ce dont on a besoin
                        {
                            UserDTO userDTO = new UserDTO()
                            {
                                Email = userIdentifyProvider.Email,
                                Login = userIdentifyProvider.Login,
                                Prenom = userIdentifyProvider.Prenom,
                                Nom = userIdentifyProvider.Nom,
                                IsActif = userIdentifyProvider.IsActif
                            };
                            await persistance.ModifierUtilisateurAsync(userLicenceDTO.Id, userDTO);

                            // Membership follows the IsActive value loaded with the group, not the
                            // one written just above.
                            if (userLicenceDTO.IsActive && userLicenceDTO.Groupes.All(p => p.Id != groupeLicenceDTO.Id))
                            {
                                persistance.AjouterRetirerGroupeUtilisateur(userLicenceDTO.Id, groupeLicenceDTO.Id, true);
                            }
                            else if (!userLicenceDTO.IsActive)
                            {
                                persistance.AjouterRetirerGroupeUtilisateur(userLicenceDTO.Id, groupeLicenceDTO.Id, false);
                            }
                        }
                    }
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Appends to entree.Liberations and returns the same object; releases of other licence
        /// types that a user could give up are dropped.
        /// </summary>
        private static EntreeTraitementLicenceDTO GetLiberations(EntreeTraitementLicenceDTO entree, int idCompte, EntreeAttributionLicenceDTO attribution, IPersistanceLicenceSimple persistance)
        {
            RetourAvecErreur<List<UserLicenceDTO>> retourGetUserToRelease = persistance.GetUsersToReleaseByAccountLicenseType(idCompte, attribution.Type);
            if (retourGetUserToRelease.IsOperationReussie)
            {
                foreach (UserLicenceDTO u in retourGetUserToRelease.Retour)
                {
                    UtilisateurSysteme user = new UtilisateurSysteme();
                    user.InitialiserFromDTO(u);
                    user.AffecterGroupeDTO(u);
                    List<EntreeLiberationLicenceDTO> liberationsAAjouter = user.GetLiberation().ToList();
                    if (liberationsAAjouter.Any())
                    {
                        entree.Liberations.AddRange(liberationsAAjouter.Where(p => p.Type == attribution.Type));
                    }
                }
            }
            return entree;
        }

        /// <summary>
        /// Names of the account's projects with no admin group or no active user in it. Projects
        /// that fail to load are skipped, but a failed account lookup, made again for each project,
        /// stops the whole listing with that error.
        /// </summary>
        public RetourAvecErreur<List<string>> GetProjetsSansAdmin(int idCompte)
        {
            try
            {
                List<string> projetSansAdmin = new List<string>();
                RetourAvecErreur<List<ProjectDTO>> retourGetProject = _LicenceAuthentification.GetProjectsByAccount(idCompte);
                if (!retourGetProject.IsOperationReussie)
                {
                    return new RetourAvecErreur<List<string>>(retourGetProject);
                }

                foreach (ProjectDTO project in retourGetProject.Retour)
                {
                    ConfigurationMySystemLocal config = new ConfigurationMySystemLocal(EnumProduit.Creoview);
                    config.SetCheminMySystem(project.Path);
                    config.NomProjet = project.Nom;
                    RetourAvecErreur<CompteDTO> retourGetCompteLight = _LicenceAuthentification.GetCompteLightById(idCompte);
                    if (!retourGetCompteLight.TryGetRetour(out CompteDTO compte))
                    {
                        return retourGetCompteLight.ToRetour<List<string>>();
                    }

                    MyKernel.BI.BI.Classe.InfoCompte infoCompte = new MyKernel.BI.BI.Classe.InfoCompte { Id = compte.Id, CleLicence = compte.CleLicence, Nom = compte.NomCompte, Edition = compte.Edition };
                    // The account's provider configuration is added to the kernel account info
                    // before the project persistence is created from it.
                    InfoCompteHelper.IntegrerConfigurationIdentityProvider(infoCompte, compte.ConfigurationIdentityProvider);

                    PersistanceProjetServeur persistance = FabriquePersistanceProjet.Creer(EnumProduit.CreationOption, config, project.Nom, infoCompte);
                    try
                    {
                        Projet projet = new Projet(EnumProduit.CreationOption);
                        if (!persistance.GetPersistance().ChargerProjet(projet, true).IsOperationReussie)
                        {
                            // continue still runs the finally block, so the skipped project is
                            // disconnected.
                            continue;
                        }

                        persistance.Projet = projet;
                        persistance.ChargerGroupes(new List<string>(), new List<string>(), true, true, EnumEnregistrerArgs.Defaut);
                        // Groups are loaded first so the admin group is known; then only that
                        // group's users are loaded to look for an active one.
                        UtilisateurGroupe? groupeAdmin = persistance.Projet.GestionUtilisateurs.GroupeAdmin;
                        if (groupeAdmin is not null)
                        {
                            persistance.ChargerUtilisateursAvecGroupes(new List<string>(), new List<string> { groupeAdmin.Identifiant }, true, true, false, EnumEnregistrerArgs.Defaut, true);
                        }
                        if (groupeAdmin is null || !groupeAdmin.Utilisateurs.Any(p => p.IsActif))
                        {
                            projetSansAdmin.Add(project.Nom);
                        }
                    }
                    finally
                    {
                        persistance.Deconnecter(true);
                    }
                }

                return new RetourAvecErreur<List<string>>(projetSansAdmin, RetourAvecErreur.OperationReussie);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<string>>(ex);
            }
        }

        public RetourAvecErreur TesterCreerProjetDistant()
        {
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Adds the given users to the project's users and to its administrators' group, under the login's case
        /// that the licence store holds, and saves them in the project.
        /// </summary>
        public RetourAvecErreur DefinirAdminsProjet(string nomProjet, List<UserLicenceDTO> admins, int accountId)
        {
            try
            {
                RetourAvecErreur<List<ProjectDTO>> retourGetProject = _LicenceAuthentification.GetProjectsByAccount(accountId);
                if (!retourGetProject.IsOperationReussie)
                {
                    return retourGetProject;
                }
                // Project names match ignoring case; an unknown name fails with the name in the
                // result.
                int indexProjet = retourGetProject.Retour.FindIndex(p => string.Equals(p.Nom, nomProjet, StringComparison.OrdinalIgnoreCase));
                if (indexProjet < 0)
                {
                    return new RetourAvecErreur(false, nomProjet);
                }
                ProjectDTO project = retourGetProject.Retour[indexProjet];

                ConfigurationMySystemLocal config = new ConfigurationMySystemLocal(EnumProduit.Creoview);
                config.SetCheminMySystem(project.Path);
                config.NomProjet = project.Nom;
                RetourAvecErreur<CompteDTO> retourGetCompteLight = _LicenceAuthentification.GetCompteLightById(accountId);
                if (!retourGetCompteLight.TryGetRetour(out CompteDTO compte))
                {
                    return retourGetCompteLight;
                }

                MyKernel.BI.BI.Classe.InfoCompte infoCompte = new MyKernel.BI.BI.Classe.InfoCompte { Id = compte.Id, CleLicence = compte.CleLicence, Nom = compte.NomCompte, Edition = compte.Edition };
                InfoCompteHelper.IntegrerConfigurationIdentityProvider(infoCompte, compte.ConfigurationIdentityProvider);

                PersistanceProjetServeur persistance = FabriquePersistanceProjet.Creer(EnumProduit.CreationOption, config, project.Nom, infoCompte);
                try
                {
                    Projet projet = new Projet(EnumProduit.CreationOption);
                    RetourAvecErreur retourCharger = persistance.GetPersistance().ChargerProjet(projet, true);
                    if (!retourCharger.IsOperationReussie)
                    {
                        return retourCharger;
                    }

                    persistance.Projet = projet;
                    persistance.ChargerGroupes(new List<string>(), new List<string>(), true, true, EnumEnregistrerArgs.Defaut);
                    // Empty filters here load every group and user, so existing users can be
                    // matched by login.
                    persistance.ChargerUtilisateursAvecGroupes(new List<string>(), new List<string>(), true, true, false, EnumEnregistrerArgs.Defaut, true);
                    foreach (UserLicenceDTO admin in admins)
                    {
                        // An admin not yet in the project gets a new Utilisateur; an existing one
                        // has all of the fields below overwritten.
                        Utilisateur? utilisateur = projet.GestionUtilisateurs.Utilisateurs.FirstOrDefault(u => string.Equals(u.Login, admin.Login, StringComparison.OrdinalIgnoreCase));
                        if (utilisateur is null)
                        {
                            utilisateur = new Utilisateur(projet, projet.GestionUtilisateurs, admin.Login);
                        }
                        utilisateur.Login = admin.Login;
                        utilisateur.NomUtilisateur = admin.Nom;
                        utilisateur.Prenom = admin.Prenom;
                        utilisateur.Sid = admin.Sid;
                        utilisateur.Email = admin.Email;
                        utilisateur.IdUtilisateurLicence = admin.Id;
                        utilisateur.IsActif = admin.IsActive;
                        projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeAdmin(utilisateur);
                    }

                    // Saving needs the concrete client persistence type; the cast throws for any
                    // other type, and the catch turns that into an error result.
                    return ((MyKernel.BI.Persistance.Classe.PersistanceMySystemClientProgramation)persistance.GetPersistance()).EnregistrerUtilisateurs(projet.GestionUtilisateurs, true);
                }
                finally
                {
                    // Disconnects even after a failed load or save.
                    persistance.Deconnecter(true);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Store exceptions are logged and returned as an error result.
        /// </summary>
        public RetourAvecErreur<List<UserLicenceDTO>> GetUsersCompteEligiblesAdmin(int idCompte)
        {
            try
            {
                return _LicenceAuthentification.GetUsersCompteEligiblesAdmin(idCompte);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<UserLicenceDTO>>(ex);
            }
        }

        #endregion
    }
}
