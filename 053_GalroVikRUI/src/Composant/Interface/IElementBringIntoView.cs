/*
 * Links an element to its parent and lets callers set it expanded.
 */
namespace GalroVik.RUI.Composant.Interface
{
  public interface IElementBringIntoView {
    IElementBringIntoView ParentBringIntoView { get; }
    bool IsExpanded { set; }
  }
}
