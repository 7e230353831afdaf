using System.Collections;
using System.Reflection;
using System.Windows.Input;
using GalroVik.RUI.Composant;

namespace GalroVik.RUI.Composant
{
  public sealed partial class AutoCompleteBox
  {
    /// <summary>
    /// A click on an item of the list counts as the user's choice: the selection that follows is reported.
    /// </summary>
    internal void Validate(bool isChoixUtilisateur)
    {
      GotFocus = isChoixUtilisateur;
    }
  }

  public partial class MultipleSelectionTreeView
  {
    /// <summary>
    /// Reports the item's state to the tree (selected or not), as Add does.
    /// </summary>
    internal void TreatTvitemSelected(MultipleSelectionTreeViewItem item)
    {
      Add(item);
    }

    /// <summary>
    /// Selects the item that the user pressed or reached with the keyboard, by the tree's selection mode; a
    /// right click on an item that was already selected keeps the selection for its context menu.
    /// </summary>
    internal void TreatTvitemSelected(MultipleSelectionTreeViewItem item, bool isClicDroit, bool isDejaSelectionne)
    {
      if (isClicDroit && isDejaSelectionne)
      {
        Add(item);
        return;
      }
      SelectionPublic(item,
        Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl),
        Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
    }
  }
}

internal sealed partial class IndexedTemplateSelector
{
  /// <summary>
  /// The list that the item holds under the name _listName, or null when it holds none.
  /// </summary>
  private IList GetListe(object item)
  {
    if (item == null || string.IsNullOrEmpty(_listName))
      return null;
    return item.GetType().GetProperty(_listName, BindingFlags.Public | BindingFlags.Instance)?.GetValue(item) as IList;
  }
}
