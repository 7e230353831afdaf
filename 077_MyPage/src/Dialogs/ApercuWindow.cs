/*
 * Hosts a dashboard preview in a WebView2 control that runs in a CoreWebView2Environment supplied
 * by the caller. The constructor starts core initialisation without awaiting it, then installs a
 * key filter that lets only Ctrl+C, Ctrl+J and Alt+F4 reach the page. A caller sets
 * AdressePrevisualisationDashboard and calls NaviguerVersApercu, which points the control's Source
 * at that address. The navigation handlers turn the wait cursor, IsLoading and the loading label
 * on when a page load starts and off when it completes, and closing the window disposes the
 * control.
 */
using Microsoft.Web.WebView2.Core;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace Dialogs
{
    internal sealed partial class ApercuWindow : GalroVik.RUI.Vue.Fenetres.FormVM
    {
        /// <summary>
        /// Environment given by the caller and passed to EnsureCoreWebView2Async when the control's
        /// core is first created.
        /// </summary>
        private readonly Microsoft.Web.WebView2.Core.CoreWebView2Environment environnementWebView;

        /// <summary>
        /// Property name computed once from the expression and raised by the TitreFenetre setter;
        /// the other bindable properties follow the same pattern.
        /// </summary>
        private static readonly string NomProprieteTitreFenetre = MyCore.FW.Helper.ReflexionHelper<ApercuWindow>.GetNomMembreAvecAjout(x => x.TitreFenetre);
        private string titreFenetre = MyTranslation.FW.Traduction.rs_Apercu;

        private static readonly string NomProprieteAdressePrevisualisationDashboard = MyCore.FW.Helper.ReflexionHelper<ApercuWindow>.GetNomMembreAvecAjout(x => x.AdressePrevisualisationDashboard);
        private string adressePrevisualisationDashboard;

        private System.Windows.Input.ICommand fermerApercuCommand;

        private static readonly string NomProprieteIsLoading = MyCore.FW.Helper.ReflexionHelper<ApercuWindow>.GetNomMembreAvecAjout(x => x.IsLoading);
        private bool isLoading;

        /// <summary>
        /// InitialiserWebView is async void, so the constructor returns before the core exists, and
        /// the zoom setting is applied only once initialisation completes.
        /// </summary>
        internal ApercuWindow(Microsoft.Web.WebView2.Core.CoreWebView2Environment e)
        {
            environnementWebView = e;

            InitializeComponent();

            InitialiserWebView();

            WebViewApercu.PreviewKeyDown += WebView_PreviewKeyDown;
        }

        public override string NomUniquePourSizeForm
        {
            get => ConfigStore.zt(1897958879);
        }

        private async void InitialiserWebView()
        {
            // The core is created only if it does not exist yet, so a second call does not
            // initialise it again.
            if (WebViewApercu.CoreWebView2 == null)
            {
                await WebViewApercu.EnsureCoreWebView2Async(environnementWebView);
            }

            if (WebViewApercu.CoreWebView2 != null)
            {
                // Turns off user zoom, such as Ctrl+wheel or Ctrl+plus and Ctrl+minus, inside the
                // preview.
                WebViewApercu.CoreWebView2.Settings.IsZoomControlEnabled = false;
            }
        }

        private void WebView_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+C passes but Ctrl+Shift+C or a plain C
            // does not.
            bool toucheAutorisee = System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control && (e.Key == System.Windows.Input.Key.C || e.Key == System.Windows.Input.Key.J);

            if (toucheAutorisee)
            {
                return;
            }

            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Alt && e.Key == System.Windows.Input.Key.F4)
            {
                return;
            }

            // Every other key, such as F5 or Ctrl+P, is marked handled in the preview phase and
            // never reaches the page.
            e.Handled = true;
        }

        public string TitreFenetre
        {
            get => titreFenetre;
            set
            {
                titreFenetre = value;
                OnPropertyChanged(NomProprieteTitreFenetre);
            }
        }

        public string AdressePrevisualisationDashboard
        {
            get => adressePrevisualisationDashboard;
            set
            {
                adressePrevisualisationDashboard = value;
                OnPropertyChanged(NomProprieteAdressePrevisualisationDashboard);
            }
        }

        /// <summary>
        /// Created on first read and cached, so every binding gets the same command instance.
        /// </summary>
        public System.Windows.Input.ICommand FermerApercuCommand => fermerApercuCommand
                ?? (fermerApercuCommand = new GalroVik.RUI.VueModele.DelegateCommand(Fermer));

        private void Fermer()

            => Close();

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            WebViewApercu.Dispose();
            base.OnClosing(e);
        }

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged(NomProprieteIsLoading);
            }
        }

        /// <summary>
        /// Shows TextBoxChargement for true and collapses it for false; IsLoading is left
        /// unchanged.
        /// </summary>
        internal void AfficherChargement(bool v)
        {
            if (v)
            {
                TextBoxChargement.Visibility = System.Windows.Visibility.Visible;
                return;
            }

            TextBoxChargement.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Does nothing when there is no address; a relative or malformed address makes the Uri
        /// constructor throw.
        /// </summary>
        public void NaviguerVersApercu()
        {
            if (WebViewApercu == null || string.IsNullOrEmpty(AdressePrevisualisationDashboard))
            {
                return;
            }

            WebViewApercu.Source = new System.Uri(AdressePrevisualisationDashboard);
        }

        /// <summary>
        /// NavigationCompleted undoes all three of these changes.
        /// </summary>
        private void WebView_NavigationStarting(object? sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationStartingEventArgs e)
        {
            GalroVik.RUI.Helper.WindowHelper.SetCursorWait();

            IsLoading = true;

            LibelleChargementEnCours = MyTranslation.FW.Traduction.rs_ChargementApercuEnCours;
        }

        private void WebView_NavigationCompleted(object? sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs e)
        {
            GalroVik.RUI.Helper.WindowHelper.SetCursorNull();

            IsLoading = false;

            LibelleChargementEnCours = string.Empty;
        }
    }
}
