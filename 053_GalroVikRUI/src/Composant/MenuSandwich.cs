/*
 * A button that opens its ContextMenu to its right on a left click or a right mouse press. When
 * any of the four ItemsControl properties or ContainingExpander changes, it puts an open-all and a
 * close-all entry at the top of that menu, adding them once. Those entries pass each non-null
 * ItemsControl, with IsLimiterPremierNiveau, to TreeViewOpenerHelper.ManipulerMultiSelTreeView;
 * open-all also expands ContainingExpander.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MyCore.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.ProprietesAttacheds;
using GalroVik.RUI.VueModele;
using MyTranslation.FW;

namespace GalroVik.RUI.Composant
{
	public sealed class MenuSandwich : Button
	{
		/// <summary>
		/// Backing field for SuNeSOuvrePasTout; both opening handlers set it to true just before
		/// opening the menu, and nothing in this class sets it back.
		/// </summary>
		private bool _suNeSOuvrePasTout;

		public static readonly DependencyProperty PictogrammeProperty;

		public ControlTemplate? Pictogramme
		{
			get => GetValue(PictogrammeProperty) as ControlTemplate;
			set => SetValue(PictogrammeProperty, value);
		}

		public static readonly DependencyProperty HauteurPictogrammeProperty;

		public double HauteurPictogramme
		{
			get => (double)GetValue(HauteurPictogrammeProperty);
			set => SetValue(HauteurPictogrammeProperty, value);
		}

		public static readonly DependencyProperty LargeurPictogrammeProperty;

		public double LargeurPictogramme
		{
			get => (double)GetValue(LargeurPictogrammeProperty);
			set => SetValue(LargeurPictogrammeProperty, value);
		}

		public static readonly DependencyProperty ItemsControl1Property;

		public ItemsControl? ItemsControl1
		{
			get => GetValue(ItemsControl1Property) as ItemsControl;
			set => SetValue(ItemsControl1Property, value);
		}

		public static readonly DependencyProperty ItemsControl2Property;

		public ItemsControl? ItemsControl2
		{
			get => GetValue(ItemsControl2Property) as ItemsControl;
			set => SetValue(ItemsControl2Property, value);
		}

		public static readonly DependencyProperty ItemsControl3Property;

		public ItemsControl? ItemsControl3
		{
			get => GetValue(ItemsControl3Property) as ItemsControl;
			set => SetValue(ItemsControl3Property, value);
		}

		public static readonly DependencyProperty ItemsControl4Property;

		public ItemsControl? ItemsControl4
		{
			get => GetValue(ItemsControl4Property) as ItemsControl;
			set => SetValue(ItemsControl4Property, value);
		}

		public static readonly DependencyProperty ContainingExpanderProperty;

		public Expander? ContainingExpander
		{
			get => GetValue(ContainingExpanderProperty) as Expander;
			set => SetValue(ContainingExpanderProperty, value);
		}

		/// <summary>
		/// Forwarded unchanged as the third argument of ManipulerMultiSelTreeView by both the
		/// open-all and close-all commands.
		/// </summary>
		public static readonly DependencyProperty IsLimiterPremierNiveauProperty;

		public bool IsLimiterPremierNiveau
		{
			get => (bool)GetValue(IsLimiterPremierNiveauProperty);
			set => SetValue(IsLimiterPremierNiveauProperty, value);
		}

		internal bool SuNeSOuvrePasTout
		{
			get => _suNeSOuvrePasTout;
			set => _suNeSOuvrePasTout = value;
		}

		public MenuSandwich()
		{
			// Both gestures run the same sequence: position the menu, set SuNeSOuvrePasTout, then
			// open the menu.
			Click += MenuSandwich_Click;
			PreviewMouseRightButtonDown += MenuSandwich_PreviewMouseRightButtonDown;
		}

		static MenuSandwich()
		{
			// Each property name comes from ReflexionHelper applied to a lambda on the matching
			// CLR property; defaults are null, 0.0 or false.
			PictogrammeProperty =
				System.Windows.DependencyProperty.Register(ReflexionHelper<MenuSandwich>.GetNomMembreSansAjout(e => e.Pictogramme), typeof (ControlTemplate),
					typeof (MenuSandwich), new UIPropertyMetadata(null));
			HauteurPictogrammeProperty =
				System.Windows.DependencyProperty.Register(ReflexionHelper<MenuSandwich>.GetNomMembreSansAjout(e => e.HauteurPictogramme),
					typeof (double), typeof (MenuSandwich), new UIPropertyMetadata(0.0));
			LargeurPictogrammeProperty =
				System.Windows.DependencyProperty.Register(ReflexionHelper<MenuSandwich>.GetNomMembreSansAjout(e => e.LargeurPictogramme),
					typeof (double), typeof (MenuSandwich), new UIPropertyMetadata(0.0));
			ItemsControl1Property =
				System.Windows.DependencyProperty.Register(ReflexionHelper<MenuSandwich>.GetNomMembreSansAjout(e => e.ItemsControl1),
					typeof (ItemsControl), typeof (MenuSandwich), new UIPropertyMetadata(null, OnItemsControlChanged));
			ItemsControl2Property =
				System.Windows.DependencyProperty.Register(ReflexionHelper<MenuSandwich>.GetNomMembreSansAjout(e => e.ItemsControl2),
					typeof (ItemsControl), typeof (MenuSandwich), new UIPropertyMetadata(null, OnItemsControlChanged));
			ItemsControl3Property =
				System.Windows.DependencyProperty.Register(ReflexionHelper<MenuSandwich>.GetNomMembreSansAjout(e => e.ItemsControl3),
					typeof (ItemsControl), typeof (MenuSandwich), new UIPropertyMetadata(null, OnItemsControlChanged));
			ItemsControl4Property =
				System.Windows.DependencyProperty.Register(ReflexionHelper<MenuSandwich>.GetNomMembreSansAjout(e => e.ItemsControl4),
					typeof (ItemsControl), typeof (MenuSandwich), new UIPropertyMetadata(null, OnItemsControlChanged));
			// ContainingExpander shares OnItemsControlChanged, but setting it adds entries only
			// when at least one ItemsControl is already set.
			ContainingExpanderProperty =
				System.Windows.DependencyProperty.Register(ReflexionHelper<MenuSandwich>.GetNomMembreSansAjout(e => e.ContainingExpander), typeof (Expander),
					typeof (MenuSandwich), new UIPropertyMetadata(null, OnItemsControlChanged));
			IsLimiterPremierNiveauProperty =
				System.Windows.DependencyProperty.Register(ReflexionHelper<MenuSandwich>.GetNomMembreSansAjout(e => e.IsLimiterPremierNiveau),
					typeof (bool), typeof (MenuSandwich), new UIPropertyMetadata(false));
		}

		private void MenuSandwich_Click(object sender, RoutedEventArgs args)
		{
			if (ContextMenu is null)
			{
				return;
			}

			// Placement is set before IsOpen so that this opening uses the button as its anchor.
			PositionnerMenuContextuel();
			SuNeSOuvrePasTout = true;
			ContextMenu.IsOpen = true;
		}

		private void MenuSandwich_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs args)
		{
			if (ContextMenu is null)
			{
				return;
			}

			PositionnerMenuContextuel();
			SuNeSOuvrePasTout = true;
			ContextMenu.IsOpen = true;

			// Marks the press as handled, so elements further along the route treat it as already
			// processed.
			args.Handled = true;
		}

		private static void OnItemsControlChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			if (sender is not MenuSandwich menuSandwich)
			{
				return;
			}

			// With no ItemsControl set there is nothing to open or close, so the menu is left
			// untouched.
			if (menuSandwich.ItemsControl1 is null && menuSandwich.ItemsControl2 is null && menuSandwich.ItemsControl3 is null && menuSandwich.ItemsControl4 is null)
			{
				return;
			}

			if (menuSandwich.ContextMenu is null)
			{
				// Creates a host menu when none exists, so the entries can still be added.
				menuSandwich.ContextMenu = new ContextMenu();
			}

			var aDejaDesElements = false;

			if (menuSandwich.ContextMenu.HasItems)
			{
				// If the first item is already the open-all entry, the pair was added earlier, so
				// the method stops. Example: setting ItemsControl1 and then ItemsControl2 adds the
				// pair once. The commands read the properties only when they run, so ItemsControl2
				// is still included.
				if (menuSandwich.ContextMenu.Items[0] is MenuItem premierElement && premierElement.Header as string == Traduction.rs_ToutOuvrir)
				{
					return;
				}

				aDejaDesElements = true;
			}

			// Indexes 0 and 1 place the pair ahead of any items the menu already had.
			menuSandwich.ContextMenu.Items.Insert(0,
				new MenuItem
				{
					Header = Traduction.rs_ToutOuvrir,
					Command = new DelegateCommand(() => ShowBranche(menuSandwich)),
				});
			menuSandwich.ContextMenu.Items.Insert(1,
				new MenuItem
				{
					Header = Traduction.rs_ToutFermer,
					Command = new DelegateCommand(() => HideBranche(menuSandwich)),
				});

			// The separator at index 2 divides the new pair from the earlier items; it is omitted
			// when the menu was empty.
			if (aDejaDesElements)
			{
				menuSandwich.ContextMenu.Items.Insert(2, new Separator());
			}
		}

		private static void ShowBranche(MenuSandwich e)
		{
			if (e.ItemsControl1 is not null)
			{
				TreeViewOpenerHelper.ManipulerMultiSelTreeView(e.ItemsControl1, true, e.IsLimiterPremierNiveau);
			}

			if (e.ItemsControl2 is not null)
			{
				TreeViewOpenerHelper.ManipulerMultiSelTreeView(e.ItemsControl2, true, e.IsLimiterPremierNiveau);
			}

			if (e.ItemsControl3 is not null)
			{
				TreeViewOpenerHelper.ManipulerMultiSelTreeView(e.ItemsControl3, true, e.IsLimiterPremierNiveau);
			}

			if (e.ItemsControl4 is not null)
			{
				TreeViewOpenerHelper.ManipulerMultiSelTreeView(e.ItemsControl4, true, e.IsLimiterPremierNiveau);
			}

			// Only opening touches the expander; HideBranche leaves it as it is.
			if (e.ContainingExpander is not null)
			{
				e.ContainingExpander.IsExpanded = true;
			}
		}

		private static void HideBranche(MenuSandwich e)
		{
			if (e.ItemsControl1 is not null)
			{
				TreeViewOpenerHelper.ManipulerMultiSelTreeView(e.ItemsControl1, false, e.IsLimiterPremierNiveau);
			}

			if (e.ItemsControl2 is not null)
			{
				TreeViewOpenerHelper.ManipulerMultiSelTreeView(e.ItemsControl2, false, e.IsLimiterPremierNiveau);
			}

			if (e.ItemsControl3 is not null)
			{
				TreeViewOpenerHelper.ManipulerMultiSelTreeView(e.ItemsControl3, false, e.IsLimiterPremierNiveau);
			}

			if (e.ItemsControl4 is not null)
			{
				TreeViewOpenerHelper.ManipulerMultiSelTreeView(e.ItemsControl4, false, e.IsLimiterPremierNiveau);
			}
		}

		private void PositionnerMenuContextuel()
		{
			if (ContextMenu is null)
			{
				return;
			}

			// Anchors the menu to the right edge of this button, 1 unit lower and 5 units further
			// left, then records this button on the menu through the attached property.
			ContextMenu.PlacementTarget = this;
			ContextMenu.Placement = PlacementMode.Right;
			ContextMenu.VerticalOffset = 1;
			ContextMenu.HorizontalOffset = -5;
			ContextMenuAttached.SetMenuSandwich(ContextMenu, this);
		}
	}
}
