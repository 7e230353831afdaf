/*
 * Matches an item against a search string, optionally also for group searches.
 */
namespace GalroVik.RUI.VueModele.Interface
{
  public interface IRecherchable
  {
    bool IsMatchRecherche(string recherche, bool isRechercherGroupe = false);
  }
}
