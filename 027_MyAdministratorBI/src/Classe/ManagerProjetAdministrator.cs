/*
 * Builds the administrator project manager and keeps the account servers read from the
 * configuration store. On construction it loads them. If the store reports a pending migration,
 * old source configurations are first turned into deduplicated account servers and written back,
 * then the saved server group is read and each entry is rebuilt as a ServeurCompte.
 * EnregistrerServeursComptes writes a list in the same group layout the loader reads, so both rely
 * on the CLE_SERVEURS_COMPTES key.
 */
using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyCore;
using MyKernel.BI.MyManager.Classe;
using MyPersistance.FW.Persistance.Classe;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MyAdministrator.BI.Classe
{
    public sealed class ManagerProjetAdministrator : ManagerProjetClient
    {

        #region Fields

        /// <summary>
        /// Returned by reference through ServeurComptes, so callers can change the list in place.
        /// Those changes are only persisted when passed to EnregistrerServeursComptes.
        /// </summary>
        private readonly List<ServeurCompte> _serveurComptes;

        #endregion Fields

        #region constructors

        public ManagerProjetAdministrator(bool isChargerNomSources, EnumProduit produit) : base(isChargerNomSources, produit)
        {
            this._serveurComptes = new List<ServeurCompte>();

            var serveurComptesR = this.ChargerServeurComptes();

            // The list is replaced by the loaded one; if loading fails the property keeps the
            // empty list built above.
            if (serveurComptesR.IsOperationReussie)
                this._serveurComptes = serveurComptesR.Retour;
        }

        #endregion constructors

        #region Properties

        /// <summary>
        /// serveurs d'ou seront generes les comptes distants.
        /// </summary>
        public List<ServeurCompte> ServeurComptes => this._serveurComptes;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Migration runs before the read so that servers it writes are included in the group read
        /// just after. A failed step returns its error converted to the list result type. A missing
        /// group yields an empty list rather than a failure.
        /// </summary>
        private RetourAvecErreur<List<ServeurCompte>> ChargerServeurComptes()
        {
            var serveurs = new List<ServeurCompte>();

            if (_PersistanceConfiguration.MigrationSourceCompteAEffectuer())
            {
                var migrationR = EffectuerMigrationSourceToCompte();
                if (!migrationR.IsOperationReussie)
                    return migrationR.ToRetour<List<ServeurCompte>>();
            }


            var serveurR = this._PersistanceConfiguration.ChargerServeursComptes();
            if (!serveurR.IsOperationReussie)
                return serveurR.ToRetour<List<ServeurCompte>>();

            // The group is taken out of the loaded data by its key. Only dictionary entries become
            // servers, because OfType skips any other entry kind.
            var serveurG = serveurR.Retour.GetGroupeListAndRemove(ServeurCompte.CLE_SERVEURS_COMPTES);

            // charger des la conf existant
            if (serveurG != null)
            {
                foreach (var groupeDico in serveurG.OfType<GroupePersistantDico>())
                {
                    var serveur = new ServeurCompte();
                    serveur.Charger(groupeDico, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.IsSauvegardeInSafe, false);

                    serveurs.Add(serveur);
                }
            }

            return serveurs;
        }

        /// <summary>
        /// ce ser pour migrée les ancienne sconfiguration sources-> comptes
        /// </summary>
        private RetourAvecErreur EffectuerMigrationSourceToCompte()
        {
            var serveurs = new List<ServeurCompte>();

            // A failed read stops the migration and its error is returned.
            var sourcesR = this._PersistanceConfiguration.ChargerSourceV2CompteClient();
            if (!sourcesR.IsOperationReussie)
                return sourcesR;

            var confServeurs = new List<ConfigurationServeur>();
            foreach (var g in sourcesR.Retour.ToList())
            {
                // Only the server configuration block of each source is kept and read into a
                // ConfigurationServeur. The rest of the source is not carried into the account
                // server.
                var groupeServeur = g.GetGroupeDicoAndRemove(ConfigurationMySystemBase.CLE_CONFIGURATION_SERVEUR);
                var confServeur = new ConfigurationServeur();
                confServeur.Charger(groupeServeur, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.IsSauvegardeInSafe, false);

                confServeurs.Add(confServeur);
            }

            // suppression des doublons
            var serverConf = confServeurs.Select(c => new
            {
                url = c.Serveur,
                Port = c.Port,
                IsSSL = c.IsSSL
            }).Distinct();

            foreach (var s in serverConf)
            {
                serveurs.Add(new ServeurCompte(new ConfigurationServeur(s.url)
                {
                    IsSSL = s.IsSSL,
                    Port = s.Port
                }));
            }
            // enregistrement des serveurs de comptes
            return this.EnregistrerServeursComptes(serveurs);
        }

        /// <summary>
        /// Builds a dictionary group keyed CLE_SERVEURS_COMPTES that holds a list group of the same
        /// key, with one CLE_SERVEUR_COMPTE entry per server in input order. It then hands the
        /// group to the store. An empty input writes an empty list group.
        /// </summary>
        public RetourAvecErreur EnregistrerServeursComptes(IList<ServeurCompte> serveurs)
        {
            GroupePersistantDico groupeS = new GroupePersistantDico(ServeurCompte.CLE_SERVEURS_COMPTES);

            GroupePersistantList groupeListS = new GroupePersistantList(ServeurCompte.CLE_SERVEURS_COMPTES, serveurs.Count);

            foreach (var serveur in serveurs)
            {
                GroupePersistantDico groupSerT = new GroupePersistantDico(ServeurCompte.CLE_SERVEUR_COMPTE);
                serveur.Enregistrer(groupSerT, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.IsSauvegardeInSafe);

                groupeListS.Add(groupSerT);
            }

            groupeS.Add(groupeListS);

            return this._PersistanceConfiguration.EnregistrerServeursComptes(groupeS);
        }
        #endregion Methods
    }
}
