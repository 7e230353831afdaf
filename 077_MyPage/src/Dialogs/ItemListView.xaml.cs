using MyPage.RUI.VueModele;
using System.Windows.Controls;

namespace Dialogs
{
	/// <summary>
	/// Interaction logic for ItemListView.xaml
	/// </summary>
	internal sealed partial class ItemListView : UserControl
	{
		/// <summary>
		/// All of this view's behaviour lives in its XAML; the code-behind only loads it.
		/// </summary>
		public ItemListView()
		{
			InitializeComponent();
		}
	}
}
