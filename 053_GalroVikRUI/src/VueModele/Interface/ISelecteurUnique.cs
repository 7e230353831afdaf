/*
 * Selection manager that exposes its single selected item as object.
 */
namespace GalroVik.RUI.VueModele.Interface
{
  public interface ISelecteurUnique : ISelecteur
  {
    object SelectedItem { get; }
  }
}
