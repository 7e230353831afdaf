/*
 * Exposes the formatting of the formats currently selected in a FormatBaseDC as bindable
 * properties: colours, font, size, styles, alignment, rotation and border thickness. No selection
 * is cached here. Each getter asks formatBase for the selected formats and reduces their values to
 * one nullable through an EnumerableHelper call, and each setter writes its value into every
 * selected format and then raises change notification under a name cached by the static
 * constructor. Six colour pickers feed their SelectionChanged events back into the matching colour
 * setters. Six side flags kept in this object decide which border sides the Bordure property reads
 * and writes. LoadFormat copies a whole FormatVM onto the selection.
 */
using MyBuilder.RUI.VueModele.Interface;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.Vue.Helper;
using MyTableur.FW.FW.MyEnum;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// Change notification goes through the inherited OnPropertyChanged, always called with one of
    /// the static name fields below rather than a literal string.
    /// </summary>
    public sealed class ParametreFormatVM : VueModeleBase
    {
        /// <summary>
        /// Source of the selection; getters and setters call GetSelectedFormats on every access, so
        /// values always reflect the current selection.
        /// </summary>
        private readonly FormatBaseDC formatBase;
        /// <summary>
        /// May be null; it is used only by ReplaceBackColor, which checks it before touching the
        /// chart or gauge formats it exposes.
        /// </summary>
        private readonly IOwnerGraphiqueVM ownerGraphique;
        /// <summary>
        /// Installed system font families, sorted by Source in the constructor; Font only ever
        /// returns an entry of this collection.
        /// </summary>
        private readonly ObservableCollection<FontFamily> polices;
        /// <summary>
        /// Fixed list of sizes offered to the view.
        /// </summary>
        private readonly ObservableCollection<int> tailles;
        /// <summary>
        /// Border thickness choices taken from EnumEpaisseurBordureHelper.Bordures.
        /// </summary>
        private readonly ObservableCollection<EnumEpaisseurBordure> borders;
        /// <summary>
        /// Each static *Name field holds a property name computed once in the static constructor
        /// and passed to OnPropertyChanged.
        /// </summary>
        private static readonly string HasFormatSelectedName;
        /// <summary>
        /// Each colour view wraps the collection filled from its own SelecteurUnique, so a
        /// selection in that list reaches only its own handler.
        /// </summary>
        private readonly ListCollectionView backColorControl;
        private static readonly string BackColorName;
        private readonly ListCollectionView foreColorControl;
        private static readonly string ForeColorName;
        private readonly ListCollectionView borderColorControl;
        private static readonly string BorderColorName;
        private readonly ListCollectionView totalColorControl;
        private static readonly string TotalColorName;
        private readonly ListCollectionView positiveColorControl;
        private static readonly string PositiveColorName;
        private readonly ListCollectionView negativeColorControl;
        private static readonly string NegativeColorName;
        private static readonly string IsItalicName;
        private static readonly string IsSouligneName;
        private static readonly string IsGrasName;
        private static readonly string SizeName;
        private static readonly string FontName;
        private static readonly string IsBarreName;
        private static readonly string IsHorizontalGaucheName;
        private static readonly string IsHorizontalDroiteName;
        private static readonly string IsHorizontalCentredName;
        private static readonly string IsVerticalHautName;
        private static readonly string IsVerticalCentredName;
        private static readonly string IsVerticalBasName;
        private static readonly string RotationName;
        private static readonly string IsRenvoyerALaLigneAutomatiquementName;
        private static readonly string BordureName;
        /// <summary>
        /// The six side flags live only in this object and are not read from or written to the
        /// formats; they choose which sides Bordure applies to.
        /// </summary>
        private bool isBordureHaute;
        private static readonly string IsBordureHauteName;
        private bool isBordureBasse;
        private static readonly string IsBordureBasseName;
        private bool isBordureGauche;
        private static readonly string IsBordureGaucheName;
        private bool isBordureDroite;
        private static readonly string IsBordureDroiteName;
        private bool isBordureVerticale;
        private static readonly string IsBordureVerticaleName;
        private bool isBordureHorizontale;
        private static readonly string IsBordureHorizontaleName;
        private static readonly string IsBordureTouteName;
        private static readonly string IsBordureAnyName;
        /// <summary>
        /// Both command fields start null and are created on first read of the matching property.
        /// </summary>
        private ICommand selectionnerToutCommand;
        private ICommand deselectionnerToutCommand;

        /// <summary>
        /// Builds the six colour views before the font, size and border lists; the selectors are
        /// local, so each one is kept alive by its collection and its event subscription.
        /// </summary>
        internal ParametreFormatVM(FormatBaseDC formatBase, IOwnerGraphiqueVM ownerGraphique)
        {
            this.formatBase = formatBase;
            this.ownerGraphique = ownerGraphique;
            // The handler is attached before FillCollectionBrush fills the collection from this
            // selector, so the event is wired from the moment the selector is populated.
            var foreSelecteur = new SelecteurUnique<NommableCouleurVM>(string.Empty);
            foreSelecteur.SelectionChanged += this.OnForeColorSelectionChanged;
            this.foreColorControl = new ListCollectionView(CouleurHelper.FillCollectionBrush(foreSelecteur));
            // Groups the colour items of the view by their category property so the picker shows
            // them by category; the same grouping is added to all six views.
            this.ForeColorControl.GroupDescriptions.Add(new PropertyGroupDescription(NommableCategorieValeurBaseVM<Color>.CategorieName));
            var backSelecteur = new SelecteurUnique<NommableCouleurVM>(string.Empty);
            backSelecteur.SelectionChanged += this.OnBackColorSelectionChanged;
            this.backColorControl = new ListCollectionView(CouleurHelper.FillCollectionBrush(backSelecteur));
            this.BackColorControl.GroupDescriptions.Add(new PropertyGroupDescription(NommableCategorieValeurBaseVM<Color>.CategorieName));
            var borderSelecteur = new SelecteurUnique<NommableCouleurVM>(string.Empty);
            borderSelecteur.SelectionChanged += this.OnBorderColorSelectionChanged;
            this.borderColorControl = new ListCollectionView(CouleurHelper.FillCollectionBrush(borderSelecteur));
            this.BorderColorControl.GroupDescriptions.Add(new PropertyGroupDescription(NommableCategorieValeurBaseVM<Color>.CategorieName));
            var totalSelecteur = new SelecteurUnique<NommableCouleurVM>(string.Empty);
            totalSelecteur.SelectionChanged += this.OnTotalColorSelectionChanged;
            this.totalColorControl = new ListCollectionView(CouleurHelper.FillCollectionBrush(totalSelecteur));
            this.TotalColorControl.GroupDescriptions.Add(new PropertyGroupDescription(NommableCategorieValeurBaseVM<Color>.CategorieName));
            var positiveSelecteur = new SelecteurUnique<NommableCouleurVM>(string.Empty);
            positiveSelecteur.SelectionChanged += this.OnPositiveColorSelectionChanged;
            this.positiveColorControl = new ListCollectionView(CouleurHelper.FillCollectionBrush(positiveSelecteur));
            this.PositiveColorControl.GroupDescriptions.Add(new PropertyGroupDescription(NommableCategorieValeurBaseVM<Color>.CategorieName));
            var negativeSelecteur = new SelecteurUnique<NommableCouleurVM>(string.Empty);
            negativeSelecteur.SelectionChanged += this.OnNegativeColorSelectionChanged;
            this.negativeColorControl = new ListCollectionView(CouleurHelper.FillCollectionBrush(negativeSelecteur));
            this.NegativeColorControl.GroupDescriptions.Add(new PropertyGroupDescription(NommableCategorieValeurBaseVM<Color>.CategorieName));
            // Sorting by Source gives a stable alphabetical order for the font list.
            this.polices = new ObservableCollection<FontFamily>(Fonts.SystemFontFamilies.OrderBy(police => police.Source));
            // These are only the suggested sizes; the Size setter accepts any non-null value and
            // does not check it against this list.
            this.tailles = new ObservableCollection<int> { 6, 8, 10, 12, 14, 16, 18, 24, 36, 48, 72 };
            this.borders = new ObservableCollection<EnumEpaisseurBordure>(EnumEpaisseurBordureHelper.Bordures);
        }

        /// <summary>
        /// Runs once per type and resolves every property name through ReflexionHelper from a
        /// lambda, so renaming a property keeps its notification name in step.
        /// </summary>
        static ParametreFormatVM()
        {
            HasFormatSelectedName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.HasFormatSelected);
            BackColorName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.BackColor);
            ForeColorName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.ForeColor);
            BorderColorName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.BorderColor);
            TotalColorName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.TotalColor);
            PositiveColorName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.PositiveColor);
            NegativeColorName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.NegativeColor);
            IsItalicName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsItalic);
            IsSouligneName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsSouligne);
            IsGrasName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsGras);
            SizeName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.Size);
            FontName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.Font);
            IsBarreName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsBarre);
            IsHorizontalGaucheName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsHorizontalGauche);
            IsHorizontalDroiteName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsHorizontalDroite);
            IsHorizontalCentredName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsHorizontalCentred);
            IsVerticalHautName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsVerticalHaut);
            IsVerticalCentredName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsVerticalCentred);
            IsVerticalBasName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsVerticalBas);
            RotationName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.Rotation);
            IsRenvoyerALaLigneAutomatiquementName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsRenvoyerALaLigneAutomatiquement);
            BordureName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.Bordure);
            IsBordureHauteName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsBordureHaute);
            // The lambda targets the property spelled IsBordurebasse, which is the property this
            // name is raised for.
            IsBordureBasseName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsBordurebasse);
            IsBordureGaucheName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsBordureGauche);
            IsBordureDroiteName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsBordureDroite);
            IsBordureVerticaleName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsBordureVerticale);
            IsBordureHorizontaleName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsBordureHorizontale);
            IsBordureTouteName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsBordureToute);
            IsBordureAnyName = ReflexionHelper<ParametreFormatVM>.GetNomMembreAvecAjout(vm => vm.IsBordureAny);
        }

        /// <summary>
        /// Raises change for each property whose value comes from the selected formats, so a new
        /// selection shows its own values; the six side flags and IsBordureToute and IsBordureAny
        /// are not raised because they hold local state only.
        /// </summary>
        internal void RefreshAllProperties()
        {
            this.OnPropertyChanged(HasFormatSelectedName);
            this.OnPropertyChanged(ForeColorName);
            this.OnPropertyChanged(BackColorName);
            this.OnPropertyChanged(SizeName);
            this.OnPropertyChanged(IsItalicName);
            this.OnPropertyChanged(IsSouligneName);
            this.OnPropertyChanged(IsGrasName);
            this.OnPropertyChanged(IsBarreName);
            this.OnPropertyChanged(FontName);
            this.OnPropertyChanged(IsHorizontalGaucheName);
            this.OnPropertyChanged(IsHorizontalCentredName);
            this.OnPropertyChanged(IsHorizontalDroiteName);
            this.OnPropertyChanged(IsVerticalHautName);
            this.OnPropertyChanged(IsVerticalCentredName);
            this.OnPropertyChanged(IsVerticalBasName);
            this.OnPropertyChanged(RotationName);
            this.OnPropertyChanged(IsRenvoyerALaLigneAutomatiquementName);
            this.OnPropertyChanged(BorderColorName);
            // Bordure is raised because its value depends on the selection even though the side
            // flags stay the same.
            this.OnPropertyChanged(BordureName);
            this.OnPropertyChanged(TotalColorName);
            this.OnPropertyChanged(PositiveColorName);
            this.OnPropertyChanged(NegativeColorName);
        }

        public ObservableCollection<FontFamily> Polices
        {
            get
            {
                return this.polices;
            }
        }

        public ObservableCollection<int> Tailles
        {
            get
            {
                return this.tailles;
            }
        }

        public ObservableCollection<EnumEpaisseurBordure> Borders
        {
            get
            {
                return this.borders;
            }
        }

        /// <summary>
        /// True as soon as GetSelectedFormats yields at least one element; it is re-evaluated on
        /// each read.
        /// </summary>
        public bool HasFormatSelected
        {
            get
            {
                return this.formatBase.GetSelectedFormats().Any();
            }
        }

        public ListCollectionView BackColorControl
        {
            get
            {
                return this.backColorControl;
            }
        }

        /// <summary>
        /// Returns Colors.Transparent whenever the helper's nullable result has no value; the
        /// setter also updates matching chart and gauge colours through ReplaceBackColor.
        /// </summary>
        public Color BackColor
        {
            get
            {
                // The helper reduces the BackColor of all selected formats to a single nullable
                // Color.
                var couleur = EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.BackColor);
                if (!couleur.HasValue)
                {
                    return Colors.Transparent;
                }
                return couleur.GetValueOrDefault();
            }

            // Reads the old colour first, updates the owner's chart and gauge, then writes the new
            // colour to every selected format.
            set
            {
                var valeur = value;
                // Only the first non-null selected format supplies the old colour that
                // ReplaceBackColor matches against.
                var premier = this.formatBase.GetSelectedFormats().FirstOrDefault(format => format != null);
                // This must come before the ForEach below; once the formats are overwritten,
                // premier.BackColor would already be the new value and no chart or gauge colour
                // would match.
                if (premier != null)
                    this.ReplaceBackColor(premier.BackColor, valeur);
                // With no selected format nothing is written, but the change notification below is
                // still raised.
                this.formatBase.GetSelectedFormats().ForEach(format => format.BackColor = valeur);
                this.OnPropertyChanged(BackColorName);
            }
        }

        /// <summary>
        /// Carries a back colour change over to the owner's chart and gauge formats, but only where
        /// their BackColor1 equals the colour being replaced. Example: if the chart's BackColor1 is
        /// the cells' old red and a blue is chosen, the chart's BackColor1 becomes blue, and so
        /// does BackColor2 when the chart format is not a gradient.
        /// </summary>
        internal void ReplaceBackColor(Color ancienneCouleur, Color nouvelleCouleur)
        {
            if (ownerGraphique != null)
            {
                // Chart and gauge are checked separately, so both can be updated by the same call
                // when both hold the old colour.
                if (ownerGraphique.ProprieteGraphique != null && ownerGraphique.ProprieteGraphique.Format.BackColor1 == ancienneCouleur)
                {
                    // A non-gradient format has BackColor2 set to the same new colour; a gradient
                    // format keeps its second colour and only its first colour changes.
                    if (!ownerGraphique.ProprieteGraphique.Format.IsDegrade)
                        ownerGraphique.ProprieteGraphique.Format.BackColor2 = nouvelleCouleur;
                    ownerGraphique.ProprieteGraphique.Format.BackColor1 = nouvelleCouleur;
                }
                if (ownerGraphique.ProprieteJauge != null && ownerGraphique.ProprieteJauge.Format.BackColor1 == ancienneCouleur)
                {
                    if (!ownerGraphique.ProprieteJauge.Format.IsDegrade)
                        ownerGraphique.ProprieteJauge.Format.BackColor2 = nouvelleCouleur;
                    ownerGraphique.ProprieteJauge.Format.BackColor1 = nouvelleCouleur;
                }
            }
        }

        /// <summary>
        /// Called when the back colour selector changes; the chosen item's Valeur goes through the
        /// BackColor setter, so the chart and gauge update happens here too.
        /// </summary>
        private void OnBackColorSelectionChanged(object sender, SelectionEventArgs e)
        {
            // Elements that are not NommableCouleurVM, including null, are ignored and leave the
            // formats unchanged.
            var couleur = e.Element as NommableCouleurVM;
            if (couleur != null)
            {
                this.BackColor = couleur.Valeur;
            }
        }

        public ListCollectionView ForeColorControl
        {
            get
            {
                return this.foreColorControl;
            }
        }

        /// <summary>
        /// Same reduction as BackColor: no value from the helper is shown as Colors.Transparent.
        /// </summary>
        public Color ForeColor
        {
            get
            {
                var couleur = EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.ForeColor);
                if (!couleur.HasValue)
                {
                    return Colors.Transparent;
                }
                return couleur.GetValueOrDefault();
            }

            // Writes the colour to every selected format; unlike BackColor, no chart or gauge
            // colour is touched.
            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.ForeColor = valeur);
                this.OnPropertyChanged(ForeColorName);
            }
        }

        /// <summary>
        /// Forwards the chosen colour to ForeColor; null or non-colour elements are ignored.
        /// </summary>
        private void OnForeColorSelectionChanged(object sender, SelectionEventArgs e)
        {
            var couleur = e.Element as NommableCouleurVM;
            if (couleur != null)
            {
                this.ForeColor = couleur.Valeur;
            }
        }

        public ListCollectionView BorderColorControl
        {
            get
            {
                return this.borderColorControl;
            }
        }

        /// <summary>
        /// Border colour of the selection, shown as Colors.Transparent when the helper gives no
        /// value; it is independent of the side flags, which only affect thickness.
        /// </summary>
        public Color BorderColor
        {
            get
            {
                var couleur = EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.BorderColor);
                if (!couleur.HasValue)
                {
                    return Colors.Transparent;
                }
                return couleur.GetValueOrDefault();
            }

            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.BorderColor = valeur);
                this.OnPropertyChanged(BorderColorName);
            }
        }

        /// <summary>
        /// Forwards the chosen colour to BorderColor when the element is a NommableCouleurVM.
        /// </summary>
        private void OnBorderColorSelectionChanged(object sender, SelectionEventArgs e)
        {
            var couleur = e.Element as NommableCouleurVM;
            if (couleur != null)
            {
                this.BorderColor = couleur.Valeur;
            }
        }

        public ListCollectionView TotalColorControl
        {
            get
            {
                return this.totalColorControl;
            }
        }

        /// <summary>
        /// Reads and writes the formats' TotalColor in the same way as ForeColor, falling back to
        /// Colors.Transparent.
        /// </summary>
        public Color TotalColor
        {
            get
            {
                var couleur = EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.TotalColor);
                if (!couleur.HasValue)
                {
                    return Colors.Transparent;
                }
                return couleur.GetValueOrDefault();
            }

            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.TotalColor = valeur);
                this.OnPropertyChanged(TotalColorName);
            }
        }

        /// <summary>
        /// Forwards the chosen colour to TotalColor when the element is a NommableCouleurVM.
        /// </summary>
        private void OnTotalColorSelectionChanged(object sender, SelectionEventArgs e)
        {
            var couleur = e.Element as NommableCouleurVM;
            if (couleur != null)
            {
                this.TotalColor = couleur.Valeur;
            }
        }

        public ListCollectionView PositiveColorControl
        {
            get
            {
                return this.positiveColorControl;
            }
        }

        /// <summary>
        /// Reads and writes the formats' PositiveColor, with Colors.Transparent when the helper
        /// gives no value.
        /// </summary>
        public Color PositiveColor
        {
            get
            {
                var couleur = EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.PositiveColor);
                if (!couleur.HasValue)
                {
                    return Colors.Transparent;
                }
                return couleur.GetValueOrDefault();
            }

            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.PositiveColor = valeur);
                this.OnPropertyChanged(PositiveColorName);
            }
        }

        /// <summary>
        /// Forwards the chosen colour to PositiveColor when the element is a NommableCouleurVM.
        /// </summary>
        private void OnPositiveColorSelectionChanged(object sender, SelectionEventArgs e)
        {
            var couleur = e.Element as NommableCouleurVM;
            if (couleur != null)
            {
                this.PositiveColor = couleur.Valeur;
            }
        }

        public ListCollectionView NegativeColorControl
        {
            get
            {
                return this.negativeColorControl;
            }
        }

        /// <summary>
        /// Reads and writes the formats' NegativeColor, with Colors.Transparent when the helper
        /// gives no value.
        /// </summary>
        public Color NegativeColor
        {
            get
            {
                var couleur = EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.NegativeColor);
                if (!couleur.HasValue)
                {
                    return Colors.Transparent;
                }
                return couleur.GetValueOrDefault();
            }

            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.NegativeColor = valeur);
                this.OnPropertyChanged(NegativeColorName);
            }
        }

        /// <summary>
        /// Forwards the chosen colour to NegativeColor when the element is a NommableCouleurVM.
        /// </summary>
        private void OnNegativeColorSelectionChanged(object sender, SelectionEventArgs e)
        {
            var couleur = e.Element as NommableCouleurVM;
            if (couleur != null)
            {
                this.NegativeColor = couleur.Valeur;
            }
        }

        /// <summary>
        /// Boolean getters use GetValueOrDefault, so a helper result without a value is shown as
        /// false, the same as an unset style.
        /// </summary>
        public bool IsItalic
        {
            get
            {
                return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.IsItalic).GetValueOrDefault();
            }

            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.IsItalic = valeur);
                this.OnPropertyChanged(IsItalicName);
            }
        }

        /// <summary>
        /// Reads and writes the formats' IsSouligne flag with the same false fallback.
        /// </summary>
        public bool IsSouligne
        {
            get
            {
                return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.IsSouligne).GetValueOrDefault();
            }

            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.IsSouligne = valeur);
                this.OnPropertyChanged(IsSouligneName);
            }
        }

        /// <summary>
        /// Maps to the formats' IsBold property.
        /// </summary>
        public bool IsGras
        {
            get
            {
                return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.IsBold).GetValueOrDefault();
            }

            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.IsBold = valeur);
                this.OnPropertyChanged(IsGrasName);
            }
        }

        /// <summary>
        /// Nullable so the view can show no size when the helper yields no value, instead of
        /// forcing a number.
        /// </summary>
        public int? Size
        {
            get
            {
                return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.Size);
            }

            set
            {
                var valeur = value;
                // A null size writes nothing, yet the notification is still raised so a bound
                // editor reloads the current value.
                if (valeur.HasValue)
                {
                    this.formatBase.GetSelectedFormats().ForEach(format => format.Size = valeur.Value);
                }
                this.OnPropertyChanged(SizeName);
            }
        }

        /// <summary>
        /// The getter returns the entry of Polices equal to the selection's font, or null when none
        /// matches, for example when a format uses a family that is not installed.
        /// </summary>
        public FontFamily Font
        {
            get
            {
                // IsSelectedFont is evaluated per font family until one matches, and each call
                // reads the selection again.
                return this.Polices.FirstOrDefault(this.IsSelectedFont);
            }

            // The value, including null, is written to every selected format as given.
            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.Font = valeur);
                this.OnPropertyChanged(FontName);
            }
        }

        /// <summary>
        /// Strike-through is read back from the selection, so after a selection change it shows
        /// the selected formats' shared state.
        /// </summary>
        public bool IsBarre
        {
            get
            {
                // Reads the formats' IsBarre flag, falling back to false when the helper gives no
                // value.
                return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.IsBarre).GetValueOrDefault();
            }

            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.IsBarre = valeur);
                this.OnPropertyChanged(IsBarreName);
            }
        }

        /// <summary>
        /// The three horizontal alignments are kept mutually exclusive: setting one to true sets
        /// the other two to false through their own setters.
        /// </summary>
        public bool IsHorizontalGauche
        {
            get
            {
                // Asks each format through IsAlignedLeft() and reduces the answers with the
                // helper, so the result is false when it yields no value.
                return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.IsAlignedLeft()).GetValueOrDefault();
            }

            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.IsAlignedLeft(valeur));
                this.OnPropertyChanged(IsHorizontalGaucheName);
                // Clearing happens after the true value is written. The nested setters receive
                // false, which skips this block, so the calls cannot loop. Example: setting Gauche
                // to true calls IsAlignedRight(false) and IsAlignedCenter(false) on every selected
                // format.
                if (valeur)
                {
                    this.IsHorizontalDroite = false;
                    this.IsHorizontalCentred = false;
                }
            }
        }

        /// <summary>
        /// Same pattern as IsHorizontalGauche, using IsAlignedRight.
        /// </summary>
        public bool IsHorizontalDroite
        {
            get
            {
                return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.IsAlignedRight()).GetValueOrDefault();
            }

            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.IsAlignedRight(valeur));
                this.OnPropertyChanged(IsHorizontalDroiteName);
                // Setting right alignment to true clears left and centre through their setters.
                if (valeur)
                {
                    this.IsHorizontalGauche = false;
                    this.IsHorizontalCentred = false;
                }
            }
        }

        /// <summary>
        /// Same pattern as IsHorizontalGauche, using IsAlignedCenter.
        /// </summary>
        public bool IsHorizontalCentred
        {
            get
            {
                return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.IsAlignedCenter()).GetValueOrDefault();
            }

            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.IsAlignedCenter(valeur));
                this.OnPropertyChanged(IsHorizontalCentredName);
                // Setting centre alignment to true clears right and left through their setters.
                if (valeur)
                {
                    this.IsHorizontalDroite = false;
                    this.IsHorizontalGauche = false;
                }
            }
        }

        /// <summary>
        /// Unlike the horizontal group, the vertical setters do not clear one another; each one
        /// only calls its own IsAligned method on the formats.
        /// </summary>
        public bool IsVerticalHaut
        {
            get
            {
                return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.IsAlignedTop()).GetValueOrDefault();
            }

            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.IsAlignedTop(valeur));
                this.OnPropertyChanged(IsVerticalHautName);
            }
        }

        /// <summary>
        /// Reads and writes through IsAlignedMiddle on each selected format.
        /// </summary>
        public bool IsVerticalCentred
        {
            get
            {
                return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.IsAlignedMiddle()).GetValueOrDefault();
            }

            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.IsAlignedMiddle(valeur));
                this.OnPropertyChanged(IsVerticalCentredName);
            }
        }

        /// <summary>
        /// Reads and writes through IsAlignedBottom on each selected format.
        /// </summary>
        public bool IsVerticalBas
        {
            get
            {
                return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.IsAlignedBottom()).GetValueOrDefault();
            }

            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.IsAlignedBottom(valeur));
                this.OnPropertyChanged(IsVerticalBasName);
            }
        }

        /// <summary>
        /// Returns 0 when the helper gives no value, so a rotation of 0 is not told apart from that
        /// case.
        /// </summary>
        public int Rotation
        {
            get
            {
                return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.Rotation).GetValueOrDefault();
            }

            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.Rotation = valeur);
                this.OnPropertyChanged(RotationName);
            }
        }

        /// <summary>
        /// Backed by IsDecorationLocked on each format, both for reading and for writing.
        /// </summary>
        public bool IsRenvoyerALaLigneAutomatiquement
        {
            get
            {
                return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.IsDecorationLocked()).GetValueOrDefault();
            }

            set
            {
                var valeur = value;
                this.formatBase.GetSelectedFormats().ForEach(format => format.IsDecorationLocked(valeur));
                this.OnPropertyChanged(IsRenvoyerALaLigneAutomatiquementName);
            }
        }

        /// <summary>
        /// Thickness of the checked sides only: it gathers one nullable per checked side and
        /// reduces them to one value. With Haute and Gauche checked, the values of BordH and BordG
        /// across the selection are compared and unchecked sides are ignored.
        /// </summary>
        public EnumEpaisseurBordure? Bordure
        {
            get
            {
                // Each entry is itself the reduction of one side over all selected formats, so one
                // side can contribute a value without one.
                var epaisseurs = new System.Collections.Generic.List<EnumEpaisseurBordure?>();
                if (this.IsBordureHaute)
                {
                    epaisseurs.Add(this.GetBordureHaute());
                }
                if (this.IsBordurebasse)
                {
                    epaisseurs.Add(this.GetBordureBasse());
                }
                if (this.IsBordureGauche)
                {
                    epaisseurs.Add(this.GetBordureGauche());
                }
                if (this.IsBordureDroite)
                {
                    epaisseurs.Add(this.GetBordureDroite());
                }
                if (this.IsBordureVerticale)
                {
                    epaisseurs.Add(this.GetBordureVerticale());
                }
                if (this.IsBordureHorizontale)
                {
                    epaisseurs.Add(this.GetBordureHorizontale());
                }
                // The nullable variant of the helper is used because the list elements are already
                // nullable.
                return EnumerableHelper.GetNullableUSiTouteValeurIdentique(epaisseurs, epaisseur => epaisseur);
            }

            // Writes the value only to the checked sides of every selected format; a null value
            // writes nothing, because each SetBordure method skips it.
            set
            {
                if (this.IsBordureHaute)
                {
                    this.SetBordureHaute(value);
                }
                if (this.IsBordurebasse)
                {
                    this.SetBordureBasse(value);
                }
                if (this.IsBordureGauche)
                {
                    this.SetBordureGauche(value);
                }
                if (this.IsBordureDroite)
                {
                    this.SetBordureDroite(value);
                }
                if (this.IsBordureVerticale)
                {
                    this.SetBordureVerticale(value);
                }
                if (this.IsBordureHorizontale)
                {
                    this.SetBordureHorizontale(value);
                }
                // Raised even when no side is checked and nothing was written, so the view
                // re-reads the value.
                this.OnPropertyChanged(BordureName);
            }
        }

        /// <summary>
        /// Each side flag setter raises its own name plus Bordure, IsBordureToute and IsBordureAny,
        /// because all three are derived from the flags.
        /// </summary>
        public bool IsBordureHaute
        {
            get
            {
                return this.isBordureHaute;
            }

            set
            {
                this.isBordureHaute = value;
                this.OnPropertyChanged(IsBordureHauteName);
                this.OnPropertyChanged(BordureName);
                this.OnPropertyChanged(IsBordureTouteName);
                this.OnPropertyChanged(IsBordureAnyName);
            }
        }

        /// <summary>
        /// Its cached notification name is IsBordureBasseName, matched to this property in the
        /// static constructor.
        /// </summary>
        public bool IsBordurebasse
        {
            get
            {
                return this.isBordureBasse;
            }

            set
            {
                this.isBordureBasse = value;
                this.OnPropertyChanged(IsBordureBasseName);
                this.OnPropertyChanged(BordureName);
                this.OnPropertyChanged(IsBordureTouteName);
                this.OnPropertyChanged(IsBordureAnyName);
            }
        }

        public bool IsBordureGauche
        {
            get
            {
                return this.isBordureGauche;
            }

            set
            {
                this.isBordureGauche = value;
                this.OnPropertyChanged(IsBordureGaucheName);
                this.OnPropertyChanged(BordureName);
                this.OnPropertyChanged(IsBordureTouteName);
                this.OnPropertyChanged(IsBordureAnyName);
            }
        }

        public bool IsBordureDroite
        {
            get
            {
                return this.isBordureDroite;
            }

            set
            {
                this.isBordureDroite = value;
                this.OnPropertyChanged(IsBordureDroiteName);
                this.OnPropertyChanged(BordureName);
                this.OnPropertyChanged(IsBordureTouteName);
                this.OnPropertyChanged(IsBordureAnyName);
            }
        }

        public bool IsBordureVerticale
        {
            get
            {
                return this.isBordureVerticale;
            }

            set
            {
                this.isBordureVerticale = value;
                this.OnPropertyChanged(IsBordureVerticaleName);
                this.OnPropertyChanged(BordureName);
                this.OnPropertyChanged(IsBordureTouteName);
                this.OnPropertyChanged(IsBordureAnyName);
            }
        }

        public bool IsBordureHorizontale
        {
            get
            {
                return this.isBordureHorizontale;
            }

            set
            {
                this.isBordureHorizontale = value;
                this.OnPropertyChanged(IsBordureHorizontaleName);
                this.OnPropertyChanged(BordureName);
                this.OnPropertyChanged(IsBordureTouteName);
                this.OnPropertyChanged(IsBordureAnyName);
            }
        }

        /// <summary>
        /// True only when all six side flags are set.
        /// </summary>
        public bool IsBordureToute
        {
            get
            {
                return this.IsBordureDroite && this.IsBordureGauche && this.IsBordureHaute && this.IsBordurebasse && this.IsBordureVerticale && this.IsBordureHorizontale;
            }
        }

        /// <summary>
        /// True when at least one of the six side flags is set; false when none is.
        /// </summary>
        public bool IsBordureAny
        {
            get
            {
                return this.IsBordureDroite || this.IsBordureGauche || this.IsBordureHaute || this.IsBordurebasse || this.IsBordureVerticale || this.IsBordureHorizontale;
            }
        }

        /// <summary>
        /// Created once on first access and then reused, so bindings keep the same command
        /// instance.
        /// </summary>
        public ICommand SelectionnerToutCommand
        {
            get
            {
                return this.selectionnerToutCommand ?? (this.selectionnerToutCommand = new DelegateCommand(this.SelectionnerTout));
            }
        }

        /// <summary>
        /// Checks all six sides; each flag setter already raises its own notifications, and the
        /// last two calls raise the totals once more with all six flags in their final state.
        /// </summary>
        private void SelectionnerTout()
        {
            this.IsBordureDroite = true;
            this.IsBordureGauche = true;
            this.IsBordureHaute = true;
            this.IsBordurebasse = true;
            this.IsBordureHorizontale = true;
            this.IsBordureVerticale = true;
            this.OnPropertyChanged(IsBordureTouteName);
            this.OnPropertyChanged(IsBordureAnyName);
        }

        public ICommand DeselectionnerToutCommand
        {
            get
            {
                return this.deselectionnerToutCommand ?? (this.deselectionnerToutCommand = new DelegateCommand(this.DeselectionnerTout));
            }
        }

        /// <summary>
        /// Unchecks all six sides; the formats' borders are not changed, only which sides Bordure
        /// will target.
        /// </summary>
        private void DeselectionnerTout()
        {
            this.IsBordureDroite = false;
            this.IsBordureGauche = false;
            this.IsBordureHaute = false;
            this.IsBordurebasse = false;
            this.IsBordureHorizontale = false;
            this.IsBordureVerticale = false;
            this.OnPropertyChanged(IsBordureTouteName);
            this.OnPropertyChanged(IsBordureAnyName);
        }

        /// <summary>
        /// Reduces the top border thickness (BordH) of all selected formats to one nullable value.
        /// </summary>
        private EnumEpaisseurBordure? GetBordureHaute()
        {
            return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.BordH);
        }

        /// <summary>
        /// Sets BordH on every selected format; null leaves all formats unchanged.
        /// </summary>
        private void SetBordureHaute(EnumEpaisseurBordure? epaisseur)
        {
            var valeur = epaisseur;
            if (valeur.HasValue)
            {
                this.formatBase.GetSelectedFormats().ForEach(format => format.BordH = valeur.Value);
            }
        }

        /// <summary>
        /// Reduces BordB over the selection.
        /// </summary>
        private EnumEpaisseurBordure? GetBordureBasse()
        {
            return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.BordB);
        }

        /// <summary>
        /// Sets BordB on every selected format, skipping null.
        /// </summary>
        private void SetBordureBasse(EnumEpaisseurBordure? epaisseur)
        {
            var valeur = epaisseur;
            if (valeur.HasValue)
            {
                this.formatBase.GetSelectedFormats().ForEach(format => format.BordB = valeur.Value);
            }
        }

        /// <summary>
        /// Reduces BordG over the selection.
        /// </summary>
        private EnumEpaisseurBordure? GetBordureGauche()
        {
            return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.BordG);
        }

        /// <summary>
        /// Sets BordG on every selected format, skipping null.
        /// </summary>
        private void SetBordureGauche(EnumEpaisseurBordure? epaisseur)
        {
            var valeur = epaisseur;
            if (valeur.HasValue)
            {
                this.formatBase.GetSelectedFormats().ForEach(format => format.BordG = valeur.Value);
            }
        }

        /// <summary>
        /// Reduces BordD over the selection.
        /// </summary>
        private EnumEpaisseurBordure? GetBordureDroite()
        {
            return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.BordD);
        }

        /// <summary>
        /// Sets BordD on every selected format, skipping null.
        /// </summary>
        private void SetBordureDroite(EnumEpaisseurBordure? epaisseur)
        {
            var valeur = epaisseur;
            if (valeur.HasValue)
            {
                this.formatBase.GetSelectedFormats().ForEach(format => format.BordD = valeur.Value);
            }
        }

        /// <summary>
        /// Reduces BordIV over the selection.
        /// </summary>
        private EnumEpaisseurBordure? GetBordureVerticale()
        {
            return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.BordIV);
        }

        /// <summary>
        /// Sets BordIV on every selected format, skipping null.
        /// </summary>
        private void SetBordureVerticale(EnumEpaisseurBordure? epaisseur)
        {
            var valeur = epaisseur;
            if (valeur.HasValue)
            {
                this.formatBase.GetSelectedFormats().ForEach(format => format.BordIV = valeur.Value);
            }
        }

        /// <summary>
        /// Reduces BordIH over the selection.
        /// </summary>
        private EnumEpaisseurBordure? GetBordureHorizontale()
        {
            return EnumerableHelper.GetStructUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.BordIH);
        }

        /// <summary>
        /// Sets BordIH on every selected format, skipping null.
        /// </summary>
        private void SetBordureHorizontale(EnumEpaisseurBordure? epaisseur)
        {
            var valeur = epaisseur;
            if (valeur.HasValue)
            {
                this.formatBase.GetSelectedFormats().ForEach(format => format.BordIH = valeur.Value);
            }
        }

        /// <summary>
        /// Copies every format property of the given FormatVM onto the current selection through
        /// the public setters, so each change is notified and the back colour also goes through
        /// ReplaceBackColor. A null size is skipped by the Size setter.
        /// </summary>
        internal void LoadFormat(FormatVM format)
        {
            this.ForeColor = format.ForeColor;
            this.BackColor = format.BackColor;
            this.Size = format.Size;
            this.IsItalic = format.IsItalic;
            this.IsSouligne = format.IsSouligne;
            this.IsGras = format.IsBold;
            this.IsBarre = format.IsBarre;
            this.Font = format.Font;
            // Order matters because a true setter clears the others: if the source is centred,
            // Gauche is set to false, Centred to true (clearing Droite and Gauche), then Droite to
            // false, ending centred only.
            this.IsHorizontalGauche = format.IsAlignedLeft();
            this.IsHorizontalCentred = format.IsAlignedCenter();
            this.IsHorizontalDroite = format.IsAlignedRight();
            this.IsVerticalHaut = format.IsAlignedTop();
            this.IsVerticalCentred = format.IsAlignedMiddle();
            this.IsVerticalBas = format.IsAlignedBottom();
            this.Rotation = format.Rotation;
            this.IsRenvoyerALaLigneAutomatiquement = format.IsDecorationLocked();
            this.BorderColor = format.BorderColor;
            // Borders go through the private setters directly, so all six sides are copied
            // whatever the side flags are, with no Bordure notification and with null values
            // skipped.
            this.SetBordureHaute(format.BordH);
            this.SetBordureBasse(format.BordB);
            this.SetBordureGauche(format.BordG);
            this.SetBordureDroite(format.BordD);
            this.SetBordureVerticale(format.BordIV);
            this.SetBordureHorizontale(format.BordIH);
            this.TotalColor = format.TotalColor;
            this.PositiveColor = format.PositiveColor;
            this.NegativeColor = format.NegativeColor;
        }

        /// <summary>
        /// Compares a candidate family with the selection's font as reduced by the helper;
        /// FontFamily.Equals decides the match.
        /// </summary>
        private bool IsSelectedFont(FontFamily police)
        {
            return police.Equals(EnumerableHelper.GetUSiTouteValeurIdentique(this.formatBase.GetSelectedFormats(), format => format.Font));
        }
    }
}
