/*
 * Moves the children of a canvas with the mouse and scrolls the enclosing ScrollViewer when the
 * pointer nears its edges. A left press inside an element marked as drag handle picks the direct
 * child under it, captures the mouse, flags that child and every selected child as being moved,
 * and starts a 10 ms timer. Each mouse move then either shifts those elements by the pointer
 * delta, clamped according to DragMode, or, when the pointer is in an edge band, hands them to the
 * timer, which shifts them and the scroll offsets together. The button release stops the timer,
 * clears the flags and releases capture. MeasureOverride reports the scaled extent of the
 * children, so the scroll area grows as elements are pushed past it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using MyData.RUI.Vue.Composants;
using GalroVik.RUI.Vue.Helpers;

namespace App.Views
{
    /// <summary>
    /// Canvas dont les éléments se déplacent à la souris, avec défilement automatique sur les bords.
    /// </summary>
    internal sealed partial class DragCanvas : Canvas
    {
        /// <summary>
        /// Pointer position in window coordinates at the last press or move; each move shifts
        /// elements by the difference from it and then overwrites it.
        /// </summary>
        private Point _PositionPrecedente;
        /// <summary>
        /// Set only when a press on a drag handle found a draggable child, and cleared on release;
        /// mouse moves are ignored while it is false.
        /// </summary>
        private bool _IsDeplacementEnCours;
        /// <summary>
        /// Enclosing ScrollViewer, looked up at the first successful press and then kept; while it
        /// is null no timer starts and DeplacerElement does no scroll-following.
        /// </summary>
        private ScrollViewer _ScrollViewer;
        /// <summary>
        /// Edge band of the last mouse move, tested by the timer as flags, so a corner holds two
        /// values such as Top and Left.
        /// </summary>
        private EdgeZone _ZoneCourante;
        private DispatcherTimer _TimerDefilement;
        /// <summary>
        /// True when the pointer is past the viewport edge rather than only inside the band; it
        /// doubles the timer step.
        /// </summary>
        private bool _IsHorsVue;
        private DragMode _DragMode;
        /// <summary>
        /// Read through GetCanBeDragged; a child becomes the dragged element only when this value
        /// is true on it.
        /// </summary>
        public static readonly DependencyProperty CanBeDraggedProperty;
        private UIElement _ElementDeplace;
        /// <summary>
        /// Shared by every instance of the canvas; GetPositionDansFenetre refreshes it when it no
        /// longer contains the canvas.
        /// </summary>
        private static Window _Fenetre;
        public static readonly DependencyProperty ScaleFactorProperty;
        /// <summary>
        /// Read through GetIsPoigneeDeplacement; a press starts a drag only on an element with this
        /// set or on something inside one.
        /// </summary>
        public static readonly DependencyProperty IsDragHandleProperty;
        /// <summary>
        /// Elements the timer shifts along with the scroll; cleared and refilled whenever the
        /// pointer changes edge zone.
        /// </summary>
        private readonly List<UIElement> _ElementsADefiler = new List<UIElement>();

        /// <summary>
        /// Constructeur.
        /// </summary>
        public DragCanvas()
        {
            // Default mode keeps dragged elements inside the canvas bounds on all four sides.
            DragMode = DragMode.AllowDragInView;
        }

        /// <summary>
        /// Mode de déplacement des éléments.
        /// </summary>
        public DragMode DragMode
        {
            private get { return _DragMode; }
            set { _DragMode = value; }
        }

        /// <summary>
        /// Returns false for null, which makes SetDraggedElement clear the dragged element when it
        /// receives null or when GetEnfantDirect found no child.
        /// </summary>
        private static bool GetCanBeDragged(UIElement element)
        {
            if (element == null)
            {
                return false;
            }
            return (bool)element.GetValue(CanBeDraggedProperty);
        }

        /// <summary>
        /// Retourne l'élément en cours de déplacement.
        /// </summary>
        public UIElement GetDraggedElement()
        {
            // In NoDragging mode no element is reported even if one was stored before the mode
            // changed.
            if (DragMode == DragMode.NoDragging)
            {
                return null;
            }
            return _ElementDeplace;
        }

        /// <summary>
        /// Définit l'élément en cours de déplacement.
        /// </summary>
        public void SetDraggedElement(UIElement element)
        {
            // The previous capture is released first, so SetDraggedElement(null), as done on
            // button release, ends the capture.
            if (_ElementDeplace != null)
            {
                _ElementDeplace.ReleaseMouseCapture();
            }
            if (DragMode == DragMode.NoDragging)
            {
                _ElementDeplace = null;
                return;
            }
            if (GetCanBeDragged(element))
            {
                _ElementDeplace = element;
                // Capturing keeps mouse moves and the release arriving at the canvas even when the
                // pointer leaves the element or the canvas.
                _ElementDeplace.CaptureMouse();
                return;
            }
            _ElementDeplace = null;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Children are measured without limits so each reports its full desired size wherever
            // it sits.
            Size tailleInfinie = new Size(double.PositiveInfinity, double.PositiveInfinity);
            double largeur = 0d;
            double hauteur = 0d;
            foreach (FrameworkElement element in InternalChildren)
            {
                if (element != null)
                {
                    element.Measure(tailleInfinie);
                    double gauche = GetLeft(element);
                    // A child with no Canvas.Left set gives NaN, treated as 0.
                    if (double.IsNaN(gauche))
                    {
                        gauche = 0d;
                    }
                    double echelle = ScaleFactor;
                    // Example: Left 100, desired width 50 and ScaleFactor 2 give a required width
                    // of (100 + 50) * 2 = 300.
                    largeur = Math.Max(largeur, (gauche + element.DesiredSize.Width) * echelle);
                    double haut = GetTop(element);
                    if (double.IsNaN(haut))
                    {
                        haut = 0d;
                    }
                    hauteur = Math.Max(hauteur, (haut + element.DesiredSize.Height) * echelle);
                }
            }
            return new Size(largeur, hauteur);
        }

        private Point GetPositionDansFenetre(MouseEventArgs e)
        {
            // The window is cached in a static field and looked up again when it is not an
            // ancestor of this canvas.
            if (_Fenetre == null || !_Fenetre.IsAncestorOf(this))
            {
                _Fenetre = ControlHelper.FindAncestor<Window>(this);
            }
            // Measured against the window rather than the canvas, so deltas follow the pointer on
            // screen and are not shifted when the canvas scrolls.
            return e.GetPosition(_Fenetre);
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // Cleared before any test so that a press outside a drag handle leaves no drag active.
            _IsDeplacementEnCours = false;
            _PositionPrecedente = GetPositionDansFenetre(e);
            if (!IsDansPoigneeDeplacement(e.OriginalSource as DependencyObject))
            {
                return;
            }
            // The handle may sit deep inside a child; the child directly in Children is the one
            // moved.
            SetDraggedElement(GetEnfantDirect(e.OriginalSource as DependencyObject));
            if (_ElementDeplace == null)
            {
                return;
            }
            _IsDeplacementEnCours = true;
            // Raised above its siblings so it is drawn over them while moving.
            CanvasHelper.BringToFront(this, _ElementDeplace);
            foreach (UIElement enfant in Children)
            {
                // Selected children move with the dragged one; a child that never set IsSelected
                // reads the default false.
                if (enfant == _ElementDeplace || (bool)enfant.GetValue(ListBoxItem.IsSelectedProperty))
                {
                    enfant.SetValue(DraggableResizableItem.IsEnCoursDeplacementProperty, true);
                }
            }
            if (_ScrollViewer == null)
            {
                _ScrollViewer = ControlHelper.FindAncestor<ScrollViewer>(this);
            }
            // Resets the edge state; the timer starts only when a ScrollViewer was found.
            DemarrerDefilement();
        }

        private static bool IsDansPoigneeDeplacement(DependencyObject source)
        {
            // Walks up from the clicked element through visual parents, or logical parents for
            // non-visual content, until a drag handle is found or the root is passed.
            DependencyObject courant = source;
            do
            {
                if (courant is UIElement element && GetIsPoigneeDeplacement(element))
                {
                    return true;
                }
                if (courant is Visual)
                {
                    courant = VisualTreeHelper.GetParent(courant);
                }
                else
                {
                    courant = LogicalTreeHelper.GetParent(courant);
                }
            } while (courant != null);
            return false;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (_ElementDeplace == null || !_IsDeplacementEnCours)
            {
                return;
            }
            Point position = GetPositionDansFenetre(e);
            if (!e.Handled)
            {
                // Unless another handler already handled it, the event is marked handled when the
                // pointer moved less than the system minimum drag distance on either axis; the
                // elements are still moved by that small delta below.
                if (Math.Abs(position.X - _PositionPrecedente.X) < SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(position.Y - _PositionPrecedente.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    e.Handled = true;
                }
            }
            // Position relative to the viewport, so the edge test matches the visible area rather
            // than the scrolled canvas.
            Point positionDansVue = e.GetPosition(_ScrollViewer);
            Tuple<EdgeZone, bool> zone = GetZoneBord(positionDansVue);
            if (zone.Item1 != _ZoneCourante)
            {
                // On a change of zone the previous scroll set is dropped and the loop refills it,
                // so the timer only shifts elements collected for the current zone.
                _ElementsADefiler.Clear();
            }
            foreach (UIElement enfant in Children)
            {
                if (enfant == _ElementDeplace || (bool)enfant.GetValue(ListBoxItem.IsSelectedProperty))
                {
                    if (zone.Item1 == EdgeZone.None)
                    {
                        // Elements follow the pointer directly only outside the edge bands; inside
                        // a band the timer moves them instead.
                        DeplacerElement(position, enfant);
                    }
                    if (zone.Item1 != _ZoneCourante)
                    {
                        _ElementsADefiler.Add(enfant);
                    }
                }
            }
            _ZoneCourante = zone.Item1;
            _IsHorsVue = zone.Item2;
            _PositionPrecedente = position;
        }

        /// <summary>
        /// Example with a viewport 500 wide: X = 480 is above 470, giving Right; X = 510 is also
        /// past 500, so the pointer counts as out of view. Left and Top are tested first and win
        /// when the viewport is narrower than two bands.
        /// </summary>
        private Tuple<EdgeZone, bool> GetZoneBord(Point position)
        {
            int largeurBord = 30;
            EdgeZone zone = EdgeZone.None;
            bool isHorsVue = false;
            if (position.X < largeurBord)
            {
                zone |= EdgeZone.Left;
                if (position.X < 0d)
                {
                    isHorsVue = true;
                }
            }
            else if (_ScrollViewer != null && position.X > _ScrollViewer.ViewportWidth - largeurBord)
            {
                zone |= EdgeZone.Right;
                if (position.X > _ScrollViewer.ViewportWidth)
                {
                    isHorsVue = true;
                }
            }
            if (position.Y < largeurBord)
            {
                zone |= EdgeZone.Top;
                if (position.Y < 0d)
                {
                    isHorsVue = true;
                }
            }
            else if (_ScrollViewer != null && position.Y > _ScrollViewer.ViewportHeight - largeurBord)
            {
                zone |= EdgeZone.Bottom;
                if (position.Y > _ScrollViewer.ViewportHeight)
                {
                    isHorsVue = true;
                }
            }
            return new Tuple<EdgeZone, bool>(zone, isHorsVue);
        }

        private void DeplacerElement(Point position, UIElement element)
        {
            Size taille = element.RenderSize;
            double gauche = GetLeft(element) + (position.X - _PositionPrecedente.X);
            // Both bounded modes keep the element from going left of or above the canvas origin;
            // only AllowDragInView also bounds the right and bottom edges.
            if (DragMode == DragMode.AllowDragInView || DragMode == DragMode.AllowDragOutOfViewOnlyBottomRight)
            {
                if (gauche < 0d)
                {
                    gauche = 0d;
                }
            }
            if (DragMode == DragMode.AllowDragInView && gauche + taille.Width > ActualWidth)
            {
                // Example: canvas 800 wide, element 100 wide, new left 710 overflows (810 > 800)
                // and becomes 700.
                gauche = ActualWidth - taille.Width;
            }
            double haut = GetTop(element) + (position.Y - _PositionPrecedente.Y);
            if (DragMode == DragMode.AllowDragInView || DragMode == DragMode.AllowDragOutOfViewOnlyBottomRight)
            {
                if (haut < 0d)
                {
                    haut = 0d;
                }
            }
            if (DragMode == DragMode.AllowDragInView && haut + taille.Height > ActualHeight)
            {
                haut = ActualHeight - taille.Height;
            }
            SetLeft(element, gauche);
            SetTop(element, haut);
            // Fixed 21-pixel margin added below the element's top when deciding to scroll down.
            int hauteurMarge = 21;
            if (_ScrollViewer != null)
            {
                double nouveauHaut = GetTop(element);
                if (nouveauHaut < _ScrollViewer.VerticalOffset)
                {
                    // Element moved above the visible area: the view scrolls so its top is at the
                    // top edge.
                    _ScrollViewer.ScrollToVerticalOffset(nouveauHaut);
                }
                else if (nouveauHaut + hauteurMarge > _ScrollViewer.VerticalOffset + _ScrollViewer.ViewportHeight)
                {
                    // Measure is invalidated first so the canvas can grow and the larger offset
                    // becomes reachable.
                    InvalidateMeasure();
                    _ScrollViewer.ScrollToVerticalOffset(nouveauHaut + hauteurMarge - _ScrollViewer.ViewportHeight);
                }
                double nouvelleGauche = GetLeft(element);
                if (nouvelleGauche < _ScrollViewer.HorizontalOffset)
                {
                    _ScrollViewer.ScrollToHorizontalOffset(nouvelleGauche);
                    // After scrolling left the right-edge test is skipped.
                    return;
                }
                if (nouvelleGauche + element.RenderSize.Width > _ScrollViewer.HorizontalOffset + _ScrollViewer.ViewportWidth)
                {
                    InvalidateMeasure();
                    _ScrollViewer.ScrollToHorizontalOffset(nouvelleGauche + element.RenderSize.Width - _ScrollViewer.ViewportWidth);
                }
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            // The timer stops on every release, even when no drag was running.
            ArreterDefilement();
            if (!_IsDeplacementEnCours)
            {
                return;
            }
            _IsDeplacementEnCours = false;
            if (GetDraggedElement() != null)
            {
                foreach (UIElement enfant in Children)
                {
                    // Every child is cleared, not only those flagged at the press.
                    enfant.SetValue(DraggableResizableItem.IsEnCoursDeplacementProperty, false);
                }
            }
            SetDraggedElement(null);
            // Remeasures so the scroll extent fits the final positions.
            InvalidateMeasure();
        }

        private void DemarrerDefilement()
        {
            _ZoneCourante = EdgeZone.None;
            _IsHorsVue = false;
            if (_ScrollViewer == null)
            {
                return;
            }
            // A new timer is created on each press; ArreterDefilement detaches and drops the
            // previous one on release.
            _TimerDefilement = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(10d) };
            _TimerDefilement.Tick += OnTimerDefilementTick;
            _TimerDefilement.Start();
        }

        private void ArreterDefilement()
        {
            _ZoneCourante = EdgeZone.None;
            _IsHorsVue = false;
            if (_TimerDefilement != null)
            {
                _TimerDefilement.Stop();
                _TimerDefilement.Tick -= OnTimerDefilementTick;
                _TimerDefilement = null;
            }
        }

        private void OnTimerDefilementTick(object sender, EventArgs e)
        {
            // Step of 10 pixels per tick, or 20 while the pointer is out of view; at 10 ms per
            // tick that is about 1000 or 2000 pixels per second.
            int pas = 10 * (_IsHorsVue ? 2 : 1);
            if ((_ZoneCourante & EdgeZone.Top) != 0)
            {
                foreach (UIElement element in _ElementsADefiler)
                {
                    double haut = GetTop(element) - pas;
                    if (haut < 0d)
                    {
                        // Scrolling up or left stops elements at 0 so they never get negative
                        // coordinates.
                        haut = 0d;
                    }
                    SetTop(element, haut);
                }
                _ScrollViewer.ScrollToVerticalOffset(_ScrollViewer.VerticalOffset - pas);
            }
            if ((_ZoneCourante & EdgeZone.Bottom) != 0)
            {
                foreach (UIElement element in _ElementsADefiler)
                {
                    double haut = GetTop(element) + pas;
                    SetTop(element, haut);
                }
                // Moving down or right invalidates measure before scrolling so the canvas grows
                // ahead of the offset.
                InvalidateMeasure();
                _ScrollViewer.ScrollToVerticalOffset(_ScrollViewer.VerticalOffset + pas);
            }
            if ((_ZoneCourante & EdgeZone.Left) != 0)
            {
                foreach (UIElement element in _ElementsADefiler)
                {
                    double gauche = GetLeft(element) - pas;
                    if (gauche < 0d)
                    {
                        gauche = 0d;
                    }
                    SetLeft(element, gauche);
                }
                _ScrollViewer.ScrollToHorizontalOffset(_ScrollViewer.HorizontalOffset - pas);
            }
            if ((_ZoneCourante & EdgeZone.Right) != 0)
            {
                foreach (UIElement element in _ElementsADefiler)
                {
                    double gauche = GetLeft(element) + pas;
                    SetLeft(element, gauche);
                }
                InvalidateMeasure();
                _ScrollViewer.ScrollToHorizontalOffset(_ScrollViewer.HorizontalOffset + pas);
            }
        }

        private UIElement GetEnfantDirect(DependencyObject source)
        {
            // Climbs the visual tree, or the logical tree for non-visual content, until reaching
            // an element held directly in Children; returns null when the source is outside them.
            while (source != null)
            {
                UIElement element = source as UIElement;
                if (element != null && Children.Contains(element))
                {
                    return element;
                }
                if (source is Visual || source is Visual3D)
                {
                    source = VisualTreeHelper.GetParent(source);
                }
                else
                {
                    source = LogicalTreeHelper.GetParent(source);
                }
            }
            return null;
        }

        /// <summary>
        /// Facteur d'échelle appliqué à la taille mesurée.
        /// </summary>
        public double ScaleFactor
        {
            // Scale applied in MeasureOverride to the children's extent.
            get { return (double)GetValue(ScaleFactorProperty); }
            set { SetValue(ScaleFactorProperty, value); }
        }

        /// <summary>
        /// Indique si l'élément sert de poignée de déplacement.
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        public static bool GetIsPoigneeDeplacement(UIElement element)
        {
            // Attached accessor behind the drag handle test in IsDansPoigneeDeplacement.
            return (bool)element.GetValue(IsDragHandleProperty);
        }

        /// <summary>
        /// Définit si l'élément sert de poignée de déplacement.
        /// </summary>
        public static void SetIsPoigneeDeplacement(UIElement element, bool value)
        {
            element.SetValue(IsDragHandleProperty, value);
        }
    }
}
