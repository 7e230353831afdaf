/*
 * Window for a journal view model: the constructor loads the XAML, then binds the given view model
 * as data context, and the window reports its own fixed identifier string.
 */
using MyKernel.RUI.VueModele;
using GalroVik.RUI.Vue.Fenetres;

namespace App.Search;

/// <summary>
/// Logique d'interaction pour FormDiffusion.xaml
/// </summary>
internal sealed partial class JournalWindow : MyWindow
{

    #region Constructeurs

    public JournalWindow(JournalOwnerGeneriqueDC vueModele)
    {
        InitializeComponent();
        DataContext = vueModele;
    }

    #endregion Constructeurs

    #region Propriétés

    public override string NomUniquePourSizeForm => "4FFACDB3-4495-4779-B242-A3ED37CED35A";

    #endregion Propriétés

}
