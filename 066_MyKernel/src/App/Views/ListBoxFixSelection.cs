/*
 * Attached boolean property for list items. Setting it to true on a ListBoxItem hooks a preview
 * mouse-down handler, and setting it back to false unhooks that handler. The handler selects the
 * enclosing ListViewItem when the click lands inside a button or combo box in that row.
 */
using System.Windows;

namespace App.Views
{
    internal static class ListBoxFixSelection
    {
        /// <summary>
        /// Registered with a default of false and a change callback. The property name comes from a
        /// text lookup.
        /// </summary>
        public static readonly DependencyProperty IsFixSelectionProperty = DependencyProperty.RegisterAttached(TextLookup.abt(1998384231), typeof(bool),
            typeof(ListBoxFixSelection), new PropertyMetadata(false, OnIsFixSelectionChanged));

        public static void SetIsFixSelection(DependencyObject d, bool e)
        {
            d.SetValue(IsFixSelectionProperty, e);
        }

        public static bool GetIsFixSelection(DependencyObject d)
        {
            return (bool)d.GetValue(IsFixSelectionProperty);
        }

        private static void OnIsFixSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            System.Windows.Controls.ListBoxItem? item = d as System.Windows.Controls.ListBoxItem;
            bool? nouveauChemin = e.NewValue as bool?;
            // Targets that are not ListBoxItem and values that are not bool are ignored. True
            // subscribes the one static handler and false removes it.
            if (item != null && nouveauChemin.HasValue)
            {
                if (nouveauChemin.Value)
                {
                    item.PreviewMouseLeftButtonDown += ListBoxItem_PreviewMouseLeftButtonDown;
                }
                else
                {
                    item.PreviewMouseLeftButtonDown -= ListBoxItem_PreviewMouseLeftButtonDown;
                }
            }
        }

        private static void ListBoxItem_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Controls.ListViewItem? item = GalroVik.RUI.Vue.Helpers.ControlHelper.FindAncestor<System.Windows.Controls.ListViewItem>(e.OriginalSource as DependencyObject);
            if (item != null)
            {
                // The event is not marked handled, so the button or combo box still receives the
                // click. This code only adds the row selection.
                if (GalroVik.RUI.Vue.Helpers.ControlHelper.FindAncestor<System.Windows.Controls.Primitives.ButtonBase>(e.OriginalSource as DependencyObject) != null
                    || GalroVik.RUI.Vue.Helpers.ControlHelper.FindAncestor<System.Windows.Controls.ComboBox>(e.OriginalSource as DependencyObject) != null)
                {
                    item.SetValue(System.Windows.Controls.ListBoxItem.IsSelectedProperty, true);
                }
            }
        }
    }
}
