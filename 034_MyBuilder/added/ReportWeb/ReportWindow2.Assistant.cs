using System.Windows;

namespace App.Views
{
    internal sealed partial class ReportWindow2
    {
        /// <summary>
        /// The hidden tools menu's Assistant entry; like the menu's other entries, it runs nothing.
        /// </summary>
        private void Wizzz_OnClick(object sender, RoutedEventArgs e)
        {
        }
    }
}
