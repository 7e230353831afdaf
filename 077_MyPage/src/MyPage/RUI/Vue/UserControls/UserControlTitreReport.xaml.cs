/*
 * Code-behind for a WPF title control that exposes two bindable dependency properties and can
 * recolour its SyntaxColorationEditor element. A caller sets or binds FormatTitreVM, then passes a
 * palette to AppliquerStyleAuTitre, which uses the palette to resolve the colour stored on the
 * bound object and applies the result as the editor's foreground.
 */
using System.Windows;
using System.Windows.Controls;
using MyBuilder.BI.Classe.Report.Element.DescrReport;
using VelmeRex.BI.Classe.Theme.Operation;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Composants;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using MyPage.RUI.Vue.Pages._Page.Editions._ReportEditeur.Items;

namespace MyPage.RUI.Vue.UserControls;

/// <summary>
/// Logique d'interaction pour UserControlTitreReport.xaml
/// </summary>
public partial class UserControlTitreReport
{
    #region DependencyProperty

    /// <summary>
    /// Defaults to null, and AppliquerStyleAuTitre does nothing while it stays unset.
    /// </summary>
    public static readonly DependencyProperty FormatTitreVMProperty = DependencyProperty.Register(
        "FormatTitreVM", typeof(FormatTitreVM), typeof(UserControlTitreReport), new PropertyMetadata(null));

    public static readonly DependencyProperty FormuleLightDCProperty = DependencyProperty.Register(
        "FormuleLightDC", typeof(FormuleLightDC), typeof(UserControlTitreReport), new PropertyMetadata(null));

    #endregion

    #region Proprietes

    public FormatTitreVM FormatTitreVM
    {
        // Bindings and styles set the value through the dependency property system without calling
        // this wrapper, so logic added here would be skipped.
        get => (FormatTitreVM)GetValue(FormatTitreVMProperty);
        set => SetValue(FormatTitreVMProperty, value);
    }

    public FormuleLightDC FormuleLightDC
    {
        get => (FormuleLightDC)GetValue(FormuleLightDCProperty);
        set => SetValue(FormuleLightDCProperty, value);
    }
    #endregion

    #region Constructeurs

    public UserControlTitreReport()
        {
            InitializeComponent();
        }

    #endregion

    #region Methodes publiques

    /// <summary>
    /// Appliquer la couleur du nuancier au titre
    /// </summary>
    public void AppliquerStyleAuTitre( VelmeRex.BI.Classe.Theme.Nuancier.NuancierTitre nuancierTitre)
    {
        // nuancierTitre is used without a null check, so passing a null palette throws when a
        // format is set.
        if (FormatTitreVM != null)
            SyntaxColorationEditor.Foreground = CouleursHelper.ToSolidColorBrush(nuancierTitre.GetCouleur(FormatTitreVM.ObjetBinded.Couleur));
    }
    #endregion
}
