/*
 * Minimal contract for anything with a readable and writable open state.
 */
namespace GalroVik.RUI.VueModele.Interface
{
  public interface IOuvrable
  {
    #region Properties

    bool IsOuvert { get; set; }

    #endregion Properties
  }
}
