/*
 * Extends the text box with watermark settings: the watermark text and its brush, plus three
 * display flags. The class only stores these values as dependency properties; nothing here reads
 * the flags. The one behaviour it implements is EffacerContenuCommand, which empties Text when
 * executed. As with the explorer text box, the static constructor makes the control pick up a
 * style keyed on its own type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using MyCore.FW.Helper;

using GalroVik.RUI.VueModele;

namespace GalroVik.RUI.Composant
{
    public sealed class TextBoxFiligrane : TextBox
    {
        #region Constructeurs

        static TextBoxFiligrane()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBoxFiligrane), new FrameworkPropertyMetadata(typeof(TextBoxFiligrane)));
        }
        #endregion

        #region Propriétés de dépendances

        private static readonly string FiligraneNameProperty = ReflexionHelper<TextBoxFiligrane>.GetNomMembreSansAjout(p => p.Filigrane);
        /// <summary>
        /// The default is an empty string, not null.
        /// </summary>
        public static readonly DependencyProperty FiligraneProperty = DependencyProperty.Register(FiligraneNameProperty, typeof(string), typeof(TextBoxFiligrane), new UIPropertyMetadata(string.Empty));

        private static readonly string ForegroundFiligraneNameProperty = ReflexionHelper<TextBoxFiligrane>.GetNomMembreSansAjout(p => p.ForegroundFiligrane);
        public static readonly DependencyProperty ForegroundFiligraneProperty = DependencyProperty.Register(ForegroundFiligraneNameProperty, typeof(SolidColorBrush), typeof(TextBoxFiligrane),
            new UIPropertyMetadata(new SolidColorBrush(Color.FromRgb(218, 218, 218))));

        /// <summary>
        /// Backing field for EffacerContenuCommand. It is an instance field, so each text box gets
        /// its own command bound to itself.
        /// </summary>
        private ICommand m_EffacerContenuCommand;

        /// <summary>
        /// Name fields must precede the Register calls that read them, because static initializers
        /// run in order.
        /// </summary>
        private static readonly string IsAfficherCroixSuppressionNameProperty = ReflexionHelper<TextBoxFiligrane>.GetNomMembreSansAjout(p => p.IsAfficherCroixSuppression);
        public static readonly DependencyProperty IsAfficherCroixSuppressionProperty = DependencyProperty.Register(IsAfficherCroixSuppressionNameProperty, typeof(bool), typeof(TextBoxFiligrane), new UIPropertyMetadata(true));

        private static readonly string IsAfficherLoupeSiTextEmptyNameProperty = ReflexionHelper<TextBoxFiligrane>.GetNomMembreSansAjout(p => p.IsAfficherLoupeSiTextEmpty);
        public static readonly DependencyProperty IsAfficherLoupeSiTextEmptyProperty = DependencyProperty.Register(IsAfficherLoupeSiTextEmptyNameProperty, typeof(bool), typeof(TextBoxFiligrane), new UIPropertyMetadata(true));

        private static readonly string IsAfficherVariablesAttachedNameProperty = ReflexionHelper<TextBoxFiligrane>.GetNomMembreSansAjout(p => p.IsAfficherVariablesAttached);
        /// <summary>
        /// Unlike the two flags above, this one defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsAfficherVariablesAttachedProperty = DependencyProperty.Register(IsAfficherVariablesAttachedNameProperty, typeof(bool), typeof(TextBoxFiligrane), new UIPropertyMetadata(false));

        public string Filigrane
        {
            get { return (string)GetValue(FiligraneProperty); }
            set { SetValue(FiligraneProperty, value); }
        }

        public SolidColorBrush ForegroundFiligrane
        {
            get { return (SolidColorBrush)GetValue(ForegroundFiligraneProperty); }
            set { SetValue(ForegroundFiligraneProperty, value); }
        }

        public ICommand EffacerContenuCommand
        {
            get
            {
                // The command is created on first access and then reused, so every binding to this
                // property gets the same object.
                return this.m_EffacerContenuCommand ?? (this.m_EffacerContenuCommand = new DelegateCommand(this.EffacerContenuCommandExecute));
            }
        }

        /// <summary>
        /// Clearing goes through the Text property, so the usual change notifications and bindings
        /// on Text are updated.
        /// </summary>
        private void EffacerContenuCommandExecute()
        {
            Text = string.Empty;
        }

        public bool IsAfficherCroixSuppression
        {
            get { return (bool)GetValue(IsAfficherCroixSuppressionProperty); }
            set { SetValue(IsAfficherCroixSuppressionProperty, value); }
        }

        public bool IsAfficherLoupeSiTextEmpty
        {
            get { return (bool)GetValue(IsAfficherLoupeSiTextEmptyProperty); }
            set { SetValue(IsAfficherLoupeSiTextEmptyProperty, value); }
        }

        public bool IsAfficherVariablesAttached
        {
            get { return (bool)GetValue(IsAfficherVariablesAttachedProperty); }
            set { SetValue(IsAfficherVariablesAttachedProperty, value); }
        }
        #endregion
    }
}
