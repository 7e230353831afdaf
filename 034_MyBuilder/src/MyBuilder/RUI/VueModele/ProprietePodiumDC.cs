/*
 * A view model for editing the podium setting of one report field. It covers which indicator ranks
 * the values, the Haut, Autre and Bas parts with their kinds, threshold values and formats, and
 * the label and grouping of Autre. The constructor copies the stored podium of
 * champReportVM.ObjetBinded and data from the report into backing fields, then registers a
 * PodiumRule in Regles. Most setters then call that rule's Verifier before raising
 * PropertyChanged. IsPodium is derived from three flags and is notified from their setters. Zone
 * views are built lazily when a zone panel opens and are refreshed when the spreadsheet elements
 * report a zone change.
 */
using MyBuilder.BI;
using MyBuilder.Engine.Moteur;
using MyBuilder.RUI.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MyBuilder.RUI.SyntaxeHightlight;
using MyBuilder.RUI.VueModele;
using collection = System.Collections;
using System.Windows.Data;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.Classe;
using MyBuilder.BI.BI.Classe;
using GalroVik.BI.BI.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;
using MyBuilder.Engine.Moteur.Helper;
using MyBuilder.BI.BI.Interface;
using MyBuilder.RUI.VueModele.Interface;
using MyBuilder.RUI.VueModele.MyEnum;
using MyCore.FW.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Struct;
using MyBuilder.BI.BI.MyEnum;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// Holds references to the report, the edited field and the spreadsheet elements for its whole
    /// life, because IsWaterfall, IsFormatVisible, the zone list and the undo entry read them after
    /// construction.
    /// </summary>
    public class ProprietePodiumDC : ProprieteVueModeleDCBase
    {
        #region Fields
        private readonly ReportVM report;
        private readonly ElementsTableur elementsTableur;
        private readonly ObservableCollection<ChampReportVM> indicateurs;
        private readonly ObservableCollection<ItemListeVM<EnumPodium>> typesPodium;
        private readonly ChampReportVM champReport;
        private readonly PodiumRule podiumRule;

        #endregion

        #region Constructors
        /// <summary>
        /// Every value is written to backing fields, not properties, because the setters call
        /// GetPodiumRule().Verifier() and podiumRule is only created at the end. Going through a
        /// setter earlier would dereference a null rule.
        /// </summary>
        protected internal ProprietePodiumDC(ChampReportVM champReportVM, ReportVM report, ElementsTableur elementsTableur) : base(false, report.UndoRedoManager, true)
        {
            this.report = report;
            this.champReport = champReportVM;
            this.elementsTableur = elementsTableur;
            // The zone list is filled eagerly, even though both views are created lazily. The same
            // list object is later refilled in place by OnElementsTableurChanged, so views already
            // wrapping it stay valid.
            this.zones = new List<NommableCategorisedZoneVM>(this.GetElementsTableur().Zones.Select(c => c.CreerNommableCategorieValeur(false)));
            this.GetElementsTableur().ElementsChanged += this.OnElementsTableurChanged;
            // The stored podium is read once here. The inner brace block only scopes the
            // statements below.
            var podium = champReportVM.ObjetBinded.Podium;
            {
                // For Listing and ListingTcd the choices are the report's fields, sorted by Ordre.
                // Otherwise they are the indicator list followed by the three chart indicator
                // lists, in that order, with nothing removed.
                if (report.SelectedTypeReportVM.IsIn(MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.Listing, MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM.ListingTcd))
                {
                    var items = report.GetChampsSelonTypeReport().OrderBy(c => c.Ordre);
                    this.indicateurs = new ObservableCollection<ChampReportVM>(items);
                }
                else
                {
                    this.indicateurs = new ObservableCollection<ChampReportVM>(report.ListeChampsIndicateurs.Concat(report.ListeChampsIndicateursGraphiques).Concat(report.ListeChampsIndicateursGraphiquesSecondaires).Concat(report.ListeChampsIndicateursGraphiquesTertiaires));
                }
                // The stored indicator is matched by reference against ObjetBinded. If it is
                // absent, the first choice is taken, and with no choices at all the indicator
                // stays null.
                if (champReportVM.ObjetBinded.Podium.Indicateur != null)
                {
                    this.indicateur = this.Indicateurs.FirstOrDefault(c => c.ObjetBinded == podium.Indicateur) ?? this.Indicateurs.FirstOrDefault();
                    // isCroissant becomes true only when the field's sort is
                    // IndicateurAlphanumerique and its indicator list has an entry for the podium
                    // indicator with TypeTri Croissant. The cast relies on that sort type being
                    // backed by a TriSurIndicateur. Any other sort type gives false.
                    if (champReportVM.ObjetBinded.Tri.TypeTri == EnumTri.IndicateurAlphanumerique)
                    {
                        var firstOrDefault = ((TriSurIndicateur)champReportVM.ObjetBinded.Tri).Indicateurs.FirstOrDefault(c2 => c2.Indicateur == podium.Indicateur);
                        if (firstOrDefault != null)
                        {
                            this.isCroissant = firstOrDefault.TypeTri == EnumTri.Croissant;
                        }
                        else
                        {
                            this.isCroissant = false;
                        }
                    }
                    else
                    {
                        this.isCroissant = false;
                    }
                }
                else
                {
                    this.indicateur = this.Indicateurs.FirstOrDefault();
                    this.isCroissant = false;
                }
                // The three kinds are listed in a fixed order. Each label is a lambda, so the
                // translated text is fetched when displayed rather than frozen here.
                this.typesPodium = new ObservableCollection<ItemListeVM<EnumPodium>>
                {
                    new ItemListeVM<EnumPodium>(EnumPodium.ChiffresSeuls, () => Traduction.rs_ChiffresSeuls, null),
                    new ItemListeVM<EnumPodium>(EnumPodium.Pourcentage, () => Traduction.rs_Pourcentage, null),
                    new ItemListeVM<EnumPodium>(EnumPodium.Evolution, () => Traduction.rs_Evolution, null)
                };
                this.isParLeHaut = podium.IsParLeHaut;
                // A stored kind that matches no item falls back to the first one, ChiffresSeuls.
                // The same rule applies to TypePodiumBas.
                this.typePodiumHaut = this.TypesPodium.FirstOrDefault(c => c.Item == podium.TypePodiumHaut) ?? this.TypesPodium.FirstOrDefault();
                this.valeurHaut = podium.ValeurHaut;
                // The three format view models are only created when the report is not a page and
                // its bound object is a ReportBuilder. In every other case FormatParLeHaut,
                // FormatAutre and FormatParLeBas stay null.
                if (report.IsPage == false)
                {
                    var rb = report.ObjetBinded as ReportBuilder;
                    if (rb != null)
                    {
                        var fusionneurFormat = new FusionneurFormat();
                        IReadOnlyFormat format;
                        // The field's function picks the base format: Sum uses the Header
                        // disposition, Average uses Total, and any other function uses Detail. All
                        // three podium formats share that one base.
                        if (champReportVM.ObjetBinded.Fonction == EnumFonction.Sum)
                        {
                            format = FormatHelper.GetFormat(rb, EnumDisposition.Header, true, fusionneurFormat, report.ObjetBinded.TypeReport);
                        }
                        else if (champReportVM.ObjetBinded.Fonction == EnumFonction.Average)
                        {
                            format = FormatHelper.GetFormat(rb, EnumDisposition.Total, true, fusionneurFormat, report.ObjetBinded.TypeReport);
                        }
                        else
                        {
                            format = FormatHelper.GetFormat(rb, EnumDisposition.Detail, true, fusionneurFormat, report.ObjetBinded.TypeReport);
                        }
                        // The explicit casts require the stored podium formats to be Format
                        // instances, otherwise they throw InvalidCastException.
                        this.FormatParLeHaut = new PodiumFormatViewModel((Format)podium.FormatParLeHaut, format, string.Empty);
                        this.FormatAutre = new PodiumFormatViewModel((Format)podium.FormatAutre, format, string.Empty);
                        this.FormatParLeBas = new PodiumFormatViewModel((Format)podium.FormatParLeBas, format, string.Empty);
                    }
                }
                this.isAutre = podium.IsAutre;
                this.typeRegroupementAutre = podium.TypeRegroupementAutre;
                // A null or empty stored label is replaced by the translated rs_Autres text.
                // Because of this, the stored empty value is never shown.
                if (!string.IsNullOrEmpty(podium.LibelleAutre))
                {
                    this.libelleAutre = podium.LibelleAutre;
                }
                else
                {
                    this.libelleAutre = Traduction.rs_Autres;
                }
                this.isParLeBas = podium.IsParLeBas;
                this.typePodiumBas = this.TypesPodium.FirstOrDefault(c => c.Item == podium.TypePodiumBas) ?? this.TypesPodium.FirstOrDefault();
                this.valeurBas = podium.ValeurBasse;
                // IsPodium reads the three fields just set. If all are false, the Haut part is
                // switched on, so after construction IsPodium is always true. For example, a
                // podium stored with no part active opens with Haut checked.
                if (this.IsPodium == false)
                {
                    this.isParLeHaut = true;
                }
                // For a waterfall report, Autre is forced on with Niveau grouping, overriding
                // whatever was stored. Activer applies the same forcing.
                if (this.IsWaterfall)
                {
                    this.isAutre = true;
                    this.typeRegroupementAutre = EnumRegroupement.Niveau;
                }
            }
            // The rule is built only after every field is set and is then added to Regles. From
            // here on, property setters can run Verifier.
            this.podiumRule = new PodiumRule(this);
            this.Regles.Add(this.GetPodiumRule());
        }
        #endregion

        private ElementsTableur GetElementsTableur() => elementsTableur;

        #region Properties

        /// <summary>
        /// Returns Indicateurs
        /// </summary>
        public ObservableCollection<ChampReportVM> Indicateurs => indicateurs;

        /// <summary>
        /// Returns TypesPodium
        /// </summary>
        public ObservableCollection<ItemListeVM<EnumPodium>> TypesPodium => typesPodium;

        internal ChampReportVM GetChampReport() => champReport;
        private PodiumRule GetPodiumRule() => this.podiumRule;

        /// <summary>
        /// Each notification name is computed once per type by ReflexionHelper from a member
        /// expression and then passed to OnPropertyChanged.
        /// </summary>
        private static readonly string zonesHautName = ReflexionHelper<ProprietePodiumDC>.GetNomMembreAvecAjout(c => c.ZonesHaut);
        private ListCollectionView zonesHaut;
        /// <summary>
        /// Returns ZonesHaut
        /// </summary>
        public ListCollectionView ZonesHaut
        {
            get
            {
                return this.zonesHaut;
            }
            // The setter is private: the view is only assigned by IsZonesHautOuvert, the first
            // time that panel opens.
            private set
            {
                zonesHaut = value;
                base.OnPropertyChanged(zonesHautName);
            }
        }

        private static readonly string zonesBasName = ReflexionHelper<ProprietePodiumDC>.GetNomMembreAvecAjout(c => c.ZonesBas);
        private ListCollectionView zonesBas;
        /// <summary>
        /// Returns ZonesBas
        /// </summary>
        public ListCollectionView ZonesBas
        {
            get
            {
                return this.zonesBas;
            }
            // The setter is private: the view is only assigned by IsZonesBasOuvert, the first time
            // that panel opens.
            private set
            {
                zonesBas = value;
                base.OnPropertyChanged(zonesBasName);
            }
        }

        private static readonly string isZonesHautOuvertName = ReflexionHelper<ProprietePodiumDC>.GetNomMembreAvecAjout(c => c.IsZonesHautOuvert);
        private bool isZonesHautOuvert;
        /// <summary>
        /// This one list backs both zone views. Its contents are replaced by
        /// OnElementsTableurChanged, but the list object itself never is.
        /// </summary>
        private readonly List<NommableCategorisedZoneVM> zones;

        /// <summary>
        /// Returns or set IsZonesHautOuvert
        /// </summary>
        public bool IsZonesHautOuvert
        {
            get
            {
                return this.isZonesHautOuvert;
            }
            // Opening creates the view only when none exists yet. Closing keeps it, so reopening
            // reuses the same view.
            set
            {
                isZonesHautOuvert = value;
                base.OnPropertyChanged(isZonesHautOuvertName);
                if (value && this.ZonesHaut == null)
                {
                    // ZonesHaut and ZonesBas wrap the same list in two separate ListCollectionView
                    // instances. This keeps their grouping state and current item independent.
                    this.ZonesHaut = new ListCollectionView(this.zones);
                    // Zones are grouped by the category property name exposed by
                    // NommableCategorieValeurBaseVM<Zone>.
                    this.ZonesHaut.GroupDescriptions?.Add(new PropertyGroupDescription(NommableCategorieValeurBaseVM<Zone>.CategorieName));
                }
            }
        }

        private static readonly string isZonesBasOuvertName = ReflexionHelper<ProprietePodiumDC>.GetNomMembreAvecAjout(c => c.IsZonesBasOuvert);
        private bool isZonesBasOuvert;
        /// <summary>
        /// Returns or set IsZonesBasOuvert
        /// </summary>
        public bool IsZonesBasOuvert
        {
            get
            {
                return this.isZonesBasOuvert;
            }
            // Same lazy creation as IsZonesHautOuvert, for the bottom panel.
            set
            {
                isZonesBasOuvert = value;
                base.OnPropertyChanged(isZonesBasOuvertName);
                if (value && this.ZonesBas == null)
                {
                    this.ZonesBas = new ListCollectionView(this.zones);
                    this.ZonesBas.GroupDescriptions?.Add(new PropertyGroupDescription(NommableCategorieValeurBaseVM<Zone>.CategorieName));
                }
            }
        }

        /// <summary>
        /// IsPodium has no backing field. This name is raised by the IsParLeHaut, IsParLeBas and
        /// IsAutre setters, since the value depends on those three flags.
        /// </summary>
        private static readonly string isPodiumName = ReflexionHelper<ProprietePodiumDC>.GetNomMembreAvecAjout(c => c.IsPodium);

        /// <summary>
        /// Returns IsPodium
        /// </summary>
        public bool IsPodium => this.isParLeHaut || this.isParLeBas || this.isAutre;

        private static readonly string indicateurName = ReflexionHelper<ProprietePodiumDC>.GetNomMembreAvecAjout(c => c.Indicateur);
        private ChampReportVM indicateur;
        /// <summary>
        /// Returns or set Indicateur
        /// </summary>
        public ChampReportVM Indicateur
        {
            get
            {
                return this.indicateur;
            }
            // The field is updated before Verifier runs, so the rule, which holds this instance,
            // sees the new value. The binding is notified afterwards.
            set
            {
                indicateur = value;
                this.GetPodiumRule().Verifier();
                base.OnPropertyChanged(indicateurName);
            }
        }

        private static readonly string isCroissantName = ReflexionHelper<ProprietePodiumDC>.GetNomMembreAvecAjout(c => c.IsCroissant);
        private bool isCroissant;
        /// <summary>
        /// Returns or set IsCroissant
        /// </summary>
        public bool IsCroissant
        {
            get
            {
                return this.isCroissant;
            }
            // Unlike the podium choices, the sort direction does not trigger Verifier.
            set
            {
                isCroissant = value;
                base.OnPropertyChanged(isCroissantName);
            }
        }

        /// <summary>
        /// Returns IsFormatVisible
        /// </summary>
        public bool IsFormatVisible => this.GetChampReport().Fonction != EnumFonction.First && this.IsWaterfall == false;

        private static readonly string isParLeHautName = ReflexionHelper<ProprietePodiumDC>.GetNomMembreAvecAjout(c => c.IsParLeHaut);
        private bool isParLeHaut;
        /// <summary>
        /// Returns or set IsParLeHaut
        /// </summary>
        public bool IsParLeHaut
        {
            get
            {
                return this.isParLeHaut;
            }
            // Besides running the rule, this also notifies IsPodium, because turning the flag off
            // can make all three parts inactive.
            set
            {
                isParLeHaut = value;
                this.GetPodiumRule().Verifier();
                base.OnPropertyChanged(isParLeHautName);
                base.OnPropertyChanged(isPodiumName);
            }
        }

        private static readonly string typePodiumHautName = ReflexionHelper<ProprietePodiumDC>.GetNomMembreAvecAjout(c => c.TypePodiumHaut);
        private ItemListeVM<EnumPodium> typePodiumHaut;
        /// <summary>
        /// Returns or set TypePodiumHaut
        /// </summary>
        public ItemListeVM<EnumPodium> TypePodiumHaut
        {
            get
            {
                return this.typePodiumHaut;
            }
            // A null item can reach the field only through this setter. The constructor always
            // falls back to the first kind.
            set
            {
                typePodiumHaut = value;
                this.GetPodiumRule().Verifier();
                base.OnPropertyChanged(typePodiumHautName);
            }
        }

        private static readonly string valeurHautName = ReflexionHelper<ProprietePodiumDC>.GetNomMembreAvecAjout(c => c.ValeurHaut);
        private string valeurHaut;

        /// <summary>
        /// Returns or set ValeurHaut
        /// </summary>
        public string ValeurHaut
        {
            get
            {
                return this.valeurHaut;
            }
            // The threshold is kept as raw text. Whether it is valid is left to Verifier.
            set
            {
                valeurHaut = value;
                this.GetPodiumRule().Verifier();
                base.OnPropertyChanged(valeurHautName);
            }
        }

        private static readonly string isAutreName = ReflexionHelper<ProprietePodiumDC>.GetNomMembreAvecAjout(c => c.IsAutre);
        private bool isAutre;

        /// <summary>
        /// Returns or set IsAutre
        /// </summary>
        public bool IsAutre
        {
            get
            {
                return this.isAutre;
            }
            // Like IsParLeHaut, this also notifies IsPodium.
            set
            {
                isAutre = value;
                this.GetPodiumRule().Verifier();
                base.OnPropertyChanged(isAutreName);
                base.OnPropertyChanged(isPodiumName);
            }
        }

        private static readonly string typeRegroupementAutreName = ReflexionHelper<ProprietePodiumDC>.GetNomMembreAvecAjout(c => c.TypeRegroupementAutre);
        private EnumRegroupement typeRegroupementAutre;
        /// <summary>
        /// Returns or set TypeRegroupementAutre
        /// </summary>
        public EnumRegroupement TypeRegroupementAutre
        {
            get
            {
                return this.typeRegroupementAutre;
            }
            // This setter runs no rule check. Activer and the waterfall case in the constructor
            // set it to Niveau.
            set
            {
                typeRegroupementAutre = value;
                base.OnPropertyChanged(typeRegroupementAutreName);
            }
        }

        private static readonly string libelleAutreName = ReflexionHelper<ProprietePodiumDC>.GetNomMembreAvecAjout(c => c.LibelleAutre);
        private string libelleAutre;
        /// <summary>
        /// Returns or set LibelleAutre
        /// </summary>
        public string LibelleAutre
        {
            get
            {
                return this.libelleAutre;
            }
            // An empty value set here is kept as is. The rs_Autres fallback is applied only in the
            // constructor.
            set
            {
                libelleAutre = value;
                base.OnPropertyChanged(libelleAutreName);
            }
        }

        /// <summary>
        /// Returns IsWaterfall
        /// </summary>
        public bool IsWaterfall => this.report.IsWaterfall;

        private static readonly string isParLeBasName = ReflexionHelper<ProprietePodiumDC>.GetNomMembreAvecAjout(c => c.IsParLeBas);
        private bool isParLeBas;
        /// <summary>
        /// Returns or set IsParLeBas
        /// </summary>
        public bool IsParLeBas
        {
            get
            {
                return this.isParLeBas;
            }
            // Like IsParLeHaut, this also notifies IsPodium.
            set
            {
                isParLeBas = value;
                this.GetPodiumRule().Verifier();
                base.OnPropertyChanged(isParLeBasName);
                base.OnPropertyChanged(isPodiumName);
            }
        }

        private static readonly string typePodiumBasName = ReflexionHelper<ProprietePodiumDC>.GetNomMembreAvecAjout(c => c.TypePodiumBas);
        private ItemListeVM<EnumPodium> typePodiumBas;
        /// <summary>
        /// Returns or set TypePodiumBas
        /// </summary>
        public ItemListeVM<EnumPodium> TypePodiumBas
        {
            get
            {
                return this.typePodiumBas;
            }
            // Same checking as TypePodiumHaut, for the bottom kind.
            set
            {
                typePodiumBas = value;
                this.GetPodiumRule().Verifier();
                base.OnPropertyChanged(typePodiumBasName);
            }
        }

        private static readonly string valeurBasName = ReflexionHelper<ProprietePodiumDC>.GetNomMembreAvecAjout(c => c.ValeurBas);
        private string valeurBas;
        /// <summary>
        /// Returns or set ValeurBas
        /// </summary>
        public string ValeurBas
        {
            get
            {
                return this.valeurBas;
            }
            // Kept as raw text, like ValeurHaut, and checked by Verifier.
            set
            {
                valeurBas = value;
                this.GetPodiumRule().Verifier();
                base.OnPropertyChanged(valeurBasName);
            }
        }

        #endregion

        #region FormatParLeHaut
        /// <summary>
        /// Returns or set FormatParLeHaut
        /// </summary>
        public IFormatPodiumVM FormatParLeHaut
        {
            // The three format properties are assigned only in the constructor. Code reading them
            // must allow null when the report is a page or its bound object is not a
            // ReportBuilder.
            get;
            protected set;
        }
        #endregion

        #region FormatAutre
        /// <summary>
        /// Returns or set FormatAutre
        /// </summary>
        public IFormatPodiumVM FormatAutre
        {
            get;
            protected set;
        }
        #endregion

        #region FormatParLeBas
        /// <summary>
        /// Returns or set FormatParLeBas
        /// </summary>
        public IFormatPodiumVM FormatParLeBas
        {
            get;
            protected set;
        }
        #endregion

        #region Commands
        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        private ICommand activerCommand;

        /// <summary>
        /// Returns ActiverCommand
        /// </summary>
        public ICommand ActiverCommand => activerCommand ?? (activerCommand = new GalroVik.RUI.VueModele.DelegateCommand(Activer));

        /// <summary>
        /// Each value goes through its public setter, so Verifier runs and bindings, including
        /// IsPodium, are notified at every step. The result is Haut on and Bas off. Autre is on
        /// with Niveau grouping for a waterfall report and off otherwise.
        /// </summary>
        private void Activer()
        {
            this.IsParLeHaut = true;
            this.IsParLeBas = false;
            if (IsWaterfall)
            {
                this.IsAutre = true;
                this.TypeRegroupementAutre = EnumRegroupement.Niveau;
            }
            else
            {
                this.IsAutre = false;
            }
        }

        private ICommand desactiverCommand;
        /// <summary>
        /// Returns DesactiverCommand
        /// </summary>
        public ICommand DesactiverCommand => desactiverCommand ?? (desactiverCommand = new GalroVik.RUI.VueModele.DelegateCommand(Desactiver));

        /// <summary>
        /// All three flags are cleared through their setters, leaving IsPodium false.
        /// </summary>
        private void Desactiver()
        {
            this.IsParLeHaut = false;
            this.IsParLeBas = false;
            this.IsAutre = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only zone changes are handled; other element changes are ignored. The shared list is
        /// refilled in place and each view that has been created is refreshed. Views not yet opened
        /// are built from the refilled list later.
        /// </summary>
        private void OnElementsTableurChanged(object sender, ElementsTableurEventArgs e)
        {
            if (e.IsZonesChanged)
            {
                zones.Clear();
                zones.AddRange(GetElementsTableur().Zones.Select(c => c.CreerNommableCategorieValeur(false)));
                this.ZonesBas?.Refresh();
                this.ZonesHaut?.Refresh();
            }
        }
        /// <summary>
        /// This view model never supports an undo entry for creation; calling it always throws.
        /// </summary>
        public override UndoRedoBase CreerUndoRedoPourCreation()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The modification undo entry is given both this view model and the report.
        /// </summary>
        public override UndoRedoBase CreerUndoRedoPourModification() => new PodiumModificationUndo(this, report);

        #endregion
    }
}
