namespace MyData.RUI.Vue.Composants
{
  using MyCore.FW.Helper;
  using MyKernel.RUI.Helper;
  using GalroVik.RUI.Vue.ProprietesAttacheds;
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Shapes;
  using System.Windows.Threading;

  /// <summary>
  /// Contrôle de mapping basé sur une gestionnaire de curseur, la gestion de zoom et la prise de la liste boxDragCanvas
  /// </summary>
  [TemplatePart(Name = "PART_Grille", Type = typeof(Grid))]
  [TemplatePart(Name = "PART_Scroll", Type = typeof(ScrollViewer))]
  [TemplatePart(Name = "PART_SelectionBox", Type = typeof(Rectangle))]
  public abstract class ControlMappingBase : ItemsControl
  {
    /// <summary>
    /// ListeBox de dessin.
    /// </summary>
    protected ListBoxDragCanvasBase _ListBoxDragCanvas;

    /// <summary>
    /// Conteneur grille
    /// </summary>
    private Grid _grille;

    /// <summary>
    /// Scroller principal.
    /// </summary>
    private ScrollViewer _ecran;

    /// <summary>
    /// Boite de sélection.
    /// </summary>
    private Rectangle _selectionBox;

    /// <summary>
    /// Point de départ de la selection.
    /// </summary>
    private Point _depart;

    /// <summary>
    /// Moving.
    /// </summary>
    private bool _moving;

    /// <summary>
    /// SelectionChange
    /// </summary>
    private EventHandler<MouseMoveEventArgs> _selectionChange;

    /// <summary>
    /// Panning.
    /// </summary>
    private Point _panningOrigin;

    /// <summary>
    /// Horizontal Origin.
    /// </summary>
    private double _hOrigin = 1;

    /// <summary>
    /// Vertical Origin.
    /// </summary>
    private double _vOrigin = 1;

    static ControlMappingBase()
    {
      ZoomPropertyNomMembre = ReflexionHelper<ControlMappingBase>.GetNomMembreAvecAjout(e => e.Zoom);
      ZoomProperty = DependencyProperty.Register(ZoomPropertyNomMembre, typeof(Double), typeof(ControlMappingBase), new UIPropertyMetadata(1D, OnZoomChanged));

      IsCalculEnCoursPropertyNomMembre = ReflexionHelper<ControlMappingBase>.GetNomMembreSansAjout(e => e.IsCalculEnCours);
      IsCalculEnCoursProperty = DependencyProperty.Register(IsCalculEnCoursPropertyNomMembre, typeof(Boolean), typeof(ControlMappingBase), new FrameworkPropertyMetadata(false,
        FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsCalculEnCoursChanged));
    }

    #region Propriétés

    /// <summary>
    /// Conteneur grille
    /// </summary>
    internal Grid GetPartGrille()
    {
      return _grille;
    }

    /// <summary>
    /// Définit le conteneur grille
    /// </summary>
    private void SetPartGrille(Grid grille)
    {
      _grille = grille;
    }

    /// <summary>
    /// Scroller principal.
    /// </summary>
    internal ScrollViewer GetPartScroll()
    {
      return _ecran;
    }

    /// <summary>
    /// Définit le scroller principal.
    /// </summary>
    private void SetPartScroll(ScrollViewer ecran)
    {
      _ecran = ecran;
    }

    #endregion

    #region Méthodes

    /// <summary>
    /// Rafraichi la scrollBar
    /// </summary>
    protected abstract void RafraichirScrollBar();

    /// <summary>
    /// Lorsqu'on applique le template.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      SetPartGrille(Template.FindName("PART_Grille", this) as Grid);
      if (GetPartGrille() != null)
      {
        GetPartGrille().MouseDown += OnMouseDown;
        GetPartGrille().MouseUp += OnMouseUp;
        GetPartGrille().MouseMove += OnMouseMove;
        GetPartGrille().MouseWheel += OnGridMouseWheel;
      }

      SetPartScroll(Template.FindName("PART_Scroll", this) as ScrollViewer);

      if (GetPartScroll() != null)
      {
        //A la détection du clique souris et de création d'une origine
        GetPartScroll().PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;

        //Lors du déplacement du clique on fait un scroll en fonction du déplacement
        GetPartScroll().PreviewMouseMove += OnPreviewMouseMove;

        //On libère la souris lors du relâchement du clique
        GetPartScroll().PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;

        // Scrolling while dragging is enabled only when the template provides the scroll part.
        ScrollOnDragAttached.SetScrollOnDragDrop(this, true);
      }

      _selectionBox = Template.FindName("PART_SelectionBox", this) as Rectangle;
    }

    /// <summary>
    /// Lors de l'appui sur le bouton gauche de la souris.
    /// </summary>
    /// <param name="sender">Objet ayant levé la sélection.</param>
    /// <param name="e">Arguments de souris.</param>
    private void OnMouseDown(object sender, MouseButtonEventArgs e)
    {
      // The grid captures the mouse so the selection box keeps following the pointer and the
      // release is still seen outside the grid.
      _moving = true;
      _depart = e.GetPosition(GetPartGrille());
      GetPartGrille().CaptureMouse();
      Canvas.SetLeft(_selectionBox, _depart.X);
      Canvas.SetTop(_selectionBox, _depart.Y);
      _selectionBox.Width = 0;
      _selectionBox.Height = 0;
      _selectionBox.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Lors du relâchement du bouton gauche de la souris.
    /// </summary>
    /// <param name="sender">Objet ayant levé la sélection.</param>
    /// <param name="e">Arguments de souris.</param>
    private void OnMouseUp(object sender, MouseButtonEventArgs e)
    {
      // A release without a matching press on the grid is ignored, so capture is not released
      // twice.
      if (!_moving)
        return;

      _moving = false;
      GetPartGrille().ReleaseMouseCapture();
      _selectionBox.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Lors du déplacement de la souris.
    /// </summary>
    /// <param name="sender">Objet ayant levé la sélection.</param>
    /// <param name="e">Arguments de souris.</param>
    private void OnMouseMove(object sender, MouseEventArgs e)
    {
      if (!_moving)
        return;

      var position = e.GetPosition(GetPartGrille());

      // The box is normalised so Width and Height stay positive whichever way the drag goes from
      // the start point.
      if (_depart.X < position.X)
      {
        Canvas.SetLeft(_selectionBox, _depart.X);
        _selectionBox.Width = position.X - _depart.X;
      }
      else
      {
        Canvas.SetLeft(_selectionBox, position.X);
        _selectionBox.Width = _depart.X - position.X;
      }

      if (_depart.Y < position.Y)
      {
        Canvas.SetTop(_selectionBox, _depart.Y);
        _selectionBox.Height = position.Y - _depart.Y;
      }
      else
      {
        Canvas.SetTop(_selectionBox, position.Y);
        _selectionBox.Height = _depart.Y - position.Y;
      }

      if (_selectionChange == null)
        return;

      var args = new MouseMoveEventArgs();
      // The bounds sent to listeners come from the raw start and current points; Rect normalises
      // them the same way as the box.
      args.SetBounds(new Rect(_depart, position));
      _selectionChange(this, args);
    }

    /// <summary>
    /// Zoom.
    /// </summary>
    internal void OnGridMouseWheel(object sender, MouseWheelEventArgs e)
    {
      // Without Ctrl the wheel is left to normal scrolling.
      if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
      {
        var positionSouris = Mouse.GetPosition(_ListBoxDragCanvas.GetDragSource());
        // Each notch multiplies or divides the zoom by 1.05, so one notch in and one out returns
        // to the same value.
        if (e.Delta > 0)
          Zoom *= 1.05;
        else
          Zoom /= 1.05;

        // The position is read again after the zoom to measure how far the content moved under the
        // pointer.
        var positionSouris2 = Mouse.GetPosition(_ListBoxDragCanvas.GetDragSource()); //Position de la souris après le zoom

        //On va centrer le zoom avec la souris
        GetPartScroll().ScrollToHorizontalOffset(GetPartScroll().HorizontalOffset - ((positionSouris2.X - positionSouris.X) * Zoom));
        // The offset is corrected by the pointer shift times the new zoom, so the point under the
        // mouse stays roughly fixed; for example a shift of 10 units at zoom 2 scrolls back 20.
        GetPartScroll().ScrollToVerticalOffset(GetPartScroll().VerticalOffset - ((positionSouris2.Y - positionSouris.Y) * Zoom));
      }
    }

    /// <summary>
    /// Evénement de changement de sélection
    /// </summary>
    public event EventHandler<MouseMoveEventArgs> SelectionChange
    {
      add { _selectionChange += value; }
      remove { _selectionChange -= value; }
    }

    #endregion

    #region Panning et scroll

    /// <summary>
    /// A la détection du clique souris et de création d'une origine.
    /// </summary>
    /// <param name="sender">Objet ayant levé la sélection.</param>
    /// <param name="e">Arguments de souris.</param>
    private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Panning only starts while Space is held; otherwise the click continues to the grid for
      // rubber-band selection.
      if (!Keyboard.IsKeyDown(Key.Space))
        return;


      ScrollViewer scv = (ScrollViewer)sender;
      _panningOrigin = e.GetPosition(scv);
      _hOrigin = scv.HorizontalOffset;
      _vOrigin = scv.VerticalOffset;
      scv.CaptureMouse();
      Mouse.OverrideCursor = CursorsHelper.ClosedHand;
      // The event is marked handled so the grid does not also start a selection box.
      e.Handled = true;
    }

    /// <summary>
    /// Lors du déplacement du clique on fait un scroll en fonction du déplacement
    /// </summary>
    /// <param name="sender">Objet ayant levé la sélection.</param>
    /// <param name="e">Arguments de souris.</param>
    private void OnPreviewMouseMove(object sender, MouseEventArgs e)
    {
      ScrollViewer scv = (ScrollViewer)sender;
      if (scv.IsMouseCaptured)
      {
        // The offset is set from the origin plus the total drag distance, not added per move, so
        // small errors do not build up.
        scv.ScrollToHorizontalOffset(_hOrigin + (_panningOrigin.X - e.GetPosition(scv).X));
        scv.ScrollToVerticalOffset(_vOrigin + (_panningOrigin.Y - e.GetPosition(scv).Y));
      }
    }

    /// <summary>
    /// On libère la souris lors du relâchement du clique
    /// </summary>
    /// <param name="sender">Objet ayant levé la sélection.</param>
    /// <param name="e">Arguments de souris.</param>
    private void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      ScrollViewer scv = (ScrollViewer)sender;
      if (scv.IsMouseCaptured)
      {
        scv.ReleaseMouseCapture();
      }
      // The cursor is reset on every left release, even when no panning was under way.
      Mouse.OverrideCursor = null;
    }
    #endregion

    #region ZoomProperty

    /// <summary>
    /// Zoom Propriété.
    /// </summary>
    private static readonly string ZoomPropertyNomMembre;

    /// <summary>
    /// Zoom.
    /// </summary>
    public static readonly DependencyProperty ZoomProperty;

    /// <summary>
    /// Zoom.
    /// </summary>
    public double Zoom
    {
      get
      {
        return (Double)GetValue(ZoomProperty);
      }

      set
      {
        SetValue(ZoomProperty, value);
      }
    }

    /// <summary>
    /// Lors du changement du zoom.
    /// </summary>
    /// <param name="d">Objet ayant levé l'événement.</param>
    /// <param name="e">Arguments associés.</param>
    private static void OnZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((ControlMappingBase)d).RafraichirScrollBar();
    }
    #endregion

    #region IsCalculEnCoursProperty

    private static readonly string IsCalculEnCoursPropertyNomMembre;
    /// <summary>
    /// Calcul Data en cours.
    /// </summary>
    public static readonly DependencyProperty IsCalculEnCoursProperty;

    /// <summary>
    /// Calcul Data en cours.
    /// </summary>
    public bool IsCalculEnCours
    {
      get
      {
        return (bool)GetValue(IsCalculEnCoursProperty);
      }

      set
      {
        SetValue(IsCalculEnCoursProperty, value);
      }
    }

    /// <summary>
    /// Lors du changement de l'état de calcul.
    /// </summary>
    /// <param name="d">Objet ayant levé l'événement.</param>
    /// <param name="e">Arguments associés.</param>
    private static void OnIsCalculEnCoursChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // The dispatcher hook is attached only while a calculation is running and removed when it
      // ends, so completed operations are not watched the rest of the time.
      if ((bool)e.NewValue)
      {
        ((ControlMappingBase)d).RegisterOperationCompleted();
      }
      else
      {
        ((ControlMappingBase)d).UnRegisterOperationCompleted();
      }
    }

    private void RegisterOperationCompleted()
    {
      Dispatcher.Hooks.OperationCompleted += Hooks_OperationCompleted;
    }

    private void UnRegisterOperationCompleted()
    {
      Dispatcher.Hooks.OperationCompleted -= Hooks_OperationCompleted;
    }

    private void Hooks_OperationCompleted(object sender, DispatcherHookEventArgs e)
    {
      // The first dispatcher operation completed after the flag is set clears it; that clears the
      // hook through the change callback.
      if (IsCalculEnCours)
      {
        IsCalculEnCours = false;
      }
    }
    #endregion
  }
}
