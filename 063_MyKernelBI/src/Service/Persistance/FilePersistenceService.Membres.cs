using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalroVik.FW.Helper;
using MyException.FW.Classe;
using MyFile.Data.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyTranslation.FW;

namespace MyKernel.BI.Service.Persistance
{
    /// <summary>
    /// Les membres abstraits de ServicePersistanceMySystemFichierBase qu'aucune pièce de la persistance dossier n'a :
    /// les attributs (un fichier par attribut et par niveau d'héritage dans le dossier d'archive du projet), les palettes
    /// et le thème (le fichier des thèmes), le fichier de configuration d'export, les échanges de fichiers sources et
    /// diffusés avec les dossiers de données du projet, la purge des journaux. Les analyses d'impact et de dépendance et
    /// les mises à jour d'un projet sur un serveur ne sont pas dans l'instantané : elles rendent rs_OperationIndisponible0.
    /// </summary>
    internal sealed partial class FilePersistenceService
    {
        private const string _CLE_PALETTES = "Palettes";
        private const string _CLE_THEME = "Theme";

        private static RetourAvecErreur Indisponible(string operation) =>
            new RetourAvecErreur(false, string.Format(Traduction.rs_OperationIndisponible0, operation));

        private static RetourAvecErreur<T> Indisponible<T>(string operation) =>
            new RetourAvecErreur<T>(string.Format(Traduction.rs_OperationIndisponible0, operation), null);

        #region attributs

        private string GetCheminDossierAttributs() => PathHelper.Combiner(_Configuration.CheminMySystem, ConfigurationMySystemLocal.GetNomDossierArchive());

        public override RetourAvecErreur EnregistrerAttribut(string nom, GroupePersistantBinaire groupe, EnumTypeStockageFichier typeStockageMySystem, int niveauHeritage)
        {
            string extension = typeStockageMySystem == EnumTypeStockageFichier.Binaire
                ? (niveauHeritage == 0 ? _EXTENSION_ATTRIBUT_BIN : string.Format(_EXTENSION_ATTRIBUT_HERITED_BIN, niveauHeritage))
                : (niveauHeritage == 0 ? _EXTENSION_ATTRIBUT_XML : string.Format(_EXTENSION_ATRIBUT_HERITED_XML, niveauHeritage));
            return EnregistrerDefinitionMySystem(nom + extension, GetCheminDossierAttributs(), groupe, typeStockageMySystem);
        }

        public override RetourAvecErreur<List<string>> RecupererNomsAttributs() =>
            LireDefinitionMySystem(GetCheminDossierAttributs(), _EXTENSION_ATTRIBUT_XML, _EXTENSION_ATTRIBUT_BIN);

        public override RetourAvecErreur<GroupePersistantBinaire> ChargerAttribut(string nomAttribut, int niveauHeritage) =>
            ChargerDefinitionMySystem(VoStructure.EnteteAttributSimpleXml, GetCheminDossierAttributs(), nomAttribut, niveauHeritage);

        #endregion

        #region palettes, configuration d'export

        private string GetCheminFichierThemes() => PathHelper.Combiner(_Configuration.CheminMySystem, _NOM_FICHIER_THEMES);

        /// <summary>
        /// Les palettes et le thème du projet, deux groupes du fichier des thèmes (un absent n'est pas écrit).
        /// </summary>
        public override Task<RetourAvecErreur> EnregistrerPalettesProjet(GroupePersistantBinaire palettesManager, GroupePersistantBinaire themeProjet, Jeton jetonModificateur)
        {
            GroupePersistantDico themes = new GroupePersistantDico(_NOM_FICHIER_THEMES);
            if (!palettesManager.IsEmpty())
            {
                GroupePersistantDico palettes = themes.AjouterGroupe(_CLE_PALETTES);
                palettes.RemplirFromXML(ConvertisseurToXML.ToStringXML(palettesManager.ToGroupePersistantDico()));
            }

            if (!themeProjet.IsEmpty())
            {
                GroupePersistantDico theme = themes.AjouterGroupe(_CLE_THEME);
                theme.RemplirFromXML(ConvertisseurToXML.ToStringXML(themeProjet.ToGroupePersistantDico()));
            }

            return Task.FromResult(EnregistrerFichier(GetCheminFichierThemes(), EnumTypeStockageFichier.XML, themes, false));
        }

        public override Task<RetourAvecErreur<(GroupePersistantBinaire?, GroupePersistantBinaire?)>> ChargerPalettesProjet()
        {
            try
            {
                string chemin = GetCheminFichierThemes();
                if (!FileHelper.IsFichierExiste(chemin))
                {
                    return Task.FromResult(RetourAvecErreurHelper.Create<(GroupePersistantBinaire?, GroupePersistantBinaire?)>((null, null)));
                }

                GroupePersistantDico themes = new GroupePersistantDico(_NOM_FICHIER_THEMES);
                RetourAvecErreur retour = ChargerXML(chemin, themes);
                if (!retour.IsOperationReussie)
                {
                    return Task.FromResult(new RetourAvecErreur<(GroupePersistantBinaire?, GroupePersistantBinaire?)>(retour));
                }

                GroupePersistantBinaire? palettes = (themes[_CLE_PALETTES] as GroupePersistantDico)?.ToGroupePersistantBinaire();
                GroupePersistantBinaire? theme = (themes[_CLE_THEME] as GroupePersistantDico)?.ToGroupePersistantBinaire();
                return Task.FromResult(RetourAvecErreurHelper.Create<(GroupePersistantBinaire?, GroupePersistantBinaire?)>((palettes, theme)));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur<(GroupePersistantBinaire?, GroupePersistantBinaire?)>(ex, true));
            }
        }

        /// <summary>
        /// Le fichier de configuration d'export du projet (XML avant binaire), vide s'il n'y en a pas.
        /// </summary>
        public override RetourAvecErreur<GroupePersistantBinaire> GetFichierConfigExport()
        {
            try
            {
                foreach (EnumTypeStockageFichier typeStockage in new[] { EnumTypeStockageFichier.XML, EnumTypeStockageFichier.Binaire })
                {
                    string chemin = PathHelper.Combiner(_Configuration.CheminMySystem, ConfigurationMySystemLocal.GetNomFichierDossierTemp(typeStockage));
                    if (FileHelper.IsFichierExiste(chemin))
                    {
                        GroupePersistantDico configuration = new GroupePersistantDico(PathHelper.GetNomFichier(chemin, false));
                        RetourAvecErreur retour = typeStockage == EnumTypeStockageFichier.XML ? ChargerXML(chemin, configuration) : Lire(configuration, chemin);
                        return retour.IsOperationReussie
                            ? RetourAvecErreurHelper.Create(configuration.ToGroupePersistantBinaire())
                            : new RetourAvecErreur<GroupePersistantBinaire>(retour);
                    }
                }

                return RetourAvecErreurHelper.Create(GroupePersistantBinaire.Empty);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<GroupePersistantBinaire>(ex, true);
            }
        }

        #endregion

        #region fichiers sources et diffusés

        /// <summary>
        /// Copie un fichier (un chemin du poste) dans un dossier de données du projet, sous cheminRel.
        /// </summary>
        private static RetourAvecErreur Copier(string fichierSource, string dossierDestination)
        {
            try
            {
                if (!FileHelper.IsFichierExiste(fichierSource))
                {
                    return new RetourAvecErreur(false, string.Format(Traduction.rs_FichierNexistePas, fichierSource));
                }

                if (!DirectoryHelper.IsDossierExiste(dossierDestination))
                {
                    DirectoryHelper.CreerDossier(dossierDestination);
                }

                FileHelper.CopierFichier(fichierSource, PathHelper.Combiner(dossierDestination, PathHelper.GetNomFichier(fichierSource, true)), true);
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        public override RetourAvecErreur ExporterFichierSource(string fichierSource, string cheminRel) =>
            Copier(fichierSource, PathHelper.Combiner(_Configuration.CheminDossierDonnee(), cheminRel));

        public override RetourAvecErreur ImporterFichierSource(string cheminDossierDonnee, string cheminRel, string nomFichier) =>
            Copier(PathHelper.Combiner(_Configuration.CheminDossierDonnee(), cheminRel, nomFichier), PathHelper.Combiner(cheminDossierDonnee, cheminRel));

        public override RetourAvecErreur ExporterFichierDiffused(string fichierSource, string cheminRel) =>
            Copier(fichierSource, PathHelper.Combiner(_Configuration.CheminDossierDonneeMessenger(), cheminRel));

        public override RetourAvecErreur ImporterFichierDiffused(string cheminDossierMessenger, string cheminRel, string nomFichier) =>
            Copier(PathHelper.Combiner(_Configuration.CheminDossierDonneeMessenger(), cheminRel, nomFichier), PathHelper.Combiner(cheminDossierMessenger, cheminRel));

        #endregion

        #region journaux

        /// <summary>
        /// Vide les journaux d'ETL et d'expédition, leurs lignes et leurs erreurs (ViderJournal les ramène à leur entête).
        /// </summary>
        public override Task<RetourAvecErreur> PurgeLog()
        {
            foreach (EnumTypeLog typeLog in new[] { EnumTypeLog.ETL, EnumTypeLog.Expedition })
            {
                foreach (bool isErreur in new[] { false, true })
                {
                    RetourAvecErreur retour = ViderJournal(typeLog, isErreur, false);
                    if (!retour.IsOperationReussie)
                    {
                        return Task.FromResult(retour);
                    }
                }
            }

            return Task.FromResult(RetourAvecErreur.OperationReussie);
        }

        #endregion

        #region projet sur un serveur

        /// <summary>
        /// Une persistance dossier n'actualise pas les jetons des connexions : aucun n'est actualisé.
        /// </summary>
        public override Task<List<RetourAvecErreur>> ActualiserTokensConnexions(string nomProjet) => Task.FromResult(new List<RetourAvecErreur>());

        /// <summary>
        /// Les fichiers d'un tableau de bord portent son nom, non son identifiant : il n'y a rien à renommer.
        /// </summary>
        public override RetourAvecErreur MettreAJourIdDashboard(string ancienIdentifiant, string nouvelIdentifiant, string nomDashboard, Jeton jeton) =>
            RetourAvecErreur.OperationReussie;

        /// <summary>
        /// La fin d'un import ou d'une suppression d'extension n'a personne d'autre à prévenir dans une persistance dossier.
        /// </summary>
        public override RetourAvecErreur DeclarerFinImportExtension(string nomNomProjet, Jeton jetonModificateur) => RetourAvecErreur.OperationReussie;

        public override RetourAvecErreur DeclarerFinSuppressionExtension(string nomNomProjet, Jeton jetonModificateur) => RetourAvecErreur.OperationReussie;

        public override RetourAvecErreur VerifierObsolescenceElements(string nomProjet) => Indisponible(nameof(VerifierObsolescenceElements));

        public override RetourAvecErreur MiseAJourIdentifiantModele(string nomProjet) => Indisponible(nameof(MiseAJourIdentifiantModele));

        public override RetourAvecErreur<bool> GetModelsToUpdate(string nomProjet) => Indisponible<bool>(nameof(GetModelsToUpdate));

        #endregion

        #region impacts et dépendances

        public override RetourAvecErreur<Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>>> GetImpactEtDependanceItemsImpacted(IEnumerable<(string, string)> idChamps) =>
            Indisponible<Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>>>(nameof(GetImpactEtDependanceItemsImpacted));

        public override RetourAvecErreur<Dictionary<string, List<ImpactEtDependanceItemImpacted>>> GetImpactEtDependanceModeles(IEnumerable<string> identifiantModeles) =>
            Indisponible<Dictionary<string, List<ImpactEtDependanceItemImpacted>>>(nameof(GetImpactEtDependanceModeles));

        public override RetourAvecErreur<ImpactEtDependanceAnalyseDetail> GetImpactEtDependanceDetail(ImpactEtDependanceAnalyseDetailParametres parametres) =>
            Indisponible<ImpactEtDependanceAnalyseDetail>(nameof(GetImpactEtDependanceDetail));

        /// <summary>
        /// Sans analyse d'impact, les lecteurs des items impactés restent ceux que l'appelant a.
        /// </summary>
        public override void ChargerImpactsEtDependancesLecteurs(Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>> itemsImpacteds)
        {
        }

        public override RetourAvecErreur<Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>>> GetImpactsEtDependancesClasseursImpacted(IEnumerable<(string idTable, string idChamp)> idChamps) =>
            Indisponible<Dictionary<(string, string), List<ImpactEtDependanceItemImpacted>>>(nameof(GetImpactsEtDependancesClasseursImpacted));

        public override RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailDiffusion>> GetImpactEtDependanceDetailDiffusion(ImpactEtDependanceAnalyseDetailParametres parametres) =>
            Indisponible<IEnumerable<ImpactEtDependanceDetailDiffusion>>(nameof(GetImpactEtDependanceDetailDiffusion));

        public override RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailTableauDeBord>> GetImpactEtDependanceDetailTableauDeBord(ImpactEtDependanceAnalyseDetailParametres parametres) =>
            Indisponible<IEnumerable<ImpactEtDependanceDetailTableauDeBord>>(nameof(GetImpactEtDependanceDetailTableauDeBord));

        public override RetourAvecErreur<IEnumerable<ImpactEtDependanceDetailClasseur>> GetImpactEtDependanceDetailClasseur(ImpactEtDependanceAnalyseDetailParametres parametres) =>
            Indisponible<IEnumerable<ImpactEtDependanceDetailClasseur>>(nameof(GetImpactEtDependanceDetailClasseur));

        #endregion
    }
}
