/*
 * Shared, ready-made converter instances exposed as static fields, so views can reference one
 * instance instead of creating their own. Several types appear more than once with different
 * constructor arguments or property values, giving named variants of one converter. Fields are
 * initialized once, in declaration order, when the class is first used; the two that need method
 * calls to configure are built by the private factory methods at the end.
 */
using System.Collections.Generic;
using System.Windows;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.RUI.Vue.Converters;
using MyTranslation.FW;
using GalroVik.RUI.Vue.Resources;
using GalroVik.RUI.Vue.Converters;

namespace MyKernel.RUI.Vue.Resources;

public static partial class Converters
{
    public static readonly ConverterBold ConverterBold = new();

    public static readonly ConverterColorToHexa ConverterColorToHexa = new();

    public static readonly ConverterColumnWidth ConverterColumnWidth = new();

    public static readonly ConverterCouleurModele ConverterCouleurModele = new();

    /// <summary>
    /// The three colours are passed by position; this instance and the next differ only in the
    /// first one, Gris32Foreground in place of VertSuccesAdministrator.
    /// </summary>
    public static readonly ConverterCouleurResultatETL ConverterCouleurResultatETLPrincipal = new(Couleurs.VertSuccesAdministrator, Couleurs.RougeErreurAdministrator,
        Couleurs.OrangeAlerteAdministrator);

    public static readonly ConverterCouleurResultatETL ConverterCouleurResultatETLPrincipalSansSuccess = new(Couleurs.Gris32Foreground, Couleurs.RougeErreurAdministrator, Couleurs.OrangeAlerteAdministrator);

    /// <summary>
    /// A third colour set for the same type, named to pair with
    /// ConverterPictoResultatETLProgrammation.
    /// </summary>
    public static readonly ConverterCouleurResultatETL ConverterCouleurResultatETLProgrammation = new(Couleurs.VertProgressBar, Couleurs.RougeWarning, Couleurs.Gris32Foreground);

    /// <summary>
    /// Takes three pictogram names as strings; the Programmation instance below supplies a
    /// different trio.
    /// </summary>
    public static readonly ConverterPictoResultatETL ConverterPictoResultatETLPrincipal = new("CheckCircle", "CloseCircle", "Plus");

    public static readonly ConverterPictoResultatETL ConverterPictoResultatETLProgrammation = new("Success", "Warning16", "ClockCircle16");

    public static readonly ConverterTaillePictoResultatETL ConverterTaillePictoResultatETL = new();

    public static readonly ConverterFontStyleResultatETL ConverterFontStyleResultatETL = new();

    public static readonly ConverterCouleurLibelleResultatETL ConverterCouleurLibelleResultatETL = new();

    public static readonly ConverterEnumLanguePourFormuleToString ConverterEnumLanguePourFormuleToString = new();

    public static readonly ConverterBoolToInt ConverterBoolToInt = new();

    /// <summary>
    /// Same type as ConverterBoolToInt, with only FalseValeur changed to 80; every other setting
    /// keeps the type's own default.
    /// </summary>
    public static readonly ConverterBoolToInt ConverterBoolToInt80 = new()
    {
        FalseValeur = 80
    };

    public static readonly ConverterTypeChampToSolidColorBrush ConverterTypeChampToSolidColorBrush = new();

    public static readonly ConverterQualifChampToBrush ConverterQualifChampToBrush = new();

    public static readonly ConverterTypeChampToPicto ConverterTypeChampToPicto = new();

    public static readonly ConverterNullToVisibility ConverterNullToVisibility = new();

    /// <summary>
    /// The three NullToVisibility instances build on each other: the plain one keeps defaults, this
    /// one turns on IsNullInvisible, and the next adds InvisibleIsCollapse false on top of that.
    /// </summary>
    public static readonly ConverterNullToVisibility ConverterNullToVisibilityNullNestPasVisible = new()
    {
        IsNullInvisible = true
    };

    public static readonly ConverterNullToVisibility ConverterNullToVisibilityNullNestPasVisibleHidden = new()
    {
        IsNullInvisible = true,
        InvisibleIsCollapse = false
    };

    public static readonly ConverterOpacity ConverterOpacity = new();

    public static readonly ConverterOpacity ConverterOpacityInverted = new()
    {
        IsInverted = true
    };

    /// <summary>
    /// Only OpacityMin differs, set to 0.3; IsInverted stays at its default here.
    /// </summary>
    public static readonly ConverterOpacity ConverterOpacity3 = new()
    {
	    OpacityMin = 0.3
    };

    public static readonly ConverterParametreOrNull ConverterParametreOrNull = new();

    public static readonly ConverterParametreOrNull ConverterParametreOrNullInversed = new()
    {
	    IsInverser = true
    };

    public static readonly ConverterToolTip ConverterToolTip = new();

    /// <summary>
    /// ConverterIsNull and ConverterNotNull are one type told apart only by IsInverse; the second
    /// sets false explicitly, so it does not rely on the type's default.
    /// </summary>
    public static readonly ConverterNotNull ConverterIsNull = new()
    {
        IsInverse = true
    };

    public static readonly ConverterNotNull ConverterNotNull = new()
    {
        IsInverse = false
    };

    public static readonly ConverterTypeEquality ConverterTypeEquality = new();

    public static readonly ConverterIdentity ConverterIdentity = new();

    /// <summary>
    /// The dictionary passed in holds a single entry, mapping -1 to "_"; no other key is supplied.
    /// </summary>
    public static readonly ConverterIntToString ConverterIntToStringMoinsUneIndefini = new(new Dictionary<int, string>
    {
        [-1] = "_"
    });

    public static readonly ConverterEquality ConverterEquality = new();

    /// <summary>
    /// Built through a factory method because inversion is set by calling SetInverted, which an
    /// object initializer cannot do.
    /// </summary>
    public static readonly ConverterEquality ConverterEqualityInverted = CreerConverterEqualityInverted();

    public static readonly ConverterEqualityVisibility ConverterEqualityVisibility = new();

    /// <summary>
    /// The four EqualityVisibility instances cover the combinations of IsNonEquality and
    /// NonVisibleVisibility: the default, Hidden only, non-equality only, and both.
    /// </summary>
    public static readonly ConverterEqualityVisibility ConverterEqualityVisibilityHidden = new()
    {
        NonVisibleVisibility = Visibility.Hidden
    };

    public static readonly ConverterEqualityVisibility ConverterEqualityNonVisibility = new()
    {
        IsNonEquality = true
    };

    public static readonly ConverterEqualityVisibility ConverterEqualityNonVisibilityHidden = new()
    {
        IsNonEquality = true,
        NonVisibleVisibility = Visibility.Hidden
    };

    public static readonly ConverterHeigthExpander ConverterHeigthExpander = new();

    public static readonly ConverterImageModele ConverterImageModele = new();

    public static readonly ConverterOppose ConverterOppose = new();

    public static readonly ConverterMediaDrawingColor ConverterMediaDrawingColor = new();

    public static readonly ConverterOffset ConverterOffsetHorizontal = new()
    {
        IsVertical = false
    };

    public static readonly ConverterOffset ConverterOffsetVertical = new()
    {
        IsVertical = true
    };

    public static readonly ConverterTimeSpan ConverterTimeSpanVide = new();

    /// <summary>
    /// Traduction.rs_TempsTotal is read once, when these static fields are initialized, and that
    /// value stays in Texte from then on.
    /// </summary>
    public static readonly ConverterTimeSpan ConverterTimeSpanTempsTotal = new()
    {
        Texte = Traduction.rs_TempsTotal
    };

    public static readonly ConverterToolTipEtatETL ConverterToolTipEtatETL = new();

    public static readonly ConverterStringListToString ConverterStringListToString = new();

    public static readonly ConverterRangGridViewColumnToThickness ConverterRangGridViewColumnToThickness = new();

    public static readonly ConverterSuperieurA ConverterSuperieurA = new();

    /// <summary>
    /// Its factory calls both SetUpperBoundInclusive(true) and SetLowerBoundInclusive(true);
    /// ConverterSuperieurA just above keeps the type's defaults.
    /// </summary>
    public static readonly ConverterSuperieurA ConverterSuperieurAIsInferieurOuEgal = CreerConverterSuperieurAIsInferieurOuEgal();

    /// <summary>
    /// The ProgressionEtl and DateTime converters each come in two instances that differ only in
    /// the bool passed to the constructor, false for the first name and true for the suffixed one.
    /// </summary>
    public static readonly ConverterProgressionEtlToSolidColorBrush ConverterProgressionEtlToSolidColorBrush = new(false);

    public static readonly ConverterProgressionEtlToSolidColorBrush ConverterProgressionEtlToSolidColorBrushInconnuBlanc = new(true);

    public static readonly ConverterDateTimeToCurrentCultureString ConverterDateTimeToCurrentCultureString = new(false);

    public static readonly ConverterDateTimeToCurrentCultureString ConverterDateTimeToCurrentCultureStringAvecHeure = new(true);

    public static readonly ConverterIndexAffiched ConverterIndexAffiched = new();

    public static readonly ConverterTimeSpanToDateTime ConverterTimeSpanToDateTime = new();

    public static readonly ConverterFichierFTPToPicto ConverterFichierFTPToPicto = new();

    public static readonly ConverterToolTipAccesPublic ConverterToolTipAccesPublic = new();

    public static readonly ConverterTimeSpanEnString ConverterTimeSpanEnString = new();

    public static readonly ConverterVisibilityToBool ConverterVisibilityToBool = new();

    public static readonly ConverterStringToPictogramme ConverterStringToPictogramme = new();

    public static readonly ConverterDictionaryToObjectProperty ConverterDictionaryToObjectProperty = new();

    /// <summary>
    /// Runs during type initialization, before ConverterEqualityInverted can be read by any caller.
    /// </summary>
    private static ConverterEquality CreerConverterEqualityInverted()
    {
        ConverterEquality converter = new();
        converter.SetInverted(true);
        return converter;
    }

    private static ConverterSuperieurA CreerConverterSuperieurAIsInferieurOuEgal()
    {
        ConverterSuperieurA converter = new();
        converter.SetUpperBoundInclusive(true);
        converter.SetLowerBoundInclusive(true);
        return converter;
    }
}
