/*
 * Opens an item and all its composite ancestors, top-most ancestor first, by recursing up Parent
 * before setting IsOuvert.
 */
namespace GalroVik.RUI.VueModele.Interface
{
  public static class CompositeVMHelper
  {
    #region Public Methods

    public static void OuvrirTousLesParents(this IMyCompositeVM item) {
      if (item.Parent is IMyCompositeVM parent) {
        OuvrirTousLesParents(parent);
      }
      ((IOuvrable)item).IsOuvert = true;
    }

    #endregion Public Methods
  }
}
