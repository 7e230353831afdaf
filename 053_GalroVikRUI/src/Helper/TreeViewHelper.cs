/*
 * Applies a search to a tree of searchable elements. Each element's IsTrouved comes from its own
 * IsMatchRecherche, and IsTrouvedOuEnfantIsTrouved is true when the element or any descendant
 * matched. Children are searched depth first. A node with a match at or below it is expanded when
 * the search text is not blank. ExistsTrouved walks the tree again and reads only IsTrouved.
 */
using System.Collections;
using System.Collections.Generic;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.VueModele.Interface;

namespace GalroVik.RUI.Helper
{
  public static class TreeViewHelper
  {
    public static void Rechercher(this IElementArborscentRecherchable elementArborscent, string? valeurRecherched, bool isRechercherGroupe = false)
    {
      ((IElementRecherchable) elementArborscent).Rechercher(valeurRecherched, isRechercherGroupe);
      // Resets the flag from the element's own result before OR-ing in the children, so a match
      // from an earlier search does not carry over.
      elementArborscent.IsTrouvedOuEnfantIsTrouved = elementArborscent.IsTrouved;
      if (elementArborscent.ElementArbreEnfants == null)
        return;
      foreach (IElementArborscentRecherchable arborscentRecherchable in elementArborscent.ElementArbreEnfants)
      {
        arborscentRecherchable.Rechercher(valeurRecherched, isRechercherGroupe);
        elementArborscent.IsTrouvedOuEnfantIsTrouved |= arborscentRecherchable.IsTrouvedOuEnfantIsTrouved;
      }
      // A blank search never collapses nodes; it only skips the forced expansion.
      if (elementArborscent.IsTrouvedOuEnfantIsTrouved && !string.IsNullOrWhiteSpace(valeurRecherched))
        elementArborscent.IsExpanded = true;
    }

    public static void Rechercher(this IElementRecherchable elementRecherchable, string? valeurRecherched, bool isRechercherGroupe = false) => elementRecherchable.IsTrouved = elementRecherchable.IsMatchRecherche(valeurRecherched, isRechercherGroupe);

    public static void Rechercher(this IEnumerable<IElementArborscentRecherchable>? elementsRecherchables, string? valeurRecherched, bool isRechercherGroupe = false)
    {
      if (elementsRecherchables == null)
        return;
      foreach (IElementArborscentRecherchable elementsRecherchable in elementsRecherchables)
        elementsRecherchable.Rechercher(valeurRecherched, isRechercherGroupe);
    }

    public static void Rechercher(this IEnumerable<IElementRecherchable>? elementRecherchables, string? valeurRecherche)
    {
      if (elementRecherchables == null)
        return;
      foreach (IElementRecherchable elementRecherchable in elementRecherchables)
        elementRecherchable.Rechercher(valeurRecherche);
    }

    public static bool ExistsTrouved(this IEnumerable<IElementArborscentRecherchable>? listeItem)
    {
      if (listeItem == null)
        return false;
      foreach (IElementArborscentRecherchable listeItem1 in listeItem)
      {
        if (listeItem1.ExistsTrouved())
          return true;
      }
      return false;
    }

    public static bool ExistsTrouved(this IElementArborscentRecherchable item)
    {
      if (item == null)
        return false;
      // A null child list gives false, because the enumerable overload accepts null.
      return item.IsTrouved || item.ElementArbreEnfants.ExistsTrouved();
    }
  }
}
