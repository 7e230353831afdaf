/*
 * Keeps the project servers and user preferences, both stored through an
 * IPersistanceConfigurationProjet. ChargerServeurs runs Migrer, which empties the server list and
 * then either builds servers from older per-source configurations and saves them, or reads the
 * saved server list. Sources are found by flattening the servers' sources and matching by project
 * name, and optionally by server name. Preference is null until ChargerPreference runs; it then
 * loads the saved preference, or saves the defaults when none is stored.
 */
namespace MyKernel.BI.MyManager.Classe
{
    using MyException.FW.Classe;
    using MyKernel.BI.PersistanceConfiguration.Classe;
    using MyKernel.BI.BI.Classe;
    using MyKernel.BI.MyPreference;
    using MyKernel.BI.PersistanceConfiguration.Interface;
    using GalroVik.FW.Classe;
    using GalroVik.FW.Helper;
    using MyIdentity.BI.MyEditeur.MyEnum;
    using MyPersistance.FW.Persistance.Classe;
    using System.Collections.Generic;
    using System.Linq;
    using MyPersistance.FW.Persistance.Interface;
    using MyTranslation.FW.Classe;
    using MyTranslation.FW.MyEnum;
    using MyException.FW.Interface;
    using System;
    using MyCore.FW.Classe;
    using MyKernel.BI.BI.Helper;

    public partial class ManagerProjetClient : IManagerSource
    {
        /// <summary>
        /// Protected so that derived classes use the same store that was passed to the protected
        /// constructor.
        /// </summary>
        protected readonly IPersistanceConfigurationProjet _PersistanceConfiguration;
        private readonly List<ServeurProjet> _ServeursProjets;
        /// <summary>
        /// Null until ChargerPreference is called, and replaced by a new instance on each call.
        /// </summary>
        private PreferenceBase _Preference;
        private readonly ManagerLangue _ManagerLangue;

        /// <summary>
        /// Manager pour les sources du projet
        /// </summary>
        /// <param name="isChargerNomSources">A True, les noms des sources sont chargés. Sinon non chargé, car non nécessaire.</param>
        public ManagerProjetClient(bool isChargerNomSources, EnumProduit produit) : this(isChargerNomSources, new PersistanceConfigurationFichier(produit))
        {
        }

        /// <summary>
        /// Lets a derived class supply any IPersistanceConfigurationProjet; the public constructor
        /// passes a file-based one built for the product.
        /// </summary>
        protected ManagerProjetClient(bool isChargerNomSources, IPersistanceConfigurationProjet persistanceConfiguration)
        {
            this._ServeursProjets = new List<ServeurProjet>();
            this._PersistanceConfiguration = persistanceConfiguration;
            this._ManagerLangue = new ManagerLangue(AppDataHelper.GetCheminAppData(false), true);
            // When false, the server list stays empty until ChargerServeurs is called.
            if (isChargerNomSources)
            {
                this.ChargerServeurs();
            }
        }

        public List<ServeurProjet> ServeursProjets => this._ServeursProjets;

        public PreferenceBase Preference => this._Preference;

        private void SetPreference(PreferenceBase preference)
        {
            this._Preference = preference;
        }

        public ManagerLangue ManagerLangue => this._ManagerLangue;

        public virtual IEnumerable<SourceBase> GetSources()
        {
            // Servers are flattened in list order, and the query runs only when it is enumerated.
            return this.ServeursProjets.SelectMany(e => e.GetSources());
        }

        ///<summary>Sert à trouver le serveur du projet en fonction de la source</summary>
        public ServeurProjet GetServeurProjet(SourceProjetClient source)
        {
            //on boucle sur tous les serveurs du PC
            return this.ServeursProjets.FirstOrDefault(e => e.Nom == source.Serveur?.Nom);
        }

        public EnumLangue GetLangueEffectivePourFormule()
        {
            // Preference may still be null here; the null-conditional then passes null to
            // ManagerLangue.
            return this.ManagerLangue.GetLangueEffectivePourFormule(this.Preference?.LanguePourFormule);
        }

        public virtual RetourAvecListErreur ChargerSource(SourceBase source, bool isForcerChargement = false)
        {
            // Without the force flag nothing is read, and an empty result is returned as if the
            // load had succeeded.
            if (isForcerChargement == false)
            {
                return new RetourAvecListErreur();
            }

            // The source's NomFichierPersistance picks which stored provider group is read.
            var groupe = this._PersistanceConfiguration.ChargerProvider(source.NomFichierPersistance);
            if (groupe.IsOperationReussie == false)
            {
                return new RetourAvecListErreur(groupe.ToRetourAvecErreur());
            }

            return source.Charger(groupe.Retour, EnumEnregistrerArgs.InterneEtPersistant, false);
        }

        public virtual SourceBase GetSource(string nomProjet, string nomServeur, bool isUniquementMySystem)
        {
            //on va chercher la source
            if (!string.IsNullOrEmpty(nomServeur))
            {
                // Servers are matched by name first. Because FirstOrDefault on each server's
                // sources can yield null, servers without the project are skipped.
                return this.ServeursProjets.EnumererByNom(nomServeur, e => e.Nom).Select(serveur => serveur.Sources.EnumererByNom(nomProjet).FirstOrDefault()).Where(e => e != null && (!isUniquementMySystem || e.IsSourceMySystem == true)).FirstOrDefault();
            }
            else
            {
                //on boucle sur tous les serveurs du PC
                return this.ServeursProjets.SelectMany(e => e.Sources).EnumererByNom(nomProjet).Where(e => !isUniquementMySystem || e.IsSourceMySystem == true).FirstOrDefault();
            }
        }

        /// <summary>
        /// Writes a root dico keyed DataCst.ServeurProjet that holds a list under the same key,
        /// with one dico per server keyed by its Cle. RecupererListeServeursProjets reads this
        /// shape back, so both must change together.
        /// </summary>
        public RetourAvecErreur EnregistrerServeursProjets()
        {
            var groupe = new GroupePersistantDico(DataCst.ServeurProjet);
            var groupeServeur = new GroupePersistantList(DataCst.ServeurProjet, this.ServeursProjets.Count);

            // Only servers with IsOk true are written; any others are dropped from what is saved.
            foreach (var serveur in this.ServeursProjets.Where(e => e.IsOk == true))
            {
                var groupeServeurProjet = new GroupePersistantDico(serveur.Cle);
                serveur.Enregistrer(groupeServeurProjet, EnumEnregistrerArgs.InterneEtPersistant);
                groupeServeur.Add(groupeServeurProjet);
            }

            groupe.Add(groupeServeur);

            return this._PersistanceConfiguration.EnregistrerServeursProjets(groupe);
        }

        private RetourAvecErreur Migrer()
        {
            // The list is emptied first so that calling ChargerServeurs again does not duplicate
            // servers.
            this.ServeursProjets.Clear();
            if (this._PersistanceConfiguration.MigrationServeurProjetAEffectuer())
            {
                // On the migration path, MigrerServeursProjets fills the list itself and then
                // saves it.
                return this.MigrerServeursProjets();
            }
            var listeServeurRetour = this.RecupererListeServeursProjets();
            if (listeServeurRetour.TryGetRetour(out var listeServeur))
            {
                // The list is filled only when a result is present; any errors are still returned
                // to the caller.
                this.ServeursProjets.AddRange(listeServeur);
            }
            return listeServeurRetour.ToRetourAvecErreur();
        }

        public RetourAvecErreur<List<ServeurProjet>> RecupererListeServeursProjets()
        {
            var groupe = this._PersistanceConfiguration.ChargerServeursProjets();
            if (groupe.IsOperationReussie == false)
            {
                // A load failure is passed on as an error result with no list.
                return groupe.ToRetour<List<ServeurProjet>>();
            }
            var res = new List<ServeurProjet>();
            // A missing list group gives null here, and the method then returns an empty list, not
            // an error.
            var groupeServeur = groupe.Retour.GetGroupeListAndRemove(DataCst.ServeurProjet);
            if (groupeServeur != null)
            {
                // Items that are not dicos are skipped.
                foreach (GroupePersistantDico item in groupeServeur.OfType<GroupePersistantDico>())
                {
                    var serveurProjet = new ServeurProjet();
                    serveurProjet.Charger(item, EnumEnregistrerArgs.InterneEtPersistant, false);
                    res.Add(serveurProjet);
                }
            }
            // The plain list is returned as a successful result.
            return res;
        }

        private RetourAvecErreur MigrerServeursProjets()
        {
            var serveurs = new List<ServeurProjet>();

            //chargement des serveurs depuis sources projet v2
            var (groupesChargementSources, _, _, _) = this._PersistanceConfiguration.ChargerSourceV2ProjetClient();


            var configsServeur = new List<ConfigurationServeur>();

            //chargement des serveurs depuis réf port et ssl
            foreach (var groupeSource in groupesChargementSources.ToList())
            {
                // Each v2 source group holds its server settings in a sub-dico, which is removed
                // from that source group here.
                var groupeConfig = groupeSource.GetGroupeDicoAndRemove(DataCst.ConfigurationSourceProjetPersistanceServeur);

                var configServeur = new ConfigurationServeur();
                configServeur.Charger(groupeConfig, EnumEnregistrerArgs.InterneEtPersistant, false);

                configsServeur.Add(configServeur);
            }

            //on différencie les serveurs avec hostname, ssl et port
            foreach (var serveur in configsServeur.Select(e => new { e.Serveur, e.Port, e.IsSSL }).Distinct())
            {
                // Anonymous types compare equal on all three values, so each distinct host, port
                // and SSL triple becomes one server. For example, three sources on host A, port
                // 443 with SSL and one on host A, port 80 without SSL give two servers.
                serveurs.Add(new ServeurProjet(new ConfigurationServeur(serveur.Serveur) { IsSSL = serveur.IsSSL, Port = serveur.Port }));
            }

            //on ajoute toutes les configs des sources au final
            this.ServeursProjets.AddRange(serveurs);

            //on enregistre les serveurs nouvellement créés
            return this.EnregistrerServeursProjets();
        }

        /// <summary>
        /// Chargement des sources
        /// </summary>
        public virtual IRetourAvecErreur ChargerServeurs()
        {
            // Every call reloads the list from scratch, as Migrer clears it first.
            return this.Migrer();
        }

        public void ChargerPreference()
        {
            // A new default preference is created from the factory before loading, so its Cle is
            // available for the lookup.
            this.SetPreference(FabriquePreference.CreatePreference());

            var retour = this._PersistanceConfiguration.ChargerPreference(DataCst.Preference, this.Preference.Cle);
            if (retour.IsOperationReussie == false)
            {
                // On failure the error is shown to the user, and the preference keeps its default
                // values.
                GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour, string.Empty);
            }
            else if (retour.Retour != null)
            {
                // A stored group overwrites the defaults with the saved values.
                this.Preference.Charger(retour.Retour, EnumEnregistrerArgs.InterneEtPersistant, false);
            }
            else
            {
                // When nothing is stored, the defaults are saved so that later loads find an
                // entry.
                this.EnregistrerPreference();
            }
        }

        /// <summary>
        /// Requires that ChargerPreference has run first, because Preference is dereferenced here.
        /// </summary>
        public void EnregistrerPreference()
        {
            var groupe = new GroupePersistantDico(this.Preference.Cle);
            this.Preference.Enregistrer(groupe, EnumEnregistrerArgs.InterneEtPersistant);

            // The dico is saved under DataCst.Preference, the same key that ChargerPreference
            // reads.
            var retour = this._PersistanceConfiguration.EnregistrerPreference(groupe, DataCst.Preference);
            if (retour.IsOperationReussie == false)
            {
                GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour, string.Empty);
            }
        }

        public RetourAvecErreur<Tuple<GroupePersistantDico, string, List<GroupePersistantDico>>> ImporterSource(string filename)
        {
            // Passes the call to the persistence layer and returns its tuple unchanged.
            return this._PersistanceConfiguration.ImporterSource(string.Empty, filename, false);
        }
    }
}
