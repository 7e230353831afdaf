namespace GalroVik.RUI.Composant.Interface {
  /// <summary>
  /// Validation rule applied to an entity name.
  /// </summary>
  public interface IRegleValidationTexte
  {
    /// <summary>
    /// Permet de faire le validation sur un nom d'une entité
    /// </summary>
    bool Verifier(string nomAValider);
  }
}
