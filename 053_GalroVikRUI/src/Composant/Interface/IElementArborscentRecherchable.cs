/*
 * Searchable, expandable tree element with a flag for a match on itself or a child, and access to
 * its child elements.
 */
using System.Collections.Generic;

namespace GalroVik.RUI.Composant.Interface
{
  public interface IElementArborscentRecherchable : IElementBringIntoView, IElementRecherchable
  {
    bool IsTrouvedOuEnfantIsTrouved { get; set; }
    IEnumerable<IElementArborscentRecherchable> ElementArbreEnfants { get; }
  }
}
