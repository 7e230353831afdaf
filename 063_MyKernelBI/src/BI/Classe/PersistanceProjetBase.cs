using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.Service.Interface;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.MyEnum;
using MyIdentityProvider.Service.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service.Persistance.Fabrique;
using MyKernel.BI.Service.Persistance.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace MyKernel.BI.BI.Classe
{
    public abstract class PersistanceProjetBase
    {
        #region fields

        private EspionGC gcMonitor;

        private ServiceAuthentificationClient authentificationClient;

        /// <summary>
        /// Le produit
        /// </summary>
        private readonly EnumProduit product;

        /// <summary>
        /// Nom de projet
        /// </summary>
        private readonly string projectName;

        /// <summary>
        /// Info du compte Franchise auquel on est connect�
        /// </summary>
        private readonly InfoCompte accountInfo;

        /// <summary>
        /// La persistance MySystem
        /// </summary>
        /// <returns></returns>
        private PersistanceMySystemClientLecture persistanceClient;

        #endregion fields

        #region accesseur

        /// <summary>
        /// Le projet
        /// </summary>
        /// <returns></returns>
        public Projet Projet { get; set; }

        public InfoCompte InfoCompte => accountInfo;

        /// <summary>
        /// L'objet de persistance client/serveur
        /// </summary>
        /// <returns></returns>
        protected PersistanceMySystemClientLecture PersistanceMySystem
        {
            get { return persistanceClient; }
            set { persistanceClient = value; }
        }

        /// <summary>
        /// Retourner la configuration
        /// </summary>
        /// <returns></returns>
        public abstract ConfigurationMySystemBase GetConfiguration();

        #endregion accesseur

        #region constructeur

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="produit"></param>
        /// <param name="nomProjet"></param>
        /// <param name="infoCompte"></param>
        protected PersistanceProjetBase(EnumProduit produit, String nomProjet, InfoCompte infoCompte)
        {
            // The second argument is false; what that turns off depends on EspionGC.
            gcMonitor = EspionGC.Creer(this, false);
            product = produit;
            projectName = nomProjet;
            accountInfo = infoCompte;
        }

        #endregion constructeur

        #region public

        #region init

        /// <summary>
        /// Initialiser la persistance
        /// </summary>
        /// <returns></returns>
        public RetourAvecErreur InitialiserPersistance(IServicePersistanceMySystemCallBack callBack, String loginUtilisateur)
        {
            // This happens once: when a persistence object already exists, the configuration is
            // not read again and success is returned.
            if (PersistanceMySystem == null)
            {
                RetourAvecErreurDisposable<PersistanceMySystemClientLecture> retourPersistance;
                switch (GetConfiguration())
                {
                    case ConfigurationServeur configurationServeurMySystem:
                        retourPersistance = FabriquePersistanceMySystemClient.FabriquerEtInitialiser(callBack, configurationServeurMySystem, product, loginUtilisateur, projectName);
                        break;

                    case ConfigurationMySystemLocal configurationMySystemBaseLocal:
                        retourPersistance = FabriquePersistanceMySystemClient.FabriquerEtInitialiser(callBack, configurationMySystemBaseLocal, product, loginUtilisateur, projectName);
                        break;

                    default:
                        throw new InterneException(MyTranslation.FW.Traduction.PersistanceProjetBase_MsgCfgNonReconnue);
                }
                if (!retourPersistance.IsOperationReussie)
                {
                    return retourPersistance.ToRetourAvecErreur();
                }
                // Only a successful result is kept, so a failed attempt leaves the field null and
                // a later call tries again.
                PersistanceMySystem = retourPersistance.Retour;
                return retourPersistance.ToRetourAvecErreur();
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Initialiser le service d'authentification
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public RetourAvecErreurEtWarning InitialiserAuthentification(ConfigurationMySystemBase configuration, IServiceAuthentificationCallBack callback, EnumProduit produit, bool isVerifierCompatiblite = true)
        {
            if (authentificationClient == null)
            {
                authentificationClient = new ServiceAuthentificationClient(configuration, callback, produit);
                RetourAvecErreurEtWarning retour = authentificationClient.Initialiser(isVerifierCompatiblite);
                // Only a NonDisponible result clears the client so that it can be retried; any
                // other failure keeps it, and later calls then report success.
                if (retour.Resultat == EnumRetour.NonDisponible)
                {
                    authentificationClient = null;
                }
                return retour;
            }
            return RetourAvecErreurEtWarning.OperationReussie;
        }

        /// <summary>
        /// Retourner la persistance
        /// </summary>
        /// <returns></returns>
        public PersistanceMySystemClientLecture GetPersistance()
        {
            if (PersistanceMySystem == null)
            {
                // Lazy creation uses a default callback and an empty login; the result is ignored,
                // so this can still return null.
                InitialiserPersistance(FabriqueServicePersistanceMySystemCallBack.CreateCallBack(), String.Empty);
            }
            return PersistanceMySystem;
        }

        /// <summary>
        /// Retourner le service d'authentification
        /// </summary>
        /// <returns></returns>
        public ServiceAuthentificationClient GetAuthentification()
        {
            return authentificationClient;
        }

        /// <summary>
        /// La connexion au serveur est elle initialis�e
        /// </summary>
        /// <returns></returns>
        public Boolean IsConnexionServeurInitialised()
        {
            return PersistanceMySystem != null;
        }

        /// <summary>
        /// R�cup�rer les utilisateurs et les groupes
        /// </summary>
        /// <param name="idUtilisateurs"></param>
        /// <param name="idGroupes"></param>
        /// <param name="isChargerGroupes"></param>
        /// <param name="isRenseignerGroupe"></param>
        /// <returns></returns>
        public RetourAvecListErreurEtWarnings ChargerUtilisateursAvecGroupes(List<String> idUtilisateurs, List<String> idGroupes, Boolean isChargerGroupes, Boolean isRenseignerGroupe, Boolean isRenseignerUtilisateursDesGroupesAD, EnumEnregistrerArgs args, Boolean isChargerUtilisateursDesGroupes)
        {
            RetourAvecListErreurEtWarnings retour = new RetourAvecListErreurEtWarnings();
            List<(String idG, String idU)> liensGroupesUtilisateurs = new List<(String idG, String idU)>();

            // The returned Boolean sets the mode for the whole load: when it is true, errors are
            // reported and server users are built as bare users; when it is false, a failed server
            // load skips that id without a warning.
            RetourAvecErreur<Boolean> isConnexionAuServeurOk = GetPersistance().GetIsGestionUtilisateurPink();
            if (!isConnexionAuServeurOk.IsOperationReussie)
            {
                retour.Erreurs.Add(isConnexionAuServeurOk.ToRetourAvecErreur());
                return retour;
            }
            Boolean isRenvoyerErreurs = isConnexionAuServeurOk.Retour;

            // Only the Retour value is read, so a failed check here counts as false and turns off
            // the identity provider lookup below.
            Boolean isRenvoyerLesInformationsDeIdp = PersistanceProjetHelper.IsRenvoyerLesInformationsDeIdp(GetConfiguration() as ConfigurationServeur, InfoCompte.IdentityProviderType != EnumIdentityProviderType.Aucun, InfoCompte.GetConfigurationIdentityProvider()).Retour;

            foreach (string idUtilisateur in idUtilisateurs)
            {
                Utilisateur user = Projet.GestionUtilisateurs.GetUtilisateurByIdentifiant(idUtilisateur);
                Boolean connectionServeurOk = true;
                if (user == null)
                {
                    IRetourAvecErreur<GroupePersistantBinaire> retourGroupe = GetPersistance().ChargerUtilisateurOuGroupe(idUtilisateur, !isRenvoyerErreurs, !isRenvoyerErreurs, false, true);
                    connectionServeurOk = retourGroupe.IsOperationReussie;
                    if (!connectionServeurOk && !isRenvoyerErreurs)
                    {
                        continue;
                    }
                    if (connectionServeurOk)
                    {
                        user = CreerUtilisateurDepuisPersistance(Projet, isRenvoyerErreurs, connectionServeurOk, retourGroupe.Retour, GetPersistance(), args);
                    }
                }

                // This runs only when the server found nothing and the id parses as an integer, in
                // which case it is treated as a licence user id.
                if (user == null && int.TryParse(idUtilisateur, out int idLicence))
                {
                    Utilisateur userLicence = new Utilisateur(Projet, Projet.GestionUtilisateurs);
                    RetourAvecErreur retourGetUserByLicence = PersistanceProjetHelper.GetInformationsUserByLicenceId(userLicence, idLicence, (ConfigurationMySystemBase)GetConfiguration() as ConfigurationServeur);
                    if (retourGetUserByLicence.IsOperationReussie)
                    {
                        user = userLicence;
                        Projet.GestionUtilisateurs.Utilisateurs.Add(userLicence);
                    }
                }

                // This is the last fallback: a user found through the identity provider is added,
                // and its group sids are recorded as links so that they can be attached once the
                // groups are loaded.
                if (user == null && isRenvoyerLesInformationsDeIdp)
                {
                    Utilisateur utilisateurLdap = new Utilisateur(Projet, Projet.GestionUtilisateurs);
                    IRetourAvecErreur<InfoUtilisateurIdentityProvider> retourGetInfoIdP = PersistanceProjetHelper.GetInformationsUtilisateurFromIdPBySidOuNom(idUtilisateur, null, isRenseignerGroupe, (ConfigurationMySystemBase)GetConfiguration() as ConfigurationServeur, InfoCompte.GetConfigurationIdentityProvider());
                    if (retourGetInfoIdP.IsOperationReussie)
                    {
                        utilisateurLdap.ChargerFromLdap(retourGetInfoIdP.Retour, true);
                        user = utilisateurLdap;
                        Projet.GestionUtilisateurs.Utilisateurs.Add(utilisateurLdap);
                        liensGroupesUtilisateurs.AddRangeIfNotContains(retourGetInfoIdP.Retour.SidGroupes.Select(s => (s, utilisateurLdap.Identifiant)));
                    }
                }
                if (user != null)
                {
                    IRetourAvecErreur retourLdap = ChargerInfosUtilisateurDepuisIdP(user, isRenvoyerErreurs, connectionServeurOk, idUtilisateur, null, null, isRenseignerGroupe, isRenvoyerLesInformationsDeIdp, false, liensGroupesUtilisateurs);
                    if (!retourLdap.IsOperationReussie)
                    {
                        retour.Warnings.Add(retourLdap.ToRetourAvecErreur());
                        // A user whose enrichment fails is removed again and reported as a
                        // warning, not as an error.
                        Projet.GestionUtilisateurs.Utilisateurs.Remove(user);
                    }
                }
                else
                {
                    retour.Warnings.Add(new RetourAvecErreur(false, String.Format(MyTranslation.FW.Traduction.rs_UtilisateurPortantIdentifiantXNonRetrouved, idUtilisateur)));
                }
            }
            // Groups are loaded and linked only in the error-reporting mode; otherwise the users
            // loaded above are just registered.
            if (isChargerGroupes && isRenvoyerErreurs)
            {
                RetourAvecListErreurEtWarnings retourChargementGroupes = ChargerGroupes(new List<string>(), idGroupes, true, isRenseignerUtilisateursDesGroupesAD, args);
                retour.Erreurs.AddRange(retourChargementGroupes.Erreurs);
                retour.Warnings.AddRange(retourChargementGroupes.Warnings);

                if (isRenseignerGroupe)
                {
                    //Recuperer les autres groupes des users charg�s par ldap du groupe
                    RetourAvecListErreurEtWarnings retourChargementGroupesViaLdap = ChargerGroupes(Projet.GestionUtilisateurs.Utilisateurs.Select(s => s.Identifiant).ToList(), liensGroupesUtilisateurs.Select(s => s.idG).Distinct().ToList(), true, false, args);
                    retour.Erreurs.AddRange(retourChargementGroupesViaLdap.Erreurs);
                    retour.Warnings.AddRange(retourChargementGroupesViaLdap.Warnings);
                }

                //Recuperer les utilisateurs des groupes via l'IdP
                List<string> membresDesGroupesNonTrouves = new List<string>();

                if (idGroupes != null && idGroupes.Any() && isChargerUtilisateursDesGroupes)
                {
                    //Pour les groupes avec les users recup par le serveur m.sys
                    foreach (UtilisateurGroupe groupe in Projet.GestionUtilisateurs.Groupes.Where(s => s.IsAD && idGroupes.Contains(s.Identifiant)))
                    {
                        if (groupe.IdUtilisateursDuGroupe == null)
                        {
                            continue;
                        }

                        foreach (string membreDuGroupe in groupe.IdUtilisateursDuGroupe)
                        {
                            Utilisateur user = Projet.GestionUtilisateurs.GetUtilisateurByIdentifiant(membreDuGroupe);
                            Boolean connexionServeurOk = true;
                            if (user == null)
                            {
                                IRetourAvecErreur<GroupePersistantBinaire> retourGroupe = GetPersistance().ChargerUtilisateurOuGroupe(membreDuGroupe, false, false, false, true);
                                connexionServeurOk = retourGroupe.IsOperationReussie;
                                // groupe.IsAD is always true here because of the Where filter
                                // above, so the branch with the member id as sid is the one that
                                // runs.
                                if (groupe.IsAD)
                                {
                                    user = CreerUtilisateurDepuisPersistance(Projet, true, connexionServeurOk, retourGroupe.Retour, GetPersistance(), args, String.Empty, -1, membreDuGroupe);
                                }
                                else
                                {
                                    user = CreerUtilisateurDepuisPersistance(Projet, true, connexionServeurOk, retourGroupe.Retour, GetPersistance(), args);
                                }
                            }

                            // This is called even when user is null, which passes null into
                            // ChargerInfosUtilisateurDepuisIdP.
                            IRetourAvecErreur retourLdap = ChargerInfosUtilisateurDepuisIdP(user, true, connexionServeurOk, membreDuGroupe, null, membresDesGroupesNonTrouves, isRenseignerGroupe, isRenvoyerLesInformationsDeIdp, false, liensGroupesUtilisateurs);
                            if (!retourLdap.IsOperationReussie)
                            {
                                retour.Warnings.Add(retourLdap.ToRetourAvecErreur());
                            }
                            if (user != null && user.IsActif)
                            {
                                groupe.Add(user);
                            }
                        }
                    }
                }
                // Entries containing "CN=" are dropped so that only sid-style group ids are loaded
                // as groups. Duplicates are removed first because several members can report the
                // same group.
                membresDesGroupesNonTrouves = membresDesGroupesNonTrouves.Distinct().Where(s => !s.Contains("CN=")).ToList();
                if (membresDesGroupesNonTrouves.Any())
                {
                    RetourAvecListErreurEtWarnings retourChargeGroupe = ChargerGroupes(new List<String>(), membresDesGroupesNonTrouves, true, true, args);
                    retour.Erreurs.AddRange(retourChargeGroupe.Erreurs);
                    retour.Warnings.AddRange(retourChargeGroupe.Warnings);
                }

                //Ajouter les membres des groupes
                foreach (UtilisateurGroupe groupe in Projet.GestionUtilisateurs.Groupes)
                {
                    // The links gathered from the identity provider are merged into each group's
                    // member ids without duplicates, before LierUtilisateursAuxGroupes turns ids
                    // into objects.
                    groupe.IdUtilisateursDuGroupe.AddRangeIfNotContains(liensGroupesUtilisateurs.Where(s => s.idG == groupe.Identifiant).Select(s => s.idU));
                }
                LierUtilisateursAuxGroupes(Projet.GestionUtilisateurs);
            }

            // Every user in the project is registered again, not only the ones loaded by this
            // call.
            foreach (Utilisateur utilisateur in Projet.GestionUtilisateurs.Utilisateurs)
            {
                Projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(utilisateur);
            }
            return retour;
        }

        /// <summary>
        /// Charger l'utilisateur et ses groupes
        /// </summary>
        /// <param name="login"></param>
        /// <returns></returns>
        public RetourAvecListErreurEtWarnings ChargerUtilisateurAvecGroupes(PersistanceMySystemClientLecture persistance, String login, Int32 idLicence, string sid)
        {
            RetourAvecListErreurEtWarnings retour = new RetourAvecListErreurEtWarnings();

            //Rechercher l'utilisateur en m�moire (contenu dans le projet)
            Utilisateur user = UtilisateurHelper.GetByLogin(Projet.GestionUtilisateurs.Utilisateurs, login);
            // A user already in memory returns at once; only an identity provider user has its
            // groups refreshed, with a forced reload.
            if (user != null)
            {
                if (user.IsAD)
                {
                    ChargerGroupesUtilisateurAd(login, user, retour, true);
                }
                return retour;
            }

            //Rechercher les donn�es depuis le serveur
            RetourAvecErreur<Boolean> isConnexionAuServeurOk = persistance.GetIsGestionUtilisateurPink();
            if (!isConnexionAuServeurOk.IsOperationReussie)
            {
                retour.Erreurs.Add(isConnexionAuServeurOk.ToRetourAvecErreur());
            }
            // When the check fails, the error is recorded but the method carries on with whatever
            // Retour holds.
            Boolean isRenvoyerErreurs = isConnexionAuServeurOk.Retour;

            // The login is tried first and the licence id second. The third call, with the last
            // flag false, tells whether the login names a group, which is refused for sign-in.
            IRetourAvecErreur<GroupePersistantBinaire> retourGetUser = persistance.ChargerUtilisateurOuGroupe(login, !isRenvoyerErreurs, !isRenvoyerErreurs, true, true);
            Boolean connexionServeurOk = retourGetUser.IsOperationReussie;
            if (!connexionServeurOk)
            {
                retourGetUser = persistance.ChargerUtilisateurOuGroupe(idLicence.ToString(), !isRenvoyerErreurs, !isRenvoyerErreurs, false, true);
                connexionServeurOk = retourGetUser.IsOperationReussie;
            }

            if (!connexionServeurOk && persistance.ChargerUtilisateurOuGroupe(login, !isRenvoyerErreurs, !isRenvoyerErreurs, true, false).IsOperationReussie)
            {
                return new RetourAvecListErreurEtWarnings(new RetourAvecErreur(false, Traduction.rs_IlNEstPasPossibleConnecterAvecUnGroupeUtilisateurs), false);
            }

            // Outside the error-reporting mode, any server failure is reported as a wrong login or
            // password.
            if (!connexionServeurOk && !isRenvoyerErreurs)
            {
                return new RetourAvecListErreurEtWarnings(new RetourAvecErreur(false, Traduction.rs_LoginMdpIncorrect), false);
            }

            user = CreerUtilisateurDepuisPersistance(Projet, isRenvoyerErreurs, connexionServeurOk, retourGetUser.Retour, persistance, EnumEnregistrerArgs.ChargementDonneesDictionnaire, login, idLicence, sid);

            if (user != null)
            {
                if (isRenvoyerErreurs)
                {
                    ChargerGroupesUtilisateurAd(login, user, retour, user.IsAD);
                }
                Projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(user);
            }

            return retour;
        }

        /// <summary>
        /// Charger
        /// </summary>
        /// <param name="user"></param>
        /// <param name="erreurs"></param>
        private void ChargerGroupesUtilisateurAd(string login, Utilisateur user, RetourAvecListErreurEtWarnings erreurs, Boolean isRenvoyerInfosIdP)
        {
            Stopwatch chrono = new Stopwatch();
            chrono.Start();
            try
            {
                List<string> membresDesGroupesNonTrouves = new List<string>();
                // No link collection is passed, so group sids reach this method only through
                // membresDesGroupesNonTrouves.
                IRetourAvecErreur retourLdap = ChargerInfosUtilisateurDepuisIdP(user, true, true, user.Identifiant, login, membresDesGroupesNonTrouves, true, true, isRenvoyerInfosIdP, null);
                if (!retourLdap.IsOperationReussie)
                {
                    erreurs.Erreurs.Add(retourLdap.ToRetourAvecErreur());
                }

                RetourAvecListErreurEtWarnings retourChargementGroupesViaLdap = ChargerGroupes(new List<String>() { user.Identifiant }, membresDesGroupesNonTrouves, isRenvoyerInfosIdP, false, EnumEnregistrerArgs.ChargementDonneesDictionnaire);
                erreurs.Erreurs.AddRange(retourChargementGroupesViaLdap.Erreurs);
                erreurs.Warnings.AddRange(retourChargementGroupesViaLdap.Warnings);

                // Loading the groups above also applies to other users; adding the user to its
                // identity provider groups applies only to identity provider users.
                if (!user.IsAD)
                {
                    return;
                }

                //Ajouter les utilisateurs des groupes actif ad de ce user
#if GROUPES_ACTIFS_LDAP
                Projet.GestionUtilisateurs.Groupes.Where(s => membresDesGroupesNonTrouves.Contains(s.Identifiant)).Where(s => s.IsAD && s.IsChargedFromLdap && s.IsActif).ForEach(s => s.Add(user));
#endif

                //Ajouter les membres des groupes
                membresDesGroupesNonTrouves.Select(membreDuGroupe => Projet.GestionUtilisateurs.GetGroupeByIdentifiant(membreDuGroupe)).Where(s => s != null).ForEach(s => s.Add(user));

                LierUtilisateursAuxGroupes(Projet.GestionUtilisateurs);
            }
            finally
            {
                chrono.Stop();
                // The elapsed time is logged in the finally block, so it is also written when an
                // exception is thrown.
                EnumLogHelper.Ecrire(EnumJournalDiagnostic.ServiceInterne, () => "ChargerUtilisateurDepuisLdap" + ":" + chrono.Elapsed);
            }
        }

        /// <summary>
        /// Charger l'identifiant de connexion du projet
        /// </summary>
        /// <returns></returns>
        public IRetourAvecErreur ChargerIdentifiantConnexion()
        {
            return GetPersistance().ChargerIdentifiantConnexion(Projet.IdentifiantConnexion);
        }

        /// <param name="gestion"></param>
        private static void LierUtilisateursAuxGroupes(GestionUtilisateurs gestion)
        {
            foreach (UtilisateurGroupe groupe in gestion.Groupes)
            {
                // Ids with no matching user are skipped. If IdUtilisateursDuGroupe is null this
                // throws, unlike the null check made in ChargerUtilisateursAvecGroupes.
                foreach (String utilsiateurId in groupe.IdUtilisateursDuGroupe)
                {
                    Utilisateur user = gestion.GetUtilisateurByIdentifiant(utilsiateurId);
                    if (user == null)
                    {
                        continue;
                    }
                    groupe.Add(user);
                }
            }
        }

        /// <param name="projetTrad"></param>
        /// <param name="connexionServeurOk"></param>
        /// <param name="persistance"></param>
        /// <param name="args"></param>
        /// <param name="login"></param>
        /// <param name="idLicence"></param>
        /// <returns></returns>
        private static Utilisateur CreerUtilisateurDepuisPersistance(Projet projetTrad, Boolean isRenvoyerErreurs, Boolean connexionServeurOk, GroupePersistantBinaire groupePersistance, PersistanceMySystemClientLecture persistance, EnumEnregistrerArgs args, String login = "", Int32 idLicence = -1, String sid = "")
        {
            // When the flag is set, a bare user is built from the login, licence id and sid and is
            // added to the project before loading, so it stays in the project even when
            // connexionServeurOk is false and nothing is read into it.
            if (isRenvoyerErreurs)
            {
                Utilisateur utilisateurAnonyme = new Utilisateur(projetTrad, projetTrad.GestionUtilisateurs)
                {
                    Login = login,
                    IdUtilisateurLicence = idLicence,
                    Sid = !String.IsNullOrEmpty(sid) ? sid : String.Empty
                };

                projetTrad.GestionUtilisateurs.Utilisateurs.Add(utilisateurAnonyme);

                if (connexionServeurOk)
                {
                    EnregistrableHelper.Charger(utilisateurAnonyme, groupePersistance, args, false);
                }

                return utilisateurAnonyme;
            }

            //Pour charger l'utilisateur tous les utilisateurs de l'arbre
            List<UtilisateurGrayBase> tousLesUtilisateurs = new List<UtilisateurGrayBase>();
            GardaniaUserPreferences userP = new GardaniaUserPreferences(projetTrad, String.Empty);
            EnregistrableHelper.Charger(userP, groupePersistance, args, true);
            tousLesUtilisateurs.Add(userP);
            String nomDuParentEventuel = userP.UtilisateurParent;

            // Follows the UtilisateurParent chain upward one server call at a time; it stops at
            // the first entry with no parent or at the first failed load, so a chain whose parents
            // point back into it never ends.
            while (!String.IsNullOrEmpty(nomDuParentEventuel))
            {
                IRetourAvecErreur<GroupePersistantBinaire> retourGetParent = persistance.ChargerUtilisateurOuGroupe(nomDuParentEventuel, true, true, true, false);
                if (retourGetParent.IsOperationReussie)
                {
                    UtilisateurGrayBase parent = projetTrad.GestionUtilisateurs.ChargerUtilisateurGrayBase(retourGetParent.Retour.ToGroupePersistantDico());
                    EnregistrableHelper.Charger(parent, retourGetParent.Retour, args, true);
                    tousLesUtilisateurs.Add(parent);
                    nomDuParentEventuel = parent.UtilisateurParent;
                }
                else
                {
                    nomDuParentEventuel = String.Empty;
                }
            }

            //Charger les parents et enfants
            //Trouver le parent et enfant de chaque utilisateurs
            foreach (UtilisateurGrayBase user in tousLesUtilisateurs.ToList())
            {
                if (String.IsNullOrEmpty(user.UtilisateurParent))
                {
                    continue;
                }

                // Taking the user out of the top-level list is what leaves only the root in the
                // list once every parent link has been set, and tousLesUtilisateurs[0] below
                // depends on that.
                tousLesUtilisateurs.Remove(user);

                // Only entries that have a parent are removed before the lookup, so the search
                // runs over the remaining roots and their already linked children; if no match is
                // found, parent is null and the next line throws.
                UtilisateurGrayBase parent = MyKernel.BI.BI.Helper.NomHelper.GetByNomOrDefault(UtilisateurGrayTraversal.ParcourirTous(tousLesUtilisateurs), user.UtilisateurParent);
                user.SetParent(parent);
                parent.GetChildren().Add(user);
            }
            //Ajouter les utilisateurs des nouveaux groupes
            projetTrad.GestionUtilisateurs.ChargerUtilisateurGrayBase(tousLesUtilisateurs[0]);
            //Retourner l'utilisateurReel
            return projetTrad.GestionUtilisateurs.GetUtilisateurByLogin(userP.Nom, userP.IsActiveDirectory);
        }

        private IRetourAvecErreur ChargerInfosUtilisateurDepuisIdP(Utilisateur user, Boolean isRenvoyerErreurs, Boolean connexionServeurOk, String sidUtilisateurMsystem, String login, List<String> sidGroupesTrouves, Boolean isRenseignerGroupe, Boolean isRetournerUtilisateurParLdap, Boolean isForcerRechargementIdP, ICollection<(String idG, String idU)> liensGroupesUtilisateurs)
        {
            //Charger le user depuis le ldap
            if (user.IsUserLicence && !user.IsChargedFromLicence)
            {
                using (SimpleLicenseSession sessionLicence = new SimpleLicenseSession((ConfigurationMySystemBase)GetConfiguration() as ConfigurationServeur))
                {
                    RetourAvecErreur<UserLicenceDTO> retourGetUserLicence = sessionLicence.GetUserLicence(user.IdUtilisateurLicence);
                    if (!retourGetUserLicence.TryGetRetour(out UserLicenceDTO retourUserLicence))
                    {
                        return retourGetUserLicence;
                    }

                    user.ChargerDepuisLicence(retourUserLicence);
                }
            }

            if (!isRetournerUtilisateurParLdap || !user.IsAD)
            {
                return RetourAvecErreur.OperationReussie;
            }

            // An earlier provider load is reused unless a reload is forced.
            if (user.IsChargedFromLdap && !isForcerRechargementIdP)
            {
                return RetourAvecErreur.OperationReussie;
            }

            IRetourAvecErreur<InfoUtilisateurIdentityProvider> retourInfoUtilisateur;
            //R�cup�rer les infos depuis le serveur
            if (isRenvoyerErreurs && connexionServeurOk)
            {
                retourInfoUtilisateur = PersistanceProjetHelper.GetInformationsUtilisateurFromIdPBySidOuNom(user.Sid, user.Login, isRenseignerGroupe, (ConfigurationMySystemBase)GetConfiguration() as ConfigurationServeur, InfoCompte.GetConfigurationIdentityProvider());
            }
            else
            {
                retourInfoUtilisateur = PersistanceProjetHelper.GetInformationsUtilisateurFromIdPBySidOuNom(sidUtilisateurMsystem, login, isRenseignerGroupe, (ConfigurationMySystemBase)GetConfiguration() as ConfigurationServeur, InfoCompte.GetConfigurationIdentityProvider());
            }

            if (!retourInfoUtilisateur.TryGetRetour(out InfoUtilisateurIdentityProvider infoIdPUtilisateur))
            {
                return retourInfoUtilisateur;
            }
            if (!user.IsChargedFromLdap)
            {
                user.ChargerFromLdap(infoIdPUtilisateur, true);
            }

            if (!isRenseignerGroupe)
            {
                return RetourAvecErreur.OperationReussie;
            }

            // Group sids are reported only when groups were asked for; both output collections are
            // optional.
            sidGroupesTrouves?.AddRange(infoIdPUtilisateur.SidGroupes);
            if (liensGroupesUtilisateurs != null)
            {
                liensGroupesUtilisateurs.AddRangeIfNotContains(infoIdPUtilisateur.SidGroupes.Select(s => (s, user.Identifiant)));
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// R�cup�rer les groupes
        /// </summary>
        /// <param name="idUtilisateurs"></param>
        /// <param name="idgroupes"></param>
        /// <param name="isChargerGroupeAdPur"></param>
        /// <returns></returns>
        public RetourAvecListErreurEtWarnings ChargerGroupes(List<String> idUtilisateurs, List<String> idgroupes, Boolean isChargerGroupeAdPur, Boolean isRecupererUtilisateurDesGroupesIdP, EnumEnregistrerArgs args)
        {
            Stopwatch chrono = new Stopwatch();
            chrono.Start();

            //Charger ce groupe depuis m.sys
            RetourAvecErreur<List<GroupePersistantBinaire>> retourListeGroupe = GetPersistance().ChargerGroupes(idUtilisateurs, idgroupes, true);
            if (!retourListeGroupe.TryGetRetour(out List<GroupePersistantBinaire> listGroupe))
            {
                return new RetourAvecListErreurEtWarnings(retourListeGroupe.ToRetourAvecErreur());
            }
            RetourAvecErreur<List<GroupePersistantBinaire>> retourListGroupeSansLoginMdp = GetPersistance().ChargerGroupes(idUtilisateurs, idgroupes, false);
            if (!retourListGroupeSansLoginMdp.TryGetRetour(out List<GroupePersistantBinaire> listGroupeSansLoginMdp))
            {
                return new RetourAvecListErreurEtWarnings(retourListGroupeSansLoginMdp.ToRetourAvecErreur());
            }

            Dictionary<String, GroupePersistantDico> groupesRecuperes = new Dictionary<string, GroupePersistantDico>();
            foreach (GroupePersistantDico persistanceGroupe in listGroupeSansLoginMdp.Select(s => s.ToGroupePersistantDico()))
            {
                var id = persistanceGroupe.GetPropriete("GroupeNatif", String.Empty);
                if (!String.IsNullOrEmpty(id))
                {
                    // If two groups share a GroupeNatif, the later one replaces the earlier entry
                    // without an error.
                    groupesRecuperes[id] = persistanceGroupe;
                }
            }

            EnumLogHelper.Ecrire(EnumJournalDiagnostic.ServiceInterne, () => "ChargerGroupes" + ":" + chrono.Elapsed);
            chrono.Restart();
            RetourAvecListErreurEtWarnings retour = new RetourAvecListErreurEtWarnings();
            foreach (GroupePersistantBinaire groupePersistant in listGroupe)
            {
                GroupePersistantDico groupePersistantDico = groupePersistant.ToGroupePersistantDico();
                String sid;
                // Sid is preferred as the group key and GroupeNatif is used when Sid is absent; a
                // null value becomes the empty string so the identifier lookup and dictionary
                // access that follow do not receive null.
                if (groupePersistantDico.Contains("Sid"))
                {
                    sid = groupePersistantDico.GetPropriete("Sid", String.Empty);
                }
                else
                {
                    sid = groupePersistantDico.GetPropriete("GroupeNatif", String.Empty);
                }
                if (sid == null)
                {
                    sid = string.Empty;
                }

                UtilisateurGroupe groupe = Projet.GestionUtilisateurs.GetGroupeByIdentifiant(sid);

                if (groupe == null)
                {
                    groupe = new UtilisateurGroupe(Projet, Projet.GestionUtilisateurs);
                    if (groupesRecuperes.ContainsKey(sid))
                    {
                        var retourCharger = groupe.Charger(groupesRecuperes[sid], args, false);
                        if (!retourCharger.IsOperationReussie)//Ne devrait jamais se passer car ce charge normalement que des donn�es en m�moire
                        {
                            retour.Erreurs.AddRange(retourCharger.Erreurs);
                        }
                    }

                    var retourG = EnregistrableHelper.Charger(groupe, groupePersistant, args, false);
                    if (!retourG.IsOperationReussie)
                    {
                        retour.Erreurs.AddRange(retourG.Erreurs);
                    }
                    Projet.GestionUtilisateurs.Groupes.Add(groupe);
                }
                else
                {
                    // An existing group is reset before being reloaded, so what is in memory is
                    // replaced instead of merged with the new server data.
                    groupe.InitialiserGroupe();
                    if (groupesRecuperes.ContainsKey(sid))
                    {
                        var retourCharger = groupe.Charger(groupesRecuperes[sid], args, false);
                        if (!retourCharger.IsOperationReussie)//Ne devrait jamais se passer car ce charge normalement que des donn�es en m�moire
                        {
                            retour.Erreurs.AddRange(retourCharger.Erreurs);
                        }
                    }

                    var retourG = EnregistrableHelper.Charger(groupe, groupePersistant, args, false);
                    if (!retourG.IsOperationReussie)
                    {
                        retour.Erreurs.AddRange(retourG.Erreurs);
                    }
                }

                // This applies only when an identity provider is configured. Without a member
                // lookup, the group is marked as loaded from its own name and sid only, so later
                // passes skip it.
                if (InfoCompte.IdentityProviderType != EnumIdentityProviderType.Aucun && groupe.IsAD && !groupe.IsChargedFromLdap)
                {
                    if (isRecupererUtilisateurDesGroupesIdP)
                    {
                        var retourInfoGroupe = GetInfoGroupeFromIdPBySid(groupe.Sid);
                        if (!retourInfoGroupe.TryGetRetour(out var infoGroupe))
                        {
                            retour.Erreurs.Add(retourInfoGroupe.ToRetourAvecErreur());
                        }
                        else
                        {
                            groupe.ChargerFromLdap(infoGroupe);
                        }
                    }
                    else
                    {
                        //Charger le minimum d'informations
                        groupe.ChargerFromLdap(new InfoGroupeIdentityProvider() { Nom = groupe.Nom, Sid = groupe.Sid });
                    }
                }
            }

            EnumLogHelper.Ecrire(EnumJournalDiagnostic.ServiceInterne, () => "ChargerGroupes_ChargerGroupeFromM.Sys" + ":" + chrono.Elapsed);
            chrono.Restart();
            //Charger les groupes AD qui ne sont pas chargés via mSys
            if (isChargerGroupeAdPur && InfoCompte.IdentityProviderType != EnumIdentityProviderType.Aucun)
            {
                // A ConcurrentBag is used because the Parallel.ForEach body adds to it from
                // several threads; Groupes is only changed after the loop ends.
                var listeGroupeSupplementaire = new ConcurrentBag<UtilisateurGroupe>();
                using (MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient client = new MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient((ConfigurationMySystemBase)GetConfiguration() as ConfigurationServeur, InfoCompte.GetConfigurationIdentityProvider(), new MyIdentityProvider.Service.Classe.ServiceIdentityProviderCallBackBouchon()))
                {
                    // Group ids are deduplicated with ordinal comparison, so ids that differ only
                    // in case are each queried. The lookups run in parallel and share one client.
                    Parallel.ForEach(idgroupes.Distinct(StringComparer.Ordinal), groupeId =>
                    {
                        RetourGetGroupe retourGetGroupe = MyIdentityProvider.Service.Classe.ServiceIdentityProviderHelper.ObtenirGroupe(client, groupeId);
                        if (retourGetGroupe.Retour == null)
                        {
                            return;
                        }
                        InfoGroupeIdentityProvider groupeInfoIdP = (InfoGroupeIdentityProvider)retourGetGroupe.Retour;

                        UtilisateurGroupe groupe = new UtilisateurGroupe(Projet, Projet.GestionUtilisateurs);
                        groupe.ChargerFromLdap(groupeInfoIdP);
                        listeGroupeSupplementaire.Add(groupe);
                    }
                    );
                }

                if (listeGroupeSupplementaire.Any())
                {
                    // Groups already present in Groupes, such as those loaded from the server
                    // above, are not appended again.
                    Projet.GestionUtilisateurs.Groupes.AddRange(listeGroupeSupplementaire.Where(g => Projet.GestionUtilisateurs.GetGroupeByIdentifiant(g.Identifiant) == null).ToList());
                }
            }
            chrono.Stop();
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.ServiceInterne, () => "ChargerGroupes_ChargerGroupeFromLdap" + ":" + chrono.Elapsed);
            return retour;
        }

        /// <summary>
        /// R�cup�rer les informations profils utilisateur
        /// </summary>
        /// <param name="recherche"></param>
        public IRetourAvecErreur<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursFromIdPBySearch(string recherche, Boolean isRecupererGroupes)
        {
            using (MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient client = PersistanceProjetHelper.GetServiceIdentityProvider(this))
            {
                return client.GetInfosUtilisateursBySearch(recherche, isRecupererGroupes);
            }
        }

        public IRetourAvecErreur<InfoUtilisateurIdentityProvider> GetInfoUtilisateurFromIdPBySid(string sidUtilisateur, Boolean isRecupererGroupes)
        {
            using (MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient client = PersistanceProjetHelper.GetServiceIdentityProvider(this))
            {
                return client.GetInfoUtilisateurBySid(sidUtilisateur, isRecupererGroupes, false, false);
            }
        }

        public IRetourAvecErreur<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursFromIdPBySids(IList<string> sidsUtilisateurs)
        {
            using (MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient client = PersistanceProjetHelper.GetServiceIdentityProvider(this))
            {
                return client.GetInfosUtilisateursBySids(sidsUtilisateurs);
            }
        }

        public IRetourAvecErreur<InfoGroupeIdentityProvider> GetInfoGroupeFromIdPBySid(string sidGroupe)
        {
            using (MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient client = PersistanceProjetHelper.GetServiceIdentityProvider(this))
            {
                return client.GetInfoGroupeBySid(sidGroupe);
            }
        }

        /// <summary>
        /// Rechercher les groupes depuis l'identityProvider
        /// </summary>
        /// <returns></returns>
        public IRetourAvecErreur<List<InfoGroupeIdentityProvider>> GetInformationsGroupesFromIdPBySearch(string recherche)
        {
            MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient client = new MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient((MyIdentity.BI.Interface.IReadOnlyConfigurationServeur)(GetConfiguration() as ConfigurationServeur), InfoCompte.GetConfigurationIdentityProvider(), new MyIdentityProvider.Service.Classe.ServiceIdentityProviderCallBackBouchon());
            try
            {
                return client.GetInfosGroupesBySearch(recherche);
            }
            finally
            {
                client.Dispose();
            }
        }

        /// <summary>
        /// Récupérer les utilisateurs depuis le groupe
        /// </summary>
        /// <param name="sidGroupe"></param>
        public RetourAvecErreur<List<string>> GetSidUtilisateursFromGroupeBySid(string sidGroupe)
        {
            using (MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient client = PersistanceProjetHelper.GetServiceIdentityProvider(this))
            {
                var retour = client.GetSidUtilisateursFromGroupeBySid(sidGroupe);
                if (retour.TryGetRetour(out List<string> utilisateurs))
                {
                    return utilisateurs;
                }
                return new RetourAvecErreur<List<string>>(retour);
            }
        }

        /// <summary>
        /// R�cup�rer les utilisateurs depuis le groupe
        /// </summary>
        /// <param name="sidGroupe"></param>
        public RetourAvecErreur<List<InfoUtilisateurIdentityProvider>> GetUtilisateursFromGroupeBySid(string sidGroupe)
        {
            using (MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient client = PersistanceProjetHelper.GetServiceIdentityProvider(this))
            {
                var retour = client.GetUtilisateursDuGroupe(sidGroupe, false);
                if (retour.TryGetRetour(out List<InfoUtilisateurIdentityProvider> utilisateurs))
                {
                    return utilisateurs;
                }
                return new RetourAvecErreur<List<InfoUtilisateurIdentityProvider>>(retour);
            }
        }

        /// <summary>
        /// Charger les utilisateurs depuis
        /// </summary>
        /// <returns></returns>
        [Obsolete("Eviter de l'utiliser car ce n'est pas optimisé")]
        public IRetourAvecErreur ChargerGestionUtilisateursComplete(GestionUtilisateurs gestion, Utilisateur user = null, Boolean isEtablirLiensUsersGroups = true, Boolean isChargerLoginIdP = false)
        {
            IRetourAvecErreur retour = GetPersistance().ChargerUtilisateurs(gestion);
            if (!retour.IsOperationReussie)
            {
                return retour;
            }

            // The caller's user is put back when the reload did not include it; its identity
            // provider state is reset first so that it is fetched again.
            if (user != null && MyKernel.BI.BI.Helper.IdentifiableHelper.GetByIdentifiant(gestion.Utilisateurs, user.Identifiant) == null)
            {
                user.ResetLdapState();
                gestion.AjouterUtilisateurAGestionEtGroupeBase(user);
            }
            if (!isEtablirLiensUsersGroups)
            {
                return RetourAvecErreur.OperationReussie;
            }

            return PersistanceProjetHelper.SynchronizeUsersAndGroups(gestion, ((ConfigurationMySystemBase)GetConfiguration()) as ConfigurationServeur, InfoCompte.GetConfigurationIdentityProvider(), isChargerLoginIdP);
        }

        #endregion init

        #region public

        /// <summary>
        /// Se d�connecter
        /// </summary>
        /// <returns>Retourne vrai si les param�tres utilisateur ont �t� r��crit � la fermeture</returns>
        public IRetourAvecErreur Deconnecter(bool isDeconnecterService)
        {
            IRetourAvecErreur retour = RetourAvecErreur.OperationReussie;
            // The server is told of the disconnection only on request, but the local clients are
            // always disposed and cleared.
            if (isDeconnecterService && PersistanceMySystem != null)
            {
                retour = PersistanceMySystem.Deconnecter();
            }
            PersistanceMySystem?.Dispose();
            authentificationClient?.Dispose();
            PersistanceMySystem = null;
            authentificationClient = null;
            if (Projet != null)
            {
                foreach (DossierPublied dossier in Projet.DossierPublies)
                {
                    // Models are marked as not loaded before the project is dropped, so a later
                    // load reads them again.
                    foreach (Modele modele in dossier.Modeles)
                    {
                        modele.IsCharged = false;
                    }
                }
                Projet = null;
            }

            return retour;
        }

        #region creation / chargement du projet

        public RetourAvecErreur<Projet> CreerProjet(Projet projet = null)
        {
            IRetourAvecErreur retour = GetConfiguration().IsValide();
            if (retour.IsOperationReussie)
            {
                if (PersistanceMySystem == null)
                {
                    RetourAvecErreur initiliserPersistance = InitialiserPersistance(FabriqueServicePersistanceMySystemCallBack.CreateCallBack(), String.Empty);
                    if (!initiliserPersistance.IsOperationReussie)
                    {
                        return new RetourAvecErreur<Projet>(initiliserPersistance);
                    }
                }
                // An existing project is kept and the argument is ignored; a new one is built for
                // the product only when none is given.
                if (Projet == null)
                {
                    if (projet != null)
                    {
                        Projet = projet;
                    }
                    else
                    {
                        Projet = MyCore.FW.Classe.Fabrique<EnumProduit, Projet>.Fabriquer(product);
                    }
                }

                retour = GetPersistance().ChargerProjet(Projet, true);
                if (retour.IsOperationReussie)
                {
                    Projet.CreerDatawarehouseSiNull();
                    return RetourAvecErreurHelper.Create(Projet);
                }

                return new RetourAvecErreur<Projet>(retour);
            }
            return new RetourAvecErreur<Projet>(retour);
        }

        #endregion creation / chargement du projet

        #endregion public

        #endregion public
    }
}
