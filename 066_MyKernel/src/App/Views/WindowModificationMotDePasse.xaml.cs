/*
 * Window driven by an AjoutServeurVM2 model that works the same way as the login window. The model
 * is bound on activation, and each model error plays one AnimationHelper animation with a warning
 * sound, with a field guarding against overlap. Unlike the login window, it has no Escape
 * handling. It also tries focus on the login box first and then wires five inputs to the
 * FocusHelper visibility handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using GalroVik.FW.Abreviations;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.Vue.Helpers;
using GalroVik.RUI.Vue.Resources;
using System.Media;
using MyIdentity.BI;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Helper;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour WindowModificationMotDePasse.xaml
    /// </summary>
    internal sealed partial class AuthenticationWindow : MyWindow
    {
        /// <summary>
        /// Null when no error animation is running. A non-null value makes ViewModel_ErreurChanged
        /// ignore new errors until Completed clears it.
        /// </summary>
        private Storyboard? ressortAnimation;
        private readonly AjoutServeurVM2 viewModel;

        internal AuthenticationWindow(AjoutServeurVM2 model)
        {
            viewModel = model;
            InitializeComponent();
            viewModel.ErreurChanged += ViewModel_ErreurChanged;
            Activated += AuthenticationWindow_Activated;
        }

        public override string NomUniquePourSizeForm => TextLookup.abt(1998387993);

        private void ViewModel_ErreurChanged(object? sender, EventArgs args)
        {
            if (ressortAnimation == null)
            {
                ressortAnimation = AnimationHelper.GetRessortAnimation(this);
                ressortAnimation.Completed += RessortAnimation_Completed;
                ressortAnimation.Begin();
                SystemSounds.Exclamation.Play();
            }
        }

        private void RessortAnimation_Completed(object? sender, EventArgs args)
        {
            ressortAnimation!.Completed -= RessortAnimation_Completed;
            // Clearing the field after unhooking lets the next error start a new animation and
            // sound.
            ressortAnimation = null;
        }

        private void AuthenticationWindow_Activated(object? sender, EventArgs args)
        {
            // Reassigned on every activation, because the constructor does not set the
            // DataContext.
            base.DataContext = viewModel;
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // Focus is tried on the login box whichever step is visible, unlike the login window,
            // which picks the first visible input.
            FocusHelper.MyFocusOnUIElementIsVisibleChanged(loginTextBox, default);
            // These subscriptions come after the initial attempt, so later visibility changes of
            // any of these five controls rerun the same focus handler.
            loginTextBox.IsVisibleChanged += FocusHelper.MyFocusOnUIElementIsVisibleChanged;
            loginStep.cmd.IsVisibleChanged += FocusHelper.MyFocusOnUIElementIsVisibleChanged;
            secondTextBox.IsVisibleChanged += FocusHelper.MyFocusOnUIElementIsVisibleChanged;
            authenticationStep.pbPasswordMasqued.IsVisibleChanged += FocusHelper.MyFocusOnUIElementIsVisibleChanged;
            authenticationStep.txtPasswordAffiched.IsVisibleChanged += FocusHelper.MyFocusOnUIElementIsVisibleChanged;
        }
    }
}
