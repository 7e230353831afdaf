/*
 * Typed variant of INommableValeurTraduisible that exposes a covariant, read-only Valeur of type
 * T.
 */
using GalroVik.FW.Interface;

using MyTranslation.FW;


namespace GalroVik.RUI.VueModele.Interface
{
  public interface INommableValeurTraduisible<out T> : INommableValeurTraduisible
  {
    #region Properties

    T Valeur { get; }

    #endregion Properties
  }
}
