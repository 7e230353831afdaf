/*
 * Provides a ScrollBar that drives a separate ScrollViewer and follows it. Setting
 * BoundScrollViewer hooks the bar's ValueChanged to scroll the viewer, and binds Maximum and
 * ViewportSize to the viewer's scrollable range and viewport along the bar's Orientation. Movement
 * in the other direction needs the caller to attach BoundScrollChanged to the viewer's
 * ScrollChanged event, since nothing here subscribes it.
 */
namespace GalroVik.RUI.Composant
{
    using System;
    using System.Linq.Expressions;
    using Expression = System.Linq.Expressions.Expression;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;

    using MyCore.FW.Helper;

    public sealed class ScrollViewerBoundScrollBar : ScrollBar
	{
		public ScrollViewerBoundScrollBar()
		: base()
		{
		}

		static ScrollViewerBoundScrollBar()
		{
			ParameterExpression paramExpressionBoundScrollViewer = Expression.Parameter(typeof(ScrollViewerBoundScrollBar), "ctrl");
			string dpBoundScrollViewer = ReflexionHelper<ScrollViewerBoundScrollBar>.GetNomMembreSansAjout(Expression.Lambda<Func<ScrollViewerBoundScrollBar, ScrollViewer>>(Expression.Property(paramExpressionBoundScrollViewer, typeof(ScrollViewerBoundScrollBar).GetMethod("get_BoundScrollViewer")), paramExpressionBoundScrollViewer));
			BoundScrollViewerProperty = DependencyProperty.Register(dpBoundScrollViewer, typeof(ScrollViewer), typeof(ScrollViewerBoundScrollBar), new UIPropertyMetadata(null, OnScrollViewerChanged));
		}

		public ScrollViewer BoundScrollViewer
		{
			get
			{
				return (ScrollViewer)this.GetValue(BoundScrollViewerProperty);
			}

			set
			{
				this.SetValue(BoundScrollViewerProperty, value);
			}
		}

		/// <summary>
		/// Only forwards to the instance method, which reads the new viewer from the property.
		/// </summary>
		private static void OnScrollViewerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ScrollViewerBoundScrollBar scrollBar = (ScrollViewerBoundScrollBar)d;
			scrollBar.OnScrollViewerChanged();
		}

		private void OnScrollViewerChanged()
		{
			var sv = this.BoundScrollViewer;

			// A null viewer returns before anything is hooked; a handler added earlier reads
			// BoundScrollViewer afresh and does nothing while it is null.
			if (sv == null)
				return;

			// Copies the bar's new value into the viewer's offset along the current Orientation.
			this.ValueChanged += (s, ee) =>
			{
				var current = this.BoundScrollViewer;
				if (current == null)
					return;

				if (this.Orientation == Orientation.Horizontal)
					current.ScrollToHorizontalOffset(ee.NewValue);
				else
					current.ScrollToVerticalOffset(ee.NewValue);
			};

			// Orientation is read once, when the viewer is assigned; the bindings aren't redone if
			// it changes later.
			if (this.Orientation == Orientation.Horizontal)
			{
				// Maximum follows the scrollable range (extent minus viewport) and ViewportSize the
				// visible part, so the thumb length reflects the visible share. For example, an
				// extent of 1000 with a viewport of 250 gives a quarter-length thumb.
				this.SetBinding(MaximumProperty, new Binding("ScrollableWidth") { Source = sv, Mode = BindingMode.OneWay });
				this.SetBinding(ViewportSizeProperty, new Binding("ViewportWidth") { Source = sv, Mode = BindingMode.OneWay });
			}
			else
			{
				this.SetBinding(MaximumProperty, new Binding("ScrollableHeight") { Source = sv, Mode = BindingMode.OneWay });
				this.SetBinding(ViewportSizeProperty, new Binding("ViewportHeight") { Source = sv, Mode = BindingMode.OneWay });
			}
		}

		/// <summary>
		/// Copies the viewer's offset into Value; the ValueChanged that follows scrolls the viewer
		/// to the offset it already has, so the round trip ends there.
		/// </summary>
		public void BoundScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			if (this.Orientation == Orientation.Horizontal)
				this.Value = e.HorizontalOffset;
			else
				this.Value = e.VerticalOffset;
		}

		#region Dependency Properties
		/// <summary>
		/// Set through BoundScrollViewer; each change runs OnScrollViewerChanged.
		/// </summary>
		public static readonly DependencyProperty BoundScrollViewerProperty;
		#endregion
	}
}
