using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MyKernel.BI.BI.Interface;
using MyCore.FW.Interface;
using MyKernel.BI.BI;
using System.ServiceModel;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Securite.Classe;
using MyIdentityProvider.Service.Classe;
using MyIdentity.BI.Interface;
using GalroVik.FW;
using MyException.FW.Interface;
using MyException.FW.Classe;
using MyIdentityProvider.Abstraction;
using MyIdentityProvider.Abstraction.Interface;
using MyKernel.BI.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentityProvider.Abstraction.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Execution.Formule;
using MyTranslation.FW;

namespace MyKernel.BI.BI.Classe
{
    public static partial class PersistanceProjetHelper
    {
        internal static RetourAvecErreur<bool> TestConnexionIdentityProvider(ConfigurationServeur configuration, bool isCrawling, IConfigurationIdentityProvider infoIdentityProvider)
        {
            // An identity-provider test is only run while crawling and with a valid configuration.
            // The result value says whether a test was actually run, and true means it ran and
            // succeeded.
            if(isCrawling && infoIdentityProvider.IsValide())
            {
                using(ServiceIdentityProviderClient serviceIdentityProviderClient = new ServiceIdentityProviderClient(configuration, infoIdentityProvider, new ServiceIdentityProviderCallBackBouchon(),null))
                {
                    RetourAvecErreur retourTestServiceIdentityProvider = serviceIdentityProviderClient.TesterConnexion();
                    if(!retourTestServiceIdentityProvider.IsOperationReussie)
                    {
                        return retourTestServiceIdentityProvider.ToRetour<bool>();
                    }
                }
                return new RetourAvecErreur<bool>(true, true);
            }
            else
            {
                return new RetourAvecErreur<bool>(false, true);
            }
        }

        public static RetourAvecErreur GetInformationsUserByLicenceId(Utilisateur user, int licenceId, ConfigurationServeur? configuration)
        {
            // With no configuration, the user is left unchanged and a success is returned.
            if(configuration != null)
            {
                using(SimpleLicenseSession userLicenceDTOActor = new SimpleLicenseSession(configuration))
                {
                    RetourAvecErreur<UserLicenceDTO> retourLicence = userLicenceDTOActor.GetLicenseById(licenceId);
                    if(!retourLicence.IsOperationReussie)
                    {
                        return retourLicence.ToRetourAvecErreur();
                    }
                    else
                    {
                        user.ChargerDepuisLicence(retourLicence.Retour);
                    }
                }
            }
            return RetourAvecErreur.OperationReussie;
        }

		public static IRetourAvecErreur ChargerModeleEtConnexion(Projet? projet, PersistanceMySystemClientLecture persistance, Modele modele, bool isForcer)
		{
			// Does nothing unless the load is forced or the model is not yet loaded. An already
			// loaded model is returned as a success untouched.
			if(isForcer || !modele.IsCharged)
			{
				IRetourAvecErreur retourModele = persistance.ChargerModeleEtConnexion(modele, isForcer, true);
				if(!retourModele.IsOperationReussie)
				{
					return retourModele;
				}

				// Without a project, the steps below that need project tokens or source models are
				// skipped, and the load still counts as a success.
				if(projet == null)
				{
					return RetourAvecErreur.OperationReussie;
				}

				ModeleFichier? modeleFichier = modele as ModeleFichier;
				if(modeleFichier != null)
				{
					ConnexionWebService? connexionWebService = modeleFichier.GetConnexionWebServiceParent();
					// Copies the project's OAuth token into the file model's parent web-service
					// connection, so it uses the current token value. It is done only when the
					// token identifier resolves in the project.
					if(connexionWebService != null && !String.IsNullOrEmpty(connexionWebService.IdTokenOAuth))
					{
						TokenBase? token = projet.Tokens.GetByIdentifiant(connexionWebService.IdTokenOAuth!);
						if(token != null)
						{
							connexionWebService.TokenOAuth.Copy(token, CopyArgs.Defaut);
						}
					}
				}

				ConnexionBaseDeDonnee? connexionBaseDeDonnee = modele.GetConnexionBaseDeDonneeParent();
				if(connexionBaseDeDonnee != null)
				{
					// Tokens are attached only when at least one database of the connection has
					// its lookup table attached and loaded.
#if TABLE_CORRESPONDANCE_RATTACHEE
					if(connexionBaseDeDonnee.BaseDeDonnees.Any(x => x.IsRattacheTableCorrespondanceCharge))
					{
						connexionBaseDeDonnee.AttachCDataTokens(projet);
					}
#endif
				}

				// Après le chargement des métadata, on remet à jour les références aux modèles sources (si des colonne ont été rajoutées ou supprimées).
				if(modele.IsModeleDW) {
					modele.AffecterTableModeleSourceDW(projet);
				}
			}
			return RetourAvecErreur.OperationReussie;
		}

        public static IRetourAvecErreur ChargerConnexion(PersistanceMySystemClientLecture persistance, ConnexionBase connexion, bool isLoadTable, bool isForcer)
        {
                IRetourAvecErreur retourModele = persistance.ChargerConnexion(connexion, isLoadTable, isForcer);
                if(!retourModele.IsOperationReussie)
                {
                    return retourModele;
                }

            return RetourAvecErreur.OperationReussie;
        }
        public static IRetourAvecErreur ChargerTableDeCorrespondance(PersistanceMySystemClientLecture persistance, TableCorrespondance table, string? derniereCleACharger = null)
        {
            IRetourAvecErreur retourModele = persistance.ChargerTableCorrespondance(table, derniereCleACharger);
            if(!retourModele.IsOperationReussie)
            {
                return retourModele;
            }

            return RetourAvecErreur.OperationReussie;
        }
        /// <summary>
        /// Tries to load every lookup table used by the fields, the group filter and the having
        /// filter. Failures do not stop the loop. Their messages are joined one per line, and the
        /// overall result fails if any single load failed.
        /// </summary>
        public static RetourAvecErreur ChargerTableDeCorrespondance(IEnumerable<IFormuleBI> champs, IFiltreGroupeExecution? groupe, IFiltreGroupeExecution? groupeHaving, PersistanceMySystemClientLecture persistance)
        {
            bool isOk = true;
            string messageErreur = String.Empty;
            var formuleWithCorrespondances = champs.Where(x => x.FormuleWithCorrespondances != null);
            foreach(TableCorrespondance table in formuleWithCorrespondances.SelectMany(x => x.FormuleWithCorrespondances!.GetCorrespondances().Select(y => y.TableCorrespondance)).ToList())
            {
                // Formulas may yield correspondences whose table is null, and those are skipped.
                if(table != null)
                {
                    IRetourAvecErreur retourModele = persistance.ChargerTableCorrespondance(table, null);
                    if(!retourModele.IsOperationReussie)
                    {
                        isOk = false;
                        messageErreur += retourModele.MessageErreur + Environment.NewLine;
                    }
                }
            }
            if(groupe != null)
            {
                RetourAvecErreur messageTmp = ChargerTableDeCorrespondance(groupe, persistance);
                if(!messageTmp.IsOperationReussie)
                {
                    isOk = false;
                    messageErreur += messageTmp.MessageErreur + Environment.NewLine;
                }
            }
            if(groupeHaving != null)
            {
                RetourAvecErreur messageTmp = ChargerTableDeCorrespondance(groupeHaving, persistance);
                if(!messageTmp.IsOperationReussie)
                {
                    isOk = false;
                    messageErreur += messageTmp.MessageErreur + Environment.NewLine;
                }
            }
            return new RetourAvecErreur(isOk, messageErreur, null, false, null);
        }

        private static RetourAvecErreur ChargerTableDeCorrespondance(IFiltreGroupeExecution groupe, PersistanceMySystemClientLecture persistance)
        {
            bool isOk = true;
            string messageErreur = String.Empty;
            var filtres = groupe.Enumerer().OfType<IFiltreExecution>().Where(x => x.FormuleTelbeZa != null).SelectMany(x => x.FormuleTelbeZa!.GetCorrespondances());
            foreach(FormuleCorrespondance extraireTablesDeCorrespondance in filtres)
            {
                IRetourAvecErreur retourModele = persistance.ChargerTableCorrespondance(extraireTablesDeCorrespondance.TableCorrespondance, null);
                if(!retourModele.IsOperationReussie)
                {
                    isOk = false;
                    messageErreur += retourModele.MessageErreur + Environment.NewLine;
                }
            }
            return new RetourAvecErreur(isOk, messageErreur, null, false, null);
        }

        public static IRetourAvecErreur<InfoUtilisateurIdentityProvider> GetInformationsUtilisateurFromIdPBySidOuNom(string sid, string login, bool isRecupererGroupes, ConfigurationServeur configurationServeur, IConfigurationIdentityProvider configurationIdentityProvider)
        {
            using(ServiceIdentityProviderClient serviceIdentityProviderClient = new ServiceIdentityProviderClient(configurationServeur, configurationIdentityProvider, new ServiceIdentityProviderCallBackBouchon(), null))
            {
                return GetInformationsUtilisateurFromIdPBySidOuNom(sid, login, isRecupererGroupes, serviceIdentityProviderClient);
            }
        }

        private static IRetourAvecErreur<InfoUtilisateurIdentityProvider> GetInformationsUtilisateurFromIdPBySidOuNom(string sid, string login, bool isRecupererGroupes, ServiceIdentityProviderClient serviceIdentityProviderClient)
        {
            var listErreurs = new RetourAvecListErreur();
            // The SID takes priority. The login is only tried when the SID is null or empty, not
            // when a SID lookup fails. When both are empty, a failed result with an empty error
            // list is returned.
            if(!string.IsNullOrEmpty(sid))
            {
                RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> retour = serviceIdentityProviderClient.GetInfoUtilisateurBySid(sid, isRecupererGroupes);
                if(retour.IsOperationReussie)
                {
                    return retour;
                }
                else
                {
                    // An unreachable identity provider returns its own result at once, so the
                    // caller can tell that case apart from a user who was not found.
                    if(!retour.IsIdentityProviderAccessible)
                    {
                        return retour;
                    }

                    listErreurs.Erreurs.Add(retour.ToRetourAvecErreur());
                }
            }
            else if(!string.IsNullOrEmpty(login))
            {
                RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> retour = serviceIdentityProviderClient.GetInfoUtilisateurByNom(login, isRecupererGroupes);
                if(retour.IsOperationReussie)
                {
                    return retour;
                }
                else
                {
                    if(!retour.IsIdentityProviderAccessible)
                    {
                        return retour;
                    }

                    listErreurs.Erreurs.Add(retour.ToRetourAvecErreur());
                }
            }

            return new RetourAvecErreur<InfoUtilisateurIdentityProvider>(listErreurs.MessageErreur, listErreurs.DetailErreur);
        }

        /// <summary>
        /// Reloads every non-local user and group from the identity provider, then refreshes
        /// licence-backed users. The total time is always logged, even when an early return or an
        /// exception occurs.
        /// </summary>
        internal static RetourAvecErreur<(bool IsRechargerInfoGroupesUserLicence, bool IsSidChanged)> SynchronizeUsersAndGroups(GestionUtilisateurs gestionUtilisateur, ConfigurationServeur configuration, IConfigurationIdentityProvider configurationIdentityProvider, bool rechargerGroupes)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            try
            {
                bool infoLdapNonChargees = false;
                bool isSidChanged = false;
                string messageIdentityProvider = String.Empty;
                string messageWarning = String.Empty;
#if SYNCHRONISATION_LDAP
                var utilisateursArecharger = gestionUtilisateur.Utilisateurs.Where(x => x.LdapVisibilite != LdapVisibilite.Local).ToList();
                var groupesArecharger = gestionUtilisateur.Groupes.Where(x => x.LdapVisibilite != LdapVisibilite.Local).ToList();
                if(utilisateursArecharger.Any() || groupesArecharger.Any())
                {
                    // Decides how group membership is rebuilt. When there are fewer than ten users
                    // per group, the groups are filled from each user's group SIDs. Otherwise each
                    // group is filled from its own member SIDs. For example, 30 users and 5 groups
                    // gives 30 < 50, so the user side is used.
                    bool rechargerInfoGroupesUserLicence = IsRechargerInfosUsersLicence(utilisateursArecharger.Count, groupesArecharger.Count);
                    using(ServiceIdentityProviderClient serviceIdentityProviderClient = new ServiceIdentityProviderClient(configuration, configurationIdentityProvider, new ServiceIdentityProviderCallBackBouchon(), null))
                    {
                        var retourRechargementUtilisateurs = serviceIdentityProviderClient.GetInfosUtilisateursBySids(utilisateursArecharger.Select(x => x.Sid).ToList());
                        // If the bulk lookup by SID fails, nothing has been modified yet. The call
                        // returns a failed result with (true, false), before any user or group is
                        // reloaded.
                        if(!retourRechargementUtilisateurs.TryGetRetour(out List<InfoUtilisateurIdentityProvider>? infosUserLdap))
                        {
                            return new RetourAvecErreur<(bool IsRechargerInfoGroupesUserLicence, bool IsSidChanged)>((true, false), false, retourRechargementUtilisateurs.MessageErreur, retourRechargementUtilisateurs.DetailErreur);
                        }
                        if(!serviceIdentityProviderClient.GetInfosGroupesBySids(groupesArecharger.Select(x => x.Sid).ToList()).TryGetRetour(out List<InfoGroupeIdentityProvider>? infosLdapGroupes))
                        {
                            return new RetourAvecErreur<(bool IsRechargerInfoGroupesUserLicence, bool IsSidChanged)>((true, false), false, retourRechargementUtilisateurs.MessageErreur, retourRechargementUtilisateurs.DetailErreur);
                        }

                        //Recharger les informations du groupes depuis le LDAP
                        List<string> groupesNonTrouvee = new List<string>();
                        foreach(var groupe in groupesArecharger)
                        {
                            //on retrouve le groupes dans la lsite des groupes
                            if(infosLdapGroupes.FirstOrDefault(x => x.Sid == groupe.Sid) is InfoGroupeIdentityProvider infoGroupe)
                            {
                                groupe.ChargerFromLdap(infoGroupe);

                                if(!rechargerInfoGroupesUserLicence)
                                {
                                    AddUtilisateursToGroupe(groupe, gestionUtilisateur, infoGroupe.SidUtilisateurs);
                                }
                            }
                            else
                            {
                                infoLdapNonChargees = true;
                                groupesNonTrouvee.Add(groupe.Nom);
                            }
                        }
                        if(groupesNonTrouvee.Any())
                        {
                            // Collects the names of groups not returned by the identity provider,
                            // under a translated heading, for the warning text.
                            messageWarning += Environment.NewLine + Traduction.rs_Groupes + Environment.NewLine + String.Join(Environment.NewLine, groupesNonTrouvee.Select(x => x)) + Environment.NewLine;
                        }

                        List<string> utilisateursNonTrouvee = new List<string>();
                        // Only local, authorised groups can receive users by matching their SIDs
                        // against a user's group SIDs. They are computed once, before the user
                        // loop.
                        List<UtilisateurGroupe> groupesSansSid = gestionUtilisateur.Groupes.Where(x => x.LdapVisibilite == LdapVisibilite.Local && x.IsAutoriser).ToList();
                        foreach(var utilisateur in utilisateursArecharger)
                        {
                            //on retrouve l'utilisateur dans la liste des utilisateurs
                            InfoUtilisateurIdentityProvider? infoUtilisateur = infosUserLdap.FirstOrDefault(x => x.Sid == utilisateur.Sid);
                            if(infoUtilisateur == null)
                            {
                                // A user with no usable login cannot be looked up again. Such a
                                // user is skipped silently: not reloaded, not listed as not found
                                // and not flagged.
                                if(string.IsNullOrWhiteSpace(utilisateur.Login))
                                {
                                    continue;
                                }

                                // A user whose SID is no longer returned is looked up again by
                                // login. If that finds them under a different SID, the change is
                                // reported to the caller through isSidChanged.
                                if(!serviceIdentityProviderClient.GetInfoUtilisateurByLogin(utilisateur.Login, false).TryGetRetour(out infoUtilisateur))
                                {
                                    infoLdapNonChargees = true;
                                    utilisateursNonTrouvee.Add(utilisateur.Login);
                                    continue;
                                }
                                else
                                {
                                    if(utilisateur.Sid != infoUtilisateur.Sid)
                                    {
                                        isSidChanged = true;
                                    }
                                }
                            }
                            // infoUtilisateur is non-null here because both paths that leave it
                            // null end with continue.
                            utilisateur.ChargerFromLdap(infoUtilisateur, rechargerGroupes);

                            if(rechargerInfoGroupesUserLicence)
                            {
                                //On chercher les groupes qui sont local et qui sont autorise et on affecter les utilisateurs associé
                                AddUserToMatchingGroups(utilisateur, groupesSansSid, infoUtilisateur.SidGroupes);
                            }
                        }

                        if(utilisateursNonTrouvee.Any())
                        {
                            messageWarning += Environment.NewLine + Traduction.rs_Utilisateurs + Environment.NewLine + String.Join(Environment.NewLine, utilisateursNonTrouvee.Select(x => x));
                        }
                    }
                }
#endif

                // Licence-backed users are refreshed even when no non-local user or group exists.
                // A licence that cannot be read sets IdUtilisateurLicence to -1 and does not stop
                // the loop.
                List<Utilisateur> utilisateursAModifierLicence = gestionUtilisateur.Utilisateurs.Where(x => x.IsChargedFromLicence).ToList();
                if(utilisateursAModifierLicence.Any())
                {
                    using(SimpleLicenseSession licenceActor = new SimpleLicenseSession(configuration))
                    {
                        foreach(Utilisateur utilisateur in utilisateursAModifierLicence)
                        {
                            var retourLicence = licenceActor.GetLicenseById(utilisateur.IdUtilisateurLicence);
                            if(!retourLicence.IsOperationReussie)
                            {
                                utilisateur.IdUtilisateurLicence = -1;
                            }
                            else
                            {
                                utilisateur.ChargerDepuisLicence(retourLicence.Retour);
                            }
                        }
                    }
                }

                if(infoLdapNonChargees)
                {
                    messageIdentityProvider += Traduction.rs_ErreursSurvenuesLorsDuChargementFournisseurIdentite + Environment.NewLine + Environment.NewLine + string.Format(Traduction.rs_PourCorrigerVerifiezConnexionEtConfigFournisseurIdentiteOuRetirerUtilisateurs, configurationIdentityProvider.InfoConfiguration());
                }

                // The first tuple value is true when any non-local user or group could not be
                // resolved, not the value from line 262. The error message is filled only in that
                // case. The operation itself is still reported as successful, and the lists of
                // names not found go in the warning text.
                return new RetourAvecErreur<(bool IsRechargerInfoGroupesUserLicence, bool IsSidChanged)>((infoLdapNonChargees, isSidChanged), true, !infoLdapNonChargees ? string.Empty : messageIdentityProvider, messageWarning);
            }
            finally
            {
                stopWatch.Stop();
                EnumLogHelper.Ecrire(EnumJournalDiagnostic.JournalisationDebugExec, () => $"Durée de chargement depuis el LDAP : {stopWatch.Elapsed}");
            }
        }

        private static bool IsRechargerInfosUsersLicence(int nombreUser, int nombreGroupes)
        {
            int nombreGroupesFoisDix = nombreGroupes * 10;
            // Strictly less than, so a tie goes to group-side loading. For example, 50 users and 5
            // groups gives false. Zero groups always gives false, and a group count above
            // int.MaxValue / 10 makes the product overflow.
            return nombreUser < nombreGroupesFoisDix;
        }

        /// <summary>
        /// Creates a new client that the caller owns and must dispose of.
        /// </summary>
        public static ServiceIdentityProviderClient GetServiceIdentityProvider(this PersistanceProjetBase persistanceProjet)
        {
            return new ServiceIdentityProviderClient(persistanceProjet.GetConfiguration() as ConfigurationServeur, persistanceProjet.InfoCompte.GetConfigurationIdentityProvider(), new ServiceIdentityProviderCallBackBouchon(), null);
        }

        public static bool IsUtiliseModele(Modele modeleSource, Modele modeleRecherche, PersistanceMySystemClientLecture persist, Projet projet)
        {
            //Optimisation pour que tous les modèles appelant un autre modèle soit le résultat direct en cache si le modèle pourrait renvoyer true.
            if(GetAllChildren(modeleSource).Contains(modeleRecherche))
            {
                return true;
            }

            //on charge la structure du modèle source
            persist.ChargerModeleEtConnexion(modeleSource, false, true);
            //on charge la structure du modele recherche
            persist.ChargerModeleEtConnexion(modeleRecherche, false, true);
            var l_ChampNonLocaux = MyKernel.BI.BI.Helper.ChampHelper.EnumererArbreChamp(modeleSource.ChampDestinations).OfType<Champ>().Where(x => x.QualitePlageModeleId != null);
            foreach(var champ in l_ChampNonLocaux)
            {
                var modele = projet.GetModeleByIdentifiant(champ.QualitePlageModeleId!);
                if(modele != null)
                {
                    persist.ChargerModeleEtConnexion(modele, false, false);
                    // The field's source type decides what is searched. Local looks through the
                    // models the range model uses, and Datawarehouse looks at the range model
                    // itself. Any other enum value throws.
                    switch(champ.QualiteSourcePlage)
                    {
                        case EnumQualiteSourcePlage.Source:
                        {
                            foreach(Modele modeleUtilised in modele.ModelesUtilised)
                            {
                                if(modeleUtilised == modeleRecherche)
                                {
                                    return true;
                                }
                                else if(IsUtiliseModele(modeleUtilised, modeleRecherche, persist, projet))
                                {
                                    return true;
                                }
                            }
                            break;
                        }
                        case EnumQualiteSourcePlage.Datawarehouse:
                        {
                            if(modele == modeleRecherche)
                            {
                                return true;
                            }
                            else if(IsUtiliseModele(modele, modeleRecherche, persist, projet))
                            {
                                return true;
                            }
                            break;
                        }
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Depth-first collection of every model reached through ModelesUtilised, without
        /// duplicates. There is no guard against cycles, so a model that ends up using itself would
        /// recurse without end.
        /// </summary>
        private static List<Modele> GetAllChildren(Modele modeleSource)
        {
            List<Modele> modelesFinaux = new List<Modele>();
            foreach(Modele modeleUtilised in modeleSource.ModelesUtilised)
            {
                if(!modelesFinaux.Contains(modeleUtilised))
                {
                    modelesFinaux.Add(modeleUtilised);
                }

                foreach(var child in GetAllChildren(modeleUtilised))
                {
                    if(!modelesFinaux.Contains(child))
                    {
                        modelesFinaux.Add(child);
                    }
                }
            }

            return modelesFinaux;
        }

        internal static void AddUtilisateursToGroupe(UtilisateurGroupe groupe, GestionUtilisateurs gestionUtilisateur, IEnumerable<string> sidUtilisateurs)
        {
            // User SIDs unknown to this user set are dropped. Only users that can be resolved are
            // added to the group.
            sidUtilisateurs.Select(gestionUtilisateur.GetUtilisateurByIdentifiant).Where(x => x != null).ForEach(groupe.Add!);
        }

        internal static void AddUserToMatchingGroups(Utilisateur utilisateur, IReadOnlyList<UtilisateurGroupe> groupes, IReadOnlyCollection<string> sidGroupes)
        {
            foreach(var groupe in groupes)
            {
                // A user is added once per matching group. Nothing here prevents a user who is
                // already a member from being added again.
                if(sidGroupes.Contains(groupe.Sid))
                {
                    groupe.Utilisateurs!.Add(utilisateur);
                }
            }
        }
    }
}
