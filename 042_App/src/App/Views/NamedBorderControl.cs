/*
 * A WPF templated control built on TableSelectorControl that adds a string dependency property,
 * Nom, and wires template parts after the template is applied. OnApplyTemplate looks up a Border
 * and a BorderedItemsControl in the template, then hands the items control the drag canvas and the
 * border.
 */
using System;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using System.Windows.Controls;
using MyCore.FW.Helper;

namespace App.Views
{
	[TemplatePart(Name = "PART_Cartouche", Type = typeof(Border))]
	[TemplatePart(Name = "PART_Jointure", Type = typeof(BorderedItemsControl))]
	internal sealed class NamedBorderControl : TableSelectorControl
	{
		private static readonly string NomPropertyName;

		public static readonly DependencyProperty NomProperty;

		static NamedBorderControl()
		{
			ParameterExpression parameterExpression = Expression.Parameter(typeof(NamedBorderControl), StringDecoder.GetText(-1034664857));
			// The registration name comes from an expression over the Nom getter, so it must be
			// computed before the Register call below uses it.
			NomPropertyName = ReflexionHelper<NamedBorderControl>.GetNomMembreAvecAjout<string>(Expression.Lambda<Func<NamedBorderControl, string>>(Expression.Property(parameterExpression, typeof(NamedBorderControl).GetMethod("get_Nom")), new ParameterExpression[]{parameterExpression}));
			NomProperty = DependencyProperty.Register(NomPropertyName, typeof(string), typeof(NamedBorderControl), new PropertyMetadata(null));
			// Lets WPF find this control's default style keyed by its own type rather than the
			// base type's.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NamedBorderControl), new FrameworkPropertyMetadata(typeof(NamedBorderControl)));
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			Border border = ((FrameworkTemplate)base.Template).FindName(StringDecoder.GetText(-1034664644), this) as Border;
			BorderedItemsControl borderedItemsControl = ((FrameworkTemplate)base.Template).FindName(StringDecoder.GetText(-1034664795), this) as BorderedItemsControl;
			// Without the items control nothing is wired; the border is passed even if the lookup
			// returned null.
			if (borderedItemsControl != null)
			{
				borderedItemsControl.SetLayout(GetDragCanvas());
				borderedItemsControl.SetBorder(border);
			}
		}

		public string Nom
		{
			get
			{
				// Returns null until a value is set, per the registered metadata.
				return (string)((DependencyObject)this).GetValue(NomProperty);
			}
			set
			{
				((DependencyObject)this).SetValue(NomProperty, value);
			}
		}

		[Serializable]
		private sealed class InstanceHolder
		{
			public static readonly InstanceHolder Instance = new InstanceHolder();
		}
	}
}
