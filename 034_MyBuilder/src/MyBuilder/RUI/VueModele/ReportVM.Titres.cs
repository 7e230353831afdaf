/*
 * Handles undoable title changes, header titles built from a label plus a field list, small
 * predicates and setters that act on this report, and the reload of a local file source. The
 * reload clones the bound model into ModeleSource, clears the cached tables for the source name,
 * and builds a configuration for the source's structure type. It then regenerates data, adds
 * missing destination fields, saves the project locally and refreshes from the source. A failed
 * data step or save shows its errors and stops before anything later runs.
 */
#region "Usings"
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.RPC.Client;
using MyBuilder.RUI.Vue.Dialog;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Ribbon;
using MyBuilder.RUI.VueModele.Sousement;
using MyBuilder.RUI.VueModele.SpeechToText;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Classe.Execution;
using MyKernel.BI.Execution.Classe.SpeechToText;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Execution.Interface.EventArgsPattern;
using MyKernel.BI.Moteur.Classe;
using MyKernel.OutilManger.BI;
using MyKernel.RPC.Client;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
#endregion
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
#region "Usings"
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using MyTranslation.FW;
using MyKernel.RUI.Dialog;
using MyKernel.RUI.Vue.Dialog;
using MyBuilder.RUI.VueModele.Dialog;
using MyKernel.RUI.VueModele.Selecteur;
using MyTableur.FW.FW.Helper;
#endregion

namespace MyBuilder.RUI.VueModele
{
    public partial class ReportVM : SelectedBaseVM<ReportExecutableBase>
    {
        /// <summary> Changer titre</summary>
        private void ChangeTitleWithUndo(string? nouveauTitre, string? ancienTitre)
        {
            // The change keeps both the old and new title, so undo and redo can each reapply the
            // right value through ChangerTitre.
            ChangerPropriete<ReportVM, string?> changementTitre = new(this, (report, titre) => report.ChangerTitre(titre), ancienTitre, nouveauTitre, Traduction.rs_ModificationTitreReport);
            // Only a standalone chart gets a linked title-position change.
            if (ObjetBinded.ProprieteGraphique.IsGraphiqueAutonome)
            {
                // A null or empty title hides the title position (Rien); any other title uses
                // Auto, so "" gives Rien and "Ventes" gives Auto.
                EnumPositionTitreGraphique position = string.IsNullOrEmpty(nouveauTitre) ? EnumPositionTitreGraphique.Rien : EnumPositionTitreGraphique.Auto;
                ChangerPropriete<ProprieteGraphiqueVM, EnumPositionTitreGraphique> changementPosition = new(ProprieteGraphique, (propriete, valeur) => propriete.SetPositionTitre(valeur), ProprieteGraphique.GetPositionTitre(), position, Traduction.rs_PositionTitre);
                // Adding the position change as a sub-action groups it with the title change in
                // one history entry.
                changementTitre.AddSousAction(changementPosition);
            }
            // The title is not modified before this point; it changes only when the action is
            // added and run here.
            UndoRedoManager.AjouterEtDo(changementTitre);
        }

        #region changer prop
        /// <summary>
        /// OfType also drops any active entry that is not a Champ, so the result can be shorter
        /// than the active count or empty.
        /// </summary>
        private List<Champ> GetRuptureChamps()
        {
            // Keeps only the active break fields.
            return ObjetBinded.ChampRuptures.Where(c => c.IsActif).OfType<Champ>().ToList();
        }
        private string? BuildLigneHeaderTitle()
        {
            // Row headers use the header label with the row field list; the localisation title
            // below reuses the same list.
            return AppendCountSuffix(GetLibelleHeaderLigne(), ListeChampsLignes);
        }
        private string? BuildLocalisationTitle()
        {
            return AppendCountSuffix(Traduction.rs_Localisation, ListeChampsLignes);
        }
        private string? BuildColonneHeaderTitle()
        {
            return AppendCountSuffix(GetLibelleHeaderColonne(), ListeChampsColonnes);
        }
        private string? BuildIndicateurTitle()
        {
            return AppendCountSuffix(Traduction.rs_Indicateur, ListeChampsIndicateurs);
        }
        private string? BuildIndicateurGraphiqueTitle()
        {
            // Bubble or point charts use the X-axis label, combined-center charts the histogram
            // label, and all others the plain indicator label.
            return AppendCountSuffix(IsTypeBullePoint ? Traduction.rs_AxeX : IsTypeGraphiqueCombinedCenter ? Traduction.rs_IndicateurHistogramme : Traduction.rs_Indicateur, ListeChampsIndicateursGraphiques);
        }
        private string? BuildIndicateurSecondaireTitle()
        {
            // Bubble or point charts label the secondary list as the Y axis; all other charts call
            // it the curve indicator.
            return AppendCountSuffix(IsTypeBullePoint ? Traduction.rs_AxeY : Traduction.rs_IndicateurCourbe, ListeChampsIndicateursGraphiquesSecondaires);
        }
        private string? BuildIndicateurTailleTitle()
        {
            return AppendCountSuffix(Traduction.rs_IndicateurTaille, ListeChampsIndicateursGraphiquesTertiaires);
        }
        private string? BuildChoroplethTitle()
        {
            return AppendCountSuffix(Traduction.rs_IndicateurChoroplethe, ListeChampsIndicateursChoroplethe);
        }
        private string? BuildMarqueurTitle()
        {
            return AppendCountSuffix(Traduction.rs_IndicateurMarqueur, ListeChampsIndicateursMarqueur);
        }
        private string? BuildInfobulleTitle()
        {
            return AppendCountSuffix(Traduction.rs_Infobulle, ListeChampsIndicateursInfobulle);
        }
        private string? BuildListingTitle()
        {
            // Listing, cell, drop-down and prompt titles all share the rs_Champ label and differ
            // only by the list passed.
            return AppendCountSuffix(Traduction.rs_Champ, ListeChampsListing);
        }
        private string? BuildCelluleTitle()
        {
            return AppendCountSuffix(Traduction.rs_Champ, ListeChampsCellules);
        }
        private string? BuildSeuilBasTitle()
        {
            // Low and high thresholds pass SeuilBas and SeuilHaut as the second argument in place
            // of a field list.
            return AppendCountSuffix(Traduction.rs_SeuilBas, SeuilBas);
        }
        private string? BuildSeuilHautTitle()
        {
            return AppendCountSuffix(Traduction.rs_SeuilHaut, SeuilHaut);
        }
        private string? BuildListeDeroulanteTitle()
        {
            return AppendCountSuffix(Traduction.rs_Champ, ListeChampsListeDeroulante);
        }
        private string? BuildInviteTitle()
        {
            return AppendCountSuffix(Traduction.rs_Champ, ListeChampsInvite);
        }
        private bool IsOtherReport(ReportVM report)
        {
            // Compares with == against this instance, so it is false only for this report.
            return report != this;
        }
        private void ApplyReportFlag(ReportVM report, bool valeur)
        {
            // The report argument is not used; the setter runs on this instance, as in the other
            // Apply methods below.
            SetAfficherValeurTout(valeur);
        }
        private void ApplyReportFlagB(ReportVM report, bool valeur)
        {
            SetAfficherValeurVide(valeur);
        }
        private bool IsReportNotFinal()
        {
            return !IsReportFinal;
        }
        private bool IsDestinationChampIdentical(ChampCalculedVM champ)
        {
            // Needs at least one selected destination item, and the first one must be a
            // ChampComplementVM, or First or the cast throws.
            return champ.Identifiant == ((ChampComplementVM)SelecteurChampDestination.SelectedItems.First()).Identifiant;
        }
        private void ApplyReportText(ReportVM report, string? valeur)
        {
            DefinirValeurParDefaut(valeur);
        }
        private void ApplyReportInt(ReportVM report, int valeur)
        {
            DefinirNbValeursSelectionnable(valeur);
        }
        private void ApplyReportFlagC(ReportVM report, bool valeur)
        {
            SetAfficherValeurTout(valeur);
        }
        private void ApplyReportFlagD(ReportVM report, bool valeur)
        {
            DefinirRafraichirAutoInvite(valeur);
        }
        private bool IsSameDossierPublied(DossierPubliedVM dossier)
        {
            // Folders match on Nom alone, so a different folder object with the same name counts
            // as the same.
            return dossier.Nom == ObjetBinded.DossierPublied.Nom;
        }
        #endregion

        #region Actualiser ModeleSource
        /// <summary> Actualise la source locale à partir de son fichier. </summary>
        private async Task ActualiserSourceLocaleAsync(CancellationToken cancellationToken)
        {
            // ModeleSource is replaced by a copy of the bound model before any step that can fail,
            // so an early return leaves this copy in place.
            ModeleSource = Cloneur.Cloner(ObjetBinded.Modele);
            // Both casts assume the selected source is a SourceLocale whose model is a
            // ModeleFichier; any other type throws.
            BI.BI.Classe.SourceLocale sourceLocale = (BI.BI.Classe.SourceLocale)SelectedSourceBaseUndoRedo.ObjetBinded;
            ModeleFichier modeleFichier = (ModeleFichier)sourceLocale.ComplementModele.Modele;
            // Each cache is cleared for both the true and the false key under this source name, so
            // no stale table is read again.
            MemoryCacheTableurHelper.Singleton.Supprimer(new CleMemoryCacheTableur(sourceLocale.Nom, true));
            MemoryCacheTableurHelper.Singleton.Supprimer(new CleMemoryCacheTableur(sourceLocale.Nom, false));
            MemoryCacheDonneesTableHelper.Singleton.Supprimer(new CleMemoryCacheDonneesTable(sourceLocale.Nom, true));
            MemoryCacheDonneesTableHelper.Singleton.Supprimer(new CleMemoryCacheDonneesTable(sourceLocale.Nom, false));
            MemoryCacheListListObjectHelper.Singleton.Supprimer(new CleMemoryCacheListListObject(sourceLocale.Nom, true));
            MemoryCacheListListObjectHelper.Singleton.Supprimer(new CleMemoryCacheListListObject(sourceLocale.Nom, false));
            ConfigurationFichierBaseVM? configuration = null;
            // The selectors start empty and are only passed to the configuration.
            var selecteurDestination = new SelecteurMultiple<ChampBaseLocalBaseVM>(Traduction.rs_ListeChampsDestination);
            var selecteurColonne = new SelecteurMultiple<ChampSourceVM>(Traduction.rs_ListeColonnesSource);
            var langue = GetManagerProjetBuilder().GetLangueEffectivePourFormule();
            // The inherited lock state of the file model is passed on to the configuration.
            bool isVerrouilled = ((ItemProjetBase)modeleFichier).InfoExtension.Heritage.IsItemVerrouilled;
            // Only text, web-service and Excel structures are handled; any other type throws
            // InterneException.
            switch (sourceLocale.Configuration.TypeStructure)
            {
                case EnumStructure.Texte:
                    configuration = new ConfigurationTexteVM(modeleFichier, selecteurDestination, selecteurColonne, null, langue, null, null, false, isVerrouilled);
                    break;
                case EnumStructure.WebService:
                    configuration = new ConfigurationWebServiceVM(modeleFichier, selecteurDestination, selecteurColonne, null, langue, null, null, false, isVerrouilled);
                    break;
                case EnumStructure.Excel:
                    ConfigurationExcelVM configurationExcel = new(modeleFichier, selecteurDestination, selecteurColonne, null, langue, null, null, false, isVerrouilled);
                    // Excel zones are fetched before data generation, which is why the method is
                    // async.
                    await configurationExcel.RecupererZoneAsync(false);
                    configuration = configurationExcel;
                    break;
                default: throw new InterneException(nameof(sourceLocale.Configuration.TypeStructure));
            }
            // On failure the errors are shown and the method returns; caches stay cleared and
            // nothing is saved or refreshed.
            IRetourAvecErreur retourDonnees = configuration.GenererDonnees();
            if (!retourDonnees.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourDonnees);
                return;
            }
            // Destination fields are completed before saving so that the saved project includes
            // them.
            configuration.ActualiserEnFonctionDeDonnees(false);
            configuration.AjouterChampDestinationsManquants();
            MyBuilder.BI.BI.Classe.ManagerProjetBuilder manager = (MyBuilder.BI.BI.Classe.ManagerProjetBuilder)GetManagerProjetBuilder();
            // A failed local save also stops the method, so RafraichirDepuisSource runs only after
            // both steps succeed.
            RetourAvecListErreur retourEnregistrement = manager.EnregistrerServeurLocal();
            if (!retourEnregistrement.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourEnregistrement);
                return;            
            }  
            RafraichirDepuisSource();
        }
        #endregion
    }
}
