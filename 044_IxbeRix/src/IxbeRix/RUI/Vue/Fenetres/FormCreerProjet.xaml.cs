/*
 * Project creation window driven by CreerProjetDC. The data context is assigned again on every
 * activation. When the view model raises ErreurChanged, the window shakes with a spring animation
 * and plays the exclamation sound. Once the content is rendered, focus handlers are attached to
 * the project name box and to both password controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Media;
using GalroVik.RUI.Vue.Fenetres;
using System.Windows.Media.Animation;
using GalroVik.RUI.Helper;
using IxbeRix.RUI.VueModele;

namespace IxbeRix.RUI.Vue.Fenetres
{
    /// <summary>
    /// Logique d'interaction pour FormCreerProjet.xaml
    /// </summary>
    public sealed partial class FormCreerProjet : MyWindow
    {
        /// <summary>
        /// Non-null while an error animation is playing. ErreurChanged events that arrive meanwhile
        /// are ignored, so errors in quick succession give a single shake.
        /// </summary>
        private Storyboard m_storyboardRessortMessageErreur;
        private readonly global::IxbeRix.RUI.VueModele.CreerProjetDC _creerProjetDC;

        public FormCreerProjet(global::IxbeRix.RUI.VueModele.CreerProjetDC creerProjetDC)
        {
            _creerProjetDC = creerProjetDC;
            InitializeComponent();
            _creerProjetDC.ErreurChanged += _CreerProjetDC_ErreurChanged;
            Activated += FormCreer_Activated;
        }

        //Permet de resaisir le bon login/mot de passe en cas d'erreur
        void FormCreer_Activated(object sender, EventArgs e)
        {
            this.DataContext = this._creerProjetDC; ;
        }

        public override string NomUniquePourSizeForm
        {
            get { return "435569AF-16AA-49de-8249-264D020176F6"; }
        }

        #region Events
        private void _CreerProjetDC_ErreurChanged(object sender, System.EventArgs e)
        {
            if (!ReferenceEquals(m_storyboardRessortMessageErreur, null)) return;
            m_storyboardRessortMessageErreur = AnimationHelper.GetRessortAnimation(this);
            m_storyboardRessortMessageErreur.Completed += m_storyboardRessortMessageErreur_Completed;
            m_storyboardRessortMessageErreur.Begin();
            SystemSounds.Exclamation.Play();
        }

        private void m_storyboardRessortMessageErreur_Completed(object sender, System.EventArgs e)
        {
            // Unhooking the handler and clearing the field lets the next error start a fresh
            // animation.
            m_storyboardRessortMessageErreur.Completed -= m_storyboardRessortMessageErreur_Completed;
            m_storyboardRessortMessageErreur = null;
        }
        #endregion

        /// <summary>
        /// Pédalage pour que les textbox prennent le focus une fois la fenêtre chargée
        /// </summary>
        /// <param name="e"></param>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // Calls the handler once straight away, because the box may already be visible and
            // would then raise no IsVisibleChanged event.
            FocusHelper.MyFocusOnUIElementIsVisibleChanged(ProjectNameTextBox, new DependencyPropertyChangedEventArgs());
            ProjectNameTextBox.IsVisibleChanged += FocusHelper.MyFocusOnUIElementIsVisibleChanged;
            // Both the masked and the shown password controls are hooked, so focus handling runs
            // whichever of them changes visibility.
            AuthenticationStep.pbPasswordMasqued.IsVisibleChanged += FocusHelper.MyFocusOnUIElementIsVisibleChanged;
            AuthenticationStep.txtPasswordAffiched.IsVisibleChanged += FocusHelper.MyFocusOnUIElementIsVisibleChanged;
        }
    }
}
