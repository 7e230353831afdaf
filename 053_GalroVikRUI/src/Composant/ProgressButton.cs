/*
 * Extends Button with seven dependency properties describing a progress display: a Minimum,
 * Maximum and Value range, an IsIndeterminate flag, an Orientation, an IsRunning flag and an
 * alternate RunningContent. Each is registered in the static constructor without a change callback
 * or coercion, and each CLR property only reads or writes its dependency property. The class
 * relates none of them: Value isn't kept between Minimum and Maximum, and IsRunning changes
 * nothing here, so any visual effect depends on the style or template applied to the button.
 */
namespace GalroVik.RUI.Composant
{
    using System;
    using System.Linq.Expressions;
    using Expression = System.Linq.Expressions.Expression;
    using System.Windows;
    using System.Windows.Controls;

    using MyCore.FW.Helper;

    public sealed class ProgressButton : Button
	{
		#region Constructeur
		public ProgressButton()
			: base()
		{
		}

		static ProgressButton()
		{
			#region IsIndeterminateProperty
			// Every property follows the same pattern: an expression tree reads the property
			// through its get_ accessor, and ReflexionHelper turns it into the name given to
			// Register. If an accessor is renamed, GetMethod returns null, Expression.Property
			// throws and the type initializer fails.
			ParameterExpression paramExpressionIsIndeterminate = Expression.Parameter(typeof(ProgressButton), "ctrl");
			string dpIsIndeterminate = ReflexionHelper<ProgressButton>.GetNomMembreSansAjout(Expression.Lambda<Func<ProgressButton, Boolean>>(Expression.Property(paramExpressionIsIndeterminate, typeof(ProgressButton).GetMethod("get_IsIndeterminate")), paramExpressionIsIndeterminate));
			IsIndeterminateProperty = DependencyProperty.Register(dpIsIndeterminate, typeof(Boolean), typeof(ProgressButton), new UIPropertyMetadata(false));
			#endregion IsIndeterminateProperty

			#region OrientationProperty
			ParameterExpression paramExpressionOrientation = Expression.Parameter(typeof(ProgressButton), "ctrl");
			string dpOrientation = ReflexionHelper<ProgressButton>.GetNomMembreSansAjout(Expression.Lambda<Func<ProgressButton, Orientation>>(Expression.Property(paramExpressionOrientation, typeof(ProgressButton).GetMethod("get_Orientation")), paramExpressionOrientation));
			// Defaults to Horizontal.
			OrientationProperty = DependencyProperty.Register(dpOrientation, typeof(Orientation), typeof(ProgressButton), new UIPropertyMetadata(Orientation.Horizontal));
			#endregion OrientationProperty

			#region MinimumProperty
			ParameterExpression paramExpressionMinimum = Expression.Parameter(typeof(ProgressButton), "ctrl");
			string dpMinimum = ReflexionHelper<ProgressButton>.GetNomMembreSansAjout(Expression.Lambda<Func<ProgressButton, Double>>(Expression.Property(paramExpressionMinimum, typeof(ProgressButton).GetMethod("get_Minimum")), paramExpressionMinimum));
			// The default is cast to double because WPF rejects a default whose type differs from
			// the registered type; a boxed int 0 would make Register throw.
			MinimumProperty = DependencyProperty.Register(dpMinimum, typeof(Double), typeof(ProgressButton), new UIPropertyMetadata((double)0));
			#endregion MinimumProperty

			#region MaximumProperty
			ParameterExpression paramExpressionMaximum = Expression.Parameter(typeof(ProgressButton), "ctrl");
			string dpMaximum = ReflexionHelper<ProgressButton>.GetNomMembreSansAjout(Expression.Lambda<Func<ProgressButton, Double>>(Expression.Property(paramExpressionMaximum, typeof(ProgressButton).GetMethod("get_Maximum")), paramExpressionMaximum));
			// Maximum also defaults to 0, so the range is empty, with Minimum equal to Maximum,
			// until a caller sets it.
			MaximumProperty = DependencyProperty.Register(dpMaximum, typeof(Double), typeof(ProgressButton), new UIPropertyMetadata((double)0));
			#endregion MaximumProperty

			#region ValueProperty
			ParameterExpression paramExpressionValue = Expression.Parameter(typeof(ProgressButton), "ctrl");
			string dpValue = ReflexionHelper<ProgressButton>.GetNomMembreSansAjout(Expression.Lambda<Func<ProgressButton, Double>>(Expression.Property(paramExpressionValue, typeof(ProgressButton).GetMethod("get_Value")), paramExpressionValue));
			// There is no coercion: a Value outside the range, e.g. 150 with Minimum 0 and Maximum
			// 100, is stored as given.
			ValueProperty = DependencyProperty.Register(dpValue, typeof(Double), typeof(ProgressButton), new UIPropertyMetadata((double)0));
			#endregion ValueProperty

			#region IsRunningProperty
			ParameterExpression paramExpressionIsRunning = Expression.Parameter(typeof(ProgressButton), "ctrl");
			string dpIsRunning = ReflexionHelper<ProgressButton>.GetNomMembreSansAjout(Expression.Lambda<Func<ProgressButton, Boolean>>(Expression.Property(paramExpressionIsRunning, typeof(ProgressButton).GetMethod("get_IsRunning")), paramExpressionIsRunning));
			// Plain flag with default false; nothing in this class reacts when it changes.
			IsRunningProperty = DependencyProperty.Register(dpIsRunning, typeof(Boolean), typeof(ProgressButton), new UIPropertyMetadata(false));
			#endregion IsRunningProperty

			#region RunningContentProperty
			ParameterExpression paramExpressionRunningContent = Expression.Parameter(typeof(ProgressButton), "ctrl");
			string dpRunningContent = ReflexionHelper<ProgressButton>.GetNomMembreSansAjout(Expression.Lambda<Func<ProgressButton, UIElement>>(Expression.Property(paramExpressionRunningContent, typeof(ProgressButton).GetMethod("get_RunningContent")), paramExpressionRunningContent));
			// Typed as UIElement, so only an element, not arbitrary content such as a string, can
			// be assigned; default null.
			RunningContentProperty = DependencyProperty.Register(dpRunningContent, typeof(UIElement), typeof(ProgressButton), new UIPropertyMetadata(null));
			#endregion RunningContentProperty
		}
		#endregion

		#region Proprietes

		public Boolean IsIndeterminate
		{
			get
			{
				return (Boolean)this.GetValue(IsIndeterminateProperty);
			}

			set
			{
				this.SetValue(IsIndeterminateProperty, value);
			}
		}

		public Orientation Orientation
		{
			get
			{
				return (Orientation)this.GetValue(OrientationProperty);
			}

			set
			{
				this.SetValue(OrientationProperty, value);
			}
		}

		public Double Minimum
		{
			get
			{
				return (Double)this.GetValue(MinimumProperty);
			}

			set
			{
				this.SetValue(MinimumProperty, value);
			}
		}

		public Double Maximum
		{
			get
			{
				return (Double)this.GetValue(MaximumProperty);
			}

			set
			{
				this.SetValue(MaximumProperty, value);
			}
		}

		public Double Value
		{
			get
			{
				return (Double)this.GetValue(ValueProperty);
			}

			set
			{
				this.SetValue(ValueProperty, value);
			}
		}

		public Boolean IsRunning
		{
			get
			{
				return (Boolean)this.GetValue(IsRunningProperty);
			}

			set
			{
				this.SetValue(IsRunningProperty, value);
			}
		}

		/// <summary>
		/// A UIElement can have only one visual parent, so one element instance can serve as
		/// displayed RunningContent for only one button at a time.
		/// </summary>
		public UIElement RunningContent
		{
			get
			{
				return (UIElement)this.GetValue(RunningContentProperty);
			}

			set
			{
				this.SetValue(RunningContentProperty, value);
			}
		}
		#endregion

		#region Dependency Properties
		/// <summary>
		/// Assigned once in the static constructor; the CLR properties above read and write through
		/// these.
		/// </summary>
		public static readonly DependencyProperty IsIndeterminateProperty;
		public static readonly DependencyProperty OrientationProperty;
		public static readonly DependencyProperty MinimumProperty;
		public static readonly DependencyProperty MaximumProperty;
		public static readonly DependencyProperty ValueProperty;
		public static readonly DependencyProperty IsRunningProperty;
		public static readonly DependencyProperty RunningContentProperty;
		#endregion
	}
}
