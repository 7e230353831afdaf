using System.Collections;

namespace GalroVik.RUI.VueModele.Interface
{
  /// <summary>
  /// Cette interface permet d'annuler la sélection d'un élément dans un SelecteurMultipe suite à une sélection insoumise par l'utiisateur
  /// Vous devez set IsSelectedGuard = false dans le corps de IsAnnulerSelection(List Of object values)
  /// </summary>

  public interface ISelectionAnnulable {
    /// <summary>
    /// Permet au VueModele d'vontrôler les listes des éléments à sélectionner à venir.
    /// On appel cette méthode first/before setSelection (unicité)
    /// </summary>
    /// <param name="nouveauxItems">Propose par l'ui utilisateur</param>
    /// <returns>true si annulation </returns>
    bool IsAnnulerSelection(IList nouveauxItems);
  }
}
