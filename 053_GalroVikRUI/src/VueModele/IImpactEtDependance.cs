/*
 * Exposes the ImpactEtDependance object that holds an item's impact and dependency links.
 */
namespace GalroVik.RUI.VueModele
{
  public interface IImpactEtDependance
  {
    #region Properties

    ImpactEtDependance Interaction { get; }
    #endregion Properties
  }
}
