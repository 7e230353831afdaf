using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace GalroVik.RUI.Composant
{
	/// <summary>
	/// Items control with its own selection logic; SelectionMode is reinterpreted here instead of
	/// following ListBox behaviour.
	/// </summary>
	[StyleTypedPropertyAttribute(Property = "ItemContainerStyle",
		StyleTargetType = typeof (MultipleSelectionListBoxItem))]
	public class MultipleSelectionListBox : ItemsControl
	{
		//
		// Résumé :
		//     Obtient ou définit le mode de sélection du SelectableListBox.
		public SelectionMode SelectionMode
		{
			get { return (SelectionMode)GetValue(SelectionModeProperty); }
			set { SetValue(SelectionModeProperty, value); }
		}

		public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode",
			typeof (SelectionMode), typeof (MultipleSelectionListBox),
			new UIPropertyMetadata(SelectionMode.Single));
		private MultipleSelectionListBoxItem? _anchorItem;

		public MultipleSelectionListBox()
		{
		}

		static MultipleSelectionListBox()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata (typeof(MultipleSelectionListBox), 
				new FrameworkPropertyMetadata(typeof (MultipleSelectionListBox)));
		}

		public bool IsDeselectionDansMouseDown { get; set; }

		public MultipleSelectionListBoxItem? ItemPressed { get; set; }

		public Point PositionPressed { get; set; }

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new MultipleSelectionListBoxItem(this);
		}

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is MultipleSelectionListBoxItem;
		}

		/// <summary>
		/// Multiple mode uses the toggle handler and Single mode the exclusive one, the reverse of
		/// what the enum names suggest; Extended picks by Shift, then Ctrl, else exclusive.
		/// </summary>
		internal void SelectItem(MultipleSelectionListBoxItem item, bool isRightMouseButton, bool isAlreadySelected)
		{
			MultipleSelectionListBoxItem? elementSelectionne = item;

			if (elementSelectionne is null)
			{
				return;
			}

			switch (SelectionMode)
			{
				case SelectionMode.Multiple:
					SélectionUnique(elementSelectionne);
					break;
				case SelectionMode.Single:
					SélectionMultiSimple(elementSelectionne, isRightMouseButton, isAlreadySelected);
					break;
				case SelectionMode.Extended:
				{
					// Shift is checked before Ctrl, so Shift+Ctrl behaves as a range selection.
					if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
					{
						SélectionMultipleAvecCtrl(item);
					}
					else if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
					{
						SélectionUnique(elementSelectionne);
					}
					else
					{
						SélectionMultiSimple(elementSelectionne, isRightMouseButton, isAlreadySelected);
					}

					break;
				}
			}

			// The anchor is only kept when the clicked item ends up selected, so a click that
			// deselects clears the range start.
			_anchorItem = item.IsSelected ? item : null;
		}

		//
		// Résumé :
		//     Annule la sélection pour tous les articles, sauf l'article à ignorer.
		//
		// Paramètres :
		//   ignoredItem:
		//     Element à ignorer, utilisé pour éviter de désélectionner l'article sur lequel est survenu le clic.
		//
		public void UnselectAll(MultipleSelectionListBoxItem ignoredItem)
		{
			foreach (var item in Items)
			{
				// Items may be their own containers; otherwise the generated container is looked
				// up, and items without a realized container are skipped.
				MultipleSelectionListBoxItem? multipleSelectionListBoxItem =
					item as MultipleSelectionListBoxItem ??
					ItemContainerGenerator.ContainerFromItem(item) as MultipleSelectionListBoxItem;

				if (multipleSelectionListBoxItem is not null
				    && multipleSelectionListBoxItem.IsSelected
				    && multipleSelectionListBoxItem != ignoredItem)
				{
					multipleSelectionListBoxItem.IsSelected = false;
				}
			}
		}

		//
		// Résumé :
		//     Sélectionne tous les éléments.
		public void SelectAll()
		{
			foreach (var item in Items)
			{
				MultipleSelectionListBoxItem? multipleSelectionListBoxItem =
					item as MultipleSelectionListBoxItem ??
					ItemContainerGenerator.ContainerFromItem(item) as MultipleSelectionListBoxItem;

				if (multipleSelectionListBoxItem is not null && !multipleSelectionListBoxItem.IsSelected)
				{
					multipleSelectionListBoxItem.IsSelected = true;
				}
			}
		}

		// Paramètres :
		//   item:
		//     Elément dont la visibilité doit être assurée.
		public void ScrollIntoView(object item)
		{
			(ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement)?.BringIntoView();
		}

		//
		// Résumé :
		//     Retourne l'élément parent d'un objet donné si le type de l'élément parent est identique à celui spécifié comme paramètre de méthode.
		//
		// Paramètres :
		//   child:
		//     L'objet enfant dont est déduit l'élément parent
		//
		// Paramètres du type :
		//   T:
		//     Le type de l'élément dont il faut renvoyer l'élément parent.
		//
		// Renvoie :
		//     L'élément parent du type spécifié si supérieur à l'élément spécifié dans la hiérarchie visuelle, autrement null.
		private static T? FindAncestor<T>(DependencyObject? child) where T : DependencyObject
		{
			for (var dependencyObject = child;
			     (dependencyObject is not null) &&
			     ((dependencyObject is Visual) || (dependencyObject is Visual3D));
			     dependencyObject = VisualTreeHelper.GetParent(dependencyObject))
			{
				if (dependencyObject is T val)
				{
					return val;
				}
			}

			return default(T?);
		}

		private void SélectionUnique(MultipleSelectionListBoxItem item)
		{
			if (item.IsSelected)
			{
				SélectionCtrlUnselect(item);
			}
			else
			{
				SélectionCtrlPass(item);
			}
		}

		private void SélectionCtrlPass(MultipleSelectionListBoxItem item)
		{
		}

		private void SélectionCtrlUnselect(MultipleSelectionListBoxItem item)
		{
		}

		//
		// Résumé :
		//     L'utilisateur n'a pas cliqué avec le bouton droit de la souris sur un article sélectionné : les autres articles sont désélectionnés.
		private void SélectionMultiSimple(MultipleSelectionListBoxItem item, bool isRightMouseButton,
			bool isAlreadySelected)
		{
			// Read before UnselectAll, so an item selected when entering stays selected
			// afterwards.
			var alreadySelected = item.IsSelected;

			// Right click on an item already selected keeps the whole selection, so a context menu
			// acts on all selected items.
			if (isRightMouseButton && isAlreadySelected)
			{
				return;
			}

			UnselectAll(item);

			if (alreadySelected && !item.IsSelected)
			{
				item.IsSelected = true;
			}
		}

		/// <summary>
		/// Selects items strictly between the anchor and the clicked item; both ends are excluded
		/// by the loop bounds.
		/// </summary>
		private void SélectionMultipleAvecCtrl(MultipleSelectionListBoxItem item)
		{
			if (_anchorItem is not null)
			{
				// IndexFromContainer gives -1 for an unknown container; with one index at -1 the
				// loop starts at 0.
				var indexAncre = ItemContainerGenerator.IndexFromContainer(_anchorItem);
				var indexElement = ItemContainerGenerator.IndexFromContainer(item);
				var debut = Math.Min(indexAncre, indexElement);
				var fin = Math.Max(indexAncre, indexElement);

				for (var i = debut + 1; i < fin; i++)
				{
					// Only realized containers are found, so items outside the generated range are
					// not selected.
					if (ItemContainerGenerator.ContainerFromIndex(i) is MultipleSelectionListBoxItem { IsSelected: false } multipleSelectionListBoxItem)
					{
						multipleSelectionListBoxItem.IsSelected = true;
					}
				}
			}
		}
	}
}
