
/*
 * View model for a filter whose operands are named spreadsheet zones, with two zone lists (operand
 * 1 and operand 2), each tied to its own single-choice selector. When the ElementsTableur source
 * reports a zone change, both lists are rebuilt from its zone list. Each rebuild tries to keep the
 * previous selection by matching its ZoneExcel address, refills the zone-name completion list, and
 * refreshes HeaderZones. Whenever the parent has a selected field, the parent is asked to
 * recompute its formula. The source's loading state is mirrored into IsChargementZoneEnCours, and
 * a RegleFiltreZone rule is added to Regles at construction.
 */
using MyException.FW;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Exception;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Projectile;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Regle;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Exception;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Service.Interface;
using MyTableur.FW.FW.Struct;
using MyTranslation.BI.Exception;
using MyTranslation.BI.RUI.Helper;
using MyTranslation.BI.Translation;
using MyTranslation.FW.FW.Classe;
using MyTranslation.FW.Services;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
namespace MyKernel.RUI.VueModele {
    public class FiltreZoneVM : SousFiltreBaseVM {
        #region Field

        /// <summary>
        /// May be null; then no events are subscribed and both zone lists stay empty after every
        /// rebuild.
        /// </summary>
        protected readonly ElementsTableur _ElementsTableur;
        /// <summary>
        /// Holds the zone names offered for completion; RemplirListesZones clears and refills its
        /// list alongside Zones1 and Zones2.
        /// </summary>
        protected readonly CompletionContextuelZone _CompletionContextuelZone;
        protected static readonly string _HeaderZonesName;

        /// <summary>
        /// Each item in _Zones1 is built with a reference to this selector, which is how marking an
        /// item selected reaches it.
        /// </summary>
        private readonly SelecteurUnique<NommableValeurZoneVM> _SelecteurZone1;
        private readonly ObservableCollection<NommableValeurZoneVM> _Zones1;

        private static readonly string _IsConditionsSelectedName;
        private bool _IsConditionsSelected;
        protected static readonly string _IsZonesSelectedName;
        protected bool _IsZonesSelected;

        /// <summary>
        /// A separate selector and list for operand 2, so picking a zone in one list never changes
        /// the other.
        /// </summary>
        private readonly SelecteurUnique<NommableValeurZoneVM> _SelecteurZone2;
        private readonly ObservableCollection<NommableValeurZoneVM> _Zones2;

        protected static readonly string _IsZones2SelectedName;
        protected bool _IsZones2Selected;

        private static readonly string _IsConditions2SelectedName;
        private bool _IsConditions2Selected;

        private static readonly string _IsChargementZoneEnCoursName;
        private bool _IsChargementZoneEnCours;

        private static readonly string _RegleFiltreZoneName;
        private RegleFiltreZone _RegleFiltreZone;

        #endregion Field

        #region Constructeur

        /// <summary>
        /// objet is read only when isActualiserZone is true; otherwise the lists stay empty until
        /// the source raises a zone change.
        /// </summary>
        protected FiltreZoneVM(Filtre objet, ProprieteFiltreBaseVM filtreVM, ElementsTableur elementsTableur, bool isActualiserZone)
            : base(filtreVM) {
            _ElementsTableur = elementsTableur;
            if (_ElementsTableur != null) {
                _ElementsTableur.ElementsChanged += _ElementsTableur_ElementChanged;
                _ElementsTableur.EtatChargementChanged += _ElementsTableur_EtatChargementChanged;
                // The event only reports later transitions, so the current loading state is copied
                // once here.
                IsChargementZoneEnCours = _ElementsTableur.IsChargement;
            }
            _CompletionContextuelZone = new CompletionContextuelZone(_Parent, new List<string>());

            // Pour Zone1 (opérande 1)
            _SelecteurZone1 = new SelecteurUnique<NommableValeurZoneVM>(string.Empty);
            _SelecteurZone1.SelectionChanged += SelecteurSurSelectionChanged;
            _Zones1 = new ObservableCollection<NommableValeurZoneVM>();
            // Only the default view is sorted by name; the collection itself keeps the source's
            // zone order.
            ICollectionView zoneView1 = CollectionViewSource.GetDefaultView(Zones1);
            zoneView1.SortDescriptions.Add(new SortDescription(NommableValeurBaseVM.NomName, ListSortDirection.Ascending));

            // Pour Zone2 (opérande 2) si besoin
            _SelecteurZone2 = new SelecteurUnique<NommableValeurZoneVM>(string.Empty);
            _SelecteurZone2.SelectionChanged += SelecteurZone2OnSelectionChanged;
            _Zones2 = new ObservableCollection<NommableValeurZoneVM>();
            ICollectionView zoneView2 = CollectionViewSource.GetDefaultView(Zones2);
            zoneView2.SortDescriptions.Add(new SortDescription(NommableValeurBaseVM.NomName, ListSortDirection.Ascending));

            // ActualiserZones reads both selectors and Parent, so it must come after they are set
            // up above.
            if (isActualiserZone) {
                ActualiserZones(objet.Zone1, objet.Zone2);
            }
            // The rule is created after the zones are loaded and registered in the base class rule
            // list.
            RegleFiltreZone = new RegleFiltreZone(Parent, this);
            Regles.Add(RegleFiltreZone);
        }

        /// <summary>
        /// Caches the property names used in change notifications so the property setters pass
        /// fixed strings.
        /// </summary>
        static FiltreZoneVM() {
            _HeaderZonesName = MyCore.FW.Helper.ReflexionHelper<FiltreZoneVM>.GetNomMembreAvecAjout(e => e.HeaderZones);
            _IsConditionsSelectedName = MyCore.FW.Helper.ReflexionHelper<FiltreZoneVM>.GetNomMembreAvecAjout(e => e.IsConditionsSelected);
            _IsZonesSelectedName = MyCore.FW.Helper.ReflexionHelper<FiltreZoneVM>.GetNomMembreAvecAjout(e => e.IsZonesSelected);

            _IsZones2SelectedName = MyCore.FW.Helper.ReflexionHelper<FiltreZoneVM>.GetNomMembreAvecAjout(e => e.IsZones2Selected);
            _IsConditions2SelectedName = MyCore.FW.Helper.ReflexionHelper<FiltreZoneVM>.GetNomMembreAvecAjout(e => e.IsConditions2Selected);

            _IsChargementZoneEnCoursName = MyCore.FW.Helper.ReflexionHelper<FiltreZoneVM>.GetNomMembreAvecAjout(e => e.IsChargementZoneEnCours);
            _RegleFiltreZoneName = MyCore.FW.Helper.ReflexionHelper<FiltreZoneVM>.GetNomMembreAvecAjout(e => e.RegleFiltreZone);
        }
        #endregion Constructeur

        #region Propriétés

        #region Zone1 (opérande 1)

        /// <summary>
        /// The count is that of Zones1, e.g. three zones in the source gives 3; RemplirListesZones
        /// raises its change since the count can change.
        /// </summary>
        public virtual string HeaderZones => string.Format(MyTranslation.FW.Traduction.rs_ZoneTableurX, EnumTableurHelper.GetLibelle(EnumTableur.Excel), Zones1.Count);

        public SelecteurUnique<NommableValeurZoneVM> SelecteurZone1 {
            get {
                return _SelecteurZone1;
            }
        }

        /// <summary>
        /// The formula is recomputed only when the parent has a selected field.
        /// </summary>
        private void SelecteurSurSelectionChanged(object sender, SelectionEventArgs selectionEventArgs) {
            if (Parent.SelectedChamp != null) {
                Parent.CalculerFormule();
            }
        }

        public ObservableCollection<NommableValeurZoneVM> Zones1 {
            get {
                return _Zones1;
            }
        }

        public bool IsConditionsSelected {
            get {
                return _IsConditionsSelected;
            }
            set {
                _IsConditionsSelected = value;
                OnPropertyChanged(_IsConditionsSelectedName);
            }
        }

        public bool IsZonesSelected {
            get {
                return _IsZonesSelected;
            }
            set {
                _IsZonesSelected = value;
                OnPropertyChanged(_IsZonesSelectedName);
            }
        }

        #endregion Zone1 (opérande 1)

        #region Zone2 (opérande 2), actif pour la plupart des opérateurs

        public SelecteurUnique<NommableValeurZoneVM> SelecteurZone2 => _SelecteurZone2;

        /// <summary>
        /// A null selection leaves IsZones2Selected unchanged; otherwise it becomes true only if
        /// the selected item belongs to Zones2.
        /// </summary>
        protected virtual void SelecteurZone2OnSelectionChanged(object sender, SelectionEventArgs selectionEventArgs) {
            if (SelecteurZone2.SelectedItem != null) {
                IsZones2Selected = Zones2.Contains(SelecteurZone2.SelectedItem);
            }
            if (Parent.SelectedChamp != null) {
                Parent.CalculerFormule();
            }
        }

        public ObservableCollection<NommableValeurZoneVM> Zones2 {
            get {
                return _Zones2;
            }
        }

        public bool IsZones2Selected {
            get {
                return _IsZones2Selected;
            }
            set {
                _IsZones2Selected = value;
                IsZones2SelectedOnPropertyChanged();
            }
        }

        /// <summary>
        /// Virtual so subclasses can raise further notifications whenever the operand 2 flag is
        /// set.
        /// </summary>
        protected virtual void IsZones2SelectedOnPropertyChanged() {
            OnPropertyChanged(_IsZones2SelectedName);
        }

        public bool IsConditions2Selected {
            get {
                return _IsConditions2Selected;
            }
            set {
                _IsConditions2Selected = value;
                OnPropertyChanged(_IsConditions2SelectedName);
            }
        }

        public bool IsChargementZoneEnCours {
            get {
                return _IsChargementZoneEnCours;
            }
            set {
                _IsChargementZoneEnCours = value;
                OnPropertyChanged(_IsChargementZoneEnCoursName);
            }
        }

        public RegleFiltreZone RegleFiltreZone {
            get {
                return _RegleFiltreZone;
            }
            set {
                _RegleFiltreZone = value;
                OnPropertyChanged(_RegleFiltreZoneName);
            }
        }

        #endregion Zone2 (opérande 2), actif pour la plupart des opérateurs

        #endregion Propriétés

        #region Méthode

        #region Setter de valeurs pour les zones

        /// <summary>
        /// Selected addresses are read before Clear because clearing discards the items that hold
        /// them. For example, with "A1:B2" selected in Zones1, after the rebuild the new item whose
        /// ZoneExcel is "A1:B2" is marked selected; if none has it, nothing is selected.
        /// </summary>
        protected virtual void RemplirListesZones() {
            string tmp1 = null;
            string tmp2 = null;
            if (SelecteurZone1.SelectedItem != null) {
                tmp1 = SelecteurZone1.SelectedItem.ZoneExcel;
            }
            if (SelecteurZone2.SelectedItem != null) {
                tmp2 = SelecteurZone2.SelectedItem.ZoneExcel;
            }

            Zones1.Clear();
            Zones2.Clear();
            _CompletionContextuelZone.ListeZonesClasseur.Clear();

            if (_ElementsTableur != null) {
                // Each source zone yields two distinct items, one per selector, plus its name for
                // completion.
                foreach (Zone zoneNommee in _ElementsTableur.Zones) {
                    Zones1.Add(new NommableValeurZoneVM(string.Empty, zoneNommee, SelecteurZone1));
                    Zones2.Add(new NommableValeurZoneVM(string.Empty, zoneNommee, SelecteurZone2));
                    _CompletionContextuelZone.ListeZonesClasseur.Add(zoneNommee.Nom);
                }
            }

            if (!string.IsNullOrEmpty(tmp1) && Zones1.Any()) {
                SetSelectedZone(Zones1, tmp1);
            }
            if (!string.IsNullOrEmpty(tmp2) && Zones2.Any()) {
                SetSelectedZone(Zones2, tmp2);
            }

            OnPropertyChanged(_HeaderZonesName);
            if (Parent.SelectedChamp != null) {
                Parent.CalculerFormule();
            }
        }

        /// <summary>
        /// Explicit arguments take precedence over the current selections, and both are read before
        /// RemplirListesZones rebuilds the items.
        /// </summary>
        private void ActualiserZones(string zone1 = null, string zone2 = null) {
            string zone1Actuelle = zone1 ?? SelecteurZone1.SelectedItem?.ZoneExcel;
            string zone2Actuelle = zone2 ?? SelecteurZone2.SelectedItem?.ZoneExcel;
            RemplirListesZones();

            //Première zone 
            if (Zones1.Any(e => e.ZoneExcel == zone1Actuelle)) {
                IsZonesSelected = true;
                SetSelectedZone(Zones1, zone1Actuelle);
            } else if (Zones1.Any()) {
                IsZonesSelected = true;
                SelecteurZone1.Deselectionner(true);
            } else {
                IsZonesSelected = true;
                SelecteurZone1.Deselectionner(true);
            }

            // Pour Zone2 si besoin
            if (Parent.IsOperateur2Operandes) {
                if (Zones2.Any(e => e.ZoneExcel == zone2Actuelle)) {
                    IsZones2Selected = true;
                    SetSelectedZone(Zones2, zone2Actuelle);
                } else if (Zones2.Any()) {
                    IsZones2Selected = true;
                    SelecteurZone2.Deselectionner(true);
                } else {
                    IsZones2Selected = true;
                    SelecteurZone2.Deselectionner(true);
                }
            }
            // Recomputed again so the formula reflects the final selections set by the branches
            // above.
            if (Parent.SelectedChamp != null) {
                Parent.CalculerFormule();
            }
        }

        private void _ElementsTableur_EtatChargementChanged(object sender, bool e) {
            IsChargementZoneEnCours = e;
        }

        /// <summary>
        /// Only zone changes trigger a rebuild; other element changes from the source are ignored
        /// here.
        /// </summary>
        private void _ElementsTableur_ElementChanged(object sender, ElementsTableurEventArgs e) {
            if (e.IsZonesChanged) {
                ActualiserZones();
            }
        }

        /// <summary>
        /// Marks only the first item with a matching address; no match changes nothing, and other
        /// items are not deselected here.
        /// </summary>
        private static void SetSelectedZone(IEnumerable<NommableValeurZoneVM> zones, string zoneSelectionnee) {
            NommableValeurZoneVM zoneItemSrc = zones.FirstOrDefault(e => e.ZoneExcel == zoneSelectionnee);
            if (zoneItemSrc != null) {
                zoneItemSrc.IsSelected = true;
            }
        }

        #endregion Setter de valeurs pour les zones

        /// <summary>
        /// Creates the undo entry that pairs the filter with this zone view model.
        /// </summary>
        public virtual UndoRedoBase CreerUndoRedoPourModification(FiltreVM objet) {
            return new ZoneFiltreUndo(objet, this);
        }

        #endregion Méthode
    }
}
