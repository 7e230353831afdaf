/*
 * Positions context menus by storing horizontal and vertical placement values on the menu each
 * time it opens. Setting ContextMenuSetter on a ContextMenu hooks its Opened event. On opening, a
 * reference point is taken from an attached MenuSandwich flagged with SuNeSOuvrePasTout, otherwise
 * from the placement target, otherwise from the mouse. That point is compared with the menu's
 * offsets to choose Left or Right and ToTop or Standard.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GalroVik.RUI.Composant;

namespace GalroVik.RUI.Vue.ProprietesAttacheds
{
    /// <summary>
    /// Gestion du Placement et Offset des context menu
    /// </summary>
    public static class ContextMenuAttached
    {
        /// <summary>
        /// The static constructor runs before any static member is used, so every property field is
        /// set before any Get or Set call. ContextMenuSetter is the only property with a change
        /// callback.
        /// </summary>
        static ContextMenuAttached()
        {
            HorizontalPlacementProperty = DependencyProperty.RegisterAttached("HorizontalPlacement", typeof(EnumHorizontalPlacement), typeof(ContextMenuAttached), new PropertyMetadata(EnumHorizontalPlacement.Right));
            VerticalPlacementProperty = DependencyProperty.RegisterAttached("VerticalPlacement", typeof(EnumVerticalPlacement), typeof(ContextMenuAttached), new PropertyMetadata(EnumVerticalPlacement.Standard));
            ContextMenuSetterProperty = DependencyProperty.RegisterAttached("ContextMenuSetter", typeof(ContextMenu), typeof(ContextMenuAttached), new PropertyMetadata(null, new PropertyChangedCallback(ContextMenu_Opened)));
            MenuSandwichProperty = DependencyProperty.RegisterAttached("MenuSandwich", typeof(MenuSandwich), typeof(ContextMenuAttached), new PropertyMetadata(null));
        }

        #region Placement et Offset

        /// <summary>
        /// Horizontal Placement
        /// </summary>
        public static readonly DependencyProperty HorizontalPlacementProperty;
        public static void SetHorizontalPlacement(DependencyObject element, EnumHorizontalPlacement value)
        {
            element.SetValue(HorizontalPlacementProperty, value);
        }
        public static EnumHorizontalPlacement GetHorizontalPlacement(DependencyObject element)
        {
            return (EnumHorizontalPlacement)element.GetValue(HorizontalPlacementProperty);
        }

        /// <summary>
        /// Vertical Placement
        /// </summary>
        public static readonly DependencyProperty VerticalPlacementProperty;
        public static void SetVerticalPlacement(DependencyObject element, EnumVerticalPlacement value)
        {
            element.SetValue(VerticalPlacementProperty, value);
        }
        public static EnumVerticalPlacement GetVerticalPlacement(DependencyObject element)
        {
            return (EnumVerticalPlacement)element.GetValue(VerticalPlacementProperty);
        }

        public static readonly DependencyProperty ContextMenuSetterProperty;
        public static void SetContextMenuSetter(DependencyObject element, ContextMenu value)
        {
            element.SetValue(ContextMenuSetterProperty, value);
        }
        public static ContextMenu GetContextMenuSetter(DependencyObject element)
        {
            return (ContextMenu)element.GetValue(ContextMenuSetterProperty);
        }

        static void ContextMenu_Opened(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the property is set on a ContextMenu itself; on any other element the
            // value is just stored.
            ContextMenu menu = d as ContextMenu;
            if (menu != null)
            {
                menu.Opened += ContextMenu_Opened;
            }
        }
        static void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = sender as ContextMenu;
            if (menu != null)
            {
                Point position;
                var ms = GetMenuSandwich(menu);
                // The sandwich flag is one-shot: its position is used once and the flag is reset.
                if (ms != null && ms.SuNeSOuvrePasTout)
                {
                    position = ms.TranslatePoint(new Point(0, 0), menu);
                    ms.SuNeSOuvrePasTout = false;
                }
                else if (menu.PlacementTarget != null)
                {
                    position = menu.PlacementTarget.TranslatePoint(new Point(0, 0), menu);
                }
                else
                {
                    // With no placement target, the mouse position is used. A menu linked to a
                    // MenuSandwich is switched to mouse-point placement before the offsets below
                    // are read.
                    position = Mouse.GetPosition(menu);
                    InitContextMenu(menu, ms);
                }

                // A reference point beyond the negated horizontal offset gives Left. With
                // HorizontalOffset -5, X = 10 gives 10 > 5, so Left, while X = 3 gives Right.
                // Vertically, with VerticalOffset -11, Y = 20 gives ToTop and Y = 4 gives
                // Standard.
                if (position.X > -menu.HorizontalOffset)
                {
                    SetHorizontalPlacement(menu, EnumHorizontalPlacement.Left);
                }
                else
                {
                    SetHorizontalPlacement(menu, EnumHorizontalPlacement.Right);
                }

                if (position.Y > -menu.VerticalOffset)
                {
                    SetVerticalPlacement(menu, EnumVerticalPlacement.ToTop);
                }
                else
                {
                    SetVerticalPlacement(menu, EnumVerticalPlacement.Standard);
                }
            }
        }

        /// <summary>
        /// Does nothing without a MenuSandwich. Otherwise the menu opens at the mouse with fixed
        /// offsets, which the comparisons in the Opened handler then use in the same call.
        /// </summary>
        static void InitContextMenu(ContextMenu menu, MenuSandwich ms)
        {
            if (ms != null)
            {
                menu.PlacementTarget = null;
                menu.Placement = PlacementMode.MousePoint;
                menu.VerticalOffset = -11;
                menu.HorizontalOffset = -5;
            }
        }

        #endregion

        #region MenuSadwich

        /// <summary>
        /// MenuSandwich
        /// </summary>
        public static readonly DependencyProperty MenuSandwichProperty;
        public static void SetMenuSandwich(DependencyObject element, MenuSandwich value)
        {
            element.SetValue(MenuSandwichProperty, value);
        }
        public static MenuSandwich GetMenuSandwich(DependencyObject element)
        {
            return (MenuSandwich)element.GetValue(MenuSandwichProperty);
        }

        #endregion
    }
}
