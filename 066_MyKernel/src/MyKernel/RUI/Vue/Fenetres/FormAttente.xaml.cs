/*
 * Waiting window that exposes a title and message for binding. When given a cancellation source,
 * it also offers a cancel command that signals the source and closes the window.
 */
using GalroVik.RUI.VueModele;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.Helper;
using System.Windows;
using System;
using MyCore.FW.Helper;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// Logique d'interaction pour FormAttente.xaml
    /// </summary>
    public sealed partial class FormAttente : FormVM
    {
        readonly CancellationTokenSource _token;
        readonly string _titre;
        readonly string _message;

        ICommand showAnnuler;

        public FormAttente(CancellationTokenSource token, string titre, string message)
        {
            _token = token;
            _titre = titre;
            _message = message;

            InitializeComponent();

            // Without a token the cancel button is collapsed, since AnnulerCommand calls Cancel on
            // the token with no null check.
            if (token == null)
                annulerButton.Visibility = Visibility.Collapsed;
        }

        // L'id du formulaire permettant de le reseizer
        public override String NomUniquePourSizeForm => ExtensionsHelper.AutoToString();

        public string Titre { get { return _titre; } }
        public string Message { get { return _message; } }
        
        public ICommand AnnulerCommand => showAnnuler ?? (showAnnuler = new DelegateCommand(() =>
        {
            // Cancellation is signalled before the window closes, so work observing the token is
            // asked to stop before the window goes away.
            _token.Cancel();
            
            GalroVik.RUI.Vue.WindowManager.CloseWindow(this, true, true);
        }));
    }
}
