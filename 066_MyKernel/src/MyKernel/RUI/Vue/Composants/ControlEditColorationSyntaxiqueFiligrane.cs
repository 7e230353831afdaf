/*
 * Hosts a ControlEditColorationSyntaxique together with a watermark TextBlock, and shows the
 * watermark according to how much text the editor's document holds. OnApplyTemplate looks up both
 * named template parts and caches them in fields. It then waits for the editor's Loaded event
 * before binding the TextBlock's Visibility one-way to the document's TextLength through a
 * converter. The scrollbar and ContainsErreurs dependency properties have no logic in this class
 * and are there only for the control template to bind to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MyKernel.RUI.Vue.Composants
{
    /// <summary>
    /// These attributes only declare the template contract. The template must name its elements
    /// with exactly the strings below and give them these types.
    /// </summary>
    [TemplatePart(Name = KeyPartEditColor, Type = typeof(ControlEditColorationSyntaxique))]
    [TemplatePart(Name = KeyPartEditFiliGrane, Type = typeof(TextBlock))]
    public sealed class ControlEditColorationSyntaxiqueFiligrane : Control
    {
        #region Constantes

        /// <summary>
        /// If the template has no element with this name, or it is not a
        /// ControlEditColorationSyntaxique, the watermark binding is never set up.
        /// </summary>
        private const string KeyPartEditColor = "PART_EditColor";
        private const string KeyPartEditFiliGrane = "PART_EditFiligraneTextBlock";

        #endregion

        #region Constructeurs

        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public ControlEditColorationSyntaxiqueFiligrane()
        {}

        #endregion

        #region Constructeurs statiques

        /// <summary>
        /// All three dependency properties are registered here, before any instance exists, with
        /// the defaults Auto, Auto and false. None of them has a change callback, so changing a
        /// value runs no code in this class.
        /// </summary>
        static ControlEditColorationSyntaxiqueFiligrane()
        {
            // Scroll
            HorizontalScrollBarVisibilityProperty = DependencyProperty.Register(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ControlEditColorationSyntaxiqueFiligrane), new UIPropertyMetadata(ScrollBarVisibility.Auto));
            VerticalScrollBarVisibilityProperty = DependencyProperty.Register(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ControlEditColorationSyntaxiqueFiligrane), new UIPropertyMetadata(ScrollBarVisibility.Auto));

            // Message(s) d'erreur
            ContainsErreursProperty = DependencyProperty.Register(nameof(ContainsErreurs), typeof(bool), typeof(ControlEditColorationSyntaxiqueFiligrane), new UIPropertyMetadata(false));
        }

        #endregion

        #region Variables locales

        /// <summary>
        /// Template parts are cached here. They stay null until OnApplyTemplate finds them.
        /// </summary>
        private ControlEditColorationSyntaxique m_ControlEditColorationSyntaxique;
        private TextBlock m_TextBlockFillGrane;

        #endregion

        #region Propriétés

        /// <summary>
        /// Scroll Horizontal
        /// </summary>
        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            // XAML and bindings call GetValue and SetValue directly without going through these
            // CLR accessors, so any logic added to them would be skipped in those cases.
            get
            {
                return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty);
            }
            set
            {
                SetValue(HorizontalScrollBarVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Scroll Vertical
        /// </summary>
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get
            {
                return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty);
            }
            set
            {
                SetValue(VerticalScrollBarVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Contient des erreurs
        /// </summary>
        public bool ContainsErreurs
        {
            get
            {
                return (bool)GetValue(ContainsErreursProperty);
            }
            set
            {
                SetValue(ContainsErreursProperty, value);
            }
        }

        #endregion

        #region Propriétés de dépendance

        /// <summary>
        /// Scroll Horizontal
        /// </summary>
        public readonly static DependencyProperty HorizontalScrollBarVisibilityProperty;

        /// <summary>
        /// Scroll Vertical
        /// </summary>
        public readonly static DependencyProperty VerticalScrollBarVisibilityProperty;

        /// <summary>
        /// Contient des erreurs
        /// </summary>
        public readonly static DependencyProperty ContainsErreursProperty;

        #endregion

        #region Méthodes surchargées

        /// <summary>
        /// Quand le Template est appliqué
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Without a template nothing is looked up, and the fields keep whatever a previous
            // template application left in them.
            if (Template is not null)
            {
                // The `as` cast turns a missing part, or a part of the wrong type, into null
                // instead of throwing.
                m_ControlEditColorationSyntaxique = Template.FindName(KeyPartEditColor, this) as ControlEditColorationSyntaxique;
                m_TextBlockFillGrane = Template.FindName(KeyPartEditFiliGrane, this) as TextBlock;
            }

            // Without the editor part, Loaded is never subscribed, so the watermark's Visibility
            // keeps whatever the template gives it.
            if (m_ControlEditColorationSyntaxique is null) return;

            // Filigrane
            m_ControlEditColorationSyntaxique.Loaded += EditColor_Loaded;
        }

        #endregion

        #region Méthodes privées

        /// <summary>
        /// Quand l'éditeur chargé
        /// </summary>
        /// <param name="sender">Expediteur</param>
        /// <param name="e">Arguments</param>
        private void EditColor_Loaded(object sender, RoutedEventArgs e)
        {
            // On ajoute une prop de dépendance pour afficher le filigrane uniquement si le contenu est vide
            var descriptor = System.ComponentModel.TypeDescriptor.GetProperties(m_ControlEditColorationSyntaxique.GetEditor().TextArea.Document).Find("TextLength", false);

            // The path is built from the PropertyDescriptor found above rather than from a string,
            // so TextLength is read through that descriptor. OneWay is used because Visibility is
            // never written back to the document.
            var bindingTextLength = new Binding
            {
                Source = m_ControlEditColorationSyntaxique.GetEditor().TextArea.Document,
                Path = new PropertyPath(descriptor),
                Mode = BindingMode.OneWay,
                Converter = GalroVik.RUI.Vue.Resources.Converters.ConverterFiligrane
            };
            // VisibilityProperty is UIElement's, reached through inheritance, so this binds the
            // TextBlock's Visibility and not this control's.
            m_TextBlockFillGrane.SetBinding(VisibilityProperty, bindingTextLength);
        }

        #endregion
    }
}
