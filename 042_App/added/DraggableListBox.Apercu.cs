using MyData.RUI.Vue.Composants;

namespace App.Views
{
    internal sealed partial class DraggableListBox
    {
        /// <summary>
        /// The canvas that holds the table boxes: a drop's position is read on it, in the tables' own coordinates.
        /// </summary>
        internal DragCanvas GetPreviewElement() => GetDragSource();
    }
}
