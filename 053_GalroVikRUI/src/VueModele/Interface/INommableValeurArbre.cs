/*
 * Translatable, selectable item that also implements IMyGroupe and exposes a name.
 */
using GalroVik.FW.Interface;

namespace GalroVik.RUI.VueModele.Interface
{
  public interface INommableValeurArbre : IMyGroupe, INommableValeurTraduisible
  {
    string Nom { get; }
  }
}
