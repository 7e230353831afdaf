using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GalroVik.RUI.Composant
{
	public class MultipleSelectionListBoxItem : ListBoxItem
	{
		//
		// Résumé :
		//     Appelé avant qu'un MouseDown routé soit invoqué sur cette classe. Implémente aussi la fonction de sélection multiple.
		//
		// Paramètres :
		//   e:
		//     Données d'événement du dispositif d'entrée MouseButtonEventArgs.
		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			// With no owner the press is ignored entirely, including the right-button handled
			// flag.
			if (_selectableListBox is not { } selectableListBox)
			{
				return;
			}

			var wasSelected = IsSelected;

			// Exclusive modes select on press and defer deselection of others to mouse up, so
			// pressing a selected item does not collapse the selection before a drag can start.
			if ((selectableListBox.SelectionMode == SelectionMode.Single)
			    || ((selectableListBox.SelectionMode == SelectionMode.Extended)
			        && !(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))))
			{
				selectableListBox.IsDeselectionDansMouseDown = !IsSelected;

				if (!IsSelected)
				{
					IsSelected = true;
				}
			}
			else
			{
				// Toggle modes change the item at once and hand straight to the owner.
				selectableListBox.IsDeselectionDansMouseDown = true;
				IsSelected = !IsSelected;
			}

			selectableListBox.PositionPressed = e.GetPosition(selectableListBox);

			if (selectableListBox.IsDeselectionDansMouseDown)
			{
				selectableListBox.SelectItem(this, e.ChangedButton == MouseButton.Right, wasSelected);
			}

			// Marking right presses handled stops them bubbling further from the item.
			if (e.ChangedButton == MouseButton.Right)
			{
				e.Handled = true;
			}
		}

		//
		// Résumé :
		//     Appelé avant qu'un MouseUp routé soit invoqué sur cette classe. Implémente aussi la fonction de sélection multiple.
		//
		// Paramètres :
		//   e:
		//     Données d'événement du dispositif d'entrée MouseButtonEventArgs.
		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			// Mouse up only completes the deferred selection when the pointer moved less than the
			// system drag distance on both axes; a larger move counts as a drag and keeps the
			// selection.
			var point = e.GetPosition(_selectableListBox);

			if (!_selectableListBox.IsDeselectionDansMouseDown
			    && (Math.Abs(_selectableListBox.PositionPressed.X - point.X) < SystemParameters.MinimumHorizontalDragDistance)
			    && (Math.Abs(_selectableListBox.PositionPressed.Y - point.Y) < SystemParameters.MinimumVerticalDragDistance))
			{
				_selectableListBox.SelectItem(this, e.ChangedButton == MouseButton.Right, true);
			}
		}

		private readonly MultipleSelectionListBox _selectableListBox;

		static MultipleSelectionListBoxItem()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata (typeof (MultipleSelectionListBoxItem), 
				new FrameworkPropertyMetadata(typeof (MultipleSelectionListBoxItem)));
		}

		/// <summary>
		/// The owner is required because all selection decisions are delegated to it.
		/// </summary>
		public MultipleSelectionListBoxItem(MultipleSelectionListBox owner)
		{
			_selectableListBox = owner;
		}
	}
}
