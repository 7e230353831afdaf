/*
 * Code-behind for a journal view built around a DataGrid, with dependency properties the markup
 * binds to for title, colours, buttons and an optional Etl column. Only the Etl flag acts from
 * code: its change callback inserts or removes a column declared in the markup. The constructor
 * runs InitializeComponent first, so those named elements exist before any change can arrive.
 * Double-clicking a row toggles its details area.
 */
#region Using Directives

using MyCore.FW.Helper;
using GalroVik.RUI.Vue.Resources;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

#endregion

namespace MyKernel.RUI.Vue.UserControls;

public sealed partial class UserControlJournal : UserControl
{
    #region Public properties

    /// <summary>
    /// The registered name comes from ReflexionHelper applied to the property lambda rather than
    /// from a string literal, as for every property in this class.
    /// </summary>
    public static readonly DependencyProperty IsAfficherBoutonViderProperty =
        DependencyProperty.Register(ReflexionHelper<UserControlJournal>.GetNomMembreSansAjout(w => w.IsAfficherBoutonVider),
            typeof(bool), typeof(UserControlJournal), new UIPropertyMetadata(false));

    public bool IsAfficherBoutonVider
    {
        get => (bool)GetValue(IsAfficherBoutonViderProperty);
        set => SetValue(IsAfficherBoutonViderProperty, value);
    }

    public static readonly DependencyProperty TitreDetailProperty =
        DependencyProperty.Register(ReflexionHelper<UserControlJournal>.GetNomMembreSansAjout(w => w.TitreDetail),
            typeof(string), typeof(UserControlJournal), new UIPropertyMetadata(null));

    public string TitreDetail
    {
        get => (string)GetValue(TitreDetailProperty);
        set => SetValue(TitreDetailProperty, value);
    }

    /// <summary>
    /// CouleurEntetes and CouleurBoutons both default to the same Couleurs.Gris32Foreground brush.
    /// </summary>
    public static readonly DependencyProperty CouleurEntetesProperty =
        DependencyProperty.Register(ReflexionHelper<UserControlJournal>.GetNomMembreSansAjout(w => w.CouleurEntetes),
            typeof(Brush), typeof(UserControlJournal), new UIPropertyMetadata(Couleurs.Gris32Foreground));

    public Brush CouleurEntetes
    {
        get => (Brush)GetValue(CouleurEntetesProperty);
        set => SetValue(CouleurEntetesProperty, value);
    }

    public static readonly DependencyProperty CouleurBoutonsProperty =
        DependencyProperty.Register(ReflexionHelper<UserControlJournal>.GetNomMembreSansAjout(w => w.CouleurBoutons),
            typeof(Brush), typeof(UserControlJournal), new UIPropertyMetadata(Couleurs.Gris32Foreground));

    public Brush CouleurBoutons
    {
        get => (Brush)GetValue(CouleurBoutonsProperty);
        set => SetValue(CouleurBoutonsProperty, value);
    }

    /// <summary>
    /// WPF raises the callback only when the effective value changes, so while it stays at the
    /// default true the grid keeps the columns its markup declares.
    /// </summary>
    public static readonly DependencyProperty IsAfficherColonneEtlProperty =
        DependencyProperty.Register(ReflexionHelper<UserControlJournal>.GetNomMembreSansAjout(w => w.IsAfficherColonneEtl),
            typeof(bool), typeof(UserControlJournal), new UIPropertyMetadata(true, OnIsAfficherColonneEtlChanged));

    private static void OnIsAfficherColonneEtlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // A non-bool value or a sender of another type is ignored without throwing.
        if (e.NewValue is not bool isAfficherColonneEtl) return;
        if ((d as UserControlJournal) is not UserControlJournal user) return;
        AppliquerColonneEtl(isAfficherColonneEtl, user);
    }

    /// <summary>
    /// The Contains checks make repeated calls harmless. On show, EtlColumn takes PreviousColumn's
    /// current index and pushes it right: PreviousColumn at 3 puts EtlColumn at 3 and
    /// PreviousColumn at 4. PreviousColumn must be in the grid, or IndexOf returns -1 and Insert
    /// throws.
    /// </summary>
    private static void AppliquerColonneEtl(bool isAfficher, UserControlJournal user)
    {
        if (isAfficher)
        {
            if (!user.JournalGrid.Columns.Contains(user.EtlColumn))
                user.JournalGrid.Columns.Insert(user.JournalGrid.Columns.IndexOf(user.PreviousColumn), user.EtlColumn);
        }
        else
        {
            if (user.JournalGrid.Columns.Contains(user.EtlColumn))
                user.JournalGrid.Columns.Remove(user.EtlColumn);
        }
    }

    public bool IsAfficherColonneEtl
    {
        get => (bool)GetValue(IsAfficherColonneEtlProperty);
        set => SetValue(IsAfficherColonneEtlProperty, value);
    }

    public static readonly DependencyProperty IsTitreVisibleProperty =
        DependencyProperty.Register(ReflexionHelper<UserControlJournal>.GetNomMembreSansAjout(w => w.IsTitreVisible),
            typeof(bool), typeof(UserControlJournal), new UIPropertyMetadata(true));

    public bool IsTitreVisible
    {
        get => (bool)GetValue(IsTitreVisibleProperty);
        set => SetValue(IsTitreVisibleProperty, value);
    }

    #endregion Public properties

    public UserControlJournal()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The direct cast requires the handler to be attached to DataGridRow instances; only Visible
    /// collapses, while Collapsed or Hidden both become Visible.
    /// </summary>
    private void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        var row = (DataGridRow)sender;

        if (row.DetailsVisibility == Visibility.Visible)
            row.DetailsVisibility = Visibility.Collapsed;
        else
            row.DetailsVisibility = Visibility.Visible;
    }
}
