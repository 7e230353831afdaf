/*
 * Login window driven by an AjoutServeurVM model. The model becomes the DataContext when the
 * window is activated, and each error the model reports plays the AnimationHelper animation with a
 * warning sound, unless one is already running. Escape closes the window. After the first render,
 * focus goes to the first visible input, and later visibility changes of those inputs rerun the
 * FocusHelper handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using GalroVik.FW.Abreviations;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.Vue.Helpers;
using GalroVik.RUI.Vue.Resources;
using System.Media;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Helper;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour WindowAuthentification.xaml
    /// </summary>
    internal sealed partial class LoginWindow : MyWindow
    {
        /// <summary>
        /// Non-null only while an error animation is running. It acts as a guard, so errors that
        /// arrive mid-animation neither restart it nor replay the sound.
        /// </summary>
        private Storyboard? ressortAnimation;
        private readonly AjoutServeurVM viewModel;

        internal LoginWindow(AjoutServeurVM model)
        {
            viewModel = model;
            InitializeComponent();
            viewModel.ErreurChanged += ViewModel_ErreurChanged;
            Activated += LoginWindow_Activated;
        }

        public override string NomUniquePourSizeForm => TextLookup.abt(1998388188);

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
            // Clearing the field after unhooking lets the next error start a fresh animation.
            ressortAnimation = null;
        }

        private void LoginWindow_Activated(object? sender, EventArgs args)
        {
            // The DataContext is set on activation, not in the constructor, and the same model is
            // reassigned each time the window is activated.
            base.DataContext = viewModel;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            // Handled on key-up, so Escape closes the window when the key is released.
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // Initial focus goes to the first visible input in this order: the login step command,
            // then the masked password box, then the plain password box.
            if (loginStep.cmd.IsVisible)
            {
                FocusHelper.MyFocusOnUIElementIsVisibleChanged(loginStep.cmd, default);
            }
            else if (authenticationStep.pbPasswordMasqued.IsVisible)
            {
                FocusHelper.MyFocusOnUIElementIsVisibleChanged(authenticationStep.pbPasswordMasqued, default);
            }
            else if (authenticationStep.txtPasswordAffiched.IsVisible)
            {
                FocusHelper.MyFocusOnUIElementIsVisibleChanged(authenticationStep.txtPasswordAffiched, default);
            }

            // Subscribed after the initial focus, so the same FocusHelper handler runs whenever
            // any of the three inputs changes visibility.
            loginStep.cmd.IsVisibleChanged += FocusHelper.MyFocusOnUIElementIsVisibleChanged;
            authenticationStep.pbPasswordMasqued.IsVisibleChanged += FocusHelper.MyFocusOnUIElementIsVisibleChanged;
            authenticationStep.txtPasswordAffiched.IsVisibleChanged += FocusHelper.MyFocusOnUIElementIsVisibleChanged;
        }
    }
}
