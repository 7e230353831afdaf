/*
 * Exposes three bindable values for a drag-and-drop marker: whether the marker line is horizontal,
 * a Y position for the line and an X position for the column. Each value is a dependency property
 * registered under the name that ReflexionHelper reads from its CLR property, so XAML or code
 * bindings can target it.
 */
using System.Windows;
using System.Windows.Controls;
using MyCore.FW.Helper;

namespace MyKernel.RUI.Vue.Composants
{
    public sealed class DragDropContainer : ContentControl
    {
        /// <summary>
        /// Starting value of both YLigneDragDrop and XColonneDragDrop until a setter or binding
        /// supplies another one.
        /// </summary>
        public const double VALEUR_INITIALE = -50;

        private static readonly string NomProprieteEstTraitHorizontal = ReflexionHelper<DragDropContainer>.GetNomMembreSansAjout(c => c.IsTraitHorizontal);
        /// <summary>
        /// Reads true when never set.
        /// </summary>
        public static readonly DependencyProperty IsTraitHorizontalProperty = DependencyProperty.Register(NomProprieteEstTraitHorizontal, typeof(bool), typeof(DragDropContainer), new UIPropertyMetadata(true));

        private static readonly string NomProprieteYLigneDragDrop = ReflexionHelper<DragDropContainer>.GetNomMembreAvecAjout(d => d.YLigneDragDrop);
        public static readonly DependencyProperty YLigneDragDropProperty = DependencyProperty.Register(NomProprieteYLigneDragDrop, typeof(double), typeof(DragDropContainer), new UIPropertyMetadata(VALEUR_INITIALE, YLigneDragDropChange));

        /// <summary>
        /// WPF bindings call GetValue and SetValue directly, so logic added to these accessors
        /// would not run for changes made through a binding.
        /// </summary>
        public bool IsTraitHorizontal
        {
            get => (bool)GetValue(IsTraitHorizontalProperty);

            set => SetValue(IsTraitHorizontalProperty, value);
        }

        public double YLigneDragDrop
        {
            get => (double)GetValue(YLigneDragDropProperty);

            set => SetValue(YLigneDragDropProperty, value);
        }

        private static void YLigneDragDropChange(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        private static readonly string NomProprieteXColonneDragDrop = ReflexionHelper<DragDropContainer>.GetNomMembreSansAjout(c => c.XColonneDragDrop);
        public static readonly DependencyProperty XColonneDragDropProperty = DependencyProperty.Register(NomProprieteXColonneDragDrop, typeof(double), typeof(DragDropContainer), new UIPropertyMetadata(VALEUR_INITIALE, XColonneDragDropChange));

        /// <summary>
        /// Shares the default of YLigneDragDrop.
        /// </summary>
        public double XColonneDragDrop
        {
            get => (double)GetValue(XColonneDragDropProperty);

            set => SetValue(XColonneDragDropProperty, value);
        }

        private static void XColonneDragDropChange(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
