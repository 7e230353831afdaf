/*
 * Builds and maintains the field lists that a filter condition's operands can be picked from, for
 * a view model whose parent must be a FiltreChampsVM that supplies its flags, source model and
 * table fields. Up to four lists are kept: destination fields and table fields, each for a first
 * operand and a second operand, with the second one labelled as the high threshold.
 * InitialiserChamps rebuilds the lists for whichever kinds the parent enables and then preselects
 * the given fields. DisableChamp re-enables every field across all four lists and then disables
 * and deselects one. Labels are recomputed on demand, and UpdateLibelleListesChamps pushes the
 * ones that depend on the operator's operand count.
 */
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MyKernel.RUI.VueModele;
using GalroVik.FW.Interface;
using MyKernel.RUI.UndoRedo;
using MyCore.FW.Helper;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.BI.BI.Helper;

namespace MyData.RUI.VueModele
{
    public sealed class FiltreChampDataVM : FiltreChampBaseVM
    {
        internal FiltreChampDataVM(ProprieteFiltreBaseVM parent, UndoRedoManager undoRedoManager)
            : base(parent, undoRedoManager)
        { }

        /// <summary>
        /// Parent seen as a FiltreChampsVM; the "as" cast gives null for any other parent type, and
        /// every member below dereferences it.
        /// </summary>
        private FiltreChampsVM ConfigItemVM
        {
            get { return Parent as FiltreChampsVM; }
        }

        #region ChampsDestinations

        private ObservableCollection<SelectedChampBaseVM> _ChampsDestinations1;
        /// <summary>
        /// The member name is resolved once from the expression, so the setter's notification
        /// always carries the property's current name.
        /// </summary>
        private static readonly string k_ChampsDestinations1 = ReflexionHelper<FiltreChampDataVM>.GetNomMembreAvecAjout(x => x.ChampsDestinations1);
        /// <summary>
        /// The whole collection is replaced rather than edited, and the setter's notification is
        /// what makes a bound view pick up the new list; only InitialiserChamps assigns it.
        /// </summary>
        public ObservableCollection<SelectedChampBaseVM> ChampsDestinations1
        {
            get { return _ChampsDestinations1; }
            private set
            {
                _ChampsDestinations1 = value;
                OnPropertyChanged(k_ChampsDestinations1);
            }
        }

        private static readonly string k_LibelleChampsDestination1 = ReflexionHelper<FiltreChampDataVM>.GetNomMembreAvecAjout(x => x.LibelleChampsDestination1);
        public string LibelleChampsDestination1
        {
            get
            {
                // When the operator takes two operands, this becomes rs_Destination + " " +
                // rs_SeuilBas; otherwise it is rs_Destination alone.
                return Traduction.rs_Destination + (ConfigItemVM.IsOperateur2Operandes ? " " + Traduction.rs_SeuilBas : string.Empty);
            }
        }

        private ObservableCollection<SelectedChampBaseVM> _ChampsDestinations2;
        private static readonly string k_ChampsDestinations2 = ReflexionHelper<FiltreChampDataVM>.GetNomMembreAvecAjout(x => x.ChampsDestinations2);
        public ObservableCollection<SelectedChampBaseVM> ChampsDestinations2
        {
            get { return _ChampsDestinations2; }
            private set
            {
                _ChampsDestinations2 = value;
                OnPropertyChanged(k_ChampsDestinations2);
            }
        }

        /// <summary>
        /// Has no notification key because its text never depends on the operator, unlike the
        /// first-operand label.
        /// </summary>
        public string LibelleChampsDestination2
        {
            get
            {
                // Adding a char to a string gives a string, so this is rs_Destination, a space,
                // then rs_SeuilHaut.
                return Traduction.rs_Destination + ' ' + Traduction.rs_SeuilHaut;
            }
        }

        #endregion

        #region ChampsTables

        private ObservableCollection<SelectedChampBaseVM> _ChampsTables1;
        private static readonly string k_ChampsTables1 = ReflexionHelper<FiltreChampDataVM>.GetNomMembreAvecAjout(x => x.ChampsTables1);
        public ObservableCollection<SelectedChampBaseVM> ChampsTables1
        {
            get { return _ChampsTables1; }
            private set
            {
                _ChampsTables1 = value;
                OnPropertyChanged(k_ChampsTables1);
            }
        }

        private static readonly string k_LibelleChampsTables1 = ReflexionHelper<FiltreChampDataVM>.GetNomMembreAvecAjout(x => x.LibelleChampsTables1);
        public string LibelleChampsTables1
        {
            get
            {
                // Same rule as the destination label: rs_Source, plus " " + rs_SeuilBas only when
                // the operator takes two operands.
                return Traduction.rs_Source + (ConfigItemVM.IsOperateur2Operandes ? " " + Traduction.rs_SeuilBas : string.Empty);
            }
        }

        private ObservableCollection<SelectedChampBaseVM> _ChampsTables2;
        private static readonly string k_ChampsTables2 = ReflexionHelper<FiltreChampDataVM>.GetNomMembreAvecAjout(x => x.ChampsTables2);
        public ObservableCollection<SelectedChampBaseVM> ChampsTables2
        {
            get { return _ChampsTables2; }
            private set
            {
                _ChampsTables2 = value;
                OnPropertyChanged(k_ChampsTables2);
            }
        }

        public string LibelleChampsTables2
        {
            get
            {
                return Traduction.rs_Source + ' ' + Traduction.rs_SeuilHaut;
            }
        }

        #endregion
 
        /// <summary>
        /// Identifiers are read before the lists are rebuilt; a null field gives an empty
        /// identifier, so nothing is preselected for that operand. A list whose flag is off is not
        /// rebuilt and keeps its previous value.
        /// </summary>
        public override void InitialiserChamps(Champ champDest1, Champ champDest2)
        {
            string idChampDest1 = champDest1 != null ? champDest1.Identifiant : string.Empty;
            string idChampDest2 = champDest2 != null ? champDest2.Identifiant : string.Empty;
            if (ConfigItemVM.IsChampsDest)
            {
                System.Func<Champ, bool> ConditionPourEtreEnable = null;
                // Only in propagation editing mode is a predicate handed to the helper as the
                // enable condition; in every other mode it stays null.
                if (ConfigItemVM.GetModeEdition() == EnumModeEdition.FiltreDataPropagation)
                {
                    ConditionPourEtreEnable = ChampPropagationEnabledCondition;
                }
                // Both destination lists come from the same source fields, but each is tied to its
                // own operand selector from the base class.
                ChampsDestinations1 = SelectedChampBaseVMHelper.ConvertirToSelectedChampBaseVMCollection(ConfigItemVM.GetModeleSource().ChampDestinations, base.SelecteurChamp1, null, ConditionPourEtreEnable);
                ChampsDestinations2 = SelectedChampBaseVMHelper.ConvertirToSelectedChampBaseVMCollection(ConfigItemVM.GetModeleSource().ChampDestinations, base.SelecteurChamp2, null, ConditionPourEtreEnable);
            }
            if (ConfigItemVM.IsChampsTables)
            {
                // The new empty collection is assigned through the property so the view is
                // notified, then the parent fills that same instance in place through the backing
                // field.
                ChampsTables1 = new ObservableCollection<SelectedChampBaseVM>();
                ((FiltreChampsVM)Parent).FillChampsTables(_ChampsTables1, base.SelecteurChamp1);

                ChampsTables2 = new ObservableCollection<SelectedChampBaseVM>();
                ((FiltreChampsVM)Parent).FillChampsTables(_ChampsTables2, base.SelecteurChamp2);
            }
            // Preselection must follow the rebuild, since it searches the freshly built lists and
            // would find nothing in stale or empty ones.
            if (!string.IsNullOrEmpty(idChampDest1))
            {
                AutoSelectionnerChamp(idChampDest1);
            }
            if (!string.IsNullOrEmpty(idChampDest2))
            {
                AutoSelectionnerChamp2(idChampDest2);
            }
        }

        /// <summary>
        /// Only the two first-operand labels vary with the operand count; the second-operand labels
        /// are constant.
        /// </summary>
        public override void UpdateLibelleListesChamps()
        {
            OnPropertyChanged(k_LibelleChampsTables1);
            OnPropertyChanged(k_LibelleChampsDestination1);
        }

        /// <summary>
        /// Disable le champ 'idChamp' dans toutes les collections, et s'il est selected alors on le deselect
        /// </summary>
        public override void DisableChamp(IIdentifiable idChamp)
        {
            // On enabled tous les champs
            foreach (SelectedChampVM selectedChamp in MyObservableChampBaseCollectionHelper.EnumererArbre(ChampsDestinations1).OfType<SelectedChampVM>())
            {
                // Every field in every list is re-enabled first, so at most one field is left
                // disabled after this call: a field disabled earlier becomes selectable again.
                selectedChamp.IsEnabled = true;
            }
            foreach (SelectedChampVM selectedChamp in MyObservableChampBaseCollectionHelper.EnumererArbre(ChampsDestinations2).OfType<SelectedChampVM>())
            {
                selectedChamp.IsEnabled = true;
            }
            foreach (SelectedChampVM selectedChamp in MyObservableChampBaseCollectionHelper.EnumererArbre(ChampsTables1).OfType<SelectedChampVM>())
            {
                selectedChamp.IsEnabled = true;
            }
            foreach (SelectedChampVM selectedChamp in MyObservableChampBaseCollectionHelper.EnumererArbre(ChampsTables2).OfType<SelectedChampVM>())
            {
                selectedChamp.IsEnabled = true;
            }
            // On Parcours tous les champs, on deselect le champ idChamp, s'il est selected, et on le disable
            DisableChamp(ChampsDestinations1, idChamp);
            // Each list is searched separately, so the field is disabled in whichever lists
            // contain it.
            DisableChamp(ChampsDestinations2, idChamp);
            DisableChamp(ChampsTables1, idChamp);
            DisableChamp(ChampsTables2, idChamp);
        }

        /// <summary>
        /// The tree is walked depth-first and the first node whose identifier matches is taken;
        /// nested fields are found too.
        /// </summary>
        private void DisableChamp(IEnumerable<SelectedChampBaseVM> selectedChampsHierarchie, IIdentifiable idChamp)
        {
            // On parcours en progondeur, recherche du champ idChamp dans la hierarchie
            SelectedChampBaseVM selectedChampIndesirable = selectedChampsHierarchie.EnumererArbre().GetByIdentifiant(idChamp.Identifiant);
            // Si Trouvée alors on le deselectionne, et on le disable
            if (selectedChampIndesirable != null)
            {
                if (selectedChampIndesirable.IsSelected)
                {
                    selectedChampIndesirable.IsSelected = false;
                }
                // Only SelectedChampVM nodes carry IsEnabled; any other matching node is
                // deselected but stays enabled.
                if (selectedChampIndesirable is SelectedChampVM)
                {
                    ((SelectedChampVM)selectedChampIndesirable).IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Sélectionne le champ d'identifiant 'idChamp' dans les collections de champs disponibles
        /// </summary>
        /// <param name="idChamp"></param>
        private void AutoSelectionnerChamp(string idChamp)
        {
            SelectedChampBaseVM selectedVM;
            // Prend la collection des source si une seul champ disponible, partout si table disponible
            if (ConfigItemVM.IsChampsDest && ConfigItemVM.IsChampsTables)
            {
                // With both kinds available, the destination list is searched first and the table
                // list only when it has no match, so an identifier present in both selects the
                // destination entry.
                selectedVM = MyObservableChampBaseCollectionHelper.EnumererArbre(this.ChampsDestinations1).GetByIdentifiant(idChamp) ?? MyObservableChampBaseCollectionHelper.EnumererArbre(this.ChampsTables1).GetByIdentifiant(idChamp);
            }
            else if (ConfigItemVM.IsChampsDest)
            {
                selectedVM = (MyObservableChampBaseCollectionHelper.EnumererArbre(this.ChampsDestinations1)).GetByIdentifiant(idChamp);
            }
            else
            {
                // This branch also runs when neither flag is set, so the table list is searched
                // whenever destination fields are off.
                selectedVM = (MyObservableChampBaseCollectionHelper.EnumererArbre(this.ChampsTables1)).GetByIdentifiant(idChamp);
            }
            // An identifier matching no field leaves the current selection unchanged.
            if (selectedVM != null)
            {
                selectedVM.IsSelected = true;
            }
        }

        /// <summary>
        /// Same as AutoSelectionnerChamp, but searches the second-operand lists.
        /// </summary>
        private void AutoSelectionnerChamp2(string idChamp)
        {
            SelectedChampBaseVM selectedVM;
            if (ConfigItemVM.IsChampsDest && ConfigItemVM.IsChampsTables)
            {
                // Same priority as the first operand: the destination list wins, with the table
                // list as the fallback.
                selectedVM = MyObservableChampBaseCollectionHelper.EnumererArbre(this.ChampsDestinations2).GetByIdentifiant(idChamp) ?? MyObservableChampBaseCollectionHelper.EnumererArbre(this.ChampsTables2).GetByIdentifiant(idChamp);
            }
            else if (ConfigItemVM.IsChampsDest)
            {
                selectedVM = (MyObservableChampBaseCollectionHelper.EnumererArbre(this.ChampsDestinations2)).GetByIdentifiant(idChamp);
            }
            else
            {
                selectedVM = (MyObservableChampBaseCollectionHelper.EnumererArbre(this.ChampsTables2)).GetByIdentifiant(idChamp);
            }
            if (selectedVM != null)
            {
                selectedVM.IsSelected = true;
            }
        }

        /// <summary>
        /// A field is enabled only if it is visible and SQL-compatible for the Envers execution
        /// type; that check is also given whether the source model can translate to SQL in that
        /// mode.
        /// </summary>
        private bool ChampPropagationEnabledCondition(Champ champ)
        {
            return champ.IsVisible && champ.IsCompatibleSQL(MyKernel.BI.Moteur.MyEnum.EnumTypeExecution.Envers, ConfigItemVM.GetModeleSource().IsTraductionSQLPossible(MyKernel.BI.Moteur.MyEnum.EnumTypeExecution.Envers));
        }
    }
}
