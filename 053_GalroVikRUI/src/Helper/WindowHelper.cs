#region Using

using System.Linq;
using System.Windows;
using System.Windows.Input;
using MyCore.FW.Helper;
using GalroVik.RUI.Vue.Fenetres;

#endregion

namespace GalroVik.RUI.Helper
{
    /// <summary>
    /// Classe statique contenant des méthodes liées à la fenêtre principale
    /// </summary>
    public static class WindowHelper
    {
        #region Méthodes publiques statiques

        /// <summary>
        /// Met à jour le curseur.
        /// </summary>
        /// <param name="cursor">Le curseur.</param>
        public static void SetCursor(Cursor cursor)
        {
            // The call runs on the UI dispatcher so that it can be made from a background thread.
            // If there is no current application, nothing happens.
            Application.Current?.Dispatcher.Invoke(() =>
            {
                // Every open window gets the same cursor, so a busy state covers dialogs as well
                // as the main window.
                foreach (var window in Application.Current.Windows.OfType<Window>())
                {
                    if (window != null)
                        window.Cursor = cursor;
                }
            });
        }
        /// <summary>
        /// Met à jour le curseur en attente.
        /// </summary>
        public static void SetCursorWait()
        {
            SetCursor(Cursors.Wait);
        }

        /// <summary>
        /// Met à jour le curseur pas d'information.
        /// </summary>
        public static void SetCursorNull()
        {
            // A null cursor removes the override, and each window goes back to its normal cursor.
            SetCursor(null);
        }

        /// <summary>
        /// Adapte le cadre de dimensionnement de la fenêtre en fonction du contexte actuel.
        /// </summary>
        /// <param name="window">La fenêtre en question.</param>
        /// <param name="epaisseurBordure">Epaisseur de la bordure.</param>
        /// <param name="hauteurTitre">La hauteur du titre.</param>
        public static void AdapterCadreRedimensionnement(this IMyWindow window, double epaisseurBordure, double hauteurTitre)
        {
            if (window.MyWindowChrome != null)
            {
                // There is no resize border when the window is maximized or cannot be resized,
                // because there is no edge left to drag.
                if (window.WindowState == WindowState.Maximized || window.ResizeMode.IsIn(new[] { ResizeMode.CanMinimize, ResizeMode.NoResize }))
                {
                    window.MyWindowChrome.ResizeBorderThickness = new Thickness(0);
                    // When the window is maximized, the caption is made taller by the border
                    // thickness plus 3, so the title area still covers the strip at the top. For
                    // example, a 30 title with a 5 border gives a caption height of 38.
                    if (window.WindowState == WindowState.Maximized)
                        window.MyWindowChrome.CaptionHeight = hauteurTitre + epaisseurBordure + 3;
                    else
                        window.MyWindowChrome.CaptionHeight = hauteurTitre;
                }
                else
                {
                    // In a resizable window the border takes up the outer edge, so the caption
                    // loses that thickness. For example, a 30 title with a 5 border gives a
                    // caption height of 25.
                    window.MyWindowChrome.ResizeBorderThickness = new Thickness(epaisseurBordure);
                    window.MyWindowChrome.CaptionHeight = hauteurTitre - epaisseurBordure;
                }
            }
        }

        /// <summary>
        /// Centrer une fenêtre par rapport à une autre.
        /// </summary>
        /// <param name="fenetreACentrer">The fenetre à centrer.</param>
        /// <param name="fenetreDeReference">The fenetre de reférence.</param>
        public static void CentrerFenetreParRapportAReference(Window fenetreACentrer, Window fenetreDeReference)
        {
            // If either window is null, nothing happens.
            if (fenetreACentrer != null && fenetreDeReference != null)
            {
                // The reference window uses ActualWidth, but the window being centred uses Width.
                // So the window to centre needs an explicit Width and Height before this runs. For
                // example, a reference at Left 100 and 800 wide with a 400-wide window gives Left
                // 300.
                fenetreACentrer.Left = fenetreDeReference.Left + (fenetreDeReference.ActualWidth - fenetreACentrer.Width) / 2;
                fenetreACentrer.Top = fenetreDeReference.Top + (fenetreDeReference.ActualHeight - fenetreACentrer.Height) / 2;
            }
        }

        /// <summary>
        /// Détermine si une fenêtre chevauche une autre fenêtre.
        /// </summary>
        /// <param name="fenetreTested">The fenetre testee.</param>
        /// <param name="fenetreDeReference">The fenetre de reférence.</param>
        /// <returns></returns>
        public static bool IsFenetreChevauche(Window fenetreTested, Window fenetreDeReference)
        {
            if (fenetreTested != null && fenetreDeReference != null)
            {
                // Both rectangles use Width and Height, not the actual sizes. A window whose size
                // is set automatically can therefore make the test fail.
                var r1 = new Rect(fenetreTested.Left, fenetreTested.Top, fenetreTested.Width, fenetreTested.Height);
                var r2 = new Rect(fenetreDeReference.Left, fenetreDeReference.Top, fenetreDeReference.Width, fenetreDeReference.Height);

                return r1.IntersectsWith(r2);
            }

            // If either window is null, the result is false.
            return false;
        }

        /// <summary>
        /// Bring le window parmi les plus élevés que possible uis l'active.
        /// </summary>
        /// <param name="window">The window.</param>
        public static void BringToFront(Window window)
        {
            if (window != null)
            {
                // A minimized window has to be restored first, or Activate would leave it
                // minimized.
                if (window.WindowState == WindowState.Minimized)
                    window.WindowState = WindowState.Normal;

                window.Activate();
            }
        }
        #endregion
    }
}
