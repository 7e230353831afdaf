/*
 * Code-behind for a list of items shown through a ListView named ItemsListView, shaped by
 * dependency properties the markup binds to: item height, drag-and-drop, action button colour, an
 * optional right-hand content template and an optional popup for the selected item. The base class
 * is declared only in the markup. Owners reach the inner list through the ListView property, and a
 * mouse-down reaching the control clears its selection.
 */
#region Using Directives

using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Resources;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace MyKernel.RUI.Vue.UserControls;

public sealed partial class UserControlListeTuiles
{
    #region Public properties

    /// <summary>
    /// Registered as int, so setting a double or other type throws; the default is 46.
    /// </summary>
    public static readonly DependencyProperty ItemsHeightProperty = DependencyProperty.Register(nameof(ItemsHeight),
        typeof(int), typeof(UserControlListeTuiles), new PropertyMetadata(46));

    public int ItemsHeight
    {
        get => (int)GetValue(ItemsHeightProperty);
        set => SetValue(ItemsHeightProperty, value);
    }

    public static readonly DependencyProperty AllowDragAndDropProperty = DependencyProperty.Register(nameof(AllowDragAndDrop),
        typeof(bool), typeof(UserControlListeTuiles), new PropertyMetadata(false));

    public bool AllowDragAndDrop
    {
        get => (bool)GetValue(AllowDragAndDropProperty);
        set => SetValue(AllowDragAndDropProperty, value);
    }

    /// <summary>
    /// Color here is System.Drawing.Color, the only imported namespace defining it, so the WPF
    /// colour from Couleurs.TelbeZaLight is converted once by CouleursHelper at type initialisation
    /// and that value is every instance's default.
    /// </summary>
    public static readonly DependencyProperty CouleurBoutonsDActionProperty = DependencyProperty.Register(nameof(CouleurBoutonsDAction),
        typeof(Color), typeof(UserControlListeTuiles), new PropertyMetadata(CouleursHelper.ToDrawingColor(Couleurs.TelbeZaLight.Color)));

    public Color CouleurBoutonsDAction
    {
        get => (Color)GetValue(CouleurBoutonsDActionProperty);
        set => SetValue(CouleurBoutonsDActionProperty, value);
    }

    /// <summary>
    /// No metadata is given, so this template, like SelectedItemPopupTemplate, defaults to null.
    /// </summary>
    public static readonly DependencyProperty TuileContentRightTemplateProperty = DependencyProperty.Register(
        nameof(TuileContentRightTemplate), typeof(DataTemplate), typeof(UserControlListeTuiles));

    public DataTemplate TuileContentRightTemplate
    {
        get => (DataTemplate)GetValue(TuileContentRightTemplateProperty);
        set => SetValue(TuileContentRightTemplateProperty, value);
    }

    public static readonly DependencyProperty IsTuileContentRightEnabledProperty = DependencyProperty.Register(
        nameof(IsTuileContentRightEnabled), typeof(bool), typeof(UserControlListeTuiles), new PropertyMetadata(false));

    public bool IsTuileContentRightEnabled
    {
        get => (bool)GetValue(IsTuileContentRightEnabledProperty);
        set => SetValue(IsTuileContentRightEnabledProperty, value);
    }

    public static readonly DependencyProperty SelectedItemPopupTemplateProperty = DependencyProperty.Register(
        nameof(SelectedItemPopupTemplate), typeof(DataTemplate), typeof(UserControlListeTuiles));

    public DataTemplate SelectedItemPopupTemplate
    {
        get => (DataTemplate)GetValue(SelectedItemPopupTemplateProperty);
        set => SetValue(SelectedItemPopupTemplateProperty, value);
    }

    public static readonly DependencyProperty IsItemPopupEnabledProperty = DependencyProperty.Register(nameof(IsItemPopupEnabled),
        typeof(bool), typeof(UserControlListeTuiles), new PropertyMetadata(false));

    public bool IsItemPopupEnabled
    {
        get => (bool)GetValue(IsItemPopupEnabledProperty);
        set => SetValue(IsItemPopupEnabledProperty, value);
    }

    /// <summary>
    /// Exposes the markup's named ListView so owners can reach its items and selection directly.
    /// </summary>
    public ListView ListView => ItemsListView;

    #endregion

    public UserControlListeTuiles()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Both parameters are unused; any mouse-down reaching this handler clears the ListView
    /// selection.
    /// </summary>
    private void UserControl_MouseDown(object? sender, MouseButtonEventArgs? e)
    {
        ItemsListView.UnselectAll();
    }
}
