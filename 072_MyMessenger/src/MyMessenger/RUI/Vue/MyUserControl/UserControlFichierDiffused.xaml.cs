/*
 * User control for diffused files. It exposes a bindable flag for showing the file-add area and
 * refuses a drop unless every dropped file has a recognised document type and the control is bound
 * to a local-network diffusion model.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using GalroVik.RUI.Vue.Resources;
using MyKernel.RUI.Vue.Interface;

namespace MyMessenger.RUI.Vue.MyUserControl;

/// <summary>
/// Description de UserControlFichierDiffused.
/// </summary>
public sealed partial class UserControlFichierDiffused : UserControl
{
    /// <summary>
    /// This must be declared before the property below, because static fields initialise in order
    /// and Register would otherwise get null.
    /// </summary>
    private static readonly string _vmProperty = ReflexionHelper<UserControlFichierDiffused>.GetNomMembreSansAjout(x => x.IsAfficherZoneAjoutFichier);
    /// <summary>
    /// The flag defaults to false, so the add area starts hidden.
    /// </summary>
    public static readonly DependencyProperty IsAfficherZoneAjoutFichierProperty = DependencyProperty.Register(_vmProperty, typeof(bool), typeof(UserControlFichierDiffused), new UIPropertyMetadata(false));

    public UserControlFichierDiffused()
    {
        InitializeComponent();
        DataContextChanged += UserControlFichierDiffused_DataContextChanged;
    }

    /// <summary>
    /// The cast throws if DataContext is some other non-null type.
    /// </summary>
    private VueModele.DiffusionReseauLocalVM? DataContextLoc => (VueModele.DiffusionReseauLocalVM?)DataContext;

    public bool IsAfficherZoneAjoutFichier
    {
        get => (bool)GetValue(IsAfficherZoneAjoutFichierProperty);
        set => SetValue(IsAfficherZoneAjoutFichierProperty, value);
    }

    private void UserControlFichierDiffused_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
    }
    private void dataGridListeFichier_Drop(object sender, DragEventArgs e)
    {
        bool test = false;
        if (DataContextLoc != null && e.Data.GetDataPresent(DataFormats.FileDrop, true))
        {
            string[] fileNames = (string[]) e.Data.GetData(DataFormats.FileDrop, true);
            // An empty file list passes, since All on no items is true. A single file whose type
            // lookup returns null rejects the whole drop.
            test = fileNames.ToList().All(x => FichierHelper.GetTypeDocumentFichier(x) != null);
        }
        // A refused drop is marked handled with no effect. An accepted drop is left unhandled for
        // other handlers.
        if(!test)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
    }
}
