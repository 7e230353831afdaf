/*
 * Code-behind for the main page window, driven by a PageDC supplied by the caller. Construction
 * hides the diagnostics banner and starts WebView2 setup with the environment PageDC provides. The
 * first render may open the diagnostics window and starts a background version check. Activation
 * binds the DataContext. Closing asks PageDC to confirm, runs the embedded engine's closing
 * process, and only then transfers the report, disconnects persistence and disposes the WebView. A
 * key sequence typed in the menu makes the banner visible again.
 */
using Microsoft.Web.WebView2.Core;
using GalroVik.FW;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.RUI.Vue.Resources;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Converters;
using MyPage.RUI.VueModele;
using MyBuilder.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Helper;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using MyBuilder.RUI.VueModele.MyEnum;
using GalroVik.FW.Extensions;
using MyKernel.RUI.VueModele.ControleMoteurRequeteEmbeddedCommande;
using MyKernel.Engine;
using MyPage.RUI.VueModele.MyEnum;

namespace MyPage.RUI.Vue.Fenetres;

/// <summary>
/// Logique d'interaction pour FormPage.xaml
/// </summary>
public sealed partial class FormPage
{
   /// <summary>
   /// The page view model used by every handler. It must be set before DefectInitialisationDebug
   /// runs, because that method reads it.
   /// </summary>
   private readonly PageDC _pageDC;

   public FormPage(PageDC pageDC)
   {
      InitializeComponent();
      _pageDC = pageDC;

      DefectInitialisationDebug();

      // The call is async void, so the constructor returns before the WebView2 core exists.
      InitialiserCoreWebView2Environment(_pageDC.GetCoreWebView2Environment());
   }

   public override string NomUniquePourSizeForm => "Page.RUI.FormPage";

   private async void InitialiserCoreWebView2Environment(CoreWebView2Environment environment)
   {
      // Only the first initialisation supplies the environment; when a core already exists, the
      // environment is ignored.
      if (webView.CoreWebView2 == null)
      {
         await webView.EnsureCoreWebView2Async(environment);
      }
   }

   /// <summary>
   /// Des que l'IHM est afficher a l'ecran on peut commencer a faire des choix
   /// </summary>
   protected override void OnContentRendered(EventArgs e)
   {
      base.OnContentRendered(e);
      if (Diagnostics.IsActif)
      {
         new FormDiagnostics(new DiagnosticsVM()).Show();
      }

      // The version check runs on a thread-pool thread so the first display is not held up.
      Task.Run(VerifierNouvelleVersion);
   }

   /// <summary>
   /// Surcharge de l'evenement quand le focus revient dans l'IHM
   /// </summary>
   protected override void OnActivated(EventArgs args)
   {
      base.OnActivated(args);
      // The DataContext is assigned only while it is null. The first activation binds the page,
      // and later activations keep whatever context is already set.
      DataContext ??= _pageDC;
   }

   #region Evenement

   /// <summary>
   /// Pour pourvoir faire la sauvegarde de la configuration avant de fermer
   /// l'application
   /// </summary>
   protected override void OnClosing(object sender, CancelEventArgs e)
   {
      // When this returns false, none of the teardown below runs.
      bool valideSuppresionSupprimer = _pageDC.CanclelCloseProject(canCancelAutorised: true);
      if (valideSuppresionSupprimer)
      {
         // The closing process runs first and receives the same event args; when it cancels,
         // nothing below runs and the window stays open.
         _pageDC?.GetModuleMoteurLiaisonPbiEmbedded().LancerProcessusFermeture(e, this);
      }
      if (valideSuppresionSupprimer && !e.Cancel)
      {
         base.OnClosing(sender, e);

         // The report is transferred before the provider's persistence is disconnected.
         if (_pageDC != null)
         {
            _pageDC.SelectedProjet?.TransferertReportExecuter();

            _pageDC.ManagerConfigurationVM.SelectedProvider?.ObjetBinded.PersistanceProjet.Deconnecter(true);
         }

         // The WebView is disposed only when the window really closes, so a cancelled close leaves
         // it usable.
         webView.Dispose();
      }

      // Cancel is set when closing is not confirmed, and kept when the closing process asked for it.
      e.Cancel |= !valideSuppresionSupprimer;
   }

   private void ExitApplication_CanExecute(object sender, CanExecuteRoutedEventArgs e)
   {
      e.CanExecute = true;
   }

   private void ExitApplication_Executed(object sender, ExecutedRoutedEventArgs e)
   {
      bool sauvegarde = false;
      // Each window gets a Closing handler that records its Cancel flag, and the flag is checked
      // before the next window is closed. If window two cancels its close, the loop returns on
      // reaching window three.
      foreach (var window in Application.Current.Windows.OfType<Window>())
      {
         window.Closing += (_, canc) => sauvegarde = canc.Cancel;

         if (sauvegarde)
         {
            return;
         }

         window.Close();
      }
   }

   //https://stackoverflow.com/questions/1446236/wpf-context-menu-from-button-click
   private void ButtonOptionRepertoire_OnClick(object sender, RoutedEventArgs e)
   {
      var button = (Button)sender;
      // A context menu is not part of the button's visual tree and does not inherit its
      // DataContext. Copying it lets the menu's bindings reach the clicked item.
      button.ContextMenu.DataContext = button.DataContext;

      contextMenu.IsOpen = true;
   }

   private void DefectInitialisationDebug()
   {
      // The banner starts hidden in both the window and the view model, so the two stay in step.
      BandeauOscillanceFenetre.Visibility = Visibility.Collapsed;
      BandeauOscillanceFenetre.Content = "Diagnostics";
      _pageDC.ManagerConfigurationVM.BandeauOscillant.EstVisible = false;
   }

   private void OscillantMenu_OnPreviewKeyDown(object sender, KeyEventArgs e)
   {
      // PreviewKeyDown sees keys before child controls handle them. Once _Sequence reports
      // completion, the banner is shown in both places.
      if (_Sequence.IsCompletedBy(e.Key))
      {
         BandeauOscillanceFenetre.Visibility = Visibility.Visible;
         _pageDC.ManagerConfigurationVM.BandeauOscillant.EstVisible = true;
      }
   }

   private void MenuItemAide_OnClick(object sender, RoutedEventArgs e)
   {
   }

   private void MenuItemDiagnostic_OnClick(object sender, RoutedEventArgs e)
   {
      new FormDiagnostics(new DiagnosticsVM()).Show();
   }

   private void MenuItemRepertoireAppData_OnClick(object sender, RoutedEventArgs e)
   {
      ProcessHelper.Start(AppDataHelper.GetCheminAppData(false), string.Empty, true, false, false);
   }

   // Vérifiez la nouvelle version
   private void VerifierNouvelleVersion()
   {
      // This runs on the thread-pool thread started in OnContentRendered, and the helper receives
      // the banner view model.
      UpdaterManagerRUIHelper.VerifierNouvelleVersion(_pageDC.ManagerConfigurationVM.BandeauOscillant);
   }

   private void MenuItemAction_OnClick(object sender, RoutedEventArgs e)
   {
   }

   #endregion
}
