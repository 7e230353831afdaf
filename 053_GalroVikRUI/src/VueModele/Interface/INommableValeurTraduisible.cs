/*
 * Selectable item whose displayed label can be refreshed on demand through UpdateLibelle.
 */
using GalroVik.FW.Interface;

using MyTranslation.FW;

namespace GalroVik.RUI.VueModele.Interface
{
  public interface INommableValeurTraduisible : ISelectable
  {
    #region Methods

    void UpdateLibelle();

    #endregion Methods
  }
}
