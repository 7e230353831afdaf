/*
 * Chooses whether a dropdown is aligned to the left (0) or to the right (1).
 */
namespace GalroVik.RUI.Composant {
  public enum EnumDropdownAlignment {
    AlignedGauche = 0,
    AlignedDroite = 1
  }
}
