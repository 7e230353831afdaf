/*
 * Defines a test window with no behaviour of its own. It loads its XAML layout and overrides the
 * base window's NomUniquePourSizeForm with a fixed string.
 */
using Microsoft.Web.WebView2.Core;
using GalroVik.FW;
using GalroVik.FW.Helper;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Converters;
using MyPage.RUI.VueModele;
using MyBuilder.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using Microsoft.Win32;
using MyBuilder.RUI.VueModele.MyEnum;
using GalroVik.RUI.Vue.Resources;
using MyPage.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.ControleMoteurRequeteEmbeddedCommande;
using GalroVik.FW.Extensions;
using System.Text.Json;
using System.Text.Json.Serialization;
using GalroVik.FW.ActionMenu;
using GalroVik.FW.Extension;
using GalroVik.RUI.Vue.Fenetres.Actions;
using MyBuilder.RUI.Converters;
using System.Windows.Threading;
using System.Windows.Ink;
using GalroVik.Bi;
using GalroVik.FW.BI.Classe;
using MyKernel.RUI.VueModele.ControleMoteurRequeteEmbeddedCommande.Actions;

namespace MyPage.RUI.Vue.Fenetres;

public partial class FormComponentTester : MyLightWindow
{
   public FormComponentTester()
   {
      // This loads the XAML markup for the window. Named elements are only available after this
      // call.
      InitializeComponent();
   }

   /// <summary>
   /// The key is fixed, and it differs from the one FormPage returns.
   /// </summary>
   public override string NomUniquePourSizeForm => "SolleriaSimulation.RUI.FormPage";

}
