/*
 * Openable item with a selection flag, a visibility flag and a read-only enabled state.
 */
namespace GalroVik.RUI.VueModele.Interface
{
  public interface ISelectable : IOuvrable
  {
    #region Properties

    bool IsSelected { get; set; }

    bool IsEnabled { get; }

    bool IsVisible { get; set; }

    #endregion Properties
  }
}
