using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.BI.MyEnum;
using MyException.FW;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyExe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.MyManager.Interface;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Moteur.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyKernel.BI.PersistanceConfiguration.Classe;
using MyKernel.BI.PersistanceConfiguration.Interface;
using MyKernel.BI.Moteur.Interface;

namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Classe gérant les projets MyBuilder.
    /// </summary>
    public abstract class ManagerProjetBuilderBase : ManagerProjetClient, IManagerReport, IManagerSource
    {
        /// <summary>
        /// Constructeur du gestionnaire de projet MyBuilder.
        /// </summary>
        /// <param name="isChargerNomSources">True si l'on doit charger les sources.</param>
        /// <param name="produitPourPersistanceConfiguration">Produit utilisé pour la persistance de la configuration (
        /// TelbeZa ou MyDashBoard)</param>
        /// <param name="isChargerPreference">True si l'on charge les préférences</param>
        protected ManagerProjetBuilderBase(bool isChargerNomSources,
            EnumProduit produitPourPersistanceConfiguration, bool isChargerPreference)
            : this(isChargerNomSources,
                new PersistanceConfigurationFichier(produitPourPersistanceConfiguration), isChargerPreference)

        {
        }

        /// <summary>
        /// Constructeur du gestionnaire de projet MyBuilder.
        /// </summary>
        /// <param name="isChargerNomSources">True si l'on doit charger les sources.</param>
        /// <param name="persistanceConfiguration">Classe permettant de persister les configurations.</param>
        /// <param name="isChargerPreference">True si l'on charge les préférences.</param>
        protected ManagerProjetBuilderBase(bool isChargerNomSources,
            IPersistanceConfigurationProjet persistanceConfiguration, bool isChargerPreference)
            : base(isChargerNomSources, persistanceConfiguration)
        {
            // Preferences load only after the base constructor has set up the configuration
            // persistence, so ChargerPreference can rely on it.
            if (isChargerPreference)
            {
                ChargerPreference();
            }
        }

        /// <summary>
        /// Chargement du complément de modèle.
        /// </summary>
        /// <param name="complement">Le complément.</param>
        /// <param name="source">la source du complément.</param>
        /// <returns>Retour du traitement.</returns>
        public IRetourAvecErreur ChargerComplementModele(
            ComplementModele complement, SourceBase source)
        {
            // A complement that is already loaded is left untouched, so calling this twice does
            // not reload it or wipe edits made in memory.
            if (!complement.IsCharged)
            {
                //Chargement du groupe.
                RetourAvecErreur<GroupePersistantDico> retourChargementGroupePersistant = null;
                // With a null source nothing is read and the complement is still marked as loaded
                // with its current state.
                if (source != null)
                {
                    // Overridable, so a derived manager can read the group from somewhere other
                    // than the configuration files.
                    retourChargementGroupePersistant = InterneChargerComplementModeleGetGroupePersistantDico(complement, source);
                }
                if (retourChargementGroupePersistant != null)
                {
                    // A read failure returns before IsCharged is set, so a later call tries the
                    // read again.
                    if (!retourChargementGroupePersistant.IsOperationReussie)
                    {
                        return retourChargementGroupePersistant;
                    }
                    //Chargement des informations du complément.
                    if (retourChargementGroupePersistant.Retour != null)
                    {
                        // A null group means there is nothing persisted for this complement, and
                        // it counts as loaded with its defaults.
                        RetourAvecListErreur retour = complement.Charger(retourChargementGroupePersistant.Retour, EnumEnregistrerArgs.Configuration, false);
                        if (!retour.IsOperationReussie)
                        {
                            // A failed Charger also returns before IsCharged is set, and the
                            // complement may be left partly filled.
                            return retour;
                        }
                    }
                }
                // Reached on success, on a null source and on an empty group, and each of these
                // marks the complement as loaded.
                complement.IsCharged = true;
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Retourne la catégorie de l'enum en fonction de la clé en fonction du projet.
        /// </summary>
        /// <param name="cle">La clé</param>
        /// <returns>La catégorie de l'enum.</returns>
        public virtual EnumCategorieReport GetEnumCategorieReport(string cle)
        {
            // The default ignores the key and always gives ReportBuilder, and derived managers
            // override it per project.
            return EnumCategorieReport.ReportBuilder;
        }

        /// <summary>
        /// Recherche le groupe persistant dico d'un complément de modèle.
        /// </summary>
        /// <param name="complement">Le complément de modèle.</param>
        /// <param name="source">La source du complément de modèle.</param>
        /// <returns>Le résultat contenant le group persistant Dico.</returns>
        protected virtual RetourAvecErreur<GroupePersistantDico>
            InterneChargerComplementModeleGetGroupePersistantDico(ComplementModele complement, SourceBase source)
        {
            // The complement is stored under the source's persistence name, so two sources can
            // hold complements with the same name.
            return _PersistanceConfiguration.ChargerComplementModele(source.NomFichierPersistance, complement.GetNomFichier());
        }

        /// <summary>
        /// Enregistrement du complément de modèle.
        /// </summary>
        /// <param name="source">la source du complément.</param>
        /// <param name="complementModele">Le complément de modèle.</param>
        /// <param name="isInstanceEnCours">Dit si l'instance est en cours(mode classique, mode expert, mode dev ou mode EAI).</param>
        public RetourAvecErreur EnregistrerComplementModele(SourceBase source,
            ComplementModele complementModele, bool isInstanceEnCours)
        {
            if (!complementModele.IsCharged)
            {
                // Saving an unloaded complement would write its defaults over the stored
                // configuration, so it is refused outright.
                throw new InterneException("Le complément doit être chargé pour enregistrer.");
            }

            // A fresh group is filled on every save, so the saved content is only what Enregistrer
            // writes now.
            GroupePersistantDico groupePersistant = new GroupePersistantDico(ManagerCst.ConfigurationTitre);
            complementModele.Enregistrer(groupePersistant, EnumEnregistrerArgs.Configuration);
            return InterneEnregistrerComplementModele(source, groupePersistant, complementModele.GetNomFichier(), isInstanceEnCours);
        }

        /// <summary>
        /// Enregistrement réel du complément de modèle
        /// </summary>
        /// <param name="source">La source du complément.</param>
        /// <param name="groupe">Le groupe persistant pour enregistrer le complément de modèle.</param>
        /// <param name="nomFichierPersistance">Le nom pour l'enregistrement du complément de modèle.</param>
        /// <param name="isInstanceEnCours">Dit si l'instance est en cours(mode classique, mode expert, mode dev ou mode EAI).</param>
        protected virtual RetourAvecErreur InterneEnregistrerComplementModele(SourceBase source, GroupePersistantDico groupe,
            string nomFichierPersistance, bool isInstanceEnCours)
        {
            // isInstanceEnCours is not used here and exists for overrides that save differently
            // depending on the running instance.
            RetourAvecErreur retour = _PersistanceConfiguration.EnregistrerComplementModele(groupe, source.NomFichierPersistance, nomFichierPersistance);

            if (!retour.IsOperationReussie)
            {
                return retour;
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Suppression du dossier d'un complément de modèle.
        /// </summary>
        /// <param name="nomFichierPersistance">Le nom du complément de modèle</param>
        public RetourAvecErreur SupprimerDossierComplementModele(string nomFichierPersistance)
        {
            // Only the complement name is passed, with no source, so the folder is chosen by that
            // name alone.
            RetourAvecErreur retour = _PersistanceConfiguration.SupprimerDossierComplementModele(nomFichierPersistance);
            if (!retour.IsOperationReussie)
            {
                return retour;
            }
            return RetourAvecErreur.OperationReussie;
        }

        #region IManagerSource Membres

        /// <summary>
        /// Retourne la liste des sources
        /// </summary>
        /// <param name="isAutoriserSourceMySystem">Si true on autorise les sources MySystem.</param>
        /// <param name="isAutoriserSourceLocale">Si true on autorise les sources locales.</param>
        /// <returns>la liste des sources.</returns>
        public List<SourceBase> GetSourcesChoisissables(bool isAutoriserSourceMySystem, bool isAutoriserSourceLocale)
        {
            // The filters are lazy and run only when ToList is called.
            IEnumerable<SourceBase> resultat = GetSources();
            if (!isAutoriserSourceMySystem)
            {
                resultat = resultat.Where(p => !(p is SourceProjetClient { IsSourceMySystem: true }));
            }
            if (!isAutoriserSourceLocale)
            {
                resultat = resultat.Where(p => !(p is SourceLocale));
            }
            // Relay sources can never be chosen, whatever the flags say.
#if SOURCE_RELAIS
            resultat = resultat.Where(p => !(p is SourceRelais));
#endif
            return resultat.ToList();
        }
        #endregion
    }
}
