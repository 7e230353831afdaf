/*
 * Backs the editing of the extra filters attached to a join, kept as a tree rooted at FiltreGroupe
 * and built from the join's FiltresSupp. New and edited filters go through a FiltreChampsVM editor
 * shown in a FilterWindow, placed by the current selection. Deletions go through the construction
 * model's undo/redo manager. After each action the rules are re-checked through
 * RegleHelper.Verifier. After adding or deleting, the owner also refreshes its filter count label.
 * All the per-join settings (execution type, SQL-function support, identifiers) come from the
 * ConstructionModeleVM given at construction.
 */
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using System.Windows;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.VueModele.Interface;
using static MyTranslation.FW.Traduction;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.Vue;
using App.Views;
using static GalroVik.FW.MyEnum.EnumCustomDialogIcons;
using static GalroVik.FW.MyEnum.EnumBoutonsDialog;
using System.Linq;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Classe;
using System.Collections.Generic;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;

namespace MyData.RUI.VueModele
{
    public sealed class FiltreGestionJointureDC : FiltreGestionBaseDC<Jointure, ProprieteJointureDC>
    {
        #region Champs

        /// <summary>
        /// Construction model that supplies the model item, the client project source, the
        /// undo/redo manager and the bound model that decides SQL support.
        /// </summary>
        private readonly ConstructionModeleVM constructionModele;

        #endregion

        #region Constructeurs

        internal FiltreGestionJointureDC(Jointure jointure, ProprieteJointureDC proprieteJointure, ConstructionModeleVM construction) :
            base
            (
                jointure,
                proprieteJointure,
                construction.ProjetDataDC.DataDC.ManagerConfigurationDataVM.GetManagerProjet(),
                null,
                false,
                new SelecteurUnique<IFiltreBaseVM>(string.Empty),
                construction.ProjetDataDC.ObjetBinded
            )
        {
            // This must be assigned before FiltreGroupe is built, because
            // GetIsFonctionSQLPossible, called in that constructor, reads constructionModele.
            this.constructionModele = construction;

            // The root group is built from jointure.FiltresSupp through Cloner(). It is flagged as
            // a join execution and told whether SQL functions can be used.
            FiltreGroupe = new FiltreGroupeVM(jointure.FiltresSupp.Cloner(),
                _Manager,
                _UndoRedoManager,
                SelecteurFiltre,
                UpdateListesFiltresEtVerifier, _Projet, true, this.GetIsFonctionSQLPossible(), this.GetTypeExecution());
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Chooses the parent group and insertion index from the current selection, then opens the
        /// editor for a freshly identified filter.
        /// </summary>
        public override void NouveauFiltre_Execute(Champ select)
        {
            FiltreGroupeVM elt;
            int index;
            // With nothing selected, the new filter is appended at the end of the root group.
            if (SelectedFiltre == null)
            {
                elt = FiltreGroupe;
                index = elt.Liste.Count;
            }
            else
            {
                // A selected group receives the new filter as its last child.
                if (SelectedFiltre is FiltreGroupeVM)
                {
                    elt = (FiltreGroupeVM)SelectedFiltre;
                    index = elt.Liste.Count;
                }
                else
                {
                    // A selected leaf gets a sibling just after it. If it sits at index 2 in its
                    // parent, the new filter goes to index 3.
                    elt = SelectedFiltre.Parent;
                    index = elt.Liste.IndexOf(SelectedFiltre as IFiltreBaseVM<FiltreBase>) + 1;
                }
            }

            // The new Filtre gets an identifier generated by the bound object from
            // Filtre.IdentifiantParDefaut, and it is linked to the chosen group's bound object.
            FiltreVM main = FabriqueFiltreVM.CreerFiltreVM(new Filtre(constructionModele.ObjetBinded, this.ObjetBinded.GenererIdentifiant(false, MyKernel.BI.BI.Classe.Filtre.IdentifiantParDefaut, true, null, 6), elt.ObjetBinded), _Manager, _UndoRedoManager, SelecteurFiltre, UpdateListesFiltresEtVerifier, null, _Projet);
            // The insert-mode flag passed here is true, whereas ModifierFiltre_Execute passes
            // false for the same position. Constant fields are allowed unless the model type is
            // Conso.
            FiltreChampsVM nouveaufiltre = new FiltreChampsVM(constructionModele.ItemModeleDataVM, main, null, constructionModele.ProjetDataDC.GetSourceProjetClient(), _UndoRedoManager, false, _Manager, EnumModeEdition.ChampVariable, constructionModele.ObjetBinded.GetTypeModele() != EnumTypeModele.Conso, false, true, elt, index, SelecteurFiltre, UpdateListesFiltresEtVerifier, false);
            // Opens the editor window for the new filter. The rule check and the count refresh
            // below come after this call returns.
            WindowManager.ShowWindow(new FilterWindow(nouveaufiltre), nouveaufiltre, true);

            RegleHelper.Verifier(Regles);

            _Owner.NotifyLibelleNombreFiltre();
        }

        /// <summary>
        /// Only plain FiltreVM selections can be edited; a group or operator node selection does
        /// nothing, not even a rule check.
        /// </summary>
        protected override void ModifierFiltre_Execute()
        {
            FiltreVM filtre = SelectedFiltre as FiltreVM;
            if (filtre != null)
            {
                FiltreGroupeVM p;
                int num;
                p = SelectedFiltre.Parent;
                // The filter's own position in its parent is passed so the editor can keep it in
                // place.
                num = p.Liste.IndexOf((IFiltreBaseVM<FiltreBase>)SelectedFiltre);

                FiltreChampsVM nouveaufiltre = new FiltreChampsVM(constructionModele.ItemModeleDataVM, filtre, null, constructionModele.ProjetDataDC.GetSourceProjetClient(), _UndoRedoManager, false, _Manager, EnumModeEdition.ChampVariable, constructionModele.ObjetBinded.GetTypeModele() != EnumTypeModele.Conso, false, false, p, num, SelecteurFiltre, UpdateListesFiltresEtVerifier, false);
                WindowManager.ShowWindow(new FilterWindow(nouveaufiltre), nouveaufiltre, true);

                RegleHelper.Verifier(Regles);
            }
        }

        /// <summary>
        /// Group identifiers come from the same generator as filters, but from
        /// FiltreGroupe.IdentifiantParDefaut.
        /// </summary>
        protected override string GetIdentifiantGroupe()
        {
            return this.ObjetBinded.GenererIdentifiant(false, MyKernel.BI.BI.Classe.FiltreGroupe.IdentifiantParDefaut, true, null, 6);
        }

        protected override EnumTypeExecution GetTypeExecution()
        {
            return EnumTypeExecution.Jointure;
        }

        /// <summary>
        /// Asks the construction model whether its SQL translation supports the join execution
        /// type.
        /// </summary>
        protected override bool GetIsFonctionSQLPossible()
        {
            return constructionModele.ObjetBinded.IsTraductionSQLPossible(GetTypeExecution());
        }

        /// <summary>
        /// Asks for confirmation, then deletes through undo/redo. The rule check and the count
        /// refresh run even when the user answers No.
        /// </summary>
        protected override void SupprimerFiltre_Execute()
        {
            IFiltreBaseVM filtre = SelectedFiltre;
            bool isChecked = false;
            if (filtre != null && EnumDialogResult.Yes == Prompt.ShowMessageWithCheckBox(rs_VoulezVousSupprimerLeFiltre, Question, ref isChecked, rs_NePlusAfficherCeMessage, EnumBoutonsDialog.YesNo, rs_SupprimerFiltre))
            {
                // A typed filter or group is removed on its own.
                if (filtre is IFiltreBaseVM<FiltreBase>)
                {
                    constructionModele.GetGestionnaireUndoRedo().AjouterEtDo(new SupprimerFiltre((IFiltreBaseVM<FiltreBase>)filtre, null, true, null, constructionModele.ItemModeleDataVM.GetFilterUpdateAction()));
                }
                else if (filtre is FiltreAfficheVM)
                {
                    // For an operator node, its previous and next neighbours are each removed as
                    // separate undoable actions, passing this manager in a list. A missing
                    // neighbour is skipped.
                    IFiltreBaseVM<FiltreBase> f1 = filtre.Precedent() as IFiltreBaseVM<FiltreBase>;
                    IFiltreBaseVM<FiltreBase> f2 = filtre.Suivant() as IFiltreBaseVM<FiltreBase>;
                    if (f1 != null)
                        constructionModele.GetGestionnaireUndoRedo().AjouterEtDo(new SupprimerFiltre(f1, new List<IFiltreGestion>() { this }, true, null, constructionModele.ItemModeleDataVM.GetFilterUpdateAction()));

                    if (f2 != null)
                        constructionModele.GetGestionnaireUndoRedo().AjouterEtDo(new SupprimerFiltre(f2, new List<IFiltreGestion>() { this }, true, null, constructionModele.ItemModeleDataVM.GetFilterUpdateAction()));
                }

                // Clears the selection after the deletion.
                SelecteurFiltre.Deselectionner(true);
            }

            RegleHelper.Verifier(Regles);

            _Owner.NotifyLibelleNombreFiltre();
        }

        protected override bool SupprimerToutFiltreCanExecute()
        {
            // Delete-all is enabled only when the tree holds something other than operator nodes, so
            // an empty tree or one made only of separators leaves it disabled.
            return FiltreGroupe.Enumerer().Any(p => p is not FiltreAfficheVM);
        }

        #endregion
    }
}
