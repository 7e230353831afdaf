/*
 * Draws a callout connector on a canvas. The line starts at the top centre of the item container
 * that the DraggableListBox generates for this control's DataContext, rises 20 units, crosses to
 * 20 units below the bottom centre of a base Border and ends there, with a three-point arrowhead
 * at that end. Size changes of the drag source, the border and the container, and the container's
 * selection change, each request a deferred recompute, and queued requests are merged into one
 * Render-priority pass. Becoming visible recomputes at once, and results reach the template
 * through the Points and PointsFleche notifications.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Helper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;

namespace App.Views
{
	/// <summary>
	/// Trait terminé par une flèche reliant un élément du canevas à une bordure.
	/// </summary>
	internal sealed class CalloutArrowControl : Control, INotifyPropertyChanged
	{
		private static readonly string NomProprietePoints = ReflexionHelper<CalloutArrowControl>.GetNomMembreAvecAjout(c => c.Points);
		private static readonly string NomProprietePointsFleche = ReflexionHelper<CalloutArrowControl>.GetNomMembreAvecAjout(c => c.PointsFleche);

		static CalloutArrowControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CalloutArrowControl), new FrameworkPropertyMetadata(typeof(CalloutArrowControl)));
		}

		private readonly DraggableListBox _draggableListBox;
		private readonly Border _borderBase;
		private PointCollection _points = new PointCollection();
		private PointCollection _pointsFleche = new PointCollection();

		public CalloutArrowControl(DraggableListBox draggableListBox, Border borderBase)
		{
			this._draggableListBox = draggableListBox;
			this._borderBase = borderBase;
			this.IsVisibleChanged += element_IsVisibleChanged;
			this._draggableListBox.GetDragSource().SizeChanged += FrameworkElement_SizeChanged;
			this._borderBase.SizeChanged += BorderBase_SizeChanged;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Deferred through the current dispatcher, so the container lookup and handler hookup
			// in EvaluerLignes run after template application has returned.
			Dispatcher.CurrentDispatcher.InvokeAsync(EvaluerLignes);
		}

		/// <summary>
		/// Each setter replaces the whole collection and raises PropertyChanged. ReevaluerLignesC
		/// always assigns new collections, so bindings receive a fresh reference.
		/// </summary>
		public PointCollection Points { get => _points; set { _points = value; this.OnPropertyChanged(NomProprietePoints); } }
		public PointCollection PointsFleche { get => _pointsFleche; set { _pointsFleche = value; this.OnPropertyChanged(NomProprietePointsFleche); } }

		private void ElementChamp_EstSelectionneChanged(object sender, EventArgs e)
		{
			this.ReevaluerLignesCAsynchrone();
		}

		private void ChampVM_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			this.ReevaluerLignesCAsynchrone();
		}

		private void FrameworkElement_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			this.ReevaluerLignesCAsynchrone();
		}

		private void BorderBase_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			this.ReevaluerLignesCAsynchrone();
		}

		private void element_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if((bool)e.NewValue)
			{
				// Forces a layout pass so the ActualWidth and ActualHeight values read by
				// ReevaluerLignesC are current, then recomputes synchronously instead of queueing.
				this.UpdateLayout();
				this.ReevaluerLignesC();
			}
		}

		/// <summary>
		/// True while a deferred recompute is queued, so a burst of size changes yields one
		/// recompute. It is cleared before recomputing, so a change raised during that pass can
		/// queue another.
		/// </summary>
		bool _effectuerEvaluerStructureArbreSurSelectionnerChampAsynchrone;
		private void ReevaluerLignesCAsynchrone()
		{
			if (this._effectuerEvaluerStructureArbreSurSelectionnerChampAsynchrone)
				return;

			this._effectuerEvaluerStructureArbreSurSelectionnerChampAsynchrone = true;
			MyAppDispatcherHelper.InvoquerAsync(ReevaluerLignesCDiffere, DispatcherPriority.Render);
		}

		private void ReevaluerLignesCDiffere()
		{
			this._effectuerEvaluerStructureArbreSurSelectionnerChampAsynchrone = false;
			this.ReevaluerLignesC();
		}

		private void ReevaluerLignesC()
		{
			// Hidden or collapsed callouts keep their old points; the IsVisibleChanged handler
			// recomputes when they show again.
			if (this.Visibility != Visibility.Visible)
				return;

			DraggableResizableItem element = this._draggableListBox.ContainerFromItem(this.DataContext);
			// Without a generated container for the DataContext there is nothing to anchor to, and
			// the previous points stay in place.
			if (element == default(DraggableResizableItem))
				return;

			double gauche = Canvas.GetLeft(element);
			double droit = gauche + element.ActualWidth;
			double haut = Canvas.GetTop(element);

			// Example: an element with left 100, width 60 and top 200 gives p1 (130,200) and p2
			// (130,180). A border with left 50, width 40, top 0 and height 30 gives p3 (70,30) and
			// p4 (70,50).
			double x1 = (gauche + droit) / 2;
			double y1 = haut;
			double y2 = y1 - 20;

			double x3 = Canvas.GetLeft(this._borderBase) + this._borderBase.ActualWidth / 2;
			double y3 = Canvas.GetTop(this._borderBase) + this._borderBase.ActualHeight;
			double y4 = y3 + 20;

			// The arrow arms end 4 units either side of p3 and 4 below it. With p3 at (70,30) they
			// are (66,34) and (74,34), a V whose tip touches the border's bottom edge.
			double xFlecheGauche = x3 - 4;
			double yFlecheGauche = y3 + 4;
			double xFlecheDroite = x3 + 4;
			double yFlecheDroite = y3 + 4;

			Point p1 = new Point(x1, y1);
			Point p2 = new Point(x1, y2);
			Point p3 = new Point(x3, y3);
			Point p4 = new Point(x3, y4);
			Point p5 = new Point(xFlecheGauche, yFlecheGauche);
			Point p6 = new Point(xFlecheDroite, yFlecheDroite);

			// The order p1, p2, p4, p3 runs up from the element, across to below the border, then
			// up to the arrow tip.
			PointCollection tempPoints = new PointCollection();
			tempPoints.Add(p1);
			tempPoints.Add(p2);
			tempPoints.Add(p4);
			tempPoints.Add(p3);
			this.Points = tempPoints;

			PointCollection tempPointsFleche = new PointCollection();
			tempPointsFleche.Add(p6);
			tempPointsFleche.Add(p3);
			tempPointsFleche.Add(p5);
			this.PointsFleche = tempPointsFleche;
		}

		private void EvaluerLignes()
		{
			DraggableResizableItem element = this._draggableListBox.ContainerFromItem(this.DataContext);
			// Container handlers are added only if the container exists at this moment; otherwise
			// only the drag source and border sizes trigger recomputes.
			if (element != default(DraggableResizableItem))
			{
				element.AddChangedHandler(new EventHandler(ElementChamp_EstSelectionneChanged));
				element.SizeChanged += ChampVM_SizeChanged;
			}
			ReevaluerLignesCAsynchrone();
		}
	}
}
