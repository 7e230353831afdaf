/*
 * ItemsControl that declares six dependency properties and a default style keyed on its own type.
 * The properties are a command, an info label, a drop-down open flag, a checked flag, a checkable
 * flag and a tooltip for the non-checkable case. The static constructor resolves each property's
 * name from a member expression before registering it, so every registered name matches its CLR
 * wrapper. The wrappers do nothing beyond calling GetValue and SetValue.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele.Interface;

namespace MyPage.RUI.Vue.Composants
{
	public sealed class LinkButtonItemsControl : ItemsControl
	{
		/// <summary>
		/// Each name field holds the member name of one wrapper and is used as the registered
		/// property name.
		/// </summary>
		private static readonly string nomCommand;
		
		public static readonly DependencyProperty CommandProperty;
		private static readonly string nomLibelleInfo;
		
		public static readonly DependencyProperty LibelleInfoProperty;
		private static readonly string nomIsDropDownOuvert;
		
		public static readonly DependencyProperty IsDropDownOuvertProperty;
		private static readonly string nomIsChecked;
		
		public static readonly DependencyProperty IsCheckedProperty;
		private static readonly string nomIsCheckable;
		
		public static readonly DependencyProperty IsCheckableProperty;
		private static readonly string nomToolTipNonCheckable;
		
		public static readonly DependencyProperty ToolTipNonCheckableProperty;
		
		/// <summary>
		/// Each name must be resolved before its Register call; the static readonly fields are
		/// assigned here in that order instead of inline.
		/// </summary>
		static LinkButtonItemsControl()
		{
			nomCommand = ReflexionHelper<LinkButtonItemsControl>.GetNomMembreSansAjout(control => control.Command);
			// Defaults are null for the command and for both string properties, and false for the
			// three flags.
			CommandProperty = DependencyProperty.Register(nomCommand, typeof(ICommand), typeof(LinkButtonItemsControl), new UIPropertyMetadata(null));
			nomLibelleInfo = ReflexionHelper<LinkButtonItemsControl>.GetNomMembreSansAjout(control => control.LibelleInfo);
			LibelleInfoProperty = DependencyProperty.Register(nomLibelleInfo, typeof(string), typeof(LinkButtonItemsControl), new UIPropertyMetadata(null));
			nomIsDropDownOuvert = ReflexionHelper<LinkButtonItemsControl>.GetNomMembreSansAjout(control => control.IsDropDownOuvert);
			IsDropDownOuvertProperty = DependencyProperty.Register(nomIsDropDownOuvert, typeof(bool), typeof(LinkButtonItemsControl), new UIPropertyMetadata(false));
			nomIsChecked = ReflexionHelper<LinkButtonItemsControl>.GetNomMembreSansAjout(control => control.IsChecked);
			IsCheckedProperty = DependencyProperty.Register(nomIsChecked, typeof(bool), typeof(LinkButtonItemsControl), new UIPropertyMetadata(false));
			nomIsCheckable = ReflexionHelper<LinkButtonItemsControl>.GetNomMembreSansAjout(control => control.IsCheckable);
			IsCheckableProperty = DependencyProperty.Register(nomIsCheckable, typeof(bool), typeof(LinkButtonItemsControl), new UIPropertyMetadata(false));
			nomToolTipNonCheckable = ReflexionHelper<LinkButtonItemsControl>.GetNomMembreSansAjout(control => control.ToolTipNonCheckable);
			ToolTipNonCheckableProperty = DependencyProperty.Register(nomToolTipNonCheckable, typeof(string), typeof(LinkButtonItemsControl), new UIPropertyMetadata(null));
			// Overriding DefaultStyleKey makes WPF look for a style keyed by this type instead of
			// falling back to the plain ItemsControl style.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LinkButtonItemsControl), new FrameworkPropertyMetadata(typeof(LinkButtonItemsControl)));
		}
		
		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}
		
		public string LibelleInfo
		{
			get
			{
				return (string)GetValue(LibelleInfoProperty);
			}
			set
			{
				SetValue(LibelleInfoProperty, value);
			}
		}
		
		public bool IsDropDownOuvert
		{
			get
			{
				return (bool)GetValue(IsDropDownOuvertProperty);
			}
			set
			{
				SetValue(IsDropDownOuvertProperty, value);
			}
		}
		
		/// <summary>
		/// IsChecked and IsCheckable are independent values; this class does not tie one to the
		/// other.
		/// </summary>
		public bool IsChecked
		{
			get
			{
				return (bool)GetValue(IsCheckedProperty);
			}
			set
			{
				SetValue(IsCheckedProperty, value);
			}
		}
		
		public bool IsCheckable
		{
			get
			{
				return (bool)GetValue(IsCheckableProperty);
			}
			set
			{
				SetValue(IsCheckableProperty, value);
			}
		}
		
		public string ToolTipNonCheckable
		{
			get
			{
				return (string)GetValue(ToolTipNonCheckableProperty);
			}
			set
			{
				SetValue(ToolTipNonCheckableProperty, value);
			}
		}
	}
}
