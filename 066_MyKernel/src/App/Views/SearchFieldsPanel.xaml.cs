/*
 * Code-behind for a panel whose data context must be an InterpreteurFormuleChampBaseDC view model.
 * Typing in the search box asks the view model to filter its search fields. When the data context
 * changes to a model whose HasTabModele is true, the panel's two tabs trade places.
 */
#region using

using System.Windows;
using System.Windows.Controls;
using MyKernel.RUI.VueModele;

#endregion

namespace App.Views
{
	internal sealed partial class SearchFieldsPanel : UserControl
	{
		public SearchFieldsPanel()
		{
			InitializeComponent();
			DataContextChanged += OnDataContextChanged;
		}

		private InterpreteurFormuleChampBaseDC GetViewModel()
		{
			// The cast throws InvalidCastException if the DataContext is another type, and gives
			// null when the DataContext is null.
			return (InterpreteurFormuleChampBaseDC)DataContext;
		}

		private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
		{
			GetViewModel().FiltrerChampsRecherche();
		}

		private void SwapTabs()
		{
			// The swap only happens when there are exactly two tabs.
			if (2 != Tabs.Items.Count)
			{
				return;
			}
			object first = Tabs.Items[0];
			object second = Tabs.Items[1];
			// Both tabs are removed before they are put back, so the order [A, B] becomes [B, A].
			// Each qualifying data context change swaps them again, so two such changes in a row
			// restore the original order.
			Tabs.Items.Remove(first);
			Tabs.Items.Remove(second);
			Tabs.Items.Insert(0, second);
			Tabs.Items.Insert(1, first);
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The null-conditional with == true skips the swap when the DataContext is null.
			if (GetViewModel()?.HasTabModele == true)
			{
				SwapTabs();
			}
		}
	}
}
