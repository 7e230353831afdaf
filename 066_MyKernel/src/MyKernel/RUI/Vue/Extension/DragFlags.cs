using MyKernel.RUI.Vue.Composants;
using System.Collections.Generic;
using System.Windows;


namespace MyKernel.RUI.Vue.Extension;

internal static class DragFlags
{
    /// <summary>
    /// Static fields, so every caller shares one lock and both lists.
    /// </summary>
    private static readonly object _verrou = new object();
    private static readonly List<EditableTextBlock> _editableTextBlocks = new List<EditableTextBlock>();
    private static readonly List<Window> _fenetres = new List<Window>();
}
