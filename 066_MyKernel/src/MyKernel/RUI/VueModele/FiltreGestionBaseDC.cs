using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using GalroVik.RUI.VueModele;
using MyTranslation.FW;
using GalroVik.FW.MyEnum;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using GalroVik.FW.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe.Mapping;
using MyKernel.BI.MyManager.Classe;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.MyException;

namespace MyKernel.RUI.VueModele
{
    #region Base Class
    /// <summary>
    /// Classe de base des view model pour le filtre des dataCollections
    /// </summary>    
    public abstract class FiltreGestionBaseDC<T, U> : VueModeleBase<T>, IFiltreGestion
        where U : class, IFiltreGestionOwnerLight
    {
        #region champs pprotected
        protected readonly U _Owner;
        protected readonly ManagerProjetClient _Manager;
        protected readonly UndoRedoManager _UndoRedoManager;
        /// <summary>
        /// Chooses between the where and the having filters; here it only changes which tab label
        /// text is used.
        /// </summary>
        protected readonly bool _IsFiltreHaving;//pour obtenir le fitre where ou le having
        public readonly SelecteurUnique<IFiltreBaseVM> SelecteurFiltre;
        protected readonly Projet _Projet;
        #endregion

        #region propriete non notification
        protected IFiltreBaseVM SelectedFiltre => SelecteurFiltre.SelectedItem;
        #endregion

        #region Champs privés

        private FiltreGroupeVM _FiltreGroupe;
        #endregion

        #region prorpiete static

        /// <summary>
        /// impacte la filtre pour message etant le selecteur change
        /// </summary>
        private static readonly string IsFiltreSelectedPropertyName = ReflexionHelper<FiltreGestionBaseDC<T, U>>.GetNomMembreAvecAjout(o => o.IsFiltreSelected);

        /// <summary>
        /// impacte le FiltresLibelleOnglet pour message
        /// </summary>
        private static readonly string FiltresLibelleOngletPropertyName = ReflexionHelper<FiltreGestionBaseDC<T, U>>.GetNomMembreAvecAjout(o => o.FiltresLibelleOnglet);

        /// <summary>
        /// impacte le _FiltreGroupe
        /// </summary>
        private static readonly string FiltreGroupePropertyName = ReflexionHelper<FiltreGestionBaseDC<T, U>>.GetNomMembreAvecAjout(o => o.FiltreGroupe);

        /// <summary>
        /// impacte le EtOuFiltreButtonLibelle exemple ET ou OU ou Non
        /// </summary>
        private static readonly string EtOuNonFiltreButtonLibellePropertyName = ReflexionHelper<FiltreGestionBaseDC<T, U>>.GetNomMembreAvecAjout(o => o.EtOuNonFiltreButtonLibelle);

        #endregion

        #region commandes

        private ICommand _NouveauFiltreCommand;
        private ICommand _ModifierFiltreCommand;
        private ICommand _DoubleClickFiltreBaseCommand;
        private ICommand _MonterFiltreCommand;
        private ICommand _DescendreFiltreCommand;
        private ICommand _IntegrerGroupePrecedentFiltreCommand;
        private ICommand _IntegrerGroupeSuivantFiltreCommand;
        private ICommand _NonEtOuFiltreCommand;
        private ICommand _EffacerGroupeFiltreCommand;
        private ICommand _CreerGroupeFiltreCommand;
        private ICommand _SupprimerFiltreCommand;
        private ICommand _SupprimerToutFiltreCommand;
        #endregion

        #region Constructeur 
        /// <summary>
        /// Initializes a new instance of the FiltreGestionBaseDC class.
        /// </summary>
        protected FiltreGestionBaseDC(T objet, U objetVM, ManagerProjetClient manager, UndoRedoManager undoRedoManager, bool isFiltreHaving, SelecteurUnique<IFiltreBaseVM> selecteurFiltre, Projet projet)
            : base(objet)
        {
            _Owner = objetVM;
            _Manager = manager;
            _UndoRedoManager = undoRedoManager;
            _IsFiltreHaving = isFiltreHaving;
            SelecteurFiltre = selecteurFiltre;
            _Projet = projet;
            // The handler raises IsFiltreSelected and the And/Or/Not button label, so both refresh
            // on every selection change without each command doing it.
            SelecteurFiltre.SelectionChanged += SelecteurSelectionChange;
        }
        #endregion

        #region propriete interface ou protected virtual
        /// <summary>
        /// Crée un nouvel élément de filtre.
        /// </summary>
        public abstract void NouveauFiltre_Execute(Champ select);

        /// <summary>
        /// Modifie l'élément de filtre sélectionné.
        /// </summary>
        protected abstract void ModifierFiltre_Execute();

        /// <summary>
        /// Obtient si l'on a la possiblite d'executer des fonctions dans
        /// le filtre. Paramètre à transmettre aux <see cref="FiltreGroupeVM"/>
        /// </summary>
        /// <returns></returns>
        protected abstract bool GetIsFonctionSQLPossible();

        /// <summary>
        /// Obtient le type de l'execute à transmettre aux <see cref="FiltreGroupeVM"/>
        /// </summary>
        /// <returns></returns>
        protected abstract EnumTypeExecution GetTypeExecution();
        #endregion

        #region propriete interface public

        /// <summary>
        /// Obtient le filtre groupe courant binder.
        /// </summary>
        public FiltreGroupeVM FiltreGroupe
        {
            get { return _FiltreGroupe; }
            protected set
            {
                _FiltreGroupe = value;
                OnPropertyChanged(FiltreGroupePropertyName);
            }
        }

        /// <summary>
        /// Obtient la valeur s'il est selectionner un des element du filtre.
        /// </summary>
        public bool IsFiltreSelected
        {
            get { return SelectedFiltre != null; }
        }

        /// <summary>
        /// Obtient la valeur du libellé de l'onglet exemple Vues source agrégées (02 filtres définis)
        /// suivant le nombre de filtre.
        /// </summary>
        public string FiltresLibelleOnglet
        {
            get
            {
                // Only active FiltreVM conditions anywhere in the tree are counted; groups and
                // displayed operators are not. With two active conditions the label is the filters
                // text plus " (2)". With none, no parenthesis is added at all, not " (0)".
                var l = FiltreGroupe.Enumerer().OfType<FiltreVM>().GetListActifs();
                return (_IsFiltreHaving ? Traduction.rs_FiltresAgreges : Traduction.rs_Filtres) + (l.Any() ? $" ({l.Count})" : string.Empty);
            }
        }

        /// <summary>
        /// Obtient la valeur du libellé du bouton  exemple Et ou Ou ou Non
        /// en fonction du filtre courant si on flitre ou element de group filtre.
        /// </summary>
        public string EtOuNonFiltreButtonLibelle
        {
            get
            {
                FiltreAfficheVM filtreAffiche = SelectedFiltre as FiltreAfficheVM;
                if (filtreAffiche != null)
                {
                    // The label names the operator the toggle would switch to, not the current
                    // one. A parent that is not Or shows "or", and an Or parent shows "and".
                    return filtreAffiche.Parent.GetOperateur() != EnumOperateurLogique.Or ?
                        EnumOperateurLogique.Or.GetLibelle().ToLower() : EnumOperateurLogique.And.GetLibelle().ToLower();
                }
                else if (SelectedFiltre != null)
                {
                    // For a condition or a group, the label shows "oui" when it is already negated
                    // and "non" otherwise.
                    return SelectedFiltre.IsNot ? Traduction.rs_Oui.ToLower() : Traduction.rs_Non.ToLower();
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        #region Commandes

        /// <summary>
        /// Obtient la commande binder du boutton nouveau element de filtre.
        /// </summary>
        public ICommand NouveauFiltreCommand
        {
            get
            {
                // Each command is created once, on first read, and the same instance is returned
                // after that so bindings keep one object.
                if (_NouveauFiltreCommand == null)
                    _NouveauFiltreCommand = new DelegateCommand(() => NouveauFiltre_Execute(null), NouveauFiltre_CanExecute);
                return _NouveauFiltreCommand;
            }
        }
        protected virtual bool NouveauFiltre_CanExecute()
        {
            // Adding is allowed with nothing selected. An inherited selection blocks it.
            return SelectedFiltre == null || !SelectedFiltre.IsHerited;
        }

        /// <summary>
        /// Obtient la commande binder du boutton modifier element de filtre.
        /// </summary>
        public ICommand ModifierFiltreCommand
        {
            get
            {
                if (_ModifierFiltreCommand == null)
                    _ModifierFiltreCommand = new DelegateCommand(ModifierFiltre_Execute, ModifierFiltre_CanExecute);
                return _ModifierFiltreCommand;
            }
        }
        protected virtual bool ModifierFiltre_CanExecute()
        {
            // Only plain conditions can be edited; groups and operators cannot.
            FiltreVM filtreVM = SelectedFiltre as FiltreVM;
            return filtreVM != null && !filtreVM.IsHerited;
        }

        /// <summary>
        /// Obtient la commande binder du double clic sur element de filtre.
        /// </summary>
        public ICommand DoubleClickFiltreBaseCommand
        {
            get
            {
                if (_DoubleClickFiltreBaseCommand == null)
                    _DoubleClickFiltreBaseCommand = new DelegateCommand(DoubleClickFiltreBase_Execute, DoubleClickFiltreBase_CanExecute);
                return _DoubleClickFiltreBaseCommand;
            }
        }
        private bool DoubleClickFiltreBase_CanExecute()
        {
            var filtre = SelectedFiltre;
            // Allowed with nothing selected. Execute then does nothing.
            return !(filtre != null && filtre.IsHerited);
        }
        private void DoubleClickFiltreBase_Execute()
        {
            // Double-clicking a condition edits it only where the edit command is allowed (not on a
            // locked model); double-clicking an operator puts the focus in its text; anything else
            // is ignored.
            if (SelectedFiltre is FiltreVM && ModifierFiltre_CanExecute())
                ModifierFiltre_Execute();
            else
            {
                FiltreAfficheVM filtreAffichage = SelectedFiltre as FiltreAfficheVM;
                if (filtreAffichage != null)
                {
                    DoubleClickFiltreBase_Execute(filtreAffichage);
                }
            }
        }
        private void DoubleClickFiltreBase_Execute(FiltreAfficheVM filtreAffichage)
        {
            filtreAffichage.FocusedOnText();
        }
        /// <summary>
        /// Obtient la commande binder du boutton monter element de filtre.
        /// </summary>
        public ICommand MonterFiltreCommand
        {
            get
            {
                if (_MonterFiltreCommand == null)
                    _MonterFiltreCommand = new DelegateCommand(MonterFiltre_Execute, MonterFiltre_CanExecute);
                return _MonterFiltreCommand;
            }
        }
        protected virtual bool MonterFiltre_CanExecute()
        {
            // Moving up is refused when the previous item is inherited, so inherited items cannot
            // be overtaken.
            return IsFiltreSelected && SelectedFiltre.Precedent() != null &&
                SelectedFiltre is FiltreVM && !SelectedFiltre.Precedent().IsHerited;
        }
        private void MonterFiltre_Execute()
        {
            AjouterEtDoUndoRedo(new MoveFilterUpCommand(SelectedFiltre as IFiltreBaseVM<FiltreBase>));
        }

        /// <summary>
        /// Obtient la commande binder du boutton descendre element de filtre.
        /// </summary>
        public ICommand DescendreFiltreCommand
        {
            get
            {
                if (_DescendreFiltreCommand == null)
                    _DescendreFiltreCommand = new DelegateCommand(DescendreFiltre_Execute, DescendreFiltre_CanExecute);
                return _DescendreFiltreCommand;
            }
        }
        protected virtual bool DescendreFiltre_CanExecute()
        {
            // Only non-inherited conditions that have a following item can move down.
            return IsFiltreSelected && SelectedFiltre is FiltreVM && !SelectedFiltre.IsHerited && SelectedFiltre.Suivant() != null;
        }
        private void DescendreFiltre_Execute()
        {
            AjouterEtDoUndoRedo(new MoveFilterDownCommand(SelectedFiltre as IFiltreBaseVM<FiltreBase>));
        }

        /// <summary>
        /// Obtient la commande binder du boutton integrer le groupe
        /// precedent pour element de filtre.
        /// </summary>
        public ICommand IntegrerGroupePrecedentFiltreCommand
        {
            get
            {
                if (_IntegrerGroupePrecedentFiltreCommand == null)
                    _IntegrerGroupePrecedentFiltreCommand = new DelegateCommand(IntegrerGroupePrecedentFiltre_Execute, IntegrerGroupePrecedentFiltre_CanExecute);
                return _IntegrerGroupePrecedentFiltreCommand;
            }
        }
        protected virtual bool IntegrerGroupePrecedentFiltre_CanExecute()
        {
            // Merging is possible only when the previous item is a group; a plain condition before
            // it blocks the action.
            return IsFiltreSelected && SelectedFiltre is FiltreVM && !SelectedFiltre.IsHerited && SelectedFiltre.Precedent() is FiltreGroupeVM;
        }
        private void IntegrerGroupePrecedentFiltre_Execute()
        {
            GroupMoveAction undoRedo = new GroupMoveAction(SelectedFiltre as IFiltreBaseVM<FiltreBase>);
            AjouterEtDoUndoRedo(undoRedo);
        }
        /// <summary>
        /// Obtient la commande binder du boutton integrer le groupe
        /// suivant pour element de filtre.
        /// </summary>
        public ICommand IntegrerGroupeSuivantFiltreCommand
        {
            get
            {
                if (_IntegrerGroupeSuivantFiltreCommand == null)
                    _IntegrerGroupeSuivantFiltreCommand = new DelegateCommand(IntegrerGroupeSuivantFiltre_Execute, IntegrerGroupeSuivantFiltre_CanExecute);
                return _IntegrerGroupeSuivantFiltreCommand;
            }
        }
        protected virtual bool IntegrerGroupeSuivantFiltre_CanExecute()
        {
            // The same rule applies to the following item.
            return IsFiltreSelected && SelectedFiltre is FiltreVM && !SelectedFiltre.IsHerited && SelectedFiltre.Suivant() is FiltreGroupeVM;
        }
        private void IntegrerGroupeSuivantFiltre_Execute()
        {
            AddFilterToGroupCommand undoRedo = new AddFilterToGroupCommand(SelectedFiltre as IFiltreBaseVM<FiltreBase>);
            AjouterEtDoUndoRedo(undoRedo);
        }

        protected virtual bool NonFiltre_CanExecute()
        {
            // Operators cannot be negated; only conditions and groups can.
            return IsFiltreSelected && !SelectedFiltre.IsHerited && !(SelectedFiltre is FiltreAfficheVM);
        }
        private void NonFiltre_Execute()
        {
            ToggleNotFiltreUndo undoRedo = new ToggleNotFiltreUndo(SelectedFiltre);
            AjouterEtDoUndoRedo(undoRedo);
        }
        protected virtual bool EtOuFiltre_CanExecute()
        {
            // A selected operator also counts as a target, as long as it is not inherited.
            var filtre = SelectedFiltre ?? GetFiltreFromTexteUpdate();
            return filtre != null && !filtre.IsHerited;
        }
        private void EtOuFiltre_Execute()
        {
            FiltreGroupeVM parent = null;
            int index = 0;
            // The operator's position is read before the toggle so that the same slot in
            // ArbreAvecAffiche can be selected again afterwards.
            if (GetFiltreFromTexteUpdate() != null)
            {
                parent = GetFiltreFromTexteUpdate().Parent;
                index = parent.ArbreAvecAffiche.IndexOf(GetFiltreFromTexteUpdate());
            }
            else if (IsFiltreSelected)
            {
                // A selected group toggles its own operator; a selected condition toggles the
                // operator of the group that contains it.
                parent = SelectedFiltre as FiltreGroupeVM ?? SelectedFiltre.Parent;
            }
            if (parent != null)
            {
                ToggleOperatorAction undoRedo = new ToggleOperatorAction(parent);
                AjouterEtDoUndoRedo(undoRedo);
                if (GetFiltreFromTexteUpdate() != null)
                {
                    //comme l'operateur n'est pas dans un sibling le textbindsource ne laisse pas de focus dessus
                    //donc on doit redonner le focus, sinon l'operateur peut rester invisible
                    parent.ArbreAvecAffiche[index].IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Obtient la commande binder du boutton non ou filtre element de filtre.
        /// </summary>
        public ICommand NonEtOuFiltreCommand
        {
            get
            {
                if (_NonEtOuFiltreCommand == null)
                    _NonEtOuFiltreCommand = new DelegateCommand(NonEtOuFiltre_Execute, NonEtOuFiltre_CanExecute);
                return _NonEtOuFiltreCommand;
            }
        }
        private bool NonEtOuFiltre_CanExecute()
        {

            // One button serves two actions. On a displayed operator it toggles AND/OR; on any
            // other item it toggles negation. CanExecute and Execute must keep the same split.
            if (SelectedFiltre is FiltreAfficheVM)
            {
                return EtOuFiltre_CanExecute();
            }
            else
            {
                return NonFiltre_CanExecute();
            }
        }
        private void NonEtOuFiltre_Execute()
        {
            if (SelectedFiltre is FiltreAfficheVM)
            {
                EtOuFiltre_Execute();
            }
            else
            {
                NonFiltre_Execute();
            }
            // Raised by hand because the item's state changed while the selection did not, so
            // SelecteurSelectionChange would not fire to refresh the label.
            OnPropertyChanged(EtOuNonFiltreButtonLibellePropertyName);
        }
        /// <summary>
        /// Obtient la commande binder du boutton effacer groupe element de filtre.
        /// </summary>
        public ICommand EffacerGroupeFiltreCommand
        {
            get
            {
                if (_EffacerGroupeFiltreCommand == null)
                    _EffacerGroupeFiltreCommand = new DelegateCommand(EffacerGroupeFiltre_Execute, EffacerGroupeFiltre_CanExecute);
                return _EffacerGroupeFiltreCommand;
            }
        }
        protected virtual bool EffacerGroupeFiltre_CanExecute()
        {
            var filtre = SelectedFiltre ?? GetFiltreFromTexteUpdate();

            if (filtre == null || filtre.IsHerited)
                return false;

            // Needs a grandparent: only items inside a nested group can be taken out of it, never
            // items directly in the root group.
            return filtre.Parent?.Parent != null;
        }
        private void EffacerGroupeFiltre_Execute()
        {
            // When an operator is selected, the neighbours on each side of it bound the group to
            // dissolve.
            var precedent = GetFiltreFromTexteUpdate() != null ?
                GetFiltreFromTexteUpdate().Precedent() as IFiltreBaseVM<FiltreBase> : null;

            var suivant = GetFiltreFromTexteUpdate() != null ?
                GetFiltreFromTexteUpdate().Suivant() as IFiltreBaseVM<FiltreBase> : null;

            // The operator is deselected before the move, so the selection does not stay on a slot
            // the action rearranges.
            if (GetFiltreFromTexteUpdate() != null)
                GetFiltreFromTexteUpdate().IsSelected = false;

            else if (IsFiltreSelected)
#pragma warning disable CS8604 // Existence possible d'un argument de référence null.
                precedent = SelectedFiltre as IFiltreBaseVM<FiltreBase>;
#pragma warning restore CS8604 // Existence possible d'un argument de référence null.

            MoveFiltreUndo undoRedo = new MoveFiltreUndo(precedent, suivant, this);
            AjouterEtDoUndoRedo(undoRedo);
        }
        /// <summary>
        /// Obtient la commande binder du boutton creer groupe element de filtre.
        /// </summary>
        public ICommand CreerGroupeFiltreCommand
        {
            get
            {
                if (_CreerGroupeFiltreCommand == null)
                    _CreerGroupeFiltreCommand = new DelegateCommand(CreerGroupeFiltre_Execute, CreerGroupeFiltre_CanExecute);
                return _CreerGroupeFiltreCommand;
            }
        }
        protected virtual bool CreerGroupeFiltre_CanExecute()
        {
            // Same rule as the And/Or toggle: any non-inherited selection, an operator included.
            var filtre = SelectedFiltre ?? GetFiltreFromTexteUpdate();
            return filtre != null && !filtre.IsHerited;
        }
        private void CreerGroupeFiltre_Execute()
        {
            //afin de rendre plus lisible on rajoute les parentheses ()
            var identifiantGroupe = GetIdentifiantGroupe();

            // As in the dissolve action, a selected operator gives the two items around it as the
            // bounds of the new group.
            var precedent = GetFiltreFromTexteUpdate() != null ?
                GetFiltreFromTexteUpdate().Precedent() as IFiltreBaseVM<FiltreBase> : null;

            var suivant = GetFiltreFromTexteUpdate() != null ?
                GetFiltreFromTexteUpdate().Suivant() as IFiltreBaseVM<FiltreBase> : null;
            var isSelectedRestoreMiseEnForme = false;
            if (GetFiltreFromTexteUpdate() != null)
            {
                isSelectedRestoreMiseEnForme = true;
            }
            else if (IsFiltreSelected)
#pragma warning disable CS8604 // Existence possible d'un argument de référence null.
                precedent = SelectedFiltre as IFiltreBaseVM<FiltreBase>;
#pragma warning restore CS8604 // Existence possible d'un argument de référence null.
            // else rien
            var filtreGroupeModele = new MyKernel.BI.BI.Classe.FiltreGroupe(identifiantGroupe, ((IMyComposite<IFiltreBaseVM, FiltreGroupeVM, MyObservableFiltreBaseCollection>)precedent).Parent.ObjetBinded);
            if (GetFiltreFromTexteUpdate() != null)
            {
                // A group created from an operator keeps the operator of the surrounding group, so
                // the logic reads the same before and after.
                filtreGroupeModele.Operateur = GetFiltreFromTexteUpdate().Parent.GetOperateur();
            }
            // UpdateListesFiltresEtVerifier is handed to the new group so that changes inside it
            // refresh the tab label and the field checks.
            var filtreGroupe = new FiltreGroupeVM(filtreGroupeModele, _Manager, _UndoRedoManager, SelecteurFiltre, UpdateListesFiltresEtVerifier, _Projet, true, GetIsFonctionSQLPossible(), GetTypeExecution(), string.Empty);
            CreateGroupAction undoRedo = new CreateGroupAction(precedent, filtreGroupe, suivant);
            AjouterEtDoUndoRedo(undoRedo);
            // When the group was made from an operator, the first operator inside the new group is
            // selected, so a visible selection remains.
            if (isSelectedRestoreMiseEnForme)
            {
                var filtreVM = filtreGroupe.ArbreAvecAffiche.OfType<FiltreAfficheVM>().FirstOrDefault();
                if (filtreVM != null)
                {
                    filtreVM.IsSelected = true;
                }
            }
            // The parent is notified only after the action has placed the group in the tree.
            filtreGroupe.NotifyParentChanged();
        }
        protected abstract String GetIdentifiantGroupe();

        /// <summary>
        /// Obtient la commande binder du boutton supprimer un element de filtre.
        /// </summary>
        public ICommand SupprimerFiltreCommand
        {
            get
            {
                if (_SupprimerFiltreCommand == null)
                    _SupprimerFiltreCommand = new DelegateCommand(SupprimerFiltre_Execute, SupprimerFiltre_CanExecute);
                return _SupprimerFiltreCommand;
            }
        }
        protected abstract void SupprimerFiltre_Execute();

        /// <summary>
        /// Inherited items cannot be deleted.
        /// </summary>
        protected virtual bool SupprimerFiltre_CanExecute()
        {
            return SelectedFiltre != null && !SelectedFiltre.IsHerited;
        }

        /// <summary>
        /// Obtient la commande binder du boutton supprimer tout l element de filtre.
        /// </summary>
        public ICommand SupprimerToutFiltreCommand
        {
            get
            {
                if (_SupprimerToutFiltreCommand == null)
                    _SupprimerToutFiltreCommand = new DelegateCommand(SupprimerToutFiltre_Execute, SupprimerToutFiltreCanExecute);
                return _SupprimerToutFiltreCommand;
            }
        }
        protected abstract bool SupprimerToutFiltreCanExecute();
        private void SupprimerToutFiltre_Execute()
        {
            if (EnumDialogResult.Yes == Prompt.ShowMessage(Traduction.rs_VoulezVousSupprimerTousFiltres,
                EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNo, Traduction.rs_SupprimerToutFiltre))
            {
                // The selection is cleared before everything is removed, so it does not keep
                // pointing at items that no longer exist.
                SelecteurFiltre.Deselectionner(true);
                SupprimerToutFiltre undoRedo = new SupprimerToutFiltre(FiltreGroupe, _Owner);
                AjouterEtDoUndoRedo(undoRedo);
            }
        }
        #endregion

        #endregion

        #region methode interface public
        /// <summary>
        /// Déselectionner le filtre élément sélectionné.
        /// </summary>
        public void DeselectionnerFiltre()
        {
            SelecteurFiltre.Deselectionner(true);
        }
        /// <summary>
        /// Update les listes gauche et droite des filtres
        /// ainsi que le menu sélectionnez un champ
        /// </summary>
        public virtual void UpdateListesFiltresEtVerifier()
        {
            // The tree is raised first so the label is computed on the current tree, and only then
            // are the fields checked.
            OnPropertyChanged(FiltreGroupePropertyName);
            OnPropertyChanged(FiltresLibelleOngletPropertyName);
            VerifierChampUtiliseEstToujoursDanslaTable();
        }
        #endregion

        #region methode event

        private void SelecteurSelectionChange(Object sender, EventArgs e)
        {
            OnPropertyChanged(IsFiltreSelectedPropertyName);
            OnPropertyChanged(EtOuNonFiltreButtonLibellePropertyName);
        }
        /// <summary>
        /// Without an undo manager the action is still applied but is not recorded, so it cannot be
        /// undone.
        /// </summary>
        private void AjouterEtDoUndoRedo(UndoRedoBase undoRedo)
        {
            if (_UndoRedoManager != null)
                _UndoRedoManager.AjouterEtDo(undoRedo);
            else
                UndoRedoManager.Do(undoRedo);
        }
        #endregion

        #region methode prived

        /// <summary>
        /// Obtient l'opérateur affiché sélectionné, si le propriétaire est défini.
        /// </summary>
        private FiltreAfficheVM GetFiltreFromTexteUpdate()
        {
            // Without an owner, a selected operator is not treated as a target, and the
            // operator-based paths above are skipped.
            if (_Owner == null)
                return null;
            return SelectedFiltre as FiltreAfficheVM;
        }

        /// <summary>
        /// Verifie que les champs pour le filtre sont tjs dans la table
        /// </summary>
        private void VerifierChampUtiliseEstToujoursDanslaTable()
        {
            // Every condition rechecks whether the field it uses is still present in the table.
            FiltreGroupe.Enumerer().OfType<FiltreVM>().ForEach(o => o.RegleFiltreUtiliseChampObsolete.Verifier());
        }
        #endregion
    }
    #endregion
}
