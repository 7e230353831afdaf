/*
 * Declares a WPF control that only holds formatting state for a grid cell and exposes it through
 * dependency properties: a text, two merge flags for the first row and first column, six border
 * thicknesses, background, border and text colours, four font-style flags and a rotation. Each
 * property is registered under a name kept in a static field computed by ReflexionHelper, and each
 * CLR property is a thin GetValue/SetValue wrapper over that registration. No change callback,
 * coercion or validation is registered, so every value is simply stored and announced by the
 * property system. The single computed member combines the two merge flags.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Baml2006;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Xaml;
using MyCore.FW.Helper;
using MyTableur.FW.FW.MyEnum;

namespace MyBuilder.RUI.Vue.Composants;

/// <summary>
/// Sealed, with an empty constructor region and no instance fields: all state lives in the
/// dependency property store inherited from DependencyObject. It overrides no rendering, so its
/// appearance depends on the template applied to the Control.
/// </summary>
public sealed class QuadrillageFormat : Control
{
    #region Propriétés d'instance

    #region Propriétés de dépendance

    /// <summary>
    /// Static field initializers run in textual order, so each name field must stay above the
    /// Register call that reads it; moved below, it would still be null when Register runs and the
    /// type initializer would throw. The name is derived by ReflexionHelper from a lambda over the
    /// wrapper property, not from a literal.
    /// </summary>
    private static readonly String _TextPropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.Text);

    /// <summary>
    /// The default is String.Empty, not null, so a control whose Text is never set reads back an
    /// empty string; null can still be assigned explicitly.
    /// </summary>
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(_TextPropertyName, typeof(String),
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(String.Empty));

    /// <summary>
    /// XAML and bindings call GetValue and SetValue on TextProperty directly instead of this
    /// wrapper, so logic added inside the accessors would be skipped on those paths; the same holds
    /// for every wrapper below.
    /// </summary>
    public String Text
    {
        // The cast cannot fail for a stored value because the property was registered as String;
        // SetValue refuses a value of the wrong type before it is stored.
        get => (String)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    private static readonly String _IsFusionPremiereLignePropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.IsFusionPremiereLigne);

    /// <summary>
    /// Both merge flags default to false, so a new control is unmerged; they are independent and
    /// can both be true at once.
    /// </summary>
    public static readonly DependencyProperty IsFusionPremiereLigneProperty = DependencyProperty.Register(_IsFusionPremiereLignePropertyName, typeof(Boolean),
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(false));

    public Boolean IsFusionPremiereLigne
    {
        get => (Boolean)GetValue(IsFusionPremiereLigneProperty);
        set => SetValue(IsFusionPremiereLigneProperty, value);
    }

    private static readonly String _IsFusionPremiereColonnePropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.IsFusionPremiereColonne);

    public static readonly DependencyProperty IsFusionPremiereColonneProperty = DependencyProperty.Register(_IsFusionPremiereColonnePropertyName, typeof(Boolean),
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(false));

    public Boolean IsFusionPremiereColonne
    {
        get => (Boolean)GetValue(IsFusionPremiereColonneProperty);
        set => SetValue(IsFusionPremiereColonneProperty, value);
    }

    private static readonly String _BordureHautPropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.BordureHaut);

    /// <summary>
    /// Each of the six edges (four outer, two inner) has its own thickness. All six default to
    /// AucuneBordure, so a fresh control shows no border until one is set.
    /// </summary>
    public static readonly DependencyProperty BordureHautProperty = DependencyProperty.Register(_BordureHautPropertyName, typeof(EnumEpaisseurBordure),
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(EnumEpaisseurBordure.AucuneBordure));

    public EnumEpaisseurBordure BordureHaut
    {
        get => (EnumEpaisseurBordure)GetValue(BordureHautProperty);
        set => SetValue(BordureHautProperty, value);
    }

    private static readonly String _BordureInterneHorizontalePropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.BordureInterneHorizontale);

    public static readonly DependencyProperty BordureInterneHorizontaleProperty = DependencyProperty.Register(_BordureInterneHorizontalePropertyName, typeof(EnumEpaisseurBordure),
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(EnumEpaisseurBordure.AucuneBordure));

    public EnumEpaisseurBordure BordureInterneHorizontale
    {
        get => (EnumEpaisseurBordure)GetValue(BordureInterneHorizontaleProperty);
        set => SetValue(BordureInterneHorizontaleProperty, value);
    }

    private static readonly String _BordureBasPropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.BordureBas);

    public static readonly DependencyProperty BordureBasProperty = DependencyProperty.Register(_BordureBasPropertyName, typeof(EnumEpaisseurBordure),
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(EnumEpaisseurBordure.AucuneBordure));

    public EnumEpaisseurBordure BordureBas
    {
        get => (EnumEpaisseurBordure)GetValue(BordureBasProperty);
        set => SetValue(BordureBasProperty, value);
    }

    private static readonly String _BordureGauchePropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.BordureGauche);

    public static readonly DependencyProperty BordureGaucheProperty = DependencyProperty.Register(_BordureGauchePropertyName, typeof(EnumEpaisseurBordure),
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(EnumEpaisseurBordure.AucuneBordure));

    public EnumEpaisseurBordure BordureGauche
    {
        get => (EnumEpaisseurBordure)GetValue(BordureGaucheProperty);
        set => SetValue(BordureGaucheProperty, value);
    }

    private static readonly String _BordureInterneVerticalePropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.BordureInterneVerticale);

    public static readonly DependencyProperty BordureInterneVerticaleProperty = DependencyProperty.Register(_BordureInterneVerticalePropertyName, typeof(EnumEpaisseurBordure),
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(EnumEpaisseurBordure.AucuneBordure));

    public EnumEpaisseurBordure BordureInterneVerticale
    {
        get => (EnumEpaisseurBordure)GetValue(BordureInterneVerticaleProperty);
        set => SetValue(BordureInterneVerticaleProperty, value);
    }

    private static readonly String _BordureDroitePropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.BordureDroite);

    public static readonly DependencyProperty BordureDroiteProperty = DependencyProperty.Register(_BordureDroitePropertyName, typeof(EnumEpaisseurBordure),
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(EnumEpaisseurBordure.AucuneBordure));

    public EnumEpaisseurBordure BordureDroite
    {
        get => (EnumEpaisseurBordure)GetValue(BordureDroiteProperty);
        set => SetValue(BordureDroiteProperty, value);
    }

    private static readonly String _BackColorPropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.BackColor);

    /// <summary>
    /// Colours are stored as Color structs, not brushes; the defaults are a white background, a
    /// black border and black text, and a consumer that needs a Brush must build one from them.
    /// </summary>
    public static readonly DependencyProperty BackColorProperty = DependencyProperty.Register(_BackColorPropertyName, typeof(Color),
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(Colors.White));

    public Color BackColor
    {
        get => (Color)GetValue(BackColorProperty);
        set => SetValue(BackColorProperty, value);
    }

    private static readonly String _BorderColorPropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.BorderColor);

    public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register(_BorderColorPropertyName, typeof(Color),
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(Colors.Black));

    public Color BorderColor
    {
        get => (Color)GetValue(BorderColorProperty);
        set => SetValue(BorderColorProperty, value);
    }

    private static readonly String _ForeColorPropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.ForeColor);

    public static readonly DependencyProperty ForeColorProperty = DependencyProperty.Register(_ForeColorPropertyName, typeof(Color),
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(Colors.Black));

    public Color ForeColor
    {
        get => (Color)GetValue(ForeColorProperty);
        set => SetValue(ForeColorProperty, value);
    }

    private static readonly String _IsBoldPropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.IsBold);

    /// <summary>
    /// IsBold, IsItalic, IsSouligne and IsBarre all default to false and are independent, so any
    /// combination of them, including all four, can be set.
    /// </summary>
    public static readonly DependencyProperty IsBoldProperty = DependencyProperty.Register(_IsBoldPropertyName, typeof(Boolean),
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(defaultValue: false));

    public Boolean IsBold
    {
        get => (Boolean)GetValue(IsBoldProperty);
        set => SetValue(IsBoldProperty, value);
    }

    private static readonly String _IsItalicPropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.IsItalic);

    public static readonly DependencyProperty IsItalicProperty = DependencyProperty.Register(_IsItalicPropertyName, typeof(Boolean),
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(defaultValue: false));

    public Boolean IsItalic
    {
        get => (Boolean)GetValue(IsItalicProperty);
        set => SetValue(IsItalicProperty, value);
    }

    private static readonly String _IsSoulignePropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.IsSouligne);

    public static readonly DependencyProperty IsSouligneProperty = DependencyProperty.Register(_IsSoulignePropertyName, typeof(Boolean), 
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(defaultValue: false));
        
    public Boolean IsSouligne
    {
        get => (Boolean)GetValue(IsSouligneProperty);
        set => SetValue(IsSouligneProperty, value);
    }

    private static readonly String _IsBarrePropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.IsBarre);

    public static readonly DependencyProperty IsBarreProperty = DependencyProperty.Register(_IsBarrePropertyName, typeof(Boolean), 
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(defaultValue: false));

    public Boolean IsBarre
    {
        get => (Boolean)GetValue(IsBarreProperty);
        set => SetValue(IsBarreProperty, value);
    }

    private static readonly String _RotationPropertyName = ReflexionHelper<QuadrillageFormat>.GetNomMembreSansAjout(q => q.Rotation);

    /// <summary>
    /// Rotation is a plain Int32 with default 0 and no validation callback, so negative values and
    /// very large ones are stored unchanged; the code fixes neither a unit nor a range.
    /// </summary>
    public static readonly DependencyProperty RotationProperty = DependencyProperty.Register(
        _RotationPropertyName, typeof(Int32),
        typeof(QuadrillageFormat),
        new UIPropertyMetadata(defaultValue: 0));

    public Int32 Rotation
    {
        get => (Int32)GetValue(RotationProperty);
        set => SetValue(RotationProperty, value);
    }

    #endregion

    #region Propriétés calculées

    /// <summary>
    /// True when at least one merge flag is set: IsFusionPremiereLigne = true with
    /// IsFusionPremiereColonne = false gives true, and both false gives false. It is an ordinary
    /// getter, not a dependency property, so it raises no change notification of its own when
    /// either flag changes; readers see only the value at the moment they read it.
    /// </summary>
    public Boolean IsFusion => IsFusionPremiereLigne || IsFusionPremiereColonne;

    #endregion

    #endregion

    #region Constructeur
    #endregion
}
