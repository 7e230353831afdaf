/*
 * Attached boolean property that, when set on an EditableTextBlock, subscribes a key handler so
 * that Tab moves editing to the next source field of the same Excel configuration. The handler
 * only acts while the block is in edition and its DataContext is a ChampSourceVM with a
 * configuration. It then clears that field's edition flag and sets the flag on the following
 * field, wrapping to the first, and consumes the Tab key.
 */
using System.Linq;
using System.Windows;
using MyKernel.RUI.Vue.Composants;
using MyKernel.RUI.VueModele;

namespace App.Views
{
    internal static class NavigationBehavior
    {
        #region Propriétés Dependency

        /// <summary>
        /// Navigue dans les champs sources de l'editableTextBlock avec la touche "Tab"
        /// </summary>
        public static readonly DependencyProperty IsActiverNavigationProperty =
            DependencyProperty.RegisterAttached("IsActiverNavigation", typeof(bool), typeof(NavigationBehavior),
                new PropertyMetadata(false, GererChoixConfigurationColonne));

        public static void SetIsActiverNavigation(DependencyObject element, bool value) =>
            element.SetValue(IsActiverNavigationProperty, value);

        public static bool GetIsActiverNavigation(DependencyObject element) =>
            (bool) element.GetValue(IsActiverNavigationProperty);

        #endregion

        #region Méthodes

        /// <summary>
        /// WPF calls this only when the value actually changes, so setting true twice does not
        /// subscribe twice. Elements that are not EditableTextBlock are ignored.
        /// </summary>
        private static void GererChoixConfigurationColonne(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is EditableTextBlock editableTextBlock)
            {
                if ((bool) e.NewValue)
                {
                    editableTextBlock.PreviewKeyDown += OnPreviewKeyDown;
                }
                else
                {
                    editableTextBlock.PreviewKeyDown -= OnPreviewKeyDown;
                }
            }
        }

        private static void OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Tab)
            {
                if (sender is EditableTextBlock editableTextBlock)
                {
                    if (editableTextBlock.IsInEdition)
                    {
                        if (editableTextBlock.DataContext is ChampSourceVM champSourceVm)
                        {
                            if (champSourceVm.GetConfigurationExcel() != null)
                            {
                                champSourceVm.IsInEdition = false;

                                // If the field is not found, IndexOf returns -1, so the next index
                                // is 0 and editing moves to the first field.
                                int idx = champSourceVm.GetConfigurationExcel().ChampsSource.IndexOf(champSourceVm);

                                // Example: with three fields and the third being edited, idx is 2,
                                // ElementAtOrDefault(3) is null, and editing wraps to the first
                                // field.
                                var sm = champSourceVm.GetConfigurationExcel().ChampsSource.ElementAtOrDefault(idx + 1);

                                if (sm != null)
                                {
                                    sm.IsInEdition = true;
                                }
                                else
                                {
                                    var first = champSourceVm.GetConfigurationExcel().ChampsSource.FirstOrDefault();
                                    if (first != null)
                                    {
                                        first.IsInEdition = true;
                                    }
                                }

                                // Marks the key as handled only after editing has moved, so WPF's
                                // default Tab focus change does not also run. If any condition
                                // above fails, Tab behaves normally.
                                e.Handled = true;
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
