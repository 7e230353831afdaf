/*
 * Code-behind for a partial WPF user control that adds no members of its own; its constructor only
 * builds the visual tree declared in the matching XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MyBuilder.BI.Classe.Report.Element.DescrReport;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.Vue.Composants;
using MyPage.BI;
using MyPage.RUI.Vue.Pages._Page.Editions._ReportEditeur;
using MyPage.RUI.Vue.Pages._Page.Editions._ReportEditeur.Items;
using MyPage.RUI.Vue.Pages._Page.Editions._ReportEditeur.Popups;
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele._Page._Editions;

namespace MyPage.RUI.Vue.UserControls;

/// <summary>
/// Logique d'interaction pour UserControlFormatTitreReport.xaml
/// </summary>
public partial class UserControlFormatTitreReport 
{
    #region Constructeurs
    public UserControlFormatTitreReport()
    {
        // Generated from the XAML; it must run before any named element of the control is used.
        InitializeComponent();
    }
    #endregion
}
