/*
 * Contracts for selection managers: add or remove a selected item, clear the selection with or
 * without sending events, or clear it while ignoring a given item. The generic form restricts
 * items to T.
 */
namespace GalroVik.RUI.VueModele.Interface
{
  public interface ISelecteur
  {
    void AjouterSelection(ISelectable item);
    void RetirerSelection(ISelectable item);

    void Deselectionner(bool isEnvoyerEvenements = true);
    void Deselectionner(ISelectable itemAIgnorer);
  }
  public interface ISelecteur<in T> : ISelecteur where T : ISelectable
  {
    #region Methods

    void AjouterSelection(T item);
    void RetirerSelection(T item);
    #endregion Methods
  }
}
