/*
 * User control with no logic of its own: the constructor only loads its XAML, so everything it
 * shows is defined in its markup.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using MyCore.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;

namespace App.Views;

/// <summary>
/// Logique d'interaction pour ProgressPanel.xaml
/// </summary>
internal sealed partial class ProgressPanel : System.Windows.Controls.UserControl
{
    #region Ctor
    public ProgressPanel()
    {
        this.InitializeComponent();
    }
    #endregion
}
