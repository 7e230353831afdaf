/*
 * Manages the WHERE or HAVING filters of a data model shown under a ConstructionModeleVM, as one
 * root FiltreGroupeVM tree built in the constructor. Creating or editing a filter opens a
 * FilterWindow around a FiltreChampsVM placed in a parent group at a given index. Deleting one
 * goes through undoable SupprimerFiltre actions on the shared _UndoRedoManager. For a ModeleConso
 * owner, the source models of tables not queried in the DW are loaded first and their icons
 * refreshed. Every command's CanExecute adds the owner's lock state to the base rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Views;
using IxbeRix.RUI.VueModele.Interface;
using IxbeRix.RUI.VueModele.SqlEditor.Rules;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Behaviors;
using GalroVik.RUI.Controls;
using GalroVik.RUI.Converters;
using GalroVik.RUI.RenderEngine;
using GalroVik.RUI.Resources;
using GalroVik.RUI.VueModele.Command;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.Vue;
using MyIdentity.BI;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEnum;
using MyKernel.BI;
using MyKernel.BI.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.LDD;
using MyKernel.BI.LDS;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Moteur.Requete.BRP;
using MyKernel.BI.Moteur.Requete.RelationTable;
using MyKernel.BI.MyEnum;
using MyKernel.RUI;
using MyKernel.RUI.ET;
using MyKernel.RUI.Flux;
using MyKernel.RUI.FluxWizard.SelectionPource.Steps;
using MyKernel.RUI.LanguageEditor;
using MyKernel.RUI.SqlEditor;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VMetaData;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace MyData.RUI.VueModele
{
    /// <summary>
    /// Filter manager bound to a Modele, with a ConstructionModeleVM as owner (_Owner); the base
    /// class receives the owner's configuration interface and project.
    /// </summary>
    public sealed class FiltreGestionDataDC : FiltreGestionBaseDC<Modele, ConstructionModeleVM>
    {
        /// <summary>
        /// The configuration interface and the Projet both come from the parent's ProjetDataDC, so
        /// the parent must already be attached to a project data context.
        /// </summary>
        internal FiltreGestionDataDC(Modele objetBinded, ConstructionModeleVM vueModeleParent, UndoRedoManager undoRedoManager, bool isFiltreHaving, 
            SelecteurUnique<IFiltreBaseVM> selecteurFiltre)
            : base(objetBinded, vueModeleParent, vueModeleParent.ProjetDataDC.DataDC.ManagerConfigurationDataVM.GetConfigurationInterface(), 
            undoRedoManager, isFiltreHaving, selecteurFiltre, (Projet)vueModeleParent.ProjetDataDC.ObjetBinded)
        {
            // The same flag also goes to the base class and later selects the HAVING behaviour in
            // FiltreChampsVM and in deletion, so both must agree.
            var liste = isFiltreHaving ? this.ObjetBinded.FiltreHaving : this.ObjetBinded.FiltreWhere;
            // The root group is built with execution type Select, the same value GetTypeExecution
            // returns, and calls UpdateListesFiltresEtVerifier whenever its lists change.
            this.FiltreGroupe = new FiltreGroupeVM(liste, this._Manager, undoRedoManager, this.SelecteurFiltre, this.UpdateListesFiltresEtVerifier, this._Projet, true, this.GetIsFonctionSQLPossible(), EnumTypeExecution.Select, string.Empty);
        }
        /// <summary>
        /// Used by creerSuppressionFiltreUndoRedo to get the filter update action attached to each
        /// deletion.
        /// </summary>
        private ItemModeleDataVM GetItemModeleDataVM()
        {
            return this._Owner.ItemModeleDataVM;
        }
        /// <summary>
        /// Picks an insertion point from the selection, creates a Filtre with a fresh identifier,
        /// wraps it in a FiltreChampsVM for the chosen field, refreshes the conso source models if
        /// needed, then opens the editor window.
        /// </summary>
        public override void NouveauFiltre_Execute(Champ champ)
        {
            FiltreGroupeVM groupeParent;
            Int32 indexInsertion;
            // With nothing selected, the new filter is appended at the end of the root group.
            if (this.SelectedFiltre == null)
            {
                groupeParent = this.FiltreGroupe;
                indexInsertion = this.FiltreGroupe.Liste.Count;
            }
            else
            {
                // A selected group receives the new filter as its last child.
                if (this.SelectedFiltre is FiltreGroupeVM)
                {
                    groupeParent = (FiltreGroupeVM)this.SelectedFiltre;
                    indexInsertion = groupeParent.Liste.Count;
                }
                else
                {
                    // A selected leaf gets the new filter just after it in its own parent: a leaf
                    // at index 2 gives insertion index 3.
                    groupeParent = this.SelectedFiltre.Parent;
                    indexInsertion = groupeParent.Liste.IndexOf(this.SelectedFiltre as IFiltreBaseVM<FiltreBase>) + 1;
                }
            }
            // The identifier is generated against the owner's model, starting from
            // Filtre.IdentifiantParDefaut.
            var identifiant = GenerateurIdentifiant.GenererIdentifiant(this._Owner.ObjetBinded, false, Filtre.IdentifiantParDefaut, true);
            // The model object is linked to the parent group's model object, while the view-model
            // placement is left to the group and index passed below.
            Filtre filtre = new Filtre(this._Owner.ObjetBinded, identifiant, groupeParent.ObjetBinded);
            // The filter view model comes from the factory with a callback that refreshes and
            // checks lists; the FiltreChampsVM also receives groupeParent and indexInsertion to
            // know where the filter belongs.
            var filtreVM = new FiltreChampsVM(this._Owner.ItemModeleDataVM, FabriqueFiltreVM.CreerFiltreVM(filtre, _Manager, _UndoRedoManager, SelecteurFiltre, () => this.UpdateListesFiltresEtVerifier(), null, _Projet, true), champ, this._Owner.ProjetDataDC.GetCurrentProjetClient(), this._UndoRedoManager, this._IsFiltreHaving, this._Manager, EnumModeEdition.Filtre, this._Owner.ObjetBinded.GetTypeModele() != EnumTypeModele.Conso, true, true, groupeParent, indexInsertion, this.SelecteurFiltre, this.UpdateListesFiltresEtVerifier, true);
            //On prévient les tables retelier que le modele patron a changé.
            if (this._Owner.ObjetBinded is ModeleConso)
            {
                var source = this._Owner.ProjetDataDC.GetCurrentProjetClient();
                // Each conso table's bound object is cast to TableDW, so this loop expects only DW
                // tables in TablesConsos.
                foreach (TableVM tableBase in this._Owner.TablesConsos)
                {
                    var table = (TableDW)tableBase.ObjetBinded;
                    // Tables queried directly in the DW are skipped; only the others depend on a
                    // loaded source model.
                    if (!((ModeleConso)this.ObjetBinded).IsRequeterDW(table))
                    {

                        var modeleSource = table.ModeleSource;
                        //On charge le modele source (Storage) de la table
                        IRetourAvecErreur retourChargement = source.ChargerModeleEtConnexion(modeleSource, false);
                        // On the first failed load the error is shown and the method returns, so
                        // the window is not opened and the lists are not refreshed.
                        if (!retourChargement.IsOperationReussie)
                        {
                            Prompt.ShowRetourAvecErreur(retourChargement);
                            return;
                        }
                        else
                        {


                            // After a successful load, the source model's item is looked up by
                            // identifier so its model and table icons reflect the loaded state.
                            ItemModeleDataVM itemModeleSource = this._Owner.ProjetDataDC.GetItemModeleDataVM(modeleSource.Identifiant);
                            itemModeleSource.MettreAJourIconeModele();
                            itemModeleSource.MettreAJourIconesTables(false);
                        }
                    }
                }
            }
            WindowManager.ShowWindow(new FilterWindow(filtreVM) { IsAfficherAppliquerSystemeatiquementLeFiltre = true }, filtreVM, true, true);
            // Runs after ShowWindow returns, so the lists and checks reflect what was done in the
            // window.
            UpdateListesFiltresEtVerifier();
        }
        /// <summary>
        /// Edits the selected leaf filter: loads the parent database connection, then the owner
        /// model, refreshes conso source models, and opens the same FilterWindow around the
        /// existing filter view model.
        /// </summary>
        protected override void ModifierFiltre_Execute()
        {
            Filtre currentFiltre = null;
            // Groups and filters whose bound object is not a Filtre leave currentFiltre null, and
            // the command silently does nothing.
            if (this.SelectedFiltre is IFiltreBaseVM<FiltreBase> iVMFiltreBase)
                currentFiltre = iVMFiltreBase.ObjetBinded as Filtre;
            if (currentFiltre == null)
                return;
            SourceProjetClient source = this._Owner.ProjetDataDC.GetCurrentProjetClient();
            // Without a current project client nothing is loaded and no window opens.
            if (source != null)
            {
                // A model with no parent database connection skips straight to loading the model
                // itself.
                var connexion = ((ItemProjetBase)_Owner.ObjetBinded).GetConnexionBaseDeDonneeParent();
                if (connexion != null)
                {
                    // A failed connection load stops the edit before the model is loaded.
                    var connexionCharge = source.PersistanceProjet.GetPersistance().ChargerConnexion(connexion, true, false);

                    if (!connexionCharge.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(connexionCharge);
                        return;
                    }

                }
                IRetourAvecErreur retourChargement = source.ChargerModeleEtConnexion(this._Owner.ObjetBinded, false);
                if (!retourChargement.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourChargement);
                    return;
                }
                else
                {

                    // The parent and current index are handed to the editor so the filter keeps
                    // its position in its group.
                    FiltreGroupeVM groupeParent = this.SelectedFiltre.Parent;
                    var index = groupeParent.Liste.IndexOf((IFiltreBaseVM<FiltreBase>)this.SelectedFiltre);
                    // The existing FiltreVM is reused with a null field, and the flag that is true
                    // for a new filter is false here.
                    FiltreChampsVM filtreVM = new FiltreChampsVM(this._Owner.ItemModeleDataVM, (FiltreVM)this.SelectedFiltre, null, this._Owner.ProjetDataDC.GetCurrentProjetClient(), this._UndoRedoManager, this._IsFiltreHaving, this._Manager, EnumModeEdition.Filtre, this._Owner.ObjetBinded.GetTypeModele() != EnumTypeModele.Conso, true, false, groupeParent, index, this.SelecteurFiltre, this.UpdateListesFiltresEtVerifier, true);

                    //On prévient les tables conso que le modele patron a changé.
                    if (this._Owner.ObjetBinded is ModeleConso)
                    {
                        // Same source model refresh as in NouveauFiltre_Execute; a failed load
                        // also aborts before the window opens.
                        var source2 = this._Owner.ProjetDataDC.GetCurrentProjetClient();
                        foreach (TableVM tableBase in this._Owner.TablesConsos)
                        {
                            var table = (TableDW)tableBase.ObjetBinded;
                            if (!((ModeleConso)this.ObjetBinded).IsRequeterDW(table))
                            {

                                var modeleSource = table.ModeleSource;
                                //On charge le modele source (Storage) de la table

                                IRetourAvecErreur retourChargement2 = source2.ChargerModeleEtConnexion(modeleSource, false);
                                if (!retourChargement2.IsOperationReussie)
                                {
                                    Prompt.ShowRetourAvecErreur(retourChargement2);
                                    return;
                                }
                                else
                                {
                                    var itemModeleSource = this._Owner.ProjetDataDC.GetItemModeleDataVM(modeleSource.Identifiant);
                                    itemModeleSource.MettreAJourIconeModele();
                                    itemModeleSource.MettreAJourIconesTables(false);
                                }
                            }
                        }
                    }
                    // Unlike creation, no list refresh is called here after the window returns.
                    WindowManager.ShowWindow(new FilterWindow(filtreVM) { IsAfficherAppliquerSystemeatiquementLeFiltre = true }, filtreVM, true, true);
                }
            }
        }

        /// <summary>
        /// Deletes the selected element after an optional confirmation, then clears the selection.
        /// </summary>
        protected override void SupprimerFiltre_Execute()
        {
            var currentFiltreVM = this.SelectedFiltre;
            // The confirmation is asked only while the preference IsMessageSuppressionElement is
            // true.
            Boolean isValid = !this._Owner.GetPreferenceData().IsMessageSuppressionElement;
            if (!isValid)
            {
                Boolean supprimerMessage = false;
                isValid = Prompt.ShowMessageWithCheckBox(Traduction.rs_VoulezVousSupprimerLeFiltre, EnumCustomDialogIcons.Question, ref supprimerMessage, Traduction.rs_NePlusAfficherCeMessage, EnumBoutonsDialog.YesNo) == EnumDialogResult.Yes;
                // The preference is turned off and saved only when the user answers Yes and ticks
                // the box; a No with the box ticked keeps asking next time.
                if (isValid && supprimerMessage)
                {
                    this._Owner.GetPreferenceData().IsMessageSuppressionElement = false;
                    this._Owner.ProjetDataDC.DataDC.ManagerConfigurationDataVM.GetConfigurationInterface().EnregistrerPreference();
                }
            }
            if (isValid)
            {
                // A filter or group is removed by one undoable action; a null action means the
                // user cancelled the reset prompt.
                if (currentFiltreVM is IFiltreBaseVM<FiltreBase> currentFiltreBaseVM)
                {
                    var supprimerFiltre = creerSuppressionFiltreUndoRedo(currentFiltreBaseVM);
                    if (supprimerFiltre == null)
                        return;
                    this._UndoRedoManager.AjouterEtDo(supprimerFiltre);
                }
                else if (currentFiltreVM is FiltreAfficheVM)
                {
                    // For a FiltreAfficheVM, both neighbours are read before any deletion, then
                    // each is removed by its own undo action; cancelling on the second leaves the
                    // first already deleted.
                    var precedentFiltreBaseVM = currentFiltreVM.Precedent() as IFiltreBaseVM<FiltreBase>;
                    var suivantFiltreBaseVM = currentFiltreVM.Suivant() as IFiltreBaseVM<FiltreBase>;
                    if (precedentFiltreBaseVM != null)
                    {
                        var supprimerprecedentFiltreBase = creerSuppressionFiltreUndoRedo(precedentFiltreBaseVM);
                        if (supprimerprecedentFiltreBase == null)
                            return;
                        this._UndoRedoManager.AjouterEtDo(supprimerprecedentFiltreBase);
                    }
                    if (suivantFiltreBaseVM != null)
                    {
                        var supprimersuivantFiltreBase = creerSuppressionFiltreUndoRedo(suivantFiltreBaseVM);
                        if (supprimersuivantFiltreBase == null)
                            return;
                        this._UndoRedoManager.AjouterEtDo(supprimersuivantFiltreBase);
                    }
                }

                // Reached also when the selection is of neither type, in which case nothing was
                // deleted; a cancel returns before this line.
                this.SelecteurFiltre.Deselectionner(true);
            }
        }

        /// <summary>
        /// Enabled when the tree holds at least one element other than a FiltreAfficheVM and the
        /// rights check passes; shares are passed as null here, unlike ModifierFiltre_CanExecute.
        /// </summary>
        protected override bool SupprimerToutFiltreCanExecute()
        {
            return this.FiltreGroupe.Enumerer().Any(f => !(f is FiltreAfficheVM)) && DroitChecker.IsAllowedToModelePartageModifie(this._Owner.GetItemProjetDataDC(), null);
        }
        /// <summary>
        /// Retourner les action de supprimer le filtre.
        /// </summary>
        /// <param name="filtreVM">Filtre a supprimer</param>
        private UndoRedoBase creerSuppressionFiltreUndoRedo(IFiltreBaseVM<FiltreBase> filtreVM)
        {
            // The action lists this manager as the only filter manager to update, and runs the
            // item's filter update action.
            SupprimerFiltre supprimerFiltre = new SupprimerFiltre(filtreVM, new List<IFiltreGestion>() { this }, true, null, this.GetItemModeleDataVM().GetFilterUpdateAction());
            // Only WHERE filters on a model whose CanHasToReset is true ask about resetting the DW
            // table.
            if (!this._IsFiltreHaving && this.ObjetBinded.CanHasToReset())
            {
                switch (Prompt.ShowMessage(Traduction.rs_SuppressionCritereRemiseZeroTableDW, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNoCancel))
                {
                    // Cancel yields null, which every caller treats as abandoning the deletion.
                    case EnumDialogResult.Cancel:
                        return null;
                    // Yes adds two sub-actions setting IsReinitialiserETL and the item's
                    // IsModified to true; each keeps the current value so undo restores it. No
                    // deletes without reset.
                    case EnumDialogResult.Yes:
                        supprimerFiltre.AddSousAction(new ChangerPropriete<FiltreGestionDataDC, Boolean>(this, (x, valeur) => x.ObjetBinded.IsReinitialiserETL = valeur, this.ObjetBinded.IsReinitialiserETL, true, string.Empty, false));
                        supprimerFiltre.AddSousAction(new ChangerPropriete<FiltreGestionDataDC, Boolean>(this, (x, valeur) => x._Owner.ItemModeleDataVM.IsModified = valeur, this._Owner.ItemModeleDataVM.IsModified, true, string.Empty, false));
                        break;
                    default:
                        break;
                }
            }
            return supprimerFiltre;
        }

        protected override string GetIdentifiantGroupe()
        {

            // Group identifiers are generated the same way as filter identifiers, but from the
            // FiltreGroupe default prefix.
            return GenerateurIdentifiant.GenererIdentifiant(this._Owner.ObjetBinded, false, MyKernel.BI.BI.Classe.FiltreGroupe.IdentifiantParDefaut, true);
        }
        protected override EnumTypeExecution GetTypeExecution()
        {
            // Fixed to Select for data models; also decides below whether SQL functions may be
            // offered.
            return EnumTypeExecution.Select;
        }
        protected override Boolean GetIsFonctionSQLPossible()
        {
            // SQL functions are possible only if the owner's model can be translated to SQL for
            // the Select execution type.
            return this._Owner.ObjetBinded.IsTraductionSQLPossible(this.GetTypeExecution());
        }
        protected override bool NouveauFiltre_CanExecute()
        {
            // This and the following CanExecute overrides keep the base rule and also disable the
            // command while the owner is locked.
            return base.NouveauFiltre_CanExecute() && !this._Owner.IsVerrouilled;
        }
        protected override bool CreerGroupeFiltre_CanExecute()
        {
            return base.CreerGroupeFiltre_CanExecute() && !this._Owner.IsVerrouilled;
        }
        protected override bool ModifierFiltre_CanExecute()
        {
            // A locked owner disables editing even when the base rule allows it.
            if (!base.ModifierFiltre_CanExecute() || this._Owner.IsVerrouilled)
                return false;
            // Editing is also checked against the sharing rights of the model, so it also
            // considers the model's shares.
            return DroitChecker.IsAllowedToModelePartageModifie(this._Owner.GetItemProjetDataDC(), (IEnumerable<IPartageVM>)ProjetDataDC.GetPartagesVM(this._Owner));
        }
        protected override bool DescendreFiltre_CanExecute()
        {
            return base.DescendreFiltre_CanExecute() && !this._Owner.IsVerrouilled;
        }
        protected override bool EffacerGroupeFiltre_CanExecute()
        {
            return base.EffacerGroupeFiltre_CanExecute() && !this._Owner.IsVerrouilled;
        }
        protected override bool EtOuFiltre_CanExecute()
        {
            return base.EtOuFiltre_CanExecute() && !this._Owner.IsVerrouilled;
        }
        protected override bool IntegrerGroupePrecedentFiltre_CanExecute()
        {
            return base.IntegrerGroupePrecedentFiltre_CanExecute() && !this._Owner.IsVerrouilled;
        }
        protected override bool IntegrerGroupeSuivantFiltre_CanExecute()
        {
            return base.IntegrerGroupeSuivantFiltre_CanExecute() && !this._Owner.IsVerrouilled;
        }
        protected override bool MonterFiltre_CanExecute()
        {
            return base.MonterFiltre_CanExecute() && !this._Owner.IsVerrouilled;
        }
        protected override bool NonFiltre_CanExecute()
        {
            return base.NonFiltre_CanExecute() && !this._Owner.IsVerrouilled;
        }
        protected override bool SupprimerFiltre_CanExecute()
        {
            // Like the other command overrides, deletion is refused while the owner is locked,
            // whatever the base rule says.
            return base.SupprimerFiltre_CanExecute() && !this._Owner.IsVerrouilled;
        }
    }
}
