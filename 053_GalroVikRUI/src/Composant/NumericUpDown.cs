/*
 * Provides a numeric input control whose nullable integer Valeur is kept between ValeurMin and
 * ValeurMax and is stepped by Increment through two repeat buttons. The static constructor
 * registers the dependency properties, and OnApplyTemplate later finds the template parts by name
 * and attaches the click and text-input handlers. Clamping happens in three places: the Valeur
 * setter, OnValeurChanged for writes that bypass the setter, and OnClassInstanceChanged when a
 * bound moves. After each button click the value is pushed to the binding source, and the down
 * button's enabled state is recomputed when Valeur or the data context changes.
 */
namespace GalroVik.RUI.Composant
{
    using System;
    using System.Linq.Expressions;
    using Expression = System.Linq.Expressions.Expression;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    using MyCore.FW.Helper;
    using GalroVik.FW.Helper;
    using MyTranslation.FW;

    /// <summary>
    /// The template must name its parts btnUp, btnDown and tbValue; OnApplyTemplate looks them up
    /// by these names and leaves any missing part unhooked.
    /// </summary>
    [TemplatePart(Name = "btnUp", Type = typeof(RepeatButton))]
	[TemplatePart(Name = "btnDown", Type = typeof(RepeatButton))]
	[TemplatePart(Name = "tbValue", Type = typeof(TextBox))]
	public sealed class NumericUpDown : Control
	{
		#region Attributs
		/// <summary>
		/// Template parts, null until OnApplyTemplate finds them; UpdateButtonVisibility tolerates
		/// a null rpBtndown.
		/// </summary>
		private RepeatButton rpBtnup;
		private RepeatButton rpBtndown;
		private TextBox tbValue;
		#endregion

		#region Constructeur
		public NumericUpDown()
			: base()
		{
			// Recomputes the down button's enabled state when the data context is replaced.
			this.DataContextChanged += this.OnDataContextChanged;
		}

		static NumericUpDown()
		{
			#region ValeurMinProperty
			ParameterExpression paramExpressionValeurMin = Expression.Parameter(typeof(NumericUpDown), "ctrl");
			// Each name passed to Register is what ReflexionHelper returns for an expression tree
			// that reads the property through its get_ accessor; if that accessor doesn't exist,
			// GetMethod returns null and the type initializer fails.
			string dpValeurMin = ReflexionHelper<NumericUpDown>.GetNomMembreSansAjout(Expression.Lambda<Func<NumericUpDown, Int32>>(Expression.Property(paramExpressionValeurMin, typeof(NumericUpDown).GetMethod("get_ValeurMin")), paramExpressionValeurMin));
			// Default 0; OnClassInstanceChanged runs on every change to either bound.
			ValeurMinProperty = DependencyProperty.Register(dpValeurMin, typeof(Int32), typeof(NumericUpDown), new UIPropertyMetadata(0, OnClassInstanceChanged));
			#endregion

			#region ValeurMaxProperty
			ParameterExpression paramExpressionValeurMax = Expression.Parameter(typeof(NumericUpDown), "ctrl");
			string dpValeurMax = ReflexionHelper<NumericUpDown>.GetNomMembreSansAjout(Expression.Lambda<Func<NumericUpDown, Int32>>(Expression.Property(paramExpressionValeurMax, typeof(NumericUpDown).GetMethod("get_ValeurMax")), paramExpressionValeurMax));
			// Default Int32.MaxValue, so until a maximum is set only ValeurMin limits the value.
			ValeurMaxProperty = DependencyProperty.Register(dpValeurMax, typeof(Int32), typeof(NumericUpDown), new UIPropertyMetadata(Int32.MaxValue, OnClassInstanceChanged));
			#endregion

			#region ValeurProperty
			ParameterExpression paramExpressionValeur = Expression.Parameter(typeof(NumericUpDown), "ctrl");
			string dpValeur = ReflexionHelper<NumericUpDown>.GetNomMembreAvecAjout(Expression.Lambda<Func<NumericUpDown, Int32?>>(Expression.Property(paramExpressionValeur, typeof(NumericUpDown).GetMethod("get_Valeur")),
				paramExpressionValeur));
			// Nullable so the value can be empty, with default null; two-way by default, so a
			// plain binding in markup writes changes back to its source.
			ValeurProperty = DependencyProperty.Register(dpValeur, typeof(System.Nullable<int>), typeof(NumericUpDown), new FrameworkPropertyMetadata(null,
				OnValeurChanged)
			{
				BindsTwoWayByDefault = true
			});
			#endregion

			#region TooltipProperty
			// Registered under a literal name and filled by OnClassInstanceChanged whenever a
			// bound changes.
			TooltipTextProperty = DependencyProperty
				.Register("TooltipText", typeof(string), typeof(NumericUpDown), new PropertyMetadata(default(string)));
			#endregion

			#region IncrementProperty
			ParameterExpression paramExpressionIncrement = Expression.Parameter(typeof(NumericUpDown), "ctrl");
			string dpIncrement = ReflexionHelper<NumericUpDown>.GetNomMembreSansAjout(Expression.Lambda<Func<NumericUpDown, Int32>>(Expression.Property(paramExpressionIncrement, typeof(NumericUpDown).GetMethod("get_Increment")), paramExpressionIncrement));
			// Step used by both buttons, default 1, with no coercion, so zero or negative steps
			// are accepted as given.
			IncrementProperty = DependencyProperty.Register(dpIncrement, typeof(Int32), typeof(NumericUpDown), new UIPropertyMetadata(1));
			#endregion

			#region LabelProperty
			ParameterExpression paramExpressionLabel = Expression.Parameter(typeof(NumericUpDown), "ctrl");
			string dpLabel = ReflexionHelper<NumericUpDown>.GetNomMembreSansAjout(Expression.Lambda<Func<NumericUpDown, String>>(Expression.Property(paramExpressionLabel, typeof(NumericUpDown).GetMethod("get_Label")), paramExpressionLabel));
			LabelProperty = DependencyProperty.Register(dpLabel, typeof(String), typeof(NumericUpDown), new UIPropertyMetadata(null));
			#endregion
		}
		#endregion

		#region Evenements
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			UpdateButtonVisibility();
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			rpBtnup = this.Template.FindName("btnUp", this) as RepeatButton;
			if (rpBtnup != null)
			{
				rpBtnup.Click += RpBtnUp_Click;
			}

			rpBtndown = this.Template.FindName("btnDown", this) as RepeatButton;
			if (rpBtndown != null)
			{
				rpBtndown.Click += RpBtnDown_Click;
			}

			tbValue = this.Template.FindName("tbValue", this) as TextBox;
			if (tbValue != null)
			{
				tbValue.PreviewTextInput += Vbx_PreviewTextInput;
			}
		}

		/// <summary>
		/// An empty value starts at 0 instead of adding; otherwise Increment is added and the
		/// Valeur setter clamps. Example: min 0, max 10, Increment 3, Valeur 9 gives 12, which is
		/// stored as 10.
		/// </summary>
		private void RpBtnUp_Click(object sender, RoutedEventArgs e)
		{
			if (this.Valeur == null)
			{
				this.Valeur = 0;
			}
			else
			{
				this.Valeur = this.Valeur + this.Increment;
			}

			this.UpdateBinding();
		}

		/// <summary>
		/// Mirror of the up button: an empty value becomes 0, or ValeurMin if that is higher;
		/// otherwise Increment is subtracted. Example: min 2, Valeur 3, Increment 3 gives 0, which
		/// is stored as 2.
		/// </summary>
		private void RpBtnDown_Click(object sender, RoutedEventArgs e)
		{
			if (this.Valeur == null)
			{
				this.Valeur = 0;
			}
			else
			{
				this.Valeur = this.Valeur - this.Increment;
			}

			this.UpdateBinding();
		}

		/// <summary>
		/// Pushes the current Valeur to the binding source explicitly; with no binding on Valeur,
		/// the null-conditional call does nothing.
		/// </summary>
		private void UpdateBinding()
		{
			this.GetBindingExpression(ValeurProperty)?.UpdateSource();
		}
		#endregion

		#region Proprietes
		public int ValeurMin
		{
			get
			{
				return (int)this.GetValue(ValeurMinProperty);
			}

			// Raises Valeur to the new minimum when it is below it; a null Valeur compares as
			// false and stays null.
			set
			{
				this.SetValue(ValeurMinProperty, value);
				if (this.Valeur < value)
				{
					this.Valeur = value;
				}
			}
		}

		public int ValeurMax
		{
			get
			{
				return (int)this.GetValue(ValeurMaxProperty);
			}

			set
			{
				this.SetValue(ValeurMaxProperty, value);
				if (this.Valeur > value)
				{
					this.Valeur = value;
				}
			}
		}

		/// <summary>
		/// Shared by ValeurMin and ValeurMax; the tooltip format receives the maximum as argument 0
		/// and the minimum as argument 1.
		/// </summary>
		private static void OnClassInstanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			NumericUpDown nud = (NumericUpDown)d;
			nud.TooltipText = string.Format(Traduction.rs_tooltipNumUpDown, nud.ValeurMax, nud.ValeurMin);
			// The value is clamped into the new bounds here too, since markup, styles and bindings
			// set a bound without going through its CLR setter.
			if (nud.Valeur > nud.ValeurMax)
			{
				nud.Valeur = nud.ValeurMax;
			}

			if (nud.Valeur < nud.ValeurMin)
			{
				nud.Valeur = nud.ValeurMin;
			}
		}

		public int? Valeur
		{
			get
			{
				return (int?)this.GetValue(ValeurProperty);
			}

			// Clamps before storing: a value above ValeurMax becomes ValeurMax, then one below
			// ValeurMin becomes ValeurMin, so with min 10 and max 5 the value 7 ends as 10. Null
			// skips both checks because lifted comparisons with null are false.
			set
			{
				if (value > this.ValeurMax)
				{
					value = this.ValeurMax;
				}

				if (value < this.ValeurMin)
				{
					value = this.ValeurMin;
				}

				this.SetValue(ValeurProperty, value);
			}
		}

		public string TooltipText
		{
			get
			{
				return (string)this.GetValue(TooltipTextProperty);
			}

			set
			{
				this.SetValue(TooltipTextProperty, value);
			}
		}

		/// <summary>
		/// Runs on every change, including binding writes that bypass the CLR setter, so the clamp
		/// is repeated here; a correcting assignment re-enters this callback once with an in-range
		/// value.
		/// </summary>
		private static void OnValeurChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			NumericUpDown ctrl = d as NumericUpDown;
			if (ctrl != null)
			{
				ctrl.UpdateButtonVisibility();
				if (ctrl.Valeur > ctrl.ValeurMax)
				{
					ctrl.Valeur = ctrl.ValeurMax;
				}

				if (ctrl.Valeur < ctrl.ValeurMin)
				{
					ctrl.Valeur = ctrl.ValeurMin;
				}
			}
		}

		/// <summary>
		/// Only the down button is touched. It is disabled just when Valeur equals both bounds,
		/// e.g. min 5, max 5, Valeur 5; a null Valeur never equals an int, so the button stays
		/// enabled.
		/// </summary>
		private void UpdateButtonVisibility()
		{
			if (rpBtndown != null)
			{
				rpBtndown.IsEnabled = !(this.Valeur == this.ValeurMin && this.Valeur == this.ValeurMax);
			}
		}

		public int Increment
		{
			get
			{
				return (int)this.GetValue(IncrementProperty);
			}

			set
			{
				this.SetValue(IncrementProperty, value);
			}
		}

		public string Label
		{
			get
			{
				return (string)this.GetValue(LabelProperty);
			}

			set
			{
				this.SetValue(LabelProperty, value);
			}
		}
		#endregion

		#region Methodes
		/// <summary>
		/// Marks the input handled, so the TextBox doesn't insert it, whenever
		/// RegexHelper.IsChiffre rejects the typed text; it is static because it uses no instance
		/// state.
		/// </summary>
		private static void Vbx_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			if (sender is TextBox)
			{
				if (!RegexHelper.IsChiffre(e.Text))
				{
					e.Handled = true;
				}
			}
		}
		#endregion

		#region Dependency Properties
		public static readonly DependencyProperty ValeurMinProperty;
		public static readonly DependencyProperty ValeurMaxProperty;
		public static readonly DependencyProperty ValeurProperty;
		public static readonly DependencyProperty TooltipTextProperty;
		public static readonly DependencyProperty IncrementProperty;
		public static readonly DependencyProperty LabelProperty;
		#endregion

		#region Champs private
		/// <summary>
		/// Returns the fixed width 12 on every read; being static, it needs no instance.
		/// </summary>
		public static double ButtonWidth
		{
			get { return 12; }
		}

		#endregion
	}
}
