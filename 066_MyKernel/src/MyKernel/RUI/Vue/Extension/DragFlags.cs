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

    /// <summary>Records a window whose editable text blocks take part in the drag rule.</summary>
    public static void AddWindowActif(Window fenetre)
    {
        lock (_verrou)
            if (fenetre != null && !_fenetres.Contains(fenetre))
                _fenetres.Add(fenetre);
    }

    /// <summary>The text block leaves edit mode: dragging is allowed again.</summary>
    public static void AddWindowActif(EditableTextBlock bloc)
    {
        lock (_verrou)
            _editableTextBlocks.Remove(bloc);
    }

    /// <summary>The text block enters edit mode: no drag starts while it is edited.</summary>
    public static void RemoveWindowActif(EditableTextBlock bloc)
    {
        lock (_verrou)
            if (!_editableTextBlocks.Contains(bloc))
                _editableTextBlocks.Add(bloc);
    }

    /// <summary>True while a text block of a recorded window is being edited: the drag must not start.</summary>
    public static bool NonAyantElementSlectionnableEtNonSelectionne()
    {
        lock (_verrou)
            return _editableTextBlocks.Exists(b => _fenetres.Contains(Window.GetWindow(b)));
    }
}
