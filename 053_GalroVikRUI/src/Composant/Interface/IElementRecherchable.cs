/*
 * Searchable element that also records in IsTrouved whether it matched.
 */
using GalroVik.RUI.VueModele.Interface;

namespace GalroVik.RUI.Composant.Interface
{
  public interface IElementRecherchable : IRecherchable
  {
    bool IsTrouved { get; set; }
  }
}
