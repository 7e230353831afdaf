/*
 * Holds the editable chart settings of a report for binding. The constructor copies a
 * ProprieteGraphique snapshot into fields, builds the choice lists for position, legend and title
 * placement, and wraps each series override in a SurchargeSerieVM that points back to this object.
 * Setters store the value and raise a change notification named by the cached static strings.
 * Height and width stay linked through a stored ratio while proportion keeping is on. Series
 * overrides are reordered by the Up/Down commands or by drag and drop, and the default view is
 * refreshed after each move.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.Vue;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTableur.FW.FW.Interface;
using MyTranslation.FW;
using MyTableur.FW.FW.MyEnum;
using MyBuilder.RUI.VueModele.Regles;

#endregion

namespace MyBuilder.RUI.VueModele
{
    public sealed class ProprieteGraphiqueDC : ProprieteVueModeleIsValideBase, IConteneurDraggable<SurchargeSerieVM>, IConteneurDroppable<SurchargeSerieVM>
    {
        #region Fields

        /// <summary>
        /// Each name is computed once per type from a lambda, so the strings follow the properties
        /// if they are renamed; the setters below pass them to OnPropertyChanged.
        /// </summary>
        private static readonly string                                                                                           _isAfficheSurchargeProName = ReflexionHelper<ProprieteGraphiqueDC>.GetNomMembreAvecAjout(x => x.IsAfficheSurcharge);
        private static readonly string                                                                                           _selectedPositionProName = ReflexionHelper<ProprieteGraphiqueDC>.GetNomMembreAvecAjout(x => x.SelectedPosition);
        private static readonly string                                                                                           _isSeparationAvecTitreReportProName = ReflexionHelper<ProprieteGraphiqueDC>.GetNomMembreAvecAjout(x => x.IsSeparationAvecTitreReport);
        private static readonly string                                                                                           _selectedNommablePositionTitreProName = ReflexionHelper<ProprieteGraphiqueDC>.GetNomMembreAvecAjout(x => x.SelectedNommablePositionTitre);
        private static readonly string                                                                                           _titreGrapheProName = ReflexionHelper<ProprieteGraphiqueDC>.GetNomMembreAvecAjout(x => x.TitreGraphe);
        private static readonly string                                                                                           _selectedPositionLegendeProName = ReflexionHelper<ProprieteGraphiqueDC>.GetNomMembreAvecAjout(x => x.SelectedPositionLegende);
        private static readonly string                                                                                           _hauteurProName = ReflexionHelper<ProprieteGraphiqueDC>.GetNomMembreAvecAjout(x => x.Hauteur);
        private static readonly string                                                                                           _largeurProName = ReflexionHelper<ProprieteGraphiqueDC>.GetNomMembreAvecAjout(x => x.Largeur);
        private static readonly string                                                                                           _isAjusterTailleProName = ReflexionHelper<ProprieteGraphiqueDC>.GetNomMembreAvecAjout(x => x.IsAjusterTaille);
        private static readonly string                                                                                           _isConserverProportionProName = ReflexionHelper<ProprieteGraphiqueDC>.GetNomMembreAvecAjout(x => x.IsConserverProportion);
        private static readonly string                                                                                           _isAbscisseColonneProName = ReflexionHelper<ProprieteGraphiqueDC>.GetNomMembreAvecAjout(x => x.IsAbscisseColonne);
        private static readonly string                                                                                           _selectedTypeGraphiqueProName = ReflexionHelper<ProprieteGraphiqueDC>.GetNomMembreAvecAjout(x => x.SelectedTypeGraphique);
        private static readonly string                                                                                           _isComboBoxTypeGraphiqueOpenedProName = ReflexionHelper<ProprieteGraphiqueDC>.GetNomMembreAvecAjout(x => x.IsComboBoxTypeGraphiqueOpened);

        /// <summary>
        /// Supplies the fallback title formula, the waterfall flag and the undo/redo context.
        /// </summary>
        private readonly ReportVM                                                                                                _report;
        /// <summary>
        /// Default view over SurchargeSeries, refreshed after every reorder so bound lists show the
        /// new order.
        /// </summary>
        private readonly ICollectionView                                                                                         _surchargeSeriesView;
        private readonly RegleProprietesGraphique                                                                                _regleProprietesGraphique;

        /// <summary>
        /// Tracks the currently selected series override; Up, Down and their CanExecute checks all
        /// read its SelectedItem, and it is also exposed as the drag selector.
        /// </summary>
        private readonly SelecteurUnique<SurchargeSerieVM>                                                                       _selecteurUnique;

        /// <summary>
        /// This and the other readonly flags are copied once in the constructor and do not follow
        /// later changes to the source ProprieteGraphique.
        /// </summary>
        private readonly Boolean                                                                                                 _isExecuterAvecGraphe;
        private readonly Boolean                                                                                                 _isPositionAAffiched;
        private readonly Boolean                                                                                                 _isPreference;
        private readonly MyObservableNommableValeurCollection<EnumPositionLegendeGraphique>                                      _listePositionLegende;
        private readonly FormatGraphiqueDC                                                                                       _format;
        private readonly MyObservableNommableValeurCollection<EnumPositionGraphique>                                             _positions;
        private readonly MyObservableNommableValeurCollection<EnumPositionTitreGraphique>                                        _listePositionTitre;
        private readonly Boolean                                                                                                 _isGraphiqueAutonome;

        private Boolean                                                                                                          _isAfficheSurcharge;
        private NommableValeurVM<EnumPositionGraphique>                                                                          _selectedPosition;
        private Boolean                                                                                                          _isSeparationAvecTitreReport;
        private NommableValeurVM<EnumPositionTitreGraphique>                                                                     _selectedNommablePositionTitre;
        private String                                                                                                           _titreGraphe;
        private NommableValeurVM<EnumPositionLegendeGraphique>                                                                   _selectedPositionLegende;
        private Int32                                                                                                            _hauteur;
        private Int32                                                                                                            _largeur;
        private Boolean                                                                                                          _isAjusterTaille;
        /// <summary>
        /// Width divided by height, captured when proportion keeping is switched on and used by the
        /// Hauteur and Largeur setters to derive the other side.
        /// </summary>
        private Double                                                                                                           _proportion;
        private Boolean                                                                                                          _isConserverProportion;
        private Boolean                                                                                                          _isAbscisseColonne;

        /// <summary>
        /// Chart types grouped by category for the type combo box.
        /// </summary>
        private readonly ListCollectionView                                                                                      _categoriesTypeGraphes;
        private ItemListeVM<EnumTypeGraphique>                                                                                   _selectedTypeGraphique;
        private readonly ObservableCollection<SurchargeSerieVM>                                                                 _surchargeSeries;
        private Boolean                                                                                                          _isComboBoxTypeGraphiqueOpened;

        #endregion

        #region Constructors

        /// <summary>
        /// Choice collections are created before the selections because each selection is looked up
        /// through the matching property; First throws InvalidOperationException if the stored
        /// value is missing from its list.
        /// </summary>
        internal ProprieteGraphiqueDC(ProprieteGraphique proprieteGraphique, IReadOnlyFormat format, ReportVM report, Boolean isPreference)
        {
            this._report = report;
            this._isPreference = isPreference;

            this._isExecuterAvecGraphe = proprieteGraphique.IsExecuterAvecGraphe;
            this._isGraphiqueAutonome = proprieteGraphique.IsGraphiqueAutonome;
            this._format = new FormatGraphiqueDC(proprieteGraphique, format, report);
            this._isPositionAAffiched = report.IsWaterfall;
            this._positions = new MyObservableNommableValeurCollection<EnumPositionGraphique>(EnumPositionGraphiqueHelper.Positions.ToList(), EnumPositionGraphiqueHelper.GetLibelle);
            this._selectedPosition = this.Positions.First(n => n.Valeur == proprieteGraphique.PositionGraphe);
            this._listePositionLegende = new MyObservableNommableValeurCollection<EnumPositionLegendeGraphique>(EnumPositionLegendeGraphiqueHelper.Legendes.ToList(), EnumPositionLegendeGraphiqueHelper.GetLibelle);
            this._selectedPositionLegende = this.ListePositionLegende.First(n => n.Valeur == proprieteGraphique.PositionLegendeGraphe);
            this._listePositionTitre = new MyObservableNommableValeurCollection<EnumPositionTitreGraphique>(GraphicTitlePositionCatalog.GetPositions().ToList(), EnumPositionTitreGraphiqueHelper.GetLibelle);
            this._selectedNommablePositionTitre = this.ListePositionTitre.First(n => n.Valeur == proprieteGraphique.PositionTitreGraphe);

            this._isSeparationAvecTitreReport = proprieteGraphique.IsSeparationAvecTitreReport;

            // A separate chart title keeps its own text; otherwise the title is copied from the
            // report's title formula.
            if (this.IsSeparationAvecTitreReport)
                this._titreGraphe = proprieteGraphique.TitreGraphe;
            else
                this._titreGraphe = report.TitreFormule.Formule;

            this._hauteur = proprieteGraphique.HauteurGraphe;
            this._largeur = proprieteGraphique.LargeurGraphe;
            this._isAjusterTaille = proprieteGraphique.IsAjusterTaille;
            this._isConserverProportion = proprieteGraphique.IsConserverProportion;
            this._proportion = proprieteGraphique.Proportion;
            this._isAbscisseColonne = proprieteGraphique.IsAbscisseColonneGraphe;

            List<ItemListeVM<EnumTypeGraphique>> donnees = new List<ItemListeVM<EnumTypeGraphique>>();

            // The view wraps the list returned by ClosureContainer, not the local donnees list
            // itself.
            this._categoriesTypeGraphes = new ListCollectionView((IList)ClosureContainer.CreerCollectionLectureSeule(donnees, false, true));

            // Groups the chart types by their category property so the combo box shows category
            // headers.
            this.CategoriesTypeGraphes.GroupDescriptions.Add(new PropertyGroupDescription(ItemListeBaseVM.CategorieName));

            // FirstOrDefault leaves the selection null when no item has the stored chart type.
            if (proprieteGraphique.TypeGraphe == EnumTypeGraphique.ComboGraph)
                this._selectedTypeGraphique = donnees.FirstOrDefault(n => n.Item == EnumTypeGraphique.ComboGraph);
            else
                this._selectedTypeGraphique = donnees.FirstOrDefault(n => n.Item == proprieteGraphique.TypeGraphe);

            this._selecteurUnique = new SelecteurUnique<SurchargeSerieVM>(String.Empty);

            // Every stored override gets its own view model, which receives this object as its
            // container.
            this._surchargeSeries = new ObservableCollection<SurchargeSerieVM>((proprieteGraphique.SurchargeSerie.Select(n => new SurchargeSerieVM(n, this))));

            // Taken after the collection is filled, so the view covers the initial overrides.
            this._surchargeSeriesView = CollectionViewSource.GetDefaultView(this.SurchargeSeries);

            // Created last, once every field it may read through this object is set.
            this._regleProprietesGraphique = new RegleProprietesGraphique(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The report this chart belongs to, as passed to the constructor.
        /// </summary>
        public ReportVM Report => this._report;

        public RegleProprietesGraphique RegleProprietesGraphique => this._regleProprietesGraphique;

        /// <summary>
        /// Same selector instance that Selecteur exposes for drag and drop.
        /// </summary>
        internal SelecteurUnique<SurchargeSerieVM> GetSelecteurUnique() => this._selecteurUnique;

        internal Boolean GetIsExecuterAvecGraphe() => this._isExecuterAvecGraphe;

        /// <summary>
        /// Taken from report.IsWaterfall at construction time.
        /// </summary>
        public Boolean IsPositionAAffiched => this._isPositionAAffiched;

        public Boolean IsPreference => this._isPreference;

        public MyObservableNommableValeurCollection<EnumPositionLegendeGraphique> ListePositionLegende => this._listePositionLegende;

        public FormatGraphiqueDC Format => this._format;

        public MyObservableNommableValeurCollection<EnumPositionGraphique> Positions => this._positions;

        public MyObservableNommableValeurCollection<EnumPositionTitreGraphique> ListePositionTitre => this._listePositionTitre;

        public Boolean IsGraphiqueAutonome => this._isGraphiqueAutonome;

        public Boolean IsAfficheSurcharge
        {
            get => this._isAfficheSurcharge;
            set
            {
                this._isAfficheSurcharge = value;
                this.OnPropertyChanged(_isAfficheSurchargeProName);
            }
        }

        public NommableValeurVM<EnumPositionGraphique> SelectedPosition
        {
            get => this._selectedPosition;
            set
            {
                this._selectedPosition = value;
                this.OnPropertyChanged(_selectedPositionProName);
            }
        }

        /// <summary>
        /// Turning separation on or off: the chart title can differ from the report title only
        /// while this is true.
        /// </summary>
        public Boolean IsSeparationAvecTitreReport
        {
            get => this._isSeparationAvecTitreReport;
            set
            {
                this._isSeparationAvecTitreReport = value;

                // When separation is turned off, the title is reset to the report formula by
                // writing the field directly, so only the IsSeparationAvecTitreReport notification
                // is raised here.
                if (!value)
                    this._titreGraphe = this._report.TitreFormule.Formule;

                this.OnPropertyChanged(_isSeparationAvecTitreReportProName);
            }
        }

        public NommableValeurVM<EnumPositionTitreGraphique> SelectedNommablePositionTitre
        {
            get => this._selectedNommablePositionTitre;
            set
            {
                this._selectedNommablePositionTitre = value;
                this.OnPropertyChanged(_selectedNommablePositionTitreProName);
            }
        }

        public String TitreGraphe
        {
            get => this._titreGraphe;
            set
            {
                this._titreGraphe = value;

                this.OnPropertyChanged(_titreGrapheProName);
            }
        }

        public NommableValeurVM<EnumPositionLegendeGraphique> SelectedPositionLegende
        {
            get => this._selectedPositionLegende;
            set
            {
                this._selectedPositionLegende = value;

                this.OnPropertyChanged(_selectedPositionLegendeProName);
            }
        }

        /// <summary>
        /// Chart height; with proportion keeping on, setting it also updates the width.
        /// </summary>
        public Int32 Hauteur
        {
            get => this._hauteur;
            set
            {
                this._hauteur = value;

                // Width is derived from the stored ratio; for example, a ratio of 1.5 and a height
                // of 200 give a width of 300. Math.Round uses banker's rounding, so 2.5 becomes 2.
                if (this.IsConserverProportion)
                {
                    // Writing the field rather than the Largeur property keeps the two setters
                    // from calling each other.
                    this._largeur = (Int32)Math.Round(value * this.GetProportion());

                    this.OnPropertyChanged(_largeurProName);
                }

                this.OnPropertyChanged(_hauteurProName);
            }
        }

        /// <summary>
        /// Chart width; with proportion keeping on, setting it also updates the height.
        /// </summary>
        public Int32 Largeur
        {
            get => this._largeur;
            set
            {
                this._largeur = value;

                if (this.IsConserverProportion)
                {
                    // Inverse of the Hauteur rule; for example, a width of 301 with a ratio of 1.5
                    // gives 200.67, which rounds to a height of 201.
                    this._hauteur = (Int32)Math.Round(value / this.GetProportion());

                    this.OnPropertyChanged(_hauteurProName);
                }

                this.OnPropertyChanged(_largeurProName);
            }
        }

        public Boolean IsAjusterTaille
        {
            get => this._isAjusterTaille;
            set
            {
                this._isAjusterTaille = value;

                this.OnPropertyChanged(_isAjusterTailleProName);
            }
        }

        /// <summary>
        /// Ratio read by the Hauteur and Largeur setters; it is set only through SetProportion.
        /// </summary>
        internal Double GetProportion() => this._proportion;

        private void SetProportion(Double proportion) => this._proportion = proportion;

        /// <summary>
        /// Turning proportion keeping on recomputes the ratio from the current size.
        /// </summary>
        public Boolean IsConserverProportion
        {
            get => this._isConserverProportion;
            set
            {
                this._isConserverProportion = value;

                // The float cast avoids integer division; for example, 400 by 300 gives about
                // 1.333 instead of 1. A height of 0 yields infinity or NaN rather than an
                // exception. Turning the option off keeps the last ratio.
                if (value)
                    this.SetProportion((float)this.Largeur / this.Hauteur);

                this.OnPropertyChanged(_isConserverProportionProName);
            }
        }

        public Boolean IsAbscisseColonne
        {
            get => this._isAbscisseColonne;
            set
            {
                this._isAbscisseColonne = value;

                this.OnPropertyChanged(_isAbscisseColonneProName);
            }
        }

        /// <summary>
        /// Grouped chart types that feed the type selector.
        /// </summary>
        public ListCollectionView CategoriesTypeGraphes => this._categoriesTypeGraphes;

        /// <summary>
        /// The selected chart type; assigning it re-runs the chart property rules.
        /// </summary>
        public ItemListeVM<EnumTypeGraphique> SelectedTypeGraphique
        {
            get => this._selectedTypeGraphique;
            set
            {
                this._selectedTypeGraphique = value;
                // Rules are re-checked on every assignment, before the change notification is
                // raised.
                this.RegleProprietesGraphique.Verifier();
                this.OnPropertyChanged(_selectedTypeGraphiqueProName);
            }
        }

        /// <summary>
        /// Series overrides in display order; the Up, Down and drop handlers reorder this
        /// collection in place.
        /// </summary>
        public ObservableCollection<SurchargeSerieVM> SurchargeSeries => this._surchargeSeries;

        public Boolean IsComboBoxTypeGraphiqueOpened
        {
            get => this._isComboBoxTypeGraphiqueOpened;
            set
            {
                this._isComboBoxTypeGraphiqueOpened = value;

                this.OnPropertyChanged(_isComboBoxTypeGraphiqueOpenedProName);
            }
        }

        /// <summary>
        /// The label for the title option depends on the report being a waterfall; it is computed
        /// on each read and has no change notification.
        /// </summary>
        public String TexteOptionTitreGraphique => this.Report.IsWaterfall ? Traduction.rs_AjouterTitreGraphique : Traduction.rs_DistinguerTitreGraphiqueDuTitreReport;


        #endregion

        #region MouseCommands

        private ICommand _ajouterSerieCommand;
        /// <summary>
        /// Each command is created on first access and cached in its backing field.
        /// </summary>
        public ICommand AjouterSerieCommand => this._ajouterSerieCommand ?? (this._ajouterSerieCommand = new DelegateCommand(this.AjouterSerie));

        /// <summary>
        /// Adds an empty override at the end of the list and selects it, so it becomes the target
        /// of Up and Down.
        /// </summary>
        private void AjouterSerie()
        {
            SurchargeSerieVM surcharge = new SurchargeSerieVM(new SurchargeSerie(), this);
            this.SurchargeSeries.Add(surcharge);
            surcharge.IsSelected = true;
        }

        private ICommand _upCommand;
        public ICommand UpCommand => this._upCommand ?? (this._upCommand = new DelegateCommand(this.Up, this.CanUp));

        /// <summary>
        /// False when nothing is selected or the selection is already first; an item missing from
        /// the list gives IndexOf -1, which also fails the check.
        /// </summary>
        private Boolean CanUp() => this.GetSelecteurUnique().SelectedItem != null && 0 < this.SurchargeSeries.IndexOf(this.GetSelecteurUnique().SelectedItem);

        /// <summary>
        /// Relies on CanUp having guaranteed an index of at least 1, so index - 1 is valid.
        /// </summary>
        private void Up()
        {
            Int32 index = this.SurchargeSeries.IndexOf(this.GetSelecteurUnique().SelectedItem);
            this.SurchargeSeries.Move(index, index - 1);

            this.RafraichirSurchargeSeries();
        }

        private ICommand _downCommand;
        public ICommand DownCommand => this._downCommand ?? (this._downCommand = new DelegateCommand(this.Down, this.CanDown));

        /// <summary>
        /// With three overrides, a selection at index 2 gives 2 &gt; 2, so Down is disabled for the
        /// last item.
        /// </summary>
        private Boolean CanDown() => this.GetSelecteurUnique().SelectedItem != null && this.SurchargeSeries.Count - 1 > this.SurchargeSeries.IndexOf(this.GetSelecteurUnique().SelectedItem);

        /// <summary>
        /// Swaps the selected override with the one after it, then refreshes the view.
        /// </summary>
        private void Down()
        {
            Int32 index = this.SurchargeSeries.IndexOf(this.GetSelecteurUnique().SelectedItem);
            this.SurchargeSeries.Move(index, index + 1);

            this.RafraichirSurchargeSeries();
        }

        #endregion

        #region UndoRedo

        /// <summary>
        /// Each call builds a new undo/redo entry bound to this object and its report.
        /// </summary>
        public UndoRedoBase CreerUndoRedoPourModification() => new GraphiqueUndoRedo(this, this._report);

        #endregion

        #region Drag and Drop

        /// <summary>
        /// Nothing needs cleaning up once a drag ends.
        /// </summary>
        public void FinaliserDrag() { }

        /// <summary>
        /// Only series overrides can be dragged from this container.
        /// </summary>
        public Boolean IsAllowDrag(Object objet) => objet is SurchargeSerieVM;

        /// <summary>
        /// Drag and drop uses the same selector as the Up and Down commands.
        /// </summary>
        public ISelecteur<SurchargeSerieVM> Selecteur => this.GetSelecteurUnique();

        #endregion

        #region Drop

        /// <summary>
        /// Objects that are not series overrides are refused; overrides go on to the typed
        /// overload.
        /// </summary>
        public DragDropEffects IsAllowDrop(Object objet)
        {
            if (!(objet is SurchargeSerieVM surcharge))
                return DragDropEffects.None;

            return this.IsAllowDrop(surcharge);
        }

        /// <summary>
        /// Other object types are ignored without any effect.
        /// </summary>
        public void Dropper(Object objet, Int32 index, IConteneurDraggable draggable)
        {
            if (objet is SurchargeSerieVM surcharge)
                this.Dropper(surcharge, index, draggable);
        }

        #endregion

        #region DragAndDrop

        /// <summary>
        /// This container never accepts a drop as a group.
        /// </summary>
        public Boolean IsReceveurGroupe(Object objet) => false;

        /// <summary>
        /// Any series override may be dropped, always as a move.
        /// </summary>
        public DragDropEffects IsAllowDrop(SurchargeSerieVM objetADropper) => DragDropEffects.Move;

        /// <summary>
        /// The target index is a slot counted before the dragged item is removed, and the draggable
        /// source is not used.
        /// </summary>
        public void Dropper(SurchargeSerieVM objet, Int32 index, IConteneurDraggable draggable)
        {
            Int32 position = this.SurchargeSeries.IndexOf(objet);

            // Moving an item down frees its old slot, so later slots shift left by one. For
            // example, with A, B, C, D, dropping A at slot 3 (before D) becomes Move(0, 2), which
            // gives B, C, A, D. Dropping onto its own slot does nothing.
            if (position < index)
                index--;
            else if (position == index)
                return;

            this.SurchargeSeries.Move(position, index);

            this.RafraichirSurchargeSeries();
        }

        /// <summary>
        /// The null-conditional call skips the refresh if no default view exists; otherwise the
        /// view is rebuilt from the collection's current order.
        /// </summary>
        private void RafraichirSurchargeSeries() => this._surchargeSeriesView?.Refresh();

        #endregion
    }

    
}
