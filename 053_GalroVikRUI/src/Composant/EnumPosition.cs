/*
 * Four placements relative to a reference: below, above, left or right.
 */
namespace GalroVik.RUI.Composant
{
  public enum EnumPosition
  {
    EnBas,
    EnHaut,
    AGauche,
    ADroite,
  }
}
