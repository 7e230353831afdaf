/*
 * Holds the editable visual format of a chart: two background colors with a gradient switch,
 * border width and color, total, positive and negative colors, and rounded corners. The
 * constructor seeds each value from the passed property source, then from the read-only format,
 * then red. It also builds one grouped color list per color property; each list's selector writes
 * the picked color back through that property's setter. Setters raise change notifications using
 * names resolved once in the static constructor. CreerUndoRedoPourModification wraps this object
 * with the report's graphic or gauge properties, chosen by the mode captured at construction.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.RUI.Vue.Helper;
using MyCore.FW.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Helper;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.Interface;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.RUI.VueModele;

public sealed class FormatGraphiqueDC : ProprieteVueModeleIsValideBase
{
    /// <summary>
    /// Fallback color source, read during construction through GetFormat when the property source
    /// leaves a color null.
    /// </summary>
    private readonly IReadOnlyFormat _mIReadOnlyFormat;
    /// <summary>
    /// Captured once from IsModeGraphique, so a later change of mode on the source does not switch
    /// which object the undo step targets.
    /// </summary>
    private readonly bool _mModeGraphique;
    private readonly ReportVM _mRapportVm;
    /// <summary>
    /// Starts true only when the two background colors differ after construction, and is changed
    /// afterwards only through IsDegrade.
    /// </summary>
    private bool _mIsDegrade;
    /// <summary>
    /// This and the other static name fields are filled by the static constructor before any
    /// instance exists.
    /// </summary>
    private static readonly string _mIsDegradeName;
    /// <summary>
    /// Each color property has its own view over a brush collection, so selecting in one list never
    /// fires another property's handler.
    /// </summary>
    private readonly ListCollectionView _mBackColor1Control;
    private static readonly string _mBackcolor1Name;
    private Color _mBackColor1;
    private readonly ListCollectionView _mBackColor2Control;
    private static readonly string _mBackcolor2Name;
    private Color _mBackColor2;
    private EnumEpaisseurBordure _mBorder;
    private static readonly string _mBorderName;
    private readonly ObservableCollection<EnumEpaisseurBordure> _mBorders;
    private readonly ListCollectionView _mBorderColorControl;
    private static readonly string _mBorderColorName;
    private Color _mBorderColor;
    private readonly ListCollectionView _mTotalColorControl;
    private static readonly string _mTotalColorName;
    private Color _mTotalColor;
    private readonly ListCollectionView _mPositiveColorControl;
    private static readonly string _mPositiveColorName;
    private Color _mPositiveColor;
    private readonly ListCollectionView _mNegativeColorControl;
    private static readonly string _mNegativeColorName;
    private Color _mNegativeColor;
    private bool _mIsCoinsArrondi;
    private static readonly string _mIsCoinsArrondiName;

    internal FormatGraphiqueDC(IProprieteGraphe proprietegraphe, IReadOnlyFormat ireadonlyformat,
        ReportVM rapportvm)
    {
        _mIReadOnlyFormat = ireadonlyformat;
        var _proprietegraphe = proprietegraphe;
        _mRapportVm = rapportvm;
        _mModeGraphique = _proprietegraphe.IsModeGraphique;
        _mBorders = new ObservableCollection<EnumEpaisseurBordure>(EnumEpaisseurBordureHelper.Bordures);
        // First throws if the chosen width is not in EnumEpaisseurBordureHelper.Bordures, so every
        // width stored on the chart must be one of those entries.
        Border = Borders.First(x =>
            x == _proprietegraphe.Border);
        // Example: if the source's BorderColor is null and the format's BorderColor is also null,
        // red is used. Alpha is forced to 255, so any transparency in the source color is dropped
        // when converting to a WPF color.
        var color = _proprietegraphe.BorderColor ?? GetFormat().BorderColor ?? System.Drawing.Color.Red;
        _mBorderColor = Color.FromArgb(255, color.R, color.G, color.B);
        // The selector's handler is subscribed before the collection is built from it, so
        // selections are routed to BorderColorControlSelection.
        var nommablecouleurvmselectorunique =
            new SelecteurUnique<NommableCouleurVM>(string.Empty);
        nommablecouleurvmselectorunique.SelectionChanged += BorderColorControlSelection;
        _mBorderColorControl =
            new ListCollectionView(CouleurHelper.FillCollectionBrush(nommablecouleurvmselectorunique));
        // Groups the list entries by their category property so the picker can show them under
        // headings.
        _mBorderColorControl.GroupDescriptions?.Add(
            new PropertyGroupDescription(NommableCategorieValeurBaseVM<Color>.CategorieName));
        // Both background colors fall back to the same format BackColor, so when the source sets
        // neither, they match and the gradient starts off.
        var color1 = _proprietegraphe.BackColor1 ?? GetFormat().BackColor ?? System.Drawing.Color.Red;
        _mBackColor1 = Color.FromArgb(255, color1.R, color1.G, color1.B);
        var nommablecouleurvmselectorunique1 =
            new SelecteurUnique<NommableCouleurVM>(string.Empty);
        nommablecouleurvmselectorunique1.SelectionChanged += BackColor1ControlSelection;
        _mBackColor1Control = new ListCollectionView(CouleurHelper.FillCollectionBrush(nommablecouleurvmselectorunique1));
        _mBackColor1Control.GroupDescriptions?.Add(
            new PropertyGroupDescription(NommableCategorieValeurBaseVM<Color>.CategorieName));
        var color2 = _proprietegraphe.BackColor2 ?? GetFormat().BackColor ?? System.Drawing.Color.Red;
        // Fields are assigned directly rather than through the setters: BackColor1's setter would
        // copy into BackColor2 while _mIsDegrade is still false, losing a stored gradient.
        _mBackColor2 = Color.FromArgb(255, color2.R, color2.G, color2.B);
        var nommablecouleurvmselectorunique2 =
            new SelecteurUnique<NommableCouleurVM>(string.Empty);
        nommablecouleurvmselectorunique2.SelectionChanged += BackColor2ControlSelection;
        _mBackColor2Control = new ListCollectionView(CouleurHelper.FillCollectionBrush(nommablecouleurvmselectorunique2));
        _mBackColor2Control.GroupDescriptions?.Add(
            new PropertyGroupDescription(NommableCategorieValeurBaseVM<Color>.CategorieName));
        var color3 = _proprietegraphe.TotalColor ?? GetFormat().TotalColor ??
            System.Drawing.Color.Red;
        _mTotalColor = Color.FromArgb(255, color3.R, color3.G, color3.B);
        var nommablecouleurvmselectorunique3 =
            new SelecteurUnique<NommableCouleurVM>(string.Empty);
        nommablecouleurvmselectorunique3.SelectionChanged += TotalColorControlSelection;
        _mTotalColorControl =
            new ListCollectionView(CouleurHelper.FillCollectionBrush(nommablecouleurvmselectorunique3));
        _mTotalColorControl.GroupDescriptions?.Add(
            new PropertyGroupDescription(NommableCategorieValeurBaseVM<Color>.CategorieName));
        var color4 = _proprietegraphe.PositiveColor ?? GetFormat().PositiveColor ??
            System.Drawing.Color.Red;
        _mPositiveColor = Color.FromArgb(255, color4.R, color4.G, color4.B);
        var nommablecouleurvmselectorunique4 =
            new SelecteurUnique<NommableCouleurVM>(string.Empty);
        nommablecouleurvmselectorunique4.SelectionChanged += PositiveColorControlSelection;
        _mPositiveColorControl =
            new ListCollectionView(CouleurHelper.FillCollectionBrush(nommablecouleurvmselectorunique4));
        _mPositiveColorControl.GroupDescriptions?.Add(
            new PropertyGroupDescription(NommableCategorieValeurBaseVM<Color>.CategorieName));
        var color5 = _proprietegraphe.NegativeColor ?? GetFormat().NegativeColor ??
            System.Drawing.Color.Red;
        _mNegativeColor = Color.FromArgb(255, color5.R, color5.G, color5.B);
        var nommablecouleurvmselectorunique5 =
            new SelecteurUnique<NommableCouleurVM>(string.Empty);
        nommablecouleurvmselectorunique5.SelectionChanged += NegativeColorControlSelection;
        _mNegativeColorControl =
            new ListCollectionView(CouleurHelper.FillCollectionBrush(nommablecouleurvmselectorunique5));
        _mNegativeColorControl.GroupDescriptions?.Add(
            new PropertyGroupDescription(NommableCategorieValeurBaseVM<Color>.CategorieName));
        _mIsCoinsArrondi = _proprietegraphe.IsCoinsArrondi;
        // Must run after both background fields are set. Example: source colors white and blue
        // give true; two nulls resolving to the same format color give false.
        _mIsDegrade = BackColor1 != BackColor2;
    }

    /// <summary>
    /// Resolves, once per type, the name strings that the setters pass to OnPropertyChanged, each
    /// from a lambda over the property it notifies.
    /// </summary>
    static FormatGraphiqueDC()
    {
        _mIsDegradeName = ReflexionHelper<FormatGraphiqueDC>.GetNomMembreAvecAjout(_ => _.IsDegrade);
        _mBackcolor1Name = ReflexionHelper<FormatGraphiqueDC>.GetNomMembreAvecAjout(_ => _.BackColor1);
        _mBackcolor2Name = ReflexionHelper<FormatGraphiqueDC>.GetNomMembreAvecAjout(_ => _.BackColor2);
        _mBorderName = ReflexionHelper<FormatGraphiqueDC>.GetNomMembreAvecAjout(_ => _.Border);
        _mBorderColorName = ReflexionHelper<FormatGraphiqueDC>.GetNomMembreAvecAjout(_ => _.BorderColor);
        _mTotalColorName = ReflexionHelper<FormatGraphiqueDC>.GetNomMembreAvecAjout(_ => _.TotalColor);
        _mPositiveColorName = ReflexionHelper<FormatGraphiqueDC>.GetNomMembreAvecAjout(_ => _.PositiveColor);
        _mNegativeColorName = ReflexionHelper<FormatGraphiqueDC>.GetNomMembreAvecAjout(_ => _.NegativeColor);
        _mIsCoinsArrondiName = ReflexionHelper<FormatGraphiqueDC>.GetNomMembreAvecAjout(_ => _.IsCoinsArrondi);
    }

    /// <summary>
    /// Returns the format given to the constructor; the constructor calls it for every color
    /// default.
    /// </summary>
    internal IReadOnlyFormat GetFormat()
    {
        return _mIReadOnlyFormat;
    }

    public bool IsDegrade
    {
        get => _mIsDegrade;
        set
        {
            _mIsDegrade = value;
            OnPropertyChanged(_mIsDegradeName);
            // Turning the gradient off copies BackColor1 into BackColor2, which raises
            // BackColor2's notification after IsDegrade's. Turning it on changes neither color, so
            // both stay equal until one is picked.
            if (!value)
                BackColor2 = BackColor1;
        }
    }

    public ListCollectionView BackColor1Control => _mBackColor1Control;

    public Color BackColor1
    {
        get => _mBackColor1;
        set
        {
            _mBackColor1 = value;
            // Without a gradient the second color follows the first, and its notification is
            // raised before BackColor1's own.
            if (!IsDegrade)
                BackColor2 = value;
            OnPropertyChanged(_mBackcolor1Name);
        }
    }

    /// <summary>
    /// Runs when the BackColor1 list's selector reports a selection; any element that is not a
    /// NommableCouleurVM is ignored.
    /// </summary>
    private void BackColor1ControlSelection(object sender, SelectionEventArgs e)
    {
        if (e.Element is NommableCouleurVM nommablecouleurvm)
            BackColor1 = nommablecouleurvm.Valeur;
    }

    public ListCollectionView BackColor2Control => _mBackColor2Control;

    /// <summary>
    /// Setting this leaves IsDegrade as it is; with the gradient off, a later BackColor1 change
    /// overwrites whatever was set here.
    /// </summary>
    public Color BackColor2
    {
        get => _mBackColor2;
        set
        {
            _mBackColor2 = value;
            OnPropertyChanged(_mBackcolor2Name);
        }
    }

    /// <summary>
    /// Runs on selection in BackColor2's own list; like the other handlers, it skips elements of
    /// any other type.
    /// </summary>
    private void BackColor2ControlSelection(object sender, SelectionEventArgs e)
    {
        if (e.Element is NommableCouleurVM nommablecouleurvm)
            BackColor2 = nommablecouleurvm.Valeur;
    }

    /// <summary>
    /// The setter accepts any value; only the constructor's First lookup ties the initial width to
    /// the Borders list.
    /// </summary>
    public EnumEpaisseurBordure Border
    {
        get => _mBorder;
        set
        {
            _mBorder = value;
            OnPropertyChanged(_mBorderName);
        }
    }

    /// <summary>
    /// Copied from EnumEpaisseurBordureHelper.Bordures once at construction and exposed as the set
    /// of choices for Border.
    /// </summary>
    public ObservableCollection<EnumEpaisseurBordure> Borders => _mBorders;

    public ListCollectionView BorderColorControl => _mBorderColorControl;

    public Color BorderColor
    {
        get => _mBorderColor;
        set
        {
            _mBorderColor = value;
            OnPropertyChanged(_mBorderColorName);
        }
    }

    /// <summary>
    /// Assigning BorderColor here raises its change notification like a direct set would.
    /// </summary>
    private void BorderColorControlSelection(object sender, SelectionEventArgs e)
    {
        if (e.Element is NommableCouleurVM nommablecouleurvm)
            BorderColor = nommablecouleurvm.Valeur;
    }

    public ListCollectionView TotalColorControl => _mTotalColorControl;

    public Color TotalColor
    {
        get => _mTotalColor;
        set
        {
            _mTotalColor = value;
            OnPropertyChanged(_mTotalColorName);
        }
    }

    /// <summary>
    /// Picks in the total-color list reach TotalColor only through this handler.
    /// </summary>
    private void TotalColorControlSelection(object sender, SelectionEventArgs e)
    {
        if (e.Element is NommableCouleurVM nommablecouleurvm)
            TotalColor = nommablecouleurvm.Valeur;
    }

    public ListCollectionView PositiveColorControl => _mPositiveColorControl;

    public Color PositiveColor
    {
        get => _mPositiveColor;
        set
        {
            _mPositiveColor = value;
            OnPropertyChanged(_mPositiveColorName);
        }
    }

    /// <summary>
    /// Picks in the positive-color list reach PositiveColor only through this handler.
    /// </summary>
    private void PositiveColorControlSelection(object sender, SelectionEventArgs e)
    {
        if (e.Element is NommableCouleurVM nommablecouleurvm)
            PositiveColor = nommablecouleurvm.Valeur;
    }

    public ListCollectionView NegativeColorControl => _mNegativeColorControl;

    public Color NegativeColor
    {
        get => _mNegativeColor;
        set
        {
            _mNegativeColor = value;
            OnPropertyChanged(_mNegativeColorName);
        }
    }

    /// <summary>
    /// Picks in the negative-color list reach NegativeColor only through this handler.
    /// </summary>
    private void NegativeColorControlSelection(object sender, SelectionEventArgs e)
    {
        if (e.Element is NommableCouleurVM nommablecouleurvm)
            NegativeColor = nommablecouleurvm.Valeur;
    }

    /// <summary>
    /// Seeded from the source's IsCoinsArrondi with no fallback, since it is a plain bool there.
    /// </summary>
    public bool IsCoinsArrondi
    {
        get => _mIsCoinsArrondi;
        set
        {
            _mIsCoinsArrondi = value;
            OnPropertyChanged(_mIsCoinsArrondiName);
        }
    }

    /// <summary>
    /// ObjetBinded is read at call time, so the step targets whatever object the report is bound to
    /// then. This instance is passed along with ProprieteGraphique in graphic mode, or
    /// ProprieteJauge otherwise.
    /// </summary>
    public UndoRedoBase CreerUndoRedoPourModification()
    {
        return _mModeGraphique
            ? new global::ColorConverter(this, _mRapportVm.ObjetBinded.ProprieteGraphique)
            : new global::ColorConverter(this, _mRapportVm.ObjetBinded.ProprieteJauge);
    }
}
