/*
 * Circular pictogram button whose pictogram colour and outline follow its background brush, and
 * whose pictogram shows while the mouse is over it. Once the template is applied, mouse enter and
 * leave toggle IsPictogramVisible, a size change rescales PictoSize, and each Background change,
 * including one made through ChangeFond, recolours the pictogram and border through
 * OnPropertyChanged. IsActif pins the pictogram visible: its callback copies the new value into
 * IsPictogramVisible, and the leave handler keeps it shown while IsActif is true. PreventClick
 * swallows left button presses and releases before the base button sees them.
 */
#region Imports

using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Resources;
using static System.Math;

#endregion

namespace GalroVik.RUI.Composant;

/// <summary>
///     Bouton circulaire avec icône centrale
/// </summary>
public sealed class MyIconCircleButton : ButtonPicto
{
    public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register("FillColor",
        typeof(Brush), typeof(MyIconCircleButton), new PropertyMetadata(null));

    public static readonly DependencyProperty PreventClickProperty = DependencyProperty.Register(nameof(PreventClick),
        typeof(bool), typeof(MyIconCircleButton), new PropertyMetadata(false));

    private static readonly string nomIsAvecZoom =
        MyCore.FW.Helper.ReflexionHelper<MyIconCircleButton>.GetNomMembreSansAjout<bool>(x => x.IsAvecZoom);

    public static readonly DependencyProperty IsAvecZoomProperty = DependencyProperty.Register(nomIsAvecZoom,
        typeof(bool), typeof(MyIconCircleButton),
        new PropertyMetadata(true));

    private static readonly string nomPictoSize =
        MyCore.FW.Helper.ReflexionHelper<MyIconCircleButton>.GetNomMembreSansAjout<double>(x => x.PictoSize);

    public static readonly DependencyProperty PictoSizeProperty = DependencyProperty.Register(nomPictoSize,
        typeof(double), typeof(MyIconCircleButton),
        new UIPropertyMetadata(25.0));

    /// <summary>
    /// The callback mirrors IsActif into IsPictogramVisible, so clearing IsActif also hides the
    /// pictogram even while the mouse is still over the button.
    /// </summary>
    public static readonly DependencyProperty IsActifProperty = DependencyProperty.Register("IsActif", typeof(bool),
        typeof(MyIconCircleButton),
        new PropertyMetadata(false, IsActifChanged));

    public static readonly DependencyProperty IsContourCircleIconBackgroundProperty =
        DependencyProperty.Register(nameof(IsContourCircleIconBackground), typeof(bool), typeof(MyIconCircleButton),
            new PropertyMetadata(false));

    private static readonly string nomIsPictogramVisible =
        MyCore.FW.Helper.ReflexionHelper<MyIconCircleButton>.GetNomMembreSansAjout<bool>(x => x.IsPictogramVisible);

    public static readonly DependencyProperty IsPictogramVisibleProperty =
        DependencyProperty.Register(nomIsPictogramVisible, typeof(bool),
            typeof(MyIconCircleButton), new PropertyMetadata(false));

    /// <summary>
    ///     Charger en static le constructeur
    /// </summary>
    static MyIconCircleButton()
    {
        // Makes the control look up a default style keyed by its own type instead of the base
        // class style.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(MyIconCircleButton),
            new FrameworkPropertyMetadata(typeof(MyIconCircleButton)));
    }

    /// <summary>
    /// Colours are read once per instance from the palette; ChangementCouleur builds fresh brushes
    /// from them on every recolour.
    /// </summary>
    private readonly Color blanc = Couleurs.BlancPur.Color;
    private readonly Color gris = Couleurs.Gris32Foreground.Color;

    public MyIconCircleButton()
    {
    }

    #region Overrides of ButtonPicto

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        MouseEnter += Visible;
        MouseLeave += Cache;
        SizeChanged += ChangementCouleur;

        // Colours the pictogram once from whatever Background is current when the template is
        // applied.
        ChangementCouleur();
    }
    #endregion

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        // When PreventClick is true the base handler is skipped, so the press never starts a
        // click; the release override below does the same.
        if (!PreventClick)
        {
            base.OnMouseLeftButtonDown(e);
        }
    }

    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        if (!PreventClick)
        {
            base.OnMouseLeftButtonUp(e);
        }
    }

    public Brush FillColor
    {
        get => (Brush)GetValue(FillColorProperty);
        set => SetValue(FillColorProperty, value);
    }

    public bool PreventClick
    {
        get => (bool)GetValue(PreventClickProperty);
        set => SetValue(PreventClickProperty, value);
    }

    /// <summary>
    ///     Avec zoom on hover
    /// </summary>
    public bool IsAvecZoom
    {
        get => (bool)GetValue(IsAvecZoomProperty);
        set => SetValue(IsAvecZoomProperty, value);
    }

    public double PictoSize
    {
        get => (double)GetValue(PictoSizeProperty);
        set => SetValue(PictoSizeProperty, value);
    }

    /// <summary>
    ///     Propriété pour savoir si l'élément est actif afin de ne pas changer les
    ///     couleurs lors du survol de la souris
    /// </summary>
    public bool IsActif
    {
        get => (bool)GetValue(IsActifProperty);
        set => SetValue(IsActifProperty, value);
    }

    /// <summary>
    ///     Contour de l'icone (cercle)
    /// </summary>
    public bool IsContourCircleIconBackground
    {
        get => (bool)GetValue(IsContourCircleIconBackgroundProperty);
        set => SetValue(IsContourCircleIconBackgroundProperty, value);
    }

    private static void IsActifChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((MyIconCircleButton)d).IsPictogramVisible = (bool)e.NewValue;
    }

    #region IsPictogramVisible

    public bool IsPictogramVisible
    {
        get => (bool)GetValue(IsPictogramVisibleProperty);
        set => SetValue(IsPictogramVisibleProperty, value);
    }

    #endregion

    #region Desactiver

    #region Comportement

    private void Visible(object sender, RoutedEventArgs e)
    {
        IsPictogramVisible = true;
    }

    private void Cache(object sender, RoutedEventArgs e)
    {
        // An active button keeps its pictogram shown after the mouse leaves.
        if (!IsActif)
        {
            IsPictogramVisible = false;
        }
    }

    #endregion
    #region Coleur Fond

    /// <summary>
    ///     Changement de l'arrière plan
    /// </summary>
    internal void ChangeFond(Color e)
    {
        Background = new SolidColorBrush(e);
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // Only Background triggers a recolour; IsContourCircleIconBackground is read at that
        // moment, not watched for changes.
        if (e.Property == BackgroundProperty)
        {
            ChangementCouleur();
        }
    }

    /// <summary>
    ///     Changement de couleur du picto selon la couleur de fond
    /// </summary>
    private void ChangementCouleur()
    {
        // Gradient or image brushes have no single colour to test, so the current pictogram and
        // border brushes are kept.
        if (Background is not SolidColorBrush back)
        {
            return;
        }

        // A white background gets a grey pictogram and a grey border, and the method returns
        // before the contour option is consulted.
        if (CouleursHelper.IsCouleurBlanche(back.Color))
        {
            PictoForeground = new SolidColorBrush(gris);
            BorderBrush = new SolidColorBrush(gris);
            return;
        }

        // For any other colour, the helper's darkness test with the threshold 240 picks a white
        // pictogram on dark backgrounds and grey otherwise.
        if (CouleursHelper.IsCouleurSombre(CouleursHelper.ToDrawingColor(back.Color), 240d))
        {
            PictoForeground = new SolidColorBrush(blanc);
        }
        else
        {
            PictoForeground = new SolidColorBrush(gris);
        }

        // With the contour option the border is white; otherwise it reuses the background brush
        // itself, so it blends into the fill.
        BorderBrush = IsContourCircleIconBackground ? new SolidColorBrush(blanc) : Background;
    }

    /// <summary>
    ///     Changement de la taille de l'ellipse
    /// </summary>
    private void ChangementCouleur(object sender, SizeChangedEventArgs e)
    {
        // Keeps the pictogram at 35% of the smaller side: an 80 by 60 button gives Min(28, 21) =
        // 21. This overload handles SizeChanged and changes no colour.
        PictoSize = Min(ActualWidth * 0.35, ActualHeight * 0.35);
    }

    #endregion

    #endregion
}
