/*
 * Supplies the report builder's commands: each ICommand property creates its DelegateCommand on
 * first read with ??= and caches it in its own backing field, which no other command in this file
 * shares. The execute methods change the report through UndoRedoManager, so most edits can be
 * undone, and they gate destructive steps with Prompt dialogs. Running a report goes through
 * CanExecuterReport, which refreshes the rule checks, and then ExecuterReport, which validates,
 * connects to the spreadsheet and runs a ReportExecutionVM. The field commands take the
 * ChampReportVM the user acted on and open a window bound to a data context built around it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele.MyEnum;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele
{


    public partial class ReportVM : SelectedBaseVM<ReportExecutableBase>, INom, IIdentifiable, IFiltreGestionOwnerLight, IConteneurDraggable<IChampBaseComplementVM>, IConteneurDraggable<ChampReportVM>, IConteneurDroppable<IChampBaseComplementVM>, ISelectionAnnulable
    {
        #region Proiprietes

        /// <summary>
        /// Retourne DC
        /// </summary>
        public BuilderBaseDC BuilderDC => builderBaseDcField;

        /// <summary>
        /// Retourne le DC associé
        /// </summary>
        public MultiReportDC MultiReportDC => BuilderDC.MultiReport;

        #endregion

        #region Methodes

        /// <summary>
        /// Raises PropertyChanged for the name held in cleBuilderLibelle, so bindings on that
        /// property re-read it; it is internal so other types in the assembly can ask for that
        /// refresh.
        /// </summary>
        internal void NotifyPropertyChangedInternal()
        {
            OnPropertyChanged(cleBuilderLibelle);
        }

        #endregion

        /// <summary>
        /// Retourne le report final
        /// </summary>
        internal ReportVM GetReportFinalVM()
        {
            // The null-conditional gives null when the builder has no multi-report, so callers
            // must handle a null result; a null BuilderDC would still throw inside MultiReportDC.
            return MultiReportDC?.ReportFinalVM;
        }

        /// <summary>
        /// No can-execute predicate is given, so this command is always enabled.
        /// </summary>
        public ICommand IsInEditionReportCommand => commandeOuvertureSource ??= new DelegateCommand(EnterEdition);

        private void EnterEdition()
        {
            IsInEdition = true;
        } // fin de la méthode EnterEdition


        public ICommand RenommerReportCommand => commandeFermetureSource ??= new DelegateCommand(RenameReportExecute);

        private void RenameReportExecute()
        {
            // The rename only happens when the new name is unique among sub-reports; the command
            // keeps both the current Nom and the new name, so undo can restore the old one.
            if (IsNomUniqueSousReport(NomEnCoursRenommage))
            {
                RenameReportCommand cmd = new RenameReportCommand(this, Nom, NomEnCoursRenommage);
                UndoRedoManager.AjouterEtDo(cmd);
            }
            else
            {
                // On a duplicate name nothing changes; the user only gets the message.
                Prompt.ShowInformation(Traduction.rs_CeNomDeReportEstDejaUtilised);
            }
        } // fin de la méthode RenameReportExecute


        public ICommand RetourAccueilCommand => commandeOuvertureModele ??= new DelegateCommand(RetourAccueilExecute);

        private void RetourAccueilExecute()
        {
            // Deselection happens before any prompt, so the selection is cleared even if the user
            // then cancels.
            DeselectionnerTout(true);
            // There are three cases: the final-report view asks Yes/No, the field view of a
            // sub-report asks Yes/No/Cancel, and every other state defers to
            // ConfirmKeepReportSettings; any refusal returns before the state changes.
            if (EtatVisualisationBuilder == EnumEtatVisualisationBuilder.VueReportFinal)
            {
                EnumDialogResult result = Prompt.ShowMessage(Traduction.rs_ActionDemandeeEntraineraPerteParametrageActuelSouhaitezVousContinuer, EnumCustomDialogIcons.Question, EnumBoutonsDialog.OuiNon);
                if (result == EnumDialogResult.Non)
                    return;
            }
            else if (EtatVisualisationBuilder == EnumEtatVisualisationBuilder.VueChamp && IsSousReport)
            {
                var result = Prompt.ShowMessage(String.Format(Traduction.rs_VoulezVousGarderParametrageMultiReportModifierSourceReportX, ObjetBinded.Nom), EnumCustomDialogIcons.Question, EnumBoutonsDialog.OuiNonAnnuler);
                if (result == EnumDialogResult.Oui)
                {
                    // Yes keeps the current settings by setting IsUndoSuspended and storing the
                    // result of Cloneur.Cloner on the bound model in ModeleSource;
                    // CreerReportExecute later applies it through ApplyPendingModeleSource. No
                    // falls through with IsUndoSuspended left as it was.
                    IsUndoSuspended = true;
                    ModeleSource = Cloneur.Cloner<IModeleSource>(ObjetBinded.Modele);
                }
                else if (result == EnumDialogResult.Annuler)
                {
                    return;
                }
            }
            else if (!ConfirmKeepReportSettings())
            {
                return;
            }

            // When undo is suspended, the return home is one compound undoable action: the
            // source-selection undo plus a switch of EtatVisualisationBuilder to VueAccueil.
            // Otherwise the report is reset with the default settings.
            if (IsUndoSuspended)
            {
                UndoRedoBase undoRedoBase = CreateSourceSelectionUndo(null);
                undoRedoBase.AddSousAction(
                    new ChangerPropriete<ReportVM, EnumEtatVisualisationBuilder>(this, (r, etat) => r.EtatVisualisationBuilder = etat,
                        EtatVisualisationBuilder, EnumEtatVisualisationBuilder.VueAccueil, string.Empty));

                UndoRedoManager.Do(undoRedoBase);
            }
            else
            {
                ReinitialiserRapport();
            }
        } // fin de la méthode RetourAccueilExecute

        /// <summary>
        /// Reinitialise le report avec les paramètres par défaut
        /// </summary>
        public void ReinitialiserRapport()
        {
            // Builds a fresh report with empty name strings and applies the builder preferences to
            // it. ReportCopyUndoRedo then copies it over ObjetBinded, so the reset can be undone
            // like any other edit.
            var report =
                FabriqueReportAndCo.Fabriquer<ReportExecutableBase>((IManagerReport)GetManagerProjetBuilder(),
                    string.Empty, string.Empty);
            GetPreferenceBuilder().AppliquerPreference(report, true, false);
            ReportCopyUndoRedo cmd= new ReportCopyUndoRedo(ObjetBinded,report, BuilderDC, true);
            
            UndoRedoManager.AjouterEtDo(cmd);
        }

        /// <summary>
        /// Its can-execute is CanCroiserReport, and the same button also reverts a multi-report to
        /// a single report.
        /// </summary>
        public ICommand CroiserReportCommand => commandeFermetureModele ??= new DelegateCommand(CroiserReportExecute, CanCroiserReport);

        /// <summary>
        /// Indique si le report peut passer en multi-report croisé
        /// </summary>
        /// <returns></returns>
        private bool CanCroiserReport()
        {
            // Disabled in the final-report view. Otherwise it is disabled for a Cellule report
            // with an active gauge and for a Carte report. For example, Cellule with
            // IsActiverJauge false is enabled, and Carte is always disabled.
            if (EtatVisualisationBuilder != EnumEtatVisualisationBuilder.VueReportFinal)
            {
                return !(SelectedTypeReportVM == EnumTypeReportVM.Cellule && ProprieteJauge.IsActiverJauge) && !(SelectedTypeReportVM == EnumTypeReportVM.Carte);
            }

            return false;
        }

        private void CroiserReportExecute()
        {
            // A plain report becomes a crossed multi-report (false argument, IsConsolidation
            // cleared). An existing multi-report or sub-report instead takes the revert path
            // below.
            if (!IsMultiReportOuSousReport)
            {
                BuilderDC.PasserEnMultiReportExecute(this,false);
                MultiReportDC.IsConsolidation = false;
                return;
            }

            // Reverting deletes the other sub-reports, so it needs an explicit Yes. It rebuilds a
            // single report from the multi-report's bound object.
            if (Prompt.ShowMessage(Traduction.rs_LesAutresReportsVontEtreSupprimes, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.OuiNon) == EnumDialogResult.Oui)
            {
                BuilderDC.PasserEnReportExecute(MultiReportDC.ObjetBinded);
            }
        }
        #region ConsoliderReportCommand


        /// <summary>
        /// The can-execute rules are identical to CanCroiserReport.
        /// </summary>
        public ICommand ConsoliderReportCommand => commandeExportReport ??= new DelegateCommand(ConsoliderReportExecute, CanConsoliderReport);

        /// <summary>
        /// Indique si le report peut passer en multi-report consolidé
        /// </summary>
        /// <returns></returns>
        private bool CanConsoliderReport()
        {
            if (EtatVisualisationBuilder != EnumEtatVisualisationBuilder.VueReportFinal)
            {
                return !(SelectedTypeReportVM == EnumTypeReportVM.Cellule && ProprieteJauge.IsActiverJauge) && !(SelectedTypeReportVM == EnumTypeReportVM.Carte);
            }

            return false;
        }

        /// <summary>
        /// Same shape as CroiserReportExecute, except that the branch depends on IsConsolidation
        /// rather than IsMultiReportOuSousReport, and the conversion passes true and sets
        /// IsConsolidation.
        /// </summary>
        private void ConsoliderReportExecute()
        {
            if (!IsConsolidation)
            {
                BuilderDC.PasserEnMultiReportExecute(this,true);
                MultiReportDC.IsConsolidation = true;
                return;
            }

            if (Prompt.ShowMessage(Traduction.rs_LesAutresReportsVontEtreSupprimes, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.OuiNon) == EnumDialogResult.Oui)
            {
                BuilderDC.PasserEnReportExecute(MultiReportDC.ObjetBinded);
            }
        }
        #endregion

        #region CreerReportCommand


        /// <summary>
        /// Enabled through CanCreerReport, which requires a file source or a usable published
        /// model.
        /// </summary>
        public ICommand CreerReportCommand => commandeImportReport ??= new DelegateCommand(CreerReportExecute, CanCreerReport);

        internal void CreerReportExecute()
        {

            // Picks the first value of the first group in TypesReport; First throws if TypesReport
            // or its first group is empty.
            EnumTypeReportVM typeReport= TypesReport.First().Liste.First().Valeur;
            // The state change to VueChamp is the main undoable action, labelled with the
            // create-report text; other steps hang off it as sub-actions.
            ChangerPropriete<ReportVM, EnumEtatVisualisationBuilder> cmd = new ChangerPropriete<ReportVM, EnumEtatVisualisationBuilder>(this, (r, etat) => r.EtatVisualisationBuilder = etat,
                EtatVisualisationBuilder, EnumEtatVisualisationBuilder.VueChamp, Traduction.rs_CreerReport);

            // With undo suspended (settings kept from RetourAccueilExecute), the report-type
            // change is skipped. The pending model source is applied after the command has run
            // instead.
            if (!IsUndoSuspended)
            {
                // Event pour bind un report en fonction de son type
                cmd.AddSousAction(BuilderDC.GetActionChangerReportType(this, SelectedTypeReportVM, typeReport,false));
            }

            UndoRedoManager.AjouterEtDo(cmd);

            if (IsUndoSuspended)
            {
                ApplyPendingModeleSource();
            }

            // on met à jour la configuration
            BuilderDC.ManagerConfigurationVM.AddRecentModel(SelectedSourceBaseVM.NomServeur, ((INom)SelectedSourceBaseVM).Nom,
                SelectedDossierPublied?.Nom, SelectedModelePubliedVM?.Nom, GetConfigurationModeleRecent(SelectedSourceBaseVM.ObjetBinded));
            // Accesses SelectedSourceBaseVM without a null check, so a source must be selected
            // here; the folder and model may be null. The notification for cleComplementLibelle
            // follows the configuration update.
            OnPropertyChanged(cleComplementLibelle);
        }

        private bool CanCreerReport()
        {
            // A null selected model or a null ItemExtensionVM makes the property pattern fail, so
            // the command is disabled unless the source is a file.
            return IsSourceFichier || (SelectedModelePubliedVM is {ItemExtensionVM.IsLicenceInactive: false});
        }
        #endregion

        #region ExecuterCommand

        /// <summary>
        /// Exposed as DelegateCommand rather than ICommand. Its predicate has side effects (rule
        /// verification) and runs each time can-execute is evaluated.
        /// </summary>
        public DelegateCommand ExecuterCommand => commandeDelegueReport ??= new DelegateCommand(ExecuterReport, CanExecuterReport);

        private bool CanExecuterReport()
        {
            // si on est déjà en train d'executer
            if (isInitialisationEnCours)
                return false;

            // All three rule sets are re-verified here, but only RegleVM decides the result.
            // ExecuterReport reads GetReportPiRules().IsRespected without calling Verifier itself.
            RegleVM.Verifier();
            AvertissementVM.Verifier();
            GetReportPiRules().Verifier();
            return RegleVM.IsRespected;
        }

        /// <summary>
        /// The checks run in a fixed order: folder rules (the user can confirm past them), Pi rules
        /// (silent stop), zone-name rule, field check, then source validation. All of them run
        /// before the busy flag is set, so an early return leaves no state to restore.
        /// </summary>
        private void ExecuterReport()
        {
            // Les règles du dossier non respectées doivent être confirmées par l'utilisateur
            if (!GetReportDossierRules().IsRespected && !GetReportDossierRules().Confirmer().IsOperationReussie)
                return;

            if (!GetReportPiRules().IsRespected)
                return;

            if (!RegleNomZone.IsRespected)
            {
                Prompt.ShowInformation(RegleNomZone.Description);
                return;
            }

            // On vérifie les champs du report
            RetourAvecErreur retour = VerifierChampsReport();
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
                return;
            }

            if (!ValidateAndLoadSource())
                return;

            // While isInitialisationEnCours is true, CanExecuterReport returns false, which blocks
            // a second run; the spreadsheet elements are also deactivated. The finally block
            // restores both on every exit, including returns and exceptions.
            isInitialisationEnCours = true;
            BuilderDC.ElementsTableur.IsActif = false;

            try
            {
                // The connection is disposed by the using block; a failed connection only shows
                // its error.
                using (RetourAvecErreurDisposable<TableurBase> tableurRetour =
                    FabriqueTableur.SeConnecter(TableurRUI.TableurPourExecution, EnumFiger.Figer, true, true))
                {
                    if (!tableurRetour.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(tableurRetour, string.Empty);
                        return;
                    }

                    // A multi-report gathers each sub-report's source; a single report wraps its
                    // one source.
                    IEnumerable<SourceReportBase> sources = ObjetBinded.IsMultiReport
                        ? ObjetBinded.SousReportList.Select(r => r.Source).ToList()
                        : ObjetBinded.Source.ToEnumerable<SourceReportBase>();

                    // If the manager is not a ManagerProjetBuilder, execution stops silently;
                    // finally still restores the flags.
                    if (!(GetManagerProjetBuilder() is ManagerProjetBuilder managerProjet))
                        return;

                    // Les sources locales doivent exister dans l'instance en cours
                    List<SourceReportBase> sourcesLocales = sources.Where(s => s is SourceLocale).ToList();
                    // The provider list is fetched only when local sources exist. Each local
                    // source must match a provider of the open instance by name, and the first
                    // missing one stops with a message naming it. For example, with local sources
                    // A and B and an instance holding only A, the message names B.
                    if (sourcesLocales.Count > 0)
                    {
                        RetourAvecErreur<List<SourceLocale>> retourSources = managerProjet.GetNomProvidersInstanceEnCours(tableurRetour.Retour);
                        if (!RetourAvecErreurHelper.TryGetRetour(retourSources, out List<SourceLocale> sourcesInstance))
                        {
                            Prompt.ShowRetourAvecErreur(retourSources, string.Empty);
                            return;
                        }

                        foreach (SourceReportBase source in sourcesLocales)
                        {
                            if (sourcesInstance.GetByNomOrDefault(source.Nom) == null)
                            {
                                Prompt.ShowInformation(string.Format(Traduction.rs_SourceInstanceEnCours0Introuvable, source.Nom));
                                return;
                            }
                        }
                    }

                    // The cast through object is checked at run time and throws
                    // InvalidCastException if ObjetBinded is not a ReportBuilder. Output is
                    // anchored at the active cell.
                    ReportExecutionCellule reportExecution = new ReportExecutionCellule((ReportBuilder)(object)ObjetBinded, tableurRetour.Retour.GetCelluleActiveBasique())
                    {
                        IsChecked = true
                    };
                    MiseAJourReportElementVM miseAJour = new MiseAJourReportElementVM(reportExecution, null, string.Empty, null, false, null);
                    ReportExecutionVM execution = new ReportExecutionVM(tableurRetour.Retour, true, miseAJour, managerProjet, null,
                        BuilderDC.GetContexteExecution(), Traduction.rs_ExecutionDeVotreReport, BuilderDC.Preference.ProprieteGenerale.IsSauvegarde);
                    // If the execution object already reports cancellation after construction,
                    // nothing runs.
                    if (execution.IsAnnulationDemanded)
                        return;

                    // The second argument is true when the report is in detail mode or is set to
                    // generate without data.
                    execution.Executer(false, ObjetBinded.ProprieteGenerale.IsDetail || ObjetBinded.ProprieteGenerale.IsGenererSansDonnees, false);
                }
            }
            finally
            {
                isInitialisationEnCours = false;
                BuilderDC.ElementsTableur.IsActif = true;
            }
        }

        /// <summary>
        /// Vérifie que chaque champ du report est valide avant l'exécution
        /// </summary>
        private RetourAvecErreur VerifierChampsReport()
        {
            // The info dictionary is built once so GetChampPair can look up the other fields;
            // ToDictionary throws ArgumentException if the same field appears twice.
            List<ChampReport> champReports = ObjetBinded.GetChampsReport(true, true, true);

            Dictionary<ChampReport, ChampReportInfo> dicChampReportInfo = champReports
                .ToDictionary(c => c, IndicatorCaches.GetChampReportInfo);

            foreach (ChampReport champReport in champReports)
            {
                ChampPair champPair = IndicatorCaches.GetChampPair(champReport, dicChampReportInfo);
                // Returns at the first field whose pair is flagged isRow, with that pair's
                // message; an empty field list succeeds.
                if (champPair.isRow)
                {
                    return new RetourAvecErreur(false, IndicatorCaches.GetMessage(champPair));
                }
            }
            return RetourAvecErreur.OperationReussie;
        }


        #endregion

        #region ValiderPageCommand

        /// <summary>
        /// Shares CanExecuterReport, so the same rule checks and busy flag gate page validation.
        /// </summary>
        public ICommand ValiderPageCommand => commandeEnregistrement ??= new DelegateCommand(ValiderPageExecute, CanExecuterReport);

        private void ValiderPageExecute()
        {
            // The recent-model entry is recorded only when the source, folder and model are all
            // selected. Otherwise the command does nothing.
            if (SelectedSourceBaseVM != null && SelectedDossierPublied != null && SelectedModelePubliedVM != null)
            {
                BuilderDC.ManagerConfigurationVM.AddRecentModel(SelectedSourceBaseVM.NomServeur, ((INom)SelectedSourceBaseVM).Nom, SelectedDossierPublied.Nom, SelectedModelePubliedVM.Nom, GetConfigurationModeleRecent(SelectedSourceBaseVM.ObjetBinded));
            }
        }
        #endregion

        /// <summary>
        /// Affiche une fenêtre pour ajouter une formule
        /// </summary>
        public ICommand FormuleChampCommand => commandeAnnulation ??= new DelegateCommand<ChampReportVM>(FormuleChampExecute, CanFormuleChamp, false);

        private bool CanFormuleChamp(ChampReportVM parametre)
        {
            // A null parameter disables the command.
            return parametre!=null;
        }


        private void FormuleChampExecute(ChampReportVM parametre)
        {
            // SelectedComplementModeleVM must not be null here; its bound object feeds the
            // calculated-field context.
            ChampCalculedReportDC formChampCalculedDC = new ChampCalculedReportDC(parametre, this, SelectedComplementModeleVM.ObjetBinded, UndoRedoManager, BuilderDC.ElementsTableur, false);
            WindowManager.ShowWindow(new FormChampCalculed(formChampCalculedDC), formChampCalculedDC);
        }


        // Ouvre la fenêtre de configuration d'un podium
        public ICommand PodiumChampCommand => commandeRetablissement ??= new DelegateCommand<ChampReportVM>(PodiumChampExecute, CanPodiumChamp, false);

        private void PodiumChampExecute(ChampReportVM parametre)
        {
            ProprietePodiumDC proprietePodiumDC = CreerProprietePodiumDC(parametre);
            // The format-control factory is passed as a method group, so the window asks for the
            // control itself.
            WindowManager.ShowWindow(new PodiumWindow(proprietePodiumDC, CreerUserControlFormatPodium), proprietePodiumDC);
        }

        /// <summary>
        /// Virtual hook so derived view models can supply a different podium data context.
        /// </summary>
        protected virtual ProprietePodiumDC CreerProprietePodiumDC(ChampReportVM champReportVM)
        {
            return new ProprietePodiumDC(champReportVM, this, BuilderDC.ElementsTableur);
        }

        protected virtual UserControl CreerUserControlFormatPodium()
        {
            // The default is an empty view; derived classes override this to provide a real format
            // control.
            return new BlankView();
        }


        public ICommand AlerteChampCommand => commandeApercu ??= new DelegateCommand<ChampReportVM>(AlerteChampExecute, CanAlerteChamp, false);

        private bool CanAlerteChamp(ChampReportVM parametre)
        {
            return parametre != null;
        }

        /// <summary>
        /// Virtual so derived classes can replace the alert window. The alert list is initialised
        /// before the window opens.
        /// </summary>
        protected virtual void AlerteChampExecute(ChampReportVM parametre)
        {
            ProprieteAlertesDC proprieteAlertesDC = new ProprieteAlertesDC(parametre, UndoRedoManager, BuilderDC.ElementsTableur);
            proprieteAlertesDC.InitialiserListeAlertes();
            WindowManager.ShowWindow(new AlertsWindow(proprieteAlertesDC), proprieteAlertesDC);
        }

        public ICommand TriChampCommand => commandeImpression ??= new DelegateCommand<ChampReportVM>(TriChampExecute, CanTriChamp, false);

        private bool CanTriChamp(ChampReportVM parametre)
        {
            return parametre != null;
        }
        private void TriChampExecute(ChampReportVM parametre)
        {
            // The sort view model receives the undo manager, so sort changes made in the window
            // can be undone.
            ChampReportTriVM proprieteTriDC = new ChampReportTriVM(this, parametre, UndoRedoManager);
            WindowManager.ShowWindow(new SortableListWindow(proprieteTriDC), proprieteTriDC);
        }


        public ICommand SupprimerChampCommand => commandeExecution ??= new DelegateCommand<ChampReportVM>(SupprimerChampExecute, CanSupprimerChamp, false);

        private bool CanSupprimerChamp(ChampReportVM parametre)
        {
            return parametre != null;
        }
        private void SupprimerChampExecute(ChampReportVM parametre)
        {
            // The preference can skip the confirmation. The check box result is read after the
            // dialog whatever the answer, so ticking it and choosing No still disables future
            // prompts.
            bool isCheckedNePasDemandeConfirmation = false;
            if (!GetPreferenceBuilder().IsConfirmationSuppressionElementReport ||
                EnumDialogResult.Oui == Prompt.ShowMessageWithCheckBox(
                    string.Format(Traduction.rs_ConfirmerSuppressionDuChamp, parametre.Nom),
                    EnumCustomDialogIcons.Question, ref isCheckedNePasDemandeConfirmation,
                    Traduction.rs_NePlusAfficherCeMessage,
                    EnumBoutonsDialog.OuiNon))
            {
                RemoveFieldUndoRedo cmd =
                    new RemoveFieldUndoRedo(this, parametre.GetListeChamps(), parametre,
                        FiltreWhereBuilder, FiltreHavingBuilder, true, null, true);
                // Registers the property names tied to the field's function, so they are notified
                // when the command runs.
                cmd.AjouterPropertyChanged(this,GetPropertyNamesForFonction(parametre.Fonction).ToList());
                // CanDeleteChamp may veto the deletion; the final true is passed through to it.
                if (CanDeleteChamp(parametre, cmd, true))
                {
                    // If the selected field has an open segment break, that break and the open
                    // ones on its listed fields are closed first.
                    if (SelecteurChampReport.SelectedItem is {IsRuptureSegmentOuvert:true} champReportVM)
                    {
                        champReportVM.IsRuptureSegmentOuvert = false;
                        champReportVM.GetListeChamps().Where(c => c.IsRuptureSegmentOuvert)
                            .ForEach(c => c.IsRuptureSegmentOuvert = false);
                    }
                    // Both selectors are cleared before the removal runs, so neither keeps
                    // pointing at the removed field.
                    SelecteurChampReport.Deselectionner();
                    SelecteurChampDestination.Deselectionner();
                    UndoRedoManager.AjouterEtDo(cmd);
                }
            }

            if (isCheckedNePasDemandeConfirmation)
            {
                // The cast assumes the manager is a ManagerProjetClient and throws otherwise; the
                // preference is then saved.
                GetPreferenceBuilder().IsConfirmationSuppressionElementReport = false;
                ((ManagerProjetClient)GetManagerProjetBuilder()).EnregistrerPreference();
            }
        }
        #region NouveauIndicateurCommand

        public ICommand NouveauIndicateurCommand => commandeArretExecution ??=
            new DelegateCommand(NouveauIndicateurExecute);

        private void NouveauIndicateurExecute()
        {
            // Creates a measure field with the Indicateur function and passes it with 0 to
            // NouveauChampReport.
            ChampReport champReport =
                FabriqueChampReport.Fabriquer<ChampReport>(ObjetBinded, EnumQualification.Mesure);
            champReport.Fonction = EnumFonction.Indicateur;

            NouveauChampReport(champReport, 0);
        }

        #endregion

        #region NouveauLigneCommand

        public ICommand NouveauLigneCommand => commandeRafraichissement ??= new DelegateCommand(NouveauLigneExecute);

        private void NouveauLigneExecute()
        {
            // Creates a dimension field with the Ligne function; Colonne below differs only in
            // that function.
            ChampReport champReport =
                FabriqueChampReport.Fabriquer<ChampReport>(ObjetBinded, EnumQualification.Dimension);
            champReport.Fonction = EnumFonction.Ligne;

            NouveauChampReport(champReport, 0);
        }
        #endregion

        #region NouveauColonneCommand


        public ICommand NouveauColonneCommand => commandeCopie ??= new DelegateCommand(NouveauColonneExecute);

        private void NouveauColonneExecute()
        {
            ChampReport champReport =
                FabriqueChampReport.Fabriquer<ChampReport>(ObjetBinded, EnumQualification.Dimension);
            champReport.Fonction = EnumFonction.Colonne;

            NouveauChampReport(champReport, 0);
        }
        #endregion

        #region NouveauSeuilHautCommand



        public ICommand NouveauSeuilHautCommand => commandeColler ??=
            new DelegateCommand(NouveauSeuilHaut, CanNouveauSeuilHaut);

        /// <summary>
        /// Enabled only while SeuilHaut is empty, so this command can add an upper threshold only
        /// when none exists.
        /// </summary>
        private bool CanNouveauSeuilHaut()
        {
            return !SeuilHaut.Any();
        }

        #endregion

    } // fin de la classe ReportVM
} // fin du namespace
