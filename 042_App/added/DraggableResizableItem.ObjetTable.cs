using System.Windows;
using MyKernel.BI.BI.Classe;

namespace App.Views
{
    /// <summary>The table that the box draws, bound from the table's view model.</summary>
    internal sealed partial class DraggableResizableItem
    {
        public static readonly DependencyProperty ObjetTableProperty = DependencyProperty.Register(nameof(ObjetTable), typeof(Table), typeof(DraggableResizableItem), new UIPropertyMetadata());

        public Table ObjetTable
        {
            get => (Table)GetValue(ObjetTableProperty);
            set => SetValue(ObjetTableProperty, value);
        }
    }
}
