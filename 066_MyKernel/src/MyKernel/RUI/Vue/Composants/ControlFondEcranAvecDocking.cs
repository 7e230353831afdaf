/*
 * A templated control that holds layout content and settings for its control template. It carries
 * top, bottom and left elements, a brush for the left area, a minimum height for the bottom area
 * and a fill flag for the bottom. All six values are dependency properties registered in the
 * static constructor with no change callbacks. No method here reads them, so the template alone
 * decides how they are laid out.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MyKernel.RUI.Vue.Composants
{
    /// <summary>
    /// The attribute is metadata only. This class never calls FindName for btnHelp, so any handler
    /// for that button has to come from the template or from elsewhere.
    /// </summary>
    [TemplatePart(Name = KeyPartHelp, Type = typeof(Button))]
    public sealed class ControlFondEcranAvecDocking : Control
    {
        #region Constantes

        private const string KeyPartHelp = "btnHelp";

        #endregion

        #region Constructeurs

        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public ControlFondEcranAvecDocking()
        {}

        #endregion

        #region Constructeurs statiques

        /// <summary>
        /// The default brush object given here is the default for every instance that does not set
        /// its own value.
        /// </summary>
        static ControlFondEcranAvecDocking()
        {
            // Docking Top
            DockingTopProperty = DependencyProperty.Register(nameof(DockingTop), typeof(UIElement), typeof(ControlFondEcranAvecDocking), new UIPropertyMetadata(null));

            // Docking Bottom
            DockingBottomProperty = DependencyProperty.Register(nameof(DockingBottom), typeof(UIElement), typeof(ControlFondEcranAvecDocking), new UIPropertyMetadata(null));

            // Docking Left
            DockingLeftProperty = DependencyProperty.Register(nameof(DockingLeft), typeof(UIElement), typeof(ControlFondEcranAvecDocking), new UIPropertyMetadata(null));

            // Background Left
            BackgroundDockingLeftProperty = DependencyProperty.Register(nameof(BackgroundDockingLeft), typeof(Brush), typeof(ControlFondEcranAvecDocking), new UIPropertyMetadata(GalroVik.RUI.Vue.Resources.Couleurs.GrisEB));

            // Docking Bottom Min Height
            DockingBottomMinHeightProperty = DependencyProperty.Register(nameof(DockingBottomMinHeight), typeof(double), typeof(ControlFondEcranAvecDocking), new UIPropertyMetadata(159d));

            // Docking Bottom is fills
            IsDockingBottomFillsProperty = DependencyProperty.Register(nameof(IsDockingBottomFills), typeof(bool), typeof(ControlFondEcranAvecDocking), new UIPropertyMetadata(false));
        }

        #endregion

        #region Propriétés

        /// <summary>
        /// Docking Top
        /// </summary>
        public UIElement DockingTop
        {
            get
            {
                // The property is registered as UIElement, and SetValue rejects values of other
                // types, so this cast does not fail on a stored value. It returns null by default.
                return (UIElement)GetValue(DockingTopProperty);
            }
            set
            {
                SetValue(DockingTopProperty, value);
            }
        }

        /// <summary>
        /// Docking Bottom
        /// </summary>
        public UIElement DockingBottom
        {
            get
            {
                return (UIElement)GetValue(DockingBottomProperty);
            }
            set
            {
                SetValue(DockingBottomProperty, value);
            }
        }

        /// <summary>
        /// Docking Left
        /// </summary>
        public UIElement DockingLeft
        {
            get
            {
                return (UIElement)GetValue(DockingLeftProperty);
            }
            set
            {
                SetValue(DockingLeftProperty, value);
            }
        }

        /// <summary>
        /// Background Docking Left
        /// </summary>
        public Brush BackgroundDockingLeft
        {
            get
            {
                return (Brush)GetValue(BackgroundDockingLeftProperty);
            }
            set
            {
                SetValue(BackgroundDockingLeftProperty, value);
            }
        }

        /// <summary>
        /// Min Height Docking Bottom
        /// </summary>
        public double DockingBottomMinHeight
        {
            get
            {
                return (double)GetValue(DockingBottomMinHeightProperty);
            }
            set
            {
                SetValue(DockingBottomMinHeightProperty, value);
            }
        }

        /// <summary>
        /// Is Docking Bottom is Fills ?
        /// </summary>
        public bool IsDockingBottomFills
        {
            // Nothing in this class reacts to this flag. Its only effect comes through whatever
            // the template binds it to.
            get
            {
                return (bool)GetValue(IsDockingBottomFillsProperty);
            }
            set
            {
                SetValue(IsDockingBottomFillsProperty, value);
            }
        }

        #endregion

        #region Propriétés de dépendance

        /// <summary>
        /// Docking Top
        /// </summary>
        public static readonly DependencyProperty DockingTopProperty;

        /// <summary>
        /// Docking Bottom
        /// </summary>
        public static readonly DependencyProperty DockingBottomProperty;

        /// <summary>
        /// Docking Left
        /// </summary>
        public static readonly DependencyProperty DockingLeftProperty;

        /// <summary>
        /// Background Docking Left
        /// </summary>
        public static readonly DependencyProperty BackgroundDockingLeftProperty;

        /// <summary>
        /// Min Height Docking Bottom
        /// </summary>
        public static readonly DependencyProperty DockingBottomMinHeightProperty;

        /// <summary>
        /// Is Docking Bottom is Fills ?
        /// </summary>
        public static readonly DependencyProperty IsDockingBottomFillsProperty;

        #endregion
    }
}
