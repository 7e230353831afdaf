using MyCore.FW.Classe;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MyData.RUI.Vue.Composants
{
    /// <summary>
    /// Helper pour les canvas.
    /// </summary>
    public static class CanvasHelper
    {
        private static void ChangerZIndex(Canvas canvas, UIElement element, bool isPremier)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            // An element that is not a child of this canvas is rejected before any index changes.
            if (!canvas.Children.Contains(element))
                throw new InterneException("Canvas ne contient pas l'élément spécifié", "CANVAS_DO_NOT_CONTAINS_ELEMENT");

            int premier;

            // For the front, the target index is the count of non-collapsed children minus one;
            // for example 5 children with 1 collapsed gives 3.
            if (isPremier)
            {
                premier = -1;

                foreach (var child in canvas.Children)
                {
                    if (((UIElement)child).Visibility != Visibility.Collapsed)
                      premier++;
                }
            }
            else
            {
                premier = 0;
            }

            // Bringing to front shifts higher elements down by one; sending to back, with target
            // 0, shifts lower elements up by one.
            var decalageASens = premier == 0 ? 1 : -1;

            // The element's index is read before the loop, because the loop overwrites it when it
            // meets the element.
            var zIndexSelectionne = Panel.GetZIndex(element);

            foreach (UIElement itemElement in canvas.Children)
            {
                if (itemElement == element)
                {
                    Panel.SetZIndex(element, premier);
                    continue;
                }

                var zIndexItemElement = Panel.GetZIndex(itemElement);

                // Only elements on the far side of the moved element are shifted, which closes the
                // gap it leaves and keeps the others in their relative order.
                if ((isPremier && zIndexSelectionne < zIndexItemElement)
                  || (!isPremier && zIndexItemElement < zIndexSelectionne))
                {
                    Panel.SetZIndex(itemElement, zIndexItemElement + decalageASens);
                }
            }
        }

        /// <summary>
        /// Amène l'élément passé en paramètre au premier plan.
        /// </summary>
        /// <param name="canvas">Canvas contenant élément.</param>
        /// <param name="element">Element à amener au premier plan.</param>
        public static void BringToFront(this Canvas canvas, UIElement element)
      {
            ChangerZIndex(canvas, element, true);
      }

      /// <summary>
      /// Envoi l'élément passé en paramètre à l'arrière plan.
      /// </summary>
      /// <param name="canvas">Canvas contenant élément.</param>
      /// <param name="element">Element à amener au premier plan.</param>
      public static void SendToBack(this Canvas canvas, UIElement element)
      {
          ChangerZIndex(canvas, element, false);
      }
    }
}
