/*
 * Browser window that keeps its view model in a field and binds it on activation rather than in
 * the constructor.
 */
using GalroVik.RUI.Vue.Fenetres;
using System;

namespace App.Search;

/// <summary>
/// Logique d'interaction pour FormExplorateurUtilisateurs.xaml
/// </summary>
internal sealed partial class FileBrowserWindow : MyWindow
{
    #region Fields

    private readonly FichierOrigineEditVM _vueModele;

    #endregion Fields

    #region Constructeurs

    public FileBrowserWindow(FichierOrigineEditVM vueModele)
    {
        _vueModele = vueModele;
        InitializeComponent();
    }

    #endregion Constructeurs

    #region Propriétés

    public override string NomUniquePourSizeForm => "81A8D42D-9546-4B03-8F87-7C6177F4E7FA";

    #endregion Propriétés

    #region Methodes

    /// <summary>
    /// DataContext is set only while still null, so later activations keep the context already in
    /// place before the base class handles activation.
    /// </summary>
    protected override void OnActivated(EventArgs e)
    {
        if (DataContext == null)
        {
            DataContext = _vueModele;
        }
        base.OnActivated(e);
    }

    #endregion Methodes

}
