/*
 * Provides a text box whose template must contain a button named PART_BoutonExplorateur, and
 * exposes dependency properties for that button's command, parameter, tooltip, visibility,
 * background and width. The static constructor points the default style key at this type, so the
 * control takes its look, and the button, from a style keyed on TextBoxExplorateur.
 * OnApplyTemplate looks up the button and keeps it in m_Bouton. OnPreviewMouseDown then uses that
 * reference to hand mouse capture to the button when a press lands on it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using MyCore.FW.Classe;
using MyCore.FW.Helper;

using GalroVik.RUI.Vue.Resources;

namespace GalroVik.RUI.Composant
{
    [TemplatePart(Name = "PART_BoutonExplorateur", Type = typeof(Button))]
    public sealed class TextBoxExplorateur : TextBox
    {
        #region Membres prives

        /// <summary>
        /// Set by OnApplyTemplate. It stays null until a template is applied, which is why
        /// OnPreviewMouseDown checks it before use.
        /// </summary>
        private Button m_Bouton;

        #endregion

        #region Constructeurs

        static TextBoxExplorateur()
        {
            // Without this override the control would use the plain TextBox style and the template
            // part would not exist.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBoxExplorateur), new FrameworkPropertyMetadata(typeof(TextBoxExplorateur)));
        }

        #endregion

        #region Membres publics

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as cast yields null both when the part is absent and when it is not a Button, so
            // either case reaches the exception below.
            m_Bouton = GetTemplateChild("PART_BoutonExplorateur") as Button;

            if (m_Bouton is null)
            {
                throw new InterneException($"PART_BoutonExplorateur controle non défini");
            }            
        }

        #endregion

        #region Override

        /// <summary>
        /// Preview events tunnel from the root down, so this handler runs on the text box before
        /// the button sees the press. Capturing the mouse to the button routes the following mouse
        /// input, such as the release, to the button. The IsMouseCaptured test stops the capture
        /// from being requested again when the button already holds it.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            if (m_Bouton is not null && m_Bouton.IsMouseOver && !m_Bouton.IsMouseCaptured)
            {
                Mouse.Capture(m_Bouton);
            }
        }

        #endregion

        #region Propriétés de dépendances

        /// <summary>
        /// Each property name is read from the wrapper property through a lambda instead of a
        /// string literal. Static initializers run in textual order, so every name field must stay
        /// above the Register call that uses it, or Register would receive null.
        /// </summary>
        private static readonly string BoutonCommandNameProperty = ReflexionHelper<TextBoxExplorateur>.GetNomMembreSansAjout(p => p.BoutonCommand);
        public static readonly DependencyProperty BoutonCommandProperty = DependencyProperty.Register(BoutonCommandNameProperty, typeof(ICommand), typeof(TextBoxExplorateur), new FrameworkPropertyMetadata());

        private static readonly string BoutonCommandParameterNameProperty = ReflexionHelper<TextBoxExplorateur>.GetNomMembreSansAjout(p => p.BoutonCommandParameter);
        public static readonly DependencyProperty BoutonCommandParameterProperty = DependencyProperty.Register(BoutonCommandParameterNameProperty, typeof(object), typeof(TextBoxExplorateur), new FrameworkPropertyMetadata());

        private static readonly string BoutonToolTipNameProperty = ReflexionHelper<TextBoxExplorateur>.GetNomMembreSansAjout(p => p.BoutonToolTip);
        public static readonly DependencyProperty BoutonToolTipProperty = DependencyProperty.Register(BoutonToolTipNameProperty, typeof(string), typeof(TextBoxExplorateur), new UIPropertyMetadata());

        private static readonly string BoutonVisibilityNameProperty = ReflexionHelper<TextBoxExplorateur>.GetNomMembreSansAjout(p => p.BoutonVisibility);
        public static readonly DependencyProperty BoutonVisibilityProperty = DependencyProperty.Register(BoutonVisibilityNameProperty, typeof(Visibility), typeof(TextBoxExplorateur), new UIPropertyMetadata(Visibility.Visible));

        private static readonly string BackgroundBoutonNameProperty = ReflexionHelper<TextBoxExplorateur>.GetNomMembreSansAjout(p => p.BackgroundBouton);
        /// <summary>
        /// The same brush instance is the default for every TextBoxExplorateur that does not set
        /// BackgroundBouton.
        /// </summary>
        public static readonly DependencyProperty BackgroundBoutonProperty = DependencyProperty.Register(BackgroundBoutonNameProperty, typeof(Brush), typeof(TextBoxExplorateur), new UIPropertyMetadata(Couleurs.GrisEB));

        private static readonly string WidthBoutonNameProperty = ReflexionHelper<TextBoxExplorateur>.GetNomMembreSansAjout(p => p.WidthBouton);
        /// <summary>
        /// The literal must stay a double (36.0). An int 36 would not match typeof(double), and WPF
        /// rejects a default value of the wrong type at registration.
        /// </summary>
        public static readonly DependencyProperty WidthBoutonProperty = DependencyProperty.Register(WidthBoutonNameProperty, typeof(double), typeof(TextBoxExplorateur), new UIPropertyMetadata(36.0));

        #endregion

        #region Propriétés

        /// <summary>
        /// XAML bindings call GetValue and SetValue directly and skip these wrappers, so logic
        /// added to a getter or setter would not run for bound values.
        /// </summary>
        [Bindable(true)]
        [Category("Action")]
        public ICommand BoutonCommand
        {
            get { return (ICommand)GetValue(BoutonCommandProperty); }
            set { SetValue(BoutonCommandProperty, value); }
        }

        [Bindable(true)]
        [Category("Action")]
        public object BoutonCommandParameter
        {
            get { return GetValue(BoutonCommandParameterProperty); }
            set { SetValue(BoutonCommandParameterProperty, value); }
        }

        public string BoutonToolTip
        {
            get { return (string)GetValue(BoutonToolTipProperty); }
            set { SetValue(BoutonToolTipProperty, value); }
        }

        public Visibility BoutonVisibility
        {
            get { return (Visibility)GetValue(BoutonVisibilityProperty); }
            set { SetValue(BoutonVisibilityProperty, value); }
        }

        public Brush BackgroundBouton
        {
            get { return (Brush)GetValue(BackgroundBoutonProperty); }
            set { SetValue(BackgroundBoutonProperty, value); }
        }

        public double WidthBouton
        {
            get { return (double)GetValue(WidthBoutonProperty); }
            set { SetValue(WidthBoutonProperty, value); }
        }

        #endregion
    }
}
