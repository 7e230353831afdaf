/*
 * Manages the filter panel of a report in the builder: it adds, edits and deletes WHERE or HAVING
 * filters held in a tree of filter groups. The constructor wraps either the report's FiltreHaving
 * or FiltreWhere list in a root FiltreGroupeVM, chosen by the having flag. Adding and editing open
 * a HeaderSettingsWindow over a FiltreReportVM2, given a parent group and an insertion index;
 * deleting goes through undoable SupprimerFiltre actions. Groups, filter view models and windows
 * all receive UpdateListesFiltresEtVerifier as their refresh callback, so every change reruns the
 * report's localisation data check and its obsolete field rule.
 */
using System;
using System.Linq;
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Constantes;
using MyBuilder.RUI.Vue.ReportContent;
using MyException.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele
{
    public sealed class FiltreGestionBuilderDC : FiltreGestionBaseDC<ReportExecutableBase, ReportVM>
    {
        #region Constructeur

        /// <summary>
        /// Typed owner kept so that report-specific members are reachable: BuilderDC, Regles,
        /// RegleReportContientChampObsolete and VerifierQualiteDonneesLocalisation.
        /// </summary>
        readonly ReportVM _ReportVM;

        internal FiltreGestionBuilderDC(ReportVM owner, MyKernel.BI.MyManager.Classe.ManagerProjetClient manager, UndoRedoManager undoRedoManager, bool filtreHaving, SelecteurUnique<IFiltreBaseVM> selecteurFiltre)
            : base(owner.ObjetBinded, owner, manager, undoRedoManager,filtreHaving,selecteurFiltre, owner.ObjetBinded.GetProjet())
        {
            // Must be assigned before the next line, because GetIsFonctionSQLPossible reads
            // _ReportVM while the root group is being built.
            _ReportVM = owner;
            FiltreGroupe = new FiltreGroupeVM(((_IsFiltreHaving) ? ObjetBinded.FiltreHaving : ObjetBinded.FiltreWhere), manager, undoRedoManager, SelecteurFiltre, UpdateListesFiltresEtVerifier, _Projet, false,GetIsFonctionSQLPossible(),EnumTypeExecution.Interne,string.Empty);
        }

        #endregion

        #region Command

        #region NouveauFiltre

        /// <summary>Verifie si la commande NouveauFiltre peut être exécutée</summary>
        protected override bool NouveauFiltre_CanExecute()
        {
            // Adding a filter is disabled while the report's general properties mark it as a
            // detail.
            return !_Owner.ProprieteGenerale.IsDetail;
        }

        /// <summary>Exécute la commande NouveauFiltre</summary>
        public override void NouveauFiltre_Execute(Champ select)
        {
            FiltreGroupeVM groupe;
            FiltreReport filtreReport;
            int index;

            // Generating the file manager must succeed before any window opens; on failure the
            // error is shown and the command stops.
            var erreur = _Owner.ObjetBinded.GenererGestionnaireFichier();
            if (!erreur.IsOperationReussie)
            {
                GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(erreur);
                return;
            }

            // Insertion point: with nothing selected the filter goes to the end of the root group,
            // and with a group selected it goes to the end of that group. With a filter selected
            // it goes just after that filter in its parent; for example, a selected filter at
            // index 2 gives index 3.
            if (SelectedFiltre == null)
            {
                groupe = FiltreGroupe;
                index = FiltreGroupe.Liste.Count;
            }
            else if (SelectedFiltre is FiltreGroupeVM)
            {
                groupe = SelectedFiltre as FiltreGroupeVM;
                index = groupe.Liste.Count;
            }
            else
            {
                groupe = SelectedFiltre.Parent as FiltreGroupeVM;
                index = groupe.Liste.IndexOf(SelectedFiltre as IFiltreBaseVM<FiltreBase>) + 1;
            }

            var nom = GenerateurIdentifiant.GenererIdentifiant<FiltreBase>(_Owner.ObjetBinded, false, MyKernel.BI.BI.Classe.Filtre.IdentifiantParDefaut, true, null, 6);
            filtreReport = new FiltreReport(_Owner.ObjetBinded, nom, groupe.ObjetBinded);

            // A calculated field that is neither a report field nor a link field is copied into
            // the filter as a static formula, with the field name as header. select is then
            // cleared, so the window receives no field to preselect.
            if (select is ChampCalculed && !select.IsChampReport && !select.IsChampLiaison)
            {
                filtreReport.TexteFormuleTelbeZa.SetTexte(select.TexteFormule.TexteOrigine, select.TexteFormule.Langue, _Owner.ObjetBinded.Modele);
                filtreReport.IsTexteDynamique = false;
                filtreReport.EnteteLibelle = select.Nom;
                select = null;
            }
            var containerGenerateur = new ContainerGenerateurIdentifiantChamp(_Owner.ObjetBinded, _Owner.SelectedComplementModeleVM.ObjetBinded);
            // The obsolete field rule is passed as a lambda, so it is read each time the filter
            // needs it rather than captured once.
            var filtreVM = FabriqueFiltreVM.CreerFiltreVM(filtreReport, _Manager, _Owner.UndoRedoManager, SelecteurFiltre, UpdateListesFiltresEtVerifier, () => _ReportVM.RegleReportContientChampObsolete, _Projet);

            // The true flag and the computed group and index set this window up for a new filter;
            // ModifierFiltre builds the same window with false.
            var builderWindowBaseVM = new FiltreReportVM2(_Owner,_Owner.GetPreferenceBuilder(),filtreVM, select, containerGenerateur, _Owner.UndoRedoManager, _IsFiltreHaving, _Owner.BuilderDC.ManagerReport, _Owner.GetChampsUtilised(), _Owner.GetChampsUtilised(), _Owner.MultiReportDC, _Owner.SelectedComplementModeleVM.ObjetBinded, _ReportVM.BuilderDC.ElementsTableur, true, groupe, index, SelecteurFiltre, UpdateListesFiltresEtVerifier, _ReportVM.BuilderDC.GetObjetSupport());
            GalroVik.RUI.Vue.WindowManager.ShowWindow(new HeaderSettingsWindow(builderWindowBaseVM), builderWindowBaseVM, true);
        }

        #endregion

        #region ModifierFiltre

        /// <summary>Exécute la commande ModifierFiltre</summary>
        protected override void ModifierFiltre_Execute()
        {
            var erreur = _Owner.ObjetBinded.GenererGestionnaireFichier();
            if (!erreur.IsOperationReussie)
            {
                GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(erreur);
                return;
            }

            // The selection is cast directly to FiltreVM, and the index is the filter's own
            // position rather than +1, since the existing filter is edited in place.
            var filtreVM = (FiltreVM)SelectedFiltre;
            var containerGenerateur = new ContainerGenerateurIdentifiantChamp(_Owner.ObjetBinded, _Owner.SelectedComplementModeleVM.ObjetBinded);
            var groupe = SelectedFiltre.Parent as FiltreGroupeVM;
            var index = groupe.Liste.IndexOf((IFiltreBaseVM<FiltreBase>)SelectedFiltre);

            var builderWindowBaseVM = new FiltreReportVM2(_Owner,_Owner.GetPreferenceBuilder(),filtreVM, null, containerGenerateur, _Owner.UndoRedoManager, _IsFiltreHaving, _Owner.BuilderDC.ManagerReport, _Owner.GetChampsUtilised(), _Owner.GetChampsUtilised(), _Owner.MultiReportDC, _Owner.SelectedComplementModeleVM.ObjetBinded, _ReportVM.BuilderDC.ElementsTableur, false, groupe, index, SelecteurFiltre, UpdateListesFiltresEtVerifier, _ReportVM.BuilderDC.GetObjetSupport());
            GalroVik.RUI.Vue.WindowManager.ShowWindow(new HeaderSettingsWindow(builderWindowBaseVM), builderWindowBaseVM, true);
        }

        #endregion

        #region SupprimerFiltre

        /// <summary>Exécute la commande SupprimerFiltre</summary>
        protected override void SupprimerFiltre_Execute()
        {
            var selected = SelectedFiltre;
            var ok = false;

            // The question is asked only while the confirmation preference is on; otherwise
            // deletion proceeds directly. ok captures the "do not show again" checkbox.
            if (!_Owner.GetPreferenceBuilder().IsConfirmationSuppressionElementReport || GalroVik.FW.MyEnum.EnumDialogResult.Oui == GalroVik.FW.Classe.Prompt.ShowMessageWithCheckBox( Traduction.rs_VoulezVousSupprimerLeFiltre, GalroVik.FW.MyEnum.EnumCustomDialogIcons.Question, ref ok, Traduction.rs_NePlusAfficherCeMessage, GalroVik.FW.MyEnum.EnumBoutonsDialog.OuiNon,  Traduction.rs_SupprimerFiltre))
            {

                // A regular filter is removed with one undo action. A FiltreAfficheVM is not
                // removed itself; instead its previous and next siblings are each removed through
                // their own undo action, which gives two undo steps when both exist.
                if (selected is IFiltreBaseVM<FiltreBase> filtreVM)
                {
                    var undoRedo = new SupprimerFiltre(filtreVM, [this], true, _ReportVM.Regles);
                    _UndoRedoManager.AjouterEtDo(undoRedo);
                }
                else if (selected is FiltreAfficheVM)
                {
                    var filtreVMPrecedent = selected.Precedent() as IFiltreBaseVM<FiltreBase>;
                    var filtreVMSuivant = selected.Suivant() as IFiltreBaseVM<FiltreBase>;
                    if (filtreVMPrecedent != null)
                    {
                        var undoRedo = new SupprimerFiltre(filtreVMPrecedent, [this], true, _ReportVM.Regles);
                        _UndoRedoManager.AjouterEtDo(undoRedo);
                    }
                    if (filtreVMSuivant != null)
                    {
                        var undoRedo = new SupprimerFiltre(filtreVMSuivant, [this], true, _ReportVM.Regles);
                        _UndoRedoManager.AjouterEtDo(undoRedo);
                    }

                }
                // The selection is cleared after either branch, so no command keeps pointing at a
                // removed filter.
                SelecteurFiltre.Deselectionner(true);
            }

            // The checkbox is honoured even when the user answered No: confirmation is switched
            // off and the preferences are saved.
            if (ok)
            {
                _Owner.GetPreferenceBuilder().IsConfirmationSuppressionElementReport = false;
                _Owner.GetManagerProjetBuilder().EnregistrerPreference();
            }
        }

        #endregion

        #region SupprimerToutFiltre
        /// <summary>
        /// Vérifie si la commande SupprimerToutFiltre peut être exécutée
        /// </summary>
        protected override bool SupprimerToutFiltreCanExecute()
        {
            // The root group has no parent and always exists. Only real filters or nested groups make
            // "delete all" available, so an empty tree disables the command.
            return FiltreGroupe.Enumerer().Any(p => p is FiltreVM || (p is FiltreGroupeVM && ((FiltreGroupeVM)p).Parent != null));
        }
        #endregion

        #endregion

        #region Method

        /// <summary>
        /// Group identifiers are generated the same way as filter identifiers in
        /// NouveauFiltre_Execute, but from the group default identifier.
        /// </summary>
        protected override string GetIdentifiantGroupe()
        {
            return GenerateurIdentifiant.GenererIdentifiant<FiltreBase>(_Owner.ObjetBinded, false, MyKernel.BI.BI.Classe.FiltreGroupe.IdentifiantParDefaut, true, null, 6);
        }

        protected override EnumTypeExecution GetTypeExecution()
        {
            // Matches the EnumTypeExecution.Interne passed to the root group in the constructor.
            return EnumTypeExecution.Interne;
        }

        protected override bool GetIsFonctionSQLPossible()
        {
            // A report without a model never allows SQL functions; otherwise the model decides for
            // the internal execution type.
            return _ReportVM.ObjetBinded.Modele != null && _ReportVM.ObjetBinded.Modele.IsTraductionSQLPossible(GetTypeExecution());
        }

        public override void UpdateListesFiltresEtVerifier()
        {
            // The base refresh runs first, so the report checks below see the updated filter
            // lists.
            base.UpdateListesFiltresEtVerifier();

            _ReportVM.VerifierQualiteDonneesLocalisation();
            _ReportVM.RegleReportContientChampObsolete.Verifier();
        }

        #endregion

    }
}
