using MyException.FW.Classe;
using MyException.FW.Extension;
using MyFile.Data.Helper;
using GalroVik.FW.Enum;
using GalroVik.FW.Extension;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Server.ServicePersistanceLicence;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.PersistanceConfiguration.Classe;
using MyKernel.BI.PersistanceConfiguration.Interface;
using MyKernel.Server.Migration;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Extension;
using MyPersistance.FW.Persistance.Interface;
using MyTranslation.FW.Classe;

namespace MyKernel.Server
{
    public sealed class ManagerProjetServer
    {
        /// <summary>
        /// Crée le manager et charge la configuration, les sources et les serveurs secondaires.
        /// </summary>
        public ManagerProjetServer(EnumProduit produit)
        {
            _persistanceConfigurationServer = new PersistanceConfigurationFichier(produit);
            _configurationServer = new PreferenceServer();
            ChargerConfiguration();

            // The migration runs before ChargerSources so that projects moved into the licence
            // store are visible when the sources are loaded. Its returned result is not checked
            // here, so a failed migration never stops construction.
            GenererMigrationLicence();

            _sources = new List<SourceProjetServeur>();
            ChargerSources(produit);

            _serveursSecondaires = new List<ServeurSecondaire>();
            ChargerServeursSecondaires();

            // The language manager is created last, and its path comes from
            // AppDataHelper.GetCheminAppData(true).
            _managerLangue = new ManagerLangue(AppDataHelper.GetCheminAppData(true), true);
        }

        #region Attribut

        private readonly IPersitanceConfigurationServer _persistanceConfigurationServer;
        private readonly List<SourceProjetServeur> _sources;
        private readonly PreferenceServer _configurationServer;
        private readonly List<ServeurSecondaire> _serveursSecondaires;
        private readonly ManagerLangue _managerLangue;

        #endregion Attribut

        #region Propriete

        /// <summary>
        /// Les sources gérées par le serveur
        /// </summary>
        public List<SourceProjetServeur> Sources => _sources;

        /// <summary>
        /// La configuration actuelle de l'application.
        /// </summary>
        public PreferenceServer ConfigurationServer => _configurationServer;

        /// <summary>
        /// Liste des serveurs secondaires
        /// </summary>
        public List<ServeurSecondaire> ServeursSecondaires => _serveursSecondaires;

        /// <summary>
        /// Manager de la langue
        /// </summary>
        public ManagerLangue ManagerLangue => _managerLangue;

        #endregion Propriete

        #region Configuration du serveur

        /// <summary>
        /// Méthode pour charger la configuration de l'application
        /// </summary>
        private void ChargerConfiguration()
        {
            RetourAvecErreur<GroupePersistantDico> retourConfiguration = _persistanceConfigurationServer.ChargerPreference(ParametreGlobaux.ClePreferenceServeur, ConfigurationServer.Cle);
            // If loading fails or returns nothing, the defaults from the new PreferenceServer are
            // kept and no error is raised.
            if (retourConfiguration.IsOperationReussie && retourConfiguration.Retour != null)
            {
                ConfigurationServer.Charger(retourConfiguration.Retour);
            }
        }

        /// <summary>
        /// Méthode pour enregistrer la configuration de l'application.
        /// </summary>
        public void EnregistrerConfiguration()
        {
            // The group is rebuilt from scratch with the configuration key on every save, so the
            // whole configuration is written each time and not just the changed field.
            GroupePersistantDico groupeConfiguration = new GroupePersistantDico(ConfigurationServer.Cle);
            ConfigurationServer.Enregistrer(groupeConfiguration);
            _persistanceConfigurationServer.EnregistrerPreference(groupeConfiguration, ParametreGlobaux.ClePreferenceServeur);
        }

        #endregion Configuration du serveur

        #region Gestion des serveurs secondaires

        /// <summary>
        /// Méthode pour charger les serveurs secondaires
        /// </summary>
        private void ChargerServeursSecondaires()
        {
            RetourAvecErreur<GroupePersistantList> retourServeursSecondaires = _persistanceConfigurationServer.ChargerServeursSecondaires(ParametreGlobaux.CleListeSourcesServeur, ParametreGlobaux.CleServeurSecondaire);

            // On failure or a null result the list stays empty. Entries that are not dictionary
            // groups are skipped by OfType.
            if (retourServeursSecondaires.IsOperationReussie && retourServeursSecondaires.Retour != null)
            {
                foreach (GroupePersistantDico groupeDico in retourServeursSecondaires.Retour.OfType<GroupePersistantDico>())
                {
                    ServeurSecondaire serveur = new ServeurSecondaire();
                    serveur.Charger(groupeDico);
                    ServeursSecondaires.Add(serveur);
                }
            }
        }

        /// <summary>
        /// Méthode pour enregistrer les serveurs secondaires
        /// </summary>
        public RetourAvecErreur EnregistrerServeursSecondaires()
        {
            // Writes the full current list, so servers removed from ServeursSecondaires are
            // dropped from the stored list as well.
            GroupePersistantList listeServeurs = new GroupePersistantList(ParametreGlobaux.CleServeurSecondaire);

            foreach (ServeurSecondaire serveur in ServeursSecondaires)
            {
                GroupePersistantDico groupeDico = new GroupePersistantDico(serveur.Cle);
                serveur.Enregistrer(groupeDico);
                listeServeurs.Add(groupeDico);
            }

            // The list key is CleListeSourcesServeur, the same key used when loading, so save and
            // load stay symmetric.
            return _persistanceConfigurationServer.EnregistrerServeursSecondaires(listeServeurs, ParametreGlobaux.CleListeSourcesServeur);
        }

        #endregion Gestion des serveurs secondaires

        #region Gestion des sources des projets

        /// <summary>
        /// On failure nothing is added to Sources. The constructor ignores the result, so the
        /// manager starts with an empty list.
        /// </summary>
        private RetourAvecErreur ChargerSources(EnumProduit usine)
        {
            RetourAvecErreur<List<SourceProjetServeur>> retour = ServerProjetGateway.ChargerSources(usine);

            if (!retour.IsOperationReussie)
            {
                return retour.ToRetourAvecErreur();
            }

            // Appended rather than replaced, so calling this again would duplicate the sources.
            Sources.AddRange(retour.Retour);

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Méthode pour enregistrer une source de type :
        ///  - Fichier
        ///  - Client Server
        ///  - Databse encrypté
        /// </summary>
        /// <param name="source"> La source du projet </param>
        /// <param name="isCreation"> La source est-elle une création ou une mise à jour de la source </param>
        public RetourAvecErreur<SourceProjetServeur> EnregistrerSource(SourceProjetServeur source, InfoCompte infoCompte, bool isCreation)
        {
            // The source is added to the in-memory list before the gateway call and is kept even
            // if the save fails. It is also added when isCreation is false, so an update can leave
            // two entries for the same project.
            Sources.Add(source);

            return ServerProjetGateway.EnregistrerSource(source, infoCompte, isCreation);
        }

        public RetourAvecErreur SupprimerSource(string nomProjet)
        {
            // The persistent delete comes first; the in-memory list is only changed once it
            // succeeds, so a failure leaves both sides as they were.
            RetourAvecErreur retourSuppressionDefinitive = ServerProjetGateway.SupprimerSource(nomProjet);

            if (!retourSuppressionDefinitive.IsOperationReussie)
            {
                return retourSuppressionDefinitive;
            }

            // Only the first source with a matching name is removed. If no source matches, the
            // call still reports success.
            SourceProjetServeur? sourceASupprimer = Sources.FirstOrDefault(s => s.Nom == nomProjet);
            if (sourceASupprimer != null)
            {
                Sources.Remove(sourceASupprimer);
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Runs only when the licence store holds no project at all, so it acts as a one-time
        /// migration: once any project exists it returns success without reading the local sources.
        /// It is static and opens its own licence persistence, which is disposed at the end of the
        /// method.
        /// </summary>
        private static RetourAvecErreur GenererMigrationLicence()
        {
            using IPersistanceLicenceSimple persistance = FabriquePersistanceLicence.Fabriquer();
            RetourAvecErreur<List<ProjectDTO>> retourProjet = persistance.GetProjects();
            if (!retourProjet.IsOperationReussie)
            {
                return retourProjet.ToRetourAvecErreur();
            }

            if (!retourProjet.Retour.Any())
            {
                // Sources are always read from the MySystem configuration file, whatever product
                // this manager was built for.
                RetourAvecErreur<IEnumerable<GroupePersistantDico>> retourSources = (new PersistanceConfigurationFichier(EnumProduit.Server)).ChargerSourcesPourMigration();

                (List<CompteDTO> comptes, _, _, _) = persistance.GetComptes();

                // A project is tied to an account only when exactly one account exists; with zero
                // or several accounts idCompte stays null and no project is migrated or added.
                int? idCompte = null;
                if (comptes.Count == 1)
                {
                    CompteDTO compte = comptes.First();
                    idCompte = compte.Id;
                }

                List<ProjectDTO> projets = new List<ProjectDTO>();

                // Each group is handled on its own: an exception is logged and the loop moves on,
                // so one malformed entry does not stop the others.
                foreach (GroupePersistantDico groupeDico in retourSources.Retour)
                {
                    try
                    {
                        // Both getters remove the entry they read from the group. The path falls
                        // back to an empty string when the property is absent.
                        String nomProjet = groupeDico.GetGroupeDicoAndRemove(MyPersistance.FW.Persistance.Interface.ParametreGlobaux.CleParametre).GetProprieteAndRemove(ParametreGlobaux.CleCheminSrcSource, string.Empty);
                        // The separator is forced onto the end of the path before the parent
                        // folder is taken, so the source name comes from the folder that holds the
                        // project, whether or not the stored path ended with a separator.
                        String nomSource = DirectoryHelper.GetNomDossierParent((nomProjet?.Trim()).InsureSeparatorFinal());
                        // Id -1 marks a project that is not yet stored; the licence store is
                        // expected to assign the real id in AjouterProjets.
                        ProjectDTO projet = new ProjectDTO(-1, idCompte, nomSource, nomProjet);

                        if (idCompte.HasValue)
                        {
                            var retourMigration = MigrationUtilisateurProjet.ProcessusMigration(nomProjet, idCompte.Value);
                            if (retourMigration.IsOperationReussie)
                            {
                                // Only projects whose user migration succeeded are added; failures
                                // are written to the user log and left out.
                                projets.Add(projet);
                            }
                            else
                            {
                                GalroVik.FW.Helper.Journal.EcrireJournal("Erreur de migration de projet " + retourMigration.MessageErreur + retourMigration.DetailErreur, EnumLog.Utilisateur);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        GalroVik.FW.Helper.Journal.EcrireException(ex);
                    }
                }

                // Called even when the list is empty, so an empty migration still goes through
                // AjouterProjets.
                return persistance.AjouterProjets(projets).ToRetourAvecErreur();
            }

            return RetourAvecErreur.OperationReussie;
        }

        #endregion Gestion des sources des projets

        #region Modification de la configuration

        /// <summary>
        /// Setter pour changer l'adresse du server center dans la configuration du serveur consigner.
        /// </summary>
        /// <param name="nouvelleAdresse"></param>
        /// <returns></returns>
        public RetourAvecErreur SetAdresseServeurCenter(string nouvelleAdresse)
        {
            // Every setter follows the same pattern: it sets the value and then saves the whole
            // configuration at once. If the save throws, the new value stays in memory while the
            // stored configuration keeps the old one, and the exception is logged and returned as
            // a failed result.
            try
            {
                ConfigurationServer.AdresseServeurCenter = nouvelleAdresse;
                EnregistrerConfiguration();
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, false);
            }
        }

        /// <summary>
        /// Setter pour changer l'adresse du server API dans la configuration du serveur consigner.
        /// </summary>
        /// <param name="nouvelleAdresse"></param>
        /// <returns></returns>
        public RetourAvecErreur SetAdresseServeurAPI(string nouvelleAdresse)
        {
            try
            {
                ConfigurationServer.AdresseServeurAPI = nouvelleAdresse;
                EnregistrerConfiguration();
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, false);
            }
        }

        /// <summary>
        /// Setter pour changer l'adresse du server d'authentification dans la configuration du serveur consigner.
        /// </summary>
        /// <param name="nouvelleAdresse"></param>
        /// <returns></returns>
        public RetourAvecErreur SetAdresseServeurAuthentification(string nouvelleAdresse)
        {
            try
            {
                ConfigurationServer.AdresseServeurAuthentification = nouvelleAdresse;
                EnregistrerConfiguration();
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, false);
            }
        }

        /// <summary>
        /// Setter pour changer l'adresse du serveur B à joindre dans la configuration du serveur consigner.
        /// </summary>
        /// <param name="nouvelleAdresse"></param>
        /// <returns></returns>
        public RetourAvecErreur SetServeurPourCenter(string nouvelleAdresse)
        {
            try
            {
                ConfigurationServer.ServeurPourCenter = nouvelleAdresse;
                EnregistrerConfiguration();
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, false);
            }
        }

        /// <summary>
        /// Setter pour changer le port du serveur B à joindre dans la configuration du serveur consigner.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public RetourAvecErreur SetPortPourCenter(int port)
        {
            try
            {
                // The port is stored as given; no range check is made here.
                ConfigurationServer.PortPourCenter = port;
                EnregistrerConfiguration();
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, false);
            }
        }

        /// <summary>
        /// Setter pour changer si le serveur B est en SSL dans la configuration du serveur consigner.
        /// </summary>
        /// <param name="isSSL"></param>
        /// <returns></returns>
        public RetourAvecErreur SetIsSSLPourCenter(bool isSSL)
        {
            try
            {
                ConfigurationServer.IsSSLPourCenter = isSSL;
                EnregistrerConfiguration();
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, false);
            }
        }

        /// <summary>
        /// Setter pour changer le nombre de thread que le serveur a le droit d'utiliser dans la configuration du serveur consigner.
        /// </summary>
        /// <param name="nbThreadPourETL"></param>
        /// <returns></returns>
        public RetourAvecErreur SetNbThreadPourETL(int nbThreadPourETL)
        {
            try
            {
                // Zero or negative values are not rejected here.
                ConfigurationServer.NbThreadsPourETL = nbThreadPourETL;
                EnregistrerConfiguration();
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, false);
            }
        }

        /// <summary>
        /// Setter pour changer la quantité de mémoire que le serveur peut utilisé dans la configuration du serveur consigner.
        /// </summary>
        /// <param name="memory"></param>
        /// <returns></returns>
        public RetourAvecErreur SetMaxAllowedMemory(int memory)
        {
            try
            {
                // The value is stored as given with no bounds check; its unit is defined by
                // PreferenceServer.
                ConfigurationServer.MaxAllowedMemory = memory;
                EnregistrerConfiguration();
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, false);
            }
        }

        /// <summary>
        /// Setter pour changer si le journal de l'activité doit être actif ou non dans la configuration du serveur consigner.
        /// </summary>
        /// <param name="isJournalActiviteActif"></param>
        /// <returns></returns>
        public RetourAvecErreur SetIsJournalActiviteActif(bool isJournalActiviteActif)
        {
            try
            {
                ConfigurationServer.IsJournalActiviteActif = isJournalActiviteActif;
                EnregistrerConfiguration();
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, false);
            }
        }

        /// <summary>
        /// Setter pour changer oû se trouve le journal de l'activité dans la configuration du serveur consigner.
        /// </summary>
        /// <param name="cheminJournalActivite"></param>
        /// <returns></returns>
        public RetourAvecErreur SetCheminJournalActivite(string cheminJournalActivite)
        {
            try
            {
                ConfigurationServer.CheminJournalActivite = cheminJournalActivite;
                EnregistrerConfiguration();
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, false);
            }
        }

        /// <summary>
        /// Setter pour changer où est se trouve le MySystem
        /// </summary>
        /// <param name="cheminReferenceMySystem"></param>
        /// <returns></returns>
        public RetourAvecErreur SetCheminReferenceMySystem(string cheminReferenceMySystem)
        {
            try
            {
                ConfigurationServer.CheminReferenceMySystem = cheminReferenceMySystem;
                EnregistrerConfiguration();
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, false);
            }
        }
        #endregion Modification de la configuration
    }
}
