/*
 * Holds the editable formatting of one spreadsheet region: position and span, colours, font, text
 * styles, alignment, rotation, borders and number colours. Nearly every setter raises a
 * property-change notification so that bound views refresh. Two Format objects feed it: the
 * region's own format and a table-wide default passed in as formatTableur. The GetResultFormat
 * helpers take a value from the own format first and fall back to the default. The constructor
 * stores both formats before calling GetResult, and ApplyFormat repeats that call with a new
 * default after marking the format as modified; CreateUndoRedo wraps this instance and a Format in
 * a FormatUndoRedo.
 */
using MyBuilder.BI.BI.Classe;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Format = MyBuilder.BI.BI.Classe.Format;

namespace MyBuilder.RUI.VueModele;

public sealed partial class FormatVM : ProprieteSelectedBase
{
    /// <summary>
    /// Table-wide fallback format, exposed as FormatParDefaut; it is the formatTableur argument
    /// given to the constructor.
    /// </summary>
    private readonly Format formatParDefaut;
    /// <summary>
    /// The region's own format: GetResultFormat reads it before the fallback, and CreateUndoRedo
    /// builds its entry on it. It may be null, in which case the helpers go straight to the
    /// fallback.
    /// </summary>
    private readonly Format format;
    /// <summary>
    /// Set from the constructor argument, then forced to true by ApplyFormat before values are
    /// recomputed.
    /// </summary>
    private bool formatModified;
    private readonly EnumDisposition disposition;
    private readonly bool isFusionPremiereLigne;
    private readonly bool isFusionPremiereColonne;
    private string libelle;
    /// <summary>
    /// Each notification name is derived once from its lambda and passed by the matching setter to
    /// OnPropertyChanged.
    /// </summary>
    private static readonly string LIBELLEProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.Libelle);
    private int ligne;
    /// <summary>
    /// Unlike the style names, the position and span names are internal, so other code in the
    /// assembly can reference them.
    /// </summary>
    internal static readonly string LigneName = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.Ligne);
    private int colonne;
    internal static readonly string ColonneName = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.Colonne);
    /// <summary>
    /// Spans start at 1, a single cell, but the constructor overwrites both with its arguments.
    /// </summary>
    private int etenduColumn = 1;
    internal static readonly string EtendueColonneName =
        ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.EtendueColonne);
    private int etendueRow = 1;
    internal static readonly string EtendueLigneName = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.EtendueLigne);
    private static readonly string ForeColorProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.ForeColor);
    private Color foreColor;
    private static readonly string BackColorProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.BackColor);
    private Color backColor;
    private static readonly string FontProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.Font);
    private FontFamily font;
    private static readonly string SizeProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.Size);
    private int size;
    private static readonly string IsBoldProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.IsBold);
    private bool isBold;
    private static readonly string IsSouligneProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.IsSouligne);
    private bool isSouligne;
    private static readonly string IsBarreProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.IsBarre);
    private bool isBarre;
    private static readonly string isItalicProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.IsItalic);
    private bool isItalic;

    /// <summary>
    /// The three horizontal flags are independent, and setting one never clears the others, so
    /// AlignementHorizontal resolves any overlap by priority.
    /// </summary>
    private bool isAlignementHorizontalLeft;
    private bool isAlignementHorizontalCenter;
    private bool isAlignementHorizontalRight;

    private static readonly string AlignementHorizontalProperty =
        ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.AlignementHorizontal);

    /// <summary>
    /// The vertical flags work the same way, and AlignementVertical decides among them.
    /// </summary>
    private bool isAlignementVerticalTop;

    private bool isAlignementVerticalMiddle;
    private bool isAlignementVerticalBottom;
    private static readonly string AlignementVerticalProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.AlignementVertical);
    /// <summary>
    /// Read and written only through the IsDecorationLocked method pair.
    /// </summary>
    private bool isDecorationLocked;
    /// <summary>
    /// Rebuilt by AjouterCarateristiqueAuTexte whenever underline or strikethrough changes.
    /// </summary>
    private TextDecorationCollection textDecorations;
    private static readonly string RotationProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.Rotation);
    private int rotation;
    private static readonly string BorderColorProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.BorderColor);
    private Color borderColor;
    private static readonly string BordHProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.BordH);
    private EnumEpaisseurBordure bordH;

    private static readonly string BordBProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.BordB);
    private EnumEpaisseurBordure bordB;

    private static readonly string BordGProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.BordG);
    private EnumEpaisseurBordure bordG;

    private static readonly string BordDProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.BordD);
    private EnumEpaisseurBordure bordD;

    private static readonly string BordIVProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.BordIV);
    private EnumEpaisseurBordure bordIV;

    private static readonly string BordIHProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.BordIH);
    private EnumEpaisseurBordure bordIH;

    private static readonly string TotalColorProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.TotalColor);
    private Color totalColor;

    private static readonly string PositiveColorProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.PositiveColor);
    private Color positiveColor;

    private static readonly string NegativeColorProperty = ReflexionHelper<FormatVM>.GetNomMembreAvecAjout(x => x.NegativeColor);
    private Color negativeColor;

    /// <summary>
    /// Both merge flags default to false when the caller omits them.
    /// </summary>
    internal FormatVM(Format format, EnumDisposition disposition, Format formatTableur, bool formatModified, SelecteurMultiple<FormatVM> selecteur, int ligne, int colonne,
        int etenderColonne, int etendreLigne,
        bool isFusionPremiereLigne = false, bool isFusionPremiereColonne = false) : base(selecteur)
    {
        // Position and span go through the public setters, so each one raises its notification
        // during construction.
        Ligne = ligne;
        Colonne = colonne;
        EtendueColonne = etenderColonne;
        EtendueLigne = etendreLigne;
        this.isFusionPremiereLigne = isFusionPremiereLigne;
        this.isFusionPremiereColonne = isFusionPremiereColonne;
        this.disposition = disposition;
        // Reads the Disposition property, so the disposition field must be assigned on the line
        // above.
        Libelle = DispositionHelper.GetLibelle(Disposition);
        // Created before any setter that calls AjouterCarateristiqueAuTexte, which clears this
        // collection first.
        textDecorations = new TextDecorationCollection();
        formatParDefaut = formatTableur;
        this.format = format;
        this.formatModified = formatModified;
        // Kept last because GetResultFormat reads the format field, so anything GetResult derives
        // through it depends on format already being stored.
        GetResult(formatTableur);
    }

    public Format FormatParDefaut => formatParDefaut;

    public EnumDisposition Disposition => disposition;

    // ReSharper disable twice UnusedMember.Global
    public bool IsFusionPremiereLigne => isFusionPremiereLigne;

    // ReSharper disable twice UnusedMember.Global
    public bool IsFusionPremiereColonne => isFusionPremiereColonne;

    public string Libelle
    {
        get { return libelle; }
        set
        {
            libelle = value;
            OnPropertyChanged(LIBELLEProperty);
        }
    }

    public int Ligne
    {
        get { return ligne; }
        set
        {
            ligne = value;
            OnPropertyChanged(LigneName);
        }
    }

    public int Colonne
    {
        get { return colonne; }
        set
        {
            colonne = value;
            OnPropertyChanged(ColonneName);
        }
    }

    public int EtendueColonne
    {
        get { return etenduColumn; }
        set
        {
            etenduColumn = value;
            OnPropertyChanged(EtendueColonneName);
        }
    }

    public int EtendueLigne
    {
        get { return etendueRow; }
        set
        {
            etendueRow = value;
            OnPropertyChanged(EtendueLigneName);
        }
    }

    public Color ForeColor
    {
        get { return foreColor; }
        set
        {
            foreColor = value;
            OnPropertyChanged(ForeColorProperty);
        }
    }

    public Color BackColor
    {
        get { return backColor; }
        set
        {
            backColor = value;
            OnPropertyChanged(BackColorProperty);
        }
    }

    public FontFamily Font
    {
        get { return font; }
        set
        {
            font = value;
            OnPropertyChanged(FontProperty);
        }
    }

    /// <summary>
    /// Any int is accepted, including zero or negative values; nothing here clamps it.
    /// </summary>
    public int Size
    {
        get { return size; }
        set
        {
            size = value;
            OnPropertyChanged(SizeProperty);
        }
    }

    public bool IsBold
    {
        get { return isBold; }
        set
        {
            isBold = value;
            OnPropertyChanged(IsBoldProperty);
        }
    }

    public bool IsSouligne
    {
        get { return isSouligne; }
        set
        {
            isSouligne = value;
            // The field is written first because AjouterCarateristiqueAuTexte reads isSouligne and
            // isBarre, so listeners are notified only after the decorations match the new value.
            AjouterCarateristiqueAuTexte();
            OnPropertyChanged(IsSouligneProperty);
        }
    }

    public bool IsBarre
    {
        get { return isBarre; }
        set
        {
            isBarre = value;
            // Same order as in IsSouligne, so the rebuilt decorations include the new
            // strikethrough value.
            AjouterCarateristiqueAuTexte();
            OnPropertyChanged(IsBarreProperty);
        }
    }

    public bool IsItalic
    {
        get { return isItalic; }
        set
        {
            isItalic = value;
            OnPropertyChanged(isItalicProperty);
        }
    }

    /// <summary>
    /// Alignment flags use getter/setter method pairs. Each setter raises the computed
    /// AlignementHorizontal notification instead of one per flag.
    /// </summary>
    internal bool IsAlignedLeft()
    {
        return isAlignementHorizontalLeft;
    }

    internal void IsAlignedLeft(bool value)
    {
        isAlignementHorizontalLeft = value;
        OnPropertyChanged(AlignementHorizontalProperty);
    }

    internal bool IsAlignedCenter()
    {
        return isAlignementHorizontalCenter;
    }

    internal void IsAlignedCenter(bool value)
    {
        isAlignementHorizontalCenter = value;
        OnPropertyChanged(AlignementHorizontalProperty);
    }

    internal bool IsAlignedRight()
    {
        return isAlignementHorizontalRight;
    }

    internal void IsAlignedRight(bool value)
    {
        isAlignementHorizontalRight = value;
        OnPropertyChanged(AlignementHorizontalProperty);
    }

    /// <summary>
    /// Left wins over Center and Center over Right; with no flag set the result is Left. For
    /// example, Center and Right both true gives Center.
    /// </summary>
    public HorizontalAlignment AlignementHorizontal =>
        IsAlignedLeft()
            ? HorizontalAlignment.Left
            : IsAlignedCenter()
                ? HorizontalAlignment.Center
                : IsAlignedRight()
                    ? HorizontalAlignment.Right
                    : HorizontalAlignment.Left;

    internal bool IsAlignedTop()
    {
        return isAlignementVerticalTop;
    }

    /// <summary>
    /// Like the horizontal setters, the vertical ones notify the computed AlignementVertical
    /// property.
    /// </summary>
    internal void IsAlignedTop(bool value)
    {
        isAlignementVerticalTop = value;
        OnPropertyChanged(AlignementVerticalProperty);
    }

    internal bool IsAlignedMiddle()
    {
        return isAlignementVerticalMiddle;
    }

    internal void IsAlignedMiddle(bool value)
    {
        isAlignementVerticalMiddle = value;
        OnPropertyChanged(AlignementVerticalProperty);
    }

    internal bool IsAlignedBottom()
    {
        return isAlignementVerticalBottom;
    }

    internal void IsAlignedBottom(bool value)
    {
        isAlignementVerticalBottom = value;
        OnPropertyChanged(AlignementVerticalProperty);
    }

    /// <summary>
    /// Bottom is checked before Top, and every other case gives Center: only the middle flag, or no
    /// flag at all. Bottom and Top both true gives Bottom.
    /// </summary>
    public VerticalAlignment AlignementVertical =>
        IsAlignedBottom()
            ? VerticalAlignment.Bottom
            : IsAlignedTop()
                ? VerticalAlignment.Top
                : VerticalAlignment.Center;

    internal bool IsDecorationLocked()
    {
        return isDecorationLocked;
    }

    /// <summary>
    /// Stores the flag without raising any property change.
    /// </summary>
    internal void IsDecorationLocked(bool value)
    {
        isDecorationLocked = value;
    }

    /// <summary>
    /// Stored as given; no range is enforced here.
    /// </summary>
    public int Rotation
    {
        get { return rotation; }
        set
        {
            rotation = value;
            OnPropertyChanged(RotationProperty);
        }
    }

    public Color BorderColor
    {
        get { return borderColor; }
        set
        {
            borderColor = value;
            OnPropertyChanged(BorderColorProperty);
        }
    }

    /// <summary>
    /// Six border-thickness properties follow, each a plain store-and-notify setter with no
    /// validation.
    /// </summary>
    public EnumEpaisseurBordure BordH
    {
        get { return bordH; }
        set
        {
            bordH = value;
            OnPropertyChanged(BordHProperty);
        }
    }

    public EnumEpaisseurBordure BordB
    {
        get { return bordB; }
        set
        {
            bordB = value;
            OnPropertyChanged(BordBProperty);
        }
    }

    public EnumEpaisseurBordure BordG
    {
        get { return bordG; }
        set
        {
            bordG = value;
            OnPropertyChanged(BordGProperty);
        }
    }

    public EnumEpaisseurBordure BordD
    {
        get { return bordD; }
        set
        {
            bordD = value;
            OnPropertyChanged(BordDProperty);
        }
    }

    public EnumEpaisseurBordure BordIV
    {
        get { return bordIV; }
        set
        {
            bordIV = value;
            OnPropertyChanged(BordIVProperty);
        }
    }

    public EnumEpaisseurBordure BordIH
    {
        get { return bordIH; }
        set
        {
            bordIH = value;
            OnPropertyChanged(BordIHProperty);
        }
    }

    /// <summary>
    /// TotalColor, PositiveColor and NegativeColor are stored and notified like the others, with no
    /// link between them here.
    /// </summary>
    public Color TotalColor
    {
        get { return totalColor; }
        set
        {
            totalColor = value;
            OnPropertyChanged(TotalColorProperty);
        }
    }

    public Color PositiveColor
    {
        get { return positiveColor; }
        set
        {
            positiveColor = value;
            OnPropertyChanged(PositiveColorProperty);
        }
    }

    public Color NegativeColor
    {
        get { return negativeColor; }
        set
        {
            negativeColor = value;
            OnPropertyChanged(NegativeColorProperty);
        }
    }

    #region ResultEnglob

    /// <summary>
    /// Returns the own format's string when it is neither null nor empty, otherwise the fallback's
    /// string, or null when formatTableur is null. Example: own value "" and fallback "abc" gives
    /// "abc".
    /// </summary>
    private string GetResultFormat(Format formatTableur, Func<Format, string> getFunc)
    {
        if (format != null)
        {
            var valeurFormatCondition = getFunc(format);
            if (!string.IsNullOrEmpty(valeurFormatCondition))
                return valeurFormatCondition;
        }

        return formatTableur == null ? null : getFunc(formatTableur);
    }

    /// <summary>
    /// Same priority for value types read as nullable: a non-null own value wins. A null fallback
    /// format, or a null value in it, yields default(T), such as 0 for int or false for bool, so an
    /// unset value looks the same as a real default.
    /// </summary>
    private T GetResultFormat<T>(Format formatTableur, Func<Format, T?> getFunc) where T : struct

    {
        if (format != null)
        {
            var valeurFormatCondition = getFunc(format);
            if (valeurFormatCondition != null)
                return valeurFormatCondition.Value;
        }

        if (formatTableur == null)
            return default(T);
        var nullable = getFunc(formatTableur);
        if (nullable == null)
            return default(T);

        return nullable.Value;
    }

    /// <summary>
    /// Null-safe accessor: a null format returns default(T) without calling getFunc.
    /// </summary>
    internal static T ResolveFromFormat<T>(Format format, Func<Format, T> getFunc)
    {
        if (format == null)
            return default(T);
        return getFunc(format);
    }

    /// <summary>
    /// Marks the format as modified, then recomputes against the new fallback. The own format stays
    /// the one given at construction.
    /// </summary>
    internal void ApplyFormat(Format formatTabelurCourant)
    {
        formatModified = true;
        GetResult(formatTabelurCourant);
    }

    #endregion ResultEnglob

    /// <summary>
    /// Strikethrough is added first and underline second, each through a LINQ union into a new
    /// collection. Both flags true yields both decorations; both false leaves the emptied
    /// collection.
    /// </summary>
    private void AjouterCarateristiqueAuTexte()
    {
        // Clearing first means that a flag switched off drops its decoration instead of keeping
        // it.
        textDecorations.Clear();
        if (isBarre)
        {
            textDecorations = new TextDecorationCollection(textDecorations.Union(TextDecorations.Strikethrough));
        }

        if (isSouligne)
        {
            textDecorations = new TextDecorationCollection(textDecorations.Union(TextDecorations.Underline));
        }
    }

    /// <summary>
    /// Builds the undo entry on the format this instance was created with.
    /// </summary>
    internal UndoRedoBase CreateUndoRedo()
    {
        return CreateUndoRedoFor(format);
    }

    /// <summary>
    /// The parameter shadows the field, so the entry uses whichever Format the caller passes, not
    /// necessarily the region's own.
    /// </summary>
    internal UndoRedoBase CreateUndoRedoFor(Format format)
    {
        return new FormatUndoRedo(this, format);
    }
}
