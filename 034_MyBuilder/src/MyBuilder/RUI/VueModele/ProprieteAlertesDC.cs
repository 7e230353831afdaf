/*
 * Keeps the editable list of alerts for one report field, built by wrapping each of the field's
 * alerts in an AlerteVM once InitialiserListeAlertes is called, which must happen before Alertes
 * or the properties that read it are used. Alerts can be added, removed, moved up or down, or
 * reordered by drag and drop within this same list. A single selector is shared by every AlerteVM
 * and by the move commands, which use it to find the alert to shift. Each alert's validity rule is
 * added to Regles alongside the alert and removed with it, and a change in any alert makes the
 * panel re-check whether the show-value option applies.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.UndoRedo;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// Acts as both drag source and drop target for AlerteVM, so drag and drop here only reorders
    /// alerts inside Alertes.
    /// </summary>
    public class ProprieteAlertesDC : ProprieteVueModeleDCBase, IConteneurDraggable<AlerteVM>, IConteneurDroppable<AlerteVM>
    {
        /// <summary>
        /// Passed on to every AlerteVM this panel creates.
        /// </summary>
        protected readonly ElementsTableur             _ElementsTableur;
        /// <summary>
        /// One instance shared by all alert view models and read by the move commands to know which
        /// alert to shift.
        /// </summary>
        protected readonly SelecteurUnique<AlerteVM> _SelecteurAlerte;

        /// <summary>
        /// Alertes is left null here and is only filled by InitialiserListeAlertes.
        /// </summary>
        protected internal ProprieteAlertesDC(ChampReportVM champReportVM, UndoRedoManager undoRedoManager, ElementsTableur elementsTableur) : base(false, undoRedoManager, true)
        {
            _ElementsTableur   = elementsTableur;
            // Must be set before the next assignments, since the initial show-value flag is read
            // through the ChampReportVM property.
            this.champReportVM = champReportVM;
            _SelecteurAlerte   = new SelecteurUnique<AlerteVM>();
            IsAfficherValeur   = this.ChampReportVM.ObjetBinded.IsAfficherValeurAlertes;
        }

        #region Proprietes

        private readonly ChampReportVM champReportVM;
        public           ChampReportVM ChampReportVM => champReportVM;

        private        ObservableCollectionAddRange<AlerteVM> alertes;
        /// <summary>
        /// Property name worked out once from the lambda and reused by the setter when raising
        /// change notification.
        /// </summary>
        private static readonly string                        ALERTES_PROPERTY_NAME = ReflexionHelper<ProprieteAlertesDC>.GetNomMembreAvecAjout(c => c.Alertes);
        public ObservableCollectionAddRange<AlerteVM> Alertes
        {
            get => alertes;
            private set
            {
                alertes = value;
                OnPropertyChanged(ALERTES_PROPERTY_NAME);
            }
        }

        private        bool   isAfficherValeur;
        private static readonly string ISAFFICHERVALEUR_PROPERTY_NAME = ReflexionHelper<ProprieteAlertesDC>.GetNomMembreAvecAjout(c => c.IsAfficherValeur);
        public bool IsAfficherValeur
        {
            get => isAfficherValeur;
            set
            {
                isAfficherValeur = value;
                OnPropertyChanged(ISAFFICHERVALEUR_PROPERTY_NAME);
            }
        }

        private static readonly string ISAFFICHERVALEURVISIBLE_PROPERTY_NAME = ReflexionHelper<ProprieteAlertesDC>.GetNomMembreAvecAjout(c => c.IsAfficherValeurVisible);
        /// <summary>
        /// True as soon as at least one alert has IsDeclancheur set; it is recomputed on every
        /// read, so callers raise its change notification by hand after edits.
        /// </summary>
        public bool IsAfficherValeurVisible
        {
            get => Alertes.Any(c => c.IsDeclancheur);
        }

        private static readonly string ISAIDELIGNECOLONNEVISIBLE_PROPERTY_NAME = ReflexionHelper<ProprieteAlertesDC>.GetNomMembreAvecAjout(c => c.IsAideLigneColonneVisible);
        public bool IsAideLigneColonneVisible
        {
            get
            {
                // Only free-entry reports can show the row/column help.
                if (ChampReportVM.Report.SelectedTypeReportVM == MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.SaisieLibre)
                {
                    if (Alertes.Any())
                    {
                        MyObservableChampReportCollection listeChamps = this.ChampReportVM.Report.GetListeChamps(this.ChampReportVM.ObjetBinded);
                        // The help applies only when this field is not the last one of its list;
                        // with 3 fields, index 2 equals the last index 2 and the result is false,
                        // while index 0 or 1 gives true.
                        int index         = listeChamps.IndexOf(this.ChampReportVM);
                        int dernierIndice = listeChamps.Count - 1;
                        if (index != dernierIndice)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        #endregion

        #region Commmandes

        private ICommand ajouterAlerteCommand;
        /// <summary>
        /// The command is built on first read and the same instance is returned afterwards.
        /// </summary>
        public ICommand AjouterAlerteCommand => ajouterAlerteCommand ?? (ajouterAlerteCommand = new DelegateCommand(() =>
                                                                                                                    {
                                                                                                                        Alerte     alerte      = CreerAlerte();
                                                                                                                        // Created with isCreation true, unlike alerts loaded
                                                                                                                        // by InitialiserListeAlertes.
                                                                                                                        AlerteVM alerteVM = CreerAlerteVM(alerte, true);
                                                                                                                        alerteVM.elementsChangedHandler += AlerteVMFinEventHandler;
                                                                                                                        Alertes.Add(alerteVM);
                                                                                                                        // The new alert's validity rule joins Regles so it
                                                                                                                        // is checked with the other panel rules until the
                                                                                                                        // alert is deleted.
                                                                                                                        Regles.Add(alerteVM.Valeur1Valide);
                                                                                                                        OnPropertyChanged(ISAFFICHERVALEURVISIBLE_PROPERTY_NAME);
                                                                                                                        // The new alert becomes the selected one and its
                                                                                                                        // type drop-down opens at once.
                                                                                                                        alerteVM.IsSelected = true;
                                                                                                                        alerteVM.IsComboBoxTypesAlerteOpened = true;
                                                                                                                        OnPropertyChanged(ISAIDELIGNECOLONNEVISIBLE_PROPERTY_NAME);
                                                                                                                    }));

        /// <summary>
        /// Runs whenever an alert reports a change: it refreshes the visibility of the show-value
        /// option and, when no alert is a trigger any more, sets IsAfficherValeur back to true so a
        /// hidden option is left true.
        /// </summary>
        private void AlerteVMFinEventHandler(object        sender,
                                             EventArgs e)
        {
            OnPropertyChanged(ISAFFICHERVALEURVISIBLE_PROPERTY_NAME);
            if (IsAfficherValeurVisible == false)
            {
                if (IsAfficherValeur == false)
                {
                    IsAfficherValeur = true;
                }
            }
        }

        private ICommand supprimerAlerteCommand;
        /// <summary>
        /// Only runs with a non-null AlerteVM, as given by the second delegate.
        /// </summary>
        public ICommand SupprimerAlerteCommand => supprimerAlerteCommand ?? (supprimerAlerteCommand = new DelegateCommand<AlerteVM>(c =>
                                                                                                                                            {
                                                                                                                                                // Undoes the hookups made on creation, in the
                                                                                                                                                // reverse order: handler, element tracking, then the
                                                                                                                                                // rule, before the alert leaves the list.
                                                                                                                                                c.elementsChangedHandler -= AlerteVMFinEventHandler;
                                                                                                                                                c.DetachElementsChanged();
                                                                                                                                                Regles.Remove(c.Valeur1Valide);
                                                                                                                                                Alertes.Remove(c);
                                                                                                                                                OnPropertyChanged(ISAFFICHERVALEURVISIBLE_PROPERTY_NAME);
                                                                                                                                                OnPropertyChanged(ISAIDELIGNECOLONNEVISIBLE_PROPERTY_NAME);
                                                                                                                                            },
                                                                                                                                            c => c != null,
                                                                                                                                            false));

        private ICommand monterAlerteCommand;
        public ICommand MonterAlerteCommand => monterAlerteCommand ?? (monterAlerteCommand = new DelegateCommand(() =>
                                                                                                                  {
                                                                                                                      AlerteVM selectedItem = _SelecteurAlerte.SelectedItem;
                                                                                                                      int      index        = Alertes.IndexOf(selectedItem);
                                                                                                                      // Swaps the selected alert with the one above it;
                                                                                                                      // with the selection at index 2 it moves to index 1.
                                                                                                                      Alertes.Move(index, index - 1);
                                                                                                                  },
                                                                                                                  () =>
                                                                                                                  {
                                                                                                                      AlerteVM selectedItem = _SelecteurAlerte.SelectedItem;
                                                                                                                      // Disabled with no selection or when the selected
                                                                                                                      // alert is already first.
                                                                                                                      return selectedItem != null &&
                                                                                                                             Alertes.IndexOf(selectedItem) > 0;
                                                                                                                  }));

        private ICommand descendreAlerteCommand;
        public ICommand DescendreAlerteCommand => descendreAlerteCommand ?? (descendreAlerteCommand = new DelegateCommand(() =>
                                                                                                                            {
                                                                                                                                AlerteVM selectedItem = _SelecteurAlerte.SelectedItem;
                                                                                                                                int      index        = Alertes.IndexOf(selectedItem);
                                                                                                                                // Swaps the selected alert with the one below it;
                                                                                                                                // with the selection at index 1 it moves to index 2.
                                                                                                                                Alertes.Move(index, index + 1);
                                                                                                                            },
                                                                                                                            () =>
                                                                                                                            {
                                                                                                                                AlerteVM selectedItem = _SelecteurAlerte.SelectedItem;
                                                                                                                                // Disabled with no selection or when the selected
                                                                                                                                // alert is already last.
                                                                                                                                return selectedItem != null &&
                                                                                                                                       Alertes.IndexOf(selectedItem) < Alertes.Count - 1;
                                                                                                                            }));

        #endregion

        /// <summary>
        /// Permet d'initialiser la liste des alertes apres la creation du viewmodele.
        /// </summary>
        public void InitialiserListeAlertes()
        {
            // Existing alerts go through the one-argument overload, so they are wrapped with
            // isCreation false.
            Alertes = new ObservableCollectionAddRange<AlerteVM>(ChampReportVM.ObjetBinded.Alertes.Select(CreerAlerteVM));

            foreach (AlerteVM alerteVM in Alertes)
            {
                // Same hookups as for an added alert: change handler and validity rule.
                alerteVM.elementsChangedHandler += AlerteVMFinEventHandler;
                Regles.Add(alerteVM.Valeur1Valide);
            }
        }

        #region DragAndDrop

        public void FinaliserDrag() { }
        /// <summary>
        /// Any AlerteVM in this list may be dragged.
        /// </summary>
        public bool IsAllowDrag(object objet) => objet is AlerteVM;
        /// <summary>
        /// Exposes the shared selector to the drag and drop manager.
        /// </summary>
        public ISelecteur<AlerteVM> Selecteur => _SelecteurAlerte;

        /// <summary>
        /// Untyped entry point that forwards an AlerteVM to the typed overload and refuses anything
        /// else.
        /// </summary>
        public DragDropEffects IsAllowDrop(object objet)
        {
            if (objet is AlerteVM objetADropper)
            {
                return IsAllowDrop(objetADropper);
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// Untyped entry point; objects that are not an AlerteVM are ignored.
        /// </summary>
        public void Dropper(object                  objet,
                            int                     index,
                            IConteneurDraggable draggable)
        {
            if (objet is AlerteVM objetADropper)
            {
                Dropper(objetADropper, index, draggable);
            }
        }

        public bool IsReceveurGroupe(object objet) => false;

        /// <summary>
        /// Every alert may be dropped and the drop is always a move, since only reordering is done.
        /// </summary>
        public DragDropEffects IsAllowDrop(AlerteVM objetADropper) => DragDropEffects.Move;

        public void Dropper(AlerteVM               objet,
                            int                index,
                            IConteneurDraggable draggable)
        {
            // index is the insertion slot among the current items, counted before the dragged
            // alert is taken out.
            int position = Alertes.IndexOf(objet);

            // When dragging downward, taking the alert out shifts later items up by one, so the
            // slot drops by one; with 5 alerts, dragging index 1 to slot 4 ends with Move(1, 3),
            // just before the alert that was at 4.
            if (position < index)
            {
                index--;
            }
            else if (position == index)
            {
                // Dropping onto its own slot leaves the list unchanged.
                return;
            }

            Alertes.Move(position, index);
        }

        #endregion

        /// <summary>
        /// Creating this panel cannot be undone on its own; asking for that throws
        /// NotSupportedException.
        /// </summary>
        public override UndoRedoBase CreerUndoRedoPourCreation()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Edits to the alert list are undone through a ChangerProprieteAlertes built from the
        /// field and this panel.
        /// </summary>
        public override UndoRedoBase CreerUndoRedoPourModification()
        {
            return new ChangerProprieteAlertes(ChampReportVM, this);
        }

        /// <summary>
        /// Detaches element tracking from every alert when the panel closes.
        /// </summary>
        public override void OnFermer()
        {
            foreach (AlerteVM alerteVM in Alertes)
            {
                alerteVM.DetachElementsChanged();
            }
        }

        #region Methodes Protected

        /// <summary>
        /// Overridable so a subclass can supply its own AlerteVM type; every view model receives
        /// the shared selector and the spreadsheet elements.
        /// </summary>
        protected virtual AlerteVM CreerAlerteVM(Alerte alerte,
                                                 bool    isCreation)
        {
            return new AlerteVM(alerte, _SelecteurAlerte, _ElementsTableur, isCreation);
        }

        /// <summary>
        /// Builds the new alert through FabriqueAlerte, given the field's bound object.
        /// </summary>
        protected virtual Alerte CreerAlerte()
        {
            return FabriqueAlerte.Fabriquer<Alerte>(ChampReportVM.ObjetBinded);
        }

        #endregion

        /// <summary>
        /// Single-argument form that fits Select as a method group, passing isCreation false for
        /// alerts that already exist.
        /// </summary>
        private AlerteVM CreerAlerteVM(Alerte c)
        {
            return CreerAlerteVM(c, false);
        }
    }
}
